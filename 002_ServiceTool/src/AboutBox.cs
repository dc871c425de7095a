/*
 * Shows the About dialog: the title and label come from the executing assembly's product attribute
 * and version, and OK closes it with DialogResult.OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ServiceTool
{
    /// <summary>
    /// Window › About: the product name and version of this assembly.
    /// </summary>
    public class AboutBox : Form
    {
        private Label lblProduct;
        private Button btOk;

        public AboutBox()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // With no product attribute this is null, and the concatenations below then leave the
            // name blank.
            string product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            Text = "About " + product;
            lblProduct.Text = product + Environment.NewLine + "Version " + assembly.GetName().Version;
        }

        private void InitializeComponent()
        {
            lblProduct = new System.Windows.Forms.Label();
            btOk = new System.Windows.Forms.Button();
            SuspendLayout();
            lblProduct.AutoSize = true;
            lblProduct.Location = new System.Drawing.Point(12, 15);
            lblProduct.Name = "lblProduct";
            btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            btOk.Location = new System.Drawing.Point(197, 66);
            btOk.Name = "btOk";
            btOk.Size = new System.Drawing.Size(75, 23);
            btOk.Text = "OK";
            AcceptButton = btOk;
            ClientSize = new System.Drawing.Size(284, 101);
            Controls.Add(lblProduct);
            Controls.Add(btOk);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutBox";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
