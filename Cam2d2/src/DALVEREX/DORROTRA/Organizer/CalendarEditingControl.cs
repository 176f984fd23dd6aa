/*
 * Lets a date cell in a DataGridView be edited with a date picker, formatting its value as a short
 * date. The grid sets the host grid and the row index through the editing-control interface. A
 * change to the picker's value flags the edit and marks the grid's current cell dirty, so the host
 * grid must be set before the value changes.
 */
using System;
using System.Windows.Forms;
using Turtle;

namespace DALVEREX.DORROTRA.Organizer {
    internal class CalendarEditingControl : DateTimePicker, IDataGridViewEditingControl {
        private DataGridView dataGridView;

        private bool valueChanged = false;

        private int rowIndex;

        public CalendarEditingControl() {
            this.Format = DateTimePickerFormat.Short;
        }

        public object EditingControlFormattedValue {
            get {
                // The getter gives the short date string of the current culture. The setter parses
                // a string with the current culture and ignores any value that is not a string, so
                // a null value leaves the date unchanged.
                return this.Value.ToShortDateString();
            }
            set {
                if (value is String) {
                    this.Value = DateTime.Parse((String)value);
                }
            }
        }

        public object GetEditingControlFormattedValue(
            DataGridViewDataErrorContexts context) {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(
            DataGridViewCellStyle dataGridViewCellStyle) {
            this.Font = dataGridViewCellStyle.Font;
            this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public int EditingControlRowIndex {
            get {
                return rowIndex;
            }
            set {
                rowIndex = value;
            }
        }

        public bool EditingControlWantsInputKey(
            Keys key, bool dataGridViewWantsInputKey) {
            // The picker keeps only the arrow, Home, End and Page keys to move through its date
            // fields. Every other key goes to the grid, so Tab or Enter still moves the current
            // cell.
            switch (key & Keys.KeyCode) {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return false;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll) {
        }

        public bool RepositionEditingControlOnValueChange {
            get {
                return false;
            }
        }

        public DataGridView EditingControlDataGridView {
            get {
                return dataGridView;
            }
            set {
                dataGridView = value;
            }
        }

        public bool EditingControlValueChanged {
            get {
                return valueChanged;
            }
            set {
                valueChanged = value;
            }
        }

        public Cursor EditingPanelCursor {
            get {
                return this.Cursor;
            }
        }

        protected override void OnValueChanged(EventArgs eventargs) {
            // The flag is set and the grid is told the cell is dirty before ValueChanged handlers
            // run. This lets the grid commit the new date when the edit ends.
            valueChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }
    }
}
