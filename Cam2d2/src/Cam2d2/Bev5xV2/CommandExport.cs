/*
 * Converts 3D geometry into 2D polylines and regions. Export breaks the picked entities into
 * individual curves: split composite curves, triangle sides, hatch pieces, surface and brep edges,
 * and mesh face edges. It projects each curve onto the sketch plane with Project, adds the results
 * to the CAD model, stores them in MainForm.PolysToMove and closes the main form. FlattenModel
 * gathers surfaces, brep faces, regions and closed contours onto the XY plane. It chains their
 * edges into closed loops, unions each loop, then flattens, unions and arc-fits the whole region.
 * Project is the shared step that turns one curve into a Poly2d.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Cam2d2.Bev5xV2;
using DALVEREX.Genamo;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using LTF = DALVEREX.DORROTRA.LTF;
using Vector3D = devDept.Geometry.Vector3D;
using Plane = devDept.Geometry.Plane;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Region2d = DALVEREX.Genamo.Region2d;
using Line = devDept.Eyeshot.Entities.Line;
using Entity = devDept.Eyeshot.Entities.Entity;
using devDept.Eyeshot.Translators;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Holds the Export command and the flattening helpers that other code can call without running
    /// the command.
    /// </summary>
    class CommandExport
    {
        [Command("Export")]
        public static void Export()
        {
            BevAPI.SetCommand(LTF.Export);
            List<Entity> selents = BevAPI.SelectEntitites(LTF.SelectObjects, null, true);

            // The world XY plane is the fallback when the viewport has no sketch plane.
            devDept.Geometry.Plane plane = devDept.Geometry.Plane.XY;
            if (BevAPI.Viewport.SketchPlane != null)
                plane = BevAPI.Viewport.SketchPlane;

            List<ICurve> curves = new List<ICurve>();
            foreach (Entity e in selents)
            {
                if (e is ICurve)
                {
                    // Composite curves are split into their member curves so each piece is
                    // projected and stored as its own polyline.
                    if (e is CompositeCurve)
                    {
                        CompositeCurve cc = (CompositeCurve)e;
                        foreach (ICurve c in cc.GetIndividualCurves())
                            curves.Add(c);
                    }
                    else
                        curves.Add((ICurve)e);
                }
                else if (e is devDept.Eyeshot.Entities.Triangle)
                {
                    devDept.Eyeshot.Entities.Triangle t = (devDept.Eyeshot.Entities.Triangle)e;
                    // A triangle contributes its three sides as separate lines, the last one
                    // returning from vertex 2 to vertex 0.
                    curves.Add(new devDept.Eyeshot.Entities.Line(t.Vertices[0], t.Vertices[1]));
                    curves.Add(new devDept.Eyeshot.Entities.Line(t.Vertices[1], t.Vertices[2]));
                    curves.Add(new devDept.Eyeshot.Entities.Line(t.Vertices[2], t.Vertices[0]));
                }
                else if (e is Hatch)
                {
                    Hatch hatch = (Hatch)e;
                    // Exploded hatch pieces that do not implement ICurve are dropped.
                    Entity[] curves1 = hatch.Explode();
                    foreach (Entity entity in curves1)
                    {
                        var c = entity as ICurve;
                        if (c != null)
                        {
                            curves.Add(c);
                        }
                    }
                }
                else if (e is Surface)
                {
                    ICurve[] curves1 = ((Surface)e).ExtractEdges();
                    foreach (ICurve c in curves1)
                    {
                        if (c is CompositeCurve)
                        {
                            CompositeCurve cc = (CompositeCurve)c;
                            foreach (ICurve c1 in cc.GetIndividualCurves())
                                curves.Add(c1);
                        }
                        else
                            curves.Add(c);
                    }
                }
                else if (e is Brep)
                {
                    Brep b = (Brep)e;
                    // In face selection mode only faces that BevAPI.IsFaceSelected reports
                    // contribute edges. Otherwise the whole brep's edges come from
                    // BevAPI.ExtractEdges.
                    if (b.SelectionMode == selectionFilterType.Face)
                    {
                        foreach (Brep.Face face in b.Faces)
                        {
                            if (BevAPI.IsFaceSelected(b, face))
                            {
                                // The brep is rebuilt when a face has no parametric surfaces yet,
                                // so that face.Parametric can be enumerated below.
                                if (face.Parametric == null)
                                {
                                    b.Rebuild(0, true);
                                }
                                foreach (Surface eSurface in face.Parametric)
                                {
                                    
                                    ICurve[] curves1 = eSurface.ExtractEdges();

                                    foreach (ICurve c in curves1)
                                    {
                                        if (c is CompositeCurve)
                                        {
                                            CompositeCurve cc = (CompositeCurve)c;
                                            foreach (ICurve c1 in cc.GetIndividualCurves())
                                                curves.Add(c1);
                                        }
                                        else
                                            curves.Add(c);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ICurve[] curves1 = BevAPI.ExtractEdges((Brep)e);
                        foreach (ICurve c in curves1)
                        {
                            if (c is CompositeCurve)
                            {
                                CompositeCurve cc = (CompositeCurve)c;
                                foreach (ICurve c1 in cc.GetIndividualCurves())
                                    curves.Add(c1);
                            }
                            else
                                curves.Add(c);
                        }
                    }
                }
                else if (e is SelectionMesh)
                {
                    SelectionMesh sm = (SelectionMesh)e;
                    curves.AddRange(sm.GetFaceEdges());
                    sm.ClearSelection();
                }
            }

            List<Poly2d> polysToMove = new List<Poly2d>();
            foreach (ICurve c in curves)
            {
                // Curves are projected along the plane's own normal with tolerance 0.01, coarser
                // than the 0.001 that FlattenModel uses.
                Poly2d p = Project(c, plane, plane.AxisZ, 0.01);
                polysToMove.Add(p);
            }

            // With no projected curves, PolysToMove is left as it was and the main form stays
            // open.
            if (polysToMove.Count > 0)
            {
                // A new list replaces any earlier one. Each poly is added to the CAD model in the
                // current color, and the node that SmartAddPoly returns is what gets stored.
                BevAPI.MainForm.PolysToMove = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();

                foreach (Poly2d p in polysToMove)
                {
                    BevAPI.MainForm.PolysToMove.Add(CadAPI.SmartAddPoly(p, CadColor.CurrentColor));
                }
                BevAPI.MainForm.Response = ad.ajm.jnx();
                BevAPI.MainForm.Close();
            }
        }

        /// <summary>
        /// Wraps one brep in an entity list and flattens it with FlattenModel. The usedsurfaces
        /// list is empty, so only the brep's own faces are used. Returns null when FlattenModel
        /// produces nothing.
        /// </summary>
        public static Region2d FlattenModelBrep(devDept.Eyeshot.Entities.Brep b)
        {
            List<devDept.Eyeshot.Entities.Entity> notusedsurfaces = new List<devDept.Eyeshot.Entities.Entity>();
            List<devDept.Eyeshot.Entities.Entity> ents = new List<devDept.Eyeshot.Entities.Entity>();
            ents.Add(b);
            Region2d r = FlattenModel(notusedsurfaces, ents);
            return r;
        }

        /// <summary>
        /// Flattens a brep by dropping the Z of every triangle from BevAPI.GetTriangles. Triangles
        /// that keep enough area are forced CCW and merged with a Clipper union. The union result
        /// is then copied with AddRaw, cleaned at 0.01 and unioned again.
        /// </summary>
        public static Region2d FlattenModelBrepTriangulated(devDept.Eyeshot.Entities.Brep b)
        {
            Region2d r = new Region2d();
            var tris = BevAPI.GetTriangles(b);
            Region2d reg = new Region2d();
            foreach (var tri in tris)
            {
                Poly2d p = new Poly2d();
                p.Add(new Point2d(tri.p1.x, tri.p1.y));
                p.Add(new Point2d(tri.p2.x, tri.p2.y));
                p.Add(new Point2d(tri.p3.x, tri.p3.y));
                p.Closed = true;

                // Triangles whose Area is not above 1e-6 are skipped. A triangle standing vertical
                // to XY collapses to almost no area here.
                if (p.Area > 0.000001)
                {
                    (p.Direction) = DALVEREX.Genamo.Direction.CCW;
                    reg.Add(p);
                }
            }

            Region2d U = ClipperBoolean.Union(reg);

            foreach (Poly2d p in U)
                r.AddRaw(p);

            r.Clean(0.01);
            r = ClipperBoolean.Union(r);

            return r;
        }

        /// <summary>
        /// When ents is null, every entity in the viewport is used. A plain Surface counts only if
        /// it appears in usedsurfaces. BevelSurface entities, every face of each Brep and converted
        /// Regions are always taken. Returns null when no region survives.
        /// </summary>
        public static Region2d FlattenModel(List<devDept.Eyeshot.Entities.Entity> usedsurfaces, List<devDept.Eyeshot.Entities.Entity> ents = null)
        {
            if (ents == null)
            {
                ents = new List<devDept.Eyeshot.Entities.Entity>();
                ents.AddRange(BevAPI.Viewport.Entities);
            }
            Plane p = devDept.Geometry.Plane.XY;
            Region2d r = new Region2d();

            List<Surface> surfs = new List<Surface>();
            List<EntityContour> ctrs = new List<EntityContour>();

            foreach(Entity e in ents)
            {
                if (e is Surface && usedsurfaces.Contains(e))
                {
                    surfs.Add(e as Surface);
                }
                else if (e is BevelSurface)
                {
                    // A BevelSurface that is not a Surface would be added as null; the loop over
                    // surfs skips null entries.
                    surfs.Add(e as Surface);
                }
                else if (e is devDept.Eyeshot.Entities.Brep)
                {
                    devDept.Eyeshot.Entities.Brep b = e as devDept.Eyeshot.Entities.Brep;
                    foreach (devDept.Eyeshot.Entities.Brep.Face f in b.Faces)
                    {
                        if (f.Parametric == null)
                        {
                            b.Rebuild(0,true);
                        }
                        foreach (Surface s in f.Parametric)
                        {
                            surfs.Add(s);
                        }
                    }
                }
                else if (e is devDept.Eyeshot.Entities.Region)
                {
                    surfs.Add(((devDept.Eyeshot.Entities.Region)e).ConvertToSurface());
                }
                else if (e is EntityContour)
                {
                    ctrs.Add(e as EntityContour);
                }
            }
            // The closed contours collected in cl are added to the region.
            if (surfs.Count <= 0 && ctrs.Count > 0)
            {
                // Contours are used only when no surface was collected, and open contours are
                // ignored.
                List<Poly2d> cl = new List<Poly2d>();
                foreach (EntityContour ctr in ctrs)
                {
                    if (ctr.IsClosed)
                    {
                        cl.Add(Project(ctr, p, p.AxisZ, 0.001));
                    }
                }
                foreach (Poly2d pc in cl)
                    r.Add(pc);
            }
            foreach (Surface s in surfs)
            {
                if (s != null)
                {
                    List<Poly2d> plys = new List<Poly2d>();
                    List<ICurve> crvs = new List<ICurve>();
                    // Each surface's edges are split into single curves and then merged by
                    // SelectFaces.MergeCurves into composite chains, so each chain becomes one
                    // polyline.
                    foreach (ICurve c in s.ExtractEdges())
                    {
                        if (c is CompositeCurve)
                        {
                            CompositeCurve cc = (CompositeCurve)c;
                            foreach (ICurve c1 in cc.GetIndividualCurves())
                                crvs.Add(c1);
                        }
                        else
                            crvs.Add(c);
                    }

                    foreach (CompositeCurve c in SelectFaces.MergeCurves(crvs))
                    {
                        Poly2d poly = Project(c, p, p.AxisZ, 0.001);
                        // An open previous polyline can take exactly one following chain. If the
                        // new chain starts within 0.1 of its end, the chain is appended and the
                        // polyline is closed. For example, an end at (10,0) and a start at
                        // (10,0.05) are 0.05 apart and get joined. Either way, the new chain is
                        // never added as its own polyline.
                        if (plys.Count > 0 && !plys[plys.Count - 1].Closed)
                        {
                            PolyPoint2d pp = plys[plys.Count - 1].End;

                            if (poly.Start.Distance(pp) < 0.1)
                            {
                                plys[plys.Count - 1].Add(poly);
                                plys[plys.Count - 1].Closed = true;
                            }
                            continue;
                        }
                        plys.Add(poly);
                        // Chains are closed here using the same 0.1 gap that is used for joining.
                        plys[plys.Count - 1].TryClose(0.1);
                    }

                    if (plys.Count > 0)
                    {
                        Region2d reg = new Region2d();

                        foreach(Poly2d p1 in plys)
                        {
                            // Polylines still open are forced closed, and loops with an area of
                            // 0.001 or less are dropped.
                            if (!p1.Closed)
                                p1.Closed = true;

                            if (p1.Area > 0.001 && p1.Closed)
                            {
                                reg.Add(p1);
                            }
                        }


                        if(reg.Count>0)
                        {
                            // After Normalize, the first loop is treated as the outer boundary
                            // (CCW) and every other loop as a hole (CW).
                            reg.Normalize();

                            reg[0].Direction = DALVEREX.Genamo.Direction.CCW;
                            for (int i = 1; i < reg.Count; i++)
                            {
                                reg[i].Direction = DALVEREX.Genamo.Direction.CW;
                            }
                            // Each loop is set CCW and unioned on its own. Only the first
                            // resulting polyline is kept, and it gets back the direction the loop
                            // had before.
                            foreach (Poly2d p2 in reg)
                            {
                                DALVEREX.Genamo.Direction dir = p2.Direction;
                                p2.Direction = DALVEREX.Genamo.Direction.CCW;
                                Region2d r1 = p2.Union();
                                
                                if (r1.Count > 0 && r1[0].EdgeCount > 0)
                                {
                                    Poly2d p1 = r1[0];
                                    p1.Direction = dir;
                                    r.Add(p1);
                                }
                            }
                        }
                    }
                }
            }

            if (r.Count > 0)
            {
                // The collected loops are flattened at 100e-6 (0.0001) while arcs are kept, then
                // unioned, arc-fitted at 0.001 and normalized.
                r = r.Flatten(100e-6, FlattenMode.PreserveArcs);
                r = ClipperBoolean.Union(r);
                if (r.Count > 0)
                {
                    r = r.ArcFit(0.001);
                    r.Normalize();
                    return r;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns a curve into a Poly2d in the coordinates of plane p. A curve that is planar within
        /// 0.001 and whose normal is parallel to p's normal (tolerance 1e-6) keeps arcs and circles
        /// exact: an arc is rebuilt through its projected start, mid and end points, and a circle
        /// keeps its radius. Any other curve is sampled by BevAPI.FlattenICurve at acc. Each sample
        /// is carried along v onto p, and the points are arc-fitted at 1.5 times acc, for example
        /// 0.015 when acc is 0.01.
        /// </summary>
        public static Poly2d Project(ICurve c, Plane p, Vector3D v, double acc = 0.001)
        {
            Plane p3;
            Poly2d poly = new Poly2d();
            if (c.IsPlanar(0.001, out p3) && Vector3D.AreParallel(p.AxisZ, p3.AxisZ, 1e-6))
            {
                if (c is Arc)
                {
                    Arc arc = (Arc)c;
                    Point2D p1 = p.Project(arc.StartPoint);
                    Point2D p2 = p.Project(arc.MidPoint);
                    Point2D p3a = p.Project(arc.EndPoint);
                    poly = DALVEREX.Genamo.Arc2d.Create3p(new Point2d(p1.X, p1.Y), new Point2d(p2.X, p2.Y), new Point2d(p3a.X, p3a.Y)).ToPoly();
                }
                else if (c is Circle)
                {
                    Circle cir = (Circle)c;
                    Point2D p1 = p.Project(cir.Center);
                    Circle2d o2d = new Circle2d(new Point2d(p1.X, p1.Y), cir.Radius);
                    poly = o2d.ToPoly();
                }
                else
                {
                    foreach (Point3D v0 in BevAPI.FlattenICurve(c, acc))
                    {
                        Point3D p1ins = null;
                        // Samples for which IntersectWith reports no hit with the plane are left
                        // out of the polyline.
                        if (new Segment3D(v0, v0 + v).IntersectWith(p, true, out p1ins))
                        {
                            Point2D p2d = p.Project(p1ins);
                            poly.Add(p2d.X, p2d.Y);
                        }
                    }
                    poly = poly.ArcFit(acc * 1.5);
                }
                return poly;
            }

            // Curves that are not planar, or lie in a plane tilted against p, always take this
            // sampled path, even when they are arcs or circles.
            Poly2d polyy = new Poly2d();
            foreach (Point3D v0 in BevAPI.FlattenICurve(c, acc))
            {
                Point3D p1ins = null;
                if (new Segment3D(v0, v0 + v).IntersectWith(p, true, out p1ins))
                {
                    Point2D p2d = p.Project(p1ins);
                    polyy.Add(p2d.X, p2d.Y);
                }
            }
            polyy = polyy.ArcFit(acc * 1.5);
            return polyy;
        }


    }
}
