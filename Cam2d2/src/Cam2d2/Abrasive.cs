/*
 * Plans cutting feed rates along a toolpath, slowing for corners and tight arcs within per-step
 * acceleration limits. Calculate(PartPoly) either assigns a fixed feed per edge or passes the
 * edges, with quality in point tags, to Calculate(Poly2d), which wraps them as AbrEdge objects.
 * Instance Calculate then runs Speed, Balance and Split in that order: corner speeds and offset
 * trims, then consistent reachable speeds with Backtrack pushing slowdowns backward, then
 * constant-speed pieces. All passes share one AbrQual whose fields change on every query. Each
 * piece becomes an output edge carrying its source edge's chamfer and tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Cam2d2;

namespace Cam2d2
{
    /// Representation of a abrasive waterjet edge and parameters. 
    public class AbrEdge
    {
        public Arc2d Seg;                           // Geometry
        public Quality Qual = Quality.Medium;       // Desired quality
        /// <summary>
        /// Chooses the side IntersectDist offsets to; AutoOnPath turns trimming off for the edge.
        /// </summary>
        public Compensation Comp = Compensation.ToolOnRight; // Compensation
        public double StartAngle;                   // Turn into start
        public double EndAngle;                     // Turn out from end
        public double StartSpeed;                   // Speed at start
        public double EndSpeed;                     // Speed at end
        public double StartThickness;               // Thickness at start
        public double EndThickness;                 // Thickness at end
        public double StartDist;                    // Distance backward from start to modify for intersect
        public double EndDist;                      // Distance forward from end to modify for intersect
        public int OrgSeg = -1;                     // Segment index in original geometry. -1=Virtual

        /// <summary>
        /// Field-by-field copy, used whenever a piece is derived from an edge.
        /// </summary>
        public AbrEdge(AbrEdge e)
        {
            Seg = new Arc2d(e.Seg);
            Qual = e.Qual;
            Comp = e.Comp;
            StartAngle = e.StartAngle;
            EndAngle = e.EndAngle;
            StartSpeed = e.StartSpeed;
            EndSpeed = e.EndSpeed;
            StartThickness = e.StartThickness;
            EndThickness = e.EndThickness;
            StartDist = e.StartDist;
            EndDist = e.EndDist;
            OrgSeg = e.OrgSeg;
        }

        /// <summary>
        /// Builds an unsplit edge with no trims; angles and speeds stay zero until Abrasive.Speed
        /// fills them.
        /// </summary>
        public AbrEdge(Arc2d a, Quality q, Compensation c, double t1, double t2, int id)
        {
            Seg = a;
            Qual = q;
            Comp = c;
            StartThickness = t1;
            EndThickness = t2;
            StartDist = EndDist = 0;
            OrgSeg = id;
        }

        /// <summary>
        /// Cuts at curve parameter param into two copies meeting at Seg.Eval(param). The cut is not
        /// a corner, so the inner ends get angle 0, speed s and no trim, while the outer ends keep
        /// this edge's values.
        /// </summary>
        public void SplitEdge(out AbrEdge e1, out AbrEdge e2, double param, double s)
        {
            Point2d p = Seg.Eval(param);
            e1 = new AbrEdge(this);
            e1.Seg.SetEnd(p);
            e1.EndAngle = 0;
            e1.EndSpeed = s;
            e1.EndDist = 0;
            e2 = new AbrEdge(this);
            e2.Seg.SetStart(p);
            e2.StartAngle = 0;
            e2.StartSpeed = s;
            e2.StartDist = 0;
        }

        // Splits entire polygon in as many subedges as possible with constant
        // target speed
        public LinkList<AbrEdge> Split(AbrQual q)
        {
            // Repeatedly peels a leading piece e1 off the remainder r. The second piece becomes
            // the next r, and whatever is left when no further split is made is appended last; the
            // initial e1 and e2 only serve as ref arguments.
            LinkList<AbrEdge> l = new LinkList<AbrEdge>();
            AbrEdge e1 = new AbrEdge(this);
            AbrEdge e2 = new AbrEdge(this);
            AbrEdge e3, r = new AbrEdge(this);
            double len = Seg.Length;
            while (r.Split(q, ref e1, ref e2))
            {
                double total, l1, l2;
                total = (double)r.Seg.Length;
                l1 = (double)e1.Seg.Length;
                l2 = (double)e2.Seg.Length;
                // Stops when the two pieces together are longer than what they were cut from by
                // more than 0.001, so only cut points lying within the remainder are kept.
                if (l1 + l2 > total + 0.001)
                    break;
                // Every piece keeps the index of the edge it came from.
                e1.OrgSeg = OrgSeg;
                l.AddLast(e1);
                r = new AbrEdge(e2);
            }
            e3 = r;
            e3.OrgSeg = OrgSeg;
            l.AddLast(e3);
            return l;
        }

        // Splits entire piece based on maxacc from last split or start and max speed.
        bool Split(AbrQual q, ref AbrEdge e1, ref AbrEdge e2)
        {
            double a, target, rest, l = (double)Seg.Length, vs = StartSpeed, ve = EndSpeed;

            q.Set(Qual, StartThickness);
            // a is the curvature speed cap: AngleSpeed(0) is High for a straight line, while arcs
            // use RadiusAngle of their radius scaled by ArcFac.
            a = q.AngleSpeed(0, Qual, StartThickness);
            if (!Seg.Linear && Seg.Radius > 0.000001)
                a = q.AngleSpeed((double)Abrasive.RadiusAngle((double)Seg.Radius * q.Mat.ArcFac, StartThickness), Qual, StartThickness);
            // Nothing is split for a zero-length edge or one already at High on both ends.
            if (l <= 0 || (vs >= q.High && ve >= q.High))
                return false;
            // Acceleration phase: one Feed step up, capped by High and a, is tried over the first
            // Acc plus StartDist of the edge. With l 100, Acc 5 and StartDist 2, rest is 93 and
            // the cut falls at parameter 0.07.
            if (vs < q.High - 0.0001 && vs < a - 0.0001)
            {
                target = (double)vs + q.Feed;
                if (target > q.High)
                    target = q.High;
                if (target > a)
                    target = (double)a;
                rest = l - q.Acc - StartDist;
                // The step is taken only if the end speed can still be reached in the remaining
                // length minus EndDist.
                if (q.Reach(target, ve, rest - EndDist, Qual, StartThickness))
                {
                    // A zero remainder would leave a zero-length second piece.
                    if (Math.Abs((double)rest) <= 0.0001)
                        return false;
                    SplitEdge(out e1, out e2, (l - rest) / l, target);
                    return true;
                }
            }
            // Deceleration phase: the cut goes where the slowdown to ve must begin, one Dec step
            // short of the full ramp. EndDist is added because the ramp is measured to the trimmed
            // end, which lies before the segment end.
            if (Math.Abs(vs - ve) < 0.0001)
                return false;
            rest = q.Distance(vs, ve, Qual, StartThickness);
            rest -= q.Dec;
            rest += EndDist;
            if (rest <= 0.000001)
                return false;
            // The first piece runs one Feed step below vs, never below ve.
            target = (double)vs - q.Feed;
            if (target < ve)
                target = (double)ve;
            SplitEdge(out e1, out e2, (l - rest) / l, target);
            return true;
        }

        // Returns modified length for a split
        public double Length
        {
            // Not clamped, so it is negative when the trims exceed the segment; the acc and dec
            // checks in Balance and Backtrack use this value.
            get { return (double)Seg.Length - StartDist - EndDist; }
        }

    };

    /// <summary>
    /// One output piece. Feed is the speed at its start, Feed2 the end speed in AltMode and
    /// otherwise equal to Feed, and Original is the index of the source polygon edge.
    /// </summary>
    public class AbrasiveResult
    {
        public DALVEREX.Genamo.Arc2d Seg;
        public double Feed;
        public Quality Qual;
        public int Original;
        public double Feed2; // The last speed

        public AbrasiveResult()
        {
        }

        public AbrasiveResult(Arc2d s, double f, double f2, Quality q, int id)
        {
            Seg = s;
            Feed = f;
            Feed2 = f2;
            Qual = q;
            Original = id;
        }
    }

    /// Main class for calculating speed regimes and targets for an abrasive
    /// waterjet.
    public class Abrasive
    {
        /// <summary>
        /// Working edge list; Split replaces it with the split pieces.
        /// </summary>
        public LinkList<AbrEdge> Nodes;
        /// <summary>
        /// Shared quality object; each query calls Set, so its fields reflect the last call.
        /// </summary>
        public AbrQual Qual;
        /// <summary>
        /// Compensation distance used by IntersectDist; 0.001 or less disables trimming.
        /// </summary>
        public double Offset;
        /// <summary>
        /// When set, Split reduces each edge to at most three pieces.
        /// </summary>
        public bool AltMode;
        public Material2 Mat;		// Pointer to material
        public Machine2 Mac;		// Pointer to machine

        /// <summary>
        /// Empirical feed-rate estimate. Pressure and abrasive flow come from the machine unless
        /// the selected thickness overrides them, and pressure is capped at the pump maximum.
        /// Larger qual or thick raise fac2 and lower the rate; a zero fac2 becomes 1 and a
        /// non-positive ratio returns 1.
        /// </summary>
        public static double FeedRate(Machine2 mac, Material2 mat, double qual, double thick)
        {
            double wpressure = mac.AWJPressure - mac.AWJPressureLoss;

            if (!mat.SelectedThickness.AWJCuttingPressureByMachine)
                wpressure = mat.SelectedThickness.AWJCuttingPressure;
            if (wpressure > mac.AWJMaxPumpPressure)
                wpressure = mac.AWJMaxPumpPressure;

            double wflow = mac.AWJAbrasiveFlow;

            if (!mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine)
                wflow = mat.SelectedThickness.AWJCuttingAbrasiveFlow;

            double fac = ((double)mac.AWJAbrasiveQuality.Value) * mat.Machinability * Math.Pow(((double)wpressure / 10), 1.594) *        // Bar to MPa
                            Math.Pow(((double)mac.AWJOrifice), 1.374) * Math.Pow((double)wflow, 0.343);

            double fac2 = 788 * ((double)qual) * ((double)thick) * Math.Pow(((double)mac.AWJMixingTube), 0.618);
            if (fac2 == 0) 	// qual = 0, not allowed
                fac2 = 1;
            if (fac / fac2 <= 0)
                return 1;
            return (double)Math.Pow((double)(fac / fac2), 1.15);
        }

        /// <summary>
        /// Turns an arc radius into an equivalent corner angle in radians, relative to thickness t.
        /// r=0 gives 45 degrees and r at or above t gives 3 degrees; r = t/2 gives 45 - 21 = 24
        /// degrees, which AngleSpeed maps midway between Low and High.
        /// </summary>
        public static double RadiusAngle(double r, double t)
        {
            const double lowangle = (double)(3 * Math.PI / 180);
            const double highangle = (double)(45 * Math.PI / 180);

            return (double)(highangle - Math.Min(highangle - lowangle, r / t * (highangle - lowangle)));
        }

        /// <summary>
        /// Stored by the static Calculate; the trimming reads each edge's own Comp instead.
        /// </summary>
        public Compensation comp = Compensation.ToolOnRight;

        public Abrasive(Material2 mt, Machine2 mc)
        {
            Mat = mt;
            Mac = mc;
            Nodes = new LinkList<AbrEdge>();
            Qual = new AbrQual(mt, mc);
        }

        /// <summary>
        /// Builds a separate AbrQual, so the shared Qual is untouched; clamp false skips the
        /// machine min/max limits outside plain water.
        /// </summary>
        public AbrQual GetFeed(Quality qual, double thick, bool clamp = true)
        {
            AbrQual q = new AbrQual(Mat, Mac);
            q.Set(qual, thick, clamp);
            return q;
        }

        /// <summary>
        /// Flow grows with my, the square of the orifice and the square root of pressure; a
        /// pressure at or near zero is replaced by 1.
        /// </summary>
        public static double CalcWFlow(double orfice, double pressure, double my)
        {
            if (pressure <= 0.000001)
                pressure = 1;
            return my * Math.PI * (double)(orfice / 2000) * (orfice / 2000) * (double)Math.Sqrt((double)(pressure * 100000 * 2 / 999.13)) * (double)60000;
        }

        public void Add(AbrEdge e)
        {
            Nodes.AddLast(e);
        }

        /// <summary>
        /// Effective corner angle at the joint: the absolute tangent change, raised to either arc's
        /// RadiusAngle when that is larger, so a tight arc slows the joint like a sharp corner. It
        /// uses Mat.Thickness rather than the edge thickness.
        /// </summary>
        public double AngleDir(AbrEdge e1, AbrEdge e2)
        {
            Vector2d v1 = new Vector2d(Point2d.Origo.Polar(e1.Seg.EndTangent, 1));
            Vector2d v2 = new Vector2d(Point2d.Origo.Polar(e2.Seg.StartTangent, 1));
            double a, a1, a2;
            a = a1 = a2 = Math.Abs(v1.DifferentialAngle(v2));
            if (!e1.Seg.Linear)
                a1 = RadiusAngle(e1.Seg.Radius * Mat.ArcFac, Mat.Thickness);
            if (!e2.Seg.Linear)
                a2 = RadiusAngle(e2.Seg.Radius * Mat.ArcFac, Mat.Thickness);
            return Math.Max(a, Math.Max(a1, a2));
        }

        // Calculates start and end speeds.
        public void Speed()
        {
            // Pi is 180 degrees and maps to Low, so the first edge starts and the last edge ends
            // at the lowest speed.
            double lastAngle = Math.PI;
            AbrEdge e1, e2;
            if (Nodes.Count > 0)
            {
                for (LinkListNode<AbrEdge> node1 = Nodes.First, node2; (object)node1 != null; node1 = node1.Next)
                { // for each
                    double dir = Math.PI;
                    node2 = node1;
                    node2 = node2.Next;
                    if ((object)node2 != null)
                    {
                        e1 = node1.Data;
                        e2 = node2.Data;
                        // The next edge's start values and both trims are set here; its StartAngle
                        // is set again to the same value on the next iteration.
                        dir = AngleDir(e1, e2);
                        e2.StartAngle = dir;
                        e2.StartSpeed = Qual.AngleSpeed(e2.StartAngle, e2.Qual, e2.StartThickness);
                        IntersectDist(e1, e2);
                    }
                    e1 = node1.Data;
                    e1.StartAngle = lastAngle;
                    e1.EndAngle = dir;
                    e1.StartSpeed = Qual.AngleSpeed(e1.StartAngle, e1.Qual, e1.StartThickness);
                    e1.EndSpeed = Qual.AngleSpeed(e1.EndAngle, e1.Qual, e1.StartThickness);
                    lastAngle = dir;
                }
            }
        }

        /// <summary>
        /// The first pass lowers each joint to the smaller of the two speeds meeting there. The
        /// second pass walks forward. An edge that cannot accelerate to its end speed gets a lower
        /// end speed, copied to the next start. An edge that cannot slow down in time gets its
        /// start lowered, and Backtrack carries the change to earlier edges.
        /// </summary>
        public void Balance()
        {
            double maxspeed;

            if (Nodes.Count <= 0)
                return;
            LinkListNode<AbrEdge> it2;
            for (LinkListNode<AbrEdge> it1 = Nodes.First; (object)it1 != null; it1 = it1.Next)
            {
                it2 = it1;
                it2 = it2.Next;
                if ((object)it2 == null)
                    break;
                it1.Data.EndSpeed = it2.Data.StartSpeed = Math.Min(it1.Data.EndSpeed, it2.Data.StartSpeed);
            }

            for (LinkListNode<AbrEdge> it1 = Nodes.First; (object)it1 != null; it1 = it1.Next)
            {
                it2 = it1;
                it2 = it2.Next;
                double startSpeed = it1.Data.StartSpeed;
                double endSpeed = it1.Data.EndSpeed;
                double length = it1.Data.Length;
                if (startSpeed < endSpeed)
                { // acc
                    maxspeed = Qual.MaxAcc(startSpeed, length, it1.Data.Qual, it1.Data.StartThickness);
                    if (!it1.Data.Seg.Linear && it1.Data.Seg.Radius < it1.Data.StartThickness)
                        maxspeed = Math.Min(maxspeed, endSpeed);
                    if (maxspeed < endSpeed)
                    {
                        it1.Data.EndSpeed = maxspeed;
                        if ((object)it2 != null)
                            it2.Data.StartSpeed = maxspeed;
                    }
                }
                else if (startSpeed > endSpeed)
                { // dec
                    maxspeed = Qual.MaxDec(startSpeed, length, it1.Data.Qual, it1.Data.StartThickness);
                    if (maxspeed > endSpeed)
                    {
                        // Math.Min keeps the start from rising. With Dec 5 and Feed 2, an end
                        // speed of 10 over length 25 allows a start of at most 10 + 4 * 2 = 18.
                        it1.Data.StartSpeed = Math.Min(startSpeed, Qual.BestDec(endSpeed, length, it1.Data.Qual, it1.Data.StartThickness));
                        Backtrack(it1);
                    }
                }
            }
        }

        // Splits each edge in smaller parts. Results are stored in new AbrEdge list.

        public void Split()
        {
            List<AbrEdge> p;
            LinkList<AbrEdge> l, ll;
            l = new LinkList<AbrEdge>();
            int it = 1;
            for (LinkListNode<AbrEdge> node = Nodes.First; (object)node != null; node = node.Next)
            { // Node > Split
                ll = node.Data.Split(Qual);
                // AltMode keeps a ramp in, the first interior piece faster than both neighbours,
                // and a ramp out, each stretched to meet the next. Without such a peak, two pieces
                // remain: when speed rises, the first is extended to the last, otherwise the last
                // is extended back to the first. A single piece is replaced by a copy of the whole
                // edge.
                if (AltMode)
                {
                    p = new List<AbrEdge>();
                    foreach (AbrEdge iter2 in ll)
                    {
                        p.Add(new AbrEdge(iter2));
                    }
                    int pos = -1;
                    for (int i = 1; i < p.Count - 1; ++i)
                    {
                        if (p[i].StartSpeed > p[i - 1].StartSpeed && p[i].StartSpeed > p[i + 1].StartSpeed)
                        {
                            pos = i;
                            break;
                        }
                    }

                    ll.Clear();
                    if (pos < 0)
                    {
                        if (p.Count > 1)
                        {
                            if (p[1].StartSpeed > p[0].StartSpeed)
                            {
                                AbrEdge ein, eut;
                                ein = p[0];
                                eut = p[p.Count - 1];
                                ein.EndSpeed = eut.StartSpeed;
                                ein.Seg.SetEnd(eut.Seg.Start);
                                ll.AddLast(ein);
                                ll.AddLast(eut);
                            }
                            else
                            {
                                AbrEdge ein, eut;
                                ein = p[0];
                                eut = p[p.Count - 1];
                                ein.EndSpeed = eut.StartSpeed;
                                eut.Seg.SetStart(ein.Seg.End);
                                ll.AddLast(ein);
                                ll.AddLast(eut);
                            }
                        }
                        else
                            ll.AddLast(new AbrEdge(node.Data));
                    }
                    else
                    {
                        AbrEdge ein, med, eut;
                        ein = p[0];
                        med = p[pos];
                        eut = p[p.Count - 1];
                        ein.EndSpeed = med.StartSpeed;
                        // The peak piece holds one constant speed, which also becomes the
                        // ramp-out's start speed.
                        med.EndSpeed = med.StartSpeed;
                        eut.StartSpeed = med.EndSpeed;
                        ein.Seg.SetEnd(med.Seg.Start);
                        eut.Seg.SetStart(med.Seg.End);

                        ll.AddLast(ein);
                        ll.AddLast(med);
                        ll.AddLast(eut);
                    }
                }

                // Copies go into the new list, which replaces Nodes after all edges are done.
                foreach (AbrEdge iter2 in ll)
                {
                    l.AddLast(new AbrEdge(iter2));
                }
                it++;
            }
            Nodes = l;
        }
        #region Original
        /// <summary>
        /// With tool compensation, the offset paths of e1 and e2 can cross before the joint. Both
        /// segments are offset to the compensation side; if the offset ends already meet within
        /// 0.001, or the offset curves do not intersect, no trim is set.
        /// </summary>
        public void IntersectDist(AbrEdge e1, AbrEdge e2)
        {
            if (Offset <= 0.001 || e1.Comp == Compensation.AutoOnPath)
                return;
            double loff = e1.Comp == Compensation.ToolOnLeft ? -Offset : Offset;
            Arc2d a = new Arc2d(e1.Seg);
            Arc2d b = new Arc2d(e2.Seg);
            Arc2d a2 = a.Offset(loff);
            Arc2d b2 = b.Offset(loff);
            if (a2.End.Distance(b2.Start) <= 0.001)
            {
                return;
            }
            List<Point2d> l = Intersect2d.ArcArc(a2, b2);
            if (l.Count <= 0)
            {
                return;
            }
            Point2d ins, pos1, pos2;
            // With several intersections, a2 is cut at the first and the last one, and the point
            // that leaves the longer piece of a2 is kept.
            if (l.Count == 1)
                ins = l[0];
            else
            {
                Arc2d cc1 = new Arc2d(a2);
                Arc2d cc2 = new Arc2d(a2);
                cc1.SetEnd(l[0]);
                cc2.SetEnd(l[l.Count - 1]);
                ins = l[0];
                if (cc1.Length < cc2.Length)
                    ins = l[l.Count - 1];
            }
            // The intersection is stepped back by the offset, perpendicular to each offset curve,
            // to find the matching points on the original e1 and e2.
            if (a2.Linear)
                pos1 = ins.Polar((double)(a2.Start.Angle(a2.End) - Math.PI * 0.5), -loff);
            else
                pos1 = ins.Polar((double)(a2.Tangent(ins) - Math.PI * 0.5), -loff);
            if (b2.Linear)
                pos2 = ins.Polar((double)(b2.Start.Angle(b2.End) - Math.PI * 0.5), -loff);
            else
                pos2 = ins.Polar((double)(b2.Tangent(ins) - Math.PI * 0.5), -loff);
            // a now runs from that point to e1's end and b from e2's start to its point; these
            // lengths become the trims that Length subtracts.
            a.SetStart(pos1);
            b.SetEnd(pos2);
            e1.EndDist = a.Length;
            e2.StartDist = b.Length;
        }
        #endregion

        public void Clear()
        {
            Nodes.Clear();
        }

        /// <summary>
        /// Loads the given edges, adding the same AbrEdge objects rather than copies, and runs the
        /// passes in dependency order. Balance needs the speeds and trims from Speed, and Split
        /// needs balanced end speeds; the method returns true in every case.
        /// </summary>
        public bool Calculate(LinkList<AbrEdge> pl)
        {
            Clear();
            for (LinkListNode<AbrEdge> node = pl.First; (object)node != null; node = node.Next)
            { // for each p
                Nodes.AddLast(node.Data);
            }
            Speed();
            Balance();
            Split();
            return true;
        }
        /// <summary>
        /// Draws each edge colored from blue at the lowest start speed to red at the highest, and
        /// prints its speed, raw length and trimmed length; at the top speed c = (int)255.5 = 255.
        /// </summary>
        private void Plot()
        {
            double minspeed, maxspeed;

            minspeed = double.MaxValue;
            maxspeed = double.MinValue;
            foreach (AbrEdge iter in Nodes)
            {
                if (iter.StartSpeed < minspeed)
                    minspeed = iter.StartSpeed;
                if (iter.StartSpeed > maxspeed)
                    maxspeed = iter.StartSpeed;
            }
            CoreAPI.WriteLine("Calculating feed for: " + Qual.Feed.ToString() + "/" + Qual.Dec.ToString());
            foreach (AbrEdge iter in Nodes)
            {
                Arc2d a = iter.Seg;
                int c = (int)((double)(iter.StartSpeed - minspeed) / (double)(maxspeed - minspeed) * (double)(255.5));
                Color r = Color.FromArgb(c, 0, 255 - c);
                CadAPI.AddArc(a, -ColorUtil.ColorToRGB(r));
                CoreAPI.WriteLine((iter.StartSpeed).ToString() + " Dist: " + iter.Seg.Length.ToString() + " LenMod: " + iter.Length.ToString());
            }
        }

        /// <summary>
        /// Carries a lowered start speed of it back to earlier edges. The previous edge's end is
        /// lowered to match. If that edge accelerates and cannot reach the new end, its end is
        /// lowered instead. If it decelerates and cannot slow enough, its start drops to the
        /// BestDec bound and the walk recurses. It stops at the first node or when the previous end
        /// was already low enough.
        /// </summary>
        public void Backtrack(LinkListNode<AbrEdge> it)
        {
            double startSpeed, w, endSpeed, maxspeed, length;

            if ((object)it == (object)Nodes.First)
                return;
            startSpeed = it.Data.StartSpeed;
            it = it.Prev;
            w = it.Data.StartSpeed;
            endSpeed = it.Data.EndSpeed;
            length = it.Data.Length;
            if (endSpeed <= startSpeed)
                return;
            it.Data.EndSpeed = endSpeed = startSpeed;
            if (w < endSpeed)
            { // acc
                maxspeed = Qual.MaxAcc(w, length, it.Data.Qual, it.Data.StartThickness); ;
                if (!it.Data.Seg.Linear && it.Data.Seg.Radius < it.Data.StartThickness)
                    maxspeed = Math.Min(maxspeed, endSpeed);
                if (maxspeed < endSpeed)
                {
                    it.Data.EndSpeed = maxspeed;
                    return;
                }
            }
            else if (w > endSpeed)
            { // dec
                maxspeed = Qual.MaxDec(w, length, it.Data.Qual, it.Data.StartThickness);
                if (maxspeed > endSpeed)
                {
                    it.Data.StartSpeed = Math.Min(w, Qual.BestDec(endSpeed, length, it.Data.Qual, it.Data.StartThickness));
                    Backtrack(it);
                }
            }
        }

        // Returns a list of AbrasiveResult objects for all final offset arc segments.
        public static List<AbrasiveResult> Calculate(Poly2d pl, Compensation comp, double radius, Material2 mat, Machine2 mac, bool altmode)
        {
            List<AbrasiveResult> r = new List<AbrasiveResult>();
            Abrasive abr = new Abrasive(mat, mac);
            abr.comp = comp;
            abr.Offset = radius;
            abr.AltMode = altmode;
            LinkList<AbrEdge> a = new LinkList<AbrEdge>();
            // Create AbrEdge sequence from polygon
            for (int i = 0; i < pl.EdgeCount; ++i)
            {
                Arc2d arc = pl.Arc(i);
                // Each edge's quality is read from the Tag of its start point, so callers must
                // fill the tags; values outside 0 to XFine throw.
                Quality qual = (Quality)pl.Points[i].Tag;
                if (qual < 0 || qual > Quality.XFine)
                {
                    throw new Exception("Invalid/missing quality in poly!");
                }
                // Both thickness values come from the material; OrgSeg records the source index,
                // used later to copy chamfer and tag.
                AbrEdge e = new AbrEdge(arc, qual, comp, mat.Thickness, mat.Thickness, i);
                e.OrgSeg = i;
                a.AddLast(e);
            }
            if (!abr.Calculate(a))
                return r;
            LinkListNode<AbrEdge> it;
            for (it = abr.Nodes.First; (object)it != null; it = it.Next)
            {
                // Only AltMode reports a separate end speed; otherwise the piece gets one constant
                // feed.
                if (altmode)
                    r.Add(new AbrasiveResult(new Arc2d(it.Data.Seg), it.Data.StartSpeed, it.Data.EndSpeed, it.Data.Qual, it.Data.OrgSeg));
                else
                    r.Add(new AbrasiveResult(new Arc2d(it.Data.Seg), it.Data.StartSpeed, it.Data.StartSpeed, it.Data.Qual, it.Data.OrgSeg));
            }
            return r;
        }

        /// <summary>
        /// Machine types and speed modes without ramping get a copy of the contour with one fixed
        /// feed per edge, chosen by machine type and, for lasers, by quality. Otherwise half the
        /// tool diameter becomes the compensation offset, and SpeedMode.ByMachine selects AltMode.
        /// </summary>
        public static PartPoly Calculate(PartPoly pp, Compensation comp, Material2 mat, Machine2 mac)
        {
            double rad = mac.ToolDiameter * 0.5;
            bool altmode = mac.SpeedMode == SpeedMode.ByMachine;
            PartPoly r2 = new PartPoly();
            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == SpeedMode.Dynamic || mac.Type == MachineType.LASER
                    || mac.Type == MachineType.PLASMA || mac.Type == MachineType.GAS || (mac.Type == MachineType.WATER
                        && !mat.SelectedThickness.WaterSlowDownInCorners))
            {
                r2 = new PartPoly(pp, true);
                for (int i = 0; i < r2.EdgeCount; ++i)
                {
                    // A Dynamic speed mode is changed to FixedSpeed on the machine object itself,
                    // so the change remains after this call.
                    if (mac.SpeedMode == SpeedMode.Dynamic)
                        mac.SpeedMode = SpeedMode.FixedSpeed;
                    if (mac.Type == MachineType.AWJ)
                        r2[i].Feed = mat.SelectedThickness.AWJFixedSpeed;
                    else if (mac.Type == MachineType.WATER)
                        r2[i].Feed = mat.SelectedThickness.WaterCuttingSpeed;
                    else if (mac.Type == MachineType.PLASMA)
                        r2[i].Feed = 100;
                    else if (mac.Type == MachineType.GAS)
                        r2[i].Feed = mat.SelectedThickness.OxyfuelCuttingSpeed;
                    else if (mac.Type == MachineType.LASER)
                    {
                        if (r2[i].Quality == Quality.XRough)
                            r2[i].Feed = mat.SelectedThickness.LaserCuttingSpeedXFast;
                        else if (r2[i].Quality == Quality.Rough)
                            r2[i].Feed = mat.SelectedThickness.LaserCuttingSpeedFast;
                        else if (r2[i].Quality == Quality.Medium)
                            r2[i].Feed = mat.SelectedThickness.LaserCuttingSpeedMedium;
                        else if (r2[i].Quality == Quality.Fine)
                            r2[i].Feed = mat.SelectedThickness.LaserCuttingSpeedSlow;
                        else if (r2[i].Quality == Quality.XFine)
                            r2[i].Feed = mat.SelectedThickness.LaserCuttingSpeedXSlow;
                    }
                }
                return r2;
            }
            // Quality is passed through the point tags that the Poly2d overload reads.
            Poly2d pl = pp.ToPoly();
            for (int i = 0; i < pp.EdgeCount; ++i)
                pl[i].Tag = (int)pp[i].Quality;
            List<AbrasiveResult> r = Calculate(pl, comp, rad, mat, mac, altmode);
            PartPoly p = new PartPoly();
            // Each result piece becomes its own edge, so the returned contour can have more edges
            // than pp; chamfer and tag come from the source edge through Original.
            foreach (AbrasiveResult arc in r)
            {
                p.Add(arc.Seg);
                int loc = p.EdgeCount - 1;
                p[loc].Feed = arc.Feed;
                p[loc].Quality = arc.Qual;
                p[loc].Chamfer = pp[arc.Original].Chamfer;
                p[loc].Tag = pp[arc.Original].Tag;
            }
            return p;
        }

    };
}
