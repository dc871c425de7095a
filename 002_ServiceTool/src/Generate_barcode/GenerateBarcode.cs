/*
 * Renders a Code 128 barcode, with its text printed below, onto a fixed 6000 x 900 bitmap at 2000
 * dpi in the constructor, and getBitmap returns that bitmap. Dispose releases nothing, so the
 * bitmap stays usable after disposal.
 */
using System;
using System.Drawing;
using ZintNet;

namespace ServiceTool.Generate_barcode
{
    class GenerateBarcode : IDisposable
    {
        private Bitmap barcodeBitmap;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Generates a barcode image from the input.
        /// Generates barcode width dependent on the lenght of the input string
        /// </summary>
        /// <param name="data">The string to be converted to a barcode</param>
        public GenerateBarcode(string data)
        {
            Symbology sym = Symbology.Code128;
            ZintNetLib barcodeWriter = new ZintNetLib();
            string text = data;

            // The bitmap is created before the data check, so null or empty data, or a ZintNet
            // error during creation or drawing, still yields a blank 6000 x 900 bitmap.
            barcodeBitmap = new Bitmap(6000, 900);
            barcodeBitmap.SetResolution(2000, 2000);

            using (Graphics g = Graphics.FromImage(barcodeBitmap)) // create graphics from bitmap
            {
                if (barcodeWriter != null && !string.IsNullOrEmpty(text))
                {
                    try
                    {
                        Font font = new Font("Arial", 10, FontStyle.Regular);
                        barcodeWriter.Multiplier = 2;
                        barcodeWriter.BarcodeHeight = 5;
                        barcodeWriter.TextMargin = 0;
                        barcodeWriter.BarcodeColor = Color.Black;
                        barcodeWriter.BarcodeTextColor = Color.Black;
                        barcodeWriter.Font = font;
                        barcodeWriter.TextVisible = true;
                        barcodeWriter.TextPosition = TextPosition.BelowBarcode;
                        barcodeWriter.EncodingMode = EncodingMode.Automatic;
                        barcodeWriter.OptionalCheckDigit = false;
                        // The narrow-bar width shrinks as the text grows, so the overall width
                        // grows far less than the text: 10 characters give 0.2116664 and 20 give
                        // 0.1058332. The empty-text check above rules out a division by zero.
                        barcodeWriter.ElementXDimension = (float)(2.116664 / text.Length);
                        barcodeWriter.CreateBarcode(sym, text);
                        barcodeWriter.DrawBarcode(g, new PointF(0, 0));
                    }
                    catch (ZintNetDLLException ex)
                    {
                        string executeException = ex.Message;
                        if (ex.InnerException != null)
                            executeException += ex.InnerException.Message;
                    }
                }
            }
        }

        public Bitmap getBitmap()
        {
            return barcodeBitmap;
        }

    }
}
