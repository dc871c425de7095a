using System;
using System.Collections.Generic;

namespace BSLogs
{
    /// <summary>
    /// Static logging front. Every message goes, with its time and level, to every registered logger.
    /// </summary>
    public static class Logger
    {
        public enum MessageType
        {
            Trace,
            Info,
            Warning,
            Error
        }

        private static readonly List<ILogger> mS_loggers = new List<ILogger>();

        public static void RegisterLogger(ILogger logger)
        {
            lock (mS_loggers)
            {
                mS_loggers.Add(logger);
            }
        }

        public static void Message(MessageType messageType, string message)
        {
            var time = DateTime.Now;
            // One lock for all loggers keeps the lines of different threads whole and in order.
            lock (mS_loggers)
            {
                foreach (var logger in mS_loggers)
                {
                    logger.Write(time, messageType, message);
                }
            }
        }

        public static void Trace(string message) => Message(MessageType.Trace, message);

        public static void Trace(string format, params object[] args) => Message(MessageType.Trace, string.Format(format, args));

        public static void Info(string message) => Message(MessageType.Info, message);

        public static void Warning(string message) => Message(MessageType.Warning, message);

        public static void Error(string message) => Message(MessageType.Error, message);

        public static void Error(string format, params object[] args) => Message(MessageType.Error, string.Format(format, args));

        public static void Error(Exception exception) => Message(MessageType.Error, FormatException(exception));

        public static void Error(Exception exception, string message) => Message(MessageType.Error, message + " " + FormatException(exception));

        /// <summary>
        /// Without this overload a (string, Exception) call would bind to the format overload and lose the exception.
        /// </summary>
        public static void Error(string message, Exception exception) => Error(exception, message);

        /// <summary>
        /// The line that a logger writes for one message.
        /// </summary>
        internal static string FormatLine(DateTime time, MessageType messageType, string message)
        {
            return $"{time:yyyy-MM-dd HH:mm:ss.fff} [{messageType}] {message}";
        }

        /// <summary>
        /// Type, message and stack trace of the exception and its inner exceptions.
        /// </summary>
        public static string FormatException(Exception exception) => exception?.ToString();
    }
}
