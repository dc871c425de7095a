/*
 * Builds a tab page whose grids depend on which constructor lists are non-null. It holds either a
 * settings grid or a log-message grid, plus an optional baro log grid, an optional alarm
 * configuration grid and a hidden sub-panel. Each list is wrapped in a BindingList kept in a
 * public field, and every grid column is declared by hand, with DataPropertyName tying it to a row
 * property. The settings and alarm grids start 20 px tall and grow on each paint to fit their
 * visible rows, up to their MaximumSize. On its first paint the settings grid turns Boolean and
 * Enum Value cells into combo boxes and greys out read-only rows; a combo selection is written to
 * the cell as soon as it changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ServiceTool.Logging;


namespace ServiceTool
{
    public class Display : TabPage
    {
        /// <summary>
        /// Holds the settings grid when a settings list is passed and the log-message grid
        /// otherwise, so one page has at most one of the two.
        /// </summary>
        public DataGridView SettingsView;
        public DataGridView BaroLogView;
        public DataGridView AlarmSettingsView;
        /// <summary>
        /// Each bound list stays null when its constructor argument was null, so any member that
        /// uses one needs the page to have been built with that list.
        /// </summary>
        public BindingList<SettingsTableRow> SettingsTable;
        public BindingList<LogMessagesTableRow> LogMessagesTable;
        public BindingList<BaroLogTableRow> BaroLogTable;
        public BindingList<AlarmTableRow> AlarmConfigTable;
        public Panel SubPanel;
        /// <summary>
        /// Receives the exceptions caught while SettingsView_Paint replaces or restyles cells.
        /// </summary>
        private log LOG = new log("ErrorLog");
        /// <summary>
        /// Set after the first settings-grid paint, so cell replacement and read-only styling run
        /// once while the height fit repeats on every paint.
        /// </summary>
        private bool initDone = false;
        /// <summary>
        /// Set on the first alarm-grid paint and read only by AlarmSettingsView_Paint.
        /// </summary>
        private bool initAlarmDone = false;
        /// <summary>
        /// The settings and log branches are exclusive (else if), so if both table and logMessages
        /// are given, only the settings grid is built. The baro and alarm grids are added whatever
        /// that choice was.
        /// </summary>
        public Display(int displayNumber, List<SettingsTableRow> table = null, List<LogMessagesTableRow> logMessages = null, List<BaroLogTableRow> baroLog = null, List<AlarmTableRow> alarmTable = null)
        {
            // Vertical space reserved above the baro log grid: 100 px when the settings grid
            // exists, otherwise 0.
            int lastCell = 0;
            this.Left = 250;
            this.Top = 5;
            this.Width = 830;
            this.Height = 800;
            this.BorderStyle = BorderStyle.FixedSingle;
            

            if (table != null)
            {
                // Create Settings table
                SettingsTable = new BindingList<SettingsTableRow>(table);
                // AllowNew false on the list and AllowUserToAddRows false on the grid together
                // keep the grid from showing a blank new-row line.
                SettingsTable.AllowNew = false;
                SettingsView = new DataGridView();
                SettingsView.AllowUserToAddRows = false;
                // With AutoGenerateColumns off, only the columns declared below appear, each
                // filled from the property named in its DataPropertyName.
                SettingsView.AutoGenerateColumns = false;

                DataGridViewColumn SettingName = new DataGridViewTextBoxColumn();
                DataGridViewColumn SettingValue = new DataGridViewTextBoxColumn();
                SettingName.HeaderText = "Setting";
                SettingName.Name = "Setting";
                // Shows each row's Description property; this column is read-only, so only the
                // Value column can be edited.
                SettingName.DataPropertyName = "Description";
                SettingsView.Columns.Add(SettingName);
                // Columns are reached by index, so the order of the Add calls fixes which index
                // each setting applies to.
                SettingsView.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                SettingsView.Columns[0].Width = 200;
                SettingsView.Columns[0].ReadOnly = true;


                SettingValue.HeaderText = "Value";
                SettingValue.Name = "Value";
                SettingValue.DataPropertyName = "Value";
                SettingsView.Columns.Add(SettingValue);
                // Fill gives the Value column whatever width remains after the fixed 200 px
                // Setting column.
                SettingsView.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                SettingsView.Columns[1].ReadOnly = false;

                SettingsView.DataSource = SettingsTable;
                SettingsView.RowHeadersVisible = false;
                SettingsView.ScrollBars = ScrollBars.Vertical;
                SettingsView.Left = 5;
                SettingsView.Top = 10;
                SettingsView.Width = 815;
                // The 20 px height is only a starting value: SettingsView_Paint resizes the grid
                // to its rows, and MaximumSize stops growth at 555 px, after which the vertical
                // scroll bar is used.
                SettingsView.Height = 20;
                SettingsView.MaximumSize = new Size(2000, 555);
                SettingsView.Paint += new PaintEventHandler(SettingsView_Paint);
                // The EditingControlShowing handler depends on the combo cells that the Paint
                // handler puts in place.
                SettingsView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(SettingsView_EditingControlShowing);
                this.Controls.Add(SettingsView);
                // Moves the baro log grid 100 px lower and makes it 100 px shorter (see its layout
                // below).
                lastCell = 100;
            }
            else if (logMessages != null)
            {
                // Create log messages table
                LogMessagesTable = new BindingList<LogMessagesTableRow>(logMessages);
                LogMessagesTable.AllowNew = false;
                // The log-message grid reuses the SettingsView field and its layout, but it has
                // four columns of its own.
                SettingsView = new DataGridView();
                SettingsView.AllowUserToAddRows = false;
                SettingsView.AutoGenerateColumns = false;
                SettingsView.AccessibleRole = AccessibleRole.Text;

                DataGridViewColumn Timestamp = new DataGridViewTextBoxColumn();
                DataGridViewColumn Type = new DataGridViewTextBoxColumn();
                DataGridViewColumn RecordType = new DataGridViewTextBoxColumn();
                DataGridViewColumn Message = new DataGridViewTextBoxColumn();

                // AllCells row sizing, together with wrapping in the Message column, lets a long
                // message make its row taller instead of being cut off.
                SettingsView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

                Timestamp.HeaderText = "Timestamp";
                Timestamp.Name = "Timestamp";
                Timestamp.DataPropertyName = "Timestamp";
                SettingsView.Columns.Add(Timestamp);
                SettingsView.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                SettingsView.Columns[0].Width = 120;
                SettingsView.Columns[0].ReadOnly = false;
                // DateTime values show as day-month-year followed by 24-hour time with seconds.
                SettingsView.Columns[0].DefaultCellStyle.Format = "dd-MM-yyyy HH:mm:ss";


                Type.HeaderText = "Type";
                Type.Name = "Type";
                Type.DataPropertyName = "Type";
                SettingsView.Columns.Add(Type);
                SettingsView.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                SettingsView.Columns[1].Width = 100;
                SettingsView.Columns[1].ReadOnly = false;

                RecordType.HeaderText = "Record";
                RecordType.Name = "RecordType";
                RecordType.DataPropertyName = "RecordType";
                SettingsView.Columns.Add(RecordType);
                SettingsView.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                SettingsView.Columns[2].Width = 100;
                SettingsView.Columns[2].ReadOnly = false;

                Message.HeaderText = "Message";
                Message.Name = "Message";
                Message.DataPropertyName = "Message";
                SettingsView.Columns.Add(Message);
                SettingsView.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                SettingsView.Columns[3].ReadOnly = false;
                SettingsView.Columns[3].DefaultCellStyle.WrapMode = DataGridViewTriState.True;


                SettingsView.RowHeadersVisible = false;
                SettingsView.ScrollBars = ScrollBars.Vertical;
                SettingsView.Left = 5;
                SettingsView.Top = 10;
                SettingsView.Width = 815;
                // Fixed height of 475 px; unlike the settings grid, this grid has no Paint handler
                // that resizes it.
                SettingsView.Height = 475;
                SettingsView.MaximumSize = new Size(2000, 475);
                this.Controls.Add(SettingsView);
            }

            if (baroLog != null)
            {
                BaroLogTable = new BindingList<BaroLogTableRow>(baroLog);
                // The list allows new items while the grid blocks user-added rows, so new rows
                // arrive only from code such as AddBaroLogTableRow.
                BaroLogTable.AllowNew = true;
                BaroLogView = new DataGridView();
                BaroLogView.AllowUserToAddRows = false;
                BaroLogView.AutoGenerateColumns = false;
                BaroLogView.AccessibleRole = AccessibleRole.Text;

                DataGridViewColumn Timestamp = new DataGridViewTextBoxColumn();
                DataGridViewColumn Temperature = new DataGridViewTextBoxColumn();
                DataGridViewColumn Pressure = new DataGridViewTextBoxColumn();


                BaroLogView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

                Timestamp.HeaderText = "Timestamp";
                Timestamp.Name = "Timestamp";
                Timestamp.DataPropertyName = "Timestamp";
                BaroLogView.Columns.Add(Timestamp);
                BaroLogView.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                BaroLogView.Columns[0].Width = 120;
                BaroLogView.Columns[0].ReadOnly = false;
                BaroLogView.Columns[0].DefaultCellStyle.Format = "dd-MM-yyyy HH:mm:ss";
                BaroLogView.Columns[0].SortMode = DataGridViewColumnSortMode.Automatic;

                Temperature.HeaderText = "Temperature";
                Temperature.Name = "Temperature";
                Temperature.DataPropertyName = "Temperature";
                BaroLogView.Columns.Add(Temperature);
                BaroLogView.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                BaroLogView.Columns[1].Width = 100;
                BaroLogView.Columns[1].ReadOnly = false;

                Pressure.HeaderText = "Pressure";
                Pressure.Name = "Pressure";
                Pressure.DataPropertyName = "Pressure";
                BaroLogView.Columns.Add(Pressure);
                BaroLogView.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                BaroLogView.Columns[2].Width = 100;
                BaroLogView.Columns[2].ReadOnly = false;

                BaroLogView.RowHeadersVisible = false;
                BaroLogView.ScrollBars = ScrollBars.Vertical;
                BaroLogView.Left = 5;
                // With the settings grid present, lastCell is 100, so this grid sits at top 110
                // with a height of 400. Without it, the grid is at top 10 with a height of 500, so
                // its bottom edge is at 510 either way.
                BaroLogView.Top = 10 + lastCell;
                BaroLogView.Width = 815;
                BaroLogView.Height = 500 - lastCell;
                // The maximum height follows the same 500 - lastCell rule, so the grid never grows
                // past its bottom edge at 510.
                BaroLogView.MaximumSize = new Size(1500, 500 - lastCell);
                this.Controls.Add(BaroLogView);
            }

            if (alarmTable != null)
            {
                AlarmConfigTable = new BindingList<AlarmTableRow>(alarmTable);
                // As with the baro log, the list allows new items but the grid offers no new-row
                // line to the user.
                AlarmConfigTable.AllowNew = true;
                AlarmSettingsView = new DataGridView();
                AlarmSettingsView.AllowUserToAddRows = false;
                AlarmSettingsView.AutoGenerateColumns = false;

                DataGridViewColumn ConfigID = new DataGridViewTextBoxColumn();
                DataGridViewColumn Logger = new DataGridViewTextBoxColumn();
                DataGridViewColumn Channel = new DataGridViewTextBoxColumn();
                DataGridViewColumn Type = new DataGridViewTextBoxColumn();
                DataGridViewColumn Richting = new DataGridViewTextBoxColumn();
                DataGridViewColumn Signaling = new DataGridViewTextBoxColumn();
                DataGridViewColumn BaroComp = new DataGridViewTextBoxColumn();
                DataGridViewColumn ReadType = new DataGridViewTextBoxColumn();
                DataGridViewColumn ReadChar = new DataGridViewTextBoxColumn();
                DataGridViewColumn ReadLength = new DataGridViewTextBoxColumn();
                DataGridViewColumn ReadStart = new DataGridViewTextBoxColumn();
                DataGridViewColumn ReadIntr = new DataGridViewTextBoxColumn();
                DataGridViewColumn Limit = new DataGridViewTextBoxColumn();
                DataGridViewColumn Hysterese = new DataGridViewTextBoxColumn();

                ConfigID.HeaderText = "Setting";
                ConfigID.Name = "Setting";
                // Header texts are English, while Name and DataPropertyName keep the row class's
                // property names. Code that finds a column by name must use the Name, for example
                // "Richting" rather than "Direction".
                ConfigID.DataPropertyName = "ConfigID";
                AlarmSettingsView.Columns.Add(ConfigID);
                // All 14 alarm columns use Fill, so they share the 815 px width by fill weight;
                // only this first column is read-only.
                AlarmSettingsView.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[0].ReadOnly = true;

                Logger.HeaderText = "Logger";
                Logger.Name = "Logger";
                Logger.DataPropertyName = "LoggerPoort";
                AlarmSettingsView.Columns.Add(Logger);
                AlarmSettingsView.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[1].ReadOnly = false;

                Channel.HeaderText = "Channel";
                Channel.Name = "Channel";
                Channel.DataPropertyName = "Channel";
                AlarmSettingsView.Columns.Add(Channel);
                AlarmSettingsView.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[2].ReadOnly = false;

                Type.HeaderText = "Type";
                Type.Name = "Type";
                Type.DataPropertyName = "Type";
                AlarmSettingsView.Columns.Add(Type);
                AlarmSettingsView.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[3].ReadOnly = false;

                Richting.HeaderText = "Direction";
                Richting.Name = "Richting";
                Richting.DataPropertyName = "Richting";
                AlarmSettingsView.Columns.Add(Richting);
                AlarmSettingsView.Columns[4].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[4].ReadOnly = false;

                Signaling.HeaderText = "Signaling";
                Signaling.Name = "Signalering";
                Signaling.DataPropertyName = "Signalering";
                AlarmSettingsView.Columns.Add(Signaling);
                AlarmSettingsView.Columns[5].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[5].ReadOnly = false;

                BaroComp.HeaderText = "Compensation";
                BaroComp.Name = "BaroCompensatie";
                BaroComp.DataPropertyName = "BaroCompensatie";
                AlarmSettingsView.Columns.Add(BaroComp);
                AlarmSettingsView.Columns[6].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[6].ReadOnly = false;

                ReadType.HeaderText = "ReadType";
                ReadType.Name = "LeesType";
                ReadType.DataPropertyName = "LeesType";
                AlarmSettingsView.Columns.Add(ReadType);
                AlarmSettingsView.Columns[7].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[7].ReadOnly = false;

                ReadChar.HeaderText = "Char";
                ReadChar.Name = "Char";
                ReadChar.DataPropertyName = "LeesChar";
                AlarmSettingsView.Columns.Add(ReadChar);
                AlarmSettingsView.Columns[8].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[8].ReadOnly = false;

                ReadLength.HeaderText = "Length";
                ReadLength.Name = "Lengte";
                ReadLength.DataPropertyName = "LeesLengte";
                AlarmSettingsView.Columns.Add(ReadLength);
                AlarmSettingsView.Columns[9].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[9].ReadOnly = false;

                ReadStart.HeaderText = "Start";
                ReadStart.Name = "Start";
                ReadStart.DataPropertyName = "Start";
                AlarmSettingsView.Columns.Add(ReadStart);
                AlarmSettingsView.Columns[10].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[10].ReadOnly = false;

                ReadIntr.HeaderText = "Interval";
                ReadIntr.Name = "Interval";
                ReadIntr.DataPropertyName = "Interval";
                AlarmSettingsView.Columns.Add(ReadIntr);
                AlarmSettingsView.Columns[11].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[11].ReadOnly = false;

                Limit.HeaderText = "Limit";
                Limit.Name = "Limiet";
                Limit.DataPropertyName = "Limiet";
                AlarmSettingsView.Columns.Add(Limit);
                AlarmSettingsView.Columns[12].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[12].ReadOnly = false;

                Hysterese.HeaderText = "Hysteresis";
                Hysterese.Name = "Hysterese";
                Hysterese.DataPropertyName = "Hysterese";
                AlarmSettingsView.Columns.Add(Hysterese);
                AlarmSettingsView.Columns[13].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                AlarmSettingsView.Columns[13].ReadOnly = false;

                AlarmSettingsView.DataSource = alarmTable;
                AlarmSettingsView.RowHeadersVisible = false;
                AlarmSettingsView.ScrollBars = ScrollBars.Vertical;
                AlarmSettingsView.Left = 5;
                // Placed at a fixed top of 120 px. Its height starts at 20 and
                // AlarmSettingsView_Paint grows it to fit the rows, up to the 400 px maximum.
                AlarmSettingsView.Top = 120;
                AlarmSettingsView.Width = 815;
                AlarmSettingsView.Height = 20;
                AlarmSettingsView.MaximumSize = new Size(2000, 400);
                AlarmSettingsView.Paint += new PaintEventHandler(AlarmSettingsView_Paint);
                this.Controls.Add(AlarmSettingsView);
            }

            // Starts hidden at top 105, so whoever fills the panel must also set Visible for it to
            // appear.
            SubPanel = new Panel()
            {
                Visible = false,
                Width = 620,
                Height = 600,
                Top = 105,
                Left = 5,
            };
            this.Controls.Add(SubPanel);
        }

        // Add a new row to the BaroLog DataGridView ThreadSafe
        public void AddBaroLogTableRow(BaroLogTableRow row)
        {
            // InvokeRequired is true when the caller is not on the thread that created the page's
            // handle. Invoke then runs the Add on that thread and waits for it, so BaroLogTable is
            // only changed from the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate ()
                {
                    BaroLogTable.Add(row);
                }));
            }
            else
            {
                BaroLogTable.Add(row);
            }
        }

        /// <summary>
        /// Has no thread check, so it must be called on the UI thread. Like AddBaroLogTableRow, it
        /// needs the page to have been built with a baro log list.
        /// </summary>
        public void ClearBaroLogTable()
        {
            BaroLogTable.Clear();
        }

        /// <summary>
        /// Settings datagridview for displaying ComboBox for user changing enum or boolean values
        /// </summary>
        private void SettingsView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Looks up the bound row in SettingsTable by the current cell's row index. The editing
            // control is a ComboBox for these rows only because SettingsView_Paint has replaced
            // their Value cells with DataGridViewComboBoxCell.
            if ((e.Control != null) && (SettingsTable[SettingsView.CurrentCell.RowIndex].CellType == ColumnTypes.Boolean))
            {
                ComboBox box = e.Control as ComboBox;
                // The selection handler writes the choice back right away instead of waiting for
                // the cell to be committed.
                box.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
            }
            else if ((e.Control != null) && (SettingsTable[SettingsView.CurrentCell.RowIndex].CellType == ColumnTypes.Enum))
            {
                ComboBox box = e.Control as ComboBox;
                box.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Copies the chosen item's text into the current cell as soon as the selection changes.
        /// Boolean rows therefore store the strings "false" or "true", and Enum rows store the text
        /// of the chosen item.
        /// </summary>
        private void cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            SettingsView.CurrentCell.Value = comboBox.Text;
        }

        private void SettingsView_Paint(object sender, PaintEventArgs e)
        {
            // Fits the grid to its content: for example, five visible rows of 22 px under a 23 px
            // header give 110 + 23 + 2 = 135 px. The MaximumSize set in the constructor still caps
            // the result at 555 px.
            int height = SettingsView.Rows.GetRowsHeight(DataGridViewElementStates.Visible);
            SettingsView.Height = height + SettingsView.ColumnHeadersHeight + 2;
            // Runs on the first paint only, when the grid has created rows for the bound list, so
            // every SettingsTable index has a matching grid row.
            if (!initDone)
            {
                for (int index = 0; index < SettingsTable.Count; index++)
                {
                    if (SettingsTable[index].CellType == ColumnTypes.Boolean)
                    {
                        if (SettingsView["Value", index].EditType != System.Type.GetType("DataGridViewComboBoxCell"))
                        {
                            try
                            {
                                DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                                // The items are the strings "false" and "true", so the row's value
                                // must match one of them to show as the selected item.
                                cell.Items.AddRange(new object[] { "false", "true" });
                                SettingsView["Value", index] = cell;
                            }
                            catch (Exception ex)
                            {
                                // A failure on one row is logged with its message and stack trace,
                                // and the loop goes on to the next row.
                                LOG.Error("Exception: " + ex.Message + "\r\nStack: " + ex.StackTrace);
                            }
                        }
                    }
                    else if (SettingsTable[index].CellType == ColumnTypes.Enum)
                    {
                        if (SettingsView["Value", index].EditType != System.Type.GetType("DataGridViewComboBoxCell"))
                        {
                            try
                            {
                                DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                                // Enum rows take their choices from the row's own Values array, so
                                // each setting can offer a different list.
                                cell.Items.AddRange(SettingsTable[index].Values);
                                SettingsView["Value", index] = cell;
                            }
                            catch (Exception ex)
                            {
                                LOG.Error("Exception: " + ex.Message + "\r\nStack: " + ex.StackTrace);
                            }
                        }
                    }
                    // Applies to rows of any type, including those just given a combo box. The
                    // cell is locked and shaded light grey (224, 224, 224).
                    if (SettingsTable[index].ReadOnly)
                    {
                        try
                        {
                            SettingsView["Value", index].ReadOnly = true;
                            SettingsView["Value", index].Style.BackColor = Color.FromArgb(224, 224, 224);
                        } 
                        catch (Exception ex)
                        {
                            LOG.Error("Exception: " + ex.Message + "\r\nStack: " + ex.StackTrace);
                        }
                    }
                }
                // Set after the loop even if some rows threw, so failed rows are not tried again
                // on later paints.
                initDone = true;
            }
        }

        private void AlarmSettingsView_Paint(object sender, PaintEventArgs e)
        {
            // Same fit as the settings grid: visible row heights plus the header height plus 2 px,
            // capped by the 400 px MaximumSize.
            int height = AlarmSettingsView.Rows.GetRowsHeight(DataGridViewElementStates.Visible);
            AlarmSettingsView.Height = height + AlarmSettingsView.ColumnHeadersHeight + 2;
            if (!initAlarmDone)
            {
                // Marks that the first paint has happened; no other work is tied to this flag.
                initAlarmDone = true;
            }
        }
    }
}
