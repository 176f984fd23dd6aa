/*
 * Holds three point series, TAC, VOC and LAG, for one thickness and cut parameter, and derives
 * cached geometry from them: a line fitted through the origin to LAG, and a polyline over each
 * series. Update rebuilds that cache and must run after the lists change, because the query
 * methods read only the cache and return fallback values until it exists. The constructors copy a
 * data set, rescale one to a new thickness, or blend two data sets by thickness and resample them
 * onto evenly spaced x values.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Security.Claims;

using gn = DALVEREX.Genamo.Point2d;


namespace Cam2d2
{
    [Serializable()]
    public class TVLData
    {
        #region Members

        /// <summary>
        /// Cached geometry rebuilt by Update from the point lists; it is null until then, or when a
        /// list has too few points.
        /// </summary>
        Line2d LALine;
        Poly2d LAGPoly;
        Poly2d TACPoly;
        Poly2d VOCPoly;
        /// <summary>
        /// Shared by all instances and filled by the rescaling constructor on the first call that
        /// needs it.
        /// </summary>
        static Bev5xV2.DoubleMap dm;


        public List<Point2d> TAC { get; set; }
        public List<Point2d> VOC { get; set; }
        public List<Point2d> LAG { get; set; }


        public double Thickness { get; set; }
        public string CutPar { get; set; }

        /// <summary>
        /// Set to 1 only by the blending constructor; it stays 0 otherwise.
        /// </summary>
        public int type;
        #endregion

        #region Constructors
        public TVLData()
        {
            Thickness = 0.0;
            TAC = new List<Point2d>();
            LAG = new List<Point2d>();
            VOC = new List<Point2d>();
        }

        /// <summary>
        /// Deep copy: each point and each cached line or polyline is rebuilt with its copy
        /// constructor, so changes to the copy do not reach t; type is not copied.
        /// </summary>
        public TVLData(TVLData t)
        {

            Thickness = t.Thickness;
            CutPar = t.CutPar;

            TAC = new List<Point2d>();
            LAG = new List<Point2d>();
            VOC = new List<Point2d>();

            foreach (Point2d p in t.TAC)
            {
                TAC.Add(new Point2d(p));
            }

            foreach (Point2d p in t.VOC)
            {
                VOC.Add(new Point2d(p));
            }

            foreach (Point2d p in t.LAG)
            {
                LAG.Add(new Point2d(p));
            }

            if (t.LALine != null)
            {
                LALine = new Line2d(t.LALine);
            }
            if (t.TACPoly != null)
            {
                TACPoly = new Poly2d(t.TACPoly);
            }
            if (t.VOCPoly != null)
            {
                VOCPoly = new Poly2d(t.VOCPoly);
            }
            if (t.LAGPoly != null)
            {
                LAGPoly = new Poly2d(t.LAGPoly);
            }
        }

        public TVLData(string cutpar, double thickness)

        {

            Thickness = thickness;
            CutPar = cutpar;

            TAC = new List<Point2d>();
            LAG = new List<Point2d>();
            VOC = new List<Point2d>();
        }

        /// <summary>
        /// Rescales t by the ratio thickness / t.Thickness; for example 10 to 5 gives 0.5, halving
        /// every TAC y, while VOC is copied unchanged.
        /// </summary>
        public TVLData(TVLData t, double thickness)
        {
            double par = thickness / t.Thickness;
            Thickness = thickness;
            CutPar = t.CutPar;

            TAC = new List<Point2d>();
            LAG = new List<Point2d>();
            VOC = new List<Point2d>();

            //add tac
            foreach (Point2d p in t.TAC)
            {
                TAC.Add(new Point2d(p.x, p.y * par));
            }

            //add voc
            foreach (Point2d p in t.VOC)
            {
                VOC.Add(new Point2d(p));
            }


            //add lag

            

            if (par<1)
            {
                //non linear scaling

                double angle = t.LALine.Angle;


                // The table is built once and kept for later calls.
                if (dm==null)
                {
                    dm = new Bev5xV2.DoubleMap();
                    dm.Add(0, 0);
                    dm.Add(0.2, 0.1);
                    dm.Add(0.4, 0.3);
                    dm.Add(0.6, 0.7);
                    dm.Add(0.8, 0.88);
                    dm.Add(1.0, 1.0);
                }

                // Below a ratio of 1, LAG is not scaled directly: the ratio is remapped through
                // dm, t's fitted line angle is multiplied by it, and each LAG point is moved onto
                // a line from the origin at that angle, so t.LALine must exist.
                par=dm.Get(par);

                angle *= par;


                Point2d start = new Point2d();

                Point2d end=start.Polar(angle,1.0);

                Line2d line=new Line2d(start,end);

                foreach (Point2d p in t.LAG)
                {
                    LAG.Add(new Point2d(p.x, line.GetY(p.x)));
                }

            }
            else
            {

                // At or above a ratio of 1, every LAG y is scaled linearly, like TAC.
                foreach (Point2d p in t.LAG)
                {
                    LAG.Add(new Point2d(p.x, p.y * par));
                }

            }

            // Rebuilds the cached line and polylines from the new lists.
            Update();

        }

        /// <summary>
        /// Blends t1 and t2 for a thickness between theirs; both inputs are updated first, so their
        /// caches are rebuilt as a side effect.
        /// </summary>
        public TVLData(TVLData t1, TVLData t2, double thickness)

        {


            type = 1;

            t1.Update();
            t2.Update();

            Thickness = thickness;

       
            //find percentage between thickness of 1 and 2

            double par = 0;

            // With equal thicknesses the blend factor stays 0 and t1's shape is used.
            if (t1.Thickness != t2.Thickness)
            {

                par = Calc.Map(thickness, t1.Thickness, t2.Thickness, 0, 1);

            }

            // Each polyline needs at least two points in both inputs, since Update leaves it null
            // otherwise.
            TACPoly = InterpolatePolys(t1.TACPoly, t2.TACPoly, par);
            VOCPoly = InterpolatePolys(t1.VOCPoly, t2.VOCPoly, par);
            LAGPoly = InterpolatePolys(t1.LAGPoly, t2.LAGPoly, par);


            TAC = new List<Point2d>();
            LAG = new List<Point2d>();
            VOC = new List<Point2d>();



            // The resample count is the larger TAC count of the two inputs, spread evenly from the
            // blended TAC polyline's start x to its end x; for example, 5 points give fractions 0,
            // 0.25, 0.5, 0.75 and 1.
            int cnt = Math.Max(t1.TAC.Count, t2.TAC.Count);

            double left = TACPoly.Start.X;
            double right = TACPoly.End.X;


            for (int i = 0; i < cnt; i++)
            {

                par = (double)i / (cnt - 1);

                double x = Calc.Map(par, 0, 1, left, right);

                // All three series share the x values taken from the TAC polyline.
                TAC.Add(new Point2d(x, TACPoly.GetY(x)));
                VOC.Add(new Point2d(x, VOCPoly.GetY(x)));
                LAG.Add(new Point2d(x, LAGPoly.GetY(x)));
            }

            // The blended polylines are dropped so Update rebuilds every cache from the resampled
            // lists.
            TACPoly = null;
            VOCPoly = null;
            LAGPoly = null;

            LALine = null;

            Update();

        }

        #endregion



        #region Methods

        /// <summary>
        /// Divides the fitted line's end y by its end x times the thickness squared times 1e-7,
        /// fitting the line first if it is missing.
        /// </summary>
        double Hardness()
        {
            if (LALine == null)
                Update();


            double tan = LALine.End.Y;
            double feed = LALine.End.X;

            double Hernce = tan / (0.0000001 * Thickness * Thickness * feed);

            return Hernce;

        }

        /// <summary>
        /// Each getter hands out a copy, or null, so callers cannot change the cached geometry.
        /// </summary>
        public Line2d GetLALine()
        {
            return LALine == null ? null : new Line2d(LALine);
        }
        public Poly2d GetTACPoly()
        { return TACPoly == null ? null : new Poly2d(TACPoly); }
        public Poly2d GetVOCPoly()
        { return VOCPoly == null ? null : new Poly2d(VOCPoly); }
        public Poly2d GetLAGPoly()
        { return LAGPoly == null ? null : new Poly2d(LAGPoly); }

        /// <summary>
        /// These read the fitted LAG line and return 0 when none is cached.
        /// </summary>
        public double GetLag(double feed) => LALine == null ? 0.0 : LALine.GetY(feed);

        public double GetFeedForLAG(double lag) => LALine == null ? 0.0 : LALine.GetX(lag);

        /// <summary>
        /// Returns -1 rather than 0 when there is no TAC polyline.
        /// </summary>
        public double GetFeedForTAC(double tac) => TACPoly == null ? -1.0 : TACPoly.GetX(tac);

        /// <summary>
        /// GetTac and GetVoc use the clamped lookup GetY below.
        /// </summary>
        public double GetTac(double feed) => TACPoly == null ? 0.0 : GetY(TACPoly, feed);

        public double GetVoc(double feed) => VOCPoly == null ? 0.0 : GetY(VOCPoly, feed);

        /// <summary>
        /// Chooses a cubic Bezier from the polyline's start to its end whose two inner control
        /// points are equal, by trying grid candidates inside a four-sided region built from the
        /// chord's extents and midpoint, and keeping the one with the smallest mean squared
        /// distance to the polyline's points; it returns null if no candidate lies inside.
        /// </summary>
        private Bezier2d FitBezier(List<Point2d> pts)
        {
            Poly2d p = new Poly2d(pts);

            Line2d l = new Line2d(p.Start, p.End);

            Extents2d ex = l.Extents;

            Poly2d oEx = new Poly2d();
            oEx.Add(ex.TopLeft);
            oEx.Add(ex.BottomLeft);
            oEx.Add(new Point2d(l.MidPoint.x, ex.Bottom));
            oEx.Add(l.MidPoint);
            oEx.Closed = true;


            ex = oEx.Extents;



            Bezier2d b = new Bezier2d(p.Start, p.Start, p.End, p.End);

            Bezier2d bb = null;
            double mindist = double.MaxValue;


            for (int i = 0; i < 30; i++)
            {
                for (int j = 0; j < 30; j++)
                {
                    Point2d r = new Point2d();
                    r.x = Calc.Map(i / 9.0, 0, 1, ex.Left, ex.Right);
                    r.y = Calc.Map(j / 9.0, 0, 1, ex.Bottom, ex.Top);

                    if (oEx.Contains(r))
                    {
                        b.P1 = r;
                        b.P2 = r;
                        double sumdist = 0.0;

                        foreach (PolyPoint2d pp in p.Points)
                        {
                            var d = b.Distance(pp);
                            sumdist += d * d;
                        }

                        sumdist /= p.Points.Count;

                        if (sumdist < mindist)
                        {
                            mindist = sumdist;
                            bb = new Bezier2d(b);
                        }
                    }

                }
            }

            return bb;

        }

        /// <summary>
        /// Fits LALine through the origin to the LAG points over the range 0 to the last LAG x;
        /// each polyline needs at least two points, otherwise it stays null.
        /// </summary>
        internal void Update()
        {

            LALine = null;
            if (LAG.Count > 0)
            {

                LALine = Line2d.FindLinearLeastSquaresFitOrigo(LAG, 0, LAG[LAG.Count - 1].X);


            }
            LAGPoly = null;
            if (LAG.Count > 1)
            {
                LAGPoly = new Poly2d(LAG);
            }
            TACPoly = null;
            if (TAC.Count > 1)
            {
                TACPoly = new Poly2d(TAC);
            }
            VOCPoly = null;
            if (VOC.Count > 1)
            {
                VOCPoly = new Poly2d(VOC);
            }



        }

        /// <summary>
        /// Clamps x outside the polyline's x range to its end values; inside, it finds the first
        /// node whose x is at least x and evaluates the segment ending there. For example, with
        /// nodes at x 0, 5 and 10, x = 7 uses segment 1, from 5 to 10.
        /// </summary>
        private double GetY(Poly2d pl, double x)
        {
            if (x <= pl.Start.x)
            {
                return pl.Start.y;
            }
            if (x >= pl.End.x)
            {
                return pl.End.y;
            }

            for (int i = 1; i < pl.NodeCount; i++)
            {
                if (x <= pl[i].x)
                {
                    Arc2d ar = pl.Arc(i - 1);

                    return ar.GetY(x);
                }
            }


            return pl.End.y;

        }

        /// <summary>
        /// The breakpoints are the cumulative length fractions of both polylines' segments plus 0
        /// and 1, sorted and passed to Calc.Unique with 0.1. Both polylines are evaluated at each
        /// value, and the result point lies par of the way along the line between the two points.
        /// </summary>
        Poly2d InterpolatePolys(Poly2d p1, Poly2d p2, double par)
        {
            //1st

            List<double> pars = new List<double>();

            pars.Add(0.0);
            pars.Add(1.0);

            double len1 = p1.Length;
            double len2 = p2.Length;
            double len = 0.0;
            Poly2d retP;

            foreach (Arc2d a in p1)
            {
                len += a.Length;
                pars.Add(len / len1);
            }
            len = 0.0;
            foreach (Arc2d a in p2)
            {
                len += a.Length;
                pars.Add(len / len2);
            }

            pars.Sort();

            Calc.Unique(pars, 0.1);

            retP = new Poly2d();

            foreach (double d in pars)
            {
                Point2d pp1 = p1.Eval(d);
                Point2d pp2 = p2.Eval(d);

                Line2d ln = new Line2d(pp1, pp2);

                retP.Add(ln.Eval(par));

            }

            return retP;

        }

        #endregion


    }
}
