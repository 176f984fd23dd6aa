/*
 * Reads an IGES conic arc (entity 104) and turns it into a flattened 2D polyline. The input is the
 * six coefficients of A·x² + B·xy + C·y² + D·x + E·y + F = 0, a z value, and 2D start and end
 * points. SetParameters stores the raw values. ToRegion chooses a parametrisation from the conic
 * type that Conic2d reports, generates points in the conic's own plane, and maps each one through
 * the 2D matrix that ProjectionMatrix builds from trans.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(104)]
    public class IE104ConicArc : IGESEntity
    {
        private double a, b, c, d, e, f, z;
        private Point2d Start, End;
        internal override bool SetParameters(Parameters par)
        {
            // Parameter positions follow the IGES layout: coefficients A to F in 1–6, z in 7, then
            // start x, y in 8–9 and end x, y in 10–11.
            a = par.GetReal(1);
            b = par.GetReal(2);
            c = par.GetReal(3);
            d = par.GetReal(4);
            e = par.GetReal(5);
            f = par.GetReal(6);
            z = par.GetReal(7);
            Start = new Point2d(par.GetReal(8), par.GetReal(9));
            End = new Point2d(par.GetReal(10), par.GetReal(11));
            return true;
        }

        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Conic2d conic = new Conic2d(a, b, c, d, e, f);
            Matrix2d projmat = ProjectionMatrix(trans);
            Poly2d arc;
            switch (conic.Type)
            {
                case ConicType.Ellipse:
                    {
                        // The ellipse is treated as centred on the origin with its axes on x and
                        // y, so the semi-axes are sqrt(-F/A) and sqrt(-F/C); for example A=1, C=4,
                        // F=-4 gives 2 and 1. If the start and end angles are within 1e-6 of each
                        // other, a full ellipse is built instead of an arc.
                        double staang = new Point2d(0, 0).Angle(Start);
                        double endang = new Point2d(0, 0).Angle(End);
                        Ellipse2d ell;
                        if (Math.Abs(endang - staang) < 1e-6)
                            ell = new Ellipse2d(new Point2d(0, 0), Math.Sqrt(-f / a), Math.Sqrt(-f / c), 0);
                        else
                            ell = new Ellipse2d(new Point2d(0, 0), Math.Sqrt(-f / a), Math.Sqrt(-f / c), 0, staang, endang);
                        ell.Transform(projmat);
                        arc = ell.Flatten(acc);
                        break;
                    }

                case ConicType.Parabola:
                    {
                        double param1, param2;
                        // When A and E are both non-zero, the curve is y = -A/E·x², parametrised
                        // by x between the endpoints' x values. Otherwise it is x = -C/D·y²,
                        // parametrised by y.
                        if (Math.Abs(a) > 1e-6 && Math.Abs(e) > 1e-6)
                        {
                            param1 = Start.x;
                            param2 = End.x;
                        }
                        else
                        {
                            param1 = Start.y;
                            param2 = End.y;
                        }
                        arc = Calc.Flatten(param1, param2, acc, t =>
                        {
                            Point2d pnt;
                            if (Math.Abs(a) > 1e-6 && Math.Abs(e) > 1e-6)
                                pnt = new Point2d(t, -a / e * t * t);
                            else
                                pnt = new Point2d(-c / d * t * t, t);
                            pnt.Transform(projmat);
                            return pnt;
                        });
                        break;
                    }

                case ConicType.Hyperbola:
                    // The hyperbola is x = a·cosh t, y = b·sinh t with a = sqrt(-F/A) and b =
                    // sqrt(F/C). Each endpoint's parameter is asinh(y/b), written as ln(v +
                    // sqrt(v²+1)), so y = 0 gives t = 0.
                    double majoraxis = Math.Sqrt(-f / a);
                    double minoraxis = Math.Sqrt(f / c);

                    double v1 = Start.y / minoraxis;
                    double p1 = Math.Log(v1 + Math.Sqrt(v1 * v1 + 1));
                    double v2 = End.y / minoraxis;
                    double p2 = Math.Log(v2 + Math.Sqrt(v2 * v2 + 1));

                    arc = Calc.Flatten(p1, p2, acc, t =>
                    {
                        Point2d pnt = new Point2d(majoraxis * Math.Cosh(t), minoraxis * Math.Sinh(t));
                        pnt.Transform(projmat);
                        return pnt;
                    });
                    break;

                default:
                    // Any other conic type produces no region.
                    return null;
            }
            Region2d res = new Region2d();
            res.AddRaw(arc);
            return res;
        }
    }
}
