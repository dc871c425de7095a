/*
 * Registers a FileLogger on a new file path, logs one error with an exception, and checks the text
 * in the file.
 */
using System;
using System.IO;
using BSLogs;
using Xunit;

namespace Tests
{
    public class LoggerTests
    {
        [Fact]
        public void FileLoggerWritesErrorWithExceptionText()
        {
            // The folder under a fresh GUID does not exist yet, so the test also needs the logger
            // to create it.
            var file = Path.Combine(Path.GetTempPath(), "bslogs-" + Guid.NewGuid().ToString("N"), "log.txt");
            Logger.RegisterLogger(new FileLogger(file));

            Logger.Error("Не могу проверить лицензию!", new InvalidOperationException("no answer"));

            string text;
            // The file is opened with ReadWrite sharing because the registered logger may still
            // hold it open.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
            Assert.Contains("[Error] Не могу проверить лицензию! System.InvalidOperationException: no answer", text);
        }
    }
}
