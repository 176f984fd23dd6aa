/*
 * Lets the user select parts, builds a part-in-hole hierarchy from them, and moves each part that
 * is the only occupant of a roughly circular hole so it sits centred in that hole. A circular
 * inner part is moved so the two centres coincide. Any other shape is moved by the centroid of its
 * convex hull, and only if the moved outline would not cross the hole. The walk recurses into each
 * hole's parts, so nested parts are centred after their parent has moved, and any exception during
 * the walk is swallowed.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Cam2d2
{
    class CommandCenterHoles : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.CenterHoles;
            unique_id = "230498324098";
        }
        public void Execute()
        {
            InputSelect ips = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
            ips.Filter += (DALVEREX.DORROTRA.Entity e) => { return e is EntityPart; };
            if (ips.Activate() != InputResult.OK)
                return;
            MPR.PartLevel plevel = new  MPR.PartLevel();
            foreach (LinkListNode<Entity> n in ips.SelectedEntites)
            {
                // If any selected entity cannot be added to the hierarchy, the command stops
                // before moving anything.
                if (plevel.Add(n) == false)
                    return;
            }
            plevel.Calc();
            plevel.CollectLevel(2);
            try
            {
                CenterHoles(plevel.top.Parts);
            }
            catch (Exception)
            {
            }
        }
        void CenterHoles(List<MPR.PartLevNode> parts)
        {
            foreach (MPR.PartLevNode p in parts)
            {
                foreach (MPR.HoleLevNode h in p.Holes)
                {
                    Circle2d cir1;
                    // Only holes that hold exactly one part are centred, but the recursion below
                    // still visits every hole.
                    if (h.Parts.Count == 1 && h.Geometry.IsCircular(out cir1,0.95))
                    {
                        Circle2d cir2;
                        if (h.Parts[0].Geometry.IsCircular(out cir2,0.95))
                        {
                            // This vector runs from the part's centre to the hole's centre. For
                            // example, a hole centred at (10,10) and a part at (9,12) give (1,-2),
                            // which makes them concentric.
                            Vector2d v = cir1.Center - cir2.Center;
                            h.Parts[0].TranslateRecursive(v);
                        }
                        else
                        {
                            // The outline is flattened at 0.1 spacing, and the centroid of its
                            // convex hull serves as the centre of a non-circular part.
                            Vector2d v = cir1.Center - ConvexHull2d.GrahamScan(h.Parts[0].Geometry.Flatten(0.1, FlattenMode.MaxNodeSpacing)).Centroid;
                            Poly2d pp = new Poly2d(h.Parts[0].Geometry);
                            pp.Translate(v);
                            // The move is tried on a copy first and applied only when the moved
                            // outline has no intersection with the hole.
                            if (Intersect2d.PolyPoly(pp, h.Geometry).Count <= 0)
                            {
                                h.Parts[0].TranslateRecursive(v);
                            }
                        }
                    }
                    // Recursion comes after the parent's move, so inner parts are centred from
                    // their new positions.
                    CenterHoles(h.Parts);
                }
            }
        }
    }
}
