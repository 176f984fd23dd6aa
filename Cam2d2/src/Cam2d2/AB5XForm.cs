/*
 * Asks for a tool tilt and direction and turns them into a direction vector. Its reverse, placed
 * at the origin, goes to the current machine's head calculation, and the first result's two angles
 * are shown in degrees; an empty result shows nothing. tilt and direction are static, so each
 * dialog opens with the last accepted values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The head angles of the current machine's 5-axis head for a tool tilt and direction that
	/// are asked for.
	/// </summary>
	internal static class AB5XForm
	{
		static double tilt, direction;

		public static void Apply()
		{
			Material2 mat;
			Machine2 mac;
			if (!CamAPI.GetMatMac(out mat, out mac) || !mac.Has5XKinematics)
				return;
			using (ValueForm f = new ValueForm(LTF.Machine))
			{
				UniEdit t = f.AddAngle(LTF.Tilt, tilt);
				UniEdit d = f.AddAngle(LTF.Direction, direction);
				if (f.ShowDialog() != DialogResult.OK)
					return;
				tilt = t.Value;
				direction = d.Value;
			}
			// The angles are used as radians: tilt 0 gives (0, 0, 1), and tilt π/2 with direction
			// 0 gives (1, 0, 0).
			Vector3d dir = new Vector3d(Math.Sin(tilt) * Math.Cos(direction), Math.Sin(tilt) * Math.Sin(direction), Math.Cos(tilt));
			List<PrepCut3d.Point3DVec> pts = new List<PrepCut3d.Point3DVec> { new PrepCut3d.Point3DVec(new Point3d(0, 0, 0), -dir, Quality.None) };
			List<AB5XVEC> res = Bev5xV2.HeadAdjustForm.Calculate(pts, mac.GetHeadDefinition(), false, mac.HeadPos);
			if (res.Count > 0)
				MessageBox.Show(Format.RealToString(res[0].Major * Calc.RadToDeg, 3, true) + " / " + Format.RealToString(res[0].Minor * Calc.RadToDeg, 3, true), LTF.Machine);
		}
	}
}
