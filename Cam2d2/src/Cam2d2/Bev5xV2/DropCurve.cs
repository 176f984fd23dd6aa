/*
 * Projects selected curves along a chosen direction onto selected surfaces, breps, meshes or
 * solids, and adds the results to the viewport in red. Drop collects the curves, then the targets,
 * then the direction, and asks which method to use. No runs DropCurveTriangulation, which projects
 * flattened segments onto triangles. Yes extrudes each curve through the scene and intersects the
 * sweep with each target through the Project overloads. Both paths then remove the source curves.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using devDept.Eyeshot;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    class DropCurve
    {
        [Command("DropCurve")]
        public static void Drop()
        {
            BevAPI.SetCommand(LTF.DropCurve);

            List<Entity> entities = BevAPI.SelectEntitites(LTF.SelectCurves, e => e is ICurve, false);
            // With nothing selected the command stops before asking for targets.
            if (entities.Count <= 0)
                return;

            List<ICurve> curves = new List<ICurve>();

            foreach (var var in entities)
            {
                // Composite curves are split, so each piece is flattened or extruded on its own.
                if (var is CompositeCurve)
                {
                    foreach (var c in (var as CompositeCurve).GetIndividualCurves())
                        curves.Add(c);
                }
                else
                {
                    curves.Add(var as ICurve);
                }

            }

            BevAPI.Viewport.Entities.Regen();


            new EventOption(SketchTool_Resources.AlignToolText1, LTF.SelectPlane, new ShortKey(Keys.S), true, true, false, null, true);

            SelectEntities2 select = new SelectEntities2(LTF.SelectSurfaces);
            select.Run();

            List<Entity> surfaces = new List<Entity>();

            foreach (var var in BevAPI.Viewport.Entities)
            {
                if (var.Selected)
                {
                    if (var is Brep)
                    {
                        Brep brep = var as Brep;

                        // With face-level selection only the picked faces count. Each face
                        // contributes its parametric surfaces, and the brep is rebuilt first when
                        // a face has none. The continue then keeps the whole brep out of the list.
                        if (brep.SelectionMode != devDept.Eyeshot.selectionFilterType.Entity)
                        {
                            foreach (var t in brep.GetSelectedFaces(null))
                            {
                                if (t.Parametric == null)
                                    brep.Rebuild(0, true);

                                foreach (var v in t.Parametric)
                                    surfaces.Add(v);
                            }

                            continue;
                        }
                    }

                    surfaces.Add(var);
                }

                // Every scene entity is deselected here, whether or not it was collected.
                var.Selected = false;
            }


            Plane pl = null;

            if (surfaces.Count <= 0 && pl == null)
                return;


            // The direction defaults to +Z. On the extrusion path its length is reset below, so
            // only its orientation matters there.
            Vector3D proj = BevAPI.SelectVector(LTF.SpecifyDirection, new Vector3D(0, 0, 1));


            if (MessageBox.Show(SelectFaces_Resources.DropCurveMsg,
                SelectFaces_Resources.DropCurveMsgTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                var win = BevAPI.ShowNonModalInfo(LTF.Working);

                var cs0 = DropCurveTriangulation(curves, surfaces, proj);
                foreach (var cs in cs0)
                    BevAPI.Viewport.Add(cs, Color.Red, false);
                foreach (var var in entities)
                    BevAPI.Viewport.Remove(var);

                win.Dispose();
                BevAPI.Invalidate();

                return;
            }


            // The sweep size is the scene's bounding-box diagonal, or 2500 when the scene has no
            // bounds. For example, a diagonal of 100 gives proj a length of 200 and rev a length
            // of 100 backward. Each copied curve then starts 100 behind its place and sweeps to
            // 100 past it.
            double s = 2500;

            if (BevAPI.Viewport.Entities.BoxMin != null)
                s = BevAPI.Viewport.Entities.BoxMin.DistanceTo(BevAPI.Viewport.Entities.BoxMax);

            proj.Length = s * 2;

            Vector3D rev = (Vector3D)proj.Clone();
            rev.Negate();
            rev.Length = s;


            var win0 = BevAPI.ShowNonModalInfo(LTF.Working);

            foreach (var var in curves)
            {
                var val = (Entity)((Entity)var).Clone();

                val.Translate(rev);
                var var0 = (ICurve)val;

                // Curves of length 0.001 or less are skipped.
                if (var0.Length() <= 0.001)
                    continue;


                Line l = new Line(var0.StartPoint, var0.StartPoint + proj);

                Surface[] ent = var0.ExtrudeAsSurface(l);
                // The solid extrusion, at tolerance 0.01, is used only for mesh and solid targets.
                // If it throws, s0 stays null and those targets are passed over for this curve.
                Solid s0 = null;
                try
                {
                    s0 = var0.ExtrudeAsSolid(proj,0.01);
                }
                catch { }

                // When no extruded surface comes back, the curve is skipped for every target,
                // solids included.
                if (ent.Length <= 0)
                    continue;

                foreach (var ss in surfaces)
                {
                    if (ss is Surface)
                    {
                        foreach (var t in ent)
                        {
                            Project(t, ss as Surface);
                        }
                    }
                    else if (ss is Brep)
                    {
                        // Brep targets are split into surfaces, and each one is intersected with
                        // each extruded surface.
                        foreach (var f in (ss as Brep).ConvertToSurfaces(0))
                        {
                            foreach (var t in ent)
                            {
                                Project(t, f);
                            }
                        }
                    }
                    else if (ss is Mesh && s0 != null)
                    {
                        // A mesh is turned into a solid so the solid-solid intersection can be
                        // used.
                        Project(s0, (ss as Mesh).ConvertToSolid());
                    }
                    else if (ss is Solid && s0 != null)
                    {
                        Project(s0, ss as Solid);
                    }
                }
            }

            // The original curves are removed; the intersection curves added by Project stay in
            // the viewport.
            foreach (var var in entities)
            {
                BevAPI.Viewport.Remove(var);
            }

            win0.Dispose();
            BevAPI.Invalidate();
        }



        /// <summary>
        /// Each curve is flattened using the viewport's visual deviation as tolerance. Each segment
        /// between consecutive points is projected along dir onto every target triangle, and each
        /// non-null result becomes a Line. For example, a curve flattened to 5 points gives 4
        /// segments, each tested against all triangles. The loose lines are then joined by
        /// SelectFaces.MergeCurves.
        /// </summary>
        static List<CompositeCurve> DropCurveTriangulation(List<ICurve> curves, List<Entity> surfaces, Vector3D dir)
        {
            double tol = BevAPI.Viewport.GetVisualRefinementDeviation();

            var dir0 = new DALVEREX.Genamo.Vector3d(dir.X, dir.Y, dir.Z);

            List<ICurve> cs = new List<ICurve>();
            var triangles = BevAPI.GetTriangles(surfaces, true);

            foreach (var var in curves)
            {
                var pts0 = BevAPI.FlattenICurve(var, tol);

                for (int i = 1; i < pts0.Count; i++)
                {
                    var line = new DALVEREX.Genamo.Line3d(pts0[i - 1].X, pts0[i - 1].Y, pts0[i - 1].Z,
                        pts0[i].X, pts0[i].Y, pts0[i].Z);

                    foreach (var triangle in triangles)
                    {
                        var line0 = triangle.Project(line, dir0);
                        if (line0 != null)
                        {
                            Line line00 = new Line(new Point3D(line0.Start.x, line0.Start.y, line0.Start.z),
                                new Point3D(line0.End.x, line0.End.y, line0.End.z));
                            cs.Add(line00);
                        }
                    }
                }
            }

            return SelectFaces.MergeCurves(cs);
        }

        static void Test()
        {
            // Adds a red planar surface and a blue revolved surface to the scene.
            Surface s0 = Surface.CreatePlanar(new Circle(10, 0, 0, 20));

            Surface s1 = new Line(-10, 0, -10, 10, 0, 10).
                RevolveAsSurface(0, 2 * Math.PI, Vector3D.AxisZ, new Point3D(10, 0, 0))[0];

            BevAPI.Viewport.Entities.Add(s0, 0, System.Drawing.Color.Red);
            BevAPI.Viewport.Entities.Add(s1, 0, System.Drawing.Color.Blue);
        }

        /// <summary>
        /// Tabulated surfaces are converted to their generic form first. The swept surface is then
        /// intersected with the target at tolerance 0.1, and each result curve is added in red.
        /// </summary>
        static void Project(Surface ss, Surface s)
        {
            if (ss is TabulatedSurface)
                ss = ss.GetGeneric();

            s.IntersectWith(ss, 0.1, out var rr);
            if (rr != null)
            {
                foreach (var var in rr)
                    BevAPI.Viewport.Add(var as Entity, Color.Red, false);
            }
        }

        static void Project(Brep ss, Brep s)
        {
            // A brep with no bounding box is regenerated before it is intersected.
            if (ss.BoxMax == null)
            {
                ss.Regen(0.1);
            }

            // Curves are added only when the result is Ok_LineIntersection.
            if (Brep.IntersectionLoops(ss, s, out var rr) == ssiFailureType.Ok_LineIntersection)
            {
                if (rr != null)
                {
                    foreach (var var in rr)
                        BevAPI.Viewport.Add(var as Entity, Color.Red, false);
                }
            }
        }

        static void Project(Solid ss, Solid s)
        {
            if (ss.BoxMax == null)
            {
                ss.Regen(0.1);
            }

            // Each returned loop is wrapped in a Line entity and added in red; a null result adds
            // nothing.
            var rr = Solid.IntersectionLoops(ss, s, 0);
            if (rr != null)
            {
                foreach (var var in rr)
                    BevAPI.Viewport.Add(new Line(var), Color.Red, false);
            }
        }
    }
}
