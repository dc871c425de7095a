/*
 * Starts the program through its entry point or its main window and checks the settings, info and
 * mode screens against values written just before. SpdApp.Package turns ProjectXml into a project
 * file. RunMain passes command-line arguments and returns what its callback reads from the form,
 * and WithMainForm runs a body against an open main window. Settings are written through SpdApp
 * before the screen opens, because each screen reads them when it is shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SimplePackingDesktop;
using SimplePackingDesktop.Controls;
using Xunit;

[Collection("SimplePacking")]
public class StartAndScreensTests
{
    /// <summary>
    /// Two products listed out of alphabetical order and a single operator, with boxes and
    /// operators enabled. The mode screens' product list must come back sorted.
    /// </summary>
    const string ProjectXml = @"<Project Name=""Сыр весовой"">
  <Settings Width=""58"" Height=""40"" BoxEnabled=""true"" OperatorEnabled=""true"" />
  <Table Name=""Products""><Column Name=""Id"" Type=""Int32"" /><Column Name=""Name"" /><Column Name=""Identifier"" /><Column Name=""IdProductType"" Type=""Int32"" />
    <Row Id=""1"" Name=""Сыр"" Identifier=""4600000000017"" IdProductType=""1"" /><Row Id=""2"" Name=""Масло"" Identifier=""4600000000024"" IdProductType=""1"" /></Table>
  <Table Name=""Operators""><Column Name=""Id"" Type=""Int32"" /><Column Name=""Name"" /><Column Name=""Identifier"" /><Row Id=""1"" Name=""Иванов"" Identifier=""OP1"" /></Table>
</Project>";

    [Fact]
    public void StartWithProjectArgumentShowsSettingsWithThatPath()
    {
        var file = SpdApp.Package(ProjectXml);

        // With "-p file", the program opens on the settings screen showing that file's path.
        var shown = SpdApp.RunMain(form => SpdApp.Field<TextBox>((SettingsControlEx)SpdApp.Screen(form), "tbProjectFilePath").Text, "-p", file);

        Assert.Equal(file, shown);
        Assert.Equal(file, SpdApp.Get("CurrentProject"));
    }

    [Fact]
    public void ProjectArgumentIsRefusedWhileTheCurrentProjectIsInUse()
    {
        // The project.xml in the current project folder is held open with FileShare.None, so the
        // program cannot replace it.
        SpdApp.Set("CurrentProject", "before.spb");
        var dir = Path.Combine(SpdApp.SpdDir, "CurrentProject");
        Directory.CreateDirectory(dir);
        using (File.Open(Path.Combine(dir, "project.xml"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
        {
            var screen = SpdApp.RunMain(form => SpdApp.Screen(form), "-p", SpdApp.Package(ProjectXml));
            // No screen is returned, and CurrentProject keeps its earlier value.
            Assert.Null(screen);
        }
        Assert.Equal("before.spb", SpdApp.Get("CurrentProject"));
    }

    [Fact]
    public void SettingsScreenShowsTheSettings()
    {
        SpdApp.WithMainForm(form =>
        {
            // Settings are written before the click, because the settings screen reads them when
            // it opens.
            SpdApp.Set("CurrentProject", "/data/cheese.spb");
            SpdApp.Set("MinStableWeight", 1.5m);
            SpdApp.Set("WeightProcessor", Enum.Parse(SpdApp.Get("WeightProcessor").GetType(), "LessThanMinimum"));
            SpdApp.Set("SaveCounters", true);
            SpdApp.Set("FastPalletClosing", true);
            SpdApp.Set("AskNumberOfCopies", false);

            SpdApp.Click(form, "simpleButton2");
            var screen = Assert.IsType<SettingsControlEx>(SpdApp.Screen(form));
            Assert.Equal("/data/cheese.spb", SpdApp.Field<TextBox>(screen, "tbProjectFilePath").Text);
            Assert.Equal(1.5m, SpdApp.Field<NumericUpDown>(screen, "nudMinWeightG").Value);
            // LessThanMinimum must be shown as this item of the print mode list.
            Assert.Equal("Больше или равно заданному значению", SpdApp.Field<ComboBox>(screen, "cbPrintMode").SelectedItem.ToString());
            Assert.True(SpdApp.Field<CheckBox>(screen, "chbSaveCountersAndVariablesState").Checked);
            Assert.True(SpdApp.Field<CheckBox>(screen, "fastPalletClosingCheckBox").Checked);
            // checkBox1 reflects AskNumberOfCopies, which is false here.
            Assert.False(SpdApp.Field<CheckBox>(screen, "checkBox1").Checked);
        });
    }

    [Fact]
    public void InfoScreenShowsTheProgramAndItsVersion()
    {
        SpdApp.WithMainForm(form =>
        {
            // The request code needs Windows (system drive and WMI); under Mono it throws there.
            var error = Record.Exception(() => SpdApp.Click(form, "sbttnInfo"));
            // Only an exception thrown from Utils.GetUid is accepted; the screen must still be
            // shown.
            Assert.True(error == null || error.StackTrace.Contains("Utils.GetUid"), error?.ToString());

            var screen = Assert.IsType<InfoControlEx>(SpdApp.Screen(form));
            Assert.Equal("SimplePacking Desktop", SpdApp.Field<TextBox>(screen, "tbCaption").Text);
            Assert.Equal("1.0.0", SpdApp.Field<TextBox>(screen, "tbVersion").Text);
            Assert.Equal(new[] { "Стабильный", "Тестовый" }, SpdApp.Field<ComboBox>(screen, "comboBox1").Items.Cast<string>());
        });
    }

    [Theory]
    [InlineData("simpleButton4", typeof(SingleModeControl), "bttnPrint")]
    [InlineData("simpleButton3", typeof(GroupModeControl), "simpleButtonPlayPause")]
    public void ModeScreenOpensTheProjectInDemoMode(string button, Type screenType, string printButton)
    {
        // Turning the scanner off means no scanner port is opened for either mode.
        SpdApp.Set("CurrentProject", SpdApp.Package(ProjectXml));
        SpdApp.Set("IsUseScanner", false);

        SpdApp.WithMainForm(form =>
        {
            // No licence here: the program offers demo mode, answered Yes.
            SpdApp.AnsweringYes(() => SpdApp.Click(form, button));

            var screen = SpdApp.Screen(form);
            Assert.IsType(screenType, screen);
            Assert.Equal("Сыр весовой", SpdApp.Field<TextBox>(screen, "tbProjectName").Text);
            Assert.True(SpdApp.Field<Label>(screen, "lblDemo").Visible);
            // Products are listed sorted by name, even though ProjectXml lists them in the other
            // order.
            Assert.Equal(new[] { "Масло", "Сыр" }, SpdApp.Field<ComboBox>(screen, "cbProducts").Items.Cast<object>().Select(x => x.ToString()));
            Assert.Equal("Иванов", SpdApp.Field<ComboBox>(screen, "cbOperators").Text);
            Assert.True(SpdApp.Field<Button>(screen, printButton).Enabled);
        });
    }
}
