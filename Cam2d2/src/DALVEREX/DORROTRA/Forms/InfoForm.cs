/*
 * Builds a read-only text report for a list of entities. The total length and the bounding box
 * come in already computed; only the count for each type is worked out here. The lines are: the
 * total count, one line for each runtime type name in sorted order, the total length, and then the
 * corners and size of the box.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.Forms
{
    /// <summary>
    /// Information on selected entities: how many of each kind, their total length and the box
    /// around them, in the units of the current drawing.
    /// </summary>
    public class InfoForm : Form
    {
        public InfoForm(double totlen, Extents2d box, List<Entity> list)
        {
            Text = LTF.Info;
            // With manual placement the form opens at its Location, which the caller can set
            // before showing it.
            StartPosition = FormStartPosition.Manual;
            Width = 320;
            Drawing drw = CoreAPI.CurrentDrawing;
            TextBox text = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            SortedDictionary<string, int> kinds = new SortedDictionary<string, int>();
            foreach (Entity e in list)
            {
                string name = e.GetType().Name;
                int n;
                // TryGetValue leaves n at 0 for a new name, so the first entity of a type counts
                // 1. Two entities of type A and one of type B give the lines "A: 2" and "B: 1".
                kinds.TryGetValue(name, out n);
                kinds[name] = n + 1;
            }
            List<string> lines = new List<string>();
            lines.Add(list.Count.ToString());
            foreach (KeyValuePair<string, int> k in kinds)
                lines.Add(k.Key + ": " + k.Value.ToString());
            lines.Add(Format.DistToString(drw, totlen, true, true));
            // With no entities, only the count and the length are written.
            if (list.Count > 0)
            {
                lines.Add(Format.PointToString(drw, box.BottomLeft, true));
                lines.Add(Format.PointToString(drw, box.TopRight, true));
                lines.Add(Format.DistToString(drw, box.Width, true, true) + " x " + Format.DistToString(drw, box.Height, true, true));
            }
            text.Lines = lines.ToArray();
            Controls.Add(text);
        }
    }
}
