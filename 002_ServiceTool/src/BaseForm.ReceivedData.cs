using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Text;
using ServiceTool.Ralrarex_Communication;
using System.IO;
using System.Security.Cryptography;

namespace ServiceTool
{
    public partial class BaseForm : Form
    {
        #region main interface Modem

            #region Receive Serial Data

            #region modem
            /// <summary>
            /// This method handles one received frame. It always advances the progress bar and
            /// always refreshes the active display, even when data is null. Parsing depends on the
            /// frame type masked to seven bits.
            /// </summary>
            private void ProgressReceivedData(byte[] data, uint length, bool status, uint frameType, uint port, string modemSerial)
            {
                //Move the progressbar
                gui.addValue(ProgressBar, 1);

                // Is there any data?
                if (data != null)
                {
                    // Any data received contains a valid acknowlegde (or an error was received from the modem)
                    if (status) AddMessageToQueue(5);

                    Console.Write("Data received: ");
                    Console.WriteLine(new ServiceTool.Support.support().ByteArrayToString(data));
                    

                    // Only the low seven bits select the frame type, so a frame with bit 7 set is
                    // handled the same as one without it.
                    switch (frameType & 0x7F)
                    {
                        case (uint)MIVOTO.FRAMETYPES.SIGNIN:
                        {
                            // Byte 5 of the sign-in frame selects the modem type. A sign-in frame
                            // shorter than six bytes throws here.
                            switch (data[5])
                            {
                                case 1: _modemInfo.Type = ModemTypes.GDTM; break;
                                case 2: _modemInfo.Type = ModemTypes.GDTS; break;
                                case 3: _modemInfo.Type = ModemTypes.Prime; break;
                                default: _modemInfo.Type = ModemTypes.Unknown; break;
                            }

                            addCommunicationLog("Sign in received");
                            addCommunicationLog("Sign in received -> Clear MessageQueue");
                            // Queued requests from before the sign-in are dropped, and the static
                            // transport sequence counter is reset, so the new session starts
                            // without earlier traffic. This has to happen before
                            // requestAllSettings queues the fresh reads.
                            ClearMessageQueue();
                            EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.txSequenceNumber = -1;
                            addCommunicationLog("Sign in received -> MessageQueue Cleared");

                            SetModemConnectionStatus("Modem connected", true);

                            // Reset serial number
                            gui.setText(txtSerialNumber, "");
                            // Serial, subtype and extension board are reset to defaults here. They
                            // are filled again only when the SerialNumber, ModemSubtype and
                            // ExtBoardType replies arrive through this same method.
                            _modemInfo.SerialNumber = "";

                            _modemInfo.Subtype = ModemSubTypes.Quametec;
                            _modemInfo.ExtensionBoardPresent = false;

                            // Request all settings with a seperate thread
                            Task myTask = new Task(() =>
                            {
                                requestAllSettings();
                            });
                            myTask.Start();

                            // Disable GUI elements and enable progressBar for background tasks
                            gui.setVisible(ProgressBar, true);

                            enableGui(false);
                            gui.setMinimum(ProgressBar, 0);
                            // Each received frame adds 1 to the progress bar, so 26 is the
                            // expected number of replies after sign-in. Each SDI logger
                            // identification found later raises the maximum by one.
                            gui.setMaximum(ProgressBar, 26);
                            gui.setValue(ProgressBar,0);
                            break;
                        }
                        case (uint)MIVOTO.FRAMETYPES.ACK:  //only process data with payload; ack is processed by EMP protocol
                        case (uint)MIVOTO.FRAMETYPES.NACK: //only process data with payload; ack is processed by EMP protocol
                            break;
                        case (uint)MIVOTO.FRAMETYPES.INFO:
                        {
                            // Frames of three bytes or fewer carry no parameter ID. They only set
                            // DataReceivedAfterAck.
                            if (length > 2)
                            {
                                // An INFO reply is laid out as status byte data[0] (0 means
                                // success), a big-endian parameter ID in data[1..2], and the
                                // payload from data[3]. For example, data[1]=0x01 and data[2]=0x2C
                                // give ID 300.
                                uint paramID = ((uint)data[1] << 8) | (uint)data[2];

                                if (data[0] == 0)
                                {
                                    string temperatureText = "";
                                    string pressureText = "";
                                    double temperatureValue = 0;
                                    double pressureValue = 0;

                                    // This is the payload length after the status and ID bytes. A
                                    // bare three-byte reply gives 0, so the ASCII decodes below
                                    // produce an empty string.
                                    int rawDataLnght = (int)length - 3;

                                    try
                                    {
                                        // Only blocks strictly between the two bounds are logged
                                        // by address. The bound IDs themselves are logged by name.
                                        if ((paramID > (uint)Parameters.MainStatuslogStart) && (paramID < (uint)Parameters.MainStatuslogStartAddr))
                                            addCommunicationLog("Param: main status log received (start address: " + paramID.ToString() + ")");
                                        else if ((paramID > (uint)Parameters.ExtStatuslogStart) && (paramID < (uint)Parameters.ExtStatusLogStartAddr))
                                        {
                                            addCommunicationLog("Param: extensionboard status log received (start address: " + paramID.ToString() + ")");
                                        }
                                        else
                                        {
                                            // Catch the last dinamic extension, if not available, use the number
                                            if (String.IsNullOrEmpty(Enum.GetName(typeof(Parameters), paramID)))
                                                addCommunicationLog("Param: " + paramID.ToString() + " received");
                                            else
                                                addCommunicationLog("Param: " + Enum.GetName(typeof(Parameters), paramID).ToString() + " received");
                                        }
                                    }
                                    catch (Exception ei)
                                    {
                                        LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ei.Message, ei.StackTrace));
                                        addCommunicationLog("Param: " + paramID + " received");
                                    }

                                    switch (paramID)
                                    {
                                        case (uint)Parameters.ExtBoardType:
                                            // The check counts as done whatever the answer is. A
                                            // non-zero data[3] means a board is present, which
                                            // shows the second logger panel and offers port 2 in
                                            // the logger test list.
                                            ExtensionBoardCheckDone = true;
                                            if (data[3] != 0)
                                            {
                                                _modemInfo.ExtensionBoardPresent = true;
                                                gui.setVisible(Logger_info[1], true);
                                                gui.setNewRange(cbLoggerTestLoggerPort, new string[] { "1", "2" });
                                            }
                                            else
                                            {
                                                _modemInfo.ExtensionBoardPresent = false;
                                            }
                                            break;
                                        case uint alarmParam when alarmParam > (uint)Parameters.AlarmConfigBase && alarmParam <= (uint)Parameters.AlarmConfigBase + 32: //  cbExtensionBoardAlarmConfig:
                                            {
                                                // The offset from the base ID picks the table entry
                                                // at offset minus one. Base+1 fills entry 0, and
                                                // base+32 fills entry 31.
                                                uint paramNum2 = paramID - (uint)Parameters.AlarmConfigBase;
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].LoggerPoort = data[3];
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Channel = data[4];
                                                // data[5] packs four one-bit flags: bit 0 is Type,
                                                // bit 1 Richting, bit 2 Signalering and bit 3
                                                // BaroCompensatie. For example, 0x0B gives 1, 1, 0,
                                                // 1.
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Type = Convert.ToByte(data[5] & (1 << 0));
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Richting = Convert.ToByte((data[5] >> 1) & (1 << 0));
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Signalering = Convert.ToByte((data[5] >> 2) & (1 << 0));
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].BaroCompensatie = Convert.ToByte((data[5] >> 3) & (1 << 0));
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].LeesType = data[6];
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].LeesChar = (char)data[7];
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].LeesLengte = data[8];
                                                // Multi-byte fields arrive big-endian. Reverse()
                                                // puts them into the little-endian order
                                                // BitConverter expects on Windows, so bytes 00 00 01
                                                // 2C read as 300. This entry needs a frame of at
                                                // least 25 bytes, because the last float ends at
                                                // data[24].
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Start = BitConverter.ToUInt32(data.Skip(9).Take(4).Reverse().ToArray(), 0);
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Interval = BitConverter.ToUInt32(data.Skip(13).Take(4).Reverse().ToArray(), 0);
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Limiet = BitConverter.ToSingle(data.Skip(17).Take(4).Reverse().ToArray(), 0);
                                                dspDisplays[(uint)DisplayIndexes.AlarmConfig].AlarmConfigTable[(int)paramNum2 - 1].Hysterese = BitConverter.ToSingle(data.Skip(21).Take(4).Reverse().ToArray(), 0);

                                                break;
                                            }
                                        case (uint)Parameters.ExtPowerSupply:
                                            if (data.Length > 3)
                                            {
                                                gui.setText(cmbExtInterfaceVoltage, Convert.ToInt32(data[3]).ToString());
                                            }
                                            break;
                                        case (uint)Parameters.ExtInterfaceType:
                                            if (data.Length > 3)
                                            {
                                                Int32 interf = Convert.ToInt32(data[3]);
                                                // -1 means the interface value has no list entry, so
                                                // the first entry is shown instead.
                                                Int32 idx = ExtInterfaceTypeC.cmbIndexFromExtInterfaceEnum(interf);
                                                if (idx != -1)
                                                    gui.setSelectedIndex(cmbExtInterfaceType, idx);
                                                else
                                                    gui.setSelectedIndex(cmbExtInterfaceType, 0);
                                            }
                                            else
                                                gui.setSelectedIndex(cmbExtInterfaceType, 0);
                                            break;

                                        case (uint)Parameters.WirelessModuleRx:
                                            // The payload is decoded as ASCII. The console copy
                                            // collapses double line breaks, and the window
                                            // receives one append per "\r\n" line. The at handler
                                            // gets the unsplit text.
                                            string response = Encoding.ASCII.GetString(data, 3, rawDataLnght);
                                            System.Console.WriteLine("AT response:" + response.Replace("\r\n\r\n", "\r\n"));

                                            var lines = response.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                                            foreach (var line in lines)
                                                gui.appendText(txtAtOutput, line, 100000);

                                            if (at != null)
                                                at.processInput(response);
                                            break;
                                        case (uint)Parameters.DateTime:
                                            // The modem time is a signed big-endian count of
                                            // seconds since 1970 in UTC. The DateTime built here
                                            // has Kind Unspecified, which ToLocalTime treats as
                                            // UTC. For example, 86400 becomes 2 January 1970 00:00
                                            // UTC before conversion.
                                            Int32 seconds = BitConverter.ToInt32(data.Skip(3).Take(4).Reverse().ToArray(), 0);
                                            DateTime dtUTC = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds((double)seconds);

                                            gui.setText(lblModemTime, dtUTC.ToLocalTime().ToString());

                                            break;
                                        case (uint)Parameters.AirPressure:
                                            // The first four payload bytes are a big-endian signed
                                            // count of hundredths shown in °C, so 2150 becomes
                                            // "21.50".
                                            Int32 temp = BitConverter.ToInt32(data.Skip(3).Take(4).Reverse().ToArray(), 0);
                                            temperatureValue = temp / 100.0;
                                            temperatureText = temperatureValue.ToString("F2");

                                            // The second four bytes are also hundredths, then
                                            // divided by 0.980665 and shown in cmH2O. For example,
                                            // 98067 gives 980.67 / 0.980665, which prints as
                                            // "1000.0".
                                            temp = BitConverter.ToInt32(data.Skip(7).Take(4).Reverse().ToArray(), 0);
                                            pressureValue = temp / 100.0;
                                            pressureValue = pressureValue / 0.980665;
                                            pressureText = pressureValue.ToString("F1");

                                            // The AirPressure row receives the cmH2O text, and the
                                            // Temperature row receives the °C text.
                                            // Single() throws if either row is missing or appears
                                            // twice in the Sensors table.
                                            SettingsTableRow airPressureSettingsRow = dspDisplays[(int)DisplayIndexes.ModemStatus].SettingsTable
                                           .Where(t => t.ID == Parameters.AirPressure).Single();

                                            SettingsTableRow temperatureSettingsRow = dspDisplays[(int)DisplayIndexes.ModemStatus].SettingsTable
                                            .Where(t => t.ID == Parameters.Temperature).Single();
                                            temperatureSettingsRow.Value = temperatureText;
                                            airPressureSettingsRow.Value = pressureText;
                                            gui.setText(txtTemperature, temperatureText + "°C");
                                            gui.setText(txtPressure, pressureText + " cmH2O");

                                            refreshDisplay((int)DisplayIndexes.ModemStatus);
                                            break;

                                        case (uint)Parameters.ModemStatus:
                                            // Bits 0 to 16 each drive one checkbox, and higher
                                            // bits are ignored. Every box is set or cleared, so no
                                            // flag from an earlier status survives. For example,
                                            // 0x00000005 checks only cbBaroError and cbSimError.
                                            UInt32 modem_status = BitConverter.ToUInt32(data.Skip(3).Take(4).Reverse().ToArray(), 0);
                                            if ((modem_status & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbBaroError, true); else gui.setChecked(cbBaroError, false);
                                            if ((modem_status >> 1 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbBatteryLow, true); else gui.setChecked(cbBatteryLow, false);
                                            if ((modem_status >> 2 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbSimError, true); else gui.setChecked(cbSimError, false);
                                            if ((modem_status >> 3 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbApnUndefined, true); else gui.setChecked(cbApnUndefined, false);
                                            if ((modem_status >> 4 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbRssiLow, true); else gui.setChecked(cbRssiLow, false);
                                            if ((modem_status >> 5 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbPinError, true); else gui.setChecked(cbPinError, false);
                                            if ((modem_status >> 6 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbStackError, true); else gui.setChecked(cbStackError, false);
                                            if ((modem_status >> 7 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbExternalReset, true); else gui.setChecked(cbExternalReset, false);
                                            if ((modem_status >> 8 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbInternalReset, true); else gui.setChecked(cbInternalReset, false);
                                            if ((modem_status >> 9 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbServicebutton, true); else gui.setChecked(cbServicebutton, false);
                                            if ((modem_status >> 10 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbLocalService, true); else gui.setChecked(cbLocalService, false);
                                            if ((modem_status >> 11 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbExternalPower, true); else gui.setChecked(cbExternalPower, false);
                                            if ((modem_status >> 12 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbPermanentPower, true); else gui.setChecked(cbPermanentPower, false);
                                            if ((modem_status >> 13 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbStatusLogTrigger, true); else gui.setChecked(cbStatusLogTrigger, false);
                                            if ((modem_status >> 14 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbCurrentGaugeError, true); else gui.setChecked(cbCurrentGaugeError, false);
                                            if ((modem_status >> 15 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbAlarmCondition, true); else gui.setChecked(cbAlarmCondition, false);
                                            if ((modem_status >> 16 & (uint)(1 << 0)) == (uint)(1 << 0)) gui.setChecked(cbAlarmError, true); else gui.setChecked(cbAlarmError, false);
                                            break;

                                        case (uint)Parameters.ModemSubtype:
                                            if (data.Length > 3)
                                            {
                                                byte result_index = 0;
                                                // Only value 1 selects the second subtype and hides
                                                // the first logger panel. Any other value selects
                                                // index 0. The subtype enum is cast straight from
                                                // the list index.
                                                if (data[3] == 1)
                                                {
                                                    result_index = 1;
                                                    gui.setVisible(Logger_info[0], false);
                                                }
                                                gui.setSelectedIndex(cbModemSubtype, result_index);
                                                _modemInfo.Subtype = (ModemSubTypes)result_index;
                                            }
                                            else
                                            {
                                                gui.setSelectedIndex(cbModemSubtype, 0);
                                                _modemInfo.Subtype = ModemSubTypes.Quametec;
                                            }
                                            break;
                                        case (uint)Parameters.GPS_Type:
                                            if (data.Length > 3)
                                            {
                                                gui.setText(txtGpsType, Encoding.Default.GetString(data.Skip(3).ToArray()));
                                            }
                                            break;
                                        case (uint)Parameters.GPS_Control:
                                            if (data.Length > 3)
                                            {
                                                gui.setSelectedIndex(cbGpsControl, data[3]);
                                            }
                                            break;
                                        case (uint)Parameters.GPS_Status:
                                            if (data.Length > 3)
                                            {
                                                // Bit 0 of data[3] means GPS on, and bit 1 means a
                                                // fix.
                                                if ((data[3] & 1) == 0)
                                                    gui.setChecked(cbGpsOn, false);
                                                else
                                                    gui.setChecked(cbGpsOn, true);

                                                if ((data[3] & 2) == 0)
                                                    gui.setChecked(cbGpsFix, false);
                                                else
                                                    gui.setChecked(cbGpsFix, true);
                                            }
                                            break;
                                        case (uint)Parameters.GPS_FixTimeout:
                                            if (data.Length > 3)
                                            {
                                                // The timeout is a signed big-endian 16-bit value
                                                // taken from data[3] and data[4]. For example, 01 2C
                                                // shows 300.
                                                short timeout = (short)((data[3] << 8) | data[4]);
                                                String timeoutS = timeout.ToString();
                                                gui.setText(txtGpsTimeout, timeoutS);
                                            }
                                            break;
                                        case (uint)Parameters.GPS_Value:
                                            if (data.Length > 3)
                                            {
                                                // The GPS text is decoded with the system ANSI code
                                                // page. The same text is passed to the location
                                                // parser.
                                                gui.setText(txtGpsValue, Encoding.Default.GetString(data.Skip(3).ToArray()));
                                                gps.ParseLocation(Encoding.Default.GetString(data.Skip(3).ToArray()));
                                            }
                                            break;
                                        case (uint)Parameters.RalrarexRxGain:
                                            try
                                            {
                                                // The gain is a big-endian 16-bit value,
                                                // integer-divided by 409 to get the track bar
                                                // position. For example, 4090 becomes 10. Any
                                                // exception, such as a short frame, is logged and
                                                // the control keeps its previous value.
                                                gui.setValue(tbRxGain, BitConverter.ToInt16(data.Skip(3).Take(2).Reverse().ToArray(), 0) / 409);
                                            }
                                            catch (Exception e)
                                            {
                                                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", e.Message, e.StackTrace));
                                            }
                                            break;
                                        case (uint)Parameters.ExtSoftwareVersion:
                                            if(firmwareUpdater != null)
                                                firmwareUpdater.addMessageReceived(paramID);
                                            break;
                                        case (uint)Parameters.SerialNumber:
                                            _modemInfo.SerialNumber = Encoding.ASCII.GetString(data, 3, rawDataLnght);
                                            gui.setText(txtSerialNumber, "SERIAL: " + _modemInfo.SerialNumber);
                                            new Thread(() => reset_serial()).Start();
                                            break;

                                        case (uint)Parameters.BatteryCapacity:
                                            gui.setText(txtBattery, data[3] + "%");
                                            break;

                                        case (uint)Parameters.LoggerResponseTimeout:
                                            LoggerResponseTimeout = data[3];
                                            break;
                                        case (uint)Parameters.NofLoggerRetries:
                                            LoggerRetries = data[3];
                                            break;
                                        case (uint)Parameters.ExtNoLoggerPorts:
                                            int nmbrPorts = 0;
                                            // A byte always parses as decimal text, so NmbrPorts
                                            // becomes the byte value 0–255.
                                            int.TryParse(data[3].ToString(), out nmbrPorts);
                                            _modemInfo.NmbrPorts = nmbrPorts;
                                            break;
                                    }

                                    // Status bytes are passed reversed, in little-endian order.
                                    // IDs 37 and 65 pass two reversed bytes, and the text IDs pass
                                    // the ASCII payload.
                                    if (ptest != null)
                                    {
                                        switch (paramID)
                                        {
                                            case (uint)Parameters.ModemStatus:
                                                ptest.ProductionTestMessage(data.Skip(3).Take(4).Reverse().ToArray(), paramID);
                                                break;
                                            case 37:
                                            case 65:
                                                ptest.ProductionTestMessage(data.Skip(3).Take(2).Reverse().ToArray(), paramID);
                                                break;
                                            case (uint)Parameters.AirPressure:
                                                
                                                // The array order is display text, then the cmH2O
                                                // value, then the °C value. Receivers index into it
                                                // by position.
                                                ptest.ProductionTestMessage(new object[] { temperatureText + " °C; " + pressureText + " cmH2O", pressureValue, temperatureValue }, paramID);
                                                break;
                                            case (uint)Parameters.SerialNumber:
                                            case 4:
                                            case 52:
                                            case 53:
                                            case 54:
                                            case 55:
                                            case 64:
                                            case (uint)Parameters.ExtSoftwareVersion:
                                                String serial = Encoding.ASCII.GetString(data, 3, rawDataLnght);
                                                if (ptest != null)
                                                    ptest.ProductionTestMessage(serial, paramID);
                                                break;
                                            case (uint)Parameters.ModemSubtype:
                                            case (uint)Parameters.GPS_Status:
                                                if (ptest != null)
                                                    ptest.ProductionTestMessage((object)data[3], paramID);
                                                break;
                                            case (uint)Parameters.GPS_Value:
                                                if (ptest != null)
                                                    ptest.ProductionTestMessage(data, paramID);
                                                break;
                                        }
                                    }

                                    // Results go to the connection test window only while its test
                                    // is running.
                                    if (this.frmTestConnection != null)
                                    {
                                        if (this.frmTestConnection.testRun)
                                        {
                                            switch (paramID)
                                            {
                                                case (uint)Parameters.ModemStatus:
                                                    this.frmTestConnection.ptest.ProductionTestMessage(data.Skip(3).Take(4).Reverse().ToArray(), paramID);
                                                    break;
                                                case 37:
                                                case 65:
                                                    this.frmTestConnection.ptest.ProductionTestMessage(data.Skip(3).Take(2).Reverse().ToArray(), paramID);
                                                    break;
                                                case (uint)Parameters.AirPressure:

                                                    this.frmTestConnection.ptest.ProductionTestMessage(new object[] { temperatureText + " °C; " + pressureText + " cmH2O", pressureValue, temperatureValue }, paramID);
                                                    break;
                                                case (uint)Parameters.SerialNumber:
                                                case 4:
                                                case 52:
                                                case 53:
                                                case 54:
                                                case 55:
                                                case 64:
                                                case (uint)Parameters.ExtSoftwareVersion:
                                                    String serial = Encoding.ASCII.GetString(data, 3, rawDataLnght);
                                                    this.frmTestConnection.ptest.ProductionTestMessage(serial, paramID);
                                                    break;
                                                case (uint)Parameters.ModemSubtype:
                                                case (uint)Parameters.GPS_Status:
                                                    this.frmTestConnection.ptest.ProductionTestMessage((object)data[3], paramID);
                                                    break;
                                                case (uint)Parameters.GPS_Value:
                                                    this.frmTestConnection.ptest.ProductionTestMessage(data, paramID);
                                                    break;
                                            }
                                        }
                                    }

                                    if(ModemLog != null)
                                    {
                                        ModemLog.addMessageReceived(paramID, data, length);
                                    }
                                    if(__BaroLog != null)
                                    {
                                        __BaroLog.addMessageReceived(paramID, data, length);
                                    }

                                    // The IMEI row is refreshed from the AT handler after every
                                    // successful INFO reply.
                                    if (at != null) dspDisplays[(uint)DisplayIndexes.ModemStatus].SettingsTable[(int)ModeminfoParameters.Imei].Value = at.imei;
                                    updateTables(data, length);

                                    // The transmit queue flag is cleared only after every consumer
                                    // has seen the reply.
                                    IsTxMessageQueueSending = false;
                                }
                                else
                                {
                                    try
                                    {
                                        // For an ID with no enum name, GetName returns null and
                                        // ToString throws. The catch below then logs the numeric
                                        // ID instead.
                                        addCommunicationLog("Param: " + Enum.GetName(typeof(Parameters), paramID).ToString() + " NOT received (" + data[0].ToString("X2") + ")");
                                        // A failed ModemSubtype or ExtBoardType read still
                                        // counts as a finished check with no extension board. Only
                                        // these two IDs clear IsTxMessageQueueSending on an error
                                        // reply.
                                        if ((paramID == (uint)Parameters.ExtBoardType) || (paramID == (uint)Parameters.ModemSubtype))
                                        {
                                            ExtensionBoardCheckDone = true;
                                            _modemInfo.ExtensionBoardPresent = false;
                                            IsTxMessageQueueSending = false;
                                        }
                                    }
                                    catch (Exception ei)
                                    {
                                        LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ei.Message, ei.StackTrace));
                                        addCommunicationLog("Param: " + paramID + " NOT received (" + data[0].ToString("X2") + ")");
                                    }


                                }

                                // The manual parameter callback receives the reply whether the
                                // modem reported success or an error.
                                if (paramID == HandmatigeParameterID) HandmatigeParameterOntvangen(data);

                                // Any INFO frame with a parameter ID sets this flag, whatever its
                                // status byte.
                                DataReceivedAfterAck = true;
                            }
                            else
                            {
                                DataReceivedAfterAck = true;
                                addCommunicationLog("Unknown data received");
                            }

                        }
                            break;

                        case (uint)MIVOTO.FRAMETYPES.WRITE_SETTINGS:
                            {
                                if (length > 2)
                                {
                                    uint paramID = ((uint)data[1] << 8) | (uint)data[2];

                                    if (data[0] == 0)
                                    {
                                        try
                                        {
                                            if (Enum.GetName(typeof(Parameters), paramID) != null)
                                                addCommunicationLog("Set param: " + Enum.GetName(typeof(Parameters), paramID).ToString() + " received");
                                            else
                                                addCommunicationLog("Set param: " + paramID + " received");
                                        }
                                        catch (Exception ei)
                                        {
                                            LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ei.Message, ei.StackTrace));
                                        }

                                        // IDs below 5 are acknowledged without any follow-up.
                                        // Other writes below AO_1, except ExtUpdateCommand, are read
                                        // back by queuing the same ID. IDs 34 and 35 also re-read
                                        // Battery.
                                        if (paramID < 5) { }
                                        else if ((paramID < (uint)Parameters.AO_1) && (paramID != (uint)Parameters.ExtUpdateCommand)) // skip error counter message and reset
                                        {
                                            AddMessageToQueue(paramID);

                                            if (paramID == 34 || paramID == 35) AddMessageToQueue((uint)Parameters.BatteryCapacity);
                                        }
                                        else if ((paramID >= (uint)Parameters.CertificateUpload)
                                            && (paramID <= (uint)Parameters.CertificateUploadFail)) //Certificate
                                        {
                                            if (firmwareUpdater != null)
                                                firmwareUpdater.addMessageReceived(paramID);
                                        }
                                        else if((paramID >= (uint)Parameters.FirmwareUpdateEXTSegment0) && (paramID <= (uint)Parameters.FirmwareUpdateImageCRC)) //Bootloader
                                        {
                                            if (firmwareUpdater != null)
                                                firmwareUpdater.addMessageReceived(paramID);
                                        }
                                        else if(paramID == (uint)Parameters.Fwv2_FwUpdate)
                                        {   //Firmware upgrade start: response from modem to give time to process command
                                            if (firmwareUpdater != null)
                                                firmwareUpdater.addMessageReceived(paramID);
                                        }
                                        else if (paramID == (uint)Parameters.ExtensionBoardSearchMasterLocal)
                                        {
                                            // This sleep blocks the receive handler, so every
                                            // frame behind it waits 500 ms. The Peer branch waits
                                            // 1000 ms.
                                            Thread.Sleep(500);
                                        }
                                        else if (paramID == (uint)Parameters.ExtensionBoardSearchMasterPeer)
                                        {
                                            Thread.Sleep(1000);
                                        }

                                        if (ptest != null)
                                            ptest.ProductionTestMessage(" ", paramID);
                                        if (this.frmTestConnection != null)
                                        {
                                            if (this.frmTestConnection.testRun)
                                                this.frmTestConnection.ptest.ProductionTestMessage(" ", paramID);
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (Enum.GetName(typeof(Parameters), paramID) != null)
                                                addCommunicationLog("Set param: " + Enum.GetName(typeof(Parameters), paramID).ToString() + " NOT received (" + data[0].ToString("X2") + ")");
                                            else
                                                addCommunicationLog("Set param: " + paramID + " NOT received (" + data[0].ToString("X2") + ")");
                                        }
                                        catch (Exception ei)
                                        {
                                            LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ei.Message, ei.StackTrace));
                                        }

                                        // Correct parameter but for some reason the response is an error (so retry)
                                        AddMessageToQueue(paramID);
                                    }


                                    if (paramID == HandmatigeParameterID) HandmatigeParameterOntvangen(data);
                                }

                                // These flags are cleared for every WRITE_SETTINGS frame,
                                // including short ones without a parameter ID.
                                IsTxMessageQueueSending = false;
                                DataReceivedAfterAck = true;
                                break;
                            }
                        case (uint)MIVOTO.FRAMETYPES.WRITE_INTERFACE:
                            break;

                        case (uint)MIVOTO.FRAMETYPES.DATA:
                            // Data received
                            bool ackSend = false;

                            if (length > 2)
                            {
                                // Only frames whose first byte is below 4 are parsed as logger
                                // replies. All other DATA frames go only to the logger test
                                // window.
                                if(data[0] < 4)
                                {
                                    // Logger replies are recognised by fixed byte signatures in
                                    // data[3..5]. Some branches test only data[3..4], so the order
                                    // of the else-if chain decides which parser wins.
                                    if (((data[3] == 70 && data[4] == 50 && data[5] == 52) ||
                                        (data[3] == 78 && data[4] == 50 && data[5] == 52))) // SDI12 ID Identification
                                    {
                                        // The port is 1-based, with port 1 mapping to loggers[0].
                                        // A port of 0 or one beyond the array throws.
                                        loggers[(int)port - 1].setSerialInstrument(data);          // call the parset for the serial field
                                        gui.setText(txtLoggerSerial[(int)port - 1], loggers[(int)port - 1].getSerial());
                                        // The logger reports battery use, so the percentage shown
                                        // is 100 minus that value.
                                        gui.setText(txtLoggerBattery[(int)port - 1], (100 - loggers[(int)port - 1].getBattery()) + "%");
                                        addCommunicationLog("Logger: " + loggers[(int)port - 1].getSerial() + " Batstat: " + (100 - loggers[(int)port - 1].getBattery()));
                                        // The progress maximum is only extended outside a running
                                        // production test. This keeps the sign-in progress bar
                                        // from finishing before the extra logger reads.
                                        if (ptest == null || !ptest.isRunning())
                                        {
                                            if (loggers[(int)port - 1].getIsSDI()){
                                                gui.addMaximum(ProgressBar, 1);
                                            }
                                        }
                                    }
                                    else if (data[3] == 70 && data[4] == 2 && data[5] == 3)               // Aansluitfout logger
                                    {
                                        addCommunicationLog("Logger failure");
                                        if (loggerTest != null)
                                        {
                                            // A retry is requested only while no logger test is
                                            // active.
                                            if (!loggerTest.IsLoggerTestActive()) MessageDoRetry = true;
                                        }
                                    }
                                    else if (data[3] == 35 && data[4] == 49 && data[5] == 52)  // SDI12 Current value
                                    {
                                        loggers[(int)port - 1].setStatus(data);          // call the parset for the serial field
                                        gui.setText(txtLoggerStatus[(int)port - 1], loggers[(int)port - 1].getStatus());
                                    }
                                    else if (data[3] == 76 && data[4] == 49 && data[5] == 52)  // SDI12 location
                                    {
                                        loggers[(int)port - 1].setLocation(data);          // call the parset for the serial field
                                        gui.setText(txtLoggerLocation[(int)port - 1], loggers[(int)port - 1].getLocation());
                                    }
                                    else if (data[3] == 80 && data[4] == 52)                               // SDI12 polling
                                    {
                                        loggers[(int)port - 1].setSampleMethod(data);          // call the parset for the serial field
                                    }
                                    else if (data[3] == 83 && data[4] == 51)                               // SDI12 storage period
                                    {
                                        loggers[(int)port - 1].setSamplePeriod(data);          // call the parser for the serial field
                                        gui.setText(txtLoggerSampleRate[(int)port - 1], loggers[(int)port - 1].getSamplePeriod());
                                    }
                                    else if (data[3] == 73 && data[4] == 49 && data[5] == 52)  // SDI12 channel ident
                                    {
                                        int counter = 0;
                                        loggers[(int)port - 1].setChannelIdentification(data, counter);
                                    }
                                    else if (data[3] == 74 && data[4] == 49 && data[5] == 52)  // SDI12 channel ident conductivity
                                    {
                                        // Channel index 2 is used for conductivity and 1 for
                                        // salinity, both here and in the reference and range
                                        // branches below. Index 0 is the main channel.
                                        int counter = 2;
                                        loggers[(int)port - 1].setChannelIdentification(data, counter);
                                    }
                                    else if (data[3] == 105 && data[4] == 49 && data[5] == 52)  // SDI12 channel ident salinity
                                    {
                                        int counter = 1;
                                        loggers[(int)port - 1].setChannelIdentification(data, counter);
                                    }
                                    else if (data[3] == 82 && data[4] == 49 && data[5] == 48)  // SDI12 channel reference
                                    {
                                        int counter = 0;
                                        loggers[(int)port - 1].setChannelReference(data, counter);
                                    }
                                    else if (data[3] == 113 && data[4] == 49 && data[5] == 48)  // SDI12 channel reference conductivity
                                    {
                                        int counter = 2;
                                        loggers[(int)port - 1].setChannelReference(data, counter);
                                    }
                                    else if (data[3] == 114 && data[4] == 49 && data[5] == 48)  // SDI12 channel reference salinity
                                    {
                                        int counter = 1;
                                        loggers[(int)port - 1].setChannelReference(data, counter);
                                    }
                                    else if (data[3] == 84 && data[4] == 49 && data[5] == 48)  // SDI12 channel range
                                    {
                                        int counter = 0;
                                        loggers[(int)port - 1].setChannelRange(data, counter);
                                    }
                                    else if (data[3] == 88 && data[4] == 49 && data[5] == 48)  // SDI12 channel range conductivity
                                    {
                                        int counter = 2;
                                        loggers[(int)port - 1].setChannelRange(data, counter);
                                    }
                                    else if (data[3] == 116 && data[4] == 49 && data[5] == 48)  // SDI12 channel range salinity
                                    {
                                        int counter = 1;
                                        loggers[(int)port - 1].setChannelRange(data, counter);
                                    }
                                    else if (data[3] == 87 && data[4] == 49 && data[5] == 48)  // SDI12 channel master reference level
                                    {
                                        loggers[(int)port - 1].setMasterlevel(data);
                                    }
                                    else if (data[3] == 81 && data[4] == 49 && data[5] == 48)  // SDI12 channel altitude reference
                                    {
                                        loggers[(int)port - 1].setAltitude(data);
                                    }
                                    else if (data[3] == 131)              // SDI12 search logger
                                    {
                                       
                                        // data[7] selects the kind of search reply. Value 82
                                        // carries identification and firmware, while 84 and 85
                                        // carry measurement blocks for the CSV export.
                                        if(data[7] == 82)
                                        {
                                            loggers[(int)port - 1].setIdentificationSDI(data);          // call the parset for the serial field
                                            loggers[(int)port - 1].setSoftwareversionSDI(data);          // call the parset for the serial field
                                            gui.setText(txtLoggerSerial[(int)port - 1], loggers[(int)port - 1].getIdentificationSDI());
                                            gui.setText(txtLoggerFirmwareVersion[(int)port - 1], loggers[(int)port - 1].getSoftwareversionSDI());
                                        }
                                        else if(data[7] == 84 || data[7] == 85) //THSCOND, MASTT
                                        {
                                            if(sensorCsvData != null)
                                            {
                                                // True means more measurements are expected, so the
                                                // next block is requested. False ends the transfer.
                                                if(sensorCsvData.AddMeasurementsSDI(data))
                                                {
                                                    //Add new request for more measurements
                                                    LoggerRequest((int)port, Ralrarex.GetCommands.RALRAREX_GetNextMeasurements);
                                                }
                                                else
                                                {
                                                    //Sensor data processed - create csv and reset (stop) sensorCsvData
                                                    var csvData = sensorCsvData.getCsvString();
                                                    // Clearing sensorCsvData first means that any
                                                    // further measurement frames are ignored instead of
                                                    // being added to a finished export.
                                                    this.sensorCsvData = null;

                                                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                                                    var filter = "CSV file (*.csv)|*.csv| All Files (*.*)|*.*";
                                                    saveFileDialog1.Filter = filter;
                                                    System.IO.StreamWriter writer = null;
                                                    // The dialog has to run on the UI thread. Invoke
                                                    // blocks this receive thread until the user closes
                                                    // it, so no further frames are handled in the
                                                    // meantime.
                                                    if (this.InvokeRequired)
                                                    {
                                                        this.Invoke(new MethodInvoker(() =>
                                                        {
                                                            if (saveFileDialog1.ShowDialog()
                                                                                            == System.Windows.Forms.DialogResult.OK)
                                                            {
                                                                // The filter variable is reused here to hold the
                                                                // chosen path.
                                                                filter = saveFileDialog1.FileName;

                                                                // StreamWriter overwrites an existing file and
                                                                // writes UTF-8 without a byte order mark.
                                                                writer = new System.IO.StreamWriter(filter);
                                                                writer.Write(csvData);
                                                                writer.Close();
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        if (saveFileDialog1.ShowDialog()
                                                                                        == System.Windows.Forms.DialogResult.OK)
                                                        {
                                                            filter = saveFileDialog1.FileName;

                                                            writer = new System.IO.StreamWriter(filter);
                                                            writer.Write(csvData);
                                                            writer.Close();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Also send the message to the Loggersdatatest window to check the FAT
                                    if (loggerTest != null) loggerTest.processData(data, length);
                                    if (loggerData != null) loggerData.processData(port, data, length);
                                    if (ptest != null)
                                        ptest.ProductionTestMessage(Encoding.ASCII.GetString(data.Skip(3).ToArray()), data[3], (int)port);
                                }
                                else
                                {
                                    // Also send the message to the Loggersdatatest window to check the FAT
                                    if (loggerTest != null) loggerTest.processData(data, length);
                                }
                            }
                            else
                            {
                                // Also send the message to the Loggersdatatest window to check the FAT
                                if (loggerTest != null) loggerTest.processData(data, length);
                            }



                            // 65281 is 0xFF01. While that manual request is pending, every DATA
                            // frame is passed on, whatever it contains.
                            if (HandmatigeParameterID == 65281) // That's the  ID of the general logger request (fixed in the service tool firmware)
                            {
                                HandmatigeParameterOntvangen(data);
                            }

                            if (!ackSend)
                            {
                                IsTxMessageQueueSending = false;
                                DataReceivedAfterAck = true;
                            }

                            break;
                    }
                }

                // The active display is redrawn after every frame, including empty ones.
                refreshDisplay(this.ActiveDisplay);
            }
            #endregion

            #endregion
        #endregion
    }
}
