/*
 * Carries one outgoing modem request: either a parameter ID with its data for port 0, or raw data
 * for a given port with ParameterID set to 0.
 */
using System;
using System.IO.Ports;

namespace ServiceTool
{
    public class ModemMessage
    {
        public UInt32 ParameterID;
        public byte[] Data;
        public int Port;
        /// <summary>
        /// Both constructors leave this true; a caller must clear it for a request that expects no
        /// reply.
        /// </summary>
        public bool WaitForData = true;

        public ModemMessage(UInt32 ID, byte[] data)
        {
            ParameterID = ID;
            Data = data;
            Port = 0; // port 0 indicates: parameters/message set behind port 0
        }
        public ModemMessage(byte[] data, int port)
        {
            ParameterID = 0;
            Data = data;
            Port = port;
        }
    }
}
