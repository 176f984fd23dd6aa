/*
 * Registers the bridge command by returning its display name and identifier and binding that
 * identifier to Execute in the custom command table.
 */
using System;
using System.IO.Compression;

namespace Cam2d2
{
    public partial class CommandBridges2 : DALVEREX.DORROTRA.IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey)
        {
            name = DALVEREX.DORROTRA.LTF.Bridges;
            unique_id = ad.ajm.rwf();

            DALVEREX.DORROTRA.CommandCustom.Add(unique_id, new Action(Execute));
        }
    }
}
