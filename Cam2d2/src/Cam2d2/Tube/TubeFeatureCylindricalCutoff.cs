/*
 * Models a tube cutoff whose cut path follows a cylinder placed by tilt, angle, Offset and
 * position. GetGeometries makes one segment per body quad and splits them for bridges. It then
 * maps each segment end point through the inverse placement matrix and replaces its z with the
 * distance along a ray to the cylinder, or to the z = 0 plane if the ray misses. Finally it adds
 * leads. Diameter and Offset go to and from XML around the base data, defaulting to 100 and 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.IO;


using Genamo = DALVEREX.Genamo;

namespace Cam2d2.Tube
{
    /// <summary>
    /// A tube feature that cuts from a cylinder.  
    /// </summary>
    public class TubeFeatureCylindricalCutoff : TubeFeatureCutoff
    {
        /// <summary>
        /// How close in the Y direction the tool should approach.  
        /// </summary>
        public double Offset;
        /// <summary>
        /// The cylinder diameter.  
        /// </summary>
        public double Diameter = 100;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TubeFeatureCylindricalCutoff()
            : base()
        {
        }

        /// <summary>
        /// Construct using all parameters.  
        /// </summary>
        public TubeFeatureCylindricalCutoff(double pos, double angle, double tilt, bool atend, double leadinLength, int bridgeCount, double bridgeLength, double diameter, double offset, double chamferDepth, double chamferAngle)
            : base(pos, angle, tilt, atend, leadinLength, bridgeCount, bridgeLength, chamferDepth, chamferAngle)
        {
            this.Diameter = diameter;
            this.Offset = offset;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public TubeFeatureCylindricalCutoff(TubeFeatureCylindricalCutoff tocopy)
            : base(tocopy)
        {
            // Only the two cylinder fields are copied here; everything else comes from the base
            // copy constructor.
            this.Diameter = tocopy.Diameter;
            this.Offset = tocopy.Offset;
        }

        /// <summary>
        /// Hit test
        /// </summary>
        double HitTube(Genamo.Point3d rayOrg, Genamo.Matrix3d rayTrans)
        {
            Genamo.Vector3d rayDir = new Genamo.Vector3d(0, 0, 1);
            // The point is copied first, so transforming it leaves the caller's segment point
            // unchanged until the result is assigned back.
            rayOrg = new Genamo.Point3d(rayOrg);
            rayOrg.Transform(rayTrans);
            rayDir.Transform(rayTrans);

            double t;
            // A miss falls back to where the ray crosses the z = 0 plane of the transformed frame.
            if(!IntersectRayCylinder(rayOrg, rayDir, Diameter*0.5, out t))
                t = -rayOrg.z / rayDir.z;

            return t;
        }

        /// <summary>
        /// Find all the geometries that this feature will hit
        /// </summary>
        public override List<List<FeatureGeometry>> GetGeometries(EntityTube bodyent,
            Tube3d bodygeom, out bool closed, GeometryFlags flags, double offset)
        {
            double heightoffset = 0;

            if (flags.HasFlag(GeometryFlags.ToolOffset))
            {
                // With ToolOffset set, an end cutoff is lowered and any other cutoff is raised.
                // For example, offset 2 gives heightoffset -2 when AtEnd is true and +2 otherwise.
                if (AtEnd)
                    heightoffset = -offset;
                else
                    heightoffset = offset;
            }

            List<FeatureGeometry> allgeom = new List<FeatureGeometry>();

            // Each quad becomes one segment from its point 0 to its point 1, tagged with the
            // quad's index.
            for (int i = 0; i < bodygeom.BodyQuads.Count; i++)
            {
                FeatureGeometry q = new FeatureGeometry(new Genamo.Point3d(bodygeom.BodyQuads[i].Point(0)),
                    new Genamo.Point3d(bodygeom.BodyQuads[i].Point(1)), bodygeom.BodyQuads[i], i);
                allgeom.Add(q);
            }

            List<List<FeatureGeometry>> res = SplitForBridges(allgeom, flags);

            Genamo.Matrix3d mat = Genamo.Matrix3d.Rotate(Genamo.Point3d.Origo, Genamo.Vector3d.XAxis, Tilt) *
                Genamo.Matrix3d.Rotate(Genamo.Point3d.Origo, Genamo.Vector3d.ZAxis, Angle) *
                Genamo.Matrix3d.Translate(Offset, 0, Pos) *
                Genamo.Matrix3d.Rotate(Genamo.Point3d.Origo, Genamo.Vector3d.ZAxis, Math.PI / 2);
 
            // The inverse is applied to every segment point, so the cylinder test runs in the
            // frame the placement matrix describes.
            mat = mat.Inverse;


            foreach (List<FeatureGeometry> fg in res)
            {
                foreach (FeatureGeometry qq in fg)
                {
                     // Both ends of every segment, in every bridge-split group, get their z
                     // replaced in place before leads are inserted.
                     qq.Start.z = HitTube(qq.Start, mat) + heightoffset;
                     qq.End.z = HitTube(qq.End, mat) + heightoffset;
                }
            }

            // This feature never reports a closed path.
            closed = false;

            res = this.InsertLeadsIfAny(res, flags);
            return res;

        }

        /// <summary>
        /// Edit in dialog
        /// </summary>
        public override bool EditParams(EntityTube tube)
        {
            using (CylindricalCutoffForm f = new CylindricalCutoffForm(this))
            {
                // Returns true only when the dialog closes with OK.
                if (f.ShowDialog() == DialogResult.OK)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Copy the thing
        /// </summary>
        public override TubeFeature Copy()
        {
            return new TubeFeatureCylindricalCutoff(this);
        }

        internal override void WriteLispData(TextWriter sw, int indent, Machine2 machine,
            Material2 material, EntityTube bodyent, Tube3d bodygeom)
        {
            // Only the base data is written; Diameter and Offset are not emitted here.
            base.WriteLispData(sw, indent, machine, material, bodyent, bodygeom);

        }

        /// <summary>
        /// Is there a hit
        /// </summary>
        bool IntersectRayCylinder(Genamo.Point3d rayOrg, Genamo.Vector3d rayDir, double cylRad, out double t)
        {
            //http://www.gamedev.net/reference/articles/article1844.asp

            double ox = rayOrg.x;
            double oz = rayOrg.z;

            double dx = rayDir.x;
            double dz = rayDir.z;

            // These are the coefficients of |o + t·d|² = r², using only x and z, so the cylinder's
            // axis is the frame's Y axis. For example, o = (0,0,-100), d = (0,0,1) and r = 50 give
            // A = 1, B = -200, C = 7500, so t is 50 or 150.
            double A = (dx * dx) + (dz * dz);
            double B = 2 * ((oz * dz) + (ox * dx));
            double C = (oz * oz) + (ox * ox) - (cylRad * cylRad);

            List<double> solver = new List<double>();
            int nsols = Genamo.Calc.SolveQuadric(A,B,C,solver, 1e-06);
            
            if(nsols == 0)
            {
                t = 0;
                return false;
            }
            else if(nsols == 1)
            {
                // A single root counts as a hit only when it lies ahead of the origin.
                t = solver[0];
                return (t >= 0);
            }
            else
            {
                // With two roots, an end cutoff takes the nearer one and any other takes the
                // farther one. In the example above that is 50 versus 150. Neither root is checked
                // for sign here.
                if (this.AtEnd)
                    t = Math.Min(solver[0], solver[1]);
                else
                    t = Math.Max(solver[0], solver[1]);

                return true;
            }
        }

        public override Vector3d GetDir(Point3d pos, EntityTube tube)
        {
            // The direction is radial in the XY plane; pos.z is dropped.
            Vector3d dir = new Vector3d(pos.x, pos.y, 0);
            dir.Normalize();
            return dir;
        }

        public override void CalcDirVectors(EntityTube tube, List<Genamo.Line3d> target,
            List<FeatureGeometry> fgeom, double veclen)
        {
            Vector3d dir;

            // One vector is added at each segment start, and one more at the final segment's end.
            // That gives Count + 1 lines.
            foreach (FeatureGeometry g in fgeom)
            {
                dir = GetDir(g.Start, tube);
                dir.Length = veclen;
                target.Add(new Line3d(g.Start, g.Start + dir));
            }

            // fgeom must hold at least one segment, or this index is out of range.
            FeatureGeometry lastef = fgeom[fgeom.Count - 1];
            dir = GetDir(lastef.End, tube);
            dir.Length = veclen;

            target.Add(new Line3d(lastef.End, lastef.End + dir));
        }


        /// <summary>
        /// Write data.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            // The cylinder fields are written before the base data, and read back in the same
            // order.
            wd.WriteReal(where, ad.ajm.zis(), Diameter);
            wd.WriteReal(where, ad.ajm.xrb(), Offset);

            base.WriteToXml(wd, ref where);
        }

        /// <summary>
        /// Load data
        /// </summary>
        public override void ReadFromXML(DIGReaderData rd, XmlNode where)
        {
            // The read defaults are the same as the field initial values, 100 and 0.
            Diameter = rd.ReadReal(where, ad.ajm.zis(), 100);
            Offset = rd.ReadReal(where, ad.ajm.xrb(), 0);
            base.ReadFromXML(rd, where);
        }


    }
}
