/*
 * Reads IGES copious data (entity 106) into a list of 3D points. The form number decides how it is
 * drawn: as isolated points, as separate two-point segments, or as one continuous polyline.
 * SetParameters records whether the form is a point form (3 or below), and ToRegion uses that flag
 * together with Form to choose the rendering.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(106)]
    public class IE106Lines : IGESEntity
    {
        public List<Point3d> Points;
        bool isPoints;

        internal override bool SetParameters(Parameters par)
        {
            Points = new List<Point3d>();

            if (Form <= 3)
                isPoints = true;

            // Forms 2 and 12 store x, y, z triples from parameter 3 on. Forms 1, 11 and 40 store
            // one shared z in parameter 3 and x, y pairs from parameter 4. The point count is
            // parameter 2 in both layouts, and every other form is rejected.
            switch (Form)
            {
                case 2:
                case 12:
                    {
                        int count = par.GetInt(2);
                        for (int j = 0, i = 3; j < count; j++)
                            Points.Add(new Point3d(par.GetReal(i++), par.GetReal(i++), par.GetReal(i++)));
                    }
                    break;
                case 1:
                case 11:
                case 40:
                    {
                        int count = par.GetInt(2);
                        double z = par.GetReal(3);
                        for (int i = 0, j = 4; i < count; i++)
                        {
                            Point3d pnt = new Point3d(par.GetReal(j++), par.GetReal(j++), z);
                            Points.Add(pnt);
                        }
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Region2d res = new Region2d();

            if (isPoints)
            {
                // Each point is transformed, z is dropped, and the point becomes its own one-node
                // polyline.
                foreach (Point3d srcpnt in Points)
                {
                    Point3d trpnt = new Point3d(srcpnt);
                    trpnt.Transform(trans);

                    Poly2d poly = new Poly2d();
                    poly.Add(trpnt.x, trpnt.y);
                    res.AddRaw(poly);
                }
            }
            else if (Form == 40)
            {
                // Pairs are taken from index 1 in steps of two, so five points give segments 1–2
                // and 3–4, each added as a separate polyline.
                for (int i = 1; i < Points.Count - 1; i += 2)
                {
                    Point3d srcpt1 = new Point3d(Points[i]);
                    Point3d srcpt2 = new Point3d(Points[i + 1]);
                    srcpt1.Transform(trans);
                    srcpt2.Transform(trans);
                    Poly2d poly = new Poly2d();
                    poly.Add(srcpt1.X, srcpt1.Y);
                    poly.Add(srcpt2.X, srcpt2.Y);
                    res.Add(poly);
                }
            }
            else
            {
                // The polyline is handed to the region first and filled point by point afterwards.
                Poly2d poly = new Poly2d();
                res.AddRaw(poly);
                foreach (Point3d srcpnt in Points)
                {
                    Point3d trpnt = new Point3d(srcpnt);
                    trpnt.Transform(trans);
                    poly.Add(trpnt.x, trpnt.y);
                }
            }

            return res;
        }
    }
}
