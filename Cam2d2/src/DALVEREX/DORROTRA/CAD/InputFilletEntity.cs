/*
 * Entity input for the first fillet pick that adds a polyline option and a change option. Choosing
 * either one ends the input with OK and sets its flag, which Apply checks before it reads the
 * pick. Both flags are cleared whenever the input becomes active, so a mode never carries over
 * from an earlier round.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.CAD
{
    internal class InputFilletEntity : InputEntity
    {
        public bool PolyMode;
        public bool ChangeMode;
        public override void GetCmdOptions(List<CmdOption> res)
        {
            res.Add(new CmdOption(CoreAPI.SNA.OPolyline, LTF.Polyline, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandFilletPoly)));
            res.Add(new CmdOption(CoreAPI.SNA.OTrim, LTF.Change, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandFilletChange)));
            res.Add(null);
            base.GetCmdOptions(res);
        }
        public override void OnActivate(bool active)
        {
            if (active)
            {
                PolyMode = false;
                ChangeMode = false;
            }
            base.OnActivate(active);
        }
        /// <summary>
        /// Setting one flag clears the other, so at most one mode is on at a time.
        /// </summary>
        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == CoreAPI.SNA.OPolyline)
            {
                CoreAPI.Echo(CoreAPI.NotifyString(LTF.Polyline));
                PolyMode = true;
                ChangeMode = false;
                InputResult = InputResult.OK;
            }
            else if (opt.ID == CoreAPI.SNA.OTrim)
            {
                CoreAPI.Echo(CoreAPI.NotifyString(LTF.Change));
                PolyMode = false;
                ChangeMode = true;
                InputResult = InputResult.OK;
            }
            else base.OnCmdOption(opt);
        }
    }
}
