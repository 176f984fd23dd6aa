using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Edits a ruled bevel of a part: its name and accuracy. On OK its preview in the view is
	/// built again from the edited bevel.
	/// </summary>
	internal class RuledBevelEditForm : ValueForm
	{
		public RuledBevelEditForm(RuledBevel rb, PartDef part, devDept.Eyeshot.Control.Design view, List<List<devDept.Eyeshot.Entities.Entity>> ents, int idx)
			: base(rb.name)
		{
			System.Windows.Forms.TextBox name = AddText(LTF.Name, rb.name);
			UniEdit acc = AddDist(LTF.Accuracy, rb.Accuracy);
			FormClosed += delegate
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				rb.name = name.Text;
				rb.Accuracy = Math.Max(0.0001, acc.Value);
				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat, out mac);
				foreach (devDept.Eyeshot.Entities.Entity ent in ents[idx])
					view.Entities.Remove(ent);
				ents[idx] = rb.CalcAdvBevel(mat.Thickness, rb.Accuracy);
				view.Entities.AddRange(ents[idx]);
				part.Uncache();
				view.Invalidate();
			};
		}
	}
}
