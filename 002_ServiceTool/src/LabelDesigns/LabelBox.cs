/*
 * Builds a label image with an article-number barcode above a serial-number barcode, each under a
 * small caption. The constructor starts a long-running task that creates both GenerateBarcode
 * objects, sizes the result from their bitmaps and draws them. Callers poll ready() and read
 * getBitmap() only after it returns true. Until then getBitmap() returns a 1x1 placeholder.
 */
using ServiceTool.Generate_barcode;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace ServiceTool.LabelDesigns
{
    public class LabelBox : IDisposable
    {
        string _artNumber = "";
        string _serialNumber = "";

        /// <summary>
        /// Placeholder returned by getBitmap until generate_thread replaces it with the drawn
        /// label.
        /// </summary>
        Bitmap result = new Bitmap(1,1);

        GenerateBarcode ArtNo = null;
        GenerateBarcode SerialNo = null;

        /// <summary>
        /// Becomes true only as the last step of generate_thread, after the label has been drawn
        /// into result.
        /// </summary>
        bool generated = false;

        public LabelBox(string artNumber, string SerialNumber)
        {
            _artNumber = artNumber;
            _serialNumber = SerialNumber;

            generated = false;

            // The constructor returns at once while drawing continues on the task, so callers must
            // check ready() before using getBitmap().
            new Task(() => generate_thread(), TaskCreationOptions.LongRunning).Start();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the two barcode generators are released, and each is null-checked because disposal
        /// can happen before the task has created it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ArtNo != null)
                    ArtNo.Dispose();
                if (SerialNo != null)
                    SerialNo.Dispose();
            }
        }

        public bool ready()
        {
            return generated;
        }

        public Bitmap getBitmap()
        {
            return result;
        }

        private void generate_thread()
        {
            ArtNo = new GenerateBarcode(_artNumber);
            SerialNo = new GenerateBarcode(_serialNumber);

            Bitmap artno_bm = ArtNo.getBitmap();
            Bitmap serialno_bm = SerialNo.getBitmap();

            Font drawLableFont = new Font("Microsoft Sans Serif", 7);

            // Both barcodes are scaled to 67% of the article barcode width; for a 300 px wide
            // barcode this gives 201 px.
            int width = Convert.ToInt32(artno_bm.Width * 0.67);
            int s1_height = artno_bm.Height;
            int s2_height = serialno_bm.Height;
            // The label stacks two sections, so its height is the sum of the two barcode heights.
            int height = s1_height + s2_height;

            result = new Bitmap(width, height);
            // This sets only the DPI metadata; the pixel size stays width by height.
            result.SetResolution(2000, 2000);

            using (Graphics gx = Graphics.FromImage(result))
            {
                gx.DrawString("Art. no.:", drawLableFont, Brushes.Black, new PointF(0, 0));
                // The barcode is drawn 10 px lower so it sits below the caption drawn at the top.
                gx.DrawImage(artno_bm, new Rectangle(0, 10, width, s1_height));

                gx.DrawString("Serial no.:", drawLableFont, Brushes.Black, new PointF(0, s1_height));
                gx.DrawImage(serialno_bm, new Rectangle(0, s1_height + 30, width, s2_height));
            }

            generated = true;
        }
    }
}
