using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Common.Formula
{
    /// <summary>
    /// Evaluates label formulas. A formula is text in which every {…} part is replaced by a value:
    /// {Weight}; {Product.Column}, {Operator.Column}, {Tara.Column} (a field of the selected row);
    /// {Counter.Name} (PortionCount, BoxCount, BoxWeight, PalletCount, BoxNumber, PalletNumber);
    /// {Variable.Name}; {CRPT.Column} (a marking code). A format may follow a colon, as in
    /// {Weight:0.000}; numbers are written in the current culture.
    /// </summary>
    public static class Functions
    {
        private static IFieldResolver m_fieldResolver;
        private static IVariableResolver m_variableResolver;
        private static IWeightResolver m_weightResolver;
        private static ICRPTResolver m_crptResolver;

        private static readonly Regex Placeholder = new Regex(@"\{([^{}]*)\}");

        public static void SetFieldResolver(IFieldResolver resolver)
        {
            m_fieldResolver = resolver;
        }

        public static void SetVariableResolver(IVariableResolver resolver)
        {
            m_variableResolver = resolver;
        }

        public static void SetWeightResolver(IWeightResolver resolver)
        {
            m_weightResolver = resolver;
        }

        public static void SetCRPTResolver(ICRPTResolver resolver)
        {
            m_crptResolver = resolver;
        }

        internal static string Evaluate(string formula)
        {
            return Placeholder.Replace(formula ?? string.Empty, match =>
            {
                string key = match.Groups[1].Value;
                string format = null;
                int colon = key.IndexOf(':');
                if (colon >= 0)
                {
                    format = key.Substring(colon + 1);
                    key = key.Substring(0, colon);
                }

                object value = Resolve(key.Trim());
                if (value == null || value == DBNull.Value) return string.Empty;
                return value is IFormattable formattable
                    ? formattable.ToString(format, CultureInfo.CurrentCulture)
                    : value.ToString();
            });
        }

        private static object Resolve(string key)
        {
            if (key == "Weight") return m_weightResolver.GetWeight();

            int dot = key.IndexOf('.');
            string source = dot < 0 ? key : key.Substring(0, dot);
            string name = dot < 0 ? string.Empty : key.Substring(dot + 1);
            switch (source)
            {
                case "Product":
                case "Operator":
                case "Tara":
                case "Counter":
                    return m_fieldResolver.GetField(source, name);
                case "Variable":
                    return m_variableResolver.GetVariable(name);
                case "CRPT":
                    return m_crptResolver.GetCRPT(name);
                default:
                    throw new FormatException($"Неизвестное имя в формуле: {{{key}}}");
            }
        }
    }

    /// <summary>
    /// Values of the selected Product, Operator and Tara rows, and of the packing counters.
    /// </summary>
    public interface IFieldResolver
    {
        object GetField(string source, string name);
    }

    public interface IVariableResolver
    {
        object GetVariable(string name);
    }

    public interface IWeightResolver
    {
        decimal GetWeight();
    }

    /// <summary>
    /// Marking (CRPT) codes to print on a label.
    /// </summary>
    public interface ICRPTResolver
    {
        string GetCRPT(string name);
    }
}
