/*
 * Exports chosen entities as a block file. It checks the license feature, asks for a non-empty
 * selection and a base point, then asks for a target file, and any refusal or cancel ends the
 * command without writing.
 */
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	class CommandWriteBlock : IUserCommand
	{
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.WriteBlock;
      unique_id = ad.ajm.xhs();
    }
    public void Execute()
    {
      if (!CoreAPI.WarnMissingLicenseFeature(ad.ajm.krz())) return;

      Drawing drw = CoreAPI.GetDrawingOrExcept();
      InputSelect select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
      Point2d basePoint;
      // A non-OK selection, an empty selection or a cancelled point prompt each skips the save
      // dialog; the base point defaults to the origin.
      if (select.Activate() == InputResult.OK &&
          (select.SelectedEntites.Count > 0) &&
          CoreAPI.GetPoint(out basePoint, Point2d.Origo, LTF.SpecifyBasePoint, null, null) != InputResult.Cancel)
      {
        SaveFileDialog dlg = new SaveFileDialog();
        dlg.Filter = ad.ajm.xht();
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          CoreAPI.WriteBlock(dlg.FileName, select.SelectedEntites, true, basePoint);
        }
      }
    }
  }
}
