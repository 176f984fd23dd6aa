/*
 * Finds the polylines in the drawing that are tagged as sheet boundaries and postprocesses each
 * one in turn. Per-sheet settings are read from each polyline's xdata into parallel lists, so
 * index i refers to the same sheet in every list. For each sheet, BeldevanCut.Process writes a
 * file into a job folder. RunPost then passes that file and the settings to a lisp postprocessor,
 * which produces the output path. Messages build up in the caller's log string; Execute shows it,
 * and BeldevanNest appends it to its command text.
 */
using System;
using System.Collections.Generic;
using ad;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Cam2d2;
using System.IO;

namespace Beldevan
{
    public class BeldevanProcess:IUserCommand
    {
        public void GetCommandInfo(out String name, out String unique_id, ref ShortCutEx shortkey)
        {

            name = Lex.sxp6_save();
            unique_id =Lex.sxp7_save();

        }
        public void Execute()
        {
            // This uses the same unit lock check as the nest command.
            if (!CoreAPI.LockUnitType(Lex.WdA_write_lock()))return;
            String log=Lex.jCW_write_lock();
            Post(ref log);
            MessageBox.Show(log);

        }
        public static void Post(ref String log)
        {
            //Get polylines
            List<EntityPoly> sheets = new List<EntityPoly>();
            List<double> tooldiam = new List<double>();
            List<double> thickness = new List<double>();
            List<string> sheetnames = new List<string>();
            List<bool> lowes = new List<bool>();
            List<double> anti = new List<double>();
            // A polyline counts as a sheet only when its xdata under this key differs from the
            // default returned when the key is missing.
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
            {
                if (e.Data is EntityPoly)
                {
                    EntityPoly ply = e.Data as EntityPoly;
                    if (ply != null && ply.GetXDATA(Lex.WHl_write_lock(), Lex.jCW_write_lock()) != Lex.jCW_write_lock())
                    { //is a sheet boundary
                        sheets.Add(ply);
                        tooldiam.Add(Format.ParseReal(ply.GetXDATA(Lex.WHl_write_lock(), Lex.jPH_write_lock())));
                        thickness.Add(Format.ParseReal(ply.GetXDATA(Lex.CGO_write_lock(), Lex.jPH_write_lock())));
                        sheetnames.Add(ply.GetXDATA(Lex.WHm_write_lock(), Lex.jCW_write_lock()));
                        // The flag is true only for the exact string that RunPost writes back for
                        // true.
                        lowes.Add(ply.GetXDATA(Lex.WHn_write_lock(), Lex.jPH_write_lock())==Lex.WHo_write_lock());
                        anti.Add(Format.ParseReal(ply.GetXDATA(Lex.WHp_write_lock(), Lex.r1S_write_lock())));
                    }
                }
            });

            String rootfolder =Lex.jCW_write_lock();
            // The root folder comes from user configuration, with a default when no value is
            // stored.
            using (UserConfig cfg = new UserConfig(Lex.WHq_write_lock(), false, false))
            {
                rootfolder = cfg.String(Lex.WHr_write_lock(),Lex.jCW_write_lock());
            }

            int idx=0;
            CoreAPI.TemporaryInfoText = Lex.WHs_write_lock();
            for (int i=0; i<sheets.Count; i++)
            {
                EntityPoly shee = sheets[i];
                // idx counts sheets from 1 and is the job number used when a sheet carries none.
                // For example, the third sheet without one gets "3".
                idx++;
                String cusFolder = shee.GetXDATA(Lex.WHt_write_lock(),Lex.jCW_write_lock());
                String jobnum = shee.GetXDATA(Lex.WHu_write_lock(), idx.ToString());
                String trottFolder = rootfolder + cusFolder + Lex.WHv_write_lock();
                String folder = trottFolder + Lex.WHw_write_lock() + jobnum + Lex.WHx_write_lock();
                String outpath = trottFolder + Lex.WHw_write_lock() + jobnum + Lex.WHy_write_lock();
                // If the customer folder can't be created, the failure is logged and the loop
                // stops, so later sheets are not processed.
                if (!CoreAPI.CreateDirectory(trottFolder, 3000))
                {
                    log += outpath + Lex.WHz_write_lock() + trottFolder + Lex.WH0_write_lock();
                    break;
                }
                BeldevanCut rly = new BeldevanCut();
                // A failure on one sheet is shown in a message box and logged with its zero-based
                // index i, and the loop then moves on to the next sheet.
                try
                {
                    rly.Process(shee, folder, sheetnames[i], thickness[i], lowes[i]);
                    //run postprocessor on file
                    RunPost(folder, outpath, CoreAPI.PathRoot + Lex.WH1_write_lock(), thickness[i], sheetnames[i], anti[i], lowes[i]);
                }
                catch (Exception e)
                {
                    CoreAPI.TemporaryInfoText = Lex.jCW_write_lock();
                    log += Lex.WH2_write_lock() + i.ToString() + Lex.WH0_write_lock();
                    MessageBox.Show(e.Message);
                }
                // The output path is logged for every sheet the loop reaches, including one that
                // threw.
                log += outpath + Lex.WH4_write_lock();
            }
            CoreAPI.TemporaryInfoText = Lex.jCW_write_lock();
        }
        /// <summary>
        /// The lisp file is loaded and its four variables are set before the named function is
        /// called with the input and output paths, so the script can read the sheet settings.
        /// </summary>
        static void RunPost(String infile, String outfile, String pp, double thickness, String sheetname, double anti, bool lowe)
        {
            CoreLisp lisp = new CoreLisp();
            lisp.Load(pp);
            lisp[Lex.WH5_write_lock()] = thickness;
            lisp[Lex.WH6_write_lock()] = sheetname;
            lisp[Lex.WH7_write_lock()] = anti;
            // The bool is turned back into the same string that marked it true in the xdata.
            lisp[Lex.WH8_write_lock()] = lowe?Lex.WHo_write_lock():Lex.jPH_write_lock();
            lisp.Call(Lex.WH9_write_lock(), infile, outfile);
        }
    }
}
