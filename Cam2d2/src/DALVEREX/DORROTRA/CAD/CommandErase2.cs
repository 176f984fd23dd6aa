/*
 * Same select, echo, erase and soft-redraw flow as CommandErase under the same display name, but
 * registered with its own unique id; a cancelled selection writes only a notice.
 */
namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandErase2 : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.Erase;
			unique_id = ad.ajm.yjg();
		}

		public void Execute()
		{
			CoreAPI.GetDrawingOrExcept();
			InputSelect inputSelect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			if (inputSelect.Activate() == InputResult.Cancel)
			{
				CoreAPI.WriteLine(CoreAPI.NotifyString(LTF.Cancel));
				return;
			}
			// The count is written before EraseEntities runs and covers the whole selection list.
			CoreAPI.WriteLine(LTF.ObjectsAffected + ad.ajm.jbr() + inputSelect.SelectedEntites.Count.ToString());
			CoreAPI.CurrentDrawing.EraseEntities(inputSelect.SelectedEntites);
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}
	}
}
