/*
 * Adds hole operations to a drawing. Execute checks units and material/machine, shows the options
 * dialog and loads the point type, attribute, quality and text height from user settings. It then
 * lets the user pick a candidate circle whose radius limits which circular contours, circles or
 * points can be selected. Selected holes become PrepPoint operations on the parts that own them
 * (PointConnected to CutPart), or are gathered into one new void part (CutSingle). GetCenter gives
 * both paths a world centre and radius, the fields set in Execute carry the settings into them,
 * and replacedparts lasts as long as the command object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DALVEREX.DORROTRA;
using Turtle;
using DALVEREXReader;
using DALVEREX.Genamo;
using CAD = DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public class CommandHoles : IUserCommand
    {
        /// <summary>
        /// Attribute text copied onto every PrepPoint created; read from settings in Execute.
        /// </summary>
        string attrib;
        /// <summary>
        /// When true, holes belonging to a part stay with that part; when false, every selected
        /// hole goes into one new void part.
        /// </summary>
        bool connecttopart;
        /// <summary>
        /// Margin on the tool diameter: in Cutting mode a circle is accepted only when its diameter
        /// is at least max tool diameter × 1.001, so with a 10 mm tool a 10 mm hole (radius 5) is
        /// refused and 10.01 passes.
        /// </summary>
        const double smallHoleFactor = 1.001;
        PointType pttype = PointType.Cutting;
        /// <summary>
        /// Copies of parts already swapped into the drawing by CutPart; a part found here gets
        /// further operations directly instead of being copied again.
        /// </summary>
        Set<EntityPart> replacedparts = new Set<EntityPart>();
        /// <summary>
        /// Text height for subroutine points, default 3.5, overwritten from settings and from the
        /// prompt in Execute.
        /// </summary>
        double subheight = 3.5;

        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Holes;
            unique_id = ReverseString.HolesCommandId;
        }

        public void Execute()
        {
            // Stops the command if the unit check fails.
            if (!CoreAPI.CheckUnits(ReverseString.xaKFcBeqgutmrpRZTlat))
            {
                return;
            }
            Material2 mat;
            Machine2 mac;
            // Cancels when no material and machine are obtained.
            if (!CamAPI.GetMatMac(out mat, out mac))
            {
                return;
            }

            HolesForm frm = new HolesForm();
            // Settings are read after the dialog closes, from the user configuration.
            if (frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            Quality qual;
            bool part;

            List<MultiObject> res;
            // Missing settings fall back to Cutting, Medium quality, connect to part and a height
            // of 3.5.
            using (UserConfig config = new UserConfig(ReverseString.jVnX7iJ0vD3Pwxj69lgP, false, false))
            {
                attrib = config.String(ReverseString.xbQ5wbawKbU0A4nxqJy3, ReverseString.YvSPXEoYRdgL1rfQo0ls);
                connecttopart = config.Bool(ReverseString._65mrYx1jLxj1JvcAOcIG, true);
                pttype = (PointType)config.Int(ReverseString.Xwvoqlhv41bBEklju1Ep, (int)PointType.Cutting);
                qual = (Quality)config.Int(ReverseString.Rvbe04cvO0DhQSoyqa32, (int)Quality.Medium);
                subheight = config.Real(ReverseString.IN1Ypm3K6ahGLZYwplIx, 3.5);
            }
            // Subroutine points also prompt for a text height, defaulting to the stored value, and
            // the result is saved back for the next run.
            if (pttype == PointType.Subroutine)
            {
                if (CoreAPI.GetDist(out subheight, null, LTF.SpecifyTextHeight, subheight) == InputResult.Cancel)
                {
                    return;
                }
                // Clamps tiny or negative input, e.g. 0 or -2 becomes 0.01.
                if (subheight < 0.01)
                {
                    subheight = 0.01;
                }
                using (UserConfig config = new UserConfig(ReverseString.jVnX7iJ0vD3Pwxj69lgP, false, false))
                {
                    config[ReverseString.IN1Ypm3K6ahGLZYwplIx] = subheight;
                }
            }
            List<Circle2d> filter = new List<Circle2d>();


            bool usefilter = false;
            double filterradius = 0;

            // Candidates come from every circle, point and non-void part in the drawing; the user
            // clicks near one to take its radius, or cancels to select without a radius filter.
            GetFilter(filter);

            SelectFilter(filter, out usefilter, out filterradius, pttype);

            // The fourth selection flag is true only for non-cutting point types, and is cleared
            // when a positive radius filter was chosen; a filter picked from a point (radius 0)
            // keeps it set.
            part = pttype != PointType.Cutting;
            if (part && usefilter && filterradius > 0)
            {
                part = false;
            }
            // The delegate decides per polygon whether it may be selected: it must be circular
            // within 1 - 1e-6, match the filter radius if one is active, and in Cutting mode be
            // large enough for the tool.
            if (CamAPI.SelectMultiplePartObjects(false, true, true, part, false, true, out res, delegate(Poly2d pl, MultiObject multiobj)
                {
                    Circle2d circle;
                    if (pl.IsCircular(out circle, 1-1.0e-6))
                    {
                        // With a filter of radius 4, a circle of radius 5 is refused here.
                        if (usefilter && !Calc.Equals(circle.Radius, filterradius))
                        {
                            return false;
                        }
                        //small hole for cutting hopefully
                        if (pttype == PointType.Cutting && circle.Radius * 2 < CamAPI.MaxToolDiameter() * smallHoleFactor)
                        {
                            // E.g. with a max tool diameter of 6, a hole of radius 2.9 has
                            // diameter 5.8 < 6.006 and is refused.
                            return false;
                        }
                        return true;
                    }
                    return false;
                }, false,false,false) == InputResult.OK)
            {
                if (connecttopart)
                {
                    PointConnected(res, qual);
                }
                else
                {
                    CutSingle(res,qual);
                }
            }
        }

        /// <summary>
        /// Splits the selection into groups and handles each by the entity of its first object:
        /// groups from parts get operations on that part, and any other group of plain circles and
        /// points becomes its own void part with the given quality.
        /// </summary>
        private void PointConnected(List<MultiObject> res, Quality qual)
        {
            List<List<MultiObject>> reslist = CamAPI.SplitMultiObjects(res);

            foreach (List<MultiObject> restemp in reslist)
            {
                if (restemp[0].Part.Data is EntityPart)
                {
                    CutPart(restemp);
                }
                else
                {
                    CutSingle(restemp,qual);
                }
            }
        }

        /// <summary>
        /// Adds PrepPoint operations to the part that the first object in res belongs to, ordered
        /// by PointSortClosest across the bounding box of the centres. Point operations already on
        /// each selected geometry are removed first, so running again on the same hole replaces its
        /// point instead of adding a second one.
        /// </summary>
        private void CutPart(List<MultiObject> res)
        {
            List<Point2d> centers = new List<Point2d>();
            // Radius and source object are looked up by centre after sorting, since the sort
            // returns only points.
            Dictionary<Point2d, double> radiuses = new Dictionary<Point2d, double>();
            Dictionary<Point2d, MultiObject> resref = new Dictionary<Point2d, MultiObject>();

            Extents2d bbox = new Extents2d();

            foreach (MultiObject obj in res)
            {
                ((EntityPart)obj.Part.Data).Part.RemovePrep(obj.Source, obj.Index, delegate(PrepBase p)
                {
                    return p is PrepPoint;
                });

                double radius;
                Point2d cen = GetCenter(obj, out radius);
                bbox.Append(cen);
                centers.Add(cen);
                radiuses[cen] = radius;
                resref[cen] = obj;
            }
            centers = new PointSortClosest().Sort(centers, bbox.BottomLeft, bbox.TopRight);

            EntityPart firstpart = res[0].Part.Data as EntityPart;
            // The first time a part is touched it is replaced in the drawing by a copy with its
            // own PartInstance, and the copy is recorded so later groups on it skip this step;
            // operations go onto the copy.
            if (!replacedparts.Contains(firstpart))
            {
                EntityPart replacingpart = new EntityPart(firstpart);
                replacingpart.Part = new PartInstance(firstpart.Part);
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, res[0].Part, replacingpart);
                replacedparts.Add(replacingpart);
                firstpart = replacingpart;
            }

            foreach (Point2d cen in centers)
            {
                MultiObject resobj = resref[cen];
                PrepPoint op = new PrepPoint(firstpart.Part.Part);
                op.Type = pttype;
                op.SubHeight = subheight;
                op.Radius = radiuses[cen];
                op.Attribute = attrib;
                op.Source = resobj.Source;
                op.Index = resobj.Index;
                // Centres are in world coordinates because GetCenter applied the part matrix, so
                // the inverse brings them back into the part's frame; Transform changes cen in
                // place, and the lookups keyed by cen above are done before it.
                cen.Transform(firstpart.Matrix.Inverse);
                op.Pos = cen;
                firstpart.Part.OperationsAdd(op);
                firstpart.Part.Uncache();
            }
        }

        /// <summary>
        /// Collects all selected holes into one new void part, sorted by PointSortClosest, whose
        /// contours are the hole circles at the chosen quality, each with an attached point and a
        /// PrepPoint on that contour. Stand-alone circles and points are erased from the drawing
        /// because the new part takes their place; holes taken from parts stay in their parts.
        /// </summary>
        private void CutSingle(List<MultiObject> res, Quality qual)
        {
            List<Point2d> centers = new List<Point2d>();
            Dictionary<Point2d, double> radiuses = new Dictionary<Point2d, double>();
            Extents2d bbox = new Extents2d();

            foreach (MultiObject obj in res)
            {
                double radius;
                Point2d cen = GetCenter(obj, out radius);
                bbox.Append(cen);
                centers.Add(cen);
                radiuses[cen] = radius;
                if (!(obj.Part.Data is EntityPart))
                {
                    CoreAPI.CurrentDrawing.EraseEntity(obj.Part);
                }
            }

            // The definition starts with an empty region and is flagged void; GetFilter skips void
            // parts, so holes made here are not offered as filter candidates later.
            PartDef def = new PartDef(new Region2d(), ReverseString.yS1rsmxbK2EjqUElZSMf, 1, 0, ContourFlags.None);
            def.VoidPart = true;

            // Geometry is stored relative to the bounding box's bottom-left and the entity matrix
            // moves it back: with the box at left 100, bottom 50, a centre at (120, 70) is stored
            // as (20, 20) and drawn at (120, 70) again.
            Matrix2d mflip = Matrix2d.CreateTranslation(-bbox.Left, -bbox.Bottom);
            Matrix2d tback = Matrix2d.CreateTranslation(bbox.Left, bbox.Bottom);

            EntityPart part = new EntityPart(def, tback);

            centers = new PointSortClosest().Sort(centers, bbox.BottomLeft, bbox.TopRight);

            for (int i = 0; i < centers.Count; i++)
            {
                Point2d cen = centers[i];
                cen.Transform(mflip);
                Circle2d circle = new Circle2d(cen, radiuses[cen]);
                part.Part.Part.AttachedObjects.Add(new CAD.EntityPoint(cen));
                part.Part.Part.Geometry.Add(new PartPoly(circle.ToPoly(), null));
                // Sets the chosen quality on every node of the contour just added.
                foreach (PartPoint pt in part.Part.Part.Geometry[part.Part.Part.Geometry.Count - 1])
                {
                    pt.Quality = qual;
                }
                PrepPoint op = new PrepPoint(part.Part.Part);
                op.Type = pttype;
                op.SubHeight = subheight;
                op.Pos = cen;
                op.Part = part.Part.Part;
                op.Radius = radiuses[cen];
                op.Attribute = attrib;
                op.Source = CuttingSource.Contour;
                // Points the operation at the contour added in this iteration.
                op.Index = part.Part.Part.Geometry.Count - 1;
                part.Part.OperationsAdd(op);
            }

            // The part is added and the view redrawn once, after all holes.
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, part);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

        }

        /// <summary>
        /// Returns the world-space centre of a selected object and sets radius, which stays 0 for
        /// points. Plain entities give their own point or circle; contours and other objects of a
        /// part give their single node or fitted circle, and attached objects give their point, all
        /// mapped to world by the part matrix. Any other source returns (0, 0).
        /// </summary>
        private Point2d GetCenter(MultiObject obj, out double radius)
        {
            radius = 0;
            if (obj.Source == CuttingSource.None)
            {
                if (obj.Part.Data is CAD.EntityPoint)
                {
                    return (obj.Part.Data as CAD.EntityPoint).Point;
                }
                if (obj.Part.Data is CAD.EntityCircle)
                {
                    radius = (obj.Part.Data as CAD.EntityCircle).Circle.Radius;
                    return new Point2d((obj.Part.Data as CAD.EntityCircle).Circle.Center);
                }
            }
            if (obj.Source == CuttingSource.Contour)
            {
                Point2d ret = new Point2d(0, 0);
                EntityPart ep = obj.Part.Data as EntityPart;
                PartPoly temppoly = ep.Part.Part.Geometry[obj.Index];
                // A one-node polygon is a point, so radius stays 0.
                if (temppoly.NodeCount == 1)
                {
                    ret = new Point2d(temppoly[0]);
                }
                else
                {
                    Circle2d circle;
                    // The circle is fitted with the same tolerance the selection delegate uses.
                    temppoly.ToPoly().IsCircular(out circle, 1 - 1.0e-6);
                    ret = circle.Center;
                    radius = circle.Radius;
                }
                ret.Transform(ep.Matrix);
                return ret;
            }
            if (obj.Source == CuttingSource.OtherObject)
            {
                Point2d ret = new Point2d(0, 0);
                EntityPart ep = obj.Part.Data as EntityPart;
                PartPoly temppoly = ep.Part.Part.OtherObjects[obj.Index];
                if (temppoly.NodeCount == 1)
                {
                    ret = new Point2d(temppoly[0]);
                }
                else
                {
                    Circle2d circle;
                    temppoly.ToPoly().IsCircular(out circle, 1 - 1.0e-6);
                    ret = circle.Center;
                    radius = circle.Radius;
                }
                ret.Transform(ep.Matrix);
                return ret;
            }
            if (obj.Source == CuttingSource.AttachedObject)
            {
                Point2d ret = new Point2d(0, 0);
                EntityPart ep = obj.Part.Data as EntityPart;
                Entity tempent = ep.Part.Part.AttachedObjects[obj.Index];
                // An attached object that is not a point leaves ret at the origin, which the part
                // matrix then maps to world.
                if (tempent is CAD.EntityPoint)
                {
                    ret = (tempent as CAD.EntityPoint).Point;
                }
                ret.Transform(ep.Matrix);
                return ret;
            }
            return new Point2d(0, 0);
        }

        /// <summary>
        /// Lets the user click near one of the candidate circles; usefilter becomes true and
        /// filterradius takes the radius of the circle nearest the click. If the prompt is
        /// cancelled or the list is empty, they stay false and 0, which means no radius
        /// restriction.
        /// </summary>
        private static void SelectFilter(List<Circle2d> filter, out bool usefilter, out double filterradius,PointType pttype)
        {
            filterradius = 0;
            usefilter = false;

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            Point2d pt;
            // The delegate draws a live preview while the cursor moves: the nearest candidate gets
            // a square and a yellow circle, and in Cutting mode circles too small for the tool are
            // not highlighted.
            if (CoreAPI.GetPoint(out pt, null, LTF.SelectFilter + ReverseString._33AQjKXWEubrUneKJo9W + LTF.NoFilter + ReverseString.B1JN3m0AJ7gvlwFJ7uWi,
                delegate(XORDrawer s)
                {
                    Point2d p = new Point2d(s.TrackingPoint);
                    Point2d center = null;
                    double outradius = 1;
                    // -1 marks that no candidate has been measured yet.
                    double mindist = -1;

                    foreach (Circle2d circle in filter)
                    {
                        if (pttype == PointType.Cutting && circle.Radius * 2 < smallHoleFactor * CamAPI.MaxToolDiameter())
                        {
                            continue;
                        }
                        double dist = circle.Distance(p);
                        if (mindist < 0 || dist < mindist)
                        {
                            center = circle.Center;
                            mindist = dist;
                            outradius = circle.Radius;
                        }
                    }

                    if (mindist >= 0)
                    {
                        // A 2 by 2 world-unit square marks the centre.
                        s.DrawWorldRectangle(center.X - 1, center.Y - 1, center.X + 1, center.Y + 1);
                        s.SetPen(false, 4, ColorUtil.DORROTRAIntToRGB(CadColor.Yellow));
                        s.DrawWorldBresenCircle(center, outradius);
                    }
                }, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                double mindist = -1;
                // The final pick measures every candidate by Circle2d.Distance from the clicked
                // point.
                foreach (Circle2d circle in filter)
                {

                    double dist = circle.Distance(pt);
                    if (mindist < 0 || dist < mindist)
                    {
                        mindist = dist;
                        filterradius = circle.Radius;
                        usefilter = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fills filter with world-space circles from the drawing: circles as they are, points as
        /// radius-0 circles, and from each non-void part its circular or one-node contours and
        /// other objects plus its attached points, transformed by the part matrix. Polygons that
        /// are neither a single node nor circular are skipped.
        /// </summary>
        private static void GetFilter(List<Circle2d> filter)
        {
            List<Entity> res = new List<Entity>();
            // Entities are collected first and converted in a second pass.
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
           {
               if (e.Data is EntityPart)
               {
                   EntityPart part = e.Data as EntityPart;
                   if (!part.Part.Part.VoidPart)
                       res.Add(part);
               }
               if (e.Data is CAD.EntityCircle)
               {
                   res.Add(e.Data as CAD.EntityCircle);
               }
               if (e.Data is CAD.EntityPoint)
               {
                   res.Add(e.Data as CAD.EntityPoint);
               }
           });
            foreach (Entity ent in res)
            {
                if (ent is CAD.EntityCircle)
                {
                    filter.Add((ent as CAD.EntityCircle).Circle);
                }
                else if (ent is CAD.EntityPoint)
                {
                    Point2d pt = (ent as CAD.EntityPoint).Point;
                    filter.Add(new Circle2d(pt.x, pt.y, 0));
                }
                else
                {
                    EntityPart part = ent as EntityPart;
                    PartDef def = part.Part.Part;
                    foreach (PartPoly poly in def.Geometry)
                    {
                        if (poly.NodeCount == 1)
                        {
                            Circle2d circle = new Circle2d(poly[0].X, poly[0].Y, 0);
                            circle.Transform(part.Matrix);
                            filter.Add(circle);
                        }
                        else
                        {
                            Circle2d circle;
                            if (poly.ToPoly().IsCircular(out circle, 1 - 1.0e-6))
                            {
                                circle.Transform(part.Matrix);
                                filter.Add(circle);
                            }
                        }
                    }
                    foreach (PartPoly poly in def.OtherObjects)
                    {
                        if (poly.NodeCount == 1)
                        {
                            Circle2d circle = new Circle2d(poly[0].X, poly[0].Y, 0);
                            circle.Transform(part.Matrix);
                            filter.Add(circle);
                        }
                        else
                        {
                            Circle2d circle;
                            if (poly.ToPoly().IsCircular(out circle, 1 - 1.0e-6))
                            {
                                circle.Transform(part.Matrix);
                                filter.Add(circle);
                            }
                        }
                    }
                    foreach (Entity t in def.AttachedObjects)
                    {
                        if (t is CAD.EntityPoint)
                        {
                            Point2d pt = (t as CAD.EntityPoint).Point;
                            pt.Transform(part.Matrix);
                            filter.Add(new Circle2d(pt, 0));
                        }
                    }
                }
            }
        }



        #endregion
    }
}
