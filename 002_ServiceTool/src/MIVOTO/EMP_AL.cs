/*
 * Adds a 4-byte application header on top of the secure layer. Received PDUs are split into flags,
 * a 12-bit length, a frame type and a port, and raised through DataReady with the payload and the
 * sender's modem serial. Outgoing data gets the same header built in front of it and is handed to
 * EMP_SL.SendData with no optional data block.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace ServiceTool.MIVOTO
{
    class EMP_AL
    {



        //Constructor
        public EMP_AL()
        {
            // Field initializers run before the constructor body, so EMP_SecureLayer already
            // exists when the handler is attached.
            EMP_SecureLayer.DataReady += new EMP_SL.DataReadyEventHandler(PDUReady);
        }





        public EMP_SL EMP_SecureLayer = new EMP_SL();


        public void EMP_StartConnection(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            EMP_SecureLayer.EMP_StartConnection(sender, e);
        }


        void PDUReady(byte[] data, uint length,string modemSerial)
        {

            // Four header bytes are needed; shorter or null PDUs are dropped without raising
            // DataReady.
            if (length >= 4 && data != null)
            {

                uint ALLength_Type = (uint)(data[0] >> 4 & 0x07);
                bool status = false;

                uint ALLength_Length = 0;

                if ((data[0] & 0x80) != 0)
                {
                    //Status pack
                    status = true;
                }

                //Length
                ALLength_Length = (uint)(data[1] | ((data[0] & 0x0F) << 8));

                //ALFrameType
                uint ALFrameType = (uint)(data[2]);

                //tPort
                uint tPort = (uint)(data[3]);

                // Take stops at the end of the array, so a declared length larger than the data
                // yields a shorter payload, while ALLength_Length is passed on unchanged.
                byte[] ALPayload = data.Skip(4).Take((int)ALLength_Length).ToArray();

                //Call PDU Data Event
                DataReady(ALPayload, ALLength_Length, status, ALFrameType, tPort, modemSerial);
            }
        }




        public void SendData(byte[] data, int length, uint frameType, uint port)
        {


            // The frame is the 4 header bytes plus the payload, e.g. 10 payload bytes give a
            // 14-byte frame.
            uint frameLength = (uint)(length + 4);

            byte[] data1 = new byte[frameLength];
            int pos = 0;


            // Flags


            data1[pos] = 0;								// AE, HS = 0
            // The length is split over 12 bits: the high nibble goes in byte 0 and the low byte
            // follows, e.g. 300 (0x12C) gives 0x01 then 0x2C; bits above 4095 are not carried.
            data1[pos++] |= (byte)(length >> 8 & 0x0F); // length high


            // Length low		
            data1[pos++] = (byte)(length & 0xFF);


            data1[pos++] = (byte)frameType;				// FrameType

            data1[pos++] = (byte)port;					// port


            // Payload			
            Buffer.BlockCopy(data, 0, data1, pos, length);
            pos += length;



            // An optional-data length of 0 makes the secure layer send no optional block.
            EMP_SecureLayer.SendData(data1, pos, 0);

        }


        /// <summary>
        /// Frame type of the sign-out control frame, whose one byte is a SignOutTypes value.
        /// </summary>
        public enum Payloadtype : uint
        {
            CONTROL = 2
        }

        /// <summary>
        /// Receivers get the payload, its declared length, the status flag from bit 7 of byte 0,
        /// the frame type, the port and the sender serial from the secure layer.
        /// </summary>
        public delegate void DataReadyEventHandler(byte[] data, uint length, bool status,uint frameType, uint port, string modemSerial);
        public event DataReadyEventHandler DataReady;
   
    }
}
