/*
 * Declares the main form's fields and nothing else: references to helper windows, logs,
 * communication and test objects, plus the WinForms controls for modem buttons, the menu, the
 * status strip, dashboard readings and two sets of status check boxes. No field is assigned here,
 * so every reference and control starts as null, and any code that reads one must run after it has
 * been created. Most fields are private. gui, at and the status strip items are public, so other
 * classes holding a BaseForm can reach them.
 */
using System.Windows.Forms;
using System.IO.Ports;

using ServiceTool.GUI_interactions;

using System.Drawing.Printing;

using ServiceTool.ATControl;

namespace ServiceTool
{
    //**************************************************************************************
    public partial class BaseForm : Form
    {
        //********** Main Windows **************************************

        public GUI gui;        //Generel GUI-Interactions
        /// <summary>
        /// These helper fields have no access modifier, so C# makes them private to BaseForm.
        /// </summary>
        frmFirmwareUpdate firmwareUpdater;
        frmSerialPort frmSerial;
        ProductionTestNS.ProductionTest ptest;


        public AT_Control at;

        ModemLog.BaroLog __BaroLog;
        /// <summary>
        /// This field has the same name as the ModemLog qualifier in its own type. In a type
        /// position the qualifier still resolves, because field names are not considered there.
        /// Inside this class's code, though, a bare ModemLog means this field.
        /// </summary>
        ModemLog.ModemStatusLog ModemLog;

        Ralrarex_Communication.readLoggerData loggerData;
        frmTestConnection frmTestConnection;
        stickerPrint.stickerPrinter print;
        Ralrarex_Communication.Data sensorCsvData;
        LoggerTestNS.LoggerTest loggerTest;

        private System.Windows.Forms.Panel pnlModemInfo;
        private System.Windows.Forms.Button btnFieldStrength;
        private System.Windows.Forms.Label lblModemTime;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnPowerOff;
        private System.Windows.Forms.Button btnStandby;
        private System.Windows.Forms.Button btnSetSystemTime;
        private System.Windows.Forms.Button btnReadTime;
        private System.Windows.Forms.Button btnReadStatus;
        private System.Windows.Forms.Button btnClearStatus;
        private System.Windows.Forms.Panel pnlExtBoard;
        private System.Windows.Forms.Panel pnlGPSdata;
        private System.Windows.Forms.TabControl tabControlDisplay;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem btnFileExit;
        private System.Windows.Forms.ToolStripMenuItem windowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem errorLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem communicationLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        /// <summary>
        /// Unlike most controls above, these status strip members are public, so code outside the
        /// form can change progress and status text directly.
        /// </summary>
        public System.Windows.Forms.StatusStrip dynamicStatusStrip;
        public System.Windows.Forms.ToolStripProgressBar ProgressBar;
        public System.Windows.Forms.ToolStripStatusLabel txtUserName;
        public System.Windows.Forms.ToolStripStatusLabel txtComStatus;
        public System.Windows.Forms.ToolStripStatusLabel tmpLable;
        public System.Windows.Forms.ToolStripStatusLabel txtCommunicationString;
        private System.Windows.Forms.ToolStripMenuItem btnFileSettings;
        private System.Windows.Forms.ToolStripMenuItem btnFileSettingsRead;
        private System.Windows.Forms.ToolStripMenuItem btnFileSettingsSave;
        private System.Windows.Forms.ToolStripMenuItem btnFileSettingsLoad;
        private System.Windows.Forms.ToolStripMenuItem btnFileSettingsClear;

        private System.Windows.Forms.Panel pnlDashboard;
        private System.Windows.Forms.Label txtSerialNumber;
        private System.Windows.Forms.PictureBox pictureBox1;

        private System.Windows.Forms.Label txtSignalStrength;
        private System.Windows.Forms.Label txtBattery;
        private System.Windows.Forms.Label txtPressure;
        private System.Windows.Forms.Label txtTemperature;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Button btnNewBattery;
        private System.Windows.Forms.GroupBox gbModemStatus;
        
        /// <summary>
        /// Eight check boxes are declared after gbModemStatus and nine after gbModemProblems. Each
        /// is its own field, with no array or collection tying them together.
        /// </summary>
        private System.Windows.Forms.CheckBox cbServicebutton;
        private System.Windows.Forms.CheckBox cbLocalService;
        private System.Windows.Forms.CheckBox cbExternalPower;
        private System.Windows.Forms.CheckBox cbAlarmCondition;
        private System.Windows.Forms.CheckBox cbInternalReset;
        private System.Windows.Forms.CheckBox cbStatusLogTrigger;
        private System.Windows.Forms.CheckBox cbExternalReset;
        private System.Windows.Forms.CheckBox cbPermanentPower;
        private System.Windows.Forms.GroupBox gbModemProblems;
        private System.Windows.Forms.CheckBox cbBatteryLow;
        private System.Windows.Forms.CheckBox cbSimError;
        private System.Windows.Forms.CheckBox cbAlarmError;
        private System.Windows.Forms.CheckBox cbCurrentGaugeError;
        private System.Windows.Forms.CheckBox cbRssiLow;
        private System.Windows.Forms.CheckBox cbPinError;
        private System.Windows.Forms.CheckBox cbApnUndefined;
        private System.Windows.Forms.CheckBox cbBaroError;
        private System.Windows.Forms.CheckBox cbStackError;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// These last four fields use short type names, which resolve through the
        /// System.Windows.Forms using directive.
        /// </summary>
        private ToolStripMenuItem helpToolStripMenuItem;
        /// <summary>
        /// ProgressBar here names the System.Windows.Forms type, not the ToolStripProgressBar field
        /// of the same name above, because type lookup ignores fields. In expressions inside this
        /// class, the bare name ProgressBar still means that field.
        /// </summary>
        private ProgressBar pbReadSignal;
        private Button btModemInterchange;
        private ProgressBar pbInterchange;

    }
}
