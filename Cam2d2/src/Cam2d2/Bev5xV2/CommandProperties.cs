/*
 * Runs the Properties command by starting an EventProperties, which shows the model's extents,
 * file names and version.
 */
using devDept.Eyeshot.Entities;
using System.ComponentModel.Design;
using System.Windows.Forms;

using DALVEREX.DORROTRA;


namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Provides access to the Properties command.
    /// </summary>
    class CommandProperties
    {
        [Command("Properties")]
        public static void Properties()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Properties);

            EventProperties eventProperties = new EventProperties(DALVEREX.DORROTRA.LTF.Properties);

            eventProperties.Run();
        }
    }
}
