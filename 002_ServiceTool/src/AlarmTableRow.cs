/*
 * Holds one alarm table row as plain settable properties. Only ConfigID is set by the constructor;
 * every other field keeps its default (0, or '\0' for LeesChar) until a caller assigns it.
 */
using System;

namespace ServiceTool
{
    public class AlarmTableRow
    {
        public int ConfigID { get; set; }
        public byte LoggerPoort { get; set; }
        public byte Channel { get; set; }
        public byte Type { get; set; }
        public byte Richting { get; set; }
        public byte Signalering { get; set; }
        public byte BaroCompensatie { get; set; }
        public byte LeesType { get; set; }
        public char LeesChar { get; set; }
        public byte LeesLengte { get; set; }
        /// <summary>
        /// Start and Interval are unsigned, so they can hold no negative value.
        /// </summary>
        public uint Start { get; set; }
        public uint Interval { get; set; }
        public float Limiet { get; set; }
        public float Hysterese { get; set; }

        public AlarmTableRow(int configID)
        {
            ConfigID = configID;
        }
    }
}
