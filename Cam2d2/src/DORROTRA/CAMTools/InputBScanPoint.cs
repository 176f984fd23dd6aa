/*
 * Point prompt for the boundary scan that adds a colour option and draws the boundaries found so
 * far as temporary graphics.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Collections.Generic;

namespace DORROTRA.CAMTools
{
	internal class InputBScanPoint : InputPoint
	{
		/// <summary>
		/// Set by the caller before each Activate and painted in OnPaintTempGraphics; null or empty
		/// draws nothing extra.
		/// </summary>
		public List<Poly2d> polys;
		public int Color = CadColor.CurrentColor;

		public InputBScanPoint(Drawing drw)
			: base(null, GetPointFlags.None, null)
		{
		}

		public override void GetCmdOptions(List<CmdOption> res)
		{
			res.Add(new CmdOption(ad.ajm.xli(), LTF.SelectColor, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ad.ajm.fgc())));
		}

		public override void OnCmdOption(CmdOption opt)
		{
			if (opt.ID == ad.ajm.xli())
			{
				int cindex = CadColor.CurrentColor;
				// Cancelling the colour dialog keeps the previous colour, which is echoed either
				// way.
				if (ColorForm.SelectColor(LTF.SelectColor, false, true, ref cindex, false))
					Color = cindex;
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Color + ad.ajm.kmc() + CoreUtil.ColorName(Color)));
			}
			else
				base.OnCmdOption(opt);
		}

		protected override void OnPaintTempGraphics(XORDrawer s)
		{
			if (this.polys != null && this.polys.Count > 0)
			{
				s.SetPen(false, 3, 16711680, false);
				foreach (Poly2d poly in this.polys)
					s.DrawWorldPoly(poly);
			}
			base.OnPaintTempGraphics(s);
		}
	}
}
