/*
 * Runs the stone-matching command: it checks the licence, then requires a material and machine, a
 * selection of parts and a selection of sheets, and passes the parts and sheets to
 * StoneForm.Apply. If any step fails or selects nothing, the command returns without doing
 * anything. GetCommandInfo supplies the command's name and id and registers that id as a custom
 * command.
 */
using System.Collections.Generic;
using Cam2d2;
using DALVEREX.Genamo;
//碎石系统
namespace DALVEREX.DORROTRA
{
    public class CommandStone : IUserCommand
    {
        public void Execute()
        {

            if (!CoreAPI.CheckLicense(MainWindow.ui.StoneLicenseKey()))
                return;
            if (!CamAPI.GetMatMac(out Material2 mat, out Machine2 mach))
                return;
            var list = CamAPI.SelectParts();
            if (list == null || list.Count <= 0)
                return;
            List<EntityPart> pts = new List<EntityPart>();
            foreach (var e in list)
                pts.Add(e.Data as EntityPart);
            // Sheets are asked for only after at least one part has been selected.
            var shs = CamAPI.SelectSheets();
            if (shs == null || shs.Count <= 0)
                return;
            List<EntitySheet> shts = new List<EntitySheet>();
            foreach (var e in shs)
                shts.Add(e.Data as EntitySheet);
            StoneForm.Apply(pts, shts);
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.VeinsMatching;
            unique_id = MainWindow.ui.StoneCommandId();
            CommandCustom.Add(unique_id, true);
        }
    }
}
