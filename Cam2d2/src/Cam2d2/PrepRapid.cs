/*
 * Represents a rapid move through the nodes held in Points. CutStart and CutEnd are its first and
 * last nodes. WriteLispData writes one positioning command per node and checks the next operation
 * in procSet to decide whether tilted piercing applies. The nodes round-trip through XML together
 * with their bulges, as numbered child elements.
 */
using System;
using System.IO;
using System.Xml;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class PrepRapid : PrepBase
    {
        /// <summary>
        /// Nodes of the move; each node's bulge is kept for XML but ignored when writing commands,
        /// which use x and y only.
        /// </summary>
        public Poly2d Points;

        public PrepRapid(PartDef part)
            : base(part, CuttingSource.None, -1)
        {
            Points = new Poly2d();
        }

        public PrepRapid() { }

        public PrepRapid(PrepRapid tocopy)
            : base(tocopy)
        {
            Points = new Poly2d(tocopy.Points);
        }
        internal override void ApplyMirrorY()
        {
            Matrix2d m = Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(1, 0));
            Points.Transform(m);
        }

        public override string TypeString
        {
            get { return "Rapid move"; }
        }

        public override Point2d CutStart
        {
            get
            {
                // An empty move has no start or end and returns null.
                if (Points.NodeCount <= 0)
                    return null;
                else
                    return new Point2d(Points.Start);
            }
        }
        public override Point2d CutEnd
        {
            get
            {
                if (Points.NodeCount <= 0)
                    return null;
                else
                    return new Point2d(Points.End);
            }
        }
        public override Region2d ToRegion()
        {
            Region2d reg = new Region2d();
            reg.Add(Points);
            return reg;
        }

        internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
        {
            bool tiltedpierce = false;
            // When the operation after this one in CurrentOperations is a PrepCut4, its
            // TiltedPiercing flag is passed with each DORROTRA2LSP command.
            int posprev = procSet.CurrentOperations.IndexOf(this);
            if (posprev + 1 < procSet.CurrentOperations.Count && procSet.CurrentOperations[posprev + 1] is PrepCut4)
            {
                tiltedpierce = (procSet.CurrentOperations[posprev + 1] as PrepCut4).TiltedPiercing;
            }
            maxslope = 0;

            foreach (PolyPoint2d pntt in Points.Points)
            {
                // The zero point is taken off here even for DORROTRA2LSP, unlike the marking, point
                // and text operations.
                Point2d pntpos = new Point2d(pntt.x - Part.ZeroPoint.x, pntt.y - Part.ZeroPoint.y);
                pntpos.Transform(mtx);

                // DORROTRA2LSP takes a Point3d and passes 1 together with the tilted-piercing
                // flag; the other form passes 0 and false.
                if (mac.UseDORROTRA2LSP)
                {
                    object nullobj;
                    nullobj = new Vector3d(0, 0, 0);
                    ProcessForm2.WriteCommand(sw, indent, "RGK5_BK_PA2k_TIME_DELAY, REDIS-GAS-FLOW", true, new Point3d(pntpos.X, pntpos.Y, mat.Thickness), null, 1, nullobj, tiltedpierce, null);
                }
                else
                {
                    ProcessForm2.WriteCommand(sw, indent, "RGK5_BK_PA2k_TIME_DELAY, REDIS-GAS-FLOW", true, pntpos.X, pntpos.Y, mat.Thickness, null, 0, false);
                }
            }
        }
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            // Points is reset before reading, so nodes from an earlier read are not kept.
            Points = new Poly2d();
            base.ReadFromXml(rd, where);
            // Node i sits in a child element named Count plus i, such as Count0 and Count1; a
            // missing Bulge reads as 0.
            int count = rd.ReadInteger(where, "Count");
            for (int i = 0; i < count; i++)
            {
                XmlNode node = where["Count" + i.ToString()];
                double x = rd.ReadReal(node, "X");
                double y = rd.ReadReal(node, "Y");
                double bulge = rd.ReadReal(node, "Bulge", 0.0);
                Points.Add(x, y, bulge);
            }
        }
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            int count = Points.NodeCount;
            base.WriteToXml(wd, ref where);
            wd.WriteInteger(where, "Count", count);
            for (int i = 0; i < count; i++)
            {
                XmlNode n = wd.Document.CreateElement("Count" + i.ToString());
                wd.WriteReal(n, "X", Points[i].x);
                wd.WriteReal(n, "Y", Points[i].y);
                // Zero bulges are left out, which matches the 0.0 default used when reading.
                if (Points[i].Bulge != 0.0)
                    wd.WriteReal(n, "Bulge", Points[i].Bulge);
                where.AppendChild(n);
            }
        }
        public override PrepBase Copy()
        {
            return new PrepRapid(this);
        }
    }
}
