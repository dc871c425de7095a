/*
 * Frames and unframes the secure layer between the transport layer and EMP_AL. Incoming SDUs are
 * collected in rxBuffer until one whole frame is present. A frame holds a 1-byte type field, two
 * 8-byte blocks around a big-endian PDU length, an optional 16, 32 or 64-byte block, the PDU, and
 * a 4-byte trailer. Each complete frame's PDU and its optional block, read as ASCII, go out
 * through DataReady. SendData builds the same layout with zero-filled hash and trailer bytes and
 * passes it to MIVOTO_TL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ServiceTool.MIVOTO
{
    class EMP_SL
    {

        //Constructor
        public EMP_SL()
        {
            // SDUReady is wired at construction, so every transport-layer delivery is appended to
            // rxBuffer.
            EMP_TransportLayer.DataReady += new MIVOTO_TL.DataReadyEventHandler(SDUReady);
        }

        /// <summary>
        /// Passed unchanged to the transport layer on each SendData call.
        /// </summary>
        public uint txSequenceNumber = 0;

        /// <summary>
        /// Holds bytes across calls because a frame can arrive split over several SDUs.
        /// </summary>
        List<byte> rxBuffer = new List<byte>();

        public MIVOTO_TL EMP_TransportLayer = new MIVOTO_TL();


        void SDUReady(byte[] data, uint length)
        {
            rxBuffer.AddRange(data);

            // The first 11 bytes hold the type field and the PDU length, so parsing waits until
            // they are all here.
            if (rxBuffer.Count < 11)
                return;

            byte[] frame = rxBuffer.ToArray();

            // Extract alength information
            uint SAlength_EaType = (uint)(frame[0] >> 4 & 3);

            uint SAlength_PLength = (uint)(frame[0] & 0x0F);

            byte[] SAlength_8ByteHash = frame.Skip(1).Take(8).ToArray();

            //Get transmitted PDU DAta length
            uint PDULength = ((uint)frame[9] << 8) | (frame[10]);

            // Assume no optional data
            uint OptionalDataLength = 0;

            // The type bits choose the optional block size; NO_DATA or any other value keeps 0.
            if (SAlength_EaType == (uint)AlengthType.DATA_16)
                OptionalDataLength = 16;

            else if (SAlength_EaType == (uint)AlengthType.DATA_32)
                OptionalDataLength = 32;

            else if (SAlength_EaType == (uint)AlengthType.DATA_64)
                OptionalDataLength = 64;


            //Calculate Total received length
            uint totalReceivedLength = 19 + OptionalDataLength + PDULength + 4;


            // A partial frame stays buffered and is parsed again when more bytes arrive.
            if (rxBuffer.Count < totalReceivedLength)
                return;




            //now call PDUReady
            byte[] SAlength_16ByteHash = frame.Skip(11).Take(8).ToArray();

            // With no optional block this is an empty string.
            string senderSerial = System.Text.Encoding.ASCII.GetString(frame.Skip(19).Take((int)OptionalDataLength).ToArray());

            byte[] PDUdata = frame.Skip(19 + (int)OptionalDataLength).Take((int)PDULength).ToArray();

            byte[] trailer = frame.Skip(19 + (int)OptionalDataLength + (int)PDULength).Take(4).ToArray();

            DataReady(PDUdata, PDULength, senderSerial);	//new data ready

            // Only this frame's bytes are removed; anything after it stays buffered for the next
            // call.
            rxBuffer.RemoveRange(0, (int)totalReceivedLength);
        }



        /// <summary>
        /// Write Data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        /// <param name="ADataLength"></param>
        public void SendData(byte[] data, int length, uint ADataLength)
        {


            byte ALength_Type = 0;


            // Any size other than 16, 32 or 64 leaves the type at NO_DATA.
            if (ADataLength == 16)
                ALength_Type = (byte)AlengthType.DATA_16;
            else if (ADataLength == 32)
                ALength_Type = (byte)AlengthType.DATA_32;
            else if (ADataLength == 64)
                ALength_Type = (byte)AlengthType.DATA_64;









            //Add alength Type to first byte
            ALength_Type <<= 4;



            // Sized like the receive side: 19 header bytes, the optional block, the payload and
            // the trailer, e.g. a 5-byte payload with ADataLength 0 gives 28 bytes.
            uint dataLength = (uint)(19 + ADataLength + length + 4);


            byte[] unencryptedData = new byte[dataLength];




            int pos = 0;


            unencryptedData[pos] = 0x00;
            // The type sits in bits 4-5 of the first byte, matching the receive side's shift by 4
            // and mask 3.
            unencryptedData[pos++] |= ALength_Type;



            // First 8-byte block, sent as zeros.
            for (int x = 0; x < 8; x++)
                unencryptedData[pos++] = 0x00;




            // PDU length goes out big-endian in bytes 9 and 10, where SDUReady reads it.
            unencryptedData[pos++] = (byte)((length >> 8) & 0xFF);
            unencryptedData[pos++] = (byte)(length & 0xFF);



            // Second 8-byte block, bytes 11 to 18, also zeros.
            for (int x = 0; x < 8; x++)
                unencryptedData[pos++] = 0x00;





            //Set 16 bytes error hash
            if (ADataLength == 16)
            {
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;

                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
                unencryptedData[pos++] = 0x00;
            }


            //Payload
            Buffer.BlockCopy(data, 0, unencryptedData, pos, length);

            // pos now counts header, optional block and payload; the trailer adds 4 more, and pos
            // is passed on as the length to send.
            pos += length;



            unencryptedData[pos++] = 0x00;
            unencryptedData[pos++] = 0x00;
            unencryptedData[pos++] = 0x00;
            unencryptedData[pos++] = 0x00;


            EMP_TransportLayer.SendData(unencryptedData, pos, false, txSequenceNumber);

        }


        /// <summary>
        /// Passes the background-worker call down to the transport layer, which handles opening the
        /// connection.
        /// </summary>
        public void EMP_StartConnection(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            EMP_TransportLayer.MIVOTO_StartConnection(sender, e);
        }













        //Decode AL_Length Type
        enum AlengthType
        {
            /// <summary>
            /// Values of the 2-bit type field; DATA_16, DATA_32 and DATA_64 stand for the optional
            /// block sizes 16, 32 and 64.
            /// </summary>
            NO_DATA = 0,
            DATA_16 = 1,
            DATA_32 = 2,
            DATA_64 = 3
        };




        //Decode Header Encryption Type
        enum EncryptionType
        {
            NONE = 0,
            UNVALID = 1,
            AES = 2,
            TBD = 3
        };







        //DataReadyEventHandler
        public delegate void DataReadyEventHandler(byte[] data, uint length, string modemSerial);
        public event DataReadyEventHandler DataReady;

    }
}
