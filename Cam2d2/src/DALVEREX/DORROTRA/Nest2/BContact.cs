using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.Nest2
{
    /// <summary>
    /// Describes a geometric contact between two arcs or edges
    /// </summary>
    class BContact
    {
        /// <summary>
        /// First B Edge (clockwise-winding external contour)
        /// </summary>
        public BEdge A;
        /// <summary>
        /// Second B Edge (counterclockwise-winding, hole contour)
        /// </summary>
        public BEdge B;
        /// <summary>
        /// Starting point of contact
        /// </summary>
        public Point2d Pt;
        /// <summary>
        /// Arc of contact
        /// </summary>
        public Arc2d V;

        /// <summary>
        /// Create contact with given edges, point of contact, and contact vector
        /// </summary>
        /// <param name="a">First edge</param>
        /// <param name="b">Second edge</param>
        /// <param name="pt">Point of contact</param>
        /// <param name="v">Contact vector</param>
        public BContact(BEdge a, BEdge b, Point2d pt, Arc2d v)
        {
            // The pt argument is not stored; Pt always comes from the start of the contact arc v,
            // so both constructors give the same result for the same arc.
            A = a; B = b; Pt = v.Start; V = v;
        }

        /// <summary>
        /// Create contact with given edges and contact vector
        /// </summary>
        /// <param name="a">First edge</param>
        /// <param name="b">Second edge</param>
        /// <param name="v">Contact vector</param>
        public BContact(BEdge a, BEdge b, Arc2d v)
        {
            A = a; B = b; Pt = v.Start; V = v;
        }

        /// <summary>
        /// create a contact or List of contacts between two arcs
        /// </summary>
        /// <param name="a">First arc</param>
        /// <param name="b">Second arc</param>
        /// <returns>null if there is no contact, or one or more contacts with A and B contacting by a variety of means</returns>
        public static List<BContact> Create(Arc2d a, Arc2d b)
        {
            // Arcs whose bounding extents do not overlap cannot touch, so this returns null rather
            // than an empty list; callers must handle both null and an empty list.
            if (!a.Extents.Overlaps(b.Extents))
                return null;

            BEdge e1 = new BEdge(a);
            BEdge e2 = new BEdge(b);

            return Classify(e1, e2);
        }

        /// <summary>
        /// create a contact or List of contacts between two Edges
        /// </summary>
        /// <param name="a">First edge</param>
        /// <param name="b">Second edge</param>
        /// <returns> null if there is no contact, or one or more contacts with a and b contacting by a variety of means</returns>
        static List<BContact> Classify(BEdge a, BEdge b)
        {
            // first look for exact contacts (likely between two profiles when parts are touching)
            List<BContact> ret = new List<BContact>();

            // The four endpoint tests use squared distance, so 1e-12 corresponds to a separation
            // of 1e-6, the same tolerance used for the on-curve checks below.
            if (a.End.SquaredDistance(b.End) < 1e-12)
                EndEnd(a, b, ret);
            if (a.End.SquaredDistance(b.Start) < 1e-12)
                EndStart(a, b, ret);
            if (a.Start.SquaredDistance(b.Start) < 1e-12)
                StartStart(a, b, ret);
            if (a.Start.SquaredDistance(b.End) < 1e-12)
                StartEnd(a, b, ret);

            // Endpoint coincidences take priority; once any exists, the endpoint-on-curve and
            // tangency checks are skipped entirely.
            if (ret.Count > 0)
                return ret;  // if you have anything it is very likely an exact contact


            // If we have made it past this point there are no exact contact points

            if (a.Arc.Distance(b.End) < 1e-06)
            {
                // The end of b lies inside a, so a is split at that point, and each half is
                // treated as if it met b exactly there: the half starting at b.End as a StartEnd
                // case, the half ending there as an EndEnd case.
                Arc2d arc = new Arc2d(a.Arc);
                arc.SetStart(b.End);
                // allowb is false here so b's forward arc is not added twice, once from each half
                // of a.
                StartEnd(new BEdge(arc), b, ret, false);

                arc = new Arc2d(a.Arc);
                arc.SetEnd(b.End);
                EndEnd(new BEdge(arc), b, ret, false);
            }

            // This mirrors the split above with the roles swapped: b is cut at a.End, and a meets
            // each piece of b end-to-start or end-to-end.
            if (b.Arc.Distance(a.End) < 1e-06)
            {

                Arc2d arc = new Arc2d(b.Arc);
                arc.SetStart(a.End);
                BEdge be = new BEdge(arc);
                EndStart(a, be, ret, false);

                arc = new Arc2d(b.Arc);
                arc.SetEnd(a.End);
                be = new BEdge(arc);
                // Only allowa is turned off, so from this split only b's side of the contact is
                // kept.
                EndEnd(a, be, ret, true, false);
            }


            // Tangency is still tested after the endpoint-on-curve cases, so touching curves with
            // no shared point can add to the same list.
            Point2d pt;
            // check to see if any of our curves are tangent 
            if (a.IsTangent(b, out pt))
            {
                Tangent(a, b, ret, pt);
            }
            return ret;
        }

        /// <summary>
        /// Handles two tangent edges; no contacts are added for them
        /// </summary>
        /// <param name="a">First edge</param>
        /// <param name="b">Second edge</param>
        /// <param name="res">List of contacts</param>
        /// <param name="pt">Point of tangency</param>
        static void Tangent(BEdge a, BEdge b, List<BContact> res, Point2d pt)
        {
            // Only two lines return early; for any other pair this method adds nothing either, so
            // tangent contacts never appear in the result.
            if (a.IsLine && b.IsLine)
            {
                // no tangents per se
                return;
            }
        }

        /// <summary>
        /// A->| B  [B encloses A]
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="res"></param>
        /// <param name="allowb"></param>
        /// <param name="allowa"></param>
        static void EndEnd(BEdge a, BEdge b, List<BContact> res, bool allowb = true, bool allowa = true)
        {
            if (a.IsLine && b.IsLine)
            {
                // The side of b's end tangent relative to a's end direction decides which edge the
                // other slides along: a backward along itself, or b forward past its end.
                if (a.Right(a.EndL, b.TP2))
                {
                    if (allowa)
                        res.Add(new BContact(a, b, a.ArcBackward()));
                }
                else
                {
                    if (allowb)
                        res.Add(new BContact(a, b, b.ArcForwardExt()));
                }
            }
            else if (a.IsLine && !b.IsLine)
            {
                if (a.Right(a.EndL, b.TP2))
                {
                    if (allowa)
                        res.Add(new BContact(a, b, a.ArcBackward()));
                }
                else
                {
                    if (allowb)
                    {
                        if (b.Dir == Direction.CW)
                            // A arc concentric with B
                            res.Add(new BContact(a, b, b.ArcForwardExt()));
                        else
                        {
                            // For a line meeting a CCW arc, p is the point on b's circle a radius
                            // away perpendicular to the line, shifted by the offset between a.End
                            // and b.Center; the sliding arc along b is cut short there if p lies
                            // on it.
                            Point2d p = a.End.Polar(a.StartTan.Angle - (Math.PI / 2.0), b.Radius);
                            p.Translate(a.End - b.Center);
                            Arc2d ret = b.ArcForwardExt();
                            if (ret.IsCirclePointOnArc(p))
                                ret.SetEnd(p);
                            // As in the other branches, adding this b-side arc needs only allowb;
                            // the length test drops arcs shortened to almost nothing.
                            if (ret.Length > 1e-06)
                                res.Add(new BContact(a, b, ret));
                        }
                    }
                }
            }
            else if (!a.IsLine && b.IsLine)
            {
                if (a.Left(a.EndL, b.TP2))
                {
                    if (allowb)
                        res.Add(new BContact(a, b, b.ArcForwardExt()));
                }
                else
                {
                    if (a.Dir == Direction.CW)
                    {
                        // A arc concentric with B
                        if (allowa)
                            res.Add(new BContact(a, b, a.ArcBackward()));
                    }
                    else
                    {
                        if (allowb)
                        {
                            // The backward arc along a is trimmed where a's radius points
                            // perpendicular to line b, the point past which the line would cut
                            // into the arc.
                            Point2d p = a.Center.Polar(b.StartTan.Angle + (Math.PI / 2.0), a.Radius);
                            Arc2d ret = a.ArcBackward();
                            if (ret.IsCirclePointOnArc(p))
                                ret.SetEnd(p);
                            if (ret.Length > 1e-06)
                                res.Add(new BContact(a, b, ret));
                        }
                    }
                }
            }
            else if (a.Dir == Direction.CCW && b.Dir == Direction.CCW)
            {
                if (a.Right(a.EndL, b.TP2))
                {
                    Arc2d arc = a.ArcBackward();
                    // EndAngle + PI is the direction opposite b's end radius; the point at that
                    // angle on a's circle is where the two CCW arcs stop rolling on each other.
                    Point2d p = a.Center.Polar(b.Arc.EndAngle + Math.PI, a.Radius);
                    if (arc.IsCirclePointOnArc(p))
                        arc.SetEnd(p);

                    if (arc.Length > 1e-06 && allowa)
                        res.Add(new BContact(a, b, arc));
                }
                else if (allowb)
                    res.Add(new BContact(a, b, b.ArcForwardExt()));


            }
            else if (a.Dir == Direction.CW && b.Dir == Direction.CCW)
            {
                if (a.Right(a.EndL, b.TP2))
                {
                    if (allowa)
                        res.Add(new BContact(a, b, a.ArcBackward()));
                }
                else if (allowb)
                {
                    Arc2d arc = b.ArcForwardExt();
                    // Here b's extended arc is trimmed at the point on b's circle opposite a's end
                    // radius.
                    Point2d p = arc.Center.Polar(a.Arc.EndAngle + Math.PI, arc.Radius);
                    if (arc.IsCirclePointOnArc(p))
                        arc.SetEnd(p);

                    if (arc.Length > 1e-06)
                        res.Add(new BContact(a, b, arc));
                }
            }
            else if (a.Dir == Direction.CCW && b.Dir == Direction.CW)
            {
                if (a.Right(a.EndL, b.TP2))
                {
                    // When b curves no wider than a, a's full backward arc can be used; otherwise
                    // it is trimmed where b's end radius direction meets a's circle.
                    if (b.Radius <= a.Radius)
                    {
                        if (allowa)
                            res.Add(new BContact(a, b, a.ArcBackward()));
                    }
                    else
                    {
                        Arc2d arc = a.ArcBackward();
                        Point2d p = a.Center.Polar(b.Arc.EndAngle, a.Radius);
                        if (arc.IsCirclePointOnArc(p))
                            arc.SetEnd(p);
                        if (arc.Length > 1e-06 && allowa)
                            res.Add(new BContact(a, b, arc));
                    }
                }
                else if (allowb)
                    res.Add(new BContact(a, b, b.ArcForwardExt()));
            }
            else if (a.Dir == Direction.CW && b.Dir == Direction.CW)
            {
                if (a.Right(a.EndL, b.TP2))
                {
                    if (allowa)
                        res.Add(new BContact(a, b, a.ArcBackward()));
                }
                else if (allowb)
                    res.Add(new BContact(a, b, b.ArcForwardExt()));
            }
        }

        /// <summary>
        /// A|<-B [A encloses B]
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="res"></param>
        static void EndStart(BEdge a, BEdge b, List<BContact> res, bool allowa = true)
        {
            // With any line involved, the contact only exists when b's start tangent lies to the
            // right of a's end; otherwise nothing is added.
            if (a.IsLine || b.IsLine)
            {
                if (a.Right(a.EndL, b.TP1))
                {
                    if (allowa)
                        res.Add(new BContact(a, b, a.ArcBackward()));
                    // b's backward arc is added even when allowa is false; this method has no
                    // switch for b.
                    res.Add(new BContact(a, b, b.ArcBackwardExt()));
                }
            }
            else
            {
                if (a.Right(a.EndL, b.TP1))
                {
                    Arc2d arc = a.ArcBackward();
                    if (a.Dir == Direction.CW)
                    {
                        // Trimming is only needed when the two arcs curve opposite ways and b is
                        // tighter (CW a with a smaller CCW b) or wider (CCW a with a larger CW b);
                        // other arc pairs keep a's full backward arc.
                        if (b.Dir == Direction.CCW && b.Radius < a.Radius)
                        {
                            Point2d p = a.Center.Polar(b.Arc.StartAngle, a.Radius);
                            if (arc.IsCirclePointOnArc(p))
                                arc.SetEnd(p);
                        }
                    }
                    else
                    {
                        if (b.Dir == Direction.CW && b.Radius > a.Radius)
                        {
                            Point2d p = a.Center.Polar(b.Arc.StartAngle + Math.PI, a.Radius);
                            if (arc.IsCirclePointOnArc(p))
                                arc.SetEnd(p);
                        }
                    }
                    if (arc.Length > 1e-06 && allowa)
                        res.Add(new BContact(a, b, arc));
                    res.Add(new BContact(a, b, b.ArcBackwardExt()));
                }
            }
        }

        /// <summary>
        /// A|Start-> B [Start First]
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="res"></param>
        static void StartStart(BEdge a, BEdge b, List<BContact> res)
        {
            if (a.IsLine || b.IsLine)
            {
                // With a shared start, exactly one contact is added for a line pair: either along
                // a forward or along b backward.
                if (a.Right(a.StartL, b.TP1))
                    res.Add(new BContact(a, b, a.ArcForward()));
                else
                    res.Add(new BContact(a, b, b.ArcBackwardExt()));
            }
            else
            {
                if (a.Right(a.StartL, b.TP1))
                {
                    Arc2d arcA = a.ArcForward();
                    res.Add(new BContact(a, b, arcA));
                }
                else
                {
                    Arc2d arcB = b.ArcBackwardExt();
                    // Only a CW a with a tighter CCW b needs b's arc trimmed, at the point
                    // opposite a's start radius.
                    if (a.Dir == Direction.CW && b.Dir == Direction.CCW && b.Radius < a.Radius)
                    {
                        Point2d p = arcB.Center.Polar(a.Arc.StartAngle + Math.PI, arcB.Radius);
                        if (arcB.IsCirclePointOnArc(p))
                            arcB.SetEnd(p);
                    }
                    // A trim can shrink the arc to almost nothing, so very short arcs are dropped.
                    if (arcB.Length > 1e-06)
                        res.Add(new BContact(a, b, arcB));
                }
            }
        }

        /// <summary>
        /// A->|End B [End First]
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="res"></param>
        static void StartEnd(BEdge a, BEdge b, List<BContact> res, bool allowb = true)
        {
            Arc2d arcA;
            if (a.IsLine || b.IsLine)
            {
                if (a.Right(a.StartL, b.TP2))
                {
                    res.Add(new BContact(a, b, a.ArcForward()));
                    if (allowb)
                        res.Add(new BContact(a, b, b.ArcForwardExt()));
                }
            }
            else
            {
                if (a.Right(a.StartL, b.TP2))
                {
                    arcA = a.ArcForward();
                    // For a CW a with a tighter CCW b, a's forward arc is cut where b's end radius
                    // direction meets a's circle.
                    if (a.Dir == Direction.CW && b.Dir == Direction.CCW && b.Radius < a.Radius)
                    {
                        Point2d p = a.Center.Polar(b.Arc.EndAngle, a.Radius);
                        if (arcA.IsCirclePointOnArc(p))
                            arcA.SetEnd(p);
                    }
                    if (arcA.Length > 1e-06)
                        res.Add(new BContact(a, b, arcA));

                    if (allowb)
                        res.Add(new BContact(a, b, b.ArcForwardExt()));
                }
            }
        }
    }
}
