using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Common.Label;

namespace Common
{
    /// <summary>
    /// A packing project as read from project.xml: settings, the reference tables, label templates
    /// and variables, plus the working state that the registrator, the state saver and the
    /// formulas share (selected rows, counters, current weight). The format is described in the
    /// README, section "Packing project (project.xml)".
    /// </summary>
    public class Project
    {
        #region Public Properties

        public string Name { get; private set; }

        public ProjectSettings ProjectSettings { get; private set; } = new ProjectSettings();

        /// <summary>
        /// Always holds the tables Products, Operators, Containers and ProductTypes (empty when the
        /// file has none).
        /// </summary>
        public DataSet DataSet { get; private set; } = new DataSet();

        public IEnumerable<LabelTemplate> Labels => m_labels;

        public DataRow SelectedProduct { get; set; }
        public DataRow SelectedOperator { get; set; }
        public DataRow SelectedTara { get; set; }
        public DataRow SelectedPortionTara { get; set; }
        public DataRow SelectedBoxTara { get; set; }
        public DataRow SelectedContainerTara { get; set; }

        public IEnumerable<Variable> PortionVariables => m_variables[PortionLevel];
        public IEnumerable<Variable> BoxVariables => m_variables[BoxLevel];
        public IEnumerable<Variable> ContainterVariables => m_variables[ContainerLevel];
        public IEnumerable<Variable> OperatorVariables => m_variables[OperatorLevel];

        /// <summary>
        /// A scanned barcode may carry a product code and a weight; positions are 1-based.
        /// </summary>
        public bool IsWeightAndProductCodeFromBarcode { get; private set; }
        public int ProductCodePosition { get; private set; }
        public int ProductCodeLength { get; private set; }
        public int WeightPosition { get; private set; }
        public int WeightLength { get; private set; }
        public int NumberOfDecimalPlaces { get; private set; }

        #endregion

        #region Working State

        // The counters live here rather than in the Registrator, because the StateSaver restores
        // them before the Registrator is built.
        internal decimal PortionCount;
        internal decimal BoxCount;
        internal decimal BoxWeight;
        internal decimal PalletCount;
        internal readonly Stack<Registrator.RegistrationItem> History = new Stack<Registrator.RegistrationItem>();

        /// <summary>
        /// The weight last given to the Resolver; the journal records it.
        /// </summary>
        internal decimal Weight;

        internal const string PortionLevel = "Portion";
        internal const string BoxLevel = "Box";
        internal const string ContainerLevel = "Container";
        internal const string OperatorLevel = "Operator";

        internal IEnumerable<KeyValuePair<string, List<Variable>>> VariablesByLevel => m_variables;

        #endregion

        public void Load(string path)
        {
            XElement root = XDocument.Load(path).Root;

            Name = (string)root.Attribute("Name") ?? string.Empty;

            XElement settings = root.Element("Settings") ?? new XElement("Settings");
            ProjectSettings = new ProjectSettings
            {
                Width = XmlValues.Int(settings, "Width"),
                Height = XmlValues.Int(settings, "Height"),
                BoxEnabled = XmlValues.Bool(settings, "BoxEnabled"),
                ContainerEnabled = XmlValues.Bool(settings, "ContainerEnabled"),
                OperatorEnabled = XmlValues.Bool(settings, "OperatorEnabled"),
                PortionRepeats = XmlValues.Int(settings, "PortionRepeats", 1),
                BoxRepeats = XmlValues.Int(settings, "BoxRepeats", 1),
                ContainerRepeats = XmlValues.Int(settings, "ContainerRepeats", 1),
            };

            XElement barcode = root.Element("WeightBarcode") ?? new XElement("WeightBarcode");
            IsWeightAndProductCodeFromBarcode = XmlValues.Bool(barcode, "Enabled");
            ProductCodePosition = XmlValues.Int(barcode, "ProductCodePosition");
            ProductCodeLength = XmlValues.Int(barcode, "ProductCodeLength");
            WeightPosition = XmlValues.Int(barcode, "WeightPosition");
            WeightLength = XmlValues.Int(barcode, "WeightLength");
            NumberOfDecimalPlaces = XmlValues.Int(barcode, "NumberOfDecimalPlaces");

            DataSet = new DataSet(Name);
            foreach (XElement table in root.Elements("Table"))
            {
                DataSet.Tables.Add(LoadTable(table));
            }
            foreach (string name in new[] { "Products", "Operators", "Containers", "ProductTypes" })
            {
                if (!DataSet.Tables.Contains(name)) DataSet.Tables.Add(name).Columns.Add("Id", typeof(int));
            }

            foreach (List<Variable> list in m_variables.Values) list.Clear();
            foreach (XElement variable in root.Elements("Variable"))
            {
                string level = (string)variable.Attribute("Level") ?? PortionLevel;
                if (!m_variables.TryGetValue(level, out List<Variable> list))
                    throw new FormatException($"Неизвестный уровень переменной: {level}");

                string type = (string)variable.Attribute("Type") ?? "String";
                list.Add(new Variable
                {
                    Name = (string)variable.Attribute("Name"),
                    Scope = XmlValues.Enum(variable, "Scope", VariableScope.Portion),
                    Value = Convert.ChangeType((string)variable.Attribute("Value") ?? string.Empty,
                        Type.GetType("System." + type, true), CultureInfo.InvariantCulture),
                });
            }

            m_labels = root.Elements("Label").Select(LabelTemplate.Load).ToList();
        }

        private static DataTable LoadTable(XElement element)
        {
            DataTable table = new DataTable((string)element.Attribute("Name"));
            foreach (XElement column in element.Elements("Column"))
            {
                string type = (string)column.Attribute("Type") ?? "String";
                table.Columns.Add((string)column.Attribute("Name"), Type.GetType("System." + type, true));
            }

            // A missing attribute leaves the cell DBNull.
            foreach (XElement row in element.Elements("Row"))
            {
                DataRow dataRow = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    string value = (string)row.Attribute(column.ColumnName);
                    if (value != null)
                        dataRow[column] = Convert.ChangeType(value, column.DataType, CultureInfo.InvariantCulture);
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        private List<LabelTemplate> m_labels = new List<LabelTemplate>();

        private readonly Dictionary<string, List<Variable>> m_variables = new Dictionary<string, List<Variable>>
        {
            { PortionLevel, new List<Variable>() },
            { BoxLevel, new List<Variable>() },
            { ContainerLevel, new List<Variable>() },
            { OperatorLevel, new List<Variable>() },
        };
    }

    public class ProjectSettings
    {
        /// <summary>Label width in millimetres.</summary>
        public int Width { get; internal set; }

        /// <summary>Label height in millimetres.</summary>
        public int Height { get; internal set; }

        public bool BoxEnabled { get; internal set; }
        public bool ContainerEnabled { get; internal set; }
        public bool OperatorEnabled { get; internal set; }

        public int PortionRepeats { get; internal set; }
        public int BoxRepeats { get; internal set; }
        public int ContainerRepeats { get; internal set; }
    }

    /// <summary>
    /// A named value that label formulas read as {Variable.Name}. Value is a boxed decimal or a
    /// string, as the project declares it.
    /// </summary>
    public class Variable
    {
        public string Name { get; internal set; }
        public VariableScope Scope { get; internal set; }
        public object Value { get; set; }
    }

    public enum VariableScope
    {
        /// <summary>
        /// A value fixed by the project for every portion, such as the weight limits
        /// "Минимальный вес" and "Максимальный вес".
        /// </summary>
        Portion,

        /// <summary>
        /// The operator enters the value: the variable dialogs ask for it.
        /// </summary>
        Manual,

        /// <summary>
        /// The name the group mode uses for the same scope as Manual.
        /// </summary>
        Editable = Manual,
    }

    /// <summary>
    /// Reads typed attribute values written with the invariant culture.
    /// </summary>
    internal static class XmlValues
    {
        public static int Int(XElement element, string name, int defaultValue = 0)
        {
            string value = (string)element.Attribute(name);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static int? NullableInt(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return value == null ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float Float(XElement element, string name, float defaultValue = 0f)
        {
            string value = (string)element.Attribute(name);
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool Bool(XElement element, string name, bool defaultValue = false)
        {
            string value = (string)element.Attribute(name);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static bool? NullableBool(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return value == null ? (bool?)null : bool.Parse(value);
        }

        public static T Enum<T>(XElement element, string name, T defaultValue) where T : struct
        {
            string value = (string)element.Attribute(name);
            return value == null ? defaultValue : (T)System.Enum.Parse(typeof(T), value);
        }
    }
}
