/*
 * Renders a PCB label bitmap on a background task that the constructor starts. The task builds a
 * data-matrix symbol from the serial number and a QR code from the URL, then draws both with
 * caption text onto a 2000-dpi canvas. Callers poll ready() until it returns true and only then
 * call getBitmap(); before that, getBitmap() returns the 1x1 placeholder. Dispose releases
 * whichever code generators the task has already created.
 */
using ServiceTool.Generate_barcode;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace ServiceTool.LabelDesigns
{
    internal class LabelPCB : IDisposable
    {
        private GenerateDataMatrix SerialNo;
        private GenerateQR url;

        private string _serialNumber = "";
        private string _url = "";
        private Bitmap result = new Bitmap(1, 1);
        private bool generated = false;

        public LabelPCB(string SerialNumber, string url)
        {
            _serialNumber = SerialNumber;
            // The parameter url hides the field of the same name, so this stores the string, not a
            // generator.
            _url = url;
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
                if (url != null)
                    url.Dispose();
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
            SerialNo = new GenerateDataMatrix(_serialNumber);
            url = new GenerateQR(_url);


            Bitmap serialno = SerialNo.getBitmap();
            Bitmap urlqr = url.getBitmap();

            Font fSmall = new Font("Microsoft Sans Serif", 7f);

            // Scales the data matrix by 1.3 and rounds, so a 1000-px symbol becomes 1300 px. The
            // canvas is this wide, so GDI+ clips anything drawn beyond it, including the QR placed
            // from x=2000.
            int width_sno = Convert.ToInt32(serialno.Width * 1.3);
            int height_sno = Convert.ToInt32(serialno.Height * 1.3);

            int width_url = Convert.ToInt32(2.0 * 900);
            int height_url = Convert.ToInt32(2.0 * 900);

            result = new Bitmap(width_sno, height_url);
            // At 2000 dpi, a 7 pt font is about 194 px tall, which is why offsets such as 400 are
            // in the hundreds.
            result.SetResolution(2000, 2000);

            using (Graphics graph = Graphics.FromImage(result))
            {
                float Y = 0;


                graph.DrawString("Serial no.:" + Environment.NewLine + _serialNumber, fSmall, Brushes.Black, new PointF(0, Y));
                Y += graph.MeasureString("Serial no.:" + Environment.NewLine + _serialNumber, fSmall).Height + 400;


                graph.DrawImage(serialno, new Rectangle(0, (int)Y, width_sno, height_sno));
                if (urlqr != null)
                    graph.DrawImage(urlqr, new Rectangle(2000, 0, width_url, height_url));
            }

            using (Graphics graph = Graphics.FromImage(result))
            {
                // After rotating by -90, the point (-1500, 1500) lands at canvas pixel (1500,
                // 1500), and the text runs upward from there.
                graph.RotateTransform(-90f);
                graph.DrawString("E-mailsetting:", fSmall, Brushes.Black, new PointF(-1500, 1500));
            }


            // Set only after both drawing passes, so ready() never reports a half-drawn bitmap.
            generated = true;
        }
    }
}
