/*
 * Holds one head-adjust position: a point, a cut direction, an arc, a previous direction, and
 * public numeric and flag fields. Through IPosition3d it exposes the point's coordinates.
 */
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2 {
    using DALVEREX.Genamo;
    using devDept.Eyeshot.Entities;



    public class HeadAdjustPos : IPosition3d {
        public DALVEREX.Genamo.Point3d Position;
        public DALVEREX.Genamo.Vector3d CutDir;
        public DALVEREX.Genamo.Arc3d Arc;
        public DALVEREX.Genamo.Vector3d PrevDir;
        public double Major;
        public double Minor;
        public bool ForceRewind;
        public bool Active;
        public double Standoff;
        public bool MainPos;
        public double TmpStandoff;
        public HeadAdjustPos() { }
        /// <summary>
        /// Wraps each input in a new Point3d or Vector3d. The arc is built from prevpt, arcpos and
        /// pt, in that order.
        /// </summary>
        public HeadAdjustPos(Point3d pt, Vector3d v, Point3d arcpos, Point3d prevpt, Vector3d nv) {
            Position = new Point3d(pt);
            CutDir = new Vector3d(v);
            Arc = new Arc3d(prevpt, arcpos, pt);
            PrevDir = new Vector3d(nv);
        }
        /// <summary>
        /// X, Y and Z read straight from Position, so they follow any later change to that field.
        /// </summary>
        public double X { get { return Position.x; } }
        public double Y { get { return Position.y; } }
        public double Z { get { return Position.z; } }
    }
}
