/*
 * Packs the selected parts as rectangles into a region dragged out from a picked corner, then adds
 * placed copies to the drawing. Execute builds one spaced bounding box per distinct non-void part
 * that still has quantity left and feeds the boxes to a TowerNest. During the drag it re-nests on
 * every repaint to show a preview, then nests once more with the final corner. The partdist field
 * is set before nesting and is read by SetProgress and by both placement loops. GetQuadrant
 * decides which axes are mirrored, so the layout grows away from the first corner in any
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Cam2d2;

namespace DALVEREX.Nest
{
    public class CommandRectangleNestOLD : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Rectangle;
            unique_id = LT.Eng.rhcznsmhalwuebh;
        }
        /// <summary>
        /// totqty is the sum of the quantities fed to the nest and appears in the progress text.
        /// </summary>
        int totcnt;
        int totqty;
        double partdist;
        /// <summary>
        /// Estimates utilization by shrinking each rectangle by partdist in both directions to undo
        /// the spacing. For example, 110 x 60 with partdist 10 gives 5000, which is 10% of an area
        /// of 50000.
        /// </summary>
        void SetProgress(List<TowerRectangle> res, double sheetarea)
        {
            double area = 0;
            foreach (TowerRectangle t in res)
            {
                area += ((t.Width - partdist)*
                    (t.Height - partdist));
            }
            // A zero-area drag clears the info text instead of dividing by zero.
            if (sheetarea <= 0) { CoreAPI.TemporaryInfoText = LT.Common.Empty; return; }
            double ut = 100.0 * (area / sheetarea);
            CoreAPI.TemporaryInfoText = res.Count.ToString() + LT.WTF.Duration + totqty.ToString() + LT.Tray.MatOnly + Format.RealToString(ut, 2, true) + LT.Symbol.Percent;
        }
        public void Execute()
        {
            if (!CoreAPI.clu(LT.Eng.oiaugiuwieufoisyfisygeih)) { return; }
            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac)) { return; }
            totcnt = 0;
            totqty = 0;
            CoreAPI.GetDrawingOrExcept();
            InputSelect isel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            isel.Filter += delegate(Entity e)
            {
                if (!(e is EntityPart)) { return false; }
                if ((e as EntityPart).Part.Part.VoidPart) { return false; }
                return true;
            };
            if (isel.Activate() == InputResult.Cancel) { return; }


            // The default spacing comes from the material, and the user can override it in the
            // prompt.
            partdist = mat.PartDistance;
            if (CoreAPI.GetDist(out partdist, null, LTF.SpecifyDistance, partdist) == InputResult.Cancel) { return; }
            Point2d p0;
            if (CoreAPI.GetPoint(out p0, null, LTF.SpecifyCorner, null, null, GetPointFlags.SetLastPoint) != InputResult.OK) { return; }
            // Counts of parts already placed on sheets, keyed by guid, are subtracted from the
            // ordered quantity.
            Dictionary<Guid, int> partcnt = CamAPI.CountPartsOnSheets();
            // Ensures each part definition enters the nest only once, however many instances are
            // selected.
            Set<PartDef> partsdone = new Set<PartDef>();

            TowerNest tn = new TowerNest();
            Dictionary<int, LinkListNode<Entity>> id2ent = new Dictionary<int, LinkListNode<Entity>>();
            int id = 0;
            foreach (LinkListNode<Entity> ent in isel.SelectedEntites)
            {
                double ang = 0;

                Region2d reg = ent.Data.ToRegion();
                if (ent.Data is EntityPart)
                {
                    // Parts are measured by their collision geometry rather than the plain region.
                    reg = new Region2d((ent.Data as EntityPart).CollisionGeometry(true, true, true, false));
                }
                int qty = 20;
                if (ent.Data is EntityPart)
                {
                    EntityPart prt = ent.Data as EntityPart;
                    if (!prt.Part.Part.VoidPart)
                    {
                        if (partsdone.Contains(prt.Part.Part)) { continue; }
                        partsdone.Add(prt.Part.Part);


                        // The remaining quantity is the ordered quantity minus the copies already
                        // placed. For example, 10 ordered with 3 placed leaves 7; zero or less
                        // skips the part.
                        qty = prt.Part.Part.Quantity;
                        if (partcnt.ContainsKey(prt.Part.Part.guid))
                        {
                            qty -= partcnt[prt.Part.Part.guid];
                        }
                        if (qty <= 0) { continue; }
                    }
                }

                reg.Rotate(ang);
                // Offsets each box by half the spacing, so neighbouring boxes end up partdist
                // apart.
                Extents2d ext = reg.Extents; ext.Offset(partdist * 0.5);
                // Maps the nest id back to the source entity so the final pass can copy it.
                id2ent[id] = ent;
                tn.Add(ext, true, ang, id++, qty);
                totqty += qty;
            }
            Point2d p;
            if (CoreAPI.GetPoint(out p, null, LTF.SpecifyCorner, new PaintDelegate(delegate(XORDrawer s)
            {
                int quad = GetQuadrant(p0, s.TrackingPoint);

                Extents2d ex2 = new Extents2d();
                ex2.Append(p0);
                ex2.Append(s.TrackingPoint);
                // The nest region is anchored at p0 and sized to the drag plus partdist, which
                // makes up for the half-margins on the outer sides.
                List<TowerRectangle> res = tn.Nest(new Extents2d(new Point2d(p0), new Point2d(p0.X + ex2.Width + partdist, p0.Y + ex2.Height + partdist)));
                totcnt++;

                SetProgress(res, ex2.Area);
                ex2.Offset(DirectDrawUtil.WorldScale);

                s.DrawWorldPoly(ex2.ToPoly());

                

                foreach (TowerRectangle t in res)
                {
                    Point2d pos2 = new Point2d(t.Pos);
                    pos2.x -= partdist * 0.5;
                    pos2.y -= partdist * 0.5;
                    // Mirrors across p0 for drags to the left. For example, with p0.X 0, pos2.X 20
                    // and width 30, x becomes -50, so the rectangle spans -50 to -20.
                    if (quad == 1 || quad == 2)
                    {
                        pos2.x = (p0.X - (pos2.X - p0.X) - t.Width);
                    }
                    if (quad == 3 || quad == 2)
                    {
                        pos2.y = (p0.Y - (pos2.Y - p0.Y) - t.Height);
                    }
                    Extents2d ext = new Extents2d(pos2, new Point2d(pos2.X + t.Width, pos2.Y + t.Height));
                    ext.Offset(-partdist * 0.5);
                    s.DrawWorldPoly(ext.ToPoly());
                }
            }), null, GetPointFlags.SetLastPoint) != InputResult.OK) { return; }
            // Repeats the nest with the final corner to produce the actual placement.
            int quad2 = GetQuadrant(p0, p);
                Extents2d ex = new Extents2d();
                ex.Append(p0);
                ex.Append(p);
                List<TowerRectangle> res2 = tn.Nest(new Extents2d(p0, new Point2d(p0.X + ex.Width + partdist, p0.Y + ex.Height + partdist)));
                SetProgress(res2, ex.Area);

                foreach (TowerRectangle t in res2)
                {
                    Point2d pos2 = new Point2d(t.Pos);
                    if (quad2 == 1 || quad2 == 2)
                    {
                        pos2.x = (p0.X - (pos2.X - p0.X) - t.Width + partdist);
                    }
                    if (quad2 == 3 || quad2 == 2)
                    {
                        pos2.y = (p0.Y - (pos2.Y - p0.Y) - t.Height + partdist);
                    }
                    LinkListNode<Entity> ent = id2ent[t.Id];
                    // Combines the nest angle with a further 90 degrees when the nest turned the
                    // rectangle.
                    Matrix2d m = Matrix2d.CreateRotation(t.Rot) *
                        Matrix2d.CreateRotation(t.Rotated ? Constants.PiOver2 : 0);
                    Entity e = ent.Data.Copy();
                    e.Transform(m);
                    // Moves the copy so that the lower-left corner of its extents lands on pos2.
                    e.Transform(Matrix2d.CreateTranslation(pos2.X - e.Extents.Left, pos2.Y - e.Extents.Bottom));
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
                }
        }

        /// <summary>
        /// Returns 0 for up-right, 1 for up-left, 2 for down-left and 3 otherwise. Ties on an axis
        /// resolve to the earlier check, so a corner equal to pos gives 0.
        /// </summary>
        int GetQuadrant(Point2d pos, Point2d corner)
        {
            int quad = 3;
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
            return quad;
        }
    }
}
