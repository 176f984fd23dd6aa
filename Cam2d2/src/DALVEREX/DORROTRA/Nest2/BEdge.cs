/*
 * Wraps one Arc2d, which may be a straight line, and caches the values edge tests read repeatedly:
 * its extents (served through IExtents2d), endpoints, centre, radius, direction, tangent vectors
 * at both ends and the lines along them. ArcForward and ArcBackward return copies of the arc,
 * unchanged or reversed. The Ext variants build a piece of the same length that continues on from
 * End or leads back from Start.
 */
using System;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.Nest2
{
    class BEdge : IExtents2d
    {
        public Arc2d Arc;
        public Extents2d bb;

        public Vector2d StartTan;
        public Vector2d EndTan;

        public double Radius;
        public Point2d Center;
        public bool IsLine;

        public Point2d Start;
        public Point2d End;

        public Direction Dir;

        public Line2d StartL;
        public Line2d EndL;

        public Point2d TP1;
        public Point2d TP2;

        public BEdge(Arc2d a )
        {
            this.Arc = a;
            this.bb = a.Extents;
            this.IsLine = a.Linear;

            this.Center = a.Center;
            Radius = a.Radius;

            this.Start = a.Start;
            this.End = a.End;

            // Each end tangent is the vector from the endpoint to the point Polar gives at
            // distance 1 along the arc's tangent angle there; StartL, EndL, TP1 and TP2 are all
            // built from these vectors.
            this.StartTan = new Vector2d(this.Start, this.Start.Polar(a.StartTangent, 1));
            EndTan = new Vector2d(End, End.Polar(a.EndTangent, 1));

            Dir = a.Direction;

            StartL = new Line2d(Start, Start + StartTan);
            EndL = new Line2d(End, End + EndTan);


            // TP1 lies one tangent step ahead of Start, TP2 one tangent step behind End.
            TP1 = new Point2d(Start + StartTan);
            TP2 = new Point2d(End - EndTan);
        }

        public Vector2d Tan(Point2d pt)
        {
            return new Vector2d(pt, pt.Polar(this.Arc.Tangent(pt), 1));
        }

        public Extents2d Extents
        {
            get { return bb; }
        }

        public Arc2d ArcForward()
        {
            return new Arc2d(this.Arc);
        }

        public Arc2d ArcBackward()
        {
            Arc2d arc = new Arc2d(this.Arc);
            arc.Reverse();
            return arc;
        }

        public Arc2d ArcForwardExt()
        {
            // A line continues straight on from End along the start tangent angle, which for a
            // line is also its end direction, for the full arc length.
            if (this.IsLine)
                return Arc2d.CreateFromLine(End, End.Polar (StartTan.Angle, Arc.Length));
            // A curved edge continues on a circle centred twice the radius out along the ray from
            // Center through End, so it meets the original circle at End; the turn direction is
            // flipped, which reverses the curvature.
            if (Dir == Direction.CCW)
                return Arc2d.CreateCSL(Center.Polar(Center.Angle(End), Radius * 2), End, Arc.Length, Direction.CW);
            return Arc2d.CreateCSL(Center.Polar(Center.Angle(End), Radius * 2), End, Arc.Length, Direction.CCW);
        }

        public Arc2d ArcBackwardExt()
        {
            // Backward, a line runs from Start against its tangent; an arc keeps Dir instead of
            // flipping it.
            if (this.IsLine)
                return Arc2d.CreateFromLine(this.Start, this.Start.Polar(this.StartTan.Angle + Math.PI, Arc.Length));
            return Arc2d.CreateCSL(Center.Polar(Center.Angle(Start), Radius * 2), Start, Arc.Length, Dir);
        }

        public bool IsTangent(BEdge e, out Point2d pt)
        {
            pt = new Point2d();
            return false;
        }

        internal bool Right(Line2d l, Point2d pt)
        {
            // Points within 1e-06 of the line count as on it, and on counts as both right and
            // left.
            Side side = l.Side(pt, 1e-06);
            return (side != Side.Left);
        }
        internal bool Left(Line2d l, Point2d pt)
        {
            Side side = l.Side(pt, 1e-06);
            return (side != Side.Right);
        }
    }
}
