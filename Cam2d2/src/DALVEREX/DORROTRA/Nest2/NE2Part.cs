/*
 * Carries one part to nest: its geometry placed by a sheet matrix, the ordered quantity, rotation
 * and mirror settings, and counters of how many were nested.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.Nest2
{
    using DALVEREX.Genamo;

    public class NE2Part
    {
        public Region2d Original;
        public Region2d Geometry;
        public List<MPR.RigidBody> Body;

        public int Quantity;
        public int Rotation;
        public bool Mirror;
        public double Area;
        public double NestArea;

        public int Priority;

        public int NestedQty;
        public int FillerQty;
        public double AlignAngle;

        public int Index = -1;
        public Matrix2d Matrix = new Matrix2d();

        /// <summary>
        /// Shared by all parts; NE2Group builds new variants with it.
        /// </summary>
        public static double GridSize = 1.0;

        /// <summary>
        /// Copies both regions and moves them with a copy of sheet; a mirroring matrix flips
        /// contour direction, so the polygons are reversed to restore it. AlignAngle is only set
        /// when rot is 0.
        /// </summary>
        public NE2Part(Region2d orig, Region2d r, int idx, int qty, double area, int rot, bool mirr, Matrix2d sheet,
            int priority)
        {
            Priority = priority;
            Original = new Region2d(orig);
            Geometry = new Region2d(r);
            Matrix = new Matrix2d(sheet);
            Original.Transform(Matrix);
            Geometry.Transform(Matrix);

            if (Matrix.IsMirroring())
            {
                Original.ReversePolys();
                Geometry.ReversePolys();
            }

            Index = idx;
            Quantity = qty;
            Area = area;
            Rotation = rot;
            Mirror = mirr;

            if (Rotation == 0)
            {
                AlignAngle = -Calc.AlignMER(Geometry);
            }
        }

        public void Reset()
        {
            NestedQty = 0;
            FillerQty = 0;
        }
    }
}
