/*
 * Saves the current drawing as a named template in the templates folder. It lists the existing
 * template names and marks the default template with a prefix. It then asks for a name until the
 * user cancels, gives a valid name, or agrees to overwrite. When a name is accepted it writes the
 * file with FileWriterDIG.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace DALVEREX.DORROTRA
{
	class CommandSaveTemplate : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.SaveAsTemplate;
      unique_id = ad.ajm.xhj();
    }
    public void Execute()
    {
      // Leaves silently when no file writer is registered for this file name.
      if (CoreAPI.FindFileWriterForFile(ad.ajm.xhk()) == null)
      {
        return;
      }

      Drawing savedDrawing = CoreAPI.GetDrawingOrExcept();
      string templateDir = CoreAPI.PathTemplates;

      if (!Directory.Exists(templateDir))
      {
        MessageBox.Show(ad.ajm.xhl() + templateDir +
          ad.ajm.iso());
        return;
      }

      // Existing templates are reduced to bare names and passed to the input form as choices.
      string[] currentTemplates = Directory.GetFiles(templateDir, ad.ajm.ggj());
      string defTemplate = Path.GetFileNameWithoutExtension(CoreAPI.SystemVariables.DefaultTemplate);

      for (int i = 0; i < currentTemplates.Length; i++)
      {
        currentTemplates[i] = Path.GetFileNameWithoutExtension(currentTemplates[i]);
        // Only the entry matching the system's default template gets the prefix from ad.ajm.fsq().
        if (defTemplate == currentTemplates[i])
        {
          currentTemplates[i] = ad.ajm.fsq() + currentTemplates[i];
        }
      }

      string defaultname = ad.ajm.dkb();
      // Each pass either prompts again after an invalid name or a refused overwrite, or writes and
      // returns; cancelling the form ends the loop without saving.
      while (InputStringForm.Show(LTF.Name, LTF.SaveAsTemplate, ref defaultname, true, false, false, currentTemplates))
      {
        // Trims spaces, line breaks, tabs and asterisks from both ends of the entered name.
        defaultname = defaultname.Trim(new char[] { ' ', '\n', '\r', '\t', '*' });

        // ValidateObjectName takes the name by ref, so the name used for the path is the one it
        // leaves.
        if (!CoreUtil.ValidateObjectName(ref defaultname))
        {
          MessageBox.Show(LTF.InvalidValue);
          continue;
        }

        string filename = CoreUtil.AppendPathSlash(templateDir) + defaultname + ad.ajm.ggr();
        if (File.Exists(filename))
        {
          if (MessageBox.Show(defaultname + ad.ajm.dne() +
                              LTF.alreadyExistsOverwrite, ad.ajm.dkb(), MessageBoxButtons.YesNo)
            == DialogResult.No)
          {
            continue;
          }
        }

        FileWriterDIG pw = new FileWriterDIG();
        CoreAPI.Echo(LTF.Saving + ad.ajm.omz() + filename + ad.ajm.xhm());
        FileStream stream = new FileStream(filename, FileMode.Create);
        pw.WriteStream(stream, savedDrawing, savedDrawing.ModelSpace.Data);
        stream.Close();
        return;
      }
    }
  }
}
