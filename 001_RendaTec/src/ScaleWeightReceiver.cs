/*
 * Owns the current ScaleControl and rebuilds it whenever ScalePort or ScaleId changes to a new
 * value. RestartScale stops the old control and picks serial settings for the selected plugin by
 * its Guid. It then tries up to 10 times, 200 ms apart, to start a new control. WeightChanged
 * events from the control are passed on with this receiver as sender, on the control's worker
 * thread. Stop unsubscribes from and disposes the control, and does nothing when there is no
 * control.
 */
using RendaTec.ScalePlugins.ATB;
using RendaTec.ScalePlugins.ATB_1K;
using RendaTec.ScalePlugins.Emulator;
using RendaTec.ScalePlugins.MassaK_PTB;
using RendaTec.ScalePlugins.MassaK_Rseries;
using RendaTec.ScalePlugins.ModBusDynamic;
using RendaTec.ScalePlugins.VISHAY_VT200_220;
using System;
using System.IO.Ports;
using System.Threading;
using BSLogs;
using RendaTec.ScalePlugins.ShekelMERAV;

namespace RendaTec
{
    public class ScaleWeightReceiver
    {
        /// <summary>
        /// Event when weight changed.
        /// </summary>
        public event EventHandler<WeightChangedEventArgs> WeightChanged;

        private ScaleControl m_scaleControl;

        private string m_scalePort;

        /// <summary>
        /// Setting the same value does nothing, while any other value restarts the scale at once.
        /// Setting both ScaleId and ScalePort therefore restarts it twice.
        /// </summary>
        public string ScalePort
        {
            get 
            { 
                return m_scalePort; 
            }

            set 
            {
                if (m_scalePort == value)
                    return;
                m_scalePort = value;
                RestartScale();
            }
        }

        private string m_scaleId;

        public string ScaleId
        {
            get { return m_scaleId; }
            set
            {
                if (m_scaleId == value)
                    return;
                m_scaleId = value;
                RestartScale();
            }
        }

        private void RestartScale()
        {
            Stop();

            // Nothing starts unless both a port and an id are set, except that the emulator needs
            // no port. The id is compared as text to EmulatorId.ToString(), which is the lowercase
            // hyphenated form. An emulator id written in any other form still needs a port.
            if ((string.IsNullOrEmpty(ScalePort) || string.IsNullOrEmpty(ScaleId))
                && ScaleId != ScalePlugins.Emulator.Scale.EmulatorId.ToString())
            {
                return;
            }

            var playuntilFail = 10;

            while (playuntilFail > 0)
            {
                // An id that is not a Guid becomes Guid.Empty and falls through to the default
                // settings below.
                Guid scaleGuid;
                try
                {
                    scaleGuid = new Guid(ScaleId);
                }
                catch (Exception)
                {
                    scaleGuid = Guid.Empty;
                }

                // Each recognised plugin Guid maps to its own baud rate, stop bits, parity and
                // data bits. For example, this first branch opens the port at 4800 baud with even
                // parity.
                if (scaleGuid.Equals(ScalePlugins.ATB.Scale.Guid) || scaleGuid.Equals(ScalePlugins.ATB_1K.Scale.Guid))
                {
                    Logger.Trace("ScalePlugins.ATB.Scale.Guid");
                    m_scaleControl = new ScaleControl(ScaleId, ScalePort, 4800, StopBits.One, Parity.Even, 8);
                }
                else if (scaleGuid.Equals(ScalePlugins.MassaK_PTB.Scale.Guid))
                {
                    Logger.Trace("ScalePlugins.MassaK_PTB.Scale.Guid");
                    m_scaleControl = new ScaleControl(ScaleId, ScalePort, 57600, StopBits.One, Parity.None, 8);
                }
                else if (scaleGuid.Equals(ScalePlugins.MassaK_Rseries.Scale.Guid))
                {
                    Logger.Trace("ScalePlugins.MassaK_Rseries.Scale.Guid");
                    m_scaleControl = new ScaleControl(ScaleId, ScalePort, 57600, StopBits.One, Parity.None, 8);
                }
                else if (scaleGuid.Equals(ScalePlugins.Mera_Auto.Scale.Guid))
                {
                    Logger.Trace("ScalePlugins.Mera_Auto.Scale.Guid");
                    m_scaleControl = new ScaleControl(ScaleId, ScalePort, 115200, StopBits.One, Parity.None, 8);
                }
                else if (scaleGuid.Equals(ScalePlugins.VISHAY_VT200_220.Scale.Guid) || scaleGuid.Equals(ScalePlugins.ShekelMERAV.Scale.Guid))
                {
                    Logger.Trace("ScalePlugins.VISHAY_VT200_220.Scale.Guid");
                    m_scaleControl = new ScaleControl(ScaleId, ScalePort, 2400, StopBits.One, Parity.None, 8); 
                }
                else if (scaleGuid.Equals(ScalePlugins.ModBusDynamic.Scale.Guid))
                {
                    Logger.Trace("ScalePlugins.ModBusDynamic.Scale.Guid");
                    m_scaleControl = new ScaleControl(ScaleId,ScalePort,115200 , StopBits.One, Parity.None, 8);
                }
                else
                {
                    Logger.Trace(ScaleId + " on port " + ScalePort);
                    m_scaleControl = new ScaleControl(ScaleId, ScalePort);
                }

                // Subscribed before Start, because the control's thread can raise events as soon
                // as it starts.
                m_scaleControl.WeightChanged += ScaleControlOnWeightChanged;

                try
                {
                    m_scaleControl.Start();
                }
                catch (Exception ex)
                {
                    // After 10 failures the loop ends with m_scaleControl null and no exception is
                    // rethrown, so the failure shows only in the trace log.
                    playuntilFail--;
                    // Unsubscribe, dispose and drop the failed instance so the next try starts clean.
                    // Its thread never started; Dispose releases the port if it was opened.
                    m_scaleControl.WeightChanged -= ScaleControlOnWeightChanged;
                    m_scaleControl.Dispose();
                    m_scaleControl = null;
                    Logger.Trace($"Can't start scale {ScaleId} on {ScalePort}. {Logger.FormatException(ex)}, tries left {playuntilFail}");

                    Thread.Sleep(200);
                    continue;
                }

                // Start succeeded, so no further attempts are made.
                break;
            }
        }

        public void Stop()
        {
            if (m_scaleControl != null)
            {
                m_scaleControl.WeightChanged -= ScaleControlOnWeightChanged;
                m_scaleControl.Dispose();
            }

            m_scaleControl = null;
        }

        private void ScaleControlOnWeightChanged(object sender, WeightChangedEventArgs weightChangedEventArgs)
        {
            WeightChanged?.Invoke(this, weightChangedEventArgs);
        }
    }
}
