using System;
using System.Data;
using System.Linq;

using Common.Formula;

namespace Common
{
    /// <summary>
    /// Answers the label formulas from one project: fields of its selected rows, its counters, its
    /// variables, the current weight and marking codes.
    /// </summary>
    public class Resolver : IFieldResolver, IVariableResolver, IWeightResolver, ICRPTResolver
    {
        private readonly Project m_project;

        public Resolver(Project project)
        {
            m_project = project;
        }

        public void SetWeight(decimal weight)
        {
            m_project.Weight = weight;
        }

        public decimal GetWeight()
        {
            return m_project.Weight;
        }

        public object GetField(string source, string name)
        {
            switch (source)
            {
                case "Product":
                    return GetField(m_project.SelectedProduct, source, name);
                case "Operator":
                    return GetField(m_project.SelectedOperator, source, name);
                case "Tara":
                    return GetField(m_project.SelectedTara, source, name);
                case "Counter":
                    switch (name)
                    {
                        case "PortionCount": return m_project.PortionCount;
                        case "BoxCount": return m_project.BoxCount;
                        case "BoxWeight": return m_project.BoxWeight;
                        case "PalletCount": return m_project.PalletCount;
                        // Numbers of the open (or closing) box and pallet.
                        case "BoxNumber": return m_project.BoxCount + 1;
                        case "PalletNumber": return m_project.PalletCount + 1;
                    }
                    break;
            }
            throw new FormatException($"Неизвестное поле {source}.{name}");
        }

        public object GetVariable(string name)
        {
            Variable variable = m_project.VariablesByLevel.SelectMany(x => x.Value).FirstOrDefault(x => x.Name == name);
            if (variable == null) throw new FormatException($"Неизвестная переменная {name}");
            return variable.Value;
        }

        /// <summary>
        /// The code is kept in a field of the selected product.
        /// </summary>
        public string GetCRPT(string name)
        {
            return GetField(m_project.SelectedProduct, "CRPT", name)?.ToString();
        }

        /// <summary>
        /// No selected row gives no value; a column the table lacks is an error in the label.
        /// </summary>
        private static object GetField(DataRow row, string source, string name)
        {
            if (row == null) return null;
            if (!row.Table.Columns.Contains(name)) throw new FormatException($"Неизвестное поле {source}.{name}");
            return row[name];
        }
    }
}
