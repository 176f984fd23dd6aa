/*
 * Registers a user command that, after a license check, opens a Nest1DForm in a non-modal dialog
 * and hooks the form's Redraw to the world redraw event.
 */
using DALVEREX.DORROTRA;

namespace DALVEREX.Nest
{
    public class Command1DNest : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = Resources.Get(1073034033, 1926799, 3066483882, 2275534825, 4018115169, 3682933900, 2329324408, 4286450236, 892818939, 4228026056, 3948273598, 264103894, 1987035437, 3796871520, 1787751249, 2121113802);
            unique_id = Resources.Get(843090805, 3751364673, 158475987, 3428865476, 1419105448, 521075606, 1631435565, 1172113081, 4054354173, 3221316068, 2338802, 3192789534, 2018392877, 2178446218, 303923951, 3927342685);
            // Only when running in the IDE is the command's id also added to CommandCustom.
            if (CoreAPI.InIDE)
            {
                CommandCustom.Add(unique_id);
            }
        }

        public void Execute()
        {
            if (!CoreAPI.CheckLicense(Resources.Get(280626047, 1073825237, 1971349238, 4055338590, 1679009697)))
                return;
            Nest1DForm nest = new Nest1DForm();
            // Subscribed before the dialog is activated.
            SystemEvents.OnRedrawWorld += nest.Redraw;

            InputNonModalDialog dlg = new InputNonModalDialog(nest);
            dlg.Activate();
        }
    }
}
