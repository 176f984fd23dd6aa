using System;

namespace Cam2d2
{
    /// <summary>
    /// A part's date as the property grid shows it (date only) and DateEditor edits it.
    /// </summary>
    public class Date
    {
        public DateTime dt;

        public Date(DateTime dt)
        {
            this.dt = dt;
        }

        public override string ToString()
        {
            return dt.ToShortDateString();
        }
    }
}
