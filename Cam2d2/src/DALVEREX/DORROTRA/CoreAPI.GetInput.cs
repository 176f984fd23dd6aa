using System.Collections.Generic;
using System;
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
        /// A point; with the default key, the default point (when given); basept draws a rubber band.
        /// </summary>
        public static InputResult GetPoint(out Point2d pt, Point2d defaultpoint, string prompt, PaintDelegate paint = null,
            Point2d basept = null, GetPointFlags flags = GetPointFlags.None)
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
                EchoLine("");
            return res;
        }

        /// <summary>
        /// The opposite corner of a box from p1.
        /// </summary>
        public static InputResult GetCorner(out Point2d pt, Point2d p1, string prompt, PaintDelegate paint = null)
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
        /// An entity picked in the view that passes every filter given (and is not on a locked layer).
        /// </summary>
        public static InputResult SelectEntity(out LinkListNode<Entity> ent, out Point2d pickpoint, string prompt, string def,
            params EntityFilterDelegate[] filter)
        {
            InputEntity input = new InputEntity();
            if (filter != null)
                foreach (EntityFilterDelegate f in filter)
                    if (f != null)
                        input.Filter += f;
            Echo(input.MakePrompt(prompt, def));
            InputResult res = input.Activate();
            ent = input.SelectedEntity;
            pickpoint = input.PickedPoint;
            EchoLine("");
            return res;
        }

        public static InputResult SelectEntity(out LinkListNode<Entity> ent, string prompt, string def, params EntityFilterDelegate[] filter)
        {
            Point2d pickpoint;
            return SelectEntity(out ent, out pickpoint, prompt, def, filter);
        }

        /// <summary>
        /// A number typed in the numeric entry (a typed digit opens it); the default key keeps
        /// the value given. Values outside min..max are refused and asked again. A distance is
        /// typed in the drawing's linear units and returned in millimetres.
        /// </summary>
        class InputNumber : EventSink
        {
            string prompt, def;
            double? min, max;
            bool integer, distance;
            public double Value;

            public InputNumber(string prompt, double value, double? min, double? max, bool integer, bool distance, string def)
            {
                this.prompt = prompt;
                this.def = def;
                this.Value = value;
                this.min = min;
                this.max = max;
                this.integer = integer;
                this.distance = distance;
            }

            string ValueString(double v)
            {
                if (integer)
                    return ((long)v).ToString();
                if (distance)
                    return Format.DistToString(CurrentDrawing, v, true, false);
                return Format.RealToStringExact(v);
            }

            public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
            {
                if (IsDefaultKey(ke))
                {
                    EchoLine(ValueString(Value));
                    this.InputResult = InputResult.OK;
                }
                else if (ke.KeyCode == System.Windows.Forms.Keys.Escape)
                {
                    EchoLine("");
                    this.InputResult = InputResult.Cancel;
                }
                else
                    base.OnKeyDown(ke);
            }

            protected override void ShowNumericEntryWin(char ch)
            {
                string input = new string(ch, 1);
                bool first = false;
                while (InputStringForm.Show(prompt, "", ref input, first, true, false))
                {
                    first = true;
                    double v;
                    try
                    {
                        string remaining = input;
                        if (remaining.Trim() == "") throw new Exception();
                        v = ExpressionSolver.Solve(ref remaining);
                        if (remaining.Trim() != "")
                            throw new Exception();
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show(LTF.InvalidValue);
                        continue;
                    }
                    if (integer)
                        v = Math.Round(v);
                    if (distance)
                        v = UnitConverter.Convert(v, UnitType.DefaultLinearUnits, UnitType.Millimeter);
                    if ((min != null && v < min.Value) || (max != null && v > max.Value))
                    {
                        System.Windows.Forms.MessageBox.Show(LTF.InvalidValue);
                        continue;
                    }
                    Value = v;
                    EchoLine(ValueString(v));
                    this.InputResult = InputResult.OK;
                    return;
                }
            }

            public override void OnActivate(bool active)
            {
                if (active)
                    Echo(MakePrompt(prompt, def ?? ValueString(Value)));
                base.OnActivate(active);
            }
        }

        static InputResult GetNumber(ref double value, string prompt, double? min, double? max, bool integer, bool distance,
            string def = null)
        {
            InputNumber input = new InputNumber(prompt, value, min, max, integer, distance, def);
            InputResult res = input.Activate();
            if (res != InputResult.Cancel)
                value = input.Value;
            return res;
        }

        /// <summary>
        /// A number between min and max (either may be null); the default key keeps value and
        /// returns OK as a typed value does (callers go on only on OK). def is the default shown
        /// in the prompt (the value when null).
        /// </summary>
        public static InputResult GetDouble(ref double value, string prompt, double? min = null, double? max = null, string def = null)
        {
            return GetNumber(ref value, prompt, min, max, false, false, def);
        }

        public static InputResult GetInt(ref int value, string prompt, int? min = null, int? max = null)
        {
            double v = value;
            InputResult res = GetNumber(ref v, prompt, min, max, true, false);
            value = (int)v;
            return res;
        }

        /// <summary>
        /// As GetDouble, for a distance typed in the drawing's linear units.
        /// </summary>
        public static InputResult GetDoubleDist(ref double value, string prompt, double? min = null, double? max = null, string def = null)
        {
            return GetNumber(ref value, prompt, min, max, false, true, def);
        }

        /// <summary>
        /// Waits for a key or a click in the view, so that a step of a long operation can be
        /// looked at; Escape ends the wait the same way.
        /// </summary>
        class InputHalt : EventSink
        {
            public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
            {
                this.InputResult = InputResult.OK;
            }

            protected override void OnMouseDown(Point2d pos)
            {
                this.InputResult = InputResult.OK;
            }
        }

        public static void Halt()
        {
            new InputHalt().Activate();
        }

        public static void RedrawHalt()
        {
            Redraw();
            Halt();
        }

        public static InputResult SelectEntity(out LinkListNode<Entity> ent, string prompt = null)
        {
            return SelectEntity(out ent, prompt, null);
        }

        /// <summary>
        /// A box from two picked corners; it stays def unless both corners are given.
        /// </summary>
        public static InputResult GetRectangle(out Extents2d ext, Extents2d def, int helpid)
        {
            ext = def;
            Point2d p1, p2;
            InputResult res = GetPoint(out p1, null, "");
            if (res != InputResult.OK)
                return res;
            res = GetCorner(out p2, p1, "");
            if (res != InputResult.OK)
                return res;
            ext = new Extents2d(p1, p2);
            return res;
        }

        class InputPointPaintOptions : InputPoint
        {
            PaintDelegate paint;

            public InputPointPaintOptions(Point2d basept, GetPointFlags flags, PaintDelegate paint, List<CmdOption> options)
                : base(basept, flags, options)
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
        /// A point, or one of the caller's options (chosen: then OK with no point), or Default (the
        /// default point, when given; else no point, as the callers take it); snap tells how
        /// the point was snapped.
        /// </summary>
        public static InputResult GetPoint(out Point2d pt, Point2d defaultpoint, string prompt, PaintDelegate paint, Point2d basept,
            GetPointFlags flags, out ObjectSnapType snap, List<CmdOption> options, out CmdOption chosen)
        {
            pt = null;
            chosen = null;
            InputPointPaintOptions input = new InputPointPaintOptions(basept, flags, paint, options);
            Echo(input.MakePrompt(prompt, defaultpoint == null ? null : Format.PointToString(CurrentDrawing, defaultpoint, false)));
            InputResult res = input.Activate();
            snap = input.SnappedType;
            if (res == InputResult.OK && input.SelectedOption != null)
            {
                chosen = input.SelectedOption;
                EchoLine("");
            }
            else if (res == InputResult.OK)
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
                EchoLine("");
            return res;
        }
    }
}
