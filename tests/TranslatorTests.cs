/*
 * Checks that three label-printer translators turn one small black-and-white grid at 203 dpi into
 * exact command bytes. Each test compares the whole output, so any change to headers, order or bit
 * packing fails it.
 */
using System.Linq;
using System.Text;
using LanteTec;
using Xunit;

namespace Tests
{
    public class TranslatorTests
    {
        // 2 rows x 10 columns: black (0xFF) at row 0 column 0 and row 1 column 9.
        static byte[,] Grid()
        {
            var g = new byte[2, 10];
            g[0, 0] = 0xFF;
            g[1, 9] = 0xFF;
            return g;
        }

        static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

        [Fact]
        public void Tsc_writes_size_and_the_inverted_bitmap_between_its_commands()
        {
            var bytes = new TSCTranslator().TranslateImage(Grid(), 203);
            // Each row packs into two bytes with black as 0 and white as 1. 0x7F clears only
            // column 0, 0xC0 sets columns 8 and 9, and the six padding bits stay 0.
            var expected = Ascii("SIZE 1.3 mm, 0.3 mm\r\nDIRECTION 1,0\r\nCLS\r\nBITMAP 0,0,2,2,1,")
                .Concat(new byte[] { 0x7F, 0xC0, 0xFF, 0x80 })
                .Concat(Ascii("\r\nPRINT 1,1\r\n")).ToArray();
            Assert.Equal(expected, bytes);
        }

        [Fact]
        public void Zpl2_writes_the_graphic_field_as_hex()
        {
            var text = Encoding.ASCII.GetString(new ZPL2Translator().TranslateImage(Grid(), 203));
            // Same packing with black as 1: 80 00 for row 0, then 00 40 for column 9 of row 1.
            Assert.Equal("^XA^FO0,0^GFa,4,4,2,80000040^PQ1,0,0,Y^XZ", text);
        }

        [Fact]
        public void EasyPlug_writes_the_bitmap_after_its_header()
        {
            var nl = System.Environment.NewLine;
            var bytes = new EasyPlugTranslator().TranslateImage(Grid(), 203);
            // Header and trailer use Environment.NewLine, so the expected bytes follow the
            // platform's line ending.
            var expected = Ascii("#!A1#!DC" + nl + "#ERN/1//0" + nl + "#T00.00 #J00.00 #YIB2/2/#Z" + nl)
                .Concat(new byte[] { 0x80, 0x00, 0x00, 0x40 })
                .Concat(Ascii("#Q1#G" + nl + "#!P1" + nl)).ToArray();
            Assert.Equal(expected, bytes);
        }
    }
}
