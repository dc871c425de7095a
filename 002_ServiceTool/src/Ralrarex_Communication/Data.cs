using System;
using System.Collections.Generic;

namespace ServiceTool.Ralrarex_Communication
{
    /// <summary>
    /// Collects rows as string arrays: a timestamp first, then one field per channel. getCsvString
    /// joins them with ';'.
    /// </summary>
    public class Data
    {
        List<string[]> list = new List<string[]>();
        bool readDataStarted = false;
        bool msgComplete;
        int nmbrChannel = 0;
        int curChannel = 0;
        string[] curRow;
        public bool started()
        {
            return readDataStarted;
        }
        public void start()
        {
            readDataStarted = true;
        }
        public void save()
        {
            readDataStarted = false;
        }
        public void abort()
        {
            readDataStarted = false;
        }
        /// <summary>
        /// Starts with a Timestamp/Channel header row and collection already enabled.
        /// </summary>
        public Data(int nmbrChannels)
        {
            string[] temp = new string[nmbrChannels + 1];
            temp[0] = "Timestamp";
            for (int i = 1; i <= nmbrChannels; i++) temp[i] = "Channel " + i.ToString();

            list = new List<string[]> { temp };
            readDataStarted = true;
            msgComplete = true;
            nmbrChannel = nmbrChannels;
        }
        /// <summary>
        /// Replaces every collected row. Splitting on '\r' and '\n' separately yields empty pieces
        /// for "\r\n"; these are skipped. Each remaining line becomes a one-field row, followed by
        /// the column header row.
        /// </summary>
        public void addHeader(string header)
        {
            list = new List<string[]>();
            string[] temp = header.Split(System.Environment.NewLine.ToCharArray());
            foreach (string s in temp)
            {
                if (s.Length > 0)
                {
                    string[] ss = { s };
                    list.Add(ss);
                }

            }

            string[] temp2 = new string[nmbrChannel + 1];
            temp2[0] = "Timestamp";
            for (int i = 1; i <= nmbrChannel; i++) temp2[i] = "Channel " + i.ToString();
            list.Add(temp2);
        }

        /// <summary>
        /// The payload runs from index 9 and holds msg.Length - 11 bytes. Messages shorter than 11
        /// bytes throw. Rows end at ';', and the first character after it opens a new row. '+' or
        /// '-' starts the next channel and is kept as its sign.
        /// </summary>
        public bool AddMeasurementsSDI(byte[] msg)
        {
            if (!readDataStarted) return false;
            int dataLength = msg.Length - 11;
            byte[] data = new byte[dataLength];
            Buffer.BlockCopy(msg, 9, data, 0, msg.Length - 11);
            if (msg[7] != 0x54 && msg[7] != 0x55) return false;
            foreach (byte b in data)
            {
                char cc = (char)b;
                if (cc == ';')
                {
                    // A ';' while no row is open stores nothing and returns true, ignoring the
                    // rest of the message.
                    if (msgComplete) return true;
                    list.Add(curRow);
                    msgComplete = true;
                    curChannel = 0;
                }
                else if (msgComplete)
                {
                    curRow = new string[nmbrChannel + 1];
                    for (int n = 0; n < curRow.Length; n++) curRow[n] = "";
                    msgComplete = false;
                    curChannel = 0;
                    curRow[curChannel] += cc.ToString();
                }
                else if (cc == '+' || cc == '-')
                {

                    if (curChannel == 0) {

                        // The first field is a count of seconds added to 1970-01-01 00:00:00 in
                        // local time. A non-numeric field makes Convert.ToInt64 throw.
                        curRow[curChannel] = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local).AddSeconds(Convert.ToInt64(curRow[curChannel])).ToString("dd-MM-yyyy HH:mm:ss");
                    }
                    curChannel++;
                    curRow[curChannel] += cc.ToString();

                }
                else
                {
                    curRow[curChannel] += cc.ToString();

                }
            }

            // Rows from this message are already stored whichever value is returned.
            if (msg[8] != 0x31 || msg[9] == 0x03) return false;
            return true;
        }
        public string getCsvString()
        {
            string csvText = "";
            foreach (string[] s in list)
            {
                new List<string>(s).ForEach(delegate (string i)
                {
                    csvText += i.ToString() + ";";
                });
                csvText += Environment.NewLine;
            }
            // Producing the CSV also stops collection.
            readDataStarted = false; ;
            return csvText;
        }
    }
}
