/*
 * Lets the user pick curves one at a time, then projects them onto a chosen plane along a chosen
 * direction and adds each projection to the viewport in red. While picking, each chosen curve is
 * shown thicker and in green, and these highlight entries are removed again before the plane is
 * asked for. Composite curves are split into their individual pieces, so each piece is projected
 * on its own. The direction defaults to the plane's Z axis.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using Point3d = devDept.Geometry.Point3D;
using Plane = devDept.Geometry.Plane;
using Vector = devDept.Geometry.Vector3D;
using ICurve = devDept.Eyeshot.Entities.ICurve;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandProject
    {
        [Command("Project")]
        public static void Project()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Project);
            EventOption option;
            Point3d sel;

            // Candidate curves the user may pick from; picked curves are removed from it so the
            // same curve cannot be chosen twice.
            List<ICurve> curves = BevAPI.GetAllCurves(false, true);

            List<ICurve> curvesSelected = new List<ICurve>();
            List<Entity> hilites = new List<Entity>();
            while (true)
            {
                try
                {
                    ICurve curve = BevAPI.SelectICurve(DALVEREX.DORROTRA.LTF.SelectCurve, curves, out option, out sel);
                    // A null pick ends selection.
                    if (curve == null) break;

                    curvesSelected.Add(curve);
                    curves.Remove(curve);
                    Entity entity = curve as Entity;

                    entity.LineWeightMethod = colorMethodType.byLayer;
                    entity.LineWeight = 4;
                    // Adds the picked entity to the viewport a second time in green as a
                    // highlight; the highlight is taken out again once selection ends.
                    BevAPI.Viewport.Entities.Add(entity, 0, System.Drawing.Color.Green);
                    hilites.Add(entity);
                    BevAPI.Viewport.Invalidate();
                }
                catch
                {
                }
            }

            foreach (Entity entity in hilites)
            {
                BevAPI.Viewport.Entities.Remove(entity);
            }
            BevAPI.Invalidate();

            // With nothing picked there is nothing to project, so the plane and direction are
            // never asked for.
            if (curvesSelected.Count <= 0)
                return;

            List<ICurve> curvesToChamfer = new List<ICurve>();

            foreach (ICurve curve in curvesSelected)
            {
                if (curve is CompositeCurve)
                {
                    ICurve[] indcurves = (curve as CompositeCurve).GetIndividualCurves();
                    foreach (ICurve c in indcurves)
                    {
                        curvesToChamfer.Add(c);
                    }
                }
                else
                {
                    curvesToChamfer.Add(curve);
                }
            }
            Plane p = BevAPI.SelectPlane(false);
            Vector v = BevAPI.SelectVector(DALVEREX.DORROTRA.LTF.SpecifyDirection, p.AxisZ);
            // If no direction is given, the projection runs along the plane normal.
            if (v == null) v = p.AxisZ;
            foreach (ICurve c in curvesToChamfer)
            {
                Project(c, p, v);
            }
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Projects one curve onto the plane along v, gets back a polyline, and adds it to the
        /// viewport in red.
        /// </summary>
        private static void Project(ICurve c, Plane p, Vector v)
        {
            LinearPath lp = BevAPI.Project(c, p, v);
            BevAPI.Viewport.Add(lp, System.Drawing.Color.Red, false);       
        }
    }
}
