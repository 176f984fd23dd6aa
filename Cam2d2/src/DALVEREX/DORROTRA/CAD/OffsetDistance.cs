/*
 * Distance input used by the offset commands that also offers Chamfer and Arc gap options. Picking
 * one writes the matching mode into both CommandOffset.gapmode and CommandMultiOffset.gapmode,
 * whichever command is running.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    internal class OffsetDistance : InputDistance
    {
        /// <summary>
        /// Becomes false once a gap option is picked, so the two options are offered only until one
        /// is chosen.
        /// </summary>
        private bool first = true;

        public OffsetDistance(string prompt, double defdist)
          : base(prompt, null, new double?(defdist))
        {
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            if (this.first)
            {
                res.Add(new CmdOption("35896", LTF.Chamfer, null, CommandOptionFlag.Console | CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.CommandOffsetChamfer)));
                res.Add(new CmdOption("35897", LTF.Arc, null, CommandOptionFlag.Console | CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.CommandOffsetArc)));
                res.Add(null);
            }
            base.GetCmdOptions(res);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == "35896")
            {
                this.first = false;
                CommandOffset.gapmode = OffsetGapMode.Chamfer;
                CommandMultiOffset.gapmode = DALVEREX.Genamo.OffsetGapType.Chamfer;
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Chamfer));
                // Re-echoes the prompt with the default distance after the option message.
                CoreAPI.Echo(this.MakePrompt(this.prompt, Format.DistToString(CoreAPI.CurrentDrawing, this.defdist.Value, false, false)));
            }
            else if (opt.ID == "35897")
            {
                this.first = false;
                // Arc maps to Round for single offsets and to Arc for the region offset.
                CommandOffset.gapmode = OffsetGapMode.Round;
                CommandMultiOffset.gapmode = DALVEREX.Genamo.OffsetGapType.Arc;
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Arc));
                CoreAPI.Echo(this.MakePrompt(this.prompt, Format.DistToString(CoreAPI.CurrentDrawing, this.defdist.Value, false, false)));
            }
            else
                base.OnCmdOption(opt);
        }
    }
}
