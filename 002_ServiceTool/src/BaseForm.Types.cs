/*
 * Declares small nested types for the form: a list entry that shows only its name, enums for modem
 * type, subtype and status table rows, and a struct that bundles what is known about a connected
 * modem.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;

using System.Net.Sockets;





namespace ServiceTool
{
    public partial class BaseForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// ToString returns Name, so a ListBox or ComboBox holding Item objects displays the name
        /// while Value stays out of view.
        /// </summary>
        class Item
        {
            private string Name;
            private int Value;

            public Item(string name, int value = 0)
            {
                Name = name;
                Value = value;
            }

            public override string ToString()
            {
                return Name;
            }
        }
        /// <summary>
        /// Only GDTM has an explicit value, so the rest count up: GDTS is 1, Prime is 2 and Unknown
        /// is 3. A raw int cast to this enum maps by that order.
        /// </summary>
        public enum ModemTypes : int
        {
            GDTM = 0,
            GDTS,
            Prime,
            Unknown
        }

        /// <summary>
        /// Row indexes of the Modem status table (ModemStatusSettings); row 1 is labelled IMEI.
        /// </summary>
        public enum ModeminfoParameters
        {
            Imei = 1
        }

        public enum ModemSubTypes : int
        {
            Quametec = 0,
            Drarefen,
            Pulse
        }
        /// <summary>
        /// Because this is a struct, assigning it copies every field, so changes to a copy do not
        /// reach the original.
        /// </summary>
        public struct modemInfo
        {
            public string SerialNumber;
            public bool ExtensionBoardPresent;
            public ModemTypes Type;
            public ModemSubTypes Subtype;
            public int NmbrPorts;
        }
    }
}
