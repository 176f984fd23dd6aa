using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Asks for the feeds and the longest rapid move to convert, and converts the rapid moves of
	/// the selected parts into feed moves (DORROTRALispEngine.ConvertRapids).
	/// </summary>
	internal static class ConvertRapidsForm
	{
		static double cutfeed = 1000, rapidfeed = 1000, maxdist = 10;
		static bool crossings;

		public static void Apply()
		{
			List<LinkListNode<Entity>> parts = CamAPI.SelectParts();
			if (parts == null || parts.Count == 0)
				return;
			using (ValueForm f = new ValueForm(LTF.Rapid))
			{
				UniEdit cut = f.AddFeed(LTF.Feed, cutfeed);
				UniEdit rapid = f.AddFeed(LTF.Rapid, rapidfeed);
				UniEdit dist = f.AddDist(LTF.Distance, maxdist);
				System.Windows.Forms.CheckBox cross = f.AddCheck(LTF.Intersection, crossings);
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				cutfeed = cut.Value;
				rapidfeed = rapid.Value;
				maxdist = dist.Value;
				crossings = cross.Checked;
			}
			foreach (LinkListNode<Entity> n in parts)
				DORROTRALispEngine.ConvertRapids(n, cutfeed, rapidfeed, maxdist, crossings);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
	}
}
