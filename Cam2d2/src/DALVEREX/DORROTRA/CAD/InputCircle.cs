/*
 * Builds circles interactively for the CAD layer. It also provides an enclosing-circle command and
 * a repeated distance-measuring command. InputCircle takes a center pick, and OnMouseDown then
 * hands off to InputCircleRD to get a radius or a diameter. Its command options instead switch to
 * the two-point, three-point or two-points-plus-radius flows, each of which leaves its answer in
 * the public circle field and in InputResult. In those flows a snapped tangent pick is turned into
 * geometry by GetTanGeometry and passed to the Apollonius solvers, and C2pr or C3p then picks one
 * solution. The radius-or-diameter choice is stored in the user configuration between runs, and
 * the small command classes start the circle command with a preset option id.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// Point input for the circle center that also carries the alternative construction modes.
    /// Callers read the finished circle from the circle field once InputResult is OK.
    /// </summary>
    class InputCircle : InputPoint
    {
        /// <summary>
        /// Result of every construction path. It is only meaningful after a path has returned
        /// InputResult.OK.
        /// </summary>
        public Circle2d circle;
        Drawing drw;

        /// <param name="drw">Drawing</param>
        internal InputCircle(Drawing drw) :
            base(null, GetPointFlags.SetLastPoint)
        {
            // The drawing is kept so that echoed points and distances are formatted with its
            // units.
            this.drw = drw;
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            // Each option's ID string is the same one OnCmdOption compares against, so these two
            // methods must stay in step.
            res.Add(new CmdOption(_Tr._("Circle2PR"), LTF.Circle2P, GlyphsCAD.circle2pt, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandCircle2P)));
            res.Add(new CmdOption(_Tr._("Circle3PR"), LTF.Circle3P, GlyphsCAD.circle3pt, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandCircle3P)));
            res.Add(new CmdOption(_Tr._("Circle2PR2"), LTF.Circle2PR, GlyphsCAD.circle2ptR, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandCircle2PR)));
            // A null entry goes between the circle-specific options and those added by the base
            // class.
            res.Add(null);
            base.GetCmdOptions(res);
        }

        public override void OnKeyDown(KeyEventArgs ke)
        {
            // The default key accepts the drawing's last point as the center, running the same
            // path as a mouse click.
            if (CoreAPI.IsDefaultKey(ke))
            {
                OnMouseDown(CoreAPI.CurrentDrawing.Variables.LastPoint);
                return;
            }
            base.OnKeyDown(ke);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            // Each branch stores the sub-flow's result directly and returns, so the base handler
            // only sees options not matched here.
            if (opt.ID == _Tr._("Circle2PR"))
            {
                InputResult = Circle2P();
                return;
            }
            else if (opt.ID == _Tr._("Circle3PR"))
            {
                InputResult = Circle3P();
                return;
            }
            else if (opt.ID == _Tr._("Circle2PR2"))
            {
                InputResult = Circle2PR();
                return;
            }

            base.OnCmdOption(opt);
        }

        protected override void OnMouseDown(Point2d pos)
        {
            // The center becomes the base point. A placeholder circle of radius 1 is built because
            // InputCircleRD needs its center at construction.
            BasePoint = pos;
            circle = new Circle2d(pos, 1);
            CoreAPI.EchoLine(Format.PointToString(drw, pos, false));
            bool sr = true;
            // Reads whether the last run used radius or diameter mode (default true, meaning
            // radius), so the prompt opens in the same mode.
            using (UserConfig cfg = new UserConfig(_Tr._("commands")))
            {
                sr = cfg.Bool("circlesr", true);
            }

            InputCircleRD rd = new InputCircleRD(drw, ref circle, sr);
            InputResult = rd.Activate();
            // The mode is written back even when the input was cancelled, because the user may
            // have toggled it before cancelling.
            using (UserConfig cfg = new UserConfig(_Tr._("commands")))
            {
                cfg["circlesr"] = rd.radius;
            }
            if (InputResult != InputResult.Cancel)
            {
                // SelectedDistance is already a radius here, since InputCircleRD halves it on
                // deactivation when in diameter mode.
                circle.Radius = rd.SelectedDistance;
                InputResult = InputResult.OK;
            }
        }
        /// <summary>
        /// Chooses one of the circles of radius r tangent to o1 and o2. It prefers candidates that
        /// contain pos, and among those the one with the smallest sum of squared Distance values to
        /// p1 and p2. If no candidate contains pos, it falls back to the smallest sum over all
        /// candidates. For example, candidate A with sum 4 not containing pos and candidate B with
        /// sum 9 containing it gives B. It returns null when the solver finds nothing.
        /// </summary>
        Circle2d C2pr(Geometry2d o1, Geometry2d o2, Point2d p1, Point2d p2, Point2d pos, double r)
        {
            List<Circle2d> list = Apollonius2d.ComputeTanTanRadius(o1, o2, r);
            if (list.Count <= 0)
                return null;
            int index = -1;
            int index2 = -1;
            double dist = 0;
            double minimumDistance = 0;
            for (int i = 0; i < list.Count; i++)
            {
                double dist1 = list[i].Distance(p1);
                double dist2 = list[i].Distance(p2);
                double cdist = dist1 * dist1 + dist2 * dist2;
                // dist only holds a real value once index is set, so the first candidate that
                // contains pos is always accepted.
                if (index < 0 || cdist < dist)
                {
                    if (list[i].Contains(pos))
                    {
                        dist = cdist;
                        index = i;
                    }
                }
                // This tracks the overall best independently of Contains, so a candidate exists
                // for the fallback even when none contains pos.
                if (index2 < 0 || cdist < minimumDistance)
                {
                    minimumDistance = cdist;
                    index2 = i;
                }
            }
            if (index >= 0)
                return list[index];
            return list[index2];
        }
        /// <summary>
        /// Picks the tangent-tangent-tangent solution whose center is nearest the center of the
        /// circle through p1, p2 and p3. In this way the picked points steer which of the several
        /// solutions is returned.
        /// </summary>
        Circle2d C3p(Geometry2d o1, Geometry2d o2, Geometry2d o3, Point2d p1, Point2d p2, Point2d p3, bool debug = false)
        {
            List<Circle2d> list = Apollonius2d.ComputeTanTanTan(o1, o2, o3);
            if (list.Count <= 0)
                return null;
            var mc = Circle2d.CreateFrom3Points(p1, p2, p3);
            int index = 0;
            var dm1 = mc.Center.Distance(list[0].Center);
            for (int i = 1; i < list.Count; i++)
            {
                var dm0 = mc.Center.Distance(list[i].Center);
                // Because of the 1e-6 allowance, a later candidate at an equal distance (within
                // tolerance) replaces an earlier one.
                if ((dm0 <= dm1 + 1e-6))
                {
                    dm1 = dm0;
                    index = i;
                }
            }
            return list[index];
        }
        /// <summary>
        /// Converts a tangent-snapped entity into the geometry the Apollonius solvers work on. Any
        /// other entity type falls back to the picked point itself.
        /// </summary>
        Geometry2d GetTanGeometry(Entity picked, Point2d pt)
        {
            if (picked is EntityCircle)
            {
                return (picked as EntityCircle).Circle;
            }
            else if (picked is EntityArc)
            {
                return (picked as EntityArc).Arc;
            }
            else if (picked is EntityLine)
            {
                return (picked as EntityLine).Line;
            }
            else if (picked is EntityPoly)
            {
                Poly2d poly = (picked as EntityPoly).Poly;
                // For a polyline only the segment nearest the pick counts. A straight segment is
                // returned as a line rather than a zero-curvature arc.
                Arc2d arc = poly.Arc(poly.ClosestSegment(pt));
                if (arc.Linear)
                {
                    return Line2d.CreateFromArc(arc);
                }
                else
                {
                    return arc;
                }
            }
            return pt;
        }
        /// <summary>
        /// Builds a circle of a given radius through, or tangent to, two picks. If either step is
        /// cancelled, or no circle of that radius fits, it returns Cancel.
        /// </summary>
        public InputResult Circle2PR()
        {
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Circle2PR));

            InputPoint i0 = new InputPoint(null, GetPointFlags.SetLastPoint | GetPointFlags.TanCircular | GetPointFlags.TanLinear);
            // Allows the pick to report a pending tangent, which the checks below then turn into
            // geometry.
            i0.NullTangent = true;
            CoreAPI.Echo(i0.MakePrompt(LTF.SpecifyFirstPoint, null));
            if (i0.Activate() != InputResult.OK)
                return InputResult.Cancel;
            CoreAPI.EchoLine(Format.PointToString(drw, i0.SelectedPoint, false));
            Geometry2d o1 = i0.SelectedPoint;
            Point2d p1 = i0.SelectedPoint;
            // Without a tangent snap, o1 stays the raw point, so the solver treats this input as a
            // point the circle passes through.
            if (i0.SnappedType == ObjectSnapType.PendingTangent)
            {
                o1 = GetTanGeometry(i0.SnappedObject, i0.SelectedPoint);
            }

            CoreAPI.Echo(i0.MakePrompt(LTF.SpecifySecondPoint, null));
            if (i0.Activate() != InputResult.OK)
                return InputResult.Cancel;
            CoreAPI.EchoLine(Format.PointToString(drw, i0.SelectedPoint, false));
            Geometry2d o2 = i0.SelectedPoint;
            Point2d p2 = i0.SelectedPoint;
            if (i0.SnappedType == ObjectSnapType.PendingTangent)
            {
                o2 = GetTanGeometry(i0.SnappedObject, i0.SelectedPoint);
            }

            // pos is updated by the preview delegate to the last tracked cursor, and it is used
            // after input ends to choose between solutions.
            Point2d pos = new Point2d(i0.SelectedPoint);
            double rad;
            // During the preview, the distance from the second pick to the cursor acts as a trial
            // radius, and the info text shows it or says that no circle is possible.
            if (CoreAPI.GetDist(out rad, i0.SelectedPoint, LTF.SpecifyRadius, CadAPI.Variables.CircleDefaultRadius, delegate (XORDrawer s)
            {
                s.GetPainter().DrawMarkT(p1.x, p1.y, MarkType.Plus, 6);
                s.GetPainter().DrawMarkT(p2.x, p2.y, MarkType.Plus, 6);
                pos = s.TrackingPoint;
                Circle2d c = C2pr(o1, o2, p1, p2, pos, i0.SelectedPoint.Distance(s.TrackingPoint));
                if (c != null)
                {
                    CoreAPI.TemporaryInfoText = LTF.Radius + ": " + Format.DistToString(drw, c.Radius, false, false);
                    new EntityCircle(c).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
                else
                    CoreAPI.TemporaryInfoText = LTF.Radius + ": " + LTF.NotPossible;
            }) != InputResult.Cancel)
            {
                // Moves pos to lie exactly rad from the second pick, in the direction of the last
                // cursor position. For example, with p2 at (0,0), a cursor at (3,4) and a typed
                // rad of 10, pos becomes (6,8), so the Contains test in C2pr matches what the user
                // typed.
                Line2d l = new Line2d(p2, pos);
                pos = l.Start.Polar(l.Angle, rad);

                circle = C2pr(o1, o2, p1, p2, pos, rad);
                if (circle != null)
                {
                    return InputResult.OK;
                }
                else
                {
                    CoreAPI.EchoLine(LTF.NotPossible);
                }
            }
            return InputResult.Cancel;
        }
        /// <summary>
        /// Builds a circle through, or tangent to, three picks. The third pick has a live preview,
        /// and the result is left in circle.
        /// </summary>
        public InputResult Circle3P()
        {
            Point2d pos;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Circle3P));
            InputPoint i0 = new InputPoint(null, GetPointFlags.SetLastPoint | GetPointFlags.TanCircular | GetPointFlags.TanLinear);
            i0.NullTangent = true;
            CoreAPI.Echo(i0.MakePrompt(LTF.SpecifyFirstPoint, null));
            if (i0.Activate() != InputResult.OK)
                return InputResult.Cancel;
            CoreAPI.EchoLine(Format.PointToString(drw, i0.SelectedPoint, false));
            Geometry2d o1 = i0.SelectedPoint;
            Point2d p1 = i0.SelectedPoint;
            if (i0.SnappedType == ObjectSnapType.PendingTangent)
            {
                o1 = GetTanGeometry(i0.SnappedObject, i0.SelectedPoint);
            }

            CoreAPI.Echo(i0.MakePrompt(LTF.SpecifySecondPoint, null));
            if (i0.Activate() != InputResult.OK)
                return InputResult.Cancel;
            CoreAPI.EchoLine(Format.PointToString(drw, i0.SelectedPoint, false));
            Geometry2d o2 = i0.SelectedPoint;
            Point2d p2 = i0.SelectedPoint;
            if (i0.SnappedType == ObjectSnapType.PendingTangent)
            {
                o2 = GetTanGeometry(i0.SnappedObject, i0.SelectedPoint);
            }

            // The preview is attached before the third Activate, so the first two picks draw
            // nothing extra.
            i0.PaintTempGraphicsDelegate = delegate (XORDrawer s)
            {
                Point2d m = s.TrackingPoint;
                // In the preview the cursor acts as both the third geometry and the third
                // reference point, so it is treated as a plain point even over a tangent object.
                Circle2d c = C3p(o1, o2, m, p1, p2, s.TrackingPoint, false);
                if (c != null)
                {
                    CoreAPI.TemporaryInfoText = LTF.Radius + ": " + Format.DistToString(drw, c.Radius, false, false);
                    new EntityCircle(c).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
                else
                {
                    CoreAPI.TemporaryInfoText = LTF.Radius + ": " + LTF.NotPossible;
                }
            };
            CoreAPI.Echo(i0.MakePrompt(LTF.SpecifyThirdPoint, null));
            if (i0.Activate() != InputResult.OK)
                return InputResult.Cancel;
            CoreAPI.EchoLine(Format.PointToString(drw, i0.SelectedPoint, false));
            Geometry2d o3 = i0.SelectedPoint;
            // pos holds the raw picked point even when o3 becomes tangent geometry. C3p uses it to
            // build the steering circle.
            pos = i0.SelectedPoint;
            if (i0.SnappedType == ObjectSnapType.PendingTangent)
            {
                o3 = GetTanGeometry(i0.SnappedObject, i0.SelectedPoint);
            }
            circle = C3p(o1, o2, o3, p1, p2, pos);
            if (circle != null)
            {
                return InputResult.OK;
            }
            else
            {
                CoreAPI.EchoLine(LTF.NotPossible);
            }

            return InputResult.Cancel;
        }

        /// <summary>
        /// Builds a circle from two points via Circle2d.CreateFrom2Points, with the preview showing
        /// the line between the points and the resulting circle.
        /// </summary>
        public InputResult Circle2P()
        {
            Point2d pos;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Circle2P));

            if (CoreAPI.GetPoint(out pos, drw.Variables.LastPoint, LTF.SpecifyFirstPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel)
            {
                return InputResult.Cancel;
            }
            Point2d p2;
            if (CoreAPI.GetPoint(out p2, null, LTF.SpecifySecondPoint, delegate (XORDrawer s)
            {
                s.DrawWorldLine(pos, s.TrackingPoint);
                new EntityCircle(Circle2d.CreateFrom2Points(pos, s.TrackingPoint)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            }, pos, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                return InputResult.Cancel;
            }
            // The final circle repeats the preview construction using the confirmed second point.
            circle = Circle2d.CreateFrom2Points(pos, p2);
            return InputResult.OK;
        }

        /// <summary>
        /// The center prompt is echoed only on activation, and the base class still handles both
        /// activation and deactivation.
        /// </summary>
        public override void OnActivate(bool active)
        {
            if (active)
            {
                CoreAPI.Echo(MakePrompt(LTF.SpecifyCenter, null));
            }

            base.OnActivate(active);
        }
    }

    /// <summary>
    /// Distance input measured from the circle center that can be switched between radius and
    /// diameter. SelectedDistance is converted to a radius when the input deactivates.
    /// </summary>
    class InputCircleRD : InputDistance
    {
        Circle2d circle;
        Drawing drw;
        /// <summary>
        /// Public so that InputCircle can read back the final mode after Activate and store it in
        /// the configuration.
        /// </summary>
        public bool radius = true;

        /// <param name="drw">Drawing</param>
        /// <param name="circle">Circle2d</param>
        public InputCircleRD(Drawing drw, ref Circle2d circle, bool radius) :
            base(null, circle.Center, radius ? CadAPI.Variables.CircleDefaultRadius : CadAPI.Variables.CircleDefaultRadius * 2d)
        {
            // The base default distance was already doubled for diameter mode, so prompt and
            // default agree from the start.
            this.radius = radius;
            if (radius)
            {
                prompt = LTF.SpecifyRadius;
            }
            else
            {
                prompt = LTF.SpecifyDiameter;
            }
            this.drw = drw;
            this.circle = circle;
        }

        /// <summary>
        /// Deactivation skips the base call and only rescales. For example, 10 entered in diameter
        /// mode becomes a SelectedDistance of 5.
        /// </summary>
        public override void OnActivate(bool active)
        {
            if (!active)
            {
                if (!radius)
                {
                    SelectedDistance *= 0.5d;
                }
            }
            else
            {
                base.OnActivate(active);
            }
        }

        /// <summary>
        /// Only the option that switches to the other mode is offered, and its ID must match the
        /// branches in OnCmdOption.
        /// </summary>
        public override void GetCmdOptions(List<CmdOption> res)
        {
            if (radius)
            {
                res.Add(new CmdOption(_Tr._("Circle2D"), LTF.Diameter, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandCircleDiameter)));
            }
            else
            {
                res.Add(new CmdOption(_Tr._("Circle2R"), LTF.Radius, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandCircleRadius)));
            }

            res.Add(null);
            base.GetCmdOptions(res);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == _Tr._("Circle2R"))
            {
                // Halving the default keeps the same circle size while switching from diameter to
                // radius. The prompt is then re-echoed and the view redrawn so the preview
                // updates.
                defdist = defdist * 0.5d;
                radius = true;
                CoreAPI.EchoLine(_Tr._("Radius"));
                prompt = LTF.SpecifyRadius;
                CoreAPI.Echo(MakePrompt(prompt, Format.DistToString(drw, defdist.Value, false, false)));
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
            else if (opt.ID == _Tr._("Circle2D"))
            {
                // Doubling the default keeps the same circle size while switching from radius to
                // diameter.
                defdist = defdist * 2;
                radius = false;
                CoreAPI.EchoLine(_Tr._("Radius"));
                prompt = LTF.SpecifyDiameter;
                CoreAPI.Echo(MakePrompt(prompt, Format.DistToString(drw, defdist.Value, false, false)));
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
            else
            {
                base.OnCmdOption(opt);
            }
        }

        /// <summary>
        /// The preview circle follows the cursor. In diameter mode the cursor distance is halved,
        /// so the cursor marks the far end of a diameter rather than a point on the circle.
        /// </summary>
        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            double radius;

            radius = s.TrackingPoint.Distance(this.circle.Center);
            // The local radius shadows the mode field here, so the mode is read through
            // this.radius.
            if (!this.radius)
                radius *= 0.5d;

            using (EntityCircle cr = new EntityCircle(new Circle2d(circle.Center, radius)))
            cr.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);

            base.OnPaintTempGraphics(s);
        }
        /// <summary>
        /// Only the label changes between modes, and the value shown is the raw center-to-cursor
        /// distance in both.
        /// </summary>
        public override string GetRunningText(Point2d cursorpos)
        {
            if (radius)
            {
                return LTF.Radius + ": " + Format.DistToString(drw, circle.Center.Distance(cursorpos), true, true);
            }

            return LTF.Diameter + ": " + Format.DistToString(drw, circle.Center.Distance(cursorpos), true, true);
        }
    }

    /// <summary>
    /// Starts the circle command with the "Circle2PR2" option, which InputCircle.OnCmdOption routes
    /// to Circle2PR, the two-points-plus-radius flow. shortkey is left unchanged.
    /// </summary>
    public class CommandCircle2PR : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Circle;
            unique_id = _Tr._("Circle3");
        }

        public void Execute()
        {
            CommandCircle.Apply(_Tr._("Circle2PR2"));
        }

        #endregion IUserCommand Members
    }

    /// <summary>
    /// Starts the circle command with the "Circle3PR" option, which InputCircle routes to Circle3P.
    /// </summary>
    public class CommandCircle3P : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Circle;
            unique_id = _Tr._("Circle4");
        }

        public void Execute()
        {
            CommandCircle.Apply(_Tr._("Circle3PR"));
        }

        #endregion IUserCommand Members
    }


    /// <summary>
    /// Starts the circle command with the "Circle2PR" option, which InputCircle routes to Circle2P,
    /// the two-point flow.
    /// </summary>
    public class CommandCircle2P : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Circle;
            unique_id = _Tr._("Circle5");
        }

        public void Execute()
        {
            CommandCircle.Apply(_Tr._("Circle2PR"));
        }

        #endregion IUserCommand Members
    }

    /// <summary>
    /// Adds the smallest circle around all the points of the selected entities, built from their
    /// flattened outlines.
    /// </summary>
    public class CommandEnclosingCircle : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.EnclosingCircle;
            unique_id = _Tr._("DawnofCAD6");
        }

        public void Execute()
        {
            // Existing selections are used, and a cancelled selection ends the command without
            // drawing anything.
            InputSelect inp = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            if (inp.Activate() != InputResult.OK)
                return;
            List<Point2d> list = new List<Point2d>();
            foreach (LinkListNode<Entity> node in inp.SelectedEntites)
            {
                // Each entity is turned into a region and flattened to points only, so curves add
                // sample points at the system flatten accuracy.
                Region2d reg = node.Data.ToRegion();
                foreach (Poly2d poly in reg.Flatten(CoreAPI.SystemVariables.FlattenAccuracy, FlattenMode.PointsOnly))
                {
                    for (int i = 0; i < poly.NodeCount; i++)
                        list.Add(new Point2d(poly[i]));
                }
            }
            // With no points collected, BoundingCircle.Calculate is never reached.
            if (list.Count <= 0)
                return;

            Circle2d c = BoundingCircle.Calculate(list);

            if (c != null)
            {
                CadAPI.AddCircle(c, CadColor.CurrentColor);
                // The center becomes the last point, so the next point input can start from it.
                CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(c.Center);
            }
            return;
        }

        #endregion IUserCommand Members
    }

    /// <summary>
    /// Measures repeated point pairs, keeping every earlier measurement visible as a
    /// dimension-style overlay while new points are picked.
    /// </summary>
    public class CommandDistance : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Distance;
            unique_id = _Tr._("DawnofCAD9");
        }

        /// <summary>
        /// Draws l as a dimension with the drawing's dimension colors: the line, two 30-degree tick
        /// pairs at its ends, and its length as text at the midpoint.
        /// </summary>
        private void DrawDim(Painter pntr, Line2d l)
        {
            DimensionSettings ds = CoreAPI.CurrentDrawing.GetDimensionSettings(false);
            pntr.Color = ColorUtil.DORROTRAIntToRGB(ds.LineColor);
            pntr.DrawLineT(l.X1, l.Y1, l.X2, l.Y2);

            Point2d mid = l.MidPoint;
            // Tick length and text height are 20 units scaled by the world scale, so they keep a
            // constant size on screen at any zoom.
            double m = DirectDrawUtil.WorldScale * 20;
            Line2d l0 = new Line2d(l.Start, l.Start.Polar(l.Angle + Math.PI / 6d, m));
            Line2d l1 = new Line2d(l.Start, l.Start.Polar(l.Angle - Math.PI / 6d, m));
            // The end ticks are turned by π so that they point back along the line. For a line
            // from (0,0) to (10,0), l0 leaves the start at 30° and l2 leaves the end at 210°.
            Line2d l2 = new Line2d(l.End, l.End.Polar(l.Angle + Math.PI + Math.PI / 6d, m));
            Line2d l3 = new Line2d(l.End, l.End.Polar(l.Angle + Math.PI - Math.PI / 6d, m));
            pntr.DrawLineT(l0.X1, l0.Y1, l0.X2, l0.Y2);
            pntr.DrawLineT(l1.X1, l1.Y1, l1.X2, l1.Y2);
            pntr.DrawLineT(l2.X1, l2.Y1, l2.X2, l2.Y2);
            pntr.DrawLineT(l3.X1, l3.Y1, l3.X2, l3.Y2);

            pntr.Color = ColorUtil.DORROTRAIntToRGB(ds.TextColor);
            pntr.DrawTextT(Format.DistToString(CoreAPI.CurrentDrawing, l.Length, false, false), mid.x, mid.y, m, 0, TextAlign.Bottom | TextAlign.Right);
        }
        /// <summary>
        /// Loops until either point prompt is cancelled, and each completed pair is added to lines
        /// so every later preview redraws it.
        /// </summary>
        public void Execute()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            List<Line2d> lines = new List<Line2d>();
            Point2d p1;
            while (true)
            {
                CoreAPI.EchoLine(_Tr._("Radius"));
                // The first-point preview only redraws the earlier measurements.
                if (CoreAPI.GetPoint(out p1, null, LTF.SpecifyFirstPoint, delegate (XORDrawer s)
                {
                    Turtle.Painter pntr = s.GetPainter();
                    foreach (Line2d l in lines)
                    {
                        DrawDim(pntr, l);
                    }
                }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                    break;

                // Making p1 the last point lets the second pick work relative to it.
                drw.Variables.LastPoint = p1;

                Point2d p2;

                // The second-point preview adds a live dimension from p1 to the cursor on top of
                // the earlier ones.
                if (CoreAPI.GetPoint(out p2, null, LTF.SpecifyLastPoint, delegate (XORDrawer s)
                {
                    Turtle.Painter pntr = s.GetPainter();
                    DrawDim(pntr, new Line2d(p1, s.TrackingPoint));
                    foreach (Line2d l in lines)
                    {
                        DrawDim(pntr, l);
                    }
                }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                    break;

                lines.Add(new Line2d(p1, p2));

                // Length, DX, DY and angle are computed from p1 to p2. The same text goes to the
                // info display and the console, so DX and DY carry a sign.
                StringBuilder sb = new StringBuilder();
                sb.Append(LTF.Distance + ": " + Format.DistToString(drw, p1.Distance(p2), false, false));
                sb.Append(CoreAPI.BreakLine() + LTF.DX + ": " + Format.DistToString(drw, p2.X - p1.X, false, false));
                sb.Append(CoreAPI.BreakLine() + LTF.DY + ": " + Format.DistToString(drw, p2.Y - p1.Y, false, false));
                sb.Append(CoreAPI.BreakLine() + LTF.Angle + ": " + Format.AngleToString(drw, p1.Angle(p2), false, false));
                CoreAPI.TemporaryInfoText = sb.ToString();
                CoreAPI.Echo(sb.ToString());
            }
            return;
        }

        #endregion IUserCommand Members
    }
}
