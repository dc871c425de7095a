using System.Linq;

namespace ServiceTool.Ralrarex_Communication
{
    /// <summary>
    /// Builds the request frames for a logger behind a modem port. A frame is the command letter,
    /// the arguments as ASCII and a one-byte checksum. SDI-12 (RALRAREX) commands start with 0x83.
    /// A command sent with arguments sets the value; the same command without them reads it. The
    /// logger answers with the letter of the request (see README, "Logger protocol").
    /// </summary>
    public class Ralrarex
    {
        public enum GetCommands
        {
            Serial,
            SerialInstrument,
            Location,
            SampleRate,
            Status,
            Start,
            Stop,
            DateTime,
            MasterLevel,
            SampleMethod,
            Measurements,
            Identification_CH1,
            Identification_CH2,
            Identification_CH2_3,
            Reference_CH1,
            Reference_CH2,
            Reference_CH2_3,
            Range_CH1,
            Range_CH2,
            Range_CH2_3,
            RALRAREX_GetHeader,
            RALRAREX_GetMeasurements,
            RALRAREX_GetNextMeasurements,
            RALRAREX_GetPreheat,
            RALRAREX_GetAllwaysOn,
            RALRAREX_SetPreheat_empty,
            RALRAREX_SetAllwaysOn_false,
            RALRAREX_SetAllwaysOn_true
        }

        /// <summary>
        /// Request bytes of each command, in the order of GetCommands. SetPreheat_empty leaves the
        /// three preheat digits to the caller.
        /// </summary>
        private static readonly string[] frames = {
            "F", "F", "L", "S", "#", "B", "E", "D", "W", "P", "M",
            "I", "J", "i", "R", "q", "r", "T", "X", "t",
            "\u0083R", "\u0083T", "\u0083U", "\u0083W", "\u0083Y", "\u0083W", "\u0083Y0", "\u0083Y1" };

        public byte[] commandNoCrc(GetCommands cmd)
        {
            return frames[(int)cmd].Select(c => (byte)c).ToArray();
        }

        public byte[] command(GetCommands cmd)
        {
            return command(cmd, new byte[0]);
        }

        /// <summary>
        /// data holds the ASCII arguments: "M10" sets a sample rate of 10 minutes, "00080" asks
        /// for the memory block at address 0x80, "001" sets one second of preheat.
        /// </summary>
        public byte[] command(GetCommands cmd, byte[] data)
        {
            byte[] frame = commandNoCrc(cmd).Concat(data).Concat(new byte[1]).ToArray();
            frame[frame.Length - 1] = calculateCRC(frame);
            return frame;
        }

        /// <summary>
        /// XOR of every byte but the last, which is the checksum's own place. Over a whole frame
        /// that includes its checksum the XOR is therefore 0.
        /// </summary>
        public byte calculateCRC(byte[] frame)
        {
            byte crc = 0;
            for (int i = 0; i < frame.Length - 1; i++)
                crc ^= frame[i];
            return crc;
        }
    }
}
