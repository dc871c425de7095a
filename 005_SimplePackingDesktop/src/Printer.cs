/*
 * Renders a label template into a monochrome pixel buffer, sends it to the configured label
 * printer as many times as asked, and returns a black-and-white preview. The constructor picks the
 * printer whose id matches the settings and derives a dots-per-millimetre scale. Print draws every
 * template item onto a white canvas through type-specific draw methods. It then turns the canvas's
 * BMP bytes into a byte[,] where 0xFF marks ink, and keeps that buffer so RepeatLast can resend it
 * until ClearDrawing drops it. Barcodes go through SetBarcodeProperties, which leaves the
 * symbology and data in fields that DrawBarcode reads right after, so the two must run in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;

using BSLabelPrinter;

using Common;
using Common.Label;
using Common.Utils;

namespace SimplePackingDesktop
{
	public class Printer
	{
		public Printer(Project project, bool isDemoMode)
		{
			nan_project = project;
			nan_isDemoMode = isDemoMode;
			PrinterEnumerator enumerator = new PrinterEnumerator();
			// If no enumerated printer has the configured id, printer stays null and resolution
			// stays 0, and Print throws before drawing anything.
			printer = enumerator.EnumeratePrinters().FirstOrDefault(p => p.Id == Settings.Instance.PrinterId);

			if (printer != null)
			{
				// Dots per millimetre, rounded up: 203 dpi gives 203 / 25.4 ≈ 7.99, so 8; 300 dpi
				// gives ≈ 11.81, so 12.
				resolution = (int)Math.Ceiling((decimal)(printer.Dpi / 25.4));
			}
		}

		#region convert image to byte array and back

		/// <summary>
		/// Serialises to BMP so that Print can read raw pixel rows at offsets taken from the BMP
		/// file header.
		/// </summary>
		private byte[] ImageToByteArray(Image image)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Bmp);
				return stream.ToArray();
			}
		}

		private Image ByteArrayToImage(byte[] bytes)
		{
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				// A copy, since an image read from a stream needs that stream for its whole life.
				Bitmap bitmap = new Bitmap(Image.FromStream(stream));
				// Tagging the copy with the printer dpi, the same dpi the label canvas carries,
				// makes Graphics.DrawImage(image, point) place one source pixel per canvas pixel
				// instead of rescaling by a dpi ratio.
				bitmap.SetResolution(printer.Dpi, printer.Dpi);
				return bitmap;
			}
		}

		#endregion

		/// <summary>
		/// An exception while drawing any item, such as an unsupported barcode type, ends the call
		/// before the first printer.Print, so nothing is sent and the previously kept buffer stays
		/// as it was.
		/// </summary>
		public Bitmap Print(LabelTemplate label, int labelCount)
		{
			if (printer == null)
			{
				throw new Exception("Принтер не выбран");
			}

			// The canvas is the project size times resolution; for example, width 58 and height 40
			// at resolution 8 give 464 × 320 pixels.
			using (Bitmap bitmap = new Bitmap(nan_project.ProjectSettings.Width * resolution, nan_project.ProjectSettings.Height * resolution))
			{
				bitmap.SetResolution(printer.Dpi, printer.Dpi);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(Color.White);

					// Text without anti-aliasing keeps glyph pixels pure black or white, which
					// matters because only fully black pixels count as ink after the conversion
					// below.
					graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

					// Items are drawn in template order, so later items paint over earlier ones.
					label.Items.ToList().ForEach((labelItem) => {
						DrawLabelItem(labelItem, graphics);
					});

					// Rotate180FlipX amounts to a vertical flip; because BMP stores rows
					// bottom-up, row i read from the file data afterwards is row i of the label as
					// drawn.
					bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

					//Start converting Bitmap to byte[,]
					int pixelSize = ((((int)bitmap.PixelFormat & 0xFF00) >> 8) + 7) / 8;
					// BMP rows are padded to a multiple of 4 bytes; with 4 bytes per pixel any
					// width is already aligned, for example 464 pixels give 1856 bytes.
					int paddedWidth = 4 * ((bitmap.Width * pixelSize + 3) / 4);

					byte[] array = this.ImageToByteArray(bitmap);
					byte[,] bytes = new byte[bitmap.Height, bitmap.Width];
					// The pixels begin where the file header says (bfOffBits, bytes 10-13).
					int pixelOffset = BitConverter.ToInt32(array, 10);

					for (int i = 0; i < bitmap.Height; ++i)
					{
						// k steps 4 bytes per pixel and only the first byte of each pixel, blue in
						// BMP's BGRA order, is read, so this loop relies on 32-bit pixels.
						for (int j = 0, k = 0; j < bitmap.Width; ++j, k += 4)
						{
							int index = pixelOffset + i * paddedWidth + k;

							// Inverting makes ink high: black 0x00 becomes 0xFF, white 0xFF
							// becomes 0x00, and a grey 0x80 becomes 0x7F.
							bytes[i, j] = (byte)~array[index];
						}
					}

					// With labelCount 0 nothing is sent and lastPrintedBytes keeps its previous
					// buffer, yet a preview is still returned.
					for (int i = 0; i < labelCount; i++)
					{
						printer.Print(bytes);
						lastPrintedBytes = bytes;
					}

					// The preview is rebuilt from the converted buffer, so it shows what was sent
					// rather than the canvas itself.
					return this.Draw(bytes);
				}
			}
		}

		#region draw label

		/// <summary>
		/// Rebuilds a bitmap with dimension 0 as rows and dimension 1 as columns; only cells equal
		/// to 0xFF turn black, so a partly dark source pixel shows as white.
		/// </summary>
		private Bitmap Draw(byte[,] bytes)
		{
			if (bytes == null)
			{
				throw new ArgumentNullException(nameof(bytes));
			}
			
			if (!(bytes is byte[,] buffer))
			{
				throw new InvalidCastException("Unexpected type of image. Expected types: (byte[,]), but got " + bytes.GetType().Name);
			}

			int columns = buffer.GetLength(1);
			int rows = buffer.GetLength(0);
			var image = new Bitmap(columns, rows);

			using (Graphics graphics = Graphics.FromImage(image))
			{
				graphics.Clear(Color.White);
			}

			for (int row = 0; row < rows; ++row)
			{
				for (int col = 0; col < columns; ++col)
				{
					if (buffer[row, col] == 0xff)
					{
						image.SetPixel(col, row, Color.Black);
					}
				}
			}
			return image;
		}

		/// <summary>
		/// DynamicLabelItemEx is tested first, so such an item never reaches the text or barcode
		/// branches. A Value of more than one byte is drawn as encoded image data, and exactly one
		/// byte falls back to the item's own Base64 image. An empty Value draws nothing, and any
		/// item matching no branch is skipped without error.
		/// </summary>
		private void DrawLabelItem(LabelItem labelItem, Graphics graphics)
		{
			if (labelItem is DynamicLabelItemEx dynamicLabelItemEx)
			{
				byte[] bytes = dynamicLabelItemEx.Value;
				if (bytes.Length > 1)
				{
					DrawImage(ByteArrayToImage(bytes), graphics, dynamicLabelItemEx);
					return;
				}
				if (bytes.Length > 0)
				{
					DrawImage((ImageLabelItem)labelItem, graphics);
					return;
				}
			}
			else if (labelItem is DynamicLabelItem)
			{
				
				if (labelItem is TextBoxLabelItem)
				{
					DrawTextBox((TextBoxLabelItem) labelItem, graphics);
					return;
				}

				if (labelItem is BarcodeLabelItem)
				{
					DrawBarcode((BarcodeLabelItem) labelItem, graphics);
					return;
				}
			}
			else
			{
				if (labelItem is LineLabelItem)
				{
					DrawLine((LineLabelItem) labelItem, graphics);
					return;
				}

				if (labelItem is EllipseLabelItem)
				{
					DrawEllipse((EllipseLabelItem) labelItem, graphics);
					return;
				}

				if (labelItem is RectangleLabelItem)
				{
					DrawRectangle((RectangleLabelItem) labelItem, graphics);
					return;
				}

				if (labelItem is ImageLabelItem)
				{
					DrawImage((ImageLabelItem) labelItem, graphics);
				}
			}
		}

		private void DrawImage(ImageLabelItem labelItem, Graphics graphics)
		{
			// Empty or whitespace Base64 draws nothing; a malformed string makes
			// Convert.FromBase64String throw, which aborts Print.
			if (!string.IsNullOrWhiteSpace(labelItem.ImageBase64))
			{
				byte[] array = Convert.FromBase64String(labelItem.ImageBase64);
				Image image = ByteArrayToImage(array);

				DrawImage(image, graphics, labelItem);
			}
		}

		private void DrawImage(Image image, Graphics graphics, LabelItem labelItem)
		{
			using (Matrix matrix = new Matrix())
			{
				matrix.Translate(0, 0);
				matrix.Scale(1, 1);
				// Apart from this rotation the matrix stays identity, so the item turns by
				// Direction degrees about its own top-left anchor, clockwise on the page since the
				// y axis points down.
				matrix.RotateAt(labelItem.Direction, new PointF(labelItem.X, labelItem.Y));

				// Assigning Transform replaces the rotation left by the previous item, so each
				// item is positioned independently.
				graphics.Transform = matrix;
				graphics.DrawImage(image, new PointF(labelItem.X, labelItem.Y));
			}
		}

		/// <summary>
		/// Draws only the outline, with a pen LineWidth wide, rotated about the box's top-left
		/// corner.
		/// </summary>
		private void DrawRectangle(RectangleLabelItem labelItem, Graphics graphics)
		{
			using (SolidBrush brush = new SolidBrush(Color.Black))
			{
				using (Pen pen = new Pen(brush, labelItem.LineWidth))
				{
					Rectangle rectangle = new Rectangle(labelItem.X, labelItem.Y, labelItem.Width, labelItem.Height);

					using (Matrix matrix = new Matrix())
					{
						matrix.Translate(0, 0);
						matrix.Scale(1, 1);
						matrix.RotateAt(labelItem.Direction, rectangle.Location);

						graphics.Transform = matrix;
						graphics.DrawRectangle(pen, new Rectangle(labelItem.X, labelItem.Y, labelItem.Width, labelItem.Height));
					}
				}
			}
		}

		/// <summary>
		/// Draws the outline of the ellipse inscribed in the item's box, rotated about the box's
		/// top-left corner.
		/// </summary>
		private void DrawEllipse(EllipseLabelItem labelItem, Graphics graphics)
		{
			using (SolidBrush brush = new SolidBrush(Color.Black))
			{
				using (Pen pen = new Pen(brush, labelItem.LineWidth))
				{
					Rectangle rectangle = new Rectangle(labelItem.X, labelItem.Y, labelItem.Width, labelItem.Height);

					using (Matrix matrix = new Matrix())
					{
						matrix.Translate(0, 0);
						matrix.Scale(1, 1);
						matrix.RotateAt(labelItem.Direction, rectangle.Location);

						graphics.Transform = matrix;
						graphics.DrawEllipse(pen, new Rectangle(labelItem.X, labelItem.Y, labelItem.Width, labelItem.Height));
					}
				}
			}
		}

		/// <summary>
		/// Draws the segment from (X, Y) to (X1, Y1), rotated by Direction about (X1, Y1).
		/// </summary>
		private void DrawLine(LineLabelItem labelItem, Graphics graphics)
		{
			using (SolidBrush brush = new SolidBrush(Color.Black))
			{
				using (Pen pen = new Pen(brush, labelItem.LineWidth))
				{
					int lineLength = labelItem.X - labelItem.X1;

					//угол наклона линии
					//вычисляем координаты точки(x;y) в системе координат относительно левого верхнего угла(0;0)
					int x = (int) Math.Round(lineLength*Math.Cos(labelItem.Direction/180.0*Math.PI));
					// For X 50, X1 10 and Direction 90, length is 40, x is 0 and y is 40; the
					// pivot below is (X1, Y1) either way.
					int y = (int) Math.Round(lineLength*Math.Sin(labelItem.Direction/180.0*Math.PI));

					Rectangle rectangle = new Rectangle(labelItem.X1, labelItem.Y1, x, y);

					using (Matrix matrix = new Matrix())
					{
						matrix.Translate(0, 0);
						matrix.Scale(1, 1);
						matrix.RotateAt(labelItem.Direction, rectangle.Location);

						graphics.Transform = matrix;
						graphics.DrawLine(pen, labelItem.X, labelItem.Y, labelItem.X1, labelItem.Y1);
					}
				}
			}
		}

		private void DrawBarcode(BarcodeLabelItem barcodeLabelItem, Graphics graphics)
		{
			//Блок для отображения надписи вместо штрих-кода
			if (nan_isDemoMode)
			{
				// In demo mode a fixed caption in the item's font stands in for the symbol, and
				// nothing is encoded.
				using (SolidBrush brush = new SolidBrush(Color.Black))
				{
					graphics.DrawString("Демонстр. версия",
						new Font(barcodeLabelItem.Text.FontName, barcodeLabelItem.Text.Height), brush, new Point(barcodeLabelItem.X, barcodeLabelItem.Y));
				}
				return;
			}

			ZintNet.ZintNetLib barcode = new ZintNet.ZintNetLib();

			// SetBarcodeProperties fills barcodeSymbology and barcodeData, which CreateBarcode
			// reads on the next line, so this order must hold.
			SetBarcodeProperties(barcode, barcodeLabelItem);
			barcode.CreateBarcode(barcodeSymbology, barcodeData);

			// The measured symbol size is multiplied by resolution; a measured 30 × 20 becomes a
			// 240 × 160 pixel image when resolution is 8.
			Size size = GetSize(barcode);

			using (Bitmap image = new Bitmap(size.Width*resolution, size.Height*resolution))
			{
				// Matching dpi keeps the later DrawImage at one image pixel per canvas pixel.
				image.SetResolution(printer.Dpi, printer.Dpi);
				using (Graphics im_graphics = Graphics.FromImage(image))
				{
					im_graphics.Clear(Color.White);
					barcode.DrawBarcode(im_graphics, new PointF(0, 0));
				}

				using (Matrix matrix = new Matrix())
				{
					matrix.Translate(0, 0);
					matrix.Scale(1, 1);
					matrix.RotateAt(barcodeLabelItem.Direction, new PointF(barcodeLabelItem.X, barcodeLabelItem.Y));
					graphics.Transform = matrix;
					graphics.DrawImage(image, new PointF(barcodeLabelItem.X, barcodeLabelItem.Y));
				}
			}
		}

		/// <summary>
		/// Type names must match exactly, case included, and an unrecognised type throws
		/// NotImplementedException, which stops the whole print.
		/// </summary>
		private void SetBarcodeProperties(ZintNet.ZintNetLib barcode, BarcodeLabelItem barcodeLabelItem)
		{
			float a = barcode.ElementXDimension;
			// The library's current module width is scaled by one factor when the printer reports
			// exactly 203 dpi and by the other factor for any other dpi.
			barcode.ElementXDimension = printer.Dpi == 203 ? a*0.4615384f : a*0.3076923f;

			barcode.Font = new Font(barcodeLabelItem.Text.FontName, barcodeLabelItem.Text.Height);
			barcode.BarcodeColor = barcode.BarcodeTextColor = Color.Black;

			// Height is multiplied by the already scaled module width, so this line must stay
			// after the scaling above.
			barcode.BarcodeHeight = barcodeLabelItem.Height*barcode.ElementXDimension;
			barcode.EncodingMode = ZintNet.EncodingMode.AUTOMATIC_MODE_ENCODING;
			barcode.TextVisible = barcodeLabelItem.Text.Enabled;

			// Reset so that data from a previously drawn barcode cannot carry over.
			barcodeData = string.Empty;

			barcode.Multiplier = (float)barcodeLabelItem.WidthEnlargement;

			if (barcodeLabelItem.Type == "CODE39")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_CODE39;
				barcodeData = barcodeLabelItem.Value;

				barcode.OptionalCheckDigit = false;
				barcode.ShowCheckDigit = false;
			}
			else if (barcodeLabelItem.Type == "CODE93")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_CODE93;
				barcodeData = barcodeLabelItem.Value;

				barcode.ShowCheckDigit = false;
			}
			else if (barcodeLabelItem.Type == "DATAMATRIX")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_DATAMATRIX;
				barcodeData = barcodeLabelItem.Value;

				barcode.DataMatrixRectExtn = false;
				barcode.DataMatrixSquare = true;
				barcode.DataMatrixSize = ZintNet.DataMatrixSize.DM_AUTOSIZE;
			}
			else if (barcodeLabelItem.Type == "QRCODE")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_QRCODE;
				barcodeData = barcodeLabelItem.Value;

				barcode.QRCodeErrorLevel = ZintNet.QRCodeErrorLevel.LEVEL_Q;
			}
			else if (barcodeLabelItem.Type == "AZTEC")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_AZTEC;
				barcodeData = barcodeLabelItem.Value;

				barcode.AztecSize = 0;
				barcode.AztecErrorLevel = 1;
			}
			else if (barcodeLabelItem.Type == "CODE128")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_CODE128;
				barcodeData = barcodeLabelItem.Value;
			}
			else if (barcodeLabelItem.Type == "EAN128")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_CODE128;
				// EAN128 is encoded as Code 128 in GS1 mode, with its value first reshaped by
				// BarcodeUtils.
				barcodeData = BarcodeUtils.MakeValueForZintNetLib(barcodeLabelItem.Value);

				barcode.EncodingMode = ZintNet.EncodingMode.GS1_MODE_ENCODING;
				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "RSS14E")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_RSS14;
				barcodeData = BarcodeUtils.MakeValueForZintNetLib(barcodeLabelItem.Value);

				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "RSS14ES")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_RSS_EXP;
				barcodeData = BarcodeUtils.MakeValueForZintNetLib(barcodeLabelItem.Value);

				barcode.DatabarExpandedSegments = barcodeLabelItem.BarcodeAdvanced.SegmentsPerRow.Value;
				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "EAN13")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_EANX;
				barcodeData = barcodeLabelItem.Value;

				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
				barcode.SupplementMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "EAN8")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_EAN8;
				barcodeData = barcodeLabelItem.Value;

				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
				barcode.SupplementMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "UPCA")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_UPCA;
				barcodeData = barcodeLabelItem.Value;

				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
				barcode.SupplementMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "UPCE")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_UPCE;
				barcodeData = barcodeLabelItem.Value;

				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
				barcode.SupplementMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "PDF417")
			{
				bool? isTruncated = barcodeLabelItem.BarcodeAdvanced.Truncate;
				// The truncated form is used only when Truncate is explicitly true; null or false
				// gives standard PDF417.
				barcodeSymbology = isTruncated.GetValueOrDefault() == true && isTruncated.HasValue
					? ZintNet.Symbology.BARCODE_PDF417TRUNC
					: ZintNet.Symbology.BARCODE_PDF417;

				barcodeData = barcodeLabelItem.Value;

				barcode.PDF417Columns = 0;
				barcode.PDF417ErrorLevel = -1;
				barcode.PDF417RowHeight = 2;
			}
			else if (barcodeLabelItem.Type == "ADDON5")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_ISBNX;
				barcodeData = barcodeLabelItem.Value;

				barcode.CompositeMode = ZintNet.CompositeMode.CC_NONE;
				barcode.CompositeMessage = string.Empty;
				barcode.SupplementMessage = string.Empty;
			}
			else if (barcodeLabelItem.Type == "INT2OF5C")
			{
				barcodeSymbology = ZintNet.Symbology.BARCODE_C25INTER;
				// This symbology requires a value of exactly 13 characters; any other length
				// throws PrintException before anything is drawn.
				if (barcodeLabelItem.Value.Length != 13)
				{
					throw new PrintException(State.Print_InvalidCodeLength, "Ошибка печати!");
				}

				barcodeData = barcodeLabelItem.Value;
			}
			else
			{
				throw new NotImplementedException($"Штрих-код {barcodeLabelItem.Type} не поддерживается!");
			}
		}

		/// <summary>
		/// Measures the symbol on a throwaway 1 × 1 bitmap set to the printer dpi and rounds each
		/// side with Math.Round, so 30.6 becomes 31 and 30.5 becomes 30.
		/// </summary>
		private Size GetSize(ZintNet.ZintNetLib barcode)
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					bitmap.SetResolution(printer.Dpi, printer.Dpi);
					SizeF size = barcode.SymbolSize(graphics);
					return new Size((int)Math.Round(size.Width), (int)Math.Round(size.Height));
				}
			}
		}

		private void DrawTextBox(TextBoxLabelItem textBoxLabelItem, Graphics graphics)
		{
			// The font comes from Fonts.Fonts.Instance, looked up by name and height.
			Font font = Fonts.Fonts.Instance[textBoxLabelItem.FontName, textBoxLabelItem.Height];

			using (SolidBrush brush = new SolidBrush(Color.Black))
			{
				StringFormat textFormat = new StringFormat();

				//выравнивание print-формата через свойства форматирования текста

				if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.TopLeft)
				{
					textFormat.Alignment = StringAlignment.Near;
					textFormat.LineAlignment = StringAlignment.Near;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.CenterLeft)
				{
					textFormat.Alignment = StringAlignment.Near;
					textFormat.LineAlignment = StringAlignment.Center;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.BottomLeft)
				{
					textFormat.Alignment = StringAlignment.Near;
					textFormat.LineAlignment = StringAlignment.Far;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.TopCenter)
				{
					textFormat.Alignment = StringAlignment.Center;
					textFormat.LineAlignment = StringAlignment.Near;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.CenterCenter)
				{
					textFormat.Alignment = StringAlignment.Center;
					textFormat.LineAlignment = StringAlignment.Center;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.BottomCenter)
				{
					textFormat.Alignment = StringAlignment.Center;
					textFormat.LineAlignment = StringAlignment.Far;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.TopRight)
				{
					textFormat.Alignment = StringAlignment.Far;
					textFormat.LineAlignment = StringAlignment.Near;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.CenterRight)
				{
					textFormat.Alignment = StringAlignment.Far;
					textFormat.LineAlignment = StringAlignment.Center;
				}
				else if (textBoxLabelItem.Alignment == LabelItem.AlignmentEnum.BottomRight)
				{
					textFormat.Alignment = StringAlignment.Far;
					textFormat.LineAlignment = StringAlignment.Far;
				}

				// The box serves as the layout rectangle, so DrawString wraps the text within it.
				Rectangle rectangle = new Rectangle(textBoxLabelItem.X, textBoxLabelItem.Y, textBoxLabelItem.BoxWidth,
					textBoxLabelItem.BoxHeight);

				using (Matrix matrix = new Matrix())
				{
					matrix.Translate(0, 0);
					matrix.Scale(1, 1);
					matrix.RotateAt(textBoxLabelItem.Direction, rectangle.Location);

					graphics.Transform = matrix;

					//рисуем рамку для text-box если указана ее ширина линии
					if (textBoxLabelItem.BoxLineWidth > 0)
					{
						using (Pen pen = new Pen(brush, textBoxLabelItem.BoxLineWidth))
						{
							graphics.DrawRectangle(pen, rectangle);
						}
					}

					graphics.DrawString(textBoxLabelItem.Value, font, brush, rectangle, textFormat);
				}
			}
		}

		#endregion

		/// <summary>
		/// Sends the kept buffer once more. It does nothing before the first print with labelCount
		/// above zero, or after ClearDrawing. Print sets lastPrintedBytes only after its printer
		/// null check, so printer is not null here.
		/// </summary>
		public void RepeatLast()
		{
			if (lastPrintedBytes == null)
			{
				return;
			}
			printer.Print(lastPrintedBytes);
		}

		/// <summary>
		/// After this call RepeatLast does nothing until the next Print.
		/// </summary>
		public void ClearDrawing()
		{
			this.lastPrintedBytes = null;
		}

		#region private fields

		/// <summary>
		/// Null when no enumerated printer matches the configured id.
		/// </summary>
		private ILabelPrinter printer;

		private Project nan_project;
		private bool nan_isDemoMode;
		/// <summary>
		/// The last buffer actually sent to the printer.
		/// </summary>
		private byte[,] lastPrintedBytes;

		/// <summary>
		/// Dots per millimetre, or 0 when no printer was found.
		/// </summary>
		private int resolution;

		private int deltaX;
		private int deltaY;

		/// <summary>
		/// Values handed from SetBarcodeProperties to the CreateBarcode call in DrawBarcode.
		/// </summary>
		private ZintNet.Symbology barcodeSymbology;
		private string barcodeData;

		#endregion private fields
	}
}
