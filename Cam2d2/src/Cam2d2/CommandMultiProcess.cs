/*
 * Runs the post-processor for each selected cut order and writes the outputs to numbered file
 * names. Each name is built from a prefix, the cut order's position in the selection counted from
 * 1, and a suffix. ProcessCutorder stores the produced NC file on the cut order and, when asked,
 * writes a report beside it. It returns the output path, or the cancel text when the
 * post-processor run does not succeed.
 */
using DALVEREX.DORROTRA;
using System.IO;

namespace Cam2d2
{
    class CommandMultiProcess : IUserCommand
    {
        public void Execute()
        {
            InputSelect ips = new InputSelect(STR.cut2_select, null, InputSelectStyle.UseExisting);
            ips.Filter += (Entity e) => { if (e is EntityCutOrder) return true; return false; };
            if (ips.Activate() != InputResult.OK)
                return;
            int cnt = 1;
            foreach(DALVEREX.Genamo.LinkListNode<Entity> n in ips.SelectedEntites)
            {
                EntityCutOrder eco = n.Data as EntityCutOrder;
                // Reports are not requested here. The first selected cut order gets number 1, the
                // second 2, and so on.
                ProcessCutorder(eco, STR.cut2_process_to + cnt.ToString() + STR.cut2_ncfile, false);
                cnt++;
            }
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Process;
            unique_id = "32093";
            CommandCustom.Add(unique_id, false);
        }
        string ProcessCutorder(EntityCutOrder cutorder, string fname, bool createreport)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMac(out mat,out mac);
            // The post-processor runs with the material and machine current at call time.
            ProcessForm2 pf = new ProcessForm2(mac, mat, cutorder, null, null, true);
            ProcessResult res;
            if (pf.RunPostProcessor(out res, 6, fname))
            {
                if (cutorder != null)
                {
                    cutorder.NCFile = res.GeneratedOutFile;
                    if (createreport)
                    {
                        // The report takes the output file's name with a new extension: the dxf
                        // one by default, or the report extension when the machine asks for a PDF
                        // report.
                        string repfile = Path.ChangeExtension(res.GeneratedOutFile, STR.dxf);
                        if (mac.ReportCreatePDF)
                            repfile = Path.ChangeExtension(res.GeneratedOutFile, STR.cut2_report_file);
                        CommandProcess2.RunReportNew(res.SimNodes, cutorder, repfile, res.GeneratedOutFile, false);
                    }
                }
                return res.GeneratedOutFile;
            }
            // On failure the result is this message text instead of a file path.
            return STR.General_CancelByUser;
        }
    }
}
