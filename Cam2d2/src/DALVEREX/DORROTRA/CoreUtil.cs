using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Small helpers of the host: color names and swatches, names of drawing objects, paths, and
    /// keys sent to the focused window.
    /// </summary>
    public static class CoreUtil
    {
        private static LinkListNode<Entity> lastcycled;

        /// <summary>
        /// Selects among the entities under one pick: with single, one of them, the one after the
        /// entity this picked last when that is among them (so repeated picks at one place go
        /// round the pile), else the first; without single, all of them. When add is false the
        /// others in the list are deselected. Returns the entities it selected.
        /// </summary>
        public static List<LinkListNode<Entity>> CycleSelection(List<LinkListNode<Entity>> ents, bool add, bool single)
        {
            List<LinkListNode<Entity>> picked = new List<LinkListNode<Entity>>();
            if (ents.Count == 0)
                return picked;
            if (single)
                picked.Add(ents[(ents.IndexOf(lastcycled) + 1) % ents.Count]);
            else
                picked.AddRange(ents);
            foreach (LinkListNode<Entity> n in ents)
            {
                if (picked.Contains(n))
                    n.Data.Selected = true;
                else if (!add)
                    n.Data.Selected = false;
            }
            lastcycled = picked[picked.Count - 1];
            return picked;
        }

        /// <summary>The name of a color number: ByBlock (0), ByLayer (256), else the number.</summary>
        public static string ColorName(int index)
        {
            if (index == 0) return LTF.ByBlock;
            if (index == 256) return LTF.ByLayer;
            return index.ToString();
        }

        /// <summary>A 16x16 swatch of the color number, outlined, with its top left corner at x, y.</summary>
        public static void DrawColorBlob(Graphics g, int index, int x, int y)
        {
            using (SolidBrush b = new SolidBrush(ColorUtil.RGBToColor(ColorUtil.DORROTRAIntToRGB(index))))
                g.FillRectangle(b, x, y, 16, 16);
            g.DrawRectangle(Pens.Black, x, y, 16, 16);
        }

        /// <summary>
        /// Trims the name of a layer, line type, block or file; false when it is empty or holds a
        /// character a file name or a drawing table name can't hold.
        /// </summary>
        public static bool ValidateObjectName(ref string name)
        {
            if (name == null) return false;
            name = name.Trim();
            if (name.Length == 0) return false;
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return false;
            return name.IndexOfAny(new char[] { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', '=', '`' }) < 0;
        }

        /// <summary>The folder with a closing backslash.</summary>
        public static string AppendPathSlash(string path)
        {
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/"))
                return path;
            return path + "\\";
        }

        /// <summary>Sends the key (a character code; 13 is Enter) to the focused control.</summary>
        public static void SimulateKeyPress(int key)
        {
            SendKeys.Send(key == 13 ? "{ENTER}" : ((char)key).ToString());
        }

        /// <summary>Brings the window to the front and gives it the focus.</summary>
        public static void ForceForegroundWindow(IntPtr handle)
        {
            Control c = Control.FromHandle(handle);
            Form f = c as Form ?? (c == null ? null : c.FindForm());
            if (f != null)
            {
                if (f.WindowState == FormWindowState.Minimized)
                    f.WindowState = FormWindowState.Normal;
                f.Activate();
            }
        }

        /// <summary>
        /// A sample of a line weight: a line from x1 to x2 at y, as wide as widthmm at the
        /// screen's resolution (at least one pixel).
        /// </summary>
        public static void DrawLWTScaleImage(System.Drawing.Graphics g, System.Drawing.Color color, double widthmm, int x1, int x2, int y)
        {
            float w = (float)Math.Max(1.0, widthmm * g.DpiX / 25.4);
            using (System.Drawing.Pen pen = new System.Drawing.Pen(color, w))
                g.DrawLine(pen, x1, y, x2, y);
        }

        /// <summary>
        /// Copies of the entities, moved by m, each in the block of its original.
        /// </summary>
        public static List<LinkListNode<Entity>> CopyTransform(List<LinkListNode<Entity>> ents, Matrix2d m)
        {
            List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> n in ents)
            {
                Entity e = n.Data.Copy();
                e.Transform(m);
                res.Add(CoreAPI.AddEntity(n.Data.Block, e));
            }
            return res;
        }
    }
}
