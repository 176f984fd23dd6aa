using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Report3;

namespace DORROTRA.Report2
{
    /// <summary>
    /// The older report: the callers add named fields (a value, and a tag that describes it),
    /// choose a template and run it. The fields go into the table Report2 of a data set that the
    /// Report3 runner (which adds its report table) merges into the template; a field added again starts the next row, so
    /// repeated blocks (one per part, per tool) become rows.
    /// </summary>
    public class DORROTRAReport2 : IDisposable
    {
        private DataSet ds = new DataSet();
        private DataTable table;
        private object owner;

        public DORROTRAReport2()
        {
            table = ds.Tables.Add("Report2");
        }

        /// <summary>A report started by a LISP engine (report-init); owner is that engine.</summary>
        public DORROTRAReport2(object owner) : this()
        {
            this.owner = owner;
        }

        private void Set(string name, Type type, object value, string tag)
        {
            DataColumn col = table.Columns[name];
            if (col == null)
            {
                col = table.Columns.Add(name, type);
                if (!string.IsNullOrEmpty(tag)) col.Caption = tag;
            }
            DataRow row = table.Rows.Count == 0 ? null : table.Rows[table.Rows.Count - 1];
            if (row == null || !row.IsNull(col))
            {
                row = table.NewRow();
                table.Rows.Add(row);
            }
            row[col] = value ?? (object)DBNull.Value;
        }

        public void AddString(string name, string value, string tag)
        {
            Set(name, typeof(string), value, tag);
        }

        public void AddInt(string name, int value, string tag)
        {
            Set(name, typeof(int), value, tag);
        }

        public void AddDate(string name, DateTime value, string tag)
        {
            Set(name, typeof(string), value.ToShortDateString(), tag);
        }

        /// <summary>A time in seconds, written as hours:minutes:seconds (with tenths when exact is set).</summary>
        public void AddTime(string name, double seconds, bool exact, string tag)
        {
            TimeSpan t = TimeSpan.FromSeconds(double.IsNaN(seconds) || double.IsInfinity(seconds) ? 0 : seconds);
            string s = string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
            if (exact) s += "." + (t.Milliseconds / 100);
            Set(name, typeof(string), s, tag);
        }

        /// <summary>
        /// A value given in the metric unit; in the US unit system it is converted to the imperial
        /// unit and written with its decimals.
        /// </summary>
        public void AddDouble(string name, double value, UnitType metric, UnitType imperial, int metricdecimals, int imperialdecimals, bool trimzeros, bool showunit, string tag)
        {
            bool us = UnitConverter.UnitSystem == UnitSystem.USInch;
            UnitType unit = us ? imperial : metric;
            if (us) value = UnitConverter.Convert(value, metric, imperial);
            string s = Format.RealToString(value, us ? imperialdecimals : metricdecimals, trimzeros);
            if (showunit) s += " " + UnitConverter.GetLogic(unit).Symbol;
            Set(name, typeof(string), s, tag);
        }

        /// <summary>A value in one unit per another (density: kilogram per square meter).</summary>
        public void AddDouble(string name, double value, UnitType metric, UnitType metricper, UnitType imperial, UnitType imperialper, int metricdecimals, int imperialdecimals, bool trimzeros, bool showunit, string tag)
        {
            bool us = UnitConverter.UnitSystem == UnitSystem.USInch;
            if (us) value = UnitConverter.Convert(value, metric, imperial) / UnitConverter.Convert(1.0, metricper, imperialper);
            string s = Format.RealToString(value, us ? imperialdecimals : metricdecimals, trimzeros);
            if (showunit) s += " " + UnitConverter.GetLogic(us ? imperial : metric).Symbol + "/" + UnitConverter.GetLogic(us ? imperialper : metricper).Symbol;
            Set(name, typeof(string), s, tag);
        }

        /// <summary>A picture of the given size; the margins are added around it.</summary>
        public void AddImage(string name, Image img, int width, int height, string tag)
        {
            using (Bitmap bmp = new Bitmap(img, Math.Max(1, width), Math.Max(1, height)))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                Set(name, typeof(byte[]), ms.ToArray(), tag);
            }
        }

        /// <summary>A drawing of the entities, width x height plus the margins mx, my on each side.</summary>
        public void AddEMF(string name, List<Entity> ents, int width, int height, int mx, int my, string tag = null)
        {
            using (Image img = RunReport3.ReportImage(ents, Math.Max(width + 2 * mx, height + 2 * my)))
                AddImage(name, img, width + 2 * mx, height + 2 * my, tag);
        }

        /// <summary>Lets the user choose a template in the folder; false when there is none or none is chosen.</summary>
        public bool SelectReport(string folder, ref string template)
        {
            return RunReport3.SelectReport(folder, ref template);
        }

        /// <summary>Merges the fields into the template; outfile names the report, resfile the file the result is saved to.</summary>
        public void Run(string template, string outfile, bool autosave, bool print, string resfile = null)
        {
            if (table.Rows.Count == 0) table.Rows.Add(table.NewRow());
            RunReport3.RunReportAPI(string.IsNullOrEmpty(outfile) ? Path.GetFileNameWithoutExtension(template) : outfile, template, resfile, ds);
        }

        public void Dispose()
        {
            ds.Dispose();
        }

        public void AddString(string name, string value)
        {
            AddString(name, value, null);
        }

        public void AddDouble(string name, double value, UnitType metric, UnitType imperial, int metricdecimals, int imperialdecimals, bool trimzeros, bool showunit)
        {
            AddDouble(name, value, metric, imperial, metricdecimals, imperialdecimals, trimzeros, showunit, null);
        }

        /// <summary>A plain number (no unit), with its decimals.</summary>
        public void AddDouble(string name, double value, int decimals, bool trimzeros, string tag)
        {
            Set(name, typeof(string), Format.RealToString(value, decimals, trimzeros), tag);
        }

        public void AddDouble(string name, double value, UnitType metric, UnitType metricper, UnitType imperial, UnitType imperialper, int metricdecimals, int imperialdecimals, bool trimzeros, bool showunit)
        {
            AddDouble(name, value, metric, metricper, imperial, imperialper, metricdecimals, imperialdecimals, trimzeros, showunit, null);
        }
    }
}
