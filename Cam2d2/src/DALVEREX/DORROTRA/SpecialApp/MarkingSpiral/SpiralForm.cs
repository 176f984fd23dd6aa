using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.SpecialApp.MarkingSpiral
{
	/// <summary>
	/// Marks a spiral: asks for its outer radius and the distance between its turns, then for its
	/// centre, and adds the spiral (from the outer radius inward, in half-turn arcs) to the drawing.
	/// </summary>
	internal static class SpiralForm
	{
		static double radius = 50, pitch = 5;

		public static void SpiralMarking()
		{
			using (Cam2d2.ValueForm f = new Cam2d2.ValueForm(LTF.Marking))
			{
				UniEdit r = f.AddDist(LTF.Radius, radius);
				UniEdit p = f.AddDist(LTF.Distance, pitch);
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				radius = r.Value;
				pitch = p.Value;
			}
			if (radius <= 0 || pitch <= 0)
				return;
			Point2d c;
			if (CoreAPI.GetPoint(out c, null, LTF.Center) != InputResult.OK)
				return;
			DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(Spiral(c, radius, pitch), CoreAPI.CurrentDrawing.Variables.CurrentColor);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// Half circles, all counterclockwise, crossing the X axis through the centre on
		/// alternate sides, each crossing half a pitch closer to the centre, until the radius
		/// runs out.
		/// </summary>
		internal static Poly2d Spiral(Point2d c, double radius, double pitch)
		{
			Poly2d p = new Poly2d();
			for (int k = 0; ; k++)
			{
				double r = radius - k * pitch * 0.5;
				if (r <= 0)
					break;
				p.Add(new Point2d(c.x + (k % 2 == 0 ? r : -r), c.y), 1.0);
			}
			return p;
		}
	}
}
