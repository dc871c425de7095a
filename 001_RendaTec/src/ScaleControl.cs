/*
 * Runs one scale plugin on a background thread and raises WeightChanged when its reading changes.
 * Start looks up the plugin by ScaleId. For the emulator it only starts the polling thread; for
 * any other plugin it first opens a serial port with the stored settings and hands the port's base
 * stream to the plugin. ThreadProc asks the plugin for a reading every 100 ms, stores a new
 * reading in Weight and raises the event on that worker thread. Dispose signals the thread, waits
 * for it to end, then detaches the stream from the plugin and closes the port.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using RendaTec.ScalePlugins.MassaK_PTB;
using BSLogs;

namespace RendaTec
{
    public class ScaleControl : IDisposable
    {
        public event EventHandler<WeightChangedEventArgs> WeightChanged;

        public WeightInfo Weight { get; private set; }

        private IScale m_iscale;
        private SerialPort m_serialPort;

        /// <summary>
        /// Set by Dispose. ThreadProc waits on it between polls, so the same wait also gives the
        /// 100 ms delay between readings.
        /// </summary>
        private readonly AutoResetEvent m_exitEvent = new AutoResetEvent(false);

        public readonly string ScaleId, ScalePort;
        public readonly int BaudRate;
        public readonly StopBits StopBits;
        public readonly Parity Parity;
        public readonly int DataBits;

        private Thread m_thread;

        private void ThreadProc()
        {
            while (true)
            {

                if (m_exitEvent.WaitOne(100)) break;

                var info = m_iscale.GetWeightInfo();

                // A reading equal to the stored one is skipped, except for the plugin whose Guid
                // is checked here, which has every reading raised. When the plugin goes from a
                // reading to null, the null is stored and raised once. Later nulls are then
                // skipped by the else branch.
                if (Weight != null)
                {
                    if (!m_iscale.Id.Equals(ScalePlugins.MassaK_PTB.Scale.Guid) && Weight.Equals(info))
                    {
                        continue;
                    }
                }
                else if (info == null)
                {
                    continue;
                }

                Weight = info;

                WeightChanged?.Invoke(this, new WeightChangedEventArgs(Weight));
            }
        }

        public ScaleControl(string scaleId, string scalePort)
            : this(scaleId, scalePort, 9600, StopBits.One, Parity.None, 8)
        {
        }
        public ScaleControl(string scaleId, string scalePort, int baudRate, StopBits stopBits, Parity parity, int dataBits)
        {
            BaudRate = baudRate;
            StopBits = stopBits;
            Parity = parity;
            DataBits = dataBits;
            ScaleId = scaleId;
            ScalePort = scalePort;
        }

        public void Start()
        {
            // The enumerator returns the same cached plugin object on each lookup, so the plugin
            // keeps its state from one ScaleControl to the next.
            m_iscale = ScaleEnumerator.GetScaleById(ScaleId);
            if (ScalePlugins.Emulator.Scale.EmulatorId == m_iscale.Id)
            {
                m_thread = new Thread(ThreadProc)
                {
                    Name = "ScaleControl"
                };
                m_thread.Start();
                return;
            }
            else
            {
                 m_serialPort = new SerialPort(ScalePort)
                 {
                     BaudRate = BaudRate,
                     StopBits = StopBits,
                     Parity = Parity,
                     DataBits = DataBits
                 };
                m_serialPort.Open();
                m_iscale.SetStream(m_serialPort.BaseStream);
                m_thread = new Thread(ThreadProc)
                {
                    Name = "ScaleControl"
                };
                m_thread.Start();
            }
        }

        public void Dispose()
        {
            // The thread is joined before the event is closed and before the stream is detached,
            // so ThreadProc never waits on a closed handle or polls a plugin that has lost its
            // stream.
            m_exitEvent?.Set();
            m_thread?.Join();
            m_exitEvent?.Close();
            if (m_serialPort != null && m_serialPort.IsOpen)
            {
                m_iscale?.SetStream(null);
                m_serialPort?.Close();
            }
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are removed from builds
        /// where DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugLog(Logger.MessageType messageType, string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            Logger.Message(messageType, message);
        }
    }
}
