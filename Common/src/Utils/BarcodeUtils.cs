using System.Text.RegularExpressions;

namespace Common.Utils
{
    public static class BarcodeUtils
    {
        private static readonly Regex ApplicationIdentifier = new Regex(@"\((\d{2,4})\)");

        /// <summary>
        /// Turns a GS1 text written with its application identifiers in round brackets, as it is
        /// printed under the barcode ("(01)04601234567893(10)A12"), into the input the ZintNet
        /// library takes in GS1 mode, with the identifiers in square brackets
        /// ("[01]04601234567893[10]A12"). Text without such brackets is returned as it is.
        /// </summary>
        public static string MakeValueForZintNetLib(string value)
        {
            return ApplicationIdentifier.Replace(value ?? string.Empty, "[$1]");
        }
    }
}
