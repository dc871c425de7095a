using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using ServiceTool.Logging;
using System.IO.Ports;

namespace ServiceTool.USB
{
    /// <summary>
    /// Owns one SerialPort. It opens and watches the port from a BackgroundWorker and raises
    /// DataReady, Message and ComPortMessage. Apart from the Message call in WriteBytes, these
    /// events are invoked without a null check, so handlers must be attached before use.
    /// </summary>
    class USB_driver
    {
        private SerialPort serialPort;
        private log LOG = new log("ErrorLog");
        public delegate void DataReadyEventHandler(byte[] data, int length);
        public event DataReadyEventHandler DataReady;
        public delegate void StringEventHandler(string message);
        public event StringEventHandler Message;
        public delegate void ModemConnectionStatusEventHandler(string text, bool state);
        public event ModemConnectionStatusEventHandler ComPortMessage;
        public bool ConnectionState = false;
        public string ComPort = "";
        public string ComPortSpeed = "";
        BackgroundWorker bgWorker = new BackgroundWorker();
        public int BytesWaiting = 0;

        public USB_driver()
        {
        }

        /// <summary>
        /// This is a DoWork handler. ComPort and ComPortSpeed must be set before it starts, and
        /// ComPortSpeed must parse as an int. A parse error is caught by the inner handler and ends
        /// the worker.
        /// </summary>
        public void USB_GetConnection(object sender, DoWorkEventArgs e)
        { // method to open the COM port connection and watch its status from the WorkerThread
            BackgroundWorker USBWorker = sender as BackgroundWorker;

            try
            {
                bool ComPortConnectionState = false;
                do
                { // wait for a valid COM port to be opened
                    try
                    {
                        // A new port object is built on each attempt: 8 data bits, no parity, one
                        // stop bit, no handshake.
                        serialPort = new SerialPort(ComPort, int.Parse(ComPortSpeed), Parity.None, 8, StopBits.One);
                        serialPort.Handshake = Handshake.None;
                        serialPort.DtrEnable = true;
                        serialPort.RtsEnable = false;
                        serialPort.WriteBufferSize = 4;
                        serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
                        serialPort.ErrorReceived += new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
                        serialPort.Open();
                        // The port counts as connected only after it has been closed and
                        // successfully opened a second time.
                        if (serialPort.IsOpen)
                        {
                            serialPort.Close();
                            Thread.Sleep(10);
                            if (!serialPort.IsOpen)
                            {
                                Thread.Sleep(10);
                                serialPort.Open();	
                                if (serialPort.IsOpen)
                                {
                                    ComPortConnectionState = true;
                                    Message("Serial port opened");
                                    }
                                else
                                {
                                    // The handlers are detached and the port disposed, so the next
                                    // attempt starts with a fresh object.
                                    serialPort.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
                                    serialPort.ErrorReceived -= new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
                                    serialPort.Dispose();
								    Message("Serial port closed");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {  // Oops!
                        LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
                        Message("Serial port closed");
                        // Any exception while opening ends the worker without a retry. The caller
                        // has to start it again.
                        return;
                    }
                    // A new attempt is made every 100 ms until the port is open or cancellation is
                    // requested.
                    Thread.Sleep(100);
                }
                while (((!ComPortConnectionState) && (!(USBWorker.CancellationPending == true))));

                // The port is polled every 500 ms. Each poll also raises ComPortMessage.
                while (checkConnection() && ((!(USBWorker.CancellationPending == true))))
                { // loop until we have no more valid connection or someone has cancelled
                    Thread.Sleep(500);
                }

                if (!checkConnection() || (USBWorker.CancellationPending == true))
                {  // if the connection has been silently closed or user closed the connection
                    try
                    {
                        // The handlers are detached and the port disposed, so a later run of the
                        // worker starts clean.
                        serialPort.Close();
                        serialPort.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
                        serialPort.ErrorReceived -= new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
                        serialPort.Dispose();
                        Message("Serial port closed");
                    }
                    catch (Exception ex)
                    { // oops!
                        LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
                        Message("Exception (USB 1)");
                    }
                    // Setting e.Cancel lets RunWorkerCompleted report the run as cancelled.
                    if (USBWorker.CancellationPending == true) e.Cancel = true;
                    checkConnection(); // this updates the GUI
                }
            }
            catch (Exception ex)
            { // Oops! 
                LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
                Message("Exception (USB 2)");
                if (USBWorker.CancellationPending == true) e.Cancel = true;
                checkConnection();
            }
        }

        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        { // method to read data from the serial port (a seperate thread)
            while (checkConnection())
            {
                byte[] serialBuffer = new byte[4096]; // create a temporary buffer
                byte[] localBuffer = new byte[2048];
                
                int p = 0;
                try
                {
                    do
                    {
                        Thread.Sleep(5); // wait while the serialbuffer gets filled
                        int n = serialPort.Read(localBuffer, 0, BytesWaiting = serialPort.BytesToRead);
                        Buffer.BlockCopy(localBuffer, 0, serialBuffer, p, n);
                        p += n; // total number of data received
                    }
                    while (serialPort.BytesToRead > 0);

                    DataReady(serialBuffer, p); // pass the data back to the client
                }
                catch (Exception ex)
                {
                    LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
                }
            }
        }

        private void serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Message($"SerialPort Error: {e.EventType.ToString()}");
        }

        /// <summary>
        /// SerialPort raises this on a worker thread, so DataReady handlers run off the UI thread.
        /// Reads repeat in 5 ms steps until the input is empty, and what is read goes out in blocks
        /// of at most 4096 bytes.
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            byte[] serialBuffer = new byte[4096]; // create a temporary buffer
            byte[] localBuffer = new byte[2048];
                
            int p = 0;
            try
            {
                do
                {
                    Thread.Sleep(5); // wait while the serialbuffer gets filled
                    BytesWaiting = sp.BytesToRead;
                    int n = sp.Read(localBuffer, 0, Math.Min(BytesWaiting, Math.Min(localBuffer.Length, serialBuffer.Length - p)));
                    Buffer.BlockCopy(localBuffer, 0, serialBuffer, p, n);
                    p += n; // total number of data received
                    if (p == serialBuffer.Length)
                    { // buffer full: pass this block on and continue with a new one
                        DataReady(serialBuffer, p);
                        serialBuffer = new byte[4096];
                        p = 0;
                    }
                }
                while (sp.BytesToRead > 0);

                // Only the first p bytes of the 4096-byte array are valid data.
                DataReady(serialBuffer, p); // pass the data back to the client
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Nothing is raised while serialPort is null. Otherwise every call raises ComPortMessage
        /// with the action to offer: "Disconnect" while open, "Connect" while closed.
        /// </summary>
        public bool checkConnection()
        { // method to retrieve COM port connection status from the WorkerThread
            if (serialPort == null)
            {
                this.ConnectionState = false;
                return false;
            }

            if (serialPort.IsOpen)
            {
                ComPortMessage("Disconnect", true);
                ConnectionState = true;
                return true;
            }
            else
            {
                ComPortMessage("Connect", false);
                ConnectionState = false;
                return false;
            }
        }

        /// <summary>
        /// Does nothing if the port is missing or closed. Otherwise it blocks the caller for about
        /// 20 ms, plus up to 2 s while the output drains. A drain timeout is reported only through
        /// Message.
        /// </summary>
        public void WriteBytes(byte[] data, int length)
		{
			DateTime timeout = DateTime.Now.AddSeconds(3);

			try
			{
				if (this.serialPort != null)
				{
					if (serialPort.IsOpen)
					{
							Thread.Sleep(20);
							serialPort.Write(data, 0, length);
							timeout = DateTime.Now.AddSeconds(2);
							while ((serialPort.BytesToWrite > 0) && (timeout > DateTime.Now))
							{
								Thread.Sleep(5); //wait while the serialbuffer gets emptied
							}
							if (timeout <= DateTime.Now)
							{
								if (Message != null)
								{
									// The time shown is the deadline that passed, not the moment
									// the check ran.
									Message("Write error (timeout: " + timeout.ToString("hh:mm:ss.fff") + ")");
								}
							}
					}
				}
			}
			catch (Exception ex)
			{
				LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
			}
		}
    }
}
