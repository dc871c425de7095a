// Stand-in for the outside ZintNet barcode library, which cannot be had here. Only the members
// that 002 (Generate_barcode) and 005 (Printer) call; the encoding is handed on to ZXing.Net.
// Sizes and positions are in millimetres: ElementXDimension, BarcodeHeight, TextMargin, the point
// given to DrawBarcode, getWidth, getHeight and SymbolSize.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix.Encoder;
using ZXing.OneD;
using ZXing.QrCode.Internal;

namespace ZintNet
{
    /// <summary>002 uses the short names, 005 the BARCODE_ ones.</summary>
    public enum Symbology
    {
        BARCODE_CODE39,
        BARCODE_CODE93,
        BARCODE_DATAMATRIX,
        BARCODE_QRCODE,
        BARCODE_AZTEC,
        BARCODE_CODE128,
        BARCODE_RSS14,
        BARCODE_RSS_EXP,
        BARCODE_EANX,
        BARCODE_EAN8,
        BARCODE_UPCA,
        BARCODE_UPCE,
        BARCODE_PDF417,
        BARCODE_PDF417TRUNC,
        BARCODE_ISBNX,
        BARCODE_C25INTER,
        Code128 = BARCODE_CODE128,
        DataMatrix = BARCODE_DATAMATRIX,
        QRCode = BARCODE_QRCODE
    }

    public enum EncodingMode
    {
        AUTOMATIC_MODE_ENCODING,
        GS1_MODE_ENCODING,
        Automatic = AUTOMATIC_MODE_ENCODING
    }

    public enum QRCodeErrorLevel
    {
        Medium,
        LEVEL_Q
    }

    public enum TextPosition
    {
        BelowBarcode
    }

    public enum DataMatrixSize
    {
        DM_AUTOSIZE
    }

    public enum CompositeMode
    {
        CC_NONE
    }

    public class ZintNetDLLException : Exception
    {
        public ZintNetDLLException(string message) : base(message)
        {
        }

        public ZintNetDLLException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ZintNetLib
    {
        private BitMatrix m_symbol;
        private bool m_isLinear;
        private bool m_isPdf417;
        private string m_text;

        /// <summary>
        /// Module width in mm before the Multiplier. The default 0.275 mm is one dot of a 200 and
        /// a 300 dpi printer once 005 scales it by 6/13 and 4/13.
        /// </summary>
        public float ElementXDimension { get; set; } = 0.275f;
        public float Multiplier { get; set; } = 1;
        /// <summary>Bar height of a linear symbol, in mm.</summary>
        public float BarcodeHeight { get; set; } = 15;
        /// <summary>Gap between the bars and the text below them, in mm.</summary>
        public float TextMargin { get; set; }
        public Color BarcodeColor { get; set; } = Color.Black;
        public Color BarcodeTextColor { get; set; } = Color.Black;
        public Font Font { get; set; } = SystemFonts.DefaultFont;
        public bool TextVisible { get; set; } = true;
        public TextPosition TextPosition { get; set; }
        public EncodingMode EncodingMode { get; set; }
        public QRCodeErrorLevel QRCodeErrorLevel { get; set; }
        public bool DataMatrixSquare { get; set; }
        public int AztecErrorLevel { get; set; }
        public int PDF417RowHeight { get; set; } = 3;

        // Set by the callers only to the values that mean "none" or "automatic", which is what
        // ZXing.Net does anyway: no optional check digit, no composite or add-on, automatic sizes.
        public bool OptionalCheckDigit { get; set; }
        public bool ShowCheckDigit { get; set; }
        public bool DataMatrixRectExtn { get; set; }
        public DataMatrixSize DataMatrixSize { get; set; }
        public int AztecSize { get; set; }
        public CompositeMode CompositeMode { get; set; }
        public string CompositeMessage { get; set; }
        public string SupplementMessage { get; set; }
        public int DatabarExpandedSegments { get; set; }
        public int PDF417Columns { get; set; }
        public int PDF417ErrorLevel { get; set; } = -1;

        /// <summary>
        /// Encodes the data. In GS1 mode the data carries its application identifiers in square
        /// brackets, e.g. "[01]04601234567893[10]ABC".
        /// </summary>
        public void CreateBarcode(Symbology symbology, string data)
        {
            m_symbol = null;
            m_text = data;
            string contents = data;
            var hints = new Dictionary<EncodeHintType, object> { [EncodeHintType.MARGIN] = 0 };
            if (EncodingMode == EncodingMode.GS1_MODE_ENCODING && data != null)
            {
                // The first identifier follows the leading FNC1 that GS1_FORMAT adds, each later
                // one gets an FNC1 separator before it.
                contents = Regex.Replace(data, @"\[(\d+)\]", m => (m.Index == 0 ? "" : "\u00f1") + m.Groups[1].Value);
                m_text = data.Replace('[', '(').Replace(']', ')');
                hints[EncodeHintType.GS1_FORMAT] = true;
            }

            BarcodeFormat format;
            switch (symbology)
            {
                case Symbology.BARCODE_CODE39: format = BarcodeFormat.CODE_39; break;
                case Symbology.BARCODE_CODE93: format = BarcodeFormat.CODE_93; break;
                case Symbology.BARCODE_CODE128: format = BarcodeFormat.CODE_128; break;
                case Symbology.BARCODE_EANX: format = BarcodeFormat.EAN_13; break;
                case Symbology.BARCODE_EAN8: format = BarcodeFormat.EAN_8; break;
                case Symbology.BARCODE_UPCA: format = BarcodeFormat.UPC_A; break;
                case Symbology.BARCODE_UPCE: format = BarcodeFormat.UPC_E; break;
                case Symbology.BARCODE_ISBNX:
                    // An ISBN-10 becomes the EAN-13 "978" + its first nine digits.
                    format = BarcodeFormat.EAN_13;
                    if (contents != null && contents.Length <= 10 && contents.Length >= 9)
                        contents = m_text = "978" + contents.Substring(0, 9);
                    break;
                case Symbology.BARCODE_C25INTER:
                    // Interleaved 2 of 5 needs pairs of digits: an odd count gets a leading zero.
                    format = BarcodeFormat.ITF;
                    if (contents != null && contents.Length % 2 == 1)
                        contents = m_text = "0" + contents;
                    break;
                case Symbology.BARCODE_QRCODE:
                    format = BarcodeFormat.QR_CODE;
                    hints[EncodeHintType.ERROR_CORRECTION] = QRCodeErrorLevel == QRCodeErrorLevel.LEVEL_Q ? ErrorCorrectionLevel.Q : ErrorCorrectionLevel.M;
                    break;
                case Symbology.BARCODE_DATAMATRIX:
                    format = BarcodeFormat.DATA_MATRIX;
                    if (DataMatrixSquare)
                        hints[EncodeHintType.DATA_MATRIX_SHAPE] = SymbolShapeHint.FORCE_SQUARE;
                    break;
                case Symbology.BARCODE_AZTEC:
                    // Error levels 1..4 ask for 10, 23, 36 and 50 % of error correction words.
                    format = BarcodeFormat.AZTEC;
                    if (AztecErrorLevel >= 1 && AztecErrorLevel <= 4)
                        hints[EncodeHintType.ERROR_CORRECTION] = new[] { 10, 23, 36, 50 }[AztecErrorLevel - 1];
                    break;
                case Symbology.BARCODE_PDF417:
                case Symbology.BARCODE_PDF417TRUNC:
                    format = BarcodeFormat.PDF_417;
                    hints[EncodeHintType.PDF417_COMPACT] = symbology == Symbology.BARCODE_PDF417TRUNC;
                    hints[EncodeHintType.PDF417_ASPECT_RATIO] = 1;
                    break;
                default:
                    throw new ZintNetDLLException($"Symbology {symbology} is not supported");
            }
            if (contents != null && Regex.IsMatch(contents, "[^\u0000-\u00ff]"))
                hints[EncodeHintType.CHARACTER_SET] = "UTF-8";

            try
            {
                m_symbol = new MultiFormatWriter().encode(contents, format, 0, 0, hints);
            }
            catch (Exception ex)
            {
                throw new ZintNetDLLException($"Invalid data for {symbology}: {ex.Message}", ex);
            }
            m_isLinear = format != BarcodeFormat.QR_CODE && format != BarcodeFormat.DATA_MATRIX
                && format != BarcodeFormat.AZTEC && format != BarcodeFormat.PDF_417;
            m_isPdf417 = format == BarcodeFormat.PDF_417;

            // The text of EAN/UPC symbols shows the check digit that the writer added.
            if (format == BarcodeFormat.EAN_13 && m_text.Length == 12 || format == BarcodeFormat.EAN_8 && m_text.Length == 7
                || format == BarcodeFormat.UPC_A && m_text.Length == 11)
                m_text = OneDimensionalCodeWriter.CalculateChecksumDigitModulo10(m_text);
            else if (format == BarcodeFormat.UPC_E && m_text.Length == 7)
                m_text += OneDimensionalCodeWriter.CalculateChecksumDigitModulo10(UPCEReader.convertUPCEtoUPCA(m_text + "0").Substring(0, 11)).Substring(11);
        }

        /// <summary>Draws the symbol with its top-left corner at the given point (mm).</summary>
        public void DrawBarcode(Graphics graphics, PointF point)
        {
            if (m_symbol == null)
                throw new ZintNetDLLException("No barcode has been created");

            GraphicsState state = graphics.Save();
            try
            {
                graphics.PageUnit = GraphicsUnit.Pixel;
                float dotsPerMmX = graphics.DpiX / 25.4f;
                float dotsPerMmY = graphics.DpiY / 25.4f;
                // Every module gets the same whole number of dots, so bars keep their widths.
                float moduleX = Math.Max(1, (float)Math.Round(ModuleWidth * dotsPerMmX));
                float moduleY = Math.Max(1, (float)Math.Round(ModuleWidth * dotsPerMmY));
                float rowHeight = m_isLinear ? Math.Max(1, (float)Math.Round(BarcodeHeight * dotsPerMmY))
                    : m_isPdf417 ? moduleY * PDF417RowHeight : moduleY;
                float left = (float)Math.Round(point.X * dotsPerMmX);
                float top = (float)Math.Round(point.Y * dotsPerMmY);

                using (SolidBrush brush = new SolidBrush(BarcodeColor))
                {
                    for (int y = 0; y < m_symbol.Height; y++)
                    {
                        for (int x = 0; x < m_symbol.Width; x++)
                        {
                            if (!m_symbol[x, y])
                                continue;
                            int run = 1;
                            while (x + run < m_symbol.Width && m_symbol[x + run, y])
                                run++;
                            graphics.FillRectangle(brush, left + x * moduleX, top + y * rowHeight, run * moduleX, rowHeight);
                            x += run;
                        }
                    }
                }

                if (IsTextShown)
                {
                    // The font is sized in dots here, as libgdiplus would draw points at 96 dpi.
                    using (Font font = new Font(Font.FontFamily, Font.SizeInPoints * graphics.DpiY / 72, Font.Style, GraphicsUnit.Pixel))
                    using (SolidBrush brush = new SolidBrush(BarcodeTextColor))
                    using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center })
                    {
                        graphics.DrawString(m_text, font, brush, left + m_symbol.Width * moduleX / 2,
                            top + rowHeight + TextMargin * dotsPerMmY, format);
                    }
                }
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>Size of the symbol with its text, in mm, whatever the resolution of the graphics.</summary>
        public SizeF SymbolSize(Graphics graphics)
        {
            return new SizeF(getWidth(), getHeight());
        }

        public float getWidth()
        {
            return m_symbol == null ? 0 : m_symbol.Width * ModuleWidth;
        }

        public float getHeight()
        {
            if (m_symbol == null)
                return 0;
            if (!m_isLinear)
                return m_symbol.Height * ModuleWidth * (m_isPdf417 ? PDF417RowHeight : 1);
            return BarcodeHeight + (IsTextShown ? TextMargin + Font.GetHeight(96) * 25.4f / 96 : 0);
        }

        private float ModuleWidth => ElementXDimension * Multiplier;

        private bool IsTextShown => m_isLinear && TextVisible && !string.IsNullOrEmpty(m_text);
    }
}
