using System;
using System.Diagnostics;
using System.Linq;
using ServiceTool.Logging;
namespace ServiceTool.UrlGenerator
{
    /// <summary>
    /// Hides a 16-character serial in a URL by XORing it with a random four-character seed.
    /// getSerialFromUrl reverses this.
    /// </summary>
    class urlGenerator
    {
        private log LOG = new log("ErrorLog");
		public urlGenerator()
		{
		}


		/// <summary>
		/// The result is baseUrl, then 32 hex digits of serial in dash-ended groups of four, then 8
		/// hex digits of seed as "xxxx-xxxx", then "-0004". For example, '0' (0x30) XOR 'A' (0x41)
		/// gives "71".
		/// </summary>
		public string getUrlFromSerial(string serial, string baseUrl)
        {
            string result = baseUrl;
            var seed = getSeed(4);

            // A serial longer than 16 characters is encoded in full, but decoding reads back only
            // 16.
            serial = expandModemSerialNumber(serial);

            //For each character from the modem serial number
            for (int i = 0; i < serial.Length; i++)
            {
                char serialCharacter = serial[i];

                //Get the matching seed character (Note: Since the seedlength is 4 here, character 0, 4, 8 and 12 has the same seed character)
                char seedCharacter = seed[i % seed.Length];

                //The result is the modem serial character XORed with the seed character. Then converted to a hex value and finally added to the result string
                result += Convert.ToByte(serialCharacter ^ seedCharacter).ToString("x2");
                if ((i + 1) % 2 == 0)
                {
                    result += "-";
                }
            }

            //For each character from the seed
            for (int i = 0; i < seed.Length; i++)
            {
                //Convert the seed character to an hex value and add it to the result string
                result += Convert.ToByte(seed[i]).ToString("x2");
                if ((i + 1) % 2 == 0 && i != (seed.Length - 1))
                {
                    result += "-";
                }
            }

            //At the end add the seed length
            result = result + "-" + Convert.ToByte(seed.Length).ToString("x4");
            Console.WriteLine(result);
            //Return the result
            return result;
        }

        public string getSerialFromUrl(string url)
        {
            string result = "";
            // Only the text after the last '=' is kept. If the URL has no '=', the whole string is
            // used.
            var url_parts = url.Split('=');
            url = url_parts[url_parts.Count() - 1];
            // The last four characters are parsed as decimal, although the encoder writes them as
            // hex. "0004" reads the same either way, and that holds only for seed lengths below
            // 10.
            try
            {
                //last 4 chars is the length of the seed, the rest is the url
                var lengthOfSeed = int.Parse(url.Substring(url.Length - 4));

                //Remove the - chaacters and remove the last 4 chars
                url = url.Replace("-", "");
                // With the dashes and the length removed, a length-4 seed leaves 40 hex digits: 32
                // for the serial and 8 for the seed.
                url = url.Substring(0, url.Length - 4);

                //Decode the seed
                var seed = hexToCharString(url.Substring(url.Length - lengthOfSeed * 2, lengthOfSeed * 2));

                //Get the hardcoded length of the modem serial
                for (int i = 0; i < 16; i++)
                {
                    //Get the character from the url
                    char character = Convert.ToChar(hexToCharString(url.Substring(i * 2, 2)));

                    //Get the corrresponding character from the seed
                    char seedCharacter = seed[i % seed.Length];

                    //Get the corrected character by XORing the url and seed character. Add it to the result string.
                    result += ((char)(character ^ seedCharacter)).ToString();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not thrown. Whatever was decoded before the failure is still
                // returned.
                LOG.Error($"Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
            }
            // This strips the padding added by expandModemSerialNumber, along with any spaces
            // inside the serial.
            return result.Replace(" ", "");
        }

        private static string hexToCharString(string hex)
        {
            // Expects an even number of hex digits. With an odd count, the last two-character
            // Substring throws.
            string result = "";
            //For each valid byte within the hex string
            byte[] values = Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();

            //Convert the byte into a ASCII character and add it to the result string
            foreach (var value in values)
            {
                result += ((char)value).ToString();
            }
            return result;
        }

        private string expandModemSerialNumber(string serial)
        {
            //Modem serial must be 16 characters long, pad it with spaces
            string result = serial;
            // Shorter serials are padded with spaces up to 16 characters. Longer ones are left
            // unchanged.
            for (int i = serial.Length; i < 16; i++)
            {
                result += " ";
            }
            return result;
        }

        private string getSeed(int length)
        {
            Random random = new Random();
            string seed = "";

            //Take a random character from the longstring, repeat the operation length amount of times
            seed = new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                                         .Select(s => s[random.Next(s.Length)]).ToArray());
            return seed;
        }
    }
}
