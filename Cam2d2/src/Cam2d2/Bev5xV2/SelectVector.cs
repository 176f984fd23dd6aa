/*
 * Asks the user for a direction vector and stores it in SelectedVector before calling End. The
 * vector can come from picking a connection or axis segment, from the sketch plane's Z axis, from
 * two picked points, from an angle dialog, or from the default given to the constructor. Axis
 * segments are shown as temporary PowderBlue lines during the pick and removed again in Cleanup.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;
using ad;
using devDept.Eyeshot;
using DALVEREX.DORROTRA;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    class SelectVector : Event3d5x
    {
        public Vector3D SelectedVector;
        EventOption d;
        EventOption s = new EventOption(
            strings.Straight,
            LTF.Straight,
            new ShortKey(Keys.S), true, true);
        EventOption p = new EventOption(
            strings.TwoPoints,
            LTF.TwoPoints,
            new ShortKey(Keys.P), true, true);
        EventOption v = new EventOption(
            strings.SpecifyAngle,
            LTF.SpecifyAngle,
            new ShortKey(Keys.V), true, true);
        Vector3D def;
        List<EventOption> olist = new List<EventOption>();

        List<Line> axislines = new List<Line>();

        /// <summary>
        /// Option list order is Default, Straight, TwoPoints, SpecifyAngle, then any extra options,
        /// which are handed on to the base class when chosen.
        /// </summary>
        public SelectVector(string Caption, Vector3D def, IEnumerable<EventOption> extraOptions) : base(Caption)
        {
            // The default's text is built once here for the Default option description, so it
            // reflects def as passed.
            string defText = DALVEREX.DORROTRA.Format.PointToString( DALVEREX.DORROTRA.CoreAPI.CurrentDrawing,new DALVEREX.Genamo.Point3d(def.X, def.Y, def.Z));
            d = new EventOption(
                strings.Default,
                strings.CurrentlySpecified + defText + strings.noFullstop,
                new ShortKey(Keys.Enter),
                true,
                true);
            this.def = def.Clone() as Vector3D;
            olist = new List<EventOption>{ d, s, p, v };
            if (extraOptions != null)
            {
                foreach (EventOption o in extraOptions)
                {
                    olist.Add(o);
                }
            }
        }

        protected override void Startup()
        {
            GetCurve();
        }
        /// <summary>
        /// Runs the whole interaction from Startup: the segment pick returns either a curve or an
        /// option, never both used.
        /// </summary>
        void GetCurve()
        {
            List<Segment3D> connections = BevAPI.CollectConnectionSegments();
            List<Segment3D> axis = BevAPI.CollectAxis();

            foreach (Segment3D s in axis)
            {
                Line l = new Line(s) { Color = System.Drawing.Color.PowderBlue };
                vp.Entities.Add(l);
                axislines.Add(l);
            }
            vp.Invalidate();

            // Axis segments are added after drawing so they are both displayed and pickable
            // alongside the connection segments.
            connections.AddRange(axis);

            List<ICurve> v = new List<ICurve>();
            foreach (Segment3D s in connections)
            {
                v.Add(new Line(s.P0, s.P1));
            }
            EventOption o = null;
            Point3D pt;
            ICurve c = BevAPI.SelectICurve(LTF.SelectEdge, v, out o, out pt, null, olist);
            if (o != null)
            {
                OptionSelected(o, false);
                return;
            }
            // Direction runs from the picked segment's start to its end, so the segment's stored
            // orientation sets the vector's sign.
            SelectedVector = new Vector3D(c.StartPoint, c.EndPoint);
            End();

        }
        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            if (o.id == strings.Straight)
            {
                // Without a sketch plane, Straight falls back to pointing down the negative Z
                // axis.
                if (vp.SketchPlane != null)
                {
                    SelectedVector = vp.SketchPlane.AxisZ.Clone() as Vector3D;
                }
                else
                {
                    SelectedVector = new Vector3D(0, 0, -1);
                }
                End();
            }
            else if (o.id == strings.TwoPoints)
            {
                Point3D pt1 = BevAPI.GetPoint(LTF.SpecifyFirstPoint);
                Point3D pt2 = BevAPI.GetPoint(LTF.SpecifyLastPoint, pt1);
                SelectedVector = new Vector3D(pt1, pt2);
                End();
            }
            else if (o.id == strings.SpecifyAngle)
            {
                Vector3D dirvec = SpecifyAngleDirVector();

                // A null result from the dialog leaves the command running without a vector.
                if (dirvec != null)
                {
                    SelectedVector = new Vector3D(dirvec.X, dirvec.Y, dirvec.Z);
                    End();
                }
            }
            else if (o.id == strings.Default)
            {
                SelectedVector = def;
                End();
            }
            else
            {
                base.OptionSelected(o, byshortkey);
            }
        }
        Vector3D SpecifyAngleDirVector()
        {
            DALVEREX.Genamo.Vector3d tempvector = AngleDirVectorForm.GetFixedVector();
            if (tempvector == null)
            {
                return null;
            }
            return new Vector3D(tempvector.x, tempvector.y, tempvector.z);
        }

        /// <summary>
        /// Removes only the axis lines added in GetCurve; the temporary picking lines were never
        /// added to the viewport.
        /// </summary>
        public override void Cleanup()
        {
            foreach (Line l in axislines)
            {
                vp.Entities.Remove(l);
            }
        }
    }
}
