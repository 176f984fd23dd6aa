/*
 * Sheets are picked through a filter that accepts only sheet entities. Each one is split into new
 * entities and then erased, and the view is redrawn once after all sheets are done.
 */
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// Replaces each selected sheet with a plain sheet holding only its outer (counter-clockwise) outlines. All
	/// other outlines become ordinary polylines, and the sheet's extra texts become separate text
	/// entities.
	/// </summary>
	public class CommandUnlockSheet : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.UnlockSheet;
			unique_id = "_unlock_sheet";
		}

		public void Execute()
		{
			if (!CoreAPI.IsValidOrWarn(CamAPI.KXNC_KEY))
				return;

			InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
			// The filter keeps non-sheet entities out of the selection, so the cast at 344 applies
			// to sheets.
			sel.Filter += new EntityFilterDelegate(sel_Filter);
			if (sel.Activate() != InputResult.OK)
				return;

			foreach (LinkListNode<Entity> node in sel.SelectedEntites)
			{
				EntitySheet sheet = node.Data as EntitySheet;
				Region2d reg = new Region2d();

				foreach (Poly2d poly in sheet.Geometry)
				{
					if (poly.Direction == Direction.CounterClockwise)
						reg.Add(poly);
					else
						CadAPI.AddPoly(poly, CadColor.CurrentColor);
				}

				// The texts are cleared from the copy because they are added again below as
				// separate entities.
				EntitySheet sht = new EntitySheet(sheet);
				sht.ExtraTexts.Clear();
				sht.Geometry = reg;
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, sht);

				foreach (EntityText text in sheet.ExtraTexts)
				{
					Entity e = text.Copy();
					e.Color = CadColor.Foreground;
					CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
				}
				// The original is erased only after all of its pieces have been added to the
				// drawing.
				CoreAPI.CurrentDrawing.EraseEntity(node);
			}
			// A single redraw covers all processed sheets.
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}


		private bool sel_Filter(Entity ent)
		{
			return ent is EntitySheet;
		}

		#endregion
	}
}
