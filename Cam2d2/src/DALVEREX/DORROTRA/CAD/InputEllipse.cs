/*
 * Point prompt for an ellipse that offers Center and Arc options. Choosing either one sets its
 * flag and issues the matching prompt, and the shown code only ever sets these flags to true. Any
 * other option goes to the base prompt.
 */
using System;
using System.Collections.Generic;
namespace DALVEREX.DORROTRA.CAD
{
	internal class InputEllipse : InputPoint
	{
		public bool arc;

		public bool center;

		public bool fourPoint;

		internal InputEllipse(Drawing drw)
			: base(null, GetPointFlags.SetLastPoint, null)
		{
		}

		public override void GetCmdOptions(List<CmdOption> res)
		{
			// In four-point mode neither option is listed; otherwise each one is listed only until
			// it has been chosen.
			if (!fourPoint)
			{
				if (!center)
				{
					res.Add(new CmdOption(ad.ajm.mmg(), LTF.Center, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.EllipseCenter)));
				}
				if (!arc)
				{
					res.Add(new CmdOption(ad.ajm.mjp(), LTF.Arc, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.EllipseArc)));
				}
			}
			// The null entry is added while either flag is still false, even in four-point mode.
			if (!center || !arc)
			{
				res.Add(null);
			}
			base.GetCmdOptions(res);
		}

		public override void OnCmdOption(CmdOption opt)
		{
			if (opt.ID == ad.ajm.mmg())
			{
				center = true;
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Center));
				CoreAPI.Echo(MakePrompt(LTF.SpecifyCenter, null));
				return;
			}
			if (opt.ID == ad.ajm.mjp())
			{
				arc = true;
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Arc));
				// If center mode is already on, choosing Arc still asks for the center first;
				// otherwise it asks for an axis endpoint.
				if (center)
				{
					CoreAPI.Echo(MakePrompt(LTF.SpecifyCenter, null));
					return;
				}
				CoreAPI.Echo(MakePrompt(LTF.EllipseSpecifyAxisEndpoint, null));
				return;
			}
			base.OnCmdOption(opt);
		}

		public override void OnActivate(bool active)
		{
			if (active)
			{
				CoreAPI.Echo(MakePrompt(LTF.EllipseSpecifyAxisEndpoint, null));
			}
			base.OnActivate(active);
		}
	}
}
