/*
 * Estimates cost for user-picked parts or sheets: once a material and machine are obtained, a cut
 * order is built from the selection and post-processed. The resulting simulation nodes, the picked
 * entities and the cut order then feed a modal cost dialog.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class CommandCostEstimate : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Cost;
            // The id joins namespace and class name with a space, giving "Cam2d2
            // CommandCostEstimate".
            unique_id = this.GetType().Namespace + " " + this.GetType().Name;
        }

        public void Execute()
        {
            if (!CamAPI.GetMatMac(out Material2 mat, out Machine2 mac))
                return;

            InputSelect input = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
            var prts = new List<Entity>();
            // Only parts and sheets pass the filter, and each accepted entity is also added to
            // prts, which later goes to the cost dialog.
            input.Filter += delegate (Entity ent)
            {
                if (ent is EntityPart || ent is EntitySheet)
                {
                    prts.Add(ent);
                    return true;
                }
                return false;
            }
            ;

            if (input.Activate() != InputResult.OK)
                return;

            var result = CommandCutorder.CreateCutorder(input.SelectedEntites);
            if (result == null)
                return;
            var cutorder = result.Data as EntityCutOrder;
            cutorder.Uncache();

            using (var pf = new ProcessForm2(mac, mat, cutorder, null, null, true))
            {
                if (pf.RunPostProcessor(out var pp, 0, SecurityVerifier.Status.Onl) == false)
                    return;

                using (var frm = new CostEstimateForm(pp.SimNodes, prts, cutorder))
                {
                    frm.ShowDialog();
                    // The cut order entity is erased once the dialog closes, and the view is
                    // redrawn.
                    CoreAPI.CurrentDrawing.EraseEntity(result);
                    CoreAPI.Redraw();
                }
            }
        }
    }
}
