/*
 * Runs batch printing of portion labels for one loaded project. The operator picks a product from
 * a list, the arrow buttons or a barcode scanner, sets how many labels the batch needs, and
 * starts, pauses or resumes printing from one button. Initialize extracts and licenses the project
 * and builds the journal, state saver, resolver, registrator and printer. NextInit then fills the
 * lists and opens the scanner. Each batch runs on its own thread in PrintingThread, which
 * registers and prints one portion at a time and may close a box, and through it a pallet, when
 * product limits are reached. The UI thread and the printing thread share m_state and the label
 * counters, and the worker reports back through UpdateLabels, which marshals onto the UI thread
 * with Invoke.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using BSCOMScanner;

using Common;
using Common.Formula;
using Common.Label;

using DevExpress.XtraEditors;

using Microsoft.Win32;

using SimplePackingDesctop.Properties;

using SimplePackingDesktop.Data;

using CurrentState = Common.CurrentState;

using Logger = BSLogs.Logger;
using Settings = SimplePackingDesktop.Settings;

namespace SimplePackingDesktop.Controls
{
    /// <summary>
    /// m_state is written by both threads and read by the printing loop before every label, so
    /// setting it to Stopping from the UI ends a batch after its current label rather than at once.
    /// </summary>
    public class GroupModeControl : BaseControl
    {
        bool m_isDemoMode;
        private Project m_project;
        private Journal m_journal;
        private JournalWriter m_journalWriter;
        private StateSaver m_stateSaver;
        private Resolver m_resolver;
        private Registrator m_registrator;
        /// <summary>
        /// Combo box items built in NextInit; products are sorted by name, while operators keep
        /// table order.
        /// </summary>
        CommonItemComboBoxItem[] m_products;
        CommonItemComboBoxItem[] m_operators;
        Printer m_printer;
        BSCOMScanner.BSCOMScanner scanner;

        CurrentState m_state;
        /// <summary>
        /// Copies printed per label, shown in label7; it comes from the product's print count cell,
        /// the project's portion repeats or the copies prompt.
        /// </summary>
        int m_currentNumberOfCopies = 1;
        /// <summary>
        /// Labels a full batch needs, mirrored from nudValue.
        /// </summary>
        int m_requiredLabels;
        /// <summary>
        /// Labels still to print, shown in label8. A fresh start, a product switch or a shift
        /// settings update resets it to m_requiredLabels, but a resume keeps it. Example: a batch
        /// of 5 paused after 2 keeps 3 here and resumes with 3.
        /// </summary>
        int m_needToPrintLabels;
        /// <summary>
        /// Thread of the latest batch; it is kept after it ends so later code can Join it.
        /// </summary>
        Thread m_printingThread;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonPlayPause;
        private System.Windows.Forms.Label lblDemo;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private DevExpress.XtraEditors.SimpleButton sbttnWorkTimeSettings;
        private System.Windows.Forms.TextBox tbProjectName;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private DevExpress.XtraEditors.SimpleButton simpleButton4;
        private DevExpress.XtraEditors.SimpleButton simpleButton3;
        private System.Windows.Forms.NumericUpDown nudValue;
        private DevExpress.XtraEditors.SimpleButton simpleButton5;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.SimpleButton bttnOperatorRight;
        private System.Windows.Forms.ComboBox cbOperators;
        private System.Windows.Forms.ComboBox cbProducts;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;

        public GroupModeControl()
        {
            InitializeComponent();
            // InitializeComponent assigns nudValue its starting value of 1 before
            // nudValue_ValueChanged is attached, so that handler never runs for it, and the batch
            // size is copied here instead. m_needToPrintLabels stays 0 until a batch starts or a
            // product is switched.
            m_requiredLabels = (int)nudValue.Value;
        }

        #region [Обязательные методы BaseControl]

        public override void Deinitialize()
        {
            // Pausing first lets the printing loop leave after its label in progress, so the wait
            // below can end.
            if (m_state == CurrentState.Printing)
            {
                m_state = CurrentState.Stopping;
                UpdateLabels();
            }
            // The thread may wait in a dialog, or in Invoke for this UI thread: messages are
            // pumped while waiting, so that Invoke can return.
            while (m_printingThread != null && !m_printingThread.Join(10))
                Application.DoEvents();
            m_registrator = null;
            m_resolver = null;
            if (m_journalWriter != null) {m_journalWriter.Dispose();}
            if (scanner != null)
            {
                // The handler is detached before disposal, so no barcode reaches this control
                // after it is torn down.
                scanner.OnReadBarcode-=new BSCOMScanner.BSCOMScanner.ReadBarcode(Scanner_OnReadBarcode);
                scanner.Dispose();
                Logger.Trace("Scanner stop");
            }
        }

        #region [Сканер]
        private void Scanner_OnReadBarcode(string barcode)
        {
            string data = barcode;
            // Looks the barcode up in the Identifier column of Products by value equality, and the
            // first match wins.
            DataRow product = m_project.DataSet.Tables["Products"].AsEnumerable().FirstOrDefault((x) => x["Identifier"].Equals(data));
            // A scan is taken only when it names a product other than the selected one and the
            // switch is confirmed. An unknown code, the code of the product already selected, or a
            // declined switch all end in the invalid barcode warning.
            if (product != null && m_project.SelectedProduct != product)
            {
                // Printing is paused before asking, so ConfirmChangeProduct, which only skips its
                // question in Stopped, always asks while a batch is running. The worker then stops
                // after its current label.
                if (m_state == CurrentState.Printing)
                {
                    m_state = CurrentState.Stopping;
                    UpdateLabels();
                    Logger.Trace("Selecting product via scanner while printing, printing has been paused");
                }

                if (TrySetCurrentProduct(product))
                {
                    // Stopped makes the play button show the start text, so the next press begins
                    // a new batch for the new product.
                    m_state = CurrentState.Stopped;
                    UpdateLabels();
                    Logger.Trace("Selected product has been changed");
                    return;
                }
            }

            MessageBox.Show(@"Неверный штрих-код", string.Empty, MessageBoxButtons.OK,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }
        #endregion [Сканер]


        /// <summary>
        /// Переключить текущую номенклатуру
        /// </summary>
        /// <param name="product"></param>
        /// <returns>результат переключения</returns>
        private bool TrySetCurrentProduct(DataRow product)
        {
            // A declined confirmation returns false with nothing changed. On success the remaining
            // labels reset to the full batch, the portion container is chosen, and the copy count
            // may change.
            if (!ConfirmChangeProduct())
            {
                Logger.Trace("Selecting product was not confirmed");
                return false;
            }

            m_needToPrintLabels = m_requiredLabels;

            m_project.SelectedProduct = product;
            if (m_project.SelectedProduct != null)
            {
                // An explicitly selected portion tara wins. Otherwise the Containers row whose Id
                // equals the product's IdContainerPortion is taken, or null when none matches; the
                // int casts need both cells filled.
                m_project.SelectedTara = m_project.SelectedPortionTara ??
                                         m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerPortion"]);

                // The product's own copy count is used only when the column exists, the cell is
                // not empty and its value is 0 or more; otherwise the previous count is kept.
                // Example: a cell of 2 gives two copies per label, while a cell of -1 leaves the
                // count as it was.
                if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPrintCountField") && m_project.SelectedProduct["SPPrintCountField"] != DBNull.Value && (int)m_project.SelectedProduct["SPPrintCountField"] > -1)
                {
                    m_currentNumberOfCopies = (int)m_project.SelectedProduct["SPPrintCountField"];
                }
            }
            else
            {
                // With no product selected, the copy count falls back to the project's portion
                // repeats.
                m_currentNumberOfCopies = m_project.ProjectSettings.PortionRepeats;
            }

            return true;
        }

        private bool ConfirmChangeProduct()
        {
            // Only Stopped switches without a question. Printing, Stopping and Aborting all ask,
            // with No as the default button, so pressing Enter does not drop an unfinished batch.
            if (m_state == CurrentState.Stopped)
            {
                return true;
            }

            return MessageBox.Show(@"Печать не завершена!
Сменить номенклатуру?", string.Empty, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// Обновить метки
        /// </summary>
        private void UpdateLabels()
        {
            // Each update goes through Invoke, so it runs on the UI thread and the caller waits
            // until it has run. Both threads call this method, which is why the waits for the
            // printing thread pump messages.
            label7.Invoke(new Action(() =>
            {
                label7.Text = m_currentNumberOfCopies.ToString();
            }));

            label8.Invoke(new Action(() =>
            {
                label8.Text = m_needToPrintLabels.ToString();
            }));

            // Stopped offers a fresh start and Printing offers a pause. Stopping and Aborting both
            // offer to resume, since a resume continues the remaining count.
            switch (m_state)
            {
                case CurrentState.Stopped:
                {
                    simpleButtonPlayPause.Invoke(new Action(() => { simpleButtonPlayPause.ImageOptions.Image = Resources.play_32x32; }));
                    simpleButtonPlayPause.Invoke(new Action(() => { simpleButtonPlayPause.Text = @"НАЧАТЬ ПЕЧАТЬ"; }));
                }
                    break;
                case CurrentState.Printing:
                {
                    simpleButtonPlayPause.Invoke(new Action(() => { simpleButtonPlayPause.ImageOptions.Image = Resources.pause_32x32; }));
                    simpleButtonPlayPause.Invoke(new Action(() => { simpleButtonPlayPause.Text = @"ПРИОСТАНОВИТЬ
 ПЕЧАТЬ"; }));
                }
                    break;
                case CurrentState.Aborting:
                case CurrentState.Stopping:
                {
                    simpleButtonPlayPause.Invoke(new Action(() => { simpleButtonPlayPause.ImageOptions.Image = Resources.play_32x32; }));
                    simpleButtonPlayPause.Invoke(new Action(() => { simpleButtonPlayPause.Text = @"ПРОДОЛЖИТЬ
 ПЕЧАТЬ"; }));
                }
                    break;
            }
        }

        public override void Initialize()
        {
            // Controls start disabled, and only NextInit enables the play button. A missing
            // project, a failed extraction, a declined demo or a load that fails before NextInit
            // therefore leaves nothing to print with.
            simpleButtonPlayPause.Enabled = false;
            lblDemo.Visible = false;
            cbOperators.Enabled = false;
            if (string.IsNullOrWhiteSpace(Settings.Instance.CurrentProject))
            {
                return;
            }

            if (!File.Exists(Settings.Instance.CurrentProject))
            {
                return;
            }

            try
            {
                // The project file is extracted before the license check and the load; any failure
                // here is shown and stops initialization.
                var extractor = new Extractor(Settings.Instance.CurrentProject);
                extractor.Extract();

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(this, ex.Message, "Маркировка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            bool isLicenseValid = false;
            try
            {
                // A failed check is logged and treated like a missing license, which leads to the
                // demo question.
                isLicenseValid = Extractor.CheckLicense();
            }
            catch (Exception ex)
            {
                Logger.Error(@"Не могу проверить лицензию!", ex);
            }

            // Decided anew each time, so a licensed project after a demo one is not left in demo
            // mode.
            m_isDemoMode = false;
            if (!isLicenseValid)
            {
                if (MessageBox.Show(this, @"Лицензия не найдена! Продолжить в демо-режиме?", @"Маркировка",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                m_isDemoMode = true;
            }

            // Demo mode shows the project name in red and is passed to the printer in NextInit.
            tbProjectName.ForeColor = m_isDemoMode ? Color.Red : Color.Green;
            lblDemo.Visible = m_isDemoMode;

            try
            {
                m_project = ProjectLoader.LoadProject();

                m_journal = new Journal(m_project);
                m_journalWriter = new JournalWriter(Settings.Instance.MagazinFileName, m_journal);

                string path = Path.Combine(Utils.SPDDir, "state.xml");
                // Counters are restored from state.xml in the program's data folder only when
                // saving counters is enabled. Otherwise m_stateSaver stays null, and the
                // null-conditional calls skip every later save.
                m_stateSaver = Settings.Instance.SaveCounters ? new StateSaver(m_project, path) : null;
                m_stateSaver?.LoadState();

                m_resolver = new Resolver(m_project);
                // One resolver serves field, variable, weight and CRPT lookups for Functions;
                // PrintingThread resets its weight to zero before each portion.
                Functions.SetFieldResolver(m_resolver);
                Functions.SetVariableResolver(m_resolver);
                Functions.SetWeightResolver(m_resolver);
                Functions.SetCRPTResolver(m_resolver);

                m_registrator = new Registrator(m_project);

                // The first row in table order becomes the selected product, which may differ from
                // the first item of the name-sorted list.
                DataRow product =
                    m_project.DataSet.Tables["Products"].AsEnumerable().FirstOrDefault();
                if (product != null)
                {
                    m_project.SelectedProduct = product;
                }

                NextInit();

                // Set after NextInit, so it replaces any copy count chosen while the lists were
                // being filled.
                m_currentNumberOfCopies = m_project.ProjectSettings.PortionRepeats;




            }
            catch (Exception e)
            {
                Logger.Error(e);
                MessageBox.Show(this, e.Message, @"Маркировка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void NextInit()
        {
            tbProjectName.Text = m_project.Name;
            // Printing is enabled only here, after a successful load. The lists, printer and
            // scanner built below all read the project loaded by Initialize.
            simpleButtonPlayPause.Enabled = true;
            // Each item carries its DataRow so the selection handlers can pass the row on; the
            // sort by name decides the order the arrow buttons walk.
            m_products = m_project.DataSet.Tables["Products"].Rows.OfType<DataRow>()
                .Select((x) => new CommonItemComboBoxItem
                {
                    Id = (int)x["Id"],
                    Name = (string)x["Name"],
                    DataRow = x
                })
                .OrderBy(x => x.Name).ToArray();
            cbProducts.DataSource = m_products;

            // Operators are offered only when the project enables them and has at least one.
            // Otherwise the combo stays disabled from Initialize, and no operator is selected
            // here.
            if (m_project.ProjectSettings.OperatorEnabled && m_project.DataSet.Tables["Operators"].Rows.Count > 0)
            {
                m_operators = m_project.DataSet.Tables["Operators"].Rows.OfType<DataRow>()
                    .Select((x) => new CommonItemComboBoxItem
                    {
                        Id = (int)x["Id"],
                        Name = (string)x["Name"],
                        DataRow = x
                    }).ToArray();
                cbOperators.Enabled = true;
                cbOperators.DataSource = m_operators;
            }

            m_printer = new Printer(m_project, m_isDemoMode);

            try
            {
                // The port is read from the current user's registry with a default, but a scanner
                // is opened only when the scanner setting is on. Any failure is only logged, and
                // the control runs without a scanner.
                string scannerPort = (string) Registry.GetValue(@"HKEY_CURRENT_USER\BRALEZA\SPD", @"CurrentBSScannerSerialPort", "COM0");
                if (SimplePackingDesktop.Settings.Instance.IsUseScanner)
                {
                    scanner = new BSCOMScanner.BSCOMScanner(scannerPort);
                    scanner.OnReadBarcode+=new BSCOMScanner.BSCOMScanner.ReadBarcode(Scanner_OnReadBarcode);
                    Logger.Trace(
                        $@"BSCOMScanner start. COM {scannerPort}");
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // Editable container, box and portion variables are asked for in that order, each in a
            // modal dialog that appears only when such variables exist.
            UpdateContainterVariables();
            UpdateBoxVariables();
            UpdatePortionVariables();
        }
        #endregion

        #region [События контрола]

        private void simpleButton4_Click(object sender, EventArgs e) //Увеличить кол-во
        {
            // The bound check avoids assigning past nudValue.Maximum of 9999, which NumericUpDown
            // rejects with an exception. The assignment also raises nudValue_ValueChanged, which
            // sets both counters again. Example: 5 becomes 6, so the batch size and the remaining
            // count are both 6.
            if ((nudValue.Value + 1) > nudValue.Maximum)
            {
                return;
            }

            nudValue.Value = m_needToPrintLabels = (int)(nudValue.Value + 1);
        }

        private void simpleButton5_Click(object sender, EventArgs e) //Уменьшить кол-во
        {
            // Stops at nudValue.Minimum, so the batch size never drops below 1.
            if ((nudValue.Value - 1) < nudValue.Minimum)
            {
                return;
            }

            nudValue.Value = m_needToPrintLabels = (int)(nudValue.Value - 1);
        }

        private void simpleButtonPlayPause_Click(object sender, EventArgs e)//Кнопка печати
        {
            // Stopped starts a new batch with the full count, and Printing asks the worker to
            // pause. Stopping and Aborting resume with the labels still remaining.
            switch (m_state)
            {
                case CurrentState.Stopped:
                    m_needToPrintLabels = m_requiredLabels;
                    m_state = CurrentState.Printing;
                    break;
                case CurrentState.Printing:
                    m_state = CurrentState.Stopping;
                    break;
                case CurrentState.Aborting:
                case CurrentState.Stopping:
                    // The paused run ends after its label in progress before printing resumes, so
                    // it does not see Printing again; its Invoke calls are served while it ends.
                    while (m_printingThread != null && !m_printingThread.Join(10))
                        Application.DoEvents();
                    m_state = CurrentState.Printing;
                    break;
            }

            UpdateLabels();

            // The thread's loop condition reads m_state, so the state must already be Printing
            // when the thread starts.
            if (m_state == CurrentState.Printing)
            {
                // Keeps at most one printing thread alive at a time.
                m_printingThread?.Join();

                try
                {
                    // Parameters are captured on the UI thread, including any copies prompt. The
                    // dialog therefore does not run on the printing thread, and later changes to
                    // copies or batch size do not reach a running batch.
                    var parameters = MakePrintingThreadParameters();

                    m_printingThread = new Thread(() =>
                    {
                        PrintingThread(parameters);
                    });
                    m_printingThread.Start();
                    m_printingThread.Name = @"Batch Printing";
                }
                catch (ConstraintException ex)
                {
                    // A missing product, product type or template leaves the state Aborting, so
                    // the button offers resume and no thread is started.
                    Logger.Error(ex);
                    m_state = CurrentState.Aborting;
                    UpdateLabels();
                    MessageBox.Show(ex.Message, string.Empty, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }


        private PrintingThreadParameters MakePrintingThreadParameters()
        {
            // When the prompt is enabled, a cancelled prompt gives 1 copy and any value below 1 is
            // raised to 1. The choice is kept as the default for the next prompt. Example:
            // entering 0 prints one copy per label.
            if (Settings.Instance.AskNumberOfCopies)
            {
                var input = new XtraInputBoxArgs
                {
                    Prompt = @"Число копий этикетки: ",
                    Editor = new SpinEdit(),
                    DefaultResponse = m_currentNumberOfCopies
                };

                object result = XtraInputBox.Show(input);

                decimal val = result != null ? (decimal)result : 1;
                if (val < 1)
                {
                    val = 1;
                }

                m_currentNumberOfCopies = (int)val;
            }

            // Only the portion template is resolved here. GetLabel throws ConstraintException when
            // the template cannot be found, and the caller catches it.
            LabelTemplate labelTemplate = GetLabel("portion");
            var parameters = new PrintingThreadParameters
            {
                LabelTemplate = labelTemplate,
                NumberOfCopies = m_currentNumberOfCopies,
                RequiredLabels = m_needToPrintLabels,
            };
            return parameters;
        }

        private void PrintingThread(PrintingThreadParameters parameters)
        {
            Registrator.RegistrationItem registrationItem = null;
            // Runs until the batch's own count reaches zero or the UI leaves Printing; a pause
            // therefore takes effect only between labels.
            while (parameters.RequiredLabels > 0 && m_state == CurrentState.Printing)
            {
                try
                {
                    m_resolver.SetWeight(decimal.Zero);
                    // A box or pallet close sets its own container, so the portion tara is set
                    // before each portion label, as Single mode does.
                    m_project.SelectedTara = m_project.SelectedPortionTara ??
                                             m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerPortion"]);
                    // The portion is registered with zero weight before printing, so that a failed
                    // print can cancel this registration in the catch blocks below.
                    registrationItem = m_registrator.RegisterPortion(decimal.Zero);
                    m_printer.Print(parameters.LabelTemplate, parameters.NumberOfCopies);
                    parameters.RequiredLabels--;
                    m_journal.AddRecord(JournalRecordStatus.Printed);
                    m_stateSaver?.SaveState();

                    // The shared remaining count falls together with the batch's own count. It
                    // survives a pause, so a resumed batch starts from it.
                    m_needToPrintLabels--;

                    UpdateLabels();

                    if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPortionCountField"))
                    {
                        // An empty cell counts as no limit.
                        decimal maxPortionsCount = m_project.SelectedProduct["SPPortionCountField"] as int? ?? 0;
                        // Example: a limit of 10 closes the box once the registrator holds 10
                        // portions. The close runs on this thread without skipping its dialog, so
                        // it still asks unless fast box closing is set.
                        if (maxPortionsCount > decimal.Zero && m_registrator.PortionCount >= maxPortionsCount)
                        {
                            Logger.Info($"calling {nameof(CloseBoxCommand)} because PortionsCount ({m_registrator.PortionCount}) has reached MaxPortionsCount ({maxPortionsCount})");
                            CloseBoxCommand(false);
                        }
                    }
                }
                catch (PrintException e)
                {
                    // Each failure cancels the latest registration, logs the error and sets
                    // Aborting, which ends the loop; the message box is shown from this thread.
                    m_registrator.Cancel(registrationItem);
                    Logger.Error(e);
                    m_state = CurrentState.Aborting;
                    UpdateLabels();
                    MessageBox.Show($@"Ошибка печати!
Код ошибки {e.PrintState}", string.Empty, MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
                catch (ConstraintException e)
                {
                    m_registrator.Cancel(registrationItem);
                    Logger.Error(e);
                    m_state = CurrentState.Aborting;
                    UpdateLabels();
                    MessageBox.Show(e.Message, string.Empty, MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
                catch (Exception e)
                {
                    m_registrator.Cancel(registrationItem);
                    Logger.Error(e);
                    m_state = CurrentState.Aborting;
                    UpdateLabels();
                    MessageBox.Show(e.Message, string.Empty, MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }

            // Only a finished batch returns to Stopped. After a pause or a failure the state set
            // elsewhere stays, so the button keeps offering resume.
            if (parameters.RequiredLabels == 0)
            {
                m_state = CurrentState.Stopped;
                UpdateLabels();
            }
        }

        /// <summary>
        /// Закрыть ящик
        /// </summary>
        private void CloseBoxCommand(bool skipDialog)
        {
            // Refuses when boxes are turned off for the project or when no portion has been
            // registered since the last close.
            if (!m_project.ProjectSettings.BoxEnabled)
            {
                Logger.Warning("the command was aborted due to Project Settings");
                return;
            }

            if (m_registrator.PortionCount == decimal.Zero)
            {
                Logger.Warning("the command was aborted because a box is empty");
                MessageBox.Show(@"Ящик пуст!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            // The question is skipped when the caller asks for that or when fast box closing is
            // set; any answer but Yes cancels the close.
            if (!skipDialog && !Settings.Instance.FastBoxClosing && MessageBox.Show(@"Закрыть ящик?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
            {
                return;
            }

            // The box container is chosen like the portion one: the selected box tara first, else
            // the product's IdContainerBox row.
            m_project.SelectedTara = m_project.SelectedBoxTara ??
                                     m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerBox"]);
            // The registration is opened before printing and cancelled if the box label fails. It
            // is committed only after the journal records the printed box, and the counters are
            // saved after the commit.
            Registrator.RegistrationItem registrationItem = m_registrator.BeginCloseBox();

            if (!PrintSafe("box", m_project.ProjectSettings.BoxRepeats))
            {
                m_registrator.Cancel(registrationItem);
                return;
            }

            m_journal.AddRecord(JournalRecordStatus.BoxPrinted);
            m_registrator.CommitCloseBox(registrationItem);
            m_stateSaver?.SaveState();

            // After each box close, the editable portion and box variables are asked for again.
            UpdatePortionVariables();
            UpdateBoxVariables();
            UpdateLabels();

            // A pallet closes automatically when containers are enabled and the box count equals
            // the product's SPBoxCountField cell, and the caller's skipDialog is passed on. An
            // empty cell gives null and never matches. Example: a cell of 4 closes the pallet when
            // the box count is 4.
            if (m_project.ProjectSettings.ContainerEnabled && m_project.DataSet.Tables["Products"].Columns.Contains("SPBoxCountField") && m_registrator.BoxCount == m_project.SelectedProduct["SPBoxCountField"] as int?)
            {
                ClosePalletCommand(skipDialog);
            }
        }

        /// <summary>
        /// Закрыть палету
        /// </summary>
        private void ClosePalletCommand(bool skipDialog)
        {
            if (!m_project.ProjectSettings.ContainerEnabled)
            {
                Logger.Warning("the command was aborted due to Project Settings");
                return;
            }

            // A pallet can be closed only when the open box is empty and at least one box has been
            // closed.
            if (m_registrator.PortionCount != decimal.Zero)
            {
                Logger.Warning("the command was aborted because a box is not empty");
                MessageBox.Show(@"Сначала закройте ящик!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            if (m_registrator.BoxCount == decimal.Zero)
            {
                Logger.Warning("the command was aborted because a pallet is empty");
                MessageBox.Show(@"Палета пуста!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            if (!skipDialog && !Settings.Instance.FastPalletClosing && MessageBox.Show(@"Закрыть палету?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
            {
                Logger.Warning("the command was aborted due to user selection");
                return;
            }

            // Pallet container: the selected container tara first, else the product's
            // IdContainerPallet row.
            m_project.SelectedTara = m_project.SelectedContainerTara ??
                                     m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerPallet"]);

            // Follows the same order as a box close: begin, print, journal, commit. A failed print
            // cancels the registration.
            Registrator.RegistrationItem registrationItem = m_registrator.BeginClosePallet();
            if (!PrintSafe("container", m_project.ProjectSettings.ContainerRepeats))
            {
                m_registrator.Cancel(registrationItem);
                Logger.Warning("the command was aborted due printing error");
                return;
            }

            m_journal.AddRecord(JournalRecordStatus.ContainterPrinted);
            m_registrator.CommitCloseContainter(registrationItem);
            m_stateSaver?.SaveState();

            // After a pallet close, editable portion, box and container variables are all asked
            // for again, in that order.
            UpdatePortionVariables();
            UpdateBoxVariables();
            UpdateContainterVariables();
            UpdateLabels();
        }

        #region [Переменные]
        private void UpdatePortionVariables()
        {
            //Вывод на экран переменных, изменяемых в каждой этикетке
            var portionVariables = m_project.PortionVariables.Where(x => x.Scope == VariableScope.Editable).ToList();
            // The dialog is modal, so the caller waits until it closes; with no editable portion
            // variables nothing is shown.
            if (portionVariables.Any())
            {
                using (var form = new VariablesEditForm(portionVariables))
                {

                    form.ShowDialog();
                }
            }
        }

        private void UpdateBoxVariables()
        {
            //Вывод на экран переменных, изменяемых в каждой этикетке
            var boxVariables = m_project.BoxVariables.Where(x => x.Scope == VariableScope.Editable).ToList();
            // Same pattern for box variables; nothing is shown when none are editable.
            if (boxVariables.Any())
            {
                using (var form = new VariablesEditForm(boxVariables))
                {

                    form.ShowDialog();
                }
            }
        }

        private void UpdateContainterVariables()
        {
            //Вывод на экран переменных, изменяемых в каждой этикетке
            var containerVariables = m_project.ContainterVariables.Where(x => x.Scope == VariableScope.Editable).ToList();
            // Same pattern for container variables.
            if (containerVariables.Any())
            {
                using (var form = new VariablesEditForm(containerVariables))
                {

                    form.ShowDialog();
                }
            }
        }

        #endregion

        #region [Печать]

        private bool PrintSafe(string labelTemplateType, int repeats)
        {
            // Returns true only when the template is found and the printer returns without an
            // exception. Every failure is logged and shown, never thrown, so callers only need to
            // cancel their registration on false.
            bool success = false;
            try
            {
                LabelTemplate labelTemplate = GetLabel(labelTemplateType);
                m_printer.Print(labelTemplate, repeats);
                success = true;
            }
            catch (PrintException e)
            {
                Logger.Error(e);
                MessageBox.Show($@"Ошибка печати!
Код ошибки {e.PrintState}", string.Empty, MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            catch (ConstraintException e)
            {
                Logger.Error(e);
                MessageBox.Show(e.Message, string.Empty, MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                MessageBox.Show(e.Message, string.Empty, MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }

            return success;
        }

        private LabelTemplate GetLabel(string labelPostfix)
        {
            // Template names join the product type Id and a postfix. Example: product type Id 3
            // with "box" looks for "3_box". Each missing link throws ConstraintException with its
            // own message.
            if (m_project.SelectedProduct == null)
            {
                throw new ConstraintException(@"Номенклатура не выбрана!");
            }

            // The type is matched with Equals on the boxed cells, so both Id columns must hold the
            // same type.
            DataRow productType = m_project.DataSet.Tables["ProductTypes"].Rows.OfType<DataRow>()
                .FirstOrDefault(r => r["Id"].Equals(m_project.SelectedProduct["IdProductType"]));
            if (productType == null)
            {
                throw new ConstraintException(@"Не указан тип номенклатуры!");
            }

            string labelName = $"{productType["Id"]}_{labelPostfix}";
            LabelTemplate label = m_project.Labels.FirstOrDefault(lbl => lbl.Name == labelName);
            if (label == null)
            {
                throw new ConstraintException(@"Не найден макет этикетки!");
            }

            return label;
        }
        #endregion

        private void simpleButton2_Click(object sender, EventArgs e) //Следующая номенклатура
        {
            // From no selection, index -1, this moves to the first item; at the last item it does
            // nothing. A change raises cbProducts_SelectedIndexChanged, which switches the
            // product.
            int currentIndex = cbProducts.SelectedIndex;
            currentIndex++;
            if (currentIndex <= (cbProducts.Items.Count - 1))
            {
                cbProducts.SelectedIndex = currentIndex;
            }
        }

        private void simpleButton3_Click(object sender, EventArgs e) //Предыдущая номенклатура
        {
            // Stops at the first item; with no selection it also stays put.
            int currentIndex = cbProducts.SelectedIndex;
            currentIndex--;
            if (currentIndex >= 0)
            {
                cbProducts.SelectedIndex = currentIndex;
            }
        }

        private void bttnOperatorRight_Click(object sender, EventArgs e) //Следующий оператор
        {
            // Same bounded step for operators; a change raises cbOperators_SelectedIndexChanged.
            int currentIndex = cbOperators.SelectedIndex;
            currentIndex++;
            if (currentIndex <= (cbOperators.Items.Count - 1))
            {
                cbOperators.SelectedIndex = currentIndex;
            }
        }

        private void simpleButton1_Click(object sender, EventArgs e) //Предыдущий оператор
        {
            int currentIndex = cbOperators.SelectedIndex;
            currentIndex--;
            if (currentIndex >= 0)
            {
                cbOperators.SelectedIndex = currentIndex;
            }

        }

        private void sbttnWorkTimeSettings_Click(object sender, EventArgs e)//Кнопка настроек смены
        {
            // Declining, which is the default button, leaves everything untouched.
            if (MessageBox.Show(@"При изменении параметров маркировка будет сброшена. Продолжить?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            // A running batch is paused before the dialog opens. The labels are refreshed only
            // when the settings change; otherwise the state stays Stopping.
            if (m_state == CurrentState.Printing)
            {
                m_state = CurrentState.Stopping;
            }

            using (var workTimeSettings = new WorkTimeSettingsForm(m_project, m_stateSaver))
            {
                workTimeSettings.ShowDialog();
                // Updated settings end the batch: the state goes to Stopped, the remaining count
                // resets to the full batch and the counters are saved.
                if (workTimeSettings.IsUpdated)
                {
                    m_state = CurrentState.Stopped;
                    m_needToPrintLabels = m_requiredLabels;
                    m_stateSaver?.SaveState();
                    UpdateLabels();
                }
            }
        }

        private void cbOperators_SelectedIndexChanged(object sender, EventArgs e)//Селекция оператора
        {
            // A change without a selected item is ignored.
            if (cbOperators.SelectedItem == null)
            {
                return;
            }

            // The operator row is stored on the project and its editable variables are asked for;
            // then the state is saved with the new operator.
            m_project.SelectedOperator = ((CommonItemComboBoxItem)cbOperators.SelectedItem).DataRow;
            UpdateOperatorVariables();
            m_stateSaver?.SaveState();
        }

        private void UpdateOperatorVariables()
        {
            //Вывод на экран переменных, изменяемых в каждой этикетке
            var operatorVariables = m_project.OperatorVariables.Where(x => x.Scope == VariableScope.Editable).ToList();
            if (operatorVariables.Any())
            {
                using (var form = new VariablesEditForm(operatorVariables))
                {

                    form.ShowDialog();
                }
            }
        }

        private void cbProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Assumes an item is selected; clearing the selection would fail on a null cast. The
            // product is switched as a scanned one is, with its container and copy count.
            TrySetCurrentProduct(((CommonItemComboBoxItem)cbProducts.SelectedItem).DataRow);
        }

        private void nudValue_ValueChanged(object sender, EventArgs e)
        {
            // Both counters follow the spinner, so editing it during a pause also resets the
            // labels left for the resume.
            m_needToPrintLabels = m_requiredLabels = (int)nudValue.Value;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls, applies layout and text from the resources, and attaches the
        /// click, selection and value handlers. nudValue is limited to the range 1 to 9999 and
        /// starts at 1.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupModeControl));
            panel1 = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            lblDemo = new System.Windows.Forms.Label();
            groupBox3 = new System.Windows.Forms.GroupBox();
            simpleButtonPlayPause = new DevExpress.XtraEditors.SimpleButton();
            label8 = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            sbttnWorkTimeSettings = new DevExpress.XtraEditors.SimpleButton();
            tbProjectName = new System.Windows.Forms.TextBox();
            groupBox1 = new System.Windows.Forms.GroupBox();
            label4 = new System.Windows.Forms.Label();
            simpleButton4 = new DevExpress.XtraEditors.SimpleButton();
            simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            nudValue = new System.Windows.Forms.NumericUpDown();
            simpleButton5 = new DevExpress.XtraEditors.SimpleButton();
            simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            bttnOperatorRight = new DevExpress.XtraEditors.SimpleButton();
            cbOperators = new System.Windows.Forms.ComboBox();
            cbProducts = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            panel1.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudValue).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(label1);
            panel1.Controls.Add(lblDemo);
            panel1.Controls.Add(groupBox3);
            panel1.Controls.Add(tbProjectName);
            panel1.Controls.Add(groupBox1);
            panel1.Name = "panel1";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // lblDemo
            // 
            resources.ApplyResources(lblDemo, "lblDemo");
            lblDemo.ForeColor = System.Drawing.Color.Red;
            lblDemo.Name = "lblDemo";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(simpleButtonPlayPause);
            groupBox3.Controls.Add(label8);
            groupBox3.Controls.Add(label7);
            groupBox3.Controls.Add(label6);
            groupBox3.Controls.Add(label5);
            groupBox3.Controls.Add(sbttnWorkTimeSettings);
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // 
            // simpleButtonPlayPause
            // 
            simpleButtonPlayPause.Appearance.Font = (System.Drawing.Font)resources.GetObject("simpleButtonPlayPause.Appearance.Font");
            simpleButtonPlayPause.Appearance.Options.UseFont = true;
            simpleButtonPlayPause.ImageOptions.Image = Resources.play_32x32;
            simpleButtonPlayPause.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.TopCenter;
            resources.ApplyResources(simpleButtonPlayPause, "simpleButtonPlayPause");
            simpleButtonPlayPause.Name = "simpleButtonPlayPause";
            simpleButtonPlayPause.Click += new System.EventHandler(simpleButtonPlayPause_Click);
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // sbttnWorkTimeSettings
            // 
            sbttnWorkTimeSettings.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.RightCenter;
            sbttnWorkTimeSettings.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("sbttnWorkTimeSettings.ImageOptions.SvgImage");
            sbttnWorkTimeSettings.ImageOptions.SvgImageSize = new System.Drawing.Size(64, 64);
            resources.ApplyResources(sbttnWorkTimeSettings, "sbttnWorkTimeSettings");
            sbttnWorkTimeSettings.Name = "sbttnWorkTimeSettings";
            sbttnWorkTimeSettings.Click += new System.EventHandler(sbttnWorkTimeSettings_Click);
            // 
            // tbProjectName
            // 
            tbProjectName.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(tbProjectName, "tbProjectName");
            tbProjectName.ForeColor = System.Drawing.Color.Green;
            tbProjectName.Name = "tbProjectName";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(simpleButton4);
            groupBox1.Controls.Add(simpleButton3);
            groupBox1.Controls.Add(nudValue);
            groupBox1.Controls.Add(simpleButton5);
            groupBox1.Controls.Add(simpleButton2);
            groupBox1.Controls.Add(simpleButton1);
            groupBox1.Controls.Add(bttnOperatorRight);
            groupBox1.Controls.Add(cbOperators);
            groupBox1.Controls.Add(cbProducts);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label2);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // simpleButton4
            // 
            simpleButton4.ImageOptions.Image = Resources.right;
            simpleButton4.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            simpleButton4.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton4.ImageOptions.SvgImage");
            simpleButton4.ImageOptions.SvgImageSize = new System.Drawing.Size(24, 24);
            resources.ApplyResources(simpleButton4, "simpleButton4");
            simpleButton4.Name = "simpleButton4";
            simpleButton4.Click += new System.EventHandler(simpleButton4_Click);
            // 
            // simpleButton3
            // 
            simpleButton3.ImageOptions.Image = Resources.right;
            simpleButton3.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            simpleButton3.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton3.ImageOptions.SvgImage");
            simpleButton3.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(simpleButton3, "simpleButton3");
            simpleButton3.Name = "simpleButton3";
            simpleButton3.Click += new System.EventHandler(simpleButton3_Click);
            // 
            // nudValue
            // 
            resources.ApplyResources(nudValue, "nudValue");
            nudValue.BackColor = System.Drawing.SystemColors.Window;
            nudValue.ForeColor = System.Drawing.SystemColors.ControlText;
            nudValue.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            nudValue.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            nudValue.Name = "nudValue";
            nudValue.Value = new decimal(new int[] { 1, 0, 0, 0 });
            nudValue.ValueChanged += new System.EventHandler(nudValue_ValueChanged);
            // 
            // simpleButton5
            // 
            simpleButton5.ImageOptions.Image = Resources.right;
            simpleButton5.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            simpleButton5.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton5.ImageOptions.SvgImage");
            simpleButton5.ImageOptions.SvgImageSize = new System.Drawing.Size(24, 24);
            resources.ApplyResources(simpleButton5, "simpleButton5");
            simpleButton5.Name = "simpleButton5";
            simpleButton5.Click += new System.EventHandler(simpleButton5_Click);
            // 
            // simpleButton2
            // 
            simpleButton2.ImageOptions.Image = Resources.right;
            simpleButton2.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            simpleButton2.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton2.ImageOptions.SvgImage");
            simpleButton2.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(simpleButton2, "simpleButton2");
            simpleButton2.Name = "simpleButton2";
            simpleButton2.Click += new System.EventHandler(simpleButton2_Click);
            // 
            // simpleButton1
            // 
            simpleButton1.ImageOptions.Image = Resources.right;
            simpleButton1.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            simpleButton1.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton1.ImageOptions.SvgImage");
            simpleButton1.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(simpleButton1, "simpleButton1");
            simpleButton1.Name = "simpleButton1";
            simpleButton1.Click += new System.EventHandler(simpleButton1_Click);
            // 
            // bttnOperatorRight
            // 
            bttnOperatorRight.ImageOptions.Image = Resources.right;
            bttnOperatorRight.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            bttnOperatorRight.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("bttnOperatorRight.ImageOptions.SvgImage");
            bttnOperatorRight.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(bttnOperatorRight, "bttnOperatorRight");
            bttnOperatorRight.Name = "bttnOperatorRight";
            bttnOperatorRight.Click += new System.EventHandler(bttnOperatorRight_Click);
            // 
            // cbOperators
            // 
            cbOperators.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            cbOperators.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            cbOperators.BackColor = System.Drawing.SystemColors.Window;
            cbOperators.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(cbOperators, "cbOperators");
            cbOperators.ForeColor = System.Drawing.SystemColors.ControlText;
            cbOperators.FormattingEnabled = true;
            cbOperators.Name = "cbOperators";
            cbOperators.SelectedIndexChanged += new System.EventHandler(cbOperators_SelectedIndexChanged);
            // 
            // cbProducts
            // 
            cbProducts.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            cbProducts.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            cbProducts.BackColor = System.Drawing.SystemColors.Window;
            cbProducts.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(cbProducts, "cbProducts");
            cbProducts.ForeColor = System.Drawing.SystemColors.ControlText;
            cbProducts.FormattingEnabled = true;
            cbProducts.Name = "cbProducts";
            cbProducts.SelectedIndexChanged += new System.EventHandler(cbProducts_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // GroupModeControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel1);
            Name = "GroupModeControl";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudValue).EndInit();
            ResumeLayout(false);
        }
    }//Class
}//namespace
