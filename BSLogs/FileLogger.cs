using System;
using System.IO;

namespace BSLogs
{
    /// <summary>
    /// Appends each message as one line to a text file, creating the file's folder if needed.
    /// </summary>
    public class FileLogger : ILogger
    {
        private readonly string m_fileName;

        public FileLogger(string fileName)
        {
            m_fileName = fileName;
        }

        public void Write(DateTime time, Logger.MessageType messageType, string message)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(m_fileName));
            Directory.CreateDirectory(directory);
            // Shared, so that the log can be read meanwhile and a handle left open by an aborted
            // thread does not lock it.
            using (var writer = new StreamWriter(new FileStream(m_fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
            {
                writer.WriteLine(Logger.FormatLine(time, messageType, message));
            }
        }
    }
}
