/*
 * Models one straight pipe run between two knots and turns it into geometry. GetContour places a
 * rounded-rectangle cross-section at a knot, in a frame built from the run's direction and up
 * vector. GetLines pairs the start and end contours point by point into lengthwise lines. It first
 * mitres each end against the median planes shared with the other runs on that knot, then clips
 * against any junction parent's surface. GetQuads wraps those lines in a QuadStrip split at
 * SplitIndex, and WriteToFile emits either the lines with their end outlines or the cleaned strip
 * as AutoCAD script.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DORROTRA.Piping
{
    public class Connection
    {
        //data shared with all child connections

        public readonly Knot Start;
        public readonly Knot End;
        /// <summary>
        /// Number of arc steps per corner; every contour holds 4 × (SegmentsPerQuadrant + 2)
        /// points.
        /// </summary>
        public readonly int SegmentsPerQuadrant;
        /// <summary>
        /// Stored normalized and used as the contour frame's Y axis; the pipe parts pass Z ×
        /// direction, which is perpendicular to the run.
        /// </summary>
        public readonly Vector3d UpVector;
        /// <summary>
        /// When set, Normal returns it in place of the Start-to-End direction; it is a reference,
        /// so null means unset.
        /// </summary>
        internal Vector3d OverrideNormal;
        /// <summary>
        /// Knots whose connections GetQuads intersects this run's strip with when trimming.
        /// </summary>
        internal List<Knot> Junctions = new List<Knot>();

        //flags
        public SplitPoint SplitPoint = SplitPoint.North;

        /// <summary>
        /// Builds a new vector from the caller's up vector before normalizing, and takes the
        /// segment count from the builder.
        /// </summary>
        public Connection(PipeBuilder pb, Knot start, Knot end, Vector3d upvector)
        {
            this.Start = start;
            this.End = end;
            this.UpVector =new Vector3d(upvector);
            this.UpVector.Normalize();
            this.SegmentsPerQuadrant = pb.SegmentsPerQuadrant;
        }

        /// <summary>
        /// Used by ReversedCopy, which has a segment count but no builder.
        /// </summary>
        private Connection(int segsperquad, Knot start, Knot end, Vector3d upvector)
        {
            this.Start = start;
            this.End = end;
            this.UpVector = new Vector3d(upvector);
            this.UpVector.Normalize();
            this.SegmentsPerQuadrant = segsperquad;
        }

        /// <summary>
        /// The OverrideNormal is returned as given; the computed direction is a unit vector from
        /// Start to End.
        /// </summary>
        public Vector3d Normal
        {
            get
            {
                if (this.OverrideNormal != null)
                    return OverrideNormal;
                Vector3d normal = this.End - this.Start;
                normal.Normalize();
                return normal;
            }
        }

        /// <summary>
        /// Z axis is the run's direction, Y the up vector and X their cross product, combined with
        /// a translation to the knot, so contour points drawn with z = 0 lie across the run at that
        /// knot.
        /// </summary>
        private Matrix3d KnotMatrix(Knot k)
        {
            Vector3d normal = this.Normal;
            Vector3d upvector = this.UpVector;
            Vector3d xaxis = normal.Cross(upvector);
            Matrix3d mat = new Matrix3d
            {
                XAxis=xaxis,
                YAxis=upvector,
                ZAxis=normal
            };

            return mat * Matrix3d.Translate(k.x, k.y, k.z);
        }

        /// <summary>
        /// Swapping the ends reverses Normal; the copy keeps the segment count and up vector but
        /// not OverrideNormal, SplitPoint or Junctions. GetLines uses it only to orient neighbours.
        /// </summary>
        private Connection ReversedCopy()
        {
            return new Connection(this.SegmentsPerQuadrant, this.End, this.Start, this.UpVector);
        }

        /// <summary>
        /// Gets the connection's rectangular face at a knot
        /// </summary>
        /// <param name="k">The knot to get the contour at</param>
        /// <returns></returns>
        internal List<Point3d> GetContour(Knot k)
        {
            Matrix3d mat = this.KnotMatrix(k);

            // With 4 segments per quadrant the step is π/8, and the loop's i = 0..4 gives 5 arc
            // points from 0 to π/2.
            double angleInc = Math.PI / 2 / this.SegmentsPerQuadrant;

            List<Point3d> points = new List<Point3d>();

            // Corner arcs are centred at (±w, ±h) with radii WidthRadius and HeightRadius, so the
            // outline reaches wr and hr on the axes; with zero width and height, as the pipe parts
            // use, all arcs share the centre and the outline is an ellipse.
            double w = k.Width/2;
            double h = k.Height/2;

            double wr = k.WidthRadius + w;
            double hr = k.HeightRadius + h;

            Point3d p;
            double angle;

            // Always true, so coincident points are kept (with zero width the east point equals
            // the first arc point); this fixes the count that SplitIndex and the index pairing in
            // GetLines rely on.
            bool overrideDist = true;

            //0
            p = new Point3d(wr, 0, 0);
            p.Transform(mat);
            points.Add(p);
            angle = 0;
            // Index 0 is the east point; this quadrant's arc round (w, h) fills indices 1 to
            // SegmentsPerQuadrant + 1.
            for (int i = 0; i <= this.SegmentsPerQuadrant; i++)
            {
                Point3d p2 = new Point3d(w + Math.Cos(angle) * k.WidthRadius, h + Math.Sin(angle) * k.HeightRadius, 0);
                p2.Transform(mat);
                if (overrideDist || p2.Distance(points[points.Count - 1]) > 1e-06)
                {
                    points.Add(p2);
                }
                angle += angleInc;
            }
            // North point, at index SegmentsPerQuadrant + 2, e.g. 6 with 4 segments.
            p = new Point3d(0, hr, 0);
            p.Transform(mat);
            if (overrideDist || p.Distance(points[points.Count - 1]) > 1e-06)
            {
                points.Add(p);
            }

            // Second arc, round (-w, h) from π/2 to π.
            angle = Math.PI / 2;
            for (int i = 0; i <= this.SegmentsPerQuadrant; i++)
            {
                Point3d p2 = new Point3d(-w+Math.Cos(angle)*k.WidthRadius + 0, h + Math.Sin(angle) * k.HeightRadius, 0);
                p2.Transform(mat);
                if (overrideDist || p2.Distance(points[points.Count - 1]) > 1e-06)
                {
                    points.Add(p2);
                }
                angle += angleInc;
            }
            // West point, at index 2 × (SegmentsPerQuadrant + 2).
            p = new Point3d(-wr, 0, 0);
            p.Transform(mat);
            if (overrideDist || p.Distance(points[points.Count - 1]) > 1e-06)
            {
                points.Add(p);
            }

            // Third arc, round (-w, -h) from π to 3π/2.
            angle = Math.PI;
            for (int i = 0; i <= this.SegmentsPerQuadrant; i++)
            {
                Point3d p2 = new Point3d(-w+Math.Cos(angle) * k.WidthRadius + 0, -h + Math.Sin(angle) * k.HeightRadius, 0);
                p2.Transform(mat);
                if (overrideDist || p2.Distance(points[points.Count - 1]) > 1e-06)
                {
                    points.Add(p2);
                }
                angle += angleInc;
            }
            // South point, at index 3 × (SegmentsPerQuadrant + 2).
            p = new Point3d(0, -hr, 0);
            p.Transform(mat);
            if (overrideDist || p.Distance(points[points.Count - 1]) > 1e-06)
            {
                points.Add(p);
            }

            // Last arc, round (w, -h); its final point at angle 2π sits at (wr, -h), one straight
            // side below the east point at index 0.
            angle = Math.PI*1.5;
            for (int i = 0; i <= this.SegmentsPerQuadrant; i++)
            {
                Point3d p2 = new Point3d(w+Math.Cos(angle) * k.WidthRadius + 0, -h + Math.Sin(angle) * k.HeightRadius, 0);
                p2.Transform(mat);
                if (overrideDist || p2.Distance(points[points.Count - 1]) > 1e-06)
                {
                    points.Add(p2);
                }
                angle += angleInc;
            }
            return points;
        }
        /// <summary>
        /// Trim will result in the connection not going past the path of it's other end's 'median-plane';
        /// This will be the most common and desired behaviour.
        /// Not trimming can be a useful setting occasionnaly when we want the lines to shrink past their destined trim planes-
        /// which is a useful approach for certain polyface-forcing operations.
        /// </summary>
        /// <param name="trim"></param>
        internal List<Line3d> GetLines(bool trim)
        {
            // p1s holds start-side points and p2s end-side points, both in contour order, so index
            // i of each forms one line.
            List<Point3d> p1s, p2s;

            /* Trim the lines of self to the median plane formed by the line itself and it's Knots.
             * Cases:
             * - Starting in midair: Make a last-node semi-trim
             * - Ending in midair: Make a first-node semi-trim
             * - Has starting and ending sibling connections (usual case): Make a rear and front face semi-trim
             */
            if (this.End.IsJunction == false && trim)
            {
                // Neighbours at the end knot are oriented to leave it, so each median plane
                // averages this run's arriving direction with a leaving one.
                List<Connection> outgoing = new List<Connection>();
                foreach (Connection c in this.End.Connections)
                {
                    if (c != this && this.End.IsJunction==false)
                    {
                        if (c.Start == this.End)
                            outgoing.Add(c);
                        else
                            outgoing.Add(c.ReversedCopy());
                    }
                }
                if (outgoing.Count > 0)
                {
                    p2s = this.End.GetMedianPlanePointsAtEnd(this, outgoing);
                }
                else
                {
                    // With no neighbour the end stays square: the plain contour at the knot.
                    p2s = this.GetContour(this.End);
                }
            }
            else
            {
                p2s = this.GetContour(this.End);
            }

            if (this.Start.IsJunction == false && trim)
            {
                // Mirror case: neighbours at the start knot are oriented to arrive there.
                List<Connection> incomming = new List<Connection>();
                foreach (Connection c in this.Start.Connections)
                {
                    if (c != this && this.Start.IsJunction==false)
                    {
                        if (c.End == this.Start)
                            incomming.Add(c);
                        else
                            incomming.Add(c.ReversedCopy());
                    }
                }
                if (incomming.Count > 0)
                {
                    p1s = this.Start.GetMedianPlanePointsAtStart(this, incomming);
                }
                else
                {
                    p1s = this.GetContour(this.Start);
                }

            }
            else
            {
                p1s = this.GetContour(this.Start);
            }

            List<Line3d> lines = new List<Line3d>();
            // Assumes equal counts; each median-plane method returns one point per contour point.
            for (int i=0;i<p1s.Count;i++)
            {
                Line3d l = new Line3d(p1s[i], p2s[i]);
                lines.Add(l);
            }

            //intersect against junctions
            if (trim)
            {
                QuadStrip ssq = null;
                QuadStrip esq = null;
                // Clips against the parent run's untrimmed strip; GetQuads(false) stops the parent
                // from trimming against its own neighbours in turn.
                if (this.Start.JunctionParent != null)
                {
                    ssq = this.Start.JunctionParent.GetQuads(false);
                }
                if (this.End.JunctionParent != null)
                {
                    esq = this.End.JunctionParent.GetQuads(false);
                }
                foreach (Line3d l in lines)
                {
                    if (ssq != null && l.Length > 0.001)
                    {
                        // Lines of length 0.001 or less are skipped; the reversed line makes the
                        // search start at the end knot, and Line3d is a reference type, so setting
                        // l.Start changes the line in the returned list.
                        Point3d p=this.ClosestIntersection(new Line3d(l.End, l.Start), ssq);
                        if (p != null)
                        {
                            l.Start=p;
                        }
                    }
                    if (esq != null && l.Length > 0.001)
                    {
                        // A miss returns null and leaves the end where it was.
                        Point3d p = this.ClosestIntersection(l, esq);
                        if (p != null)
                        {
                            l.End=p;
                        }
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Tests every quad and keeps the smallest parameter Intersect3d.QuadLineParametric
        /// reports; null when no quad is hit.
        /// </summary>
        private Point3d ClosestIntersection(Line3d line, QuadStrip q)
        {
            double minT = double.MaxValue;
            double t;
            foreach (Quad3d quad in q.Quads)
            {
                if (Intersect3d.QuadLineParametric(quad, line, out t))
                {
                    if (t < minT)
                        minT = t;
                }
            }
            if (minT == double.MaxValue)
            {
                return null;
            }
            return line.Eval(minT);
        }

        /// <summary>
        /// Follows the GetContour layout of SegmentsPerQuadrant + 2 points per quadrant, axis point
        /// first. With 4 segments: East 0, North 6, West 12, South 18. Diagonals add
        /// SegmentsPerQuadrant / 2 + 1, so NorthEast is 3, the arc point at π/4 for even counts.
        /// </summary>
        private int SplitIndex
        {
            get
            {
                int SPQ = this.SegmentsPerQuadrant;
                switch (this.SplitPoint)
                {
                    case SplitPoint.East:
                        return 0;
                    case SplitPoint.North:
                        return SPQ + 2;
                    case SplitPoint.West:
                        return (SPQ + 2) * 2;
                    case SplitPoint.South:
                        return (SPQ + 2) * 3;
                    case SplitPoint.NorthEast:
                        return SPQ / 2 + 1;
                    case SplitPoint.NorthWest:
                        return (SPQ + 2) + (SPQ / 2) + 1;
                    case SplitPoint.SouthWest:
                        return (SPQ + 2) * 2 + (SPQ / 2) + 1;
                    case SplitPoint.SouthEast:
                        return (SPQ + 2) * 3 + (SPQ / 2) + 1;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// When trimming, the strip is also intersected with the untrimmed strip of every
        /// connection on each knot in Junctions.
        /// </summary>
        internal QuadStrip GetQuads(bool trim)
        {
            List<Line3d> lines = this.GetLines(trim);
            int split = this.SplitIndex;
            QuadStrip qs = new QuadStrip(lines, split);

            //intersect with any junctions
            if (trim)
            {
                foreach (Knot k in this.Junctions)
                {
                    foreach (Connection c in k.Connections)
                    {
                        QuadStrip junqs=c.GetQuads(false);
                        qs.Intersect(junqs);
                    }
                }
            }
            return qs;
        }

        /// <summary>
        /// Wireframe writes each line plus two closed polylines through all starts and all ends,
        /// the two end outlines; solid writes the cleaned quad strip.
        /// </summary>
        internal void WriteToFile(System.IO.StreamWriter sw, int color, bool solid, bool trim=true)
        {
            Poly3d pstart = new Poly3d();
            Poly3d pend = new Poly3d();

            if (solid == false)
            {
                foreach (Line3d l in this.GetLines(trim))
                {

                    l.WriteAutoCADScript(sw, color);
                    pstart.Add(l.Start);
                    pend.Add(l.End);
                }
                pstart.Closed = true;
                pend.Closed = true;
                pstart.WriteAutoCadScript(sw, color);
                pend.WriteAutoCadScript(sw, color);
            }
            else
            {
                QuadStrip qs = this.GetQuads(trim);
                qs.Clean();
                qs.WriteToFile(sw, color, 7);//a safe default
            }
        }

    }
}
