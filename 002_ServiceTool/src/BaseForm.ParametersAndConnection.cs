/*
 * Moves device parameters between the settings grids and a serial-connected modem, and runs the
 * background workers that carry the traffic. Most read and write requests go into TxMessageQueue;
 * bgWorker_TransmitQueue takes the head message, sends it through EMP_ApplicationLayer as a read,
 * write or logger frame, waits for the transport ack and any data reply, retries when asked, and
 * then removes it. The workers and other handlers coordinate through shared flags such as
 * IsTxMessageQueueSending, DataReceivedAfterAck, MessageDoRetry and TxMessageQueueStarted.
 * bgWorker_DoWork opens the link from the saved settings, transport callbacks write hex dumps to
 * the communication log, and SetModemConnectionStatus updates the GUI on each link change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ServiceTool.ATControl;
using ServiceTool.MIVOTO;
using ServiceTool.FileHandling;
using ServiceTool.GUI_interactions;
using ServiceTool.ModemLog;
using ServiceTool.Ralrarex_Communication;
using ServiceTool.LoggerTestNS;
using ServiceTool.ProductionTestNS;
using ServiceTool.ProductionTest;
using ServiceTool.Logging;
using System.Linq.Expressions;

namespace ServiceTool
{
    public partial class BaseForm : Form
    {
        /// <summary>
        /// Sends a parameter read request at once, bypassing TxMessageQueue, and then writes a
        /// readable line to the communication log. The payload is the id as two big-endian bytes,
        /// so only ids up to 0xFFFF travel whole. frameType defaults to 3, and the transmit worker
        /// relies on that default.
        /// </summary>
        private void GetParameterByID(uint paramID, uint frameType = 3)
        {
            byte[] payload = new byte[2];
            uint port = 0;
            uint id = paramID;
            payload[0] = ((byte)(id >> 8));
            payload[1] = ((byte)(id & 0xFF));

            // Any id above 110 is sent with port = id - 110, and ids of 110 or less go to port 0.
            // Example: 0x13 (19) gives port 0, while 0x100 (256) gives port 146.
            if (id > 110)   // logger parameter?
                port = id - 110;

            // The request is sent before logging, so a failure in the name lookup below cannot
            // stop it.
            EMP_ApplicationLayer.SendData(payload, 2, frameType, port);
            try
            {
                // 57344 is 0xE000. Ids strictly between it and 61424 are logged as main status log
                // reads, and ids strictly between 0xB200 and 0xB300 as extension board status log
                // reads, each with the decimal start address.
                if (id > 57344 && id < 61424)
                    addCommunicationLog("Get param: main status log (start address: " + id + ")");
                else if (id > 0xB200 && id < 0xB300)
                    addCommunicationLog("Get param: extensionboard status log (start address: " + id + ")");
                else
                {
                    // Enum.GetName returns null when the number matches no named Parameters
                    // member, so such ids are logged by number.
                    if(string.IsNullOrEmpty(System.Enum.GetName(typeof(Parameters), (Parameters)id)))
                        addCommunicationLog("Get param: " + id);
                    else
                        addCommunicationLog("Get param: " + System.Enum.GetName(typeof(Parameters), (Parameters)id));
                }
             }
            catch(Exception exp)
            {
                // If the logging itself throws, the error goes to LOG and the plain numeric line
                // is written instead, so the request still shows up in the communication log.
                LOG.Error($"Exception: {exp.Message}\r\nStack: {exp.StackTrace}");
                addCommunicationLog("Get param: " + id);
            }
        }
        /// <summary>
        /// Sends a parameter write at once: two big-endian id bytes followed by data, with frame
        /// type 4 by default. data must not be null, because its length sizes the payload; the
        /// transmit worker calls this only for messages that carry data.
        /// </summary>
        private void SendParameterByID(uint paramID, byte[] data, uint frameType = 4)
        {
            byte[] payload = new byte[2 + data.Length];
            uint port = 0;
            uint id = paramID;
            payload[0] = ((byte)(id >> 8));
            payload[1] = ((byte)(id & 0xFF));

            // Example: id 0x0020 with data {0x05} gives the payload {0x00, 0x20, 0x05}.
            System.Buffer.BlockCopy(data, 0, payload, 2, data.Length);
            
            // Same port rule as in GetParameterByID: ids above 110 go to port id - 110.
            if (id > 110)   // logger parameter?
                port = id - 110;
            EMP_ApplicationLayer.SendData(payload, payload.Length, frameType, port);
            try
            {
                // Unlike the read path, a logging failure here adds no fallback line to the
                // communication log.
                if (System.Enum.GetName(typeof(Parameters), (Parameters)id) != null)
                    addCommunicationLog("Set param: " + System.Enum.GetName(typeof(Parameters), (Parameters)id));
                else
                    addCommunicationLog("Set param: " + id);

            }
            catch (Exception exp)
            {
                LOG.Error($"Exception: {exp.Message}\r\nStack: {exp.StackTrace}");
            }
        }
        /// <summary>
        /// Clears each row of the display chosen by the clicked button and queues a read for it.
        /// sender must be a Button whose Tag holds, as text, an index into dspDisplays; anything
        /// else throws.
        /// </summary>
        private void BaseForm_readSettings(object sender)
        {
            Button btn = sender as Button;

            checkExtensionBoardPresent();    // the following settings are dependend of the presence of the extension board

            Thread.Sleep(2);
            // Recomputed for each row. It is false only for the extension hardware and software
            // version rows while _modemInfo reports no extension board, so those two rows are
            // skipped.
            bool ExtensionBoardPresent = true;
            // request all params from device
            foreach (SettingsTableRow item in dspDisplays[Int32.Parse(btn.Tag.ToString())].SettingsTable)
            {
                Parameters id = item.ID;
                // Every row is cleared, including the rows that are skipped below.
                item.Value = "";
                ExtensionBoardPresent = true;
                if ((Parameters.ExtHardwareVersion == id) && !_modemInfo.ExtensionBoardPresent)
                    ExtensionBoardPresent = false;
                if ((Parameters.ExtSoftwareVersion == id) && !_modemInfo.ExtensionBoardPresent)
                    ExtensionBoardPresent = false;

                if (ExtensionBoardPresent)
                {
                    // Temperature rows are never requested here. Other rows go through
                    // LoggerRequest with their own request object, and all remaining ids are
                    // queued as plain reads.
                    if (id != Parameters.Temperature && id != Parameters.Other)
                    {
                        AddMessageToQueue((uint)id);
                    }
                    else if (id == Parameters.Other)
                    {
                        LoggerRequest(item.LoggerRequest);
                    }
                }
            }
        }
        /// <summary>
        /// Converts the display text of one parameter into device bytes and queues a write. When
        /// the text cannot be converted, it sends an immediate read of the parameter instead,
        /// queues nothing and returns false. A true result means only that the write was queued,
        /// not that the device accepted it.
        /// </summary>
        private bool BaseForm_SendSettings(Display disp, Parameters paramID)
        {
            byte[] txdata = null;
            char[] convData = null;

            // The encryption key is not taken from the grid: each char of a fixed literal is cast
            // to one byte.
            if (paramID == Parameters.EncryptionKey)
            {
                convData = "<encryption_key>".ToCharArray();
                txdata = new byte[convData.Length];
                {
                    for (int i = 0; i < convData.Length; i++)
                        txdata[i] = (byte)convData[i];
                }
            }
            else
            {
                // Single throws InvalidOperationException unless exactly one row of the display
                // has this id.
                SettingsTableRow disp_line = disp.SettingsTable.Where(t => t.ID == paramID).Single();

                {
                    switch (disp_line.CellType)
                    {
                        // Only the exact lowercase strings "true" and "false" are accepted; "True"
                        // or an empty value triggers the re-read.
                        case ColumnTypes.Boolean:
                            txdata = new byte[1];
                            if (disp_line.Value == "true")
                                txdata[0] = 1;
                            else if (disp_line.Value == "false")
                                txdata[0] = 0;
                            else
                            {
                                GetParameterByID((uint)paramID, 3);
                                return false;
                            }
                            break;
                        // The byte sent is the position of Value in Values. Example: with Values
                        // {"Off", "On"}, the Value "On" gives 1; a value not in the list gives the
                        // number of entries, 2 here.
                        case ColumnTypes.Enum:
                            txdata = new byte[1];
                            uint valueIndex = 0;
                            foreach (string kv in disp_line.Values)
                            {
                                if (disp_line.Value == kv)
                                {
                                    break;
                                }
                                valueIndex++;
                            }
                            txdata[0] = (byte)valueIndex;
                            break;
                        case ColumnTypes.Integer:
                            // This allocation is kept only by the 1-byte branch and the text
                            // branch. The other branches replace txdata with an array sized by the
                            // parsed type, so MaxLength 3 sends 4 bytes and MaxLength 5 to 8 sends
                            // 8 bytes.
                            txdata = new byte[disp_line.MaxLength];
                            if (disp_line.MaxLength == 1)
                            {
                                short ival;
                                // The value is parsed as a 16-bit number and only its low byte is
                                // kept. Example: "300" sends 0x2C and "-1" sends 0xFF.
                                if (Int16.TryParse(disp_line.Value, out ival))
                                    txdata[0] = (byte)ival;
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else if (disp_line.MaxLength <= 2)
                            {
                                short sval;
                                // BitConverter gives host byte order; on little-endian hosts such
                                // as x86 and x64, Reverse turns it into big-endian. Example: 258
                                // gives {0x02, 0x01}, reversed to {0x01, 0x02}. A MaxLength of 0
                                // also lands in this branch.
                                if (Int16.TryParse(disp_line.Value, out sval))
                                    txdata = BitConverter.GetBytes(sval).Reverse().ToArray();
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else if (disp_line.MaxLength <= 4)
                            {
                                int ival;
                                if (Int32.TryParse(disp_line.Value, out ival))
                                    txdata = BitConverter.GetBytes(ival).Reverse().ToArray();
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else if (disp_line.MaxLength <= 8)
                            {
                                long ival;
                                if (Int64.TryParse(disp_line.Value, out ival))
                                    txdata = BitConverter.GetBytes(ival).Reverse().ToArray();
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else
                            {
                                // Above 8 bytes the value is sent as text: each char becomes one
                                // byte, and the rest up to MaxLength is filled with zeros. Value
                                // must not be null here, because this case does not replace null
                                // with an empty string.
                                convData = disp_line.Value.ToCharArray();
                                if (convData.Length <= disp_line.MaxLength)
                                {
                                    int i = 0;
                                    for (i = 0; i < convData.Length; i++)
                                        txdata[i] = (byte)convData[i];
                                    for (; i < disp_line.MaxLength; i++)
                                        txdata[i] = (byte)0;
                                }
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            break;
                        case ColumnTypes.UInteger:
                            txdata = new byte[disp_line.MaxLength];
                            if (disp_line.MaxLength == 1)
                            {
                                ushort sval;
                                // The widths match the signed case, but unsigned parsing rejects
                                // negative text, so "-1" triggers the re-read instead of sending
                                // 0xFF.
                                if (UInt16.TryParse(disp_line.Value, out sval))
                                    txdata[0] = (byte)sval;
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else if (disp_line.MaxLength <= 2)
                            {
                                ushort sval;
                                if (UInt16.TryParse(disp_line.Value, out sval))
                                    txdata = BitConverter.GetBytes(sval).Reverse().ToArray();
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else if (disp_line.MaxLength <= 4)
                            {
                                uint ival;
                                if (UInt32.TryParse(disp_line.Value, out ival))
                                    txdata = BitConverter.GetBytes(ival).Reverse().ToArray();
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else if (disp_line.MaxLength <= 8)
                            {
                                ulong ival;
                                if (UInt64.TryParse(disp_line.Value, out ival))
                                    txdata = BitConverter.GetBytes(ival).Reverse().ToArray();
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            else
                            {
                                if (disp_line.Value == null)
                                    disp_line.Value = "";
                                // Trailing NUL and space characters are trimmed before the length
                                // check, and the remainder is padded with spaces rather than
                                // zeros. Example: "AB" followed by two NULs, with MaxLength 10,
                                // sends 'A', 'B' and eight space bytes.
                                convData = disp_line.Value.TrimEnd('\0', ' ').ToCharArray();
                                if (convData.Length <= disp_line.MaxLength)
                                {
                                    int i = 0;
                                    for (i = 0; i < convData.Length; i++)
                                        txdata[i] = (byte)convData[i];
                                    for (; i < disp_line.MaxLength; i++)
                                        txdata[i] = (byte)' ';
                                }
                                else
                                {
                                    GetParameterByID((uint)paramID, 3);
                                    return false;
                                }
                            }
                            break;
                        case ColumnTypes.String:
                            // Text is sent untrimmed, and unused bytes keep the zero value of the
                            // new array. Each char is cast to a byte, so only its low 8 bits
                            // survive.
                            txdata = new byte[disp_line.MaxLength];
                            if (disp_line.Value == null)
                                disp_line.Value = "";
                            convData = disp_line.Value.ToString().ToCharArray();

                            if (convData.Length > disp_line.MaxLength)
                            {
                                GetParameterByID((uint)paramID, 3);
                                return false;
                            }

                            for (int i = 0; i < convData.Length; i++)
                                txdata[i] = (byte)convData[i];
                            break;
                    }
                }
            }
            // If CellType matches no case, txdata is still null when it is queued here.
            AddMessageToQueue((uint)paramID, txdata);
            return true;
        }
        /// <summary>
        /// Starts a barometer reading and blocks the calling thread, polling every 100 ms with no
        /// time limit, until the reading is ready. It then shows the value text.
        /// </summary>
        private void getExternalBaro()
        {
            baro.start( true);
            while (!baro.isReady())
                Thread.Sleep(100);

            gui.setText(txtBaroRefLastValue, baro.getValueString());
        }

        public void StartConnectionThread()
        {
            // The handler is removed before it is added, so DoWork keeps a single subscription
            // also when the worker ended by itself.
            if (!bgWorker.IsBusy)
            {
                bgWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
                bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
                // RunWorkerAsync returns at once; bgWorker_DoWork then runs on a thread-pool
                // thread.
                bgWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// CancelAsync only sets CancellationPending, and the worker keeps running until its DoWork
        /// code returns. The status is shown as disconnected at once, without waiting for that.
        /// </summary>
        private void StopConnectionThread()
        {
            if (bgWorker.IsBusy)
            {
                bgWorker.CancelAsync();
                bgWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);

                SetModemConnectionStatus("Modem not connected", false);
            }
        }
        /// <summary>
        /// Starts the queue worker. RunWorkerAsync throws InvalidOperationException on a busy
        /// worker, and each call adds another DoWork subscription, so this must run once while
        /// bgWorkerTransmit is idle.
        /// </summary>
        private void StartConnectionReceiverThread()
        {
            bgWorkerTransmit.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_TransmitQueue);
            bgWorkerTransmit.WorkerSupportsCancellation = true;
            bgWorkerTransmit.RunWorkerAsync();
        }

        /// <summary>
        /// Records the link state and resets the GUI around it. The label shows one of two fixed
        /// texts chosen by state. The modem log, logger data, logger test, AT test and sensor CSV
        /// activities are stopped on every call, on connect as well as on disconnect.
        /// </summary>
        private void SetModemConnectionStatus(string text, bool state)
        {
            ModemConnectionStatus = state;
            
            if (state)
            {
                gui.setText(txtCommunicationString, "Modem connected");
                gui.setColor(txtCommunicationString, Color.Black);
            }
            else
            {
                gui.setText(txtCommunicationString, "Modem not connected");
                gui.setColor(txtCommunicationString, Color.Red);
            }

            // The production test is aborted only when the modem is reported connected. &
            // evaluates both operands, and neither of them has side effects.
            if (ptest != null & state)
                ptest.abort();

            if (ModemLog != null)
                ModemLog.stop();
            if(loggerData != null)
                loggerData.stop();
            if(loggerTest != null)
                loggerTest.stopTest();
            if (at != null)
                at.abort_test();
            if (sensorCsvData != null)
                sensorCsvData.abort();

            // enableGui runs last, so the controls follow the new state only after all activities
            // have been told to stop.
            enableGui(state);
        }
        /// <summary>
        /// Only a lost COM link changes anything, and it is passed on as a modem disconnect. The 25
        /// ms pause happens in both cases.
        /// </summary>
        private void SetComConnectionStatus(string text, bool state)
        {
            if (!state)
                SetModemConnectionStatus("Modem not connected", false);
            Thread.Sleep(25);
        }
       /// <summary>
		/// /// background thread for sending messages to the device
		/// /// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bgWorker_TransmitQueue(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs until the USB link drops or cancellation is requested. It sends one queued
            // message at a time and keeps it at the head of TxMessageQueue until its attempts end.
            // When the queue has been quiet for 10 seconds it polls the device, and a timeout of
            // that poll marks the modem disconnected.
            BackgroundWorker worker = sender as BackgroundWorker;
            
            DateTime last = DateTime.Now;
            DateTime reset = DateTime.Now;
            bool WaitForResponse;
            DateTime startTime = new DateTime(); ;
            // Alternates between ModemStatus and AirPressure for the idle polls. The first poll
            // asks for AirPressure, because the value is toggled before it is used.
            Parameters ModemStatusIndex = Parameters.ModemStatus;

            int waitTime;
            while (true)
            {
                // A lost link and a cancel end the worker in the same way: retries stop and the
                // modem is marked disconnected.
                if (!EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.USB_Device.checkConnection() || worker.CancellationPending)
                {
                    e.Cancel = true;

                    MessageDoRetry = false;
                    SetModemConnectionStatus("Modem not connected", false);
                    break;
                }

                // IsTxMessageQueueSending works as a busy flag shared with other code. While it is
                // set nothing is sent, and the else branch below may clear it after 11 seconds.
                if (!IsTxMessageQueueSending)
                {
                    if (TxMessageQueue.Count() > 0)
                    {
                        ModemMessage MessageToBeSend = TxMessageQueue.First();
                        // Attempt loop: the first attempt sends at once, and later attempts wait
                        // 1100 ms first. It repeats only while MessageDoRetry is true, so with the
                        // counter check there are at most four sends, for counter values 0 to 3.
                        MessageDoRetryCounter = 0;
                        do
                        {
                            Thread.Sleep(10);
                            Console.Write("Data send: ");
                            Console.WriteLine(new Support.support().ByteArrayToString(MessageToBeSend.Data));

                            // DataReceivedAfterAck is cleared before sending, so a flag left set
                            // by an earlier exchange cannot end the wait below.
                            WaitForResponse = MessageToBeSend.WaitForData;
                            DataReceivedAfterAck = false;
                            TxMessageQueueStarted = true;
                            IsTxMessageQueueSending = true;
                            // Messages with a port go out raw with frame type 7, and
                            // MessageDoRetry is cleared right after sending, so no retry is asked
                            // for here. Other messages become a read when Data is null and a write
                            // otherwise.
                            if (MessageToBeSend.Port > 0)
                            {
                                addCommunicationLog("Logger message");

                                EMP_ApplicationLayer.SendData(MessageToBeSend.Data, MessageToBeSend.Data.Length, 7, (uint)MessageToBeSend.Port);
                                MessageDoRetry = false;
                            }
                            else if (MessageToBeSend.Data == null)
                            {
                                GetParameterByID(MessageToBeSend.ParameterID);
                            }
                            else
                            {
                                SendParameterByID(MessageToBeSend.ParameterID, MessageToBeSend.Data);
                            }
                            // Waits while the transport is FALSE (an ack is awaited) and leaves once it
                            // is acknowledged or TIMEOUT.
                            while (EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.txReady == TxReady.FALSE && !worker.CancellationPending)
                            {
                                Thread.Sleep(25);
                            }

                            // On an ack timeout, a logger message just gives up this message. A
                            // port 0 message clears the whole queue and marks the modem
                            // disconnected.
                            if (EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.txReady == TxReady.TIMEOUT)
                            {
                                MessageDoRetry = false;

                                TxMessageQueueStarted = false;
                                DataReceivedAfterAck = false;
                                IsTxMessageQueueSending = false;

                                addCommunicationLog("Ack receive timeout detected!!!");
                                if (MessageToBeSend.Port == 0)
                                {
                                    TxMessageQueue.Clear();
                                    SetModemConnectionStatus("Modem not connected", false);
                                }
                            }
                            else
                            {
                                startTime = DateTime.Now;
                                // waitTime is in seconds. Logger replies get their whole retry
                                // budget plus 5: with LoggerResponseTimeout 20 and LoggerRetries 2
                                // it is 20 * 3 + 5 = 65 seconds.
                                waitTime = 10; // poll and params
                                if (MessageToBeSend.Port > 0)    // wait for logger data
                                {
                                    waitTime = (LoggerResponseTimeout * (LoggerRetries + 1)) + 5; // timeout for replies from logger
                                }

                                // Messages that expect no data skip this wait, so the elapsed time
                                // stays under waitTime and the timeout branch below is not taken.
                                while ((WaitForResponse) && (!DataReceivedAfterAck) && ((startTime.AddSeconds(waitTime) > DateTime.Now)) && !worker.CancellationPending)
                                {
                                    Thread.Sleep(25);
                                }
                                DataReceivedAfterAck = false;

                                // Only elapsed time decides this branch; whether data arrived is
                                // not checked again.
                                if ((startTime.AddSeconds(waitTime) <= DateTime.Now))
                                {
                                    MessageDoRetry = false;

                                    TxMessageQueueStarted = false;
                                    DataReceivedAfterAck = false;
                                    IsTxMessageQueueSending = false;

                                    addCommunicationLog("Data receive timeout detected!!!");
                                    if (MessageToBeSend.Port == 0)
                                    {
                                        TxMessageQueue.Clear();

                                        SetModemConnectionStatus("Modem not connected", false);
                                    }
                                }
                            }

                            if (worker.CancellationPending)
                            {
                                MessageDoRetry = false;
                                e.Cancel = true;
                                return;
                            }
                           // This check runs before the increment, so the pause comes before every
                           // resend but not before the first send.
                           if (MessageDoRetryCounter != 0) 
                            {
                                addCommunicationLog("MessageDoRetryCounter = " + MessageDoRetryCounter ); // wait here before resend
                                Thread.Sleep(1100); // MAX_NACK_TIME_OUT -> 1000ms in MSP430 code
                            }
                            MessageDoRetryCounter++;
                        }
                        while (MessageDoRetry && (MessageDoRetryCounter <= 3));

                        // Cleared so that a retry request left over from this message cannot
                        // affect the next one.
                        MessageDoRetry = false;

                        try
                        {
                            // The message is removed only after all attempts, which keeps it at
                            // the head of the queue meanwhile. Exceptions from the removal are
                            // only logged.
                            TxMessageQueue.Remove(MessageToBeSend);
                        }
                        catch (Exception exp)
                        {
                            LOG.Error($"Exception: {exp.Message}\r\nStack: {exp.StackTrace}");
                        }
                        // Restarts the 10-second idle timer, so polls begin only after 10 quiet
                        // seconds.
                        last = DateTime.Now;
                    }
                    else
                    {
                        // Idle polling starts only after a queued message has been sent, which
                        // sets TxMessageQueueStarted. It stops again when a poll timeout or a
                        // queue timeout clears that flag.
                        if ((last.AddSeconds(10) <= DateTime.Now) && TxMessageQueueStarted)
                        {
                            for (int i = 0; i < 6; i++)
                                gui.setVisible(pbReadingLoggerData[i], false);
                            commLog.check_maxsize();
                            // The poll claims the busy flag and is sent directly, not through the
                            // queue. Here only a timeout clears the flag; otherwise, as far as
                            // this method goes, it stays set until the 11-second fallback clears
                            // it.
                            IsTxMessageQueueSending = true;
                            if (ModemStatusIndex == Parameters.ModemStatus)
                                ModemStatusIndex = Parameters.AirPressure;
                            else
                                ModemStatusIndex = Parameters.ModemStatus;

                            DataReceivedAfterAck = false;

                            GetParameterByID((uint)ModemStatusIndex);
                            last = DateTime.Now;

                            while (EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.txReady == TxReady.FALSE && !worker.CancellationPending)
                            {
                                Thread.Sleep(10);
                            }

                            if ((EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.txReady == TxReady.TIMEOUT) && !worker.CancellationPending)
                            {
                                TxMessageQueueStarted = false;
                                IsTxMessageQueueSending = false;

                                addCommunicationLog("Timeout detected!");
                                SetModemConnectionStatus("Modem not connected", false);
                            }

                            if (worker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }
                        }
                        // Extra pause while idle, on top of the 10 ms and 50 ms sleeps below.
                        Thread.Sleep(40);
                    }
                    Thread.Sleep(10);
                    reset = DateTime.Now;
                }
                else
                {
                    // Fallback for a stuck flag: reset is updated on every pass that is not
                    // blocked, so if the busy flag stays set for more than 11 seconds, the worker
                    // clears it and resumes.
                    if (reset.AddSeconds(11) < DateTime.Now)
                    {
                        IsTxMessageQueueSending = false;
                    }

                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Starts the serial connection on the worker thread. If no COM port is saved, nothing
        /// happens and the worker completes at once.
        /// </summary>
        private void bgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (!string.IsNullOrEmpty(Properties.Settings.Default.ComPort))
            {
                worker.WorkerSupportsCancellation = true;
                worker.WorkerReportsProgress = true;
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.USB_Device.ComPort = Properties.Settings.Default.ComPort;
                // ServiceSpeed is an index into the baud list that frmSerialPort returns, not a
                // baud rate itself.
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.USB_Device.ComPortSpeed = new frmSerialPort(this).getBauds()[Properties.Settings.Default.ServiceSpeed];
                Thread.Sleep(100);
                // The worker's sender and event arguments are passed on, and the call is
                // synchronous, so the connection code runs on this worker thread.
                EMP_ApplicationLayer.EMP_StartConnection(sender, e);
            }
        }

        /// <summary>
        /// A message that starts with "Serial port closed" empties the queue and turns the COM
        /// label red. Any other message shows the port name in green while the link is up. Every
        /// message is logged.
        /// </summary>
        private void USB_Device_Message(String message)
        {
            if (message.StartsWith("Serial port closed"))
            {
                ClearMessageQueue();
                gui.setText(txtComStatus, "COM closed");
                gui.setColor(txtComStatus, Color.Red);
            }
            else if (EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.USB_Device.checkConnection())
            {
                gui.setText(txtComStatus, EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.USB_Device.ComPort);
                gui.setColor(txtComStatus, Color.Green);
            }
            addCommunicationLog(message);
        }
        private void EMP_TransportLayer_AckReceived(byte[] data, uint length)
        {
            // The sequence number is byte 3 of the frame, written as two hex digits, so data must
            // hold at least four bytes. Example: data[3] = 0x0A logs "R: Ack, SeqNr: 0A ".
            string msg = "R: Ack, SeqNr: " + data[3].ToString("X2") + " ";
            addCommunicationLog(msg);
        }

        private void EMP_TransportLayer_AckSent(byte[] data, uint length)
        {
            string msg = "S: Ack, SeqNr: " + data[3].ToString("X2") + " ";
            addCommunicationLog(msg);
        }
        /// <summary>
        /// Logs the first length bytes as hex pairs, so length must not exceed data.Length.
        /// Example: {0x01, 0xAB} with length 2 gives "S: 01 AB ".
        /// </summary>
        private void EMP_TransportLayer_DataSent(byte[] data, uint length)
        {
            string msg = "S: ";
            for (int i = 0; i < length; i++)
            { msg = msg + data[i].ToString("X2") + " "; }
            addCommunicationLog(msg);
        }
        /// <summary>
        /// The same hex dump for received frames, prefixed with "R: ".
        /// </summary>
        private void EMP_TransportLayer_DataReady(byte[] data, uint length)
        {
            string msg = "R: ";
            for (int i = 0; i < length; i++)
            { msg = msg + data[i].ToString("X2") + " "; }
            addCommunicationLog(msg);
        }
        /// <summary>
        /// Invoke blocks until the UI thread has refreshed the display, so this can be called from
        /// the worker threads.
        /// </summary>
        public void refreshDisplay(Int32 i)
        {
            if (dspDisplays[i].InvokeRequired)
            {
                dspDisplays[i].Invoke((MethodInvoker)delegate {
                    dspDisplays[i].Refresh();
                });
            }
            else
            {
                dspDisplays[i].Refresh();
            }
        }
        /// <summary>
        /// Resets the dashboard for the connected modem type and queues the full set of read
        /// requests in a fixed order. The transmit worker then sends them one at a time.
        /// </summary>
        private void requestAllSettings()
        {
            ClearDashboard();
            for (uint i = 0; i < 6; i++)
                gui.setVisible(pbReadingLoggerData[i], false);
            
            switch (_modemInfo.Type)
            {
                // GDTM has six logger ports; every other type shows and offers port 1 only.
                case ModemTypes.GDTM:
                    gui.setVisible(Logger_info[0], true);
                    gui.setVisible(Logger_info[1], true);
                    gui.setVisible(Logger_info[2], true);
                    gui.setVisible(Logger_info[3], true);
                    gui.setVisible(Logger_info[4], true);
                    gui.setVisible(Logger_info[5], true);
                    gui.setNewRange(cbLoggerTestLoggerPort, new string[] { "1", "2", "3", "4", "5", "6" });
                    break;
                // GDTS and Prime get exactly the same setup as the default case below.
                case ModemTypes.GDTS:
                case ModemTypes.Prime:
                    gui.setVisible(Logger_info[0], true);
                    gui.setVisible(Logger_info[1], false);
                    gui.setVisible(Logger_info[2], false);
                    gui.setVisible(Logger_info[3], false);
                    gui.setVisible(Logger_info[4], false);
                    gui.setVisible(Logger_info[5], false);
                    gui.setNewRange(cbLoggerTestLoggerPort, new string[] { "1"});
                    break;
                case ModemTypes.Unknown:
                default:
                    gui.setVisible(Logger_info[0], true);
                    gui.setVisible(Logger_info[1], false);
                    gui.setVisible(Logger_info[2], false);
                    gui.setVisible(Logger_info[3], false);
                    gui.setVisible(Logger_info[4], false);
                    gui.setVisible(Logger_info[5], false);
                    gui.setNewRange(cbLoggerTestLoggerPort, new string[] { "1" });
                    break;
            }
            checkExtensionBoardPresent();    // the following settings are dependend of the presence of the extension board
            AddMessageToQueue(0x00);            // get all settings
            AddMessageToQueue(0x04);            // get all settings
            AddMessageToQueue(0x08);            // get all settings
            // The extension board ids, and one of the two 0x0c requests, are queued only when
            // _modemInfo reports the board.
            if (_modemInfo.ExtensionBoardPresent) AddMessageToQueue(0xB001);            // get all settings
            if (_modemInfo.ExtensionBoardPresent) AddMessageToQueue(0xB002);            // get all settings
            if (_modemInfo.ExtensionBoardPresent) AddMessageToQueue(0xB010);            // get all settings
            if (_modemInfo.ExtensionBoardPresent) AddMessageToQueue(0xB011);            // get all settings
            if (_modemInfo.ExtensionBoardPresent) AddMessageToQueue(0x0c);            // get all locationdata settings
            AddMessageToQueue(0x06);            // get all GSM settings
            AddMessageToQueue(0x20);            // get all mobile network control device settings
            AddMessageToQueue(0x22);            // get all mobile network control device settings
            AddMessageToQueue(0x23);            // get all mobile network control device settings
            AddMessageToQueue(0x13);            // logging state
            AddMessageToQueue(0xB003);            // get all interval settings

            AddMessageToQueue(0x100);           // get allowed actions
            AddMessageToQueue(0x71);            // get allowed supported Iridium devices
            AddMessageToQueue(0x104);           // get allowed configured Iridium devices
            // This 0x0c request is queued for every modem, so with an extension board present it
            // is sent twice.
            AddMessageToQueue(0x0c);            // get all locationdata settings
            AddMessageToQueue(0x34);            // NBIoT
            AddMessageToQueue(0x35);            // NBIoT
            AddMessageToQueue(0x36);
            AddMessageToQueue(0x37);
            AddMessageToQueue(0x40);            // NBIoT
            AddMessageToQueue(0x41);            // NBIoT
            AddMessageToQueue(0x10);            // Dev addres
            AddMessageToQueue(0x05);            // get first package
            // This entry carries a data byte, so the transmit worker sends it through
            // SendParameterByID as a write frame, not as a read.
            AddMessageToQueue(0xEFF4, new byte[] { 0x01 }); // get debugmode

            // Either the PIN check or the IMEI read runs, never both, and only when the AT
            // controller exists.
            if (at != null && !Properties.Settings.Default.DontCheckSimAtStartup)   // GetSupportedBandsAT needs to simpin to be entered or in status ready. 
                at.checkPin();
            else if (at != null)
                at.getImei();
            // request the status of LOE and Temp update communication
            if (_modemInfo.Type == ModemTypes.Prime && _modemInfo.ExtensionBoardPresent)
            {
                // Like 0xEFF4, this entry carries a data byte and is therefore sent as a write
                // frame.
                AddMessageToQueue(0xB304, new byte[] { 0x01 }); // LOE
                gui.setVisible(pnlExtBoard, true);
                gui.setVisible(pnlGPSdata, true);
            }
        }
    }
}
