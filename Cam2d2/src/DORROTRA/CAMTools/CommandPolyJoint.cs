/*
 * Merges closed shapes with a straight strip of a chosen width, and repeats until a point prompt
 * is not confirmed. Execute asks for the width, which CTApi.Variables remembers, and then for two
 * points; InputPolyJointPoint previews the strip that ComputeJointPoly builds. Every circle or
 * closed poly on an unlocked, visible layer whose region crosses the strip is collected and
 * erased. The strip is then united with those shapes through PolyClip2d, and each resulting
 * outline is added as a new poly in the current color.
 */
using ad;
using System;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
namespace DORROTRA.CAMTools
{
    class CommandPolyJoint : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.PolyJoint;
            unique_id = "DORROTRA_{11620821-92E0-429E-A172-0FA0AEFDAE0A}";
        }

        /// <summary>
        /// Sets how the strip sits on the picked line: 0 and 2 shift it by half the width to one
        /// side or the other, and any other value centres it. Execute resets it to 1 before each
        /// joint.
        /// </summary>
        public static int jointmode = 1;
        public void Execute()
        {
            if (!CoreAPI.GetLicInfo(ajm.jya()))
                return;

            Drawing drw = CoreAPI.GetDrawingOrExcept();
            double width;
            if (CoreAPI.GetDist(out width, null, LTF.SpecifyWidth, CTApi.Variables.PolyJointWidth) == InputResult.Cancel)
                return;

            CTApi.Variables.PolyJointWidth = width;
            CoreAPI.EchoLine(ajm.dkb());
            do
            {
                jointmode = 1;
                Point2d pt1;
                if (CoreAPI.GetPoint(out pt1, null, LTF.SelectFirstPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                    return;

                InputPolyJointPoint inp = new InputPolyJointPoint(drw, pt1, CTApi.Variables.PolyJointWidth);
                if (inp.Activate() != InputResult.OK)
                    return;

                Point2d pt2 = inp.SelectedPoint;

                Region2d outer = new Region2d();
                LinkListNode<Entity> ptr = drw.ModelSpace.Data.Entities.First;
                Poly2d jointpoly = ComputeJointPoly(pt1, pt2, width);
                Extents2d jointpolyextent = jointpoly.Extents;
                while (ptr != null)
                {
                    Entity e = ptr.Data;
                    if (e.Layer.Data.Locked || !e.Layer.Data.Visible)
                    {
                        ptr = ptr.Next;
                        continue;
                    }

                    if (e is EntityCircle || (e is EntityPoly && ((EntityPoly)e).Poly.Closed))
                    {
                        Poly2d region2 = e.ToRegion(1.23456)[0];
                        // The extents overlap is tested first, so the exact intersection is
                        // computed only for shapes near the strip.
                        if (region2.Extents.Overlaps(jointpolyextent)
                            && Intersect2d.PolyPoly(jointpoly, region2).Count > 0)
                        {
                            outer.Add(region2);
                            drw.EraseEntity(ptr);
                        }
                    }

                    ptr = ptr.Next;
                }

                outer.Normalize();

                // Probe point 0.001 from pt1 along pt2.Angle(pt1). If it is not inside the merged
                // shapes, the strip's direction is reversed before the union.
                Point2d otherpt = pt1.Polar(pt2.Angle(pt1), 0.001);
                if (!outer.Contains(otherpt))
                {
                    jointpoly.Reverse();
                }

                Region2d toclip = new Region2d();
                toclip.Add(outer);
                toclip.Add(jointpoly);
                Region2d outerclip = PolyClip2d.Union(toclip, false, false);

                foreach (Poly2d p in outerclip.Polys)
                    CadAPI.AddPoly(p, CadColor.CurrentColor);
            } while (true);
        }

        /// <summary>
        /// Builds the strip as a two-point poly swelled by half the width, so a width of 10 gives
        /// an outline 5 to each side of the line. When jointmode is 0 or 2, the line is first
        /// offset by half the width.
        /// </summary>
        internal static Poly2d ComputeJointPoly(Point2d p1, Point2d p2, double width)
        {
            Line2d lin = new Line2d(p1, p2);

            if (jointmode == 0)
                lin = lin.Offset(width/2);
            else if (jointmode == 2)
                lin = lin.Offset(-width/2);
            Poly2d res = new Poly2d();
            res.Add(lin.Start);
            res.Add(lin.End);

            Poly2d cop = res.Swell(width / 2);

            return cop;
        }
    }
}
