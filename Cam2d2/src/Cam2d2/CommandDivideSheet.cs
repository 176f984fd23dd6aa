/*
 * Divides sheet entities along picked open curves. Execute splits the selection into sheets and
 * other entities (each reduced to its one open polyline), passes both lists to Apply, then erases
 * the whole selection, so the old sheets and the cutting curves go together. Apply joins the
 * curves, extends open ones past their ends and widens each into a clockwise strip, gathering the
 * strips into one region. SplitSheet cuts that region out of each sheet and adds every large
 * enough piece as a new sheet. DistributeLockedParts then moves each locked part of the old sheets
 * onto the nearest new sheet.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    public class CommandDivideSheet : IUserCommand
    {
        /// <summary>
        /// The shortkey argument is left untouched.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name      = LTF.DivideSheet;
            unique_id = "E8DA6BF8-E08C-4c8f-B3F0-955CFB2B6FB1";
        }

        public void Execute()
        {
            if(!CoreAPI.ValidateCommandProgress(CoreAPI.NodeProgressEnum.NodeProgress2Done))
                return;

            InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            // The filter lets only sheets, or entities that become exactly one open poly, be
            // picked.
            sel.Filter += sel_Filter;
            InputResult res = sel.Activate();
            if(res != InputResult.OK)
                return;

            List<LinkListNode<Entity>> sheetents = new List<LinkListNode<Entity>>();
            List<Poly2d> polys = new List<Poly2d>();
            foreach(LinkListNode<Entity> ent in sel.SelectedEntites)
            {
                if(ent.Data is EntitySheet)
                    sheetents.Add(ent);
                else
                {
                    // Since the filter passed this entity, its region holds one open poly, and
                    // rgn[0] is that curve.
                    Region2d rgn = ent.Data.ToRegion(0.1);
                    polys.Add(rgn[0]);
                }
            }

            Apply(sheetents, polys);

            CoreAPI.CurrentDrawing.EraseEntities(sel.SelectedEntites);
        }

        public static void Apply(List<LinkListNode<Entity>> sheets, List<Poly2d> polys)
        {
            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            Region2d remove_reg = new Region2d();
            Join2d join = new Join2d();
            foreach (Poly2d p in polys)
                join.Add(p);

            // Joining with tolerance 0.0001 chains curves whose ends meet, so a cut drawn as
            // several segments becomes one strip.
            foreach(Poly2d pp in join.Compute(0.0001))
            {
                Poly2d p = new Poly2d(pp);
                // A closed loop is reopened with its start point appended, keeping the closing
                // edge as an explicit segment.
                if(p.Closed)
                {
                    p.Closed = false;
                    p.Add(p.Start);
                }
                else
                {
                    // Open curves are lengthened by MaxToolDiameter, backwards along the start
                    // tangent and forwards along the end tangent. With a value of 20, a curve
                    // stopping 5 short of a sheet edge still crosses it by 15.
                    Point2d start = p.Start.Polar(p.Arc(0).StartTangent + Math.PI, mac.MaxToolDiameter);
                    Point2d end   = p.End.Polar(p.Arc(p.EdgeCount - 1).EndTangent, mac.MaxToolDiameter);
                    p.Points.Insert(0, new PolyPoint2d(start));
                    p.Add(end);
                }

                // The half-width is half the tool diameter but at least 0.1: a 6 tool gives 3 per
                // side, a 6 wide strip.
                Poly2d swelledPoly = p.Swell(Math.Max(0.1, mac.ToolDiameter / 2)); // polys between sheets normally not thicker than tool circumference
                swelledPoly.Direction = Direction.CW;
                remove_reg.Add(swelledPoly);
            }

            var sheetsnew = new List<EntitySheet>();
            foreach (var sh in sheets)
            {
                SplitSheet(sh, remove_reg, sheetsnew);
            }

            // This runs only after every sheet is split, because it needs the complete list of new
            // sheets.
            DistributeLockedParts(sheets, sheetsnew);

            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        static void DistributeLockedParts(List<LinkListNode<Entity>> oldsheets, List<EntitySheet> newsheets)
        {
            var lockedParts = new List<Cam2d2.LockedPartInfo>();
            foreach (var sh in oldsheets)
            {
                EntitySheet es = sh.Data as EntitySheet;
                lockedParts.AddRange(es.GetLockedParts());
            }

            // New sheets are cleared first so they hold only the locked parts assigned below.
            foreach (EntitySheet sh in newsheets)
            {
                sh.LockedParts = "";
                sh.ExtraTexts.Clear();
            }

            foreach (var locked in lockedParts)
            {
                EntitySheet sheetNearest = null;
                double dist = double.MaxValue;
                foreach (EntitySheet sh in newsheets)
                {
                    double newdist = Dist(locked, sh);
                    // Ties keep the earlier sheet, and a part inside several sheets goes to the
                    // first, since each gives 0. With no new sheets, locked parts are dropped.
                    if (sheetNearest == null || newdist < dist)
                    {
                        dist = newdist;
                        sheetNearest = sh;
                    }
                }

                if (sheetNearest != null)
                {
                    var line = new List<LockedPartInfo>();
                    line.Add(locked);
                    sheetNearest.AppendLockedParts(line);
                }
            }
        }

        static double Dist(LockedPartInfo li, EntitySheet s)
        {
            // Containment gives 0, so a part lying inside a sheet always beats any sheet outside
            // it.
            if (s.Geometry.Contains(li.Pos))
                return 0;
            else
                return s.Geometry.Distance(li.Pos);
        }

        static void SplitSheet(LinkListNode<Entity> sheetent, Region2d subtr, List<EntitySheet> sheetsadded)
        {
            EntitySheet sheet = sheetent.Data as EntitySheet;

            Region2d diffreg = new Region2d(sheet.Geometry);
            diffreg.Polys.AddRange(subtr);
            // The clockwise strips take away where they are added: the union by positive winding.
            Region2d union = PolyClip2d.Union(diffreg, false, false);
            // Each region in the split list becomes its own sheet.
            List<Region2d> split = union.NormalizeSplit();
            foreach (var reg in split)
            {
                // Pieces under 10 in area are discarded as slivers.
                if (reg.Area < 10) // too small
                    continue;

                var copy = new EntitySheet(sheetent.Data as EntitySheet);
                copy.DBID = -1;
                // A copy links to its stored ancestor. Splitting stored sheet 42 gives copies with
                // parent 42; splitting one of those copies (DBID -1, parent 42) keeps parent 42.
                copy.DBIDParent = sheet.DBID;
                if(sheet.DBID < 0 && sheet.DBIDParent >= 0)
                    copy.DBIDParent = sheet.DBIDParent;

                copy.Geometry = reg;

                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, copy);
                sheetsadded.Add(copy);
            }
        }

        bool sel_Filter(Entity ent)
        {
            if (ent is EntitySheet)
                return true;

            var r = ent.ToRegion(0.1);
            // A closed curve or a multi-poly region is rejected.
            if(r.Count == 1 && r[0].Open)
                return true;

            return false;
        }
    }
}
