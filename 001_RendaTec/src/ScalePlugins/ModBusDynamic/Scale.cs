/*
 * Polls a device over a stream on a background thread. Each cycle writes a fixed request, waits
 * 100 ms, reads a 45-byte reply and turns two of its bytes into a kilogram weight kept for
 * GetWeightInfo. SetStream aborts any live previous thread, clears the reading and starts
 * ThreadProc. Any exception in a cycle, including end of stream, is logged and clears the reading,
 * and the loop then polls again.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.ModBusDynamic
{
	public class Scale : IScale
	{
		#region Члены IScale

		public static Guid Guid
		{
			get { return new Guid("A51C01D2-D512-4F23-8290-F2C883E073E1"); }
		}

		public Guid Id
		{
			get { return Guid; }
		}

		public string GetFriendlyName()
		{
			return "ModBusDynamic";
		}

		public WeightInfo GetWeightInfo()
		{
			lock (m_sync)
			{
				if (m_weightInfo != null)
					return (WeightInfo) m_weightInfo.Clone();
				return null;
			}
		}

		public void SetStream(Stream stream)
		{
			if (m_thread != null)
			{
				m_terminating = true;
				m_source.Dispose();
				try
				{
					if (m_thread.IsAlive)
						m_thread.Abort();
				}
				catch (Exception)
				{
				}
			}
			lock (m_sync)
			{
				m_weightInfo = null;
			}
			if (stream != null)
			{
				m_source = new StreamReader(stream, Encoding.ASCII);
				m_source.BaseStream.WriteTimeout = 200;
				m_source.BaseStream.ReadTimeout = 200;
				m_thread = new Thread(ThreadProc);
				m_terminating = false;
				m_thread.Start();
			}
		}

		private void ThreadProc()
		{
			Thread.CurrentThread.Name = GetFriendlyName();
			var data = new byte[45];
			var cmd = new byte[] {0x01, 0x04, 0x00, 0x64, 0x00, 0x14, 0xB1, 0xDA};
			var newArray = new byte[2];
			while (!m_terminating)
			{
				var bytesRead = 0;
				int rawWeight, tmp;
				try
				{
					m_source.BaseStream.Write(cmd, 0, cmd.Length);
					Thread.Sleep(100);
					// Keeps reading until exactly 45 bytes have arrived. A zero-byte read throws,
					// which ends the cycle.
					do
					{
						tmp = m_source.BaseStream.Read(data, bytesRead, data.Length - bytesRead);
						if (tmp == 0)
							throw new EndOfStreamException();
						bytesRead += tmp;
					} while (bytesRead != data.Length);

					// newArray holds byte 20 first and byte 19 second, so on a little-endian
					// machine byte 19 is the high byte. For example, 0x30 and 0x39 give 12345,
					// which is 12.345 kg. A byte 19 of 0xFF is reported as 0, and every reading is
					// marked Stable.
					newArray[0] = data[20];
					newArray[1] = data[19];
					rawWeight = data[19] == 0xFF ? 0 : BitConverter.ToUInt16(newArray, 0);
					var info = new WeightInfo();
					info.Weight = (decimal) (rawWeight*0.001);
					info.WeightUnit = WeightUnit.kg;
					info.StableState = StableState.Stable;
					lock (m_sync)
					{
						m_weightInfo = info;
					}
				}
				catch (Exception exp)
				{
					Logger.Error(exp);
					lock (m_sync)
					{
						m_weightInfo = null;
					}
				}
			}
		}

		#endregion

		private StreamReader m_source;
		private Thread m_thread;
		private bool m_terminating;
		private WeightInfo m_weightInfo;
		private object m_sync = new object();
	}
}
