/*
 * Runs the toolpath tool setup command: after an initial check and loading the current material
 * and machine, it lets the user select prep cuts and passes them to ToolpathToolSetupForm.Apply,
 * while GetCommandInfo supplies the command's name and id.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;


namespace Cam2d2
{
    public class CommandToolpathToolSetup : IUserCommand
    {
        public void Execute()
        {
            if (!CoreAPI.clu(ad.ajm.ksa()))
            {
                return;
            }

            Material2 mat;
            Machine2 mac;

            if (!CamAPI.GetMatMac(out mat, out mac))
            {
                return;
            }

            //select prepcuts

            if (mac.ToolQuantity < 2)
            {
                // Machines with fewer than two tools stop here with a message, before any
                // selection is made.
                System.Windows.Forms.MessageBox.Show( LTF.NotPossible + ad.ajm.skq());
                return;
            }

            var pcs_ents = CamAPI.SelectPrepCuts(null);

            if (pcs_ents!=null && pcs_ents.Count>0)
            { 
                ToolpathToolSetupForm.Apply(pcs_ents);
            }
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ToolpathToolSetup;
            unique_id = ad.ajm.skr();
            // The unique id is also registered with CommandCustom.
            DALVEREX.DORROTRA.CommandCustom.Add(unique_id, true);


        }

       

    }
}
