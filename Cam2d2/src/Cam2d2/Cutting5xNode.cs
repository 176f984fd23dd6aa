/*
 * Holds one point of a five-axis cutting path: a position, a tool cut direction, an offset and an
 * index. It converts devDept geometry input into the local Point3d and Vector3d types, and
 * Transform moves both the point and the direction in place.
 */
using DALVEREX.Genamo;
using System;

namespace Cam2d2
{
    namespace Bev5xV2 
    {

        public class Cutting5xNode
        {
            public Point3d pt;
            public Vector3d CutVector;
            public double offset = 0;
            /// <summary>
            /// Starts at -1, and neither constructor sets it; ToString prints it last.
            /// </summary>
            public int OriginalIndex = -1;

            public Cutting5xNode(devDept.Geometry.Point3D pos, devDept.Geometry.Vector3D toolDir)
            {
                pt = new Point3d(pos.X, pos.Y, pos.Z);
                CutVector = new Vector3d(toolDir.X, toolDir.Y, toolDir.Z);
            }

            public Cutting5xNode(Point3d p, Vector3d cv, double offset = 0) 
            {
                pt = new Point3d(p);
                CutVector = new Vector3d(cv);
                this.offset = offset;
            }

            /// <summary>
            /// Copies into devDept types, transforms them, then writes the components back into the
            /// existing pt and CutVector objects rather than replacing them.
            /// </summary>
            internal void Transform(devDept.Geometry.Transformation t, double acc)
            {
                devDept.Geometry.Point3D p = new devDept.Geometry.Point3D(pt.x, pt.y, pt.z);

                p.TransformBy(t);

                pt.x = p.X;
                pt.y = p.Y;
                pt.z = p.Z;

                devDept.Geometry.Vector3D v = new devDept.Geometry.Vector3D(CutVector.x, CutVector.y, CutVector.z);


                v.TransformBy(t);


                CutVector.x = v.X;
                CutVector.y = v.Y;
                CutVector.z = v.Z;
            }

            public override string ToString()
            {
                // The angle from the Z axis is converted from radians to degrees, so a cut vector
                // along X prints 90.
                return pt.ToString() + " * " + (CutVector.Angle(Vector3d.ZAxis) * 180 / Math.PI).ToString() + " * " + OriginalIndex.ToString();
            }
        }
    }
   
}
