/*
 * Repeats a selected part or group of entities as many times as will fit in a rectangle. The
 * rectangle is either the clamped area of a picked sheet entity or a box the user drags from a
 * corner. Execute gathers the outer contours of the selection, merges them and picks a path: a
 * single circular or rectangular outline gets a live grid preview and is placed directly, and any
 * other shape goes to SingleNesting. SingleNesting mirrors the problem into the positive quadrant
 * and tries rectangle, circle and paired layouts over many rotations. Each better layout is drawn
 * at once by PlotBest, which erases the previous one through the shared ents list, so the layout
 * shown when the search ends or Escape is pressed stays in the drawing. The fields area, acc, ss,
 * SheetTransform and multipletools are set in Execute or SingleNesting and read by the helpers, so
 * the helpers rely on those steps having run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace DALVEREX.Nest;public class CommandSingle : IUserCommand
{
    /// <summary>
    /// Preview entities added by PlotBest. Each call erases the set listed here before drawing the
    /// new best layout, so only one layout is shown at a time.
    /// </summary>
    private List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();

    /// <summary>
    /// Area of the part, which SetProgress uses to turn a part count into a fill percentage. It is
    /// set from the outer contours in Execute, or from the single shape in the circle and rectangle
    /// paths.
    /// </summary>
    private double area;

    /// <summary>
    /// Flattening and arc-fit tolerance: one thousandth of the larger side of the selection's outer
    /// extents. For example, a 500 by 200 selection gives 0.5.
    /// </summary>
    private double acc;

    /// <summary>
    /// Selection whose entities PlotBest copies for every placement, so it must still hold the
    /// original selection while a search runs.
    /// </summary>
    private InputSelect ss;

    /// <summary>
    /// World transforms of the last layout drawn by PlotBest, kept so the parameterless PlotBest
    /// can redraw the same layout.
    /// </summary>
    private List<Matrix2d> bestmat = new List<Matrix2d>();

    /// <summary>
    /// Mirror that maps the chosen quadrant onto the positive one, so the nest always works up and
    /// to the right from the corner. SetSheetTransform sets it together with its inverse.
    /// </summary>
    private Matrix2d SheetTransform;

    private Matrix2d SheetTransformInverse;

    /// <summary>
    /// True when a selected part carries more than one tool. Execute stops with a message in that
    /// case, and SingleNesting skips the plain rectangle grid when it is set.
    /// </summary>
    private bool multipletools;

    /// <summary>
    /// Reports the localized command name and the same identifier string that Execute passes to the
    /// registration check. The shortcut argument is left unchanged.
    /// </summary>
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
        name = LTF.Single;
        unique_id = "S4AB3399E9BF454F8A9A229131B6C6E57";
    }

    /// <summary>
    /// Runs the whole command: checks, selection, options dialog, contour gathering, then one of
    /// the sheet, circle, rectangle or free-shape paths. A cancel or failed check at any step
    /// returns without adding entities.
    /// </summary>
    public void Execute()
    {
        multipletools = false;
        // Returns at once when the command identifier is not registered. A failed GetMatMac also
        // ends the command, and its outputs are not used further here.
        if (!CoreAPI.IsRegistered("S4AB3399E9BF454F8A9A229131B6C6E57"))
        {
            return;
        }
        if (!Cam2d2.CamAPI.GetMatMac(out var mat, out var _))
        {
            return;
        }
        Drawing drawingOrExcept = CoreAPI.GetDrawingOrExcept();
        // ents is cleared without erasing, so entities drawn by an earlier run stay in the drawing
        // as that run's result.
        ents.Clear();
        ss = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
        ss.EnableSinglePick = true;
        if (ss.Activate() == InputResult.Cancel)
        {
            return;
        }
        // One selected part with more than one tool blocks the whole command, and this is checked
        // before the dialog opens.
        foreach (LinkListNode<Entity> selectedEntite in ss.SelectedEntites)
        {
            if (selectedEntite.Data is Cam2d2.EntityPart && (selectedEntite.Data as Cam2d2.EntityPart).Tools.Count > 1)
            {
                multipletools = true;
            }
        }
        if (multipletools)
        {
            System.Windows.Forms.MessageBox.Show("Multi tool nesting not supported.");
        }
        else
        {
            SingleNestForm singleNestForm = new SingleNestForm();
            if (singleNestForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // A negative part distance from the dialog is raised to zero, because it is later
            // halved and used to grow contours and cells.
            double partdist = singleNestForm.partdistance;
            if (partdist < 0.0)
            {
                partdist = 0.0;
            }
            // rotidx selects the rotation mode. 0 means the full search, 1 and 6 forbid the
            // 90-degree turn in the grid helpers, and SingleNesting maps 2 to 5 to fixed angle
            // steps.
            int rotidx = singleNestForm.rotationidx;
            List<Poly2d> polys = new List<Poly2d>();
            Extents2d extents2d = new Extents2d();
            area = 0.0;
            foreach (LinkListNode<Entity> selected in ss.SelectedEntites)
            {
                // Each selected entity becomes a region. For parts, the region is replaced by
                // their collision geometry plus their extra outlines, each moved by the part's own
                // matrix into drawing space.
                Region2d region2d = selected.Data.ToRegion();
                if (selected.Data is Cam2d2.EntityPart)
                {
                    if ((selected.Data as Cam2d2.EntityPart).Tools.Count > 1)
                    {
                        multipletools = true;
                    }
                    region2d = new Region2d((selected.Data as Cam2d2.EntityPart).CollisionGeometry(true, true, true, false));
                    foreach (Cam2d2.PartPoly otherObject in (selected.Data as Cam2d2.EntityPart).Part.Part.OtherObjects)
                    {
                        Poly2d poly2d = new Poly2d(otherObject.ToPoly());
                        poly2d.Transform((selected.Data as Cam2d2.EntityPart).Matrix);
                        region2d.Add(poly2d);
                    }
                }
                // A single closed clockwise contour is turned counter-clockwise so the filter
                // below keeps it as an outer boundary instead of discarding it.
                if (region2d.Count == 1 && region2d[0].Closed && region2d[0].Direction == Direction.Clockwise)
                {
                    region2d[0].Reverse();
                }
                foreach (Poly2d item in region2d)
                {
                    // Empty and near-zero-length contours are skipped. Closed clockwise
                    // contours (holes) are dropped, so only outer shapes decide spacing.
                    if (item.EdgeCount > 0 && !(item.Length < 1E-06))
                    {
                        if (item.Closed && item.Direction == Direction.CounterClockwise)
                        {
                            extents2d.Append(item.Extents);
                            polys.Add(new Poly2d(item));
                            area += item.Area;
                        }
                        else if (!item.Closed)
                        {
                            // Open contours get a 0.001 band so they take up space and can join
                            // the union as closed outer shapes. Their area is not added to the
                            // area field.
                            Poly2d poly2d2 = item.Swell(0.001);
                            poly2d2.Direction = Direction.CounterClockwise;
                            extents2d.Append(poly2d2.Extents);
                            polys.Add(poly2d2);
                        }
                    }
                }
            }
            // Overlapping outer shapes are merged, so polys.Count afterwards tells whether the
            // selection forms one outline.
            polys = new Region2d(polys).Union().Polys;
            acc = Math.Max(extents2d.Width, extents2d.Height) / 1000.0;
            // The extents are reset so the free-shape path can collect them again after arc
            // fitting and flattening.
            extents2d = new Extents2d();
            // In sheet mode the nest area is the sheet's clamped extents offset by the negated
            // collar width. It is searched with 40 coarse angles from quadrant 0, and the method
            // returns when the search ends.
            if (singleNestForm.Sheet)
            {
                if (CoreAPI.SelectEntity(out var ent, LTF.SelectSheet, null, (Entity e) => e is Cam2d2.EntitySheet) != InputResult.OK)
                {
                    return;
                }
                Cam2d2.EntitySheet entitySheet = ent.Data as Cam2d2.EntitySheet;
                Extents2d clampedExtents = entitySheet.GetClampedExtents();
                clampedExtents.Offset(0.0 - entitySheet.CollarWidth);
                CoreAPI.Echo(LTF.PressESC);
                SingleNesting(polys, clampedExtents, 40, partdist, 0, 0.0, rotidx);
                return;
            }
            Point2d point2d = default(Point2d);
            // Otherwise the user picks the first corner. The opposite corner is picked later
            // inside one of the dynamic previews.
            if (CoreAPI.GetPoint(out point2d, null, LTF.SpecifyCorner, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                return;
            }
            // A single merged outline may be a circle or a rectangle, and each of these gets a
            // direct grid preview instead of the search.
            if (polys.Count == 1)
            {
                // IsCircular checks the outline with tolerance 0.9999 and returns the matching
                // circle. Circles go to the circle grid, which places copies of the original
                // selected entities.
                if (polys[0].IsCircular(out var res, 0.9999))
                {
                    DynamicCircleNest(res, ss.SelectedEntites, partdist, point2d);
                    return;
                }
                List<Point2d> points = new List<Point2d>();
                foreach (PolyPoint2d point in polys[0].Flatten(acc, FlattenMode.Line2Line).Points)
                {
                    points.Add(new Point2d(point));
                }
                // AlignBox gives the angle that aligns the flattened outline with its box. Any
                // rotation mode other than 0 keeps the outline as drawn.
                double align = Calc.AlignBox(points);
                if (rotidx != 0)
                {
                    align = 0.0;
                }
                Poly2d aligned = new Poly2d(polys[0]);
                aligned.Rotate(0.0 - align);
                double area = aligned.Area;
                // The outline counts as a rectangle when its area equals its box area within 0.01
                // percent of its area. For example, an area of 2000 allows a difference of 0.2.
                if (Calc.Equals(area, aligned.Extents.Area, area * 0.0001))
                {
                    DynamicRectangleNest(aligned, align, ss.SelectedEntites, partdist, point2d, rotidx != 1 && rotidx != 6);
                    return;
                }
            }
            // Free shapes are arc-fitted at half the tolerance and then flattened to line chords,
            // which is the form SingleNesting works with.
            for (int i = 0; i < polys.Count; i++)
            {
                polys[i] = polys[i].ArcFit(acc * 0.5);
                polys[i] = polys[i].Flatten(acc, FlattenMode.LineChord);
                extents2d.Append(polys[i].Extents);
            }
            // After the preview, tr is the second corner. Its side of the first corner gives the
            // quadrant that SingleNesting mirrors into the positive one, using the same tests as
            // GetQuadrant.
            if (DynamicSingleNest(polys, partdist, point2d, rotidx != 1 && rotidx != 6, out var tr))
            {
                int quad = 3;
                if (tr.X >= point2d.x && tr.Y >= point2d.y)
                {
                    quad = 0;
                }
                else if (tr.X <= point2d.x && tr.Y >= point2d.y)
                {
                    quad = 1;
                }
                else if (tr.X <= point2d.x && tr.Y <= point2d.y)
                {
                    quad = 2;
                }
                // The yellow outline of the picked area is a temporary marker. It stays visible
                // during the search and is erased once SingleNesting returns, whether it ran out
                // of angles or Escape stopped it.
                Extents2d dragged = new Extents2d(point2d, tr);
                LinkListNode<Entity> toErase = CadAPI.AddPoly(dragged.ToPoly(), CadColor.Yellow);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                CoreAPI.Echo(LTF.PressESC);
                SingleNesting(polys, dragged, 40, partdist, quad, 0.0, rotidx);
                drawingOrExcept.EraseEntity(toErase);
            }
        }
    }

    /// <summary>
    /// Shows a live grid preview of the free shape while the user drags the second corner, then
    /// returns that corner in tr. It returns false, with tr left null, when the pick is cancelled.
    /// No entities are added here.
    /// </summary>
    private bool DynamicSingleNest(List<Poly2d> pls, double partdist, Point2d pos, bool rotate, out Point2d tr)
    {
        Extents2d box = new Extents2d();
        foreach (Poly2d pl in pls)
        {
            box.Append(pl.Extents);
        }
        // Each cell is the shapes' box grown by half the part distance on every side, so
        // neighbouring cells keep a full gap between parts.
        box.Offset(partdist * 0.5);
        Point2d ll = box.BottomLeft;
        tr = null;
        int quad = 0;
        bool keeporiginal = false;
        // pd shifts the grid back by half the gap, and the room passed to the grid gets the full
        // gap added, so the outer margins may overhang the picked area. For example, a 100-wide
        // part with gap 10 makes 110-wide cells, and a 330-wide pick gives 340 of room, so three
        // columns fit.
        Matrix2d pd = Matrix2d.CreateTranslation((0.0 - partdist) * 0.5, (0.0 - partdist) * 0.5);
        if (CoreAPI.GetPoint(out var pt, null, LTF.SpecifyCorner, delegate(XORDrawer s)
        {
            double width;
            double height;
            // keeporiginal is always false here, so pos stays the picked corner and only quad is
            // updated.
            pos = GetQuadrant(box, pos, keeporiginal, s.TrackingPoint, out quad);
            Extents2d extents2d = new Extents2d();
            extents2d.Append(pos);
            extents2d.Append(s.TrackingPoint);
            // The rubber box is grown by DirectDrawUtil.WorldScale before it is drawn.
            extents2d.Offset(DirectDrawUtil.WorldScale);
            s.DrawWorldPoly(extents2d.ToPoly());
            width = Math.Abs(s.TrackingPoint.X - pos.X);
            height = Math.Abs(s.TrackingPoint.Y - pos.Y);
            List<Matrix2d> placements = (rotate ? RectangleNest.Calculate(width + partdist, height + partdist, box.Width, box.Height) : RectangleNest.CalculateNoRot(width + partdist, height + partdist, box.Width, box.Height));
            for (int i = 0; i < placements.Count; i++)
            {
                // The chain reads left to right: move the padded box's lower-left to the origin,
                // apply the grid placement, move to the corner, then shift back by half the gap.
                placements[i] = Matrix2d.CreateTranslation(0.0 - ll.X, 0.0 - ll.Y) * placements[i] * Matrix2d.CreateTranslation(pos.X, pos.Y) * pd;
            }
            foreach (Matrix2d placement in placements)
            {
                Extents2d cell = new Extents2d(box);
                cell.Transform(placement);
                double m = 0.0;
                double m2 = 0.0;
                // For corners to the left or below, each cell is mirrored about the corner's
                // vertical or horizontal line by a pure translation. For example, with corner x at
                // 0 and a cell from 2 to 5, m = -3 - 4 = -7, which moves the cell to -5..-2.
                if (quad == 1 || quad == 2)
                {
                    m = 0.0 - cell.Width - 2.0 * (cell.Left - pos.X);
                }
                if (quad == 3 || quad == 2)
                {
                    m2 = 0.0 - cell.Height - 2.0 * (cell.Bottom - pos.Y);
                }
                Matrix2d cellMatrix = placement * Matrix2d.CreateTranslation(m, m2);
                foreach (Poly2d pl2 in pls)
                {
                    Poly2d poly2d = new Poly2d(pl2);
                    poly2d.Transform(cellMatrix);
                    s.DrawWorldPoly(poly2d);
                }
            }
            // Passing totcnt 0 keeps SetProgress from advancing the progress bar, so it only
            // updates the text and pumps events.
            SetProgress(0, placements.Count, width, height);
        }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
        {
            return false;
        }
        tr = pt;
        return true;
    }

    /// <summary>
    /// Rectangle path: the same live preview as DynamicSingleNest but drawing only cell outlines.
    /// After the pick it adds rotated copies of the original entities to every cell directly,
    /// without any search.
    /// </summary>
    private void DynamicRectangleNest(Poly2d pl, double align, List<LinkListNode<Entity>> ents, double partdist, Point2d pos, bool rotate)
    {
        Extents2d box = pl.Extents;
        box.Offset(partdist * 0.5);
        Point2d ll = box.BottomLeft;
        int quad = 0;
        bool keeporiginal = false;
        Matrix2d pd = Matrix2d.CreateTranslation((0.0 - partdist) * 0.5, (0.0 - partdist) * 0.5);
        // area is set to the rectangle's area so SetProgress shows its fill percentage.
        area = pl.Area;
        if (CoreAPI.GetPoint(out var pt, null, LTF.SpecifyCorner, delegate(XORDrawer s)
        {
            double width;
            double height;
            pos = GetQuadrant(box, pos, keeporiginal, s.TrackingPoint, out quad);
            Extents2d extents2d = new Extents2d();
            extents2d.Append(pos);
            extents2d.Append(s.TrackingPoint);
            extents2d.Offset(DirectDrawUtil.WorldScale);
            s.DrawWorldPoly(extents2d.ToPoly());
            width = Math.Abs(s.TrackingPoint.X - pos.X);
            height = Math.Abs(s.TrackingPoint.Y - pos.Y);
            List<Matrix2d> placements = (rotate ? RectangleNest.Calculate(width + partdist, height + partdist, box.Width, box.Height) : RectangleNest.CalculateNoRot(width + partdist, height + partdist, box.Width, box.Height));
            for (int i = 0; i < placements.Count; i++)
            {
                placements[i] = Matrix2d.CreateTranslation(0.0 - ll.X, 0.0 - ll.Y) * placements[i] * Matrix2d.CreateTranslation(pos.X, pos.Y) * pd;
                Extents2d cell = new Extents2d(box);
                cell.Transform(placements[i]);
                if (quad == 1)
                {
                    // The preview mirrors the cell box itself rather than building a matrix.
                    // Quadrant 0 needs no change.
                    cell.Translate(0.0 - cell.Width - 2.0 * (cell.Left - pos.X), 0.0);
                }
                else if (quad == 2)
                {
                    cell.Translate(0.0 - cell.Width - 2.0 * (cell.Left - pos.X), 0.0 - cell.Height - 2.0 * (cell.Bottom - pos.Y));
                }
                else if (quad == 3)
                {
                    cell.Translate(0.0, 0.0 - cell.Height - 2.0 * (cell.Bottom - pos.Y));
                }
                // Shrinking the padded cell by half the gap draws the part's own outline.
                cell.Offset((0.0 - partdist) * 0.5);
                Poly2d outline = cell.ToPoly();
                s.DrawWorldPoly(outline);
            }
            SetProgress(0, placements.Count, width, height);
        }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
        {
            return;
        }
        // The final layout repeats the preview calculation for the picked point, so the placed
        // copies match the last preview shown.
        pos = GetQuadrant(box, pos, keeporiginal, pt, out quad);
        double width = Math.Abs(pt.X - pos.X);
        double height = Math.Abs(pt.Y - pos.Y);
        List<Matrix2d> list = (rotate ? RectangleNest.Calculate(width + partdist, height + partdist, box.Width, box.Height) : RectangleNest.CalculateNoRot(width + partdist, height + partdist, box.Width, box.Height));
        for (int i = 0; i < list.Count; i++)
        {
            list[i] = Matrix2d.CreateTranslation(0.0 - ll.X, 0.0 - ll.Y) * list[i] * Matrix2d.CreateTranslation(pos.X, pos.Y) * pd;
        }
        foreach (Matrix2d placement in list)
        {
            Extents2d cell = new Extents2d(box);
            cell.Transform(placement);
            double m = 0.0;
            double m2 = 0.0;
            if (quad == 1 || quad == 2)
            {
                m = 0.0 - cell.Width - 2.0 * (cell.Left - pos.X);
            }
            if (quad == 3 || quad == 2)
            {
                m2 = 0.0 - cell.Height - 2.0 * (cell.Bottom - pos.Y);
            }
            // The rotation by -align comes first, turning the original entities to match the
            // aligned outline that the grid was computed for.
            Matrix2d cellMatrix = Matrix2d.CreateRotation(0.0 - align) * placement * Matrix2d.CreateTranslation(m, m2);
            // The ents parameter hides the field of the same name, so these copies are not in the
            // list PlotBest erases and stay in the drawing.
            foreach (LinkListNode<Entity> ent in ents)
            {
                Entity entity = ent.Data.Copy();
                entity.Transform(cellMatrix);
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entity);
            }
        }
        SetProgress(0, list.Count, width, height);
    }

    /// <summary>
    /// Circle path: grows the circle by half the gap to size each slot, previews circle outlines at
    /// the true radius, then moves copies of the original entities to every computed centre.
    /// </summary>
    private void DynamicCircleNest(Circle2d c, List<LinkListNode<Entity>> ents, double partdist, Point2d pos)
    {
        area = c.Area;
        // c itself is changed here. radius is the padded slot size used for spacing, and rad is
        // the original radius used for drawing. For example, radius 50 with gap 10 gives a slot
        // radius of 55 and a drawn radius of 50.
        c.Radius += partdist * 0.5;
        Extents2d box = c.Extents;
        double radius = c.Radius;
        double rad = radius - partdist * 0.5;
        bool keeporiginal = false;
        double plotw = 0.0;
        double ploth = 0.0;
        if (CoreAPI.GetPoint(out var pt, null, LTF.SpecifyCorner, delegate(XORDrawer s)
        {
            plotw = Math.Abs(s.TrackingPoint.X - pos.X);
            ploth = Math.Abs(s.TrackingPoint.Y - pos.Y);
            List<Point2d> res = CalcPositions(box, ref pos, radius, keeporiginal, s.TrackingPoint, partdist);
            Extents2d extents2d = new Extents2d();
            extents2d.Append(pos);
            extents2d.Append(s.TrackingPoint);
            s.DrawWorldPoly(extents2d.ToPoly());
            foreach (Point2d item in res)
            {
                // Both arc calls run between opposite ends of the horizontal diameter in swapped
                // order, drawing each slot as a pair of arcs.
                s.DrawWorldArc(item.x + rad, item.y, item.x - rad, item.y, 1.0);
                s.DrawWorldArc(item.x - rad, item.y, item.x + rad, item.y, 1.0);
            }
            SetProgress(0, res.Count, plotw, ploth);
        }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
        {
            return;
        }
        double width = Math.Abs(pt.X - pos.X);
        double height = Math.Abs(pt.Y - pos.Y);
        List<Point2d> centres = CalcPositions(box, ref pos, radius, keeporiginal, pt, partdist);
        for (int i = 0; i < centres.Count; i++)
        {
            Point2d point2d = centres[i];
            // When keeporiginal is set, the first centre stands for the original part and no copy
            // is made for it.
            if (keeporiginal && i == 0)
            {
                continue;
            }
            // Each copy is moved by the difference between its centre and the circle's centre.
            Matrix2d matrix2d = Matrix2d.CreateTranslation(point2d.x - c.Center.x, point2d.y - c.Center.y);
            foreach (LinkListNode<Entity> ent in ents)
            {
                Entity entity = ent.Data.Copy();
                entity.Transform(matrix2d);
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entity);
            }
        }
        SetProgress(0, centres.Count, width, height);
    }

    /// <summary>
    /// Computes circle centres for the area between pos and corner in the corner's quadrant, and
    /// writes the chosen start point back through pos.
    /// </summary>
    private static List<Point2d> CalcPositions(Extents2d box, ref Point2d pos, double radius, bool keeporiginal, Point2d corner, double partdist)
    {
        int quad;
        Point2d quadrant = GetQuadrant(box, pos, keeporiginal, corner, out quad);
        pos = quadrant;
        // The room gets the full gap added because each padded circle carries half a gap on each
        // side. The centres are then shifted by minus half the gap, as in the rectangle grids.
        List<Point2d> list = CircleNest.Calculate(Math.Abs(quadrant.X - corner.X) + partdist, Math.Abs(quadrant.Y - corner.Y) + partdist, radius, -1, true);
        Point2d p = new Point2d((0.0 - partdist) * 0.5, (0.0 - partdist) * 0.5);
        for (int i = 0; i < list.Count; i++)
        {
            list[i] = list[i] + quadrant + p;
            // Centres are computed as if growing up and to the right, then mirrored about the
            // start point's vertical line, horizontal line or both to match the quadrant.
            if (quad == 1)
            {
                list[i].Mirror(quadrant, new Point2d(quadrant.X, quadrant.Y + 1.0));
            }
            else if (quad == 2)
            {
                list[i].Mirror(quadrant, new Point2d(quadrant.X, quadrant.Y + 1.0));
                list[i].Mirror(quadrant, new Point2d(quadrant.X + 1.0, quadrant.Y));
            }
            else if (quad == 3)
            {
                list[i].Mirror(quadrant, new Point2d(quadrant.X + 1.0, quadrant.Y));
            }
        }
        return list;
    }

    /// <summary>
    /// Classifies corner against pos as 0 up-right, 1 up-left, 2 down-left or 3 down-right, with
    /// ties going to the earlier test. For example, pos (0,0) and corner (-5,3) give 1. With
    /// keeporiginal set, the start moves to the box corner on the side opposite the drag.
    /// </summary>
    private static Point2d GetQuadrant(Extents2d box, Point2d pos, bool keeporiginal, Point2d corner, out int quad)
    {
        quad = 3;
        if (corner.X >= pos.x && corner.Y >= pos.y)
        {
            quad = 0;
        }
        else if (corner.X <= pos.x && corner.Y >= pos.y)
        {
            quad = 1;
        }
        else if (corner.X <= pos.x && corner.Y <= pos.y)
        {
            quad = 2;
        }
        if (keeporiginal)
        {
            if (quad == 0)
            {
                pos = box.BottomLeft;
            }
            else if (quad == 1)
            {
                pos = box.BottomRight;
            }
            else if (quad == 2)
            {
                pos = box.TopRight;
            }
            else
            {
                pos = box.TopLeft;
            }
        }
        return pos;
    }

    /// <summary>
    /// Full search for a free shape inside sheet. It pads the contours, then tries rectangle,
    /// circle and paired layouts at angles chosen by rotidx, and returns the part count of the best
    /// layout. Mode 0 runs until Escape is held.
    /// </summary>
    private int SingleNesting(List<Poly2d> polys, Extents2d sheet, int cnt, double partdist, int quad, double grain, int rotidx)
    {
        int totcnt = 0;
        List<SingleNestResult> nestresult = new List<SingleNestResult>();
        List<Poly2d> kept = new List<Poly2d>();
        foreach (Poly2d poly in polys)
        {
            if (poly.Length > 1E-06)
            {
                kept.Add(poly);
            }
        }
        // polys is the caller's list and is rewritten in place here and again after padding.
        polys.Clear();
        polys.AddRange(kept);
        // The sheet grows by half the gap on every side, matching the half gap each padded contour
        // carries.
        sheet.Offset(partdist * 0.5);
        SetSheetTransform(quad);
        double totalArea = 0.0;
        sheet.Transform(SheetTransform);
        for (int i = 0; i < polys.Count; i++)
        {
            Poly2d poly2d = polys[i];
            // The winding is read before mirroring because a mirror flips it. It is restored
            // afterwards so the round offset grows on the same side as before the mirror.
            Direction direction = poly2d.Direction;
            poly2d.Transform(SheetTransform);
            if (!poly2d.Closed)
            {
                // Open contours are swelled by half the gap, or by 0.1 when there is no gap, so
                // they still enclose area.
                if (partdist <= 0.0)
                {
                    polys[i] = poly2d.Swell(0.1);
                }
                else
                {
                    polys[i] = poly2d.Swell(partdist * 0.5);
                }
            }
            else
            {
                if (poly2d.Direction != direction)
                {
                    poly2d.Reverse();
                }
                Poly2d grown = poly2d.OffsetRound(partdist * 0.5);
                // When the round offset gives no nodes, the mirrored contour is kept without
                // padding.
                if (grown.NodeCount > 0)
                {
                    polys[i] = grown;
                }
            }
            polys[i] = polys[i].Flatten(acc, FlattenMode.LineChord);
            totalArea += polys[i].Area;
        }
        // Only closed contours with area above 0.1 go on. If none remain, the method returns 0
        // without drawing.
        kept.Clear();
        foreach (Poly2d poly in polys)
        {
            if (poly.Area > 0.1 && poly.Closed)
            {
                kept.Add(poly);
            }
        }
        polys.Clear();
        polys.AddRange(kept);
        if (polys.Count <= 0)
        {
            return 0;
        }
        // The starting best holds the sheet and the total padded area. Single replaces any best
        // whose Count is zero or less.
        SingleNestResult singleNestResult = new SingleNestResult(sheet, totalArea);
        if (!multipletools)
        {
            // A plain grid of the shapes' box and a circle packing give baseline layouts before
            // any rotated search.
            SingleRectangle(polys, sheet, ref totcnt, ref singleNestResult, nestresult, 0.0, rotidx != 1 && rotidx != 6);
        }
        SingleCircle(polys, sheet, ref totcnt, ref singleNestResult, nestresult);
        bool rotate = true;
        if (rotidx == 1 || rotidx == 6)
        {
            rotate = false;
        }
        // Mode 0 proceeds in stages: hull-alignment angles, a coarse sweep, three refinement
        // rounds, then random angles until Escape.
        if (rotidx == 0)
        {
            List<Point2d> hullPoints = new List<Point2d>();
            foreach (Poly2d poly in polys)
            {
                for (int j = 0; j < poly.NodeCount; j++)
                {
                    hullPoints.Add(poly.Points[j]);
                }
            }
            List<Point2d> pls = ConvexHull2d.GrahamScan(hullPoints);
            List<double> angles = new List<double>();
            // AlignHeight against the sheet height, then against the width, gives angles that fit
            // the hull to those sides. Each non-zero angle is tried in four quarter turns.
            double alignAngle = 0.0 - Calc.AlignHeight(pls, sheet.Height);
            if (alignAngle != 0.0)
            {
                angles.Add(alignAngle);
                angles.Add(alignAngle + Math.PI / 2.0);
                angles.Add(alignAngle + Math.PI);
                angles.Add(alignAngle + 270.0 * (Math.PI / 180.0));
            }
            alignAngle = 0.0 - Calc.AlignHeight(pls, sheet.Width);
            if (alignAngle != 0.0)
            {
                angles.Add(alignAngle);
                angles.Add(alignAngle + Math.PI / 2.0);
                angles.Add(alignAngle + Math.PI);
                angles.Add(alignAngle + 270.0 * (Math.PI / 180.0));
            }
            // With cnt 40 the coarse step is 9 degrees, so angles run from 0 to 351. Each angle is
            // tried with pair types 0, 1 and 2.
            double coarseStep = 360.0 / (double)cnt * (Math.PI / 180.0);
            for (double angle = 0.0; angle < Math.PI * 2.0; angle += coarseStep)
            {
                angles.Add(angle);
            }
            foreach (double item in angles)
            {
                if (CoreAPI.IsEscapeDown())
                {
                    return singleNestResult.Count;
                }
                Application.DoEvents();
                Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, item, 0, rotate);
                Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, item, 1, rotate);
                Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, item, 2, rotate);
            }
            // cnt is capped by the number of candidates so far. Each of the three rounds sorts all
            // candidates and searches again around the top cnt.
            cnt = Math.Min(cnt, nestresult.Count);
            for (int k = 0; k < 3; k++)
            {
                nestresult.Sort();
                for (int l = 0; l < cnt; l++)
                {
                    // Circle-packing results, type 4, have no angle to refine.
                    if (nestresult[l].PairType == 4)
                    {
                        continue;
                    }
                    for (int m = 0; m < 6; m++)
                    {
                        if (CoreAPI.IsEscapeDown())
                        {
                            return singleNestResult.Count;
                        }
                        Application.DoEvents();
                        // Six samples sit at m/7 of the step, starting half a step below. With a
                        // 9-degree step they lie at -4.5, about -3.2, -1.9, -0.6, +0.6 and +1.9
                        // degrees from the candidate. The step is then divided by 8, to 1.125 and
                        // then about 0.14 degrees.
                        double fraction = (double)m / 7.0;
                        double ang = nestresult[l].Angle - coarseStep * 0.5 + fraction * coarseStep;
                        Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, ang, nestresult[l].PairType, rotate);
                    }
                }
                coarseStep /= 8.0;
            }
            CoreAPI.EchoLine("Testing random rotation...");
            // The fixed seed makes the random angles the same on every run.
            Random random = new Random(42);
            while (true)
            {
                // Each round picks a random base angle and tries ten angles up to 3 degrees above
                // it. This loop ends only by returning while Escape is held, so mode 0 never
                // reaches the code after it.
                double baseAngle = random.NextDouble() * (Math.PI * 2.0);
                for (int n = 0; n < 10; n++)
                {
                    if (CoreAPI.IsEscapeDown())
                    {
                        return singleNestResult.Count;
                    }
                    Application.DoEvents();
                    double offset = random.NextDouble();
                    double ang2 = baseAngle + offset * 3.0 * (Math.PI / 180.0);
                    Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, ang2, 0, rotate);
                    Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, ang2, 1, rotate);
                    Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, ang2, 2, rotate);
                    // The candidate list is emptied after each sample so it does not grow in the
                    // open-ended loop. br still keeps the best layout.
                    nestresult.Clear();
                }
            }
        }
        // In the fixed modes, 1 tries only angle 0, unpaired and without the quarter turn. Modes 2
        // to 5 step by 5, 15, 45 and 90 degrees, and any other mode tries 0 and 180 degrees.
        double angleStep;
        if (rotidx == 1)
        {
            Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, 0.0, 2, false);
        }
        else
        {
            if (rotidx == 2)
            {
                angleStep = 5.0 * (Math.PI / 180.0);
            }
            else if (rotidx == 3)
            {
                angleStep = 15.0 * (Math.PI / 180.0);
            }
            else if (rotidx == 4)
            {
                angleStep = 45.0 * (Math.PI / 180.0);
            }
            else if (rotidx == 5)
            {
                angleStep = Math.PI / 2.0;
            }
            else
            {
                angleStep = Math.PI;
            }
            for (double angle = 0.0; angle < Math.PI * 2.0; angle += angleStep)
            {
                if (CoreAPI.IsEscapeDown())
                {
                    return singleNestResult.Count;
                }
                Application.DoEvents();
                Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, angle, 0, rotate);
                Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, angle, 1, rotate);
                Single(polys, sheet, ref totcnt, ref singleNestResult, nestresult, angle, 2, rotate);
            }
        }
        return singleNestResult.Count;
    }

    /// <summary>
    /// Quantity variant of the search. It asks for two integers (defaults 20 and 10) as the upper
    /// and lower quantity, sweeps cnt even angles with pair types 0 to 2, and ranks with
    /// CompareTo2. It returns the number of candidates collected.
    /// </summary>
    private int SingleNesting2(List<Poly2d> polys, Extents2d sheet, int cnt, double partdist, int quad, double grain, Cam2d2.GrainType limit)
    {
        int totcnt = 0;
        List<SingleNestResult> nestresult = new List<SingleNestResult>();
        int value = 20;
        int value2 = 10;
        CoreAPI.GetInt(ref value, ad.ajm.wwy());
        CoreAPI.GetInt(ref value2, ad.ajm.wwz());
        sheet.Offset(partdist * 0.5);
        SetSheetTransform(quad);
        double totalArea = 0.0;
        sheet.Transform(SheetTransform);
        for (int i = 0; i < polys.Count; i++)
        {
            Poly2d poly2d = polys[i];
            Direction direction = poly2d.Direction;
            poly2d.Transform(SheetTransform);
            if (!poly2d.Closed)
            {
                polys[i] = poly2d.Swell(partdist * 0.5);
            }
            else
            {
                if (poly2d.Direction != direction)
                {
                    poly2d.Reverse();
                }
                polys[i] = poly2d.OffsetRound(partdist * 0.5);
            }
            totalArea += polys[i].Area;
        }
        SingleNestResult singleNestResult = new SingleNestResult(sheet, totalArea);
        double step = 360.0 / (double)cnt * (Math.PI / 180.0);
        for (double angle = 0.0; angle < Math.PI * 2.0; angle += step)
        {
            if (CoreAPI.IsEscapeDown())
            {
                return singleNestResult.Count;
            }
            Application.DoEvents();
            Single2(polys, sheet, ref totcnt, ref singleNestResult, nestresult, angle, 0, value2, value);
            Single2(polys, sheet, ref totcnt, ref singleNestResult, nestresult, angle, 1, value2, value);
            Single2(polys, sheet, ref totcnt, ref singleNestResult, nestresult, angle, 2, value2, value);
        }
        return nestresult.Count;
    }

    /// <summary>
    /// Quadrant 1 flips x, 2 flips both axes, 3 flips y, and 0 keeps the default-constructed
    /// matrix. The inverse is stored so PlotBest can undo the mirror.
    /// </summary>
    private void SetSheetTransform(int quad)
    {
        SheetTransform = new Matrix2d();
        if (quad == 1)
        {
            SheetTransform = Matrix2d.CreateScaling(-1.0, 1.0);
        }
        else if (quad == 2)
        {
            SheetTransform = Matrix2d.CreateScaling(-1.0, -1.0);
        }
        else if (quad == 3)
        {
            SheetTransform = Matrix2d.CreateScaling(1.0, -1.0);
        }
        SheetTransformInverse = SheetTransform.Inverse;
    }

    /// <summary>
    /// Builds a grid of the box of the shapes rotated by rotation and tags it type 3. Each part
    /// matrix moves the box's lower-left to the origin, then applies the grid placement. The result
    /// is kept and drawn only when it compares lower than br.
    /// </summary>
    private void SingleRectangle(List<Poly2d> polys, Extents2d sheet, ref int totcnt, ref SingleNestResult br, List<SingleNestResult> best, double rotation, bool rotate)
    {
        SingleNestResult singleNestResult = new SingleNestResult(sheet, br.Area);
        singleNestResult.Polys = new List<Poly2d>();
        singleNestResult.PolyBox = new Extents2d();
        singleNestResult.PairType = 3;
        Matrix2d matrix2d = Matrix2d.CreateRotation(rotation);
        foreach (Poly2d poly in polys)
        {
            Poly2d poly2d = new Poly2d(poly);
            poly2d.Transform(matrix2d);
            singleNestResult.Polys.Add(poly2d);
            singleNestResult.PolyBox.Append(poly2d.Extents);
        }
        List<Matrix2d> list = new List<Matrix2d>();
        list = ((!rotate) ? RectangleNest.CalculateNoRot(sheet.Width, sheet.Height, singleNestResult.PolyBox.Width, singleNestResult.PolyBox.Height) : RectangleNest.Calculate(sheet.Width, sheet.Height, singleNestResult.PolyBox.Width, singleNestResult.PolyBox.Height));
        foreach (Matrix2d item in list)
        {
            Point2d bottomLeft = singleNestResult.PolyBox.BottomLeft;
            singleNestResult.Parts.Add(Matrix2d.CreateTranslation(0.0 - bottomLeft.x, 0.0 - bottomLeft.y) * item);
        }
        singleNestResult.Angle = rotation;
        if (singleNestResult.CompareTo(br) < 0)
        {
            br = singleNestResult;
            PlotBest(polys, br, sheet);
            best.Add(br);
        }
        totcnt++;
        SetProgress(totcnt, br.Count, sheet.Width, sheet.Height);
    }

    /// <summary>
    /// Packs the bounding circle of all contour nodes over the sheet, tagged type 4. Each part is a
    /// translation from the circle's centre to a packing centre, and the extents are built from the
    /// slot circles.
    /// </summary>
    private void SingleCircle(List<Poly2d> polys, Extents2d sheet, ref int totcnt, ref SingleNestResult br, List<SingleNestResult> best)
    {
        SingleNestResult singleNestResult = new SingleNestResult(sheet, br.Area);
        singleNestResult.Polys = new List<Poly2d>();
        singleNestResult.PolyBox = new Extents2d();
        singleNestResult.PairType = 4;
        List<Point2d> points = new List<Point2d>();
        foreach (Poly2d poly in polys)
        {
            for (int i = 0; i < poly.NodeCount; i++)
            {
                points.Add(new Point2d(poly[i]));
            }
        }
        foreach (Poly2d poly2 in polys)
        {
            singleNestResult.Polys.Add(new Poly2d(poly2));
            singleNestResult.PolyBox.Append(poly2.Extents);
        }
        Circle2d circle2d = BoundingCircle.Calculate(points);
        List<Point2d> centres = CircleNest.Calculate(sheet.Width, sheet.Height, circle2d.Radius, -1, true);
        double x = circle2d.Center.X;
        double y = circle2d.Center.Y;
        foreach (Point2d item in centres)
        {
            singleNestResult.Parts.Add(Matrix2d.CreateTranslation(item.X - x, item.Y - y));
            singleNestResult.Extents.Append(new Extents2d(item.X - circle2d.Radius, item.Y - circle2d.Radius, item.X + circle2d.Radius, item.Y + circle2d.Radius));
        }
        if (singleNestResult.CompareTo(br) < 0)
        {
            br = singleNestResult;
            PlotBest(polys, br, sheet);
            best.Add(br);
        }
        totcnt++;
        SetProgress(totcnt, br.Count, sheet.Width, sheet.Height);
    }

    /// <summary>
    /// Runs NestSingle for one angle and pair type. The paired-rectangle result and the main result
    /// each go into best, and each replaces br when br has no parts or the new result compares
    /// lower, redrawing the layout at once.
    /// </summary>
    private void Single(List<Poly2d> polys, Extents2d sheet, ref int totcnt, ref SingleNestResult br, List<SingleNestResult> best, double ang, int type, bool allow90)
    {
        SingleNestResult second;
        SingleNestResult singleNestResult = NestSingle(polys, ang, type, sheet, out second, allow90);
        if (second != null)
        {
            best.Add(second);
            totcnt++;
            if (br.Count <= 0 || best[best.Count - 1].CompareTo(br) < 0)
            {
                br = best[best.Count - 1];
                PlotBest(polys, br, sheet);
            }
        }
        if (singleNestResult != null)
        {
            best.Add(singleNestResult);
            totcnt++;
            if (br.Count <= 0 || best[best.Count - 1].CompareTo(br) < 0)
            {
                br = best[best.Count - 1];
                PlotBest(polys, br, sheet);
            }
            SetProgress(totcnt, br.Count, sheet.Width, sheet.Height);
        }
    }

    /// <summary>
    /// Takes one NestSingle result and tries it at every quantity from maxcnt down to mincnt, each
    /// as a new copy. Copies that win under CompareTo2 become br and are drawn.
    /// </summary>
    private void Single2(List<Poly2d> polys, Extents2d sheet, ref int totcnt, ref SingleNestResult br, List<SingleNestResult> best, double ang, int type, int mincnt, int maxcnt)
    {
        SingleNestResult second;
        SingleNestResult singleNestResult = NestSingle(polys, ang, type, sheet, out second, false);
        if (singleNestResult == null)
        {
            return;
        }
        for (int qty = maxcnt; qty >= mincnt; qty--)
        {
            singleNestResult = new SingleNestResult(singleNestResult);
            singleNestResult.SetQuantity(qty);
            Application.DoEvents();
            best.Add(singleNestResult);
            totcnt++;
            if (br.Count <= 0 || best[best.Count - 1].CompareTo2(br) < 0)
            {
                br = best[best.Count - 1];
                PlotBest(polys, br, sheet);
            }
            SetProgress(totcnt, br.Count, sheet.Width, sheet.Height);
        }
    }

    /// <summary>
    /// Shows the count, the area size and the fill percentage in the info text, and moves the
    /// progress bar.
    /// </summary>
    private void SetProgress(int totcnt, int p, double w, double h)
    {
        double boxArea = Math.Abs(w * h);
        if (boxArea <= 0.0)
        {
            boxArea = area;
        }
        // The bar cycles every 101 calls. For example, totcnt 150 gives 49 / 100 = 0.49. A zero
        // value pumps events instead of setting the bar.
        double progress = (double)(totcnt % 101) / 100.0;
        // For example, 12 parts of area 50 in a 30 by 40 box give 100 * 600 / 1200 = 50 percent. A
        // zero box falls back to area, which gives 100 times the count.
        double percent = 100.0 * ((double)p * area / boxArea);
        string localizedNumberString = Format.DistToString(CoreAPI.CurrentDrawing, w, true, false);
        string localizedNumberString2 = Format.DistToString(CoreAPI.CurrentDrawing, h, true, false);
        CoreAPI.TemporaryInfoText = ad.ajm.dql() + p + ad.ajm.dne() + localizedNumberString + ad.ajm.juj() + localizedNumberString2 + ad.ajm.dne() + Format.RealToString(percent, 2, true) + ad.ajm.drf();
        if (progress > 0.0)
        {
            CoreAPI.SetProgress(progress, Format.RealToString(percent, 2, true) + ad.ajm.drf());
        }
        else
        {
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Rotates copies of the contours, then chooses a partner transform for the pair type with
    /// resolution 250. For types other than 2 it builds partner copies and the paired grid in
    /// resrect. It then runs SingleNest.Nest with cell size equal to the larger sheet side / 250,
    /// so a 3000 by 1500 sheet gives 12.
    /// </summary>
    private SingleNestResult NestSingle(List<Poly2d> polys, double rotation, int pairtype, Extents2d rect, out SingleNestResult resrect, bool allow90)
    {
        int a = 250;
        resrect = null;
        Matrix2d mat = Matrix2d.CreateRotation(rotation);
        List<Poly2d> rotated = new List<Poly2d>();
        List<Poly2d> partners = new List<Poly2d>();
        Extents2d extents2d = new Extents2d();
        Extents2d e = new Extents2d();
        double area = 0.0;
        foreach (Poly2d poly in polys)
        {
            Poly2d poly2d = new Poly2d(poly);
            area += poly2d.Area;
            poly2d.Transform(mat);
            extents2d.Append(poly2d.Extents);
            rotated.Add(poly2d);
        }
        Matrix2d mat2 = new Matrix2d();
        // Types 0, 1 and 3 choose how a second copy pairs with the first. Type 2 keeps the default
        // matrix and an empty partner list, so only single copies are nested.
        if (pairtype == 0)
        {
            mat2 = Pair.PairMinBoxArea(rotated, a);
        }
        else if (pairtype == 1)
        {
            mat2 = Pair.PairMaxBoxOverlap(rotated, a);
        }
        else if (pairtype == 3)
        {
            mat2 = Pair.Cluster(rotated, a);
        }
        if (pairtype != 2)
        {
            int count = rotated.Count;
            for (int i = 0; i < count; i++)
            {
                Poly2d partner = new Poly2d(rotated[i]);
                partner.Transform(mat2);
                e.Append(partner.Extents);
                partners.Add(partner);
            }
            // PolyBox covers both the shape and its partner, so grid cells hold the whole pair.
            extents2d.Append(e);
            resrect = PairedRectangle(rotated, partners, extents2d, rotation, pairtype, rect, mat2, area, allow90);
        }
        double width = rect.Width;
        double height = rect.Height;
        SingleNestResult singleNestResult = SingleNest.Nest(rotated, partners, Math.Max(width, height) / (double)a, width, height, mat2);
        if (singleNestResult == null)
        {
            return singleNestResult;
        }
        singleNestResult.Polys = rotated;
        singleNestResult.PairPolys = partners;
        singleNestResult.PolyBox = extents2d;
        singleNestResult.Angle = rotation;
        singleNestResult.PairType = pairtype;
        return singleNestResult;
    }

    /// <summary>
    /// Lays the pair's box out as a grid. Each cell contributes two parts: the shape placed in the
    /// cell, and the partner transform followed by the same placement.
    /// </summary>
    private SingleNestResult PairedRectangle(List<Poly2d> polys, List<Poly2d> pairpolys, Extents2d rotbb, double rotation, int pairtype, Extents2d sheet, Matrix2d pair, double area, bool allow90)
    {
        SingleNestResult singleNestResult = new SingleNestResult(new Extents2d(sheet), area);
        singleNestResult.Polys = polys;
        singleNestResult.PairPolys = pairpolys;
        singleNestResult.PolyBox = rotbb;
        singleNestResult.Angle = rotation;
        singleNestResult.PairType = pairtype;
        List<Matrix2d> list = new List<Matrix2d>();
        list = ((!allow90) ? RectangleNest.CalculateNoRot(sheet.Width, sheet.Height, singleNestResult.PolyBox.Width, singleNestResult.PolyBox.Height) : RectangleNest.Calculate(sheet.Width, sheet.Height, singleNestResult.PolyBox.Width, singleNestResult.PolyBox.Height));
        foreach (Matrix2d item in list)
        {
            Point2d bottomLeft = singleNestResult.PolyBox.BottomLeft;
            Matrix2d m = Matrix2d.CreateTranslation(0.0 - bottomLeft.x, 0.0 - bottomLeft.y) * item;
            singleNestResult.Parts.Add(m);
            singleNestResult.Parts.Add(pair * m);
        }
        return singleNestResult;
    }

    /// <summary>
    /// Builds a SpanGrid of copies with cell size equal to the larger side / gridcount and draws it
    /// in red with no shift.
    /// </summary>
    private void MyPlotGrid(List<Poly2d> poly, int gridcount)
    {
        Extents2d extents2d = new Extents2d();
        List<Poly2d> list = new List<Poly2d>();
        foreach (Poly2d item in poly)
        {
            list.Add(new Poly2d(item));
            extents2d.Append(list[list.Count - 1].Extents);
        }
        double gridsize = Math.Max(extents2d.Width, extents2d.Height) / (double)gridcount;
        PlotGrid(new SpanGrid(list, gridsize), 0, 0, CadColor.Red);
    }

    /// <summary>
    /// Draws each span of row i as a rectangle from column x1 to one cell past x2. It adds inner
    /// lines that mark the first and last cells. Coordinates are (index + Pos + shift) * Gridsize.
    /// </summary>
    private static void PlotGrid(SpanGrid grid, int dx, int dy, int col)
    {
        for (int i = 0; i < grid.Height; i++)
        {
            for (int j = 0; j < grid.Count(i); j++)
            {
                SpanGrid.Interval interval = grid.GetInterval(i, j);
                double y = (double)i * grid.Gridsize + grid.Pos.Y * grid.Gridsize + (double)dy * grid.Gridsize;
                double x = (double)interval.x1 * grid.Gridsize + grid.Pos.X * grid.Gridsize + (double)dx * grid.Gridsize;
                double x2 = (double)interval.x2 * grid.Gridsize + grid.Pos.X * grid.Gridsize + (double)dx * grid.Gridsize;
                CadAPI.AddLine(new Line2d(x, y, x2 + grid.Gridsize, y), col);
                CadAPI.AddLine(new Line2d(x, y + grid.Gridsize, x2 + grid.Gridsize, y + grid.Gridsize), col);
                CadAPI.AddLine(new Line2d(x, y, x, y + grid.Gridsize), col);
                CadAPI.AddLine(new Line2d(x2 + grid.Gridsize, y, x2 + grid.Gridsize, y + grid.Gridsize), col);
                CadAPI.AddLine(new Line2d(x + grid.Gridsize, y, x + grid.Gridsize, y + grid.Gridsize), col);
                CadAPI.AddLine(new Line2d(x2, y, x2, y + grid.Gridsize), col);
            }
        }
    }

    /// <summary>
    /// Replaces the drawn preview with the given layout. Every selected entity is copied once per
    /// part, and the new copies are listed in ents.
    /// </summary>
    private void PlotBest(List<Poly2d> polys, SingleNestResult best, Extents2d rect)
    {
        CoreAPI.CurrentDrawing.EraseEntities(ents);
        ents.Clear();
        Matrix2d mat = Matrix2d.CreateRotation(best.Angle);
        bestmat.Clear();
        foreach (Matrix2d part in best.Parts)
        {
            // The chain mirrors into the search frame, rotates by the best angle, applies the part
            // placement, and moves the layout's extents lower-left onto rect's lower-left. It then
            // mirrors back to the drawing's quadrant.
            bestmat.Add(SheetTransform * mat * part * Matrix2d.CreateTranslation(rect.Left - best.Extents.Left, rect.Bottom - best.Extents.Bottom) * SheetTransformInverse);
            foreach (LinkListNode<Entity> selectedEntite in ss.SelectedEntites)
            {
                Entity entity = selectedEntite.Data.Copy();
                entity.Transform(SheetTransform * mat * part * Matrix2d.CreateTranslation(rect.Left - best.Extents.Left, rect.Bottom - best.Extents.Bottom) * SheetTransformInverse);
                ents.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entity));
            }
        }
        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
    }

    /// <summary>
    /// Redraws the stored bestmat layout without recomputing it. Unlike the other overload, it does
    /// not request a graphics redraw.
    /// </summary>
    private void PlotBest()
    {
        CoreAPI.CurrentDrawing.EraseEntities(ents);
        ents.Clear();
        foreach (Matrix2d item in bestmat)
        {
            foreach (LinkListNode<Entity> selectedEntite in ss.SelectedEntites)
            {
                Entity entity = selectedEntite.Data.Copy();
                entity.Transform(item);
                ents.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entity));
            }
        }
    }
}
