/*
 * Holds a 3D path as an ordered list of Genamo arcs and lines, and maps a global parameter from 0
 * to 1 to positions, tangents, splits and closest points, all measured by cumulative arc length.
 * Arcs come from arc-fitting Eyeshot curves, from a Genamo polyline, or from arcs or polylines
 * appended later. The total length and the extents are cached and updated by every mutator. They
 * must stay in step with the arc list, because Tangent, Eval, Param and Split all divide by the
 * cached length. A spatial grid plus a start-length table are built lazily for closest-point
 * queries and dropped whenever the geometry is replaced.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Genamo = DALVEREX.Genamo;
using Point3D = devDept.Geometry.Point3D;


namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// A 3D polyline made of arcs and lines.
    /// </summary>
    public class Poly3D
    {
        /// <summary>
        /// Bounding box in Eyeshot coordinates, grown from each arc's min and max corners as arcs
        /// are added.
        /// </summary>
        public Extents3d Extents { get; set; } = new Extents3d();
        private List<Genamo.Arc3d> arcs = new List<Genamo.Arc3d>();
        /// <summary>
        /// Cached sum of arc lengths, the denominator of every normalized parameter in this class.
        /// </summary>
        private double length = 0;

        /// <summary>
        /// Spatial index over the arcs, built by CalcGrid on the first grid query; null means it
        /// must be rebuilt.
        /// </summary>
        GeometryGrid3d<Genamo.Arc3d> Grid;
        /// <summary>
        /// Maps each arc to the arc length accumulated before it, so a local closest point converts
        /// to a global distance along the path.
        /// </summary>
        Dictionary<Arc3d, double> Dict;

        public Poly3D(List<ICurve> curves, double acc = 0.0001)
        {
            // The default accuracy is used both as the chord tolerance for regenerating the curves
            // and as the arc-fitting tolerance.
            Construct(curves, acc);
        }

        void Construct(List<ICurve> curves, double acc)
        {
            Poly3d poly = new Poly3d();

            foreach (ICurve c in curves)
            {
                // Each curve must also be an Eyeshot Entity, otherwise this cast throws
                // InvalidCastException; Regen fills Vertices with a polyline approximation at the
                // given accuracy.
                Entity ent = (Entity)c;
                ent.Regen(acc);

                foreach (devDept.Geometry.Point3D pt in ent.Vertices)
                {
                    poly.Add(new Point3d(pt.X, pt.Y, pt.Z));
                }
            }

            // The collected vertices of all curves form one Genamo polyline, which is refitted
            // into arcs and lines; fitted pieces no longer than 1e-12 are dropped, so they affect
            // neither length nor extents.
            foreach (Genamo.Arc3d a in ArcFit3d.Execute(poly, acc))
            {
                double l = a.Length;

                if (l > 1e-12)
                {
                    arcs.Add(a);
                    length += l;
                    Extents.Append(ToPoint3D(a.Extents.MinPoint));
                    Extents.Append(ToPoint3D(a.Extents.MaxPoint));
                }
            }
        }

        /// <summary>
        /// Empty polyline.
        /// </summary>
        public Poly3D()
        {

        }

        /// <summary>
        /// Convert a genamo poly3d.
        /// </summary>
        public Poly3D(Poly3d p)
        {
            // Consecutive nodes become straight segments built from two points; a polyline with
            // fewer than two nodes gives an empty Poly3D.
            for (int a = 1; a < p.NodeCount; a++)
            {
                Add(new Arc3d(p[a - 1], p[a]));
            }
        }

        /// <summary>
        /// All points are the same.
        /// </summary>
        public Poly3D(Point3D pos)
        {
            Point3d p = new Point3d(pos.X, pos.Y, pos.Z);
            // A single degenerate arc keeps Start and End defined and equal to the point, while
            // Length stays 0.
            arcs.Add(new Arc3d(p, p));
            Extents.Append(pos);
        }

        public Poly3D(Poly3D other)
        {
            length = other.length;
            Extents = new Extents3d(other.Extents);

            foreach (Genamo.Arc3d a in other.arcs)
            {
                // New Arc3d objects are built from each source arc; the grid is not carried over
                // and is rebuilt on demand.
                arcs.Add(new Arc3d(a));
            }
        }

        public Poly3D(List<Genamo.Arc3d> arcs)
        {
            foreach (Genamo.Arc3d a in arcs)
            {
                Add(a);
            }
        }

        public void CalcGrid()
        {
            // Start lengths are recorded in list order, for example arcs of length 2, 3 and 5 get
            // 0, 2 and 5.
            Dict = new Dictionary<Arc3d, double>();

            Genamo.Extents3d extent = new Genamo.Extents3d();
            double c1 = 0;

            foreach (Arc3d a in arcs)
            {
                Dict[a] = c1;
                extent.Append(a.Extents);
                c1 += a.Length;
            }

            // The grid covers the union of all arc extents and is built with the setting 100.
            Grid = new GeometryGrid3d<Arc3d>(extent, 100);

            foreach (Arc3d a in arcs)
            {
                Grid.Add(a);
            }
        }

        public void Add(Arc3d a)
        {
            // Length and extents are updated here but Grid is left as is, so an existing grid does
            // not include this arc.
            arcs.Add(a);
            length += a.Length;
            Extents.Append(ToPoint3D(a.Extents.MinPoint));
            Extents.Append(ToPoint3D(a.Extents.MaxPoint));
        }

        /// <summary>
        /// Append the arcs of another polyline.
        /// </summary>
        public void Add(Poly3D pl)
        {
            foreach (Genamo.Arc3d a in pl.arcs)
            {
                // The arcs are shared with the other polyline rather than rebuilt, and its extents
                // are merged in one step.
                arcs.Add(a);
                length += a.Length;
            }

            Extents.Append(pl.Extents);
        }

        public void Clear()
        {
            arcs.Clear();
            length = 0;
            Grid = null;
            Extents = new Extents3d();
        }

        /// <summary>
        /// Index is zero-based in list order; an out-of-range index throws from the list.
        /// </summary>
        public Genamo.Arc3d Arc(int idx)
        {
            return arcs[idx];
        }

        public double Length => length;

        public int EdgeCount => arcs.Count;

        Point3D ToPoint3D(Point3d pt) => new Point3D(pt.x, pt.y, pt.z);
        Vector3D ToVector3D(Vector3d v) => new Vector3D(v.x, v.y, v.z);

        // this gets the tangent of the very first arc.
        public Vector3D StartTangent => ToVector3D(arcs[0].Tangent(0));
        /// <summary>
        /// Unit of the parameter is the last arc's own 0 to 1 range; throws on an empty polyline
        /// just like StartTangent.
        /// </summary>
        public Vector3D EndTangent => ToVector3D(arcs[arcs.Count - 1].Tangent(1));

        /// <summary>
        /// Tangent at parameter point.
        /// </summary>
        /// <param name="param">0 to 1</param>
        public Vector3D Tangent(double param)
        {
            // The parameter is clamped to 0..1, so a tangent never extrapolates past the ends.
            if (param <= 0)
            {
                param = 0;
            }
            else if (param >= 1)
            {
                param = 1;
            }

            // step through the geometry until we hit the arc that covers the parametric position that we want.

            double accLen = 0;

            for (int a = 0; a < EdgeCount; a++)
            {
                Genamo.Arc3d ar = arcs[a];
                double len = ar.Length;

                // Zero-length arcs are skipped because they have no tangent and add nothing to the
                // accumulated length.
                if (len <= 0)
                {
                    continue;
                }

                double fraction = (accLen + len) / this.Length;

                // Fraction is the global parameter at this arc's end; the small slack keeps a
                // parameter that sits on an arc's end from falling to the next arc through
                // rounding.
                if (fraction >= param - 1.0e-9)
                {
                    double prevFraction = accLen / this.Length;
                    // Rescales to the arc's local range, for example arcs of length 3 and 1 with
                    // param 0.5 give fraction 0.75 and param2 = 0.5 / 0.75 = 0.667 on the first
                    // arc.
                    double param2 = (param - prevFraction) / (fraction - prevFraction);

                    if (param2 < 1.0e-6)
                    {
                        // At an arc's start the tangent is averaged with the previous non-zero
                        // arc's end tangent, smoothing the kink at the joint; at the polyline's
                        // open start only this arc is used.
                        Arc3d prevArc = GetNextNonZeroCurve(a, -1);

                        if (prevArc != null)
                        {
                            return ToVector3D((ar.Tangent(0) + prevArc.Tangent(1)) * 0.5);
                        }
                        else
                        {
                            return ToVector3D(ar.Tangent(0));
                        }
                    }
                    else if (param2 > 0.999999)
                    {
                        // With arcs of length 3 and 1 and param 0.75, param2 is exactly 1, so the
                        // first arc's end tangent is averaged with the second arc's start tangent.
                        Arc3d nextArc = GetNextNonZeroCurve(a, 1);

                        if (nextArc != null)
                        {
                            return ToVector3D((ar.Tangent(1) + nextArc.Tangent(0)) * 0.5);
                        }
                        else
                        {
                            return ToVector3D(ar.Tangent(1));
                        }
                    }
                    else
                    {
                        return ToVector3D(ar.Tangent(param2));
                    }
                }

                accLen += len;
            }

            // Only reached if no arc matched, for example when every arc has zero length.
            return ToVector3D(arcs[arcs.Count - 1].Tangent(1));
        }

        Arc3d GetNextNonZeroCurve(int i, int inc)
        {
            // Searching in direction inc, an open polyline returns null when it runs past either
            // end, while a closed one wraps around with Mod and stops on returning to i.
            bool closed = Closed;

            for (int a = i + inc; a != i; a += inc)
            {
                if (a < 0 && !closed)
                {
                    return null;
                }
                if (a >= this.EdgeCount && !closed)
                {
                    return null;
                }

                // The loop variable itself is wrapped, so for a closed polyline of 4 edges
                // searching backward from 0 it continues at 3.
                a = BevAPI.Mod(a, EdgeCount);

                if (arcs[a].Length > 0)
                {
                    return arcs[a];
                }
            }

            return null;
        }

        public Point3D Start
        {
            get
            {
                // Returns null rather than throwing on an empty polyline, so callers such as
                // Closed and Split must handle that.
                if (EdgeCount <= 0)
                {
                    return null;
                }

                return ToPoint3D(arcs[0].StartPoint);
            }
        }


        public Point3D End
        {
            get
            {
                if (EdgeCount <= 0)
                {
                    return null;
                }

                return ToPoint3D(arcs[arcs.Count - 1].EndPoint);
            }
        }
        public bool Closed
        {
            get
            {
                // Polylines shorter than 1e-6 count as open even though their start and end
                // coincide, which also keeps the single-point polyline open.
                if (Length < 1.0e-6)
                {
                    return false;
                }

                return (Start.DistanceTo(End) < 1.0e-6);
            }
        }


        /// <summary>
        /// Evaluate the polyline.
        /// </summary>
        /// <param name="param">0 to 1</param>
        public Point3D Eval(double param)
        {
            if (EdgeCount == 0)
            {
                // Unlike Start and End, evaluation refuses an empty polyline.
                throw new Exception("Eval failed.");
            }

            if (param < 0)
            {
                if (Closed)
                {
                    // A closed path is periodic, so adding whole turns maps for example -0.25 to
                    // 0.75.
                    for (; param < 0; param += 1)
                    {

                    }
                }
                else
                {
                    // An open path extends straight along its start tangent: with Length 10 and
                    // param -0.1 the result is Start plus StartTangent scaled by -1.
                    return Start + (StartTangent * (Length * param));
                }
            }
            else if (param > 1)
            {
                if (Closed)
                {
                    for (; param > 1; param -= 1)
                    {

                    }
                }
                else
                {
                    // Likewise past the end, param 1.2 on Length 10 gives End plus EndTangent
                    // scaled by 2.
                    return End + (EndTangent * (Length * (param - 1)));
                }
            }

            if (param <= 0)
            {
                return Start;
            }

            // Converts the global parameter to a distance, then walks arcs until the one
            // containing it, for example arcs 2 and 3 with param 0.7 give pos 3.5 and local
            // parameter (3.5 - 2) / 3 = 0.5 on the second arc.
            double pos = Length * param;
            double accLen = 0;

            for (int a = 0; a < EdgeCount; a++)
            {
                Genamo.Arc3d ar = arcs[a];
                double len = ar.Length;

                // An exact hit on an arc's end returns its end point directly, which also handles
                // zero-length arcs without dividing by their length.
                if ((accLen + len) == pos)
                {
                    return ToPoint3D(ar.EndPoint);
                }
                else if ((accLen + len) < pos)
                {
                    accLen += len;
                }
                else
                {
                    return ToPoint3D(ar.Eval((pos - accLen) / len));
                }
            }

            return End;
        }


        public double Param(Point3D p)
        {
            // Eyeshot has its own point class so we need to convert
            Point3d pt = new Point3d(p.X, p.Y, p.Z);

            if (EdgeCount == 0)
            {
                throw new Exception("ImpLine is Empty");
            }

            double accumulateLength = 0;
            int count = EdgeCount;

            for (int a = 0; a < count; a++)
            {
                Genamo.Arc3d ar = arcs[a];

                // The first arc within 0.0001 of the point wins, so a point on a joint maps to the
                // earlier arc's end.
                if (ar.Distance(pt) <= 0.0001)
                {
                    double len = Length;

                    // this happens with very tiny lines.
                    if (len < 1e-09)
                    {
                        return 0;
                    }

                    // Treats the arc's own Param as a fraction of its length: arcs 2 and 3 with
                    // the point halfway along the second give (2 + 1.5) / 5 = 0.7.
                    return (accumulateLength + (ar.Param(pt) * ar.Length)) / len;
                }

                accumulateLength += ar.Length;
            }

            // Callers such as Flatten rely on the point lying within tolerance of some arc,
            // otherwise this throws.
            throw new Exception("Point is not on Poly3D");
        }

        /// <summary>
        /// Best fit plane through the polyline points.
        /// </summary>
        internal Plane Plane()
        {
            // Samples the start, then every arc's midpoint and end point, so curved arcs
            // contribute an interior point to the fit.
            List<Point3D> pts = new List<Point3D>();
            pts.Add(Start);

            foreach (Arc3d ar in this.arcs)
            {
                pts.Add(ToPoint3D(ar.MidPoint));
                pts.Add(ToPoint3D(ar.EndPoint));
            }

            return BevAPI.FindBestPlane(pts);

        }

        /// <summary>
        /// Split poly into two pieces.
        /// </summary>
        /// <param name="param">0 to 1</param>
        public List<Poly3D> Split(double param)
        {
            List<Poly3D> output = new List<Poly3D>();

            // Out-of-range parameters return a single-point polyline at the matching end plus a
            // full copy, so the result always has two entries.
            if (param <= 0)
            {
                output.Add(new Poly3D(Start));
                output.Add(new Poly3D(this));
                return output;
            }
            else if (param >= 1)
            {
                output.Add(new Poly3D(this));
                output.Add(new Poly3D(End));
                return output;
            }

            double accLen = 0;

            List<Genamo.Arc3d> pl1 = new List<Arc3d>();
            List<Genamo.Arc3d> pl2 = new List<Arc3d>();

            for (int a = 0; a < arcs.Count; a++)
            {
                Genamo.Arc3d p = arcs[a];
                double this_length = p.Length;

                double prevFraction = accLen / this.Length;
                double nextFraction = (accLen + this_length) / this.Length;

                // Arcs fully after the split go to the second piece and arcs fully before go to
                // the first; these are the same arc objects, not copies.
                if (prevFraction > param)
                {
                    pl2.Add(p);
                }
                else if (nextFraction < param)
                {
                    pl1.Add(p);
                }
                else
                {
                    // Only the arc spanning the split is cut, for example arcs 2, 3 and 5 with
                    // param 0.35 cut the second arc at (0.35 - 0.2) / 0.3 = 0.5.
                    double frac = (param - prevFraction) / (nextFraction - prevFraction);
                    p.Split(frac, out Arc3d a1, out Arc3d a2);
                    pl1.Add(a1);
                    pl2.Add(a2);
                }

                accLen += this_length;
            }

            output.Add(new Poly3D(pl1));
            output.Add(new Poly3D(pl2));
            return output;
        }

        public void ChangeStart(double param)
        {
            // Open polylines are left unchanged, since only a closed loop can start anywhere.
            if (!Closed)
            {
                return;
            }
            // Putting the tail piece before the head piece rotates the loop so it begins at the
            // point that was at param.
            List<Poly3D> pls = Split(param);
            Clear();
            Add(pls[1]);
            Add(pls[0]);
        }

        public CompositeCurve ToCompositeCurve()
        {
            List<ICurve> newCurves = new List<ICurve>();

            foreach (Arc3d ar in arcs)
            {
                // Eyeshot only accepts a CompositeCurve of ICurves, so we can't just use the string of Arc3ds to create it.

                if (ar.Linear)
                {
                    // Straight arcs become Eyeshot lines; curved ones become three-point Eyeshot
                    // arcs through start, mid and end.
                    newCurves.Add(new Line(ToPoint3D(ar.StartPoint), ToPoint3D(ar.EndPoint)));
                }
                else
                {
                    Arc eyeArc = new Arc(ToPoint3D(ar.StartPoint), ToPoint3D(ar.MidPoint), ToPoint3D(ar.EndPoint));

                    if (eyeArc != null)
                    {
                        newCurves.Add(eyeArc);
                    }
                    else
                    {
                        newCurves.Add(new Line(ToPoint3D(ar.StartPoint), ToPoint3D(ar.EndPoint)));
                    }
                }
            }

            return new CompositeCurve(newCurves);


        }

        public void Transform(Transformation t)
        {
            // Length, extents and grid are reset and rebuilt from the transformed arcs, since a
            // general transformation can change both size and position.
            Matrix3d m = BevAPI.ToMatrix3d(t);
            Extents = new Extents3d();
            length = 0;
            Grid = null;
            List<Genamo.Arc3d> arcs = new List<Arc3d>();

            foreach (Genamo.Arc3d a in this.arcs)
            {
                Point3d pt1 = a.StartPoint;
                Point3d pt2 = a.MidPoint;
                Point3d pt3 = a.EndPoint;

                pt1.Transform(m);
                pt2.Transform(m);
                pt3.Transform(m);

                Arc3d a1 = null;

                // A linear arc is rebuilt from its two end points only; a curved one goes through
                // its transformed midpoint as well, so the result stays an arc through the same
                // three points.
                if (a.Linear)
                {
                    a1 = new Arc3d(pt1, pt3);
                }
                else
                {
                    a1 = new Arc3d(pt1, pt2, pt3);
                }

                arcs.Add(a1);
                length += a1.Length;
                Extents.Append(ToPoint3D(a1.Extents.MinPoint));
                Extents.Append(ToPoint3D(a1.Extents.MaxPoint));
            }

            // The local list shadows the field and replaces it only after all arcs are rebuilt.
            this.arcs = arcs;
        }

        public List<KeyValuePair<Point3D, double>> Flatten(double acc)
        {
            List<KeyValuePair<Point3D, double>> output = new List<KeyValuePair<Point3D, double>>();

            if (Length <= 0)
            {
                // A zero-length polyline yields just its start with parameter 0; for an empty
                // polyline that start is null.
                output.Add(new KeyValuePair<Point3D, double>(Start, 0));
                return output;
            }

            for (int a = 0; a < EdgeCount; a++)
            {
                Arc3d aa = arcs[a];

                foreach (Point3d pt in aa.Flatten(acc).Points)
                {
                    // ensure Eyeshot type.
                    Point3D pt2 = new Point3D(pt.X, pt.Y, pt.Z);

                    // Each flattened point is mapped back through Param, so a shared joint point
                    // gets the parameter of the first arc within tolerance.
                    output.Add(new KeyValuePair<Point3D, double>(pt2, this.Param(pt2)));
                }
            }

            return output;
        }

        public List<Point3D> Flatten2(double acc)
        {
            // discards the parameter values.

            List<Point3D> output = new List<Point3D>();

            for (int a = 0; a < EdgeCount; a++)
            {
                Arc3d aa = arcs[a];

                // Points shared between consecutive arcs may appear twice, once from each arc.
                foreach (Point3d pt in aa.Flatten(acc).Points)
                {
                    output.Add(ToPoint3D(pt));
                }
            }

            return output;
        }

        public Point3D ClosestPointTo(Point3D pt)
        {
            Point3d p1 = new Point3d(pt.X, pt.Y, pt.Z);

            // Linear search seeded by the first arc; strict comparison keeps the earlier arc on
            // ties, and an empty polyline throws from the list index.
            Point3d pt2 = arcs[0].ClosestPoint(p1);
            double bestDist = p1.Distance(pt2);

            for (int a = 1; a < EdgeCount; a++)
            {
                Point3d pt3 = arcs[a].ClosestPoint(p1);
                double dist = p1.Distance(pt3);

                if (dist < bestDist)
                {
                    bestDist = dist;
                    pt2 = pt3;
                }
            }

            return ToPoint3D(pt2);
        }

        public double ClosestPointParamGrid(Point3D pt, double dist)
        {
            // converting between very similar geometries
            return ClosestPointParamGrid(new Point3d(pt.X, pt.Y, pt.Z), dist);
        }

        public double ClosestPointParamGrid(Point3d pt, double dist)
        {
            // collect the arcs within a box around the point.

            if (Grid == null)
            {
                // The grid and start-length table are built on first use, and again after Clear,
                // Transform or Reverse.
                CalcGrid();
            }

            // Only arcs whose grid cells lie within dist of the point are tested. The grid is
            // built on first use after the arcs change.
            List<Arc3d> nearby = Grid.Collect(pt.X, pt.Y, pt.Z, dist);

            // default is a linear search.
            if (nearby.Count <= 0)
            {
                // If no arc lies in the cells around the point, the exact search over all arcs is
                // used instead.
                return ClosestPointParam(pt);
            }

            // divide by geometry length to normalize.
            double len = Length;
            Point3d q1 = nearby[0].ClosestPoint(pt);
            // distance between the point and the closest point on the arc.
            double dist2 = pt.Distance(q1);
            // Global distance is the arc's start length from Dict plus its local fraction times
            // its length, later divided by the total length.
            double a1 = this.Dict[nearby[0]] + (nearby[0].Length * nearby[0].Param(q1));

            for (int a = 1; a < nearby.Count; a++)
            {
                Point3d q2 = nearby[a].ClosestPoint(pt);
                double dist3 = pt.Distance(q2);

                if (dist3 < dist2)
                {
                    dist2 = dist3;
                    q1 = q2;
                    a1 = Dict[nearby[a]] + (nearby[a].Length * nearby[a].Param(q1));
                }
            }

            return a1 / len;
        }

        public double ClosestPointParam(Point3D pt)
        {
            return ClosestPointParam(new Point3d(pt.X, pt.Y, pt.Z));
        }

        public double ClosestPointParam(Point3d pt)
        {
            double acc = 0;
            double len = Length;

            Point3d pt2 = arcs[0].ClosestPoint(pt);
            double dist = pt.Distance(pt2);
            // Acc tracks the start length of the current arc, playing the same role as Dict in the
            // grid search.
            double param = acc + (arcs[0].Length * arcs[0].Param(pt2));
            acc += arcs[0].Length;

            for (int a = 1; a < EdgeCount; a++)
            {
                Point3d pt3 = arcs[a].ClosestPoint(pt);
                double dist2 = pt.Distance(pt3);

                if (dist2 < dist)
                {
                    dist = dist2;
                    pt2 = pt3;
                    param = acc + (arcs[a].Length * arcs[a].Param(pt2));
                }

                acc += arcs[a].Length;
            }

            // The winning distance is normalized, so for arcs 2 and 3 with the nearest point
            // halfway along the second the result is 3.5 / 5 = 0.7.
            return param / len;
        }

        public void Reverse()
        {
            // Both the list order and each arc's direction are reversed, so the path runs
            // backward; length and extents stay valid, only the grid is dropped.
            arcs.Reverse();
            Grid = null;

            foreach (Genamo.Arc3d a in arcs)
            {
                a.Reverse();
            }
        }
    }
}
