/*
 * Records a snapshot of the project on each status event and hands it, as nine strings in Header
 * order, to whoever listens. AddRecord reads the project's selected product, operator, weight and
 * counters, then raises RecordAdded synchronously. JournalWriter subscribes in its constructor and
 * appends each record to a CSV file, so a writer must exist before the records it should keep. A
 * record raised with no writer attached is lost, and Dispose stops the writing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Common
{
    public enum JournalRecordStatus
    {
        Registrated,
        Reset,
        DeflateBox,
        Canceled,
        Repeated,
        Printed,
        BoxPrinted,
        ContainterPrinted,
    }

    /// <summary>
    /// The operation journal of a project. Each record notes the time, the status, the selected
    /// product and operator, the current weight and the counters.
    /// </summary>
    public class Journal
    {
        private readonly Project m_project;

        /// <summary>
        /// Raised synchronously from AddRecord; with no handler attached, the record goes nowhere.
        /// </summary>
        internal event Action<string[]> RecordAdded;

        /// <summary>
        /// The column order here must match the array built in AddRecord, since the writer puts
        /// this line above the records of a new file.
        /// </summary>
        internal static readonly string[] Header =
        {
            "Время", "Статус", "Номенклатура", "Оператор", "Вес",
            "Порций в ящике", "Вес ящика", "Ящиков на палете", "Палет",
        };

        public Journal(Project project)
        {
            m_project = project;
        }

        public void AddRecord(JournalRecordStatus status)
        {
            // Time is kept to the second, so two records in one second share a time. The status
            // field is the enum name, e.g. "BoxPrinted".
            string[] record =
            {
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                status.ToString(),
                Name(m_project.SelectedProduct),
                Name(m_project.SelectedOperator),
                m_project.Weight.ToString(CultureInfo.InvariantCulture),
                m_project.PortionCount.ToString(CultureInfo.InvariantCulture),
                m_project.BoxWeight.ToString(CultureInfo.InvariantCulture),
                m_project.BoxCount.ToString(CultureInfo.InvariantCulture),
                m_project.PalletCount.ToString(CultureInfo.InvariantCulture),
            };
            RecordAdded?.Invoke(record);
        }

        private static string Name(System.Data.DataRow row)
        {
            // A missing row, or a table without a Name column, gives an empty field, so the record
            // stays nine fields wide.
            return row != null && row.Table.Columns.Contains("Name") ? row["Name"].ToString() : string.Empty;
        }
    }

    /// <summary>
    /// Appends every record of a journal as one line to a CSV file (";"-separated, UTF-8, numbers
    /// with a "." decimal point), with a header line when the file is new, until disposed.
    /// </summary>
    public class JournalWriter : IDisposable
    {
        private readonly string m_fileName;
        private readonly Journal m_journal;
        private readonly object m_sync = new object();

        public JournalWriter(string fileName, Journal journal)
        {
            m_fileName = fileName;
            m_journal = journal;
            m_journal.RecordAdded += OnRecordAdded;
        }

        private void OnRecordAdded(string[] record)
        {
            // One writer handles its records one at a time, so the header check and the append of
            // one record never interleave with another's. Other writers on the same file are not
            // covered by this lock.
            lock (m_sync)
            {
                string directory = Path.GetDirectoryName(Path.GetFullPath(m_fileName));
                Directory.CreateDirectory(directory);

                StringBuilder text = new StringBuilder();
                // The header goes in only when the file is missing or empty; a file that already
                // has text is appended to as it is.
                if (!File.Exists(m_fileName) || new FileInfo(m_fileName).Length == 0)
                    text.AppendLine(Line(Journal.Header));
                text.AppendLine(Line(record));
                File.AppendAllText(m_fileName, text.ToString(), Encoding.UTF8);
            }
        }

        private static string Line(string[] fields)
        {
            // A field holding ';', a quote or a line break is quoted with inner quotes doubled:
            // a;b becomes "a;b", and say "hi" becomes "say ""hi""". Other fields pass unchanged.
            return string.Join(";", fields.Select(x =>
                x.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0 ? "\"" + x.Replace("\"", "\"\"") + "\"" : x));
        }

        public void Dispose()
        {
            // After this, records are no longer written. The file is opened only per record, so
            // there is nothing else to release.
            m_journal.RecordAdded -= OnRecordAdded;
        }
    }
}
