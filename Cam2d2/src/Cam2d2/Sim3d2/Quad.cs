/*
 * Keeps four corner points of a quadrilateral as new Point3d objects and derives a unit normal
 * from the first three corners only; p4 plays no part in the normal.
 */
using System;
using DALVEREX.Genamo;

namespace Cam2d2.Sim3d2
{
    public class Quad
    {
        public Point3d p1, p2, p3, p4;

        public Quad(Point3d p1, Point3d p2, Point3d p3, Point3d p4)
        {
            this.p1 = new Point3d(p1);
            this.p2 = new Point3d(p2);
            this.p3 = new Point3d(p3);
            this.p4 = new Point3d(p4);
        }

        /// <summary>
        /// Unit normal of the plane through p1, p2 and p3.
        /// </summary>
        public Vector3d Normal
        {
            get
            {
                Vector3d v21 = p2 - p1;
                Vector3d v31 = p3 - p1;
                // The cross product order sets the side: p1 (0,0,0), p2 (1,0,0), p3 (0,1,0) give
                // (1,0,0)×(0,1,0) = (0,0,1).
                Vector3d normal = v21.Cross(v31);
                normal.Normalize();
                return normal;
            }
        }
    }
}
