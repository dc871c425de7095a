/*
 * Converts the pixel grid into a single ZPL II label. Only pixels exactly equal to 0xff set a bit,
 * and the packed rows are hex-encoded. The result is placed at origin 0,0 in a ^GF graphic field
 * before one copy is printed. The finished command string is returned as UTF-8 bytes.
 */
using System.Text;

namespace LanteTec
{
    /// <summary>
    /// ZPL2 언어형식으로 이미지 변환
    /// </summary>
    public class ZPL2Translator : ITranslator
    {
        /// <summary>
        /// 이미지 변환
        /// </summary>
        public byte[] TranslateImage(byte[,] source, int dpi)
        {
            int PixelWidth = source.GetLength(1);
            int PixelHeight = source.GetLength(0);
            int bmpWidth = PixelWidth / 8 + (PixelWidth % 8 == 0 ? 0 : 1);

            byte[] tmpData = new byte[PixelHeight * bmpWidth];

            for (int i = 0; i < PixelHeight; i++)
            {

                for (int j = 0; j < PixelWidth; j++)
                {

                    if (source[i, j] == 0xff)
                    {
                        //검정색
                        // bmp을 구하기 위해서는 byte단위로 저장해야 하므로 하나의 바이트단위로 구한다.
                        int bmpIndex = (i * bmpWidth) + (j / 8);

                        //1바이트에 저장하려면 8로 나눠줘야 하는데 나눈 몫에 대한 나머지 만큼 Shift 해줘야 한다.
                        int shiftIndex = 7 - (j % 8);

                        tmpData[bmpIndex] = (byte)(tmpData[bmpIndex] | (1 << shiftIndex));
                    }

                }

            }

            // Each packed byte becomes two uppercase hex characters, in row order.
            StringBuilder bitmap = new StringBuilder(tmpData.Length * 2);
            foreach (byte b in tmpData)
                bitmap.Append(b.ToString("X2"));

            StringBuilder sb = new StringBuilder();

            sb.Append("^XA");
            sb.Append("^FO0,0");
            sb.Append("^GFa,");
            // The total byte count appears twice, then the bytes per row: a 10×3 image packs to 2
            // bytes per row and 6 bytes in total, giving "^GFa,6,6,2," followed by 12 hex
            // characters.
            sb.Append(tmpData.Length);
            sb.Append(",");
            sb.Append(tmpData.Length);
            sb.Append(",");
            sb.Append(bmpWidth);
            sb.Append(",");
            sb.Append(bitmap.ToString());
            sb.Append("^PQ1,0,0,Y^XZ");

            return Encoding.UTF8.GetBytes(sb.ToString());
        }

    }

}
