/*
 * Plugs into the property grid's editor service: GetEditStyle makes the grid show a drop-down
 * arrow, and EditValue blocks inside DropDownControl until the calendar closes, then returns a new
 * Date instead of changing the old one.
 */
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Cam2d2
{
    /// <summary>
    /// Drops a calendar under a Date property; the picked day keeps the time of day of the old
    /// value.
    /// </summary>
    public class DateEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService svc = provider == null ? null :
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            Date date = value as Date;
            // Without the grid's editor service, or for a value that is not a Date, the value
            // comes back unchanged and nothing is shown.
            if (svc == null || date == null) return value;
            MonthCalendar cal = new MonthCalendar() { MaxSelectionCount = 1 };
            cal.SetDate(date.dt);
            // Closing on DateSelected ends the DropDownControl call below after one pick; if the
            // drop-down is closed some other way, the selection is still the starting day, so an
            // equal Date comes back.
            cal.DateSelected += delegate { svc.CloseDropDown(); };
            svc.DropDownControl(cal);
            // Example: an old value at 14:30 on one day, with another day picked, gives that other
            // day at 14:30.
            return new Date(cal.SelectionStart.Date + date.dt.TimeOfDay);
        }
    }
}
