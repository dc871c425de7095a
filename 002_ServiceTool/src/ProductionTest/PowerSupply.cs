/*
 * Drives a bench power supply over a serial port at 9600 baud. The constructor opens the port when
 * given a name of the form COMn. set_settings sends fixed current and voltage settings and
 * switches output 1 on, and get_current queries the current of output 1. Serial errors are caught
 * and written to the console.
 */
using System;
using System.IO.Ports;

namespace ServiceTool.ProductionTest
{
    class PowerSupply
    {
        private string comport_name;
        private SerialPort comport;

        /// <summary>
        /// A name containing "none", an empty name, or one that is not COM followed by an integer
        /// leaves the port unopened.
        /// </summary>
        public PowerSupply(string _comport_name)
        {
            comport_name = _comport_name;

            if (comport_name.Contains("none")) return;

            if (string.IsNullOrEmpty(comport_name)) return;
            if (!comport_name.Substring(0, 3).Equals("COM")) return;

            int comportnummemer;
            if (!int.TryParse(comport_name.Substring(3, comport_name.Length - 3), out comportnummemer)) return;

            try
            {
                comport = new SerialPort(comport_name, 9600, Parity.None, 8, StopBits.One);
                comport.ReadTimeout = 2500;
                comport.Open();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void Dispose()
        {
            
        }

        public void set_settings()
        {
            try
            {
                if (comport.IsOpen)
                {
                    comport.WriteLine("ISET1:1.5" + Environment.NewLine);
                    comport.WriteLine("ISET2:1.5" + Environment.NewLine);
                    comport.WriteLine("VSET1:3.3" + Environment.NewLine);
                    comport.WriteLine("VSET2:12.0" + Environment.NewLine);
                    comport.WriteLine("OUT1" + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns the reply with CR and LF removed. It returns "-1" when the port is not open or
        /// when the exchange throws, for example after the 2500 ms read timeout.
        /// </summary>
        public string get_current()
        {
            string current = "-1";
            try
            {
                if (comport.IsOpen)
                {
                    comport.WriteLine("IOUT1?" + Environment.NewLine);
                    current = comport.ReadLine();
                    current = current.Replace("\r", "");
                    current = current.Replace("\n", "");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return current;
        }
    }
}
