/*
 * Renders a DataMatrix symbol without human-readable text onto a fixed 6000 x 900 bitmap at 2000
 * dpi in the constructor, for getBitmap to return. Dispose releases nothing, so that bitmap
 * remains usable afterwards.
 */
using System;
using System.Drawing;
using ZintNet;

namespace ServiceTool.Generate_barcode
{
    class GenerateDataMatrix : IDisposable
    {
        private Bitmap barcodeBitmap;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        /// <summary>
        /// Generates a DataMatrix image from the input.
        /// </summary>
        /// <param name="data">The string to be converted to a barcode</param>
        public GenerateDataMatrix(string data)
        {
            Symbology sym = Symbology.DataMatrix;

            ZintNetLib barcodeWriter = new ZintNetLib();
            string text = data;

            // create a bitmap with the barcode
            barcodeBitmap = new Bitmap(6000, 900);
            // The bitmap is created before the data check, so null or empty data, or a ZintNet
            // error, leaves a blank bitmap rather than null.
            barcodeBitmap.SetResolution(2000, 2000);

            using (Graphics g = Graphics.FromImage(barcodeBitmap)) // create graphics from bitmap
            {

                // The writer has just been constructed, so in practice only the text test decides
                // whether anything is drawn.
                if (barcodeWriter != null && !string.IsNullOrEmpty(text))
                {
                    try
                    {
                        barcodeWriter.Multiplier = 2;
                        barcodeWriter.BarcodeHeight = 5;
                        barcodeWriter.BarcodeColor = Color.Black;
                        barcodeWriter.TextVisible = false;
                        barcodeWriter.EncodingMode = EncodingMode.Automatic;
                        barcodeWriter.OptionalCheckDigit = false;
                        // The module size is fixed, unlike the length-dependent one in the Code
                        // 128 generator, so the symbol grows with the amount of data and is drawn
                        // from the top-left corner.
                        barcodeWriter.ElementXDimension = (float)0.264583;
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
        /// <summary>
        /// Gets the bitmap for the barcode
        /// </summary>
        /// <returns>The bitmap for the barcode</returns>
        public Bitmap getBitmap()
        {
            return barcodeBitmap;
        }
    }
}
