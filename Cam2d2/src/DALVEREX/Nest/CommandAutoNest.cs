/*
 * Implements two interactive nesting commands and the circle types used by a circle-nesting
 * search. CommandAutoNest loads selected parts into a NestForm and loops on its dialog, where
 * Retry adds more parts and OK starts a run. A run collects sheets and obstacles into a
 * NestResult, hands it to a non-modal dialog and then redraws. CommandAutoNestR11 fills a
 * NestR11Form with parts, sheets and obstacles up front, then acts on the form's Action code to
 * add parts or sheets, or to build a sheet from a picked area through GetArea. MyCircle and
 * CircleNestResult carry circles identified by id and rank candidate layouts by length and nested
 * count.
 */
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DALVEREX.Nest
{
    public class CommandAutoNest : IUserCommand
    {
        /// <summary>
        /// Filled by CamAPI.GetMatMac at the start of Execute and passed to the NestForm; Execute
        /// returns early if GetMatMac fails.
        /// </summary>
        Material2 mat;
        Machine2 mac;

        /// <summary>
        /// Sets only the display name and unique id; shortkey is left as the caller passed it.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Auto;
            unique_id = ad.ajm.wun();

        }

        /// <summary>
        /// Rebuilds the obstacle list for one sheet from geometry whose extents overlap that
        /// sheet's extents. Regions in other are skipped when they own the hole polygon, so the
        /// hole's own outline does not block it. When both hole and basesht are given, each outer
        /// outline of the base sheet is reversed and paired with a box enclosing the sheet and that
        /// outline. Each inner outline is reversed and added when it overlaps the sheet.
        /// </summary>
        private void AddObstacles(EntitySheet sht, EntitySheet basesht, NestResult nr, List<Region2d> parts, List<Region2d> other, Poly2d hole)
        {
            Extents2d ext = sht.Extents;

            // Cleared first so obstacles from an earlier call do not pile up.
            nr.nestdata.Obstacles.Clear();
            foreach (Region2d r in parts)
            {
                if (r.Extents.Overlaps(ext))
                    nr.nestdata.AddObstacle(r);
            }
            foreach (Region2d r in other)
            {
                if (r.Extents.Overlaps(ext))
                {
                    if (r.Polys.IndexOf(hole) >= 0)
                        continue;
                    nr.nestdata.AddObstacle(r);
                }
            }
            if (hole != null && basesht != null)
            {
                foreach (Poly2d poly in basesht.Geometry)
                {
                    Region2d reg;
                    if (poly.Direction == Direction.Outer)
                    {
                        reg = new Region2d(poly);
                        reg.Polys[0].Reverse();
                        // The box is built from a copy of the sheet extents, widened to the
                        // outline's extents, then grown by 10 so it lies strictly outside both.
                        Extents2d et = new Extents2d(ext);
                        et.Append(poly.Extents);
                        et.Offset(10.0);
                        reg.Add(et.ToPoly());
                        nr.nestdata.AddObstacle(reg);
                    }
                    else
                    {
                        reg = new Region2d(poly);
                        reg.Polys[0].Reverse();
                        if (reg.Extents.Overlaps(ext) == true)
                            nr.nestdata.AddObstacle(reg);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the smallest closed inner polygon of any part that contains pick, or null if
        /// none does. Example: if pick lies in nested holes of area 50 and 20, the first match sets
        /// area to 50, and the second replaces it because 20 &lt; 50. The starting area of -1 never
        /// matters, because the first match is taken through the hole == null test.
        /// </summary>
        private Poly2d GetHole(Point2d pick, List<Region2d> parts)
        {
            Poly2d hole = null;
            double area = -1;
            foreach (Region2d r in parts)
            {
                foreach (Poly2d p in r.Polys)
                {
                    if (p.Closed && p.Direction == Direction.Inner && p.Contains(pick))
                    {
                        double d = p.Area;
                        if (hole == null || d < area)
                        {
                            area = d;
                            hole = p;
                        }
                    }
                }
            }
            return hole;
        }

        /// <summary>
        /// Same smallest-area search as GetHole, but any closed polygon counts, whatever its
        /// direction.
        /// </summary>
        private Poly2d GetOther(Point2d pick, List<Region2d> regs)
        {
            Poly2d hole = null;
            double area = -1;
            foreach (Region2d r in regs)
            {
                foreach (Poly2d p in r.Polys)
                {
                    if (p.Closed && p.Contains(pick))
                    {
                        double d = p.Area;
                        if (hole == null || d < area)
                        {
                            area = d;
                            hole = p;
                        }
                    }
                }
            }
            return hole;
        }

        /// <summary>
        /// Returns the first sheet in list order whose geometry contains pick, so list order
        /// decides between overlapping sheets; null if none does.
        /// </summary>
        private EntitySheet GetSheet(Point2d pick, List<EntitySheet> sheets)
        {
            EntitySheet sht = null;
            foreach (EntitySheet s in sheets)
            {
                if (s.Geometry.Contains(pick))
                {
                    sht = s;
                    break;
                }
            }
            return sht;
        }

        public void Execute()
        {
            if (!CoreAPI.CheckDrawing(ad.ajm.dvd()))
                return;

            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            NestForm dialog = new NestForm(mat, mac);
            // The filter admits only EntityPart, which the AddPart calls below rely on when they
            // cast with as.
            InputSelect isel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            isel.Filter += new EntityFilterDelegate(delegate(Entity e) { return e is EntityPart; });
            if (isel.Activate() == InputResult.Cancel)
                return;
            foreach (LinkListNode<Entity> node in isel.SelectedEntites)
            {
                dialog.AddPart(node.Data as EntityPart);
            }
            dialog.Init();
            // Retry reselects parts and reshows the dialog, even when that selection is cancelled.
            // OK runs a nest and then loops back to the dialog, and any other result ends the
            // command.
            while (true)
            {
                DialogResult res = dialog.ShowDialog();
                if (res == DialogResult.Retry)
                {
                    isel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
                    isel.Filter += new EntityFilterDelegate(delegate(Entity e) { return e is EntityPart; });
                    if (isel.Activate() == InputResult.Cancel)
                        continue;

                    foreach (LinkListNode<Entity> node in isel.SelectedEntites)
                    {
                        dialog.AddPart(node.Data as EntityPart);
                    }
                    continue;
                }
                else if (res != DialogResult.OK)
                    break;

                // Sheets and obstacles are cleared so a later pass starts only from what is
                // selected next; the parts set in the dialog stay.
                NestResult nr = new NestResult();
                nr.nestdata = dialog.nestdata;
                nr.nestdata.Sheets.Clear();
                nr.nestdata.Obstacles.Clear();

                // Cancelling this selection ends the whole command, unlike cancelling the Retry
                // selection.
                isel = new InputSelect(LTF.SelectSheetsAndObstacles, null, InputSelectStyle.UseExisting);
                if (isel.Activate() == InputResult.Cancel)
                    return;

                Extents2d ext = new Extents2d();
                foreach (LinkListNode<Entity> node in isel.SelectedEntites)
                {
                    if (node.Data is EntitySheet)
                    {
                        Region2d poly = (node.Data as EntitySheet).Geometry;
                        ext.Append(poly.Extents);
                        nr.nestdata.AddSheet(node.Data as EntitySheet);
                    }
                    else if (node.Data is EntityPoly || node.Data is EntityCircle || node.Data is EntityEllipse)
                    {
                        Poly2d p = node.Data.ToPoly();
                        if (p.Closed)
                            p.Direction = Direction.Outer;
                        Region2d r = new Region2d();
                        r.Add(p);
                        nr.nestdata.AddObstacle(r);
                    }
                    else if (node.Data is EntityPart)
                    {
                        // Parts selected here block space through their collision outline rather
                        // than their full geometry.
                        Region2d poly = new Region2d((node.Data as EntityPart).CollisionGeometry(true, true, true, false));
                        nr.nestdata.AddObstacle(poly);
                    }
                    else
                    {
                        nr.nestdata.AddObstacle(node.Data.ToRegion());
                    }
                }
                

                // The finally makes sure the view is redrawn even if the nesting dialog or the
                // list update throws.
                try
                {
                    InputNonModalDialog dlg = new InputNonModalDialog(nr);
                    dlg.Activate();
                    // Refreshes the form's list after the run, before the loop shows the dialog
                    // again.
                    dialog.UpdateList();
                }
                finally
                {
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                }
            }
        }
    }

    /// <summary>
    /// Variant of the auto-nest command that keeps one NestR11Form open and repeatedly lets the
    /// user add parts, sheets or picked areas.
    /// </summary>
    class CommandAutoNestR11 : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Auto;
            unique_id = ad.ajm.wuo();
        }

        public void Execute()
        {
            if (!CoreAPI.CheckDrawing(ad.ajm.dvd()))
                return;
            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;
            InputSelect isel = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
            isel.Filter += new EntityFilterDelegate(delegate (Entity e) { return e is EntityPart; });
            if (isel.Activate() == InputResult.Cancel)
                return;
            InputSelect isel2 = new InputSelect(LTF.SelectSheetsAndObstacles, null, InputSelectStyle.UseExisting);
            if (isel2.Activate() == InputResult.Cancel)
                return;
            // Counts are taken once, before the form opens, and the same dictionary is passed for
            // every part, including parts added later in the loop.
            Dictionary<Guid, int> counts = CamAPI.CountPartsOnSheets();

            // The using disposes the form on every exit, including the return taken when Action is
            // negative.
            using (NestR11Form dialog = new NestR11Form())
            {
                foreach (LinkListNode<Entity> node in isel2.SelectedEntites)
                {
                    if (node.Data is EntitySheet)
                        dialog.AddSheet(node.Data as EntitySheet);
                    else
                        dialog.AddObstacle(node);
                }

                foreach (LinkListNode<Entity> node in isel.SelectedEntites)
                {
                    dialog.AddPart(counts, node);
                }

                InputNonModalDialog dlg = new InputNonModalDialog(dialog);
                // Loops while the non-modal dialog returns OK. Action 1 adds parts, 2 adds sheets,
                // 3 picks an area, and a negative value ends the command. Any other value just
                // reactivates the dialog.
                while (dlg.Activate() == InputResult.OK)
                {
                    if (dialog.Action < 0)
                        return;
                    else if (dialog.Action == 1)
                    {
                        // Later selections use Reselect, whereas the first selections used
                        // UseExisting.
                        isel = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
                        isel.Filter += new EntityFilterDelegate(delegate (Entity e) { return e is EntityPart; });
                        if (isel.Activate() == InputResult.OK)
                        {
                            foreach (LinkListNode<Entity> node in isel.SelectedEntites)
                            {
                                dialog.AddPart(counts, node);
                            }
                            dialog.UpdatePartList();
                        }
                    }
                    else if (dialog.Action == 2)
                    {
                        isel = new InputSelect(LTF.SelectSheets, null, InputSelectStyle.Reselect);
                        isel.Filter += new EntityFilterDelegate(delegate (Entity e) { return e is EntitySheet; });
                        if (isel.Activate() == InputResult.OK)
                        {
                            foreach (LinkListNode<Entity> node in isel.SelectedEntites)
                            {
                                dialog.AddSheet(node.Data as EntitySheet);
                            }
                            dialog.UpdateSheetList();
                        }
                    }
                    else if (dialog.Action == 3)
                    {
                        Point2d pos;
                        if (CoreAPI.GetPoint(out pos, null, LTF.PickNestArea, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
                        {
                            Region2d reg = GetArea(pos);
                            if (reg != null)
                            {
                                // The found area is drawn in yellow and wrapped in a new
                                // EntitySheet so it can be listed like a selected sheet.
                                CadAPI.AddRegion(reg, CadColor.Yellow);
                                EntitySheet sheet = new EntitySheet(ad.ajm.wup(), reg, 0.0);
                                dialog.AddSheet(sheet);
                                dialog.UpdateSheetList();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the boundary region around pt from nearby geometry, or null when the boundary
        /// computation yields nothing. The visible view is scaled by 3 about its centre, so a 100
        /// by 60 view becomes a 300 by 180 search box with the same centre. The view is zoomed to
        /// that box for the search and then restored.
        /// </summary>
        private Region2d GetArea(Point2d pt)
        {
            BoundaryPoly2d tester = new BoundaryPoly2d();
            Drawing drawing = CoreAPI.CurrentDrawing;
            Extents2d ext = DirectDrawUtil.VisibleWorldRect(drawing);
            // A second, unscaled copy is kept because Scale below changes ext in place and the
            // view must be restored afterward.
            Extents2d orgExt = DirectDrawUtil.VisibleWorldRect(drawing);
            ext.Scale(3, ext.Center);
            DirectDrawUtil.ZoomWindow(drawing, ext);

            List<LinkListNode<Entity>> ents;
            InputSelect.FindEntsInBox(true, ext, out ents, CoreAPI.CurrentDrawing, null);
            DirectDrawUtil.ZoomWindow(drawing, orgExt);
            foreach (LinkListNode<Entity> node in ents)
            {
                // Dimensions, hatches and text are left out so they do not form boundary edges.
                if (node.Data is EntityDim || node.Data is EntityHatch || node.Data is EntityText)
                    continue;
                tester.Add(node.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy));
            }
            Region2d r = tester.Compute(pt, null, true);
            if (r.Count > 0)
                return r;
            return null;
        }
    }

    /// <summary>
    /// Circle carrying an id, a penalty counter, an area, a link to its entity and a translation.
    /// Equality, hashing and ordering use only id, so two circles with the same id match even if
    /// their radii differ.
    /// </summary>
    public class MyCircle : Circle2d, IComparable
    {
        public int id;
        public int pen;
        public double area;
        public LinkListNode<Entity> ent;
        /// <summary>
        /// The initial vector is replaced by the centre in the first constructor and by a new copy
        /// in the copy constructor.
        /// </summary>
        public Vector2d trans = new Vector2d();

        public MyCircle(double x, double y, double r, int id, double area, LinkListNode<Entity> ent = null)
            : base(x, y, r)
        {
            this.id = id;
            this.area = area;
            this.ent = ent;
            trans = new Vector2d(x, y);
        }
        /// <summary>
        /// Copies pen too, and builds a new trans vector so the copy does not share it with the
        /// source.
        /// </summary>
        public MyCircle(MyCircle c) : base(c)
        {
            this.id = c.id;
            this.pen = c.pen;
            this.area = c.area;
            this.ent = c.ent;
            trans = new Vector2d(c.trans);
        }

        public int CompareTo(object obj)
        {
            MyCircle o = (obj as MyCircle);
            return this.id.CompareTo(o.id);
        }
        public override bool Equals(object obj)
        {
            MyCircle o = (obj as MyCircle);
            return this.id == o.id;
        }
        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }
        public string ToString()
        {
            return this.id.ToString();
        }
    }

    /// <summary>
    /// One candidate circle layout: circles to nest, placed circles, a length and the nested and
    /// total counts used to rank candidates.
    /// </summary>
    public class CircleNestResult : IComparable
    {
        public System.Collections.Generic.List<MyCircle> tonest;

        public System.Collections.Generic.List<MyCircle> circles;

        public double ubox;

        public double length;
        public int cnt;//number of circle nested
        public int tot;//total number of circles to nest
        
        public bool BetterThan(CircleNestResult n)
        {
            return this.CompareTo(n) < 0;
        }
        /// <summary>
        /// Returns -1, meaning this result is better, when obj is null. It also returns -1 when
        /// this layout is shorter with at least as many circles nested, or when this one nests all
        /// tot circles and the other does not. Otherwise it returns 1, even for identical results,
        /// so it never returns 0. Example: length 100 with cnt 10 and tot 10, against length 80
        /// with cnt 9, fails the first test but passes the second, giving -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            CircleNestResult nr = (obj as CircleNestResult);
            if (this.length < nr.length && this.cnt >= nr.cnt)
            {
                return -1;
            }
            if (nr.cnt < this.tot && this.cnt >= this.tot)
            {
                return -1;
            }
            return 1;
        }
        /// <summary>
        /// The hash depends only on the radius sequence of tonest, so layouts that list the same
        /// radii in the same order hash alike, whatever their positions.
        /// </summary>
        public override int GetHashCode()
        {
            return this.TabuString(this.tonest).GetHashCode();
        }
        /// <summary>
        /// Concatenates each radius, each followed by the string from ad.ajm.dql(), in list order.
        /// </summary>
        private string TabuString(System.Collections.Generic.List<MyCircle> res)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            foreach (MyCircle current in res)
            {
                stringBuilder.Append(current.Radius.ToString() + ad.ajm.dql());
            }
            return stringBuilder.ToString();           
        }
        /// <summary>
        /// Raises pen for every circle to nest whose Tag is 0, and for every other one whose right
        /// edge passes lb. Example: centre x 95 and radius 10 give 105, so with lb 100 its pen goes
        /// up by one.
        /// </summary>
        public void Penalize(double lb)
        {
            foreach (MyCircle current in this.tonest)
            {
                if ((int)current.Tag == 0)
                {
                    current.pen++;
                }
                else
                {
                    if (current.Center.x + current.Radius > lb)
                    {
                        current.pen++;
                    }
                }
            }
        }
    }
    
}
