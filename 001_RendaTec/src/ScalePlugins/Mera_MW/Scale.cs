/*
 * Reads fixed 23-byte frames from a stream on a background thread, answers each one with a byte
 * and keeps the latest kilogram weight for GetWeightInfo. SetStream aborts any live previous
 * thread, clears the reading and starts ThreadProc. The inner loop gathers bytes until a frame is
 * complete, checks its last byte and writes the reply. The outer loop then parses the sign, value
 * and unit from fixed positions. Every accepted reading is marked Stable, because no stability
 * field is read from the frame.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.Mera_MW
{
	public class Scale : IScale
	{
		#region Члены IScale

		public Guid Id
		{
			get { return new Guid("9941D8CF-7E10-44CD-81F6-25A76F7FBFE4"); }
		}

		public string GetFriendlyName()
		{
			return "Мера MW";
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

		#endregion

		private StreamReader m_source;
		private Thread m_thread;
		private bool m_terminating;
		private WeightInfo m_weightInfo;

		private void ThreadProc()
		{
			Thread.CurrentThread.Name = GetFriendlyName();
			var numberFormatInfo = new NumberFormatInfo {NumberDecimalSeparator = "."};
			var data = new byte[23];
			while (!m_terminating)
			{
				var str = string.Empty;
				var index = 0;
				while (!m_terminating)
				{
					try
					{
						// A read may return only part of a frame, so index counts how many of the
						// 23 bytes are filled. A zero-byte read means the stream has ended and
						// stops the thread through the general catch.
						int n = m_source.BaseStream.Read(data, index, data.Length - index);
						if (n == 0)
							throw new EndOfStreamException();
						index += n;
						if (index == 23)
						{
							// A wrong final byte throws away the whole frame and restarts at index
							// 0. A timeout keeps the partial frame and goes on waiting.
							if (data[22] != 0x1e)
								throw new FormatException("data[22] != 0x1e");
							str = Encoding.ASCII.GetString(data, 0, 22);
							// 0x21 is written back only after a frame passes the final-byte check.
							// Only the first 22 bytes become the parsed string.
							m_source.BaseStream.WriteByte(0x21);
							break;
						}
					}
					catch (FormatException exp)
					{
						index = 0;
						Logger.Error(exp);
						lock (m_sync)
						{
							m_weightInfo = null;
						}
					}
					catch (TimeoutException)
					{
					}
					catch (Exception exp)
					{
						Logger.Error(exp);
						lock (m_sync)
						{
							m_weightInfo = null;
						}
						return;
					}
				}
				if (m_terminating)
					break;
				try
				{
					// Characters 9-19 hold the sign, seven value characters and the unit. For
					// example, "-0012.50 kg" gives the sign "-", the value "0012.50", which is
					// negated to -12.50, and the remainder " kg", which trims to "kg". Replace
					// removes every occurrence of the first character before the value is cut.
					var tmp = str.Substring(9, 11);
					var Sign = tmp.Substring(0, 1);
					tmp = tmp.Replace(Sign, string.Empty);
					var Weight = tmp.Substring(0, 7);
					decimal w;
					if (!decimal.TryParse(Weight, NumberStyles.AllowDecimalPoint, numberFormatInfo, out w))
					{
						Logger.Error(string.Format("Invalid weight \"{0}\"", Weight));
						lock (m_sync)
						{
							m_weightInfo = null;
						}
						continue;
					}
					else
					{
						if (Sign == "-")
							w *= -1M;
					}

					tmp = tmp.Replace(Weight, string.Empty);
					tmp = tmp.Trim(' ');

					var info = new WeightInfo();
					info.Weight = w;
					info.StableState = StableState.Stable;
					// Only "kg" is accepted as a unit. Anything else clears the reading and waits
					// for the next frame.
					if (tmp == "kg")
					{
						info.WeightUnit = WeightUnit.kg;
					}
					else
					{
						Logger.Error(string.Format("Invalid weight type flag \"{0}\"", tmp));
						lock (m_sync)
						{
							m_weightInfo = null;
						}
						continue;
					}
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

		/// <summary>
		/// Guards m_weightInfo between the reader thread and GetWeightInfo.
		/// </summary>
		private object m_sync = new object();
	}
}
