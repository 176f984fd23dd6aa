/*
 * Opens the template management dialog modally and disposes it when it closes.
 */
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{ 
  public class CommandTemplates : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Templates;
      unique_id = ad.ajm.xhr();
    }
    public void Execute()
    {
      using (TemplateForm dlg = new TemplateForm())
      {
        dlg.ShowDialog();
      }
    }
  }
}
