/*
 * Represents a single point as a drawing entity, drawn as a marker whose shape and size come from
 * the CAD point style and point size variables. Drawing first maps the point to device coordinates
 * and skips it when it lies outside the clip rectangle by more than the marker size. Every snap
 * type resolves to the point itself, the point never reports intersections, and any stretch moves
 * it by the full stretch vector.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class EntityPoint : Entity, IDrawingXmlIO
    {
        /// <summary>
        /// The Point property returns a copy, while SetTag writes directly onto this stored point.
        /// </summary>
        private Point2d pt;

        public EntityPoint()
        {
        }

        public EntityPoint(double x, double y)
        {
            pt = new Point2d(x, y);
        }

        /// <summary>
        /// Builds the new point from x and y alone.
        /// </summary>
        public EntityPoint(EntityPoint pnt) : base(pnt)
        {
            pt = new Point2d(pnt.pt.x, pnt.pt.y);
        }

        public EntityPoint(Point2d point)
        {
            pt = new Point2d(point.x, point.y);
        }

        public Point2d Point
        {
            get { return new Point2d(pt); }
        }

        public void SetTag(object o)
        {
            pt.Tag = o;
        }

        public override bool Regenerate(Turtle.Painter painter)
        {
            if (!base.Regenerate(painter))
                return false;
            return true;
        }

        public override void DirectDraw(Turtle.Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            Regenerate(painter);
            double x, y;
            double pointsize = CadAPI.Variables.PointSize;
            painter.Transform.Apply(pt.x, pt.y, out x, out y, true);
            // The clip test is widened by the point size, so a marker centred just outside the
            // clip can still show its edge.
            if (x < painter.Clip.XMin - pointsize || y < painter.Clip.YMin - pointsize ||
                x > painter.Clip.XMax + pointsize || y > painter.Clip.YMax + pointsize)
            {
                return;
            }
            Turtle.MarkType mtype = Turtle.MarkType.None;
            int ptype = CadAPI.Variables.PointStyle;
            // The low three bits pick the base mark: 0 nothing, 2 dot, 3 cross, 4 plus; other
            // values add no base mark. Bit 32 adds a circle and bit 64 a square, so style 34 draws
            // a dot in a circle.
            switch (ptype & 7)
            {
                case  0: mtype |= Turtle.MarkType.Nothing; break;
                case  2: mtype |= Turtle.MarkType.Dot; break;
                case  3: mtype |= Turtle.MarkType.Cross; break;
                case  4: mtype |= Turtle.MarkType.Plus; break;
            }
            if ((ptype & 32) != 0)
                mtype |= Turtle.MarkType.Circle;
            if ((ptype & 64) != 0)
                mtype |= Turtle.MarkType.Square;
            SetDirectPainterAttribs(painter, regdata, drawmode);
            painter.DrawMark(x, y, mtype, CadAPI.Variables.PointSize);
        }

        public override void GetGripPoints(List<Grip> grips)
        {
            grips.Add(new Grip(0, pt.x, pt.y));
        }

        public override void Transform(Matrix2d matrix)
        {
            Uncache();
            pt.Transform(matrix);
        }

        public override Entity Copy()
        {
            return new EntityPoint(this);
        }

        public override Extents2d Extents
        {
            get { return pt.Extents; }
        }

        /// <summary>
        /// Draws a copy with its basic properties undefined, under a translation by stretch, so the
        /// stored point does not move during the preview.
        /// </summary>
        public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            Turtle.Painter painter = s.GetPainter();
            EntityPoint ep = new EntityPoint(this);
            ep.UndefineBasicProperties();
            using (new DirectSketch(painter, Matrix2d.CreateTranslation(stretch.x, stretch.y)))
            {
                ep.DirectDraw(painter, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            }
        }

        /// <summary>
        /// A point has only one grip, so any stretch translates it.
        /// </summary>
        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
        }

        public override Region2d ToRegion(double tolerance)
        {
            return pt.ToRegion(tolerance);
        }

        /// <summary>
        /// Ignores the snap type and the pick point; the result is a copy of the point.
        /// </summary>
        public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
        {
            result = new Point2d(pt);
            return true;
        }

        public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
        {
            return false;
        }

        public override void WriteInfo()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            CoreAPI.WriteInfoLine(LTF.Point.ToUpper());
            base.WriteInfo();
            CoreAPI.WriteInfoLine(LTF.Point + ": " + Format.PointToString(drw, pt, false));
        }

        #region XML-I/O

        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            wd.WriteReal(where, XmlNames.X, pt.x);
            wd.WriteReal(where, XmlNames.Y, pt.y);
        }

        /// <summary>
        /// pt is set to the origin before reading, so x and y can be assigned even on an entity
        /// built with the default constructor.
        /// </summary>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            pt = Point2d.Origo;
            base.ReadFromXml(rd, where);
            this.pt.x = rd.ReadReal(where, XmlNames.X);
            this.pt.y = rd.ReadReal(where, XmlNames.Y);
        }

        #endregion XML-I/O

        /// <summary>
        /// Offers the point only when point tangents are requested.
        /// </summary>
        public override Geometry2d GetPendingTangentObject(GetPointFlags filter, Point2d clospt)
        {
            if (filter.HasFlag(GetPointFlags.TanPoint))
                return new Point2d(this.pt);
            return null;
        }
    }
}
