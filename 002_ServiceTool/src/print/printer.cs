namespace ServiceTool.print
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Drawing.Printing;

    /** \class printer
     *  \brief  Class to print bitmaps.
     */
    class printer
    {
        /// <summary>
        /// The installed printers are read once in the constructor. Printers added later do not
        /// appear until a new instance is made.
        /// </summary>
        List<String> printerNames = new List<string>();
        // Graphics that interested to be printed.
        private List<Bitmap> printGraphics = new List<Bitmap>();
        // Default printer target.
        private String selectedPrinter;
        // For in style or horizontal style prints.
        private static bool multiplePages = true;
        // For index of print graphics.
        private int pageNo;

        /* Constructor */
        public printer()
        {
            // Initialize settings
            PrinterSettings odm = new PrinterSettings();
            // The system default printer is used whenever print() is given a null name.
            selectedPrinter = odm.PrinterName;

            // Fetch printers names.
            foreach (var printerName in PrinterSettings.InstalledPrinters)
            {
                printerNames.Add(printerName.ToString());
            }
        } // End of constructor

        /* Function to get available printer names */
        public List<String> getPrinters()
        {
            return this.printerNames;
        } // End of getPrinters

        /* Function to print bitmaps */
        public void print(List<Bitmap> bitmaps, string printerName=null)
        {
            // The caller's list is stored by reference and is read page by page while Print()
            // runs.
            this.printGraphics = bitmaps;
            if (printerName != null)
                selectedPrinter = printerName;

            // Setup printing document
            PrintDocument printingDocument = new PrintDocument();
            PrinterSettings settings = new PrinterSettings();
            printingDocument.PrinterSettings = settings;
            printingDocument.PrinterSettings.PrinterName = selectedPrinter;

            // The page index is reset so every job starts from the first bitmap.
            pageNo = 0;
            // A new document is created per call, so the handler is never attached twice to the
            // same document.
            printingDocument.PrintPage += new PrintPageEventHandler(printEvent);
            printingDocument.Print();
        } // End of print

        /* Printing event that is called by print() function.
         *  Use this to tunes the location of images based on
         *   single or multiple sticker logics.
         */
        private void printEvent(object sender, PrintPageEventArgs e)
        {   
            // multiplePages is always true in this class, so every bitmap prints on its own page.
            if (multiplePages)
            {
                e.Graphics.DrawImage(this.printGraphics[this.pageNo], new PointF(10.0f, 3.0f));
                // This increments first and then compares. With 3 bitmaps, pages 0 and 1 set
                // HasMorePages true and page 2 sets it false.
                e.HasMorePages = ((this.pageNo = this.pageNo + 1) < this.printGraphics.Count);
            }
            else
            {
                // This draws every bitmap on a single page, stacked 115 units apart.
                float h = 0.0f;
                foreach (var image in this.printGraphics)
                {
                    e.Graphics.DrawImage(image, new PointF(115.0f, h));
                    h += 115.0f;
                }
            }
        } // End of printEvent
    } // End of class printer
} // End of namespace
