/*
 * Represents a text marking taken from an EntityText in the part's attached objects, found by
 * Index. CutStart, CutEnd and ToRegion use that entity. WriteLispData splits it into single-line
 * texts and writes one text command per line, choosing the inkjet or the normal text command from
 * this class's Attribute field. The attribute and the special-marking flag round-trip through XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class PrepText : PrepBase
    {
        /// <summary>
        /// the actual marking text
        /// </summary>
        public string Attribute;
        /// <summary>
        /// Passed only with the DORROTRA2LSP normal text command; the other text commands do not
        /// carry it.
        /// </summary>
        public bool SpecialMarking;

        /// <summary>
        /// for special markings
        /// </summary>
        /// <param name="part"></param>
        /// <param name="source"></param>
        /// <param name="index"></param>
        /// <param name="attribute"></param>
        /// <param name="specialmarking"></param>
        public PrepText(PartDef part, CuttingSource source, int index, string attribute, bool specialmarking)
            : base(part, source, index)
        {
            // A null attribute is rejected, since WriteLispData compares it and writes it out.
            if (attribute == null)
                throw new Exception("internal error: attribute null");
            Attribute = attribute;
            Name = "Text";
            SpecialMarking = specialmarking;
        }

        public PrepText() { }

        public PrepText(PrepText tocopy)
            : base(tocopy)
        {
            Attribute = tocopy.Attribute;
            SpecialMarking = tocopy.SpecialMarking;
        }

        public override string TypeString
        {
            get { return "Text"; }
        }

        public override PrepBase Copy()
        {
            return new PrepText(this);
        }

        public override Point2d CutStart
        {
            get
            {
                // Both ends are the origin transformed by the text's matrix, so CutStart and
                // CutEnd always coincide.
                Point2d p = new Point2d();
                p.Transform(Entity.Matrix);
                return p;
            }
        }
        public override Point2d CutEnd
        {
            get
            {
                Point2d p = new Point2d();
                p.Transform(Entity.Matrix);
                return p;
            }
        }
        public override Region2d ToRegion()
        {
            return Entity.ToRegion(0.1);
        }
        public EntityText Entity
        {
            get
            {
                // Null when the attached object at Index is not an EntityText.
                return Part.AttachedObjects[Index] as EntityText;
            }
        }

        internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
        {
            maxslope = 0;
            EntityText me = Part.AttachedObjects[Index] as EntityText;
            if (me == null)
                return;

            //insert texts with multiple lines? need to split for this..
            List<Entity> entsList = new List<Entity>();
            // Multi-line text is exploded into one entity per line; if that does not report Done,
            // nothing is written.
            if (me.ExplodeMultiLineText(entsList, new Matrix2d(), false) != ActionBehaviour.Done)
                return;

            foreach (EntityText mee in entsList)
            {
                // TranslXY Geometry: translate about Zero-Point!!
                // instead to the reference Point

                Point2d p = new Point2d(mee.Extents.Center);
                // Each line is placed at the center of its extents, relative to the zero point;
                // DORROTRA2LSP discards this and uses the absolute center instead.
                p.x -= Part.ZeroPoint.x;
                p.y -= Part.ZeroPoint.y;
                if (mac.UseDORROTRA2LSP)
                {
                    p = new Point2d(mee.Extents.Center);
                }
                p.Transform(mtx);

                // The text direction is transformed as a vector, so mtx changes the written angle
                // along with the position.
                Vector2d v2 = DALVEREX.Genamo.Vector2d.CreateFromAngle(mee.Angle);
                v2.Transform(mtx);
                // Compares this class's Attribute field, not a value taken from the exploded
                // entity.
                bool isInkJet = Attribute == "Inkjet";
                if (mac.UseDORROTRA2LSP)
                {
                    if (isInkJet)
                        ProcessForm2.WriteCommand(sw, indent, "RGK8_BK_TEXT_INK_JET", true, new Point3d(p.x, p.y, mat.Thickness), mee.Text, v2.Angle, mee.DX, mee.Height, mee.FontName, 0);
                    else
                        ProcessForm2.WriteCommand(sw, indent, "RGK9_BK_TEXT", true, new Point3d(p.x, p.y, mat.Thickness), mee.Text, v2.Angle, mee.DX, mee.Height, Attribute, mee.FontName, 0, SpecialMarking);
                }
                else
                {
                    ProcessForm2.WriteCommand(sw, indent, isInkJet ? "RGK8_BK_TEXT_INK_JET" : "RGK9_BK_TEXT", true, mee.Text, p.x, p.y, mat.Thickness, v2.Angle, mee.DX, mee.Height, Attribute, mee.FontName, 0);
                }

            }
        }

        /// <summary>
        /// SpecialMarking is stored under the key Start and defaults to false; WriteToXml uses the
        /// same key.
        /// </summary>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            Attribute = rd.ReadString(where, "Attribute");
            SpecialMarking = rd.ReadBool(where, "Start", false);
        }
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            wd.WriteString(where, "Attribute", Attribute);
            wd.WriteBool(where, "Start", SpecialMarking);
        }
    }
}
