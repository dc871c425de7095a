using System.Drawing;
using System.Windows.Forms;

namespace SimplePackingDesktop
{
	partial class UpdateDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private ProgressBar progressBar;
		private Button button_Cancel;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar = new ProgressBar();
			this.button_Cancel = new Button();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new Point(14, 14);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(303, 27);
			this.progressBar.TabIndex = 0;
			// 
			// button_Cancel
			// 
			this.button_Cancel.Location = new Point(230, 47);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new Size(87, 27);
			this.button_Cancel.TabIndex = 1;
			this.button_Cancel.Text = "Отмена";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += button_Cancel_Click;
			// 
			// UpdateDialog
			// 
			this.AutoScaleDimensions = new SizeF(7F, 15F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(331, 89);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.progressBar);
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Загрузка обновления...";
			this.FormClosing += UpdateDialog_FormClosing;
			this.Load += UpdateDialog_Load;
			this.ResumeLayout(false);
		}

		#endregion
	}
}
