/*
 * Reads fixed 20-character ASCII lines from a stream on a background thread and keeps the latest
 * parsed reading for GetWeightInfo. SetStream stops the previous thread, waiting up to 10 seconds
 * before aborting it, clears the reading and starts ThreadProc. Each cycle sleeps, drops buffered
 * input and one line, then parses status, weight type, value and unit from fixed positions. Any
 * rejected line sets the stored reading to null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.RWP
{
	public class Scale : IScale
	{
		#region Члены IScale

		public Guid Id
		{
			get { return new Guid("C5EC44D6-13C3-4087-81C1-DFDACD68AB12"); }
		}

		public string GetFriendlyName()
		{
			return "CAS RWP (непрер. перед.)";
		}

		public WeightInfo GetWeightInfo()
		{
			lock (_sync)
			{
				return (WeightInfo) _weightInfo?.Clone();
			}
		}

		public void SetStream(Stream stream)
		{
			if (_thread != null)
			{
				_terminating = true;
				_source.Dispose();
				try
				{
					// Terminating is set and the reader disposed first, so the old loop can leave
					// on its own before the 10-second join gives up and aborts.
					if (!_thread.Join(10000))
					{
						_thread.Abort();
					}
				}
				catch (Exception exp)
				{
					Logger.Error(exp);
				}
			}
			lock (_sync)
			{
				_weightInfo = null;
			}
			if (stream != null)
			{
				_source = new StreamReader(stream, Encoding.ASCII);
				_source.BaseStream.WriteTimeout = 200;
				_source.BaseStream.ReadTimeout = 10000;
				_thread = new Thread(ThreadProc);
				_thread.Name = "CAS RP (cont) scale thread";
				_terminating = false;
				_thread.Start();
			}
		}

		#endregion

		// lock object
		private readonly object _sync = new object();
		// source stream
		private StreamReader _source;
		// flags that echange is terminating
		private bool _terminating;
		// last received weight
		private WeightInfo _weightInfo;
		// exchange thread
		private Thread _thread;

		// exchange thread body
		private void ThreadProc()
		{
			while (!_terminating)
			{
				string receivedData = string.Empty;
				try
				{
					// Every 300 ms the reader drops whatever it has buffered and reads one more
					// line. That line takes the remainder of the line in progress, so the second
					// ReadLine starts at a line boundary. A failure to discard ends the thread.
					Thread.Sleep(300);
					try
					{
						_source.DiscardBufferedData();
					}
					catch (Exception exp)
					{
						Logger.Error(exp);
						break;
					}

					_source.ReadLine();
					// reading weight data
					receivedData = _source.ReadLine();
				}
				catch (TimeoutException)
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					Logger.Error("Timeout reading");
					continue;
				}
				catch (Exception exp)
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					Logger.Error(exp);
					break;
				}
				// lost connection
				if (receivedData == null)
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					return;
				}

				// Layout: characters 0-1 hold the status, 3-4 the weight type, 9-16 the value and
				// 18-19 the unit. Lines of any other length are rejected.
				if (receivedData.Length != 20)
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					Logger.Error("Incorrect data format \"" + receivedData + "\"");
					continue;
				}

				var wData = new WeightInfo();
				switch (receivedData.Substring(0, 2))
				{
					case "OL":
						wData.StableState = StableState.Overload;
						break;

					case "ST":
						wData.StableState = StableState.Stable;
						break;

					case "US":
						wData.StableState = StableState.Unstable;
						break;

					default:
						Logger.Error("Invalid stable flag \"" + receivedData.Substring(0, 2) + "\"");
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
				}
				// Only NT and GS are accepted here. Any other code clears the reading and the next
				// line is read.
				switch (receivedData.Substring(3, 2))
				{
					case "NT":
						wData.WeightType = WeightType.Net;
						break;

					case "GS":
						wData.WeightType = WeightType.Gross;
						break;

					default:
						Logger.Error("Invalid weight type flag \"" + receivedData.Substring(3, 2) + "\"");
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
				}
				// The value comes from positions 9-16 and is trimmed. Because no sign style is
				// allowed, the stored weight is never negative, and a '-' inside the field rejects
				// the line.
				var wstring = receivedData.Substring(9, 8).Trim();
				var numberFormatInfo = new NumberFormatInfo {NumberDecimalSeparator = "."};
				decimal w;
				if (!decimal.TryParse(wstring, NumberStyles.AllowDecimalPoint, numberFormatInfo, out w))
				{
					Logger.Error("Invalid weight \"" + receivedData.Substring(8, 8) + "\"");
					lock (_sync)
					{
						_weightInfo = null;
					}
					continue;
				}
				wData.Weight = w;
				// The unit comes from positions 18-19 and is trimmed, so a padded "g" still
				// matches. Only g, kg, lb and oz are accepted.
				switch (receivedData.Substring(18, 2).Trim())
				{
					case "g":
						wData.WeightUnit = WeightUnit.g;
						break;

					case "kg":
						wData.WeightUnit = WeightUnit.kg;
						break;

					case "lb":
						wData.WeightUnit = WeightUnit.lb;
						break;

					case "oz":
						wData.WeightUnit = WeightUnit.oz;
						break;

					default:
						Logger.Error("Invalid weight unit flag \"" + receivedData.Substring(16, 4) + "\"");
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
				}
				// The reading is stored only after every field has passed, so GetWeightInfo never
				// sees a partly filled reading.
				lock (_sync)
				{
					_weightInfo = wData;
				}
			}
		}
	}
}
