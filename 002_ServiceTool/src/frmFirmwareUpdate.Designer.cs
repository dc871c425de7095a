namespace ServiceTool
{
    partial class frmFirmwareUpdate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFirmwareUpdate));
            this.cbBoard = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFirmwareVersion = new System.Windows.Forms.TextBox();
            this.txtFirmware = new System.Windows.Forms.TextBox();
            this.btFirmware = new System.Windows.Forms.Button();
            this.btFirmwareUpdate = new System.Windows.Forms.Button();
            this.pbUpdateProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // cbBoard
            // 
            this.cbBoard.BackColor = System.Drawing.SystemColors.Window;
            this.cbBoard.DisplayMember = "1";
            this.cbBoard.FormattingEnabled = true;
            this.cbBoard.Items.AddRange(new object[] {
            "Please select",
            "Main Board",
            "Extension Board (Prime Plus only)"});
            this.cbBoard.Location = new System.Drawing.Point(121, 12);
            this.cbBoard.Name = "cbBoard";
            this.cbBoard.Size = new System.Drawing.Size(185, 21);
            this.cbBoard.TabIndex = 0;
            this.cbBoard.SelectedIndexChanged += new System.EventHandler(this.cbBoard_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Select board:";
            // 
            // txtFirmwareVersion
            // 
            this.txtFirmwareVersion.Location = new System.Drawing.Point(310, 51);
            this.txtFirmwareVersion.Name = "txtFirmwareVersion";
            this.txtFirmwareVersion.ReadOnly = true;
            this.txtFirmwareVersion.Size = new System.Drawing.Size(60, 20);
            this.txtFirmwareVersion.TabIndex = 45;
            // 
            // txtFirmware
            // 
            this.txtFirmware.Location = new System.Drawing.Point(121, 51);
            this.txtFirmware.Name = "txtFirmware";
            this.txtFirmware.Size = new System.Drawing.Size(185, 20);
            this.txtFirmware.TabIndex = 44;
            this.txtFirmware.TextChanged += new System.EventHandler(this.txtFirmware_TextChanged);
            // 
            // btFirmware
            // 
            this.btFirmware.Location = new System.Drawing.Point(15, 49);
            this.btFirmware.Name = "btFirmware";
            this.btFirmware.Size = new System.Drawing.Size(100, 23);
            this.btFirmware.TabIndex = 43;
            this.btFirmware.Text = "select firmware";
            this.btFirmware.UseVisualStyleBackColor = true;
            this.btFirmware.Click += new System.EventHandler(this.btFirmware_Click);
            // 
            // btFirmwareUpdate
            // 
            this.btFirmwareUpdate.Location = new System.Drawing.Point(15, 131);
            this.btFirmwareUpdate.Name = "btFirmwareUpdate";
            this.btFirmwareUpdate.Size = new System.Drawing.Size(355, 44);
            this.btFirmwareUpdate.TabIndex = 46;
            this.btFirmwareUpdate.Text = "START UPDATE";
            this.btFirmwareUpdate.UseVisualStyleBackColor = true;
            this.btFirmwareUpdate.Click += new System.EventHandler(this.btFirmwareUpdate_Click);
            // 
            // pbUpdateProgress
            // 
            this.pbUpdateProgress.Location = new System.Drawing.Point(15, 92);
            this.pbUpdateProgress.Name = "pbUpdateProgress";
            this.pbUpdateProgress.Size = new System.Drawing.Size(355, 23);
            this.pbUpdateProgress.TabIndex = 47;
            // 
            // frmFirmwareUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 187);
            this.Controls.Add(this.pbUpdateProgress);
            this.Controls.Add(this.btFirmwareUpdate);
            this.Controls.Add(this.txtFirmwareVersion);
            this.Controls.Add(this.txtFirmware);
            this.Controls.Add(this.btFirmware);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbBoard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmFirmwareUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Firmware Update";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmFirmwareUpdate_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmFirmwareUpdate_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox cbBoard;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtFirmwareVersion;
        private System.Windows.Forms.TextBox txtFirmware;
        private System.Windows.Forms.Button btFirmware;
        private System.Windows.Forms.Button btFirmwareUpdate;
        private System.Windows.Forms.ProgressBar pbUpdateProgress;
    }
}
