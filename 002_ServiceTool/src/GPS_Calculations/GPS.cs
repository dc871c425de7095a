using System;
using System.Linq;
using System.Globalization;
using System.Diagnostics;
using Microsoft.Win32;
using System.Text;
using System.Windows.Forms;

namespace ServiceTool.GPS_Calculations
{
    /// <summary>
    /// Holds the last position parsed from an NMEA sentence as decimal degrees plus a hemisphere
    /// letter. If a field is missing or parsing throws, the previous values stay in place.
    /// </summary>
    public class GPS
    {
        ServiceTool.Logging.log LOG = new Logging.log("ErrorLog");

        double latitude = 51.988825;
        string latitude_pole = "N";
        double longitude = 6.055468;
        string longitude_pole = "E";
        bool valid = false;

        public void ParseLocation(string NMEA_message)
        {
            int part = 0;
            try
            {
                // Empty pieces from the split are skipped, so a leading '$' does not select an
                // empty string. Only the first non-empty sentence is parsed. If every piece is
                // empty, part equals Length and the indexing below throws, which is then logged.
                for (; part < NMEA_message.Split(new char[] { '$' }).Length; part++)
                {
                    if (NMEA_message.Split(new char[] { '$' })[part] != string.Empty)
                        break;
                }
               string[] data = NMEA_message.Split(new char[] { '$' })[part].Split(new char[] { ',' });

                // GGA fields: 2/3 latitude and N/S, 4/5 longitude and E/W, 6 fix quality.
                if (data[0].Contains("GGA"))
                {
                    valid = false;
                    latitude = Convert.ToDouble(data[2], CultureInfo.InvariantCulture);
                    latitude /= 100;
                    // Converts ddmm.mmmm to decimal degrees: 5159.3295 / 100 = 51.593295, then 51
                    // + 0.593295 / 60 * 100 = 51.988825.
                    latitude = (int)latitude + ((latitude - Math.Truncate(latitude)) / 60) * 100;
                    latitude_pole = data[3].ToString();
                    longitude = Convert.ToDouble(data[4], CultureInfo.InvariantCulture);
                    longitude /= 100;
                    // Same conversion for dddmm.mmmm: 00603.3281 gives 6.033281, then 6 + 0.033281
                    // / 60 * 100 = 6.055468.
                    longitude = (int)longitude + ((longitude - Math.Truncate(longitude)) / 60) * 100;
                    longitude_pole = data[5].ToString();
                    int quality = 0;
                    // An empty or unparsable quality field leaves quality at 0, so the fix counts
                    // as invalid.
                    Int32.TryParse(data[6], out quality);
                    if (quality > 0)
                        valid = true;
                    else
                        valid = false;
                }
                else if (data[0].Contains("RMC"))
                {
                    // RMC fields: 2 status, 3/4 latitude and N/S, 5/6 longitude and E/W. An empty
                    // pair keeps the previous coordinate.
                    if (data[3].Length > 0 && data[4].Length > 0)
                    {
                        latitude = Convert.ToDouble(data[3], CultureInfo.InvariantCulture);
                        latitude /= 100;
                        latitude = (int)latitude + ((latitude - Math.Truncate(latitude)) / 60) * 100;
                        latitude_pole = data[4].ToString();
                    }

                    if (data[5].Length > 0 && data[6].Length > 0)
                    {
                        longitude = Convert.ToDouble(data[5], CultureInfo.InvariantCulture);
                        longitude /= 100;
                        longitude = (int)longitude + ((longitude - Math.Truncate(longitude)) / 60) * 100;
                        longitude_pole = data[6].ToString();
                    }

                    // Only status "A" marks the fix valid, even when the coordinates above were
                    // updated.
                    if (data[2].Equals("A"))
                        valid = true;
                    else
                        valid = false;
                    
                }
            }
            catch (Exception ex)
            {
                // Fields assigned before the failure keep their new values.
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
        }

        private const string ChromeAppKey = @"\Software\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe";

        public void googleMaps()
        {
            // Chrome is looked up in App Paths under HKLM first, then HKCU. The path is null when
            // neither has a default value.
            var chromePath = ChromeAppFileName;
            if (!string.IsNullOrEmpty(chromePath))
                Process.Start("chrome.exe", getGoogleUrl());
            else
                MessageBox.Show("Please install Google Chrome to use this function", "Chrome not installed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private static string ChromeAppFileName
        {
            get
            {
                return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE" + ChromeAppKey, "", null)
                    ?? (string)Registry.GetValue(@"HKEY_CURRENT_USER" + ChromeAppKey, "", null);
            }
        }


        public string getGoogleUrl()
        {
            StringBuilder googlemap = new StringBuilder();
            googlemap.Append("http://maps.google.com/maps?q=");
            try
            {
                // Forces a dot decimal separator so the URL does not depend on the machine's
                // culture.
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";

                String lat = "";
                String lon = "";

                // Degrees are sent with a hemisphere letter rather than a sign, e.g.
                // 51.988825°N+6.055468°E.
                lat = latitude.ToString(nfi) + "°" + latitude_pole;

                lon = longitude.ToString(nfi) + "°" + longitude_pole;

                if (lat != string.Empty)
                    googlemap.Append(lat + "+");
                if (lon != string.Empty)
                    googlemap.Append(lon);
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
            return googlemap.ToString();
        }

        /// <summary>
        /// Gets the distance from a reference in meters
        /// </summary>
        /// <param name="latRef">Latitude reference</param>
        /// <param name="lonRef">Longitude reference</param>
        /// <returns>Distance in meters</returns>
        public double getDistanceFrom(double latRef = 51.988839, double lonRef = 6.055436)
        {
            double latRefRad;
            // Haversine formula. R is in km and the result is scaled by 1000 to metres.
            double R = 6371; // Radius of the earth in km
            double a = 0;
            double c = 0;
            try
            {
                // South and west are negative, as in the reference.
                double currlat = latitude_pole == "S" ? -latitude : latitude;
                double currlon = longitude_pole == "W" ? -longitude : longitude;

                double dLat = degreesToRadians(latRef - currlat);
                double dLon = degreesToRadians(lonRef - currlon);

                double lat1 = degreesToRadians(currlat);
                latRefRad = degreesToRadians(latRef);

                // a is the haversine of the central angle and c the angle in radians. A 0.00001°
                // latitude difference gives about 6371000 * 1.745e-7 ≈ 1.11 m.
                a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(latRefRad);
                c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }

            // If an exception occurred, c is still 0, so the distance returned is 0 m.
            return R * 1000 * c;
        }

        public Boolean isValid()
        {
            return valid;
        }

        /// <summary>
        /// Degrees to Radians converter
        /// </summary>
        /// <param name="degrees">Degrees</param>
        /// <returns>Radians</returns>
        private double degreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
