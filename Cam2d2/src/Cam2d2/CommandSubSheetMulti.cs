/*
 * Makes a new sheet from each outer outline of the selected parts, offset by minus the tool
 * diameter, with no lead or hole handling.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class CommandSubSheetMulti : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.SubSheet;
			unique_id = ad.ajm.syl();
			CommandCustom.Add(unique_id, true);
		}

		public void Execute()
		{
			if (!CoreAPI.clu(ad.ajm.ksa()))
			{
				return;
			}
			CamAPI.GetMatMacOrDefault(out var mat, out var mac);
			InputSelect inputSelect = new InputSelect(LTF.SelectParts, ad.ajm.dkb(), InputSelectStyle.Reselect);
			if (inputSelect.Activate() != InputResult.OK)
			{
				return;
			}
			foreach (LinkListNode<Entity> selectedEntite in inputSelect.SelectedEntites)
			{
				if (!(selectedEntite.Data is EntityPart))
				{
					continue;
				}
				EntityPart entityPart = selectedEntite.Data as EntityPart;
				if (entityPart.Part.Part.VoidPart)
				{
					continue;
				}
				// Uses the part's Original geometry and its matrix only; ghost copies are not
				// considered.
				Region2d region2d = new Region2d(entityPart.Part.Part.Original);
				region2d.Transform(entityPart.Matrix);
				foreach (Poly2d item in region2d)
				{
					if (item.Direction == Direction.Positive)
					{
						Poly2d poly = new Poly2d(item)
						{
							Direction = Direction.Undefined
						};
						Region2d geom = poly.OffsetUnion(0.0 - mac.ToolDiameter, OffsetGapType.Square, 0.0);
						// A part with two outer outlines yields two separate sheets.
						EntitySheet entity = new EntitySheet(ad.ajm.fku(), geom, 0.0);
						CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entity);
					}
				}
			}
		}
	}
}
