/*
 * Command that draws a picked axis cut to the extent of the model's triangles. Every triangle
 * vertex is measured along the axis, and a heavy red line is drawn between the lowest and the
 * highest of those positions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    class CommandDefineTube
    {
        [Command("DefineTubeOLD")]
        public static void DefineTube()
        {
            Line selAxis = BevAPI.GetAxis(LTF.SelectAxis);

            // The plane passes through the axis start with the axis direction as its normal, so a
            // point's signed distance to the plane is its position along the axis.
            Plane3d plane = new Plane3d(new Point3d(selAxis.StartPoint.X, selAxis.StartPoint.Y, selAxis.StartPoint.Z), new Vector3d(selAxis.Direction.X, selAxis.Direction.Y, selAxis.Direction.Z));
            List<Triangle3d> tris = BevAPI.GetTriangles();

            double tmin = double.MaxValue, tmax = double.MinValue;

            foreach (Triangle3d tri in tris)
            {
                double pp1 = plane.ClosestPoint(tri.p1).Distance(tri.p1);
                double pp2 = plane.ClosestPoint(tri.p2).Distance(tri.p2);
                double pp3 = plane.ClosestPoint(tri.p3).Distance(tri.p3);

                // The distances are unsigned; points on the Left side are negated to give them
                // their sign.
                if (plane.Side(tri.p1) == Side.Left)
                    pp1 = -pp1;

                if (plane.Side(tri.p2) == Side.Left)
                    pp2 = -pp2;

                if (plane.Side(tri.p3) == Side.Left)
                    pp3 = -pp3;

                double pmin = Math.Min(pp1,Math.Min(pp2,pp3));
                double pmax = Math.Max(pp1, Math.Max(pp2,pp3));

                if (pmin < tmin)
                    tmin = pmin;

                if (pmax > tmax)
                    tmax = pmax;
            }

            Vector3d nor = new Vector3d(plane.Normal);
            nor.Normalize();

            // Moving from the plane origin along the unit normal by the two extreme distances
            // gives the ends of the axis.
            Point3d pt1 = plane.Origo + nor * tmin;
            Point3d pt2 = plane.Origo + nor * tmax;

            Line axis = new Line(pt1.x, pt1.y, pt1.z, pt2.x, pt2.y, pt2.z);
            axis.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
            axis.LineWeight = 4;
            BevAPI.Viewport.Add(axis,Color.Red,false);
        }


    }
}
