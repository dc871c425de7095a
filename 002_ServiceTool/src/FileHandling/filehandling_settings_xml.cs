/*
 * Saves and loads a settings table as XML through an open and a save dialog held as fields.
 * Opening a file makes it the default for the next save, and ClearFileNames resets both dialogs.
 * OpenFile expects a table named Settings with Setting and Value columns; XMLTableRow holds one
 * such pair.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Windows.Forms;

namespace ServiceTool.FileHandling
{
    class ST_XML
    {

        OpenFileDialog openFileDialog = new OpenFileDialog();
        SaveFileDialog saveFileDialog = new SaveFileDialog();

        ServiceTool.Logging.log LOG = new Logging.log("ErrorLog");
        public ST_XML()
        {
            openFileDialog.Filter = "Settings file|*.xml";
            saveFileDialog.Filter = "Settings file|*.xml";
            openFileDialog.Title = "Open settings file";
            saveFileDialog.Title = "Save settings";
            saveFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.CheckPathExists = true;
            openFileDialog.CheckFileExists = true;

            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        /// <summary>
        /// After this, the next save suggests "text" again.
        /// </summary>
        public void ClearFileNames() {
            openFileDialog.FileName = "";
            saveFileDialog.FileName = "";
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        public void SaveFile(DataTable table)
        {
            if (saveFileDialog.FileName == "")
            {
                saveFileDialog.FileName = "text";
            }


            DialogResult result = saveFileDialog.ShowDialog();
            if (result == DialogResult.OK && saveFileDialog.FileName != "")
            {
                // The DataSet name becomes the XML root element and the table name the element of
                // each row, so OpenFile finds the rows again only if the saved table is named
                // "Settings".
                DataSet writer = new DataSet("ServiceToolSettings");
                // A DataTable can belong to only one DataSet, so a copy is added because the table
                // may already be in one, such as a table returned by
                // OpenFile.
                writer.Tables.Add(table.Copy());
                // Write errors are not caught here and reach the caller.
                writer.WriteXml(saveFileDialog.FileName);
            }
        }
        public void OpenFile(out DataTable table)
        {
            table = null;
            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK && openFileDialog.FileName != "")
            {
                DataSet reader = new DataSet("ServiceToolSettings");
                // Read errors from an unreadable file are not caught here either.
                reader.ReadXml(openFileDialog.FileName);
                // The opened path becomes the save default, and the open dialog starts empty next
                // time.
                saveFileDialog.FileName = openFileDialog.FileName;
                openFileDialog.FileName = "";
                try
                {
                    // A missing Settings table, or a row lacking a Setting or Value column, throws
                    // in this block; the catch logs it and table stays null.
                    int TableLength= reader.Tables["Settings"].Rows.Count;
                    for (int i=0;i<TableLength;i++)
                    {
                        string setting = reader.Tables["Settings"].Rows[i]["Setting"].ToString();
                        string value = reader.Tables["Settings"].Rows[i]["Value"].ToString();
                    }
                    table = reader.Tables["Settings"];
                }
                catch (Exception exc)
                {
                    LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", exc.Message, exc.StackTrace));
                }
            }
        }
    }
    class XMLTableRow
    {
        public string Setting { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Both properties start empty rather than null.
        /// </summary>
        public XMLTableRow()
        {
            this.Setting = "";
            this.Value = "";
        }
        public XMLTableRow(string setting, string value)
        {
            this.Setting = setting;
            this.Value = value;
        }
    }
}
