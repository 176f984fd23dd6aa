/*
 * Runs the Extend command. The user picks an edge curve and then either a plane or the distance
 * option. With the distance option, a red line of that length is added along the tangent at
 * whichever curve end it lands nearer to the picked point. Otherwise the tangent lines at both
 * ends are intersected with the chosen plane, and the shorter of the two extensions is added as a
 * red line.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Translators;
using System.Drawing;
using Line = devDept.Eyeshot.Entities.Line;

namespace Cam2d2.Bev5xV2
{
    class CommandExtend
    {
        [Command("Extend")]
        public static void Extend()
        {
            BevAPI.SetCommand(LTF.Extend);
            EventOption eo = null;
            
            List<ICurve> curves = BevAPI.GetAllCurves(false, true);
            Point3D pointOnCurve;
            ICurve startCurve = BevAPI.SelectICurve(LTF.SelectEdge, curves, out eo, out pointOnCurve);
            EventOption dist = new EventOption(ad.ajm.jny()/*"Extension Distance"*/, LTF.SpecifyDistance, new ShortKey(System.Windows.Forms.Keys.D), true);
            Plane p = BevAPI.SelectPlane(out eo, BevAPI.ConvertToList(dist));
            // A non-null eo means SelectPlane returned an event option, and the only option
            // offered is the distance option.
            if (eo != null)
            {
                double dist2 = BevAPI.GetDist(LTF.SpecifyDistance);
                // The clones are resized, which leaves the tangents returned by the curve
                // untouched.
                Vector3D VecFromStart = (Vector3D)startCurve.StartTangent.Clone();
                Vector3D VecFromEnd = (Vector3D)startCurve.EndTangent.Clone();
                VecFromStart.Length = dist2;
                VecFromEnd.Length = dist2;

                // The start extension runs against the start tangent and the end extension runs
                // along the end tangent, so both point away from the curve.
                Line l1 = new Line(startCurve.StartPoint, startCurve.StartPoint - VecFromStart);
                Line l2 = new Line(startCurve.EndPoint, startCurve.EndPoint + VecFromEnd);
                // The far ends of the two candidate lines are compared with the picked point. A
                // pick near the start makes l1's end nearer, so l1 is added.
                if (l1.EndPoint.DistanceTo(pointOnCurve) < l2.EndPoint.DistanceTo(pointOnCurve))
                {
                    BevAPI.Viewport.Add(l1, System.Drawing.Color.Red, false);
                    
                    return;
                }
                else
                {
                    BevAPI.Viewport.Add(l2, System.Drawing.Color.Red, false);
                    return;
                }
            }
            else
            {
                // Each end's tangent defines a segment whose hit on the plane sets that end's
                // extension.
                Segment3D seg1 = new Segment3D(startCurve.StartPoint, startCurve.StartPoint - startCurve.StartTangent);
                Segment3D seg2 = new Segment3D(startCurve.EndPoint, startCurve.EndPoint + startCurve.EndTangent);
                Point3D pint1 = null;
                if (seg1.IntersectWith(p, true, out pint1))
                {
                    Point3D pint2 = null;
                    // A line is added only when both segments hit the plane; if either misses,
                    // nothing is added.
                    if (seg2.IntersectWith(p, true, out pint2))
                    {
                        if (startCurve.StartPoint.DistanceTo(pint1) < startCurve.EndPoint.DistanceTo(pint2))
                        {
                            BevAPI.Viewport.Add(new Line(startCurve.StartPoint, pint1), System.Drawing.Color.Red, false);
                        }
                        else
                        {
                            BevAPI.Viewport.Add(new Line(startCurve.EndPoint, pint2), System.Drawing.Color.Red, false);
                        }
                    }
                }
            }
        }


    }
}
