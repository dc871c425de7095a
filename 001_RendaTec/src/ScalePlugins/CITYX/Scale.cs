/*
 * Reads newline-terminated ASCII weight readings from a stream on a background thread and keeps
 * the latest one for callers. SetStream stops any previous reader thread, clears the stored
 * reading and, for a non-null stream, starts ThreadProc on a new reader. GetWeightInfo returns a
 * clone of the last reading under the shared lock. ThreadProc parses each line as a signed decimal
 * in kilograms and works out stability itself, because the line carries no status flag.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.CITYX
{
	public class Scale : IScale
	{
		#region Члены IScale

		public static Guid Guid
		{
			get { return new Guid("5A88D6DF-ABB0-4551-B508-D3374B5CDA98"); }
		}

		public Guid Id
		{
			get { return Guid; }
		}

		public string GetFriendlyName()
		{
			return "ИКС-Сити BTC-30/60";
		}

		public WeightInfo GetWeightInfo()
		{
			lock (_sync)
			{
				// Hands out a clone rather than the shared instance, and null while no valid
				// reading is held.
				return (WeightInfo) _weightInfo?.Clone();
			}
		}

		public void SetStream(Stream stream)
		{
			if (_thread != null)
			{
				// The flag is set and the reader disposed before waiting, so the old loop can
				// leave at its next flag check or through its pending read failing. The join waits
				// up to 10 seconds before aborting.
				_terminating = true;
				_source.Dispose();
				try
				{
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
				_source.BaseStream.ReadTimeout = 10000;
				_thread = new Thread(ThreadProc);
				_thread.Name = GetFriendlyName();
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
			decimal prevValue = 0;
			// A value counts as stable once three lines in a row repeat the previous one. For
			// example, 5.0 four times after the start gives counter values 3, 2, 1 and 0, so only
			// the fourth line is Stable.
			var not_stable_counter = 3;
			var numberFormatInfo = new NumberFormatInfo {NumberDecimalSeparator = "."};

			while (!_terminating)
			{
				string receivedData;
				try
				{
					receivedData = _source.ReadLine();
				}
				catch (TimeoutException)
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					Logger.Error("Timeout reading");
					// A timeout clears the reading and keeps looping, while other read errors and
					// end of stream end the thread.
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

				if (receivedData == null)
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					Logger.Error("End of stream");
					break;
				}

				var wData = new WeightInfo();
				{
					decimal w;
					if (!decimal.TryParse(receivedData, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
						numberFormatInfo,
						out w))
					{
						Logger.Error("Invalid weight \"" + receivedData + "\"");
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
					}
					wData.Weight = w;
				}

				if (decimal.Compare(wData.Weight, prevValue) == 0)
				{
					not_stable_counter = Math.Max(0, not_stable_counter - 1);
				}
				else
				{
					not_stable_counter = 3;
				}
				prevValue = wData.Weight;
				wData.StableState = (not_stable_counter == 0) ? StableState.Stable : StableState.Unstable;

				wData.WeightType = WeightType.Unknown;
				wData.WeightUnit = WeightUnit.kg;

				lock (_sync)
				{
					_weightInfo = wData;
				}
			}
		}


	}
}
