/*
 * Erases the objects the user selects from the current drawing, echoes how many were affected and
 * soft-redraws the view; a cancelled selection writes only a notice.
 */
namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandErase : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.Erase;
			unique_id = ad.ajm.yjf();
		}

		public void Execute()
		{
			// Its return value is discarded, and CurrentDrawing is read again when the entities
			// are erased.
			CoreAPI.GetDrawingOrExcept();
			InputSelect inputSelect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			if (inputSelect.Activate() == InputResult.Cancel)
			{
				CoreAPI.WriteLine(CoreAPI.NotifyString(LTF.Cancel));
				return;
			}
			CoreAPI.WriteLine(LTF.ObjectsAffected + ad.ajm.jbr() + inputSelect.SelectedEntites.Count.ToString());
			CoreAPI.CurrentDrawing.EraseEntities(inputSelect.SelectedEntites);
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}
	}
}
