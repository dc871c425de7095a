/*
 * Computes a 16-bit CRC-CCITT checksum from a 256-entry table. The constructor stores the start
 * value and builds the table from the polynomial. ComputeChecksum then folds in one byte per step,
 * most significant bit first.
 */
using System;
using System.Text;

namespace ServiceTool.MIVOTO
{
    /// <summary>
    /// Summary description for CRC16.
    /// </summary>
    public class CRC_CITT
    {

        /// <summary>
        /// 4129 is 0x1021, the CCITT generator x^16+x^12+x^5+1 with the x^16 term left implicit.
        /// </summary>
        const ushort poly = 4129;

        public ushort ComputeChecksum(byte[] bytes, int offset, int length)
        {

            ushort crc = initialValue;
            for (int i = 0; i < length; ++i)
            {
                // The CRC's high byte XOR the next data byte picks a table entry, which is XORed
                // into the CRC shifted left one byte; the ushort cast drops the bits pushed out.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[offset + i]))]);
            }
            return crc;
        }



          ushort[] table = new ushort[256];
          ushort initialValue = 0;

          public CRC_CITT(InitialCrcValue initialValue)
        {
            this.initialValue = (ushort)initialValue;

            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if (((temp ^ a) & 0x8000) != 0)
                    {
                        temp = (ushort)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                    a <<= 1;
                }
                table[i] = temp;
            }
        }


        public byte[] ComputeChecksumBytes(byte[] bytes, int offset, int length)
        {
            ushort crc = ComputeChecksum(bytes, offset, length);
            // BitConverter uses the machine's byte order, so on little-endian hardware the low CRC
            // byte comes first.
            return BitConverter.GetBytes(crc);
        }
    }
}
