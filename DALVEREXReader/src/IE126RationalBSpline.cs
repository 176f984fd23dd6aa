/*
 * Reads an IGES rational B-spline curve (entity 126) and flattens it into a 2D polyline. ToRegion
 * temporarily swaps in transformed control points so that Eval, which reads ctrlpts, returns
 * transformed points. Flatten walks each knot span inside the parameter range and refines it by
 * recursive midpoint subdivision. Eval forms the weighted rational sum of the basis values that
 * SubEval computes with the Cox–de Boor recursion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(126)]
    public class IE126RationalBSpline : IGESEntity
    {
        int upperindex;
        int degree;
        bool planar;
        bool closed;
        bool polynomial;
        bool periodic;
        List<double> knots, weights;
        List<Point3d> ctrlpts;
        double startparam, endparam;
        internal override bool SetParameters(Parameters par)
        {
            knots = new List<double>();
            weights = new List<double>();
            ctrlpts = new List<Point3d>();

            upperindex = par.GetInt(1);
            degree = par.GetInt(2);
            planar = par.GetInt(3) != 0;
            closed = par.GetInt(4) != 0;
            polynomial = par.GetInt(5) != 0;
            periodic = par.GetInt(6) != 0;
            // With upper index K and degree M this is K+M+1, and the inclusive loop reads K+M+2
            // knots. For example K=3, M=2 reads 7 knots, then 4 weights and 4 control points.
            int numknots = 1 + upperindex - degree + 2 * degree + 1 - 1;
            int pc = 7;
            for (int i = 0; i <= numknots; i++)
                knots.Add(par.GetReal(pc++));
            for (int i = 0; i <= upperindex; i++)
                weights.Add(par.GetReal(pc++));
            for (int i = 0; i <= upperindex; i++)
                ctrlpts.Add(new Point3d(par.GetReal(pc++), par.GetReal(pc++), par.GetReal(pc++)));
            startparam = par.GetReal(pc++);
            endparam = par.GetReal(pc++);
            return true;
        }

        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            List<Point3d> origpnts =ctrlpts;
            Region2d region = null;

            // Any exception during transformation or flattening makes the result null. The
            // original control points are restored after the try in every case.
            try
            {
                ctrlpts = new List<Point3d>();
                foreach(Point3d pnt in origpnts)
                {
                      Point3d resp=new Point3d(pnt);
                      resp.Transform(trans);
                      ctrlpts.Add(resp);
                }

                LinkList<Point3d> plist = Flatten(acc);
                

                Poly2d poly = new Poly2d();
                foreach(Point3d pnt in plist)
                    poly.Add(pnt.x,pnt.y);

                region = new Region2d();
                region.AddRaw(poly);
            }
            catch(Exception)
            {
                region=null;
            }

            ctrlpts=origpnts;

            return region;

        }
        

        private void Flatten(double par1, double par2, double acc, LinkList<Point3d> res, LinkListNode<Point3d> pos, int depth)
        {
            // Recursion stops after depth 4, so one call adds at most 1+2+4+8+16 = 31 points. A
            // half is split further only while its midpoint lies more than acc from the midpoint
            // of its chord.
            if (depth > 4)
                return;
            double tc = (par1 + par2) / 2.0;
            Point3d pntstart = Eval(par1);
            Point3d pntend = Eval(par2);
            Point3d pntmid = Eval(tc);
            double d = new Line3d(pntstart, pntend).MidPoint.Distance(pntmid);
            
			if (d <= acc)
				return;
			// pos is the node holding the point at par2, and the midpoint is inserted there. The
			// left half then recurses with the midpoint's node as its bounding node, and the right
			// half keeps pos.
			LinkListNode<Point3d> npos = res.Insert(pos, pntmid);
            Flatten(par1, tc, acc, res, npos, depth + 1);
            Flatten(tc, par2, acc, res, pos, depth + 1);
        }

        public LinkList<Point3d> Flatten(double acc)
        {
            // Spans run from knot index degree up to knots.Count - degree - 2. Each span is
            // clipped to [startparam, endparam] and skipped when nothing is left; for K=3, M=2
            // these are spans 2 and 3.
            int iind = degree;
            int uind = knots.Count - degree - 1;
            LinkList<Point3d> res = new LinkList<Point3d>();
            res.AddLast(Eval(startparam));
            for (int t = iind; t < uind; t++)
            {
                double t0 = Math.Max(knots[t], startparam);
                double t1 = Math.Min(knots[t + 1], endparam);
                if (t1 <= t0)
                    continue;
                double tc = (t1 + t0) * 0.5;
                // Each span adds its midpoint and its end point, and both halves are then refined
                // in place. The span's start point is either the previous span's end or the
                // initial Eval(startparam).
                LinkListNode<Point3d> posptr = res.AddLast(Eval(tc));
                {
                    Flatten(t0, tc, acc, res, posptr, 0);
                    posptr =res.AddLast(Eval(t1));
                    Flatten(tc, t1, acc, res, posptr, 0);
                }
            }
            return res;           
        }

        Point3d Eval(double t)
        {
            Point3d sump = new Point3d();
            double sumw = 0;
            for (int j = ctrlpts.Count, i = 0; i < j; i++)
            {
                double b = SubEval(i, degree, t);
                double m = weights[i];
                Point3d p = ctrlpts[i] * (b * m);
                sump += p;
                sumw += b * m;
            }
            return sump * (1.0 / sumw);
        }

        double SubEval(int i, int k, double t)
        {
            int m = Math.Max(k, 0);
            double[] bik = new double[m + 1];
            // Degree-zero basis values are 1 when t lies in the closed span [knots[i+j],
            // knots[i+j+1]] and 0 otherwise.
            for (int j = 0; j <= m; j++)
            {
                if (knots[i + j] <= t && t <= knots[i + j + 1])
                    bik[j] = 1.0;
                else
                    bik[j] = 0.0;
            }
            // Each pass raises the degree by one in place by combining neighbouring values, and a
            // term whose denominator is within 0.0001 of zero counts as 0. Example: degree 1,
            // knots 0, 1, 2, i = 0, t = 0.5 gives 0.5·1/1 + 1.5·0/1 = 0.5.
            for (int d = 1; d <= k; d++)
            {
                for (int j = 0; j <= k - d; j++)
                {
                    int s = i + j;
                    double p1 = (t - knots[s]) * bik[j];
                    double d1 = knots[s + d] - knots[s];
                    // Prevent division by zero
                    double tempPart1 = (d1 > .0001 || d1 < -.0001) ? p1 / d1 : 0;

                    double p2 = (knots[s + d + 1] - t) * bik[j + 1];
                    double d2 = knots[s + d + 1] - knots[s + 1];
                    // Prevent division by zero
                    double tempPart2 = (d2 > .0001 || d2 < -.0001) ? p2 / d2 : 0;

                    bik[j] = tempPart1 + tempPart2;
                }
            }
            return bik[0];
        }
    }
}
