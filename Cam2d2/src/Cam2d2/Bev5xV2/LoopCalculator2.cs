/*
 * Flags points of a 3D cut path where the tool would need a loop, judged by the tool's tilt from
 * vertical and by how sharply the adjacent top arcs turn. In debug mode it also echoes and draws
 * each flagged point. Loops walks the points and, for each one, calls GetTilt, the two
 * inner-corner tests and OuterTurnAngle. Those tests read the neighbouring arcs through Point3DVec
 * helpers. The input list is returned as given.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using static Cam2d2.PrepCut3d;

using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2.Bev5xV2{
    internal class LoopCalculator2{
        Compensation comp;
        double LoopsTilt;
        double LoopsAngle;
        bool LoopsMinimal;
        double HeadMaxTilt;
        double ToolDiam;
        /// <summary>
        /// Stores the kerf side, which sets the inner/outer sense in the corner tests, and the
        /// degree thresholds that Loops compares against.
        /// </summary>
        public LoopCalculator2(Compensation kerf, double tilt, double ang, bool minimal, double headmaxtilt, double tooldiam) {
            comp = kerf;
            LoopsTilt = tilt;
            LoopsAngle = ang;
            LoopsMinimal = minimal;
            HeadMaxTilt = headmaxtilt;
            ToolDiam = tooldiam;
        }
        public List<Point3DVec> Loops(List<Point3DVec> pts, bool debug = false) {
            List<Point3DVec> ptsm = new List<Point3DVec>();
            Poly2d p = new Poly2d();
            for (int i = 0; i < pts.Count; i++ ) {
                p.Add(new Point2d(pts[i].Position.x, pts[i].Position.y));
                double tilt = GetTilt(pts[i].CutDir);

                // A point counts as outside only when neither the top nor the bottom contour turns
                // inward there. End points with a missing neighbouring arc count as inner, so only
                // the second condition can flag them.
                bool topCorner = IsInnerCornerTop(pts, i, comp);
                bool botCorner = IsInnerCornerBot(pts, i, comp);
                bool outside = !topCorner && !botCorner;

                double ang = OuterTurnAngle(pts, i, comp);

                double tiltLimit = LoopsTilt;
                // Outside points are flagged when tilt reaches LoopsTilt and the turn exceeds
                // LoopsAngle. For example, with 30 and 45, a point with tilt 35 and a 60-degree
                // turn qualifies.
                bool a = outside && tilt >= tiltLimit && ang > LoopsAngle;

                // Inner points must instead tilt at least 0.01 degree past HeadMaxTilt, so a point
                // exactly at the head limit is not flagged.
                bool b = !outside && (tilt >= HeadMaxTilt + 0.01) && ang > LoopsAngle;

                if ((a || b)) {
                    if (debug) {
                        CoreAPI.EchoLine(" >> " + (topCorner ? "in " : "out") + ", " + (botCorner ? "in " : "out"));
                        CoreAPI.EchoLine("Tilt " + tilt);
                        CoreAPI.EchoLine("Angle " + ang);
                        CadAPI.AddPoint(new Point2d(pts[i].Position.x, pts[i].Position.y), CadColor.Yellow);
                        CadAPI.AddLine(new Point2d(pts[i].Position.x, pts[i].Position.y), new Point2d(pts[i].Position.x + pts[i].CutDir.x, pts[i].Position.y + pts[i].CutDir.y), CadColor.Yellow);
                        Arc3d prevt = Point3DVec.PrevArcTop(pts, i);
                        Arc3d nextt = Point3DVec.NextArcTop(pts, i);
                        Arc3d prevb = Point3DVec.PrevArcBot(pts, i);
                        Arc3d nextb = Point3DVec.NextArcBot(pts, i);
                        if (prevt != null) CadAPI.AddArc(ToArc2d(prevt), CadColor.Cyan);
                        if (nextt != null) CadAPI.AddArc(ToArc2d(nextt), CadColor.Magenta);
                        if (nextb != null) CadAPI.AddArc(ToArc2d(nextb), CadColor.Blue);
                        if (prevb != null) CadAPI.AddArc(ToArc2d(prevb), CadColor.Green);
                    }
                }
            }
            // The same list object passed in is returned.
            return pts;
        }
        /// <summary>
        /// Projects an arc onto XY by rebuilding it through its start, mid and end points with z
        /// dropped.
        /// </summary>
        Arc2d ToArc2d(Arc3d prv) {
            return Arc2d.Create3p(
                new Point2d(prv.StartPoint.x, prv.StartPoint.y),
                new Point2d(prv.MidPoint.x, prv.MidPoint.y),
                new Point2d(prv.EndPoint.x, prv.EndPoint.y)
            );
        }
        /// <summary>
        /// Angle in degrees between the adjacent top contours described by pl.
        /// </summary>
        double OuterTurnAngle(List<Point3DVec> pl, int pos, Compensation comp) {
            Arc3d prev = Point3DVec.PrevArcTop(pl, pos);
            Arc3d next = Point3DVec.NextArcTop(pl, pos);
            // No turn is reported when either neighbouring arc is absent. Otherwise the end
            // tangent of the incoming arc is compared with the start tangent of the outgoing one:
            // a straight continuation gives 0, a square corner 90.
            if (null == prev || null == next) return 0;

            Vector3d prevTangent = prev.Tangent(1);
            Vector3d nextTangent = next.Tangent(0);
            return prevTangent.Angle(nextTangent) * 180 / Math.PI;
        }
        /// <summary>
        /// Returns true if the contour ajacent to the point at pos is an inner 
        /// contour as specified in the given compensation parameter
        /// </summary>
        bool IsInnerCornerTop(List<Point3DVec> pl, int pos, Compensation comp) {
            Arc3d prev = Point3DVec.PrevArcTop(pl, pos);
            Arc3d next = Point3DVec.NextArcTop(pl, pos);
            if (null == prev || null == next) return true;

            Vector3d prevTangent = prev.Tangent(1);
            Vector3d nextTangent = next.Tangent(0);
            // The sign of the cross product's z gives the turn side. A compensation other than
            // ToolOnLeft keeps that result, and ToolOnLeft inverts it.
            bool turnCCW = (prevTangent.Cross(nextTangent).z < 0);
            if (Compensation.ToolOnLeft != comp) return turnCCW;
            else return !turnCCW;
        }
        bool IsInnerCornerBot(List<Point3DVec> pl, int pos, Compensation comp) {
            Arc3d prev = Point3DVec.PrevArcBot(pl, pos);
            Arc3d next = Point3DVec.NextArcBot(pl, pos);
            // Same test as IsInnerCornerTop, applied to the bottom contour arcs.
            if (null == prev || null == next) return true;

            Vector3d prevTangent = prev.Tangent(1);
            Vector3d nextTangent = next.Tangent(0);
            bool turnCCW = (prevTangent.Cross(nextTangent).z < 0);
            if (Compensation.ToolOnLeft != comp) return turnCCW;
            else return !turnCCW;
        }
        // TILT
        double GetTilt(Vector3d dir) {
            Vector3d d1 = new Vector3d(dir);
            d1.Normalize();
            // Degrees from straight down: a direction of (0,0,-1) gives 0 and a horizontal one
            // gives 90, so larger values mean a steeper tilt.
            return d1.Angle(-Vector3d.ZAxis) * 180 / Math.PI;
        }
    }
}
