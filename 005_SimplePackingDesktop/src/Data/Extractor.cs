/*
 * Unpacks a zip archive into the current project directory, reporting byte-based percentages
 * through the Progress event, and checks that the unpacked project carries a license signed for
 * this machine. Extract runs the unpacking synchronously on the caller's thread. The project
 * directory is deleted and recreated first, so files from a previous project are lost.
 * CheckLicense is static and reads the project directory, so it is meaningful once extraction has
 * filled it.
 */
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Threading;

namespace SimplePackingDesktop.Data {
	public class Extractor {
		private const string PROJECT_FILE_NAME = "project.xml";
        private const string SALT = "YOUR_LICENSE_SALT";
        private const string RSA_PUB_KEY = "<RSAKeyValue><Modulus>tjs2heRNZUQe7YyppPAi88iz/fFkkz5LinuiTPAehbM95SLHiMQI8AstbEZCr1p2uIAeC9l12CNIuGkqR+LUQL/vltpcTSrRSqzeXkxoxp/0d9YJErrs1ct84biGVEK/aU4025MS1h6Hu7Pqu0BB7uiYY7+dNvLhDuIoMeCRC5QJKx714A8be+xvvgjOj569nvASBjBFb3a0JUtf1p3P2hmVMxAG5PSxCujUE/mFXiSL0UHR1Mih/Abq29iOPK4aLacWA0TKNDrnWf7ASktcsp/GppfAvNHVryfRBBaQs9swsgx1MSm+S7NVuDd/8r5QpnArpII6JVfC7eGA9bKLRw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		public event EventHandler<ProgressEventArgs> Progress;
		public event EventHandler<DoneEventArgs> Done;
		private readonly Thread m_thread;
		private readonly string m_fileName;

		public bool NeedRestart { get; private set; } 

		/// <summary>
		/// Handlers run synchronously on the extracting thread, so a UI subscriber has to marshal
		/// to its own thread.
		/// </summary>
		private void OnProgress(string message,int progress) {
			if (Progress != null)
				Progress(this, new ProgressEventArgs(message, progress));
		}
		private bool m_abort;
		public Extractor(string fileName) { 
			m_fileName = fileName;
		}

		private void Unzipp() {
			OnProgress("Распаковка данных...", 0);
			var dir = Utils.CurrentProjectDir;
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
			Directory.CreateDirectory(dir);
			using (var zipFile = new ZipFile(m_fileName, Encoding.UTF8)) {
				zipFile.AlternateEncodingUsage = ZipOption.Always;
				// Progress counts bytes across all entries. With entries of 300 and 100 bytes,
				// being 50 bytes into the second gives (300+50)*100/400 = 87 percent.
				var total = zipFile.Entries.Sum(x => x.UncompressedSize);
				long current = 0;
				zipFile.ExtractProgress += delegate(object sender, ExtractProgressEventArgs e) {
					// Setting Cancel from m_abort lets extraction stop at the next progress
					// callback.
					e.Cancel = m_abort;
					var transferred = current + e.BytesTransferred;
					var p = (transferred * 100) / total;
					OnProgress("Распаковка данных...", (int)p);
				};

				foreach (var x in zipFile.Entries) {
					using (var fs = File.Create(GetEntryPath(dir, x.FileName))) {
						x.Extract(fs);
					}
					// current advances only after an entry finishes, because the callback adds the
					// running entry's partial byte count on top of it.
					current += x.UncompressedSize;
				}
			}

		}

		/// <summary>
		/// Resolves an entry name under dir and throws ExtractException when it lands outside, as
		/// "../x" would. The trailing separator stops "C:\proj2\a" from matching the prefix
		/// "C:\proj".
		/// </summary>
		private static string GetEntryPath(string dir, string entryName) {
			var baseDir = Path.GetFullPath(dir);
			if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseDir += Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(Path.Combine(baseDir, entryName));
			if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
				throw new ExtractException("Недопустимое имя файла в архиве: " + entryName);
			return fullPath;
		}

		public void Extract() {
			Unzipp();
		}

		public static bool CheckLicense() {
			var projectDir = Utils.CurrentProjectDir;
			// The license file name is the machine's request code with its dashes removed, plus
			// ".lic".
			var licenceFile = Path.Combine(projectDir, string.Format("{0}.lic",
				Crypto.RequestCode(Utils.GetUid()).Replace("-", string.Empty)));
            Thread.Sleep(1000);
            var projectFile = Path.Combine(projectDir, PROJECT_FILE_NAME);
			if (!File.Exists(licenceFile))
				return false;
			if (!File.Exists(projectFile))
				return false;
			using (var md5 = new MD5CryptoServiceProvider()) {
				using (var sha512 = new SHA512CryptoServiceProvider())
				{
					using (var sha1 = new SHA1CryptoServiceProvider())
					{
						using (var rsa = new RSACryptoServiceProvider())
						{
							// In the license file, the first 256 bytes are the signature, and the
							// remaining bytes are UTF-8 text passed to Crypto.Decrypt.
							var projectData = File.ReadAllBytes(projectFile);
							var licenceData = File.ReadAllBytes(licenceFile);
							var serverText = Crypto.Decrypt(Encoding.UTF8.GetString(licenceData.Skip(256).ToArray()));
							var sign = licenceData.Take(256).ToArray();
							var md5Hash = Convert.ToBase64String(md5.ComputeHash(projectData));
							var shaHash = Convert.ToBase64String(sha512.ComputeHash(projectData));

							rsa.FromXmlString(RSA_PUB_KEY);

							// The signed message joins the decrypted text, the request code, the
							// base64 MD5 and SHA-512 of project.xml, and SALT. Changing
							// project.xml, the machine or the text therefore makes verification
							// return false.
							var sha1Data = Encoding.UTF8.GetBytes(serverText + Crypto.RequestCode(Utils.GetUid()) +
								md5Hash + shaHash + SALT);

							return rsa.VerifyData(sha1Data, sha1, sign);
						}
					}
				}
			}
		}
	}
}
