/*
 * Renders a product label bitmap on a background task that the constructor starts. The task turns
 * the serial number into a barcode image, then stacks a logo with address text, the article
 * number, the barcode with its caption, and a manufacture month on a 2000-dpi canvas. The caller
 * polls ready() and reads getBitmap() once it is true; until then getBitmap() returns a 1x1
 * placeholder. Dispose releases the barcode generator if the task has created it.
 */
using ServiceTool.Generate_barcode;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace ServiceTool.LabelDesigns
{
    internal class LabelProduct : IDisposable
    {
        private GenerateBarcode SerialNo;

        private string _artNumber = "";
        private string _serialNumber = "";
        private Bitmap result = new Bitmap(1, 1);
        private bool generated = false;

        public LabelProduct(string artNumber, string SerialNumber)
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
            SerialNo = new GenerateBarcode(_serialNumber);


            Bitmap serial = SerialNo.getBitmap();

            Font fQR = new Font("Microsoft Sans Serif", 4.5f);
            Font fSmall = new Font("Microsoft Sans Serif", 5f);
            // Formats the year and the English month abbreviation in the en-US culture, then
            // upper-cases it, so the month reads like "MAR" whatever the machine's locale.
            string manf = DateTime.Now.ToString("yyyy-MMM", new System.Globalization.CultureInfo("en-US")).ToUpper();

            int width_logo = (ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header") as Bitmap).Width;
            int height_logo = (ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header") as Bitmap).Height;
            // The barcode is squeezed to 67% of its width while keeping its height; a 3000-px
            // barcode is drawn 2010 px wide. The canvas takes this width.
            int width_serial = Convert.ToInt32(serial.Width * 0.67);
            int height_serial = serial.Height;


            // Twice the barcode height leaves room for the logo, the text lines and the barcode
            // itself.
            int H = height_serial * 2;


            result = new Bitmap(width_serial, H);
            result.SetResolution(2000, 2000);

            using (Graphics graph = Graphics.FromImage(result))
            {
                float Y = 0;


                graph.DrawImage(ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header") as Bitmap, new Rectangle(0, (int)Y, width_logo, height_logo));
                graph.DrawString("Samplestraat 1\r\nNL-0000 AA Sampletown\r\nwww.labelvendor.example", fQR, Brushes.Black, new PointF(2150, Y + 25));

                // Advances past the logo plus a 100-px gap; every later row is placed relative to
                // this running Y.
                Y += height_logo + 100;

                graph.DrawString("Art. no.:   " + _artNumber, fSmall, Brushes.Black, new PointF(0, Y));
                Y += graph.MeasureString("Art. no.: ", fSmall).Height + 25;
                graph.DrawString("Serial no.:", fSmall, Brushes.Black, new PointF(0, Y + 25));
                
                graph.DrawImage(serial, new Rectangle(0, (int)Y + 5, width_serial, height_serial));
                // Steps back 50 px from the barcode's bottom edge, so the last text row sits
                // slightly inside the barcode's drawn area.
                Y += height_serial - 50;

                graph.DrawString("Manufact.: " + manf, fSmall, Brushes.Black, new PointF(0, Y));
                graph.DrawString("Made in The Netherlands", fSmall, Brushes.Black, new PointF(1950, Y));
            }

            generated = true;
        }
    }
}
