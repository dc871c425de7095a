/*
 * Writes a DataTable to a semicolon-separated text file picked through a save dialog. The dialog
 * is built once in the constructor and reused by SaveFile, so the name chosen last time is offered
 * again on the next save.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Windows.Forms;

namespace ServiceTool.FileHandling
{
    class ST_CSV
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        public ST_CSV()
        {

            saveFileDialog.Filter = "CSV file|*.csv";
            saveFileDialog.Title = "Save CSV";
            saveFileDialog.CheckPathExists = true;

            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        public void SaveFile(DataTable dt)
        {
            // An empty name is replaced by "text" so the dialog opens with a suggestion; after a
            // save it keeps the chosen path instead.
            if (saveFileDialog.FileName == "")
            {
                saveFileDialog.FileName = "text";
            }
          
            DialogResult result =saveFileDialog.ShowDialog();
            // Cancel, or an empty name, writes nothing.
            if (result == DialogResult.OK && saveFileDialog.FileName != "")
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(saveFileDialog.FileName, false);
                int iColCount = dt.Columns.Count;

                for (int i = 0; i < iColCount; i++)
                {
                    // The header row holds each column's string form, separated by ';' with none
                    // after the last.
                    sw.Write(dt.Columns[i]);
                    if (i < iColCount - 1)
                    {
                        sw.Write(";");
                    }
                }
                sw.Write(sw.NewLine);

                foreach (DataRow dr in dt.Rows)
                {
                    for (int i = 0; i < iColCount; i++)
                    {
                        // DBNull cells write nothing but still get their separator, so every row
                        // has the same number of fields as the header.
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            sw.Write(dr[i].ToString());
                        }
                        if (i < iColCount - 1)
                        {
                            sw.Write(";");
                        }
                    }
                    sw.Write(sw.NewLine);
                }
                sw.Close();
            }
        }
    }
}
