/*
 * Runs one packing station: it loads the current project, turns scale weights and scanner barcodes
 * into registered portions, and closes boxes and pallets, printing a label for each. Initialize
 * must run first. It extracts and loads the project, decides demo mode, and builds the journal,
 * state saver, resolver, registrator and weight processor, then NextInit binds the combo boxes and
 * wires the printer, scanner and scale receiver. Deinitialize detaches these again. Every
 * registration follows the same order: pick the tara, begin it in the registrator, print through
 * PrintSafe, undo it with Cancel if printing fails, and otherwise write a journal record, save
 * state, ask for manual variables and redraw the counters. Portions come from the Print button,
 * the weight processor's Print event, a product barcode when printing on scan, or a barcode that
 * carries both a product code and a weight.
 */
using BSCOMScanner;
using BSLabelPrinter;
using BSLogs;
using RendaTec;
using Common;
using Common.Formula;
using Common.Label;
using Common.WeightProcessors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Microsoft.Win32;
using SimplePackingDesktop.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Utils = Common.Utils;

namespace SimplePackingDesktop.Controls
{
    /// <summary>
    /// The host drives it through the BaseControl overrides Initialize and Deinitialize. No command
    /// can run before Initialize, because the command buttons start disabled and the scanner is
    /// created only in NextInit.
    /// </summary>
    public class SingleModeControl : BaseControl
    {
        #region Constants

        /// <summary>
        /// The four command barcodes are matched in Scanner_OnReadBarcode before any operator,
        /// product or tara lookup, so an identifier equal to one of these strings is always taken
        /// as the command.
        /// </summary>
        private const string CLOSE_BOX_CMD = "CMD000001";

        private const string CLOSE_CONTAINER_CMD = "CMD000002";

        private const string REPEAT_LAST_LABEL_CMD = "CMD000003";

        private const string CANCEL_LAST_LABEL_CMD = "CMD000004";

        #endregion
        #region Private Fields

        /// <summary>
        /// Reset and set in Initialize before the project loads. It is then passed to the Printer
        /// in NextInit and also turns the project name red and shows lblDemo.
        /// </summary>
        private bool m_isDemoMode = false;
        private decimal m_maxPalletWeight = decimal.MaxValue;
        /// <summary>
        /// One receiver lives as long as the control. Across Initialize/Deinitialize cycles only
        /// its WeightChanged handler, ScaleId and ScalePort change.
        /// </summary>
        private readonly ScaleWeightReceiver ScaleWeightReceiver = new ScaleWeightReceiver();
        /// <summary>
        /// Null until Initialize loads it. The command methods use it without null checks and rely
        /// on the buttons and scanner existing only after a successful load. Its selected product,
        /// operator and taras are shared state read by labels and registrations.
        /// </summary>
        private Project m_project;
        private Journal m_journal;
        /// <summary>
        /// Built after the journal from the journal file name in Settings, and disposed in
        /// Deinitialize.
        /// </summary>
        private JournalWriter m_journalWriter;
        /// <summary>
        /// Registered with Functions as the field, variable, weight and CRPT resolver.
        /// RegisterPortionCommand stores each portion weight in it before printing.
        /// </summary>
        private Resolver m_resolver;
        /// <summary>
        /// Holds the running portion count, box weight and box count. Each operation is begun, then
        /// either committed or undone with Cancel.
        /// </summary>
        private Registrator m_registrator;
        /// <summary>
        /// Created only when Settings.IsUseScanner is set. Otherwise it stays null and no barcode
        /// commands arrive.
        /// </summary>
        private BSCOMScanner.BSCOMScanner scanner;
        /// <summary>
        /// Chosen in Initialize. Every non-null scale weight is fed to it on the UI thread, and its
        /// current Weight is what the Print button registers.
        /// </summary>
        private IWeightProcessor m_weightProcessor;
        /// <summary>
        /// Rebuilt in NextInit for each loaded project. RepeatCommand reprints through its
        /// RepeatLast.
        /// </summary>
        private Printer m_printer;
        /// <summary>
        /// Null unless Settings.SaveCounters is on, which is why every use goes through ?. .
        /// </summary>
        private StateSaver m_stateSaver;
        /// <summary>
        /// Copied from Settings in Initialize. When true, the processor's Print event registers
        /// portions on its own.
        /// </summary>
        private bool m_printByStable = false;
        /// <summary>
        /// When true, scanning a product identifier also registers a portion at once.
        /// </summary>
        private bool m_printOnScanner = false;
        /// <summary>
        /// Reentrancy guard for OnWeightProcessor_Print. It is true only while a
        /// processor-triggered registration is running.
        /// </summary>
        private bool m_isPrintingDueWeightProcessor = false;

        #endregion

        #region Properties
        /// <summary>
        /// Updated on every WeightChanged, including to null when the scale reports no weight,
        /// before the label update is marshalled to the UI thread.
        /// </summary>
        public RendaTec.WeightInfo LastKnownWeightInfo { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Only builds the designer controls. Project, devices and buttons become usable after
        /// Initialize.
        /// </summary>
        public SingleModeControl()
        {
            InitializeComponent();
        }

        #endregion

        #region P:BaseControl Methods

        /// <summary>
        /// Undoes what Initialize and NextInit attached: scale and processor handlers, the journal
        /// writer and the scanner. The project, printer and state saver fields are left as they
        /// are.
        /// </summary>
        public override void Deinitialize()
        {
            ScaleWeightReceiver.WeightChanged -= ScaleWeightReceiver_WeightChanged;
            // The handler is removed first so no further weights reach the label or the weight
            // processor. Stopping the receiver is only queued on the UI thread, so it runs after
            // this method returns. Its scale id is dropped, so the next NextInit starts it again.
            this.BeginInvoke(new Action(() =>
            {
                ScaleWeightReceiver.Stop();
                ScaleWeightReceiver.ScaleId = null;
            }));

            // The Print handler is removed even when m_printByStable was false. Removing a handler
            // that was never added does nothing in C#.
            if (m_weightProcessor != null) m_weightProcessor.Print -= OnWeightProcessor_Print;
            m_weightProcessor = null;
            m_registrator = null;
            m_resolver = null;

            // The writer may not exist if Initialize returned early, hence ?. .
            m_journalWriter?.Dispose();

            if (scanner != null)
            {
                scanner.OnReadBarcode -= Scanner_OnReadBarcode;
                scanner.Dispose();
                Logger.Trace("Scanner stop");
            }
            // Clears the label preview history so a new project starts with an empty slider.
            imageSlider1?.Images.Clear();
        }

        /// <summary>
        /// Sets up in order: disable commands, extract the project, check the license, load the
        /// project and its helpers, choose the weight processor, select a default product, then
        /// NextInit. Any early return leaves every command button disabled.
        /// </summary>
        public override void Initialize()
        {
            // NextInit is the only place that enables these again, so a failed or aborted
            // Initialize leaves no command reachable.
            bttnPrint.Enabled = false;
            bttnRepeat.Enabled = false;
            bttnCancel.Enabled = false;
            bttnBoxClose.Enabled = false;
            bttnContainerClose.Enabled = false;
            lblDemo.Visible = false;
            cbOperators.Enabled = false;

            // An empty path or a missing file ends setup quietly, with no message shown.
            if (string.IsNullOrWhiteSpace(Settings.Instance.CurrentProject) || !File.Exists(Settings.Instance.CurrentProject)) return;

            try
            {
                // Extraction errors are logged and shown, and they abort setup before any project
                // state is created.
                var x = new Extractor(Settings.Instance.CurrentProject);
                x.Extract();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(this, ex.Message, "Маркировка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            bool isLicenseExists = false;
            try
            {
                // If the license check itself throws, the error is only logged and the control
                // goes on as if no license were found.
                isLicenseExists = Extractor.CheckLicense();
            }
            catch (Exception ex)
            {
                Logger.Error("Не могу проверить лицензию!", ex);
            }
            // Decided anew each time, so a licensed project after a demo one is not left in demo
            // mode.
            m_isDemoMode = false;
            if (!isLicenseExists)
            {
                if (MessageBox.Show(this, "Лицензия не найдена! Продолжить в демо-режиме?"
                    , "Маркировка", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                // Demo mode is decided before the project loads because NextInit passes it to the
                // Printer as isDemoMode.
                m_isDemoMode = true;
            }
            // Green means licensed, red means demo. The designer default is green.
            tbProjectName.ForeColor = (m_isDemoMode ? Color.Red : Color.Green);
            lblDemo.Visible = m_isDemoMode;

            try
            {
                m_project = ProjectLoader.LoadProject();
                m_journal = new Journal(m_project);
                m_journalWriter = new JournalWriter(Settings.Instance.MagazinFileName, m_journal);

                string stateFileName = Path.Combine(Utils.SPDDir, "state.xml");
                // LoadState runs before the resolver and registrator are created, and only when
                // counter saving is enabled.
                m_stateSaver = (Settings.Instance.SaveCounters ? new StateSaver(m_project, stateFileName) : null);
                m_stateSaver?.LoadState();

                m_resolver = new Resolver(m_project);

                // These are static hooks for formula evaluation, so the most recently initialized
                // control's resolver is the one used.
                Functions.SetFieldResolver(m_resolver);
                Functions.SetVariableResolver(m_resolver);
                Functions.SetWeightResolver(m_resolver);
                Functions.SetCRPTResolver(m_resolver);

                // Both flags are read once per Initialize. A settings change takes effect only at
                // the next Initialize.
                m_printByStable = Settings.Instance.PrintByStable;
                m_printOnScanner = Settings.Instance.PrintOnScanner;

                #region Weight Processor

                m_registrator = new Registrator(m_project);
                // The counters are drawn as soon as the registrator exists, before the processor
                // and default product are chosen.
                UpdateLabels();
                // When ScaleId parses as a GUID equal to either of the two named scale plugins'
                // GUIDs, the revision-based processor is used whatever WeightProcessor says. A
                // ScaleId that is not a GUID always falls through to the switch.
                if (
                    Guid.TryParse(Settings.Instance.ScaleId, out var scaleId)
                    && (
                    scaleId.Equals(RendaTec.ScalePlugins.MassaK_PTB.Scale.Guid)
                    || scaleId.Equals(RendaTec.ScalePlugins.CAS_PB.Scale.Guid)
                    )
                 )
                {
                    m_weightProcessor = new RevisionBasedWeightProcessor();
                }
                else
                {
                    // The two named processors and the default all take MinStableWeight. Any
                    // unlisted WeightProcessor value gets ZeroWeightRequiredProcessor.
                    switch (Settings.Instance.WeightProcessor)
                    {
                        case Settings.WeightProcessors.Bizerba:
                            m_weightProcessor = new BizerbaLikeWeightProcessor(
                                    Settings.Instance.MinStableWeight
                                );
                            break;

                        case Settings.WeightProcessors.LessThanMinimum:
                            m_weightProcessor = new LessThanMinimumWeightProcessor(
                                    Settings.Instance.MinStableWeight
                                );
                            break;

                        default:
                            m_weightProcessor = new ZeroWeightRequiredProcessor(
                                    Settings.Instance.MinStableWeight
                                );
                            break;
                    }
                }

                // Without PrintByStable the processor still receives weights, but portions are
                // then only registered by the button or the scanner.
                if (m_printByStable) m_weightProcessor.Print += OnWeightProcessor_Print;

                Logger.Trace($"{m_weightProcessor.GetType().Name} has been initialized");

                // The first row in table order becomes the selected product. If the Products table
                // is empty, SelectedProduct is left unchanged.
                DataRow defaultProduct = m_project.DataSet.Tables["Products"].AsEnumerable()
                    .FirstOrDefault();
                if (defaultProduct != null)
                {
                    m_project.SelectedProduct = defaultProduct;
                }

                #endregion

                // Called inside the try, so a failure while wiring the printer, combo boxes or
                // receiver is also logged and shown.
                NextInit();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(this, ex.Message, "Маркировка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// A Print raised while the previous processor-triggered registration is still running, for
        /// example while one of its dialogs is pumping messages, is logged and dropped instead of
        /// nesting a second registration.
        /// </summary>
        private void OnWeightProcessor_Print(object sender, WeightProcessorPrintEventArgs e)
        {
            if (!m_isPrintingDueWeightProcessor)
            {
                Logger.Info($"Weight processor has resistered weight {e.Weight.Weight}");
                m_isPrintingDueWeightProcessor = true;
            }
            else
            {
                Logger.Warning($"Weight processor has resistered weight {e.Weight.Weight}, " +
                    $"but the weight has been skipped because previous printing is not finished");
                return;
            }

            // A missing weight becomes 0, which then has to pass the minimum-weight check like any
            // other value.
            RegisterPortionCommand(e.Weight?.Weight ?? 0.0m);

            m_isPrintingDueWeightProcessor = false;
        }

        /// <summary>
        /// Registers one portion of the given gross weight and prints its label. The flow is range
        /// check, resolver weight, tara, registration, print, then on success journal, state,
        /// manual variables, counters and the optional auto-close of the box.
        /// </summary>
        private void RegisterPortionCommand(decimal portionGrossWeight)
        {
            // Runs before anything changes, so an out-of-range weight leaves the counters, journal
            // and printer untouched.
            if (!CheckForPoritionWeightInRange(portionGrossWeight))
            {
                Logger.Warning("the command was aborted because the weight doesn't fit in the range");
                return;
            }

            // The weight is set before GetLabel and Print run, so label formulas that ask the
            // weight resolver see this portion.
            m_resolver.SetWeight(portionGrossWeight);
            // A tara scanned for portions wins. Otherwise the container whose Id equals the
            // product's IdContainerPortion is used, or null when none matches.
            m_project.SelectedTara = m_project.SelectedPortionTara
                ?? m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x => (int)x["Id"]
                    == (int)m_project.SelectedProduct["IdContainerPortion"]);

            // The portion is counted before printing and removed again with Cancel if
            // PrintLabelOnPortionSafe fails, so the counters keep only portions whose label
            // printed.
            Registrator.RegistrationItem registrationItem = m_registrator.RegisterPortion(portionGrossWeight);

            if (!PrintLabelOnPortionSafe())
            {
                m_registrator.Cancel(registrationItem);
                Logger.Warning("the command was aborted due to printing error");
                return;
            }

            Logger.Trace($"registered item {registrationItem}");

            // Journal, state and prompts happen only after a successful print.
            // UpdatePortionVariables asks for the manual portion variables of the next portion.
            m_journal.AddRecord(JournalRecordStatus.Registrated);
            m_stateSaver?.SaveState();
            UpdatePortionVariables();
            UpdateLabels();

            // If the Products table has the weight-limit column, the count-limit column is never
            // consulted, even when the weight cell is empty.
            if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPortionWeightField"))
            {
                decimal maxBoxWeight = m_project.SelectedProduct["SPPortionWeightField"] as decimal? ?? 0.0m;
                // A limit of 0 or less, or an empty cell, disables auto-closing. For example, with
                // a 10.0 limit and portions of 3.5, the box closes after the third portion (10.5),
                // because the check is >= rather than ==.
                if (maxBoxWeight > 0.0m && m_registrator.BoxWeight >= maxBoxWeight)
                {
                    Logger.Info($"calling {nameof(CloseBoxCommand)} because BoxWeight ({m_registrator.BoxWeight})"
                        + $" has reached MaxBoxWeight ({maxBoxWeight})");
                    // false lets the confirmation dialog appear unless FastBoxClosing is on.
                    CloseBoxCommand(false);
                }
            }
            else if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPortionCountField"))
            {
                // The column is read as int, an empty cell as 0, and compared as decimal. A count
                // of 12 closes the box when the twelfth portion is registered.
                decimal portionCountMax = m_project.SelectedProduct["SPPortionCountField"] as int? ?? 0;
                if (portionCountMax > 0.0m && m_registrator.PortionCount >= portionCountMax)
                {
                    Logger.Info($"calling {nameof(CloseBoxCommand)} because PortionsCount ({m_registrator.PortionCount})"
                        + $" has reached MaxPortionsCount ({portionCountMax})");
                    CloseBoxCommand(false);
                }
            }
        }

        /// <summary>
        /// Closes the current box and prints its label. skipDialog is true for scanner commands and
        /// is passed on to a cascaded pallet close.
        /// </summary>
        private void CloseBoxCommand(bool skipDialog)
        {
            if (!m_project.ProjectSettings.BoxEnabled)
            {
                Logger.Warning("the command was aborted due to Project Settings");
                return;
            }
            // Rejects an empty box with a message before any dialog or tara change.
            if (m_registrator.PortionCount == 0.0m)
            {
                Logger.Warning("the command was aborted because a box is empty");
                MessageBox.Show("Ящик пуст!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (!skipDialog && !Settings.Instance.FastBoxClosing)
            {
                if (MessageBox.Show("Закрыть ящик?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
            }

            // Same choice as for portions, but with the box tara and the product's IdContainerBox.
            m_project.SelectedTara = m_project.SelectedBoxTara
                ?? m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x => (int)x["Id"]
                    == (int)m_project.SelectedProduct["IdContainerBox"]);

            // Closing happens in two phases. BeginCloseBox returns the item, PrintLabelOnBoxSafe
            // prints, and the item is either cancelled or committed after the journal record.
            Registrator.RegistrationItem registrationItem = m_registrator.BeginCloseBox();
            if (!PrintLabelOnBoxSafe())
            {
                m_registrator.Cancel(registrationItem);
                return;
            }
            // The Reset record is written before CommitCloseBox, while the close is still pending
            // in the registrator.
            m_journal.AddRecord(JournalRecordStatus.Reset);
            m_registrator.CommitCloseBox(registrationItem);
            m_stateSaver?.SaveState();
            // After a box closes, the manual portion and box variables are asked for again for the
            // next box.
            UpdatePortionVariables();
            UpdateBoxVariables();
            UpdateLabels();

            // Closes the pallet automatically when BoxCount equals the product's SPBoxCountField.
            // For example, with a cell of 8 the pallet closes right after the eighth box. An empty
            // cell reads as null and never matches.
            if (m_project.ProjectSettings.ContainerEnabled
                && m_project.DataSet.Tables["Products"].Columns.Contains("SPBoxCountField")
                && m_registrator.BoxCount == m_project.SelectedProduct["SPBoxCountField"] as int?)
            {
                // A box closed from a scan closes its pallet without a dialog too.
                ClosePalletCommand(skipDialog);
            }
        }

        /// <summary>
        /// Closes the current pallet. It requires containers to be enabled, the current box to hold
        /// no portions, and at least one closed box.
        /// </summary>
        private void ClosePalletCommand(bool skipDialog)
        {
            if (!m_project.ProjectSettings.ContainerEnabled)
            {
                Logger.Warning("the command was aborted due to Project Settings");
                return;
            }
            if (m_registrator.PortionCount != 0.0m)
            {
                Logger.Warning("the command was aborted because a box is not empty");
                MessageBox.Show("Сначала закройте ящик!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (m_registrator.BoxCount == 0.0m)
            {
                Logger.Warning("the command was aborted because a pallet is empty");
                MessageBox.Show("Палета пуста!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (!skipDialog && !Settings.Instance.FastPalletClosing)
            {
                if (MessageBox.Show("Закрыть палету?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    Logger.Warning("the command was aborted due to user selection");
                    return;
                }
            }

            // The pallet label uses the scanned container tara or the product's IdContainerPallet
            // container.
            m_project.SelectedTara = m_project.SelectedContainerTara
                ?? m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x => (int)x["Id"]
                    == (int)m_project.SelectedProduct["IdContainerPallet"]);


            // Same begin, print, commit-or-cancel sequence as CloseBoxCommand, recorded in the
            // journal as DeflateBox.
            Registrator.RegistrationItem registrationItem = m_registrator.BeginClosePallet();
            if (!PrintLabelOnPalletSafe())
            {
                m_registrator.Cancel(registrationItem);
                Logger.Warning("the command was aborted due printing error");
                return;
            }
            m_journal.AddRecord(JournalRecordStatus.DeflateBox);
            m_registrator.CommitCloseContainter(registrationItem);
            m_stateSaver?.SaveState();
            // All three manual variable scopes are asked for again, since a new pallet, box and
            // portion begin together.
            UpdatePortionVariables();
            UpdateBoxVariables();
            UpdateContainterVariables();
            UpdateLabels();
        }

        /// <summary>
        /// The three label helpers differ only in the template suffix and the repeat count they
        /// pass to PrintSafe.
        /// </summary>
        private bool PrintLabelOnPalletSafe()
        {
            return PrintSafe("container", m_project.ProjectSettings.ContainerRepeats);
        }

        private bool PrintLabelOnBoxSafe()
        {
            return PrintSafe("box", m_project.ProjectSettings.BoxRepeats);
        }

        /// <summary>
        /// A product's SPPrintCountField overrides the project's PortionRepeats when the cell is
        /// non-null and at least 0. For example, with PortionRepeats 2, a cell of 0 passes 0 and a
        /// cell of -1 keeps 2.
        /// </summary>
        private bool PrintLabelOnPortionSafe()
        {
            int portionRepeats = m_project.ProjectSettings.PortionRepeats;
            if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPrintCountField"))
            {
                var tmp = m_project.SelectedProduct["SPPrintCountField"];
                if (tmp != DBNull.Value && (int)tmp > -1)
                {
                    portionRepeats = (int)m_project.SelectedProduct["SPPrintCountField"];
                }
            }
            return PrintSafe("portion", portionRepeats);
        }

        /// <summary>
        /// Prints the product-type template for the given suffix. It returns true only if printing
        /// finished, and shows a message for any exception instead of throwing, so callers just
        /// cancel their pending registration.
        /// </summary>
        private bool PrintSafe(string labelTemplateType, int repeats)
        {
            bool isPrintSuccessful = false;
            try
            {
                LabelTemplate template = GetLabel(labelTemplateType);
                var bitmap = m_printer.Print(template, repeats);
                // The preview is added only when the checkbox is on and the printer returned an
                // image.
                if (bitmap != null && checkEdit1.Checked)
                {
                    // When 100 images are held, the whole history is cleared before adding, so the
                    // next print leaves exactly one image.
                    if (imageSlider1.Images.Count == 100)
                        imageSlider1.Images.Clear();

                    imageSlider1.Images.Add(bitmap);
                    imageSlider1.CurrentImageIndex = (imageSlider1.Images.Count - 1);
                }
                isPrintSuccessful = true;
            }
            catch (PrintException print)
            {
                Logger.Error(print);
                MessageBox.Show($"Ошибка печати!\r\nКод ошибки {print.PrintState}", string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (ConstraintException cons)
            {
                Logger.Error(cons);
                MessageBox.Show(cons.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            return isPrintSuccessful;
        }

        /// <summary>
        /// Checks the weight against the optional portion variables whose names are the minimum and
        /// maximum weight strings. A missing variable skips that bound, and the bounds are
        /// inclusive: with a minimum of 0.500, a weight of 0.500 passes and 0.499 is refused with a
        /// message.
        /// </summary>
        private bool CheckForPoritionWeightInRange(decimal portionWeight)
        {
            try
            {
                Variable minWeightVariable = m_project.PortionVariables.FirstOrDefault(x =>
                    x.Scope == VariableScope.Portion && x.Name == "Минимальный вес"
                );
                if (minWeightVariable != null)
                {
                    object varValue = minWeightVariable.Value;
                    // The unboxing cast requires the variable's value to be stored as a decimal.
                    if (portionWeight < (decimal)varValue)
                        throw new ConstraintException(
                            $"Вес {portionWeight:N3} меньше чем\r\n" +
                            $"минимально допустимый {minWeightVariable.Value:N3}"
                        );
                }

                Variable maxWeightVariable = m_project.PortionVariables.FirstOrDefault(x =>
                    x.Scope == VariableScope.Portion && x.Name == "Максимальный вес"
                );
                if (maxWeightVariable != null)
                {
                    object varValue = maxWeightVariable.Value;
                    if (portionWeight > (decimal)varValue)
                        throw new ConstraintException(
                            $"Вес {portionWeight:N3} больше чем\r\n" +
                            $"максимально допустимый {maxWeightVariable.Value:N3}"
                        );
                }

                return true;
            }
            catch (ConstraintException cons)
            {
                Logger.Error(cons);
                MessageBox.Show("Ошибка!\r\n" + cons.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }

        /// <summary>
        /// Second half of Initialize, run only after the project and its helpers exist. It enables
        /// commands, binds the lists, creates the printer, scanner and scale wiring, then asks for
        /// the manual variables.
        /// </summary>
        private void NextInit()
        {
            tbProjectName.Text = m_project.Name;

            bttnPrint.Enabled = true;
            bttnRepeat.Enabled = true;
            bttnCancel.Enabled = true;
            // The box and pallet close buttons stay disabled when the project turns those levels
            // off.
            if (m_project.ProjectSettings.BoxEnabled) bttnBoxClose.Enabled = true;
            if (m_project.ProjectSettings.ContainerEnabled) bttnContainerClose.Enabled = true;

            // Products are shown sorted by name. Every Products row must have an int Id and a
            // string Name or the cast fails and Initialize reports the error.
            m_products = m_project.DataSet.Tables["Products"].Rows.OfType<DataRow>()
                .Select(x => new CommonItemComboBoxItem() { Id = (int)x["Id"], Name = (string)x["Name"], DataRow = x })
                .OrderBy(x => x.Name)
                .ToArray();
            cbProducts.DataSource = m_products;

            // Operators are bound in table order and only when enabled and present. Otherwise
            // cbOperators keeps the disabled state Initialize gave it.
            if (m_project.ProjectSettings.OperatorEnabled && m_project.DataSet.Tables["Operators"].Rows.Count > 0)
            {
                m_operators = m_project.DataSet.Tables["Operators"].Rows.OfType<DataRow>()
                    .Select(x => new CommonItemComboBoxItem() { Id = (int)x["Id"], Name = (string)x["Name"], DataRow = x })
                    .ToArray();
                cbOperators.Enabled = true;
                cbOperators.DataSource = m_operators;
            }

            // Demo mode prints barcodes as text.
            m_printer = new Printer(m_project, isDemoMode: m_isDemoMode);

            #region Init Scanner

            try
            {
                // The port comes from the current user's registry. GetValue returns COM0 when the
                // key exists but has no such value, and null when the key itself is missing.
                string port = (string)Registry.GetValue("HKEY_CURRENT_USER\\BRALEZA\\SPD", "CurrentBSScannerSerialPort", "COM0");

                if (Settings.Instance.IsUseScanner)
                {
                    scanner = new BSCOMScanner.BSCOMScanner(port);
                    scanner.OnReadBarcode += Scanner_OnReadBarcode;
                    Logger.Trace($"BSCOMScanner start. COM {port}");
                }
            }
            catch (Exception ex)
            {
                // A scanner failure is only logged, so the station keeps working with buttons and
                // scale.
                Logger.Error(ex);
            }
            #endregion

            // The handler is attached before ScaleId and ScalePort are set. They are set through
            // the UI thread's queue, after a stop that Deinitialize has queued.
            ScaleWeightReceiver.WeightChanged += ScaleWeightReceiver_WeightChanged;
            this.BeginInvoke(new Action(() =>
            {
                ScaleWeightReceiver.ScaleId = Settings.Instance.ScaleId;
                ScaleWeightReceiver.ScalePort = Settings.Instance.ScalePort;
            }));
            // Manual variables are asked for from the widest scope to the narrowest: pallet, then
            // box, then portion.
            UpdateContainterVariables();
            UpdateBoxVariables();
            UpdatePortionVariables();
        }

        /// <summary>
        /// Runs on whatever thread raises WeightChanged. Invoke blocks that thread until the UI
        /// thread has updated the label and fed the processor.
        /// </summary>
        private void ScaleWeightReceiver_WeightChanged(object sender, RendaTec.WeightChangedEventArgs e)
        {
            Logger.Trace("Weight changed to " + (e.WeightInfo?.ToString() ?? "null"));
            LastKnownWeightInfo = e.WeightInfo;

            lblWeight.Invoke(new Action(() =>
            {

                // A null weight shows dashes in blue and is not passed to the processor.
                if (e.WeightInfo == null)
                {
                    lblWeight.Text = "---";
                    lblWeight.ForeColor = Color.Blue;
                }
                else
                {
                    lblWeight.Text = e.WeightInfo.Weight.ToString();
                    // Green marks a stable reading and red any other state.
                    lblWeight.ForeColor = (e.WeightInfo.StableState == StableState.Stable ? Color.Green : Color.Red);

                    // Deinitialize sets the processor to null, so a weight already queued to the
                    // UI thread can arrive to find none.
                    if (m_weightProcessor != null)
                        m_weightProcessor.AddWeigth(e.WeightInfo);
                }
            }));
        }

        /// <summary>
        /// Opens a modal editor for the box variables whose scope is Manual, and does nothing when
        /// there are none. The pallet, portion and operator variants below follow the same pattern.
        /// </summary>
        private void UpdateBoxVariables()
        {
            List<Variable> boxVariables = m_project.BoxVariables.Where(x => x.Scope == VariableScope.Manual).ToList();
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
            List<Variable> containterVariables = m_project.ContainterVariables.Where(x => x.Scope == VariableScope.Manual).ToList();
            if (containterVariables.Any())
            {
                using (var form = new VariablesEditForm(containterVariables))
                {
                    form.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Shows the registrator's box weight and the portion count truncated to an int. For
        /// example, a count of 3 is shown as "3 шт.". Invoke runs directly when already on the UI
        /// thread.
        /// </summary>
        private void UpdateLabels()
        {
            tbBoxWeight.Invoke(new Action(() =>
            {
                if (tbBoxWeight != null) tbBoxWeight.Text = m_registrator.BoxWeight.ToString();
            }));

            tbPortionCount.Invoke(new Action(() =>
            {
                if (tbPortionCount != null) tbPortionCount.Text = $"{(int)m_registrator.PortionCount} шт.";
            }));
        }

        private void UpdatePortionVariables()
        {
            List<Variable> portionVariables = m_project.PortionVariables.Where(x => x.Scope == VariableScope.Manual).ToList();
            if (portionVariables.Any())
            {
                using (var form = new VariablesEditForm(portionVariables))
                    form.ShowDialog();
            }
        }

        /// <summary>
        /// Builds the template name from the selected product's type Id and the suffix. For
        /// example, type Id 7 with "box" gives "7_box". A missing product, product type or template
        /// throws ConstraintException, which PrintSafe shows to the user.
        /// </summary>
        private LabelTemplate GetLabel(string labelPostfix)
        {
            if (m_project.SelectedProduct == null) throw new ConstraintException("Номенклатура не выбрана!");

            DataRow productType = m_project.DataSet.Tables["ProductTypes"].Rows.OfType<DataRow>().
                FirstOrDefault(r => r["Id"].Equals(m_project.SelectedProduct["IdProductType"]));

            if (productType == null) throw new ConstraintException("Не указан тип номенклатуры!");

            string labelName = $"{productType["Id"]}_{labelPostfix}";
            LabelTemplate template = m_project.Labels.FirstOrDefault(lbl => lbl.Name == labelName);
            if (template == null) throw new ConstraintException("Не найден макет этикетки!");

            return template;
        }

        /// <summary>
        /// Barcodes are handled in a fixed order and the first match wins: commands, operator
        /// identifier, product identifier, tara identifier, then a product code with a weight.
        /// Anything left over shows an invalid-barcode message.
        /// </summary>
        private void Scanner_OnReadBarcode(string barcode)
        {
            Logger.Trace(barcode);

            switch (barcode)
            {
                case CLOSE_BOX_CMD:
                    // Checked here as well so the log records that the command came from a scan.
                    if (!m_project.ProjectSettings.BoxEnabled)
                    {
                        Logger.Warning($"Scannered {nameof(CLOSE_BOX_CMD)}, but BoxEnabled project setting is disabled");
                        return;
                    }
                    Logger.Info($"Scannered {nameof(CLOSE_BOX_CMD)}");
                    CloseBoxCommand(true);
                    return;

                case CLOSE_CONTAINER_CMD:
                    if (!m_project.ProjectSettings.ContainerEnabled)
                    {
                        Logger.Warning("Scannered CLOSE_PALLET_CMD, but ContainerEnabled project setting is disabled");
                        return;
                    }
                    Logger.Info("Scannered CLOSE_PALLET_CMD");
                    ClosePalletCommand(true);
                    return;

                case REPEAT_LAST_LABEL_CMD:
                    Logger.Info($"Scannered {nameof(REPEAT_LAST_LABEL_CMD)}");
                    RepeatCommand();
                    return;

                case CANCEL_LAST_LABEL_CMD:
                    Logger.Info($"Scannered {nameof(CANCEL_LAST_LABEL_CMD)}");
                    // Unlike the close commands, a scanned cancel still asks for confirmation.
                    CancelCommand(skipDialog: false);
                    return;
            }

            #region Operator Identifier

            if (m_project.ProjectSettings.OperatorEnabled)
            {
                // Equals compares the boxed cell with the string, so an Identifier column of a
                // non-string type never matches a barcode.
                DataRow foundOperatorByIdentifier = m_project.DataSet.Tables["Operators"].AsEnumerable()
                    .FirstOrDefault(x => x["Identifier"].Equals(barcode));
                if (foundOperatorByIdentifier != null)
                {
                    Logger.Info("Scannered Operator Identifier");

                    m_project.SelectedOperator = foundOperatorByIdentifier;

                    // The combo is synced by Id. If the scanned operator is not in the bound list,
                    // only m_project.SelectedOperator changes.
                    CommonItemComboBoxItem operatorItem = cbOperators.Items.OfType<CommonItemComboBoxItem>().ToList()
                        .FirstOrDefault(p => p.Id == (int)m_project.SelectedOperator["Id"]);
                    if (operatorItem != null)
                    {
                        cbOperators.SelectedItem = operatorItem;
                    }

                    UpdateOperatorVariables();
                    m_stateSaver?.SaveState();
                    return;
                }
            }

            #endregion

            #region Package Identifier

            {
                DataRow foundProductByIdentifier = m_project.DataSet.Tables["Products"].AsEnumerable()
                    .FirstOrDefault(x => x["Identifier"].Equals(barcode));
                if (foundProductByIdentifier != null)
                {
                    Logger.Info("Scannered Product Identifier");

                    m_project.SelectedProduct = foundProductByIdentifier;

                    UpdateProductButton();

                    // The portion is registered with the weight the resolver currently holds
                    // rather than a fresh scale reading.
                    if (m_printOnScanner)
                    {
                        RegisterPortionCommand(m_resolver.GetWeight());
                    }

                    return;
                }
            }

            #endregion

            #region Container (Tara) Identifier

            {
                DataRow foundTaraByIdentifier = m_project.DataSet.Tables["Containers"].AsEnumerable()
                    .FirstOrDefault(x => x["Identifier"].Equals(barcode));
                if (foundTaraByIdentifier != null)
                {
                    Logger.Info("Scannered Tara Identifier");

                    // This tara then overrides the product's portion container for every later
                    // portion until another tara is scanned.
                    m_project.SelectedPortionTara = foundTaraByIdentifier;

                    return;
                }
            }

            #endregion

            #region Barcode + Weight

            if (m_project.IsWeightAndProductCodeFromBarcode)
            {
                // Positions are 1-based, so this is the furthest character either field reaches.
                // For example, a code at 3 of length 5 ends at 7 and a weight at 8 of length 5
                // ends at 12, giving 12. The barcode must be longer than that value to be parsed.
                int maxBarcodeExpectedLength = Math.Max(m_project.ProductCodePosition - 1 + m_project.ProductCodeLength,
                    m_project.WeightPosition - 1 + m_project.WeightLength);
                if (barcode.Length <= maxBarcodeExpectedLength)
                {
                    Logger.Warning($"IsWeightAndProductCodeFromBarcode.\r\n" +
                        $"Barcode len ({barcode.Length}) is less than required ({maxBarcodeExpectedLength})\r\n" +
                        $"ProductCodePosition = {m_project.ProductCodePosition}," +
                        $"ProductCodeLength = {m_project.ProductCodeLength};" +
                        $"WeightPosition = {m_project.WeightPosition}," +
                        $"WeightLength = {m_project.WeightLength};");
                }
                else
                {
                    // Only digits and a '.' point are accepted, so signs, spaces or a ',' make the
                    // parse fail and the scan falls through to the error message.
                    string weightFromBarcode = barcode.Substring(m_project.WeightPosition - 1, m_project.WeightLength);
                    NumberFormatInfo numberFormatInfo = new NumberFormatInfo()
                    {
                        NumberDecimalSeparator = "."
                    };
                    if (!decimal.TryParse(weightFromBarcode, NumberStyles.AllowDecimalPoint, numberFormatInfo,
                        out var portionWeightWOPackage))
                    {
                        Logger.Warning($"IsWeightAndProductCodeFromBarcode.\r\n" +
                            $"Couldn't parse string {weightFromBarcode} as decimal\r\n" +
                            $"ProductCodePosition = {m_project.ProductCodePosition}," +
                            $"ProductCodeLength = {m_project.ProductCodeLength};" +
                            $"WeightPosition = {m_project.WeightPosition}," +
                            $"WeightLength = {m_project.WeightLength};");
                    }
                    else
                    {
                        // The digits are read as an implied-decimal number. For example, "01234"
                        // with 3 decimal places becomes 1234 / 1000 = 1.234.
                        portionWeightWOPackage /= (int)Math.Pow(10, m_project.NumberOfDecimalPlaces);

                        string productCodeStr = barcode.Substring(m_project.ProductCodePosition - 1,
                            m_project.ProductCodeLength);

                        // The code cut from the barcode must equal a product Identifier exactly.
                        // If none does, the scan falls through to the invalid-barcode message.
                        DataRow foundProductByIdentifier = m_project.DataSet.Tables["Products"].AsEnumerable()
                            .FirstOrDefault(x => x["Identifier"].Equals(productCodeStr));
                        if (foundProductByIdentifier != null)
                        {
                            Logger.Info("Scannered Product Identifier and Weight");

                            m_project.SelectedProduct = foundProductByIdentifier;

                            UpdateProductButton();

                            // The parsed weight goes through the same range check and registration
                            // as a scale weight.
                            RegisterPortionCommand(portionWeightWOPackage);
                            return;
                        }
                    }
                }
            }

            #endregion

            MessageBox.Show($"Неверный штрих-код или команда!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Undoes the registrator's last item, whether a portion, a box close or a pallet close,
        /// after an optional confirmation. The journal gets a Canceled record first.
        /// </summary>
        private void CancelCommand(bool skipDialog)
        {
            Registrator.RegistrationItem lastRegistration = m_registrator.Last();
            if (lastRegistration == null)
            {
                Logger.Warning("the command was aborted due to empty registartor");
                MessageBox.Show("Нет доступных\r\nдействий для отмены!", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (!skipDialog)
            {
                string message;
                // The item's counters are shown plus one. For example, an item holding
                // PortionCount 4 is described as portion 5.
                if (lastRegistration.Portion)
                {
                    if (m_project.ProjectSettings.BoxEnabled)
                    {
                        message = $"Отменить порцию №{lastRegistration.PortionCount + 1:N0}\r\n" +
                            $"в ящике №{lastRegistration.BoxCount + 1:N0}?";
                    }
                    else
                    {
                        message = $"Отменить порцию №{lastRegistration.PortionCount + 1:N0}?";
                    }
                }
                else if (lastRegistration.Box)
                {
                    if (m_project.ProjectSettings.ContainerEnabled)
                    {
                        message = $"Отменить закрытие\r\n" +
                            $"ящика №{lastRegistration.BoxCount + 1:N0} в палете №{lastRegistration.PalletCount + 1:N0}?";
                    }
                    else
                    {
                        message = $"Отменить закрытие ящика №{lastRegistration.BoxCount + 1:N0}?";
                    }
                }
                else
                {
                    message = $"Отменить закрытие палеты №{lastRegistration.PalletCount + 1:N0}?";
                }

                if (MessageBox.Show(message, string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    Logger.Warning("the command was aborted due to user selection");
                    return;
                }
            }

            m_journal.AddRecord(JournalRecordStatus.Canceled);
            m_registrator.Cancel(lastRegistration);
            m_stateSaver?.SaveState();
            // Only the counters are redrawn. Manual variables are not asked for again after a
            // cancel.
            UpdateLabels();
        }

        /// <summary>
        /// Reprints the last label and writes one Repeated journal record however many copies are
        /// printed. Print errors are shown with the numeric print state prefixed by PS_.
        /// </summary>
        private void RepeatCommand()
        {
            try
            {
                int numberOfCopies = 1;
                if (Settings.Instance.AskNumberOfCopies)
                {
                    XtraInputBoxArgs args = new XtraInputBoxArgs();
                    args.Prompt = "Число копий этикетки: ";
                    args.Editor = new SpinEdit();
                    args.DefaultResponse = 1;
                    object result = XtraInputBox.Show(args);

                    // A null result gives 1, values below 1 are raised to 1, and fractions are
                    // truncated. For example, 2.7 gives 2 copies.
                    var tmpNumberOfCopies = result == null ? 1.0m : (decimal)result;
                    if (tmpNumberOfCopies < 1.0m) tmpNumberOfCopies = 1.0m;

                    numberOfCopies = (int)tmpNumberOfCopies;
                }

                Logger.Trace($"Printing {numberOfCopies} copies of the last label");
                for (int i = 0; i < numberOfCopies; ++i)
                    m_printer.RepeatLast();
                m_journal.AddRecord(JournalRecordStatus.Repeated);
            }
            catch (PrintException print)
            {
                Logger.Error(print, $"Failed to print. PS_{(int)print.PrintState}");
                MessageBox.Show($"Ошибка печати!\r\nКод ошибки PS_{(int)print.PrintState}", string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Failed to print");
                MessageBox.Show($"Ошибка печати!\r\n{ex.GetType()}", string.Empty, MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Moves the product combo to the item whose Id matches the selected product row, if that
        /// item is listed.
        /// </summary>
        private void UpdateProductButton()
        {
            CommonItemComboBoxItem product = cbProducts.Items.OfType<CommonItemComboBoxItem>().ToList().
                FirstOrDefault(p => p.Id == (int)m_project.SelectedProduct["Id"]);
            if (product != null)
            {
                ProductsComboBoxSelectItem(product);
            }
        }

        /// <summary>
        /// Marshals to the UI thread when needed. It reuses the operator delegate type because the
        /// signatures match.
        /// </summary>
        private void ProductsComboBoxSelectItem(CommonItemComboBoxItem item)
        {
            if (cbProducts.InvokeRequired)
            {
                cbProducts.Invoke(new OperatorsComboBoxSelectItemDelegate(ProductsComboBoxSelectItem), item);
            }
            else
            {
                cbProducts.SelectedItem = item;
            }
        }

        private void UpdateOperatorVariables()
        {
            List<Variable> operatorVariables = m_project.OperatorVariables.Where(x => x.Scope == VariableScope.Manual).ToList();
            if (operatorVariables.Any())
            {
                using (var form = new VariablesEditForm(operatorVariables))
                {
                    form.ShowDialog();
                }
            }
        }

        #endregion

        #region Events

        private void bttnPrint_Click(object sender, EventArgs e)
        {
            // Uses the processor's current weight, or 0 when it has none, which the range check
            // then judges.
            RegisterPortionCommand(m_weightProcessor.Weight?.Weight ?? 0.0m);
        }

        private void bttnRepeat_Click(object sender, EventArgs e)
        {
            RepeatCommand();
        }

        private void bttnCancel_Click(object sender, EventArgs e)
        {
            CancelCommand(skipDialog: false);
        }

        private void bttnBoxClose_Click(object sender, EventArgs e)
        {
            CloseBoxCommand(false);
        }

        private void bttnContainerClose_Click(object sender, EventArgs e)
        {
            ClosePalletCommand(false);
        }

        private void cbProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes the combo choice straight into the project, so the next label and portion use
            // this product.
            m_project.SelectedProduct = ((CommonItemComboBoxItem)cbProducts.SelectedItem).DataRow;
        }

        private void cbOperators_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem can be null while the list is empty or being rebound.
            if (cbOperators.SelectedItem == null) return;

            m_project.SelectedOperator = ((CommonItemComboBoxItem)cbOperators.SelectedItem).DataRow;
            UpdateOperatorVariables();
            // Each operator change asks for the operator variables and saves state.
            m_stateSaver?.SaveState();
        }

        /// <summary>
        /// The arrow buttons step through the combo without wrapping. At the last item, right does
        /// nothing. The other three arrows work the same way.
        /// </summary>
        private void bttnProductRight_Click(object sender, EventArgs e)
        {
            int selectedIndex = cbProducts.SelectedIndex;
            selectedIndex++;
            if (selectedIndex <= cbProducts.Items.Count - 1)
            {
                cbProducts.SelectedIndex = selectedIndex;
            }
        }

        private void bttnProductLeft_Click(object sender, EventArgs e)
        {
            int selectedIndex = cbProducts.SelectedIndex;
            selectedIndex--;
            if (selectedIndex >= 0)
            {
                cbProducts.SelectedIndex = selectedIndex;
            }
        }

        private void bttnOperatorRight_Click(object sender, EventArgs e)
        {
            int selectedIndex = cbOperators.SelectedIndex;
            selectedIndex++;
            if (selectedIndex <= cbOperators.Items.Count - 1)
            {
                cbOperators.SelectedIndex = selectedIndex;
            }
        }

        private void bttnOperatorLeft_Click(object sender, EventArgs e)
        {
            int selectedIndex = cbOperators.SelectedIndex;
            selectedIndex--;
            if (selectedIndex >= 0)
            {
                cbOperators.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// The form receives the state saver, which may be null. The counters are redrawn after it
        /// closes.
        /// </summary>
        private void sbttnWorkTimeSettings_Click(object sender, EventArgs e)
        {
            using (var form = new WorkTimeSettingsForm(m_project, m_stateSaver))
            {
                form.ShowDialog();
            }
            UpdateLabels();
        }

        /// <summary>
        /// Hides the preview when unchecked. PrintSafe also stops adding images while it is
        /// unchecked.
        /// </summary>
        private void checkEdit1_CheckedChanged(object sender, EventArgs e)
        {
            imageSlider1.Visible = checkEdit1.Checked;
        }

        #endregion

        /// <summary>
        /// Disposes the designer component container. Devices and the journal writer are released
        /// in Deinitialize instead.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleModeControl));
            this.label1 = new System.Windows.Forms.Label();
            this.tbProjectName = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.bttnOperatorRight = new DevExpress.XtraEditors.SimpleButton();
            this.cbOperators = new System.Windows.Forms.ComboBox();
            this.cbProducts = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbPortionCount = new System.Windows.Forms.TextBox();
            this.tbBoxWeight = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.sbttnWorkTimeSettings = new DevExpress.XtraEditors.SimpleButton();
            this.lblWeight = new DevExpress.XtraEditors.LabelControl();
            this.imageSlider1 = new DevExpress.XtraEditors.Controls.ImageSlider();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.bttnContainerClose = new System.Windows.Forms.Button();
            this.bttnRepeat = new System.Windows.Forms.Button();
            this.bttnBoxClose = new System.Windows.Forms.Button();
            this.bttnCancel = new System.Windows.Forms.Button();
            this.bttnPrint = new System.Windows.Forms.Button();
            this.lblDemo = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkEdit1 = new DevExpress.XtraEditors.CheckEdit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageSlider1)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbProjectName
            // 
            this.tbProjectName.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tbProjectName, "tbProjectName");
            this.tbProjectName.ForeColor = System.Drawing.Color.Green;
            this.tbProjectName.Name = "tbProjectName";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.simpleButton3);
            this.groupBox1.Controls.Add(this.simpleButton2);
            this.groupBox1.Controls.Add(this.simpleButton1);
            this.groupBox1.Controls.Add(this.bttnOperatorRight);
            this.groupBox1.Controls.Add(this.cbOperators);
            this.groupBox1.Controls.Add(this.cbProducts);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // simpleButton3
            // 
            this.simpleButton3.ImageOptions.Image = global::SimplePackingDesctop.Properties.Resources.right;
            this.simpleButton3.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.simpleButton3.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("simpleButton3.ImageOptions.SvgImage")));
            this.simpleButton3.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(this.simpleButton3, "simpleButton3");
            this.simpleButton3.Name = "simpleButton3";
            this.simpleButton3.Click += new System.EventHandler(this.bttnProductLeft_Click);
            // 
            // simpleButton2
            // 
            this.simpleButton2.ImageOptions.Image = global::SimplePackingDesctop.Properties.Resources.right;
            this.simpleButton2.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.simpleButton2.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("simpleButton2.ImageOptions.SvgImage")));
            this.simpleButton2.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(this.simpleButton2, "simpleButton2");
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Click += new System.EventHandler(this.bttnProductRight_Click);
            // 
            // simpleButton1
            // 
            this.simpleButton1.ImageOptions.Image = global::SimplePackingDesctop.Properties.Resources.right;
            this.simpleButton1.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.simpleButton1.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("simpleButton1.ImageOptions.SvgImage")));
            this.simpleButton1.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(this.simpleButton1, "simpleButton1");
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Click += new System.EventHandler(this.bttnOperatorLeft_Click);
            // 
            // bttnOperatorRight
            // 
            this.bttnOperatorRight.ImageOptions.Image = global::SimplePackingDesctop.Properties.Resources.right;
            this.bttnOperatorRight.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.bttnOperatorRight.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bttnOperatorRight.ImageOptions.SvgImage")));
            this.bttnOperatorRight.ImageOptions.SvgImageSize = new System.Drawing.Size(32, 32);
            resources.ApplyResources(this.bttnOperatorRight, "bttnOperatorRight");
            this.bttnOperatorRight.Name = "bttnOperatorRight";
            this.bttnOperatorRight.Click += new System.EventHandler(this.bttnOperatorRight_Click);
            // 
            // cbOperators
            // 
            this.cbOperators.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cbOperators.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbOperators.BackColor = System.Drawing.SystemColors.Window;
            this.cbOperators.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.cbOperators, "cbOperators");
            this.cbOperators.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbOperators.FormattingEnabled = true;
            this.cbOperators.Name = "cbOperators";
            this.cbOperators.SelectedIndexChanged += new System.EventHandler(this.cbOperators_SelectedIndexChanged);
            // 
            // cbProducts
            // 
            this.cbProducts.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cbProducts.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbProducts.BackColor = System.Drawing.SystemColors.Window;
            this.cbProducts.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.cbProducts, "cbProducts");
            this.cbProducts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbProducts.FormattingEnabled = true;
            this.cbProducts.Name = "cbProducts";
            this.cbProducts.SelectedIndexChanged += new System.EventHandler(this.cbProducts_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbPortionCount);
            this.groupBox2.Controls.Add(this.tbBoxWeight);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tbPortionCount
            // 
            this.tbPortionCount.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tbPortionCount, "tbPortionCount");
            this.tbPortionCount.ForeColor = System.Drawing.Color.Blue;
            this.tbPortionCount.Name = "tbPortionCount";
            // 
            // tbBoxWeight
            // 
            this.tbBoxWeight.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tbBoxWeight, "tbBoxWeight");
            this.tbBoxWeight.ForeColor = System.Drawing.Color.Blue;
            this.tbBoxWeight.Name = "tbBoxWeight";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.sbttnWorkTimeSettings);
            this.groupBox3.Controls.Add(this.lblWeight);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // sbttnWorkTimeSettings
            // 
            this.sbttnWorkTimeSettings.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.sbttnWorkTimeSettings.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("sbttnWorkTimeSettings.ImageOptions.SvgImage")));
            this.sbttnWorkTimeSettings.ImageOptions.SvgImageSize = new System.Drawing.Size(64, 64);
            resources.ApplyResources(this.sbttnWorkTimeSettings, "sbttnWorkTimeSettings");
            this.sbttnWorkTimeSettings.Name = "sbttnWorkTimeSettings";
            this.sbttnWorkTimeSettings.Click += new System.EventHandler(this.sbttnWorkTimeSettings_Click);
            // 
            // lblWeight
            // 
            this.lblWeight.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblWeight.Appearance.Font")));
            this.lblWeight.Appearance.ForeColor = System.Drawing.Color.Black;
            this.lblWeight.Appearance.Options.UseFont = true;
            this.lblWeight.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.lblWeight, "lblWeight");
            this.lblWeight.Name = "lblWeight";
            // 
            // imageSlider1
            // 
            resources.ApplyResources(this.imageSlider1, "imageSlider1");
            this.imageSlider1.Name = "imageSlider1";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.bttnContainerClose);
            this.groupBox4.Controls.Add(this.bttnRepeat);
            this.groupBox4.Controls.Add(this.bttnBoxClose);
            this.groupBox4.Controls.Add(this.bttnCancel);
            this.groupBox4.Controls.Add(this.bttnPrint);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // bttnContainerClose
            // 
            resources.ApplyResources(this.bttnContainerClose, "bttnContainerClose");
            this.bttnContainerClose.Image = global::SimplePackingDesctop.Properties.Resources.pallet_64;
            this.bttnContainerClose.Name = "bttnContainerClose";
            this.bttnContainerClose.UseVisualStyleBackColor = true;
            this.bttnContainerClose.Click += new System.EventHandler(this.bttnContainerClose_Click);
            // 
            // bttnRepeat
            // 
            resources.ApplyResources(this.bttnRepeat, "bttnRepeat");
            this.bttnRepeat.Image = global::SimplePackingDesctop.Properties.Resources.repeate_64;
            this.bttnRepeat.Name = "bttnRepeat";
            this.bttnRepeat.UseVisualStyleBackColor = true;
            this.bttnRepeat.Click += new System.EventHandler(this.bttnRepeat_Click);
            // 
            // bttnBoxClose
            // 
            resources.ApplyResources(this.bttnBoxClose, "bttnBoxClose");
            this.bttnBoxClose.Image = global::SimplePackingDesctop.Properties.Resources.box_64;
            this.bttnBoxClose.Name = "bttnBoxClose";
            this.bttnBoxClose.UseVisualStyleBackColor = true;
            this.bttnBoxClose.Click += new System.EventHandler(this.bttnBoxClose_Click);
            // 
            // bttnCancel
            // 
            resources.ApplyResources(this.bttnCancel, "bttnCancel");
            this.bttnCancel.Image = global::SimplePackingDesctop.Properties.Resources.cancel_64;
            this.bttnCancel.Name = "bttnCancel";
            this.bttnCancel.UseVisualStyleBackColor = true;
            this.bttnCancel.Click += new System.EventHandler(this.bttnCancel_Click);
            // 
            // bttnPrint
            // 
            resources.ApplyResources(this.bttnPrint, "bttnPrint");
            this.bttnPrint.ForeColor = System.Drawing.Color.Green;
            this.bttnPrint.Image = global::SimplePackingDesctop.Properties.Resources.printer_64;
            this.bttnPrint.Name = "bttnPrint";
            this.bttnPrint.UseVisualStyleBackColor = true;
            this.bttnPrint.Click += new System.EventHandler(this.bttnPrint_Click);
            // 
            // lblDemo
            // 
            resources.ApplyResources(this.lblDemo, "lblDemo");
            this.lblDemo.ForeColor = System.Drawing.Color.Red;
            this.lblDemo.Name = "lblDemo";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.checkEdit1);
            this.panel1.Controls.Add(this.imageSlider1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.groupBox4);
            this.panel1.Controls.Add(this.lblDemo);
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Controls.Add(this.tbProjectName);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Name = "panel1";
            // 
            // checkEdit1
            // 
            resources.ApplyResources(this.checkEdit1, "checkEdit1");
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.Caption = resources.GetString("checkEdit1.Properties.Caption");
            this.checkEdit1.CheckedChanged += new System.EventHandler(this.checkEdit1_CheckedChanged);
            // 
            // SingleModeControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel1);
            resources.ApplyResources(this, "$this");
            this.Name = "SingleModeControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageSlider1)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Components
        private System.ComponentModel.IContainer components;
        #endregion
        #region Components Declaration
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbProjectName;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbOperators;
        private System.Windows.Forms.ComboBox cbProducts;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox tbPortionCount;
        private System.Windows.Forms.TextBox tbBoxWeight;
        private LabelControl lblWeight;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button bttnBoxClose;
        private System.Windows.Forms.Button bttnCancel;
        private System.Windows.Forms.Button bttnRepeat;
        private System.Windows.Forms.Button bttnPrint;
        private System.Windows.Forms.Button bttnContainerClose;
        private System.Windows.Forms.Label lblDemo;
        private System.Windows.Forms.Panel panel1;
        private SimpleButton bttnOperatorRight;
        private SimpleButton sbttnWorkTimeSettings;
        /// <summary>
        /// simpleButton1 steps the operator list left, simpleButton2 steps the product list right,
        /// and simpleButton3 steps the product list left, as wired in InitializeComponent.
        /// </summary>
        private SimpleButton simpleButton1;
        private SimpleButton simpleButton3;
        private SimpleButton simpleButton2;
        /// <summary>
        /// Holds up to 100 printed label images, and is cleared in PrintSafe and Deinitialize.
        /// </summary>
        private ImageSlider imageSlider1;
        private DevExpress.XtraEditors.CheckEdit checkEdit1;
        #endregion

        private const string NumberOfCopiesCaption = "Введите кол-во копий";

        private bool m_isEdit = false;

        /// <summary>
        /// Rebuilt in each NextInit and bound as cbProducts' DataSource, sorted by name.
        /// </summary>
        private CommonItemComboBoxItem[] m_products;
        /// <summary>
        /// Filled only when operators are enabled and the table has rows.
        /// </summary>
        private CommonItemComboBoxItem[] m_operators;
        private int m_lastEnteredNumberOfCopies = 1;

        /// <summary>
        /// Used by ProductsComboBoxSelectItem to call itself through Control.Invoke.
        /// </summary>
        private delegate void OperatorsComboBoxSelectItemDelegate(CommonItemComboBoxItem item);
    }
}
