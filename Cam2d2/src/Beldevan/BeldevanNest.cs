/*
 * Lets the user pick closed, convex entities and nest them onto sheets, then builds a command text
 * and starts it. Each selected shape becomes an SwRect, and NestForm supplies the sheet extents,
 * thicknesses, names and flags. BNest.MultiNest and then BeldevanProcess.Post append their output
 * to the one trn string, in that order. The nest folder is then created, the drawing saved into
 * it, and trn written beside it and opened with Process.Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ad;
using System.Windows.Forms;
using System.IO;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Cam2d2;
using System.Diagnostics;


namespace Beldevan
{
    #region BeldevanNest new
    public class BeldevanNest : DALVEREX.DORROTRA.IUserCommand
    {
        public void GetCommandInfo(out String name, out String unique_id, ref ShortCutEx shortkey)
        {

            name = Lex.WIA_write_lock();
            unique_id =Lex.WIB_write_lock();

        }
        public void Execute()
        {
            // If the unit lock fails, the command returns before anything is selected or written.
            if (!CoreAPI.LockUnitType(Lex.WdA_write_lock()))return;
            List<SwRect> rects = new List<SwRect>();
            int idx=1;
            InputSelect isel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            // Only parts, polylines, circles, ellipses and splines whose polyline is both closed
            // and convex can be selected; every other entity is rejected.
            isel.Filter += new EntityFilterDelegate(delegate(Entity e)
            {
                if ((e is EntityPart) ||
                    (e is EntityPoly) ||
                    (e is EntityCircle) ||
                    (e is EntityEllipse) ||
                    (e is EntitySpline))
                {
                    Poly2d ply = e.ToPoly();
                    return ply.Closed && ply.IsConvex();
                }
                else return false;
            });
            // Cancelling the selection returns with nothing nested.
            if (isel.Activate() != InputResult.OK) return;
            foreach (LinkListNode<Entity> e in isel.SelectedEntites)
            {
                Poly2d ply = e.Data.ToPoly();
                Extents2d shorter = ply.Extents;
                double area = ply.Area;
                // rects.Count is read before the add, so it is 0 for the first shape and 1 for the
                // second. idx runs one ahead of it and numbers the name.
                SwRect rect = new SwRect(Lex.jCW_write_lock(), Lex.WID_write_lock() + idx.ToString(Lex.WIP_write_lock()), Lex.jCW_write_lock(), ply, shorter, true, area,rects.Count,1,0);
                // A shape counts as non-rectangular when its area differs from its bounding box
                // area beyond 0.01. For example, a circle of radius 1 has area about 3.14 against
                // a box area of 4, so it is a shape.
                rect.IsShape = !Calc.Equals(ply.Area, shorter.Area, 0.01);
                idx++;
                rects.Add(rect);
            }

            List<Extents2d> sheets = new List<Extents2d>();
            List<double> thickness = new List<double>();
            List<string> sheetnames = new List<string>();
            List<bool> lowes = new List<bool>();
            // The form's results are copied out before the using block disposes the form.
            // Cancelling the dialog ends the command.
            using (NestForm form = new NestForm(rects))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return;
                sheets = form.Sheets;
                thickness = form.thickness;
                sheetnames = form.sheetnames;
                lowes = form.lowes;
            }
            #region
            BNest nester = new BNest();
            //Make tron command file
            String trn = Lex.WIF_write_lock();
            trn += Lex.WIG_write_lock();
            trn += Lex.WIH_write_lock() + DateTime.Now.ToShortDateString() + Lex.WII_write_lock() + DateTime.Now.ToShortTimeString() + Lex.WH0_write_lock();
            trn += Lex.WIJ_write_lock() + nester.NestName + Lex.WH0_write_lock();
            trn += Lex.WIK_write_lock() + nester.ISOFolder + Lex.WH0_write_lock();

            // trn is passed by reference, so the nest output is appended after the header lines
            // built above.
            nester.MultiNest(rects, sheets, ref trn, thickness, sheetnames, lowes);
            trn += Lex.WH0_write_lock();
            trn += Lex.WIL_write_lock();
            // Post appends the postprocessing log for every sheet boundary now in the drawing to
            // the same trn text.
            BeldevanProcess.Post(ref trn);
            trn += Lex.WH0_write_lock();
            trn += Lex.WIM_write_lock();
            trn += Lex.WIN_write_lock();


            // The nest's folder is created before the drawing is saved into it.
            Directory.CreateDirectory(nester.ISOFolder + nester.NestName);
            //Save current Drawing
            CoreAPI.SaveCurrentDrawing(nester.ISOFolder + nester.NestName + Lex.WHv_write_lock() + nester.NestName + Lex.otl_write_lock());
            // The text is written only after the folder exists and the drawing is saved. The same
            // path is then handed to Process.Start.
            File.WriteAllText(nester.ISOFolder + nester.NestName + Lex.WIO_write_lock(), trn);
            Process.Start(nester.ISOFolder + nester.NestName + Lex.WIO_write_lock());

#endregion
        }
    }
    #endregion
}
