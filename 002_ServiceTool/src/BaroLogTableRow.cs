/*
 * Turns one barometer log sample into display text; the integer readings are taken as hundredths.
 */
using System;

namespace ServiceTool
{
    public class BaroLogTableRow
    {
        public DateTime Timestamp { get; set; }
        public string Temperature { get; set; }
        public string Pressure { get; set; }

        public BaroLogTableRow(DateTime timestamp, int temperature, int pressure)
        {
            Timestamp = timestamp;
            // Divides by 100 and keeps two decimals, so 2134 becomes "21.34" and -50 becomes
            // "-0.50". The decimal separator follows the current culture.
            Temperature = (temperature / 100f).ToString("0.00");
            Pressure = (pressure / 100f).ToString("0.00");
        }
    }
}
