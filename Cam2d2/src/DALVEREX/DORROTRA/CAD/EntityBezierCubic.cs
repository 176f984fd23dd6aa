/*
 * Wraps one cubic Bezier segment as a drawing entity that can be drawn, gripped, stretched,
 * snapped to and saved. The Bezier2d in curve holds the geometry. Drawing turns it into a GFXPath
 * that is kept in cachedpath, and Transform and Stretch call Uncache before changing curve so the
 * next DirectDraw rebuilds the path. Grip IDs 0 to 3 stand for the four control points, and
 * GetGripPoints, SketchStretched and Stretch all use that mapping. Persistence writes and reads
 * the four points as eight real values after the base entity data.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
    public class EntityBezierCubic : Entity, IDrawingXmlIO 
    {
        #region Member Variables
        /// <summary>
        /// The parameterless constructor leaves this null, and the other members dereference it, so
        /// a curve must be assigned, for example by ReadFromXml, before drawing or editing.
        /// </summary>
        public Bezier2d curve = null;
        /// <summary>
        /// DirectDraw builds this from curve only when it is null, and Uncache sets it back to
        /// null.
        /// </summary>
        Turtle.GFXPath cachedpath = null;
        #endregion

        #region Constructors and Factories
        public EntityBezierCubic() { }
        public EntityBezierCubic(Bezier2d  b)
        {
            curve = new Bezier2d(b);
        }
        public EntityBezierCubic(EntityBezierCubic el) : base(el)
        {
            this.curve = new Bezier2d(el.curve);
        }
        /// <summary>
        /// The parameters arrive as start, end, then both controls, but Bezier2d takes them in
        /// curve order: start, c1, c2, end.
        /// </summary>
        public EntityBezierCubic(Point2d start, Point2d end, Point2d c1, Point2d c2)
        {
            curve = new Bezier2d(start, c1, c2, end);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Returns the stored object itself, so edits made through it do not clear cachedpath; call
        /// Uncache after such edits.
        /// </summary>
        public Bezier2d Curve
        {
            get { return curve; }
        }
        /// <summary>
        /// Two attribute keys return new Point2d copies of the end points P0 and P3, so callers
        /// cannot move the curve through the result. Any other key goes to the base entity.
        /// </summary>
        public override object GetAttribute(string which)
        {
            if (which == ad.ajm.rxd()) { return new Point2d(this.curve.P0); }
            if (which == ad.ajm.xpu()) { return new Point2d(this.curve.P3); }
            return base.GetAttribute(which);
        }
        #endregion

        #region Rendering and Updating
        public override bool Regenerate(Turtle.Painter painter)
        {
            if (!base.Regenerate(painter))
            {
                return false;
            }
            return true;
        }

        public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            // Its return value is not checked here, so drawing continues whatever it reports.
            Regenerate(painter);
            // The path is cached until Uncache. Transform clears it.
            if (cachedpath == null)
            {
                cachedpath = ToPath();
            }
            // A path whose extents fall outside the painter's visible area is skipped, and no pen
            // attributes are set for it.
            if (DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedpath.Extents))
            {
                SetDirectPainterAttribs(painter, regdata, drawmode);
                painter.DrawPathT(cachedpath);
            }
        }

        public Turtle.GFXPath ToPath()
        {
            // The path has one MoveTo and one cubic segment and is never closed.
            GFXPath path= new GFXPath();
            path.MoveTo(curve.P0.x, curve.P0.y);
            path.BezierTo(curve.P1.x, curve.P1.y, curve.P2.x, curve.P2.y, curve.P3.x, curve.P3.y);
            return path;
        }
        public override void Uncache()
        {
            base.Uncache();
            cachedpath = null;
        }
        public override void GetGripPoints(List<Grip> grips)
        {
            // These IDs must match the ID tests in ComputeStretchLineFromGrips, or dragging a grip
            // would move the wrong point.
            grips.Add(new Grip(0, curve.P0.x, curve.P0.y));
            grips.Add(new Grip(1, curve.P1.x, curve.P1.y));
            grips.Add(new Grip(2, curve.P2.x, curve.P2.y));
            grips.Add(new Grip(3, curve.P3.x, curve.P3.y));
        }

        public override void Transform(Matrix2d matrix)
        {
            // The cache is cleared before the curve is changed in place, so the next draw rebuilds
            // the path from the moved points.
            Uncache();
            curve.Transform(matrix);
        }
        public override Entity Copy()
        {
            return new EntityBezierCubic(this);
        }
        public override Extents2d Extents
        {
            get
            {
                return this.curve.Extents;
            }
        }
     
        public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            Painter painter = s.GetPainter();
            EntityBezierCubic er = new EntityBezierCubic(ComputeStretchLineFromGrips(grips, stretch));
            // The preview is a separate entity, so its cached path is built on its own and this
            // entity's cachedpath is not touched.
            er.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            // Draws the control polygon P0-P1-P2-P3 so the handles are visible while dragging.
            painter.DrawPolyLineT(false, new double[] { er.curve.P0.x, er.curve.P0.y, er.curve.P1.x, er.curve.P1.y,er.curve.P2.x, er.curve.P2.y, er.curve.P3.x, er.curve.P3.y});
        }
        //stretched entity
        Bezier2d ComputeStretchLineFromGrips(List<Grip> grips, Vector2d stretch)
        {
            // Works on a copy of the curve. Grip IDs 0..3 map to P0..P3, so a preview does not
            // change this entity.
            Bezier2d p= new Bezier2d(curve);
            // Grips with IDs outside 0..3 match no test and are ignored. For example, dragging
            // grip 1 by (2,0) moves only P1 by (2,0): both end points stay in place and only the
            // start handle changes.
            foreach (Grip g in grips)
            {
                if (g.ID == 0) { p.P0.Translate(stretch); }
                if (g.ID == 1) { p.P1.Translate(stretch); }
                if (g.ID == 2) { p.P2.Translate(stretch); }
                if (g.ID == 3) { p.P3.Translate(stretch); } 
            }
            return p;
        }

        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            // The stretched curve replaces the old one. The cached path is cleared and rebuilt on the next draw.
            Uncache();
            curve = ComputeStretchLineFromGrips(grips, stretch);
        }

        public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
        {
            switch (type)
            {
                // Comparing squared distances gives the same order as plain distances without
                // taking square roots.
                case ObjectSnapType.EndPoint:
                    // On a tie the end point is chosen.
                    if (curve.Start.SquaredDistance(pickpoint) < curve.End.SquaredDistance(pickpoint))
                    {
                        result = curve.Start;
                    }
                    else { result = curve.End; }
                    return true;
                case ObjectSnapType.MidPoint:
                    // Uses parameter 0.5, which on a cubic need not be the midpoint by length.
                    result = curve.Eval(0.50);
                    return true;
                case ObjectSnapType.Nearest:
                    result = curve.ClosestPoint(pickpoint);
                    return true;
                default:
                    // Intersection and every other snap type not handled above go to the base
                    // entity.
                    return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
            }
        }
        public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
        {
            return base.ResolveIntersectionSnap(otherent, pickpos, otherpickpos, intpts);
        }
        public override Region2d ToRegion(double tolerance)
        {
            return curve.ToRegion(tolerance);
        }
        #endregion

        #region Serialization
        public override void WriteToXml(DIGWriterData wd, ref System.Xml.XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            // Base data is written first here and read first in ReadFromXml, and the eight keys
            // must match on both sides.
            wd.WriteReal(where, "SA0X", curve.P0.x);
            wd.WriteReal(where, "SA0Y", curve.P0.y);
            wd.WriteReal(where, "SA1X", curve.P1.x);
            wd.WriteReal(where, "SA1Y", curve.P1.y);
            wd.WriteReal(where, "SA2X", curve.P2.x);
            wd.WriteReal(where, "SA2Y", curve.P2.y);
            wd.WriteReal(where, "SA3X", curve.P3.x);
            wd.WriteReal(where, "SA3Y", curve.P3.y);
        }

        public override void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode where)
        {
            base.ReadFromXml(rd, where);
            // The file stores all four points under fixed keys, so no point is optional.
            curve = new Bezier2d();
            curve.P0 = new Point2d(rd.ReadReal(where, "SA0X"), rd.ReadReal(where, "SA0Y"));
            curve.P1 = new Point2d(rd.ReadReal(where, "SA1X"), rd.ReadReal(where, "SA1Y"));
            curve.P2 = new Point2d(rd.ReadReal(where, "SA2X"), rd.ReadReal(where, "SA2Y"));
            curve.P3 = new Point2d(rd.ReadReal(where, "SA3X"), rd.ReadReal(where, "SA3Y"));
        }
        #endregion

        #region Ouput Devices
        
        public override void WriteInfo()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            // Prints a heading, then the base entity's info, then the start and end points in the
            // drawing's point format.
            CoreAPI.WriteInfoLine(LTF.Line.ToUpper());
            base.WriteInfo();
            CoreAPI.WriteInfoLine(LTF.Start + ": " + Format.PointToString(drw, curve.Start, false));
            CoreAPI.WriteInfoLine(LTF.End + ": " + Format.PointToString(drw, curve.End, false));
        }
        #endregion

        #region Filters
        // Tangent and perpendicular filtering
        public override Geometry2d GetPendingTangentObject(GetPointFlags filter, Point2d clospt)
        {
            // Returning null offers no geometry for tangent filtering on this entity.
            return null;
        }

        public override Geometry2d GetPendingPerpendObject(Point2d clospt)
        {
            // Returning null offers no geometry for perpendicular filtering either.
            return null;
        }
        #endregion
    }
}
