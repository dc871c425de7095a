/*
 * Dialog that runs a three-step production test of a modem (mobile network check, settings write
 * and back office check) and shows a pass or fail icon for each step. The constructor makes sure a
 * server address setting exists, lets the user confirm or replace it, then creates a
 * ProductionTest and starts it with WriteResultGUI as the callback. Each callback reports a panel
 * number and a result. A fail aborts the test and closes the form. A log message of "Test
 * successfully completed" closes it with a success notice. The ABORT button stops the test and
 * closes the form at any time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ServiceTool.ProductionTestNS;

namespace ServiceTool
{
    public class frmTestConnection : Form
    {
        /// <summary>
        /// Panel numbers that ProductionTest passes to WriteResultGUI. Any other number changes no
        /// icon, but a fail carrying it still aborts the test and closes the form.
        /// </summary>
        private const int PanelNetworkCheck = 17;
        private const int PanelSettingsWrite = 24;
        private const int PanelBackofficeCheck = 25;

        BaseForm _BaseForm;
        /// <summary>
        /// Public flag, set just before the test starts and cleared on fail, on completion or on
        /// abort.
        /// </summary>
        public bool testRun = false;
        public ProductionTestNS.ProductionTest ptest;
        private IContainer components = null;
        private Label label1;
        private PictureBox pbNetworkCheck;
        private PictureBox pbSettingsWrite;
        private Label label2;
        private PictureBox pbBOcheck;
        private Label label3;
        private ProgressBar pbTest;
        private Button btAbort;

        public frmTestConnection(BaseForm _baseform, string SerialNumber, BaseForm.ModemTypes Type, bool ExtensionboardPresent, byte ModemSubtype)
        {
            InitializeComponent();

            _BaseForm = _baseform;

            // An empty or missing address is replaced with a default before the user is asked to
            // confirm it.
            if (String.IsNullOrEmpty(ServiceTool.Properties.Settings.Default.SimConfig_GDTserverAddress))
                ServiceTool.Properties.Settings.Default.SimConfig_GDTserverAddress = "https://bo2.backoffice.example/api/v3/modems";

            //chech if server settings are correct
            if (MessageBox.Show("Server settings OK?" + Environment.NewLine + "BRIDAVAN server address = " + ServiceTool.Properties.Settings.Default.SimConfig_GDTserverAddress, "Check settings", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                // The second argument is the box's title and the default response is empty, so the
                // user must type the full address. Cancel yields an empty string, which is saved;
                // the check above swaps it for the default the next time the dialog opens.
                string input = Microsoft.VisualBasic.Interaction.InputBox("BRIDAVAN server address", "https://bo2.backoffice.example/api/v3/modems", "");
                ServiceTool.Properties.Settings.Default.SimConfig_GDTserverAddress = input;
                ServiceTool.Properties.Settings.Default.Save();
            }

            testRun = true;
            ptest = new ProductionTestNS.ProductionTest(_BaseForm);
            // The test is started from the constructor, so it is already running by the time the
            // caller shows the form.
            ptest.startSimTest(SerialNumber, Type, ExtensionboardPresent, ModemSubtype, WriteResultGUI);


        }



        /// <summary>
        /// Callback from ProductionTest. It moves to the UI thread with Invoke when needed, and
        /// both branches apply the same handling. A success sets that step's pass icon and moves
        /// the bar. A fail aborts, marks the step failed and closes.
        /// </summary>
        private void WriteResultGUI(int panel, ProductionTestNS.ProductionTest.ProductionTestResult succeed, string message, string message_log, int progress_value)
        {
            if (this.InvokeRequired)
            {
                // Invoke is synchronous, so the test's calling thread waits until this update,
                // including any message box, has finished.
                this.Invoke(new MethodInvoker(() =>
                {
                    if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.success)
                    {
                        if (panel == PanelNetworkCheck)
                        {
                            pbNetworkCheck.Image = ServiceTool.Properties.Resources.ic_pass;
                            // The marquee bar moves down beside the next pending step. Top 90
                            // lines it up with the settings row at 84–114, and 135 lines it up
                            // with the back office row at 129–159.
                            pbTest.Top = 90;
                        }
                        else if (panel == PanelSettingsWrite)
                        {
                            pbSettingsWrite.Image = ServiceTool.Properties.Resources.ic_pass;
                            pbTest.Top = 135;
                        }
                        else if (panel == PanelBackofficeCheck)
                        {
                            pbBOcheck.Image = ServiceTool.Properties.Resources.ic_pass;
                        }
                    }
                    else if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.fail)
                    {
                        // The running test is aborted before the icon and message box update, then
                        // the form closes.
                        ptest.abort();

                        if (panel == PanelNetworkCheck)
                        {
                            pbNetworkCheck.Image = ServiceTool.Properties.Resources.ic_fail;
                        }
                        else if (panel == PanelSettingsWrite)
                        {
                            pbSettingsWrite.Image = ServiceTool.Properties.Resources.ic_fail;
                        }
                        else if (panel == PanelBackofficeCheck)
                        {
                            pbBOcheck.Image = ServiceTool.Properties.Resources.ic_fail;
                        }
                        testRun = false;


                        MessageBox.Show("Test failed", "Test fail", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                    }

                    // Completion is recognised only by this exact message_log text, checked after
                    // the icon handling of the same call.
                    if (message_log.Equals("Test successfully completed"))
                    {
                        testRun = false;

                        MessageBox.Show("Test successfully completed", "Test done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Close();
                    }
                }));
            }
            else
            {
                // Same handling as the Invoke branch, run directly when the caller is already on
                // the UI thread.
                if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.success)
                {
                    if (panel == PanelNetworkCheck)
                    {
                        pbNetworkCheck.Image = ServiceTool.Properties.Resources.ic_pass;
                        pbTest.Top = 90;
                    }
                    else if (panel == PanelSettingsWrite)
                    {
                        pbSettingsWrite.Image = ServiceTool.Properties.Resources.ic_pass;
                        pbTest.Top = 135;
                    }
                    else if (panel == PanelBackofficeCheck)
                    {
                        pbBOcheck.Image = ServiceTool.Properties.Resources.ic_pass;
                    }
                }
                else if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.fail)
                {
                    ptest.abort();
                    if (panel == PanelNetworkCheck)
                    {
                        pbNetworkCheck.Image = ServiceTool.Properties.Resources.ic_fail;
                    }
                    else if (panel == PanelSettingsWrite)
                    {
                        pbSettingsWrite.Image = ServiceTool.Properties.Resources.ic_fail;
                    }
                    else if (panel == PanelBackofficeCheck)
                    {
                        pbBOcheck.Image = ServiceTool.Properties.Resources.ic_fail;
                    }
                    testRun = false;
                    MessageBox.Show("Test failed", "Test fail", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }

                if (message_log.Equals("Test successfully completed"))
                {
                    testRun = false;
                    MessageBox.Show("Test successfully completed", "Test done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                }
            }
        }

        private void btAbort_Click(object sender, EventArgs e)
        {
            // testRun is cleared and abort is requested before the form closes.
            testRun = false;
            ptest.abort();
            // Click handlers run on the UI thread, so the direct Close below is the branch
            // normally taken.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    Close();
                }));
            }
            else
            {
                Close();
            }
            
        }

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
            this.label1 = new System.Windows.Forms.Label();
            this.pbNetworkCheck = new System.Windows.Forms.PictureBox();
            this.pbSettingsWrite = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pbBOcheck = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.pbTest = new System.Windows.Forms.ProgressBar();
            this.btAbort = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbNetworkCheck)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSettingsWrite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBOcheck)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(62, 49);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Mobile network check";
            // 
            // pbNetworkCheck
            // 
            this.pbNetworkCheck.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbNetworkCheck.Image = global::ServiceTool.Properties.Resources.ic_unchecked;
            this.pbNetworkCheck.Location = new System.Drawing.Point(12, 39);
            this.pbNetworkCheck.Name = "pbNetworkCheck";
            this.pbNetworkCheck.Size = new System.Drawing.Size(30, 30);
            this.pbNetworkCheck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbNetworkCheck.TabIndex = 1;
            this.pbNetworkCheck.TabStop = false;
            // 
            // pbSettingsWrite
            // 
            this.pbSettingsWrite.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbSettingsWrite.Image = global::ServiceTool.Properties.Resources.ic_unchecked;
            this.pbSettingsWrite.Location = new System.Drawing.Point(12, 84);
            this.pbSettingsWrite.Name = "pbSettingsWrite";
            this.pbSettingsWrite.Size = new System.Drawing.Size(30, 30);
            this.pbSettingsWrite.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbSettingsWrite.TabIndex = 3;
            this.pbSettingsWrite.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(62, 94);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Write Settings";
            // 
            // pbBOcheck
            // 
            this.pbBOcheck.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbBOcheck.Image = global::ServiceTool.Properties.Resources.ic_unchecked;
            this.pbBOcheck.Location = new System.Drawing.Point(12, 129);
            this.pbBOcheck.Name = "pbBOcheck";
            this.pbBOcheck.Size = new System.Drawing.Size(30, 30);
            this.pbBOcheck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbBOcheck.TabIndex = 5;
            this.pbBOcheck.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(62, 139);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(153, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Back Office Connection check";
            // 
            // pbTest
            // 
            this.pbTest.Location = new System.Drawing.Point(230, 45);
            this.pbTest.Name = "pbTest";
            this.pbTest.Size = new System.Drawing.Size(150, 23);
            this.pbTest.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbTest.TabIndex = 6;
            // 
            // btAbort
            // 
            this.btAbort.Location = new System.Drawing.Point(12, 185);
            this.btAbort.Name = "btAbort";
            this.btAbort.Size = new System.Drawing.Size(368, 65);
            this.btAbort.TabIndex = 7;
            this.btAbort.Text = "ABORT";
            this.btAbort.UseVisualStyleBackColor = true;
            this.btAbort.Click += new System.EventHandler(this.btAbort_Click);
            // 
            // frmTestConnection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(409, 262);
            this.ControlBox = false;
            this.Controls.Add(this.btAbort);
            this.Controls.Add(this.pbTest);
            this.Controls.Add(this.pbBOcheck);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pbSettingsWrite);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pbNetworkCheck);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximumSize = new System.Drawing.Size(425, 300);
            this.MinimumSize = new System.Drawing.Size(425, 300);
            this.Name = "frmTestConnection";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Test Connection";
            ((System.ComponentModel.ISupportInitialize)(this.pbNetworkCheck)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSettingsWrite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBOcheck)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
