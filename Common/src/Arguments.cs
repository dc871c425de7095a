using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Command-line options of the form "-name value"; an option without a value gives "".
    /// </summary>
    public class Arguments
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        public Arguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Length < 2 || args[i][0] != '-') continue;
                bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("-");
                m_values[args[i].Substring(1)] = hasValue ? args[++i] : string.Empty;
            }
        }

        /// <summary>
        /// The value of option -name, or null when it was not given.
        /// </summary>
        public string this[string name] => m_values.TryGetValue(name, out string value) ? value : null;
    }
}
