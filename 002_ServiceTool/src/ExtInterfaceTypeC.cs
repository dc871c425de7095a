using System.IO.Ports;

namespace ServiceTool
{
    /// <summary>
    /// This class translates the the index of the combobox to the 
    /// byte value and vuseVersa
    /// the combobox uses an index, this index must be translated to a
    /// different value for logger to understand; it has its own data format
    /// </summary>
    public static class ExtInterfaceTypeC
    {
        // indexes must be kept (0...11)
        static byte[] cmbExtInterfaceTypeArr =
        {
            0, 1, 2, 3, 16, 17, 18, 19, 20, 21, 22, 23
        };
        /// <summary>
        /// translate the Logger value to the combobox index
        /// </summary>
        /// <param name="testRef"></param>
        /// <returns></returns>
        public static int cmbIndexFromExtInterfaceEnum(int testRef)
        {
            // Linear search where the array position is the combobox index. For example, logger
            // value 16 gives index 4.
            var len = cmbExtInterfaceTypeArr.Length;
            var index = 0;
            //
            index = 0;
            while (index < len)
            {
                if (cmbExtInterfaceTypeArr[index] == testRef)
                {
                    // index of array == index of combobox
                    return index;
                }
                index++;
            }
            // no fail
            return -1;
        }
        /// <summary>
        /// translate the index of the combobox to the Logger value
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int cmbEnumFromComboboxIndex(int index)
        {
            // Index must be 0 to 11, otherwise the array access throws IndexOutOfRangeException.
            // For example, index 5 gives 17.
            return cmbExtInterfaceTypeArr[index];
        }

    }

}
