/*
 * Models one more copy of a master four-axis cut placed elsewhere by a 3D matrix. Most geometry is
 * taken from the master and moved by `Matrix`. The copy keeps only its own rapid polyline and its
 * rapid start and end positions. For Lisp output it briefly writes its own rapid values into the
 * master, and sometimes a tube rotation angle. It then calls the master's writer with the combined
 * matrix and puts the master's old values back. `PrepCut4Lead` holds lead-in and lead-out data
 * that can be moved by a matrix.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DALVEREX.DORROTRA;

using DALVEREX.Genamo;

namespace Cam2d2
{
    public class PrepCut4Slave : PrepBase
    {
        #region member variables
        /// <summary>
        /// Places this copy relative to the master. It is combined with the outer matrix when
        /// output is written.
        /// </summary>
        private Matrix3d mMatrix;
        private PrepCut4 mMaster;

        /// <summary>
        /// Kept in this copy's own coordinates. `WriteLispData` maps it back through the inverse of
        /// `Matrix` before handing it to the master.
        /// </summary>
        public DALVEREX.Genamo.Poly3d Rapid;
        /// <summary>
        /// Stays at -1 until set or read from XML. The value is pushed into the master only while
        /// `WriteLispData` runs.
        /// </summary>
        public double RapidPos = -1;
        public double EndRapidPos = -1;
        #endregion

        #region Constructors
        public PrepCut4Slave(Matrix3d m, PrepCut4 master)
        {
            // Takes a new matrix built from `m`, so `m` itself is not stored as the field.
            Matrix = new Matrix3d(m);
            Master = master;
        }
        public PrepCut4Slave()
        {
        }
        #endregion

        #region property definitions
        public override string TypeString
        {
            get
            {
                return Translator.GetString(Strings._4CutSlave);
            }
        }
        public Matrix3d Matrix
        {
            get
            {
                return mMatrix;
            }
            set
            {
                mMatrix = value;
            }
        }
        public PrepCut4 Master
        {
            get
            {
                return mMaster;
            }
            set
            {
                mMaster = value;
            }
        }

        #endregion

        #region implemented methods

        /// <summary>
        /// Mirrors only the rapid polyline. `Matrix` and the master are left as they are.
        /// </summary>
        internal override void ApplyMirrorY()
        {
            Matrix3d mirrorMtx = Matrix3d.Mirror(Point3d.Origo, Vector3d.YAxis);
            if (Rapid != null)
            {
                Rapid.Transform(mirrorMtx);
            }
        }

        public override Point2d CutStart
        {
            get
            {
                // Lifts the master's 2D start to z = 0, moves it by `Matrix`, then drops z again.
                Point3d pt = new Point3d(Master.CutStart.x, Master.CutStart.y, 0);
                pt.Transform(Matrix);
                return new Point2d(pt.x, pt.y);
            }
        }

        public Point3d TubePos
        {
            get
            {
                Point3d pt = Master.TubePos;
                pt.Transform(Matrix);
                return pt;
            }
        }
        public override Point2d PrepStart
        {
            get
            {
                // When a rapid exists, preparation starts at its first point rather than at the
                // cut start.
                if (Rapid != null)
                {
                    return new Point2d(Rapid.Start.x, Rapid.Start.y);
                }
                return CutStart;
            }
        }
        public override Point2d CutEnd
        {
            get
            {
                Point3d pt = new Point3d(Master.CutEnd.x, Master.CutEnd.y, 0);
                pt.Transform(Matrix);
                return new Point2d(pt.x, pt.y);
            }
        }
        public override Region2d ToRegion()
        {
            // The master builds the region, which is then moved into place by the 2D part of
            // `Matrix`. The rapid is added afterwards without moving it, since it is already in
            // this copy's coordinates.
            Region2d region = Master.ToRegion(false);
            Matrix2d mtx = Matrix.AsMatrix2d();
            region.Transform(mtx);
            if (Rapid != null)
            {
                region.AddRaw(Rapid.ToPoly2d());
            }

            return region;
        }


        /// <summary>
        /// Projects the master's cut path into this copy's place on the XY plane. It returns an
        /// empty poly for tube cuts, when the calculation gives null, or as soon as any cut
        /// direction leans more than 70 degrees from Z.
        /// </summary>
        internal Poly2d GetTablePoly()
        {
            if (Master.TubeAxis != null)
            {
                return new Poly2d();
            }
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            Plane3d plane = new Plane3d();
            Poly2d poly = new Poly2d();

            
            // The master calculates with a tool radius of half the machine's tool diameter. The
            // resulting groups of points are then joined into one list.
            var pp = Master.Calculate(false, false, false, false, mac.ToolDiameter * 0.5, true, true);
            if (pp == null)
            {
                return new Poly2d();
            }
            List<PrepCut3d.Point3DVec> points = new List<PrepCut3d.Point3DVec>();

             foreach (var ppp in pp)
            {
                points.AddRange(ppp);
            }
                    
            Point3d pt;
            Vector3d vec;
            double flacc = mac.VectorizingAcc;
            if (Master.FlattenAcc > 0)
            {
                flacc = Master.FlattenAcc;
            }              
            // Caps the flattening tolerance at 0.01 and then adds 0.0001. For example, a tolerance
            // of 0.05 becomes 0.0101, and 0.004 becomes 0.0041.
            flacc = Math.Min(flacc, 0.01);
            flacc = flacc + 0.0001;
            points = PrepCut3d.Point3DVec.Flatten(points, flacc, false);
            for (int i = 0; i < points.Count; i++)
            {
                points[i].Transform(Matrix);
                pt = points[i].Position;
                vec = new Vector3d(points[i].CutDir);
                if (vec.Angle(Vector3d.ZAxis) > (70 * Math.PI / 180))
                {
                    return new Poly2d();
                }
                // Reverses the cut direction before `VecDistToPlane` is called with a default
                // plane. The point plus that vector is then added to the poly as its XY
                // coordinates.
                vec = -vec;
                Master.VecDistToPlane(pt, vec, plane);
                Point3d closest = pt + vec;
                poly.Add(new Point2d(closest.x, closest.y));
            }
            return poly;
        }

       

        public Region2d ViewRegion(out Region2d rapids, List<Circle2d> circlepiercings, List<Point2d> speedups)
        {
            // The master fills `rapids`, the piercing circles and the speed-up points. Each is
            // then moved by the 2D part of `Matrix`.
            Region2d region = Master.ViewRegion(out rapids, circlepiercings, speedups);
            Matrix2d mtx = Matrix.AsMatrix2d();
            region.Transform(mtx);
            if (rapids != null)
            {
                rapids.Transform(mtx);
            }
            foreach (var cir in circlepiercings)
            {
                cir.Transform(mtx);
            }
            foreach (var pt in speedups)
            {
                pt.Transform(mtx);
            }
            return region;
        }
       
        public bool HasCutting
        {
            get
            {
                return Master.HasCutting;
            }
        }

        
        internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
        {
            // This copy's index in the current operations list, which is passed on to the master's
            // writer.
            int idx = procSet.CurrentOperations.IndexOf(this);
            Matrix3d myMtx = new Matrix3d(mtx);
            Poly3d trans = null;
            // The combined transform: this copy's placement multiplied by the incoming matrix.
            myMtx = Matrix * myMtx;
            if (Rapid != null)
            {
                trans = new Poly3d(Rapid);
                trans.Transform(Matrix.Inverse);
            }

            // Saves the master's rotation and rapid values so they can be restored once its writer
            // returns.
            double sixrot = Master.SixAxisRot;
            double rapidPos = Master.RapidPos;
            double rapidEnd = Master.EndRapidPos;
            // For a tube without six-axis output, the angle is found around the tube axis. It is
            // the angle between the radial vectors running from the axis to the master's and this
            // copy's tube positions. It is shifted into [0, 2π), so -π/2 becomes 3π/2.
            if (Master.TubeAxis != null && !Master.SixAxis)
            {
                Point3d pt2 = Master.TubeAxis.ClosestPoint(Master.TubePos);
                Point3d pt1 = Master.TubeAxis.ClosestPoint(TubePos);
                Vector3d v1 = new Vector3d(pt2, Master.TubePos);
                Vector3d v2 = new Vector3d(pt1, TubePos);
                Vector3d xaxis = new Vector3d(Master.TubeAxis.Start, Master.TubeAxis.End);
                v1.Normalize();
                v2.Normalize();
                double ang = -v1.DiffrentialAngle(v2, xaxis);
                if (ang < 0)
                {
                    ang += 2 * Math.PI;
                }
                Master.SixAxisRot = ang;
                Master.RapidPos = RapidPos;
            }
            Master.RapidPos = RapidPos;
            Master.EndRapidPos = EndRapidPos;
            Master.WriteLispData(sw, indent, mac, mat, out maxslope, procSet, myMtx, trans, idx);
            // Puts back the master's saved values so it writes itself unchanged afterwards.
            Master.SixAxisRot = sixrot;
            Master.RapidPos = rapidPos;
            Master.EndRapidPos = rapidEnd;
        }

        /// <summary>
        /// A single static value shared by all instances. It is written as is by `WriteToXml` and
        /// overwritten by each `ReadFromXml`.
        /// </summary>
        static internal int XmlMasterIndex = -1;
        
        public override PrepBase Copy()
        {
            // Passes on only `Matrix` and `Master`. `Rapid`, `RapidPos` and `EndRapidPos` keep
            // their defaults in the copy.
            return new PrepCut4Slave(Matrix, Master);
        }

        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            wd.WriteInteger(where, Strings.Master, XmlMasterIndex);
            wd.WriteMatrix3d(where, Strings.Matrix, Matrix);
            wd.WriteReal(where, Strings.RapidPos, RapidPos);
            wd.WriteReal(where, Strings.EndRapidPos, EndRapidPos);
            PrepCut3d.WriteRapidPoly(Rapid, wd, where);
        }

        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            // Stores only the saved master index. `Master` itself is not set here.
            XmlMasterIndex = rd.ReadInteger(where, Strings.Master, -1);
            Matrix = rd.ReadMatrix3d(where, Strings.Matrix);
            // A missing value reads as 0 here, while `EndRapidPos` falls back to -1.
            RapidPos = rd.ReadReal(where, Strings.RapidPos, 0);
            EndRapidPos = rd.ReadReal(where, Strings.EndRapidPos, -1);
            Rapid = PrepCut3d.ReadRapidPoly(rd, where);
        }
        #endregion
    }

    /// <summary>
    /// Holds the lead-in and lead-out points and plane vectors, the following rapid and the
    /// piercing options for one cut.
    /// </summary>
    internal class PrepCut4Lead
    {
        public Vector3d LeadinPlane;
        public Vector3d LeadoutPlane;
        public PrepCut3d.Point3DVec Leadin;
        public PrepCut3d.Point3DVec Leadout;
        public Point3d NextRapidPos;
        public double NextRapidZ;
        public bool HasNextRapid;
        public Poly3d Rapid;
        public PiercingType Piercing;
        public bool TiltedPiercing = false;
        public bool MicroJoint = false;

        public void Transform(Matrix3d m)
        {
            Material2 mat;
            Machine2 mac;
            // The machine settings are read only to decide whether `NextRapidPos` is moved.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            LeadinPlane.Transform(m);
            LeadoutPlane.Transform(m);
            // The lead vectors and points are always transformed, while `Rapid` is transformed
            // only when it is present.
            Leadin.Transform(m);
            Leadout.Transform(m);
            if (Rapid != null)
            {
                Rapid.Transform(m);
            }
            // NextRapidPos moves only when the machine uses DORROTRA2LSP; in other cases it stays
            // where it is.
            if (NextRapidPos != null && mac.UseDORROTRA2LSP)
            {
                NextRapidPos.Transform(m);
            }
        }
    }
}
