/*
 * Writes the project's counters, the selected operator's Id and every variable value, keyed by
 * level and name, to an XML file, and reads them back. SaveState rewrites the whole file each
 * time. Values are written with the invariant culture, so they load back the same under any system
 * locale. LoadState matches saved variables by level and name and converts each text to the type
 * of the variable's current value, so that value's type decides how it comes back.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Common
{
    /// <summary>
    /// Keeps the working state of a project in a file (state.xml): the counters, the values of its
    /// variables and the selected operator.
    /// </summary>
    public class StateSaver
    {
        private readonly Project m_project;
        private readonly string m_fileName;

        public StateSaver(Project project, string fileName)
        {
            m_project = project;
            m_fileName = fileName;
        }

        public void SaveState()
        {
            XElement state = new XElement("State",
                new XElement("Counters",
                    new XAttribute("PortionCount", m_project.PortionCount),
                    new XAttribute("BoxWeight", m_project.BoxWeight),
                    new XAttribute("BoxCount", m_project.BoxCount),
                    new XAttribute("PalletCount", m_project.PalletCount)));

            // Only the operator's Id is kept. With no operator selected, no element is written,
            // and loading then leaves the selection as it was.
            if (m_project.SelectedOperator != null)
                state.Add(new XElement("Operator", new XAttribute("Id", m_project.SelectedOperator["Id"])));

            foreach (var level in m_project.VariablesByLevel)
            {
                foreach (Variable variable in level.Value)
                {
                    state.Add(new XElement("Variable",
                        new XAttribute("Level", level.Key),
                        new XAttribute("Name", variable.Name),
                        new XAttribute("Value", Convert.ToString(variable.Value, CultureInfo.InvariantCulture) ?? string.Empty)));
                }
            }

            // Creates the folder if needed; Save replaces any earlier file.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_fileName)));
            state.Save(m_fileName);
        }

        /// <summary>
        /// Without a state file the project keeps what it has. Saved variables and operators that
        /// the project no longer has are skipped.
        /// </summary>
        public void LoadState()
        {
            if (!File.Exists(m_fileName)) return;

            XElement state = XElement.Load(m_fileName);

            XElement counters = state.Element("Counters");
            if (counters != null)
            {
                // Each cast parses XML number text and throws when the attribute is missing. The
                // counters are set one by one, so a throw partway leaves the earlier ones already
                // changed.
                m_project.PortionCount = (decimal)counters.Attribute("PortionCount");
                m_project.BoxWeight = (decimal)counters.Attribute("BoxWeight");
                m_project.BoxCount = (decimal)counters.Attribute("BoxCount");
                m_project.PalletCount = (decimal)counters.Attribute("PalletCount");
            }

            string operatorId = (string)state.Element("Operator")?.Attribute("Id");
            if (operatorId != null)
            {
                // Ids are compared as invariant strings, so a saved "7" matches an Id column
                // holding the number 7. With no match, the current selection stays.
                m_project.SelectedOperator = m_project.DataSet.Tables["Operators"].Rows.OfType<DataRow>()
                    .FirstOrDefault(x => Convert.ToString(x["Id"], CultureInfo.InvariantCulture) == operatorId)
                    ?? m_project.SelectedOperator;
            }

            foreach (XElement saved in state.Elements("Variable"))
            {
                // The first variable with the same level and name takes the value; saved entries
                // with no match are ignored.
                Variable variable = m_project.VariablesByLevel
                    .Where(x => x.Key == (string)saved.Attribute("Level"))
                    .SelectMany(x => x.Value)
                    .FirstOrDefault(x => x.Name == (string)saved.Attribute("Name"));
                if (variable != null)
                {
                    // The target type comes from the current value, e.g. "12.5" into a decimal
                    // variable gives 12.5m. Text that will not convert throws, and the variables
                    // after it stay unloaded.
                    variable.Value = Convert.ChangeType((string)saved.Attribute("Value"), variable.Value.GetType(),
                        CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
