/*
 * Builds the production test checklist as a panel of stacked rows, each with a coloured LED, a
 * label and a read-only result box. Callers address a row by an integer index that
 * ProductionTestCtrlIndex names, so the enum and TestItems must stay in the same order. Row
 * updates switch to the UI thread with BeginInvoke when needed, so a background thread can set
 * colours and results. StartStop(true) resets every row before a run.
 */
using ServiceTool;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ServiceTool.ProductionTestNS
{
    public class ProductionTestPanel : Panel
    {
        /// <summary>
        /// Values are positions in TestItems; inserting or reordering a member without the matching
        /// item shifts every later index.
        /// </summary>
        public enum ProductionTestCtrlIndex
        {
            CheckFirmwareMain, // 0
            CheckFirmwareExtension,
            ScanPCBA,
            SimNumber,
            ReadBaro,
            Logger1,
            Logger1SDI12,
            Logger2,
            Logger2SDI12,
            Logger3,
            Logger3SDI12,
            Logger4,
            Logger4SDI12,
            Logger5,
            Logger5SDI12,
            Logger6,
            Logger6SDI12,
            NetworkRegistering, // 17
            SignalStrength,    // 18
            InternalPower,    // 19
            ExternalPower,    // 20
            PermanentPowerOff,// 21
            PermanentPowerOn,  // 22
            GPStest, // 23
            WriteModemSettings, // 24
            BRIDAVANServer, // 25
            PrintSticker, // 26
        };

        /// <summary>
        /// Each name becomes the row's control name "pti"+name and its result box name
        /// "txt"+name+"Result".
        /// </summary>
        public List<ProductionTestItem> TestItems = new List<ProductionTestItem> {
            new ProductionTestItem("FirmwareMain", "Firmware MainBoard"),
            new ProductionTestItem("FirmwareExtension", "Firmware Ext.Board"),
            new ProductionTestItem("ScanPCBA", "PCBA number"),
            new ProductionTestItem("SimNumber", "SIM number"),
            new ProductionTestItem("Baro", "Baro"),
            new ProductionTestItem("Logger1", "Logger 1"),
            new ProductionTestItem("Logger1SDI", "Logger 1 SDI12"),
            new ProductionTestItem("Logger2", "Logger 2"),
            new ProductionTestItem("Logger2SDI", "Logger 2 SDI12"),
            new ProductionTestItem("Logger3", "Logger 3"),
            new ProductionTestItem("Logger3SDI", "Logger 3 SDI12"),
            new ProductionTestItem("Logger4", "Logger 4"),
            new ProductionTestItem("Logger4SDI", "Logger 4 SDI12"),
            new ProductionTestItem("Logger5", "Logger 5"),
            new ProductionTestItem("Logger5SDI", "Logger 5 SDI12"),
            new ProductionTestItem("Logger6", "Logger 6"),
            new ProductionTestItem("Logger6SDI", "Logger 6 SDI12"),
            new ProductionTestItem("NetwerkRegistratie", "Network registration"),
            new ProductionTestItem("SignaalSterkte", "Signal strength"),
            new ProductionTestItem("InterneVoeding", "Internal power supply"),
            new ProductionTestItem("ExterneVoeding", "External power supply"),
            new ProductionTestItem("PermanentePowerUit", "Permanent power off"),
            new ProductionTestItem("PermanentePowerAan", "Permanent power on"),
            new ProductionTestItem("GPS", "GPS test"),
            new ProductionTestItem("WriteModemSettings", "Write Modem Settings"),
            new ProductionTestItem("BridavanServer", "BRIDAVAN server"),
            new ProductionTestItem("Sticker", "Print sticker"),
        };

        /// <summary>
        /// Created here but neither started nor given handlers by this class.
        /// </summary>
        public BackgroundWorker bgWorkerProductionTest = new BackgroundWorker();

        public ProductionTestPanel()
        {
            #region Create ProductionTest controls

            // Rows are placed 20 px apart with 25 px extra; 27 items give 27*20+25 = 565 px.
            Height = TestItems.Count * 20 + 25;
            Width = 500;

            int y = 0;
            foreach (ProductionTestItem item in TestItems)
            {
                item.Top = y;
                Controls.Add(item);
                y += 20;
            }
            #endregion
        }

        /// <summary>
        /// The index is a ProductionTestCtrlIndex value cast to int; an index outside the list
        /// throws.
        /// </summary>
        public void ChangeColor(int index, Color tempColor)
        {
            TestItems[index].ChangeColor(tempColor);
        }
        public Color GetColor(int index)
        {
            return TestItems[index].GetColor();
        }

        public void SetResult(int index, string str)
        {
            TestItems[index].SetResult(str);
        }

        /// <summary>
        /// Only start = true does anything: every LED turns gray and every result is cleared. false
        /// leaves the rows unchanged.
        /// </summary>
        public void StartStop(bool start)
        {
            if(start)
            {
                foreach (ProductionTestItem item in TestItems)
                {
                    item.ChangeColor(Color.Gray);
                    item.SetResult("");
                }
            }
        }
    }

    /// <summary>
    /// One checklist row, 500x20 px. The result box is disabled so the operator cannot edit it.
    /// </summary>
    public class ProductionTestItem : Panel
    {
        private Label Description;
        private Led ColorLed;
        private TextBox Result;

        public delegate void ChangeResultDelegate(string str);

        public ProductionTestItem(string name, string description)
        {
            Name = "pti"+name;
            Width = 500;
            Height = 20;

            Description = new Label();
            Description.Width = 160;
            Description.Text = description;
            Description.Top = 2;
            Description.Left = 30;

            Result = new TextBox();
            Result.Name = "txt" + name + "Result";
            Result.Width = 200;
            Result.Enabled = false;
            Result.Top = 0;
            Result.Left = 150;

            ColorLed = new Led();
            ColorLed.Left = 10;
            ColorLed.Top = 0;

            Controls.Add(Result);
            Controls.Add(ColorLed);
            Controls.Add(Description);
        }

        public void ChangeColor(Color tempColor)
        {
            ColorLed.ChangeColor(tempColor);
        }

        public Color GetColor()
        {
            return ColorLed.GetColor();
        }

        /// <summary>
        /// Called from another thread, it queues itself on the UI thread with BeginInvoke and
        /// returns before the text changes.
        /// </summary>
        public void SetResult(string result)
        {
                if (Result.InvokeRequired)
                {
                    ChangeResultDelegate d = new ChangeResultDelegate(SetResult);
                    Result.BeginInvoke(d, result);
                }
                else
                {
                    Result.Text = result;
                }
        }
    }

    /// <summary>
    /// Round status light drawn in OnPaint; it stays light gray until ChangeColor is called.
    /// </summary>
    public class Led : Panel
    {
        private Color color;
        public delegate void ChangeColorDelegate(Color color);

        public Led()
        {
            Width = 15;
            Height = 15;
            color = Color.LightGray;
        }

        /// <summary>
        /// Refresh repaints at once so the new colour shows. Off the UI thread the call is posted
        /// with BeginInvoke, so GetColor can still return the old colour just after.
        /// </summary>
        public void ChangeColor(Color tempColor)
        {
            if (this.InvokeRequired)
            {
                ChangeColorDelegate d = new ChangeColorDelegate(ChangeColor);
                this.BeginInvoke(d, tempColor);
            }
            else
            {
                color = tempColor;
                Refresh();
            }
        }

        public Color GetColor()
        {
            return color;
        }

        /// <summary>
        /// Everything fits in the 15x15 panel: the 14 px outer ring at the origin encloses the 12
        /// px circle offset by 1 px.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            //De binnenvulling
            g.FillEllipse(new SolidBrush(color), 1, 1, 12, 12);

            //Witte rand dunner
            Pen p = new Pen(Color.White, 1);
            g.DrawEllipse(p, 1, 1, 12, 12);

            //Buitenste grijze rand
            p = new Pen(Color.Gray, 1);
            g.DrawEllipse(p, 0, 0, 14, 14);

            base.OnPaint(e);
        }
    }
}
