/*
 * Models the nesting of rectangular and paired triangular parts on a sheet. SwAction is a free
 * rectangle that records, along each edge, the spans bordered by placed material. It splits around
 * a placed box into up to four overlapping strips and scores a box by the strips it would create
 * and by how much of its border lies flush with recorded spans. SwCorner is one candidate position
 * inside a free rectangle, sorted by its right edge, then x, then y. SwRect is a part whose width
 * and height swap when Rotated. SwSheet holds the parts to place and the results, computes
 * utilization lazily from the placed results, grows per-part penalties between rounds and draws
 * the result into the current drawing.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Beldevan
{
    /// <summary>
    /// Candidate box placed at one corner of a free rectangle; an ascending sort puts the candidate
    /// whose box ends furthest left first.
    /// </summary>
    class SwCorner : IComparable
    {
        public SwAction action;
        /// <summary>
        /// Corner passes 0 for split and merge.
        /// </summary>
        public int split;
        public double merge;
        public Point2d pos;
        /// <summary>
        /// True when the box is placed with its width and height swapped.
        /// </summary>
        public bool rot;

        /// <summary>
        /// X of the placed box's right edge, the primary sort key.
        /// </summary>
        public double right;

        public SwCorner(
            SwAction action,
            int split, double merge,
            Point2d pos,
            bool rot,
            double right)
        {
            this.action = action;
            this.split = split;
            this.merge = merge;
            this.pos = pos;
            this.rot = rot;
            this.right = right;

        }
        /// <summary>
        /// Orders by right, then pos.x, then pos.y, each key tested with Calc.Equals first so that
        /// near-equal values fall through to the next key. Example: rights 100 and 100 with x 80
        /// and 60 put the corner at x 60 first.
        /// </summary>
        public int CompareTo(object obj)
        {
            var r = obj as SwCorner;
            if (Calc.Equals(right,r.right))
            {
                if (Calc.Equals(pos.x, r.pos.x))
                {
                    return pos.y.CompareTo(r.pos.y);
                }
                else return pos.x.CompareTo(r.pos.x);
            }
            else return right.CompareTo(r.right);

        }
    }

    /// <summary>
    /// Axis-aligned free rectangle. Width, Height and Area are computed once in the constructors,
    /// so changing an edge field later leaves them stale.
    /// </summary>
    class SwAction
    {

        public double Left;
        public double Right;
        public double Bottom;
        public double Top;
        public double Width;
        public double Height;
        public double Area;

        public Point2d BottomLeft { get { return new Point2d(Left, Bottom); } }

        public Extents2d Extents { get { return new Extents2d(Left, Bottom, Right, Top); } }


        /// <summary>
        /// Turns the recorded spans into segments on their edges, in the order left, right, bottom,
        /// top; left and right spans are y ranges, bottom and top spans are x ranges.
        /// </summary>
        public List<Line2d> Intervals()
        {
            var l = new List<Line2d>();
            foreach (var a in IL)
                l.Add(new Line2d(new Point2d(Left, a.First), new Point2d(Left, a.Second)));
            foreach (var a in IR)
                l.Add(new Line2d(new Point2d(Right, a.First), new Point2d(Right, a.Second)));
            foreach (var a in IB)
                l.Add(new Line2d(new Point2d(a.First, Bottom), new Point2d(a.Second, Bottom)));
            foreach (var a in IT)
                l.Add(new Line2d(new Point2d(a.First, Top), new Point2d(a.Second, Top)));

            return l;


        }

        /// <summary>
        /// Spans as (start, end) pairs along the left, right, bottom and top edge; the Add methods
        /// clip them to the edge, and entries are never merged, so spans may overlap or repeat.
        /// </summary>
        public List<Pair<double, double>> IL = new List<Pair<double, double>>();
        public List<Pair<double, double>> IR = new List<Pair<double, double>>();
        public List<Pair<double, double>> IB = new List<Pair<double, double>>();
        public List<Pair<double, double>> IT = new List<Pair<double, double>>();

        public SwAction(Extents2d e)
        {
            Left = e.Left;
            Right = e.Right;
            Bottom = e.Bottom;
            Top = e.Top;
            Width = Right - Left;
            Height = Top - Bottom;
            Area = Width * Height;


        }
        public SwAction(double l, double b, double r, double t)
        {
            Left = l;
            Right = r;
            Bottom = b;
            Top = t;
            Width = Right - Left;
            Height = Top - Bottom;
            Area = Width * Height;
        }
        /// <summary>
        /// Returns the parts of this rectangle outside bb as up to four full-height or full-width
        /// strips that overlap at the corners. Each strip inherits the spans of the edges it shares
        /// with this rectangle and gets bb's side as a span on the edge it shares with bb. Example:
        /// this (0,0,100,50) and bb (20,10,40,30) give left (0,0,20,50) with right span 10..30,
        /// right (40,0,100,50), bottom (0,0,100,10) with top span 20..40, and top (0,30,100,50).
        /// </summary>
        public List<SwAction> Split(Extents2d bb)
        {
            var l = new List<SwAction>();
            if (bb.Left > Left)
            {
                var r = new SwAction(Left, Bottom, bb.Left, Top);
                r.AddLeft(IL);
                r.AddRight(bb.Bottom, bb.Top);
                r.AddBottom(IB);
                r.AddTop(IT);
                l.Add(r);
            }
            if (bb.Right < Right)
            {
                var r = new SwAction(bb.Right, Bottom, Right, Top);
                r.AddLeft(bb.Bottom, bb.Top);
                r.AddRight(IR);
                r.AddBottom(IB);
                r.AddTop(IT);
                l.Add(r);
            }
            if (bb.Bottom > Bottom)
            {
                var r = new SwAction(Left, Bottom, Right, bb.Bottom);
                r.AddLeft(IL);
                r.AddRight(IR);
                r.AddBottom(IB);
                r.AddTop(bb.Left, bb.Right);
                l.Add(r);
            }
            if (bb.Top < Top)
            {
                var r = new SwAction(Left, bb.Top, Right, Top);
                r.AddLeft(IL);
                r.AddRight(IR);
                r.AddBottom(bb.Left, bb.Right);
                r.AddTop(IT);
                l.Add(r);
            }
            return l;
        }
        /// <summary>
        /// Counts the strips Split would return, one per side of bb lying strictly inside this
        /// rectangle; 0 means bb fills or covers it.
        /// </summary>
        public int CountSplit(Extents2d bb, double ma, double mwh)
        {
            int c = 0;
            if (bb.Left > Left) c++;
            if (bb.Right < Right) c++;
            if (bb.Bottom > Bottom) c++;
            if (bb.Top < Top) c++;
            return c;
        }

        /// <summary>
        /// For each side of bb flush with the same side of this rectangle, adds the length of bb's
        /// span that overlaps the spans recorded on that edge. Example: bb flush left over y
        /// 10..30, with IL holding 0..15 and 25..40, scores 5 + 5 = 10.
        /// </summary>
        public double CountMerge(Extents2d bb)
        {
            double merge = 0;
            if (Calc.Equals(bb.Left, Left))
                merge += MergeLength(bb.Bottom, bb.Top, IL);
            if (Calc.Equals(bb.Right, Right))
                merge += MergeLength(bb.Bottom, bb.Top, IR);
            if (Calc.Equals(bb.Bottom, Bottom))
                merge += MergeLength(bb.Left, bb.Right, IB);
            if (Calc.Equals(bb.Top, Top))
                merge += MergeLength(bb.Left, bb.Right, IT);
            return merge;
        }
        /// <summary>
        /// Records bb as a span on the edge it touches from outside. The else-if chain tests right,
        /// left, top and bottom in that order and records at most one edge, so a bb touching two
        /// edges only adds to the first.
        /// </summary>
        public void UpdateIntervals(Extents2d bb)
        {
            if (Calc.Equals(bb.Left, Right))
                AddRight(bb.Bottom, bb.Top);
            else
            if (Calc.Equals(bb.Right, Left))
                AddLeft(bb.Bottom, bb.Top);
            else
            if (Calc.Equals(bb.Bottom, Top))
                AddTop(bb.Left, bb.Right);
            else
            if (Calc.Equals(bb.Top, Bottom))
                AddBottom(bb.Left, bb.Right);
        }


        /// <summary>
        /// Sums the overlap of a..b with each span; the strict comparisons make spans that only
        /// touch a or b add nothing, and overlapping spans in l are each counted.
        /// </summary>
        public double MergeLength(double a, double b, List<Pair<double, double>> l)
        {
            double merge = 0;
            foreach (var v in l)
            {
                if (b > v.First && a < v.Second)
                {
                    merge += Math.Min(b, v.Second) - Math.Max(a, v.First);
                }
            }
            return merge;
        }

        public void AddLeft(List<Pair<double, double>> l)
        {
            foreach (var a in l) AddLeft(a.First, a.Second);
        }
        public void AddRight(List<Pair<double, double>> l)
        {
            foreach (var a in l) AddRight(a.First, a.Second);
        }
        public void AddBottom(List<Pair<double, double>> l)
        {
            foreach (var a in l) AddBottom(a.First, a.Second);
        }
        public void AddTop(List<Pair<double, double>> l)
        {
            foreach (var a in l) AddTop(a.First, a.Second);
        }
        /// <summary>
        /// Clips a..b to Bottom..Top before storing it, and drops a span that ends at or before
        /// Bottom or starts at or after Top. AddRight works the same way, as do AddBottom and
        /// AddTop against Left..Right. Example: with Bottom 0 and Top 50, the span -10..20 is
        /// stored as 0..20.
        /// </summary>
        public void AddLeft(double a, double b)
        {
            if (a >= Top) return;
            if (b <= Bottom) return;
            if (a < Bottom) a = Bottom;
            if (b > Top) b = Top;

            IL.Add(new Pair<double, double>(a, b));
        }
        public void AddRight(double a, double b)
        {
            if (a >= Top) return;
            if (b <= Bottom) return;
            if (a < Bottom) a = Bottom;
            if (b > Top) b = Top;

            IR.Add(new Pair<double, double>(a, b));
        }
        public void AddBottom(double a, double b)
        {
            if (a >= Right) return;
            if (b <= Left) return;
            if (a < Left) a = Left;
            if (b > Right) b = Right;

            IB.Add(new Pair<double, double>(a, b));
        }
        public void AddTop(double a, double b)
        {
            if (a >= Right) return;
            if (b <= Left) return;
            if (a < Left) a = Left;
            if (b > Right) b = Right;

            IT.Add(new Pair<double, double>(a, b));
        }

        /// <summary>
        /// Places bb, swapped when rot is set, at the corner chosen by pos: 0 bottom-left, 1
        /// bottom-right, 2 top-right, 3 top-left, and any other value bottom-left. right becomes
        /// p.x + w. Example: this (0,0,100,50) and a 30 by 20 bb with rot and pos 2 give w 20, h
        /// 30, p (80,20) and right 100.
        /// </summary>
        public SwCorner Corner(Extents2d bb, int pos, bool rot, double ma, double mwh)
        {
            double w = rot ? bb.Height : bb.Width;
            double h = rot ? bb.Width : bb.Height;
            var nb = new Extents2d(0, 0, w, h);
            var p = new Point2d(Left, Bottom);
            if (pos == 1)
                p = new Point2d(Right - w, Bottom);
            else if (pos == 2)
                p = new Point2d(Right - w, Top - h);
            else if (pos == 3)
                p = new Point2d(Left, Top - h);
            nb.Translate(p.x, p.y);
            return new SwCorner(this, 0, 0, p, rot, nb.Right);
        }
        /// <summary>
        /// Returns the same four positions as Corner, in pos order 0 to 3.
        /// </summary>
        public List<Point2d> GetCorners(Extents2d bb, bool rot)
        {
            var l = new List<Point2d>();

            double w = rot ? bb.Height : bb.Width;
            double h = rot ? bb.Width : bb.Height;

            l.Add(new Point2d(Left, Bottom));
            l.Add(new Point2d(Right - w, Bottom));
            l.Add(new Point2d(Right - w, Top - h));
            l.Add(new Point2d(Left, Top - h));

            return l;
        }


        /// <summary>
        /// True only when a reaches more than acc into this rectangle on both axes; boxes that
        /// touch or overlap by less than acc count as apart.
        /// </summary>
        public bool Overlaps(Extents2d a, double acc = 0.000001)
        {
            return !(a.Right < Left + acc ||
              a.Left > Right - acc ||
              a.Top < Bottom + acc ||
              a.Bottom > Top - acc);
        }
        /// <summary>
        /// True when a lies inside this rectangle, with each side allowed to stick out by up to
        /// acc.
        /// </summary>
        public bool Contains(SwAction a, double acc = 0.000001)
        {
            return !(a.Left < Left - acc ||
              a.Right > Right + acc ||
              a.Bottom < Bottom - acc ||
              a.Top > Top + acc);
        }
    }
    /// <summary>
    /// Part to nest. bb and pl describe its own geometry, pos is its bottom-left on the sheet, and
    /// Rotated swaps what Width, Height and Extents report.
    /// </summary>
    public class SwRect : IComparable
    {

        public Image img;

        public bool IsShape = false;
        public bool IsPaired = false;

        /// <summary>
        /// Part area used for utilization and penalties; CreatePairedTriangle doubles it.
        /// </summary>
        public double area;

        public Extents2d bb;
        public Poly2d pl;
        public Poly2d pl2;

        public Point2d pos = new Point2d();

        public int qty;
        public string OrderId = "";
        public string OrderNr = "";
        public string Rack = "";

        public bool AllowRotate { get; set; }
        /// <summary>
        /// Penalty that SwSheet.UpdatePenalties raises each round the part stays unplaced and that
        /// ClearPenalties resets.
        /// </summary>
        public double Pen;

        /// <summary>
        /// Comparison, equality and hashing use only id, so copies of one part are equal to each
        /// other.
        /// </summary>
        private int id = -1;
        private double w;
        private double h;

        public bool placed = false;
        public bool Rotated = false;

        public LinkListNode<double> ap;
        public LinkListNode<double> whp;

        public int prio;

        /// <summary>
        /// w and h take bb's size here; Transform and CreatePairedTriangle refresh them.
        /// </summary>
        public SwRect(string name, string orderid,
            string rack, Poly2d pl,
            Extents2d bb, bool allowrotate, double area, int id, int qty, int prio = 0)
        {
            OrderNr = name;
            OrderId = orderid;
            Rack = rack;

            this.qty = qty;
            this.bb = new Extents2d(bb);
            this.pl = new Poly2d(pl);
            w = bb.Width;
            h = bb.Height;

            this.area = area;

            this.id = id;

            this.prio = prio;
            AllowRotate = allowrotate;
        }
        /// <summary>
        /// Builds bb and pos anew but assigns pl, pl2, ap and whp from r as they are.
        /// </summary>
        public SwRect(SwRect r)
        {
            bb = new Extents2d(r.bb);
            w = bb.Width;
            h = bb.Height;

            area = r.area;
            Pen = r.Pen;
            id = r.id;
            placed = r.placed;
            pos = new Point2d(r.pos);

            AllowRotate = r.AllowRotate;
            Rotated = r.Rotated;

            pl = r.pl;
            pl2 = r.pl2;

            this.qty = r.qty;
            OrderNr = r.OrderNr;
            OrderId = r.OrderId;
            Rack = r.Rack;

            prio = r.prio;

            ap = r.ap;
            whp = r.whp;

            IsShape = r.IsShape;
            IsPaired = r.IsPaired;
        }

        /// <summary>
        /// Transforms bb only, not pl, then refreshes w and h from the result.
        /// </summary>
        public void Transform(Matrix2d m)
        {
            bb.Transform(m);
            w = bb.Width;
            h = bb.Height;
        }

        /// <summary>
        /// Box on the sheet from pos, sized by the width and height after rotation.
        /// </summary>
        public Extents2d Extents { get { return new Extents2d(pos, new Point2d(pos.x + Width, pos.y + Height)); } }
        public double Width { get { if (!Rotated) return w; else return h; } }
        public double Height { get { if (!Rotated) return h; else return w; } }
        public override string ToString()
        {
            return OrderId;
        }

        public int CompareTo(object obj)
        {
            var r = obj as SwRect;
            return id.CompareTo(r.id);
        }
        public override bool Equals(object obj)
        {
            var r = obj as SwRect;
            if (r == null) return false;
            return id == r.id;
        }
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        /// <summary>
        /// Pairs a triangular part with a half-turned copy of itself. It picks the longest of the
        /// first three arcs and rotates pl so that the following arc's start tangent is 3π/2. pl2
        /// is moved so that its copy of the longest arc starts where the original ends, which lays
        /// the two longest sides on each other, and is then pushed off along 90° clockwise from
        /// that side's start tangent. Area doubles, and bb, w and h cover both polygons.
        /// </summary>
        internal void CreatePairedTriangle(double off)
        {
            IsPaired = true;

            int i = 0;
            if (pl.Arc(1).Length > pl.Arc(i).Length) i = 1;
            if (pl.Arc(2).Length > pl.Arc(i).Length) i = 2;

            double a = 3 * Math.PI / 2 - pl.Arc(i + 1).StartTangent;
            pl.Rotate(a);

            pl2 = new Poly2d(pl);

            pl2.Rotate(Math.PI);

            var p1 = pl.Arc(i).End;
            var p2 = pl2.Arc(i).Start;

            pl2.Translate(p1.x - p2.x, p1.y - p2.y);


            a = pl.Arc(i).StartTangent - Math.PI / 2;
            pl2.Translate(Vector2d.CreateFromAngleAndLength(a, off));


            area += area;

            bb = pl.Extents;
            bb.Append(pl2.Extents);
            w = bb.Width;
            h = bb.Height;
        }
        /// <summary>
        /// Pairs like the instance method but leaves pl as it is: it joins on the arc among the
        /// first three whose start has the largest X, does not rotate first, and only returns the
        /// moved copy.
        /// </summary>
        public static Poly2d CreatePairedTriangle(Poly2d pl, double off)
        {
            int i = 0;
            if (pl.Arc(1).Start.X > pl.Arc(i).Start.X) i = 1;
            if (pl.Arc(2).Start.X > pl.Arc(i).Start.X) i = 2;

            var pl2 = new Poly2d(pl);

            pl2.Rotate(Math.PI);

            var p1 = pl.Arc(i).End;
            var p2 = pl2.Arc(i).Start;

            pl2.Translate(p1.x - p2.x, p1.y - p2.y);


            double a = pl.Arc(i).StartTangent - Math.PI / 2;
            pl2.Translate(Vector2d.CreateFromAngleAndLength(a, off));
            return pl2;
        }

        /// <summary>
        /// Grows the outline by p. With a polygon it closes it, cleans it at a 0.001 tolerance
        /// before and after offsetting, and rebuilds bb from the result; without one, only bb is
        /// offset.
        /// </summary>
        internal void Offset(double p)
        {
            if (pl != null)
            {
                pl.Closed = true;
                pl.Clean(0.001);
                pl = pl.Offset(p, OffsetGapType.OffsetExtendFlat, p * 30, true);
                pl.Clean(0.001);
                bb = pl.Extents;
            }
            else bb.Offset(p);
        }
    }

    /// <summary>
    /// One sheet's nesting state: tonest holds the parts to place and res the results with their
    /// placed flags. sheet gives the area for util2 and the text position; sht's left edge starts
    /// the used length, and its outline is drawn with the nest metadata.
    /// </summary>
    class SwSheet : IComparable
    {

        /// <summary>
        /// Offsets from sht's left and bottom at which Plot draws two reference lines.
        /// </summary>
        public static double ZH = 600;
        public static double ZW = 600;
        public List<SwRect> tonest = new List<SwRect>();
        public List<SwRect> res = new List<SwRect>();
        public Extents2d sheet = new Extents2d();
        public Extents2d sht = new Extents2d();

        /// <summary>
        /// Sum of the input parts' areas, set by the full constructor and used to scale penalties.
        /// </summary>
        double totarea = 0;
        double sheetarea;
        double ToolDiameter;
        double thickness;
        bool lowe;

        /// <summary>
        /// Entities made by the last Plot, erased at the start of the next call.
        /// </summary>
        List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
        string nestname = "";
        int id = -1;
        string sheetname = "";

        /// <summary>
        /// Cache for CountNested.
        /// </summary>
        int cnt = 0;

        public SwSheet()
        {
        }
        /// <summary>
        /// Copies each part with SwRect's copy constructor and takes util, util2 and length as they
        /// are; ents is copied as a list, so both sheets refer to the same drawn entities.
        /// </summary>
        public SwSheet(SwSheet s)
        {
            this.tonest = s.tonest.Select(r => { return new SwRect(r); }).ToList();
            this.res = s.res.Select(r => { return new SwRect(r); }).ToList();
            this.sheet = new Extents2d(s.sheet);
            this.sht = new Extents2d(s.sht);
            util = s.util;
            util2 = s.util2;
            length = s.length;
            this.sheetarea = s.sheetarea;
            this.totarea = s.totarea;
            this.ToolDiameter = s.ToolDiameter;
            this.ents.AddRange(s.ents);
            this.nestname = s.nestname;
            this.thickness = s.thickness;
            this.sheetname = s.sheetname;
            this.lowe = s.lowe;
            this.id = s.id;
        }
        /// <summary>
        /// tonest is a new list over the same SwRect objects, and totarea is the sum of their
        /// areas.
        /// </summary>
        public SwSheet(
            List<SwRect> rects,
            Extents2d sheet,
             Extents2d sht,
            double area,
            double tooldia,
            string nestname, int id,
            double thickness,
            string sheetname, bool lowe)
        {
            tonest = new List<SwRect>(rects);
            this.sheet = new Extents2d(sheet);
            this.sht = new Extents2d(sht);
            sheetarea = area;

            foreach (var r in rects)
            {
                totarea += r.area;
            }

            ToolDiameter = tooldia;
            this.nestname = nestname;
            this.id = id;
            this.thickness = thickness;
            this.sheetname = sheetname;
            this.lowe = lowe;
        }

        /// <summary>
        /// -1 marks util as not computed. Every getter below tests util rather than its own field,
        /// so setting Util to -1 makes all four recompute on the next read.
        /// </summary>
        double util = -1;
        double util2 = -1;
        double utilbox = -1;
        double length = -1;
        public double Util { get { if (util < 0) CalcUtil(); return util; } set { util = value; } }
        public double Util2 { get { if (util < 0) CalcUtil(); return util2; } set { util2 = value; } }
        public double UtilBox { get { if (util < 0) CalcUtil(); return utilbox; } set { utilbox = value; } }
        public double Length { get { if (util < 0) CalcUtil(); return length; } }
        /// <summary>
        /// Counts placed parts, with a paired part counting as two, and caches the result; a count
        /// of zero is recounted on every read.
        /// </summary>
        public int CountNested
        {
            get
            {
                if (cnt <= 0)
                {
                    cnt = 0;
                    foreach (var r in res)
                    {
                        if (r.placed)
                        {
                            cnt++;
                            if (r.IsPaired)
                            {
                                cnt++;
                            }
                        }
                    }
                }
                return cnt;
            }
        }
        public int Count { get { return tonest.Count; } }
        /// <summary>
        /// Keeps only placed parts in res, rebuilds tonest from copies of them, and returns the
        /// unplaced parts.
        /// </summary>
        public List<SwRect> CleanLists()
        {
            var x = new List<SwRect>();
            var u = new List<SwRect>();
            tonest.Clear();
            foreach (var r in res)
            {
                if (r.placed)
                {
                    tonest.Add(new SwRect(r));
                    x.Add(r);
                }
                else u.Add(r);
            }
            res = x;
            return u;
        }
        public void Clear()
        {
            tonest.Clear();
            res.Clear();
            util = -1;
        }
        /// <summary>
        /// Walks the placed results once. util is part area over sheetarea, and util2 is the summed
        /// rotated bounding boxes over sheet's area. utilbox is part area over sht's height times
        /// the used length, which runs from sht.Left to the furthest right edge, less half the tool
        /// diameter. Example: left 0, rightmost edge 1000, tool 10 and height 500 give length 995,
        /// and 300000 of parts gives utilbox of about 0.603.
        /// </summary>
        private void CalcUtil()
        {
            double area = 0;
            double area2 = 0;
            double len = sht.Left;
            foreach (var r in res)
            {
                if (r.placed)
                {
                    if (r.IsPaired)
                    {
                        area += 0;
                    }
                    // A paired part's area was already doubled by CreatePairedTriangle, so it is
                    // added once.
                    area += r.area;
                    area2 += r.Extents.Area;
                    var l = r.pos.x + r.Width;
                    if (l > len) len = l;
                }
            }
            length = (len - sht.Left) - ToolDiameter * 0.5;
            util = area / sheetarea;
            util2 = area2 / (sheet.Area);
            utilbox = area / (sht.Height * length);
        }

        /// <summary>
        /// Puts higher Util first and, on a Calc.Equals tie, the shorter Length first; a null
        /// comparand puts this sheet first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return -1;
            var r = obj as SwSheet;

            if (Calc.Equals(Util, r.Util))
                return Length.CompareTo(r.Length);
            else
                return r.Util.CompareTo(Util);
        }

        /// <summary>
        /// Each unplaced result gains its share of the total area, then tonest is rebuilt from
        /// copies of every result, placed or not, in res order. Example: a part of area 200 in a
        /// total of 1000 gains 0.2 per call.
        /// </summary>
        internal void UpdatePenalties()
        {
            tonest.Clear();
            foreach (var r in res)
            {
                if (!r.placed)
                    r.Pen += r.area / totarea;
                tonest.Add(new SwRect(r));
            }
        }
        /// <summary>
        /// Both lists are cleared because tonest holds separate copies of the results.
        /// </summary>
        internal void ClearPenalties()
        {
            foreach (var r in res)
                r.Pen = 0;
            foreach (var r in tonest)
                r.Pen = 0;
        }

        /// <summary>
        /// Erases the entities from the previous call, then draws each placed part at its position.
        /// If any part was drawn, it adds the sheet outline with metadata, the utilization text and
        /// the reference lines. With last set, the text shows UtilBox and a red line marks the
        /// right edge of all placed parts.
        /// </summary>
        public void Plot(bool last = false)
        {
            CoreAPI.CurrentDrawing.EraseEntities(ents);
            ents.Clear();

            int i = 0;
            var ext = new Extents2d();
            foreach (var r in res)
            {
                if (r.placed)
                {
                    i++;
                    var pl = new Poly2d(r.pl);
                    Poly2d pl2 = null;
                    if (r.IsPaired) pl2 = new Poly2d(r.pl2);
                    var bb = new Extents2d(r.bb);
                    Matrix2d m;
                    // The quarter turn about the bottom-left corner leaves the box reaching
                    // bb.Height to the left of that corner, so bb.Height is added to bring its
                    // left edge to pos.x.
                    if (r.Rotated)
                        m = Matrix2d.CreateRotation(Math.PI / 2,
                            bb.BottomLeft) * Matrix2d.CreateTranslation(r.pos.x - bb.Left + bb.Height, r.pos.y - bb.Bottom);
                    else
                        m = Matrix2d.CreateTranslation(r.pos.x - bb.Left, r.pos.y - bb.Bottom);
                    pl.Transform(m);
                    bb = pl.Extents;
                    if (pl2 != null)
                    {
                        pl2.Transform(m);
                        bb.Append(pl2.Extents);
                    }
                    ext.Append(bb);
                    int c = 135;
                    if (r.AllowRotate) c = 215;

                    // prio 0, 1 and 2 override the colour chosen from AllowRotate, which stays
                    // only for other prio values.
                    if (r.prio == 0)
                        c = 135;
                    else if (r.prio == 1)
                        c = 215;
                    else if (r.prio == 2)
                        c = 58;


                    ents.Add(CadAPI.AddSolidPoly(pl, c));
                    if (pl2 != null)
                    {
                        ents.Add(CadAPI.AddSolidPoly(pl2, c));
                        ents.Add(CadAPI.AddPoly(pl2, (byte)252));
                    }

                    // Outline of the placed bounding box, covering both triangles when the part is
                    // paired.
                    ents.Add(CadAPI.AddPoly(bb.ToPoly(), (byte)252));

                    // Outline entity carrying the part's order data and flags as XDATA beside the
                    // filled shapes.
                    var p = new EntityPoly(pl);
                    p.SetXDATA(Sys.RectNestItem, Sys.BtrueS);
                    p.SetXDATA(Sys.RectNestOrderNr, r.OrderNr);
                    p.SetXDATA(Sys.RectNestOrderId, r.OrderId);
                    p.SetXDATA(Sys.RectNestRack, r.Rack);
                    p.SetXDATA(Sys.RectIsShape, r.IsShape ? Sys.BtrueS : Sys.BfalseS);
                    p.SetXDATA(Sys.RectIsPaired, r.IsPaired ? Sys.BtrueS : Sys.BfalseS);
                    p.Color = 252;
                    ents.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, p));

                }
            }
            if (i > 0)
            {
                // Forces CalcUtil on the next read, so the text below reflects the current
                // results.
                Util = -1;
                var pl = new EntityPoly(sht.ToPoly());
                pl.SetXDATA(Sys.RectNestTD, Format.RealToString(ToolDiameter, 2, true));
                pl.SetXDATA(Sys.RectNestNAME, nestname);
                pl.SetXDATA(Sys.RectNestID, id.ToString());
                pl.SetXDATA(Sys.RectNestTH, Format.RealToString(thickness, 2, true));
                pl.SetXDATA(Sys.RectNestSHT, sheetname);
                pl.SetXDATA(Sys.RectLOWE, lowe ? Sys.BtrueS : Sys.BfalseS);

                pl.SetXDATA(Sys.RectNestAntiCut, Format.RealToString(BeldevanCut.Anti, 2, true));

                pl.Color = CadColor.Magenta;
                ents.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, pl));
                var s = Format.RealToString(Util * 100, 2, true) + "%";
                if (last)
                    s = Format.RealToString(UtilBox * 100, 2, true) + "%";

                // Text height is a fifth of the sheet height, set one and a half heights below the
                // sheet's bottom.
                var theight = sheet.Height * 0.2;
                ents.Add(CadAPI.AddText(s, new Point2d(sheet.Left, sheet.Bottom - theight - theight * 0.5), theight, CadColor.Yellow));

                // Reference lines at ZW to the right of and ZH above sht's bottom-left corner.
                var l1 = new Line2d(sht.Left + ZW, sht.Bottom, sht.Left + ZW, sht.Top);
                var l2 = new Line2d(sht.Left, sht.Bottom + ZH, sht.Left + ZW, sht.Bottom + ZH);
                ents.Add(CadAPI.AddLine(l1, 21));
                ents.Add(CadAPI.AddLine(l2, 21));

                if (last)
                {
                    var l3 = new Line2d(ext.Right, sht.Bottom, ext.Right, sht.Top);
                    ents.Add(CadAPI.AddLine(l3, CadColor.Red));
                }

            }
        }
    }
}
