/*
 * A user command that shows the layer dialog modally. It is named by LTF.Layer, identified by
 * nze.m, and leaves the shortcut passed in unchanged.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    internal class CommandLayer : IUserCommand
    {
        public void GetCommandInfo(out String name, out String unique_id, ref ShortCutEx shortcut)
        {

            name = LTF.Layer;
            unique_id = nze.m;
        }

        public void Execute()
        {
            // Without an open drawing the layer dialog is not shown.
            if (CoreAPI.CurrentDrawing == null)
                return;

            using (LayerForm frm = new LayerForm())
                frm.ShowDialog();
        }
    }
}
