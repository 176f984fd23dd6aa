/*
 * Describes a marking pass over part of a contour, over another object's geometry, or at an
 * attached text or point entity. The marked stretch is held as a start parameter and a length on
 * that geometry. CutStart, CutEnd and ToRegion evaluate these values against the part geometry
 * list chosen by Source and Index, and RealizeMirror flips them when the part is mirrored.
 * WriteLispData gets the geometry through ToPoly, shifts and transforms it, and cleans and splits
 * it with DivideMarkingPolyGeometry. It then writes a start command, one command per segment and
 * an off command; the start, length, attribute and special flag round-trip through the XML
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    /// <summary>
    /// Classe represents a marking
    /// </summary>
    public class PrepMark : PrepBase
    {
        /// <summary>
        /// Parameter on the source geometry where the marking begins; it is passed to Eval and
        /// SubPoly, and becomes 1 - start when a contour is mirrored.
        /// </summary>
        double start;
        /// <summary>
        /// Parameter span measured from start; it can be negative after mirroring, in which case
        /// the marking runs backwards, and CutEnd evaluates start + length.
        /// </summary>
        double length;
        /// <summary>
        /// Raw special flag as constructed or read from XML; IsSpecial masks it for inkjet
        /// markings, but WriteLispData uses this field directly for the speed and the slope
        /// argument.
        /// </summary>
        bool special;

        public PrepMark(PartDef def, string attribute, double start, double length, int index, CuttingSource source, bool special)
            : base(def, source, index)
        {
            this.special = special;
            this.start = start;
            this.length = length;
            Attribute = attribute;
            // The display name follows the special flag alone, even when the attribute makes this
            // an inkjet marking.
            Name = special ? "Special marking" : "Marking";
        }
        /// <summary>
        /// Exactly one of IsNormalMarking, IsInkjet and IsSpecial is true for any marking, because
        /// an inkjet attribute overrides the special flag.
        /// </summary>
        public bool IsNormalMarking { get { return !IsInkjet && !IsSpecial; } }
        public bool IsInkjet { get { return Attribute == "Inkjet"; } }
        public bool IsSpecial { get { return special && !IsInkjet; } }
        public PrepMark() { }
        public PrepMark(PrepMark tocopy)
            : base(tocopy)
        {
            special = tocopy.special;
            start = tocopy.start;
            length = tocopy.length;
        }

        public override string TypeString
        {
            get { return "Marking"; }
        }

        public override PrepBase Copy()
        {
            return new PrepMark(this);
        }

        /// <summary>
        /// A mirrored part's contours are reversed, so a contour's marking starts at 1 - start and
        /// runs back, over the mirror image of the marked stretch.
        /// </summary>
        internal override void RealizeMirror()
        {
            if (Source == CuttingSource.Contour)
            {
                start = 1.0 - start;
                length = -length;
            }
        }

        /// <summary>
        /// Evaluates the source geometry at start; among attached objects only text and point
        /// entities have a position, and for text the base point is used.
        /// </summary>
        public override Point2d CutStart
        {
            get
            {
                switch (Source)
                {
                    case CuttingSource.Contour: return Part.Geometry[Index].Eval(start);
                    case CuttingSource.OtherObject: return Part.OtherObjects[Index].Eval(start);
                    case CuttingSource.AttachedObject:
                        Entity e = Part.AttachedObjects[Index];
                        {
                            EntityText et = e as EntityText;
                            if (et != null) return et.BasePoint;
                        }
                        {
                            EntityPoint et = e as EntityPoint;
                            if (et != null) return new Point2d(et.Point);
                        }
                        // Any other attached entity type has no marking position and raises an
                        // exception.
                        throw new Exception("Unexpected type of object to cut");
                    default: throw new Exception("Internal error");
                }
            }
        }
        /// <summary>
        /// Same lookup as CutStart but at start + length; for attached objects both ends give the
        /// same point.
        /// </summary>
        public override Point2d CutEnd
        {
            get
            {
                switch (Source)
                {
                    case CuttingSource.Contour: return Part.Geometry[Index].Eval(start + length);
                    case CuttingSource.OtherObject: return Part.OtherObjects[Index].Eval(start + length);
                    case CuttingSource.AttachedObject:
                        Entity e = Part.AttachedObjects[Index];
                        {
                            EntityText et = e as EntityText;
                            if (et != null) return et.BasePoint;
                        }
                        {
                            EntityPoint et = e as EntityPoint;
                            if (et != null) return new Point2d(et.Point);
                        }
                        throw new Exception("Unexpected type of object to cut");
                    default: throw new Exception("Internal error");
                }
            }
        }
        /// <summary>
        /// Cuts the stretch running from start over length out of the contour or other object as a
        /// single polygon; an attached object supplies its own whole region.
        /// </summary>
        public override Region2d ToRegion()
        {
            switch (Source)
            {
                case CuttingSource.Contour:
                    Region2d r = new Region2d();
                    r.AddRaw(Part.Geometry[Index].SubPoly(start, length).ToPoly());
                    return r;
                case CuttingSource.OtherObject:
                    Region2d r2 = new Region2d();
                    r2.AddRaw(Part.OtherObjects[Index].SubPoly(start, length).ToPoly());
                    return r2;
                case CuttingSource.AttachedObject:
                    return Part.AttachedObjects[Index].ToRegion();
                default: throw new Exception("Internal error");
            }
        }
        /// <summary>
        /// Returns the first polygon of ToRegion, which for contour and other-object sources is the
        /// only one.
        /// </summary>
        public Poly2d ToPoly()
        {
            return ToRegion()[0];
        }
        /// <summary>
        /// Rebuilds a polygon within the machine's limits. Segments that end within MinLineLength
        /// of the last kept node are dropped, and each kept arc is then flattened, straightened,
        /// split or kept, checked in that order. Example: nodes at 0, 0.3 and 2 on a line with
        /// MinLineLength 0.5: the step to 0.3 is skipped, and the next arc runs from 0 to 2.
        /// </summary>
        internal static Poly2d DivideMarkingPolyGeometry(Machine2 mac, Poly2d ply)
        {
            Poly2d ply2 = new Poly2d();
            // start tracks the end of the last kept segment, beginning at the polygon's first
            // node.
            Point2d start = ply.Start;
            foreach (Arc2d arc in ply)
            {
                double dist = arc.End.Distance(start);
                if (dist < mac.MinLineLength)
                {
                    continue;
                }
                // A kept arc runs from the last kept node, so the short steps skipped before it
                // are left out of the marking.
                arc.Start = new Point2d(start);
                if (mac.FlattenAllArcs)
                {
                    //ok, we don't do any tricks with short arcs we consider all lines
                    ply2.Add(arc.Flatten(mac.VectorizingAcc));
                }
                else if (arc.Radius > mac.MaxRadius)
                {
                    // Arcs with a radius above MaxRadius are flattened into lines within
                    // VectorizingAcc.
                    ply2.Add(arc.Flatten(mac.VectorizingAcc));
                }
                else if (arc.Start.Distance(arc.End) < mac.MinChordLength)
                {
                    ply2.Add(new Arc2d(arc.Start, arc.End));  //discard tiny.. arcs
                }
                else if (arc.SweepAngle > mac.LargestSegmentAngle * Math.PI / 180)
                {
                    //divide our arc in parts, to make PA2000 happy
                    int pieces = (int)Math.Ceiling(arc.SweepAngle / (mac.LargestSegmentAngle * Math.PI / 180.0));

                    // Example: a sweep of 200 degrees with a 90 degree limit gives pieces = 3, so the
                    // arc is split at 1/3 and 2/3 into three equal parts.
                    if (pieces <= 1)
                        ply2.Add(arc);
                    else
                    {
                        // Split positions are fractions of the arc, pieces - 1 of them evenly spaced
                        // between 0 and 1.
                        double r = 1.0 / pieces;
                        // chance walks r, 2r, and so on up to (pieces - 1) * r; for pieces = 4
                        // that gives 0.25, 0.5 and 0.75.
                        double chance = r;
                        List<double> poss = new List<double>();
                        for (int i = 0; i < pieces - 1; i++)
                        {
                            poss.Add(chance);
                            chance += r;
                        }
                        foreach (Arc2d arc3 in arc.Split(poss))
                            ply2.Add(arc3);
                    }
                }
                else
                {
                    ply2.Add(arc);
                }
                // Only kept arcs move the reference node forward; skipped steps leave it where it
                // was.
                start = arc.End;
            }
            return ply2;
        }

        /// <summary>
        /// Writes a start command, one arc-or-line command per segment and an off command; the
        /// sequence differs for inkjet and for the DORROTRA2LSP output.
        /// </summary>
        internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
        {
            // Markings report no slope.
            maxslope = 0;
            //here we need to follow marking geometry
            double x = Part.ZeroPoint.x;
            double y = Part.ZeroPoint.y;

            Poly2d ply = ToPoly();
            // With DORROTRA2LSP the geometry stays in part coordinates; otherwise it is moved so
            // the part zero point becomes the origin.
            if (!mac.UseDORROTRA2LSP)
                ply.Translate(-x, -y);
            // mtx is applied after the shift, so it acts on coordinates relative to the zero
            // point, or on part coordinates under DORROTRA2LSP.
            ply.Transform(mtx);

            // Empty geometry writes nothing.
            if (ply.NodeCount < 1) return;

            bool isInkJet = Attribute == "Inkjet";
            Poly2d ply2 = DivideMarkingPolyGeometry(mac, ply);
            // One node or fewer after dividing leaves no segment, so no commands are written.
            if (ply2.NodeCount <= 1)
                return;

            ply = ply2;

            // Segments whose chord is shorter than MinChordLength get a zero bulge, so they are
            // written as straight lines.
            for (int i = 0; i < ply.EdgeCount; i++)
            {
                Arc2d segment = ply.Arc(i);
                if (segment.Start.Distance(segment.End) < mac.MinChordLength)
                    segment.Bulge = 0;
            }

            double speed;
            object slp;
            int lasFlags;

            // The speed and the slope argument follow the raw special flag; lasFlags starts at 4,
            // and only non-inkjet special markings change it.
            speed = special ? mat.SpecialMarkingSpeed : mat.MarkingSpeed;

            slp = null;
            lasFlags = 4;
            if (special == true)
            {
                slp = true;
            }
            if (isInkJet)
            {
                // Inkjet markings open with G15 at the first node, carrying the attribute and the
                // total length.
                ProcessForm2.WriteCommand(sw, indent, "G15", true, ply.Start.x, ply.Start.y, mat.Thickness, Attribute, ply.Length, 0.0);
            }
            else
            {
                if (special)
                {
                    //wir lassen die pp (puls on/off, was ja sonst mit den 4 eingeschaltet wird)
                    lasFlags = 128;
                }
                // Both variants write the same start command with the first node, thickness,
                // attribute, length and the first segment's start tangent; DORROTRA2LSP passes a
                // Point3d and vectors, and writes a preceding RGK5 command as well.
                if (mac.UseDORROTRA2LSP)
                {
                    ProcessForm2.WriteCommand(sw, indent, "RGK5_BK_PA2k_TIME_DELAY, REDIS-GAS-FLOW", true, new Point3d(ply.Start.x, ply.Start.y, mat.Thickness), null, 0, new Vector3d(0, 0, 0), false, null);
                    ProcessForm2.WriteCommand(sw, indent, "RGK2_BK_PA2k_PI_ZD_VG", true, new Point3d(ply.Start.x, ply.Start.y, mat.Thickness), Attribute, ply.Length, new Vector3d(0, 0, 0), slp, null, ply.Arc(0).StartTangent, 0.0, false);
                }
                else
                {
                    ProcessForm2.WriteCommand(sw, indent, "RGK2_BK_PA2k_PI_ZD_VG", true, ply.Start.x, ply.Start.y, mat.Thickness, Attribute, ply.Length, 0.0, slp, null, ply.Arc(0).StartTangent, 0.0, false);
                }
            }
            // One command per segment; the turn angle to the following segment uses arcnext, which
            // is null for the last segment.
            for (int i = 0; i < ply.EdgeCount; i++)
            {
                Arc2d arc = ply.Arc(i);
                Arc2d arcnext = null;
                if (i < ply.EdgeCount - 1)
                    arcnext = ply.Arc(i + 1);
                if (mac.UseDORROTRA2LSP)
                {
                    CommandProcess2.WriteArcOrLine(sw, arc, mat.Thickness, 0, 0, indent, speed, speed, lasFlags, PrepCut.TurnAngle(arc, arcnext), Vector3d.NegZAxis, 0, isInkJet, new Vector3d(0, 0, 0));
                }
                else
                {
                    CommandProcess2.WriteArcOrLine(sw, arc, mat.Thickness, 0, 0, indent, speed, speed, lasFlags, PrepCut.TurnAngle(arc, arcnext), Vector3d.NegZAxis, 0, isInkJet, 0.0);
                }
            }
            // The closing command matches the opening one: inkjet gets its own off command, and
            // other markings get the time-delay off command in the form their output mode needs.
            if (isInkJet)
            {
                ProcessForm2.WriteCommand(sw, indent, "RGK3_BK_OFF_VG_PU", new object[] { });
            }
            else
            {
                if (mac.UseDORROTRA2LSP)
                {
                    ProcessForm2.WriteCommand(sw, indent, "RGK4_BK_OFF_VG_TIMEDELAY", true, 0, new Point3d(0, 0, 0));
                }
                else
                {
                    ProcessForm2.WriteCommand(sw, indent, "RGK4_BK_OFF_VG_TIMEDELAY", true, 0, 0, 0, 0);
                }
            }
        }
        /// <summary>
        /// Is_special falls back to false when the node lacks it; the Attribute read here decides
        /// between inkjet and special.
        /// </summary>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            start = rd.ReadReal(where, "Start");
            length = rd.ReadReal(where, "Length");
            Attribute = rd.ReadString(where, "Attribute");
            special = rd.ReadBool(where, "Is_special", false);
        }
        /// <summary>
        /// Writes the same keys that ReadFromXml reads, after the base data.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            wd.WriteReal(where, "Start", start);
            wd.WriteReal(where, "Length", length);
            wd.WriteString(where, "Attribute", Attribute);
            wd.WriteBool(where, "Is_special", special);
        }
    }
}
