/*
 * Describes one field inside a byte buffer: its offset after a fixed 6-byte lead, its length, and
 * whether it reads as a date or an integer.
 */
using System;
using System.Collections.Generic;
using BSLogs;

namespace RendaTec
{
    class VariableInfo
    {
        /// <summary>
        /// This offset is added to StartIndex, so StartIndex 2 with Length 3 reads source[8],
        /// source[9] and source[10].
        /// </summary>
        internal const int SourceStartIndex = 6;
        internal VariableInfo(int startIndex, int length, Type vartype)
        {
            if (startIndex < 0)
            {
                throw (new ArgumentException("startIndex"));
            }
            if (length < 0)
            {
                throw (new ArgumentException("length"));
            }
            this.StartIndex = startIndex;
            this.Length = length;
            if (vartype == null)
            {
                throw (new ArgumentNullException("vartype"));
            }
            this.VarType = vartype;
        }
        internal int StartIndex
        {
            get;
            private set;
        }
        internal int Length
        {
            get;
            private set;
        }
        internal Type VarType
        {
            get;
            private set;
        }
        /// <summary>
        /// An index past the end of source throws IndexOutOfRangeException.
        /// </summary>
        internal byte[] GetValueInVs(byte[] source)
        {
            if (source == null)
            {
                throw (new ArgumentNullException("source"));
            }
            List<byte> value = new List<byte>();
            for (int index = VariableInfo.SourceStartIndex + this.StartIndex; index < VariableInfo.SourceStartIndex + this.StartIndex + this.Length; index++)
            {
                value.Add(source[index]);
            }
            return (value.ToArray());
        }
        internal object GetValue(byte[] source)
        {
            // Any VarType other than DateTime is read as an int.
            return (this.VarType == typeof(DateTime)) ? GetDate(this.GetValueInVs(source)) : GetInt(this.GetValueInVs(source));
        }
        /// <summary>
        /// Expects at least six bytes: the year after 2000, a zero-based month and day, then hour,
        /// minute and second. Parts out of range make the DateTime constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static DateTime GetDate(byte[] source)
        {
            Logger.Trace("YEAR: {0}, MON: {1}, DAY: {2}, HOUR: {3}, MIN:{4}, SEC:{5}", 2000 + source[0], source[1] + 1, source[2] + 1, source[3], source[4], source[5]);
            return (new DateTime(2000 + source[0], source[1] + 1, source[2] + 1, source[3], source[4], source[5]));
        }
        /// <summary>
        /// Each byte is weighted by a power of 16, not 256, so {3, 2} gives 3 + 2 * 16 = 35. Empty
        /// input gives 0.
        /// </summary>
        internal static int GetInt(byte[] source)
        {
            int result = 0;
            for (int i = 0; i < source.Length; i++)
            {
                result += source[i] * (int)Math.Pow(16, i);
            }
            return (result);
        }
    }
}
