/*
 * Builds a TSC-style print job. The pixel grid is packed into 1-bit rows, with a bit set for each
 * pixel equal to zero. Text commands then size the label in millimetres, clear the buffer and
 * print one copy. Text goes through a StreamWriter and the bitmap goes straight into the same
 * MemoryStream, so each flush keeps the bytes in write order.
 */
using System.IO;
using System.Text;

namespace LanteTec
{
    public class TSCTranslator : ITranslator
    {
        public byte[] TranslateImage(byte[,] source, int dpi)
        {
            int PixelWidth = source.GetLength(1);
            int PixelHeight = source.GetLength(0);
            int bmpWidth = (PixelWidth / 8) + (PixelWidth % 8 == 0 ? 0 : 1);

            byte[] bitmap = new byte[PixelHeight * bmpWidth];

            for (int i = 0; i < PixelHeight; i++)
            {
                for (int j = 0; j < PixelWidth; j++)
                {
                    if (source[i, j] == 0)
                    {
                        //검정색
                        // bmp을 구하기 위해서는 byte단위로 저장해야 하므로 하나의 바이트단위로 구한다.
                        int bmpIndex = (i * bmpWidth) + (j / 8);

                        //1바이트에 저장하려면 8로 나눠줘야 하는데 나눈 몫에 대한 나머지 만큼 Shift 해줘야 한다.
                        int shiftIndex = 7 - (j % 8);

                        bitmap[bmpIndex] = (byte)(bitmap[bmpIndex] | (1 << shiftIndex));

                    }
                }
            }

            // Dots per millimetre: at 254 dpi this is 10, so a 400-pixel-wide image gives a SIZE
            // of 40.0 mm, and a dpi of 0 makes the sizes infinite.
            float dotToMm = dpi / 25.4f;

            using (MemoryStream ms = new MemoryStream(1024))
            {
                // With no byte-order mark the output starts directly with SIZE, and every
                // WriteLine ends in CRLF.
                using (StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false))
                {
                    NewLine = "\r\n"
                })
                {

                    // Fixes the decimal separator to a dot, whatever the current culture.
                    var numberFormat = new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." };
                    sw.WriteLine("SIZE {0} mm, {1} mm",
                        (PixelWidth / dotToMm).ToString("N1", numberFormat),
                        (PixelHeight / dotToMm).ToString("N1", numberFormat));

                    sw.WriteLine("DIRECTION 1,0");
                    sw.WriteLine("CLS");
                    sw.Write($"BITMAP 0,0,{bmpWidth},{PixelHeight},1,");
                    sw.Flush();

                    ms.Write(bitmap, 0, bitmap.Length);
                    ms.Flush();

                    // Ends the binary block with CRLF so that PRINT starts on its own line.
                    sw.WriteLine();
                    sw.WriteLine("PRINT 1,1");
                    sw.Flush();

                    return ms.ToArray();
                }

            }
        }
    }
}
