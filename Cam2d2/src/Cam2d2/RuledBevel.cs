/*
 * Models a ruled bevel between an upper contour p1 and a lower contour p2, and turns it into
 * 5-axis nodes: each top point carries a tool direction that reaches its matching bottom point.
 * The con table pairs positions on p1 with positions on p2. CalcArcs, Divide and FindArc cut both
 * contours into matching arc pairs. SplitArcs then halves each pair recursively until straight
 * chords are within tolerance, writing top and bottom PartPolys. Calculate, Offset and Offset3d5x
 * post-process those nodes, and the CalcAdvBevel overloads build preview entities. path is cached:
 * only Calculate fills it, and GetPath triggers Calculate on first read.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Entities;

using Color = System.Drawing.Color;
using Turtle;

namespace Cam2d2
{
    /// <summary>
    /// Holds the two contours of a bevel and the correspondence between them; after Calculate it
    /// also caches the tool-direction angle range, the adjusted top polyline and a preview path.
    /// </summary>
    public class RuledBevel
    {
        /// <summary>
        /// p1 is the upper contour, drawn at z1, and p2 the lower one, drawn at z2; SplitArcs pairs
        /// a point on p1 with one on p2 to form each tool ruling.
        /// </summary>
        public Poly2d p1, p2;
        /// <summary>
        /// mina and maxa are written by Calculate through GetMinMaxAngle: the smallest and largest
        /// angle, in radians, between any sampled tool direction and -Z.
        /// </summary>
        public double mina;
        public double maxa;
        /// <summary>
        /// Top contour after FixRuled, set by Calculate.
        /// </summary>
        public Poly2d toppoly;
        /// <summary>
        /// Preview path built in Calculate; GetPath computes it on demand while it is null.
        /// </summary>
        GFXPath path;

        public double Accuracy = 0.01;
        /// <summary>
        /// Correspondence table: each pair holds a position on p1 (First) and one on p2 (Second).
        /// CalcArcs reads consecutive pairs as start and span on each contour; the two-argument
        /// constructor seeds (0,0) and (1,1).
        /// </summary>
        public List<Pair<double, double>> con = new();
        public string name = "RuledBevel";

        /// <summary>
        /// Reads as 0 whatever is assigned, so the top of the bevel is the z=0 plane and z1-z2
        /// equals the current material thickness.
        /// </summary>
        public double z1 //upper height
        {
            get
            {
                return 0;
            }
            set { } //not used
        }

        /// <summary>
        /// Derived from the current material on every read, so it follows material changes and
        /// ignores values given by constructors or Uniform.
        /// </summary>
        public double z2 // lower height
        {
            get
            {
                Material2 mat;
                Machine2 mac;
                CamAPI.GetMatMacOrDefault(out mat, out mac);
                
                return -mat.Thickness;
                   
            }
            set { } //not used
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Leaves p1 and p2 null and con empty; Uniform fills them afterwards.
        /// </summary>
        public RuledBevel()
        {

        }

        /// <summary>
        /// Copies both contours through the Poly2d copy constructor and rebuilds con pair by pair,
        /// so editing the copy's table does not touch the source. mina, maxa, toppoly and path are
        /// not copied; the copy gets them again through Calculate or GetPath.
        /// </summary>
        public RuledBevel(RuledBevel b)
        {
            p1 = new Poly2d(b.p1);
            p2 = new Poly2d(b.p2);
            z1 = b.z1;
            z2 = b.z2;
            Accuracy = b.Accuracy;
            name = b.name;
            foreach (Pair<double, double> pa in b.con)
            {
                con.Add(new Pair<double, double>(pa.First, pa.Second));
            }

        }

        /// <summary>
        /// Maps the whole of pl1 onto the whole of pl2 by seeding con with (0,0) and (1,1); the z
        /// arguments only reach the property setters.
        /// </summary>
        public RuledBevel(Poly2d pl1, Poly2d pl2, double z1, double z2)
        {
            p1 = new Poly2d(pl1);
            p2 = new Poly2d(pl2);
            this.z1 = z1;
            this.z2 = z2;

            con.Add(new Pair<double, double>(0, 0));
            con.Add(new Pair<double, double>(1, 1));
        }

        
         /// <summary>
         /// Delegates both contours and the correspondence table to UniformBevel.CalculateUniform
         /// through out parameters; an open polyline gives null instead of a bevel.
         /// </summary>
         public static RuledBevel Uniform(Poly2d pl, double thick, double ang, double maxang)
         {
            if (!pl.Closed) return null;
             RuledBevel res = new RuledBevel();
             UniformBevel.CalculateUniform(pl, thick, ang, maxang, out res.p1, out res.p2, out res.con);
             res.z1 = 0;
             res.z2 = -thick;
             res.name = "UniformBevel";
            return res;
         }
        

        /// <summary>
        /// Public entry for arc pairing: wraps both contours as PartPolys and forwards to the
        /// private overload, which reads con.
        /// </summary>
        public List<Pair<Arc2d, Arc2d>> CalcArcs(double thickness, double minlen = 0.2)
        {
            PartPoly pp1 = new PartPoly(p1, null);
            PartPoly pp2 = new PartPoly(p2, null);

            return CalcArcs(minlen, pp1, pp2);
            
        }

        /// <summary>
        /// For every consecutive pair of con entries, takes the matching stretch of each contour
        /// and lets Divide turn the two stretches into arc pairs. Example: con
        /// (0,0),(0.5,0.4),(1,1) calls SubPoly with start 0 span 0.5, then start 0.5 span 0.5 on
        /// the top, and start 0 span 0.4, then 0.4 span 0.6 on the bottom. Offset also calls this
        /// overload directly with trimmed PartPolys.
        /// </summary>
        private List<Pair<Arc2d, Arc2d>> CalcArcs(double minlen, PartPoly pp1, PartPoly pp2)
        {
            double len1 = pp1.Length;
            double len2 = pp2.Length;
            List<Pair<Arc2d, Arc2d>> res = new ();
            for (int i = 1; i < con.Count; i++)
            {
                double c1 = con[i - 1].First;
                double d1 = con[i - 1].Second;
                double c2 = con[i].First;
                double d2 = con[i].Second;
                double dc = c2 - c1;
                double dd = d2 - d1;
                // A step is skipped only when both spans are at most 1e-6, so a stretch that is
                // empty on just one side is still passed on.
                if (dc <= 0.000001 && dd <= 0.000001) continue;
                
                Poly2d pl1 = pp1.SubPoly(c1, dc).ToPoly();
                Poly2d pl2 = pp2.SubPoly(d1, dd).ToPoly();
                
                res.AddRange(Divide(pl1, pl2, minlen));
            }

            return res;
        }

        
        /// <summary>
        /// Pairs arcs, subdivides each pair into top nodes pp1 (ToolDir from top point to bottom
        /// point) and bottom nodes pp2, and records the angle range. It then rescales a copy with
        /// FixRuled to build toppoly and the preview path. The returned pp1 still carries the
        /// unscaled SplitArcs rulings, which CalcAdvBevel rescales itself.
        /// </summary>
        public PartPoly Calculate(double thickness, double acc)
        {
                        
            // One degree, passed as angdiff; SplitArcs replaces it with a limit derived from acc.
            double eps = Math.PI/180.0;

            double minlen = 0.2;
            double len1 = p1.Length;
            double len2 = p2.Length;
            
            List<Pair<Arc2d, Arc2d>> res = CalcArcs(thickness, minlen);

            PartPoly pp1 = new PartPoly();
            PartPoly pp2 = new PartPoly();

            // Running worst angular and positional deviation and shortest chord, updated by each
            // SplitArcs leaf.
            double angerr = 0;
            double accerr = 0;
            double minl = double.MaxValue;
            for (int i = 0; i < res.Count; i++)
            {
                
                // z1-z2 is the material thickness, so bottom points lie at that depth inside
                // SplitArcs; the thickness argument of Calculate is used by FixRuled below.
                SplitArcs(res[i].First, res[i].Second, acc, eps, z1-z2, minlen, ref angerr, ref accerr, ref minl, pp1, pp2);
            }

            GetMinMaxAngle(pp1, out mina, out maxa);

            // With z1 at 0, FixRuled leaves node positions alone and scales each ToolDir so its z
            // component is -thickness.
            PartPoly pp1n = FixRuled(pp1, z1, thickness);

            toppoly = pp1n.ToPoly();
            path = toppoly.ToPath();
            Poly2d vecpoly = new Poly2d();
            // Adds one segment per node from the top point to the XY projection of its scaled tool
            // vector, and collects those tips in vecpoly, which is appended as an outline of the
            // bottom ends.
            for (int i = 0; i < pp1n.NodeCount; i++)
            {
                Point3d ptop = new Point3d(pp1n[i].x, pp1n[i].y, 0);
                Point3d pbot = ptop + pp1n[i].ToolDir;
                path.MoveTo(ptop.x, ptop.y);
                path.LineTo(pbot.x, pbot.y);
                vecpoly.Add(new Point2d(pbot.x, pbot.y));
            }
            path.AppendPath(vecpoly.ToPath());
            return pp1;
            
        }

        /// <summary>
        /// Recursively halves a matching top and bottom arc pair until straight chords can stand in
        /// for it, then appends the chord ends to res (top, with ToolDir) and resbot (bottom). The
        /// angdiff and minlen arguments are replaced inside from acc. Leaves are reached in order
        /// from the start of the pair, which the node sharing at the end relies on.
        /// </summary>
        private void SplitArcs(Arc2d top, Arc2d bot, double acc, double angdiff, double thick, double minlen, ref double angerr, ref double accerr, ref double minl, PartPoly res, PartPoly resbot)
        {
            
           

            // Lifts both arcs into 3D, with the top on z=0 and the bottom on z=-thick, so v1 and
            // v2 are the rulings at the arc start and end.
            Point3d p1 = new Point3d(top.Start.x, top.Start.y, 0);
            Point3d p2 = new Point3d(top.End.x, top.End.y, 0);

            Point3d p3 = new Point3d(bot.Start.x, bot.Start.y, -thick);
            Point3d p4 = new Point3d(bot.End.x, bot.End.y, -thick);

            Vector3d v1 = p3 - p1;
            Vector3d v2 = p4 - p2;
            

            Point3d mid1 = new Point3d(top.MidPoint.x, top.MidPoint.y, 0);

            // Average ruling, rescaled to length thick/cos(angle to Z) so its vertical part is
            // exactly thick. Example: thick 10 with a 30 degree tilt gives length 11.547, which is
            // 10 vertical and 5.77 horizontal. mid2 is therefore where the averaged ruling from
            // the top midpoint meets the bottom plane.
            Vector3d v = (v1 + v2) * 0.5;
            double l = Math.Abs(thick / Math.Cos(v.Angle(Vector3d.ZAxis)));
            v.Normalize();
            v *= l;

            Point3d mid2 = mid1 + v;
            Point2d pt1 = top.MidPoint;
            Point2d pt2 = new Point2d(mid2.x, mid2.y);

            Line2d l1 = new Line2d(top.Start, top.End);
            Line2d l2 = new Line2d(bot.Start, bot.End);

            double ll1 = l1.Length;
            double ll2 = l2.Length;

            // angdiff2 is how far the end rulings stray from their average. dist is the top arc
            // midpoint's distance from its chord. dist2 and dist3 compare the predicted bottom
            // point pt2 with the bottom chord and the bottom arc. angvecdiff is the angle between
            // chord and start tangent, half the sweep of a circular arc.
            double angdiff2 = Math.Max(v.Angle(v1), v.Angle(v2));
            double dist = l1.DistanceInfinite(pt1);
            double dist2 = l2.DistanceInfinite(pt2);
            double dist3 = bot.Distance(pt2);
            double dist4 = top.Start.Distance(top.MidPoint);
            double dist5 = bot.Start.Distance(bot.MidPoint);

            Vector2d vec1 = new Vector2d(top.Start, top.End);
            Vector2d vec2 = new Vector2d(top.Start, top.Start.Polar(top.StartTangent, 1));

            double angvecdiff = vec1.SmallestAngle(vec2);
            
            // Thresholds come from acc. acc >= 0.01 allows 5 degrees both for the chord-to-tangent
            // angle and for the ruling spread. acc >= 0.005 allows 2 and 1 degrees, and smaller
            // acc allows 1 and 0.5 degrees. minlen is forced to 0.0001, so the caller's value has
            // no effect.
            double ee = 1.5 * Math.PI / 180;
            minlen = 0.0001;
            if (acc >= 0.01) { ee = 5 * Math.PI / 180; angdiff = 5 * Math.PI / 180 ; }
            else if (acc >= 0.005)
            {
                ee = 2 * Math.PI / 180;
                angdiff = 1 * Math.PI / 180;
            }
            else
            {
                ee = 1 * Math.PI / 180;
                angdiff = 0.5 * Math.PI / 180;
            }
            // Example with acc 0.01: a 90 degree top arc has angvecdiff 45 degrees and is halved.
            // Its pieces then show 22.5, 11.25, 5.625 and finally 2.8125 degrees, so the angle
            // test alone stops after four halvings at 16 pieces; the distance tests may still
            // split further.
            bool flagangvec = angvecdiff > ee;
            bool flagdev = dist > acc || dist2 > acc || dist3 > acc;
            bool flagangdev = angdiff2 > angdiff;

            // Splitting also needs one of the half-lengths (start to midpoint) to exceed 0.0001,
            // which ends the recursion even when a tolerance can never be met.
            if ((dist4 > minlen || dist5 > minlen) && (flagangvec || flagdev || flagangdev))
            {
                // Both arcs are halved at the same parameter 0.5, so top and bottom stay paired
                // piece by piece; the first half is processed first to keep nodes in travel order.
                List<Arc2d> topp = top.Split(0.5);
                List<Arc2d> bott = bot.Split(0.5);
                
                SplitArcs(topp[0], bott[0], acc, angdiff, thick, minlen, ref angerr, ref accerr, ref minl, res, resbot);
                SplitArcs(topp[1], bott[1], acc, angdiff, thick, minlen, ref angerr, ref accerr, ref minl, res, resbot);
                return;
            }

            // Leaf: record the worst errors and shortest chord for the caller.
            if (angdiff2 > angerr) angerr = angdiff2;
            if (dist > accerr) accerr = dist;
            if (dist2 > accerr) accerr = dist2;
            if (dist3 > accerr) accerr = dist3;
            if (ll1 < minl) minl = ll1;
            if (ll2 < minl) minl = ll2;
            PartPoint p1n = new PartPoint(l1.Start);
            PartPoint p2n = new PartPoint(l1.End);
            p1n.ToolDir = v1;
            p2n.ToolDir = v2;
            // The start node overwrites the previous leaf's end node, so contiguous leaves share
            // one node instead of duplicating it; that node takes this leaf's start ruling as
            // ToolDir.
            if (res.NodeCount <= 0) res.Add(p1n);
            else res[res.NodeCount - 1] = p1n;
            res.Add(p2n);

            PartPoint p3n = new PartPoint(l2.Start);
            PartPoint p4n = new PartPoint(l2.End);
            if (resbot.NodeCount <= 0) resbot.Add(p3n);
            else resbot[resbot.NodeCount - 1] = p3n;
            resbot.Add(p4n);
        }

        /// <summary>
        /// Returns the vector from the bottom point at z2 up to the top point at z1, the opposite
        /// way to the rulings made in SplitArcs.
        /// </summary>
        private Vector3d GetToolDir(Point2d p1, Point2d p2, double z1, double z2)
        {
            Point3d top = new Point3d(p1.x, p1.y, z1);
            Point3d bot = new Point3d(p2.x, p2.y, z2);
            Vector3d v = top - bot;
            return v;
        }

        /// <summary>
        /// Splits two matching stretches into arc pairs that start and end at the same length
        /// fraction on both. Breakpoints are the union of both polylines' vertex fractions, so each
        /// interval lies within one edge of each. Example: top edges of lengths 1 and 1 (0, 0.5, 1)
        /// and bottom edges 1 and 3 (0, 0.25, 1) give intervals 0-0.25, 0.25-0.5 and 0.5-1.
        /// </summary>
        private List<Pair<Arc2d,Arc2d>> Divide(Poly2d pl1, Poly2d pl2, double minlen)
        {
            List<Pair<Arc2d, double>> arcs1 = new List<Pair<Arc2d, double>>();
            List<Pair<Arc2d, double>> arcs2 = new List<Pair<Arc2d, double>>();

            List<double> pars1 = GetParsPoly(pl1, arcs1);
            pars1.AddRange(GetParsPoly(pl2, arcs2));
            // Sorted ascending because FindArc's cursors pos1 and pos2 move forward through the
            // edges as the intervals advance.
            pars1.Sort();
            pars1 = Calc.Unique(pars1);

            List<Pair<Arc2d, Arc2d>> res = new ();

            // Search cursors into arcs1 and arcs2 kept across intervals, so FindArc mostly scans
            // forward from where it stopped.
            int pos1 = 0;
            int pos2 = 0;

            for (int i = 1; i < pars1.Count; i++)
            {
                double p1 = pars1[i - 1];
                double p2 = pars1[i];
                double p3 = (p1 + p2) * 0.5;
                

                // FindArc takes start, middle and end in that order, so the midpoint p3 is passed
                // second.
                Arc2d arc1 = FindArc(arcs1, p1, p3, p2, ref pos1);
                Arc2d arc2 = FindArc(arcs2, p1, p3, p2, ref pos2);

                // If either lookup fails, both arcs are rebuilt from Poly2d.Eval at the same three
                // parameters so the pair stays consistent.
                if (arc1 is null || arc2 is null)
                {
                    arc1 = Arc2d.Create3p(pl1.Eval(p1), pl1.Eval(p3), pl1.Eval(p2));
                    arc2 = Arc2d.Create3p(pl2.Eval(p1), pl2.Eval(p3), pl2.Eval(p2));
                }
                
                // An interval whose arcs are both shorter than minlen is dropped by pulling the
                // current breakpoint back to the previous one, so the next interval starts earlier
                // and absorbs the gap. Example: breakpoints 0, 0.5, 0.501, 1 with 0.5-0.501 too
                // short set pars1[2] to 0.5, and the next interval is 0.5-1.
                if (arc1.Length < minlen && arc2.Length < minlen)
                {
                    pars1[i] = pars1[i-1];
                    continue;
                }
                res.Add(new Pair<Arc2d, Arc2d>(arc1, arc2)); 
            }
            return res;
        }

        /// <summary>
        /// Finds the edges of one polyline that contain three fractions and returns the arc through
        /// the points there, or null if any is not bracketed. arcs holds each edge with its start
        /// fraction plus an end entry at 1, so bracketing compares neighbouring starts. Edge
        /// 0.2-0.5 and fraction 0.35 give fac 0.5. The searches share pos and only move forward, so
        /// the fractions must come in ascending order.
        /// </summary>
        private Arc2d FindArc(List<Pair<Arc2d, double>> arcs, double p1, double p2, double p3, ref int pos)
        {
            double nextp = arcs[pos].Second;
            // Rewinds the cursor until its edge starts at or before p1; running past index 0 ends
            // the loop and pos is reset to 0.
            while (nextp > p1)
            {
                pos--;
                if (pos < 0)
                    nextp = 0;
                else
                    nextp = arcs[pos].Second;
            }

            if (pos < 0) pos = 0;

            Point2d pt1 = null;
            Point2d pt2 = null;
            Point2d pt3 = null;
            for (; pos < arcs.Count-1; pos++)
                if (arcs[pos].Second <= p1 && arcs[pos + 1].Second >= p1)
                {
                    double fac1 = (p1 - arcs[pos].Second) / (arcs[pos + 1].Second- arcs[pos].Second);
                    pt1 = arcs[pos].First.Eval(fac1);
                    break;
                }
            for (; pos < arcs.Count-1; pos++)
                if (arcs[pos].Second <= p2 && arcs[pos + 1].Second >= p2)
                {
                    double fac2 = (p2 - arcs[pos].Second) / (arcs[pos + 1].Second - arcs[pos].Second);
                    pt2 = arcs[pos].First.Eval(fac2);
                    break;
                }
            for (; pos < arcs.Count-1; pos++) 
                if (arcs[pos].Second <= p3 && arcs[pos + 1].Second >= p3)
                {
                    double fac3 = (p3 - arcs[pos].Second) / (arcs[pos + 1].Second - arcs[pos].Second);
                    pt3 = arcs[pos].First.Eval(fac3);
                    break;
                }

            if (pt1 is null || pt2 is null || pt3 is null) return null;
            
            return Arc2d.Create3p(pt1, pt2, pt3);
        }

        /// <summary>
        /// Samples tool directions along every edge, using both end vectors plus the bisecting
        /// vectors from Recurse, and returns the smallest and largest angle to -Z among them. A
        /// PartPoly without edges leaves mina at double.MaxValue and maxa at double.MinValue.
        /// </summary>
        private void GetMinMaxAngle(PartPoly pp, out double mina, out double maxa)
        {
            mina = double.MaxValue;
            maxa = double.MinValue;
            List<Vector3d> vecs = new List<Vector3d>();
            for (int i = 0; i < pp.EdgeCount; i++)
            {
                Vector3d v1 = pp[i].ToolDir;
                Vector3d v2 = pp[i + 1].ToolDir;
                Line2d l = new Line2d(pp[i], pp[i + 1]);

                vecs.Add(v1);
                vecs.Add(v2);
                Recurse(pp[i], pp[i + 1], v1, v2, vecs);
            }

            foreach (Vector3d v in vecs)
            {
                double ang = v.Angle(Vector3d.NegZAxis);
                if (ang < mina) mina = ang;
                if (ang > maxa) maxa = ang;
            }
        }

        /// <summary>
        /// Adds the average of v1 and v2 while it differs from either by more than 0.1 degree, then
        /// recurses on both halves. Example: two equal-length vectors 20 degrees apart give
        /// half-angles 10, 5 and so on down to 0.156 degrees, seven levels and 127 added vectors.
        /// </summary>
        void Recurse(Point2d p1, Point2d p2, Vector3d v1, Vector3d v2, List<Vector3d> res)
        {
            Vector3d vres = (v1 + v2) * 0.5;
            double angdiff2 = Math.Max(vres.Angle(v1), vres.Angle(v2));
           
             double ee = 0.1; 
            
            if (angdiff2 > ee * Math.PI / 180)
            {
                res.Add(vres);
               
                Point2d mid1 = new Point2d((p1.x + p2.x) * 0.5, (p1.y + p2.y) * 0.5);
                Recurse(p1, mid1, v1, vres, res);
                Recurse(mid1, p2, vres, v2, res);

            }
        }

        /// <summary>
        /// Returns the cumulative length fraction at each vertex of p, and fills arcs with each
        /// edge and the fraction where it starts, plus an end entry at 1 that lets FindArc bracket
        /// the last edge. Example: edge lengths 2, 3 and 5 give pars 0, 0.2, 0.5, 1 and arcs
        /// starting at 0, 0.2 and 0.5, then the end entry at 1.
        /// </summary>
        private List<double> GetParsPoly(Poly2d p, List<Pair<Arc2d, double>> arcs)
        {
            List<double> pars = new List<double>();
            double totallen = p.Length;
            double partlen = 0;
            pars.Add(0);
            
            double lastfac = 0;
            for (int i = 0; i < p.EdgeCount; i++)
            {
                Arc2d arc = p.Arc(i);
                partlen += arc.Length;
                double fac = partlen / totallen;
                pars.Add(fac);
                arcs.Add(new Pair<Arc2d, double>(arc, lastfac));

                lastfac = fac;
            }
            arcs.Add(new Pair<Arc2d, double>(new Arc2d(), 1));
            return pars;
        }

        

        /// <summary>
        /// Builds preview entities for given cut nodes: both contours as green curves, green lines
        /// along node tool directions and translucent yellow quads between consecutive rulings.
        /// Each ToolDir is added to its top point as is, so the drawing reaches as deep as the
        /// vectors are long; nodes from FixRuled reach z1 - thickness.
        /// </summary>
        public List<Entity> CalcAdvBevel(PartPoly advcut)
        {
            List<Entity> res = new List<Entity>();

            

            res.Add(Eyeshot.ToCurve(p1, z1, Color.Green));
            res.Add(Eyeshot.ToCurve(p2, z2, Color.Green));

            for (int i = 0; i < advcut.NodeCount -1; i++)
            {
                Point3d ptop1 = new Point3d(advcut[i].x, advcut[i].y, z1);
                Point3d ptop2 = new Point3d(advcut[i+1].x, advcut[i+1].y, z1);

                // The first edge draws the ruling at its start node, and every later edge draws
                // the ruling at its end node.
                Point3d ptop = ptop1;
                Point3d pbot = ptop1 + advcut[i].ToolDir;
                if (i > 0)
                {
                    ptop = ptop2;
                    pbot = ptop2 + advcut[i + 1].ToolDir;
                }
                Line l = new Line(ptop.x, ptop.y, ptop.z, pbot.x, pbot.y, pbot.z);
                l.Color = Color.Green;
                l.ColorMethod = colorMethodType.byEntity;
                res.Add(l);

                // Corners run top start, top end, bottom end, bottom start; SplitBentQuad may cut
                // this into strips along the top edge.
                Quad3d q = new Quad3d(ptop1, ptop2, ptop2 + advcut[i + 1].ToolDir, ptop1 + advcut[i].ToolDir);
                List<Quad3d> qs = SplitBentQuad(q);
                foreach (Quad3d q3 in qs)
                {
                    Quad quad = new Quad(q3.Point(0).x, q3.Point(0).y, q3.Point(0).z, q3.Point(1).x, q3.Point(1).y, q3.Point(1).z,
                                         q3.Point(2).x, q3.Point(2).y, q3.Point(2).z, q3.Point(3).x, q3.Point(3).y, q3.Point(3).z);
                    // A strip whose first two corners coincide, with a zero-length top edge, gets
                    // its normal flipped.
                    if (q3.Point(0).Distance(q3.Point(1)) < 0.000001) quad.FlipNormal();

                    quad = new MyQuad(quad);

                    quad.Color = Color.FromArgb(127, Color.Yellow);
                    quad.ColorMethod = colorMethodType.byEntity;

                    res.Add(quad);
                }
            }

            return res;
        }

        /// <summary>
        /// Runs Calculate, rescales every returned ToolDir so its z component is -(z1-z2), and
        /// draws the same entities as the other overload. The thick argument is replaced by z1-z2
        /// for that scaling and reaches Calculate unchanged as origthick.
        /// </summary>
        public List<Entity> CalcAdvBevel(double thick, double acc)
        {
            double origthick = thick;

            thick = z1-z2;
            PartPoly pp1 = Calculate(origthick, acc);
            List<Entity> res = new List<Entity>();
            foreach (PartPoint pt in pp1)
            {
                double scale = -1;
                // Example: thick 10 and ToolDir (1, 0, -5) give scale 2, so the vector becomes (2,
                // 0, -10). A vector with |z| up to 0.0001 is only reversed by scale -1.
                if (Math.Abs(pt.ToolDir.z) > 0.0001) scale = -thick / pt.ToolDir.z;
                pt.ToolDir *= scale; //backward dirs as in Turtle.GFXPath
                
            }

            res.Add(Eyeshot.ToCurve(p1, z1, Color.Green));
            res.Add(Eyeshot.ToCurve(p2, z2, Color.Green));

            


            for (int i = 0; i < pp1.NodeCount-1; i++)
            {
                Point3d ptop1 = new Point3d(pp1[i].x, pp1[i].y, z1);
                Point3d ptop2 = new Point3d(pp1[i + 1].x, pp1[i + 1].y, z1);

                Point3d ptop = ptop1;
                Point3d pbot = ptop1 + pp1[i].ToolDir;
                if (i > 0)
                {
                    ptop = ptop2;
                    pbot = ptop2 + pp1[i + 1].ToolDir;
                }
                Line l = new Line(ptop.x, ptop.y, ptop.z, pbot.x, pbot.y, pbot.z);
                l.Color = Color.Green;
                l.ColorMethod = colorMethodType.byEntity;
                res.Add(l);

                Quad3d q = new Quad3d(ptop1, ptop2, ptop2 + pp1[i + 1].ToolDir, ptop1 + pp1[i].ToolDir);
                List<Quad3d> qs = SplitBentQuad(q);
                foreach (Quad3d q3 in qs)
                {
                    Quad quad = new Quad(q3.Point(0).x, q3.Point(0).y, q3.Point(0).z, q3.Point(1).x, q3.Point(1).y, q3.Point(1).z,
                                         q3.Point(2).x, q3.Point(2).y, q3.Point(2).z, q3.Point(3).x, q3.Point(3).y, q3.Point(3).z);
                    if (q3.Point(0).Distance(q3.Point(1)) < 0.000001) quad.FlipNormal();

                    quad = new MyQuad(quad);

                    quad.Color = Color.FromArgb(127, Color.Yellow);
                    quad.ColorMethod = colorMethodType.byEntity;

                    res.Add(quad);
                }
            }

            return res;
        }


        

        /// <summary>
        /// Returns a copy of pp whose tool vectors are scaled to a z component of -thickness. When
        /// z is negative, each node is first moved along its downward tool direction from the plane
        /// z up to z=0. With z at 0, as z1 always is, only the scaling happens.
        /// </summary>
        public static PartPoly FixRuled(PartPoly pp, double z, double thickness)
        {
            PartPoly pp1 = new PartPoly(pp, true);
            if (z < 0)
            {
                for (int i = 0; i < pp1.NodeCount; i++)
                {
                    Vector3d v = new Vector3d(pp1[i].ToolDir);
                    double ang = v.Angle(Vector3d.ZAxis);
                    // This length gives v a vertical part of |z|. Example: z = -2 with the vector
                    // 120 degrees from +Z gives 4, so the node moves 2 up and about 3.46 sideways.
                    double len = Math.Abs(-z / Math.Cos(ang));

                    
                    v.Normalize();
                    v *= len;

                    Point3d pold = new Point3d(pp1[i].x,  pp1[i].y, z);

                    pold -= v;
                    pp1[i].x = pold.x;
                    pp1[i].y = pold.y;

                }
            }

            for (int i = 0; i < pp1.NodeCount; i++) //toolvector scaling z to 1
            {
                double scale = -1;
                // The factor -thickness/z makes the z component exactly -thickness; a nearly
                // horizontal vector, with |z| up to 0.0001, is only reversed.
                if (Math.Abs(pp1[i].ToolDir.z) > 0.0001) scale = -thickness / pp1[i].ToolDir.z;
                pp1[i].ToolDir *= scale;
            }

            return pp1;
        }



        /// <summary>
        /// Computes the bevel without tool radius through Offset. Unless compensation is off or the
        /// diameter is below 0.001, it then offsets the result by half the diameter with
        /// OffsetToolpath3d4, negating directions on the way in and out. ToolOnRight gives a
        /// negative distance here, the opposite sign to Offset's own convention.
        /// </summary>
        public PartPoly Offset3d5x(double thickness, 
                                   double tooldiameter, 
                                   Compensation comp, 
                                   double acc, double angdiff, double minlen)
        {
            
            PartPoly pp1 = Offset(thickness, 0, comp, acc, angdiff, minlen);

            if (comp == Compensation.Off || tooldiameter < 0.001) return pp1;

            double fac = tooldiameter * 0.5;
            
            if (comp == Compensation.ToolOnRight) fac = -fac;

            List<Cutting5xNode> cuts = new List<Cutting5xNode>();
             

            for (int i = 0; i < pp1.NodeCount; i++)
            {
                Vector3D dir = new Vector3D(pp1[i].ToolDir.x, pp1[i].ToolDir.y, pp1[i].ToolDir.z);
                dir.Negate();
                // Nodes go in on the z=0 top plane and come back with their z dropped.
                Cutting5xNode cut = new Cutting5xNode(new Point3D(pp1[i].x, pp1[i].y, 0), dir);
                cuts.Add(cut);
            }

            cuts = OffsetToolpath3d4.Offset(cuts, fac, false, false);

            pp1 = new PartPoly();
            foreach (Cutting5xNode cut in cuts)
            {
                PartPoint pt = new PartPoint(cut.pt.x, cut.pt.y, 0);
                pt.ToolDir = -cut.CutVector;
                pp1.Add(pt);
            }

            return pp1;
        }

        /// <summary>
        /// Pairs arcs, offsets each pair sideways by half the tool diameter with OffsetArcs (sign
        /// from the compensation side) and subdivides into top and bottom nodes. It trims both with
        /// PoorTrimAdvancedBevel, re-pairs the trimmed polylines through con and subdivides again.
        /// Last come FixRuled, the pass-through BevelCurveFit and a final trim. Offset3d5x passes
        /// diameter 0, which gives fac 0.
        /// </summary>
        public PartPoly Offset(double thickness, double tooldiameter, 
                               Compensation comp, 
                               double acc, double angdiff, double minlen)
        {
            double fac = 0;
            if (comp == Compensation.ToolOnRight) fac =  tooldiameter*0.5;
            else if (comp == Compensation.ToolOnLeft) fac = -tooldiameter*0.5;

            List<Pair<Arc2d, Arc2d>> res = CalcArcs(thickness);

            res = OffsetArcs(res, fac, acc, angdiff, thickness, minlen);

            PartPoly pp1 = new PartPoly();
            PartPoly pp2 = new PartPoly();

            double angerr = 0;
            double accerr = 0;
            double minl = double.MaxValue;
            for (int i = 0; i < res.Count; i++)
            {
                SplitArcs(res[i].First, res[i].Second, acc, angdiff, z1 - z2, minlen, ref angerr, ref accerr, ref minl, pp1, pp2);
            }

            PartPoly converting;
            PartPoly convertingbot;
            
            
            // Top and bottom node lists are trimmed separately with the same 0.2 value before they
            // are paired again.
            converting = BevelOffset.PoorTrimAdvancedBevel(pp1, 0.2, false);
            convertingbot = BevelOffset.PoorTrimAdvancedBevel(pp2, 0.2, false);
            
            // Second pairing of the trimmed lists, with minlen 0 so Divide drops no interval for
            // being short.
            List<Pair<Arc2d, Arc2d>> res1 = CalcArcs(0, converting, convertingbot);
            
            
            PartPoly pp1n  = new PartPoly();
            PartPoly pp2n = new PartPoly();
            
            for (int i = 0; i < res1.Count; i++)
            {
                SplitArcs(res1[i].First, res1[i].Second, acc, angdiff, z1 - z2, minlen, ref angerr, ref accerr, ref minl, pp1n, pp2n);
            }
            
            pp1 = pp1n;

            // With z1 at 0, FixRuled only rescales tool vectors to reach -thickness.
            pp1 = FixRuled(pp1, z1, thickness);

            pp1 = BevelCurveFit(pp1);
            return BevelOffset.PoorTrimAdvancedBevel(pp1, 0.2, false);
        }

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        private PartPoly BevelCurveFit(PartPoly pp)
        {
            return pp;
        }


        /// <summary>
        /// Draws through CadAPI each edge of cutpol in colour col and, at both ends, the XY
        /// projection of its ToolDir in col2, which falls back to col when negative.
        /// </summary>
        public static void PlotPolyWithVectors(PartPoly cutpol, int col, int col2 = -1)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMac(out mat, out mac);

            string ss = @"solid CV3DData_Version_3_00001

";
            if (col2 < 0) col2 = col;
            for (int i = 0; i < cutpol.EdgeCount; i++)
            {
                
                Arc2d arc = cutpol.Arc(i);
                CadAPI.AddArc(arc, col);
                Vector3d v1 = cutpol[i].ToolDir;
                Vector3d v2 = cutpol[i + 1].ToolDir;

                Point2d pt1 = new Point2d(arc.Start.x + v1.x, arc.Start.y + v1.y);
                Point2d pt2 = new Point2d(arc.End.x + v2.x, arc.End.y + v2.y);

                CadAPI.AddLine(arc.Start, pt1, col2);
                CadAPI.AddLine(arc.End, pt2, col2);


                
                
            }

            ss += "endsolid";


        }

        /// <summary>
        /// Formats a quad as two ASCII STL facets, triangles (1,2,4) and (1,4,3), which share the
        /// diagonal 1-4, so the outline runs 1, 2, 4, 3. Every coordinate is shifted by +1000
        /// before normals and vertices are computed. Numbers use Module.NumberFormat with the
        /// invariant culture, so the decimal separator is a point regardless of system locale.
        /// </summary>
        string AddSTL(double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3, double x4, double y4, double z4)
        {
            x1 = x1 + 1000;
            y1 = y1 + 1000;
            z1 = z1 + 1000;
            x2 = x2 + 1000;
            y2 = y2 + 1000;
            z2 = z2 + 1000;
            x3 = x3 + 1000;
            y3 = y3 + 1000;
            z3 = z3 + 1000;
            x4 = x4 + 1000;
            y4 = y4 + 1000;
            z4 = z4 + 1000;

            Point3d pt1 = new Point3d(x1, y1, z1);
            Point3d pt2 = new Point3d(x2, y2, z2);
            Point3d pt3 = new Point3d(x3, y3, z3);
            Point3d pt4 = new Point3d(x4, y4, z4);

            Triangle3d tr1 = new Triangle3d(pt1, pt2, pt4);
            Triangle3d tr2 = new Triangle3d(pt1, pt4, pt3);

            Vector3d n1 = tr1.Normal;
            Vector3d n2 = tr2.Normal;
            string s1 = "facet normal " + "br";
            s1 = s1 + " " + n1.x.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + n1.y.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + n1.z.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 += "      " + "outer loop" + "\n";
            s1 = s1 + "           " + "vertex " + x1.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + y1.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + z1.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 = s1 + "           " + "vertex " + x2.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + y2.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + z2.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 = s1 + "           " + "vertex " + x4.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + y4.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + z4.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 += "      " + "endloop" + "\n";
            s1 += "   " + "endfacet" + "\n";
            s1 = s1 + " " + n2.x.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + n2.y.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + n2.z.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 += "      " + "outer loop" + "\n";
            s1 = s1 + "           " + "vertex " + x1.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + y1.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + z1.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 = s1 + "           " + "vertex " + x4.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + y4.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + z4.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 = s1 + "           " + "vertex " + x3.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + y3.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + z3.ToString(Module.NumberFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n";
            s1 += "      " + "endloop" + "\n";
            s1 += "   " + "endfacet" + "\n";


            return s1;
        }

        /// <summary>
        /// Draws both arcs of every pair in colour p through CadAPI.
        /// </summary>
        private void PlotArcs(List<Pair<Arc2d, Arc2d>> arcs, int p)
        {
            foreach (Pair<Arc2d, Arc2d> p1 in arcs)
            {
                CadAPI.AddArc(p1.First, p);
                CadAPI.AddArc(p1.Second, p);
            }
        }

        /// <summary>
        /// Offsets each arc pair on its own with OffsetDivideArc, then closes gaps between
        /// neighbours. Where one piece's end and the next piece's start differ by more than 1e-6 on
        /// top or bottom, a 10-edge bridge around the shared corner is inserted at the front of the
        /// next piece. A negative off selects the other side and is then used as its magnitude.
        /// Returns all pieces flattened in order.
        /// </summary>
        List<Pair<Arc2d, Arc2d>> OffsetArcs(List<Pair<Arc2d, Arc2d>> arcs, double off, double acc, 
                                            double angdiff, double thick, double minlen)
        {
            bool reversed = off < 0;
            off = Math.Abs(off);
            List<List<Pair<Arc2d, Arc2d>>> res = new();

            for (int i = 0; i < arcs.Count; i++)
            {
                res.Add(OffsetDivideArc(arcs[i].First, arcs[i].Second, off, thick, acc, minlen, reversed));
            }

            List<Pair<Arc2d, Arc2d>> alsoused = new();

            for (int i = 0; i < res.Count; i++)
            {
                if (i > 0)
                {
                    Point2d pend1 = res[i - 1][res[i-1].Count - 1].First.End;
                    Point2d pend2 = res[i - 1][res[i-1].Count - 1].Second.End;
                    Point2d pstart1 = res[i][0].First.Start;
                    Point2d pstart2 = res[i][0].Second.Start;

                    if (pend1.Distance(pstart1) > 0.000001 || pend2.Distance(pstart2) > 0.000001)
                    {
                        Arc2d arct1 = arcs[i - 1].First;
                        Arc2d arct2 = arcs[i].First;
                        Arc2d arcb1 = arcs[i - 1].Second;
                        Arc2d arcb2 = arcs[i].Second;

                        // A top arc shorter than 1e-9 gives no usable tangent, so the bottom arc's
                        // tangent is used, as OffsetDivideArc does.
                        double t1 = arct1.Length < 0.000000001 ? arcb1.EndTangent : arct1.EndTangent;
                        double t2 = arct2.Length < 0.000000001 ? arcb2.StartTangent : arct2.StartTangent;

                        double dif = Calc.AngularDifferance(t1, t2);
                        
                        // When Calc.AngularDifferance reports more than π the angles are swapped,
                        // and t2 is unwrapped above t1 so t increases; the sampled points are
                        // reversed below to undo the swap.
                        if (dif > Math.PI) Calc.Swap(ref t1, ref t2);
                        if (t2 < t1) t2 += 2 * Math.PI;

                        Poly2d polt = new Poly2d();
                        Poly2d polb = new Poly2d();

                        // deltr takes 11 values, 0, 0.1 and so on up to about 1.0; the 1.01 bound
                        // keeps the last step despite rounding in the repeated additions. Each
                        // sample offsets the corner for direction t, and its bottom point is the
                        // offset point plus the unchanged corner ruling.
                        for (double deltr = 0; deltr <= 1.01; deltr += 0.1)
                        {
                            double t = t1 + (t2 - t1) * deltr;
                            Point2d pt1 = GetEllipseCenter(arct1.End, arcb1.End, t, off, thick, reversed);

                            Point3d p3d1 = new Point3d(arct1.End.x, arct1.End.y, 0);
                            Vector3d v3d = new Point3d(arcb1.End.x, arcb1.End.y, -thick) - p3d1;
                            Point3d p3d2 = new Point3d(pt1.x, pt1.y, 0) + v3d;

                            Point2d pt2 = new Point2d(p3d2.x, p3d2.y);

                            polt.Add(pt1);
                            polb.Add(pt2);
                        }

                        if (dif > Math.PI)
                        {
                            polt.Reverse();
                            polb.Reverse();
                        }
                        for (int j = 0; j < polt.EdgeCount; j++)
                        {
                            // Inserting at index j keeps the bridge arcs in order, ahead of the
                            // piece's own arcs.
                            res[i].Insert(j + 0, new Pair<Arc2d, Arc2d>(polt.Arc(j), polb.Arc(j)));
                        }
                    }
                }

                for (int j = 0; j < res[i].Count; j++)
                {
                    
                    alsoused.Add(res[i][j]);
                }
            }

            return alsoused;
        }

        /// <summary>
        /// Builds the same corner bridge as OffsetArcs but appends it to pp: each of the 10 edges
        /// is added as an arc, and its two end nodes get tool directions from GetToolDir, which
        /// point from bottom to top.
        /// </summary>
        private void ConnectArcs(Arc2d t1, Arc2d t2, Arc2d b1, Arc2d b2, PartPoly pp, double thick, double off, bool reversed)
        {
            double atop1 = t1.EndTangent;
            double atop2 = t2.StartTangent;
            double dif = Calc.AngularDifferance(atop1, atop2);
            if (dif > Math.PI) Calc.Swap(ref atop1, ref atop2);
            if (atop2 < atop1) atop2 += 2 * Math.PI;

            Poly2d pol1 = new Poly2d();
            Poly2d pol2 = new Poly2d();
            for (double delt = 0; delt <= 1.01; delt += 0.1)
            {
                double t = atop1 + (atop2 - atop1) * delt;
                Point2d pt1 = GetEllipseCenter(t1.End, b1.End, t, off, thick, reversed);
                Point3d p3d1 = new Point3d(t1.End.x, t1.End.y, 0);
                Vector3d v3d = new Point3d(b1.End.x, b1.End.y, -thick) - p3d1;
                Point3d p3d2 = new Point3d(pt1.x, pt1.y, 0) + v3d;

                Point2d pt2 = new Point2d(p3d2.x, p3d2.y);

                pol1.Add(pt1);
                pol2.Add(pt2);
            }
            if (dif > Math.PI)
            {
                pol1.Reverse();
                pol2.Reverse();
            }

            for (int i = 0; i < pol1.EdgeCount; i++)
            {
                pp.Add(pol1.Arc(i));
                pp[pp.NodeCount-2].ToolDir = GetToolDir(pol1[i], pol2[i], z1, z2);
                pp[pp.NodeCount-1].ToolDir = GetToolDir(pol1[i+1], pol2[i+1], z1, z2);
            }
        }

        /// <summary>
        /// Draws a node's ToolDir, scaled by fac, as its XY projection starting at the node.
        /// </summary>
        private void PlotVector(PartPoint pp, int col, double fac = 1)
        {
            Vector3d v = new Vector3d(pp.ToolDir);
            v *= fac;

            Point3d pt1 = new Point3d(pp.x, pp.y, 0);
            Point3d pt2 = pt1 + v;

            Point2d pp1 = new Point2d(pt1.x, pt1.y);
            Point2d pp2 = new Point2d(pt2.x, pt2.y);

            CadAPI.AddLine(new Line2d(pp1, pp2), col); 
        }

        /// <summary>
        /// Offsets one top and bottom arc pair sideways. Five top points (start, quarter, mid,
        /// three-quarter, end) are moved by GetEllipseCenter, and each bottom point is the moved
        /// top point plus the original ruling there. Arcs through start, mid and end are accepted
        /// when the quarter points lie within acc. Otherwise both arcs are halved and handled
        /// recursively, giving an ordered list of pairs.
        /// </summary>
        List<Pair<Arc2d, Arc2d>> OffsetDivideArc(Arc2d a1, Arc2d a2, double off, double thick, double acc, 
                                               double minlen, bool reversed)
        {
            List<Pair<Arc2d, Arc2d>> res = new ();

            //fit both to one curve, then calculate intermediate points
            double par, parb, par1, par3, par5, par7;
            // The out values of Eval at 0.5, 0.25 and 0.75 serve as direction angles for
            // GetEllipseCenter, next to the start and end tangents.
            a1.Eval(0.5, out par);
            a2.Eval(0.5, out parb);
            Point2d p1 = a1.Eval(0.25, out par1);
            Point2d p3 = a1.Eval(0.75, out par3);

            Point2d p5 = a2.Eval(0.25, out par5);
            Point2d p7 = a2.Eval(0.75, out par7);

            double top1 = a1.StartTangent;
            double top2 = a1.EndTangent;
            // A top arc shorter than 1e-9 has no direction of its own, so every direction comes
            // from the bottom arc.
            if (a1.Length < 0.000000001)  // accuracy for arcs
            {
                
                par = parb;
                par1 = par5;
                par3 = par7;
                top1 = a2.StartTangent;
                top2 = a2.EndTangent;
            }
            

            Point2d op1 = GetEllipseCenter(a1.Start, a2.Start, top1, off, thick, reversed);
            Point2d op2 = GetEllipseCenter(a1.End, a2.End, top2, off, thick, reversed);
            Point2d op3 = GetEllipseCenter(a1.MidPoint, a2.MidPoint, par, off, thick, reversed);

            Point2d op4 = GetEllipseCenter(p1, p5, par1, off, thick, reversed);
            Point2d op5 = GetEllipseCenter(p3, p7, par3, off, thick, reversed);

            Point3d p3_1 = new Point3d(a1.Start.x, a1.Start.y, 0);
            Point3d pm3_1 = new Point3d(a1.End.x, a1.End.y, 0);
            Point3d pm2_1 = new Point3d(a1.MidPoint.x, a1.MidPoint.y, 0);
            Point3d p_1  = new Point3d(p1.x, p1.y, 0);
            Point3d p_2 = new Point3d(p3.x, p3.y, 0);

            Point3d p3_2 = new Point3d(a2.Start.x, a2.Start.y, -thick);
            Point3d pm3_2 = new Point3d(a2.End.x, a2.End.y, -thick);
            Point3d pm2_2 = new Point3d(a2.MidPoint.x, a2.MidPoint.y, -thick);
            Point3d p_3 = new Point3d(p5.x, p5.y, -thick);
            Point3d p_4 = new Point3d(p7.x, p7.y, -thick);

            // Rulings from each top sample down to its bottom sample; they are reapplied unchanged
            // to the offset top points, keeping the bevel angle at each sample.
            Vector3d v1 = p3_2 - p3_1;
            Vector3d v2 = pm3_2 - pm3_1;
            Vector3d v3 = pm2_2 - pm2_1;
            Vector3d v4 = p_3 - p_1;
            Vector3d v5 = p_4 - p_2;

            p3_1 = new Point3d(op1.x, op1.y, 0);
            pm3_1 = new Point3d(op2.x, op2.y, 0);
            pm2_1 = new Point3d(op3.x, op3.y, 0);
            p_1 = new Point3d(op4.x, op4.y, 0);
            p_2 = new Point3d(op5.x, op5.y, 0);

            p3_2 = p3_1 + v1;
            pm3_2 = pm3_1 + v2;
            pm2_2 = pm2_1 + v3;
            p_3 = p_1 + v4;
            p_4 = p_2 + v5;

            Point2d pv31 = new Point2d(p3_2.x, p3_2.y);
            Point2d pv32 = new Point2d(pm3_2.x, pm3_2.y);
            Point2d pv22 = new Point2d(pm2_2.x, pm2_2.y);
            Point2d pv2 = new Point2d(p_3.x, p_3.y);

            Point2d pv1 = new Point2d(p_4.x, p_4.y);

            Arc2d arc1 = Arc2d.Create3p(op1, op3, op2);
            Arc2d arc2 = Arc2d.Create3p(pv31, pv22, pv32);

            // Accepts the fit only if both quarter points lie within acc of the fitted arc, on the
            // top and on the bottom.
            if (arc1.Distance(op4) < acc && arc1.Distance(op5) < acc &&
                arc2.Distance(pv2) < acc && arc2.Distance(pv1) < acc)
            {
                res.Add(new Pair<Arc2d, Arc2d>(arc1, arc2));
            }
            else
            {
                List<Arc2d> topp = a1.Split(0.5);
                List<Arc2d> botp = a2.Split(0.5);

                res.AddRange(OffsetDivideArc(topp[0], botp[0], off, thick, acc, minlen, reversed));
                res.AddRange(OffsetDivideArc(topp[1], botp[1], off, thick, acc, minlen, reversed));
            }

            return res;
        }

        /// <summary>
        /// Returns the centre of an ellipse with semi-axis off/cos(tilt) along the ruling's
        /// horizontal direction and off across it. The ellipse is placed to touch top at the point
        /// whose tangent is parallel to dir; tilt is the ruling's angle from vertical. Example: l 5
        /// and height 10 give a tilt of 26.57 degrees, so off 2 gives a semi-axis of 2.236.
        /// reversed picks the touching point on the other side.
        /// </summary>
        private Point2d GetEllipseCenter(Point2d top, Point2d bot, double dir, double off, double height, bool reversed)
        {
            {
                double l = top.Distance(bot);
                Point2d ell;
                double opp = Math.Atan(l / height);
                double alength = off / Math.Cos(opp);
                double angxy = top.Angle(bot) + Math.PI;
                // A near-vertical ruling (l <= 0.001) has no horizontal direction, so dir stands
                // in. When that direction equals dir within 0.001 rad, the result is top moved by
                // off to one side: +90 degrees when reversed and -90 otherwise.
                if (l <= 0.001) angxy = dir;
                if (Math.Abs(angxy - dir) <= 0.001)
                {
                    if (reversed) return top.Polar(angxy + Math.PI / 2, off);
                    
                    return top.Polar(angxy - Math.PI / 2, off);
                    
                }
                // Works in a frame rotated by -dir, where dir runs along x, so the touching point
                // is an extreme of y on the ellipse.
                ell = top.Polar(angxy, alength);
                ell.Rotate(-dir);
                double impar = 0;
                // impar is the parameter where y is extremal on an ellipse tilted by φ =
                // angxy-dir: tan t = off/(alength·tan φ). pm1 and pm2, half a turn apart, are its
                // lowest and highest points.
                if (alength != 0) impar = Math.Atan(off / (alength * Math.Tan(angxy - dir))); //eval impar
                Point2d pm1 = Eval(ell, alength, off, angxy - dir, impar + Math.PI);
                Point2d pm2 = Eval(ell, alength, off, angxy - dir, impar);
                // Not reversed keeps the higher point and reversed the lower. After rotating back,
                // the centre is shifted by top - res so that point lands on top.
                Point2d res = pm1.y < pm2.y ? pm1 : pm2;
                if (!reversed) res = pm1.y < pm2.y ? pm2 : pm1;

                res.Rotate(dir);
                Vector2d v = top - res;
                ell.Rotate(dir);

                ell.Translate(v.x, v.y);
                return ell;
            }
        }

        /// <summary>
        /// Point at parameter param on an ellipse centred at c, with semi-axis a along direction
        /// angle and semi-axis b perpendicular to it.
        /// </summary>
        Point2d Eval(Point2d c, double a, double b, double angle, double param)
        {
            double angcos = Math.Cos(angle);
            double angsin = Math.Sin(angle);
            double param1 = Math.Cos(param);
            double param2 = Math.Sin(param);
            return new Point2d(c.x + param1 * a * angcos - param2 * b * angsin,
                               c.y + param2 * b * angcos + param1 * a * angsin);
        }
        
        /// <summary>
        /// Cuts a quad into strips along its top edge (corners 0-1) and bottom edge (3-2), at the
        /// same parameters on both. The strip count is the XY distance between corner 1 and corner
        /// 0 shifted by the vector from corner 2 to corner 3, divided by 10 and truncated; below 10
        /// the quad is returned whole. Example: distance 35 gives 3 strips at parameters 0, 1/3 and
        /// 2/3.
        /// </summary>
        List<Quad3d> SplitBentQuad(Quad3d qsplit)
        {
            List<Quad3d> res = new List<Quad3d>();

            Line3d line1 = new Line3d(qsplit.Point(0), qsplit.Point(1));
            Line3d line2 = new Line3d(qsplit.Point(3), qsplit.Point(2));

            Vector3d v = qsplit.Point(3) - qsplit.Point(2);
            Point3d pt3 = line1.Start + v;

            int dividefac = (int) (new Point2d(pt3.x, pt3.y).Distance(new Point2d(line1.End.x, line1.End.y)) / 10);
            double fac = 1.0 / dividefac;
            if (dividefac <= 0)
            {
                res.Add(qsplit);
                return res;
            }
            for (int i = 0; i < dividefac; i++)
            {
                double par1 = i * fac;
                Quad3d q = new Quad3d(line1.Eval(par1), line1.Eval(par1 + fac), line2.Eval(par1 + fac), line2.Eval(par1));
                res.Add(q);
            }
            return res;
        }

        /// <summary>
        /// Calculate fills path as a side effect, so the first read computes it with the material
        /// thickness and accuracy 0.01. Later reads return the cached path until Calculate runs
        /// again or the setter replaces it.
        /// </summary>
        public GFXPath GetPath
        {
            get
            {
                if (path is null)
                {
                    Material2 mat;
                    Machine2 mac;
                    CamAPI.GetMatMacOrDefault(out mat, out mac);
                    Calculate(mat.Thickness, 0.01);
                }
                return path;
            }
            set
            {
                path = value;
            }
        }
    }
}
