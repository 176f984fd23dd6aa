/*
 * Collects an arc from the user and leaves it in arc. By default three clicks pass through
 * OnMouseDown: state counts them, pt stores them, and OnPaintTempGraphics previews the shape from
 * state. Pressing the default key before the first click instead continues tangentially from a
 * drawn entity through ArcSDE. The public Arc methods each run their own chain of
 * CoreAPI.GetPoint, GetAngle or GetDist prompts with a preview lambda. They set state to -1, store
 * arc, and return OK or Cancel when any prompt fails.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    internal class InputArc : InputPoint
    {
        /// <summary>
        /// The resulting arc. It is set only on a successful finish, by Create3p, ArcSDE or one of
        /// the Arc methods.
        /// </summary>
        public Arc2d arc;
        /// <summary>
        /// Counts the points clicked so far (0 to 3) and indexes pt. The Arc methods set it to -1,
        /// which turns off both the click previews and the default-key branch.
        /// </summary>
        private int state =0;
        private Drawing drw;
        /// <summary>
        /// Holds the start, second and end points of the three-point arc.
        /// </summary>
        private Point2d[] pt=new Point2d[3];
        internal InputArc(Drawing drw)
            : base(null, GetPointFlags.SetLastPoint)
        {
            this.drw = drw;
        }
        /// <summary>
        /// Stores the click in the slot state points to and then advances state. The third click
        /// finishes the input. The first two clicks echo the point and prompt for the next one.
        /// </summary>
        protected override void OnMouseDown(Point2d pos)
        {
            pt[state] = pos;
            state++;
            // The third click has filled pt, so the arc is built through all three points and
            // InputResult is set to OK.
            if (state> 2)
            {
                CoreAPI.EchoLine(Format.PointToString(drw, pos));
                arc = Arc2d.Create3p(pt[0], pt[1], pt[2]);

                InputResult = InputResult.OK;
                return;
            }

            CoreAPI.EchoLine(Format.PointToString(drw, pos));
            // state is 1 after the first click, so the user is asked for a next point. After the
            // second click the prompt asks for the last point.
            if (state < 2)
            {
                CoreAPI.Echo(MakePrompt(LTF.SpecifyNextPoint));
                return;
            }
            CoreAPI.Echo(MakePrompt(LTF.SpecifyLastPoint));

            // A redraw is requested only after the second click.
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        /// <summary>
        /// Previews follow the cursor. After one click a line is drawn from the first point. After
        /// two clicks the arc is drawn through both points and the cursor. For any other state,
        /// including -1, nothing of this class's own is drawn.
        /// </summary>
        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            if (state == 1) s.DrawWorldLine(pt[0], s.TrackingPoint);
            else if (state == 2)
            {
                Arc2d a = Arc2d.Create3p(pt[0], pt[1], s.TrackingPoint);
                new EntityArc(a).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(),
                                            DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            }

            base.OnPaintTempGraphics(s);
        }

        /// <summary>
        /// Shows the first-point prompt with the Continue option each time the input becomes
        /// active.
        /// </summary>
        public override void OnActivate(bool active)
        {
            if (active)
            {
                CoreAPI.Echo(MakePrompt(LTF.SpecifyFirstPoint, LTF.Continue));
            }
            base.OnActivate(active);
        }

        /// <summary>
        /// The default key, pressed before any click, starts a tangent continuation. Any other key,
        /// or the default key once a point exists, goes to the base handler.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs ke)
        {
            if (CoreAPI.IsDefaultKey(ke) && state == 0)
            {
                // Starts from the last point with direction 0. Each matching entity the traversal
                // visits overwrites both values, so the last one visited wins. Closed polys,
                // ellipses that are not arcs and closed splines leave the previous values
                // unchanged.
                Point2d p1 = drw.Variables.LastPoint;
                double ang = 0;
                CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
                {
                    if(e.Data is EntityLine)
                    {
                        p1 = (e.Data as EntityLine).Line.End;
                        ang = (e.Data as EntityLine).Line.Angle;
                    }
                    else if( e.Data is EntityArc)
                    {
                        p1 = (e.Data as EntityArc).Arc.End;
                        ang = (e.Data as EntityArc).Arc.EndTangent;
                    }
                    else if (e.Data is EntityPoly)
                    {
                        // An open poly continues from its end, using the end tangent of its last
                        // edge.
                        Poly2d p = (e.Data as EntityPoly).Poly;                        
                        if (!p.Closed)
                        {
                            p1 = p.End;
                            ang = p.Arc(p.EdgeCount - 1).EndTangent;
                        }
                    }
                    else if (e.Data is EntityEllipse)
                    {
                        Ellipse2d el = (e.Data as EntityEllipse).Ellipse;
                        if (el.IsArc())
                        {
                            p1 = el.End;
                            ang = el.Tangent(p1);
                        }
                    }
                    else if (e.Data is EntitySpline)
                    {
                        // A spline is converted to a poly first, so its end direction comes from
                        // the last edge of that approximation.
                        Poly2d p = (e.Data as EntitySpline).ToPoly();
                        if (!p.Closed)
                        {
                            p1 = p.End;
                            ang = p.Arc(p.EdgeCount - 1).EndTangent;
                        }
                    }
                });

                ArcSDE(p1, ang);
                return;
            }
            base.OnKeyDown(ke);
        }

        /// <summary>
        /// Asks for the end point while previewing an arc that leaves p1 in direction dir. Unlike
        /// the Arc methods, the outcome goes into InputResult instead of being returned.
        /// </summary>
        public void ArcSDE(Point2d p1, double dir)
        {
            Point2d p2;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Continue));
            if (CoreAPI.GetPoint(out p2, null, LTF.SpecifyLastPoint, s => new EntityArc(Arc2d.CreateSED(p1, s.TrackingPoint, dir)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing), p1, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                arc = Arc2d.CreateSED(p1, p2, dir);
                InputResult = InputResult.OK;
                return;
            }
            InputResult = InputResult.Cancel;
        }

        /// <summary>
        /// Builds an arc from a center, a start and an end. The end only sets the angle, and the
        /// arc always runs counterclockwise.
        /// </summary>
        public InputResult ArcCSE()
        {
            state = -1;
            Point2d cp, sp, ep;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ArcCSE));
            if (CoreAPI.GetPoint(out cp, null, LTF.SpecifyCenter, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                // The center is stored as the last point before the start is requested.
                drw.Variables.LastPoint = new Point2d(cp);
                if (CoreAPI.GetPoint(out sp, null, LTF.SpecifyStartPoint, s => s.DrawWorldLine(cp, s.TrackingPoint), cp, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    if (CoreAPI.GetPoint(out ep, null, LTF.SpecifyEndPoint, s =>
                    {
                        // The preview projects the cursor onto the circle through sp, keeping its
                        // direction from the center, so the preview end always lies on the arc's
                        // circle.
                        Point2d p = cp.Polar(cp.Angle(s.TrackingPoint), cp.Distance(sp));
                        s.DrawWorldLine(cp, s.TrackingPoint);
                        new EntityArc(Arc2d.CreateCSE(cp, sp, p, Direction.CounterClockWise)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                    }, cp, GetPointFlags.SetLastPoint) == InputResult.OK)
                    {
                        // The click is projected the same way. For example, with center (0,0),
                        // start (10,0) and a click at (0,3), the end becomes (0,10), giving a
                        // counterclockwise quarter circle.
                        ep = cp.Polar(cp.Angle(ep), cp.Distance(sp));
                        arc = Arc2d.CreateCSE(cp, sp, ep, Direction.CounterClockWise);
                        return InputResult.OK;
                    }
                }
            }
            return InputResult.Cancel;
        }

        /// <summary>
        /// Builds an arc from a start, an end and an included angle. The angle is read as the
        /// direction from sp.
        /// </summary>
        public InputResult ArcSEA()
        {
            state = -1;
            Point2d sp, ep;
            double ang = 0;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ArcSCA));
            if (CoreAPI.GetPoint(out sp, null, LTF.SpecifyStartPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                drw.Variables.LastPoint = new Point2d(sp);
                if (CoreAPI.GetPoint(out ep, null, LTF.SpecifyEndPoint, s =>
                                          s.DrawWorldLine(sp, s.TrackingPoint), drw.Variables.LastPoint, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    double length=sp.Distance(ep);
                    if (CoreAPI.GetAngle(out ang, sp, LTF.SpecifyAngle, null, s =>
                    {
                        double angle = sp.Angle(s.TrackingPoint);
                        EntityArc e=null;
                        if (Calc.Equals(angle, 0))
                            e = new EntityArc(new Arc2d(sp, ep,0));
                        else
                        {
                            // The radius follows from the half-chord: r = (chord/2)/sin(angle/2).
                            // For example, a chord of 10 with angle π/2 gives 5/sin(π/4) ≈ 7.07.
                            // The last argument picks the longer arc when the angle exceeds π.
                            double r = length * 0.5 / Math.Sin(angle / 2);
                            e = new EntityArc(Arc2d.CreateSER(sp, ep, r, Direction.CounterClockWise, angle>Math.PI));
                        }
                        e.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                    }) == InputResult.OK)
                    {
                        // A zero angle skips the sine division, which would divide by zero, and
                        // builds the arc with a third argument of 0 instead.
                        if (Calc.Equals(ang, 0))
                            arc = new Arc2d(sp, ep, 0);
                        else
                        {
                            double r = length * 0.5 / Math.Sin(ang/2);
                            arc = Arc2d.CreateSER(sp, ep, r, Direction.CounterClockWise, ang > Math.PI);
                        }
                        return InputResult.OK;
                    }
                }
            }
            return InputResult.Cancel;
        }

        /// <summary>
        /// Builds an arc from a start, a center and a sweep angle measured at the center.
        /// </summary>
        public InputResult ArcSCA()
        {
            state = -1;
            Point2d sp, cp, ep;
            double ang = 0;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ArcSCA));
            if (CoreAPI.GetPoint(out sp, null, LTF.SpecifyStartPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                drw.Variables.LastPoint = new Point2d(sp);
                if (CoreAPI.GetPoint(out cp, null, LTF.SpecifyCenter, s => s.DrawWorldLine(sp, s.TrackingPoint), drw.Variables.LastPoint, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    ep = sp;
                    if (CoreAPI.GetAngle(out ang, cp, LTF.SpecifyAngle, null, s =>
                    {
                        double c = cp.Angle(s.TrackingPoint);
                        // The start is rotated about the center by the cursor's angle, keeping the
                        // radius.
                        ep = cp.Polar(c + cp.Angle(sp), cp.Distance(sp));
                        new EntityArc(Arc2d.CreateCSE(cp, sp, ep, Direction.CounterClockWise)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);

                    }) == InputResult.OK)
                    {
                        // For example, with center (0,0), start (10,0) and an angle of π/2, the
                        // end is at (0,10).
                        ep = cp.Polar(ang + cp.Angle(sp), cp.Distance(sp));
                        arc = Arc2d.CreateCSE(cp, sp, ep, Direction.CounterClockWise);
                        return InputResult.OK;
                    }
                }
            }
            return InputResult.Cancel;
        }

        /// <summary>
        /// Builds an arc from a start, a center and a chord length that is turned into an arc
        /// length.
        /// </summary>
        public InputResult ArcSCL()
        {
            state = -1;
            Point2d sp, cp, ep;
            double length = 0;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ArcSCL));
            if (CoreAPI.GetPoint(out sp, null, LTF.SpecifyStartPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                drw.Variables.LastPoint = new Point2d(sp);
                if (CoreAPI.GetPoint(out cp, null, LTF.SpecifyCenter, s => s.DrawWorldLine(sp, s.TrackingPoint), sp, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    ep = sp;
                    // total is the diameter, the longest possible chord.
                    double total = cp.Distance(sp) * 2;
                    if (CoreAPI.GetDist(out length, sp, LTF.SpecifyLength, null, s =>
                    {
                        //chord 长度                        
                        double len = sp.Distance(s.TrackingPoint);
                        if (len > total) len = total;
                        // The central angle subtended by the chord is 2·asin(chord/diameter). The
                        // preview clamps first so that asin stays within its domain.
                        double angle = Math.Asin(len / total) * 2;

                        ep = cp.Polar(angle + cp.Angle(sp), cp.Distance(sp));
                        new EntityArc(Arc2d.CreateCSE(cp, sp, ep, Direction.CounterClockWise)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                    }) == InputResult.OK)
                    {
                        // The same clamp as the preview keeps the committed chord no longer than
                        // the diameter; CreateCSL takes the arc's length, which that chord subtends.
                        if (length > total) length = total;
                        // For example, with radius 5 (total 10) and a chord of 5, asin(0.5) = π/6.
                        // The arc length passed is then π/6·10 ≈ 5.24, which is a sweep of π/3.
                        arc=Arc2d.CreateCSL(cp, sp, Math.Asin(length / total) * total, Direction.CounterClockWise);
                        return InputResult.OK;
                    }
                }
            }
            return InputResult.Cancel;
        }

        /// <summary>
        /// Builds an arc from a start, an end and a start direction.
        /// </summary>
        public InputResult ArcSED()
        {
            state = -1;
            Point2d sp, ep;
            double ang = 0;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ArcSED));
            if (CoreAPI.GetPoint(out sp, null, LTF.SpecifyStartPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                drw.Variables.LastPoint = new Point2d(sp);
                if (CoreAPI.GetPoint(out ep, null, LTF.SpecifyEndPoint, s =>
                                          s.DrawWorldLine(sp, s.TrackingPoint), sp, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    // tan0 points from the end back through the start, away from the end. No arc
                    // leaving sp in that direction can reach ep.
                    double tan0=ep.Angle(sp);

                    if (CoreAPI.GetAngle(out ang, sp, LTF.SpecifyDirection, null, s =>
                    {
                        double angle = sp.Angle(s.TrackingPoint);
                        // A cursor lying in that direction is previewed as tan0 + π, the direction
                        // toward the end.
                        if (Calc.AngleEquals(angle, tan0, 1e-6))
                            angle = tan0 + Math.PI;
                        new EntityArc(Arc2d.CreateSED(sp, ep, angle)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                    }) == InputResult.OK)
                    {
                        // The same substitution as the preview, applied to the committed angle: the
                        // direction toward the end itself, so the edge is exactly straight.
                        if(Calc.AngleEquals(ang,tan0,1e-6))
                            ang = sp.Angle(ep);
                        arc = Arc2d.CreateSED(sp, ep, ang);
                        return InputResult.OK;
                    }
                }
            }
            return InputResult.Cancel;
        }

        /// <summary>
        /// Builds an arc from a start, an end and a radius. The arc runs counterclockwise, with the
        /// same last flag that ArcSEA sets to true when its angle exceeds π.
        /// </summary>
        public InputResult ArcSER()
        {
            state = -1;
            Point2d sp, ep;
            double rad = 0;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ArcSER));
            if (CoreAPI.GetPoint(out sp, null, LTF.SpecifyStartPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                drw.Variables.LastPoint = new Point2d(sp);
                if (CoreAPI.GetPoint(out ep, null, LTF.SpecifyEndPoint, s =>
                                          s.DrawWorldLine(sp, s.TrackingPoint), sp, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    //最小半径
                    double rmin = sp.Distance(ep) / 2;
                    // Both the preview and the committed radius are raised to rmin, because a
                    // smaller circle cannot pass through both ends.
                    if (CoreAPI.GetDist(out rad, sp, LTF.SpecifyRadius, null, s =>
                    {
                        double d = Math.Max(rmin, sp.Distance(s.TrackingPoint));
                        new EntityArc(Arc2d.CreateSER(sp, ep, d, Direction.CounterClockWise, false)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);

                    }) == InputResult.OK)
                    {
                        rad = Math.Max(rad, rmin);
                        arc = Arc2d.CreateSER(sp, ep, rad, Direction.CounterClockWise, false);
                        return InputResult.OK;
                    }
                }
            }
            return InputResult.Cancel;
        }
    }
}
