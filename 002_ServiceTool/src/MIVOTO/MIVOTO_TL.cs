/*
 * Implements a framed, acknowledged message layer over the USB driver. Outgoing payloads are
 * wrapped in frames that carry a start byte, a 12-bit length, a sequence number and a CRC, and
 * incoming bytes are rebuilt into frames, checked and dispatched. Bytes from the driver's
 * DataReady event enter ReceiveData, which buffers them across calls, answers each valid data
 * frame with an acknowledgement through SendData and passes payloads to DataReady subscribers. A
 * data frame sent by SendData sets txReady to FALSE and starts a one-shot timer; a matching
 * acknowledgement ends the wait, while RetrySendData resends once and then reports TIMEOUT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using ServiceTool.USB;

namespace ServiceTool.MIVOTO
{
    class MIVOTO_TL
    {
        //DataReady event
        public delegate void DataReadyEventHandler(Byte[] data, UInt32 length);
        //Acknowledgement received event
        public event DataReadyEventHandler AckReceived;
        //Acknowledgement sent event
        public event DataReadyEventHandler AckSent;
        //Data ready event
        public event DataReadyEventHandler DataReady;
        //Raw data from USB port
        public event DataReadyEventHandler RawDataReady;
        //Data sent event
        public event DataReadyEventHandler DataSent;
        //Message event
        public event USB_driver.StringEventHandler Message;

        //Create USB driver object
        public USB_driver USB_Device = new USB_driver();

        /// <summary>
        /// One-shot timer that calls RetrySendData while an acknowledgement is awaited; SendData
        /// and RetrySendData replace it, and a matching acknowledgement or the final retry disposes
        /// it.
        /// </summary>
        private Timer SendTimeoutTimer = null;
        private DateTime TimeOutStart = DateTime.MinValue;

        /// <summary>
        /// Receive bytes kept across ReceiveData calls until a whole frame is present; bytes before
        /// the start byte stay until that frame is removed.
        /// </summary>
        private List<byte> rxBuffer = new List<byte>();
        private int rxBufferStartByteIndex = 0;
        private bool rxBufferStartByteFound = false;
        private UInt32 prevRxSequenceNumber = 0;
        private bool rxDataComplete = false;
        /// <summary>
        /// Payload length decoded from the current frame header; the whole frame is this plus 6
        /// bytes (start, two length bytes, sequence, two CRC bytes).
        /// </summary>
        private UInt32 rxPayloadLength = 0;

        /// <summary>
        /// Sequence number of the data frame awaiting acknowledgement, or -1 when nothing is
        /// pending.
        /// </summary>
        private Int32 WaitForAckSeqNr = -1;

        /// <summary>
        /// Copy of the last data frame sent, resent unchanged by RetrySendData; acknowledgement
        /// frames are not stored here.
        /// </summary>
        public Byte[] txBuffer = new Byte[4096];
        public int txDataLength = 0;
        /// <summary>
        /// Starts at -1 so the first data frame goes out with sequence number 0.
        /// </summary>
        public int txSequenceNumber = -1;
        private DateTime txTimeOutStart = DateTime.MinValue;

        /// <summary>
        /// TRUE when idle or acknowledged, FALSE while a data frame awaits its acknowledgement,
        /// TIMEOUT after the retry also went unanswered.
        /// </summary>
        public TxReady txReady = TxReady.TRUE;

        public MIVOTO_TL() 
        {
            // Routes every byte block the USB driver reports into the frame parser.
            USB_Device.DataReady += new USB_driver.DataReadyEventHandler(ReceiveData);
        }

        #region ReceiveData
        /// <summary>
        /// Appends the new bytes, then loops so that several complete frames that arrived in one
        /// block are all handled before returning.
        /// </summary>
        public void ReceiveData(Byte[] rxBytes, int length)
        {
            int i = 0;
            bool doit = true;

            if (length > 0) rxBuffer.AddRange(rxBytes.Take(length));

            while (doit)
            {
                if (rxBufferStartByteFound == false)
                {
                    // Searches from the buffer start for the first 0xA5.
                    for (i = 0; i < this.rxBuffer.Count; i++)
                    {
                        if (this.rxBuffer[i] == 0xA5)
                        {
                            rxBufferStartByteFound = true;
                            rxBufferStartByteIndex = i;
                            break;
                        }
                    }

                    // With no start byte anywhere the buffered bytes cannot begin a frame, so they
                    // are dropped.
                    if (rxBufferStartByteFound == false)
                    {
                        //byte start char not found, so continue listening for new bytes to come in
                        this.rxBuffer.Clear();
                        return;
                    }

                    TimeOutStart = DateTime.Now;
                }

                if ((rxBufferStartByteFound == true) && ((this.rxBuffer.Count - rxBufferStartByteIndex) >= 3))
                {
                    // The length is 12 bits: the low nibble of header byte 1 is the high part and
                    // byte 2 the low part. For example 0x81 0x2C gives 0x12C = 300 and needs 306
                    // bytes, and the 0x80 bit marks an acknowledgement.
                    rxPayloadLength = (UInt32)(this.rxBuffer[rxBufferStartByteIndex + 2] | ((this.rxBuffer[rxBufferStartByteIndex + 1] & 0x0F) << 8));
                    //check if all the bytes are here
                    if ((this.rxBuffer.Count - rxBufferStartByteIndex) >= rxPayloadLength + 6)
                    {
                        //message complete
                        rxDataComplete = true;
                    }
                }
                else
                {
                    //not all bytes are here, continue listening...
                    rxPayloadLength = 0;
                }

                // A complete frame is only handled while the device is connected; otherwise it
                // stays buffered and the loop ends.
                if ((USB_Device.ConnectionState == true) && (rxDataComplete == true))
                {
                    prevRxSequenceNumber = this.rxBuffer[rxBufferStartByteIndex + 3];

                    // The CRC is computed over the first length+4 bytes of the frame, start byte
                    // through payload, and compared high byte first with the two bytes that follow
                    // the payload.
                    CRC_CITT crc = new CRC_CITT(InitialCrcValue.Zeros);
                    Byte[] tempBuffer = rxBuffer.Skip(rxBufferStartByteIndex).Take((int)rxPayloadLength + 6).ToArray();
                    //CRC includes everything but CRC and START BYTE 2 bytes
                    Byte[] CheckSumBytes = crc.ComputeChecksumBytes(tempBuffer, 0, (int)rxPayloadLength + 4);

                    //Checksum OK
                    if ((CheckSumBytes[1] == rxBuffer[rxBufferStartByteIndex + 4 + (int)rxPayloadLength]) && (CheckSumBytes[0] == rxBuffer[rxBufferStartByteIndex + 4 + (int)rxPayloadLength + 1]))
                    {
                        //Start byte + length + seq_nr + data + crcByte1 + crcByte2
                        Byte[] rxData = null;

                        //Ack received
                        if ((rxBuffer[rxBufferStartByteIndex + 1] & 0x80) == 0x80)
                        {
                            // For an acknowledgement the event receives the header and payload,
                            // length+4 bytes, not the payload alone.
                            rxData = new Byte[rxPayloadLength + 4];
                            for (int i2 = 0; i2 < rxPayloadLength + 4; i2++)
                            {
                                rxData[i2] = rxBuffer[rxBufferStartByteIndex + i2];
                            }

                            //Fire event that data byte has been received
                            if (AckReceived != null) AckReceived(rxData, rxPayloadLength + 4);

                            // Only an acknowledgement that carries the awaited sequence number
                            // ends the wait; others leave the timer running.
                            if (WaitForAckSeqNr > -1)
                            {
                                //if acknowledge sequence number is not correct, espect a new acknowledgment
                                if (WaitForAckSeqNr == this.rxBuffer[rxBufferStartByteIndex + 3])
                                {
                                    WaitForAckSeqNr = -1;
                                    SendTimeoutTimer.Dispose();
                                    txReady = TxReady.TRUE;
                                }
                            }
                        }
                        //Normal message received
                        else if (rxPayloadLength != 0)
                        {
                            // A data frame with an empty payload passes the CRC but is neither
                            // acknowledged nor delivered.
                            rxData = new Byte[rxPayloadLength];
                            for (int i2 = 0; i2 < rxPayloadLength; i2++)
                            {
                                rxData[i2] = this.rxBuffer[rxBufferStartByteIndex + 4 + i2];
                            }

                            // The raw event gets the whole receive buffer, which can include bytes
                            // before the start byte and any following frames.
                            Byte[] RawRxData = this.rxBuffer.ToArray();
                            //Fire event that raw data in rxbuffer is ready
                            if (RawDataReady != null) RawDataReady(RawRxData, (UInt32)RawRxData.Length);

                            // The acknowledgement goes out before the duplicate check, so a
                            // repeated frame is acknowledged again and the sender stops retrying.
                            SendData(null, 0, true, prevRxSequenceNumber);

                            // No need to process data with the same sequence number twice, because it is acknowledged
                            if (prevRxSequenceNumber == 0 || !seqNrAlreadyReceived(prevRxSequenceNumber))
                            {
                                //Fire event that data byte has been received
                                this.DataReady(rxData, rxPayloadLength);
                            }
                            else
                            {
                                // Sequence number 0 is always delivered and never recorded,
                                // because the short-circuit skips the history check for it.
                                if (Message != null)
                                {
                                    Message("Received data already received!");
                                }
                            }
                        }
                    }

                    // Removes the leading bytes and this frame, capped at the buffer size; a frame
                    // that fails the CRC is also discarded here.
                    int removeRange = rxBufferStartByteIndex + (int)rxPayloadLength + 6;
                    if (rxBuffer.Count < removeRange) removeRange = rxBuffer.Count;
                    rxBuffer.RemoveRange(0, removeRange);

                    
                    rxDataComplete = false;
                    rxBufferStartByteFound = false;
                    rxPayloadLength = 0;
                    rxBufferStartByteIndex = 0;
                }
                else
                {
                    //break out of loop, continue listening for new bytes to come in
                    doit = false;
                }
                // Each pass of the loop, including the one that exits, blocks the calling thread
                // for 10 ms.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Recent incoming sequence numbers, at most 10, oldest first, used to skip repeated data
        /// frames.
        /// </summary>
        private List<UInt32> seqNrHistory = new List<UInt32>();

        public void ClearSeqNrHistory()
        {
            seqNrHistory.Clear();
        }

        /// <summary>
        /// Returns true for a number already in the history; otherwise it records the number,
        /// dropping the oldest entry past 10, and returns false.
        /// </summary>
        private bool seqNrAlreadyReceived(UInt32 seqNr)
        {
            foreach (UInt32 seqNrHistoryEntry in seqNrHistory)
            {
                if (seqNrHistoryEntry == seqNr)
                {
                    return true;
                }
            }
            seqNrHistory.Add(seqNr);
            if (seqNrHistory.Count > 10) seqNrHistory.RemoveAt(0);
            return false;
        }
        #endregion

        #region SendData
        /// <summary>
        /// Sends a data frame that expects an acknowledgement.
        /// </summary>
        public void SendData(Byte[] payload, int length)
        {
            SendData(payload, length, false, 0);
        }

        /// <summary>
        /// Builds a frame of length+6 bytes. With ack true it echoes the given sequence number and
        /// sets the 0x80 flag; otherwise it takes the next own sequence number and arms the retry
        /// timer.
        /// </summary>
        public void SendData(Byte[] payload, int length, Boolean ack, UInt32 sequenceNumber)
        {
            try
            {
                Byte[] bytes = new Byte[length + 6];
                bytes[0] = 0xA5;

                // GetBytes returns the int low byte first on little-endian hosts, so the header
                // holds the high byte then the low byte; for example 300 gives 0x01, 0x2C.
                Byte[] lengthBytes = BitConverter.GetBytes(length & 0x0FFF);
                bytes[1] = lengthBytes[1];
                bytes[2] = lengthBytes[0];

                if (ack == true)
                {
                    bytes[1] |= 0x80;
                    bytes[3] = (Byte)sequenceNumber;
                }
                else
                {
                    txReady = TxReady.FALSE;
                    txSequenceNumber++;
                    // Sequence numbers wrap from 255 back to 0 to fit the one header byte.
                    if (txSequenceNumber > 0xFF)
                    {
                        txSequenceNumber = 0;
                    }
                    bytes[3] = (Byte)txSequenceNumber;
                    WaitForAckSeqNr = txSequenceNumber;

                    TimerCallback timerDelegate = new TimerCallback(RetrySendData);
                    MIVOTO_TL_TimeoutState tmpTimeOutState = new MIVOTO_TL_TimeoutState();

                    // First timeout is 5000 ms; the period of -1 makes the timer fire only once.
                    SendTimeoutTimer = new Timer(timerDelegate, tmpTimeOutState, 5000, -1);
                }

                for (int i = 0; i < length; i++)
                {
                    bytes[4 + i] = payload[i];
                }

                int b = length + 4;

                CRC_CITT crc = new CRC_CITT(InitialCrcValue.Zeros);
                //CRC includes length + paylod data
                Byte[] CheckSumBytes = crc.ComputeChecksumBytes(bytes, 0, length + 4);

                bytes[b] = CheckSumBytes[1];
                b++;
                bytes[b] = CheckSumBytes[0];
                b++;
                // Only data frames are kept in txBuffer for resending.
                if (ack == false)
                {
                    Buffer.BlockCopy(bytes, 0, txBuffer, 0, b);
                    txDataLength = b;
                }
                USB_Device.WriteBytes(bytes, b);

                if (DataSent != null && ack == false) DataSent(bytes, (UInt32)b);

                if (AckSent != null && ack == true) AckSent(bytes, (UInt32)b);
            }
            catch (Exception ex)
            {
                // Any exception, for example from the payload copy or the USB write, is written to
                // the console and not passed on.
                Console.WriteLine($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Runs on a timer thread. The first timeout resends txBuffer and waits 4000 ms more; the
        /// second gives up, so with no acknowledgement the sender gives up about 9 s after the
        /// first send.
        /// </summary>
        private void RetrySendData(Object State)
        {
            MIVOTO_TL_TimeoutState timeoutState = State as MIVOTO_TL_TimeoutState;
            timeoutState.retryCounter++;

            TimerCallback timerDelegate = new TimerCallback(RetrySendData);

            if (timeoutState.retryCounter < 2)
            {
                USB_Device.WriteBytes(txBuffer, txDataLength);
                if (DataSent != null) DataSent(txBuffer, (UInt32)txDataLength);

                SendTimeoutTimer = new Timer(timerDelegate, timeoutState, 4000, -1);
            }
            else
            {
                SendTimeoutTimer.Dispose();
                WaitForAckSeqNr = -1;
                txReady = TxReady.TIMEOUT;

                // After a timeout the partial receive state is reset, so reception starts again
                // from a fresh start byte.
                rxBuffer.Clear();
                rxDataComplete = false;
                rxBufferStartByteFound = false;
                rxPayloadLength = 0;
                rxBufferStartByteIndex = 0;
            }
        }
        #endregion

        //Event called from main form when USB_GetConnection is threaded
        public void MIVOTO_StartConnection(object sender, DoWorkEventArgs e)
        {
            // Forwards to the USB driver's connection routine with the worker's arguments.
            USB_Device.USB_GetConnection(sender, e);
        }


    }

    /// <summary>
    /// Retry count for one data frame; SendData creates a new one for each frame, and RetrySendData
    /// carries it from timer to timer.
    /// </summary>
    class MIVOTO_TL_TimeoutState
    {
        public int retryCounter = 0;
        public MIVOTO_TL_TimeoutState()
        {
            retryCounter = 0;
        }
    }
}
