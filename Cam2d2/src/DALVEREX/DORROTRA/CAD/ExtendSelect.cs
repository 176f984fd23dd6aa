/*
 * Prompt CommandExtend uses to pick one object to extend, with an extra option that switches the
 * command to choosing cutting edges instead.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using ad;
namespace DALVEREX.DORROTRA.CAD
{
	internal class ExtendSelect : InputEntity
	{
		private Drawing drw;

		public bool undo;

		public bool fence;

		public bool specifycuttingedges;

		public List<LinkListNode<Entity>> selecedfence = new List<LinkListNode<Entity>>();

		public Poly2d polyfence = new Poly2d();

		public ExtendSelect(Drawing drw)
		{
			this.drw = drw;
		}

		public override void GetCmdOptions(List<CmdOption> res)
		{
			res.Add(new CmdOption(ajm.zli(), LTF.SpecifyCuttingEdges, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandTrimCuttingEdges)));
			res.Add(null);
			base.GetCmdOptions(res);
		}

		public override void OnCmdOption(CmdOption opt)
		{
			if (opt.ID == ajm.zli())
			{
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.SpecifyCuttingEdges));
				this.specifycuttingedges = true;
				// Ending the prompt as OK with the flag set tells Execute to read a new
				// cutting-edge selection rather than a pick.
				base.InputResult = DALVEREX.DORROTRA.InputResult.OK;
				return;
			}
			base.OnCmdOption(opt);
		}

		public override void OnActivate(bool active)
		{
			if (active)
			{
				// Cleared on every activation so that a later pick is not mistaken for the option.
				this.specifycuttingedges = false;
				CoreAPI.Echo(base.MakePrompt(LTF.SelectObject, null));
			}
			base.OnActivate(active);
		}
	}
}
