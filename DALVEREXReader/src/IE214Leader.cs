/*
 * Reads an IGES leader (entity 214), a polyline whose first point carries an arrowhead. ToRegion
 * renders the transformed polyline plus an arrowhead whose shape is chosen by the form number. The
 * arrowhead sizes are taken straight from the parameters and placed around the first transformed
 * point.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(214)]
    public class IE214Leader : IGESEntity
    {
        double ArrowHeight;
        double ArrowWidth;
        List<Point3d> points;

        internal override bool SetParameters(Parameters par)
        {
            // Parameter 1 is the segment count, so there is one more point than segments. All
            // points share the z from parameter 4, and the x, y pairs start at parameter 5.
            int numpnts = par.GetInt(1) + 1;
            ArrowHeight = par.GetReal(2);
            ArrowWidth = par.GetReal(3);
            double z = par.GetReal(4);
            points = new List<Point3d>();
            for (int i = 0; i < numpnts; i++)
            {
                double x = par.GetReal(5 + 2 * i);
                double y = par.GetReal(6 + 2 * i);
                points.Add(new Point3d(x, y, z));
            }
            return true;
        }

        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Region2d res = new Region2d();
            Poly2d poly=new Poly2d();

            foreach (Point3d pnt in points)
            {
                Point3d ppnt=new Point3d(pnt);
                ppnt.Transform(trans);
                poly.Add(ppnt.x,ppnt.y);
            }
            res.AddRaw(poly);

            IE214ArrowHead arrowshape=(IE214ArrowHead)Form;
            Poly2d arrowpoly=null;
            double x=poly.Start.X;
            double y=poly.Start.Y;
            switch(arrowshape)
            { 
                case IE214ArrowHead.Circle:
                case IE214ArrowHead.FilledCircle:
                    {
                        // Circles use ArrowHeight as the radius and are flattened with a tolerance
                        // of one hundredth of it.
                        Circle2d circle = new Circle2d(x, y, ArrowHeight);
                        arrowpoly = circle.ToPoly().Flatten(ArrowHeight/100, FlattenMode.Extended);
                    }
                    break;
                case IE214ArrowHead.Rectangle:
                case IE214ArrowHead.FilledRectangle:
                    {
                        // Rectangles are ArrowWidth by ArrowHeight, centred on the first point.
                        Extents2d extents = new Extents2d(x - ArrowWidth / 2, y - ArrowHeight / 2,x + ArrowWidth / 2, y + ArrowHeight / 2);
                        arrowpoly = extents.ToPoly();
                    }
                    break;
                case IE214ArrowHead.Wedge:
                case IE214ArrowHead.Triangle:
                case IE214ArrowHead.FilledTriangle:
                case IE214ArrowHead.OpenTriangle:
                    {
                        // The base centre lies ArrowHeight along the first segment's start
                        // tangent, and the base corners sit half the width to either side. The
                        // triangle runs corner, first point, corner, and is closed except for open
                        // triangles and wedges.
                        double ang = poly.Arc(0).StartTangent;
                        Point2d tip = poly.Start.Polar(ang, ArrowHeight);
                        Point2d pp1 = tip.Polar(ang - Math.PI / 2, ArrowWidth * 0.5);
                        Point2d pp2 = tip.Polar(ang + Math.PI / 2, ArrowWidth * 0.5);
                        arrowpoly = new Poly2d(new Point2d[] { pp2, new Point2d(x, y), pp1 });
                        if (arrowshape != IE214ArrowHead.OpenTriangle && arrowshape != IE214ArrowHead.Wedge)
                            arrowpoly.Closed = true;
                    }
                    break;
                default:
                    break;
            }
            
            // Form numbers without a shape, and shapes with fewer than two nodes, add no
            // arrowhead.
            if (arrowpoly != null && arrowpoly.NodeCount >= 2)
                res.AddRaw(arrowpoly);

            return res;
        }
    }
}
