using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Asking the user for input in the view: each call prompts on the command line, runs an
    /// input until it ends, and returns how it ended (OK, Default when the default key took the
    /// default, Cancel).
    /// </summary>
    public static partial class CoreAPI
    {
        /// <summary>
        /// A point input that also draws the caller's rubber band.
        /// </summary>
        class InputPointPaint : InputPoint
        {
            PaintDelegate paint;

            public InputPointPaint(Point2d basept, GetPointFlags flags, PaintDelegate paint)
                : base(basept, flags)
            {
                this.paint = paint;
            }

            protected override void OnPaintTempGraphics(XORDrawer s)
            {
                base.OnPaintTempGraphics(s);
                if (paint != null)
                    paint(s);
            }
        }

        class InputDistancePaint : InputDistance
        {
            PaintDelegate paint;

            public InputDistancePaint(string prompt, Point2d basept, double? def, PaintDelegate paint)
                : base(prompt, basept, def)
            {
                this.paint = paint;
            }

            protected override void OnPaintTempGraphics(XORDrawer s)
            {
                base.OnPaintTempGraphics(s);
                if (paint != null)
                    paint(s);
            }
        }

        class InputAnglePaint : InputAngle
        {
            PaintDelegate paint;

            public InputAnglePaint(string prompt, Point2d basept, double? def, PaintDelegate paint)
                : base(prompt, basept, def)
            {
                this.paint = paint;
            }

            protected override void OnPaintTempGraphics(XORDrawer s)
            {
                base.OnPaintTempGraphics(s);
                if (paint != null)
                    paint(s);
            }
        }

        /// <summary>
        /// A point; with the default key, the default point (when given).
        /// </summary>
        public static InputResult GetPoint(out Point2d pt, Point2d basept, string prompt, PaintDelegate paint = null,
            Point2d defaultpoint = null, GetPointFlags flags = GetPointFlags.None)
        {
            pt = null;
            InputPointPaint input = new InputPointPaint(basept, flags, paint);
            Echo(input.MakePrompt(prompt, defaultpoint == null ? null : Format.PointToString(CurrentDrawing, defaultpoint, false)));
            InputResult res = input.Activate();
            if (res == InputResult.OK)
            {
                pt = input.SelectedPoint;
                EchoLine(Format.PointToString(CurrentDrawing, pt, false));
            }
            else if (res == InputResult.Default && defaultpoint != null)
            {
                pt = new Point2d(defaultpoint);
                EchoLine("");
            }
            else
            {
                EchoLine("");
                if (res == InputResult.Default)
                    res = InputResult.Cancel;
            }
            return res;
        }

        /// <summary>
        /// The opposite corner of a box from p1.
        /// </summary>
        public static InputResult GetCorner(out Point2d pt, Point2d p1, string prompt, PaintDelegate paint)
        {
            return GetPoint(out pt, null, prompt, delegate(XORDrawer s)
            {
                s.DrawWorldRectangle(p1.x, p1.y, s.TrackingPoint.x, s.TrackingPoint.y);
                if (paint != null)
                    paint(s);
            }, null, GetPointFlags.None);
        }

        /// <summary>
        /// A distance, typed or picked from basept.
        /// </summary>
        public static InputResult GetDist(out double dist, Point2d basept, string prompt, double? def = null, PaintDelegate paint = null)
        {
            InputDistancePaint input = new InputDistancePaint(prompt, basept, def, paint);
            InputResult res = input.Activate();
            dist = input.SelectedDistance;
            return res;
        }

        /// <summary>
        /// An angle in radians, typed or picked about basept.
        /// </summary>
        public static InputResult GetAngle(out double angle, Point2d basept, string prompt, double? def = null, PaintDelegate paint = null)
        {
            InputAnglePaint input = new InputAnglePaint(prompt, basept, def, paint);
            InputResult res = input.Activate();
            angle = input.SelectedAngle;
            return res;
        }

        /// <summary>
        /// 1 for yes, 0 for no, -1 when cancelled.
        /// </summary>
        public static int GetYesNo(string prompt, bool def)
        {
            InputYesNo input = new InputYesNo(prompt, def);
            if (input.Activate() == InputResult.Cancel)
                return -1;
            return input.result ? 1 : 0;
        }

        /// <summary>
        /// An entity picked in the view that passes the filter (and is not on a locked layer).
        /// </summary>
        public static InputResult SelectEntity(out LinkListNode<Entity> ent, out Point2d pickpoint, string prompt, string def,
            EntityFilterDelegate filter = null)
        {
            InputEntity input = new InputEntity();
            if (filter != null)
                input.Filter += filter;
            Echo(input.MakePrompt(prompt, def));
            InputResult res = input.Activate();
            ent = input.SelectedEntity;
            pickpoint = input.PickedPoint;
            EchoLine("");
            return res;
        }

        public static InputResult SelectEntity(out LinkListNode<Entity> ent, string prompt, string def, EntityFilterDelegate filter = null)
        {
            Point2d pickpoint;
            return SelectEntity(out ent, out pickpoint, prompt, def, filter);
        }
    }
}
