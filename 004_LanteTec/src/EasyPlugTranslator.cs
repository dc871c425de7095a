/*
 * Packs a byte grid into a bitmap with 1 bit per pixel and wraps it in EasyPlug text commands,
 * returning the whole job as one byte array. Rows come from the array's first dimension and
 * columns from its second, and any nonzero pixel becomes a set bit. Text and raw bitmap bytes
 * share one MemoryStream, so the writer is flushed before each direct stream write to keep them in
 * order.
 */
using System.IO;
using System.Text;

namespace LanteTec
{
    public class EasyPlugTranslator : ITranslator
    {
        /// <summary>
        /// 이미지를 EasyPlug 언어로 변환
        /// </summary>
        public byte[] TranslateImage(byte[,] source, int dpi)
        {
            int PixelWidth = source.GetLength(1);
            int PixelHeight = source.GetLength(0);
            // Rows are padded to whole bytes, so a width of 10 gives 10/8 = 1 plus 1 for the
            // remainder, or 2 bytes per row.
            int bmpWidth = (PixelWidth / 8) + (PixelWidth % 8 == 0 ? 0 : 1);

            byte[] bitmap = new byte[PixelHeight * bmpWidth];

            for (int i = 0; i < PixelHeight; i++)
            {
                for (int j = 0; j < PixelWidth; j++)
                {

                    if (source[i, j] != 0)
                    {

                        //검정색
                        // bmp을 구하기 위해서는 byte단위로 저장해야 하므로 하나의 바이트단위로 구한다.
                        int bmpIndex = (i * bmpWidth) + (j / 8);

                        //1바이트에 저장하려면 8로 나눠줘야 하는데 나눈 몫에 대한 나머지 만큼 Shift 해줘야 한다.

                        int shiftIndex = 7 - (j % 8);

                        // Bits fill from the most significant end, so column 9 lands in byte 1 of
                        // its row with shift 6, which is mask 0x40.
                        bitmap[bmpIndex] = (byte)(bitmap[bmpIndex] | (1 << shiftIndex));

                    }

                }

            }

            using (MemoryStream ms = new MemoryStream())
            {

                using (StreamWriter sw = new StreamWriter(ms, Encoding.ASCII))
                {

                    sw.WriteLine("#!A1#!DC");
                    sw.WriteLine("#ERN/1//0");

                    sw.Write(string.Format("#T00.00 #J00.00 #YIB{0}/{1}/", PixelHeight, bmpWidth));
                    sw.Flush();

                    sw.WriteLine("#Z");
                    sw.Flush();
                    ms.Write(bitmap, 0, bitmap.Length);
                    ms.Flush();

                    sw.WriteLine("#Q1#G");
                    sw.WriteLine("#!P1");
                    sw.Flush();

                    return ms.ToArray();
                }

            }

        }

    }

}
