/*
 * Handles a modem's parameter traffic for the service form and resets the form when the modem goes
 * away. Parameter replies reach updateTables, which takes a big-endian parameter ID from bytes 1
 * and 2 and the value from byte 3 onward. It finds the matching row in the displays' settings
 * tables, decodes the value by the row's column type, and redraws that display. Raw
 * manual-parameter messages are logged as hex, with a printable-text rendering for one message
 * kind. Sign-out sends a single control byte and marks the modem disconnected. ClearDashboard puts
 * every live readout back to its placeholder state.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ServiceTool.MIVOTO;
using ServiceTool.ProductionTestNS;
using ServiceTool.GPS_Calculations;

namespace ServiceTool
{
    public partial class BaseForm : Form
    {
        /// <summary>
        /// Does something only when the production-test records already hold the modem's serial and
        /// the user confirms the reset. It then queues the 16-byte key and serial payloads followed
        /// by an empty message 0, so the save is queued after both writes.
        /// </summary>
        private void reset_serial()
        {
            ProductionTestNS.ProductionTest pt = new ProductionTestNS.ProductionTest(this);
            if (pt.checkSerialExist(_modemInfo.SerialNumber))
            {
                if (MessageBox.Show("Serial already exists." + Environment.NewLine + "Reset the serial to <00000000>?",
                    "Serial exists", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    byte[] serial = new byte[] { 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20 };
                    byte[] key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                    AddMessageToQueue(96u, key); // Reset encryption key
                    AddMessageToQueue(0u, serial); // Reset Serial number
                    gui.setText(txtSerialNumberToWrite, "00000000");
                    AddMessageToQueue(0u); // Save changes;
                    // Keeps the cached modem info in step with what was queued, so later serial
                    // checks see the reset value without re-reading the modem.
                    _modemInfo.SerialNumber = "00000000        ";
                    // Calls the default-encryption-key button handler directly, passing null event
                    // arguments.
                    onClick_event(btnDefaultEncryptionKey, null);
                }
            }
        }

        #region Events

        /// <summary>
        /// Ignores messages of two bytes or fewer, because byte 2 must exist to pick the format.
        /// </summary>
        private void HandmatigeParameterOntvangen(byte[] data)
        {
            if (data.Length > 2)
            {
                string datamessage = "";
                datamessage += new Support.support().ByteArrayToString(data);
                // Only messages whose byte 2 is 0x01 also get the text rendering after " - ".
                // Bytes 32 to 126 print as their ASCII characters, and every other byte becomes a
                // space, so the text stays one character per byte.
                if (data[2] == 0x01)
                {
                    datamessage += " - ";
                    foreach (byte bt in data)
                    {
                        if ((bt >= 32) && (bt <= 126))
                            datamessage += Convert.ToChar(bt).ToString();
                        else
                            datamessage += " ";
                    }
                }
                gui.appendText(txtDataIn, datamessage, 100000);
            }
        }

        /// <summary>
        /// length counts the whole message, so ByteSize is the value length after the three header
        /// bytes. For example, data[1]=0x01 and data[2]=0x2C give parameterID 0x012C = 300.
        /// </summary>
        private void updateTables(byte[] data, uint length)
        {
            int i = 0;
            SettingsTableRow findParam = null;
            uint parameterID = (uint)(data[1] << 8 | data[2]);
            int displayIndex = this.ActiveDisplay;
            byte[] paramData = null;
            int ByteSize = (int)(length - 3);

            try
            {
                // findParam is not reset between displays, so the first display whose table holds
                // exactly one row with this ID wins and the loop stops there. An ID that appears
                // twice in one table is skipped for that table. If no row matches, the active
                // display is still refreshed.
                for (i = 0; i < dspDisplays.Length; i++)
                {
                    //Check if the display object is not null
                    if (dspDisplays[i].SettingsTable != null)
                    {
                        try
                        {
                            if (dspDisplays[i].SettingsTable.Where(t => (uint)t.ID == parameterID).Count() == 1)
                                findParam = dspDisplays[i].SettingsTable.Where(t => (uint)t.ID == parameterID).Single();
                        }
                        catch (Exception ex)
                        {
                            LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
                        }
                        if (findParam != null)
                        {
                            displayIndex = i;
                            break;
                        }
                    }
                }

                if (findParam != null)
                {
                    switch (findParam.CellType)
                    {
                        case ColumnTypes.Boolean:
                            // Only a value byte of exactly 1 counts as true; any other byte gives
                            // "false".
                            if (data[3] == 1)
                                findParam.Value = "true";
                            else
                                findParam.Value = "false";
                            break;
                        case ColumnTypes.Enum:
                            // The value byte indexes the row's Values list. An out-of-range index
                            // throws, the outer catch logs it, and the display is not refreshed.
                            findParam.Value = findParam.Values[(int)data[3]];
                            break;
                        case ColumnTypes.Integer:
                            paramData = new byte[64];
                            // Copies into a zero-filled 64-byte buffer, so short values read as
                            // zero in the bytes they don't cover. A value longer than 64 bytes
                            // makes BlockCopy throw into the outer catch.
                            Buffer.BlockCopy(data, 3, paramData, 0, (int)(length - 3));
                            long int_value = 0;
                            if (findParam.MaxLength == 1)
                            {
                                // Sign-extends one byte by hand. For 200 (0xC8), byte 1 becomes
                                // 0xFF, and on a little-endian machine ToInt16 reads 0xFFC8 = -56.
                                if (paramData[0] > 127)
                                {
                                    paramData[1] = 0xFF;
                                    int_value = BitConverter.ToInt16(paramData, 0);
                                }
                                else
                                {
                                    int_value = paramData[0];
                                }
                                findParam.Value = int_value.ToString();
                            }
                            else if (findParam.MaxLength <= 2)
                            {
                                // The wire order is big-endian, so the bytes are reversed for
                                // BitConverter. For example, 0x01 0x02 becomes 0x02 0x01, and
                                // ToInt16 gives 0x0102 = 258.
                                paramData = paramData.Take<byte>(findParam.MaxLength).Reverse<byte>().ToArray();
                                int_value = BitConverter.ToInt16(paramData, 0);
                                findParam.Value = int_value.ToString();
                            }
                            else if (findParam.MaxLength <= 4)
                            {
                                // Reads MaxLength bytes, with zeros filling in the high bytes up
                                // to four.
                                int_value = BitConverter.ToInt32(paramData.Take<byte>(findParam.MaxLength).Reverse<byte>().Concat(new byte[4]).ToArray(), 0);
                                findParam.Value = int_value.ToString();
                            }
                            else if (findParam.MaxLength <= 8)
                            {
                                // Always takes eight bytes from the buffer, whatever MaxLength is
                                // between 5 and 8.
                                int_value = BitConverter.ToInt64(paramData.Take<byte>(8).Reverse<byte>().ToArray(), 0);
                                findParam.Value = int_value.ToString();
                            }
                            else
                            {
                                // Rows longer than eight bytes are shown as ASCII text rather than
                                // as a number.
                                findParam.Value = System.Text.Encoding.ASCII.GetString(data, 3, ByteSize);
                            }
                            break;
                        case ColumnTypes.UInteger:
                            paramData = new byte[64];
                            Buffer.BlockCopy(data, 3, paramData, 0, (int)(length - 3));
                            ulong uint_value = 0;
                            if (findParam.MaxLength == 1)
                            {
                                uint_value = paramData[0];
                                findParam.Value = uint_value.ToString();
                            }
                            else if (findParam.MaxLength <= 2)
                            {
                                // Uses the same big-endian reversal as the signed case, but with
                                // no sign extension, so a single 0xC8 byte stays 200.
                                paramData = paramData.Take<byte>(findParam.MaxLength).Reverse<byte>().ToArray();
                                uint_value = BitConverter.ToUInt16(paramData, 0);
                                findParam.Value = uint_value.ToString();
                            }
                            else if (findParam.MaxLength <= 4)
                            {
                                // For example, MaxLength 3 with 0x01 0x02 0x03 is reversed to 0x03
                                // 0x02 0x01 and padded with zeros. ToUInt32 then gives 0x010203 =
                                // 66051.
                                uint_value = BitConverter.ToUInt32(paramData.Take<byte>(findParam.MaxLength).Reverse<byte>().Concat(new byte[4]).ToArray(), 0);
                                findParam.Value = uint_value.ToString();
                            }
                            else if (findParam.MaxLength <= 8)
                            {
                                uint_value = BitConverter.ToUInt64(paramData.Take<byte>(8).Reverse<byte>().ToArray(), 0);
                                findParam.Value = uint_value.ToString();
                            }
                            else
                            {
                                // Unlike the signed branch, trailing NUL and space characters are
                                // trimmed from the text.
                                findParam.Value = System.Text.Encoding.ASCII.GetString(data, 3, ByteSize).TrimEnd(new char[] { (char)0x00, ' ' }); ;
                            }
                            break;
                        case ColumnTypes.String:
                            findParam.Value = System.Text.Encoding.ASCII.GetString(data, 3, ByteSize);
                            break;
                        case ColumnTypes.BitArray:
                            // Uses every byte of data after the header, not just length - 3, and
                            // shows the last byte first. For example, 0x05 then 0x80 displays as
                            // "10000000 00000101".
                            byte[] tmpdata = data.Skip(3).Reverse().ToArray();
                            findParam.Value = String.Join(" ", tmpdata.Select(x => Convert.ToString(x, 2).PadLeft(8, '0')).ToArray());
                            break;
                        default:
                            break;
                    }
                }

                this.refreshDisplay(displayIndex);
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// The message queue is cleared first so no queued writes go out after the sign-out. Only
        /// the low byte of the sign-out value is sent.
        /// </summary>
        public void sendSignOut(SignOutTypes paramID)
        {
            byte[] data = new byte[1];
            uint ep = 0;
            uint p = (uint)EMP_AL.Payloadtype.CONTROL;
            uint sp = (uint)paramID;
            ClearMessageQueue();
            data[0] = (byte)(sp & 0x00FF);
            // For values above 110, ep carries the offset. For example, 115 sends ep = 5, and
            // anything at or below 110 sends ep = 0.
            if (sp > 110) // this is a ack on Parameter ID
                ep = sp - 110;
            EMP_ApplicationLayer.SendData(data, 1, p, ep);
            try
            {
                // Enum.GetName returns null for a value with no name, so ToString throws and the
                // catch logs the raw number instead.
                addCommunicationLog("SignOut: " + Enum.GetName(typeof(SignOutTypes), sp).ToString());
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
                addCommunicationLog("SignOut: " + sp);
            }
            // The modem is marked disconnected straight after the send, without waiting for any
            // reply.
            SetModemConnectionStatus("Modem not connected", false);
        }

        private void ClearDashboard()
        {
            gui.setText(lblModemTime, "");
            // The -999.9 placeholders show that no reading has arrived since the reset.
            gui.setText(txtBattery, "-999.9%");
            gui.setText(txtTemperature, "-999.9°C");
            gui.setText(txtPressure, "-999.9cmH2O");
            gui.setText(txtSignalStrength, "-999.9dB");
            //----------------------------------------
            gui.setVisible(pnlExtBoard, false);
            gui.setSelectedIndex(cmbExtInterfaceVoltage, 0);
            gui.setSelectedIndex(cmbExtInterfaceType, 0);
            //----------------------------------------
            gui.setVisible(pnlGPSdata, false);
            gui.setText(txtGpsType, "");
            gui.setText(txtGpsTimeout, "");
            gui.setText(txtGpsValue, "");
            gui.setSelectedIndex(cbGpsControl, 0);
            gui.setChecked(cbGpsOn, false);
            gui.setChecked(cbGpsFix, false);
            // Replaces the stored GPS object, so GPS data from the previous connection is dropped.
            gps = new GPS();
            // Six logger slots are cleared; the loop bound must match the sizes of the Logger_info
            // and txtLogger* arrays.
            for (int i = 0; i < 6; i++)
            {
                gui.setVisible(Logger_info[i], false);
                gui.setText(txtLoggerSerial[i], "");
                gui.setText(txtLoggerLocation[i], "");
                gui.setText(txtLoggerStatus[i], "");
                gui.setText(txtLoggerSampleRate[i], "");
                gui.setText(txtLoggerBattery[i], "");
            }
            // Only displays 1 and 3 have their row values blanked. The other displays' settings
            // tables keep their values, and dspDisplays must hold at least four entries.
            foreach (var item in dspDisplays[1].SettingsTable)
                item.Value = "";
            foreach (var item in dspDisplays[3].SettingsTable)
                item.Value = "";

        }

        #endregion

        /// <summary>
        /// Managed components are released only when called with disposing set to true, not from a
        /// finalizer. The base class always gets to release its own resources last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
