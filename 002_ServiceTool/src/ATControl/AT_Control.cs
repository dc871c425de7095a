using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Microsoft.VisualBasic;
using Newtonsoft.Json;

using System.Threading.Tasks;

namespace ServiceTool.ATControl
{
    /// <summary>
    /// Drives the cellular modem through BaseForm's TX message queue. Each public operation runs on
    /// its own long-running task. A command counts as sent once TxMessageQueue is empty, and the
    /// modem's text reply gathers in AT_response through processInput. Results reach the form
    /// through gui, enableGui, checkFieldStrengthMessages and LTE_test_done, which are called from
    /// the worker task.
    /// </summary>
    public class AT_Control
    {
        BaseForm _BaseForm;
        /// <summary>
        /// This one stopwatch is shared by every wait in this class; see startTimeoutTimer.
        /// </summary>
        Stopwatch timeout_timer;
        public AT_Control(BaseForm _baseform)
        {
            _BaseForm = _baseform;
            moduleOn = false;
            abort = false;
        }

        bool abort = false;
        bool moduleOn = false;

        string AT_response = "";
        public bool get_imei_bussy = false;
        public string imei = "";

        /// <summary>
        /// Checks the SIM state and unlocks it with a PIN or PUK if needed. The call returns at
        /// once; the work runs on a task.
        /// </summary>
        public void checkPin()
        {
            abort = false;
            Task task = new Task(() => thread_CheckPin(), TaskCreationOptions.LongRunning);
            task.Start();
        }

        private void thread_CheckPin()
        {
            startTimeoutTimer();
            // Waits up to 45 s for messages already queued to be sent before taking the modem.
            while (_BaseForm.TxMessageQueue.Count > 0)
            {
                if (TimeOutCheck(45000))
                {
                    _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                    _BaseForm.enableGui(true);
                    return;
                }
            }
            Console.WriteLine("Switch on Module");
            if (!WirelessModemDirectAccess(true))
            {
                Console.WriteLine("Switch on module failed");
                WirelessModemDirectAccess(false);
                _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                _BaseForm.enableGui(true);
                return;
            }
            Console.WriteLine("Module Switched on");

            // Five forced receives, 250 ms apart, pick up the modem's start-up output. send_AT
            // clears AT_response before its own command, so that output is not taken as the reply.
            for (int x = 0; x < 5; x++)
            {
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000))
                    {
                        WirelessModemDirectAccess(false);
                        _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                        _BaseForm.enableGui(true);
                        return;
                    }
                }
                Thread.Sleep(250);
            }

            imei = string.Empty;
            // send_AT repeats until "OK" arrives. Every digit in the reply is kept, so digits
            // other than the IMEI, such as an error code, end up in imei too.
            string resp = send_AT(get_bytes("AT+GSN"), "AT+GSN", true, false);
            for (int i = 0; i < resp.Length; i++)
            {
                if (char.IsDigit(resp[i])) imei += resp[i];
            }
            Console.WriteLine("IMEI = " + imei);

            // Cleared before the raw command below is sent, so only text arriving after it is
            // matched.
            AT_response = "";
            byte[] s = new byte[] { 0x41, 0x54, 0x2B, 0x43, 0x50, 0x49, 0x4E, 0x3F, 0x0D, 0x0A };
            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, s);

            // Up to five reads, 2 s apart. Every branch that finds "+CPIN:" or "+CME ERROR: 10"
            // powers the modem off and ends the task.
            for (int x = 0; x < 5; x++)
            {
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000))
                    {
                        WirelessModemDirectAccess(false);
                        _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                        _BaseForm.enableGui(true);
                        return;
                    }
                }
                Console.WriteLine(AT_response);

                if (AT_response.Contains("+CPIN:"))
                {
                    if (AT_response.Contains("+CPIN: READY"))
                    {
                        Console.WriteLine("PIN ready");
                        WirelessModemDirectAccess(false);
                        _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                        _BaseForm.enableGui(true);
                        return;
                    }
                    else if (AT_response.Contains("+CPIN: SIM PUK"))
                    {
                        String result = Interaction.InputBox("SIM locked, enter PUK code", "PUK code");
                        // InputBox returns an empty string on cancel, so both cancel and empty
                        // input power off without sending. Requiring digits only also keeps quotes
                        // out of the command.
                        if (result.Length > 0 && result.All(char.IsDigit))
                        {
                            // The PUK command sets the new PIN to 0000, and disablePin below must
                            // be given that same value.
                            String cmd = "AT+CPIN=\"" + result + "\",\"0000\"\r\n";
                            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(cmd);
                            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, buffer);
                            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                            startTimeoutTimer();
                            while (_BaseForm.TxMessageQueue.Count > 0)
                            {
                                if (TimeOutCheck(5000))
                                {
                                    WirelessModemDirectAccess(false);
                                    _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                                    _BaseForm.enableGui(true);
                                    return;
                                }
                            }
                            disablePin("0000");
                            WirelessModemDirectAccess(false);
                            _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                            _BaseForm.enableGui(true);
                            return;
                        }
                        else
                        {
                            WirelessModemDirectAccess(false);
                            _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                            _BaseForm.enableGui(true);
                            return;
                        }

                    }
                    else if (AT_response.Contains("+CPIN: SIM PIN"))
                    {
                        String result = Interaction.InputBox("SIM locked, enter PIN code", "PIN code");
                        if (result.Length > 0 && result.All(char.IsDigit))
                        {
                            String cmd = "AT+CPIN=" + result + "\r\n";
                            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(cmd);
                            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, buffer);
                            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                            startTimeoutTimer();
                            while (_BaseForm.TxMessageQueue.Count > 0)
                            {
                                if (TimeOutCheck(5000))
                                {
                                    WirelessModemDirectAccess(false);
                                    _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                                    _BaseForm.enableGui(true);
                                    return;
                                }
                            }
                            // The lock is removed with the PIN just entered.
                            disablePin(result);
                            WirelessModemDirectAccess(false);
                            _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                            _BaseForm.enableGui(true);
                            return;
                        }
                        else
                        {
                            WirelessModemDirectAccess(false);
                            _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                            _BaseForm.enableGui(true);
                            return;
                        }
                    }
                    else
                    {
                        WirelessModemDirectAccess(false);
                        MessageBox.Show("SIM error", "Please check your SIM card", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                        _BaseForm.enableGui(true);
                        return;
                    }
                }
                else if (AT_response.Contains("+CME ERROR: 10"))
                {
                    WirelessModemDirectAccess(false);
                    MessageBox.Show("SIM not inserted", "SIM error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                    _BaseForm.enableGui(true); return;
                }
                Thread.Sleep(2000);
            }
            _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
            _BaseForm.enableGui(true);
        }

        /// <summary>
        /// Reads and logs four pending replies, then turns the SIM lock off with the given PIN. On
        /// a 5 s timeout it returns without a message. The success box appears once the queue
        /// drains; the reply text is only logged.
        /// </summary>
        private void disablePin(String pincode)
        {
            Console.WriteLine("remove SIM pin");
            for (int x = 0; x < 4; x++)
            {
                AT_response = "";
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000)) return;

                }
                Console.WriteLine(AT_response);
            }

            AT_response = "";

            // AT+CLCK="SC",0 turns the SIM PIN request off and needs the current PIN.
            String cmd = "AT+CLCK=\"SC\",0,\"" + pincode + "\"\r\n";
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(cmd);
            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, buffer);
            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
            startTimeoutTimer();
            while (_BaseForm.TxMessageQueue.Count > 0)
            {
                if (TimeOutCheck(5000)) return;
            }
            Console.WriteLine(AT_response);
            Console.WriteLine("SIM pin removed");
            MessageBox.Show("PIN removed", "PIN removed succesfully", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void getImei()
        {
            abort = false;
            Task task = new Task(() => thread_getImei(), TaskCreationOptions.LongRunning);
            task.Start();
        }

        private void thread_getImei()
        {
            startTimeoutTimer();
            while (_BaseForm.TxMessageQueue.Count > 0)
            {
                if (TimeOutCheck(45000))
                {
                    _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                    _BaseForm.enableGui(true);
                    return;
                }
            }
            Console.WriteLine("Switch on Module");
            if (!WirelessModemDirectAccess(true))
            {
                Console.WriteLine("Switch on module failed");
                WirelessModemDirectAccess(false);
                _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                _BaseForm.enableGui(true);
                return;
            }
            Console.WriteLine("Module Switched on");

            for (int x = 0; x < 5; x++)
            {
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000))
                    {
                        WirelessModemDirectAccess(false);
                        _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                        _BaseForm.enableGui(true);
                        return;
                    }
                }
                Thread.Sleep(250);
            }

            imei = string.Empty;
            string resp = send_AT(get_bytes("AT+GSN"), "AT+GSN", true, false);
            for (int i = 0; i < resp.Length; i++)
            {
                if (char.IsDigit(resp[i])) imei += resp[i];
            }
            Console.WriteLine("IMEI = " + imei);

            WirelessModemDirectAccess(false);
            _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
            _BaseForm.enableGui(true);
        }

        public void resetModem()
        {
            abort = false;
            Task task = new Task(() => thread_resetModem(), TaskCreationOptions.LongRunning);
            task.Start();
        }
        private void thread_resetModem()
        {
            startTimeoutTimer();
            while (_BaseForm.TxMessageQueue.Count > 0)
            {
                if (TimeOutCheck(45000))
                {
                    _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                    _BaseForm.enableGui(true);
                    return;
                }
            }
            Console.WriteLine("Switch on Module");
            if (!WirelessModemDirectAccess(true))
            {
                Console.WriteLine("Switch on module failed");
                WirelessModemDirectAccess(false);
                _BaseForm.gui.setVisible(_BaseForm.ProgressBar, false);
                _BaseForm.enableGui(true);
                return;
            }
            Console.WriteLine("Module Switched on");
            // AT&F restores factory settings and AT&W then stores them. In the other order the old
            // profile would be stored.
            send_AT(get_bytes("AT&F"), "AT&F", true, false);
            send_AT(get_bytes("AT&W"), "AT&W", true, false);

            Console.WriteLine("modem resetted");
            // After the power-off, the same task goes on to log the configuration with CREG set to
            // 1, which switches the module on again.
            System.Threading.Thread.Sleep(5000);
            WirelessModemDirectAccess(false);
            thread_getModemConfig(1);

        }

        bool signalStrengthBusy = false;

        /// <summary>
        /// Returns false without starting anything when a run is already in progress. Every exit
        /// path of thread_getSignalStrength clears signalStrengthBusy again.
        /// </summary>
        public bool getSignalStrength(int network_timeout_sec)
        {
            if (signalStrengthBusy) return false;
            abort = false;
            signalStrengthBusy = true;
            Task task = new Task(() => thread_getSignalStrength(network_timeout_sec), TaskCreationOptions.LongRunning);
            task.Start();
            return true;
        }

        /// <summary>
        /// Stages reported to checkFieldStrengthMessages. DONE is sent only at the end of a run
        /// that got past the polling loops; early exits send MODULE_FAIL or a FAILED registration
        /// instead.
        /// </summary>
        public enum signalstrength_messages
        {
            MODULE_FAIL,
            MODULE_ON,
            NETWORK_REGISTRATION,
            SIGNAL_STRENGTH,
            DONE,
        }

        /// <summary>
        /// NONE accompanies the SIGNAL_STRENGTH report that carries a value.
        /// </summary>
        public enum network_registration_messages
        {
            SEARCHING,
            FAILED,
            REGISTERED_HOME,
            REGISTERED_ROAMING,
            NONE,
        }

        public void thread_getSignalStrength(int network_timeout_sec)
        {
            startTimeoutTimer();
            while (_BaseForm.TxMessageQueue.Count > 0)
            {
                if (TimeOutCheck(30000))
                {
                    signalStrengthBusy = false;
                    _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                    return;
                }
            }
            Console.WriteLine("Switch on Module");
            if (!WirelessModemDirectAccess(true))
            {
                _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                Console.WriteLine("Switch on module failed");
                WirelessModemDirectAccess(false);
                signalStrengthBusy = false;
                return;
            }
            _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_ON);
            Console.WriteLine("Module Switched on");

            AT_response = "";

            for (int x = 0; x < 5; x++)
            {
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000))
                    {
                        _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                        Console.WriteLine("Module not ready");
                        WirelessModemDirectAccess(false);
                        signalStrengthBusy = false;
                        return;
                    }
                }
                Console.WriteLine(AT_response);

                // Up to five reads, 2 s apart, wait for "+CPIN: READY" or "SYSSTART". After five
                // reads with neither, the code goes on to registration anyway.
                if (AT_response.Contains("+CPIN:"))
                {
                    if (AT_response.Contains("+CPIN: READY"))
                    {
                        Console.WriteLine("PIN ready");
                        break;
                    }
                    else if (AT_response.Contains("+CPIN: SIM PIN"))
                    {
                        String result = Interaction.InputBox("SIM locked, enter PIN code", "PIN code");
                        if (result.Length > 0 && result.All(char.IsDigit))
                        {
                            String pinCmd = "AT+CPIN=" + result + "\r\n";
                            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(pinCmd);
                            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, buffer);
                            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                            startTimeoutTimer();
                            while (_BaseForm.TxMessageQueue.Count > 0)
                            {
                                if (TimeOutCheck(5000))
                                {
                                    _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                                    Console.WriteLine("Module not ready");
                                    WirelessModemDirectAccess(false);
                                    signalStrengthBusy = false;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                            Console.WriteLine("cancel");
                            WirelessModemDirectAccess(false);
                            signalStrengthBusy = false;
                            return;
                        }
                    }
                    else
                    {
                        WirelessModemDirectAccess(false);
                        _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL, network_registration_messages.FAILED);
                        MessageBox.Show("Please check your SIM card", "SIM error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        signalStrengthBusy = false;
                        return;
                    }
                    // The buffer is cleared after a PIN entry, so the next read shows the new
                    // +CPIN state rather than the old reply.
                    AT_response = "";
                }
                else if (AT_response.Contains("SYSSTART"))
                {
                    Console.WriteLine("Modem ready");
                    break;
                }
                Thread.Sleep(2000);
            }



            for (int x = 0; x < 5; x++)
            {
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000))
                    {
                        _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                        Console.WriteLine("Module not ready");
                        WirelessModemDirectAccess(false);
                        signalStrengthBusy = false;
                        return;
                    }
                }
                Thread.Sleep(250);
            }

            imei = string.Empty;
            string resp = send_AT(get_bytes("AT+GSN"), "AT+GSN", true, false);
            for (int i = 0; i < resp.Length; i++)
            {
                if (char.IsDigit(resp[i])) imei += resp[i];
            }
            Console.WriteLine("IMEI = " + imei);

            string identification = send_AT(get_bytes("ATI"), "ATI", true, false);
            Console.WriteLine("Identification = " + identification);
            string cmd = "AT+CREG?";
            string resp_ident = "+CREG: ";
            // Modules whose identification contains "BG9" are polled with AT+CEREG?, and all
            // others with AT+CREG?.
            if (identification.Contains("BG9"))
            {
                cmd = "AT+CEREG?";
                resp_ident = "+CEREG: ";
            }



            bool sn = false;
            int t = 0;
            // This polls once per second. t counts polls and is shared with the signal loop below,
            // so both loops together stay within about network_timeout_sec attempts.
            do
            {
                Thread.Sleep(1000);
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, get_bytes(cmd));
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                AT_response = "";
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000))
                    {
                        _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                        Console.WriteLine("Module not ready");
                        WirelessModemDirectAccess(false);
                        signalStrengthBusy = false;
                        return;
                    }
                }
                Console.WriteLine(AT_response);
                if (AT_response.Contains(resp_ident))
                {
                    // Parsing starts at the last occurrence, so an older reply still in the buffer
                    // is not read.
                    AT_response = AT_response.Substring(AT_response.LastIndexOf(resp_ident));
                    if (AT_response.Length >= 10)
                    {
                        short val = 0;
                        // The status is the third character of the token after the first space.
                        // "+CREG: 0,1" splits to "0,1", and index 2 of that is '1'. Only a
                        // one-digit status is read this way. The length check above admits the
                        // shortest such reply, the 10 characters of "+CREG: 0,1".
                        if (short.TryParse(AT_response.Split(' ')[1][2].ToString(), out val))
                        {
                            // 1 (home) and 5 (roaming) end the poll, and 2 (searching) keeps it
                            // going. Any other value reports failure, powers the modem off and
                            // ends the task.
                            switch (val)
                            {
                                case 2:
                                    _BaseForm.checkFieldStrengthMessages(signalstrength_messages.NETWORK_REGISTRATION, network_registration_messages.SEARCHING);
                                    break;
                                case 1:
                                    _BaseForm.checkFieldStrengthMessages(signalstrength_messages.NETWORK_REGISTRATION, network_registration_messages.REGISTERED_HOME, "Registered to home network");
                                    sn = true;
                                    break;
                                case 5:
                                    _BaseForm.checkFieldStrengthMessages(signalstrength_messages.NETWORK_REGISTRATION, network_registration_messages.REGISTERED_ROAMING, "Roaming");
                                    sn = true;
                                    break;
                                case 4:
                                    // When the loop is using AT+CEREG?, status 4 switches it to
                                    // AT+CREG? for the remaining polls instead of failing. With
                                    // AT+CREG?, status 4 is a failure.
                                    if (cmd == "AT+CEREG?")
                                    {
                                        cmd = "AT+CREG?";
                                        resp_ident = "+CREG: ";
                                        break;
                                    }
                                    _BaseForm.checkFieldStrengthMessages(signalstrength_messages.NETWORK_REGISTRATION, network_registration_messages.FAILED);
                                    WirelessModemDirectAccess(false);
                                    signalStrengthBusy = false;
                                    return;
                                default:
                                    _BaseForm.checkFieldStrengthMessages(signalstrength_messages.NETWORK_REGISTRATION, network_registration_messages.FAILED);
                                    WirelessModemDirectAccess(false);
                                    signalStrengthBusy = false;
                                    return;
                            }
                        }
                    }
                }
            } while (t++ < network_timeout_sec && !sn);

            bool fs = false;
            // This runs only after registration succeeded. It has no pause between queries. It
            // stops at the first parsed +CSQ value or when t reaches network_timeout_sec.
            while (t++ < network_timeout_sec && !fs && sn)
            {
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, get_bytes("AT+CSQ"));
                _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                AT_response = "";
                startTimeoutTimer();
                while (_BaseForm.TxMessageQueue.Count > 0)
                {
                    if (TimeOutCheck(5000))
                    {
                        _BaseForm.checkFieldStrengthMessages(signalstrength_messages.MODULE_FAIL);
                        Console.WriteLine("Module not ready");
                        WirelessModemDirectAccess(false);
                        signalStrengthBusy = false;
                        return;
                    }
                }
                Console.WriteLine(AT_response);

                if (AT_response.Contains("+CSQ: "))
                {
                    string csqvalue_string = AT_response.Substring(AT_response.LastIndexOf("+CSQ: "));
                    if (csqvalue_string.Length >= 9)
                    {
                        int val = 0;
                        // IndexOf(',') - 6 is the length of the number after the 6-character
                        // "+CSQ: ". For "+CSQ: 17,99" it is 8 - 6 = 2, which selects "17". The
                        // check rejects a reply with no comma.
                        if (csqvalue_string.IndexOf(',') - 6 > 0)
                        {
                            if (int.TryParse(csqvalue_string.Substring(6, csqvalue_string.IndexOf(',') - 6), out val))
                            {
                                if (val > 31)
                                {
                                    // 99: no value to report; the next query asks again, and
                                    // without a value the run ends as failed.
                                    Console.WriteLine("Signal strength Not known or not detectable");
                                    continue;
                                }
                                else if (val == 31)
                                {
                                    Console.WriteLine("Signal strength -51dBm");
                                    val = 51;
                                }
                                else if (val == 1)
                                {
                                    Console.WriteLine("Signal strength -111dBm");
                                    val = 111;
                                }
                                else if (val == 0)
                                {
                                    Console.WriteLine("Signal strength -113dBm or less");
                                    val = 113;
                                }
                                else
                                {
                                    // For 2 to 30 this turns the CSQ value into the dBm magnitude
                                    // 113 - 2 * val: val 2 gives 109 (-109 dBm) and val 30 gives
                                    // 53 (-53 dBm). val keeps that magnitude afterwards, so the
                                    // report below carries it, as it does the magnitudes set for
                                    // 0, 1 and 31 above.
                                    val -= 2;
                                    val = 28 - val;
                                    val *= 2;
                                    val += 53;
                                    Console.WriteLine("Signal strength -" + val.ToString("0") + "dBm");
                                }

                                _BaseForm.checkFieldStrengthMessages(signalstrength_messages.SIGNAL_STRENGTH, network_registration_messages.NONE, val.ToString());
                                fs = true;
                            }
                        }
                    }
                }
            }

            WirelessModemDirectAccess(false);
            signalStrengthBusy = false;
            // Failure is reported when registration never happened, no CSQ value was parsed, or
            // the poll budget ran out. DONE is sent on every path that reaches here.
            if (!(t < network_timeout_sec && fs != false) || !sn)
            {
                _BaseForm.checkFieldStrengthMessages(signalstrength_messages.SIGNAL_STRENGTH, network_registration_messages.FAILED);
            }
            _BaseForm.checkFieldStrengthMessages(signalstrength_messages.DONE);

        }

        /// <summary>
        /// This appends Environment.NewLine and casts each char to a byte. Only characters below
        /// 256 keep their value; higher ones are truncated.
        /// </summary>
        private byte[] get_bytes(string thestring)
        {
            char[] cmd = (thestring + Environment.NewLine).ToCharArray();
            byte[] buf = new byte[cmd.Length];
            for (int i = 0; i < cmd.Length; i++) buf[i] = (byte)cmd[i];

            return buf;
        }

        private struct operators
        {
            public int status;
            public string operator_name;
            public string operator_name_short;
            public string operator_numeric;
            public int access_technology;
        }

        public void getModemConfig(int CREG)
        {
            abort = false;
            Task task = new Task(() => thread_getModemConfig(CREG), TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// Powers the module on, applies the band and scan settings, then logs every query and
        /// reply with a timestamp. CREG 0 polls AT+CREG? and 1 polls AT+CEREG?; any other value
        /// skips the registration wait. The finally block hands the log to LTE_test_done.
        /// </summary>
        private void thread_getModemConfig(int CREG)
        {
            string strResult = "";
            string strReply = "";

            startTimeoutTimer();
            while (_BaseForm.TxMessageQueue.Count > 0)
            {
                if (TimeOutCheck(30000))
                {
                    // This throw comes before the try, so no log is produced and LTE_test_done is
                    // not called.
                    throw new Exception("Takes to long to empty TX message queue");
                }
            }
            try
            {
                Console.WriteLine("Switch on Module");
                if (!WirelessModemDirectAccess(true))
                {
                    WirelessModemDirectAccess(false);
                    throw new Exception("Switch on module failed");
                }
                Console.WriteLine("Module Switched on");

                for (int x = 0; x < 5; x++)
                {
                    Thread.Sleep(500);
                    strReply = send_AT(null, "");
                    // Reads that returned only the newline send_AT always appends are skipped.
                    if (strReply.Length > 2) strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;
                }

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "AT+QCFG = \"band\",0x8,0x8080004,0x1,1" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"band\",8,8080004,8080084,1\r\n"), "AT+QCFG", true, false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "AT+QCFG = \"nwscanseq\",020103,1" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"nwscanseq\",020103,1\r\n"), "AT+QCFG", true, false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "AT+QCFG = \"nwscanmode\",3,1" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"nwscanmode\",3,1\r\n"), "AT+QCFG", true, false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "AT+QCFG = \"iotopmode\",0,1" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"iotopmode\",0,1\r\n"), "AT+QCFG", true, false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+GSN" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+GSN\r\n"), "AT+GSN", true, false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+CGMR" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+CGMR\r\n"), "AT+CGMR", true, false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+QCFG=\"band\"?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"band\"?\r\n"), "+QCFG:", false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+QCFG=\"nwscanseq\"?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"nwscanseq\"?\r\n"), "+QCFG:", false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+QCFG=\"nwscanmode\"?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"nwscanmode\"?\r\n"), "+QCFG:", false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+QCFG=\"iotopmode\"?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"iotopmode\"?\r\n"), "+QCFG:", false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+QCFG=\"roamservice\"?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"roamservice\"?\r\n"), "+QCFG:", false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+QCFG=\"servicedomain\"?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"servicedomain\"?\r\n"), "+QCFG:", false);
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+CPIN?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+CPIN?\r\n"), "+CPIN:");
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+CFUN?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+CFUN?\r\n"), "+CFUN:");
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                // timeout stays 0 unless a registration poll runs. The operator list below is
                // parsed only when a poll ran out at 30.
                int timeout = 0;
                if (CREG == 0)
                {
                    timeout = 0;
                    do
                    {
                        strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+CREG?" + Environment.NewLine;
                        strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+CREG?\r\n"), "+CREG:");
                        strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;
                        timeout++;
                        // Up to 30 polls, 18 s apart (about 9 minutes), stop once the status is 1
                        // or 5. Spaces are removed, so "+CREG: 0,1" matches ",1". If a reply lacks
                        // "+CREG:", IndexOf gives -1, Substring throws, and the run goes to the
                        // catch below.
                        System.Threading.Thread.Sleep(18000);
                    }
                    while ((!AT_response.Substring(AT_response.IndexOf("+CREG:")).Replace(" ","").Contains(",1") 
                        && !AT_response.Substring(AT_response.IndexOf("+CREG:")).Replace(" ", "").Contains(",5") 
                        && timeout < 30));
                }
                if (CREG == 1)
                {
                    strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "AT+QCFG=\"band\",8,8080004,8080084,1" + Environment.NewLine;
                    strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCFG=\"band\",8,8080004,8080084,1\r\n"), "AT+QCFG", true, false);
                    strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                    timeout = 0;
                    do
                    {
                        strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+CEREG?" + Environment.NewLine;
                        strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+CEREG?\r\n"), "+CEREG:");
                        strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;
                        timeout++;
                        System.Threading.Thread.Sleep(18000);
                    }
                    while ((
                        !AT_response.Substring(AT_response.IndexOf("+CEREG:")).Replace(" ", "").Contains(",1") 
                        && !AT_response.Substring(AT_response.IndexOf("+CEREG:")).Replace(" ", "").Contains(",5") 
                        && timeout < 30));
                }

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+CGREG?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+CGREG?\r\n"), "+CGREG:");
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;



                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+COPS?" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+COPS?\r\n"), "+COPS:");
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                if (timeout >= 30)
                {
                    // AT+COPS? above names only the current operator, so the list of operators
                    // comes from AT+COPS=?.
                    strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+COPS=?" + Environment.NewLine;
                    strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+COPS=?\r\n"), "+COPS:");
                    strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                    // Parses a +COPS list such as (2,"N","S","M",8),(...). The ",(" between
                    // entries is folded into "(", the text is split at ')', and each piece that
                    // starts with "(" must split into exactly five fields.
                    List<operators> operator_list = new List<operators>();
                    strReply = strReply.Replace("+COPS: ", "");
                    strReply = strReply.Replace(",(", "(");
                    string[] ops = strReply.Split(')');
                    if (ops.Length >= 0)
                    {
                        for (int i = 0; i < ops.Length; i++)
                        {
                            if (ops[i].StartsWith("("))
                            {
                                operators op = new operators();
                                ops[i] = ops[i].Replace("(", "");
                                string[] parts = ops[i].Split(',');
                                if (parts.Length == 5)
                                {
                                    int.TryParse(parts[0], out op.status);
                                    op.operator_name = parts[1];
                                    op.operator_name_short = parts[2];
                                    op.operator_numeric = parts[3].Trim('"');
                                    int.TryParse(parts[4], out op.access_technology);

                                    operator_list.Add(op);

                                    // Access technology 8 triggers manual selection of that
                                    // operator with AT+COPS=1,2.
                                    if (op.access_technology == 8)
                                    {
                                        strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+COPS=1,2,\"" + op.operator_numeric + "\",8" + Environment.NewLine;
                                        string strSend2 = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+COPS=1,2,\"" + op.operator_numeric + "\",8\r\n"), "+COPS=");
                                        strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strSend2 + Environment.NewLine;
                                    }
                                }
                            }
                        }
                    }

                }

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+CSQ" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+CSQ\r\n"), "+CSQ:");
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;

                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "TX: AT+QCSQ" + Environment.NewLine;
                strReply = send_AT(System.Text.Encoding.ASCII.GetBytes("AT+QCSQ\r\n"), "+QCSQ:");
                strResult += DateTime.Now.ToString("dd-MM-yy HH:mm:ss - ") + "RX: " + strReply + Environment.NewLine;
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Exception: {0}\r\nStack: {1}", e.Message, e.StackTrace));

                strResult += Environment.NewLine;
                strResult += (string.Format("Exception: {0}\r\nStack: {1}", e.Message, e.StackTrace));
            }
            finally
            {
                // This runs after success and after any exception in the try, so the module is
                // powered off and the log handed over in both cases.
                WirelessModemDirectAccess(false);

                Console.WriteLine(strResult);
                _BaseForm.LTE_test_done(CREG.ToString(), strResult);
            }


        }

        /// <summary>
        /// This returns text and does not pass exceptions on; on a timeout it returns the exception
        /// message instead.
        /// </summary>
        private string send_AT(byte[] seq, string resp, bool should_resp_OK = true, bool should_resp = true)
        {
            string result = "";
            try
            {
                do
                {
                    if (seq != null)
                    {
                        _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_CYRW, seq);
                    }
                    AT_response = "";
                    _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_FORCERX);
                    startTimeoutTimer();
                    while (_BaseForm.TxMessageQueue.Count > 0)
                    {
                        // The 5 s limit covers draining the TX queue, not waiting for a reply. A
                        // timeout powers the modem off, and the exception text becomes the
                        // returned result.
                        if (TimeOutCheck(5000))
                        {
                            WirelessModemDirectAccess(false);
                            throw new Exception("Failed to get " + resp);
                        }
                    }
                    // abort_test (also called when the modem disconnects and the queue drops every
                    // message) ends the repeats.
                } while (((!AT_response.Contains(resp) & should_resp) || (!AT_response.Contains("OK") & should_resp_OK)) && !AT_response.Contains("+CME ERROR:") && seq != null && !abort);

                if (AT_response.Contains("+CME ERROR:"))
                {
                    result += AT_response.Replace("\r", "").Replace("\n", " <CR><LF> ").Replace("OK", "").Replace("APP RDY", "");
                }
                else
                {
                    // IndexOf returns 0 for an empty resp and -1 when resp is absent, so both
                    // cases keep the whole reply. Only a later match trims the text in front of
                    // it.
                    if (AT_response.IndexOf(resp) > 0)
                    {
                        result += AT_response.Substring(AT_response.IndexOf(resp)).Replace("\r", "").Replace("\n", "").Replace("OK", "").Replace("APP RDY", "");
                    }
                    else
                    {
                        result += AT_response.Replace("\r", "").Replace("\n", "").Replace("OK", "").Replace("APP RDY", "");
                    }
                }
            }
            catch (Exception e) { result += e.Message; }
            // Every result ends with a newline, so an empty reply still has length 2. Callers test
            // Length > 2 for that case.
            result += Environment.NewLine;
            return result;
        }

        public void abort_test()
        {
            abort = true;
        }

        /// <summary>
        /// Incoming text is appended, not replaced. Each send therefore clears AT_response first,
        /// or it would match text from an earlier command.
        /// </summary>
        public void processInput(string rspns)
        {
            AT_response += rspns;
        }

        /// <summary>
        /// Every wait restarts this one shared stopwatch. WirelessModemDirectAccess stops it, so a
        /// caller must restart it before its own TimeOutCheck.
        /// </summary>
        private void startTimeoutTimer()
        {
            timeout_timer = new Stopwatch();
            timeout_timer.Start();
        }

        private void stopTimeoutTimer()
        {
            timeout_timer.Stop();
        }

        /// <summary>
        /// abort_test makes this return true, so any wait that checks it takes its timeout path.
        /// </summary>
        private bool TimeOutCheck(int msec)
        {
            if (timeout_timer.ElapsedMilliseconds > msec) return true;
            if (abort) return true;
            return false;
        }


        /// <summary>
        /// Sends MSG_MODEMPOWER with 1 to switch on and 0 (a zeroed byte) to switch off. It returns
        /// false when the TX queue does not drain within 5 s. moduleOn only changes on success.
        /// </summary>
        private bool WirelessModemDirectAccess(bool switchOn)
        {
            byte[] buf;
            if (switchOn) buf = new byte[] { 1 }; else { buf = new byte[1]; }
            startTimeoutTimer();
            _BaseForm.AddMessageToQueue(CYRF_MESSAGE_TYPE.MSG_MODEMPOWER, buf);
            while (_BaseForm.TxMessageQueue.Count > 0)
            {
                if (TimeOutCheck(5000))
                {
                    stopTimeoutTimer();
                    return false;
                }
            }
            stopTimeoutTimer();
            moduleOn = switchOn;
            return true;
        }

    }
}
