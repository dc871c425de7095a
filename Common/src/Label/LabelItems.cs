using System;
using System.Xml.Linq;

using Common.Formula;

namespace Common.Label
{
    /// <summary>
    /// One element of a label. X and Y are in printer dots; Direction turns the item about
    /// (X, Y) in degrees.
    /// </summary>
    public abstract class LabelItem
    {
        public enum AlignmentEnum
        {
            TopLeft,
            CenterLeft,
            BottomLeft,
            TopCenter,
            CenterCenter,
            BottomCenter,
            TopRight,
            CenterRight,
            BottomRight
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public float Direction { get; private set; }

        /// <summary>
        /// Builds the item that the element's name stands for: Line, Rectangle, Ellipse, Image,
        /// DynamicImage, TextBox or Barcode.
        /// </summary>
        internal static LabelItem Load(XElement element)
        {
            LabelItem item;
            switch (element.Name.LocalName)
            {
                case "Line":
                    item = new LineLabelItem
                    {
                        X1 = XmlValues.Int(element, "X1"),
                        Y1 = XmlValues.Int(element, "Y1"),
                        LineWidth = XmlValues.Float(element, "LineWidth", 1f),
                    };
                    break;
                case "Rectangle":
                    item = new RectangleLabelItem();
                    break;
                case "Ellipse":
                    item = new EllipseLabelItem();
                    break;
                case "Image":
                    item = new ImageLabelItem();
                    break;
                case "DynamicImage":
                    item = new DynamicLabelItemEx { Formula = (string)element.Attribute("Formula") ?? string.Empty };
                    break;
                case "TextBox":
                    item = new TextBoxLabelItem
                    {
                        FontName = (string)element.Attribute("FontName") ?? "Arial",
                        Height = XmlValues.Float(element, "Height", 10f),
                        Alignment = XmlValues.Enum(element, "Alignment", AlignmentEnum.TopLeft),
                        BoxWidth = XmlValues.Int(element, "BoxWidth"),
                        BoxHeight = XmlValues.Int(element, "BoxHeight"),
                        BoxLineWidth = XmlValues.Float(element, "BoxLineWidth"),
                    };
                    break;
                case "Barcode":
                    XElement text = element.Element("Text") ?? new XElement("Text");
                    XElement advanced = element.Element("BarcodeAdvanced") ?? new XElement("BarcodeAdvanced");
                    item = new BarcodeLabelItem
                    {
                        Type = (string)element.Attribute("Type"),
                        Height = XmlValues.Int(element, "Height"),
                        WidthEnlargement = XmlValues.Int(element, "WidthEnlargement", 1),
                        Text = new BarcodeText
                        {
                            FontName = (string)text.Attribute("FontName") ?? "Arial",
                            Height = XmlValues.Float(text, "Height", 8f),
                            Enabled = XmlValues.Bool(text, "Enabled", true),
                        },
                        BarcodeAdvanced = new BarcodeAdvanced
                        {
                            SegmentsPerRow = XmlValues.NullableInt(advanced, "SegmentsPerRow"),
                            Truncate = XmlValues.NullableBool(advanced, "Truncate"),
                        },
                    };
                    break;
                default:
                    throw new FormatException($"Неизвестный элемент этикетки: {element.Name.LocalName}");
            }

            item.X = XmlValues.Int(element, "X");
            item.Y = XmlValues.Int(element, "Y");
            item.Direction = XmlValues.Float(element, "Direction");
            if (item is RectangleLabelItem rectangle)
            {
                rectangle.Width = XmlValues.Int(element, "Width");
                rectangle.Height = XmlValues.Int(element, "Height");
                rectangle.LineWidth = XmlValues.Float(element, "LineWidth", 1f);
            }
            if (item is ImageLabelItem image)
            {
                image.ImageBase64 = element.Value.Trim();
            }
            if (item is DynamicLabelItem dynamic)
            {
                dynamic.Formula = (string)element.Attribute("Formula") ?? string.Empty;
            }
            return item;
        }
    }

    /// <summary>
    /// A line from (X, Y) to (X1, Y1).
    /// </summary>
    public class LineLabelItem : LabelItem
    {
        public int X1 { get; internal set; }
        public int Y1 { get; internal set; }
        public float LineWidth { get; internal set; }
    }

    public class RectangleLabelItem : LabelItem
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public float LineWidth { get; internal set; }
    }

    /// <summary>
    /// The ellipse inscribed in the rectangle (X, Y, Width, Height).
    /// </summary>
    public class EllipseLabelItem : RectangleLabelItem
    {
    }

    /// <summary>
    /// A fixed picture, kept as the Base64 text of an image file.
    /// </summary>
    public class ImageLabelItem : LabelItem
    {
        public string ImageBase64 { get; internal set; }

        /// <summary>
        /// Where the loader has written the picture to disk.
        /// </summary>
        public string ImageFileName { get; set; }
    }

    /// <summary>
    /// A picture chosen when the label prints: its formula gives the Base64 text of an image.
    /// </summary>
    public class DynamicLabelItemEx : ImageLabelItem
    {
        internal string Formula { get; set; }

        /// <summary>
        /// The image bytes that the formula gives. When it gives nothing, a single byte tells the
        /// printer to draw the fixed ImageBase64 instead, or no bytes when there is none.
        /// </summary>
        public byte[] Value
        {
            get
            {
                string text = Functions.Evaluate(Formula);
                if (!string.IsNullOrWhiteSpace(text))
                    return Convert.FromBase64String(text);
                return string.IsNullOrWhiteSpace(ImageBase64) ? new byte[0] : new byte[1];
            }
        }
    }

    /// <summary>
    /// An item whose text comes from its formula each time it is read.
    /// </summary>
    public abstract class DynamicLabelItem : LabelItem
    {
        internal string Formula { get; set; }

        public string Value => Functions.Evaluate(Formula);
    }

    /// <summary>
    /// Text in the box (X, Y, BoxWidth, BoxHeight), framed when BoxLineWidth is above 0.
    /// </summary>
    public class TextBoxLabelItem : DynamicLabelItem
    {
        public string FontName { get; internal set; }

        /// <summary>Font size in points.</summary>
        public float Height { get; internal set; }

        public AlignmentEnum Alignment { get; internal set; }
        public int BoxWidth { get; internal set; }
        public int BoxHeight { get; internal set; }
        public float BoxLineWidth { get; internal set; }
    }

    public class BarcodeLabelItem : DynamicLabelItem
    {
        /// <summary>
        /// CODE39, CODE93, DATAMATRIX, QRCODE, AZTEC, CODE128, EAN128, RSS14E, RSS14ES, EAN13, EAN8,
        /// UPCA, UPCE, PDF417, ADDON5 or INT2OF5C.
        /// </summary>
        public string Type { get; internal set; }

        /// <summary>Bar height in module widths.</summary>
        public int Height { get; internal set; }

        public int WidthEnlargement { get; internal set; }
        public BarcodeText Text { get; internal set; }
        public BarcodeAdvanced BarcodeAdvanced { get; internal set; }
    }

    /// <summary>
    /// The human-readable line under a barcode.
    /// </summary>
    public class BarcodeText
    {
        public string FontName { get; internal set; }
        public float Height { get; internal set; }
        public bool Enabled { get; internal set; }
    }

    public class BarcodeAdvanced
    {
        /// <summary>Segments per row of a stacked GS1 DataBar Expanded.</summary>
        public int? SegmentsPerRow { get; internal set; }

        /// <summary>Truncated PDF417.</summary>
        public bool? Truncate { get; internal set; }
    }
}
