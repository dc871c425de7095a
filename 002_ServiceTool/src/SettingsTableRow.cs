/*
 * Describes one row of the settings grid: the parameter ID, label, current value as text, cell
 * type, maximum length, read-only flag and an optional range. The three constructors differ only
 * in which range they fill: none, an integer range or a double range. Each one sets Values to null
 * and ParamType to GetSetParam.
 */
using System;

namespace ServiceTool
{
    /// <summary>
    /// This class defines the structure of a row in the settings table view
    /// </summary>
    public class SettingsTableRow
    {
        public Parameters ID { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Filled only by the long constructor; the other two leave it at 0.
        /// </summary>
        public long RangeMin { get; set; }
        public long RangeMax { get; set; }
        /// <summary>
        /// Filled only by the double constructor; the others leave it at 0.0.
        /// </summary>
        public double DoubleRangeMin { get; set; }
        public double DoubleRangeMax { get; set; }
        public int MaxLength { get; set; }
        public ColumnTypes CellType { get; set; }
        public bool ReadOnly { get; set; }
        public string[] Values { get; set; }
        private ParameterTypes ParamType { get; set; }
        /// <summary>
        /// No constructor sets this, so it stays null until it is assigned.
        /// </summary>
        public String LoggerRequest { get; set; }

        public SettingsTableRow(Parameters id, string description, string value, bool readOnly, ColumnTypes type, int length)
        {
            ID = id;
            Description = description;
            Value = value;
            CellType = type;
            MaxLength = length;
            RangeMin = 0;
            RangeMax = 0;
            ReadOnly = readOnly;
            Values = null;
            ParamType = ParameterTypes.GetSetParam;
        }

        public SettingsTableRow(Parameters id, string description, string value, bool readOnly, ColumnTypes type, int length, long min, long max)
        {
            ID = id;
            Description = description;
            Value = value;
            CellType = type;
            MaxLength = length;
            RangeMin = min;
            RangeMax = max;
            ReadOnly = readOnly;
            Values = null;
            ParamType = ParameterTypes.GetSetParam;
        }

        /// <summary>
        /// Integer arguments such as (0, 100) choose the long overload. This one runs only when min
        /// or max is a floating-point value such as 0.5, and then RangeMin and RangeMax stay 0.
        /// </summary>
        public SettingsTableRow(Parameters id, string description, string value, bool readOnly, ColumnTypes type, int length, double min, double max)
        {
            ID = id;
            Description = description;
            Value = value;
            CellType = type;
            MaxLength = length;
            RangeMin = 0;
            RangeMax = 0;
            DoubleRangeMin = min;
            DoubleRangeMax = max;
            ReadOnly = readOnly;
            Values = null;
            ParamType = ParameterTypes.GetSetParam;
        }

    }
}
