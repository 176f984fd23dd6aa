/*
 * Tests whether a lead placed on a contour would hit any part on the sheet. The constructor
 * fetches the material and machine, then builds a single CollisionGrid2d from every EntityPart
 * found, adding one transformed copy of the part geometry per ghost transform. Because the grid is
 * built only once, parts moved after construction are not seen. Collide turns the lead's overcut
 * into a parameter offset, works out the pierce diameter and asks Lead.ValidPosition.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2
{
    public class CollisionLeadDetection
    {
        CollisionGrid2d collisionGrid;
        Machine2 mac;
        Material2 mat;

        public CollisionLeadDetection()
        {
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            collisionGrid = CreateCollisionGrid();


        }

        public bool Collide(Lead lead, Poly2d contour, double leadPosParam)
        {
            double len = contour.Length;
            double overr = lead.Overcut;
            // Treats the parameter as a fraction of the contour length, for example 0.25 + 5 / 200
            // = 0.275.
            double overcr = leadPosParam + overr/len;
            double piercediam = CamAPI.DeterminePierceDiameter(mac, mat, lead.Piercing);


            // ValidPosition reports a free position, so its answer is inverted.
            if(lead.ValidPosition(collisionGrid, contour, leadPosParam, overcr, false, CamAPI.MaxToolDiameter(), piercediam, null))
            {
               return false;
            }
           return true;
        }

        private CollisionGrid2d CreateCollisionGrid()
        {

            List<EntityPart> prts = new List<EntityPart>();
            CoreAPI.TraverseEntities((LinkListNode<Entity> e) =>
            {
                if (e.Data is EntityPart)
                    prts.Add(e.Data as EntityPart);
            });

            Extents2d extents = new Extents2d();
            foreach(EntityPart prt in prts)
            {
                extents.Append(prt.Extents);
            }
            // Pads the combined part extents by 10 so geometry at the edges stays inside the grid.
            extents.Offset(10);
            CollisionGrid2d grid = new CollisionGrid2d(extents, prts.Count);


            for (int i = 0; i < prts.Count; i++)
            {
                // Pressing Escape ends the build early, leaving a grid with only the parts added
                // so far.
                if (CoreAPI.IsEscapeDown())
                    break;

                EntityPart prt = prts[i];

                Region2d region = GetRegion(prt);
                foreach (Poly2d ply in region)
                {
                    ply.Clean();
                    grid.Add(ply);
                }
            }

            return grid;
        }

        // add ghost parts
        private Region2d GetRegion(EntityPart prt)
        {
            Region2d region = new Region2d();
            List<Matrix2d> ghosts = prt.Tools.ComputeGhostTransforms();

            // When there are no ghost transforms, the region stays empty and the part adds nothing
            // to the grid.
            for (int i = 0; i < ghosts.Count; i++)
            {
                foreach (PartPoly partPly in prt.Part.Part.Geometry)
                {
                    Poly2d ply = partPly.ToPoly();
                    // The part's own placement is applied first and the ghost transform second.
                    ply.Transform(prt.Matrix);
                    ply.Transform(ghosts[i]);
                    region.Add(ply);
                }
            }

            return region;
        }
    }
}
