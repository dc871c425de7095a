/*
 * Runs the Common library against the project file in the test output's data folder, checking the
 * values each part exposes. Every test gets a fresh Project from Load, and the other objects read
 * and change state through that one instance. The Resolver has to be given to Functions before
 * label values are read. Counters from one Registrator show up in another built on the same
 * project, and they survive a StateSaver save and load. Tests that write files use a unique temp
 * path and delete it in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Common;
using Common.Formula;
using Common.Label;
using Common.Utils;
using Common.WeightProcessors;
using RendaTec;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Each call builds a new Project, so no counter or variable value leaks between tests. It
        /// selects the first Products row because label values and registrations follow the
        /// selected product, as the product switch near the end of the formula test shows.
        /// </summary>
        static Project Load()
        {
            var project = new Project();
            project.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "project.xml"));
            project.SelectedProduct = project.DataSet.Tables["Products"].Rows[0];
            return project;
        }

        /// <summary>
        /// A GUID name keeps tests that run at once from sharing a file. The file is not created
        /// here, so loading state from an unused path finds no state file.
        /// </summary>
        static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tmp");

        [Fact]
        public void Project_loads_settings_tables_variables_and_labels()
        {
            var p = Load();
            Assert.Equal("Сыр весовой", p.Name);
            var s = p.ProjectSettings;
            // Assert.Equal on object arrays compares each boxed element with Equals, so a property
            // whose type differs from the literal fails even when the numbers match. For example,
            // a boxed decimal 58m is not equal to a boxed int 58.
            Assert.Equal(new object[] { 58, 40, true, true, true, 1, 2, 1 },
                new object[] { s.Width, s.Height, s.BoxEnabled, s.ContainerEnabled, s.OperatorEnabled, s.PortionRepeats, s.BoxRepeats, s.ContainerRepeats });
            Assert.Equal(new object[] { true, 1, 4, 5, 5, 3 },
                new object[] { p.IsWeightAndProductCodeFromBarcode, p.ProductCodePosition, p.ProductCodeLength, p.WeightPosition, p.WeightLength, p.NumberOfDecimalPlaces });

            var products = p.DataSet.Tables["Products"];
            Assert.Equal(2, products.Rows.Count);
            Assert.Equal(1, (int)products.Rows[0]["IdProductType"]);
            Assert.Equal(5.5m, (decimal)products.Rows[0]["SPPortionWeightField"]);
            // The second product has no portion weight, so its cell holds DBNull.Value, which is
            // how a DataTable marks a missing value.
            Assert.Equal(DBNull.Value, products.Rows[1]["SPPortionWeightField"]);
            Assert.Equal("OP2", p.DataSet.Tables["Operators"].Rows[1]["Identifier"]);

            // Single() also asserts that exactly one portion variable exists. The tuple compares
            // Value as a boxed decimal, so 0.1m must be stored as a decimal.
            var min = p.PortionVariables.Single();
            Assert.Equal(("Минимальный вес", VariableScope.Portion, (object)0.1m), (min.Name, min.Scope, min.Value));
            Assert.Equal(VariableScope.Manual, p.BoxVariables.Single().Scope);
            Assert.Equal(VariableScope.Editable, p.OperatorVariables.Single().Scope);

            // The order follows the project file. Later lookups by First() and by name depend on
            // "1_portion" being loaded first.
            Assert.Equal(new[] { "1_portion", "1_box" }, p.Labels.Select(l => l.Name));
            var items = p.Labels.First().Items;
            // The types are checked in order because the casts below pick items by index: text at
            // 0, barcode at 1, line at 2, image at 4 and dynamic at 5.
            Assert.Equal(new[] { typeof(TextBoxLabelItem), typeof(BarcodeLabelItem), typeof(LineLabelItem), typeof(EllipseLabelItem), typeof(ImageLabelItem), typeof(DynamicLabelItemEx) },
                items.Select(i => i.GetType()));
            var text = (TextBoxLabelItem)items[0];
            Assert.Equal((10, 20, "Arial", 12f, LabelItem.AlignmentEnum.CenterLeft, 400, 60), (text.X, text.Y, text.FontName, text.Height, text.Alignment, text.BoxWidth, text.BoxHeight));
            var barcode = (BarcodeLabelItem)items[1];
            Assert.Equal(("EAN128", 50, 2, false), (barcode.Type, barcode.Height, barcode.WidthEnlargement, barcode.Text.Enabled));
            var line = (LineLabelItem)items[2];
            Assert.Equal((460, 90, 2f), (line.X1, line.Y1, line.LineWidth));
            Assert.StartsWith("iVBOR", ((ImageLabelItem)items[4]).ImageBase64);
        }

        [Fact]
        public void Formula_reads_fields_variables_weight_counters_and_codes()
        {
            var p = Load();
            // Label values are read through Functions, which gets its resolvers through these
            // static calls, so all four must be set before any Value is read.
            var resolver = new Resolver(p);
            Functions.SetFieldResolver(resolver);
            Functions.SetVariableResolver(resolver);
            Functions.SetWeightResolver(resolver);
            Functions.SetCRPTResolver(resolver);
            resolver.SetWeight(1.25m);

            var portion = p.Labels.First(l => l.Name == "1_portion").Items;
            // The expected weight is formatted with the current culture, so the test passes
            // whatever decimal separator the machine uses.
            Assert.Equal($"Сыр, партия П-7, {1.25m:0.000} кг", ((TextBoxLabelItem)portion[0]).Value);
            Assert.Equal("(01)04600000000017(21)ABC", ((BarcodeLabelItem)portion[1]).Value);
            // No picture in the product's field: a single byte sends the printer to the fixed image.
            Assert.Single(((DynamicLabelItemEx)portion[5]).Value);

            // Variables are read when the label prints, so an edited value shows at once.
            p.BoxVariables.Single().Value = "П-8";
            Assert.Contains("партия П-8", ((TextBoxLabelItem)portion[0]).Value);

            // The box label reads the totals while its close is pending.
            var registrator = new Registrator(p);
            // Two portions of 1.5 and 2 make 3.5 kg. BeginCloseBox alone leaves the counters
            // untouched, so the box label still sees 2 pieces and box number 1.
            registrator.RegisterPortion(1.5m);
            registrator.RegisterPortion(2m);
            registrator.BeginCloseBox();
            var box = (TextBoxLabelItem)p.Labels.First(l => l.Name == "1_box").Items[1];
            Assert.Equal($"Ящик 1: 2 шт., {3.5m} кг", box.Value);

            // The same item objects are evaluated again for the new product. Its barcode value
            // resolves to an empty string rather than throwing.
            p.SelectedProduct = p.DataSet.Tables["Products"].Rows[1];
            Assert.Equal(string.Empty, ((BarcodeLabelItem)portion[1]).Value);
            // With no product selected, the product part of the text is empty, so the text starts
            // with the comma. The variable and weight parts still resolve.
            p.SelectedProduct = null;
            Assert.Equal($", партия П-8, {1.25m:0.000} кг", ((TextBoxLabelItem)portion[0]).Value);
        }

        [Fact]
        public void Registrator_counts_portions_then_closes_box_and_pallet()
        {
            var p = Load();
            var r = new Registrator(p);
            // Before anything is registered there is no last record.
            Assert.Null(r.Last());

            r.RegisterPortion(1.5m);
            var second = r.RegisterPortion(2m);
            Assert.Equal((2m, 3.5m, 0m), (r.PortionCount, r.BoxWeight, r.BoxCount));
            // The record returned for the second portion carries PortionCount 1, one less than the
            // registrator's running count of 2 after it.
            Assert.Equal((true, 1m, 0m), (second.Portion, second.PortionCount, second.BoxCount));

            // A pending close changes no counter, and Last still returns the second portion until
            // the close is committed.
            var box = r.BeginCloseBox();
            Assert.Equal((2m, 3.5m, 0m), (r.PortionCount, r.BoxWeight, r.BoxCount));
            Assert.Same(second, r.Last());
            // The commit resets portions and box weight and adds one box. The box record keeps the
            // 2 portions it closed and BoxCount 0.
            r.CommitCloseBox(box);
            Assert.Equal((0m, 0m, 1m), (r.PortionCount, r.BoxWeight, r.BoxCount));
            Assert.Equal((false, true, 2m, 0m), (box.Portion, box.Box, box.PortionCount, box.BoxCount));
            Assert.Same(box, r.Last());

            // The pallet record carries the 1 box it closed, and the registrator's box count goes
            // back to 0.
            var pallet = r.BeginClosePallet();
            r.CommitCloseContainter(pallet);
            Assert.Equal((0m, 0m), (r.PortionCount, r.BoxCount));
            Assert.Equal((false, false, 1m, 0m), (pallet.Portion, pallet.Box, pallet.BoxCount, pallet.PalletCount));
            Assert.Same(pallet, r.Last());
            // A record made after the pallet commit reports PalletCount 1.
            r.RegisterPortion(1m);
            Assert.Equal(1m, r.Last().PalletCount);
        }

        [Fact]
        public void Cancel_undoes_the_newest_registration_and_walks_back()
        {
            var p = Load();
            var r = new Registrator(p);
            var first = r.RegisterPortion(1.5m);
            var second = r.RegisterPortion(2m);

            // A pending close that is cancelled changes nothing.
            r.Cancel(r.BeginCloseBox());
            Assert.Equal((2m, 3.5m, 0m), (r.PortionCount, r.BoxWeight, r.BoxCount));

            var box = r.BeginCloseBox();
            r.CommitCloseBox(box);
            // Cancelling a committed box restores what the commit reset: 2 portions, 3.5 kg, 0
            // boxes.
            r.Cancel(r.Last());
            Assert.Equal((2m, 3.5m, 0m), (r.PortionCount, r.BoxWeight, r.BoxCount));

            Assert.Same(second, r.Last());
            // The second Cancel of the same record does nothing. The count drops from 2 to 1 and
            // the weight from 3.5 to 1.5 only once.
            r.Cancel(second);
            r.Cancel(second);
            Assert.Equal((1m, 1.5m), (r.PortionCount, r.BoxWeight));
            Assert.Same(first, r.Last());
            // Cancelling the first portion empties the history, so Last returns null again.
            r.Cancel(first);
            Assert.Null(r.Last());
            Assert.Equal((0m, 0m), (r.PortionCount, r.BoxWeight));
        }

        [Fact]
        public void Journal_writer_appends_one_csv_line_per_record()
        {
            var p = Load();
            // The selected operator fills the operator column of each journal line.
            p.SelectedOperator = p.DataSet.Tables["Operators"].Rows[0];
            var journal = new Journal(p);
            var file = TempFile();
            try
            {
                // Records are written only while the writer is alive. The Canceled record added
                // after disposal is not written, which leaves a header and two lines.
                using (new JournalWriter(file, journal))
                {
                    // A separate Resolver and Registrator built on the same project still supply
                    // the weight and counters that the journal line shows.
                    new Resolver(p).SetWeight(1.25m);
                    new Registrator(p).RegisterPortion(1.25m);
                    journal.AddRecord(JournalRecordStatus.Registrated);
                    journal.AddRecord(JournalRecordStatus.Reset);
                }
                journal.AddRecord(JournalRecordStatus.Canceled);

                var lines = File.ReadAllLines(file);
                Assert.Equal(3, lines.Length);
                Assert.StartsWith("Время;Статус;", lines[0]);
                var fields = lines[1].Split(';');
                // The time column is only checked for being parseable, since its value depends on
                // the clock.
                Assert.True(DateTime.TryParse(fields[0], out _));
                Assert.Equal(new[] { "Registrated", "Сыр", "Иванов", "1.25", "1", "1.25", "0", "0" }, fields.Skip(1));
                Assert.Equal("Reset", lines[2].Split(';')[1]);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void State_saver_restores_counters_variables_and_operator()
        {
            var file = TempFile();
            try
            {
                var p = Load();
                var r = new Registrator(p);
                // One portion of 1 kg is closed into a box, then 2.5 kg is registered. That leaves
                // 1 portion, 2.5 kg and 1 box.
                r.RegisterPortion(1m);
                r.CommitCloseBox(r.BeginCloseBox());
                r.RegisterPortion(2.5m);
                p.BoxVariables.Single().Value = "П-9";
                p.OperatorVariables.Single().Value = 3m;
                p.SelectedOperator = p.DataSet.Tables["Operators"].Rows[1];
                new StateSaver(p, file).SaveState();

                var restored = Load();
                // State is loaded into a separately loaded project. A new Registrator on it reads
                // the restored counters, so they are kept on the project.
                new StateSaver(restored, file).LoadState();
                var r2 = new Registrator(restored);
                Assert.Equal((1m, 2.5m, 1m), (r2.PortionCount, r2.BoxWeight, r2.BoxCount));
                Assert.Equal("П-9", restored.BoxVariables.Single().Value);
                Assert.Equal(3m, restored.OperatorVariables.Single().Value);
                // The operator comes back as the second Operators row.
                Assert.Equal("Петров", restored.SelectedOperator["Name"]);

                // Without a state file the project keeps its own values.
                var fresh = Load();
                new StateSaver(fresh, TempFile()).LoadState();
                Assert.Equal("П-7", fresh.BoxVariables.Single().Value);
            }
            finally { File.Delete(file); }
        }

        static WeightInfo Stable(decimal w) => new WeightInfo(w, StableState.Stable);

        /// <summary>
        /// Trace for the first case with minimum 0.1: the unstable 0.5 is skipped, the first stable
        /// 0.5 prints, the repeat does not, 0.05 arms without printing, then 0.7, 0.2 and 0.7 each
        /// print, and 0 arms before the last 0.7 prints.
        /// </summary>
        static readonly WeightInfo[] Sequence =
            { new WeightInfo(0.5m, StableState.Unstable), Stable(0.5m), Stable(0.5m), Stable(0.05m), Stable(0.7m), Stable(0.2m), Stable(0.7m), Stable(0m), Stable(0.7m) };

        [Theory]
        // Prints once per stable weight at or above 0.1; another weight arms it again.
        [InlineData("Bizerba", new[] { 0.5, 0.7, 0.2, 0.7, 0.7 })]
        // Armed again only by a zero reading.
        [InlineData("ZeroWeightRequired", new[] { 0.5, 0.7 })]
        // Armed again by a reading below 0.3.
        [InlineData("LessThanMinimum", new[] { 0.5, 0.7, 0.7, 0.7 })]
        // One print per new revision, whatever the weight or stability; none before the first weighing.
        [InlineData("RevisionBased", new[] { 1.0, 3.0, 5.0 })]
        public void Weight_processor_prints_on_its_rule(string kind, double[] printed)
        {
            IWeightProcessor processor;
            var readings = Sequence;
            switch (kind)
            {
                case "Bizerba": processor = new BizerbaLikeWeightProcessor(0.1m); break;
                case "ZeroWeightRequired": processor = new ZeroWeightRequiredProcessor(0.1m); break;
                case "LessThanMinimum": processor = new LessThanMinimumWeightProcessor(0.3m); break;
                default:
                    processor = new RevisionBasedWeightProcessor();
                    // Weights are the indexes 0 to 5 with revisions 0,1,1,2,2,3. Prints fire at
                    // indexes 1, 3 and 5, where the revision first changes, and revision 0 never
                    // prints.
                    readings = new[] { 0UL, 1UL, 1UL, 2UL, 2UL, 3UL }.Select((rev, i) => new WeightInfo(i, StableState.Unstable) { Revision = rev }).ToArray();
                    break;
            }
            var fired = new List<decimal>();
            processor.Print += (s, e) => fired.Add(e.Weight.Weight);
            foreach (var reading in readings)
            {
                processor.AddWeigth(reading);
                // The processor keeps the latest reading as the same object, whether or not it
                // printed.
                Assert.Same(reading, processor.Weight);
            }
            // The expected weights come in as doubles because a C# attribute argument cannot be a
            // decimal, so they are converted here.
            Assert.Equal(printed.Select(x => (decimal)x), fired);
        }

        [Fact]
        public void Arguments_give_the_value_after_its_option()
        {
            // Options are looked up without the dash. "-p" takes the next argument as its value, a
            // trailing "-x" with no value gives an empty string, and an option not given gives
            // null.
            var args = new Arguments(new[] { "-p", "/tmp/a.spb", "-x" });
            Assert.Equal(("/tmp/a.spb", "", null), (args["p"], args["x"], args["q"]));
        }

        [Fact]
        public void Gs1_text_gets_the_bracket_syntax_of_the_barcode_library()
        {
            // Only the parentheses around the identifiers become square brackets; the digits and
            // data are unchanged.
            Assert.Equal("[01]04600000000017[21]ABC", BarcodeUtils.MakeValueForZintNetLib("(01)04600000000017(21)ABC"));
        }
    }
}
