/*
 * Builds one row for the log view and maps a numeric record type to a readable label.
 */
using System;

namespace ServiceTool
{
    public class LogMessagesTableRow
    {
        public DateTime Timestamp { get; set; }
        public int Type { get; set; }
        public string RecordType { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Record number in the log file, from 1; the log tab's filter boxes select a range of it.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Type is stored as given. Index is not set here and stays 0 until the caller assigns it.
        /// </summary>
        public LogMessagesTableRow(DateTime timestamp, int type, int recordType, string message)
        {
            Timestamp = timestamp;
            Type = type;
            // Codes 1 and 256 both give "Event". Any unlisted code, such as 7, is shown as its
            // number "7" rather than rejected.
            switch (recordType)
            {
                case 1:
                    RecordType = "Event";
                    break;
                case 2:
                    RecordType = "ATCMD";
                    break;
                case 3:
                    RecordType = "Coredump";
                    break;
                case 4:
                    RecordType = "EMPAL";
                    break;
                case 5:
                    RecordType = "EMPTL";
                    break;
                case 256:
                    RecordType = "Event";
                    break;
                case 257:
                    RecordType = "Logging";
                    break;
                default:
                    RecordType = recordType.ToString();
                    break;
            }
            Message = message;
        }
    }
}
