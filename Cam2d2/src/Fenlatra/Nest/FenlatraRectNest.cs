 /*
  * Packs rectangular parts onto a sheet with a randomized bottom-left heuristic, then reports
  * where each part landed. NestSheet copies the parts into a canonical sheet frame given by
  * SWRectSheet.SheetTransform. It then repeatedly places them through ActionNestSheet, which keeps
  * a list of free rectangles ("actions"): FindBestCorner picks a spot and SplitActions carves out
  * what the part occupies. Orders are sorted by a penalty and then mutated by random swaps until a
  * time limit runs out, and each order that CompareNest judges better is stored by UpdateBest. The
  * results go back into world coordinates through SheetTransformInv, and PlotSheet,
  * CreateResultLisp or CreateResult export them.
  */
 using System;
 using System.Collections.Generic;
 using System.Globalization;
 using System.Text;
 using DALVEREX.Genamo;
 using System.Xml;
 using System.Drawing;
 using System.Diagnostics; //Stopwatch
using AForge.Imaging;
using System.IO;
using System.Windows.Media.Media3D;
using DALVEREX.DORROTRA.CAD;
using static Fenlatra.Nest.SWRectSheet;

namespace Fenlatra.Nest
{
    /// <summary>
    /// One sheet and its nesting result: the usable extents in the canonical frame, the forward and
    /// inverse frame transforms, and the placed parts in world coordinates together with their
    /// total area, used height and count.
    /// </summary>
    internal class SWRectSheet : IComparable
    {
        /// <summary>
        /// Usable area, already offset and transformed into the canonical frame by the constructor.
        /// </summary>
        public Extents2d sheet;
        public Matrix2d SheetTransform;
        public Matrix2d SheetTransformInv;
        /// <summary>
        /// Sum of the areas of placed parts, written by UpdateBest.
        /// </summary>
        public double NestedArea;
        /// <summary>
        /// Height used above the sheet bottom in the canonical frame, i.e. top of highest part
        /// minus sheet.Bottom.
        /// </summary>
        public double Nestedlength;
        public int Count;
        public List<SWRect> parts = new List<SWRect>();

        /// <summary>
        /// p1 and p2 are opposite corners; their relative position picks the start corner when
        /// corner is StartCorner.Any.
        /// </summary>
        public SWRectSheet(Point2d p1, Point2d p2, double partdist, StartCorner corner, NestDirection dir)
        {
            sheet = new Extents2d(p1, p2);
            // The transform must be computed from the untransformed extents, because
            // CalcSheetTransform reads Width and Height before the sheet is moved.
            CalcSheetTransform(p1, p2, corner, dir);

            // Offsets by half the part distance, the same amount NestLisp offsets each part, so
            // the gaps between parts and to the edge stay consistent.
            sheet.Offset(partdist * 0.5);
            sheet.Transform(SheetTransform);
        }

        /// <summary>
        /// Copies the extents, matrices and every part through their copy constructors rather than
        /// sharing the source's objects.
        /// </summary>
        public SWRectSheet(SWRectSheet s)
        {
            sheet = new Extents2d(s.sheet);
            NestedArea = s.NestedArea;
            Nestedlength = s.Nestedlength;
            Count = s.Count;
            SheetTransform = new Matrix2d(s.SheetTransform);
            SheetTransformInv = new Matrix2d(s.SheetTransformInv);
            foreach (SWRect r in s.parts)
            {
                parts.Add(new SWRect(r));
            }
        }

        /// <summary>
        /// Chooses the start corner and the fill direction, then stores the matching transform and
        /// its inverse.
        /// </summary>
        private void CalcSheetTransform(Point2d p1, Point2d p2, StartCorner corner, NestDirection dir)
        {
            double w = sheet.Width;
            double h = sheet.Height;
            StartCorner sc = StartCorner.BottomLeft;
            // Default direction: Horizontal when the sheet is at least as tall as it is wide,
            // otherwise Vertical; e.g. 1000 wide by 2000 high gives Horizontal.
            NestDirection nd = h >= w ? NestDirection.Horizontal : NestDirection.Vertical;

            // The direction from p1 to p2 gives the corner: p2 up and right of p1 means
            // BottomLeft, up and left means BottomRight, down and left means TopRight, and any
            // other case means TopLeft.
            if (p2.x >= p1.x && p2.y >= p1.y)
            {
                sc = StartCorner.BottomLeft;
            }
            else if (p2.x <= p1.x && p2.y >= p1.y)
            {
                sc = StartCorner.BottomRight;
            }
            else if (p2.x <= p1.x && p2.y <= p1.y)
            {
                sc = StartCorner.TopRight;
            }
            else
            {
                sc = StartCorner.TopLeft;
            }

            // Explicit arguments override the derived values, so only Any and Auto leave the
            // geometric choice in place.
            if (corner != StartCorner.Any)
            {
                sc = corner;
            }

            if (dir != NestDirection.Auto)
            {
                nd = dir;
            }

            SheetTransform = GetSheetTransform(sc, nd);
            SheetTransformInv = SheetTransform.Inverse;
        }

        /// <summary>
        /// Maps a corner and direction to rotations and mirrors that bring that corner to the
        /// canonical start; BottomLeft with Horizontal matches no branch and returns the freshly
        /// constructed matrix.
        /// </summary>
        private Matrix2d GetSheetTransform(StartCorner Corner, NestDirection Dir)
        {
            Matrix2d i = new Matrix2d();
            if (Corner == StartCorner.BottomLeft && Dir == NestDirection.Vertical)
            {
                i = Matrix2d.CreateRotation(Math.PI * 0.5) * Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.BottomRight && Dir == NestDirection.Horizontal)
            {
                i = Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.BottomRight && Dir == NestDirection.Vertical)
            {
                i = Matrix2d.CreateRotation(-(Math.PI * 0.5));
            }
            else if (Corner == StartCorner.TopRight && Dir == NestDirection.Horizontal)
            {
                i = Matrix2d.CreateRotation(Math.PI);
            }
            else if (Corner == StartCorner.TopRight && Dir == NestDirection.Vertical)
            {
                i = Matrix2d.CreateRotation(-(Math.PI * 0.5)) * Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.TopLeft && Dir == NestDirection.Horizontal)
            {
                i = Matrix2d.CreateScaling(1, -1);
            }
            else if (Corner == StartCorner.TopLeft && Dir == NestDirection.Vertical)
            {
                i = Matrix2d.CreateRotation(Math.PI * 0.5);
            }
            return i;
        }

        /// <summary>
        /// Placed area as a fraction of the whole usable sheet area.
        /// </summary>
        public double SheetUtil
        {
            get { return NestedArea / sheet.Area; }
        }

        /// <summary>
        /// Placed area as a fraction of the strip from the bottom up to Nestedlength across the
        /// full sheet width.
        /// </summary>
        public double BoxUtil
        {
            get { return NestedArea / (Nestedlength * sheet.Width); }
        }

        /// <summary>
        /// Orders sheets by SheetUtil; an exact tie is broken by the fraction of sheet height used,
        /// so a lower-used sheet sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            SWRectSheet r = obj as SWRectSheet;
            double u1 = SheetUtil;
            double u2 = r.SheetUtil;
            if (u1 < u2)
            {
                return -1;
            }
            else if (u1 == u2)
            {
                u1 = Nestedlength / sheet.Height;
                u2 = r.Nestedlength / r.sheet.Height;
                return u1.CompareTo(u2);
            }
            return 1;
        }

        /// <summary>
        /// Empties the sheet's result but keeps the extents and transforms, so the sheet can be
        /// nested again.
        /// </summary>
        public void Clear()
        {
            parts.Clear();
            NestedArea = 0;
            Nestedlength = 0;
            Count = 0;
        }

        /// <summary>
        /// Draws each placed part's outline as a polyline in color col, using the same placement
        /// math as CreateResultLisp and CreateResult.
        /// </summary>
        public void PlotSheet(int col)
        {
            foreach (SWRect r in parts)
            {
                // bb is moved into the canonical frame so that its left and bottom can be
                // subtracted from the nested position pos.
                Extents2d e = new Extents2d(r.bb);
                e.Transform(SheetTransform);
                Matrix2d t;
                // For a rotated part the 90 degree turn is taken about the box's bottom-left,
                // which swings the box left by its height; adding e.Height to the translation
                // moves its left edge back onto pos.x.
                if (r.Rotated)
                {
                    t = SheetTransform * Matrix2d.CreateRotation(Math.PI * 0.5, e.BottomLeft) * Matrix2d.CreateTranslation(r.pos.x - e.Left + e.Height, r.pos.y - e.Bottom) * SheetTransformInv;
                }
                else
                {
                    t = SheetTransform * Matrix2d.CreateTranslation(r.pos.x - e.Left, r.pos.y - e.Bottom) * SheetTransformInv;
                }

                // The part's own rotation in degrees (rot) is applied before the placement
                // transform.
                if (r.rot != 0)
                {
                    t = Matrix2d.CreateRotation(r.rot * FenlatraRectNest.DegToRad) * t;
                }
                // Transforming the origin and the point (1,0) gives the placed origin p and, from
                // the direction between them, the net rotation angle a in radians.
                Point2d p = new Point2d(0, 0);
                Point2d p2 = new Point2d(1, 0);
                p.Transform(t);
                p2.Transform(t);
                double a = p.Angle(p2);

                List<Point2d> pts = new List<Point2d>();
                // The stored outline points are rotated by a and moved by p, so they must be given
                // relative to the part's own origin.
                foreach (Point2d p1 in r.pts)
                {
                    Point2d p3 = new Point2d(p1);
                    p3.Rotate(a);
                    p3.x += p.x;
                    p3.y += p.y;
                    pts.Add(p3);
                }
                DALVEREX.Genamo.Poly2d poly = new DALVEREX.Genamo.Poly2d();
                for (int i = 0; i < pts.Count; i++)
                {
                    poly.Add(pts[i].x, pts[i].y);
                }
                CadAPI.AddPoly(poly, col);
            }
        }

        /// <summary>
        /// Returns one entry per placed part: name, x, y and angle in radians, in world
        /// coordinates.
        /// </summary>
        public List<List<object>> CreateResultLisp()
        {
            List<List<object>> lstres = new List<List<object>>();

            foreach (SWRect r in parts)
            {
                Extents2d e = new Extents2d(r.bb);
                e.Transform(SheetTransform);
                Matrix2d t;
                if (r.Rotated)
                {
                    t = SheetTransform * Matrix2d.CreateRotation(Math.PI * 0.5, e.BottomLeft) * Matrix2d.CreateTranslation(r.pos.x - e.Left + e.Height, r.pos.y - e.Bottom) * SheetTransformInv;
                }
                else
                {
                    t = SheetTransform * Matrix2d.CreateTranslation(r.pos.x - e.Left, r.pos.y - e.Bottom) * SheetTransformInv;
                }

                if (r.rot != 0)
                {
                    t = Matrix2d.CreateRotation(r.rot * FenlatraRectNest.DegToRad) * t;
                }
                Point2d p = new Point2d(0, 0);
                Point2d p2 = new Point2d(1, 0);
                p.Transform(t);
                p2.Transform(t);
                double a = p.Angle(p2);
                // Order of items matches what NestLisp returns per sheet: name, x, y, angle.
                List<object> res1 = new List<object>();
                res1.Add(r.name);
                res1.Add(p.x);
                res1.Add(p.y);
                res1.Add(a);

                lstres.Add(res1);
            }

            return lstres;
        }

        /// <summary>
        /// Writes one line per placed part to fname as name;x;y;angle, with invariant-culture
        /// numbers and the angle in degrees rounded to at most two decimals (e.g. 90.004 becomes
        /// "90"), and draws each outline as red lines.
        /// </summary>
        public void CreateResult(string fname)
        {
            StringBuilder sb = new StringBuilder();
            foreach (SWRect r in parts)
            {
                Extents2d e = new Extents2d(r.bb);
                e.Transform(SheetTransform);
                Matrix2d t;
                if (r.Rotated)
                {
                    t = SheetTransform * Matrix2d.CreateRotation(Math.PI * 0.5, e.BottomLeft) * Matrix2d.CreateTranslation(r.pos.x - e.Left + e.Height, r.pos.y - e.Bottom) * SheetTransformInv;
                }
                else
                {
                    t = SheetTransform * Matrix2d.CreateTranslation(r.pos.x - e.Left, r.pos.y - e.Bottom) * SheetTransformInv;
                }

                if (r.rot != 0)
                {
                    t = Matrix2d.CreateRotation(r.rot * FenlatraRectNest.DegToRad) * t;
                }
                Point2d p = new Point2d(0, 0);
                Point2d p2 = new Point2d(1, 0);
                p.Transform(t);
                p2.Transform(t);
                double a = p.Angle(p2);
                double ang = a * FenlatraRectNest.RadToDeg;
                sb.AppendLine(r.name + ";" + p.x.ToString(CultureInfo.InvariantCulture) + ";" + p.y.ToString(CultureInfo.InvariantCulture) + ";" + ang.ToString("0.##", CultureInfo.InvariantCulture));
                List<Point2d> pts = new List<Point2d>();
                foreach (Point2d p1 in r.pts)
                {
                    Point2d p3 = new Point2d(p1);
                    p3.Rotate(a);
                    p3.x += p.x;
                    p3.y += p.y;
                    pts.Add(p3);
                }
                // Draws segments between consecutive points only, so the outline is closed only if
                // its last point repeats the first, as the outlines built in NestLisp do.
                for (int i = 1; i < pts.Count; i++)
                {
                    DALVEREX.DORROTRA.CAD.CadAPI.AddLine(new DALVEREX.Genamo.Line2d(pts[i - 1].x, pts[i - 1].y, pts[i].x, pts[i].y), DALVEREX.DORROTRA.CadColor.Red);
                }
            }
            // The whole text is written at once, replacing any existing file.
            File.WriteAllText(fname, sb.ToString());
        }
    }

    /// <summary>
    /// Plain record of a part's box, quantity, name, rotation flag and area; ToString shows the
    /// name.
    /// </summary>
    class R11Rect
    {
        public Extents2d bb;
        public int qty;        
        public string name;
        public bool rotate;
        public double area;

        public override string ToString()
        {
            return name;
        }

    }

    /// <summary>
    /// Nesting engine; an instance holds the random source shared by FindBestCorner and Mutate.
    /// </summary>
    public class FenlatraRectNest
    {
        /// <summary>
        /// Conversion factors between degrees and radians used by the sheet export methods.
        /// </summary>
        public static double DegToRad = Math.PI / 180.0;
        public static double RadToDeg = 180.0 / Math.PI;

        /// <summary>
        /// Tolerance comparison of two doubles: true when they differ by at most tol.
        /// </summary>
        private static bool Equals(double v1, double v2, double tol)
        {
            return Math.Abs(v1 - v2) <= tol;
        }

        /// <summary>
        /// Runs a nest from an XML description on disk and plots and exports the result; returns
        /// quietly when the file is absent.
        /// </summary>
        public static void Test()
        {
            string xmlPath = @"c:\jdoe\repos\test.xml";
            if (!File.Exists(xmlPath))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while
            // loading.
            doc.XmlResolver = null;
            doc.Load(xmlPath);
            double dist = double.Parse(doc.SelectSingleNode(@"/entry/dist").InnerText);
            double w = double.Parse(doc.SelectSingleNode(@"/entry/w").InnerText);
            double h = double.Parse(doc.SelectSingleNode(@"/entry/h").InnerText);
            double b = double.Parse(doc.SelectSingleNode(@"/entry/b").InnerText);
            int ng = int.Parse(doc.SelectSingleNode(@"/entry/ng").InnerText);
            int time_lim = 100;
            Extents2d sheet = new Extents2d(0, 0, w, h);
            // The sheet is offset by -b, the border, before nesting.
            sheet.Offset(-b);
            // The start corner is fixed to BottomLeft while the fill direction follows the sheet's
            // shape.
            SWRectSheet ss = new SWRectSheet(sheet.BottomLeft, sheet.TopRight, dist, StartCorner.BottomLeft, NestDirection.Auto);

            List<SWRect> rects = new List<SWRect>();

            foreach (XmlNode child in doc.SelectSingleNode(@"/entry/parts").ChildNodes)
            {
                string name = child.SelectSingleNode(@"name").InnerText;
                double X = double.Parse(child.SelectSingleNode(@"dist").InnerText);
                int qty = int.Parse(child.SelectSingleNode(@"qty").InnerText);
                int rot = int.Parse(child.SelectSingleNode(@"rot").InnerText);
                int rot90 = int.Parse(child.SelectSingleNode(@"rot90").InnerText);
                var rects2 = child.SelectSingleNode(@"rect");

                Extents2d r = new Extents2d();
                List<Point2d> pts = new List<Point2d>();
                // Each child of rect holds one "x,y" point; pts keeps it unrotated as the outline,
                // while the extents use it rotated by rot degrees.
                foreach (XmlNode child2 in rects2.ChildNodes)
                {
                    var res = child2.InnerText;
                    var s = res.Split(',');
                    var x = double.Parse(s[0]);
                    var y = double.Parse(s[1]);
                    Point2d p = new Point2d(x, y);
                    pts.Add(new Point2d(p));
                    p.Rotate(rot * FenlatraRectNest.DegToRad);
                    r.Append(p);
                }

                // The box is offset by the part's own distance plus half the border value.
                r.Offset(X + b * 0.5);
                for (int i = 0; i < qty; i++)
                {
                    // rot90 equal to 1 enables 90 degree rotation during nesting; every copy
                    // receives the same box, name and outline.
                    rects.Add(new SWRect(r, rot90 == 1, name, rot, pts));
                }
            }

            FenlatraRectNest engine = new FenlatraRectNest();
            // Time limit 100 ms, no early stop, no right magnet, sorting on.
            engine.NestSheet(ss, rects, time_lim, false, false, true);
            ss.PlotSheet(DALVEREX.DORROTRA.CadColor.Yellow);
            ss.CreateResult(@"c:\jdoe\repos\nest_res.csv");
        }


        /// <summary>
        /// Shared by corner choice and mutation, so two runs of the same input can give different
        /// nests.
        /// </summary>
        private Random rnd = new Random();

        /// <summary>
        /// Nests parts onto as many identical w by h sheets as needed and returns, per sheet, the
        /// list built by CreateResultLisp.
        /// </summary>
        public List<List<List<object>>> NestLisp(double w, double h, double border, double partdist, List<List<object>> parts)
        {
            Extents2d sheet = new Extents2d(0, 0, w, h);
            sheet.Offset(-border);

            List<SWRect> rects = new List<SWRect>();

            foreach (var r in parts)
            {
                // Each entry must hold exactly a string, double, double, int and bool in this
                // order; the direct casts unbox, so a width boxed as int throws
                // InvalidCastException.
                string name = (string)r[0];
                double width = (double)r[1];
                double height = (double)r[2];
                int qty = (int)r[3];
                bool rotate = (bool)r[4];

                // The outline is a closed rectangle with the first corner repeated, taken before
                // the box is offset by half the part distance.
                Extents2d r2 = new Extents2d(0, 0, width, height);
                List<Point2d> pts = new List<Point2d>();
                pts.Add(r2.BottomLeft);
                pts.Add(r2.BottomRight);
                pts.Add(r2.TopRight);
                pts.Add(r2.TopLeft);
                pts.Add(r2.BottomLeft);
                r2.Offset(partdist * 0.5);
                SWRect swr = new SWRect(r2, rotate, name, 0, pts);

                for (int i = 0; i < qty; i++)
                {
                    // The same SWRect object is added qty times; NestSheet works on copies, so the
                    // shared reference is not altered by nesting.
                    rects.Add(swr);
                }
            }

            FenlatraRectNest engine = new FenlatraRectNest();
            List<List<List<object>>> lstNested = new List<List<List<object>>>();
            // Each pass fills a new sheet; UpdateBest replaces rects with the parts that did not
            // fit, so the list shrinks until empty.
            while (rects.Count > 0)
            {
                int curcount = rects.Count;
                SWRectSheet ss = new SWRectSheet(sheet.BottomLeft, sheet.TopRight, partdist, StartCorner.BottomLeft, NestDirection.Auto);
                engine.NestSheet(ss, rects, 100, false, false, true);
                lstNested.Add(ss.CreateResultLisp());
                // When a pass found no improving nest, rects is unchanged and looping again would
                // repeat the same failure; that sheet's result is still added before stopping.
                if (rects.Count == curcount)
                {
                    break;
                }
                
            }
            return lstNested;
        }
        
        /// <summary>
        /// Improves the nest of sheet by trying many part orders until lim milliseconds pass;
        /// returns true if any order was stored as the new best. On success sheet.parts holds the
        /// placed parts and parts holds those left over, both in world coordinates.
        /// </summary>
        private bool NestSheet(SWRectSheet sheet, List<SWRect> parts, double lim, bool haltonimprove, bool right_magnet = false, bool sort = true)
        {
            // The right_magnet argument is overridden, so right-edge contact is never seeded.
            right_magnet = false;
            #region Init
            List<SWRect> rects = new List<SWRect>();
            if (sheet.parts != null)
            {
                foreach (SWRect r in sheet.parts)
                {
                    rects.Add(new SWRect(r));
                }
            }
            if (parts != null)
            {
                foreach (SWRect r in parts)
                {
                    rects.Add(new SWRect(r));
                }
            }

            double totalarea = 0;
            foreach (SWRect r in rects)
            {
                // Parts already on the sheet are nested again along with the new ones, all in the
                // canonical frame.
                r.Transform(sheet.SheetTransform);
                totalarea += r.area;
            }

            int totcount = rects.Count;
            // Ideal top if the total area filled the full width with no waste; e.g. bottom 0,
            // width 1000, total area 500000 gives 500. It bounds the left edge seed and marks
            // parts that rise above it.
            double bestnestedlength = sheet.sheet.Bottom + totalarea / sheet.sheet.Width;
            int count = sheet.Count;
            // The starting score is box utilization if the sheet already holds every part,
            // otherwise sheet utilization, the same split that UpdateBest and CompareNest use.
            double util = (count >= totcount) ? sheet.NestedArea / (sheet.sheet.Width * sheet.Nestedlength) : sheet.NestedArea / sheet.sheet.Area;
            double bestarea = 0;
            double bestlength = 0;
            List<SWRect> bestrects = new List<SWRect>();
            bestrects.AddRange(rects);
            Stopwatch s = new Stopwatch();
            s.Start();
            bool improvement = false;
            int improvements = 0;
            int ctr = 0;
            while (true)
            {
                ctr++;
                if (sort)
                {
                    // Orders by penalty descending, then area descending, then longer side
                    // descending, so parts that failed or overshot often are tried first on later
                    // passes.
                    rects.Sort((SWRect a, SWRect b) =>
                    {
                        if (object.Equals(a.Pen, b.Pen))
                        {
                            if (object.Equals(a.area, b.area))
                            {
                                return Math.Max(b.Width, b.Height).CompareTo(Math.Max(a.Width, a.Height));
                            }
                            return b.area.CompareTo(a.area);
                        }
                        return b.Pen.CompareTo(a.Pen);
                    });
                }
                #endregion

                #region Nest
                // Deterministic-order pass; the result is still random because FindBestCorner
                // sometimes drops one orientation.
                double curnestedlength = ActionNestSheet(rects, sheet.sheet, bestnestedlength, right_magnet);

                #region Results
                double curnestedarea = 0;
                int curcount = 0;
                Extents2d ad = new Extents2d();
                foreach (SWRect p in rects)
                {
                    if (p.placed)
                    {
                        curnestedarea += p.area;
                        ad.Append(p.Extents);
                        curcount++;
                    }
                    // Penalizes parts that were not placed or that end above the ideal top, by
                    // their share of the total area; e.g. area 2000 out of 100000 adds 0.02.
                    if (!p.placed || p.pos.y + p.Height > bestnestedlength)
                    {
                        p.Pen += p.area / totalarea;
                    }
                }
                double curutil = curnestedarea / (sheet.sheet.Width * (curnestedlength - sheet.sheet.Bottom));
                double curu = curnestedarea / sheet.sheet.Area;
                // The score used in the comparison is placed area over the area of the placed
                // parts' combined bounding box.
                curutil = curnestedarea / ad.Area;
                #endregion
                #endregion

                // Stores the result when it beats the best so far; see CompareNest for the rule.
                if (CompareNest(totcount, count, util, curcount, curutil, curu))
                {
                    improvement = true;
                    improvements++;
                    UpdateBest(sheet, parts, rects, totcount, ref count, ref util, ref bestarea, ref bestlength, bestrects, curnestedlength, curnestedarea, curcount, curutil, curu, improvements);
                    if (haltonimprove)
                    {
                        break;
                    }
                }

                // lim is in milliseconds; zero allows a single pass, and a negative value never
                // ends the loop here.
                if ((lim > 0.0 && s.ElapsedMilliseconds > lim) || lim == 0.0)
                {
                    break;
                }

                #region Mutate
                //Mutate rectangles
                List<SWRect> tonest = new List<SWRect>(); //The mutation
                // The mutation works on the same SWRect objects as rects and bestrects, so nesting
                // it overwrites their placement state.
                tonest.AddRange(bestrects);

                // Only the order is mutated; nesting the new order below decides the positions.
                Mutate(tonest, rnd);

                #region Nest
                curnestedlength = ActionNestSheet(tonest, sheet.sheet, bestnestedlength, right_magnet);

                #region Results
                curnestedarea = 0;
                curcount = 0;
                ad.Clear();
                foreach (SWRect p in tonest)
                {
                    if (p.placed)
                    {
                        curnestedarea += p.area;
                        ad.Append(p.Extents);
                        curcount++;
                    }
                }
                curutil = curnestedarea / (sheet.sheet.Width * (curnestedlength - sheet.sheet.Bottom));
                curu = curnestedarea / sheet.sheet.Area;
                curutil = curnestedarea / ad.Area;
                #endregion
                #endregion

                if (CompareNest(totcount, count, util, curcount, curutil, curu))
                {
                    improvement = true;
                    improvements++;
                    UpdateBest(sheet, parts, rects, totcount, ref count, ref util, ref bestarea, ref bestlength, bestrects, curnestedlength, curnestedarea, curcount, curutil, curu, improvements);
                    if (haltonimprove)
                    {
                        break;
                    }
                }
                #endregion
            }
            return improvement;
        }

        /// <summary>
        /// Places rects in list order, each at the best corner of the current free rectangles, and
        /// returns the top y of the highest placed part, or sheet.Bottom if none fit.
        /// </summary>
        private double ActionNestSheet(List<SWRect> rects, Extents2d sheet, double lowerbound, bool right_magnet)
        {
            double bestnestedlength = sheet.Bottom;
            LinkList<double> mr = new LinkList<double>();
            LinkList<double> minwh = new LinkList<double>();
            foreach (SWRect r in rects)
            {
                // Each part keeps its node in the area list and in the min-side list so the node
                // can be erased in O(1) when the part is placed.
                LinkListNode<double> node = mr.AddLast(r.Width * r.Height);
                r.ap = node;
                node = minwh.AddLast(Math.Min(r.Width, r.Height));
                r.whp = node;
            }
            mr.Sort();
            minwh.Sort();

            List<SWAction> action = new List<SWAction>();
            // The first free rectangle is the whole sheet, with its bottom edge and its left edge
            // up to lowerbound seeded on it.
            action.Add(new SWAction(sheet));
            action[0].AddBottom(sheet.Left, sheet.Right);
            action[0].AddLeft(sheet.Bottom, lowerbound);
            if (right_magnet)
            {
                action[0].AddRight(sheet.Bottom, lowerbound);
            }

            double curmr = 0;
            double curminwh = 0;
            int sizecheck = 0;
            foreach (SWRect r in rects)
            {
                // After a part's nodes are erased, the first entries of the sorted lists give the
                // thresholds below which free rectangles are dropped by SplitActions.
                mr.Erase(r.ap);
                minwh.Erase(r.whp);
                // When the lists become empty for the last part, the thresholds keep their
                // previous values.
                if (mr.First != null)
                {
                    curmr = mr.First.Data;
                }
                if (minwh.First != null)
                {
                    curminwh = minwh.First.Data;
                }
                r.placed = false;
                SWCorner swc = FindBestCorner(action, r, curmr, curminwh);
                if (swc != null)
                {
                    r.pos = swc.pos;
                    // The corner can request a turn relative to the part's current state, so the
                    // flag is toggled rather than set.
                    if (swc.rot)
                    {
                        r.Rotated = !r.Rotated;
                    }
                    r.placed = true;
                    if (r.pos.y + r.Height > bestnestedlength)
                    {
                        bestnestedlength = r.pos.y + r.Height;
                    }
                    // Must follow setting pos and Rotated, because the split uses the part's
                    // extents in their new place.
                    SplitActions(ref action, r, curmr, curminwh);
                    if (action.Count > sizecheck)
                    {
                        sizecheck = action.Count;
                    }
                }
            }
            return bestnestedlength;
        }

        /// <summary>
        /// Returns the best-scoring corner over the four corners of the lowest-left free rectangle
        /// that fits the part unrotated and, if rotation is allowed, of the one that fits it
        /// rotated; null if none fits.
        /// </summary>
        private SWCorner FindBestCorner(List<SWAction> action, SWRect r, double ma, double mwh)
        {
            SWCorner chosen = null;
            Extents2d e = r.Extents;
            SWCorner swc = null;
            //Check if the rectangle fits into any action
            SWAction act1 = null;
            SWAction act2 = null;
            foreach (SWAction a in action)
            {
                // A 1e-6 tolerance lets a part fill a free rectangle of exactly its size despite
                // rounding.
                if (a.Width >= e.Width - 1e-6 && a.Height >= e.Height - 1e-6) //Fits
                {
                    if (act1 == null || a.BottomLeft.CompareTo(act1.BottomLeft) < 0)
                    {
                        act1 = a;
                    }
                }
                if (r.AllowRotate && a.Width >= e.Height - 1e-6 && a.Height >= e.Width - 1e-6) //Fits rotated
                {
                    if (act2 == null || a.BottomLeft.CompareTo(act2.BottomLeft) < 0)
                    {
                        act2 = a;
                    }
                }
            }
            // When both orientations fit, one of them is dropped with probability 5 percent, split
            // evenly, so repeated passes explore different layouts.
            if (act1 != null && act2 != null && rnd.NextDouble() > 0.95)
            {
                if (rnd.NextDouble() > 0.5)
                {
                    act1 = null;
                }
                else
                {
                    act2 = null;
                }
            }
            // Corners 0 to 3 of the chosen rectangle are scored, and the one whose CompareTo is
            // lowest wins.
            if (act1 != null)
            {
                swc = act1.Corner(e, 0, false, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
                swc = act1.Corner(e, 1, false, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
                swc = act1.Corner(e, 2, false, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
                swc = act1.Corner(e, 3, false, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
            }
            if (act2 != null)
            {
                swc = act2.Corner(e, 0, true, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
                swc = act2.Corner(e, 1, true, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
                swc = act2.Corner(e, 2, true, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
                swc = act2.Corner(e, 3, true, ma, mwh);
                if (swc != null)
                {
                    if (chosen == null || swc.CompareTo(chosen) < 0)
                    {
                        chosen = swc;
                    }
                }
            }
            return chosen;
        }

        /// <summary>
        /// Updates the free-rectangle list after placing r: rectangles hit by r are split into
        /// pieces, and untouched ones are kept with their intervals updated. Anything smaller than
        /// minarea or narrower than minwh is dropped, as is any piece lying inside another kept
        /// rectangle. The list passed by ref is replaced.
        /// </summary>
        private void SplitActions(ref List<SWAction> action, SWRect r, double minarea, double minwh)
        {
            List<SWAction> actions_to_add = new List<SWAction>();
            List<SWAction> newactions = new List<SWAction>();
            Extents2d e = r.Extents;
            foreach (SWAction a in action)
            {
                // Overlap uses a 1e-6 tolerance so rectangles merely touching r are not split.
                if (a.Overlaps(e, 1e-6))
                {
                    foreach (SWAction s in a.Split(e))
                    {
                        if (s.Area >= minarea && s.Width >= minwh && s.Height >= minwh)
                        {
                            actions_to_add.Add(s);
                        }
                    }
                }
                else
                {
                    // Untouched rectangles are also pruned once no remaining part could fit them.
                    if (a.Area < minarea || a.Width < minwh || a.Height < minwh)
                    {
                        continue;
                    }
                    a.UpdateIntervals(e);
                    newactions.Add(a);
                }
            }
            // Sorting by area descending lets containment checks stop early and ensures a piece is
            // only tested against rectangles at least as large.
            newactions.Sort((SWAction a, SWAction b) => { return b.Area.CompareTo(a.Area); });
            actions_to_add.Sort((SWAction a, SWAction b) => { return b.Area.CompareTo(a.Area); });
            int newactionscnt = newactions.Count;

            for (int i = 0; i < actions_to_add.Count; i++)
            {
                SWAction act1 = actions_to_add[i];
                bool add = false;
                // Only the untouched rectangles count here (newactionscnt is fixed), and the scan
                // stops at the first one smaller than the piece because it cannot contain it.
                for (int j = 0; j < newactionscnt; j++)
                {
                    SWAction act2 = newactions[j];
                    // Sorted descending, so every later rectangle is smaller too.
                    if (act2.Area < act1.Area)
                    {
                        break;
                    }
                    if (act2.Contains(act1, 1e-6))
                    {
                        add = true;
                        break;
                    }
                }
                // Pieces are also dropped if an earlier, larger piece contains them; an earlier
                // piece that was dropped lies inside a kept rectangle, so containment still holds.
                if (!add)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        SWAction act2 = actions_to_add[j];
                        if (act2.Contains(act1, 1e-6))
                        {
                            add = true;
                            break;
                        }
                    }
                }

                if (!add)
                {
                    newactions.Add(act1);
                }
            }
            // The caller's list is replaced by the pruned list.
            action = newactions;
        }
        /// <summary>
        /// Judges a candidate with cnt placed parts against the best with count placed parts and
        /// score util. A full candidate is scored by box utilization u, a partial one by sheet
        /// utilization u2, and either must be strictly greater. E.g. best 8 of 10 at 0.6: a full
        /// candidate at 0.75 wins, while 9 of 10 at 0.58 loses.
        /// </summary>
        private bool CompareNest(int totcount, int count, double util, int cnt, double u, double u2)
        {
            // Once every part has fit, a candidate that leaves any part out is never accepted.
            if (count >= totcount && cnt < totcount)
            {
                return false;
            }
            if (cnt < totcount)
            {
                if (u2 > util && !object.Equals(u2, util))
                {
                    return true;
                }
            }
            else if (u > util && !object.Equals(u, util))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies one to four random swaps: 40 percent one, 30 percent two, 20 percent three, 10
        /// percent four; lists of zero or one element are left alone.
        /// </summary>
        private void Mutate(List<SWRect> tonest, Random rnd)
        {
            if (tonest.Count <= 1)
            {
                return;
            }
            double r = rnd.NextDouble();
            if (r < 0.4)
            {
                Swap(tonest, rnd);
            }
            else if (r < 0.7)
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
            else if (r < 0.9)
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
            else
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
        }

        /// <summary>
        /// Swaps two random positions, trying to avoid swapping parts of equal size because that
        /// would not change the layout.
        /// </summary>
        private void Swap(List<SWRect> n, Random rnd)
        {
            int a = rnd.Next(n.Count);
            int b = rnd.Next(n.Count);
            // b is redrawn while the two parts match, for up to 20 draws; if they still match
            // after that, they are swapped anyway unless the indices are equal.
            for (int i = 0; i < 20; i++)
            {
                if (RectEqual(n[a], n[b]))
                {
                    b = rnd.Next(n.Count);
                }
            }
            if (a == b)
            {
                return;
            }
            SWRect c = n[a];
            n[a] = n[b];
            n[b] = c;
        }

        /// <summary>
        /// Exact size match, or a transposed match when either part may rotate.
        /// </summary>
        private bool RectEqual(SWRect r1, SWRect r2)
        {
            if (object.Equals(r1.Width, r2.Width) && object.Equals(r1.Height, r2.Height))
            {
                return true;
            }
            if ((r1.AllowRotate || r2.AllowRotate) && object.Equals(r1.Width, r2.Height) && object.Equals(r1.Height, r2.Width))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records the candidate as the new best: it updates the caller's scores, refills bestrects
        /// from rects, and writes copies of the parts back in world coordinates, placed ones into
        /// sheet.parts and the rest into parts.
        /// </summary>
        private void UpdateBest(SWRectSheet sheet, List<SWRect> parts, List<SWRect> rects, int totcount, ref int count, ref double util, ref double nestedarea, ref double nestedlength, List<SWRect> bestrects, double top, double na, int cnt, double u, double u2, int improvements)
        {
            nestedarea = na;
            // Stored as height above the sheet bottom, not as an absolute y.
            nestedlength = top - sheet.sheet.Bottom;
            // Keeps the score in the same measure CompareNest will compare against next time.
            util = (cnt >= totcount) ? u : u2;
            count = cnt;
            bestrects.Clear();
            foreach (SWRect r in rects)
            {
                bestrects.Add(r);
            }
            // Both lists are rebuilt from scratch, so parts ends up holding only what did not fit.
            sheet.parts.Clear();
            if (parts != null)
            {
                parts.Clear();
            }
            foreach (SWRect r in bestrects)
            {
                SWRect r2 = new SWRect(r);
                // The copy is taken back to world coordinates while the working objects stay in
                // the canonical frame for further passes.
                r2.Transform(sheet.SheetTransformInv);
                if (r2.placed)
                {
                    sheet.parts.Add(r2);
                }
                else if (parts != null)
                {
                    parts.Add(r2);
                }
            }
            sheet.NestedArea = nestedarea;
            sheet.Nestedlength = nestedlength;
            sheet.Count = sheet.parts.Count;
        }
    }
}
