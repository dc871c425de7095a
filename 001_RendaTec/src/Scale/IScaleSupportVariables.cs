using System.Collections.Generic;

namespace RendaTec.Scale
{
    /// <summary>
    /// Дополнительно поддерживает протокол Variables
    /// </summary>
    public interface IScaleSupportVariables : IScale
    {
        /// <summary>
        /// Gets the value of a single named variable that the scale exposes.
        /// </summary>
        string GetVariable(string variableName);

        IEnumerable<string> GetVariableList();
    }
}
