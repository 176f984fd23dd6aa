using DALVEREX.DORROTRA;

namespace Cam2d2.Tube
{
	/// <summary>
	/// Edits the values of a hole in a tube: name, quality, position, angle, tilts, projection,
	/// lead-in and chamfer. The values go into the feature on OK.
	/// </summary>
	public class HoleForm : ValueForm
	{
		public HoleForm(TubeFeatureHole f, EntityTube tube) : base(LTF.Hole)
		{
			System.Windows.Forms.TextBox name = AddText(LTF.Name, f.Username);
			QualityCombo quality = AddQuality(LTF.Quality, f.Quality);
			UniEdit pos = AddDist(LTF.Distance, f.Pos);
			UniEdit angle = AddAngle(LTF.Angle, f.Angle);
			UniEdit longitude = AddAngle(LTF.Tilt, f.LongitudeTilt);
			UniEdit latitude = AddAngle(LTF.Tilt, f.LatitudeTilt);
			System.Windows.Forms.CheckBox projected = AddCheck(LTF.Projection, f.Projected);
			UniEdit lead = AddDist(LTF.Lead, f.LeadinLength);
			UniEdit depth = AddDist(LTF.Chamfer, f.ChamferDepth);
			UniEdit chamferangle = AddAngle(LTF.Chamfer, f.ChamferAngle);
			FormClosed += delegate
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				f.Username = name.Text;
				f.Quality = quality.SelectedQuality;
				f.Pos = pos.Value;
				f.Angle = angle.Value;
				f.LongitudeTilt = longitude.Value;
				f.LatitudeTilt = latitude.Value;
				f.Projected = projected.Checked;
				f.LeadinLength = lead.Value;
				f.ChamferDepth = depth.Value;
				f.ChamferAngle = chamferangle.Value;
			};
		}
	}
}
