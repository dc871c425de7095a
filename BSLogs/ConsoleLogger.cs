using System;

namespace BSLogs
{
    /// <summary>
    /// Writes each message as one line to the console.
    /// </summary>
    public class ConsoleLogger : ILogger
    {
        public void Write(DateTime time, Logger.MessageType messageType, string message)
        {
            Console.WriteLine(Logger.FormatLine(time, messageType, message));
        }
    }
}
