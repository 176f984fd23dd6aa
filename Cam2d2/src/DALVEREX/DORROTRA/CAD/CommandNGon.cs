/*
 * Draws a regular polygon as a polyline. It asks for an edge count between 3 and 10000, defaulting
 * to the count saved in CadAPI.Variables from the last successful run, and then for a center
 * point. InputNGon supplies the point that sets the size and whether the polygon is inscribed. The
 * edge count is saved again only after the polygon is added.
 */
using Turtle;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class CommandNGon : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.NGon;
			unique_id = "Prod105_Ver253218319_32M41785902_60M3469972";
		}

		public void Execute()
		{
			Drawing drw = CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();

			int edges = CadAPI.Variables.NGonEdges;
			// Any result other than OK, including an accepted default, ends the command here
			// without drawing anything.
			if (CoreAPI.GetInt(ref edges, LTF.SpecifyEdges, 3, 10000) != InputResult.OK)
				return;

			Point2d cc;
			if (CoreAPI.GetPoint(out cc, null, LTF.SpecifyCenter, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
				return;
			InputNGon ingon = new InputNGon(drw, edges, cc);
			if (ingon.Activate() == InputResult.OK)
			{
				// The echoed value is the distance from the center to the picked point, which is
				// the size passed to MakeNGon.
				CoreAPI.EchoLine(Format.DistToString(drw, cc.Distance(ingon.SelectedPoint), false, false));
				CadAPI.AddPoly(ingon.MakeNGon(cc, edges, ingon.SelectedPoint, ingon.inscribed), CadColor.CurrentColor);
				CadAPI.Variables.NGonEdges = edges;
			}
			// This info text is set whether or not the polygon was drawn, but not when the edge
			// count or the center prompt returned early.
			CoreAPI.TemporaryInfoText = LTF.SpecifyCenter;
		}

		#endregion

	}
}
