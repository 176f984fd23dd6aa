using System;
using DALVEREX.DORROTRA;

namespace Cam2d2.Tube
{
	/// <summary>
	/// Edits a tube: its length. The values last used are kept in the user's settings
	/// (GetDefValue/SetDefValue). TubeMode 0 means the editing is done.
	/// </summary>
	public class TubeForm : ValueForm
	{
		const string Settings = "TubeForm";
		readonly EntityTube tube;
		readonly UniEdit length;

		public int TubeMode { get; private set; }

		public TubeForm(EntityTube t) : base(LTF.Length)
		{
			tube = t;
			length = AddDist(LTF.Length, t.Length);
			// Shown non-modally (InputTubeForm), where a button's dialog result alone does not
			// close the form.
			((System.Windows.Forms.Button)AcceptButton).Click += delegate { Close(); };
			((System.Windows.Forms.Button)CancelButton).Click += delegate { Close(); };
			FormClosed += delegate
			{
				if (DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					tube.Length = Math.Max(10.0, length.Value);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
				TubeMode = 0;
			};
		}

		public static double GetDefValue(string key, double def)
		{
			using (UserConfig uc = new UserConfig(Settings, false, false))
				return uc.Real(key, def);
		}

		public static void SetDefValue(string key, double value)
		{
			using (UserConfig uc = new UserConfig(Settings, false, false))
				uc[key] = value;
		}
	}
}
