/*
 * Makes repeated offset copies of the selected entities until point input ends with anything other
 * than OK. Only entities whose CanCopy is true can be selected. Each new set of copies is made
 * from the set made just before it, and the base point moves to the last picked point. As a
 * result, every pick places the next copies relative to the previous ones.
 */
using System.Collections.Generic;
using Turtle;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	class CommandMultiCopy : IUserCommand
	{
		public void GetCommandInfo(out string name,out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.MultiCopy;
			unique_id = "32M72140043_100148473_182027078_90035995";
		}

		public void Execute()
		{
			Drawing drw = CoreAPI.GetDrawingOrExcept();
			InputSelect inselect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			// The filter excludes entities whose CanCopy is false from the selection, so every
			// entity later copied allows copying.
			inselect.Filter += delegate(Entity ent) {
				return ent.CanCopy;
			};
			inselect.DeselectObjectAfter = false;
			if (inselect.Activate() == InputResult.OK && inselect.SelectedEntites.Count > 0)
			{
				List<LinkListNode<Entity>> ents = inselect.SelectedEntites;
				Extents2d allext = new Extents2d();
				foreach (LinkListNode<Entity> ent in ents)
				{
					allext.Append(ent.Data.Extents);
				}

				Point2d basept = allext.Center;

				Point2d basepoint;
				InputResult bpres = CoreAPI.GetPoint(out basepoint, basept, LTF.SpecifyBasePoint);
				if (bpres == InputResult.OK || bpres == InputResult.Default)
				{
					drw.Variables.LastPoint = basepoint;
					InputMovePoint inmovept;
					// Each loop pass builds a fresh InputMovePoint so the preview shows the latest
					// copies, measured from the latest base point.
					while ((true))
					{
						inmovept = new InputMovePoint(basepoint, ents);
						CoreAPI.Echo(LTF.SpecifyPoint + " <" + LTF.Offset + ">: ");
						if (inmovept.Activate() != InputResult.OK)
							break;
						CoreAPI.EchoLine(Format.PointToString(CoreAPI.CurrentDrawing, inmovept.SelectedPoint, false));
						List<LinkListNode<Entity>> newents = new List<LinkListNode<Entity>>();
						foreach (LinkListNode<Entity> ent in ents)
						{
							Entity en = ent.Data.Copy();
							en.Transform(Matrix2d.CreateTranslation(inmovept.SelectedPoint.x - basepoint.x, inmovept.SelectedPoint.y - basepoint.y));
							newents.Add(CoreAPI.AddEntity(drw, en));
						}
						// The copies just added become the source for the next pass. For example,
						// with base (0,0) and picks at (5,0) and then (12,0), the first copies
						// shift by 5 and the second by 7 from the first copies, ending up 12 from
						// the originals.
						ents = newents;
						basepoint = inmovept.SelectedPoint;
					}
				}
			}
			CoreAPI.UnselectAll();
		}

	}
}
