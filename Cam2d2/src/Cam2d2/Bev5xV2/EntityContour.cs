/*
 * EntityContour wraps an Eyeshot CompositeCurve and adds interactive selection of part of it,
 * re-parameterisation and arc fitting. SubContour is the entry point: it gets a start point, and
 * optionally an end point, from BevAPI.GetPointOnCurve against this curve and turns them into
 * curve parameters. For an open curve it cuts the piece between the two parameters. For a closed
 * curve SelectDirection rotates the loop to the start parameter and lets the mouse choose which
 * side to keep. ArcFit and ArcFit2 rebuild the geometry as lines and arcs through ArcFit3d,
 * ToPoly2d flattens lines and arcs into a Genamo polyline, and RapidBlock is a Block named by a
 * fresh GUID.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Eyeshot.Entities.Services;

using Genamo = DALVEREX.Genamo;

#endregion

namespace Cam2d2.Bev5xV2
{
    // Entity Section
    public class EntityContour : CompositeCurve
    {
        /// <summary>
        /// True when the contour is at most 1e-6 long; Draw then also renders the start point as a
        /// point. It is public and set only by the constructor, so later geometry edits do not
        /// recompute it.
        /// </summary>
        public bool ispoint;

        public EntityContour(CompositeCurve c)
            : base(c)
        {
            this.ispoint = (Length() <= 1e-6);
        }

        public override object Clone()
        {
            // Going through the copy constructor makes the clone an EntityContour and recomputes
            // ispoint from the copied geometry.
            EntityContour cc = new EntityContour(this);
            return cc;
        }

        /// <summary>
        /// get sub contour
        /// </summary>
        /// <param name="forward"></param>
        /// <param name="seltwopoints">select 2 points</param>
        /// <param name="seldir">select direction</param>
        /// <returns></returns>
        public EntityContour SubContour(out bool forward, bool seltwopoints = true, bool seldir = true)
        {
            // forward stays true unless SelectDirection reports that the user picked the reverse
            // side; the method returns null when SelectDirection cannot split the loop.
            forward = true;
            EventOption od;
            int ind;
            this.Visible = true;
            double pm, pm1;
            pm = pm1 = 0.0;

            CompositeCurve selca;
            Point3D pp = BevAPI.GetPointOnCurve(DALVEREX.DORROTRA.LTF.SpecifyStartPoint, null, null, out od, out ind, null, new ICurve[] { this });
            ClosestPointTo(pp, out pm);

            // 只選擇第一點
            BevAPI.CloseCurve(this);
            Point3D stp = new Point3D(pp.X, pp.Y, pp.Z);
            // With seltwopoints false the end parameter equals the start. A closed curve then
            // yields the whole loop starting at the pick, and an open curve yields the piece
            // between two equal parameters.
            pm1 = pm;
            if (seltwopoints)
            {
                if (IsClosed)
                {
                    EventOption eo = new EventOption(ad.ajm.efr(), DALVEREX.DORROTRA.LTF.Close, new ShortKey(Keys.Enter));
                    // A non-null od means the extra Enter option was taken instead of a point. The
                    // end parameter is then set equal to the start, which SelectDirection treats
                    // as the full loop.
                    stp = BevAPI.GetPointOnCurve(DALVEREX.DORROTRA.LTF.SpecifyEndPoint, null, null, out od, out ind, BevAPI.ConvertToList(new EventOption[] { eo }), new ICurve[] { this });

                    // close path function
                    if (od != null)
                        pm1 = pm;
                    else
                        ClosestPointTo(stp, out pm1);
                }
                else
                {
                    stp = BevAPI.GetPointOnCurve(DALVEREX.DORROTRA.LTF.SpecifyEndPoint, null, null, out od, out ind, null, new ICurve[] { this });
                    ClosestPointTo(stp, out pm1);
                }
            }

            selca = null;
            if (IsClosed)
            {
                selca = SelectDirection(pm, pm1, out forward, seldir);

            }
            else
            {
                ICurve ica;
                // SubCurve fails when the end pick lies before the start along the curve. The
                // piece is then taken from end to start and reversed, so the result still runs
                // from the first pick to the second.
                if (!SubCurve(pm, pm1, out ica))
                {
                    SubCurve(pm1, pm, out ica);
                    if (ica == null && pm == pm1)
                    {
                        // When both picks share one parameter and no piece comes back, a
                        // zero-length line at that point stands in, and the resulting contour gets
                        // ispoint set.
                        Point3D pnty = PointAt(pm);
                        ica = new Line(pnty, pnty);
                    }
                    // Reversal is applied to a clone, so the curve returned by SubCurve is left as
                    // it was.
                    ica = (ICurve)(ica as Entity).Clone();
                    ica.Reverse();
                }

                selca = (BevAPI.CreateCompositeCurve(new ICurve[] { ica }));
            }

            if (selca == null)
                return null;

            return new EntityContour(selca);
        }

        /// <summary>
        /// Picks the longest segment, keeping the first one on ties because the comparison is
        /// strict; for lengths 3, 5, 5 index 1 wins. Its mid-domain point is then projected back
        /// onto the whole contour to get a contour parameter.
        /// </summary>
        internal double ParamAtMidOfLongestEdge()
        {
            ICurve[] ii = GetIndividualCurves();
            int ind = 0;
            double len = ii[0].Length();
            for (int i = 1; i < ii.Length; ++i)
            {
                double l = ii[i].Length();
                if (l > len)
                {
                    len = l;
                    ind = i;
                }
            }

            ICurve iie = ii[ind];
            Point3D mid = iie.PointAt(iie.Domain.Mid);
            double t;
            Project(mid, out t);
            return t;
        }

        internal EntityContour SetStart(double t)
        {
            CompositeCurve con = (CompositeCurve)Clone();
            // split region 
            ICurve icB, icC;
            // Joining the part after t with the part before it makes a closed contour start at t;
            // if the split fails, an unchanged copy is returned.
            if (con.SplitAt(t, out icB, out icC))
            {
                icC = BevAPI.CreateCompositeCurve(new ICurve[] { icC, icB });
            }
            else
            {
                icC = (CompositeCurve)con.Clone();
            }

            return new EntityContour((CompositeCurve)icC);
        }

        /// <summary>
        /// Returns the loop piece from the t1 pick to the t2 pick, either along the curve or
        /// against it. When t1 equals t2 it returns the whole loop starting at t1.
        /// </summary>
        private CompositeCurve SelectDirection(double t1, double t2, out bool forward, bool seldir = true)
        {

            forward = true;
            CompositeCurve con = (CompositeCurve)Clone();
            //split region 
            ICurve icB, icC;
            CompositeCurve cTeo;
            // cTeo is the loop rotated so its domain starts at t1; its parameters no longer match
            // those of con.
            if (con.SplitAt(t1, out icB, out icC))
            {
                cTeo = BevAPI.CreateCompositeCurve(new ICurve[] { icC, icB });
            }
            else
            {
                cTeo = (CompositeCurve)con.Clone();
            }

            ICurve icj0, icj1;
            if (t1 == t2)
            {
                // With a single pick the rotated loop is cut at its domain middle, so that fwd and
                // bck can later be rejoined into the full loop in either direction.
                cTeo.SplitAt(cTeo.Domain.Mid, out icj0, out icj1);
            }
            else
            {
                double tt;
                // The end point is evaluated on the unrotated curve and then located again on
                // cTeo, because t2 is a parameter of the original domain.
                Point3D spt = con.PointAt(t2);
                cTeo.ClosestPointTo(spt, out tt);
                cTeo.SubCurve(cTeo.Domain.Left, tt, out icj0);
                cTeo.SubCurve(tt, cTeo.Domain.Right, out icj1);
            }

            // A failed split or subcurve leaves one piece null, and the caller then gets null.
            if (icj0 == null || icj1 == null)
                return null;

            // Create return curve
            CompositeCurve fwd = BevAPI.CreateCompositeCurve(new ICurve[] { icj0 });
            CompositeCurve bck = BevAPI.CreateCompositeCurve(new ICurve[] { icj1 });

            // Create return
            if (!seldir)
            {
                // Without direction selection, two picks return the forward piece. A single pick
                // returns both halves in curve order, which is the whole loop from t1.
                if (t1 != t2)
                    return fwd;
                fwd = BevAPI.CreateCompositeCurve(new ICurve[] { fwd, bck });
                return fwd;
            }
            // After reversal bck also starts at the t1 pick and reaches the t2 pick going the
            // other way round.
            bck.Reverse();

            // Select
            bool reverse = false;
            // While the point prompt is active, the callback compares the mouse distance to each
            // candidate and draws the nearer one thick and red. reverse keeps the last choice, and
            // an equal distance picks bck.
            BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyDirection, null, delegate (Point2D mp, Point3D fp)
            {
                double d1 = BevAPI.DistToCurve(fwd, BevAPI.Viewport.currentMousePos);
                double d2 = BevAPI.DistToCurve(bck, BevAPI.Viewport.currentMousePos);
                BevAPI.Viewport.RenderContext.SetColorWireframe(Color.Red);
                BevAPI.Viewport.RenderContext.EnableThickLines();
                BevAPI.Viewport.RenderContext.SetLineSize(4.0f);
                if (d1 < d2)
                {
                    reverse = false;
                    BevAPI.Viewport.Draw(fwd);
                }
                else
                {
                    reverse = true;
                    BevAPI.Viewport.Draw(bck);
                }
            },
                    GetPointAccept.None,
                    false,
                    ad.ajm.dkb());

            if (reverse)
            {
                // For a single pick bck is only the second half reversed; appending the reversed
                // first half completes the loop in the opposite direction.
                if (t1 == t2)
                {
                    fwd.Reverse();
                    bck = BevAPI.CreateCompositeCurve(new ICurve[] { bck, fwd });
                }
                forward = false;
                return bck;
            }
            else
            {
                if (t1 == t2)
                {
                    // Restores bck to curve order so that fwd followed by bck covers the full loop
                    // forward.
                    bck.Reverse();
                    fwd = BevAPI.CreateCompositeCurve(new ICurve[] { fwd, bck });
                }
                return fwd;
            }
        }

        protected override void Draw(DrawParams data)
        {
            if (ispoint)
            {
                // The point is drawn in addition to, not instead of, the base curve drawing.
                List<Point3D> lp = new List<Point3D>();
                lp.Add(StartPoint);
                data.RenderContext.DrawPoints(lp.ToArray());
            }
            base.Draw(data);
        }

        public override string ToString()
        {
            // The text is LTF.Curve plus the result of ad.ajm.dvy() plus either LTF.Closed or
            // LTF.Open.
            if (IsClosed)
                return DALVEREX.DORROTRA.LTF.Curve + ad.ajm.dvy() + DALVEREX.DORROTRA.LTF.Closed;
            return DALVEREX.DORROTRA.LTF.Curve + ad.ajm.dvy() + DALVEREX.DORROTRA.LTF.Open;
        }

        internal EntityContour ArcFit2(double acc)
        {
            Genamo.Poly3d Poly = new Genamo.Poly3d();
            // Regenerates this contour's own tessellation at a tenth of the fit tolerance and
            // feeds all its vertices to ArcFit3d. The whole contour, including existing lines and
            // arcs, is refitted as one polyline.
            Regen(acc * 0.1);
            foreach (Point3D p1 in Vertices)
            {
                Poly.Add(p1.X, p1.Y, p1.Z);
            }
            List<Genamo.Arc3d> ArcList = ArcFit3d.Execute(Poly, acc);
            List<ICurve> EntCL = new List<ICurve>();
            foreach (Genamo.Arc3d ia in ArcList)
            {
                Point3D sp = new Point3D(ia.StartPoint.x, ia.StartPoint.y, ia.StartPoint.z);
                Point3D ep = new Point3D(ia.EndPoint.x, ia.EndPoint.y, ia.EndPoint.z);
                // Pieces flagged Linear become lines; the others become three-point arcs through
                // their start, mid and end points.
                if (ia.Linear)
                {
                    EntCL.Add(new Line(sp, ep));
                }
                else
                {
                    Point3D mp = new Point3D(ia.MidPoint.x, ia.MidPoint.y, ia.MidPoint.z);
                    Arc a = new Arc(sp, mp, ep);
                    if (a == null)
                        EntCL.Add(new Line(sp, ep));
                    else
                        EntCL.Add(a);
                }
            }
            CompositeCurve cc = BevAPI.CreateCompositeCurve(EntCL);

            BevAPI.CloseCurve(cc);

            return new EntityContour(cc);
        }

        internal Genamo.Poly2d ToPoly2d()
        {
            // Z coordinates are dropped. Lines and arcs are converted, and any other segment type
            // is skipped without notice.
            Genamo.Poly2d p = new Genamo.Poly2d();

            foreach (ICurve ic in CurveList)
            {
                if (ic is Line)
                    p.Add(new Genamo.Line2d(ic.StartPoint.X, ic.StartPoint.Y, ic.EndPoint.X, ic.EndPoint.Y));
                else if (ic is Arc)
                {
                    Arc ih = ic as Arc;
                    Point3D sp = ih.StartPoint;
                    Point3D mp = ih.MidPoint;
                    Point3D ep = ih.EndPoint;
                    Genamo.Point2d psp = new Genamo.Point2d(sp.X, sp.Y);
                    Genamo.Point2d pmp = new Genamo.Point2d(mp.X, mp.Y);
                    Genamo.Point2d pep = new Genamo.Point2d(ep.X, ep.Y);
                    // A three-point arc keeps the arc's orientation, running from its start
                    // through its mid to its end.
                    p.Add(Genamo.Arc2d.Create3p(psp, pmp, pep));
                }
            }
            return p;
        }

        /// <summary>
        /// Unlike ArcFit2, existing lines and arcs are copied unchanged. Only other segment types
        /// are tessellated, at half the tolerance, and fitted, each one separately, so fitted
        /// pieces never cross segment boundaries.
        /// </summary>
        internal EntityContour ArcFit(double acc)
        {
            List<ICurve> EntCL = new List<ICurve>();
            foreach (ICurve ic in CurveList)
            {
                if (ic is Line || ic is Arc)
                {
                    EntCL.Add((ICurve)(ic as Entity).Clone());
                    continue;
                }

                Genamo.Poly3d Poly = new Genamo.Poly3d();
                (ic as Entity).Regen(acc * 0.5);
                foreach (Point3D p1 in (ic as Entity).Vertices)
                {
                    Poly.Add(p1.X, p1.Y, p1.Z);
                }
                List<Genamo.Arc3d> ArcList = ArcFit3d.Execute(Poly, acc);
                foreach (Genamo.Arc3d ia in ArcList)
                {
                    Point3D sp = new Point3D(ia.StartPoint.x, ia.StartPoint.y, ia.StartPoint.z);
                    Point3D ep = new Point3D(ia.EndPoint.x, ia.EndPoint.y, ia.EndPoint.z);
                    if (ia.Linear)
                    {
                        EntCL.Add(new Line(sp, ep));
                    }
                    else
                    {
                        Point3D mp = new Point3D(ia.MidPoint.x, ia.MidPoint.y, ia.MidPoint.z);
                        Arc a = new Arc(sp, mp, ep);
                        if (a == null)
                            EntCL.Add(new Line(sp, ep));
                        else
                            EntCL.Add(a);
                    }
                }
            }
            CompositeCurve cc = BevAPI.CreateCompositeCurve(EntCL);

            BevAPI.CloseCurve(cc);

            return new EntityContour(cc);
        }
    }

    #region Rapid Block 
    // Rapid Block Section
    public class RapidBlock : Block
    {
        /// <summary>
        /// Each instance gets a new GUID string as its name, so separately created blocks get
        /// different names.
        /// </summary>
        public string BlockName = Guid.NewGuid().ToString();

        public RapidBlock()
            : base()
        {
        }
    }
    #endregion
}
