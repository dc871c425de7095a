/*
 * Reads ASCII lines from a stream on a background thread, extracts a signed kilogram weight and a
 * stability flag that follow a '#' marker, and keeps the latest reading for GetWeightInfo.
 * SetStream aborts any live previous thread, clears the reading and starts ThreadProc on a new
 * reader. Read failures other than timeouts end the thread. Format problems are raised as
 * FormatException inside the loop, where they are logged and set the stored reading to null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.Mera_Auto
{
	public class Scale : IScale
	{
		#region Члены IScale

		public static Guid Guid
		{
			get { return new Guid("{78fdf961-c245-426f-bc22-d5232f1a86b8}"); }
		}

		public Guid Id
		{
			get { return Guid; }
		}

		public string GetFriendlyName()
		{
			return "Мера Auto";
		}

		public WeightInfo GetWeightInfo()
		{
			lock (m_sync)
			{
				return (WeightInfo) m_weightInfo?.Clone();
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
				m_source.BaseStream.ReadTimeout = 500;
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
			while (!(m_terminating))
			{
				var str = string.Empty;
				try
				{
					str = m_source.ReadLine();
					if (str == null)
						throw new EndOfStreamException();
				}
				catch (TimeoutException exp)
				{
					Logger.Error(exp);
					lock (m_sync)
					{
						m_weightInfo = null;
					}
					continue;
				}
				catch (Exception exp)
				{
					Logger.Error(exp);
					lock (m_sync)
					{
						m_weightInfo = null;
					}
					break;
				}

				try
				{
					// After '#', the first character is the sign, the last is the stability flag
					// and everything between is the value. For example, "#+12.5S" gives str
					// "+12.5S", tmp "12.5", a weight of 12.5 and flag 'S', which means Stable.
					var index = str.IndexOf("#");
					if (index == -1)
						throw new FormatException("symbol # not found on line \"" + str + "\"");
					str = str.Substring(index + 1);
					if (str.Length < 3)
						throw new FormatException("line has invalid format \"" + str + "\"");
					var tmp = str.Substring(1, str.Length - 2);
					decimal weigth;
					if (!decimal.TryParse(tmp, NumberStyles.AllowDecimalPoint, numberFormatInfo, out weigth))
						throw new FormatException("invalid weight \"" + tmp + "\"");
					if (str[0] == '-')
						weigth *= -1M;
					// Removing the value text leaves at least the sign and the flag, because the
					// length check guarantees three or more characters, so the last character is
					// safe to read.
					str = str.Replace(tmp, string.Empty);

					var info = new WeightInfo();
					info.Weight = weigth;
					info.WeightUnit = WeightUnit.kg;
					char c;
					// Upper-case D or S mean stable and lower-case d or s mean unstable. Any other
					// flag rejects the line through the outer catch.
					switch (c = str[str.Length - 1])
					{
						case 'D':
						case 'S':
							info.StableState = StableState.Stable;
							break;
						case 'd':
						case 's':
							info.StableState = StableState.Unstable;
							break;
						default:
							throw new FormatException(string.Format("unknown stable flag \"{0}\"", c));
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
