namespace ServiceTool
{
    partial class frmStickerCheck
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmStickerCheck));
            this.txtArtNo = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSerialNo1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtSerialNo2 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtURL = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtSerialNo3 = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btFailedRescan = new System.Windows.Forms.Button();
            this.btFailedPrint = new System.Windows.Forms.Button();
            this.btAbort = new System.Windows.Forms.Button();
            this.cbPrinter = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // txtArtNo
            // 
            this.txtArtNo.Location = new System.Drawing.Point(12, 60);
            this.txtArtNo.Name = "txtArtNo";
            this.txtArtNo.Size = new System.Drawing.Size(125, 20);
            this.txtArtNo.TabIndex = 0;
            this.txtArtNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtArtNo_KeyDown);
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Location = new System.Drawing.Point(166, 43);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(193, 288);
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(84, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(119, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "SCAN BAR CODES:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Art. No.:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 88);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Serial No.:";
            // 
            // txtSerialNo1
            // 
            this.txtSerialNo1.Enabled = false;
            this.txtSerialNo1.Location = new System.Drawing.Point(12, 105);
            this.txtSerialNo1.Name = "txtSerialNo1";
            this.txtSerialNo1.Size = new System.Drawing.Size(125, 20);
            this.txtSerialNo1.TabIndex = 4;
            this.txtSerialNo1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSerialNo1_KeyDown);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 172);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Serial No.:";
            // 
            // txtSerialNo2
            // 
            this.txtSerialNo2.Enabled = false;
            this.txtSerialNo2.Location = new System.Drawing.Point(12, 189);
            this.txtSerialNo2.Name = "txtSerialNo2";
            this.txtSerialNo2.Size = new System.Drawing.Size(125, 20);
            this.txtSerialNo2.TabIndex = 6;
            this.txtSerialNo2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSerialNo2_KeyDown);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(378, 155);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(32, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "URL:";
            // 
            // txtURL
            // 
            this.txtURL.Enabled = false;
            this.txtURL.Location = new System.Drawing.Point(378, 172);
            this.txtURL.Name = "txtURL";
            this.txtURL.Size = new System.Drawing.Size(206, 20);
            this.txtURL.TabIndex = 8;
            this.txtURL.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtURL_KeyDown);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 263);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Serial No.:";
            // 
            // txtSerialNo3
            // 
            this.txtSerialNo3.Enabled = false;
            this.txtSerialNo3.Location = new System.Drawing.Point(12, 280);
            this.txtSerialNo3.Name = "txtSerialNo3";
            this.txtSerialNo3.Size = new System.Drawing.Size(125, 20);
            this.txtSerialNo3.TabIndex = 10;
            this.txtSerialNo3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSerialNo3_KeyDown);
            // 
            // btOK
            // 
            this.btOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.btOK.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.btOK.Location = new System.Drawing.Point(150, 348);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(267, 75);
            this.btOK.TabIndex = 12;
            this.btOK.Text = "OK\r\nPROCEED";
            this.btOK.UseVisualStyleBackColor = false;
            this.btOK.Visible = false;
            this.btOK.Click += new System.EventHandler(this.btAbort_Click);
            // 
            // btFailedRescan
            // 
            this.btFailedRescan.BackColor = System.Drawing.Color.Red;
            this.btFailedRescan.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.btFailedRescan.Location = new System.Drawing.Point(150, 348);
            this.btFailedRescan.Name = "btFailedRescan";
            this.btFailedRescan.Size = new System.Drawing.Size(85, 75);
            this.btFailedRescan.TabIndex = 13;
            this.btFailedRescan.Text = "FAILED\r\nRESCAN";
            this.btFailedRescan.UseVisualStyleBackColor = false;
            this.btFailedRescan.Visible = false;
            this.btFailedRescan.Click += new System.EventHandler(this.btFailedRescan_Click);
            // 
            // btFailedPrint
            // 
            this.btFailedPrint.BackColor = System.Drawing.Color.Red;
            this.btFailedPrint.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.btFailedPrint.Location = new System.Drawing.Point(332, 348);
            this.btFailedPrint.Name = "btFailedPrint";
            this.btFailedPrint.Size = new System.Drawing.Size(85, 75);
            this.btFailedPrint.TabIndex = 14;
            this.btFailedPrint.Text = "FAILED\r\nPRINT\r\nAGAIN";
            this.btFailedPrint.UseVisualStyleBackColor = false;
            this.btFailedPrint.Visible = false;
            this.btFailedPrint.Click += new System.EventHandler(this.btFailedPrint_Click);
            // 
            // btAbort
            // 
            this.btAbort.BackColor = System.Drawing.Color.Red;
            this.btAbort.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.btAbort.Location = new System.Drawing.Point(241, 348);
            this.btAbort.Name = "btAbort";
            this.btAbort.Size = new System.Drawing.Size(85, 75);
            this.btAbort.TabIndex = 15;
            this.btAbort.Text = "ABORT";
            this.btAbort.UseVisualStyleBackColor = false;
            this.btAbort.Visible = false;
            this.btAbort.Click += new System.EventHandler(this.btAbort_Click);
            // 
            // cbPrinter
            // 
            this.cbPrinter.FormattingEnabled = true;
            this.cbPrinter.Location = new System.Drawing.Point(423, 376);
            this.cbPrinter.Name = "cbPrinter";
            this.cbPrinter.Size = new System.Drawing.Size(161, 21);
            this.cbPrinter.TabIndex = 16;
            this.cbPrinter.Visible = false;
            this.cbPrinter.SelectedIndexChanged += new System.EventHandler(this.cbPrinter_SelectedIndexChanged);
            // 
            // frmStickerCheck
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 435);
            this.ControlBox = false;
            this.Controls.Add(this.cbPrinter);
            this.Controls.Add(this.btAbort);
            this.Controls.Add(this.btFailedPrint);
            this.Controls.Add(this.btFailedRescan);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtSerialNo3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtURL);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtSerialNo2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtSerialNo1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.txtArtNo);
            this.Name = "frmStickerCheck";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "StickerCheck";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StickerCheck_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtArtNo;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSerialNo1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtSerialNo2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtURL;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtSerialNo3;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btFailedRescan;
        private System.Windows.Forms.Button btFailedPrint;
        private System.Windows.Forms.Button btAbort;
        private System.Windows.Forms.ComboBox cbPrinter;
    }
}
