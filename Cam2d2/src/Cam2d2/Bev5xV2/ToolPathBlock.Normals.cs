/*
 * Computes the cutting direction vectors ("connections") along the block's top curve from nearby
 * surfaces, lets the user edit lead vectors interactively, and keeps curves, connections and kerf
 * side consistent when the path is reversed or restarted. AutoNormalCutNew bisects each top-curve
 * segment adaptively: GetNormalRec samples midpoints where the sampled normal departs from the
 * interpolated one, GetNormal chooses a surface by distance, by target angle or by asking the
 * user, and CleanNormals drops samples that interpolation already reproduces. AutoNormalCut and
 * AutoNormalCut2 sample only the start, each segment's parameter midpoint and each segment end.
 * All of them rebuild the shared Connections list, storing positions as fractions of the total
 * top-curve length.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Windows.Forms;
using devDept.Eyeshot.Translators;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolPathBlock : Block
    {
        /// <summary>
        /// Loops on GetPoint until the user clicks a point, presses Return or cancels, and lets S,
        /// A and F replace or flip the working plane between attempts. A click sets v to the full
        /// vector from pt to the clicked point, which may be snapped. Return keeps the previewed
        /// direction at the old length. On BreakCommandException, v and p are left unchanged. The
        /// working plane is written back to p only on acceptance.
        /// </summary>
        private void EditLead(Point3D pt, Vector3D tan, ref Vector3D v, ref Plane p, Plane autoplane, string caption)
        {
            // The viewport sketch plane is changed for the preview and is restored after the try,
            // also when the command is broken off.
            Plane orig = BevAPI.Viewport.SketchPlane;
            try
            {
                EventOption option;
                EventOption snapVertex = new EventOption(CommandMessage.Sketch5X_SelectPlane, LTF.SelectPlane, new ShortKey(Keys.S), true, true, false, null, true);
                EventOption autoSelect = new EventOption(CommandMessage.Sketch5X_AutoSelectPlane, LTF.AutomaticPlane, new ShortKey(Keys.A), true, true, false, null, true);
                EventOption flipVertex = new EventOption(CommandMessage.Sketch5X_FlipPlane, LTF.Flip, new ShortKey(Keys.F), true, true, false, null, true);
                GetPoint.LastPoint = pt;
                double radius = v.Length;
                if (radius < 0.0)
                    radius = 0.0;
                // The current lead length is formatted into the Return option's caption, so the
                // user sees what length Return will keep.
                string rs = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, radius, false, false);
                EventOption newvec = new EventOption(CommandMessage.Sketch5X_NewLeadVector, CommandMessage.Sketch_NewVector + rs + CommandMessage.Or, new ShortKey(Keys.Return), true, true, false, null, true);
                List<EventOption> last = BevAPI.ConvertToList(newvec, autoSelect, snapVertex, flipVertex);
                // In flat mode only the Return option is offered, so the plane cannot be changed.
                if (BevAPI.MainForm.FlatMode)
                    last = BevAPI.ConvertToList(newvec);
                Vector3D dir;
                Point3D ep;
                // A clone is used so that flipping or replacing the working plane does not touch
                // the caller's plane until a result is accepted.
                Plane cur = (Plane)p.Clone();
                BevAPI.Viewport.SketchPlane = cur;
                Point3D snap;
                bool accepted = false;
                while (true)
                {
                    // Both values are reset on each pass, so Return is only honoured after the
                    // mouse has moved during the current GetPoint call and dir has been set.
                    dir = null;
                    snap = null;
                    // Mouse-move preview. It recomputes snap and dir for the cursor and draws a
                    // red circle on the plane, a blue line to the cursor or snap point, and a red
                    // line of length radius. For example, with radius 5 and the cursor 12 away,
                    // the red line is 5 long and points at the cursor, while the info text shows
                    // 12.
                    Action<Point2D, Point3D> em = (Point2D a, Point3D b) =>
                    {
                        snap = GetSnap(pt, tan, b, cur);

                        devDept.Eyeshot.Entities.Line curline = new devDept.Eyeshot.Entities.Line(pt, b);
                        // Math.Max keeps the guide circle at least 1 unit in radius, so it stays
                        // visible when the current vector has zero length.
                        Circle crc = new Circle(cur, Math.Max(1, radius));
                        crc.Regen(crc.Radius / 100);

                        dir = new Vector3D(pt, b);
                        if (snap != null)
                        {
                            dir = new Vector3D(pt, snap);
                            curline = new devDept.Eyeshot.Entities.Line(pt, snap);
                        }

                        dir.Length = radius;
                        devDept.Eyeshot.Entities.Line newline = new devDept.Eyeshot.Entities.Line(pt, pt + dir);
                        BevAPI.Viewport.Draw(crc, 3, Color.Red);
                        BevAPI.Viewport.Draw(curline, 1, Color.Blue);
                        BevAPI.Viewport.Draw(newline, 3, Color.Red);
                        
                        BevAPI.SetInfo(DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, curline.Length(), false, true));
                    };
                    // GetPoint returns a point when the user clicks and null when an option is
                    // chosen. In the null case, option tells which branch runs.
                    ep = BevAPI.GetPoint(caption, out option, null, em, last, GetPointAccept.None, true, CommandMessage.Ready);
                    if (ep != null)
                        break;
                    else if (option.id == CommandMessage.Sketch5X_NewLeadVector && dir != null)
                    {
                        // The accepted vector has the original length radius, not the distance to
                        // the cursor.
                        v = new Vector3D(pt, pt + dir);
                        p = cur;
                        accepted = true;
                        break;
                    }
                    else if (option.id == CommandMessage.Sketch5X_SelectPlane)
                    {
                        Plane c = BevAPI.SelectPlane(false);
                        // The selected plane is moved so its origin is the lead point, because the
                        // preview and snap candidates are built around cur.Origin.
                        c.Origin = new Point3D(pt.X, pt.Y, pt.Z);
                        cur = c;
                        BevAPI.Viewport.SketchPlane = cur;
                    }
                    else if (option.id == CommandMessage.Sketch5X_AutoSelectPlane)
                    {
                        // The automatic plane is cloned before its origin is moved, so the
                        // caller's autoplane stays unchanged.
                        Plane ap = (Plane)autoplane.Clone();
                        ap.Origin = new Point3D(pt.X, pt.Y, pt.Z);
                        cur = ap;
                        BevAPI.Viewport.SketchPlane = cur;
                    }
                    else if (option.id == CommandMessage.Sketch5X_FlipPlane)
                    {
                        // Flip acts in place on cur, which is always a copy owned by this method.
                        cur.Flip();
                        BevAPI.Viewport.SketchPlane = cur;
                    }
                }
                if (!accepted)
                {
                    // The snap is recomputed only if the last preview had found one. The clicked
                    // point then replaces ep when a candidate still lies near the mouse.
                    if (snap != null)
                    {
                        snap = GetSnap(pt, tan, ep, cur);
                        if (snap != null)
                            ep = snap;
                    }
                    v = new Vector3D(pt, ep);
                    p = cur;
                }
                BevAPI.SetInfo(CommandMessage.Ready);
            }
            catch (BreakCommandException) { }
            BevAPI.Viewport.SketchPlane = orig;
        }

        /// <summary>
        /// Builds four candidate points around cur.Origin. These are the direction of tan2
        /// projected into the plane, scaled to the distance from pt to b, plus that vector turned
        /// 90° about the plane normal, each taken with both signs. BevAPI.Snap returns the
        /// candidate near the current mouse position within tolerance 20. Example: on the XY plane
        /// with the tangent along X and b 10 away, the candidates are the origin plus (±10,0,0) and
        /// (0,±10,0).
        /// </summary>
        private static Point3D GetSnap(Point3D pt, Vector3D tan2, Point3D b, Plane cur)
        {
            // Projecting pt+tan2 onto the plane keeps the candidate directions inside the sketch
            // plane even when the tangent leaves it.
            Point3D tp1 = cur.PointAt(cur.Project(pt + tan2));

            Vector3D v1 = (Vector3D)new Vector3D(pt, tp1) { Length = 1 }.Clone();
            v1.Length = pt.DistanceTo(b);
            Vector3D v2 = (Vector3D)v1.Clone();
            Transformation t = new Transformation();
            t.Rotation(Math.PI * 0.5, cur.AxisZ, pt);
            v2.TransformBy(t);
            Point3D snap = BevAPI.Snap(new List<Point3D>() { cur.Origin + v1, cur.Origin - v1, cur.Origin + v2, cur.Origin - v2 }, BevAPI.Viewport.currentMousePos, 20);
            return snap;
        }

        /// <summary>
        /// Recomputes Connections adaptively. ang is compared with Vector3D.AngleBetween, so it is
        /// in radians, and maxdepth bounds the bisection per segment. grid stays null here, so
        /// GetNormal tests every entity in ents by its closest-point distance. Each segment starts
        /// with normals at its two ends.
        /// </summary>
        internal void AutoNormalCutNew(Transformation transformation, List<Entity> ents, double ang, int maxdepth)
        {
            if (ents.Count <= 0)
                return;
            GeometryGrid3d<Triangle3d> grid = null;
            // The viewport's visual refinement deviation is used as the distance within which a
            // surface counts as touching a sample point.
            double acc = BevAPI.Viewport.GetVisualRefinementDeviation();
            Settings.CutType = CuttingType.Dynamic;
            Connections.Clear();
            double tot = 0, tlen = TopCurve.Length;
            // Normals are found in transformed space. The inverse brings each direction back to
            // the curve's own space before it is stored.
            Transformation invtrans = (Transformation)transformation.Clone();
            invtrans.Invert();
            List<Entity> curlines = new List<Entity>();
            foreach (ICurve c in TopCurve.curves)
            {
                List<ConnectionVector> normals = new List<ConnectionVector>();
                double l = Math.Abs(c.Length());
                Vector3D v1 = GetNormal(c, 0, grid, ents, acc, l, null, transformation);
                Vector3D v2 = GetNormal(c, 1, grid, ents, acc, l, null, transformation);

                normals.Add(new ConnectionVector(0, c.StartPoint, v1, 0));
                normals.Add(new ConnectionVector(1, c.EndPoint, v2, 0));

                GetNormalRec(c, 0, 1, v1, v2, grid, ents, acc, ang, 0, l, normals, maxdepth, transformation);
                normals = CleanNormals(normals);
                foreach (ConnectionVector cv in normals)
                {
                    // The segment-local length fraction is turned into a fraction of the whole top
                    // curve. With segments of length 4 and 6, a sample at 0.5 of the second gives
                    // t = 4 + 3 = 7, stored as 0.7.
                    double t = tot + l * cv.TopParam;
                    cv.Dir.TransformBy(invtrans);
                    Connections.Add(new ConnectionVector(t / tlen, cv.TopPos, cv.Dir, 0));

                    // Temporary green lines show progress while the surfaces are evaluated.
                    // DoEvents lets the viewport repaint between segments, and the lines are
                    // removed once all segments are done.
                    Line line = new Line(cv.TopPos, cv.TopPos - cv.Dir * Settings.Vectors.DisplayLength * 0.5);
                    line.LineWeightMethod = colorMethodType.byLayer;
                    line.LineWeight = 2f;
                    line.TransformBy(transformation);
                    BevAPI.Viewport.Entities.Add(line, Color.Green);
                    curlines.Add(line);
                }
                BevAPI.Invalidate();
                Application.DoEvents();
                tot += l;
            }
            foreach (Entity e in curlines)
                BevAPI.Viewport.Entities.Remove(e);
            // Adjacent segments each add a sample at their shared end, so the same t is present
            // twice before this call.
            RemoveDuplicates(0);
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Sorts the samples and keeps the first and last. An interior sample is kept only if its
        /// direction differs by more than 0.01° from the interpolation of its two original
        /// neighbours at its relative position between them. Lists of two or fewer are returned
        /// unsorted and unchanged. Neighbours are taken from the full list, not from the samples
        /// already kept.
        /// </summary>
        private List<ConnectionVector> CleanNormals(List<ConnectionVector> normals)
        {
            if (normals.Count <= 2)
                return normals;
            List<ConnectionVector> res = new List<ConnectionVector>();
            normals.Sort();
            res.Add(normals[0]);
            for(int i = 1; i < normals.Count - 1; i++)
            {
                DALVEREX.Genamo.Vector3d d1 = new Vector3d(normals[i - 1].Dir.X, normals[i - 1].Dir.Y, normals[i - 1].Dir.Z);
                DALVEREX.Genamo.Vector3d d2 = new Vector3d(normals[i].Dir.X, normals[i].Dir.Y, normals[i].Dir.Z);
                DALVEREX.Genamo.Vector3d d3 = new Vector3d(normals[i + 1].Dir.X, normals[i + 1].Dir.Y, normals[i + 1].Dir.Z);

                double t1 = normals[i - 1].TopParam;
                double t2 = normals[i].TopParam;
                double t3 = normals[i + 1].TopParam;
                DALVEREX.Genamo.Vector3d d = d1.Interpolate(d3, Calc.Map(t2, t1, t3, 0, 1));
                
                // 0.01 degrees
                if (d2.Angle(d) > 0.00017453292519943296)
                    res.Add(normals[i]);
            }
            res.Add(normals[normals.Count - 1]);
            return res;
        }

        /// <summary>
        /// Bisects the length-fraction interval [p1, p2]. The normal at the midpoint is compared
        /// with the normalized blend of the end normals. If the angle exceeds ang, the sample is
        /// recorded and both halves are refined; otherwise the interval is left as is. Levels 0 to
        /// maxdepth are evaluated, so at most 2^(maxdepth+1)−1 midpoints are added per segment.
        /// </summary>
        private void GetNormalRec(ICurve c, double p1, double p2, Vector3D v1, Vector3D v2, GeometryGrid3d<Triangle3d> grid, List<Entity> ents, double acc, double ang, int depth, double length, List<ConnectionVector> normals, int maxdepth, Transformation transformation)
        {
            if (depth > maxdepth)
                return;

            double p = (p1 + p2) * 0.5;

            DALVEREX.Genamo.Vector3d d1 = new Vector3d(v1.X, v1.Y, v1.Z);
            DALVEREX.Genamo.Vector3d d2 = new Vector3d(v2.X, v2.Y, v2.Z);
            DALVEREX.Genamo.Vector3d d = d1.Interpolate(d2, 0.5);
            Vector3D targ = new Vector3D(d.x, d.y, d.z);
            targ.Normalize();

            // The interpolated direction is passed as the target, so when several surfaces
            // qualify, the one whose normal best continues the neighbours is chosen.
            Vector3D v = GetNormal(c, p, grid, ents, acc, length, targ, transformation);

            if (Math.Abs(Vector3D.AngleBetween(v, targ)) > ang)
            {
                // p is a length fraction and is turned into a curve parameter before the point is
                // evaluated.
                c.GetParamFromLength(length * p, out double cpar);
                Point3D tp = c.PointAt(cpar);
                normals.Add(new ConnectionVector(p, tp, v, 0));

                GetNormalRec(c, p1, p, v1, v, grid, ents, acc, ang, depth + 1, length, normals, maxdepth, transformation);
                GetNormalRec(c, p, p2, v, v2, grid, ents, acc, ang, depth + 1, length, normals, maxdepth, transformation);
            }
        }

        /// <summary>
        /// Takes the point at length fraction p, transforms it into surface space and collects the
        /// surfaces within acc. If none qualify, it uses the best of all ents. If several qualify,
        /// it uses the best by target angle when a target is given, otherwise the user's choice.
        /// Returns the unit normal at the closest point, negated.
        /// </summary>
        private Vector3D GetNormal(ICurve c, double p, GeometryGrid3d<Triangle3d> grid, List<Entity> ents, double acc, double length, Vector3D target, Transformation transformation)
        {
            c.GetParamFromLength(length * p, out double cpar);
            Point3D start = c.PointAt(cpar);
            start.TransformBy(transformation);
            List<Entity> cands = new List<Entity>();

            Point3D close = new Point3D();
            if (grid != null)
                cands = CollectSurfaces(grid, start, acc);
            else
            {
                for (int i = 0; i < ents.Count; i++)
                {
                    double dist = ((Surface)ents[i]).ClosestPointTo(start, ref close);
                    if (Math.Abs(dist) < acc)
                        cands.Add(ents[i]);
                }
            }
            if (cands.Count == 0)
                cands.Add(FindBestSurface(ents, start, target));
            else if (cands.Count > 1)
            {
                if (target != null)
                    cands[0] = FindBestSurface(cands, start, target);
                else
                    cands[0] = SelectSurface(c, start, cands);
            }

            Surface sur1 = cands[0] as Surface;
            sur1.ClosestPointTo(start, ref close);
            sur1.Project(close, out Point2D uv);
            Vector3D nm1 = (Vector3D)sur1.Normal(uv).Clone();
            nm1.Normalize();
            // Negation gives the direction convention shared by AutoNormalCut2 and
            // FindBestSurface's angle test.
            nm1.Negate();
            return nm1;
        }

        /// <summary>
        /// Groups the candidate surfaces by normal direction at pt, treating normals within 0.1° as
        /// the same. If only one direction remains, its first surface is returned without asking.
        /// Otherwise one blue line per direction is shown for the user to pick. Each line maps to
        /// the first surface that produced that direction. A cancelled or failed selection returns
        /// ents[0].
        /// </summary>
        private Entity SelectSurface(ICurve c, Point3D pt, List<Entity> ents)
        {
            List<ICurve> carr = new List<ICurve>();
            List<Vector3D> varr = new List<Vector3D>();
            Dictionary<ICurve, Entity> dic = new Dictionary<ICurve, Entity>();
            int cc = 0;
            foreach (Entity e in ents)
            {
                Surface sur1 = e as Surface;
                Point3D close = new Point3D();
                sur1.ClosestPointTo(pt, ref close);
                sur1.Project(close, out Point2D uv);
                Vector3D nm1 = (Vector3D)sur1.Normal(uv).Clone();
                nm1.Normalize();
                bool dupl = false;
                for (int i = 0; i < cc; i++)
                {
                    double ang = Vector3D.AngleBetween(varr[i], nm1);
                    // 0.1 degrees
                    if (ang < 0.0017453292519943296)
                    {
                        dupl = true;
                        break;
                    }
                }
                if (!dupl)
                {
                    carr.Add(new Line(pt, pt + nm1 * Settings.Vectors.DisplayLength * 3));
                    varr.Add(nm1);
                    dic[carr[carr.Count - 1]] = e;
                    cc++;
                }
            }

            if (cc == 1)
                return dic[carr[0]];

            foreach (ICurve c2 in carr)
                BevAPI.Viewport.Entities.Add(c2 as Entity, Color.Blue);

            EventOption opt;
            Point3D par;
            ICurve res = null;
            Action<Entity> curDrag = (Entity e) =>
            {
                // While the user drags, the processed curve is drawn in yellow and the hovered
                // normal line in red.
                BevAPI.Viewport.Draw(c, 3, Color.Yellow, false);
                BevAPI.Viewport.Draw(e as ICurve, 3, Color.Red, false);
            };
            // Any exception from the selection is treated as no choice, so the temporary lines are
            // still removed below.
            try
            {
                res = BevAPI.SelectICurve(CommandMessage.Sketch5X_SelectNormal, carr, out opt, out par, curDrag);
            }
            catch
            { }
            foreach (ICurve c2 in carr)
                BevAPI.Viewport.Entities.Remove(c2 as Entity);
            if (res == null)
                return ents[0];
            return dic[res];
        }

        /// <summary>
        /// Without a target, picks the candidate whose closest point is nearest to pt. With a
        /// target, picks the one whose negated unit normal makes the smallest angle with the
        /// target, and bestdist then holds an angle. Returns null for an empty list.
        /// </summary>
        private Entity FindBestSurface(List<Entity> candidates, Point3D pt, Vector3D target)
        {
            Entity res = null;
            double bestdist = double.MaxValue;
            Point3D close = null;
            for (int i = 0; i < candidates.Count; i++)
            {
                Surface sur = candidates[i] as Surface;
                sur.ClosestPointTo(pt, ref close);
                double dist = pt.DistanceTo(close);
                if (target == null)
                {
                    if (res == null || dist < bestdist)
                    {
                        res = candidates[i];
                        bestdist = dist;
                    }
                }
                else
                {
                    sur.Project(close, out Point2D uv);
                    Vector3D nm1 = (Vector3D)sur.Normal(uv).Clone();
                    nm1.Normalize();
                    nm1.Negate();

                    double ang = Math.Abs(Vector3D.AngleBetween(target, nm1));
                    if (res == null || ang < bestdist)
                    {
                        res = candidates[i];
                        bestdist = ang;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// With a non-empty ents list, the work is handed to AutoNormalCut2. Otherwise triangles
        /// are collected with ents null and each sample takes a triangle normal. The sampled t
        /// values come from lengths, so a first segment of length 4 out of 10, with its parameter
        /// midpoint at half length, gives samples at 0, 0.2 and 0.4.
        /// </summary>
        internal void AutoNormalCut(Transformation transformation, List<Entity> ents = null)
        {
            Settings.CutType = CuttingType.Dynamic;
            if (ents != null && ents.Count > 0)
            {
                AutoNormalCut2(transformation, ents);
                return;
            }
            Extents3d ext;
            GeometryGrid3d<Triangle3d> grid = BevAPI.CollectTriangles(out ext, ents, 20);

            Connections.Clear();
            double tlen = TopCurve.Length;
            double tot = 0;

            List<Pair<Point3D, double>> points = new List<Pair<Point3D, double>>();
            points.Add(new Pair<Point3D, double>(TopCurve.curves[0].StartPoint, 0));
            double top2 = 0;
            foreach (ICurve c in TopCurve.curves)
            {
                if (c.GetLengthFromParam(c.Domain.Mid, out top2))
                    points.Add(new Pair<Point3D, double>(c.PointAt(c.Domain.Mid), (tot + top2) / tlen));
                tot += c.Length();
                double t2 = tot / tlen;
                points.Add(new Pair<Point3D, double>(c.EndPoint, t2));
            }

            // The search radius is 10% larger than the refinement deviation.
            double acc = BevAPI.Viewport.GetVisualRefinementDeviation() * 1.1;
            foreach (Pair<Point3D, double> pPoint in points)
            {
                double t = pPoint.Second;
                // Clamping keeps t within 0 to 1 if the summed lengths round slightly past the
                // total.
                t = Calc.Clamp(t, 0, 1);
                Point3D p1 = pPoint.First;
                DALVEREX.Genamo.Point3d pg = new Point3d(p1.X, p1.Y, p1.Z);
                IEnumerable<Triangle3d> tris = grid.Collect(p1.X, p1.Y, p1.Z, acc);
                List<Vector3D> norms = new List<Vector3D>();
                foreach (Triangle3d tri in tris)
                {
                    DALVEREX.Genamo.Point3d tp1 = tri.ClosestPoint(pg);
                    double dist = tp1.Distance(pg);
                    if (dist < acc)
                    {
                        DALVEREX.Genamo.Vector3d gg = -tri.Normal;
                        norms.Add(new Vector3D(gg.x, gg.y, gg.z));
                    }
                }
                // When no triangle is near, (0,0,1) is used, and the negation below turns it into
                // (0,0,−1).
                if (norms.Count <= 0)
                    norms.Add(new Vector3D(0, 0, 1));
                Vector3D v = null;
                double bestAng = double.MaxValue;
                foreach (Vector3D nm in norms)
                {
                    // Among the nearby triangles, the one whose negated normal is closest to +Z
                    // wins. Negate flips the chosen entry in place, so the stored vector equals
                    // that triangle's own normal.
                    double ang = Vector3D.AngleBetween(Vector3D.AxisZ, nm) * BevAPI.RadToDeg;
                    if (v == null || ang < bestAng)
                    {
                        v = nm;
                        v.Negate();
                        bestAng = ang;
                    }
                }
                if (v != null)
                    Connections.Add(new ConnectionVector(t, p1, v, 0));
            }
        }

        /// <summary>
        /// Uses the same start, parameter-midpoint and end samples as AutoNormalCut. For each
        /// sample, it takes the grid's surface near the point, or all ents if none, and keeps the
        /// nearest. The scan stops early at the first surface within acc that is also the nearest
        /// so far. The stored direction is the negated unit normal at the closest point.
        /// </summary>
        private void AutoNormalCut2(Transformation transformation, List<Entity> ents)
        {
            Extents3d ext;
            GeometryGrid3d<Triangle3d> grid = BevAPI.CollectTriangles(out ext, ents, 20);

            double acc = BevAPI.Viewport.GetVisualRefinementDeviation();
            Settings.CutType = CuttingType.Dynamic;
            Connections.Clear();
            double tlen = TopCurve.Length;
            double tot = 0;

            List<Pair<Point3D, double>> points = new List<Pair<Point3D, double>>();
            points.Add(new Pair<Point3D, double>(TopCurve.curves[0].StartPoint, 0));
            double top2 = 0;
            foreach (ICurve c in TopCurve.curves)
            {
                if (c.GetLengthFromParam(c.Domain.Mid, out top2))
                    points.Add(new Pair<Point3D, double>(c.PointAt(c.Domain.Mid), (tot + top2) / tlen));
                tot += c.Length();
                double t2 = tot / tlen;
                points.Add(new Pair<Point3D, double>(c.EndPoint, t2));
            }

            Point3D close1 = null;
            foreach (Pair<Point3D, double> pPoint in points)
            {
                List<Entity> cands = CollectSurfaces(grid, pPoint.First, acc);
                if (cands.Count <= 0)
                    cands = ents;
                double t = pPoint.Second;
                t = Calc.Clamp(t, 0, 1);
                Point3D p1 = pPoint.First;
                Point3D close = null;
                double mindist = double.MaxValue;
                Surface suru = null;
                foreach (Entity e in cands)
                {
                    Surface sur1 = e as Surface;
                    double d = Math.Abs(sur1.ClosestPointTo(p1, ref close1));
                    if (d < mindist)
                    {
                        mindist = d;
                        close = close1;
                        suru = sur1;
                        if (d < acc)
                            break;
                    }
                }
                suru.Project(close, out Point2D uv);
                Vector3D nm1 = (Vector3D)suru.Normal(uv).Clone();
                nm1.Normalize();
                nm1.Negate();
                Connections.Add(new ConnectionVector(t, p1, nm1, 0));
            }
        }

        /// <summary>
        /// Returns at most one surface: the Tag of the first triangle within acc of pt whose Tag is
        /// a Surface. The loop breaks there, so later surfaces are never reported.
        /// </summary>
        private List<Entity> CollectSurfaces(GeometryGrid3d<Triangle3d> grid, Point3D pt, double acc)
        {
            Set<Entity> res = new Set<Entity>();

            Point3d pg = new Point3d(pt.X, pt.Y, pt.Z);
            IEnumerable<Triangle3d> tris = grid.Collect(pt.X, pt.Y, pt.Z, acc);
            
            foreach (Triangle3d tri in tris)
            {
                Point3d tp1 = tri.ClosestPoint(pg);
                double dist = tp1.Distance(pg);
                if (dist < acc)
                {
                    if (tri.Tag != null && tri.Tag is Surface)
                    {
                        res.Add(tri.Tag as Entity);
                        break;
                    }
                }
            }
            return res.ToList();
        }

        /// <summary>
        /// Both the sub curve and the top curve are replaced by new curves built at pt.
        /// </summary>
        internal void UpdateStop(Point3D pt)
        {
            SubCurve = new CompCurve(pt, 0.001);
            TopCurve = new CompCurve(pt, 0.001);
        }

        /// <summary>
        /// Reverses the direction of travel. Each connection's parameters are mirrored (0.3 becomes
        /// 0.7), and the list is reversed so it stays in ascending order. Microjoints are
        /// re-parameterized from their stored positions on the reversed sub curve. Left and right
        /// kerf swap, because the material side flips relative to the travel direction; any other
        /// kerf value is kept.
        /// </summary>
        internal void Reverse()
        {
            TopCurve.Reverse();
            SubCurve.Reverse();
            if (BotCurve != null)
                BotCurve.Reverse();
            foreach (ConnectionVector cv in Connections)
            {
                cv.TopParam = 1 - cv.TopParam;
                cv.BotParam = 1 - cv.BotParam;
            }
            Connections.Reverse();
            foreach (Microjoint5X mj in MicroJoints)
                mj.par = SubCurve.Param(mj.pos);
            if (Settings.Kerf == KerfType.Left)
                Settings.Kerf = KerfType.Right;
            else if (Settings.Kerf == KerfType.Right)
                Settings.Kerf = KerfType.Left;
        }

        /// <summary>
        /// Restarting the sub curve shifts every parameter, so microjoint parameters are recomputed
        /// from their stored positions.
        /// </summary>
        internal void ChangeSubStart(Point3D cp)
        {
            double par = SubCurve.Param(cp);
            SubCurve.ChangeStart(par);

            foreach (Microjoint5X mj in MicroJoints)
                mj.par = SubCurve.Param(mj.pos);
        }

        /// <summary>
        /// Projects the forward start tangent into the lead-in plane, scales it to the lead-in
        /// length, and rotates it about the plane normal by ang+π. The sign depends on the kerf
        /// side. Thus ang 0 gives a lead-in pointing straight back against the direction of travel;
        /// for example, a +X tangent with length 5 gives (−5,0,0). With no left or right kerf, the
        /// lead-in vector is left unchanged.
        /// </summary>
        internal void SetLeadinAngle(double ang)
        {
            Plane p1 = Settings.Leads.LeadinPlane;
            Vector3D tan = SubCurve.StartTangent();
            Point3D pt = SubCurve.StartPoint;
            Point3D ep = pt + tan;
            Point3D tp1 = p1.PointAt(p1.Project(ep));
            Vector3D vect = new Vector3D(pt, tp1);
            vect.Length = Settings.Leads.Leadin;
            Transformation t = new Transformation();
            if (Settings.Kerf == KerfType.Left)
                t.Rotation(-(ang + Math.PI), p1.AxisZ, pt);
            else if (Settings.Kerf == KerfType.Right)
                t.Rotation((ang + Math.PI), p1.AxisZ, pt);
            else
                return;
            vect.TransformBy(t);
            Settings.Leads.LeadinVector = vect;
        }

        /// <summary>
        /// Like SetLeadinAngle, but it uses the end tangent without the extra π, so ang 0 gives a
        /// lead-out continuing straight ahead. For the same kerf side, the rotation sign is the
        /// opposite of the lead-in's. The vector is left unchanged when the kerf is neither left
        /// nor right.
        /// </summary>
        internal void SetLeadoutAngle(double ang)
        {
            Plane p1 = Settings.Leads.LeadoutPlane;
            Vector3D tan = SubCurve.EndTangent();
            Point3D pt = SubCurve.EndPoint;
            Point3D ep = pt + tan;
            Point3D tp1 = p1.PointAt(p1.Project(ep));
            Vector3D vect = new Vector3D(pt, tp1);
            vect.Length = Settings.Leads.Leadout;
            Transformation t = new Transformation();
            if (Settings.Kerf == KerfType.Left)
                t.Rotation(ang, p1.AxisZ, pt);
            else if (Settings.Kerf == KerfType.Right)
                t.Rotation(-ang, p1.AxisZ, pt);
            else
                return;
            vect.TransformBy(t);
            Settings.Leads.LeadoutVector = vect;
        }
    }
}
