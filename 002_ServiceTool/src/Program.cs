/*
 * Starts the Windows Forms application on a single-threaded apartment thread and runs BaseForm as
 * the main window, logging startup and any exception that escapes the message loop.
 */
using ServiceTool.Logging;
using System;
using System.Windows.Forms;

namespace ServiceTool
{
    static class Program
    {
        static log LOG = new log("CommonLog");
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            LOG.Info("Started");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                Application.Run(new BaseForm());
            }
            catch (Exception ex)
            {
                // An exception leaving Application.Run ends the message loop; it is logged with
                // message and stack trace, and Main then returns.
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }

        }
    }
}
