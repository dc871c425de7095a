/*
 * Keeps two kinds of text logs under the user's local application data folder. communication_log
 * appends lines to a single CommunicationLog.log, getText reads it back whole, and check_maxsize
 * trims it once it passes 10 MB; every method catches its own exceptions and writes them to the
 * console. modem_log writes one CSV file per object, named from its creation time, modem serial
 * and log type, and add turns each entry into exactly one line. getFile and getFileList read back
 * what sits in the ModemLogs folder.
 */
using System;
using System.Linq;
using System.IO;


namespace ServiceTool.FileHandling
{
    public class communication_log
    {
        /// <summary>
        /// Limit in megabytes; 10 * 1024 * 1024 gives 10,485,760 bytes.
        /// </summary>
        private static int maxFileSizeMB = 10;
        /// <summary>
        /// The lock is per instance, so it only serializes add calls made on the same object.
        /// </summary>
        private readonly object fileLock = new object();

        public void add(string text)
        {
            try
            {
                string cur_filename = "CommunicationLog.log";
                string file_path_name = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/" + cur_filename;
                // AppendAllText creates the file but not its folder, so the folder is created
                // first.
                if (!Directory.Exists((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/")) Directory.CreateDirectory((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/");
                lock (fileLock)
                {
                    System.IO.File.AppendAllText(file_path_name, text + Environment.NewLine);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(string.Format("Exception: {0}\r\nStack: {1}", exc.Message, exc.StackTrace));
            }
        }

        /// <summary>
        /// Returns "" when the folder is missing or the read fails, e.g. the folder exists but the
        /// file was never written.
        /// </summary>
        public string getText()
        {
            string cur_filename = "CommunicationLog.log"; ;
            string file_path_name = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/" + cur_filename;
            string text = "";
            try
            {
                if (Directory.Exists((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/"))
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

        public void check_maxsize()
        {
            try
            {
                string cur_filename = "CommunicationLog.log";
                string file_path_name = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/" + cur_filename;
                if (!Directory.Exists((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/")) Directory.CreateDirectory((Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/CommunicationLog/");

                FileInfo logFile = new FileInfo(file_path_name);
                // FileInfo.Length throws when the file does not exist yet; the catch only prints
                // it.
                if (logFile.Length > maxFileSizeMB * 1024 * 1024) {
                    // Maximale grootte overschreden dus verwijder het oudste kwart van de data
                    var lines = File.ReadAllLines(file_path_name).ToArray();
                    // The cut counts lines, not bytes: 1000 lines keep the last 750, while 3 lines
                    // give 3 / 4 = 0 and nothing is dropped.
                    File.WriteAllLines(file_path_name, lines.Skip(lines.Count() / 4));
                }
            }
            catch(Exception exc)
            {
                Console.WriteLine(string.Format("Exception: {0}\r\nStack: {1}", exc.Message, exc.StackTrace));
            }
        }
    }

    public class modem_log
    {
        string path;
        string subfilename;
        string LogType;
        string ModemSerial;

        public modem_log(string type, string modem_serial)
        {
            path = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + "/Quametec_Soil_and_Water/ModemLogs/";
            check_path();
            // Fixed at construction and ending in '_', so every add of this object goes to the
            // same file.
            this.subfilename = DateTime.Now.ToString("yyyyMMdd_HHmmss_");
            LogType = type;
            ModemSerial = modem_serial;
            // A null or empty type gets no header row.
            if(type != null && type != "") add("Timestamp;Type;Record;Message");
        }

        /// <summary>
        /// Makes sure the folder exists; if creating it fails, path falls back to a Program Files
        /// folder, and if that fails too, to the drive root.
        /// </summary>
        private void check_path()
        {
            try
            {
                char[] invalids = Path.GetInvalidPathChars();
                foreach (char ch in invalids)
                {
                    path.Replace(ch, '_');
                }
                if (!Directory.Exists((path))) Directory.CreateDirectory(path);
            }
            catch
            {
                path = "C:\\Program Files\\Quametec\\";
            }
            try {
                if (!Directory.Exists((path))) Directory.CreateDirectory(path);
            }
            catch
            {
                path = "C:\\";
            }
        }
        /// <summary>
        /// Replaces each character not allowed in a file name with '_', e.g. serial "A/B" becomes
        /// "A_B".
        /// </summary>
        private string check_filename(string cur_filename)
        {
            char[] invalids = Path.GetInvalidFileNameChars();
            foreach (char ch in invalids)
            {
                cur_filename = cur_filename.Replace(ch, '_');
            }
            return cur_filename;
        }

        public void add(string text)
        {
            try
            {
                string cur_filename = check_filename(this.subfilename + ModemSerial + "_" + this.LogType + ".csv");
                // Runs on every add, so a folder removed while the log is in use is created again.
                check_path();
                // Each '\r' and each '\n' becomes a full newline on its own, so a "\r\n" pair
                // turns into two.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"[\r\n]", Environment.NewLine,
                System.Text.RegularExpressions.RegexOptions.Multiline);

                // Removes lines made only of whitespace, which also drops the empty lines produced
                // by the previous step.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"^\s+$[\r\n]*", string.Empty,
                System.Text.RegularExpressions.RegexOptions.Multiline);
                // Remaining newlines become the "[newline]" marker, so "a\r\nb" is stored as
                // "a[newline]b" and each entry stays one CSV row.
                text = text.Replace(Environment.NewLine, "[newline]");

                    System.IO.File.AppendAllText(path + cur_filename, text+ Environment.NewLine);
            }
            catch(Exception exc)
            {
                Console.WriteLine(string.Format("Exception: {0}\r\nStack: {1}", exc.Message, exc.StackTrace));
            }
        }

        /// <summary>
        /// filename is relative to the log folder, as returned by getFileList; a missing file
        /// throws to the caller.
        /// </summary>
        public string[] getFile(string filename)
        {
            return System.IO.File.ReadAllLines(path + filename);
        }

        public string[] getFileList()
        {
            // Stays empty when the folder does not exist.
            string[] res = { };
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFiles(path);
                res = new string[Directory.GetFiles(path).Length];
                for (int i = 0; i < res.Length; i++) {
                    res[i] = Path.GetFileName(files[i]);
                }
                // By name, so oldest first: the order of GetFiles is not fixed (NTFS happens to sort).
                Array.Sort(res);
            }
            return res;
        }
    }
}
