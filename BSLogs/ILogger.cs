using System;

namespace BSLogs
{
    /// <summary>
    /// A destination of log messages, registered with Logger.RegisterLogger.
    /// </summary>
    public interface ILogger
    {
        void Write(DateTime time, Logger.MessageType messageType, string message);
    }
}
