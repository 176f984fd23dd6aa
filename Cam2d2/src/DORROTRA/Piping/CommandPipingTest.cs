/*
 * Hands the host the command's display name and unique id through GetCommandInfo and leaves the
 * shortcut unchanged. MakeUpVector crosses the Z axis with the unit direction from one knot to the
 * next.
 */
using System;
using System.Windows.Forms;
using DALVEREX;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace DORROTRA.Piping
{
    public class CommandPipingTest : IUserCommand
    {
        public void GetCommandInfo(out string name,
                                   out string unique_id,
                                   ref ShortCutEx shortkey)
        {
            name = "Piping Test";
            unique_id = "DORROTRA.Piping.CommandPipingTest";
        }

        public void Execute()
        {
        }

        private Vector3d MakeUpVector(Knot k2, Knot k3)
        {
            Vector3d dir = k3 - k2;
            dir.Normalize();
            return Vector3d.ZAxis.Cross(dir);
        }
    }
}
