/*
 * Interactive modelling commands: Boolean union, intersection and subtraction of two picked Brep
 * solids, lofts and planar surfaces from picked curves, box, cylinder, cone and sphere primitives,
 * and edge chamfers and fillets. Each command is a static method tagged with a Command attribute.
 * It calls BevAPI.SetCommand first, then gathers picks, points and distances through BevAPI, and
 * finally adds the new geometry to BevAPI.Viewport and invalidates. The three Boolean commands
 * share one pick, highlight and replace sequence, with SetColor marking the first body in yellow
 * until the second pick ends. The box, cylinder and cone commands set a sketch plane only for
 * their own run and clear it again in a finally block.
 */
using System;
using System.Collections.Generic;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Graphics;
using devDept.Geometry;
using System.Drawing;
using Region = devDept.Eyeshot.Entities.Region;

namespace Cam2d2.Bev5xV2
{
    class CommandBoolean
    {
        [Command("BooleanUnion")]
        public static void Union()
        {
            // Every Boolean command picks its two bodies with Loc.Union1 and Loc.Union2, so all
            // three share these picks and differ only in the Brep operation they call.
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Union);

            // Only Brep entities are offered, and a null result ends the command before anything
            // is highlighted.
            Entity ent = BevAPI.GetEntity(
                Loc.Union1,
                delegate (Entity e) {
                    return e is Brep;
                }
              );
            if (ent == null) return;

            Brep b0 = ent as Brep;

            // The first body stays yellow during the second pick. Every path below this point
            // resets it to the surface colour.
            SetColor(b0, Color.Yellow);

            Entity ent2 = BevAPI.GetEntity(Loc.Union2,
                delegate (Entity e)
                {
                    // The filter rejects the body already chosen, so a solid can't be combined
                    // with itself.
                    return (e is Brep) && (e != ent);
                }
              );

            // With no second body the highlight is undone and the model is left as it was.
            if (ent2 == null)
            {
                SetColor(b0, BevAPI.MainForm.GetSurfaceColor());
                return;
            }

            Brep b1 = ent2 as Brep;

            SetColor(b0, BevAPI.MainForm.GetSurfaceColor());

            // The original bodies are only removed when the union returns at least one solid. An
            // empty result leaves both in place.
            Brep[] s = Brep.Union(b0, b1);

            if (s.Length > 0)
            {
                BevAPI.Viewport.Remove(b0);
                BevAPI.Viewport.Remove(b1);

                // The union can yield several disjoint solids, and each one becomes its own
                // viewport entity.
                foreach (Brep b in s)
                {
                    BevAPI.Viewport.Add(b, BevAPI.MainForm.GetSurfaceColor());
                }

                BevAPI.Invalidate();

            }
        }
        /// <summary>
        /// Same pick and replace sequence as Union, but it keeps only the common volume of the two
        /// bodies.
        /// </summary>
        [Command("BooleanIntersection")]
        public static void Intersection()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Intersection);

            Entity ent = BevAPI.GetEntity(
                Loc.Union1,
                delegate (Entity e)
                {
                    return e is Brep;
                }
              );
            if (ent == null) return;

            Brep b0 = ent as Brep;

            SetColor(b0, Color.Yellow);

            Entity ent2 = BevAPI.GetEntity(Loc.Union2,
                delegate (Entity e)
                {
                    return (e is Brep) && (e != ent);
                }
              );

            if (ent2 == null)
            {
                SetColor(b0, BevAPI.MainForm.GetSurfaceColor());
                return;
            }

            Brep b1 = ent2 as Brep;

            SetColor(b0, BevAPI.MainForm.GetSurfaceColor());

            // An empty intersection, where the bodies don't overlap, keeps both originals.
            Brep[] s = Brep.Intersection(b0, b1);

            if (s.Length > 0)
            {
                BevAPI.Viewport.Remove(b0);
                BevAPI.Viewport.Remove(b1);

                foreach (Brep b in s)
                {
                    BevAPI.Viewport.Add(b, BevAPI.MainForm.GetSurfaceColor());
                }

                BevAPI.Invalidate();
            }
        }

        /// <summary>
        /// Sets the body colour and also every face colour to col, then invalidates so the change
        /// shows at once. It is used both to highlight in yellow and to restore the surface colour.
        /// </summary>
        private static void SetColor(Brep s, Color col)
        {
            s.Color = col;
            foreach (Brep.Face face in s.Faces)
            {
                face.Color = col;
            }
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Same sequence as Union. The order of the picks matters here, because the second body is
        /// taken away from the first.
        /// </summary>
        [Command("BooleanSubtract")]
        public static void Subtract()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Subtract);

            Entity ent = BevAPI.GetEntity(
                Loc.Union1,
                delegate (Entity e)
                {
                    return e is Brep;
                }
              );
            if (ent == null) return;

            Brep b0 = ent as Brep;

            SetColor(b0, Color.Yellow);

            Entity ent2 = BevAPI.GetEntity(Loc.Union2,
                delegate (Entity e)
                {
                    return (e is Brep) && (e != ent);
                }
              );

            if (ent2 == null)
            {
                SetColor(b0, BevAPI.MainForm.GetSurfaceColor());
                return;
            }

            Brep b1 = ent2 as Brep;

            SetColor(b0, BevAPI.MainForm.GetSurfaceColor());

            // Brep.Difference is not symmetric: b1 is taken out of b0.
            Brep[] s = Brep.Difference(b0, b1);

            if (s.Length > 0)
            {
                BevAPI.Viewport.Remove(b0);
                BevAPI.Viewport.Remove(b1);

                foreach (Brep b in s)
                {
                    BevAPI.Viewport.Add(b, BevAPI.MainForm.GetSurfaceColor());
                }

                BevAPI.Invalidate();
            }
        }

        /// <summary>
        /// Builds a loft through the picked curves, in the order the selection returns them, and
        /// adds it as one Brep when that works.
        /// </summary>
        [Command("Loft")]
        public static void Loft()
        {
            BevAPI.SetCommand(Loc.Loft);
            List<Entity> curves = BevAPI.SelectEntitites(
                DALVEREX.DORROTRA.LTF.SelectCurves,
                delegate(Entity ent)
                {
                    // Any entity that implements ICurve is accepted, whether open or closed.
                    return ent is ICurve;
                },
                false
                );

            if (curves.Count <= 0) return;

            List<ICurve> iCurves = new List<ICurve>();
            foreach (Entity curve in curves)
            {
                iCurves.Add(curve as ICurve);
            }

            try
            {
                // Added only when Loft returns a non-null Brep.
                Brep b = Brep.Loft(iCurves.ToArray());
                if (b != null)
                {
                    BevAPI.Viewport.Add(b, BevAPI.MainForm.GetSurfaceColor());
                    BevAPI.Invalidate();
                }
            }
            catch
            {
                // When the Brep loft throws, the same curves are lofted as surfaces instead, added
                // in light blue and not followed by an Invalidate call.
                Surface[] surfaces = Surface.Loft(iCurves, 1);

                foreach (Surface s in surfaces)
                {
                    BevAPI.Viewport.Add(s, Color.LightBlue);
                }
            }


        }

        /// <summary>
        /// Draws a rectangle with two corner picks on the sketch plane, then extrudes it by a
        /// picked height into a box Brep.
        /// </summary>
        [Command("PrimBox")]
        public static void PrimBox()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Box);

            Plane oldSketch = BevAPI.Viewport.SketchPlane;
            Plane p = oldSketch;
            // With no active sketch plane, XY is offered to B3D5XV2Form.SetSketchPlane. A null
            // reply ends the command before any plane is set.
            if (p == null)
            {
                // default is set to XY for primatives
                p = Plane.XY;
                p = B3D5XV2Form.SetSketchPlane(p);
                // return if still no sketch plane defined
                if (p == null)
                    return;
            }

            // setting the sketch plane lets use see what we are drawing
            Plane op = BevAPI.Viewport.SketchPlane;
            // op is read again after that call, so the finally block clears only a plane this
            // method set itself.
            if (op == null)
            {
                BevAPI.SetSketchPlane(p);
            }

            try
            {
                Point3D p1 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyFirstPoint);
                // While the second corner is being chosen, the delegate redraws the rectangle from
                // p1 to the cursor point in red as a rubber-band preview.
                Point3D p2 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifySecondPoint,
                    null,
                    delegate(Point2D pt, Point3D fp)
                    {
                        Region rr = CreateRect(p, p1, fp);
                        BevAPI.Viewport.Draw(rr.ContourList[0], 0, Color.Red);
                    },
                    GetPointAccept.Ends
                );

                // The final rectangle is built on the plane p, with its corners normalised by
                // CreateRect.
                Region rect = CreateRect(p, p1, p2);

                HeightAlongAxis hh = new HeightAlongAxis(DALVEREX.DORROTRA.LTF.SpecifyHeight, p1, p.AxisZ,
                    delegate(double h)
                    {
                        Vector3D vv = p.AxisZ.Clone() as Vector3D;
                        vv.Length = h;
                        Point3D cp1 = p1 + vv;
                        Point3D cp2 = p2 + vv;
                        Region rr = CreateRect(new Plane(cp1, p.AxisZ), cp1, cp2);
                        BevAPI.Viewport.Draw(rr.ContourList[0], 0, Color.Red);
                        BevAPI.Viewport.Draw(rect.ContourList[0], 0, Color.Red);
                    }
                );
                hh.Run();

                // The rectangle region is extruded by the picked height into a solid.
                Brep b = rect.ExtrudeAsBrep(hh.SelectedHeight, 0, 0);

                if (b != null)
                {
                    BevAPI.Viewport.Add(b, BevAPI.MainForm.GetSurfaceColor());
                    BevAPI.Invalidate();
                }
            }
            catch
            {
                return;
            }
            finally
            {
                // reinstate whatve we had before we changed things
                if (op == null)
                    BevAPI.SetSketchPlane(null);
            }
        }

        /// <summary>
        /// Picks a centre and a radius on the sketch plane, then a height along the plane normal,
        /// and extrudes the circle into a cylinder.
        /// </summary>
        [Command("PrimCylinder")]
        public static void PrimCylinder()
        {
            BevAPI.SetCommand(Loc.Cylinder);

            Plane oldSketch = BevAPI.Viewport.SketchPlane;
            Plane p = oldSketch;
            if (p == null)
            {
                // default is set to XY for primatives
                p = Plane.XY;
                p = B3D5XV2Form.SetSketchPlane(p);
                // return if still no sketch plane defined
                if (p == null)
                    return;
            }

            // setting the sketch plane lets use see what we are drawing
            Plane op = BevAPI.Viewport.SketchPlane;
            if (op == null)
            {
                BevAPI.SetSketchPlane(p);
            }

            try
            {
                Point3D p1 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyCenter);
                // 1.0 is the default radius handed to GetDist.
                double r = 1.0;
                r = BevAPI.GetDist(DALVEREX.DORROTRA.LTF.SpecifyRadius, p1, r,
                    delegate(Point2D pt, Point3D fp)
                    {
                        double dd = p1.DistanceTo(fp);
                        // The preview circle is drawn only for a positive distance, so the cursor
                        // resting on the centre draws nothing.
                        if (dd > 0)
                        {
                            BevAPI.Viewport.Draw(new Circle(BevAPI.Viewport.SketchPlane, p1, dd), 0);
                        }
                    }
                );
                // The circle is built on the viewport's current sketch plane. That is either the
                // plane already active or p set above.
                Circle circ = new Circle(BevAPI.Viewport.SketchPlane, p1, r);

                HeightAlongAxis hh = new HeightAlongAxis(DALVEREX.DORROTRA.LTF.SpecifyHeight, p1, p.AxisZ,
                    delegate(double h)
                    {
                        Vector3D vv = p.AxisZ.Clone() as Vector3D;
                        vv.Length = h;
                        Point3D cp1 = p1 + vv;
                        BevAPI.Viewport.Draw(circ, 0);
                        BevAPI.Viewport.Draw(new Circle(BevAPI.Viewport.SketchPlane, cp1, r), 0);
                    }
                );
                hh.Run();

                // The extrusion vector is the plane normal with its length set to the picked
                // height.
                Vector3D vvv = p.AxisZ.Clone() as Vector3D;
                vvv.Length = hh.SelectedHeight;

                Brep b = new Region(circ).ExtrudeAsBrep(vvv, 0, 0);
                if (b != null)
                {
                    BevAPI.Viewport.Add(b, BevAPI.MainForm.GetSurfaceColor());
                    BevAPI.Invalidate();
                }
            }
            catch
            {
                return;
            }
            finally
            {
                // reinstate whatve we had before we changed things
                if (op == null)
                    BevAPI.SetSketchPlane(null);
            }
        }

        /// <summary>
        /// Picks a base circle, then an apex height along the plane normal, and builds a cone
        /// standing on that circle.
        /// </summary>
        [Command("PrimCone")]
        public static void PrimCone()
        {
            BevAPI.SetCommand(Loc.Cone);
  
            // for right now a cone must be defined on a plane;
            Plane oldSketch = BevAPI.Viewport.SketchPlane;
            Plane p = oldSketch;
            if (p == null)
            {
                // default is set to XY for primatives
                p = Plane.XY;
                p = B3D5XV2Form.SetSketchPlane(p);
                // return if still no sketch plane defined
                if (p == null)
                    return;
            }

            // setting the sketch plane lets use see what we are drawing
            Plane op = BevAPI.Viewport.SketchPlane;
            if (op == null)
            {
                BevAPI.SetSketchPlane(p);
            }

            try
            {
                Point3D p1 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyCenter);

                double r = 1.0;
                r = BevAPI.GetDist(DALVEREX.DORROTRA.LTF.SpecifyRadius, p1, r,
                    delegate(Point2D pt, Point3D fp)
                    {
                        double dd = p1.DistanceTo(fp);
                        
                        // A small threshold of 0.0001 stops a degenerate circle from being drawn
                        // when the cursor is almost on the centre.
                        if (dd > 0.0001)
                        {
                            BevAPI.Viewport.Draw(new Circle(BevAPI.Viewport.SketchPlane, p1, dd), 0);
                        }
                    }
                );
                Circle circ = new Circle(BevAPI.Viewport.SketchPlane, p1, r);

                HeightAlongAxis hh = new HeightAlongAxis(DALVEREX.DORROTRA.LTF.SpecifyHeight, p1, p.AxisZ,
                    delegate(double h)
                    {
                        Vector3D vv = p.AxisZ.Clone() as Vector3D;
                        vv.Length = h;
                        Point3D cp1 = p1 + vv;

                        BevAPI.Viewport.Draw(circ, 0);

                        Line ln = new Line(
                            circ.PointAt(circ.Domain.ParameterAt(0.0)),
                            cp1
                        );
                        Line ln2 = new Line(
                            circ.PointAt(circ.Domain.ParameterAt(0.25)),
                            cp1
                        );
                        Line ln3 = new Line(
                            circ.PointAt(circ.Domain.ParameterAt(0.50)),
                            cp1
                        );
                        Line ln4 = new Line(
                            circ.PointAt(circ.Domain.ParameterAt(0.75)),
                            cp1
                        );

                        BevAPI.Viewport.Draw(ln, 0);
                        BevAPI.Viewport.Draw(ln2, 0);
                        BevAPI.Viewport.Draw(ln3, 0);
                        BevAPI.Viewport.Draw(ln4, 0);
                    }
                );
                hh.Run();

                // A zero height would give a flat cone, so the command stops without adding
                // anything.
                if (hh.SelectedHeight == 0) return;

                // The cone is built at the origin with a positive height. A negative height is
                // then handled by mirroring through its base plane, and the result is placed on
                // the base circle's plane.
                Brep brp = Brep.CreateCone(circ.Radius, Math.Abs(hh.SelectedHeight));
                // Example: a picked height of -5 builds a cone of height 5 along +Z, then mirrors
                // it to point along -Z before alignment.
                if (hh.SelectedHeight < 0)
                {
                    Transformation trn = new Transformation();
                    trn.Mirror(Plane.XY);
                    brp.TransformBy(trn);
                  }
                
                // Its axis becomes the sketch plane normal, along which the height was picked.
                brp.TransformBy(new Align3D(Plane.XY, circ.Plane));

                if (brp != null)
                {
                    BevAPI.Viewport.Add(brp, BevAPI.MainForm.GetSurfaceColor());
                    BevAPI.Invalidate();
                }
            }
            catch
            {
                return;
            }
            finally
            {
                // reinstate whatve we had before we changed things
                if (op == null)
                    BevAPI.SetSketchPlane(null);
            }
        }

        /// <summary>
        /// Turns the planar curves among the picked ones into one surface, then removes those
        /// curves from the viewport.
        /// </summary>
        [Command("PrimSurface")]
        public static void PrimSurface()
        {
            List<Entity> curves = null;
            BevAPI.SetCommand(Loc.PrimSurface);
            try
            {
                curves = BevAPI.SelectEntitites(
                    DALVEREX.DORROTRA.LTF.SelectCurves,
                    delegate(Entity ent)
                    {
                        return ent is ICurve;
                    },
                    false
                    );

                // A null selection and an empty selection both end the command.
                if (curves == null) return;
                if (curves.Count <= 0) return;

                List<ICurve> iCurves = new List<ICurve>();
                List<Entity> surfEnts = new List<Entity>();
                foreach (Entity curve in curves)
                {
                    Plane p;
                    // The planarity check uses a tolerance of 1e-6. Curves that fail it are left
                    // out of the region and are not removed.
                    if ((curve as ICurve).IsPlanar(1e-6, out p))
                    {
                        surfEnts.Add(curve);
                        iCurves.Add(curve as ICurve);
                    }
                }

                // The region lies in the plane of its curves.
                Region r = new Region(iCurves);
                if (r != null)
                {
                    // The region is converted to a surface and added in the surface colour.
                    BevAPI.Viewport.Add(r.ConvertToSurface(), BevAPI.MainForm.GetSurfaceColor());

                }
                // Only the curves that went into the region are removed from the viewport.
                foreach (Entity ent in surfEnts)
                {
                    BevAPI.Viewport.Remove(ent);
                }

            }
            catch
            {
                return;
            }

        }

        /// <summary>
        /// Projects both points onto the plane and orders the coordinates so the rectangle always
        /// has a non-negative width and height. Example: p1 projects to (5,2) and p2 to (1,4),
        /// giving corner (1,2), width 4 and height 2.
        /// </summary>
        static Region CreateRect(Plane p, Point3D p1, Point3D p2)
        {
            Point2D pp1 = p.Project(p1);
            Point2D pp2 = p.Project(p2);

            Point2D x1 = new Point2D(Math.Min(pp1.X, pp2.X), Math.Min(pp1.Y, pp2.Y));
            Point2D x2 = new Point2D(Math.Max(pp1.X, pp2.X), Math.Max(pp1.Y, pp2.Y));

            return Region.CreateRectangle(p, x1.X, x1.Y, x2.X - x1.X, x2.Y - x1.Y);
        }

        /// <summary>
        /// Picks a centre and a radius, creates the sphere at the origin, and translates it onto
        /// the centre. No sketch plane is involved.
        /// </summary>
        [Command("PrimSphere")]
        public static void PrimSphere()
        {
            BevAPI.SetCommand(Loc.Sphere);
            
            try
            {
                Point3D p1 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyCenter);
                // The radius is measured from p1, and the sphere is built centred at the origin
                // before it is moved.
                Brep bb = Brep.CreateSphere(BevAPI.GetDist(DALVEREX.DORROTRA.LTF.SpecifyRadius, p1), 0);
                bb.Translate(p1.X, p1.Y, p1.Z);
                BevAPI.Viewport.Add(bb, BevAPI.MainForm.GetSurfaceColor());
                BevAPI.Invalidate();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Asks once for a chamfer distance, default 1, then chamfers each picked edge by that
        /// distance until a call throws.
        /// </summary>
        [Command("ChamferBrep")]
        public static void Chamfer()
        {
            BevAPI.SetCommand(Loc.Chamfer);
            double ch = 1;
            ch = BevAPI.GetDist(Loc.SpecifyDistance, null, ch);
            try
            {
                // The loop has no exit of its own. It ends only when a call inside it throws, and
                // the catch then returns.
                while (true)
                {
                    Brep b;
                    int i;
                    // The pick returns the owning Brep and the index of the chosen edge.
                    BevAPI.PickBrepEdge(Loc.SelectEdge, out b, out i);

                    // The chamfer is applied to the Brep that Viewport.Replace returns, not to the
                    // picked instance.
                    b =  (Brep) BevAPI.Viewport.Replace(b);
                    b.Chamfer(i, ch, 0);

                    // The entities are regenerated after each edge, so every change shows before
                    // the next pick.
                    BevAPI.Viewport.Entities.Regen();
                }
            }
            catch
            {
                return;

            }
        }

        /// <summary>
        /// Works like Chamfer, but rounds each picked edge with the given radius, default 1.0.
        /// </summary>
        [Command("FilletBrep")]
        public static void Fillet()
        {
            BevAPI.SetCommand(Loc.Fillet);
            double ch = 1.0;
            ch = BevAPI.GetDist(Loc.SpecifyRadius, null, ch);
            try
            {
                while (true)
                {
                    Brep b;
                    int i;
                    BevAPI.PickBrepEdge(Loc.SelectEdge, out b, out i);

                    b = (Brep)BevAPI.Viewport.Replace(b);
                    // As in Chamfer, the fillet goes on the Brep returned by Replace, and Regen
                    // then refreshes the display.
                    b.Fillet(i, ch, 0);

                    BevAPI.Viewport.Entities.Regen();
                }
            }
            catch
            {
                return;

            }
        }
    }
}
