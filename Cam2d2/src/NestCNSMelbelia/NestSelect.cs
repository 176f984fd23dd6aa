/*
 * Part selection with an extra "nest all" option; choosing it sets selectall and ends the input as
 * OK, which CommandMelbelia.Execute reads to open a wider selection.
 */
using DALVEREX.DORROTRA;
using System.Collections.Generic;


namespace NestCNSMelbelia
{
    internal class NestSelect : InputSelect
    {
        public bool selectall = false;

        public NestSelect() : base(LTF.SelectParts, null, InputSelectStyle.UseExisting)
        {
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            // The option appears in the right-click menu and the console, followed by a null
            // entry, before the base options.
            res.Add(new CmdOption(LTF.CNSNestAll, LTF.CNSNestAll_Desc, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(LTF.CNSNestAllShortcut)));
            res.Add(null);
            base.GetCmdOptions(res);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == LTF.CNSNestAll)
            {
                selectall = true;
                InputResult = InputResult.OK;
                return;
            }

            base.OnCmdOption(opt);
        }
    }
}
