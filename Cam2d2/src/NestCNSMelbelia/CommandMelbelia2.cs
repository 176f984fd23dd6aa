/*
 * Gathers the parts lying on one picked sheet and nests them again, and also holds a hue stepper
 * for colours. Execute keeps every non-void part whose first original point, moved into drawing
 * space by the part matrix, lies on the sheet. It then calls CommandMelbelia.Apply in renest mode,
 * which erases those parts once a result is confirmed. GetNextColor advances a stored hue and
 * converts it with HSV2RGB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Cam2d2;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Collections.Concurrent;

namespace NestCNSMelbelia
{
    /// <summary>
    /// Renests the parts lying on one chosen sheet: finds them, then hands them to
    /// CommandMelbelia.Apply with renest set.
    /// </summary>
    class CommandMelbelia2 : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.CNS_NestPart;
            unique_id = GuidGenerator.CNS_NestPart;
        }

        public void Execute()
        {
            if (!CoreAPI.SelectionRequired(LTF.SelectNonEmpty))
                return;

            Material2 mat;
            Machine2 mac;
            // Stops when no material and machine are available; Apply fetches them again itself.
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            LinkListNode<Entity> sheet = CamAPI.SelectSheet();

            // Stops unless the picked node holds a sheet.
            if (sheet == null || !(sheet.Data is EntitySheet))
                return;

            List<LinkListNode<Entity>> sheets = new List<LinkListNode<Entity>>();
            sheets.Add(sheet);

            EntitySheet entsheet = (sheet.Data as EntitySheet);

            var curdrw = CoreAPI.CurrentDrawing;

            // partdefs maps a part definition guid to the first node found for it and a summed
            // tool count; todel collects every matching part node.
            Dictionary<Guid, Pair<LinkListNode<Entity>, int>> partdefs = new Dictionary<Guid, Pair<LinkListNode<Entity>, int>>();

            List<LinkListNode<Entity>> todel = new List<LinkListNode<Entity>>();


            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent)
            {
                if (ent.Data is EntityPart)
                {
                    EntityPart part = ent.Data as EntityPart;

                    if (part.Part.Part.VoidPart)
                        return;

                    // Only the start point of the first original segment is tested, after it is
                    // moved into drawing coordinates by the part's matrix.
                    Point2d p = new Point2d(part.Part.Part.Original[0].Start);

                    p.Transform(part.Matrix);

                    // A point inside the sheet or within 0.1 of its boundary counts as on the
                    // sheet.
                    if (entsheet.Geometry.Contains(p) || entsheet.Geometry.Distance(p) < 0.1)
                    {
                        int totparts = part.Tools.Count;

                        // Two parts of one definition with 3 and 2 tools leave one entry with a
                        // count of 5.
                        if (!partdefs.ContainsKey(part.Part.Part.guid))
                            partdefs[part.Part.Part.guid] = new Pair<LinkListNode<Entity>, int>(ent, totparts);
                        else
                            partdefs[part.Part.Part.guid].Second += totparts;

                        todel.Add(ent);
                    }

                }
            });
        
            List<LinkListNode<Entity>> obstacles = new List<LinkListNode<Entity>>();

            // No obstacles are passed; renest true makes Apply erase these parts after a confirmed
            // result.
            CommandMelbelia.Apply(todel, sheets, obstacles, true);
        }

        /// <summary>
        /// Hue in the range 0 to 1, carried between GetNextColor calls.
        /// </summary>
        double ColorH = 0.01;

        private System.Drawing.Color GetNextColor(double s, double v)
        {
            double goldenRatioConjugate = 0.618033988749895;
            // Adding the conjugate and wrapping keeps successive hues far apart: 0.01 becomes
            // about 0.628, then about 0.246.
            ColorH += goldenRatioConjugate;
            ColorH %= 1.0;


            return HSV2RGB(ColorH, s, v);
        }

        /// <summary>
        /// Converts hue, saturation and value, each clamped to 0 to 1, into an RGB Color.
        /// </summary>
        private Color HSV2RGB(double h, double s, double v)
        {
            if (h < 0.0) h = 0.0;

            if (h > 1.0) h = 1.0;

            if (s < 0.0) s = 0.0;

            if (s > 1.0) s = 1.0;

            if (v < 0.0) v = 0.0;

            if (v > 1.0) v = 1.0;


            var r = 0.0;

            var g = 0.0;

            var b = 0.0;

            if (s == 0.0)
            {
                double gray = v;
                b = gray;
                g = gray;
                r = gray;
            }
            else
            {
                h *= 6.0;
                // h is scaled to 0 to 6, sector picks one of six colour bands and fraction is the
                // position inside it. Sector 6 occurs only for h equal to 1.0 and is handled like
                // 0. Example: h 0.25, s 1, v 1 gives sector 1, fraction 0.5, so r 0.5, g 1, b 0.
                int sector = (int)h;
                double fraction = h - (double)sector;
                double chroma = v * s;
                double ramp = chroma * fraction;
                double low = v - chroma;
                switch (sector)
                {
                    case 0:
                    case 6:
                        r = v;
                        g = low + ramp;
                        b = low;
                        break;
                    case 1:
                        r = v - ramp;
                        g = v;
                        b = low;
                        break;
                    case 2:
                        r = low;
                        g = v;
                        b = low + ramp;
                        break;
                    case 3:
                        r = low;
                        g = v - ramp;
                        b = v;
                        break;
                    case 4:
                        r = low + ramp;
                        g = low;
                        b = v;
                        break;
                    default:
                        r = v;
                        g = low;
                        b = v - ramp;
                        break;
                }
            }

            // Scaling by 255.5 and truncating maps 1.0 to 255 and 0.5 to 127.
            return Color.FromArgb((int)(r * 255.5), (int)(g * 255.5), (int)(b * 255.5));
        }
    }
}
