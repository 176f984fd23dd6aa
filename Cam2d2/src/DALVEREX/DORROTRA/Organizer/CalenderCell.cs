using System;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Organizer {
    /// <summary>
    /// Text cell whose value is a DateTime edited through CalendarEditingControl. New cells and new
    /// rows start at the current time.
    /// </summary>
    public class CalenderCell : DataGridViewTextBoxCell {
        public CalenderCell() : base() {
            this.Style.Format = String.Empty;
            this.Value = DateTime.Now;
        }
        
        public override void InitializeEditingControl(int rowIndex,
            object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle) {
            base.InitializeEditingControl(rowIndex,
                initialFormattedValue, dataGridViewCellStyle);
            CalendarEditingControl ctl =
                DataGridView.EditingControl as CalendarEditingControl;
            // A Value that is not a DateTime falls back to the default new-row value. The as-check
            // skips the step when the grid hosts a different editor.
            if (ctl != null)
                ctl.Value = this.Value is DateTime ? (DateTime)this.Value : (DateTime)this.DefaultNewRowValue;
        }

        public override Type EditType {
            get {
                return typeof(CalendarEditingControl);
            }
        }

        public override Type ValueType {
            get {
                return typeof(DateTime);
            }
        }

        public override object DefaultNewRowValue {
            get {
                return DateTime.Now;
            }
        }
    }
}
