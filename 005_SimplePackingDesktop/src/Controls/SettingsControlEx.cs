/*
 * Shows and edits the station's settings: label printer, scale and its serial port, weighing mode,
 * minimum weight, barcode scanner port, print triggers, project file and log locations. Initialize
 * fills each list from what is found on the machine (printers, scales, serial port names) and then
 * selects the stored value, with two flags that keep this loading from writing over the settings.
 * After that, the change handlers write each new value straight away. Pairs of arrow buttons step
 * the combo boxes and the weight box through those same handlers. The scale port lives in Settings
 * and the scanner port in the registry, and the two port handlers compare them so one port isn't
 * given to both devices while the scanner is in use.
 */
using BSLabelPrinter;
using BSLogs;
using RendaTec;
using Microsoft.Win32;
using SimplePackingDesctop.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace SimplePackingDesktop.Controls
{
    /// <summary>
    /// Settings page of the station. Every control writes straight into Settings.Instance as it
    /// changes. The scanner port is kept apart, in the registry under
    /// HKEY_CURRENT_USER\BRALEZA\SPD.
    /// </summary>
    public class SettingsControlEx : BaseControl
    {
        /// <summary>
        /// True for the whole of Initialize. The two port handlers check it so that filling and
        /// selecting ports during load neither shows warnings nor writes the registry or Settings.
        /// </summary>
        private bool m_isLoading;
        /// <summary>
        /// Set only while a DataSource is being assigned. Binding a list selects its first item and
        /// raises SelectedIndexChanged, and without this flag the handlers would store that first
        /// item over the saved id.
        /// </summary>
        private bool m_isEdit;

        public SettingsControlEx()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
        }

        public override void Deinitialize()
        {

        }

        /// <summary>
        /// Each list follows the same order: bind with m_isEdit set, clear the flag, then select
        /// the stored entry. That last step raises the handler, which writes back the same id, or
        /// returns without writing when no entry matched.
        /// </summary>
        public override void Initialize()
        {
            m_isLoading = true;
            Utils.ChangeLanguage(this);
            var printers = new PrinterEnumerator().EnumeratePrinters();
            m_isEdit = true;
            cbPrinters.DataSource = printers;
            m_isEdit = false;
            // A saved printer that is no longer installed matches nothing, so the selection is
            // null. The handler then returns and PrinterId keeps its old value.
            cbPrinters.SelectedItem = printers.FirstOrDefault(pr => pr.Id == Settings.Instance.PrinterId);

            var scales = ScaleEnumerator.Enumerate().Select(s => new ScaleComboBoxItem { Scale = s }).ToArray();
            m_isEdit = true;
            cbScales.DataSource = scales;
            m_isEdit = false;
            // ScaleId is kept as a string, so each scale's Id is compared through ToString.
            cbScales.SelectedItem = scales.FirstOrDefault(s => s.Scale.Id.ToString() == Settings.Instance.ScaleId);

            cbPorts.Items.Clear();
            this.cbPorts.Items.AddRange(SerialPort.GetPortNames());
            // The stored ScalePort is selected only if that port exists right now. m_isLoading
            // stops cbPorts_SelectedIndexChanged from running here.
            cbPorts.SelectedItem = (SerialPort.GetPortNames()).FirstOrDefault(p => p == Settings.Instance.ScalePort);
            // The designer starts checkBox2 checked, with the scanner controls enabled. Only a
            // stored false changes Checked and raises checkBox2_CheckedChanged to disable them, so
            // the enabled state comes out right either way.
            checkBox2.Checked = Settings.Instance.IsUseScanner;
            USBDevicesRefresh();

            var printModes = new List<PrintTypeComboBoxItem>
            {
                new PrintTypeComboBoxItem { Value = Settings.WeightProcessors.Bizerba },
                new PrintTypeComboBoxItem { Value = Settings.WeightProcessors.ZeroRequeired},
                new PrintTypeComboBoxItem { Value = Settings.WeightProcessors.LessThanMinimum }
            }.ToArray();
            m_isEdit = true;
            cbPrintMode.DataSource = printModes;
            m_isEdit = false;
            cbPrintMode.SelectedItem = printModes.FirstOrDefault(pt => pt.Value == Settings.Instance.WeightProcessor);
            // NumericUpDown throws if the stored MinStableWeight lies outside its Minimum..Maximum
            // range. Setting it also raises nudMinWeightG_ValueChanged, which writes the same
            // value back.
            nudMinWeightG.Value = Settings.Instance.MinStableWeight;
            chbPrintByScanner.Checked = Settings.Instance.PrintOnScanner;
            chbPrintByWeightStable.Checked = Settings.Instance.PrintByStable;
            chbSaveCountersAndVariablesState.Checked = Settings.Instance.SaveCounters;
            fastBoxClosingCheckBox.Checked = Settings.Instance.FastBoxClosing;
            fastPalletClosingCheckBox.Checked = Settings.Instance.FastPalletClosing;
            checkBox1.Checked = Settings.Instance.AskNumberOfCopies;
            tbProjectFilePath.Text = Settings.Instance.CurrentProject;
            m_isLoading = false;
        }

        /// <summary>
        /// Lists the current serial ports and selects the one saved for the scanner. For example,
        /// with ports COM3 and COM5 and COM7 saved, nothing matches, so COM3 (index 0) is selected.
        /// Called outside Initialize, the selection runs cbUSBDevices_SelectedIndexChanged, which
        /// saves the chosen port to the registry.
        /// </summary>
        private void USBDevicesRefresh()
        {
            cbUSBDevices.Items.Clear();
            this.cbUSBDevices.Items.AddRange(SerialPort.GetPortNames());
            // The default is returned only when the value is missing. A saved port that isn't in
            // the list leaves SelectedItem null.
            cbUSBDevices.SelectedItem = (string)Registry.GetValue("HKEY_CURRENT_USER\\BRALEZA\\SPD", "CurrentBSScannerSerialPort", "COM0");
            if (cbUSBDevices.SelectedItem == null && cbUSBDevices.Items.Count != 0)
            {
                cbUSBDevices.SelectedIndex = 0;
            }
        }

        private void cbPrinters_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_isEdit)
            {
                if (cbPrinters.SelectedItem == null)
                    return;

                Settings.Instance.PrinterId = ((ILabelPrinter)cbPrinters.SelectedItem).Id;
            }
        }

        private void cbScales_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_isEdit)
            {
                if (cbScales.SelectedItem == null)
                    return;

                Settings.Instance.ScaleId = ((ScaleComboBoxItem)cbScales.SelectedItem).Scale.Id.ToString();
            }
        }

        /// <summary>
        /// Stores the scale port. Before that, it refuses the port currently saved as the
        /// scanner's, but only while the scanner is in use.
        /// </summary>
        private void cbPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isLoading)
                return;

            var port = (string)cbPorts.SelectedItem;
            var curentBSScannerSerialPort = (string)Registry.GetValue("HKEY_CURRENT_USER\\BRALEZA\\SPD", "CurrentBSScannerSerialPort", "COM0");
            if (port == curentBSScannerSerialPort && Settings.Instance.IsUseScanner)
            {
                MessageBox.Show(this, $"Порт {port} занят сканером штрих-кода!", "Настройки", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Putting back the stored ScalePort raises this handler again. That port passes
                // the check, so it is simply written back unchanged.
                cbPorts.SelectedItem = Settings.Instance.ScalePort;
                return;
            }
            Settings.Instance.ScalePort = (string)cbPorts.SelectedItem;
        }

        /// <summary>
        /// The chosen file is taken only when ChecksWhenLoadingTheProjectClass passes and, if there
        /// is a state.xml, the operator answers Yes. Then the operation log (MagazinFileName) is
        /// deleted and the path stored; otherwise nothing changes.
        /// </summary>
        private void bttnSelectProjectFile_Click(object sender, EventArgs e)
        {
            openFileDialog.Filter = "SimplePacking project (*.spb)|*.spb;";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Runs after a file is chosen but receives no path. If it fails, nothing is
                // deleted or stored.
                if (!ChecksWhenLoadingTheProjectClass.Check())
                {
                    return;
                }
                if (File.Exists(Path.Combine(Utils.SPDDir, "state.xml")) &&
                    MessageBox.Show(this, "Предыдущие состояния переменных и счетчиков будут потеряны! Продолжить?", "Настройки",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                // The operation log is removed before the new path is stored, so entries made
                // under the previous project don't carry over.
                if (File.Exists(Settings.Instance.MagazinFileName))
                {
                    File.Delete(Settings.Instance.MagazinFileName);
                }
                tbProjectFilePath.Text = openFileDialog.FileName;
                Settings.Instance.CurrentProject = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Not guarded by the loading flags, so every change, including the one Initialize makes
        /// and the arrow-button steps, is written at once.
        /// </summary>
        private void nudMinWeightG_ValueChanged(object sender, EventArgs e)
        {
            Settings.Instance.MinStableWeight = nudMinWeightG.Value;
        }

        private void chbPrintByScanner_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.PrintOnScanner = chbPrintByScanner.Checked;
        }

        private void chbPrintByWeightStable_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.PrintByStable = chbPrintByWeightStable.Checked;
        }

        private void chbSaveCountersAndVariablesState_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.SaveCounters = chbSaveCountersAndVariablesState.Checked;
        }

        /// <summary>
        /// After a Yes, removes state.xml from Utils.SPDDir. If the file is missing, nothing
        /// happens.
        /// </summary>
        private void bttnStateClear_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "Сбросить текущее состояние переменных и счетчиков?", "Настройки",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                var stateFileName = Path.Combine(Utils.SPDDir, "state.xml");
                if (File.Exists(stateFileName))
                {
                    File.Delete(stateFileName);
                }
            }
        }

        private void cbPrintMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_isEdit)
            {
                // Guarded only by m_isEdit, so the stored WeightProcessor follows every selection
                // made outside the binding step.
                Settings.Instance.WeightProcessor = ((PrintTypeComboBoxItem)cbPrintMode.SelectedItem).Value;
            }
        }

        private void bttnShowOperationLog_Click(object sender, EventArgs e)
        {
            ShowFile(Settings.Instance.MagazinFileName);
        }

        private void bttnShowDiagnosticInfo_Click(object sender, EventArgs e)
        {
            ShowFile(Settings.Instance.LogFileName);
        }

        /// <summary>
        /// The path is wrapped in quotes so a path with spaces reaches notepad as a single
        /// argument. A failure to start the process is logged and shown to the operator instead of
        /// being thrown.
        /// </summary>
        private void ShowFile(string fileName)
        {
            try
            {
                System.Diagnostics.Process.Start("notepad.exe", "\"" + fileName + "\"");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(ex.Message, "Настройки", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Mirrors cbPorts_SelectedIndexChanged from the scanner side. While the scanner is in use,
        /// the scale's port is refused and the registry value is reselected. Otherwise the choice
        /// goes to the registry, not to Settings.
        /// </summary>
        private void cbUSBDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isLoading)
                return;

            var port = (string)cbUSBDevices.SelectedItem;
            if (port == Settings.Instance.ScalePort && Settings.Instance.IsUseScanner)
            {
                MessageBox.Show(this, $"Порт {port} занят весами!", "Настройки", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbUSBDevices.SelectedItem = Registry.GetValue("HKEY_CURRENT_USER\\BRALEZA\\SPD", "CurrentBSScannerSerialPort", "COM0");
                return;
            }
            // Registry.SetValue creates the key if it does not exist yet.
            Registry.SetValue(@"HKEY_CURRENT_USER\BRALEZA\SPD", "CurrentBSScannerSerialPort", port);
        }

        private void bttbUSBDevicesRefresh_Click(object sender, EventArgs e)
        {
            USBDevicesRefresh();
        }

        /// <summary>
        /// This and the other arrow handlers move one place and stop at the ends instead of
        /// wrapping. With three printers and index 2 selected, 3 is past the last index (2), so
        /// nothing changes. With nothing selected (-1), Right picks index 0. Setting SelectedIndex
        /// runs the combo's change handler, which saves the choice.
        /// </summary>
        private void bttnPrinterRight_Click(object sender, EventArgs e)
        {
            var ci = cbPrinters.SelectedIndex;

            ci++;
            if (ci <= cbPrinters.Items.Count - 1)
            {
                cbPrinters.SelectedIndex = ci;
            }
        }

        /// <summary>
        /// With nothing selected, -1 becomes -2, which fails the check, so the selection stays
        /// empty.
        /// </summary>
        private void bttnPrinterLeft_Click(object sender, EventArgs e)
        {
            var ci = cbPrinters.SelectedIndex;

            ci--;
            if (ci >= 0)
            {
                cbPrinters.SelectedIndex = ci;
            }
        }

        private void bttnScannerRight_Click(object sender, EventArgs e)
        {
            var ci = cbUSBDevices.SelectedIndex;

            ci++;
            if (ci <= cbUSBDevices.Items.Count - 1)
            {
                cbUSBDevices.SelectedIndex = ci;
            }
        }

        private void bttnScannerLeft_Click(object sender, EventArgs e)
        {
            var ci = cbUSBDevices.SelectedIndex;

            ci--;
            if (ci >= 0)
            {
                cbUSBDevices.SelectedIndex = ci;
            }
        }

        private void bttnScaleRight_Click(object sender, EventArgs e)
        {
            var ci = cbScales.SelectedIndex;

            ci++;
            if (ci <= cbScales.Items.Count - 1)
            {
                cbScales.SelectedIndex = ci;
            }
        }

        private void bttnScaleLeft_Click(object sender, EventArgs e)
        {
            var ci = cbScales.SelectedIndex;

            ci--;
            if (ci >= 0)
            {
                cbScales.SelectedIndex = ci;
            }
        }

        private void bttnPortRight_Click(object sender, EventArgs e)
        {
            var ci = cbPorts.SelectedIndex;

            ci++;
            if (ci <= cbPorts.Items.Count - 1)
            {
                cbPorts.SelectedIndex = ci;
            }
        }

        private void bttnPortLeft_Click(object sender, EventArgs e)
        {
            var ci = cbPorts.SelectedIndex;

            ci--;
            if (ci >= 0)
            {
                cbPorts.SelectedIndex = ci;
            }
        }

        private void bttnPrintModeRight_Click(object sender, EventArgs e)
        {
            var ci = cbPrintMode.SelectedIndex;

            ci++;
            if (ci <= cbPrintMode.Items.Count - 1)
            {
                cbPrintMode.SelectedIndex = ci;
            }
        }

        private void bttnPrintModeLeft_Click(object sender, EventArgs e)
        {
            var ci = cbPrintMode.SelectedIndex;

            ci--;
            if (ci >= 0)
            {
                cbPrintMode.SelectedIndex = ci;
            }
        }

        /// <summary>
        /// Steps by the control's own Increment. If one step would pass Maximum, the value is left
        /// as it is rather than set to Maximum. The Left handler does the same at Minimum.
        /// </summary>
        private void bttnMinWeightRight_Click(object sender, EventArgs e)
        {
            var v = nudMinWeightG.Value;

            v = v + nudMinWeightG.Increment;
            if (v <= nudMinWeightG.Maximum)
            {
                nudMinWeightG.Value = v;
            }
        }

        private void bttnMinWeightLeft_Click(object sender, EventArgs e)
        {
            var v = nudMinWeightG.Value;

            v = v - nudMinWeightG.Increment;
            if (v >= nudMinWeightG.Minimum)
            {
                nudMinWeightG.Value = v;
            }
        }

        private void fastBoxClosingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.FastBoxClosing = fastBoxClosingCheckBox.Checked;
        }

        private void fastPalletClosingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.FastPalletClosing = fastPalletClosingCheckBox.Checked;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.AskNumberOfCopies = checkBox1.Checked;
        }

        /// <summary>
        /// Enables or disables the scanner port list, its left, right and refresh buttons, and
        /// print-on-scan together with IsUseScanner. Both port handlers only check for a shared
        /// port while that setting is true.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox2.Checked)
            {
                cbUSBDevices.Enabled = true;

                simpleButton12.Enabled = true;
                simpleButton11.Enabled = true;
                simpleButton13.Enabled = true;
                chbPrintByScanner.Enabled = true;
                Settings.Instance.IsUseScanner = true;
            }
            else
            {
                cbUSBDevices.Enabled = false;

                simpleButton12.Enabled = false;
                simpleButton11.Enabled = false;
                simpleButton13.Enabled = false;
                chbPrintByScanner.Enabled = false;
                Settings.Instance.IsUseScanner = false;
            }
        }

        /// <summary>
        /// Only the folder is chosen; the log file name is fixed. The same applies to the operation
        /// log in simpleButton16_Click.
        /// </summary>
        private void simpleButton15_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                Settings.Instance.LogFileName = Path.Combine(folderBrowserDialog1.SelectedPath, "simplepacking.log");
            }
        }

        private void simpleButton16_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                Settings.Instance.MagazinFileName = Path.Combine(folderBrowserDialog1.SelectedPath, "log.csv");
            }
        }

        #region Component Designer generated code

        private IContainer components = null;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private ComboBox cbPrinters;
        private ComboBox cbPorts;
        private ComboBox cbScales;
        private GroupBox groupBox3;
        private Label label2;
        private TextBox tbProjectFilePath;
        private Label label1;
        private NumericUpDown nudMinWeightG;
        private Label label3;
        private CheckBox chbPrintByScanner;
        private CheckBox chbPrintByWeightStable;
        private CheckBox chbSaveCountersAndVariablesState;
        private Label label5;
        private ComboBox cbPrintMode;
        private Button bttnStateClear;
        private Button bttnShowDiagnosticInfo;
        private Button bttnShowOperationLog;
        private OpenFileDialog openFileDialog;
        private GroupBox groupBox5;
        private ComboBox cbUSBDevices;
        private Panel panel1;
        private GroupBox groupBox4;
        private CheckBox fastBoxClosingCheckBox;
        private CheckBox fastPalletClosingCheckBox;
        private CheckBox checkBox1;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton simpleButton3;
        private DevExpress.XtraEditors.SimpleButton simpleButton4;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.SimpleButton simpleButton10;
        private DevExpress.XtraEditors.SimpleButton simpleButton9;
        private DevExpress.XtraEditors.SimpleButton simpleButton8;
        private DevExpress.XtraEditors.SimpleButton simpleButton7;
        private DevExpress.XtraEditors.SimpleButton simpleButton6;
        private DevExpress.XtraEditors.SimpleButton simpleButton5;
        private DevExpress.XtraEditors.SimpleButton simpleButton12;
        private DevExpress.XtraEditors.SimpleButton simpleButton11;
        private DevExpress.XtraEditors.SimpleButton simpleButton13;
        private DevExpress.XtraEditors.SimpleButton simpleButton14;
        private CheckBox checkBox2;
        private DevExpress.XtraEditors.SimpleButton simpleButton16;
        private DevExpress.XtraEditors.SimpleButton simpleButton15;
        private FolderBrowserDialog folderBrowserDialog1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gives every arrow button the same image settings, then applies the resources stored
        /// under name. The name must match that button's resource keys, or its layout and image
        /// aren't applied.
        /// </summary>
        private void SetupArrowButton(DevExpress.XtraEditors.SimpleButton button, ComponentResourceManager resources, string name, EventHandler click)
        {
            button.ImageOptions.Image = Resources.right;
            button.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            button.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject(name + ".ImageOptions.SvgImage");
            button.ImageOptions.SvgImageSize = new System.Drawing.Size(24, 24);
            resources.ApplyResources(button, name);
            button.Name = name;
            button.Click += click;
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsControlEx));
            this.openFileDialog = new OpenFileDialog();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.panel1 = new Panel();
            this.groupBox4 = new GroupBox();
            this.checkBox1 = new CheckBox();
            this.fastPalletClosingCheckBox = new CheckBox();
            this.fastBoxClosingCheckBox = new CheckBox();
            this.groupBox1 = new GroupBox();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.cbPrinters = new ComboBox();
            this.groupBox2 = new GroupBox();
            this.simpleButton10 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton9 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton8 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton7 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton6 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton5 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton4 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.cbPrintMode = new ComboBox();
            this.label5 = new Label();
            this.label2 = new Label();
            this.cbPorts = new ComboBox();
            this.chbPrintByWeightStable = new CheckBox();
            this.cbScales = new ComboBox();
            this.label3 = new Label();
            this.nudMinWeightG = new NumericUpDown();
            this.groupBox3 = new GroupBox();
            this.simpleButton16 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton15 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton14 = new DevExpress.XtraEditors.SimpleButton();
            this.bttnShowDiagnosticInfo = new Button();
            this.bttnStateClear = new Button();
            this.bttnShowOperationLog = new Button();
            this.chbSaveCountersAndVariablesState = new CheckBox();
            this.label1 = new Label();
            this.tbProjectFilePath = new TextBox();
            this.chbPrintByScanner = new CheckBox();
            this.groupBox5 = new GroupBox();
            this.checkBox2 = new CheckBox();
            this.simpleButton13 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton12 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton11 = new DevExpress.XtraEditors.SimpleButton();
            this.cbUSBDevices = new ComboBox();
            this.panel1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)(this.nudMinWeightG)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.groupBox4);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.groupBox5);
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Name = "panel1";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.checkBox1);
            this.groupBox4.Controls.Add(this.fastPalletClosingCheckBox);
            this.groupBox4.Controls.Add(this.fastBoxClosingCheckBox);
            this.groupBox4.Cursor = Cursors.Default;
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            // 
            // fastPalletClosingCheckBox
            // 
            resources.ApplyResources(this.fastPalletClosingCheckBox, "fastPalletClosingCheckBox");
            this.fastPalletClosingCheckBox.Name = "fastPalletClosingCheckBox";
            this.fastPalletClosingCheckBox.UseVisualStyleBackColor = true;
            this.fastPalletClosingCheckBox.CheckedChanged += new EventHandler(this.fastPalletClosingCheckBox_CheckedChanged);
            // 
            // fastBoxClosingCheckBox
            // 
            resources.ApplyResources(this.fastBoxClosingCheckBox, "fastBoxClosingCheckBox");
            this.fastBoxClosingCheckBox.Name = "fastBoxClosingCheckBox";
            this.fastBoxClosingCheckBox.UseVisualStyleBackColor = true;
            this.fastBoxClosingCheckBox.CheckedChanged += new EventHandler(this.fastBoxClosingCheckBox_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.simpleButton3);
            this.groupBox1.Controls.Add(this.simpleButton2);
            this.groupBox1.Controls.Add(this.cbPrinters);
            this.groupBox1.Cursor = Cursors.Default;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // simpleButton3, simpleButton2
            // 
            SetupArrowButton(this.simpleButton3, resources, "simpleButton3", new EventHandler(this.bttnPrinterLeft_Click));
            SetupArrowButton(this.simpleButton2, resources, "simpleButton2", new EventHandler(this.bttnPrinterRight_Click));
            // 
            // cbPrinters
            // 
            this.cbPrinters.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.cbPrinters.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cbPrinters.BackColor = System.Drawing.SystemColors.Window;
            this.cbPrinters.Cursor = Cursors.Default;
            this.cbPrinters.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbPrinters.FormattingEnabled = true;
            resources.ApplyResources(this.cbPrinters, "cbPrinters");
            this.cbPrinters.Name = "cbPrinters";
            this.cbPrinters.SelectedIndexChanged += new EventHandler(this.cbPrinters_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.simpleButton10);
            this.groupBox2.Controls.Add(this.simpleButton9);
            this.groupBox2.Controls.Add(this.simpleButton8);
            this.groupBox2.Controls.Add(this.simpleButton7);
            this.groupBox2.Controls.Add(this.simpleButton6);
            this.groupBox2.Controls.Add(this.simpleButton5);
            this.groupBox2.Controls.Add(this.simpleButton4);
            this.groupBox2.Controls.Add(this.simpleButton1);
            this.groupBox2.Controls.Add(this.cbPrintMode);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.cbPorts);
            this.groupBox2.Controls.Add(this.chbPrintByWeightStable);
            this.groupBox2.Controls.Add(this.cbScales);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.nudMinWeightG);
            this.groupBox2.Cursor = Cursors.Default;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // scale group arrow buttons
            // 
            SetupArrowButton(this.simpleButton10, resources, "simpleButton10", new EventHandler(this.bttnPrintModeRight_Click));
            SetupArrowButton(this.simpleButton9, resources, "simpleButton9", new EventHandler(this.bttnPrintModeLeft_Click));
            SetupArrowButton(this.simpleButton8, resources, "simpleButton8", new EventHandler(this.bttnMinWeightLeft_Click));
            SetupArrowButton(this.simpleButton7, resources, "simpleButton7", new EventHandler(this.bttnMinWeightRight_Click));
            SetupArrowButton(this.simpleButton6, resources, "simpleButton6", new EventHandler(this.bttnPortRight_Click));
            SetupArrowButton(this.simpleButton5, resources, "simpleButton5", new EventHandler(this.bttnPortLeft_Click));
            SetupArrowButton(this.simpleButton4, resources, "simpleButton4", new EventHandler(this.bttnScaleLeft_Click));
            SetupArrowButton(this.simpleButton1, resources, "simpleButton1", new EventHandler(this.bttnScaleRight_Click));
            // 
            // cbPrintMode
            // 
            this.cbPrintMode.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.cbPrintMode.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cbPrintMode.BackColor = System.Drawing.SystemColors.Window;
            this.cbPrintMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbPrintMode.FormattingEnabled = true;
            resources.ApplyResources(this.cbPrintMode, "cbPrintMode");
            this.cbPrintMode.Name = "cbPrintMode";
            this.cbPrintMode.SelectedIndexChanged += new EventHandler(this.cbPrintMode_SelectedIndexChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbPorts
            // 
            this.cbPorts.BackColor = System.Drawing.SystemColors.Window;
            this.cbPorts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbPorts.FormattingEnabled = true;
            resources.ApplyResources(this.cbPorts, "cbPorts");
            this.cbPorts.Name = "cbPorts";
            this.cbPorts.SelectedIndexChanged += new EventHandler(this.cbPorts_SelectedIndexChanged);
            // 
            // chbPrintByWeightStable
            // 
            resources.ApplyResources(this.chbPrintByWeightStable, "chbPrintByWeightStable");
            this.chbPrintByWeightStable.Name = "chbPrintByWeightStable";
            this.chbPrintByWeightStable.UseVisualStyleBackColor = true;
            this.chbPrintByWeightStable.CheckedChanged += new EventHandler(this.chbPrintByWeightStable_CheckedChanged);
            // 
            // cbScales
            // 
            this.cbScales.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.cbScales.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cbScales.BackColor = System.Drawing.SystemColors.Window;
            this.cbScales.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbScales.FormattingEnabled = true;
            resources.ApplyResources(this.cbScales, "cbScales");
            this.cbScales.Name = "cbScales";
            this.cbScales.SelectedIndexChanged += new EventHandler(this.cbScales_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // nudMinWeightG
            // 
            this.nudMinWeightG.BackColor = System.Drawing.SystemColors.Window;
            this.nudMinWeightG.DecimalPlaces = 3;
            this.nudMinWeightG.ForeColor = System.Drawing.SystemColors.ControlText;
            this.nudMinWeightG.Increment = new decimal(new int[] { 1, 0, 0, 196608 });
            resources.ApplyResources(this.nudMinWeightG, "nudMinWeightG");
            this.nudMinWeightG.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nudMinWeightG.Name = "nudMinWeightG";
            this.nudMinWeightG.ValueChanged += new EventHandler(this.nudMinWeightG_ValueChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.simpleButton16);
            this.groupBox3.Controls.Add(this.simpleButton15);
            this.groupBox3.Controls.Add(this.simpleButton14);
            this.groupBox3.Controls.Add(this.bttnShowDiagnosticInfo);
            this.groupBox3.Controls.Add(this.bttnStateClear);
            this.groupBox3.Controls.Add(this.bttnShowOperationLog);
            this.groupBox3.Controls.Add(this.chbSaveCountersAndVariablesState);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.tbProjectFilePath);
            this.groupBox3.Cursor = Cursors.Default;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // simpleButton16, simpleButton15, simpleButton14
            // 
            SetupArrowButton(this.simpleButton16, resources, "simpleButton16", new EventHandler(this.simpleButton16_Click));
            SetupArrowButton(this.simpleButton15, resources, "simpleButton15", new EventHandler(this.simpleButton15_Click));
            SetupArrowButton(this.simpleButton14, resources, "simpleButton14", new EventHandler(this.bttnSelectProjectFile_Click));
            // 
            // bttnShowDiagnosticInfo
            // 
            this.bttnShowDiagnosticInfo.Cursor = Cursors.Default;
            resources.ApplyResources(this.bttnShowDiagnosticInfo, "bttnShowDiagnosticInfo");
            this.bttnShowDiagnosticInfo.Name = "bttnShowDiagnosticInfo";
            this.bttnShowDiagnosticInfo.UseVisualStyleBackColor = true;
            this.bttnShowDiagnosticInfo.Click += new EventHandler(this.bttnShowDiagnosticInfo_Click);
            // 
            // bttnStateClear
            // 
            this.bttnStateClear.BackColor = System.Drawing.Color.Tomato;
            resources.ApplyResources(this.bttnStateClear, "bttnStateClear");
            this.bttnStateClear.ForeColor = System.Drawing.Color.White;
            this.bttnStateClear.Name = "bttnStateClear";
            this.bttnStateClear.UseVisualStyleBackColor = false;
            this.bttnStateClear.Click += new EventHandler(this.bttnStateClear_Click);
            // 
            // bttnShowOperationLog
            // 
            this.bttnShowOperationLog.Cursor = Cursors.Default;
            resources.ApplyResources(this.bttnShowOperationLog, "bttnShowOperationLog");
            this.bttnShowOperationLog.Name = "bttnShowOperationLog";
            this.bttnShowOperationLog.UseVisualStyleBackColor = true;
            this.bttnShowOperationLog.Click += new EventHandler(this.bttnShowOperationLog_Click);
            // 
            // chbSaveCountersAndVariablesState
            // 
            resources.ApplyResources(this.chbSaveCountersAndVariablesState, "chbSaveCountersAndVariablesState");
            this.chbSaveCountersAndVariablesState.Name = "chbSaveCountersAndVariablesState";
            this.chbSaveCountersAndVariablesState.UseVisualStyleBackColor = true;
            this.chbSaveCountersAndVariablesState.CheckedChanged += new EventHandler(this.chbSaveCountersAndVariablesState_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbProjectFilePath
            // 
            this.tbProjectFilePath.BackColor = System.Drawing.SystemColors.Window;
            this.tbProjectFilePath.Cursor = Cursors.WaitCursor;
            resources.ApplyResources(this.tbProjectFilePath, "tbProjectFilePath");
            this.tbProjectFilePath.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbProjectFilePath.Name = "tbProjectFilePath";
            // 
            // chbPrintByScanner
            // 
            resources.ApplyResources(this.chbPrintByScanner, "chbPrintByScanner");
            this.chbPrintByScanner.Name = "chbPrintByScanner";
            this.chbPrintByScanner.UseVisualStyleBackColor = true;
            this.chbPrintByScanner.CheckedChanged += new EventHandler(this.chbPrintByScanner_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.checkBox2);
            this.groupBox5.Controls.Add(this.simpleButton13);
            this.groupBox5.Controls.Add(this.simpleButton12);
            this.groupBox5.Controls.Add(this.simpleButton11);
            this.groupBox5.Controls.Add(this.cbUSBDevices);
            this.groupBox5.Controls.Add(this.chbPrintByScanner);
            this.groupBox5.Cursor = Cursors.Default;
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = CheckState.Checked;
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new EventHandler(this.checkBox2_CheckedChanged);
            // 
            // simpleButton13, simpleButton12, simpleButton11
            // 
            SetupArrowButton(this.simpleButton13, resources, "simpleButton13", new EventHandler(this.bttbUSBDevicesRefresh_Click));
            SetupArrowButton(this.simpleButton12, resources, "simpleButton12", new EventHandler(this.bttnScannerLeft_Click));
            SetupArrowButton(this.simpleButton11, resources, "simpleButton11", new EventHandler(this.bttnScannerRight_Click));
            // 
            // cbUSBDevices
            // 
            this.cbUSBDevices.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.cbUSBDevices.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cbUSBDevices.BackColor = System.Drawing.SystemColors.Window;
            this.cbUSBDevices.Cursor = Cursors.Default;
            this.cbUSBDevices.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbUSBDevices.FormattingEnabled = true;
            resources.ApplyResources(this.cbUSBDevices, "cbUSBDevices");
            this.cbUSBDevices.Name = "cbUSBDevices";
            this.cbUSBDevices.SelectedIndexChanged += new EventHandler(this.cbUSBDevices_SelectedIndexChanged);
            // 
            // SettingsControlEx
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "SettingsControlEx";
            this.panel1.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((ISupportInitialize)(this.nudMinWeightG)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
