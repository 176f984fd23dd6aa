/*
 * Adds an Offset option to a reselect prompt. Choosing it sets offset, echoes the option and ends
 * the prompt with Cancel, so a Cancel with offset set marks the option rather than an abort.
 */
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    class StretchPartSelect : InputSelect
    {
        public bool offset = false;
        public StretchPartSelect() : base(LTF.SelectObjects, null, InputSelectStyle.Reselect)
        {
        }
        public override void GetCmdOptions(List<CmdOption> res)
        {
            res.Add(new CmdOption(ad.ajm.jco(), LTF.Offset,
                null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                new ShortCutEx(ad.ajm.uxw())));
            res.Add(null);
            base.GetCmdOptions(res);
        }
        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == ad.ajm.jco())
            {
                offset = true;
                CoreAPI.Echo(CoreAPI.NotifyString(LTF.Offset));
            }
            else
            {
                // Other options go to the base class and return early, so they do not end the
                // prompt.
                base.OnCmdOption(opt);
                return;
            }
            InputResult = InputResult.Cancel;
        }
    }
}
