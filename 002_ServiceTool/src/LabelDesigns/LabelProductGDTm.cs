/*
 * Renders a text-only product label on a background task that the constructor starts. It draws a
 * logo with address text, then article number, serial number, manufacture month and origin rows in
 * a left column. Divider lines set off a right column that holds two icon images, all on a
 * 2000-dpi canvas. Unlike the other designs, a continuation records any exception and still sets
 * the ready flag. The caller can therefore poll ready() to completion, and getBitmap() rethrows
 * the failure instead of returning the placeholder.
 */
using ServiceTool.Generate_barcode;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace ServiceTool.LabelDesigns
{
    internal class LabelProductGDTm : IDisposable
    {
        private GenerateBarcode SerialNo;

        private string _artNumber = "";
        private string _serialNumber = "";
        private Bitmap result = new Bitmap(1, 1);
        private bool generated = false;
        private Exception error = null;

        public LabelProductGDTm(string artNumber, string SerialNumber)
        {
            _artNumber = artNumber;
            _serialNumber = SerialNumber;
            generated = false;

            // Runs only when the task faults. It stores the task's AggregateException and flips
            // generated, so ready() returns true on failure as well as on success.
            Task.Factory.StartNew(() => generate_thread(), TaskCreationOptions.LongRunning)
                .ContinueWith(t => { error = t.Exception; generated = true; }, TaskContinuationOptions.OnlyOnFaulted);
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
            // A recorded failure surfaces here as an InvalidOperationException wrapping the
            // original exception.
            if (error != null)
                throw new InvalidOperationException("Label generation failed.", error);
            return result;
        }
        private void generate_thread()
        {
            Font fQR = new Font("Microsoft Sans Serif", 4.9f);
            Font fArt = new Font("Microsoft Sans Serif", 5f);
            Font fSmall = new Font("Microsoft Sans Serif", 6f);
            string manf = DateTime.Now.ToString("yyyy-MMM", new System.Globalization.CultureInfo("en-US")).ToUpper();

            int width_ce = (ServiceTool.Properties.Resources.ResourceManager.GetObject("ce") as Bitmap).Width;
            int height_ce = (ServiceTool.Properties.Resources.ResourceManager.GetObject("ce") as Bitmap).Height;
            int width_nw = (ServiceTool.Properties.Resources.ResourceManager.GetObject("nowaste") as Bitmap).Width;
            int height_nw = (ServiceTool.Properties.Resources.ResourceManager.GetObject("nowaste") as Bitmap).Height;

            int width_logo = (ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header_gdtm") as Bitmap).Width;
            int height_logo = (ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header_gdtm") as Bitmap).Height;


            // Fixed 1800-px height; the vertical divider below is drawn past it, and GDI+ clips
            // the excess.
            int H = 1800;

            // The canvas width comes from the Logo_Header resource, not the Logo_Header_gdtm logo
            // drawn on it.
            int W = (ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header") as Bitmap).Width;


            result = new Bitmap(W, H);
            result.SetResolution(2000, 2000);

            using (Graphics graph = Graphics.FromImage(result))
            {
                float Y = 0;


                graph.DrawImage(ServiceTool.Properties.Resources.ResourceManager.GetObject("Logo_Header_gdtm") as Bitmap, new Rectangle(0, 0, width_logo, height_logo));
                graph.DrawString("Samplestraat 1\r\nNL-0000 AA Sampletown\r\nwww.labelvendor.example", fQR, Brushes.Black, new PointF(2000, 0));

                Y += height_logo + 50;

                // Full-width 15-px rule under the logo, followed by a vertical rule at x=2800 that
                // separates the text column from the icon column.
                graph.DrawLine(new Pen(Color.Black, 15), 0, Y, W, Y);
                graph.DrawLine(new Pen(Color.Black, 15), 2800, Y, 2800, H+150);

                Y += 100;
                



                graph.DrawString("Art. no.:", fSmall, Brushes.Black, new PointF(0, Y));
                // The article number is split over two lines: characters 0–5, then everything from
                // index 7 on. "123456-78" prints as "123456" and "78". A number shorter than 7
                // characters throws, which takes the fault path above.
                graph.DrawString(_artNumber.Substring(0, 6), fSmall, Brushes.Black, new PointF(900, Y));
                Y += graph.MeasureString("Art. no.:", fSmall).Height + 25;
                graph.DrawString(_artNumber.Substring(7), fSmall, Brushes.Black, new PointF(900, Y));
                Y += graph.MeasureString(_artNumber.Substring(6), fSmall).Height + 25;
                graph.DrawString("Serial no.:", fSmall, Brushes.Black, new PointF(0, Y));
                graph.DrawString(_serialNumber, fSmall, Brushes.Black, new PointF(900, Y));
                Y += graph.MeasureString("Serial no.: ", fSmall).Height + 25;

                graph.DrawString("Manufact.:", fSmall, Brushes.Black, new PointF(0, Y));
                graph.DrawString(manf, fSmall, Brushes.Black, new PointF(900, Y));
                Y += graph.MeasureString("Manufact.: ", fSmall).Height + 25;
                graph.DrawString("Made in The Netherlands", fSmall, Brushes.Black, new PointF(0, Y));
                Y += graph.MeasureString("Made in The Netherlands", fSmall).Height + 25;

                // The icons are placed from the logo height, not from Y. With a 500-px logo and a
                // 400-px CE mark, the CE mark spans y 750–1150 and the no-waste icon starts at y
                // 1300, 150 px below it.
                graph.DrawImage(ServiceTool.Properties.Resources.ResourceManager.GetObject("ce") as Bitmap, new Rectangle(2950, height_logo + 250, width_ce, height_ce));
                graph.DrawImage(ServiceTool.Properties.Resources.ResourceManager.GetObject("nowaste") as Bitmap, new Rectangle(3100, height_logo + height_ce + 400, width_nw, height_nw));

            }

            generated = true;
        }
    }
}
