/*
 * Dialog for choosing the serial port and baud rate that BaseForm connects with. On load it lists
 * the system's port names, selecting the saved port or else the first, and selects the baud entry
 * whose index is stored in settings. The port list is rebuilt each time its drop-down opens.
 * Accept stores the port text and baud index, saves them, and asks BaseForm to start its
 * connection thread. Cancel starts that thread too, leaving the settings unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace ServiceTool
{
    public class frmSerialPort : Form
    {
        BaseForm _BaseForm;

        /// <summary>
        /// GUI helper bound to this form, used to read control values on Accept.
        /// </summary>
        ServiceTool.GUI_interactions.GUI gui;
        private IContainer components = null;
        private ComboBox cmbCOM;
        private Label label1;
        private Label label2;
        private ComboBox cmbBaud;
        private Button btAccept;
        private Button btCancel;
        private ProgressBar pbConnect;

        public frmSerialPort(BaseForm form)
        {
            StartPosition = FormStartPosition.CenterParent;
            InitializeComponent();
            _BaseForm = form;

            gui = new GUI_interactions.GUI(this);
        }

        private void SerialPort_Load(object sender, EventArgs e)
        {
            fillComList();
            // ServiceSpeed holds a position in cmbBaud's list, not a rate: for example 2 selects
            // 9600.
            cmbBaud.SelectedIndex = ServiceTool.Properties.Settings.Default.ServiceSpeed;
        }

        private void fillComList()
        {
            String[] cp = System.IO.Ports.SerialPort.GetPortNames();
            this.cmbCOM.Items.Clear();
            string tmpP = "";
            tmpP = ServiceTool.Properties.Settings.Default.ComPort;

            int count = 0;
            foreach (String s in cp)
            {
                cmbCOM.Items.Add(s);
                // A saved port that is no longer present leaves SelectedIndex at -1, which the
                // check below handles.
                if (s == tmpP) cmbCOM.SelectedIndex = count;
                count++;
            }
            // Falls back to the first listed port; with no ports at all the box stays empty and
            // unselected.
            if (cmbCOM.SelectedIndex == -1 && cmbCOM.Items.Count > 0)
                cmbCOM.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the baud entries as text in display order, so element i matches a ServiceSpeed
        /// value of i.
        /// </summary>
        public string[] getBauds()
        {
            string[] s = new string[cmbBaud.Items.Count];
            for (int i = 0; i < cmbBaud.Items.Count; i++)
            {
                s[i] = cmbBaud.Items[i].ToString();
            }
            return s;
        }

        /// <summary>
        /// Refreshing on drop-down picks up ports attached or removed since the dialog opened.
        /// </summary>
        private void cmbCOM_DropDown(object sender, EventArgs e)
        {
            fillComList();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Cancel still starts the connection thread, using whatever port and speed are already
            // saved.
            _BaseForm.StartConnectionThread();
            Close();
        }

        private void btAccept_Click(object sender, EventArgs e)
        {
            ServiceTool.Properties.Settings.Default.ComPort = gui.getText(cmbCOM);
            // The index is stored rather than the rate text, matching how SerialPort_Load restores
            // it.
            ServiceTool.Properties.Settings.Default.ServiceSpeed = gui.getSelectedIndex(cmbBaud);
            ServiceTool.Properties.Settings.Default.Save();
            _BaseForm.StartConnectionThread();
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            cmbCOM = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            cmbBaud = new System.Windows.Forms.ComboBox();
            btAccept = new System.Windows.Forms.Button();
            btCancel = new System.Windows.Forms.Button();
            pbConnect = new System.Windows.Forms.ProgressBar();
            SuspendLayout();
            cmbCOM.FormattingEnabled = true;
            cmbCOM.Location = new System.Drawing.Point(12, 42);
            cmbCOM.Name = "cmbCOM";
            cmbCOM.Size = new System.Drawing.Size(156, 21);
            cmbCOM.TabIndex = 0;
            cmbCOM.DropDown += new System.EventHandler(cmbCOM_DropDown);
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 26);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(55, 13);
            label1.TabIndex = 1;
            label1.Text = "COM port:";
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 81);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(61, 13);
            label2.TabIndex = 3;
            label2.Text = "BAUD rate:";
            cmbBaud.FormattingEnabled = true;
            cmbBaud.Items.AddRange(new object[]
            {
            "2400",
            "4800",
            "9600",
            "14400",
            "19200",
            "38400",
            "57600",
            "115200"
            });
            cmbBaud.Location = new System.Drawing.Point(12, 97);
            cmbBaud.Name = "cmbBaud";
            cmbBaud.Size = new System.Drawing.Size(156, 21);
            cmbBaud.TabIndex = 2;
            btAccept.Location = new System.Drawing.Point(12, 134);
            btAccept.Name = "btAccept";
            btAccept.Size = new System.Drawing.Size(75, 23);
            btAccept.TabIndex = 4;
            btAccept.Text = "ACCEPT";
            btAccept.UseVisualStyleBackColor = true;
            btAccept.Click += new System.EventHandler(btAccept_Click);
            btCancel.Location = new System.Drawing.Point(93, 134);
            btCancel.Name = "btCancel";
            btCancel.Size = new System.Drawing.Size(75, 23);
            btCancel.TabIndex = 5;
            btCancel.Text = "CANCEL";
            btCancel.UseVisualStyleBackColor = true;
            btCancel.Click += new System.EventHandler(btCancel_Click);
            pbConnect.Location = new System.Drawing.Point(38, 68);
            pbConnect.Name = "pbConnect";
            pbConnect.Size = new System.Drawing.Size(100, 23);
            pbConnect.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            pbConnect.TabIndex = 6;
            pbConnect.Visible = false;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(189, 174);
            Controls.Add(pbConnect);
            Controls.Add(btCancel);
            Controls.Add(btAccept);
            Controls.Add(label2);
            Controls.Add(cmbBaud);
            Controls.Add(label1);
            Controls.Add(cmbCOM);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximumSize = new System.Drawing.Size(205, 208);
            MinimumSize = new System.Drawing.Size(205, 208);
            Name = "frmSerialPort";
            Text = "Serial Port";
            Load += new System.EventHandler(SerialPort_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
