/*
 * Checks the modem framing at two levels: the transport layer reached through EMP_AL's secure
 * layer, and the Ralrarex logger commands with their trailing checksum byte. The transport tests
 * drive one exchange in a fixed order. A read goes out and is compared with a fixed byte sequence.
 * The acknowledgement is fed back through ReceiveData, and then the reply, which must raise both
 * AckSent and DataReady. Feed imitates the USB driver by passing an oversized buffer plus the
 * count of valid bytes, so ReceiveData has to honour that count and ignore the trailing zeros.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceTool.MIVOTO;
using ServiceTool.Ralrarex_Communication;
using Xunit;

namespace Tests
{
    public class ModemProtocolTests
    {
        /// <summary>
        /// Splitting on single spaces leaves empty pieces wherever a frame constant has a double
        /// space; the Where drops them, so grouping spaces in the constants are harmless.
        /// </summary>
        static byte[] Hex(string s) => s.Split(' ').Where(x => x != "").Select(x => Convert.ToByte(x, 16)).ToArray();

        // Read of SerialNumber (0x0000), sequence 0, and the modem's INFO reply with sequence 1.
        const string ReadSerial = "A5 00 1D 00  00 00 00 00 00 00 00 00 00 00 06 00 00 00 00 00 00 00 00  00 02 03 00 00 00  00 00 00 00  CB F5";
        const string AckOfSeq0 = "A5 80 00 00 6D 69";
        const string SerialReply = "A5 00 2E 01  00 00 00 00 00 00 00 00 00 00 17 00 00 00 00 00 00 00 00  00 13 03 00  00 00 00"
            + "  31 32 33 34 35 36 37 38 20 20 20 20 20 20 20 20  00 00 00 00  A0 EA";

        // Bytes arrive as USB_driver passes them on: a 4096-byte buffer and the count read.
        static void Feed(MIVOTO_TL tl, string frame)
        {
            byte[] bytes = Hex(frame), buffer = new byte[4096];
            Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
            tl.ReceiveData(buffer, bytes.Length);
        }

        [Fact]
        public void ReadRequestIsFramedAndItsReplyReachesTheApplicationLayer()
        {
            var al = new EMP_AL();
            var tl = al.EMP_SecureLayer.EMP_TransportLayer;
            var sent = new List<byte[]>();
            var acks = new List<byte[]>();
            tl.DataSent += (d, n) => sent.Add(d.Take((int)n).ToArray());
            tl.AckSent += (d, n) => acks.Add(d.Take((int)n).ToArray());
            // The locals start at values the reply should not produce (status true, port 9), so
            // the later assertions prove that the DataReady handler ran and overwrote them.
            byte[] payload = null; uint type = 0, port = 9; bool status = true;
            al.DataReady += (d, n, s, t, p, serial) => { payload = d; status = s; type = t; port = p; };

            al.SendData(new byte[] { 0x00, 0x00 }, 2, (uint)FRAMETYPES.INFO, 0);
            Assert.Equal(Hex(ReadSerial), sent.Single());
            // After the send, txReady stays FALSE until the acknowledgement of that sequence is
            // fed in below.
            Assert.Equal(TxReady.FALSE, tl.txReady);

            tl.USB_Device.ConnectionState = true;
            Feed(tl, AckOfSeq0);
            Assert.Equal(TxReady.TRUE, tl.txReady);

            Feed(tl, SerialReply);
            // Receiving the reply makes the transport send exactly one acknowledgement, with the
            // bytes shown.
            Assert.Equal(Hex("A5 80 00 01 7D 48"), acks.Single());
            Assert.Equal((uint)FRAMETYPES.INFO, type);
            Assert.Equal(0u, port);
            Assert.False(status);
            Assert.Equal(new byte[] { 0, 0, 0 }.Concat(System.Text.Encoding.ASCII.GetBytes("12345678        ")), payload);
        }

        [Fact]
        public void ReplyWithBadCrcIsDroppedUnacknowledged()
        {
            var al = new EMP_AL();
            var tl = al.EMP_SecureLayer.EMP_TransportLayer;
            int acks = 0, replies = 0;
            tl.AckSent += (d, n) => acks++;
            al.DataReady += (d, n, s, t, p, serial) => replies++;
            tl.USB_Device.ConnectionState = true;

            // Only the last byte of the frame is changed, so the checksum no longer matches. That
            // frame must produce neither an acknowledgement nor DataReady, and feeding the intact
            // frame afterwards shows the receiver still accepts a good reply.
            Feed(tl, SerialReply.Substring(0, SerialReply.Length - 2) + "EB");
            Assert.Equal(0, acks + replies);

            Feed(tl, SerialReply);
            Assert.Equal(1, replies);
        }

        [Theory]
        [InlineData(Ralrarex.GetCommands.Serial, "", "46 46")]
        [InlineData(Ralrarex.GetCommands.Status, "", "23 23")]
        [InlineData(Ralrarex.GetCommands.SampleRate, "M10", "53 4D 31 30 1F")]
        [InlineData(Ralrarex.GetCommands.Measurements, "00080", "4D 30 30 30 38 30 75")]
        [InlineData(Ralrarex.GetCommands.RALRAREX_SetAllwaysOn_false, "", "83 59 30 EA")]
        public void LoggerFramesCarryTheirChecksum(Ralrarex.GetCommands cmd, string args, string frame)
        {
            var r = new Ralrarex();
            byte[] data = System.Text.Encoding.ASCII.GetBytes(args);
            // Commands without arguments go through command(cmd). With arguments, the ASCII bytes
            // sit between the command bytes and the final checksum.
            Assert.Equal(Hex(frame), args == "" ? r.command(cmd) : r.command(cmd, data));
            // The logger-message box sends the shown bytes with a zero slot that calculateCRC fills.
            byte[] typed = r.commandNoCrc(cmd).Concat(data).Concat(new byte[1]).ToArray();
            // calculateCRC is given the whole array, zero slot included, and the test requires
            // this route to give the same bytes as command.
            typed[typed.Length - 1] = r.calculateCRC(typed);
            Assert.Equal(Hex(frame), typed);
        }
    }
}
