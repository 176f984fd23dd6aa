/*
 * Reads an IGES parametric spline (entity 112), a chain of cubic segments between break points,
 * and flattens it into a single 2D polyline. ParametricCoefficient holds one cubic A + B·u + C·u²
 * + D·u³ for one coordinate. SetParameters fills parallel X, Y and Z coefficient lists indexed by
 * segment, and BreakPoints holds one more entry than there are segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    public class ParametricCoefficient
    {
        public double A, B, C, D;
        public ParametricCoefficient(double a, double b, double c, double d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }
    }

    [IGESEntityType(112)]
    public class IE112ParamtericSpline : IGESEntity
    {
        public List<ParametricCoefficient> XC;
        public List<ParametricCoefficient> YC;
        public List<ParametricCoefficient> ZC;

        public List<double> BreakPoints;

        internal override bool SetParameters(Parameters par)
        {
            BreakPoints = new List<double>();
            XC = new List<ParametricCoefficient>();
            YC = new List<ParametricCoefficient>();
            ZC = new List<ParametricCoefficient>();

            // Parameter 4 is the segment count N. N+1 break points follow from parameter 5, then
            // 12 coefficients per segment in the order X, Y, Z, each given as A, B, C, D.
            int numsegments = par.GetInt(4);
            int pc = 5;

            for (int i = 0; i < numsegments + 1; i++)
                BreakPoints.Add(par.GetReal(pc++));

            for (int i = 0; i < numsegments; i++)
            {
                XC.Add(new ParametricCoefficient(par.GetReal(pc++), par.GetReal(pc++), par.GetReal(pc++), par.GetReal(pc++)));
                YC.Add(new ParametricCoefficient(par.GetReal(pc++), par.GetReal(pc++), par.GetReal(pc++), par.GetReal(pc++)));
                ZC.Add(new ParametricCoefficient(par.GetReal(pc++), par.GetReal(pc++), par.GetReal(pc++), par.GetReal(pc++)));
            }
            return true;
        }
        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Poly2d poly = new Poly2d();
            Matrix2d projmat = ProjectionMatrix(trans);

            for (int j = XC.Count, i = 0; i < j; i++)
            {
                double t0 = BreakPoints[i];
                double t1 = BreakPoints[i + 1];
                ParametricCoefficient cx = XC[i];
                ParametricCoefficient cy = YC[i];
                ParametricCoefficient cz = ZC[i];
                // Each segment is evaluated in its local parameter u, running from 0 to t1 - t0,
                // using Horner's form. Only x and y go into the projected point.
                Poly2d seg = Calc.Flatten(0.0, t1 - t0, acc, t =>
                {
                    double x = ((cx.D * t + cx.C) * t + cx.B) * t + cx.A;
                    double y = ((cy.D * t + cy.C) * t + cy.B) * t + cy.A;
                    double z = ((cz.D * t + cz.C) * t + cz.B) * t + cz.A;
                    Point2d pnt = new Point2d(x, y);
                    pnt.Transform(projmat);
                    return pnt;
                });
                // The end point of every segment except the last is removed, because it coincides
                // with the first point of the next segment.
                if (i != j - 1)
                    seg.Pop();
                poly.Points.AddRange(seg.Points);
            }
            Region2d res = new Region2d();
            res.AddRaw(poly);
            return res;
        }
    }
}
