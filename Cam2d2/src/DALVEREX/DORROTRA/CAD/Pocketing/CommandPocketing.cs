/*
 * Runs the interactive pocketing command: the user picks outlines, a direction angle and a
 * spacing, and the command draws zigzag fill paths inside them. The selection is merged into one
 * region, rotated and scaled so the chosen direction lies along X and the spacing becomes one
 * unit, then split into separate regions. Each region is shrunk by almost half a unit, passed to
 * Pocketer, and every resulting path is mapped back to drawing coordinates and added as a
 * polyline. The fields angle and dist are set in Execute and read by AddPath and GetWorkEntity, so
 * those two must only run after Execute has set them.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.Pocketing {

    public class CommandPocketing : IUserCommand {
        /// <summary>
        /// Rotation and spacing of the normalized frame; Execute stores angle as the negated user
        /// angle, and AddPath and GetWorkEntity use both to map geometry back to the drawing.
        /// </summary>
        double dist = 1.0, angle;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
            name = LTF.Pocketing;
            unique_id = "2CD1D0F0-31C8-42FB-BDD3-8F42BD60B440";
        }

        /// <summary>
        /// Maps a path back from the normalized frame by rotating by -angle and scaling by dist,
        /// then draws it and redraws at once so each path appears as soon as it is made.
        /// </summary>
        void AddPath(Poly2d poly) {
            poly.Rotate(-angle);
            poly.Scale(dist);
            CadAPI.AddPoly(poly, EntityColors.N5_Layer_5_Interior);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        public void Execute() {
            var selection = GetUserSelection();
            if(selection == null)
                return;
            var dirAngle = GetAngle();
            if(dirAngle == null)
                return;
            double? distance = GetDist();
            if(distance == null)
                return;
            // Rotating by the negated direction puts that direction along the X axis, where the
            // scan rows used by the slicer run.
            angle = -dirAngle.Value;
            dist = distance.Value;
            // A zero spacing would make the 1/dist scale in CreateInputRegions divide by zero, so
            // the command stops here.
            if(dist == 0)
                return;
            var inputRegions = CreateInputRegions(selection, angle, dist);
            PocketRegions(inputRegions);
            CoreAPI.UnselectAll();
        }

        double? GetDist() {
            double? sqrt2 = 1.0;
            var distancePrompt = new InputDistance(LTF.Distance, null, sqrt2);
            
            if(distancePrompt.Activate() == InputResult.Cancel)
                return null;
            return distancePrompt.SelectedDistance;
        }

        double? GetAngle() {
            double? defaultAngle = 0.0;
            var anglePrompt = new InputAngle(LTF.Angle, null, defaultAngle);
            if(anglePrompt.Activate() == InputResult.Cancel)
                return null;
            var angle = anglePrompt.SelectedAngle;
            return angle;
        }

        /// <summary>
        /// Scaling by 1/dist turns the spacing into exactly one unit, so the slicer can cut at
        /// integer Y values; e.g. with dist 2, drawing Y 6 becomes row 3.
        /// </summary>
        List<Region2d> CreateInputRegions(List<LinkListNode<Entity>> selection, double angle, double dist) {
            Region2d normalized = RegionFromEntities(selection);
            normalized.Rotate(angle);
            normalized.Scale(1.0 / dist);
            var regions = normalized.NormalizeSplit();
            // Parts less than one unit tall, i.e. lower than one spacing, are dropped; with dist
            // 2, a part 1.5 drawing units tall is 0.75 here and is removed.
            return FilterSmallRegions(regions);
        }

        List<Region2d> FilterSmallRegions(List<Region2d> regions) {
            var result = new List<Region2d>();
            foreach(var r in regions)
                if(r.Extents.Height >= 1.0)
                    result.Add(r);
            return result;
        }

        Region2d RegionFromEntities(List<LinkListNode<Entity>> selection) {
            Region2d acummulated = FilterValidPolys(GetPolys(selection));
            return acummulated;
        }

        static Region2d FilterValidPolys(List<Poly2d> polys) {
            var region = new Region2d();
            foreach(var poly in polys) {
                // Polys with fewer than two edges are skipped; the rest get TryClose with
                // tolerance 1e-6, and any that stay open are left out of the region.
                if(poly.EdgeCount > 1) {
                    poly.TryClose(1e-6);
                    if(poly.Closed)
                        region.Add(poly);
                }
            }
            return region;
        }

        /// <summary>
        /// Collects the polys of every selected entity into one flat list; one entity may give
        /// several.
        /// </summary>
        static List<Poly2d> GetPolys(List<LinkListNode<Entity>> selection) {
            var polys = new List<Poly2d>();
            foreach(var node in selection) {
                var region = node.Data.ToRegion(0.001);
                polys.AddRange(region);
            }
            return polys;
        }

        List<LinkListNode<Entity>> GetUserSelection() {
            var selectObjectsPrompt = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            selectObjectsPrompt.DeselectObjectAfter = false;
            // Cancel and an empty pick both return null, which Execute treats as abort; objects
            // stay selected after the prompt and Execute clears the selection at the end.
            if(selectObjectsPrompt.Activate() != InputResult.Cancel) {
                if(selectObjectsPrompt.SelectedEntites.Count > 0)
                    return selectObjectsPrompt.SelectedEntites;
            }
            return null;
        }

        void PocketRegions(List<Region2d> regions) {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            int count = regions.Count;
            int i = 0;
            Calc.RandomShuffle(regions, new System.Random());
            CoreAPI.WriteLine(LTF.Working);
            foreach(var region in regions) {
                CoreAPI.TemporaryInfoText = string.Format("{0} of {1}", i + 1, count);
                CoreAPI.SetProgress((double)i / count);
                PocketRegion(region);
                i++;
                // DoEvents lets the UI repaint and register the Escape key between regions.
                System.Windows.Forms.Application.DoEvents();
                // Escape is checked only after a region is finished, so the region in hand always
                // completes and the progress is then forced to 1.0.
                if(CoreAPI.IsEscapeDown()) {
                    CoreAPI.WriteLine(LTF.Cancel);
                    break;
                }
            }
            CoreAPI.SetProgress(1.0);
            CoreAPI.WriteLine(LTF.Done);
            CoreAPI.TemporaryInfoText = "";
            stopWatch.Stop();
        }

        /// <summary>
        /// A bounding-box marker on the work layer shows which region is being pocketed and is
        /// erased once its paths are drawn.
        /// </summary>
        void PocketRegion(Region2d region) {
            var handle = GetWorkEntity(region);
            PocketSimpleRegion(region);
            EraseWorkEntity(handle);
        }

        void EraseWorkEntity(LinkListNode<Entity> handle) {
            CoreAPI.CurrentDrawing.EraseEntity(handle);
        }

        LinkListNode<Entity> GetWorkEntity(Region2d region) {
            Geometry2d g = new Region2d(region);
            g.Rotate(-angle);
            g.Scale(dist);
            var node = CadAPI.AddPoly(g.Extents.ToPoly(), EntityColors.N1_SubLayer_Work);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            return node;
        }

        void PocketSimpleRegion(Region2d region) {
            // Shrinking by just under half a unit keeps the paths about half a spacing inside the
            // outline; Union merges any overlaps the offset produces.
            var shrank = region.Offset(-0.499999, OffsetGapType.NoGap, 0.0).Union();
            // Moving the bottom to y=0 places the lowest edge on a scan row; e.g. a bottom of 3.4
            // gives rows 0, 1, 2 at 3.4, 4.4, 5.4, and the shift is undone on each path before
            // drawing.
            var bottom = -shrank.Extents.Bottom;
            shrank.Translate(0.0, bottom);
            var polys = Pocketing.Internal.Pocketer.Pocket(shrank);
            foreach(var p in polys) {
                p.Translate(0.0, -bottom);
                AddPath(p);
            }
        }

    }

}
