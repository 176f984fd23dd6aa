/*
 * Removes every drawing entity whose extents have a NaN or infinite bound, then reports whether
 * any were found and soft-redraws.
 */
using ad;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2
{
	public class CommandFixNan:IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ajm.sbx();
			unique_id = ajm.sby();
			CommandCustom.Add(unique_id);
		}

		public void Execute()
		{
			bool found = false;

			List<LinkListNode<Entity>> todel = new List<LinkListNode<Entity>>();
			// Matches are only collected during the traversal and erased afterwards in one batch,
			// so the list being walked is not changed mid-walk.
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ient)
			{
				Extents2d ext = ient.Data.Extents;
				if (double.IsNaN(ext.Left) || double.IsInfinity(ext.Left)
					|| double.IsNaN(ext.Right) || double.IsInfinity(ext.Right)
					|| double.IsNaN(ext.Bottom) || double.IsInfinity(ext.Bottom)
					|| double.IsNaN(ext.Top) || double.IsInfinity(ext.Top))
				{
					found = true;
					todel.Add(ient);
				}
			});

			if (todel.Count > 0)
				CoreAPI.CurrentDrawing.EraseEntities(todel);

			// found is set exactly when todel is non-empty, so the message agrees with the erase.
			if (found) MessageBox.Show(ajm.sbz());
			else MessageBox.Show(ajm.mwr());

			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}
	}
}
