namespace SimplePackingDesktop.Controls {
	partial class InfoControlEx {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoControlEx));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tbACQ = new System.Windows.Forms.TextBox();
			this.tbManufacturer = new System.Windows.Forms.TextBox();
			this.tbVersion = new System.Windows.Forms.TextBox();
			this.tbCaption = new System.Windows.Forms.TextBox();
			this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// tbACQ
			// 
			this.tbACQ.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tbACQ, "tbACQ");
			this.tbACQ.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbACQ.Name = "tbACQ";
			// 
			// tbManufacturer
			// 
			this.tbManufacturer.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tbManufacturer, "tbManufacturer");
			this.tbManufacturer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbManufacturer.Name = "tbManufacturer";
			// 
			// tbVersion
			// 
			this.tbVersion.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tbVersion, "tbVersion");
			this.tbVersion.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbVersion.Name = "tbVersion";
			// 
			// tbCaption
			// 
			this.tbCaption.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tbCaption, "tbCaption");
			this.tbCaption.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbCaption.Name = "tbCaption";
			// 
			// simpleButton2
			// 
			this.simpleButton2.ImageOptions.Image = global::SimplePackingDesctop.Properties.Resources.right;
			this.simpleButton2.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.simpleButton2.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("simpleButton2.ImageOptions.SvgImage")));
			this.simpleButton2.ImageOptions.SvgImageSize = new System.Drawing.Size(24, 24);
			resources.ApplyResources(this.simpleButton2, "simpleButton2");
			this.simpleButton2.Name = "simpleButton2";
			this.simpleButton2.Click += new System.EventHandler(this.bttnCopyToClipboard_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkBox1);
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Controls.Add(this.label5);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Checked = true;
			this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// comboBox1
			// 
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange(new object[] {
			resources.GetString("comboBox1.Items"),
			resources.GetString("comboBox1.Items1")});
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// InfoControlEx
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.simpleButton2);
			this.Controls.Add(this.tbCaption);
			this.Controls.Add(this.tbVersion);
			this.Controls.Add(this.tbManufacturer);
			this.Controls.Add(this.tbACQ);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "InfoControlEx";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbACQ;
		private System.Windows.Forms.TextBox tbManufacturer;
		private System.Windows.Forms.TextBox tbVersion;
		private System.Windows.Forms.TextBox tbCaption;
		private DevExpress.XtraEditors.SimpleButton simpleButton2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label5;
	}
}
