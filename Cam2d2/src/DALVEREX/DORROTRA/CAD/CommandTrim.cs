using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX;
using DALVEREX.Genamo;


using DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandTrim : IUserCommand
    {
        private const double NGEOM = 1e-06;
        private const double TOLERANCE = 1e-05;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Trim;     // Command name
            unique_id = ".Trim";    // Unique ID
        }

        public void Execute()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();

            CoreAPI.UnselectAll();

            List<Pair<LinkListNode<Entity>, Extents2d>> cutting = new List<Pair<LinkListNode<Entity>, Extents2d>>();

            List<TrimUndo> undos = new List<TrimUndo>();

            TrimSelect select = new TrimSelect(drw);

            while (true)
            {
                if (CoreAPI.IsEscapeDown())
                    return;

                if (select.Activate() != InputResult.OK)
                    break;

                // Current state of modifier keys
                bool inverted = CoreAPI.IsControlDown();

                if (select.specifycuttingedges)
                {
                    InputSelect cuttingedges = new InputSelect(LTF.SpecifyCuttingEdges, null, InputSelectStyle.UseExisting);

                    if (cuttingedges.Activate() != InputResult.OK)
                        continue;

                    cutting.Clear();

                    foreach (LinkListNode<Entity> sel in cuttingedges.SelectedEntites)
                        cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(sel, sel.Data.Extents));


                    continue;
                }

                if (select.undo)
                {
                    // A null entry marks the end of one user step; trailing ones are dropped so
                    // the loop below undoes the last full step.
                    while (undos.Count > 0 && undos[undos.Count - 1] == null)
                        undos.RemoveAt(undos.Count - 1);

                    if (undos.Count <= 0)
                        CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NothingToUndo));

                    // Undo runs in reverse order: the deleted entity is added back and the pieces
                    // made from it are erased and taken out of the cutting edges.
                    while (undos.Count > 0)
                    {
                        LinkListNode<Entity> del = CoreAPI.AddEntity(drw, undos[undos.Count - 1].deleted);

                        if (undos[undos.Count - 1].cutedge)
                            cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(del, del.Data.Extents));

                        foreach (LinkListNode<Entity> add in undos[undos.Count - 1].added)
                        {
                            int found = -1;

                            for (int i = 0; i < cutting.Count; i++)
                            {
                                if (cutting[i].First == add)
                                {
                                    found = i;
                                    break;
                                }
                            }

                            if (found >= 0)
                                cutting.RemoveAt(found);

                            drw.EraseEntity(add);
                        }

                        undos.RemoveAt(undos.Count - 1);

                        // Stops at the previous step marker, so one undo reverses a whole fence or
                        // pick.
                        if (undos.Count <= 0 || undos[undos.Count - 1] == null)
                        {
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                            break;
                        }
                    }
                }
                else if (select.fence)
                {
                    // With no cutting edges chosen, all entities on visible layers act as cutting
                    // edges.
                    if (cutting.Count <= 0)
                    {
                        for (LinkListNode<Entity> ent = drw.ModelSpace.Data.Entities.First; ent != null; ent = ent.Next)
                        {
                            if (ent.Data.Layer != null && ent.Data.Layer.Data.Visible)
                                cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(ent, ent.Data.Extents));
                        }
                    }

                    for (int i = 0; i < select.selecedfence.Count; i++)
                    {
                        CoreAPI.SetProgress((double)i / select.selecedfence.Count);

                        if (CoreAPI.IsEscapeDown())
                        {
                            CoreAPI.SetProgress(0);
                            return;
                        }

                        LinkListNode<Entity> fencesel = select.selecedfence[i];

                        Point2d picked = null;

                        if (FindPickedPoint(fencesel, select.polyfence, out picked))
                        {
                            int undocount = undos.Count;

                            Trim(drw, fencesel, picked, inverted, cutting, undos);

                            // Add all new geometry to our selection fence.
                            if (undos.Count > undocount)
                            {
                                foreach (LinkListNode<Entity> ent in undos[undos.Count - 1].added)
                                    select.selecedfence.Add(ent);
                            }
                        }
                    }

                    CoreAPI.SetProgress(0);
                    // Marks the end of this step for undo.
                    undos.Add(null);
                }
                else
                {
                    // If the list is empty, intersect with everything.
                    if (cutting.Count <= 0)
                    {
                        for (LinkListNode<Entity> ent = drw.ModelSpace.Data.Entities.First; ent != null; ent = ent.Next)
                        {
                            if (ent.Data.Layer != null && ent.Data.Layer.Data.Visible)
                                cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(ent, ent.Data.Extents));
                        }
                    }

                    CoreAPI.EchoLine(LTF.HoldShift);
                    Trim(drw, select.SelectedEntity, select.PickedPoint, inverted, cutting, undos);
                    // Marks the end of this pick for undo, even when the trim left nothing in the
                    // list.
                    undos.Add(null);
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                }
            }
        }

        private bool FindPickedPoint(LinkListNode<Entity> sel, Poly2d cut, out Point2d pick)
        {
            List<Point2d> ints;

            // Finds where the fence crosses the entity; the first crossing serves as the pick
            // point for the trim.
            if (sel.Data is EntityEllipse)
                ints = Intersect2d.PolyEllipse(cut, (sel.Data as EntityEllipse).Ellipse);
            else if (sel.Data is EntityCircle)
                ints = Intersect2d.PolyCircle(cut, (sel.Data as EntityCircle).Circle);
            else
                ints = Intersect2d.PolyPoly(cut, sel.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy)[0]);

            if (ints.Count > 0)
            {
                pick = ints[0];
                return true;
            }

            pick = null;
            return false;
        }

        private void Trim(Drawing drw, LinkListNode<Entity> sel, Point2d picked, bool shift,
                          List<Pair<LinkListNode<Entity>, Extents2d>> cutting, List<TrimUndo> undo)
        {
            double a = CoreAPI.SystemVariables.FlattenAccuracy;

            Poly2d pl = null;
            Point2d pick = null;
            Extents2d exts = null;

            bool el = sel.Data is EntityEllipse;
            bool cir = sel.Data is EntityCircle;
            if (el)
            {
                pick = (sel.Data as EntityEllipse).Ellipse.ClosestPoint(picked);
                exts = ((sel.Data as EntityEllipse).Ellipse as Geometry2d).Extents;
            }
            else if (cir)
            {
                pl = sel.Data.ToRegion(a)[0];
                pick = (sel.Data as EntityCircle).Circle.ClosestPoint(picked);
                exts = ((sel.Data as EntityCircle).Circle as Geometry2d).Extents;
            }
            else
            {
                pl = sel.Data.ToRegion(a)[0];
                pick = pl.ClosestPoint(picked);
                exts = pl.Extents;
            }

            // The extents are grown so cutting edges that only touch the curve at its ends still
            // pass the overlap test.
            exts.Offset(0.1);

            List<Point2d> ints = new List<Point2d>();
            int remov = -1;

            for (int i = 0; i < cutting.Count; i++)
            {
                Pair<LinkListNode<Entity>, Extents2d> cutsel = cutting[i];

                // Remembers where the trimmed entity sits among the cutting edges so its pieces
                // can take its place there.
                if (cutsel.First == sel)
                    remov = i;

                // The cheap extents overlap test avoids a full intersection against every cutting
                // edge.
                if (cutsel.Second.Overlaps(exts))
                    Intersect(pl, sel, cutsel.First, ints);
            }

            TrimUndo trimundo = new TrimUndo();

            if (el)
            {
                List<Ellipse2d> trimmed = Trim((sel.Data as EntityEllipse).Ellipse, ints, picked, shift);

                if (trimmed.Count > 0)
                {
                    // The old node is removed from the cutting edges before its pieces are added,
                    // so only live entities act as cutting edges.
                    if (remov >= 0)
                        cutting.RemoveAt(remov);

                    for (int i = 0; i < trimmed.Count; i++)
                    {
                        EntityEllipse ent = new EntityEllipse(trimmed[i]);
                        sel.Data.CopyBasePropertiesTo(ent);
                        LinkListNode<Entity> add = CoreAPI.AddEntity(drw, ent);

                        if (remov >= 0)
                            cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(add, add.Data.Extents));

                        trimundo.added.Add(add);
                    }

                    drw.EraseEntity(sel);

                    trimundo.deleted = sel.Data;
                    trimundo.cutedge = (remov >= 0);
                    undo.Add(trimundo);
                    return;
                }
            }
            else if (cir)
            {
                List<Arc2d> trimmed = Trim((sel.Data as EntityCircle).Circle, ints, picked, shift);

                if (trimmed.Count > 0)
                {
                    if (remov >= 0)
                        cutting.RemoveAt(remov);

                    for (int i = 0; i < trimmed.Count; i++)
                    {
                        EntityArc ent = new EntityArc(trimmed[i]);
                        sel.Data.CopyBasePropertiesTo(ent);
                        LinkListNode<Entity> add = CoreAPI.AddEntity(drw, ent);

                        if (remov >= 0)
                            cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(add, add.Data.Extents));

                        trimundo.added.Add(add);
                    }

                    drw.EraseEntity(sel);

                    trimundo.deleted = sel.Data;
                    trimundo.cutedge = (remov >= 0);
                    undo.Add(trimundo);
                    return;
                }
            }
            else
            {
                List<Poly2d> trimmed = Trim(pl, ints, pl.Param(pick), shift);

                if (trimmed.Count > 0)
                {
                    if (remov >= 0)
                        cutting.RemoveAt(remov);

                    for (int i = 0; i < trimmed.Count; i++)
                    {
                        LinkListNode<Entity> add = CadAPI.SmartAddPoly(trimmed[i], CadColor.Red);
                        sel.Data.CopyBasePropertiesTo(add.Data);

                        if (remov >= 0)
                            cutting.Add(new Pair<LinkListNode<Entity>, Extents2d>(add, add.Data.Extents));

                        trimundo.added.Add(add);
                    }

                    drw.EraseEntity(sel);

                    trimundo.deleted = sel.Data;
                    trimundo.cutedge = (remov >= 0);
                    undo.Add(trimundo);
                    return;
                }
            }

            // With Ctrl held and no cut found, the entity is left as it is; otherwise a curve with
            // no cuts is erased whole.
            if (shift)
                return;

            // The undo record is written before erasing so the entity can be added back.
            trimundo.deleted = sel.Data;
            trimundo.cutedge = (remov >= 0);
            undo.Add(trimundo);

            if (remov >= 0)
                cutting.RemoveAt(remov);

            drw.EraseEntity(sel);
        }

        private List<Arc2d> Trim(Circle2d c, List<Point2d> ints, Point2d pt, bool inverted)
        {
            // A circle is trimmed as an ellipse with equal radii, then each piece is rebuilt as a
            // counterclockwise arc.
            Ellipse2d el = new Ellipse2d(c.Center, c.Radius, c.Radius);

            List<Ellipse2d> ess = Trim(el, ints, pt, inverted);

            List<Arc2d> trimmedarcs = new List<Arc2d>();

            foreach (Ellipse2d e in ess)
                trimmedarcs.Add(Arc2d.CreateCRAA(e.Center, e.MajorRadius, e.StartAngle, e.EndAngle, Direction.Counterclockwise));

            return trimmedarcs;
        }

        private List<Ellipse2d> Trim(Ellipse2d e, List<Point2d> ints, Point2d pt, bool inverted)
        {
            List<Ellipse2d> res = new List<Ellipse2d>();
            List<double> par = new List<double>();

            if (e.IsArc())
            {
                double d = 0;

                // An arc that crosses angle zero has a start parameter above its end; adding a
                // full turn to the end makes the sweep increase without a break.
                if (e.StartParam > e.EndParam)
                    d = 2.0 * Math.PI;

                par.Add(e.StartParam);
                par.Add(e.EndParam + d);
            }

            foreach (Point2d p in ints)
            {
                // Parameters before the start of an arc are moved one full turn
                // forward so they stay within the arc's sweep.
                par.Add(e.Param(p));
                if (e.IsArc() && par[par.Count - 1] < e.StartParam)
                    par[par.Count - 1] += 2.0 * Math.PI;
            }

            par.Sort();

            double t = e.Param(e.ClosestPoint(pt));

            if (Calc.Equals(t, e.StartParam, NGEOM))
                t = e.StartParam;

            if (Calc.Equals(t, e.EndParam, NGEOM))
                t = e.EndParam;

            if (e.IsArc() && t < e.StartParam)
                t += 2.0 * Math.PI;

            // We can not allow a zero length arc to be created.

            if (e.IsArc())
            {
                int st = -1;
                int en = -1;

                // Finds the two neighbouring parameters that bracket the pick; the arc's own start
                // and end are in 'par', so a bracket always exists when the pick lies on the arc.
                for (int i = 0; i < par.Count; i++)
                {
                    if (par[i] >= t)
                    {
                        en = i;
                        st = en - 1;

                        if (st >= 0)
                            break;

                        // The pick lies on the first parameter, so the range
                        // starts there and ends at the next bigger parameter.

                        st = i;

                        for (int j = i + 1; j < par.Count; j++)
                        {
                            if (par[j] > t)
                            {
                                en = j;
                                break;
                            }
                        }

                        break;
                    }
                }

                Ellipse2d a = new Ellipse2d(e);
                Ellipse2d b = new Ellipse2d(e);
                Ellipse2d c = new Ellipse2d(e);

                // a runs from the arc start to the first cut, b is the bracketed piece, c runs
                // from the second cut to the arc end.
                a.EndParam = par[st];
                b.StartParam = par[st];
                b.EndParam = par[en];
                c.StartParam = par[en];

                // The middle piece is the one bracketing the pick point.

                if (inverted)
                {
                    // Pieces of near zero length are dropped so no degenerate arc is ever added to
                    // the drawing.
                    if (b.IsArc() && b.Length > NGEOM)
                        res.Add(b);
                }
                else
                {
                    if (a.IsArc() && a.Length > NGEOM)
                        res.Add(a);

                    if (c.IsArc() && c.Length > NGEOM)
                        res.Add(c);
                }
            }
            else
            {
                // A full ellipse needs at least two cuts; one cut does not split a closed curve.
                if (par.Count > 1)
                {
                    double before = par[par.Count - 1];
                    double after = par[0];

                    for (int i = 0; i < par.Count; i++)
                    {
                        if (par[i] >= t)
                        {
                            if (i == 0)
                            {
                                // Wraps
                                before = par[0];
                                after = par[par.Count - 1];
                                break;
                            }

                            before = par[i - 1];

                            for (int j = i; j < par.Count; j++)
                            {
                                if (par[j] > before)
                                {
                                    after = par[j];
                                    break;
                                }
                            }

                            break;
                        }
                    }

                    Ellipse2d f = new Ellipse2d(e);

                    // The kept piece runs from 'after' back round to 'before', skipping the
                    // bracketed range; the order of start and end decides which way round the
                    // curve is kept.
                    if (t < before)
                    {
                        f.StartParam = before;
                        f.EndParam = after;
                    }
                    else
                    {
                        f.StartParam = after;
                        f.EndParam = before;
                    }

                    // Effectively trim inside of curve.
                    if (inverted)
                    {
                        // Swapping start and end keeps the complementary piece, the bracketed
                        // range itself.
                        before = f.StartParam;
                        f.StartParam = f.EndParam;
                        f.EndParam = before;
                    }

                    // Ellipse2d runs from StartParam up to EndParam: an end below the start lies a turn on.
                    if (f.EndParam < f.StartParam)
                        f.EndParam += 2.0 * Math.PI;

                    if (f.Length > NGEOM)
                        res.Add(f);
                }
                // else nothing to do with 1 point intersect
            }

            return res;
        }

        private void Intersect(Poly2d pl, LinkListNode<Entity> sel, LinkListNode<Entity> cut, List<Point2d> ints)
        {
            bool sela = sel.Data is EntityEllipse;
            bool cuta = cut.Data is EntityEllipse;

            double acc = CoreAPI.SystemVariables.FlattenAccuracy;

            if (sela && cuta)
            {
                // Dont cut yourself.
                if (sel == cut)
                    return;

                // Arc/Ellipse
                Ellipse2d src = (sel.Data as EntityEllipse).Ellipse;
                Ellipse2d cut2 = (cut.Data as EntityEllipse).Ellipse;

                ints.AddRange(Intersect2d.EllipseEllipse(src, cut2));

                // If the cut curve is an Arc, and its endpoints lie on this curve.
                if (cut2.IsArc() && src.Distance(cut2.Start) <= TOLERANCE)
                    ints.Add(src.ClosestPoint(cut2.Start));

                if (cut2.IsArc() && src.Distance(cut2.End) <= TOLERANCE)
                    ints.Add(src.ClosestPoint(cut2.End));
            }
            else if (sela)
            {
                // Arc/Polygon
                Ellipse2d src = (sel.Data as EntityEllipse).Ellipse;
                Region2d apoly = cut.Data.ToRegion(acc);

                ints.AddRange(Intersect2d.RegionEllipse(apoly, src));

                // Smooth transitions for Arcs.
                for (int i = 0; i < apoly.Count; i++)
                {
                    for (int j = 0; j < apoly[i].EdgeCount; j++)
                    {
                        Arc2d a = apoly[i].Arc(j);

                        if (src.Distance(a.Start) <= TOLERANCE)
                            ints.Add(src.ClosestPoint(a.Start));

                        if (src.Distance(a.End) <= TOLERANCE)
                            ints.Add(src.ClosestPoint(a.End));
                    }
                }
            }
            else if (cuta)
            {
                // Polygon/Arc
                Ellipse2d src = (cut.Data as EntityEllipse).Ellipse;

                ints.AddRange(Intersect2d.PolyEllipse(pl, src));

                if (src.IsArc() && pl.Distance(src.Start) <= TOLERANCE)
                    ints.Add(pl.ClosestPoint(src.Start));

                if (src.IsArc() && pl.Distance(src.End) <= TOLERANCE)
                    ints.Add(pl.ClosestPoint(src.End));
            }
            else
            {
                // Poly/Poly
                if (sel == cut)
                {
                    Intersect2d.PolySelfIntersect(pl, ints);
                }
                else
                {
                    Region2d apoly = cut.Data.ToRegion(acc);
                    Intersect2d.RegionPoly(apoly, pl, ints);
                    // End points of the cutting edges lying on the curve are added as cuts for the
                    // same reason.
                    FindEndpointItersections(apoly, pl, ints);
                }
            }
        }

        private void FindEndpointItersections(Region2d cut, Poly2d pl, List<Point2d> ints)
        {
            for (int i = 0; i < cut.Count; i++)
            {
                // Add the edge endpoints of the cutting region that lie on the curve.
                for (int j = 0; j < cut[i].EdgeCount; j++)
                {
                    Arc2d a = cut[i].Arc(j);

                    if (pl.Distance(a.Start) <= TOLERANCE)
                        ints.Add(pl.ClosestPoint(a.Start));

                    if (pl.Distance(a.End) <= TOLERANCE)
                        ints.Add(pl.ClosestPoint(a.End));
                }
            }
        }

        private List<Poly2d> Trim(Poly2d pl, List<Point2d> ints, double trimparam, bool invert)
        {
            List<double> par = new List<double>();

            // Convert the intersection points to split parameters on the curve.

            double len = pl.Length;
            foreach (Point2d p in ints)
                ExtractParams(pl, len, p, par);

            // For open curves, add the endpoint parameters.
            if (!pl.Closed)
            {
                par.Add(0);
                par.Add(1);
            }

            // Sort the parameter list to puts all splits in linear order.
            par.Sort();

            List<Poly2d> res = new List<Poly2d>();

            if (pl.Closed)
                res = TrimClosedPoly(pl, par, trimparam, invert);
            else
                res = TrimOpenPoly(pl, par, trimparam, invert);

            return res;
        }

        /// <summary>
        /// Converts a point on the curve to a parameter between 0 and 1 by adding up
        /// the lengths of the edges before it and dividing by the total length 'length'.
        /// A parameter is added for every edge the point lies on.
        /// </summary>
        /// <param name = "pl"></param>
        /// <param name = "length"></param>
        /// <param name = "pnt"></param>
        /// <param name = "par"></param>
        private void ExtractParams(Poly2d pl, double length, Point2d pnt, List<double> par)
        {
            double acc = 0;

            for (int i = 0; i < pl.EdgeCount; i++)
            {
                Arc2d a = pl.Arc(i);

                // A point on a shared vertex lies on two edges and yields two equal parameters;
                // the sorting and searching steps allow for these duplicates.
                if (a.Distance(pnt) <= NGEOM)
                {
                    // Example: edges of length 2 and 3, point halfway along the second edge: (2 +
                    // 0.5 * 3) / 5 = 0.7.
                    double r = (acc + a.Param(pnt) * a.Length) / length;

                    // Snap closed curve params to 1 or 0.
                    if (r < NGEOM)
                        r = 0.0;
                    else if (r > 0.999999)
                        r = 1.0;

                    par.Add(r);
                }
                acc += a.Length;
            }
        }

        /// <summary>
        /// Trims a closed curve.  Finds the pair of split parameters that encloses
        /// the trim parameter, wrapping around the end of the curve if needed, and
        /// keeps either the piece outside or, when inverted, the piece inside.
        /// </summary>
        /// <param name = "pol"></param>
        /// <param name = "splitparam"></param>
        /// <param name = "trimparam"></param>
        /// <param name = "inverted"></param>
        /// <returns></returns>
        private List<Poly2d> TrimClosedPoly(Poly2d pol, List<double> splitparam, double trimparam, bool inverted)
        {
            List<Poly2d> res = new List<Poly2d>();

            // Need at least 2 params to split on.
            if (splitparam.Count < 2)
                return res;

            // These defaults are the wrap-around pair: from the last split back over the seam to
            // the first, used when the trim parameter lies before every split.
            double start = splitparam[splitparam.Count - 1];
            double end = splitparam[0];

            for (int i = 0; i < splitparam.Count; i++)
            {
                if (splitparam[i] >= trimparam)
                {
                    // Wrapping situation.
                    if (i == 0)
                        break;

                    start = splitparam[i - 1];

                    // Skips duplicate parameters equal to 'start', such as an intersection that
                    // lies on two touching edges, so the range never has zero length.
                    for (int j = i; j < splitparam.Count; j++)
                    {
                        if (splitparam[j] > start)
                        {
                            end = splitparam[j];
                            break;
                        }
                    }

                    break;
                }
            }

            Poly2d sp1;
            Poly2d sp2;
            Poly2d sp3;

            pol.Split(start, out sp1, out sp2);

            // Turns the absolute end parameter into one relative to sp1, which starts at 'start';
            // wrapping below zero adds a full turn, e.g. start 0.8 and end 0.2 give 0.4.
            end -= start;

            while (end < 0)
                end += 1.0;

            sp1.Split(end, out sp2, out sp3);

            if (!inverted)
            {
                if (sp3 != null && sp3.Length > NGEOM)
                    res.Add(sp3);
            }
            else
            {
                if (sp2 != null && sp2.Length > NGEOM)
                    res.Add(sp2);
            }

            return res;
        }

        /// <summary>
        /// Trims an open curve.  Finds the pair of split parameters that encloses
        /// the trim parameter and keeps either the pieces before and after that
        /// range or, when inverted, the range itself.
        /// </summary>
        /// <param name="pol"></param>
        /// <param name="splitparam"></param>
        /// <param name="trimparam"></param>
        /// <param name="inverted"></param>
        /// <returns></returns>
        private List<Poly2d> TrimOpenPoly(Poly2d pol, List<double> splitparam, double trimparam, bool inverted)
        {
            List<Poly2d> res = new List<Poly2d>();

            if (trimparam < 0)
                trimparam = 0;

            // A trim parameter above 1 is set to 0, not 1, so the range search starts from the
            // beginning of the curve.
            if (trimparam > 1)
                trimparam = 0;

            double start = splitparam[0];
            double end = splitparam[1];

            for (int i = 0; i < splitparam.Count; i++)
            {
                if (splitparam[i] >= trimparam)
                {
                    // The trim parameter lies on the first split, so the range
                    // ends at the next bigger split parameter.
                    if (i == 0)
                    {
                        start = splitparam[0];

                        for (int j = i + 1; j < splitparam.Count; j++)
                        {
                            end = splitparam[j];
                            if (end > start)
                                break;
                        }
                    }
                    else
                    {
                        start = splitparam[i - 1];
                        end = splitparam[i];
                    }

                    break;
                }
            }

            Point2d ptend = pol.Eval(end);

            Poly2d sp1 = null;
            Poly2d sp2 = null;
            Poly2d sp3 = null;
            Poly2d sp4 = null;

            // With a start parameter of zero nothing lies before the range,
            // so the curve is only split once at the end of the range.
            if (start > 0)
            {
                pol.Split(start, out sp1, out sp2);

                if (sp2 != null)
                {
                    if (sp2.Length > NGEOM)
                    {
                        List<double> rep = new List<double>();
                        // The end of the range is found again as a parameter of sp2, because
                        // parameters of 'pol' no longer match after the first split.
                        ExtractParams(sp2, sp2.Length, ptend, rep);

                        double r = 0;

                        // The end point could not be found on sp2, so nothing is trimmed.
                        if (rep.Count <= 0)
                            return res;

                        // With two hits, a hit at the very start of sp2 is the split point itself,
                        // so the other one is used.
                        if (rep.Count > 1)
                        {
                            if (rep[0] > NGEOM)
                                r = rep[0];
                            else
                                r = rep[1];
                        }
                        else
                            r = rep[0];

                        sp2.Split(r, out sp3, out sp4);
                    }
                }
            }
            else
                pol.Split(end, out sp2, out sp1);

            if (!inverted)
            {
                if (sp1 != null && sp1.Length > NGEOM)
                    res.Add(sp1);

                if (sp4 != null && sp4.Length > NGEOM)
                    res.Add(sp4);
            }
            else if (start > 0)
            {
                if (sp3 != null && sp3.Length > NGEOM)
                    res.Add(sp3);
            }
            else if (sp2 != null && sp2.Length > NGEOM)
                res.Add(sp2);

            return res;
        }

        /// <summary>
        /// One trimmed entity: the entity erased, the pieces added in its place, and whether it was
        /// a cutting edge.
        /// </summary>
        internal class TrimUndo
        {
            public Entity deleted;
            public bool cutedge;
            public List<LinkListNode<Entity>> added = new List<LinkListNode<Entity>>();
        }
    }

    internal class TrimSelect : InputEntity
    {
        private Drawing drw;
        public bool undo;
        public bool fence;
        public bool specifycuttingedges;
        public List<LinkListNode<Entity>> selecedfence = new List<LinkListNode<Entity>>();
        public Poly2d polyfence = new Poly2d();

        public TrimSelect(Drawing drw)
        {
            this.drw = drw;
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            res.Add(new CmdOption(ExtendedCommandsHandler.Fence, LTF.Fence, GlyphsCAD.Fence, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandTrimFence)));
            res.Add(new CmdOption(ExtendedCommandsHandler.Undo, LTF.Undo, GlyphsCAD.Undo, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandTrimUndo)));
            res.Add(new CmdOption(ExtendedCommandsHandler.CuttingEdges, LTF.SpecifyCuttingEdges, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandTrimCuttingEdges)));
            res.Add(null);
            base.GetCmdOptions(res);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == ExtendedCommandsHandler.Fence)
            {
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Fence));
                if (Fence())
                    InputResult = InputResult.OK;
                else
                    InputResult = InputResult.Cancel;
            }
            else if (opt.ID == ExtendedCommandsHandler.Undo)
            {
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Undo));
                undo = true;
                InputResult = InputResult.OK;
            }
            else if (opt.ID == ExtendedCommandsHandler.CuttingEdges)
            {
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.SpecifyCuttingEdges));
                specifycuttingedges = true;
                InputResult = InputResult.OK;
            }
            else
                 base.OnCmdOption(opt);
        }

        /// <summary>
        /// Resets the option flags on every activation so Execute only sees the option chosen this
        /// time.
        /// </summary>
        public override void OnActivate(bool active)
        {
            if (active)
            {
                // Clear state variable so Execute() implementation knows which option was chosen.
                // Core API has no understanding for these options.
                undo = false;
                fence = false;
                specifycuttingedges = false;
                CoreAPI.Echo(MakePrompt(string.Format("{0} {1} {2}", LTF.SelectObject, GlyphsCore.Chevrons, LTF.CtrlInvert), null));
            }
            base.OnActivate(active);
        }

        private bool Fence()
        {
            Point2d input = null;

            if (CoreAPI.GetPoint(out input, null, LTF.SpecifyStartPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return false;

            InputPoly fencepoly = new InputPoly(input, false, false, true, 0);

            if (fencepoly.Activate() != InputResult.OK)
                return false;

            InputSelect.FindEntsOnFence(fencepoly.SelectedPoly, out selecedfence, CoreAPI.CurrentDrawing, null);
            polyfence = fencepoly.SelectedPoly;

            fence = true;
            return true;
        }
    }
}
