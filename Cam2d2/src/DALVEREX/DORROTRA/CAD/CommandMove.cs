/*
 * Moves the selected entities by the offset between a base point and a second point, with a live
 * preview from InputMovePoint. Each selected entity is replaced in model space by a translated
 * copy. While Shift is held, an untranslated copy is also added first, so the original geometry
 * stays in place as well. The combined extents of the selection supply the default base point.
 */
using Turtle;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class CommandMove : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.Move;
			unique_id = "Prod105_Ver253218319_31M397230_33M10579823";
		}

		public void Execute()
		{
			InputSelect inselect = new InputSelect(LTF.SelectObjects,null,InputSelectStyle.UseExisting);
			inselect.DeselectObjectAfter = false;
			// Any result other than Cancel continues, but the loop below runs only when the second
			// point returns OK.
			if (inselect.Activate() != InputResult.Cancel)
			{
				if (inselect.SelectedEntites.Count == 0)
				{
					return;
				}
				
				Extents2d allext = new Extents2d();
				foreach (LinkListNode<Entity> ent in inselect.SelectedEntites)
				{
					allext.Append(ent.Data.Extents);
				}

				// The default base point is the center of the combined extents. For example,
				// extents (2,2)-(6,4) give (4,3).
				Point2d basept = allext.Center;

				Point2d basepoint;
				InputResult bpres = CoreAPI.GetPoint(out basepoint, basept, LTF.SpecifyBasePoint);
				if (bpres == InputResult.OK || bpres == InputResult.Default)
				{
					CoreAPI.CurrentDrawing.Variables.LastPoint = basepoint;

					InputMovePoint inmovept = new InputMovePoint(basepoint,inselect.SelectedEntites);
					CoreAPI.Echo(LTF.SpecifyPoint + " <" + LTF.Offset + ">: ");
					if (inmovept.Activate() == InputResult.OK)
					{
						CoreAPI.EchoLine(Format.PointToString(CoreAPI.CurrentDrawing, inmovept.SelectedPoint, false));
						foreach (LinkListNode<Entity> ent in inselect.SelectedEntites)
						{
                            // Shift is checked once per entity, inside the loop, so its state at
                            // each iteration decides whether that entity also leaves a copy
                            // behind.
                            if (CoreAPI.IsShiftDown())
                            {
                                Entity copy_to_add = ent.Data.Copy();
                                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, copy_to_add);
                            }
							
							Entity en = ent.Data.Copy();
							// The translation is the second point minus the base point. For
							// example, base (4,3) and target (10,5) give a shift of (6,2).
							en.Transform(Matrix2d.CreateTranslation(inmovept.SelectedPoint.x - basepoint.x, inmovept.SelectedPoint.y - basepoint.y));
							// The moved copy takes the place of the original node in model space,
							// so the moved entity goes through the same list node.
							ent.Data.Drawing.ModelSpace.Data.ReplaceEntity(ent, en);
							CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
						}
					}	
				}
				CoreAPI.UnselectAll();
			}
		}

		#endregion


		/// <summary>
		/// The kinds of a move to the safe height that the post-processor writes: straight to the
		/// next XY (as a plain rapid, 0) or to a given stop position.
		/// </summary>
		public const int GOTOXY = 0;
		public const int MOVETO = 1;
	}
}
