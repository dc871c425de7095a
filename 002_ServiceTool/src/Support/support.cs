namespace ServiceTool.Support
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Net.Mail;
    using System.Runtime.InteropServices;

    /** \class support
     *  \brief  Class that stores global functions for general C# purposes.
     *          Mainly contains functions that convert from string to any other variable type and vice versa.
     */ 
    class support
    {
        // To determine if the internet connection is available.
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        /** \brief  Function to determine if the string is integral. */
        public bool isNumeric(string value)
        {
            // Null or empty input counts as not numeric, so the loop below only ever sees at least
            // one character.
            if (String.IsNullOrEmpty(value))
                return false;

            foreach (char c in value)
            {
                // Only the ASCII digits 0-9 pass. Signs, decimal points, spaces and other Unicode
                // digits all give false, so "0123" is true and "-1" is false.
                if (!(c >= '0' && c <= '9'))
                    return false;
            }

            return true;
        }

        /** \brief  Function to determine if the string is a valid email address. */
        public bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                // Any parse exception, including the ones for null or empty input, is reported as
                // an invalid address rather than thrown.
                return false;
            }
        }

        /** \brief  Function to convert a byte array to a alphanumeric string. */
        public string ByteArrayToString(byte[] ba)
        {
            if (ba != null && ba.Length > 0)
            {
                // Each byte takes three characters: two uppercase hex digits and a space. For
                // example, {0x0A, 0xFF} gives "0A FF " with a trailing space.
                StringBuilder hex = new StringBuilder(ba.Length * 3);
                foreach (byte bi in ba)
                {
                    hex.AppendFormat("{0:X2}", bi);
                    hex.Append(" ");
                }

                return hex.ToString();
            }
            else
                return "";

        }

        /** \brief  Function to convert string to a byte array. */
        public byte[] stringToBytes(string input)
        {
            char[] chars = input.ToCharArray();
            byte[] bytes = new byte[chars.Length];

            // Each char is cast to a byte, which keeps only its low 8 bits. 'Ā' (U+0100) becomes
            // 0x00. A null input throws.
            for (int i = 0; i < chars.Length; i++)
                bytes[i] = (byte)chars[i];

            return bytes;
        }

        /** \brief  Function to combine 2 byte arrays into 1. */
        public byte[] combineByteArrays(byte[] array1, byte[] array2)
        {
            // The result is array1 followed by array2, with a length equal to the sum of both.
            // Neither argument may be null.
            byte[] combinedarray = new byte[array1.Length + array2.Length];
            Array.Copy(array1, combinedarray, array1.Length);
            Array.Copy(array2, 0, combinedarray, array1.Length, array2.Length);

            return combinedarray;
        }

        /** \brief  Function to combine 3 byte arrays into 1. */
        public byte[] combineByteArrays(byte[] array1, byte[] array2, byte[] array3)
        {
            // The same layout as the two-array overload, in argument order 1, 2, 3.
            byte[] combinedarray = new byte[array1.Length + array2.Length + array3.Length];
            Array.Copy(array1, combinedarray, array1.Length);
            Array.Copy(array2, 0, combinedarray, array1.Length, array2.Length);
            Array.Copy(array3, 0, combinedarray, array1.Length + array2.Length, array3.Length);

            return combinedarray;
        }

        /** \brief  Function to check internet connection status. */
        public bool IsConnectedToInternet()
        {
            int result;
            // The connection-flags output is discarded and only the boolean result is returned.
            // The reserved argument must be 0.
            return InternetGetConnectedState(out result, 0);
        }
    }
}
