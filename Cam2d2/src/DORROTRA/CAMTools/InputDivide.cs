/*
 * A distance prompt with an extra option that gets the distance by dividing a known length into
 * equal parts. Choosing the option asks for a count, echoes the length divided by that count, and
 * completes the input as OK.
 */
using ad;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
namespace DORROTRA.CAMTools
{
    public class InputDivide : InputDistance
    {
        private double length = 1;

        public InputDivide(string prompt, double? def, double length)
            : base(prompt, null, def)
        {
            this.length = length;
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            res.Add(new CmdOption(ajm.znm(),
                LTF.NumberOfObjects, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                new ShortCutEx(ajm.jdk())));
            base.GetCmdOptions(res);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == ajm.znm())
            {
                int nObjects = 2;
                if (CoreAPI.GetInt(
                        ref nObjects, LTF.NumberOfObjects, 1, null) != InputResult.Cancel)
                {
                    // Example: a length of 100 with 4 objects gives a distance of 25. The count
                    // prompt starts at 2.
                    SelectedDistance = this.length / nObjects;
                    CoreAPI.EchoLine(Format.DistToString(CoreAPI.CurrentDrawing, SelectedDistance, false, false));
                    InputResult = InputResult.OK;
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                }
            }
            else
                base.OnCmdOption(opt);
        }
    }
}
