/*
 * Reads ASCII lines from a stream on a background thread, accepts two line layouts and keeps the
 * latest parsed reading for GetWeightInfo. SetStream aborts any live previous thread, clears the
 * reading and, for a non-null stream, starts a new ThreadProc. The loop drops the first line. It
 * then parses each line either as a layout of 16 or more characters with stability, weight type,
 * sign, value and unit, or as a 10-character layout with sign, value and unit, where stability
 * comes from comparing the weight with the previous one. A rejected line sets the stored reading
 * to null until a valid one arrives.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.MAS
{
	public class Scale : IScale
	{
		#region Члены IScale

		public Guid Id
		{
			get { return new Guid("{32f7eb6f-35d9-4597-a1b8-827dda745db0}"); }
		}

		public string GetFriendlyName()
		{
			return "MAS-center";
		}

		public WeightInfo GetWeightInfo()
		{
			lock (_sync)
			{
				if (_weightInfo != null)
				{
					return (WeightInfo) _weightInfo.Clone();
				}
				return null;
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
					if (_thread.IsAlive)
						_thread.Abort();
				}
				catch (Exception)
				{
				}
			}
			lock (_sync)
			{
				_weightInfo = null;
			}
			if (stream != null)
			{
				_source = new StreamReader(stream, Encoding.ASCII);
				// With a 500 ms read timeout, the loop treats a TimeoutException as a cleared
				// reading and keeps reading.
				_source.BaseStream.ReadTimeout = 500;
				_thread = new Thread(ThreadProc);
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

		/// <summary>
		/// These persist across loop iterations: info is the reading being built, and prevWeight is
		/// the last weight from the 10-character layout, used only for its stability decision.
		/// </summary>
		WeightInfo info = null;
		decimal prevWeight = 0;

		// exchange thread body
		private void ThreadProc()
		{
			try
			{
				// The first line is read and discarded. A timeout here is ignored, but any other
				// exception ends the thread before the loop starts.
				_source.ReadLine();
			}
			catch (TimeoutException)
			{
				// do nothing
			}
			catch (Exception)
			{
				return;
			}

			while (!_terminating)
			{
				string receivedData = string.Empty;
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
					Logger.Error("Timeout reading data");
					continue;
				}
				catch (Exception exp)
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					Logger.Error("Critical error. exp {0}. {1}", exp.GetType().Name, exp.Message);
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

				info = new WeightInfo();

				// Long layout: characters 0-1 hold the status, 3-4 the weight type, 6 the sign, 7
				// up to the last two the value, and the last two the unit. For example, a
				// 17-character line yields a value of 17 - 7 - 2 = 8 characters starting at index
				// 7.
				if (receivedData.Length >= 16)
				{
					string tmp = receivedData.Substring(0, 2);
					switch (tmp)
					{
						case "OL":
							info.StableState = StableState.Overload;
							break;
						case "ST":
							info.StableState = StableState.Stable;
							break;
						case "UT":
						case "US":
							info.StableState = StableState.Unstable;
							break;
						default:
							Logger.Error("Invalid stable state \"{0}\"", tmp);
							lock (_sync)
							{
								_weightInfo = null;
							}
							continue;
					}

					tmp = receivedData.Substring(3, 2);
					switch (tmp)
					{
						case "NW":
						case "NT":
							info.WeightType = WeightType.Net;
							break;
						case "GW":
						case "GS":
							info.WeightType = WeightType.Gross;
							break;
						default:
							Logger.Error("Invalid weight type \"{0}\"", tmp);
							lock (_sync)
							{
								_weightInfo = null;
							}
							continue;
					}

					// получение знака веса
					var wSign = receivedData.Substring(6, 1);
					var wstring = receivedData.Substring(7, receivedData.Length - 7 - 2);
					var weight = GetWeightValue(wstring);
					// GetWeightValue returns decimal.MinValue as its failure marker. An unsigned
					// parse cannot produce that value, so it never collides with a real weight.
					if (weight == decimal.MinValue)
					{
						Logger.Error("Invalid weight \"{0}\"", wstring);
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
					}

					if (wSign == "-")
					{
						info.Weight = weight*-1;
					}
					else
					{
						info.Weight = weight;
					}

					// The unit is the last two characters trimmed, so a one-letter unit padded
					// with a space, such as "g ", still maps.
					tmp = receivedData.Substring(receivedData.Length - 2).Trim();
					var wu = GetWeightUnit(tmp);
					if (wu == WeightUnit.Unknown)
					{
						Logger.Error("Invalid weight unit flag \"{0}\"", tmp);
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
					}
					info.WeightUnit = wu;
				}
				else if (receivedData.Length == 10)
				{
					string tmp = receivedData.Substring(0, 1);
					var wstring = receivedData.Substring(1, 7);
					var weight = GetWeightValue(wstring);
					if (weight == decimal.MinValue)
					{
						Logger.Error("Invalid weight \"{0}\"", wstring);
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
					}
					
					if (tmp == "-")
					{
						info.Weight = weight*-1;
					}
					else
					{
						info.Weight = weight;
					}

					if(prevWeight != info.Weight)
					{
						info.StableState = StableState.Unstable;
					}
					else
					{
						info.StableState = StableState.Stable;
					}
					prevWeight = info.Weight;

					tmp = receivedData.Substring(8, 2).Trim();
					var wu = GetWeightUnit(tmp);
					if (wu == WeightUnit.Unknown)
					{
						Logger.Error("Invalid weight unit flag \"{0}\"", tmp);
						lock (_sync)
						{
							_weightInfo = null;
						}
						continue;
					}
					info.WeightUnit = wu;
					info.WeightType = WeightType.Unknown;
				}
				else
				{
					lock (_sync)
					{
						_weightInfo = null;
					}
					Logger.Error("Uknown data \"{0}\"", receivedData);
					continue;
				}


				lock (_sync)
				{
					_weightInfo = info;
				}
			}
		}

		/// <summary>
		/// Trims, then parses an unsigned decimal with '.' as separator. Signs are handled by the
		/// callers, so text such as "-1.5" fails and yields decimal.MinValue.
		/// </summary>
		decimal GetWeightValue(string weightStr)
		{
			weightStr = weightStr.Trim();
			var numberFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = "." };
			decimal w;
			return !decimal.TryParse(weightStr, NumberStyles.AllowDecimalPoint, numberFormatInfo, out w) ? decimal.MinValue : w;
		}

		/// <summary>
		/// Maps a unit token to WeightUnit. Anything else, including an empty token, gives Unknown,
		/// which the caller treats as a rejected line.
		/// </summary>
		WeightUnit GetWeightUnit(string tmp)
		{
			switch (tmp)
			{
				case "g":
					return WeightUnit.g;
				case "kg":
					return WeightUnit.kg;
				case "t":
					return WeightUnit.t;
				case "oz":
					return WeightUnit.oz;
				case "lb":
					return WeightUnit.lb;
				default:
					return WeightUnit.Unknown;
			}
		}
	}
}
