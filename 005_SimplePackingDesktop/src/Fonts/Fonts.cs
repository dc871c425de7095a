/*
 * A lazily created singleton that loads .ttf files into one private collection. It reads a Fonts
 * folder beside the assembly, SimplePacking\Fonts under the user's application data, and the
 * system fonts folder. The indexer splits a name into family and style, uses the collection's
 * family when found, and otherwise asks GDI+ for the family by name.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;

namespace SimplePackingDesktop.Fonts {
	public class Fonts {
		private static Fonts mS_instance;
		public static Fonts Instance {
			get {
				return mS_instance ?? (mS_instance = new Fonts());
			}
		}

		public Font this[string font, float emSize] {
			get {
				var style = FontStyle.Regular;
				var t = typeof(FontStyle);
				string rawFont = font;
				// Each FontStyle name found in the string is stripped out and ORed into the style,
				// so "Arial Bold Italic" gives family "Arial" with Bold|Italic.
				foreach (var x in t.GetEnumNames()) {
					if (rawFont.Contains(x)) {
						rawFont = rawFont.Replace(x, string.Empty);
						style = style | (FontStyle)System.Enum.Parse(t, x);
					}
				}
				rawFont = rawFont.Trim();
				var fontFamily = m_fontCollection.Families.FirstOrDefault(x => x.Name == rawFont);
				if (fontFamily != null)
					return new Font(fontFamily, emSize, style);
				return new Font(rawFont, emSize, style);
			}
		}

		public FontFamily[] Families {
			get {
				return m_fontCollection.Families;
			}
		}

		private readonly PrivateFontCollection m_fontCollection = new PrivateFontCollection();
			 
		private Fonts() {
			var fontsPath = Path.GetDirectoryName(this.GetType().Assembly.GetName().CodeBase.Replace("file:///",
				string.Empty));
			var pathes = new List<string>();
			var fontPath = Path.Combine(fontsPath, "Fonts");
			if (Directory.Exists(fontPath))
				pathes.AddRange(Directory.GetFiles(fontPath, "*.ttf"));
			// Unlike the other folders, this path is built with literal backslashes.
			fontPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "SimplePacking") + "\\Fonts\\";
			if (Directory.Exists(fontPath))
				pathes.AddRange(Directory.GetFiles(fontPath, "*.ttf"));
			fontPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts);
			pathes.AddRange(Directory.GetFiles(fontPath, "*.ttf"));
			// Distinct drops paths listed twice. A file that fails to load is logged and skipped,
			// so one bad font does not stop construction.
			pathes.Distinct().ToList().ForEach(x => 
				{
					try
					{
						m_fontCollection.AddFontFile(x);
					}
					catch
					{
						BSLogs.Logger.Warning("Шрифт отсутствует или не поддерживается " + x);
					}
				}
			);
		}
	}
}
