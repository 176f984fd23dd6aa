/*
 * Interactive test commands for 2D geometry. Execute asks for a poly, builds one offset direction
 * line per vertex (a mitred line, or bevel lines when the miter would be too long) and draws them
 * in red. Other helpers split polys into y-monotone pieces and slide a region along a vector by
 * rotating it, shifting the rising pieces and rotating back. The class can also dump font glyph
 * outlines as postfix path commands, draw tangent lines between picked circles, and pad text into
 * columns.
 */
using System;
using System.Collections.Generic;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Cam2d2 {
    /// <summary>Simple Class to test things written in Cam2</summary>
    internal class CommandTest : IUserCommand {

        /// <summary>
        /// Reports the display name, unique id and shortcut key to the host through out and ref
        /// parameters.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
            name = "2d function test";
            unique_id = "bvv2d_function_test";
            shortkey = new ShortCutEx("B+T");
        }


        /// <summary>
        /// Returns null if the user cancels. Every poly from every selected entity is added raw,
        /// and the region is normalized once at the end, so overlaps between different entities are
        /// resolved together.
        /// </summary>
        Region2d GetRegion() {
            InputSelect pick = new InputSelect("Select an object comprising a normalized region", null, InputSelectStyle.Reselect);
            if (pick.Activate() != InputResult.OK)
                return null;

            Region2d res = new Region2d();
            foreach (LinkListNode<Entity> node in pick.SelectedEntites) {
                foreach (Poly2d pl in node.Data.ToRegion())
                    res.AddRaw(pl);
            }

            res.Normalize();
            return res;
        }

        /// <summary> Splits a poly into parts that are monotone in y direction, breaking at every node that is below/above both neighbour nodes </summary>
        private List<Poly2d> MakeYMonotone(Poly2d pl) {
            // Arcs are first split at the top and bottom of their circles, so every edge is
            // monotone in y and breaking at extreme nodes is enough.
            pl = InsertYExtremePointsForArcs(pl);

            int count = pl.NodeCount;
            Poly2d current = new Poly2d();
            List<Poly2d> mono = new List<Poly2d>();

            // For a closed poly the walk starts at the lowest node. That node is an extreme, so a
            // piece begins exactly there and no piece wraps across the starting point.
            int i = 0;
            if (pl.Closed)
                i = FindLowestPoint(pl);

            // change monocity after every this point
            for (int loop = 1; loop <= pl.NodeCount; loop++) {
                Point2d pl_1 = pl.Points[Calc.Mod(i - 1, count)];
                Point2d pl_m = pl.Points[i];
                Point2d pl_p = pl.Points[Calc.Mod(i + 1, count)];

                // A node is an extreme when, by Point2d's ordering, it lies below both neighbours
                // or above both. Example: neighbours at y 0 and 2 around a node at y 5 close the
                // current piece and start a new one at that node.
                if ((pl_m < pl_1 && pl_m < pl_p) ||
                   (pl_m > pl_1 && pl_m > pl_p)) {
                    // Pieces with no edges are discarded, such as the empty piece when the very
                    // first node is an extreme.
                    if (current.EdgeCount >= 1)
                        mono.Add(current);

                    current = new Poly2d();
                }

                // The edge leaving node i is appended, so a node where a break happens becomes the
                // start of the next piece.
                current.Add(pl.Arc(i));
                i = (i + 1) % count;
            }

            if (current.EdgeCount >= 1)
                mono.Add(current);

            return mono;
        }

        /// <summary>Finds index of Pline node that has lowest x,y value</summary>
        int FindLowestPoint(Poly2d pl) {
            int idx = 0;
            Point2d min = pl.Points[idx];

            int count = pl.NodeCount;
            for (int i = 1; i < count; i++) {
                if (pl.Points[i] < min) {
                    idx = i;
                    min = pl.Points[i];
                }
            }

            return idx;
        }

        /// <summary>
        /// The filter delegate only accepts EntityPoly entities, so the cast below always yields a
        /// poly. The method returns null on cancel.
        /// </summary>
        private Poly2d SelectPoly(string prompt) {
            LinkListNode<Entity> node;

            if (CoreAPI.SelectEntity(out node, prompt, null,
              delegate (Entity s) {
                  return s is EntityPoly;
              }) != InputResult.OK)
                return null;

            return (node.Data as EntityPoly).Poly;
        }

        /// <summary> Splits an arc at the top and bottom points of its circle </summary>
        public static List<Arc2d> MakeYMonotone(Arc2d a) {
            List<Arc2d> list = new List<Arc2d>();
            if (a.Linear) {
                list.Add(a);
                return list;
            }

            Point2d c = a.Center;
            double r = a.Radius;

            Point2d p1 = new Point2d(c.x, c.y + r);
            Point2d p2 = new Point2d(c.x, c.y - r);

            var paramlist = new List<double>();

            if (a.IsCirclePointOnArc(p1))
                paramlist.Add(a.Param(p1));
            if (a.IsCirclePointOnArc(p2))
                paramlist.Add(a.Param(p2));

            foreach (Arc2d arc in a.Split(paramlist)) {
                // Pieces shorter than 1e-6 are dropped, which removes slivers when an extreme
                // coincides with an arc end.
                if (arc.Length > (1e-6))
                    list.Add(arc);
            }
            return list;
        }

        /// <summary> Splits all arcs of a poly at the top and bottom points of their circles </summary>
        private Poly2d InsertYExtremePointsForArcs(Poly2d pl) {
            Poly2d rp = new Poly2d();

            foreach (Arc2d arc in pl) {
                // Near-zero edges are skipped entirely so they create no degenerate nodes.
                if (arc.Length < (1e-6))
                    continue;

                List<Arc2d> arcs = MakeYMonotone(arc);

                foreach (Arc2d arc2 in arcs)
                    rp.Add(arc2);
            }

            // The last edge of a closed poly ends at its first node, so that duplicate end node is
            // popped and closure is expressed through Closed instead.
            if (pl.Closed) {
                rp.Pop();
                rp.Closed = true;
            }

            return rp;
        }

        /// <summary> splits a given set of ymono polys into upward and downward monotone polys </summary>
        void SplitUpAndDown(List<Poly2d> ymonos, out List<Poly2d> upmono, out List<Poly2d> downmono) {
            upmono = new List<Poly2d>();
            downmono = new List<Poly2d>();
            foreach (Poly2d p in ymonos) {
                if ((double)p.Start.Y < p.End.Y)
                    upmono.Add(p);
                else
                    downmono.Add(p);
            }
        }

        /// <summary> all nodes are treated as points (they are in general not) but
        /// any bulges that lie on selected point are moved with it </summary>
        Poly2d SlideHorizontal(Poly2d ply, double dist) {
            List<Poly2d> upmono, downmono;
            List<Poly2d> mono = MakeYMonotone(ply);
            SplitUpAndDown(mono, out upmono, out downmono);

            // move x horizontally
            foreach (Poly2d p in upmono)
                foreach (PolyPoint2d pp in p.Points)
                    pp.x += dist;

            // make one closed poly from up and down mono
            Poly2d rp = new Poly2d();

            for (int i = 0; i < Math.Min(upmono.Count, downmono.Count); i++) {
                rp.Add(upmono[i], false);
                rp.Add(downmono[i], false);
            }

            rp.Closed = true;
            return rp;
        }

        /// <summary>
        /// Each poly of the region is slid on its own and added raw, without normalization. Merging
        /// is left to the caller.
        /// </summary>
        Region2d SlideHorizontal(Region2d reg, double dist) {
            Region2d rp = new Region2d();

            foreach (Poly2d poly in reg)
                rp.AddRaw(SlideHorizontal(poly, dist));

            return rp;
        }

        /// <summary>
        /// transforms a normalized region in a way that the in every point x = x + slide.y works
        /// </summary>
        Region2d Compute(Region2d reg, Vector2d slide, bool trim = true) {
            // The region is rotated by minus the slide angle so the slide vector points along +x,
            // slid by its length, optionally unioned to merge overlaps, and rotated back. Example:
            // slide (0,3) has angle π/2, so after rotating back the upward pieces end up 3 units
            // higher.
            Region2d r = new Region2d(reg);

            double ang = slide.Angle;
            r.Rotate(-ang);
            r = SlideHorizontal(r, slide.Length);

            if (trim)
                r = r.Union();

            r.Rotate(ang);
            return r;
        }

        /// <summary>
        /// Formats with up to six decimals, dropping trailing zeros and using the invariant
        /// culture's dot. Examples: 2 gives "2", 1.5 gives "1.5", 0.1234567 gives "0.123457".
        /// </summary>
        public string RTOS(double d) {
            return d.ToString("0.######", CultureInfo.InvariantCulture);
        }

        /// <summary> Converts a font name to plot/post script commands </summary>
        void DumpFont(string ttname, string targetname, double size) {
            CoreAPI.WriteLine("Dumping your font to '" + targetname + "'");
            List<string> lines = new List<string>();

            using (PainterGDIPlus gdi = new PainterGDIPlus(true)) {
                gdi.Font = ttname;
                gdi.GetFontDim(size, out var height, out var ascent, out var descent, out var hasKerning);

                lines.Add("Font    " + targetname);
                lines.Add("" + RTOS(size));
                lines.Add("" + RTOS(height));
                lines.Add("#empty line");
                lines.Add("" + RTOS(ascent));
                lines.Add("" + RTOS(descent));
                lines.Add("#Characters:");

                for (char c = ' '; c <= 255; c++) {
                    // '~' is 126, so DEL and the range 127 to 160 are skipped, together with the
                    // soft hyphen at 173.
                    if ((c > '~' && c < (char)(161)) || c == (char)(173)) //SoftHyphen
                        continue;
                    string str = new string(c, 1);
                    GFXPath gfxp = gdi.GetTextPath(str, 0, 0, size, 0, TextAlign.BaseLeft);

                    List<string> outs = new List<string>();
                    if (c == ' ')
                        outs.Add("SP");
                    else
                        outs.Add(c.ToString() + "G");

                    gdi.GetTextSize(str, size, out var swidth, out var sheight);

                    outs.Add(RTOS(swidth));
                    outs.Add("MT");
                    bool hadArc = false;

                    foreach (var element in gfxp.PathPoints) {
                        if (element is GFXPathArcTo) {
                            hadArc = false;
                            GFXPathArcTo arc = element as GFXPathArcTo;
                            outs.Add(RTOS(arc.X));
                            outs.Add(RTOS(arc.Y));
                            outs.Add(RTOS(arc.Bulge));
                            outs.Add("AT");
                        } else if (element is GFXPathBezierTo) {
                            hadArc = false;
                            GFXPathBezierTo arc = element as GFXPathBezierTo;
                            outs.Add(RTOS(arc.X1));
                            outs.Add(RTOS(arc.Y1));
                            outs.Add(RTOS(arc.X2));
                            outs.Add(RTOS(arc.Y2));

                            outs.Add(RTOS(arc.X));
                            outs.Add(RTOS(arc.Y));

                            outs.Add("BT");
                        } else if (element is GFXPathLineTo) {
                            hadArc = false;
                            outs.Add(RTOS(element.X));
                            outs.Add(RTOS(element.Y));
                            outs.Add("LT");
                        } else if (element is GFXPathCloseSubPath) {
                            hadArc = false;
                        } else {
                            if (hadArc && outs.Count >= 3) {
                                outs.RemoveAt(outs.Count - 1);
                                outs.RemoveAt(outs.Count - 1);
                                outs.RemoveAt(outs.Count - 1);
                                CoreAPI.EchoLine("\r\nNow try that again....");
                            }
                            hadArc = false;
                            outs.Add(RTOS(element.X));
                            outs.Add(RTOS(element.Y));
                            outs.Add("DT");
                        }
                    }
                    lines.Add(string.Join(" ", outs));
                }
            }

            // All collected lines are written as UTF-8 to a file named after targetname with the
            // .ttate extension.
            File.WriteAllLines(@"k:\" + targetname + ".ttate", lines, System.Text.Encoding.UTF8);
        }



        /// <summary>
        /// Adds a circle of radius 2.5 at the origin and a spiral poly. The parameter phi runs from
        /// -1 to 1 in steps of 0.001, with 1.00001 as the bound so the last step survives rounding
        /// drift. The angle sweeps from -π/2 to π/2 while the radius grows linearly from 5 to 20.
        /// Example: phi 0 gives angle 0 and radius 12.5, so the point is (12.5, 0).
        /// </summary>
        private void MakeInvolventPlate() {
            EntityCircle ec = CadAPI.AddCircle(new Circle2d(0, 0, 2.5), CadColor.Foreground).Data as EntityCircle;

            Poly2d pl = new Poly2d();

            for (double phi = -1; phi <= 1.00001; phi += 0.001) {
                double u = phi * Math.PI / 2;
                double r = 5 + (phi + 1) * 0.5 * 15;

                pl.Add(Math.Cos(u) * r, Math.Sin(u) * r);
            }

            EntityPoly ep = CadAPI.AddPoly(pl, CadColor.Foreground).Data as EntityPoly;
        }

        public void Execute() {
            Vector3d p1 = new Vector3d(0, 76.610997, 434.482552);
            Vector3d v1 = new Vector3d(-146.037799, 0, 86.062784);
            p1.Normalize();
            v1.Normalize();

            // The miter limit caps the miter length as a multiple of signedDistance.
            double signedDistance = 10.0;
            double miterLimit = 100.0;

            Poly2d pl = GetPoly("Select Poly");
            if (pl == null)
                return;

            List<Line2d> ofDirs = new List<Line2d>();
            // For a closed poly the walk starts with the last edge as predecessor, so the first
            // vertex gets a join. For an open poly a null predecessor yields a plain perpendicular
            // at the start point.
            Arc2d lastArc = pl.Closed ? pl.Arc(pl.EdgeCount - 1) : null;

            foreach (Arc2d nextArc in pl) {
                GetOffsetDir(lastArc, nextArc, ofDirs, signedDistance, miterLimit);
                lastArc = nextArc;
            }

            // For an open poly, passing null as the next edge gives a plain perpendicular at the
            // end of the final edge.
            if (pl.Closed)
                GetOffsetDir(lastArc, pl.Arc(0), ofDirs, signedDistance, miterLimit);
            else
                GetOffsetDir(lastArc, null, ofDirs, signedDistance, miterLimit);

            for (int i = 0; i < ofDirs.Count; i++)
                CadAPI.AddLine(ofDirs[i], CadColor.Red);
        }

        /// <summary>
        /// Appends one or two lines per vertex. A missing neighbour gives a perpendicular of length
        /// signedDistance, turned a quarter turn clockwise from the tangent. Otherwise a miter is
        /// tried, and the method falls back to two bevel perpendiculars when the miter exceeds the
        /// limit.
        /// </summary>
        private void GetOffsetDir(Arc2d lastArc, Arc2d nextArc, List<Line2d> ofDirs, double signedDistance, double miterLimit) {
            if (lastArc == null) {
                Vector2d v1 = Vector2d.CreateFromAngleAndLength(nextArc.StartTangent - Math.PI / 2, signedDistance);
                ofDirs.Add(new Line2d(nextArc.Start, nextArc.Start + v1));
            } else if (nextArc == null) {
                Vector2d v2 = Vector2d.CreateFromAngleAndLength(lastArc.EndTangent - Math.PI / 2, signedDistance);
                ofDirs.Add(new Line2d(lastArc.End, lastArc.End + v2));
            } else {
                Line2d res;
                if (this.ComputeMiterVector(lastArc, nextArc, signedDistance, miterLimit, out res))
                    ofDirs.Add(res);
                else {
                    Line2d res2;
                    this.ComputeBevelVectors(lastArc, nextArc, signedDistance, out res, out res2);
                    if (res != null)
                        ofDirs.Add(res);
                    if (res2 != null)
                        ofDirs.Add(res2);
                }
            }
        }

        /// <summary> Compute miter offset line </summary>
        /// <remarks> Pattern works with lines AND arcs (to set tangents, use line in first place) </remarks>
        private bool ComputeMiterVector(Arc2d lastArc, Arc2d nextArc, double signedDistance, double miterLimit, out Line2d res) {
            res = null;

            // This is the angle between the incoming direction and the reversed outgoing
            // direction, which is the corner's opening angle. A straight continuation gives π, and
            // a right-angle corner gives π/2.
            double angle = Math.Abs(Vector2d.CreateFromAngle(lastArc.EndTangent).DifferentialAngle(Vector2d.CreateFromAngle(nextArc.StartTangent + Math.PI)));

            // Example: with signedDistance 10, a straight continuation gives 10, and a right angle
            // gives 10/sin(45°) ≈ 14.14. The value grows without bound as the corner closes.
            double dist = signedDistance / Math.Sin(angle * 0.5);

            // With a limit of 100, the ratio 1/sin(angle/2) passes only for corners opening at
            // least about 1.15°. A full reversal gives angle 0 and an infinite distance, so it
            // never reaches the bisector sum below, where the two normals would cancel.
            if (Math.Abs(dist / signedDistance) <= miterLimit) {
                Vector2d p = Vector2d.CreateFromAngle(lastArc.EndTangent - Math.PI / 2);
                Vector2d p2 = Vector2d.CreateFromAngle(nextArc.StartTangent - Math.PI / 2);
                // The sum of the two unit normals points along the bisector of the corner, and its
                // length is then set to the miter distance.
                Vector2d v3 = p + p2;
                v3.Length = dist;

                // The line is anchored at the shared vertex, the start of the next edge.
                res = new Line2d(nextArc.Start, nextArc.Start + v3);

            }

            return (res != null);
        }

        /// <summary>
        /// Computes the bevel offset lines between lastArc and nextArc
        /// </summary>
        private bool ComputeBevelVectors(Arc2d lastArc, Arc2d nextArc, double signedDistance, out Line2d res1, out Line2d res2) {
            res1 = res2 = null;

            if (nextArc != null) {
                Vector2d v1 = Vector2d.CreateFromAngleAndLength(nextArc.StartTangent - Math.PI / 2, signedDistance);
                res1 = new Line2d(nextArc.Start, nextArc.Start + v1);
            }

            if (lastArc != null) {
                Vector2d v2 = Vector2d.CreateFromAngleAndLength(lastArc.EndTangent - Math.PI / 2, signedDistance);
                res2 = new Line2d(lastArc.End, lastArc.End + v2);
            }

            return ((res1 != null) || (res2 != null));
        }

        private Poly2d GetPoly(string prompt) {
            LinkListNode<Entity> node;

            if (CoreAPI.SelectEntity(out node, prompt, null,
              delegate (Entity e) {
                  return e is EntityPoly;
              }) != InputResult.OK)
                return null;

            return (node.Data as EntityPoly).Poly;
        }

        /// <summary>
        /// Pads with spaces up to newlen. If the string is already that long, one space is still
        /// appended so a separator always follows. Examples: "ab" with 5 gives "ab   ", and
        /// "abcdef" with 5 gives "abcdef ".
        /// </summary>
        void GrowString(ref string outs, int newlen) {
            bool done = false;
            while (outs.Length < newlen) {
                outs += " ";
                done = true;
            }
            if (!done) {
                outs += " ";
            }
        }

        /// <summary> enter point -> touch circle to get tangent line from first point to circle </summary>
        Point2d TangentLine(InputPoint lastinp) {
            CoreAPI.EchoLine("Select tangent circular, poly, arc...........");

            InputPoint ip = new InputPoint(null, GetPointFlags.TanCircular);

            Point2d snp = null;
            ip.PaintTempGraphicsDelegate = delegate (XORDrawer s) {
                Point2d pt = s.TrackingPoint;
                Painter p = s.GetPainter();

                if (lastinp.SnappedObject.ResolveSnap(ObjectSnapType.Tangent, lastinp.SelectedPoint, pt, ref snp))
                    p.DrawLineT(pt.x, pt.y, snp.x, snp.y);
            };

            if (ip.Activate() != InputResult.OK)
                return null;

            // best approach is that both points have pending tangent and not track first geometry
            //  in order to test if both pending are circles it is that easy at the moment

            if (ip.SnappedType == ObjectSnapType.PendingTangent) {
                // When both picks are pending tangents, both geometries must be circles for common
                // tangents to be computed.
                Circle2d c1 = lastinp.PendingTangentGeometry as Circle2d;
                Circle2d c2 = ip.PendingTangentGeometry as Circle2d;

                if (c1 == null || c2 == null)
                    return null;

                Line2d[] tangents = c1.CommonTangents(c2);
                if (tangents == null)
                    return null;

                Line2d l = new Line2d(c1.Center, c2.Center);
                var prior = l.Side(lastinp.SelectedPoint);
                var sel = l.Side(ip.SelectedPoint);

                int i_tj = -1;
                double mind = double.MaxValue;

                // The tangent chosen is the one whose infinite line passes closest to both picked
                // points combined.
                for (int i = 0; i < tangents.Length; i++) {
                    double d1 = tangents[i].DistanceInfinite(lastinp.SelectedPoint);
                    double d2 = tangents[i].DistanceInfinite(ip.SelectedPoint);

                    double dd = d1 + d2;

                    // The i_tj < 0 test makes sure the first candidate is always taken as the
                    // starting best.
                    if (i_tj < 0 || dd < mind) {
                        mind = dd;
                        i_tj = i;
                    }
                }

                if (i_tj >= 0) {
                    CadAPI.AddLine(tangents[i_tj], CadColor.CurrentColor);
                    return tangents[i_tj].End;
                }
            } else if (lastinp.SnappedObject.ResolveSnap(ObjectSnapType.Tangent, lastinp.SelectedPoint, ip.SelectedPoint, ref snp)) {
                // Otherwise the tangent point on the first circle is chosen from the side on which
                // the first pick lies, relative to the line from the second pick to the circle's
                // centre. The line runs from that point to the second pick.
                Circle2d circ = lastinp.PendingTangentGeometry as Circle2d;
                Point2d tan = null;
                if (circ != null) {
                    tan = circ.TangentPoint(ip.SelectedPoint, lastinp.SelectedPoint.Side(ip.SelectedPoint, circ.Center));
                }

                if (tan != null) {
                    Line2d line = new Line2d(tan, ip.SelectedPoint);
                    CadAPI.AddLine(line, CadColor.CurrentColor);
                    return line.End;
                }
            }
            return null;
        }

        /// <summary>
        /// Lays the pieces out in 15-character columns by padding to cumulative multiples of 15,
        /// then ends the row with a newline. A piece longer than its column gets no padding, so the
        /// next piece starts right after it. Example: "ab", "cdef" gives "ab" plus 13 spaces, then
        /// "cdef" plus 11 spaces.
        /// </summary>
        string MakeString(params string[] s) {
            System.Text.StringBuilder rb = new System.Text.StringBuilder();
            int cx = 0;
            int tabw = 15;
            foreach (string ln in s) {
                rb.AppendFormat(ln);
                cx += tabw;
                while (rb.Length < cx)
                    rb.Append(' ');
            }
            rb.Append("\n");
            return rb.ToString();
        }
    }
}
