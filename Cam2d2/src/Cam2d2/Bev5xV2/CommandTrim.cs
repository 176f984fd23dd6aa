/*
 * Trims a picked curve by splitting it at one or two picked points and letting the user click the
 * piece to discard, with the remaining pieces replacing the original. Trim collects the candidate
 * curves and reads the points, then takes one of three paths: one point on an open curve gives two
 * pieces, two points on an open curve give three, and two points on a closed curve go through
 * SplitClosedCurve for two. Each surviving piece goes back into the viewport through
 * AddTrimmedCurve, which rebuilds it as a contour when the original was one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using DALVEREX.Genamo;
using Cam2d2.Tube;

namespace Cam2d2.Bev5xV2
{
    internal class CommandTrim
    {
        [Command("Trim")]
        public static void Trim()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Trim);
            EventOption n;
            // Every ICurve entity currently in the viewport is offered as a candidate; other
            // entity types cannot be picked.
            List<devDept.Eyeshot.Entities.ICurve> lines = new List<devDept.Eyeshot.Entities.ICurve>();
            foreach (var item in BevAPI.Viewport.Entities)
            {
                if (item is devDept.Eyeshot.Entities.ICurve)
                {
                    lines.Add(item as devDept.Eyeshot.Entities.ICurve);
                }
            }
            devDept.Geometry.Point3D q1;
            var c = BevAPI.SelectICurve(DALVEREX.DORROTRA.LTF.SelectCurve, lines, out n, out q1);
            if (c == null)
                return;
            // Recorded before the original is removed, so that AddTrimmedCurve knows whether to
            // rebuild the survivors as contours.
            bool entCon = c is EntityContour;

            var pt1 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyPoint);
            devDept.Geometry.Point3D pt2 = null;
            // Any exception while asking for the second point is swallowed and leaves pt2 null, so
            // the command falls back to the single-point split.
            try
            {
                pt2 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyPoint, accept_option: GetPointAccept.Ends);
            }
            catch
            {

            }

            // A closed curve cut at one point would still be a single piece, so a second point is
            // required and the command ends without it.
            if(c.IsClosed && pt2==null)
            {
                return;
            }

            if (pt2 == null)
            {
                // t is the parameter of the curve point nearest pt1, and the two pieces run from
                // the domain start to t and from t to the domain end.
                c.ClosestPointTo(pt1, out double t);
                c.SubCurve(c.Domain.Left, t, out devDept.Eyeshot.Entities.ICurve subC1);
                c.SubCurve(t, c.Domain.Right, out devDept.Eyeshot.Entities.ICurve subC2);
                // If either piece cannot be built, for example when t lies on an end so one side
                // is empty, the drawing is left unchanged.
                if (subC1 == null || subC2 == null)
                    return;
                // Each piece copies the original's weight, colour and both methods, so the pieces
                // that are kept look like the source curve.
                subC1.LineWeight = c.LineWeight;
                subC1.Color = c.Color;
                subC1.LineWeightMethod = c.LineWeightMethod;
                subC1.ColorMethod = c.ColorMethod;
                subC2.LineWeight = c.LineWeight;
                subC2.Color = c.Color;
                subC2.LineWeightMethod = c.LineWeightMethod;
                subC2.ColorMethod = c.ColorMethod;
                List<devDept.Eyeshot.Entities.ICurve> keepList = new List<devDept.Eyeshot.Entities.ICurve>();
                keepList.Add(subC1);
                keepList.Add(subC2);
                // The piece the user clicks here is the one thrown away, and the other piece is
                // added back.
                var keeper = BevAPI.SelectICurve(DALVEREX.DORROTRA.LTF.Trim, keepList, out n, out var q2);
                if (keeper != null)
                {
                    // The original is removed only once a piece is picked, so cancelling the pick
                    // leaves the drawing as it was.
                    BevAPI.Viewport.Remove((Entity)c);
                    if (keeper == subC1)
                        AddTrimmedCurve(subC2, entCon);
                    else
                        AddTrimmedCurve(subC1, entCon);
                }
            }
            else
            {
                c.ClosestPointTo(pt1, out double t1);
                c.ClosestPointTo(pt2, out double t2);
                if (c.IsClosed)
                {
                    // A closed curve has no fixed start, so both cuts go through SplitClosedCurve,
                    // which returns the two arcs between the points; if that fails, nothing
                    // changes.
                    if (SplitClosedCurve(c, t1, t2, out var c1, out var c2))
                    {
                        c1.LineWeight = c.LineWeight;
                        c1.Color = c.Color;
                        c1.LineWeightMethod = c.LineWeightMethod;
                        c1.ColorMethod = c.ColorMethod;
                        c2.LineWeight = c.LineWeight;
                        c2.Color = c.Color;
                        c2.LineWeightMethod = c.LineWeightMethod;
                        c2.ColorMethod = c.ColorMethod;
                        List<devDept.Eyeshot.Entities.ICurve> keepList = new List<devDept.Eyeshot.Entities.ICurve>();
                        keepList.Add(c1);
                        keepList.Add(c2);
                        var keeper = BevAPI.SelectICurve(DALVEREX.DORROTRA.LTF.Trim, keepList, out n, out var q2);
                        if (keeper != null)
                        {
                            BevAPI.Viewport.Remove((Entity)c);
                            if (keeper == c1)
                                AddTrimmedCurve(c2, entCon);
                            else
                                AddTrimmedCurve(c1, entCon);
                        }
                    }
                }
                else
                {
                    // Ordering the parameters keeps the three ranges ascending. For example, on
                    // domain 0..10 with t1 = 7 and t2 = 3, the swap gives the pieces 0..3, 3..7
                    // and 7..10.
                    if (t1 > t2)
                        Calc.Swap(ref t1, ref t2);
                    c.SubCurve(c.Domain.Min, t1, out devDept.Eyeshot.Entities.ICurve subC1);
                    c.SubCurve(t1, t2, out devDept.Eyeshot.Entities.ICurve subC2);
                    c.SubCurve(t2, c.Domain.Max, out devDept.Eyeshot.Entities.ICurve subC3);
                    subC1.LineWeight = c.LineWeight;
                    subC1.Color = c.Color;
                    subC1.LineWeightMethod = c.LineWeightMethod;
                    subC1.ColorMethod = c.ColorMethod;
                    subC2.LineWeight = c.LineWeight;
                    subC2.Color = c.Color;
                    subC2.LineWeightMethod = c.LineWeightMethod;
                    subC2.ColorMethod = c.ColorMethod;
                    subC3.LineWeight = c.LineWeight;
                    subC3.Color = c.Color;
                    subC3.LineWeightMethod = c.LineWeightMethod;
                    subC3.ColorMethod = c.ColorMethod;
                    List<devDept.Eyeshot.Entities.ICurve> keepList = new List<devDept.Eyeshot.Entities.ICurve>();
                    keepList.Add(subC1);
                    keepList.Add(subC2);
                    keepList.Add(subC3);
                    var keeper = BevAPI.SelectICurve(DALVEREX.DORROTRA.LTF.Trim, keepList, out n, out var q3);
                    if (keeper != null)
                    {
                        BevAPI.Viewport.Remove((Entity)c);
                        if (keeper == subC1)
                        {
                            AddTrimmedCurve(subC2, entCon);
                            AddTrimmedCurve(subC3, entCon);
                        }
                        else if (keeper == subC2)
                        {
                            AddTrimmedCurve(subC1, entCon);
                            AddTrimmedCurve(subC3, entCon);
                        }
                        else
                        {
                            AddTrimmedCurve(subC1, entCon);
                            AddTrimmedCurve(subC2, entCon);
                        }
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Adds one surviving piece to the viewport. For contour originals, the piece is wrapped in
        /// a composite curve inside a new EntityContour with line weight 3, weight by layer and
        /// blue colour, so the attributes copied onto the piece are not used; any other piece is
        /// added as it is.
        /// </summary>
        private static void AddTrimmedCurve(devDept.Eyeshot.Entities.ICurve c, bool isentcont)
        {
            if (isentcont)
            {
                var ec = new EntityContour(BevAPI.CreateCompositeCurve(c));
                ec.LineWeight = 3;
                ec.LineWeightMethod = colorMethodType.byLayer;
                BevAPI.Viewport.Add(ec, System.Drawing.Color.Blue, false);
            }
            else
                BevAPI.Viewport.Add((Entity)c, false);
        }
        /// <summary>
        /// Cuts a closed curve at t1 and t2 into two composite curves and returns false, with both
        /// outputs null, when a cut fails. The curve is split at t1 and its two parts are joined
        /// with the second part first, so the new composite starts and ends at the t1 point.
        /// Because parameters of the original do not carry over to it, t2 is found again as the
        /// parameter nearest the t2 point. Splitting there gives the two arcs between the points,
        /// whichever point came first on the original.
        /// </summary>
        private static bool SplitClosedCurve(devDept.Eyeshot.Entities.ICurve subc, double t1, double t2, out devDept.Eyeshot.Entities.ICurve sel1, out devDept.Eyeshot.Entities.ICurve sel2)
        {
            sel1 = sel2 = null;
            devDept.Eyeshot.Entities.ICurve subC, inv, c1, c2;
            devDept.Eyeshot.Entities.CompositeCurve c;
            if (subc.SplitAt(t1, out subC, out inv))
            {
                c = BevAPI.CreateCompositeCurve(inv, subC);
            }
            else
            {
                return false;
            }
            c.ClosestPointTo(subc.PointAt(t2), out double t);
            c.SubCurve(c.Domain.Left, t, out c1);
            c.SubCurve(t, c.Domain.Right, out c2);
            if (c1 == null || c2 == null)
                return false;
            sel1 = BevAPI.CreateCompositeCurve(c1);
            sel2 = BevAPI.CreateCompositeCurve(c2);
            return true;
        }
    }
}
