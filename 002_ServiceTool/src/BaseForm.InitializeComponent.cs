using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ServiceTool.Properties;

namespace ServiceTool
{
    public partial class BaseForm : Form
    {   
        // Initialize the controls and push button in the program
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
            pnlModemInfo = new System.Windows.Forms.Panel();
            pbInterchange = new System.Windows.Forms.ProgressBar();
            btModemInterchange = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            gbModemProblems = new System.Windows.Forms.GroupBox();
            cbStackError = new System.Windows.Forms.CheckBox();
            cbBatteryLow = new System.Windows.Forms.CheckBox();
            cbSimError = new System.Windows.Forms.CheckBox();
            cbAlarmError = new System.Windows.Forms.CheckBox();
            cbCurrentGaugeError = new System.Windows.Forms.CheckBox();
            cbRssiLow = new System.Windows.Forms.CheckBox();
            cbPinError = new System.Windows.Forms.CheckBox();
            cbApnUndefined = new System.Windows.Forms.CheckBox();
            cbBaroError = new System.Windows.Forms.CheckBox();
            gbModemStatus = new System.Windows.Forms.GroupBox();
            cbLocalService = new System.Windows.Forms.CheckBox();
            cbExternalPower = new System.Windows.Forms.CheckBox();
            cbAlarmCondition = new System.Windows.Forms.CheckBox();
            cbInternalReset = new System.Windows.Forms.CheckBox();
            cbStatusLogTrigger = new System.Windows.Forms.CheckBox();
            cbExternalReset = new System.Windows.Forms.CheckBox();
            cbPermanentPower = new System.Windows.Forms.CheckBox();
            cbServicebutton = new System.Windows.Forms.CheckBox();
            btnClearStatus = new System.Windows.Forms.Button();
            btnReadStatus = new System.Windows.Forms.Button();
            btnReadTime = new System.Windows.Forms.Button();
            btnStandby = new System.Windows.Forms.Button();
            lblModemTime = new System.Windows.Forms.Label();
            btnPowerOff = new System.Windows.Forms.Button();
            btnReset = new System.Windows.Forms.Button();
            btnSetSystemTime = new System.Windows.Forms.Button();
            pnlGPSdata = new System.Windows.Forms.Panel();
            pnlExtBoard = new System.Windows.Forms.Panel();
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnFileSettings = new System.Windows.Forms.ToolStripMenuItem();
            btnFileSettingsRead = new System.Windows.Forms.ToolStripMenuItem();
            btnFileSettingsSave = new System.Windows.Forms.ToolStripMenuItem();
            btnFileSettingsLoad = new System.Windows.Forms.ToolStripMenuItem();
            btnFileSettingsClear = new System.Windows.Forms.ToolStripMenuItem();
            btnFileExit = new System.Windows.Forms.ToolStripMenuItem();
            windowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            errorLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            communicationLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tabControlDisplay = new System.Windows.Forms.TabControl();
            dynamicStatusStrip = new System.Windows.Forms.StatusStrip();
            txtUserName = new System.Windows.Forms.ToolStripStatusLabel();
            ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            txtComStatus = new System.Windows.Forms.ToolStripStatusLabel();
            tmpLable = new System.Windows.Forms.ToolStripStatusLabel();
            txtCommunicationString = new System.Windows.Forms.ToolStripStatusLabel();
            pnlDashboard = new System.Windows.Forms.Panel();
            pbReadSignal = new System.Windows.Forms.ProgressBar();
            btnNewBattery = new System.Windows.Forms.Button();
            txtSignalStrength = new System.Windows.Forms.Label();
            txtBattery = new System.Windows.Forms.Label();
            txtPressure = new System.Windows.Forms.Label();
            txtTemperature = new System.Windows.Forms.Label();
            pictureBox4 = new System.Windows.Forms.PictureBox();
            pictureBox3 = new System.Windows.Forms.PictureBox();
            pictureBox2 = new System.Windows.Forms.PictureBox();
            btnFieldStrength = new System.Windows.Forms.Button();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            txtSerialNumber = new System.Windows.Forms.Label();
            pnlModemInfo.SuspendLayout();
            gbModemProblems.SuspendLayout();
            gbModemStatus.SuspendLayout();
            menuStrip1.SuspendLayout();
            dynamicStatusStrip.SuspendLayout();
            pnlDashboard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlModemInfo
            // 
            pnlModemInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlModemInfo.Controls.Add(pbInterchange);
            pnlModemInfo.Controls.Add(btModemInterchange);
            pnlModemInfo.Controls.Add(label1);
            pnlModemInfo.Controls.Add(gbModemProblems);
            pnlModemInfo.Controls.Add(gbModemStatus);
            pnlModemInfo.Controls.Add(btnReadTime);
            pnlModemInfo.Controls.Add(btnStandby);
            pnlModemInfo.Controls.Add(lblModemTime);
            pnlModemInfo.Controls.Add(btnPowerOff);
            pnlModemInfo.Controls.Add(btnReset);
            pnlModemInfo.Controls.Add(btnSetSystemTime);
            pnlModemInfo.Location = new System.Drawing.Point(5, 128);
            pnlModemInfo.Name = "pnlModemInfo";
            pnlModemInfo.Size = new System.Drawing.Size(489, 444);
            pnlModemInfo.TabIndex = 0;
            // 
            // pbInterchange
            // 
            pbInterchange.Cursor = System.Windows.Forms.Cursors.Default;
            pbInterchange.ForeColor = System.Drawing.Color.Navy;
            pbInterchange.Location = new System.Drawing.Point(160, 345);
            pbInterchange.MarqueeAnimationSpeed = 25;
            pbInterchange.Name = "pbInterchange";
            pbInterchange.Size = new System.Drawing.Size(300, 30);
            pbInterchange.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            pbInterchange.TabIndex = 24;
            pbInterchange.Visible = false;
            // 
            // btModemInterchange
            // 
            btModemInterchange.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btModemInterchange.Location = new System.Drawing.Point(3, 333);
            btModemInterchange.Name = "btModemInterchange";
            btModemInterchange.Size = new System.Drawing.Size(150, 50);
            btModemInterchange.TabIndex = 23;
            btModemInterchange.Text = "Modem\r\nInterchange";
            btModemInterchange.UseVisualStyleBackColor = true;
            btModemInterchange.Click += new System.EventHandler(this.onClick_event);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(8, 24);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(99, 13);
            label1.TabIndex = 22;
            label1.Text = "Modem Date/Time:";
            // 
            // gbModemProblems
            // 
            gbModemProblems.Controls.Add(cbStackError);
            gbModemProblems.Controls.Add(cbBatteryLow);
            gbModemProblems.Controls.Add(cbSimError);
            gbModemProblems.Controls.Add(cbAlarmError);
            gbModemProblems.Controls.Add(cbCurrentGaugeError);
            gbModemProblems.Controls.Add(cbRssiLow);
            gbModemProblems.Controls.Add(cbPinError);
            gbModemProblems.Controls.Add(cbApnUndefined);
            gbModemProblems.Controls.Add(cbBaroError);
            gbModemProblems.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            gbModemProblems.Location = new System.Drawing.Point(282, 90);
            gbModemProblems.Name = "gbModemProblems";
            gbModemProblems.Size = new System.Drawing.Size(175, 200);
            gbModemProblems.TabIndex = 21;
            gbModemProblems.TabStop = false;
            gbModemProblems.Text = "Modem Problems";
            // 
            // cbStackError
            // 
            cbStackError.AutoCheck = false;
            cbStackError.AutoSize = true;
            cbStackError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbStackError.Location = new System.Drawing.Point(6, 140);
            cbStackError.Name = "cbStackError";
            cbStackError.Size = new System.Drawing.Size(76, 17);
            cbStackError.TabIndex = 26;
            cbStackError.Text = "StackError";
            cbStackError.UseVisualStyleBackColor = true;
            // 
            // cbBatteryLow
            // 
            cbBatteryLow.AutoCheck = false;
            cbBatteryLow.AutoSize = true;
            cbBatteryLow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbBatteryLow.Location = new System.Drawing.Point(6, 40);
            cbBatteryLow.Name = "cbBatteryLow";
            cbBatteryLow.Size = new System.Drawing.Size(82, 17);
            cbBatteryLow.TabIndex = 25;
            cbBatteryLow.Text = "Battery Low";
            cbBatteryLow.UseVisualStyleBackColor = true;
            // 
            // cbSimError
            // 
            cbSimError.AutoCheck = false;
            cbSimError.AutoSize = true;
            cbSimError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbSimError.Location = new System.Drawing.Point(6, 60);
            cbSimError.Name = "cbSimError";
            cbSimError.Size = new System.Drawing.Size(70, 17);
            cbSimError.TabIndex = 24;
            cbSimError.Text = "SIM Error";
            cbSimError.UseVisualStyleBackColor = true;
            // 
            // cbAlarmError
            // 
            cbAlarmError.AutoCheck = false;
            cbAlarmError.AutoSize = true;
            cbAlarmError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbAlarmError.Location = new System.Drawing.Point(6, 180);
            cbAlarmError.Name = "cbAlarmError";
            cbAlarmError.Size = new System.Drawing.Size(77, 17);
            cbAlarmError.TabIndex = 23;
            cbAlarmError.Text = "Alarm Error";
            cbAlarmError.UseVisualStyleBackColor = true;
            // 
            // cbCurrentGaugeError
            // 
            cbCurrentGaugeError.AutoCheck = false;
            cbCurrentGaugeError.AutoSize = true;
            cbCurrentGaugeError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbCurrentGaugeError.Location = new System.Drawing.Point(6, 160);
            cbCurrentGaugeError.Name = "cbCurrentGaugeError";
            cbCurrentGaugeError.Size = new System.Drawing.Size(120, 17);
            cbCurrentGaugeError.TabIndex = 22;
            cbCurrentGaugeError.Text = "Current Gauge Error";
            cbCurrentGaugeError.UseVisualStyleBackColor = true;
            // 
            // cbRssiLow
            // 
            cbRssiLow.AutoCheck = false;
            cbRssiLow.AutoSize = true;
            cbRssiLow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbRssiLow.Location = new System.Drawing.Point(6, 100);
            cbRssiLow.Name = "cbRssiLow";
            cbRssiLow.Size = new System.Drawing.Size(74, 17);
            cbRssiLow.TabIndex = 21;
            cbRssiLow.Text = "RSSI Low";
            cbRssiLow.UseVisualStyleBackColor = true;
            // 
            // cbPinError
            // 
            cbPinError.AutoCheck = false;
            cbPinError.AutoSize = true;
            cbPinError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbPinError.Location = new System.Drawing.Point(6, 120);
            cbPinError.Name = "cbPinError";
            cbPinError.Size = new System.Drawing.Size(69, 17);
            cbPinError.TabIndex = 20;
            cbPinError.Text = "PIN Error";
            cbPinError.UseVisualStyleBackColor = true;
            // 
            // cbApnUndefined
            // 
            cbApnUndefined.AutoCheck = false;
            cbApnUndefined.AutoSize = true;
            cbApnUndefined.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbApnUndefined.Location = new System.Drawing.Point(6, 80);
            cbApnUndefined.Name = "cbApnUndefined";
            cbApnUndefined.Size = new System.Drawing.Size(100, 17);
            cbApnUndefined.TabIndex = 19;
            cbApnUndefined.Text = "APN Undefined";
            cbApnUndefined.UseVisualStyleBackColor = true;
            // 
            // cbBaroError
            // 
            cbBaroError.AutoCheck = false;
            cbBaroError.AutoSize = true;
            cbBaroError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbBaroError.Location = new System.Drawing.Point(6, 20);
            cbBaroError.Name = "cbBaroError";
            cbBaroError.Size = new System.Drawing.Size(73, 17);
            cbBaroError.TabIndex = 0;
            cbBaroError.Text = "Baro Error";
            cbBaroError.UseVisualStyleBackColor = true;
            // 
            // gbModemStatus
            // 
            gbModemStatus.Controls.Add(cbLocalService);
            gbModemStatus.Controls.Add(cbExternalPower);
            gbModemStatus.Controls.Add(cbAlarmCondition);
            gbModemStatus.Controls.Add(cbInternalReset);
            gbModemStatus.Controls.Add(cbStatusLogTrigger);
            gbModemStatus.Controls.Add(cbExternalReset);
            gbModemStatus.Controls.Add(cbPermanentPower);
            gbModemStatus.Controls.Add(cbServicebutton);
            gbModemStatus.Controls.Add(btnClearStatus);
            gbModemStatus.Controls.Add(btnReadStatus);
            gbModemStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            gbModemStatus.Location = new System.Drawing.Point(11, 90);
            gbModemStatus.Name = "gbModemStatus";
            gbModemStatus.Size = new System.Drawing.Size(265, 200);
            gbModemStatus.TabIndex = 20;
            gbModemStatus.TabStop = false;
            gbModemStatus.Text = "Modem Status";
            // 
            // cbLocalService
            // 
            cbLocalService.AutoCheck = false;
            cbLocalService.AutoSize = true;
            cbLocalService.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbLocalService.Location = new System.Drawing.Point(90, 40);
            cbLocalService.Name = "cbLocalService";
            cbLocalService.Size = new System.Drawing.Size(91, 17);
            cbLocalService.TabIndex = 25;
            cbLocalService.Text = "Local Service";
            cbLocalService.UseVisualStyleBackColor = true;
            // 
            // cbExternalPower
            // 
            cbExternalPower.AutoCheck = false;
            cbExternalPower.AutoSize = true;
            cbExternalPower.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbExternalPower.Location = new System.Drawing.Point(90, 60);
            cbExternalPower.Name = "cbExternalPower";
            cbExternalPower.Size = new System.Drawing.Size(132, 17);
            cbExternalPower.TabIndex = 24;
            cbExternalPower.Text = "External Power Supply";
            cbExternalPower.UseVisualStyleBackColor = true;
            // 
            // cbAlarmCondition
            // 
            cbAlarmCondition.AutoCheck = false;
            cbAlarmCondition.AutoSize = true;
            cbAlarmCondition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbAlarmCondition.Location = new System.Drawing.Point(90, 160);
            cbAlarmCondition.Name = "cbAlarmCondition";
            cbAlarmCondition.Size = new System.Drawing.Size(99, 17);
            cbAlarmCondition.TabIndex = 23;
            cbAlarmCondition.Text = "Alarm Condition";
            cbAlarmCondition.UseVisualStyleBackColor = true;
            // 
            // cbInternalReset
            // 
            cbInternalReset.AutoCheck = false;
            cbInternalReset.AutoSize = true;
            cbInternalReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbInternalReset.Location = new System.Drawing.Point(90, 140);
            cbInternalReset.Name = "cbInternalReset";
            cbInternalReset.Size = new System.Drawing.Size(92, 17);
            cbInternalReset.TabIndex = 22;
            cbInternalReset.Text = "Internal Reset";
            cbInternalReset.UseVisualStyleBackColor = true;
            // 
            // cbStatusLogTrigger
            // 
            cbStatusLogTrigger.AutoCheck = false;
            cbStatusLogTrigger.AutoSize = true;
            cbStatusLogTrigger.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbStatusLogTrigger.Location = new System.Drawing.Point(90, 100);
            cbStatusLogTrigger.Name = "cbStatusLogTrigger";
            cbStatusLogTrigger.Size = new System.Drawing.Size(113, 17);
            cbStatusLogTrigger.TabIndex = 21;
            cbStatusLogTrigger.Text = "Status Log Trigger";
            cbStatusLogTrigger.UseVisualStyleBackColor = true;
            // 
            // cbExternalReset
            // 
            cbExternalReset.AutoCheck = false;
            cbExternalReset.AutoSize = true;
            cbExternalReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbExternalReset.Location = new System.Drawing.Point(90, 120);
            cbExternalReset.Name = "cbExternalReset";
            cbExternalReset.Size = new System.Drawing.Size(95, 17);
            cbExternalReset.TabIndex = 20;
            cbExternalReset.Text = "External Reset";
            cbExternalReset.UseVisualStyleBackColor = true;
            // 
            // cbPermanentPower
            // 
            cbPermanentPower.AutoCheck = false;
            cbPermanentPower.AutoSize = true;
            cbPermanentPower.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbPermanentPower.Location = new System.Drawing.Point(90, 80);
            cbPermanentPower.Name = "cbPermanentPower";
            cbPermanentPower.Size = new System.Drawing.Size(145, 17);
            cbPermanentPower.TabIndex = 19;
            cbPermanentPower.Text = "Permanent Power Supply";
            cbPermanentPower.UseVisualStyleBackColor = true;
            // 
            // cbServicebutton
            // 
            cbServicebutton.AutoCheck = false;
            cbServicebutton.AutoSize = true;
            cbServicebutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cbServicebutton.Location = new System.Drawing.Point(90, 20);
            cbServicebutton.Name = "cbServicebutton";
            cbServicebutton.Size = new System.Drawing.Size(137, 17);
            cbServicebutton.TabIndex = 0;
            cbServicebutton.Text = "Service Button Pressed";
            cbServicebutton.UseVisualStyleBackColor = true;
            // 
            // btnClearStatus
            // 
            btnClearStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnClearStatus.Location = new System.Drawing.Point(5, 96);
            btnClearStatus.Name = "btnClearStatus";
            btnClearStatus.Size = new System.Drawing.Size(75, 50);
            btnClearStatus.TabIndex = 18;
            btnClearStatus.Text = "Clear\r\nStatus";
            btnClearStatus.UseVisualStyleBackColor = true;
            btnClearStatus.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnReadStatus
            // 
            btnReadStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnReadStatus.Location = new System.Drawing.Point(5, 40);
            btnReadStatus.Name = "btnReadStatus";
            btnReadStatus.Size = new System.Drawing.Size(75, 50);
            btnReadStatus.TabIndex = 17;
            btnReadStatus.Text = "Read\r\nStatus";
            btnReadStatus.UseVisualStyleBackColor = true;
            btnReadStatus.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnReadTime
            // 
            btnReadTime.Image = ServiceTool.Properties.Resources.refresh;
            btnReadTime.Location = new System.Drawing.Point(229, 18);
            btnReadTime.Name = "btnReadTime";
            btnReadTime.Size = new System.Drawing.Size(25, 25);
            btnReadTime.TabIndex = 11;
            btnReadTime.UseVisualStyleBackColor = true;
            btnReadTime.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnStandby
            // 
            btnStandby.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnStandby.Location = new System.Drawing.Point(315, 389);
            btnStandby.Name = "btnStandby";
            btnStandby.Size = new System.Drawing.Size(150, 50);
            btnStandby.TabIndex = 14;
            btnStandby.Text = "Disconnect\r\nService Tool";
            btnStandby.UseVisualStyleBackColor = true;
            btnStandby.Click += new System.EventHandler(this.onClick_event);
            // 
            // lblModemTime
            // 
            lblModemTime.AutoSize = true;
            lblModemTime.Location = new System.Drawing.Point(113, 24);
            lblModemTime.Name = "lblModemTime";
            lblModemTime.Size = new System.Drawing.Size(110, 13);
            lblModemTime.TabIndex = 2;
            lblModemTime.Text = "dd-MM-yyyy hh:mm:ss";
            // 
            // btnPowerOff
            // 
            btnPowerOff.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnPowerOff.Location = new System.Drawing.Point(159, 389);
            btnPowerOff.Name = "btnPowerOff";
            btnPowerOff.Size = new System.Drawing.Size(150, 50);
            btnPowerOff.TabIndex = 15;
            btnPowerOff.Text = "Modem\r\nPower off";
            btnPowerOff.UseVisualStyleBackColor = true;
            btnPowerOff.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnReset
            // 
            btnReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnReset.Location = new System.Drawing.Point(3, 389);
            btnReset.Name = "btnReset";
            btnReset.Size = new System.Drawing.Size(150, 50);
            btnReset.TabIndex = 16;
            btnReset.Text = "Modem\r\nReset";
            btnReset.UseVisualStyleBackColor = true;
            btnReset.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnSetSystemTime
            // 
            btnSetSystemTime.Location = new System.Drawing.Point(260, 18);
            btnSetSystemTime.Name = "btnSetSystemTime";
            btnSetSystemTime.Size = new System.Drawing.Size(101, 25);
            btnSetSystemTime.TabIndex = 10;
            btnSetSystemTime.Text = "Set system time";
            btnSetSystemTime.UseVisualStyleBackColor = true;
            btnSetSystemTime.Click += new System.EventHandler(this.onClick_event);
            // 
            // pnlGPSdata
            // 
            pnlGPSdata.Location = new System.Drawing.Point(0, 0);
            pnlGPSdata.Name = "pnlGPSdata";
            pnlGPSdata.Size = new System.Drawing.Size(200, 100);
            pnlGPSdata.TabIndex = 0;
            // 
            // pnlExtBoard
            // 
            pnlExtBoard.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pnlExtBoard.Location = new System.Drawing.Point(500, 400);
            pnlExtBoard.Name = "pnlExtBoard";
            pnlExtBoard.Size = new System.Drawing.Size(400, 120);
            pnlExtBoard.TabIndex = 18;
            // 
            // menuStrip1
            // 
            menuStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            fileToolStripMenuItem,
            windowToolStripMenuItem});
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            menuStrip1.Size = new System.Drawing.Size(1134, 24);
            menuStrip1.TabIndex = 20;
            menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            btnFileSettings,
            btnFileExit});
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            fileToolStripMenuItem.Text = "&File";
            // 
            // btnFileSettings
            // 
            btnFileSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            btnFileSettingsRead,
            btnFileSettingsSave,
            btnFileSettingsLoad,
            btnFileSettingsClear});
            btnFileSettings.Name = "btnFileSettings";
            btnFileSettings.Size = new System.Drawing.Size(161, 22);
            btnFileSettings.Text = "&Modem Settings";
            // 
            // btnFileSettingsRead
            // 
            btnFileSettingsRead.Name = "btnFileSettingsRead";
            btnFileSettingsRead.Size = new System.Drawing.Size(134, 22);
            btnFileSettingsRead.Text = "Read all";
            btnFileSettingsRead.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnFileSettingsSave
            // 
            btnFileSettingsSave.Name = "btnFileSettingsSave";
            btnFileSettingsSave.Size = new System.Drawing.Size(134, 22);
            btnFileSettingsSave.Text = "Save file";
            btnFileSettingsSave.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnFileSettingsLoad
            // 
            btnFileSettingsLoad.Name = "btnFileSettingsLoad";
            btnFileSettingsLoad.Size = new System.Drawing.Size(134, 22);
            btnFileSettingsLoad.Text = "Load file";
            btnFileSettingsLoad.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnFileSettingsClear
            // 
            btnFileSettingsClear.Name = "btnFileSettingsClear";
            btnFileSettingsClear.Size = new System.Drawing.Size(134, 22);
            btnFileSettingsClear.Text = "Clear Fields";
            btnFileSettingsClear.Click += new System.EventHandler(this.onClick_event);
            // 
            // btnFileExit
            // 
            btnFileExit.Name = "btnFileExit";
            btnFileExit.Size = new System.Drawing.Size(161, 22);
            btnFileExit.Text = "&Exit";
            btnFileExit.Click += new System.EventHandler(this.onClick_event);
            // 
            // windowToolStripMenuItem
            // 
            windowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            errorLogToolStripMenuItem,
            communicationLogToolStripMenuItem,
            helpToolStripMenuItem,
            aboutToolStripMenuItem});
            windowToolStripMenuItem.Name = "windowToolStripMenuItem";
            windowToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            windowToolStripMenuItem.Text = "Window";
            // 
            // errorLogToolStripMenuItem
            // 
            errorLogToolStripMenuItem.Name = "errorLogToolStripMenuItem";
            errorLogToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            errorLogToolStripMenuItem.Text = "Show error Log";
            errorLogToolStripMenuItem.Click += new System.EventHandler(this.onClick_event);
            // 
            // communicationLogToolStripMenuItem
            // 
            communicationLogToolStripMenuItem.Name = "communicationLogToolStripMenuItem";
            communicationLogToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            communicationLogToolStripMenuItem.Text = "Show communication Log";
            communicationLogToolStripMenuItem.Click += new System.EventHandler(this.onClick_event);
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            helpToolStripMenuItem.Text = "Help";
            helpToolStripMenuItem.ToolTipText = "Opens in new window";
            helpToolStripMenuItem.Click += new System.EventHandler(this.onClick_event);
            // 
            // aboutToolStripMenuItem
            // 
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            aboutToolStripMenuItem.Text = "About";
            aboutToolStripMenuItem.Click += new System.EventHandler(this.onClick_event);
            // 
            // tabControlDisplay
            // 
            tabControlDisplay.Alignment = System.Windows.Forms.TabAlignment.Left;
            tabControlDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            tabControlDisplay.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            tabControlDisplay.ItemSize = new System.Drawing.Size(60, 125);
            tabControlDisplay.Location = new System.Drawing.Point(0, 27);
            tabControlDisplay.Multiline = true;
            tabControlDisplay.Name = "tabControlDisplay";
            tabControlDisplay.SelectedIndex = 0;
            tabControlDisplay.Size = new System.Drawing.Size(1134, 608);
            tabControlDisplay.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            tabControlDisplay.TabIndex = 21;
            tabControlDisplay.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabControlDisplay_DrawItem);
            // 
            // dynamicStatusStrip
            // 
            dynamicStatusStrip.AutoSize = false;
            dynamicStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            txtUserName,
            ProgressBar,
            txtComStatus,
            tmpLable,
            txtCommunicationString});
            dynamicStatusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            dynamicStatusStrip.Location = new System.Drawing.Point(0, 639);
            dynamicStatusStrip.Name = "dynamicStatusStrip";
            dynamicStatusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            dynamicStatusStrip.Size = new System.Drawing.Size(1134, 22);
            dynamicStatusStrip.TabIndex = 22;
            dynamicStatusStrip.Text = "<user>";
            // 
            // txtUserName
            // 
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new System.Drawing.Size(45, 17);
            txtUserName.Text = "<user>";
            txtUserName.Click += new System.EventHandler(this.onClick_event);
            // 
            // ProgressBar
            // 
            ProgressBar.Name = "ProgressBar";
            ProgressBar.Size = new System.Drawing.Size(150, 16);
            ProgressBar.Visible = false;
            // 
            // txtComStatus
            // 
            txtComStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            txtComStatus.ForeColor = System.Drawing.Color.Red;
            txtComStatus.Name = "txtComStatus";
            txtComStatus.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            txtComStatus.Size = new System.Drawing.Size(72, 17);
            txtComStatus.Text = "COM closed";
            txtComStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            txtComStatus.Click += new System.EventHandler(this.onClick_event);
            // 
            // tmpLable
            // 
            tmpLable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            tmpLable.Name = "tmpLable";
            tmpLable.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            tmpLable.Size = new System.Drawing.Size(30, 17);
            tmpLable.Text = "   -   ";
            tmpLable.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCommunicationString
            // 
            txtCommunicationString.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            txtCommunicationString.ForeColor = System.Drawing.Color.Red;
            txtCommunicationString.Name = "txtCommunicationString";
            txtCommunicationString.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            txtCommunicationString.Size = new System.Drawing.Size(124, 17);
            txtCommunicationString.Text = "Modem Disconnected";
            txtCommunicationString.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlDashboard
            // 
            pnlDashboard.Controls.Add(pbReadSignal);
            pnlDashboard.Controls.Add(btnNewBattery);
            pnlDashboard.Controls.Add(txtSignalStrength);
            pnlDashboard.Controls.Add(txtBattery);
            pnlDashboard.Controls.Add(txtPressure);
            pnlDashboard.Controls.Add(txtTemperature);
            pnlDashboard.Controls.Add(pictureBox4);
            pnlDashboard.Controls.Add(pictureBox3);
            pnlDashboard.Controls.Add(pictureBox2);
            pnlDashboard.Controls.Add(btnFieldStrength);
            pnlDashboard.Controls.Add(pictureBox1);
            pnlDashboard.Controls.Add(txtSerialNumber);
            pnlDashboard.Location = new System.Drawing.Point(104, 27);
            pnlDashboard.Name = "pnlDashboard";
            pnlDashboard.Size = new System.Drawing.Size(955, 95);
            pnlDashboard.TabIndex = 23;
            // 
            // pbReadSignal
            // 
            pbReadSignal.Location = new System.Drawing.Point(752, 60);
            pbReadSignal.Name = "pbReadSignal";
            pbReadSignal.Size = new System.Drawing.Size(100, 26);
            pbReadSignal.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            pbReadSignal.TabIndex = 10;
            pbReadSignal.Visible = false;
            // 
            // btnNewBattery
            // 
            btnNewBattery.Location = new System.Drawing.Point(521, 60);
            btnNewBattery.Name = "btnNewBattery";
            btnNewBattery.Size = new System.Drawing.Size(100, 23);
            btnNewBattery.TabIndex = 9;
            btnNewBattery.Text = "New battery";
            btnNewBattery.UseVisualStyleBackColor = true;
            btnNewBattery.Click += new System.EventHandler(this.onClick_event);
            // 
            // txtSignalStrength
            // 
            txtSignalStrength.AutoSize = true;
            txtSignalStrength.Font = new System.Drawing.Font("Segoe UI Light", 14F, System.Drawing.FontStyle.Bold);
            txtSignalStrength.Location = new System.Drawing.Point(747, 33);
            txtSignalStrength.Name = "txtSignalStrength";
            txtSignalStrength.Size = new System.Drawing.Size(93, 25);
            txtSignalStrength.TabIndex = 8;
            txtSignalStrength.Text = "-999.9dB";
            // 
            // txtBattery
            // 
            txtBattery.AutoSize = true;
            txtBattery.Font = new System.Drawing.Font("Segoe UI Light", 14F, System.Drawing.FontStyle.Bold);
            txtBattery.Location = new System.Drawing.Point(522, 33);
            txtBattery.Name = "txtBattery";
            txtBattery.Size = new System.Drawing.Size(86, 25);
            txtBattery.TabIndex = 7;
            txtBattery.Text = "-999.9%";
            // 
            // txtPressure
            // 
            txtPressure.AutoSize = true;
            txtPressure.Font = new System.Drawing.Font("Segoe UI Light", 14F, System.Drawing.FontStyle.Bold);
            txtPressure.Location = new System.Drawing.Point(297, 40);
            txtPressure.Name = "txtPressure";
            txtPressure.Size = new System.Drawing.Size(136, 25);
            txtPressure.TabIndex = 6;
            txtPressure.Text = "-999.9cmH2O";
            // 
            // txtTemperature
            // 
            txtTemperature.AutoSize = true;
            txtTemperature.Font = new System.Drawing.Font("Segoe UI Light", 14F, System.Drawing.FontStyle.Bold);
            txtTemperature.Location = new System.Drawing.Point(72, 40);
            txtTemperature.Name = "txtTemperature";
            txtTemperature.Size = new System.Drawing.Size(91, 25);
            txtTemperature.TabIndex = 5;
            txtTemperature.Text = "-999.9°C";
            // 
            // pictureBox4
            // 
            pictureBox4.Image = ServiceTool.Properties.Resources.connectivity;
            pictureBox4.Location = new System.Drawing.Point(700, 35);
            pictureBox4.Name = "pictureBox4";
            pictureBox4.Size = new System.Drawing.Size(40, 40);
            pictureBox4.TabIndex = 4;
            pictureBox4.TabStop = false;
            // 
            // pictureBox3
            // 
            pictureBox3.Image = ServiceTool.Properties.Resources.battery;
            pictureBox3.Location = new System.Drawing.Point(475, 35);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new System.Drawing.Size(40, 40);
            pictureBox3.TabIndex = 3;
            pictureBox3.TabStop = false;
            // 
            // pictureBox2
            // 
            pictureBox2.Image = ServiceTool.Properties.Resources.pressure;
            pictureBox2.Location = new System.Drawing.Point(250, 35);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new System.Drawing.Size(40, 40);
            pictureBox2.TabIndex = 2;
            pictureBox2.TabStop = false;
            // 
            // btnFieldStrength
            // 
            btnFieldStrength.BackgroundImage = ServiceTool.Properties.Resources.refresh;
            btnFieldStrength.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            btnFieldStrength.Location = new System.Drawing.Point(760, 60);
            btnFieldStrength.Name = "btnFieldStrength";
            btnFieldStrength.Size = new System.Drawing.Size(25, 25);
            btnFieldStrength.TabIndex = 8;
            btnFieldStrength.UseVisualStyleBackColor = true;
            btnFieldStrength.Click += new System.EventHandler(this.onClick_event);
            // 
            // pictureBox1
            // 
            pictureBox1.Image = ServiceTool.Properties.Resources.temperature;
            pictureBox1.Location = new System.Drawing.Point(25, 35);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(40, 40);
            pictureBox1.TabIndex = 1;
            pictureBox1.TabStop = false;
            // 
            // txtSerialNumber
            // 
            txtSerialNumber.AutoSize = true;
            txtSerialNumber.Font = new System.Drawing.Font("Segoe UI Light", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            txtSerialNumber.Location = new System.Drawing.Point(425, 0);
            txtSerialNumber.Name = "txtSerialNumber";
            txtSerialNumber.Size = new System.Drawing.Size(84, 25);
            txtSerialNumber.TabIndex = 0;
            txtSerialNumber.Text = "--------";
            // 
            // BaseForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1134, 661);
            this.Controls.Add(pnlDashboard);
            this.Controls.Add(dynamicStatusStrip);
            this.Controls.Add(menuStrip1);
            this.Controls.Add(pnlExtBoard);
            this.Controls.Add(pnlModemInfo);
            this.Controls.Add(tabControlDisplay);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = menuStrip1;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1150, 700);
            this.MinimumSize = new System.Drawing.Size(1150, 700);
            this.Name = "BaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TELNOLIX BRIDAVAN Service Tool";
            this.Load += new System.EventHandler(this.BaseForm_Load);
            pnlModemInfo.ResumeLayout(false);
            pnlModemInfo.PerformLayout();
            gbModemProblems.ResumeLayout(false);
            gbModemProblems.PerformLayout();
            gbModemStatus.ResumeLayout(false);
            gbModemStatus.PerformLayout();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            dynamicStatusStrip.ResumeLayout(false);
            dynamicStatusStrip.PerformLayout();
            pnlDashboard.ResumeLayout(false);
            pnlDashboard.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
