/*
 * Builds a label bitmap whose only content is the text "PULSE ONLY", drawn on a background task
 * that the constructor starts. The caller polls ready() and takes getBitmap() once it is true;
 * before that, getBitmap() returns the 1x1 placeholder. Dispose releases the barcode generator
 * field if it is set.
 */
using ServiceTool.Generate_barcode;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace ServiceTool.LabelDesigns
{
    internal class LabelPulse : IDisposable
    {
        private GenerateBarcode SerialNo;

        private string _artNumber = "";
        private string _serialNumber = "";
        private Bitmap result = new Bitmap(1, 1);
        private bool generated = false;

        public LabelPulse(string artNumber, string SerialNumber)
        {
            _artNumber = artNumber;
            _serialNumber = SerialNumber;
            generated = false;

            Task.Factory.StartNew(() => generate_thread(), TaskCreationOptions.LongRunning);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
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
            Font fSmall = new Font("Microsoft Sans Serif", 6.1f);


            int H = 1800;

            // The width is borrowed from the Logo_Header resource, so this label matches the other
            // designs built from that logo.
            int W = (ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header") as Bitmap).Width;


            // A new Bitmap starts fully transparent, so everything except the text stays
            // transparent unless the consumer fills it.
            result = new Bitmap(W, H);
            result.SetResolution(2000, 2000);

            using (Graphics graph = Graphics.FromImage(result))
            {
                float Y = 0;

                // At 2000 dpi, 6.1 pt is about 169 px; the text starts at x=2000 on the top edge.
                graph.DrawString("PULSE ONLY", fSmall, Brushes.Black, new PointF(2000, 0));

            }


            generated = true;
        }
    }
}
