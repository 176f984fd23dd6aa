/*
 * A point input that adds a ThreePoints option to the right-click menu and the console. Choosing
 * that option ends the input with OK, and every other option is passed to the base InputPoint.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA.CAD {
    class InputCircleCenter : InputPoint {
        public InputCircleCenter()
            : base(null, GetPointFlags.SetLastPoint, null) {
        }
        public override void OnActivate(bool active) {
            base.OnActivate(active);
        }
        public override void GetCmdOptions(List<CmdOption> res) {
            res.Add(new CmdOption(LTF.ThreePoints, LTF.ThreePoints, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, null));
            base.GetCmdOptions(res);
        }
        public override void OnCmdOption(CmdOption opt) {
            if (opt.ID == LTF.ThreePoints) {
                // The option alone ends the input loop; no point is picked for it.
                InputResult = InputResult.OK;
            }
            else {
                base.OnCmdOption(opt);
            }
        }
    }
}
