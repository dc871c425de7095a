/*
 * Dialog that edits the stored server credentials. The constructor fills both boxes from
 * application settings. Test first checks internet connectivity, then asks
 * BRIDAVANServerAPI.AuthorisationCheck whether the typed pair is accepted and reports the result.
 * OK writes both values back to settings and closes. SetInputEnabled locks the fields and buttons
 * while a check or save is in progress.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ServiceTool.BRIDAVANServer;
using ServiceTool.Support;

namespace ServiceTool
{
    public class frmBRIDAVAN_login : Form
    {
        private IContainer components = null;

        private Label label1;

        private TextBox txtUsername;

        private TextBox txtPassword;

        private Label label2;

        private Button btTest;

        private Button btOK;

        private ProgressBar progressBar1;

        /// <summary>
        /// One API client is created per dialog and reused for every Test click.
        /// </summary>
        private BRIDAVANServerAPI _BRIDAVANServerAPI = new BRIDAVANServerAPI();

        public frmBRIDAVAN_login()
        {
            StartPosition = FormStartPosition.CenterParent;
            InitializeComponent();
            // Pre-filled from persisted settings, so reopening the dialog shows the last saved
            // username and password.
            txtUsername.Text = ServiceTool.Properties.Settings.Default.GDTserverLogin;
            txtPassword.Text = ServiceTool.Properties.Settings.Default.GDTserverPwd;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            ServiceTool.Properties.Settings.Default.GDTserverLogin = txtUsername.Text;
            ServiceTool.Properties.Settings.Default.GDTserverPwd = txtPassword.Text;
            // Without Save the new values would only last until the application exits.
            ServiceTool.Properties.Settings.Default.Save();
            SetInputEnabled(false);
            progressBar1.Visible = true;
            Close();
        }

        private void btTest_Click(object sender, EventArgs e)
        {
            // The authorisation call is attempted only when support reports a connection;
            // otherwise a warning is shown and the inputs stay enabled.
            if (new support().IsConnectedToInternet())
            {
                SetInputEnabled(false);
                progressBar1.Visible = true;
                // The check runs on the UI thread, so the dialog waits here until
                // AuthorisationCheck returns; the result only chooses the message box and is not
                // stored.
                if (_BRIDAVANServerAPI.AuthorisationCheck(txtUsername.Text, txtPassword.Text))
                {
                    MessageBox.Show("Credentials OK", "result", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("Credentials FAIL", "result", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                // Inputs are re-enabled after either outcome so the user can edit and test again.
                SetInputEnabled(true);
                progressBar1.Visible = false;
            }
            else
            {
                MessageBox.Show("No internet connection", "Test not possible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Toggles both buttons and both text boxes together; callers handle the progress bar's
        /// visibility themselves.
        /// </summary>
        private void SetInputEnabled(bool enabled)
        {
            btOK.Enabled = enabled;
            btTest.Enabled = enabled;
            txtPassword.Enabled = enabled;
            txtUsername.Enabled = enabled;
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
            label1 = new System.Windows.Forms.Label();
            txtUsername = new System.Windows.Forms.TextBox();
            txtPassword = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            btTest = new System.Windows.Forms.Button();
            btOK = new System.Windows.Forms.Button();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(9, 13);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(58, 13);
            label1.TabIndex = 0;
            label1.Text = "Username:";
            txtUsername.Location = new System.Drawing.Point(12, 29);
            txtUsername.Name = "txtUsername";
            txtUsername.Size = new System.Drawing.Size(217, 20);
            txtUsername.TabIndex = 1;
            txtPassword.Location = new System.Drawing.Point(12, 67);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(217, 20);
            txtPassword.TabIndex = 3;
            txtPassword.UseSystemPasswordChar = true;
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(9, 51);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(56, 13);
            label2.TabIndex = 2;
            label2.Text = "Password:";
            btTest.Location = new System.Drawing.Point(154, 110);
            btTest.Name = "btTest";
            btTest.Size = new System.Drawing.Size(75, 23);
            btTest.TabIndex = 4;
            btTest.Text = "Test";
            btTest.UseVisualStyleBackColor = true;
            btTest.Click += new System.EventHandler(btTest_Click);
            btOK.Location = new System.Drawing.Point(12, 110);
            btOK.Name = "btOK";
            btOK.Size = new System.Drawing.Size(75, 23);
            btOK.TabIndex = 5;
            btOK.Text = "OK";
            btOK.UseVisualStyleBackColor = true;
            btOK.Click += new System.EventHandler(btOK_Click);
            progressBar1.Location = new System.Drawing.Point(12, 51);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(217, 36);
            progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            progressBar1.TabIndex = 6;
            progressBar1.UseWaitCursor = true;
            progressBar1.Visible = false;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(244, 156);
            base.Controls.Add(progressBar1);
            base.Controls.Add(btOK);
            base.Controls.Add(btTest);
            base.Controls.Add(txtPassword);
            base.Controls.Add(label2);
            base.Controls.Add(txtUsername);
            base.Controls.Add(label1);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            base.MaximumSize = new System.Drawing.Size(260, 190);
            base.MinimumSize = new System.Drawing.Size(260, 190);
            base.Name = "frmBRIDAVAN_login";
            base.ShowInTaskbar = false;
            Text = "Login";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
