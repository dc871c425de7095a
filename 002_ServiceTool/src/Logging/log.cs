/*
 * Writes named text logs, one file per name, under ToolLogFiles in the user's local application
 * data folder. Info, Error and Fatal each make three appends: a timestamp with the level, the
 * text, and a line of stars. Every append is also echoed to the console and followed by a size
 * check that drops the oldest quarter of lines once the file passes 10 MB. getText returns the
 * whole file, or an empty string if it cannot be read.
 */
using System;
using System.Linq;
using System.IO;


namespace ServiceTool.Logging
{
    public class log
    {
        private static int maxFileSizeMB = 10;
        private string logfile_name;

        public log(string logfileName) 
        {
            // The name is used as given, with ".log" added for the file.
            this.logfile_name = logfileName;
        }
       
        public void Info(string text)
        {
            // Timestamp as dd-MM-yyyy HH:mm:ss from the local clock.
            this.add(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + "  -  Info" + Environment.NewLine);
            this.add(text + Environment.NewLine);
            this.add("******************************************************************************" + Environment.NewLine);
        }

        public void Error(string text)
        {
            this.add(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + "  -  Error" + Environment.NewLine);
            this.add(text + Environment.NewLine);
            this.add("******************************************************************************" + Environment.NewLine);
        }

        public void Fatal(string text)
        {
            this.add(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + "  -  Fatal" + Environment.NewLine);
            this.add(text + Environment.NewLine);
            this.add("******************************************************************************" + Environment.NewLine);
        }
 
        /// <summary>
        /// Exceptions, e.g. a locked file, are printed to the console and the entry is lost.
        /// </summary>
        private void add(string text)
        {
            try
            {
                string cur_filename = this.logfile_name + ".log";
                string file_path_name = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/ToolLogFiles/" + cur_filename;
                if (!Directory.Exists((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/ToolLogFiles/")) Directory.CreateDirectory((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/ToolLogFiles/");
                System.IO.File.AppendAllText(file_path_name, text);
                Console.Write(text);

                FileInfo logFile = new FileInfo(file_path_name);
                // Checked after every append; 10 MB is 10,485,760 bytes.
                if (logFile.Length > maxFileSizeMB * 1024 * 1024) {
                    // Maximale grootte overschreden dus verwijder het oudste kwart van de data
                    var lines = File.ReadAllLines(file_path_name).ToArray();
                    // Counts lines, so 8 lines keep the last 6; WriteAllLines ends every kept line
                    // with a newline.
                    File.WriteAllLines(file_path_name, lines.Skip(lines.Count() / 4));
                }
            }
            catch(Exception exc)
            {
                Console.WriteLine(string.Format("Exception: {0}\r\nStack: {1}", exc.Message, exc.StackTrace));
            }
        }

        /// <summary>
        /// Returns "" when the folder is missing or the file cannot be read.
        /// </summary>
        public string getText()
        {
            string cur_filename = this.logfile_name;
            string file_path_name = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/ToolLogFiles/" + cur_filename + ".log";
            string text = "";
            try
            {
                if (Directory.Exists((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/ToolLogFiles/"))
                {
                    text = System.IO.File.ReadAllText(file_path_name);
                }
            }
            catch(Exception exc)
            {
                Console.WriteLine(string.Format("Exception: {0}\r\nStack: {1}", exc.Message, exc.StackTrace));
            }
            return text;
        }
    }
}
