/*
 * Creates a sheet entity from closed outlines the user selects, or from a standard size picked in
 * a dialog. SelectSheetGeom collects the shape and the source objects to erase; if an existing
 * sheet is picked, it opens that sheet's editor instead and the command stops. The new sheet gets
 * system defaults and is shown in CreateSheetForm. On OK, a standard sheet is first placed with a
 * two-click jig, then the sheet is added, the source geometry is erased and any extra sheets from
 * the form are added.
 */
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    class CommandCreateSheet : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Create;
            unique_id = "{CC893DBE-C5DA-44D8-AA11-4F40D40E7D38}";
        }

        public void Execute()
        {
            Material2 mat;
            Machine2 machine;
            if (!CamAPI.GetMatMac(out mat, out machine)) return;
            Region2d shape;
            List<LinkListNode<Entity>> todelete;
            bool standardsheet;
            if (!SelectSheetGeom(out shape, out todelete, out standardsheet))
                return;
            // Every outline is marked closed before it becomes the sheet boundary.
            foreach (var poly in shape) poly.Closed = true;

            EntitySheet entSheet = new EntitySheet(CamAPI.SystemVariables.DefaultSheetName, shape, mat.CollarWidth);
            entSheet.Quantity = CamAPI.SystemVariables.DefaultSheetQuantity;
            entSheet.ShowText = CamAPI.SystemVariables.DefaultSheetUseText;
            entSheet.TextHeight = CamAPI.SystemVariables.DefaultSheetTextHeight;
            entSheet.UseClampZones = machine.UseClamps;

            using (var csf = new CreateSheetForm(entSheet, false, -1, null, null))
            {
                // The use-text-as-name option is available only for sheets built from selected
                // geometry.
                csf.UseTextAsName.Enabled = !standardsheet;
                if (csf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Cancelling the placement leaves the drawing untouched and skips the redraw.
                    if (standardsheet && !JigStandardSheetPosition(entSheet)) return;
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entSheet);
                    CoreAPI.CurrentDrawing.EraseEntities(todelete);
                    foreach (var extra in csf.ExtraSheets)
                    {
                        CoreAPI.AddEntity(CoreAPI.CurrentDrawing, extra);
                    }
                }
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
        /// <summary>
        /// The first click sets where the sheet's origin goes. The second click picks the
        /// orientation: mostly horizontal keeps the sheet as is, while mostly vertical rotates it a
        /// quarter turn and shifts it by its height. For example, a 3000×1500 sheet at the origin
        /// rotates to x in [-1500,0], and the shift moves it to [0,1500] before it is placed at the
        /// first point.
        /// </summary>
        bool JigStandardSheetPosition(EntitySheet sheet)
        {
            var ext = sheet.Extents;
            Point2d pos;
            PaintDelegate del = new PaintDelegate(s =>
            {
                var poly = ext.ToPoly();
                poly.Translate(s.TrackingPoint.x, s.TrackingPoint.y);
                s.DrawWorldPoly(poly);
            });

            if (CoreAPI.GetPoint(out pos, null, LTF.SpecifyPoint, del, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return false;
            // The relative text position is saved here and restored after the transform.
            var sp = new Point2d(sheet.RelTextPos);

            Point2d pos2;
            PaintDelegate del2 = new PaintDelegate(s =>
            {
                var poly = ext.ToPoly();
                var tp = s.TrackingPoint;
                double dx = Math.Abs(pos.x - tp.x);
                double dy = Math.Abs(pos.y - tp.y);
                if (dx > dy) { poly.Translate(pos.x, pos.y); s.DrawWorldPoly(poly); }
                else { poly.Transform(Matrix2d.CreateRotation(Math.PI/2, Point2d.Origo) * Matrix2d.CreateTranslation(ext.Height, 0) * Matrix2d.CreateTranslation(pos.x, pos.y)); s.DrawWorldPoly(poly); }
                s.DrawWorldLine(pos.x, pos.y, tp.x, tp.y);
            });

            if (CoreAPI.GetPoint(out pos2, null, LTF.SpecifyPoint, del2, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return false;
            double dx2 = Math.Abs(pos.x - pos2.x);
            double dy2= Math.Abs(pos.y - pos2.y);
            if (dx2>dy2) { sheet.Transform(Matrix2d.CreateTranslation(pos.x, pos.y)); }
            else { sheet.Transform(Matrix2d.CreateRotation(Math.PI / 2, Point2d.Origo) * Matrix2d.CreateTranslation(ext.Height, 0) * Matrix2d.CreateTranslation(pos.x, pos.y));  }
            sheet.RelTextPos = sp;
            return true;
        }

        private bool SelectSheetGeom(out Region2d res, out List<LinkListNode<Entity>> todelete, out bool isstandardsheet)
        {
            todelete = new List<LinkListNode<Entity>>();
            isstandardsheet = false;
            InputSelect isheet = new InputSelect(LTF.SelectObjects, LTF.StandardSheet, InputSelectStyle.UseExisting);
            // Accepts polylines that can be closed within 1e-6, plus sheets, circles and ellipses.
            isheet.Filter += new EntityFilterDelegate(e =>
            {
                if (e is EntityPoly)
                {
                    var poly = (e as EntityPoly).Poly;
                    poly.TryClose(1e-6);
                    return poly.Closed;
                }
                else if (e is EntitySheet || e is EntityCircle || e is EntityEllipse) return true;
                return false;
            });
            res = new Region2d();

            var instat = isheet.Activate();
            // Choosing the default option, or confirming an empty selection, opens the
            // standard-size dialog instead.
            if (instat == InputResult.Default || (instat == InputResult.OK && isheet.SelectedEntites.Count == 0))
            {
                using (StandardSheetForm ssf = new StandardSheetForm())
                {
                    if (ssf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // A standard sheet is a rectangle from the origin to the chosen width and
                        // height.
                        res = new Region2d(new Poly2d[] { new Extents2d(0, 0, ssf.SelectedSheet.x, ssf.SelectedSheet.y).ToPoly() });
                        isstandardsheet = true;
                        return true;
                    }
                }
                return false;
            }
            else if (instat == InputResult.OK)
            {
                // If the selection includes a sheet, that sheet is edited and no new sheet is
                // created.
                var sheetnode = FindSheetNode(isheet.SelectedEntites);
                if (sheetnode != null)
                {
                    EntitySheet.EditSheet(sheetnode);
                    return false;
                }

                todelete = isheet.SelectedEntites;
                foreach (var node in isheet.SelectedEntites)
                {
                    var reg = node.Data.ToRegion();
                    res.Polys.AddRange(reg.Polys);
                }
                // Fails when the selected objects give no polygons.
                if (res.Count == 0) return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first node holding a sheet, or null if there is none.
        /// </summary>
        private LinkListNode<Entity> FindSheetNode(List<LinkListNode<Entity>> list)
        {
            foreach(var en in list)
            {
                if (en.Data is EntitySheet) return en;
            }
            return null;
        }
    }
}
