/*
 * Runs a firmware transfer to a main or extension board by queueing messages on the owning
 * BaseForm. loadFirmwareFile reads the chosen file into 1024-byte blocks and a CRC. startUpdate
 * queues block 0, and addMessageReceived, called with each reply parameter, queues the next block
 * on each acknowledgement, then the CRC, and for the extension board a reset and a version
 * request. A one-shot 5-second timer, restarted on every reply, ends the transfer when replies
 * stop. The update button's caption doubles as the running or idle state that the click and
 * closing handlers test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Forms;

namespace ServiceTool
{
    public partial class frmFirmwareUpdate : Form
    {
        #region variables

        /// <summary>
        /// Written to only when stopUpdate catches an exception.
        /// </summary>
        private Logging.log LOG = new Logging.log("ErrorLog");
        private BaseForm _BaseForm;
        /// <summary>
        /// The order matters: the second constructor turns MAIN_BOARD into combo index 1 and
        /// EXTENSION_BOARD into index 2 by adding one.
        /// </summary>
        public enum selected_board
        {
            MAIN_BOARD,
            EXTENSION_BOARD
        }
        /// <summary>
        /// Set by startUpdate from the combo selection and read by every later send; the combo
        /// stays disabled while a transfer runs.
        /// </summary>
        private selected_board selectedBoard;

        /// <summary>
        /// Gate for addMessageReceived; replies that arrive while this is false are ignored
        /// entirely, including those that arrive after stopUpdate.
        /// </summary>
        private bool update_in_progress = false;
        private List<byte[]> FirmwareBlocks = new List<byte[]>();
        /// <summary>
        /// Index of the block most recently queued; a block acknowledgement advances it before the
        /// next block is sent.
        /// </summary>
        private int FirmwareBlocksIndex = 0;
        /// <summary>
        /// CRC-CCITT over the whole file, computed with a zero initial value and sent after the
        /// last block.
        /// </summary>
        private UInt16 FirmwareCRC;

        /// <summary>
        /// Set once the extension board acknowledges the reset; from then on a timeout re-requests
        /// the versions instead of aborting.
        /// </summary>
        private bool waiting_for_version = false;

        /// <summary>
        /// Replaced by a new instance on every startUpdate call.
        /// </summary>
        private System.Timers.Timer timeoutTimer = new System.Timers.Timer();

        #endregion


        /// <summary>
        /// Opens idle on the "Please select" entry, so checkSelectedFirmware reports no board until
        /// the user picks one.
        /// </summary>
        public frmFirmwareUpdate(BaseForm _baseform)
        {
            InitializeComponent();
            _BaseForm = _baseform;

            cbBoard.SelectedIndex = 0;

            setBoxColors();
        }

        /// <summary>
        /// Starts a transfer at once for the given file and board, without the file-name check that
        /// the start button applies.
        /// </summary>
        public frmFirmwareUpdate(BaseForm _baseform, string filename, selected_board board)
        {
            InitializeComponent();
            _BaseForm = _baseform;

            // Combo index 0 is the placeholder entry, so the enum value is shifted by one.
            cbBoard.SelectedIndex = (int)board + 1;

            txtFirmware.Text = filename;

            setBoxColors();

            // Blocks must exist before startUpdate runs, because it queues FirmwareBlocks[0]
            // straight away.
            loadFirmwareFile();

            startUpdate();
        }

        private void frmFirmwareUpdate_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The caption reads "STOP UPDATE" only while a transfer runs; answering No cancels the
            // close and the transfer continues.
            if (btFirmwareUpdate.Text.Equals("STOP UPDATE"))
            {
                if (MessageBox.Show("Abort update?", "Are you sure?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    stopUpdate();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void frmFirmwareUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
            _BaseForm = null;
            FirmwareBlocks = null;
        }

        private void btFirmware_Click(object sender, EventArgs e)
        {
            // The filter matches *.bin* (so also names that only begin their extension with .bin)
            // and *.elf.
            OpenFileDialog openFileDlg = new OpenFileDialog
            {
                Multiselect = false,
                CheckPathExists = true,
                CheckFileExists = true,
                Filter = "binary|*.bin*;*.elf"
            };
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                txtFirmware.Text = openFileDlg.FileName;
                // The shown version comes from the file name only, not from the file contents.
                txtFirmwareVersion.Text = getFirmwareVersion(openFileDlg.FileName);
                setBoxColors();

                loadFirmwareFile();
            }
        }

        /// <summary>
        /// Takes the text after the last backslash, upper-cases it, and strips ".BIN", the known
        /// board prefixes and every underscore. For example, "LCM_1_2.bin" becomes "LCM_1_2", then
        /// "1_2", then "12"; an .elf name keeps its ".ELF" suffix.
        /// </summary>
        string getFirmwareVersion(string filename)
        {
            string[] splitted_filename = filename.Split('\\');
            string result = splitted_filename[splitted_filename.Length - 1].ToUpper();

            // remove non version indicator.
            result = result.Replace(".BIN", "");
            result = result.Replace("LCM_", "");
            result = result.Replace("EXT_PLUS_", "");
            result = result.Replace("WALLMOUNTMODEM_", "");
            result = result.Replace("BRIDAVAN-S_", "");
            result = result.Replace("_", "");

            return result;
        }

        /// <summary>
        /// Case 1 recolours only the combo and leaves the file box at whatever colour it had; cases
        /// 2 and 3 both mark both controls red.
        /// </summary>
        private void setBoxColors()
        {
            switch (checkSelectedFirmware())
            {
                case 0: // perfect match, both Board and Firmware are correct
                    cbBoard.BackColor = txtFirmware.BackColor = System.Drawing.SystemColors.Window;
                    break;
                case 1: //no board selected
                    cbBoard.BackColor = System.Drawing.Color.Red;
                    break;
                case 2:
                    cbBoard.BackColor = txtFirmware.BackColor = System.Drawing.Color.Red;
                    break;
                case 3:
                    cbBoard.BackColor = txtFirmware.BackColor = System.Drawing.Color.Red;
                    break;
                default:
                    break;
            }
        }

        private void loadFirmwareFile()
        {
            string filename = "";

            // Invoke blocks until the delegate has run, so filename is filled in before the checks
            // below.
            if (txtFirmware.InvokeRequired)
            {
                txtFirmware.Invoke(new MethodInvoker(delegate
                {
                    filename = txtFirmware.Text;
                }));
            }
            else
            {
                filename = txtFirmware.Text;
            }

            // An empty or missing path leaves the previously loaded blocks and CRC untouched.
            if (string.IsNullOrEmpty(filename))
                return;

            if (!System.IO.File.Exists(filename))
                return;

            // Reads the whole file into one buffer before it is checksummed and split.
            System.IO.FileStream fsSourceFile = new System.IO.FileStream(filename, System.IO.FileMode.Open);
            long FileSize;
            FileSize = fsSourceFile.Length;

            byte[] Buffer = new byte[FileSize];
            fsSourceFile.Read(Buffer, 0, (int)FileSize);

            fsSourceFile.Close();

            MIVOTO.CRC_CITT crc_citt = new MIVOTO.CRC_CITT(MIVOTO.InitialCrcValue.Zeros);

            FirmwareCRC = crc_citt.ComputeChecksum(Buffer, 0, (int)FileSize);

            // Cleared so that a reload replaces the old blocks instead of appending to them.
            FirmwareBlocks.Clear();
            FirmwareBlocksIndex = 0;

            // Every block is 1024 bytes except possibly the last one. A 2500-byte file gives
            // blocks of 1024, 1024 and 452 bytes; an empty file gives none.
            for (long i = 0; i < FileSize; i += 1024)
            {
                int read_size = 1024;
                if (FileSize < i + 1024)
                    read_size = (int)(FileSize - i);

                byte[] block = new byte[read_size];
                System.Buffer.BlockCopy(Buffer, (int)i, block, 0, read_size);

                FirmwareBlocks.Add(block);
            }
        }

        /// <summary>
        /// Returns 0 for a match and 1 when no board is chosen. Returns 2 when a main-board file
        /// name lacks LCM_, WALLMOUNTMODEM_ and BRIDAVAN-S_, and 3 when an extension file name lacks
        /// EXT_PLUS_. The name is compared in upper case, and a prefix may appear anywhere in it.
        /// </summary>
        private int checkSelectedFirmware()
        {
            int result = 0;
            // An empty path splits into a single empty name, which fails both prefix checks, so a
            // selected board with no file yields 2 or 3.
            string[] filesplit = txtFirmware.Text.Split('\\');

            string TestString = filesplit[filesplit.Length - 1].ToUpper();


            if (cbBoard.SelectedIndex == 0)
                result = 1;
            else if ((cbBoard.SelectedIndex == 1) && !TestString.Contains("LCM_") && !TestString.Contains("WALLMOUNTMODEM_") && !TestString.Contains("BRIDAVAN-S_"))
                result = 2;
            else if ((cbBoard.SelectedIndex == 2) && !TestString.Contains("EXT_PLUS_"))
                result = 3;

            return result;
        }

        private void cbBoard_SelectedIndexChanged(object sender, EventArgs e)
        {
            setBoxColors();
        }

        private void txtFirmware_TextChanged(object sender, EventArgs e)
        {
            setBoxColors();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why stopUpdate
        /// marshals its UI changes. After the version request, each timeout queues 0xB001 again and
        /// rearms the timer, so this repeats until the 0xB001 reply arrives.
        /// </summary>
        private void updateTimeout(Object source, ElapsedEventArgs e)
        {
            if (waiting_for_version)
            {
                _BaseForm.AddMessageToQueue(0xB001);

                timeoutTimer.Stop();
                timeoutTimer.Start();
            }
            else
            {
                stopUpdate();
                MessageBox.Show("Update timeout, nothing received from modem");
            }
        }

        /// <summary>
        /// Dispatches on the reply parameter, and any reply received while a transfer runs rearms
        /// the 5-second timeout. A main-board run goes FE00+n acknowledgements, then FF00, which
        /// closes the form. An extension run goes BE00+n, then BF00, then BF01 after the reset,
        /// then B001, which closes the form.
        /// </summary>
        public void addMessageReceived(uint parameter)
        {
            if (!update_in_progress)
                return;

            //reset timeout timer
            timeoutTimer.Stop();
            timeoutTimer.Start();

            // Completion replies: the main board gets a sign-out and the form closes, while the
            // extension board is instead sent 0xBF01 with payload 0x01.
            if ((parameter == 0xFF00) || (parameter == 0xBF00))
            {
                setProgressBar(100);

                if (selectedBoard == selected_board.MAIN_BOARD)
                {
                    _BaseForm.sendSignOut(SignOutTypes.SoftwareUpdate);
                    MessageBox.Show("Update successfully." + Environment.NewLine + "Modem will be resetted." + Environment.NewLine + "Please reconnect the modem to the Service Tool", "Update succesfully", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    stopUpdate();
                    if (InvokeRequired)
                        Invoke(new MethodInvoker(delegate { Close(); }));
                    else
                        Close();
                }
                else
                {
                    _BaseForm.AddMessageToQueue(0xBF01, new byte[] { 0x01 }); // reset
                }
            }
            else if (parameter == 0xBF01)
            {
                // Set before the pause, so a timeout that fires during the sleep re-requests the
                // versions rather than aborting.
                waiting_for_version = true;

                // Blocks the calling thread for five seconds.
                System.Threading.Thread.Sleep(5000); //wait a while for new values to be ready
                _BaseForm.AddMessageToQueue(0xB001); //read modem versions
            }
            else if (parameter == 0xB001)
            {
                stopUpdate();
                if (InvokeRequired)
                    Invoke(new MethodInvoker(delegate { Close(); }));
                else
                    Close();
            }
            else if ((parameter == 0xfe00)
                || ((parameter >= 0xFE00) && (parameter < 0xFF00))
                || ((parameter == 0xbe00)
                || ((parameter >= 0xBE00) && (parameter < 0xBF00))))
            {
                //FE00 and BE00
                if ((parameter == 0xfe00) || (parameter == 0xbe00))
                {
                    // Only the acknowledgement of block 0 is followed by a 100 ms pause before
                    // block 1 goes out.
                    System.Threading.Thread.Sleep(100);
                }

                // The low byte of the acknowledgement is not compared; any value in FE00–FEFF or
                // BE00–BEFF advances to the next block.
                FirmwareBlocksIndex++;
                if (FirmwareBlocksIndex < FirmwareBlocks.Count)
                {
                    //mainboard
                    if (selectedBoard == selected_board.MAIN_BOARD)
                        _BaseForm.AddMessageToQueue((uint)(0xFE00 + FirmwareBlocksIndex), FirmwareBlocks[FirmwareBlocksIndex]);
                    else
                        _BaseForm.AddMessageToQueue((uint)(0xBE00 + FirmwareBlocksIndex), FirmwareBlocks[FirmwareBlocksIndex]);

                    // With 3 blocks, the bar reads 33 and then 66 as blocks 1 and 2 go out; it
                    // reaches 100 only on the completion reply.
                    setProgressBar(FirmwareBlocksIndex * 100 / FirmwareBlocks.Count);
                }
                else
                {
                    // Turns the 16-bit CRC into two bytes, most significant first on a
                    // little-endian host: 0x1234 gives GetBytes {0x34, 0x12}, which is reversed to
                    // {0x12, 0x34}.
                    Byte[] getData = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(System.Linq.Enumerable.Reverse(System.BitConverter.GetBytes(FirmwareCRC)), 2));

                    if (selectedBoard == selected_board.MAIN_BOARD)
                        _BaseForm.AddMessageToQueue(0xFF00, getData);
                    else
                        _BaseForm.AddMessageToQueue(0xbf00, getData);
                }
            }
        }

        /// <summary>
        /// The caption decides the action; results 2 and 3 of the check both fall into default.
        /// </summary>
        private void btFirmwareUpdate_Click(object sender, EventArgs e)
        {
            if (btFirmwareUpdate.Text.Equals("START UPDATE"))
            {
                switch (checkSelectedFirmware())
                {
                    case 0: // perfect match, both Board and Firmware are correct
                        startUpdate();

                        break;
                    case 1: //no board selected
                        MessageBox.Show("Select a board to update");
                        break;
                    default:
                        MessageBox.Show("Selected firmware file and selected board does not match");
                        break;
                }
            }
            else
            {
                if (MessageBox.Show("Abort update?", "Are you sure?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    stopUpdate();
                }
            }
        }

        /// <summary>
        /// Invoke runs the UI changes synchronously, so selectedBoard is already set when the final
        /// send reads it. Any combo index other than 1 is treated as the extension board.
        /// </summary>
        private void startUpdate()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate
                {
                    btFirmwareUpdate.Text = "STOP UPDATE";
                    cbBoard.Enabled = false;
                    txtFirmware.Enabled = false;
                    btFirmware.Enabled = false;
                    pbUpdateProgress.Value = 0;

                    //check what board are we updating
                    if (cbBoard.SelectedIndex == 1)
                        selectedBoard = selected_board.MAIN_BOARD;
                    else
                        selectedBoard = selected_board.EXTENSION_BOARD;
                }));
            }
            else
            {
                btFirmwareUpdate.Text = "STOP UPDATE";
                cbBoard.Enabled = false;
                txtFirmware.Enabled = false;
                btFirmware.Enabled = false;
                pbUpdateProgress.Value = 0;

                //check what board are we updating
                if (cbBoard.SelectedIndex == 1)
                    selectedBoard = selected_board.MAIN_BOARD;
                else
                    selectedBoard = selected_board.EXTENSION_BOARD;
            }

            // The timer is armed before block 0 is queued, so a missing first reply is caught too.
            FirmwareBlocksIndex = 0;
            update_in_progress = true;

            //starting timeout timer
            timeoutTimer = new System.Timers.Timer();
            timeoutTimer.Interval = 5000;
            timeoutTimer.Elapsed += updateTimeout;
            // One-shot: it fires once after 5 seconds of silence, and addMessageReceived and
            // updateTimeout rearm it with Stop/Start.
            timeoutTimer.AutoReset = false;
            timeoutTimer.Enabled = true;
            timeoutTimer.Start();

            if (selectedBoard == selected_board.MAIN_BOARD)
                _BaseForm.AddMessageToQueue(0xFE00, FirmwareBlocks[FirmwareBlocksIndex]);
            else
                _BaseForm.AddMessageToQueue(0xBE00, FirmwareBlocks[FirmwareBlocksIndex]);
        }

        /// <summary>
        /// Clears the flag first, so replies still in flight are ignored; the progress bar keeps
        /// its last value. Exceptions are logged, not rethrown.
        /// </summary>
        private void stopUpdate()
        {
            try
            {
                update_in_progress = false;
                timeoutTimer.Stop();

                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(delegate
                    {
                        btFirmwareUpdate.Text = "START UPDATE";
                        cbBoard.Enabled = true;
                        txtFirmware.Enabled = true;
                        btFirmware.Enabled = true;
                    }));
                }
                else
                {
                    btFirmwareUpdate.Text = "START UPDATE";
                    cbBoard.Enabled = true;
                    txtFirmware.Enabled = true;
                    btFirmware.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Values stay within the bar's default 0–100 range, because the per-block formula tops out
        /// at 99 before 100 is set explicitly.
        /// </summary>
        private void setProgressBar(int value)
        {
            if (pbUpdateProgress.InvokeRequired)
            {
                pbUpdateProgress.Invoke(new MethodInvoker(delegate
                {
                    pbUpdateProgress.Value = value;
                }));
            }
            else
            {
                pbUpdateProgress.Value = value;
            }
        }
    }
}
