/*
 * Represents a single point operation, such as a cut, marking or piercing position, a stationary
 * laser or a subroutine, with an optional radius. Its position is held privately, and Pos hands
 * out new instances, so callers cannot change the stored point through the getter. WriteLispData
 * writes one command for the point, with the position taken relative to the part zero point unless
 * DORROTRA2LSP is used. The point's data round-trips through the XML methods.
 */
using System;
using System.IO;
using System.Xml;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
    /// <summary>
    /// A position, either for cutting or marking
    /// </summary>
    public class PrepPoint : PrepBase
    {
        Point2d pos;
        /// <summary>
        /// A radius of zero or less makes the region a single point; a positive radius gives a
        /// circle of that radius, and twice the radius is written as the pierce diameter.
        /// </summary>
        public double Radius;
        public Point2d Pos
        {
            get { return new Point2d(pos); }
            set { pos = value; }
        }
        public void Transform(Matrix2d m)
        {
            pos.Transform(m);
        }
        /// <summary>
        /// Defaults to a marking point; its enum value is written as an integer both to the command
        /// and to XML.
        /// </summary>
        public PointType Type = PointType.Marking;
        /// <summary>
        /// 3.5 is the default here and also when the XML lacks SubHeight.
        /// </summary>
        public double SubHeight = 3.5;

        /// <summary>
        /// Not tied to any source geometry: with Source None and Index -1, WriteLispData keeps
        /// Quality.Undefined unless these are set otherwise.
        /// </summary>
        public PrepPoint(PartDef part)
            : base(part, CuttingSource.None, -1)
        {
        }

        public PrepPoint() { }

        public PrepPoint(PrepPoint tocopy)
            : base(tocopy)
        {
            pos = new Point2d(tocopy.pos);
            Radius = tocopy.Radius;
            Type = tocopy.Type;
            Attribute = tocopy.Attribute;
            SubHeight = tocopy.SubHeight;
        }
        public override string TypeString
        {
            get { return "Single point"; }
        }
        internal override void ApplyMirrorY()
        {
            // Mirrors across the line through (0,0) and (1,0), the x axis, which negates y.
            Matrix2d m = Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(1, 0));
            pos.Transform(m);
        }

        public override string ToString()
        {
            if (Type == PointType.Cutting)
                return "Cut Position with attribute";
            else if (Type == PointType.Marking)
                return "Marking Position with attribute";
            else if (Type == PointType.Piercing)
                return "Special Piercing with attribute";
            else if (Type == PointType.PierceHole)
                return "Piercing the hole";
            else if (Type == PointType.Stationary)
                return "Stationary laser";
            else if (Type == PointType.Subroutine)
                return "Subroutine";
            else
                return "error";
        }
        public override PrepBase Copy()
        {
            return new PrepPoint(this);
        }

        public override Point2d CutStart
        {
            get { return Pos; }
        }
        public override Point2d CutEnd
        {
            get { return Pos; }
        }
        public override Region2d ToRegion()
        {
            Region2d reg = new Region2d();
            Poly2d poly = new Poly2d();
            if (Radius <= 0)
            {
                poly.Add(Pos);
            }
            else
            {
                Circle2d circ = new Circle2d(Pos, Radius);
                poly = circ.ToPoly();
            }
            reg.Add(poly);
            return reg;
        }
        internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
        {
            maxslope = 0;
            // The quality comes from the first element of the source geometry when the point
            // belongs to a contour or other object and has a non-negative index.
            Quality qly = Quality.Undefined;
            if (Source == CuttingSource.Contour && Index >= 0)
            {
                qly = Part.Geometry[Index][0].Quality;
            }
            else if (Source == CuttingSource.OtherObject && Index >= 0)
            {
                qly = Part.OtherObjects[Index][0].Quality;
            }

            // zero point of the part is fix!
            Point2d position = new Point2d(Pos.x - Part.ZeroPoint.x, Pos.y - Part.ZeroPoint.y);
            // For DORROTRA2LSP the absolute position is used instead of the offset from the zero
            // point.
            if (mac.UseDORROTRA2LSP)
            {
                position = new Point2d(Pos);
            }
            // Example: Pos (120, 50) with zero point (20, 10) gives (100, 40) before mtx is
            // applied; with DORROTRA2LSP it stays (120, 50).
            position.Transform(mtx);

            // A pierce hole under DORROTRA2LSP also replaces procSet.PrePiercing with this hole's
            // data, the diameter being twice the radius, and its command is written at indent 1
            // whatever indent was passed.
            if (mac.UseDORROTRA2LSP && Type == PointType.PierceHole)
            {
                procSet.PrePiercing = new PrePiercingData();
                procSet.PrePiercing.Drill = true;
                procSet.PrePiercing.Attribute = Attribute;
                procSet.PrePiercing.X = position.x;
                procSet.PrePiercing.Y = position.y;
                procSet.PrePiercing.Z = mat.Thickness;
                procSet.PrePiercing.Diameter = Radius * 2.0;
                ProcessForm2.WriteCommand(sw, 1, "RGK6_BK_PI_PD_VG", new Point3d(position.X, position.Y, mat.Thickness), new Vector3d(0, 0, 0), Radius * 2.0, Attribute, mat.Thickness);
            }
            else if (mac.UseDORROTRA2LSP)
            {
                ProcessForm2.WriteCommand(sw, indent, "RGK7_BK_DIRECT", true, new Point3d(position.x, position.y, mat.Thickness), (int)Type, Radius, Attribute, (int)qly + 1);
            }
            else
            {
                // The quality is written as its enum value plus one.
                ProcessForm2.WriteCommand(sw, indent, "RGK7_BK_DIRECT", true, position.x, position.y, mat.Thickness, (int)Type, Radius, Attribute, (int)qly + 1);
            }
        }
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            pos = new Point2d();
            pos.x = rd.ReadReal(where, "X");
            pos.y = rd.ReadReal(where, "Y");
            Radius = rd.ReadReal(where, "Radius");
            Type = (PointType)rd.ReadInteger(where, "Type");
            Attribute = rd.ReadString(where, "Attribute");
            SubHeight = rd.ReadReal(where, "SubHeight", 3.5);
        }

        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            wd.WriteReal(where, "X", pos.x);
            wd.WriteReal(where, "Y", pos.y);
            wd.WriteReal(where, "Radius", Radius);
            wd.WriteInteger(where, "Type", (int)Type);
            wd.WriteString(where, "Attribute", Attribute);
            wd.WriteReal(where, "SubHeight", SubHeight);
        }
    }
}
