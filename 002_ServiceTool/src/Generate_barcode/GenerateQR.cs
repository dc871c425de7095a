/*
 * Builds a QR code with medium error correction and no text, then draws it into a bitmap sized
 * from the symbol's own dimensions, for getBitmap to return. Creation and drawing are separate
 * steps. Null or empty data, or a creation error, stops the constructor with barcodeBitmap left
 * null. A drawing error is reported, but the allocated bitmap is still kept. Dispose releases
 * nothing.
 */
using System;
using System.Linq;
using System.Drawing;
using ZintNet;
using System.Windows.Forms;

namespace ServiceTool.Generate_barcode
{
    class GenerateQR : IDisposable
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
        /// Generates a QR code from the input
        /// </summary>
        /// <param name="data">The string to be converted to a barcode</param>
        public GenerateQR(string data)
        {
            Symbology sym = Symbology.QRCode;
            ZintNetLib barcodeWriter = new ZintNetLib();
            string text = data;
            // Null or empty data returns without any message, so getBitmap then returns null and
            // callers must check for it.
            if (barcodeWriter != null && !string.IsNullOrEmpty(text))
            {
                try
                {
                    barcodeWriter.Multiplier = 1;
                    barcodeWriter.BarcodeColor = Color.Black;
                    barcodeWriter.TextVisible = false;
                    barcodeWriter.EncodingMode = EncodingMode.Automatic;
                    // Medium error correction lets a reader recover the data when roughly 15% of
                    // the symbol is damaged, at the cost of a larger symbol than Low.
                    barcodeWriter.QRCodeErrorLevel = QRCodeErrorLevel.Medium;
                    barcodeWriter.OptionalCheckDigit = false;
                    barcodeWriter.ElementXDimension = (float)0.264583;
                    barcodeWriter.CreateBarcode(sym, text);
                }
                catch (ZintNetDLLException ex)
                {
                    // Creation errors are shown to the user and no bitmap is built.
                    // Drawing errors are shown to the user as well.
                    string executeException = ex.Message;
                    if (ex.InnerException != null)
                        executeException += ex.InnerException.Message;
                    MessageBox.Show(executeException, "Error creating QR code", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else return;

            // create a bitmap with the barcode
            Bitmap temp = new Bitmap(2000, 2000);
            // Errors from this first draw are reported to the user, but construction continues to
            // the sized bitmap below.
            temp.SetResolution(2000, 2000);
            using (Graphics g = Graphics.FromImage(temp)) // create graphics from bitmap
            {
                try
                {
                    barcodeWriter.DrawBarcode(g, new PointF(0, 0));
                }
                catch (ZintNetDLLException ex)
                {
                    string executeException = ex.Message + (ex.InnerException != null ? ex.InnerException.Message : "");
                    MessageBox.Show(executeException, "Error creating QR code", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Each side is the writer's reported width or height times 100 pixels; the int cast
            // applies before the multiplication, so a width of 5.8 becomes 500, not 580.
            barcodeBitmap = new Bitmap((int)barcodeWriter.getWidth() * 100, (int)barcodeWriter.getHeight() * 100);
            barcodeBitmap.SetResolution(2000, 2000);
            using (Graphics g = Graphics.FromImage(barcodeBitmap)) // create graphics from bitmap
            {
                try
                {
                    // Draws at the origin, so the symbol fills the bitmap from its top-left
                    // corner; on error the bitmap stays allocated but undrawn.
                    barcodeWriter.DrawBarcode(g, new PointF(0, 0));
                }
                catch (ZintNetDLLException ex)
                {
                    string executeException = ex.Message + (ex.InnerException != null ? ex.InnerException.Message : "");
                    MessageBox.Show(executeException, "Error creating QR code", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Gets the bitmap for the QR code
        /// </summary>
        /// <returns>The bitmap for the QR code</returns>
        public Bitmap getBitmap()
        {
            return barcodeBitmap;
        }
    }
}
