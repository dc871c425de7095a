/*
 * Runs a Windows Forms desktop app with a button panel on the left and a right panel that holds
 * one feature screen at a time. Program.Main sets up TLS, command-line arguments and loggers, then
 * runs MainForm. MainForm reads and writes its options through the Settings singleton, which keeps
 * a key-to-text dictionary mirrored in an XML file under the per-user application folder. On load,
 * MainForm can check for updates in the background and install one with msiexec. Crypto turns
 * hashed text into a grouped 25-character code and does AES text encryption. Utils supplies the
 * folder paths, a volume serial number and resource-based language switching.
 */
using BSLogs;
using Common;
using DevExpress.XtraEditors;
using SimplePackingDesktop.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace SimplePackingDesktop
{
    /// <summary>
    /// Static helpers with two independent parts: building a short alphanumeric code from an MD5
    /// hash, and AES encryption of short strings with a fixed key. Encrypt and Decrypt are
    /// extension methods on string.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// Both constants are Base64 text, decoded on every Encrypt and Decrypt call into the AES
        /// key and IV, so the two methods always share the same key and IV.
        /// </summary>
        private const string PrivateKey = @"<BASE64_AES_KEY_PLACEHOLDER>";
        private const string IV = @"<BASE64_AES_IV_PLACEHOLDER>";

        /// <summary>
        /// Maps each 5-bit group, written as a string of '0' and '1', to one of 32 characters, and
        /// each character back to its group, all in one dictionary. The two kinds of key cannot
        /// collide because one is a single character and the other is five digits. ToCode only uses
        /// the bits-to-character direction.
        /// </summary>
        private static Dictionary<string, string> alphabet = new Dictionary<string, string>
        {
            {"2", "00001"}, {"00001", "2"},
            {"3", "00010"}, {"00010", "3"},
            {"4", "00011"}, {"00011", "4"},
            {"5", "00100"}, {"00100", "5"},
            {"6", "00101"}, {"00101", "6"},
            {"7", "00110"}, {"00110", "7"},
            {"8", "00111"}, {"00111", "8"},
            {"9", "01000"}, {"01000", "9"},
            {"A", "01001"}, {"01001", "A"},
            {"B", "01010"}, {"01010", "B"},
            {"C", "01011"}, {"01011", "C"},
            {"D", "01100"}, {"01100", "D"},
            {"E", "01101"}, {"01101", "E"},
            {"F", "01110"}, {"01110", "F"},
            {"G", "01111"}, {"01111", "G"},
            {"H", "10000"}, {"10000", "H"},
            {"J", "10001"}, {"10001", "J"},
            {"K", "10010"}, {"10010", "K"},
            {"L", "10011"}, {"10011", "L"},
            {"M", "10100"}, {"10100", "M"},
            {"N", "10101"}, {"10101", "N"},
            {"P", "10110"}, {"10110", "P"},
            {"Q", "10111"}, {"10111", "Q"},
            {"R", "11000"}, {"11000", "R"},
            {"S", "11001"}, {"11001", "S"},
            {"T", "11010"}, {"11010", "T"},
            {"U", "11011"}, {"11011", "U"},
            {"V", "11100"}, {"11100", "V"},
            {"W", "11101"}, {"11101", "W"},
            {"X", "11110"}, {"11110", "X"},
            {"Y", "11111"}, {"11111", "Y"},
            {"Z", "00000"}, {"00000", "Z"}
        };

        /// <summary>
        /// Создаваемый ключ регистрации
        /// </summary>
        /// <param name="bytes">Идентификатор оборудования - строка (MD5)</param>
        /// <returns>Строка кода регистрации(С++ => string)</returns>
        public static string ToCode(byte[] bytes)
        {

            // Capacity is 8 characters per input byte, one '0' or '1' for each bit.
            var builder = new StringBuilder(bytes.Length * 8);
            foreach (var item in bytes)
            {
                // Walks the bits from most to least significant (mask 128, 64, ... 1), so byte
                // 0x41 gives "01000001".
                for (byte mask = 128; mask != 0; mask >>= 1)
                    builder.Append((item & mask) == 0 ? '0' : '1');
            }
            // Drops the last 3 bits so that a 16-byte MD5 hash (128 bits) leaves 125 bits, which
            // is exactly 25 groups of 5. An empty array throws here, because Remove gets a
            // negative start index.
            var row = builder.ToString().Remove(builder.Length - 3, 3);
            // Integer division drops any trailing bits that do not fill a group. For example, 1
            // byte gives 8 - 3 = 5 bits and so 1 character.
            var length = row.Length / 5;

            builder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                // Inserts a dash before every fifth character except the first, so 25 characters
                // come out as five groups of five, 29 characters in all.
                if (i % 5 == 0 && i != 0)
                {
                    builder.Append('-');
                }
                // Group i covers bits i*5 to i*5+4. Every 5-digit binary string is in the table,
                // so this lookup always finds a key.
                builder.Append(alphabet[row.Substring(i * 5, 5)]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Создать идентификатор на основе кода
        /// </summary>
        /// <param name="uid">Идентификатор</param>
        /// <returns>Уникальный код на основе идентификатора</returns>
        public static string RequestCode(string uid)
        {

            // The uid is hashed as UTF-8 bytes. ToCode then turns the 16-byte digest into the
            // 25-character dashed code, so equal uids always give equal codes.
            var bytes = Encoding.UTF8.GetBytes(uid);
            var md5 = new MD5CryptoServiceProvider();
            return ToCode(md5.ComputeHash(bytes));
        }

        /// <summary>
        /// Шифровка строки
        /// </summary>
        /// <param name="value">строка</param>
        /// <returns>Зашифрованная строка</returns>
        public static string Encrypt(this string value)
        {
            // A null input passes through as null instead of throwing, and Decrypt does the same.
            if (value == null)
                return null;

            // Checks the length before anything is encrypted, because the length is written below
            // as a single prefix byte.
            if (value.Length > 255) throw new ArgumentException("leght must be <= byte.MaxValue");

            // Zero padding fills the last 16-byte block with zeros. Decrypt relies on the length
            // prefix, not the padding, to know where the text ends.
            AesManaged tdes = new AesManaged
            {
                Key = Convert.FromBase64String(PrivateKey),
                IV = Convert.FromBase64String(IV),
                Padding = PaddingMode.Zeros
            };

            using (MemoryStream memStream = new MemoryStream())
            using (ICryptoTransform transform = tdes.CreateEncryptor())
            using (CryptoStream encStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write))
            {
                var data = Encoding.UTF8.GetBytes(value);
                // Plaintext layout: one length byte, then the UTF-8 bytes. For example, "abc"
                // gives 4 bytes, padded to one 16-byte block, which is 24 Base64 characters.
                encStream.WriteByte((byte)data.Length);
                encStream.Write(data, 0, data.Length);
                // Flushes the final padded block into memStream before its contents are read.
                // Without this, the last partial block would be missing from the output.
                encStream.FlushFinalBlock();
                // The result is Base64 text, so it can be stored as a plain string setting.
                return Convert.ToBase64String(memStream.ToArray());
            }
        }

        /// <summary>
        /// Starts a background thread that only constructs an RSACryptoServiceProvider and discards
        /// it. The only effect is the work done by the constructor, and the method does not wait
        /// for the thread.
        /// </summary>
        public static void Init()
        {
            (new System.Threading.Thread(() =>
            {
                new RSACryptoServiceProvider(); // создание нового ключа 
            })).Start();
        }
        

        /// <summary>
        /// Расшифровка строки
        /// </summary>
        /// <param name="value">шифрованная строка</param>
        /// <returns>Рас шифрованная строка</returns>
        public static string Decrypt(this string value)
        {
            // Reverses Encrypt with the same key, IV and zero padding. Every failure comes back as
            // null, never as an exception.
            if (value == null)
                return null;

            AesManaged tdes = new AesManaged
            {
                Key = Convert.FromBase64String(PrivateKey),
                IV = Convert.FromBase64String(IV),
                Padding = PaddingMode.Zeros
            };
            // Invalid Base64, a ciphertext with a bad block length, or any other crypto error
            // lands in the catch and gives null.
            try
            {
                using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(value)))
                using (ICryptoTransform transform = tdes.CreateDecryptor())
                using (CryptoStream decStream = new CryptoStream(memStream, transform, CryptoStreamMode.Read))
                {
                    // ReadByte returns -1 on an empty stream, and that case is returned as null
                    // just below. Math.Min keeps the result within one byte's range.
                    var length = Math.Min(decStream.ReadByte(), byte.MaxValue);
                    if (length < 0)
                        return null;
                    var data = new byte[length];
                    // Reads exactly the number of bytes given by the prefix, so the zero bytes
                    // added by padding after the text are never decoded.
                    decStream.Read(data, 0, length);
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Main window. The left group box holds buttons, and each button clears the right group box
    /// and shows one cached feature control in it.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Each screen control is created the first time it is shown and then reused. Initialize is
        /// called every time it is shown again, and Clear calls Deinitialize whenever another
        /// screen replaces it.
        /// </summary>
        private InfoControlEx m_infoControl;
        private SettingsControlEx m_settingsControl;
        private SingleModeControl m_singleModeControl;
        private GroupModeControl m_groupModeControl;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.GroupBox groupBoxLeft;
        private System.Windows.Forms.GroupBox groupBoxRight;
        private DevExpress.XtraEditors.SimpleButton sbttnInfo;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton sbttnChangeLanguage;
        private DevExpress.XtraEditors.SimpleButton simpleButton3;
        private DevExpress.XtraEditors.SimpleButton simpleButton4;

        public MainForm()
        {
            InitializeComponent();

            BSLogs.Logger.Trace("Start application");
        }
        /// <summary>
        /// An empty language setting becomes "Russian", and that is stored, before resources are
        /// applied. This gives Utils.ChangeLanguage a value it recognises.
        /// </summary>
        void ChangeLanguage()
        {
            if (string.IsNullOrWhiteSpace(Settings.Instance.Language))
            {
                Settings.Instance.Language = "Russian";
            }

            Utils.ChangeLanguage(this);
            BSLogs.Logger.Trace($"Language: {Settings.Instance.Language}");
        }
        /// <summary>
        /// Calls Deinitialize on every BaseControl in the right panel before removing it, so the
        /// screen being replaced can release what it holds. The control object stays in its cache
        /// field.
        /// </summary>
        void Clear()
        {
            foreach (Control item in groupBoxRight.Controls)
            {
                if (item is BaseControl)
                    ((BaseControl)item).Deinitialize();
                groupBoxRight.Controls.Remove(item);
            }
        }

        /// <summary>
        /// Follows the same pattern as every other screen: create once, clear the right panel, add
        /// the control, then call Initialize after it is parented.
        /// </summary>
        private void sbttnInfo_Click(object sender, EventArgs e)
        {
            if (m_infoControl == null)
                m_infoControl = new InfoControlEx();

            Clear();
            groupBoxRight.Controls.Add(m_infoControl);
            m_infoControl.Initialize();
        }


        void SettingsControlShow()
        {
            if (m_settingsControl == null)
                m_settingsControl = new SettingsControlEx();

            Clear();
            groupBoxRight.Controls.Add(m_settingsControl);
            m_settingsControl.Initialize();
        }

        private void simpleButton2_Click(object sender, EventArgs e)
        {
            SettingsControlShow();
        }

        /// <summary>
        /// Wired to simpleButton4 in InitializeComponent. It shows the single-mode screen.
        /// </summary>
        private void simpleButton1_Click(object sender, EventArgs e)
        {
            if (m_singleModeControl == null)
                m_singleModeControl = new SingleModeControl();

            Clear();
            groupBoxRight.Controls.Add(m_singleModeControl);
            m_singleModeControl.Initialize();
        }

        /// <summary>
        /// Clearing on close gives the visible screen its Deinitialize call before the app stops.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Clear();
            BSLogs.Logger.Trace("Stop application");
        }

        private void sbttnChangeLanguage_Click(object sender, EventArgs e)
        {
            // Switches between the only two languages that Utils.ChangeLanguage handles. Any other
            // stored value becomes "Russian".
            Settings.Instance.Language = Settings.Instance.Language == "Russian" ? "English" : "Russian";
            ChangeLanguage();
        }

        /// <summary>
        /// Applies the language first, then may start the update check, then may open a project
        /// passed on the command line.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            ChangeLanguage();

            // проверка обновлений
            if(Settings.Instance.CheckUpdates)
            {
                // получить адрес заголовка
                var updateUriStr = $"{Settings.Instance.UpdateCheckUri}?from={System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3)}&channel={Settings.Instance.UpdateChannel}";

                // выполняем асинхронно задачу
                Task.Factory.StartNew(() => CheckForUpdates(updateUriStr))
                        .ContinueWith(t => ShowUpdateDialog(t, updateUriStr));
            }

            // The "p" command-line argument names the project. The settings screen opens only when
            // the argument is non-blank and ChecksWhenLoadingTheProjectClass.Check passes. The
            // name is stored as CurrentProject before the screen initializes.
            string filename = Program.Arguments["p"];
            if (string.IsNullOrWhiteSpace(filename) == false && ChecksWhenLoadingTheProjectClass.Check())
            {
                Settings.Instance.CurrentProject = filename;
                SettingsControlShow();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The query string carries the three-part app version and
        /// the update channel, and the method returns only the HTTP status code.
        /// </summary>
        private HttpStatusCode CheckForUpdates(string uri)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(uri));

            // не редиректиться на другие страницы
            request.AllowAutoRedirect = false;

            // HttpWebRequest throws a WebException for 4xx and 5xx replies, so those end as a
            // faulted task rather than as a status code.
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode;
            }
        }

        /// <summary>
        /// The continuation runs off the UI thread, so the method re-queues itself with BeginInvoke
        /// and returns. It must not touch the form before that point.
        /// </summary>
        private void ShowUpdateDialog(Task<HttpStatusCode> task, string uri)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowUpdateDialog(task, uri)));
                return;
            }

            // проверка на ошибку и отсутствие обновлений
            if (task.Exception != null || task.Result == HttpStatusCode.NotModified)
                return;

            // Any successful status other than NotModified, including a 3xx reply now that
            // redirects are off, counts as an available update. The task's Exception is checked
            // first, because reading Result on a faulted task would throw.
            if (MessageBox.Show(this, "Доступная новая версия\r\nВыполнить обновление?", "Доступно обновление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            // UpdateDialog is given the same check URI. After it closes, its FileName is handed to
            // msiexec /i as the installer path.
            using (var dlg = new UpdateDialog(uri))
            {
                // если при загрузке нажали на отмену, тогда не показывать окно установщика
                if (dlg.ShowDialog(this) == DialogResult.Cancel)
                    return;

                // запустить процесс установки обновления
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = "msiexec",
                        Arguments = $"/i \"{dlg.FileName}\""
                    }
                };

                // процесс не запустился
                if (!process.Start())
                {
                    MessageBox.Show(this, "Не удалось выполнить обновление автоматически.\r\nПосетите сайт www.updates.example для ручной загрузки обновления", "Ошибка", MessageBoxButtons.OK);
                    return;
                }

                // завершить текущее приложение
                Application.Exit();
            }
        }

        /// <summary>
        /// Shows the group-mode screen in the same way as the other buttons.
        /// </summary>
        private void simpleButton3_Click(object sender, EventArgs e)
        {
            if (m_groupModeControl == null)
                m_groupModeControl = new GroupModeControl();

            Clear();
            groupBoxRight.Controls.Add(m_groupModeControl);
            m_groupModeControl.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout. Text, sizes and positions come from the form's resources, and
        /// Utils.ChangeLanguage later re-applies those resources by control Name.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.groupBoxLeft = new System.Windows.Forms.GroupBox();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            this.sbttnChangeLanguage = new DevExpress.XtraEditors.SimpleButton();
            this.sbttnInfo = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.groupBoxRight = new System.Windows.Forms.GroupBox();
            this.simpleButton4 = new DevExpress.XtraEditors.SimpleButton();
            this.groupBoxLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // groupBoxLeft
            // 
            this.groupBoxLeft.Controls.Add(this.simpleButton4);
            this.groupBoxLeft.Controls.Add(this.simpleButton3);
            this.groupBoxLeft.Controls.Add(this.sbttnChangeLanguage);
            this.groupBoxLeft.Controls.Add(this.sbttnInfo);
            this.groupBoxLeft.Controls.Add(this.simpleButton2);
            resources.ApplyResources(this.groupBoxLeft, "groupBoxLeft");
            this.groupBoxLeft.Name = "groupBoxLeft";
            this.groupBoxLeft.TabStop = false;
            // 
            // simpleButton3
            // 
            this.simpleButton3.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.simpleButton3.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton3.ImageOptions.SvgImage");
            this.simpleButton3.ImageOptions.SvgImageSize = new System.Drawing.Size(64, 64);
            resources.ApplyResources(this.simpleButton3, "simpleButton3");
            this.simpleButton3.Name = "simpleButton3";
            this.simpleButton3.Click += new System.EventHandler(this.simpleButton3_Click);
            // 
            // sbttnChangeLanguage
            // 
            resources.ApplyResources(this.sbttnChangeLanguage, "sbttnChangeLanguage");
            this.sbttnChangeLanguage.Appearance.Font = (System.Drawing.Font)resources.GetObject("sbttnChangeLanguage.Appearance.Font");
            this.sbttnChangeLanguage.Appearance.Options.UseFont = true;
            this.sbttnChangeLanguage.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("sbttnChangeLanguage.ImageOptions.Image");
            this.sbttnChangeLanguage.ImageOptions.SvgImageSize = new System.Drawing.Size(128, 128);
            this.sbttnChangeLanguage.Name = "sbttnChangeLanguage";
            this.sbttnChangeLanguage.Click += new System.EventHandler(this.sbttnChangeLanguage_Click);
            // 
            // sbttnInfo
            // 
            this.sbttnInfo.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.sbttnInfo.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("sbttnInfo.ImageOptions.SvgImage");
            this.sbttnInfo.ImageOptions.SvgImageSize = new System.Drawing.Size(64, 64);
            resources.ApplyResources(this.sbttnInfo, "sbttnInfo");
            this.sbttnInfo.Name = "sbttnInfo";
            this.sbttnInfo.Click += new System.EventHandler(this.sbttnInfo_Click);
            // 
            // simpleButton2
            // 
            this.simpleButton2.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.simpleButton2.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton2.ImageOptions.SvgImage");
            this.simpleButton2.ImageOptions.SvgImageSize = new System.Drawing.Size(64, 64);
            resources.ApplyResources(this.simpleButton2, "simpleButton2");
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Click += new System.EventHandler(this.simpleButton2_Click);
            // 
            // groupBoxRight
            // 
            resources.ApplyResources(this.groupBoxRight, "groupBoxRight");
            this.groupBoxRight.Name = "groupBoxRight";
            this.groupBoxRight.TabStop = false;
            // 
            // simpleButton4
            // 
            this.simpleButton4.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.simpleButton4.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton4.ImageOptions.SvgImage");
            this.simpleButton4.ImageOptions.SvgImageSize = new System.Drawing.Size(64, 64);
            resources.ApplyResources(this.simpleButton4, "simpleButton4");
            this.simpleButton4.Name = "simpleButton4";
            this.simpleButton4.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxRight);
            this.Controls.Add(this.groupBoxLeft);
            this.Controls.Add(this.statusStrip);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.groupBoxLeft.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Entry point. Sets the process-wide TLS 1.2 protocol before any web request can run, then
    /// builds the argument map, registers the loggers and runs MainForm.
    /// </summary>
    static class Program
    {
        public const string StateFileName = "state.xml";
        public const string RegistryKeyName = @"HKEY_CURRENT_USER\BRALEZA\SPD";

        public static Arguments Arguments { get; set; }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // tls protocol
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // Stored in a static property so MainForm_Load can read the "p" argument later.
            Arguments = new Arguments(args);

            Logger.RegisterLogger(new ConsoleLogger());
            // This is the first use of Settings.Instance. It loads the settings file, and if no
            // log path is stored, it writes and saves the default path.
            Logger.RegisterLogger(new FileLogger(Settings.Instance.LogFileName));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An exception left in a screen's handler shows the error dialog and the program goes
            // on (Quit ends it), as .NET does by itself. Mono would end the program there.
            Application.ThreadException += (sender, e) =>
            {
                // ThreadExceptionDialog returns Abort for its Quit button. Any other choice closes
                // the dialog and leaves the app running.
                if (new ThreadExceptionDialog(e.Exception).ShowDialog() == DialogResult.Abort)
                    Application.Exit();
            };
            Application.Run(new MainForm());
        }
    }

    /// <summary>
    /// Lazy singleton holding a string dictionary that mirrors an XML file. Each property converts
    /// its string to and from a typed value. Every setter writes the whole file at once and raises
    /// PropertyChanged.
    /// </summary>
    class Settings : INotifyPropertyChanged
    {
        public enum WeightProcessors
        {
            Bizerba,
            ZeroRequeired,
            LessThanMinimum
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public const string ScaleIdName = "ScaleId";
        public const string PrintByStableName = "PrintByStable";
        public const string MinStableWeightName = "MinStableWeight";
        public const string PrintOnScannerName = "PrintOnScanner";
        public const string WeightProcessorName = "WeightProcessor";
        public const string PrinterIdName = "PrinterId";
        public const string FastBoxClosingName = "FastBoxClosing";
        public const string FastPalletClosingName = "FastPalletClosing";
        public const string AskNumberOfCopiesName = "AskNumberOfCopies";
        public const string UpdateCheckUriName = "UpdateCheckUri";

        /// <summary>
        /// Like every bool setting here, a missing key or text that does not parse reads as false.
        /// The value is stored as "True" or "False".
        /// </summary>
        public bool SaveCounters
        {
            get { bool res; return bool.TryParse(Instance["SaveCounters"] ?? "False", out res) ? res : false; }
            set
            {
                Instance["SaveCounters"] = value.ToString();
                OnPropertyChanged("SaveCounters", value);
            }
        }

        public decimal MinStableWeight
        {
            // Parses with the current culture and allows only a sign and a decimal point, so "1,5"
            // reads as 1.5 under a comma-decimal culture, while group separators fail and give 0.
            get { decimal res; return decimal.TryParse(Instance[MinStableWeightName] ?? "0.0", System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture, out res) ? res : 0.0M; }
            set
            {
                Instance[MinStableWeightName] = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
                OnPropertyChanged(MinStableWeightName, value);
            }
        }

        public bool PrintOnScanner
        {
            get { bool res; return bool.TryParse(Instance[PrintOnScannerName] ?? "False", out res) ? res : false; }
            set
            {
                Instance[PrintOnScannerName] = value.ToString();
                OnPropertyChanged(PrintOnScannerName, value);
            }
        }
        public bool FastBoxClosing
        {
            get { bool res; return bool.TryParse(Instance[FastBoxClosingName] ?? "False", out res) ? res : false; }
            set
            {
                Instance[FastBoxClosingName] = value.ToString();
                OnPropertyChanged(FastBoxClosingName, value);
            }
        }
        public bool FastPalletClosing
        {
            get { bool res; return bool.TryParse(Instance[FastPalletClosingName] ?? "False", out res) ? res : false; }
            set
            {
                Instance[FastPalletClosingName] = value.ToString();
                OnPropertyChanged(FastPalletClosingName, value);
            }
        }

        /// <summary>
        /// Its setter stores PrintByStable but raises PropertyChanged with the MinStableWeight
        /// name.
        /// </summary>
        public bool PrintByStable
        {
            get { bool res; return bool.TryParse(Instance[PrintByStableName] ?? "False", out res) ? res : false; }
            set
            {
                Instance[PrintByStableName] = value.ToString();
                OnPropertyChanged(MinStableWeightName, value);
            }
        }

        public string ScaleId
        {
            get { return Instance[ScaleIdName]; }
            set
            {
                Instance[ScaleIdName] = value;
                OnPropertyChanged(ScaleIdName, value);
            }
        }

        public string PrinterId
        {
            get { return Instance[PrinterIdName]; }
            set
            {
                Instance[PrinterIdName] = value;
                OnPropertyChanged(PrinterIdName, value);
            }
        }

        public string CurrentProject
        {
            get { return Instance["CurrentProject"]; }
            set { Instance["CurrentProject"] = value; OnPropertyChanged("CurrentProject", value); }
        } // название проекта

        public WeightProcessors WeightProcessor {
            get {
                try {
                    // Enum.Parse is case-sensitive and throws on a missing key (null) or an
                    // unknown name. Both cases fall back to the first enum member.
                    return (WeightProcessors)Enum.Parse(typeof(WeightProcessors), Instance[WeightProcessorName]);
                } catch (Exception) {
                    return WeightProcessors.Bizerba;
                }
            }
            set {
                Instance[WeightProcessorName] = Enum.GetName(typeof(WeightProcessors), value);
                OnPropertyChanged(WeightProcessorName, value);
            }
        }

        public string ScalePort
        {
            get { return Instance["ScalePort"]; }
            set { Instance["ScalePort"] = value; OnPropertyChanged("ScalePort", value); }
        } // порт

        public string Language
        {
            get { return Instance["Language"]; }
            set { Instance["Language"] = value; OnPropertyChanged("Language", value); }
        } // язык


        public bool AskNumberOfCopies
        {
            get { bool res; return bool.TryParse(Instance[AskNumberOfCopiesName] ?? "False", out res) ? res : false; }
            set
            {
                Instance[AskNumberOfCopiesName] = value.ToString();
                OnPropertyChanged(AskNumberOfCopiesName, value);
            }
        } // спрашивать про количество

        public bool CheckUpdates
        {
            get { bool res; return bool.TryParse(Instance["CheckUpdates"] ?? "False", out res) ? res : false; }
            set { Instance["CheckUpdates"] = value.ToString(); OnPropertyChanged("CheckUpdates", value); }
        } // проверять обновления

        public int UpdateChannel
        {
            // TryParse sets res to 0 when it fails, so a missing or bad value reads as channel 0.
            get { int res;  int.TryParse(Instance["UpdateChannel"] ?? "0", out res); return res; }
            set { Instance["UpdateChannel"] = value.ToString(System.Globalization.CultureInfo.CurrentCulture); OnPropertyChanged("UpdateChannel", value); }
        } // канал обновления

        public string UpdateCheckUri
        {
            get
            {
                // A blank value is replaced by the built-in check address. Reading this property
                // therefore also stores that address and saves the file.
                var res = Instance[UpdateCheckUriName];
                if (string.IsNullOrWhiteSpace(res))
                {
                    res = "https://updates.example/check_spd_version.php";
                    Instance[UpdateCheckUriName] = res;
                    OnPropertyChanged(UpdateCheckUriName, res);
                }
                return res;
            }
            set { Instance[UpdateCheckUriName] = value; OnPropertyChanged(UpdateCheckUriName, value); }
        } // адрес проверки обновлений

        public bool IsUseScanner
        {
            get { bool res = true; return bool.TryParse(Instance["IsUseScanner"] ?? "False", out res) ? res : false; }
            set { Instance["IsUseScanner"] = value.ToString(); OnPropertyChanged("IsUseScanner", value); }
        }

        /// <summary>
        /// As with UpdateCheckUri, the first read fills in and saves a default path, here a log
        /// file inside Utils.SPDDir.
        /// </summary>
        public string LogFileName
        {
            get
            {
                var res = Instance["LogFileName"];
                if(string.IsNullOrWhiteSpace(res))
                {
                    res = Path.Combine(Utils.SPDDir, "simplepacking.log");
                    Instance["LogFileName"] = res;
                    OnPropertyChanged("LogFileName", res);
                }
                return res;
            }
            set { Instance["LogFileName"] = value; OnPropertyChanged("LogFileName", value); }
        }

        public string MagazinFileName
        {
            get
            {
                var res = Instance["MagazinFileName"];
                if (string.IsNullOrWhiteSpace(res))
                {
                    res = Path.Combine(Utils.SPDDir, "log.csv");
                    Instance["MagazinFileName"] = res;
                    OnPropertyChanged("MagazinFileName", res);
                }
                return res;
            }
            set { Instance["MagazinFileName"] = value; OnPropertyChanged("MagazinFileName", value); }
        }

        private static Settings mS_Settings;
        public static Settings Instance
        {
            // Created on the first access. The constructor reads the file at that moment, and
            // later changes to the file are not picked up.
            get { return mS_Settings ?? (mS_Settings = new Settings()); }
        }

        private readonly Dictionary<string, string> m_settings = new Dictionary<string, string>();
        private readonly string m_fileSettingsPath = @"sp_settings.xml";

        /// <summary>
        /// A missing file leaves the dictionary empty, so every getter returns its default. The
        /// first setter call then creates the file.
        /// </summary>
        private Settings()
        {
            var fileName = GetSettingsFileName();
            if (!File.Exists(fileName))
                return;

            XDocument xdoc;
            // сначала загрузим файл
            using (var stream = File.OpenText(fileName))
                xdoc = XDocument.Load(System.Xml.XmlReader.Create(stream));

            // Each child element of the root becomes one entry, keyed by its local name with its
            // text as the value. Two elements with the same name make Add throw, and the singleton
            // is then never created.
            foreach (var pair in xdoc.Root.Elements().Select(x => new {XName = x.Name.LocalName, x.Value }))
                m_settings.Add(pair.XName, pair.Value);
        }

        /// <summary>
        /// Getting an absent key returns null, which is why the getters use ?? defaults. Setting a
        /// key adds it or replaces it.
        /// </summary>
        private string this[string key]
        {
            get
            {
                if (m_settings.ContainsKey(key))
                    return m_settings[key];
                return null;
            }
            set
            {
                if (m_settings.ContainsKey(key))
                    m_settings[key] = value;
                else 
                    m_settings.Add(key, value);

                // Saving on every assignment keeps the file in step with memory, at the cost of
                // rewriting the whole file on each change.
                Save();
            }
        }

        /// <summary>
        /// Writes a root element named Settings with one child element per key. Keys must therefore
        /// be valid XML names, or the XElement constructor throws before any write.
        /// </summary>
        public void Save()
        {
            // создаем xml документ для сериализации всех настроек после вызова функции Save
            var xdoc = new XDocument();
            var xElt = new XElement("Settings");
            foreach (var setting in m_settings)
            {
                var element = new XElement(setting.Key, setting.Value);
                xElt.Add(element);
            }
            xdoc.Add(xElt);

            // Any failure while writing, such as a locked file or a denied path, is ignored. The
            // in-memory values stay changed even though the file keeps its old contents.
            try
            {
                xdoc.Save(GetSettingsFileName());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the settings folder when it is missing, so both reading and saving can assume
        /// the directory exists.
        /// </summary>
        private String GetSettingsFileName()
        {
            // получаем путь к файлу настроек
            var fileName = Path.Combine(Utils.SPDDir, m_fileSettingsPath);

            // создать папку, если она не существует
            if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));

            return fileName;
        }

        /// <summary>
        /// Raises the event with the property name only. The newValue argument is not passed on to
        /// listeners.
        /// </summary>
        private void OnPropertyChanged(string propertyName, object newValue)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Static helpers for per-user paths, a volume serial number and applying a localized culture
    /// to a control tree.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Returns the volume serial number of the drive that holds the Windows folder, as text
        /// from WMI.
        /// </summary>
        public static string GetUid()
        {
            var res = new StringBuilder();
            // The first character of the Windows folder path is taken as the drive letter, for
            // example "C" from a path starting "C:\".
            string drive = Environment.GetFolderPath(System.Environment.SpecialFolder.Windows).Substring(0, 1);
            // Builds a WMI object path for that logical disk. Get loads its properties before
            // VolumeSerialNumber is read.
            ManagementObject dsk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + drive + @":""");
            dsk.Get();
            res.Append(dsk["VolumeSerialNumber"].ToString());

            return res.ToString();
        }

        /// <summary>
        /// Both paths are computed on every access and depend only on the user's local
        /// application-data folder. CurrentProjectDir is a subfolder of SPDDir.
        /// </summary>
        public static string SPDDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SimplePackingDesktop");
        public static string CurrentProjectDir => Path.Combine(SPDDir, "CurrentProject");

        /// <summary>
        /// Works for any control type, because resources are looked up for control.GetType() and so
        /// come from that control's own resource file.
        /// </summary>
        public static void ChangeLanguage(Control control)
        {
            CultureInfo cultureInfo = null;
            // Only "English" and "Russian" map to a culture. Any other value leaves cultureInfo
            // null, and ApplyResources then uses the current UI culture.
            switch (Settings.Instance.Language)
            {
                case "English":
                    cultureInfo = new CultureInfo("en-US");
                    break;
                case "Russian":
                    cultureInfo = new CultureInfo("ru-RU");
                    break;
            }

            // Properties are looked up by control Name, so a renamed control no longer matches its
            // resource entries.
            var componentResourceManager = new System.ComponentModel.ComponentResourceManager(control.GetType());

            ApplyResource(control, cultureInfo, componentResourceManager);
        }

        /// <summary>
        /// Применение ресурсов к коллекции контролов
        /// </summary>
        static void ApplyResource(Control control, CultureInfo cultureInfo, System.ComponentModel.ComponentResourceManager componentResourceManager)
        {
            // Recurses through the children of every control, depth first. Resources are applied
            // to the descendants only, never to the top control itself.
            foreach (Control ctrl in control.Controls)
            {
                // apply resource
                componentResourceManager.ApplyResources(ctrl, ctrl.Name, cultureInfo);

                // check for child controls
                ApplyResource(ctrl, cultureInfo, componentResourceManager);
            }
        }
    }
}
