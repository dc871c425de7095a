namespace ServiceTool.stickerPrint
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Drawing.Printing;
    using System.Threading.Tasks;

    using ServiceTool.LabelDesigns;
    using ServiceTool.print;
    using ServiceTool.UrlGenerator;

    /** \class stickerPrinter
     *  \brief  Class to generate sticker designs and print them based on modem types.
     */ 
    class stickerPrinter: IDisposable
    {
        // Dynamic bitmap to store sticker design pixels.
        private Bitmap preview;
        // To check if the bitmap generated is complete.
        private Boolean generated = false;
        private LabelBox label_outside;
        private LabelProduct label_product;
        private LabelProductGDTm label_product_gdtm;
        private LabelPCB label_pcb;
        private urlGenerator url;

        private printer printer;

        private BaseForm.ModemTypes modem_type;

        private string serialNumber = "";
        private string artNumber = "";
        private string artName = "";

        // To make sticker visible or invisible during printing
        private bool sticker_1_enable = true;
        private bool sticker_2_enable = true;
        private bool sticker_3_enable = true;
        private bool sticker_4_enable = false;
        /// <summary>
        /// This stays null when the four-argument constructor is used, so generate_thread then
        /// skips the notification.
        /// </summary>
        private Action<Bitmap> callback = null;
        /* 
         * 
         * Constructor 
         * Additional Action 'Callback Function' is added to this constructor.
         * 
         */
        public stickerPrinter(string serial, string artNo, string artNoName, BaseForm.ModemTypes type, Action<Bitmap> callbackFunction)
        {
            // Setup assigned callback function.
            this.callback = callbackFunction;

            _stickerPrinter(serial, artNo, artNoName, type);
        } // End of stickerPrinter

        /* 
         * 
         * Constructor Overloadin.
         * No Addintional functions to be called back.
         * 
         */
        public stickerPrinter(string serial, string artNo, string artNoName, BaseForm.ModemTypes type)
        {
            _stickerPrinter(serial, artNo, artNoName, type);
        } // End of stickerPrinter

        /* 
         * 
         * Stciker printer common setup.
         * This function is called by both stickerPrinter constructors.
         * 
         */
        private void _stickerPrinter(string serial, string artNo, string artNoName, BaseForm.ModemTypes type)
        {
            // Initialize variable
            this.serialNumber = serial;
            this.artNumber = artNo;
            this.artName = artNoName;
            this.modem_type = type;
            this.printer = new printer();
            this.url = new urlGenerator();

            // Generate sticker design for every type, and store under given object.
            this.label_outside = new LabelBox(this.artNumber, this.serialNumber);
            this.label_product = new LabelProduct(this.artName, this.serialNumber);
            this.label_product_gdtm = new LabelProductGDTm(this.artName, this.serialNumber);
            // The PCB label is the only one that takes a URL. It is built from the serial number
            // and the configured printingBOaddress setting.
            this.label_pcb = new LabelPCB(this.serialNumber, this.url.getUrlFromSerial(this.serialNumber, ServiceTool.Properties.Settings.Default.printingBOaddress));
            // This is reset before the task starts. print() and getPreview() spin on it until
            // generate_thread sets it.
            this.generated = false;

            // LongRunning hints the scheduler to give the task its own thread. generate_thread
            // busy-waits on label readiness and would otherwise hold a pool thread.
            Task t = new Task(() => generate_thread(), TaskCreationOptions.LongRunning);
            t.Start();
        } // End of _stickerPrinter

        /* 
         * Standard dispose() function for object deletion.
         * GC.SuppressFinalize(this) notify GC that the destructor is already run.
         * Only dispose() is called, dispose(bool disposing) is called in destructor finalize().
         */
        public void Dispose()
        {
            Dispose(true);
            // This class has no finalizer, so Dispose(false) is never reached from the code here.
            GC.SuppressFinalize(this);
        }

        /* 
         * If object is not elligible for GC, this will be called, delete all variable first.
         * This function can also be called by constructor, if their is a setup fail.
         */
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null checks let disposal run even if setup stopped before every label was
                // created.
                if(label_outside != null)
                    label_outside.Dispose();

                if (label_product != null)
                    label_product.Dispose();

                if (label_product_gdtm != null)
                    label_product_gdtm.Dispose();

                if (label_pcb != null)
                    label_pcb.Dispose();

                this.callback = null;
                this.url = null;
                this.printer = null;
            }
        } // End of Destructor
        
        /* 
         * 
         * Function to print all stickers
         * 1 box sticker
         * 1 pcb sticker
         * 3 sticker for GDTM, 2 sticker for other types.
         * 
         */
        public void print(string printerName = null, bool enableBox = true, bool enablePCB = true, bool enableProduct = true, bool enablePulse = false)
        {
            // Create a list of bitmap upto 5 spot.
            List<Bitmap> stickers = new List<Bitmap>();

            // Update Sticker enable/disable settings.
            this.sticker_1_enable = enableBox;
            this.sticker_2_enable = enablePCB;
            this.sticker_3_enable = enableProduct;
            this.sticker_4_enable = enablePulse;

            // Wait for sticker generation complete.
            while (!generated);

            // The add order fixes the page order: box, then PCB, then the product copies. Each
            // list entry becomes one printed page.
            if (enableBox)
                stickers.Add(this.label_outside.getBitmap());

            if (enablePCB)
                stickers.Add(this.label_pcb.getBitmap());

            if (enableProduct)
            {
                // The same bitmap object is added several times, so GDTM gives three identical
                // product pages and other types give two.
                if (this.modem_type == BaseForm.ModemTypes.GDTM)
                {
                    stickers.Add(this.label_product_gdtm.getBitmap());
                    stickers.Add(this.label_product_gdtm.getBitmap());
                    stickers.Add(this.label_product_gdtm.getBitmap());
                }
                else
                {
                    stickers.Add(this.label_product.getBitmap());
                    stickers.Add(this.label_product.getBitmap());
                }
            }

            // Call the printer class to print the given bitmap lists.
            if(stickers.Count != 0)
                this.printer.print(stickers, printerName);
        } // End of print

        /* 
         * 
         * Function to get the sticker preview for sticker print dialogs.
         * 1 box sticker
         * 1 pcb sticker
         * 1 product sticker
         * 
         */
        public Bitmap getPreview(bool enableBox = true, bool enablePCB = true, bool enableProduct = true, bool enablePulse = false)
        {
            // Update Sticker enable/disable settings.
            this.sticker_1_enable = enableBox;
            this.sticker_2_enable = enablePCB;
            this.sticker_3_enable = enableProduct;
            this.sticker_4_enable = enablePulse;

            // Wait for sticker generation complete.
            while (!generated);

            // box
            Bitmap box_bitmap = new Bitmap(this.label_outside.getBitmap().Width, this.label_outside.getBitmap().Height);
            // Each placeholder stays blank unless its sticker is enabled below. Its size still
            // counts toward the preview height.
            box_bitmap.SetResolution(2000, 2000);

            // pcb
            Bitmap pcb_label_bitmap = new Bitmap(this.label_pcb.getBitmap().Width, this.label_pcb.getBitmap().Height);
            pcb_label_bitmap.SetResolution(2000, 2000);

            // product
            Bitmap product_label_bitmap = null;
            if(this.modem_type == BaseForm.ModemTypes.GDTM)
            {
                product_label_bitmap = new Bitmap(this.label_product_gdtm.getBitmap().Width, this.label_product.getBitmap().Height);
            }
            else
            {
                product_label_bitmap = new Bitmap(this.label_product.getBitmap().Width, this.label_product.getBitmap().Height);
            }
            product_label_bitmap.SetResolution(2000, 2000);

            if (this.sticker_1_enable)
                box_bitmap = this.label_outside.getBitmap();

            if (this.sticker_2_enable)
                pcb_label_bitmap = this.label_pcb.getBitmap();

            if (this.sticker_3_enable)
            {
                if(this.modem_type == BaseForm.ModemTypes.GDTM)
                    product_label_bitmap = this.label_product_gdtm.getBitmap();
                else
                    product_label_bitmap = this.label_product.getBitmap();
            }

            // The width is the larger of the box and product bitmaps. The PCB width is not
            // considered.
            int width = box_bitmap.Width;
            if (width < product_label_bitmap.Width)
                width = product_label_bitmap.Width;

            // Height is reserved for all three labels even when some are disabled, so disabled
            // stickers leave blank space at the bottom. The 1000 px margin covers the gaps drawn
            // below: 3 × 100 + 250 = 550.
            int height = box_bitmap.Height + pcb_label_bitmap.Height + product_label_bitmap.Height + 1000;

            // Repeat all sticker in one image
            preview = new Bitmap(width, height);
            preview.SetResolution(2000, 2000);
            using (Graphics gfx = Graphics.FromImage(preview))
            {
                float h = 0.0f;
                if (this.sticker_1_enable)
                {
                    gfx.DrawImage(box_bitmap, new PointF(0.0f, h));
                    h += (float)box_bitmap.Height;
                    // The separator stops 384 px short of the right edge, so the canvas must be
                    // wider than 384 px for the line to run left to right.
                    gfx.DrawLine(new Pen(Color.Blue, 20.0f), new Point(0, (int)h), new Point(width - 384, (int)h));
                    h += 100.0f;
                }

                if (this.sticker_2_enable)
                {
                    gfx.DrawImage(pcb_label_bitmap, new PointF(0.0f, h));
                    h += (float)pcb_label_bitmap.Height;
                    gfx.DrawLine(new Pen(Color.Blue, 20.0f), new Point(0, (int)h), new Point(width - 384, (int)h));
                    h += 100.0f;
                }

                if (this.sticker_3_enable)
                {
                    gfx.DrawImage(product_label_bitmap, new PointF(0.0f, h));
                    // Only the product label gets an extra 250 px before its separator line.
                    h += (float)product_label_bitmap.Height + 250.0f;
                    gfx.DrawLine(new Pen(Color.Blue, 20.0f), new Point(0, (int)h), new Point(width - 384, (int)h));
                    h += 100.0f;
                }
            }

            return preview;
        } // End of getPreview

        /* Function to check whether sticker generation is complete. */
        public Boolean done()
        {
            // This is written by the background task and only polled here. It turns true once and
            // stays true.
            return generated;
        } // End of done

        /* Function to wait until all task completes. A block method. */
        private void waitReady()
        {
            while (!this.label_outside.ready());
            while (!this.label_pcb.ready());

            // Only the product label that matches the modem type is waited for, because it is the
            // only one used afterwards.
            if (this.modem_type == BaseForm.ModemTypes.GDTM)
                while (!this.label_product_gdtm.ready());
            else
                while (!this.label_product.ready());
        } // End of waitReady

        /* Function to get the printer names */
        public List<String> getPrintersList()
        {
            return this.printer.getPrinters();
        } // End of getPrinters

        public object[] getPrintersObjects()
        {
            // The object[] form suits APIs such as ComboBox.Items.AddRange.
            return this.printer.getPrinters().Cast<object>().ToArray();
        } // End of getPrintersObjects

        private void generate_thread()
        {
            waitReady();
            generated = true;

            // If a callback function is available, return the design to the
            // requested class.
            if (this.callback != null)
                this.callback(this.preview);
        }
    } // End of class stickerPrinter
} // End of namespace
