/*
 * Represents a straight segment in the drawing as an entity wrapping one Line2d, and supplies what
 * the editor asks of entities: drawing, three grips and stretching, object snaps, intersections
 * with other entity types, offsetting, XML storage and the info listing. Stretching is driven by a
 * two-bit flag. ComputeStretchLineFromGrips builds it from the grip ids, and CreateStretchedLine
 * applies it to a copy of the line, so the preview and the real stretch produce the same result.
 * Tangent and perpendicular queries receive copies of the line.
 */
using System.Collections.Generic;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class EntityLine : Entity, IOffsettable, IDrawingXmlIO
    {
        /// <summary>
        /// Each constructor that takes a line copies it, so outside changes to that line do not
        /// move this entity.
        /// </summary>
        private Line2d line;

        /// <summary>
        /// Leaves line null; ReadFromXml creates it.
        /// </summary>
        public EntityLine()
        {
        }

        public EntityLine(Line2d l)
        {
            this.line = new Line2d(l);
        }

        public EntityLine(EntityLine el) : base(el)
        {
            line = new Line2d(el.line);
        }

        public EntityLine(double x1, double y1, double x2, double y2)
        {
            line = new Line2d(x1, y1, x2, y2);
        }

        public Line2d Line
        {
            get { return line; }
        }

        /// <summary>
        /// Answers the start, end and length keys from the line and passes any other key to the
        /// base entity.
        /// </summary>
        public override object GetAttribute(string which)
        {
            if (which == LTA.Start)
                return line.Start;
            if (which == LTA.End)
                return line.End;
            if (which == LTA.Length)
                return line.Length;
            return base.GetAttribute(which);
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
            SetDirectPainterAttribs(painter, regdata, drawmode);
            painter.DrawLineT(line.Start.x, line.Start.y, line.End.x, line.End.y);
        }

        /// <summary>
        /// The ids matter: 0 is the start, 1 the midpoint and 2 the end, and
        /// ComputeStretchLineFromGrips maps them to stretch flags.
        /// </summary>
        public override void GetGripPoints(List<Grip> grips)
        {
            grips.Add(new Grip(0, line.X1, line.Y1));
            grips.Add(new Grip(1, line.MidPoint.x, line.MidPoint.y));
            grips.Add(new Grip(2, line.X2, line.Y2));
        }

        public override void Transform(Matrix2d matrix)
        {
            Uncache();
            line.Transform(matrix);
        }

        public override Entity Copy()
        {
            return new EntityLine(this);
        }

        public override Extents2d Extents
        {
            get { return line.Extents; }
        }

        /// <summary>
        /// Only the low two bits count: 1 moves the start, 2 moves the end, and any other value, 0
        /// or 3, translates the whole line. The source line is never changed.
        /// </summary>
        internal static Line2d CreateStretchedLine(Line2d source, int stretchflags, Vector2d stretch)
        {
            stretchflags &= 3;
            Line2d nline = new Line2d(source);
            if (stretchflags == 1)
                nline.Start.Translate(stretch);
            else if (stretchflags == 2)
                nline.End.Translate(stretch);
            else
                nline.Translate(stretch);
            return nline;
        }

        Line2d ComputeStretchLineFromGrips(List<Grip> grips, Vector2d stretch)
        {
            int sflags = 0;
            // Grip 0 sets bit 1, grip 2 sets bit 2 and the midpoint sets both, so picking both
            // ends or the midpoint moves the whole line. Example: grips {0} give 1 and {0, 2} give
            // 3. With no grips the flags stay 0, and the whole line moves.
            for (int i = 0; i < grips.Count; i++)
            {
                Grip g = grips[i];
                if (g.ID == 0)
                    sflags |= 1;
                else if (g.ID == 1)
                    sflags |= 3;
                else if (g.ID == 2)
                    sflags |= 2;
            }
            return CreateStretchedLine(line, sflags, stretch);
        }

        /// <summary>
        /// Draws a temporary entity for the stretched line, so the preview shows exactly what
        /// Stretch will store while this line stays as it is.
        /// </summary>
        public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            EntityLine nline = new EntityLine(ComputeStretchLineFromGrips(grips, stretch));			// Nopea ratkaisu
            nline.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
        }

        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            line = ComputeStretchLineFromGrips(grips, stretch);
        }

        public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
        {
            switch (type)
            {
                case ObjectSnapType.EndPoint:
                    // Picks the nearer end by squared distance; on a tie the end point wins.
                    if (line.Start.SquaredDistance(pickpoint) < line.End.SquaredDistance(pickpoint))
                        result = line.Start;
                    else
                        result = line.End;
                    return true;
                case ObjectSnapType.MidPoint:
                    result = line.MidPoint;
                    return true;
                case ObjectSnapType.Nearest:
                    result = line.ClosestPoint(pickpoint);
                    return true;
                default:
                    return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
            }
        }

        /// <summary>
        /// Fills intpts with this line's intersections with another line, an arc or a circle, and
        /// returns true only when at least one point was added. Polylines handle the pair
        /// themselves with the pick positions swapped, and other types go to the base entity.
        /// </summary>
        public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
        {
            EntityLine el = otherent as EntityLine;
            if (el != null)
            {
                Point2d ip;
                if (Intersect2d.LineLine(this.line, el.line, out ip))
                {
                    intpts.Add(ip);
                    return true;
                }
                else
                    return false;
            }
            
            EntityArc ea = otherent as EntityArc;
            if (ea != null)
            {
                // At most the first two intersection points are added.
                List<Point2d> ips = Intersect2d.CircleLine(ea.Arc, this.line);
                if (ips.Count > 0)
                {
                    intpts.Add(ips[0]);
                    if (ips.Count > 1)
                        intpts.Add(ips[1]);
                    return true;
                }
                else
                    return false;
            }

            EntityCircle ec = otherent as EntityCircle;
            if (ec != null)
            {
                List<Point2d> ips = Intersect2d.CircleLine(ec.Circle, this.line);
                if (ips.Count > 0)
                {
                    intpts.Add(ips[0]);
                    if (ips.Count > 1)
                        intpts.Add(ips[1]);
                    return true;
                }
                else
                    return false;
            }

            EntityPoly ep = otherent as EntityPoly;
            if (ep != null)
                return ep.ResolveIntersectionSnap(this, otherpickpos, pickpos, intpts);

            return base.ResolveIntersectionSnap(otherent, pickpos, otherpickpos, intpts);
        }

        public override Region2d ToRegion(double tolerance)
        {
            return line.ToRegion(tolerance);
        }

        /// <summary>
        /// Works on a copy and adds it to result, so the original stays in place. dist is negated
        /// when the side point lies on the left of the line, which lets one positive distance reach
        /// either side. Always returns true.
        /// </summary>
        public bool Offset(List<Entity> result, double dist, OffsetGapMode mode, Point2d pickpoint, Point2d sidepoint)
        {
            EntityLine el = Copy() as EntityLine;
            if (el.Line.Side(sidepoint, 0.0) == Side.Left)
                dist = -dist;
            el.line = el.line.Offset(dist);
            result.Add(el);
            return true;
        }

        #region XML-I/O

        /// <summary>
        /// Stores only the four end coordinates on top of the base attributes; ReadFromXml reads
        /// the same names back.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            wd.WriteReal(where, XmlNames.X1, line.Start.x);
            wd.WriteReal(where, XmlNames.Y1, line.Start.y);
            wd.WriteReal(where, XmlNames.X2, line.End.x);
            wd.WriteReal(where, XmlNames.Y2, line.End.y);
        }

        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            line = new Line2d();	// start ja endpt = 0
            line.Start.x = rd.ReadReal(where, XmlNames.X1);
            line.Start.y = rd.ReadReal(where, XmlNames.Y1);
            line.End.x = rd.ReadReal(where, XmlNames.X2);
            line.End.y = rd.ReadReal(where, XmlNames.Y2);
        }

        #endregion XML-I/O

        public override void WriteInfo()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            CoreAPI.WriteInfoLine(LTF.Line.ToUpper());
            base.WriteInfo();
            CoreAPI.WriteInfoLine(LTF.Start + ": " + Format.PointToString(drw, line.Start, false));
            CoreAPI.WriteInfoLine(LTF.End + ": " + Format.PointToString(drw, line.End, false));
            CoreAPI.WriteInfoLine(LTF.Length + ": " + Format.DistToString(drw, line.Length, false, true));
            // Also shows the reverse direction, the angle plus pi normalized; for example, a 30
            // degree line is shown with 210 degrees as well.
            CoreAPI.WriteInfoLine(LTF.Angle + ": " + Format.AngleToString(drw, line.Angle, false, true) + " (" +
                Format.AngleToString(drw, Calc.NormalizeAngle(line.Angle + System.Math.PI), false, true) + "⁻)");	// ⁻ = Pikavalinta 0x207B
            CoreAPI.WriteInfoLine(LTF.DX + ": " + Format.DistToString(drw, line.DX, false, true));
            CoreAPI.WriteInfoLine(LTF.DY + ": " + Format.DistToString(drw, line.DY, false, true));
        }

        /// <summary>
        /// Returns a copy only when linear tangents are requested; otherwise null means the line
        /// offers no tangent.
        /// </summary>
        public override Geometry2d GetPendingTangentObject(GetPointFlags filter, Point2d clospt)
        {
            if (filter.HasFlag(GetPointFlags.TanLinear))
                return new Line2d(line);
            return null;
        }

        /// <summary>
        /// Perpendicular snaps always get a copy of the line, so changes to it do not touch this
        /// entity.
        /// </summary>
        public override Geometry2d GetPendingPerpendObject(Point2d clospt)
        {
            return new Line2d(line);
        }
    }
}
