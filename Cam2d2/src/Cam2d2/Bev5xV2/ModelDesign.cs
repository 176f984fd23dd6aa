/*
 * Provides three modelling commands that build a planar region from selected curves and extrude it
 * by a fixed 20. The extrusion is either added to the viewport as a new solid, or subtracted from
 * or added to every existing solid. GetRegion is shared; when it returns null because nothing was
 * selected, each command returns without changes.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Entity = devDept.Eyeshot.Entities.Entity;
namespace Cam2d2.Bev5xV2
{
    class ModelDesign
    {
        [Command("ModelExtrude")]
        public static void Extrude()
        {
            BevAPI.SetCommand(LTF.ModelExtrude);

            Region r = GetRegion();

            if (r == null)
                return;

            // A null extrusion ends the command with nothing added.
            Brep b = r.ExtrudeAsBrep(20);
            if (b == null)
                return;

            BevAPI.Viewport.Add(b, BevAPI.MainForm.GetSurfaceColor(), false);
        }

        [Command("ModelExtrudeRemove")]
        public static void ExtrudeRemove()
        {
            BevAPI.SetCommand(LTF.ModelExtrudeRemove);

            Region r = GetRegion();

            if (r == null)
                return;

            List<Brep> list = BevAPI.GetAllSolid3D();
            foreach (Brep b in list)
            {
                b.ExtrudeRemove(r, 20);
            }
            // The solids are changed in place, so they are regenerated before repainting for the
            // viewport to show the new geometry.
            BevAPI.Viewport.Entities.Regen();
            BevAPI.Invalidate();
        }

        [Command("ModelExtrudeAdd")]
        public static void ExtrudeAdd()
        {
            BevAPI.SetCommand(LTF.ModelExtrudeAdd);

            Region r = GetRegion();

            if (r == null)
                return;

            List<Brep> list = BevAPI.GetAllSolid3D();
            foreach (Brep b in list)
            {
                b.ExtrudeAdd(r, 20);
            }
            BevAPI.Viewport.Entities.Regen();
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Composite curves are split into their individual curves before the region is built. The
        /// region lies on the sketch plane when one is set, otherwise on the XY plane.
        /// </summary>
        private static Region GetRegion()
        {
            List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectCurves, delegate(Entity ent) { return ent is ICurve; }, false);
            if (ents.Count <= 0)
                return null;

            List<ICurve> curves = new List<ICurve>();
            foreach (Entity ent in ents)
            {
                if (ent is CompositeCurve)
                {
                    foreach (ICurve crv in (ent as CompositeCurve).GetIndividualCurves())
                    {
                        curves.Add(crv);
                    }
                }
                else
                {
                    curves.Add(ent as ICurve);
                }
            }
            Plane pl = Plane.XY;
            if (BevAPI.Viewport.SketchPlane != null) pl = BevAPI.Viewport.SketchPlane;
            Region r = new Region(curves, pl, true);
            return r;
        }
    }
}
