/*
 * Defines four commands that each report a display name and unique id through GetCommandInfo and
 * do their work in Execute: open the preferences dialog, set the line weight of the selection or
 * of the drawing, open the shared folder with the shell, and show a status dialog for the current
 * drawing.
 */
using System;
using System.Diagnostics;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
  class CommandPreferences : IUserCommand
  {
    #region IUserCommand Members

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Preferences;
      unique_id = "preferences1";
    }

    public void Execute()
    {
      using (PreferencesForm pf = new PreferencesForm())
        pf.ShowDialog();
        
    }

    #endregion
  }

  class CommandLineWeight : IUserCommand
  {
    #region IUserCommand Members

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
    {
      name = LTF.Lineweight;
      unique_id = "LW";
    }

    public void Execute()
    {
      Drawing drawing = CoreAPI.GetDrawingOrExcept();
      Selection selection = new Selection(drawing);
      LineWeightID lwt = drawing.Variables.CurrentLineWeight;
      // A set collapses duplicates, so Count is the number of distinct weights in the selection.
      Set<LineWeightID> original = new Set<LineWeightID>();
      foreach (Entity ent in selection)
      {
          original.Add(ent.LineWeightID);
      }
      // The dialog opens with the drawing's current weight when nothing is selected, the common
      // weight when all selected entities share one, and Undefined when they differ.
      if (original.Count == 0)
      {
          lwt = drawing.Variables.CurrentLineWeight;
      }
      else if (original.Count == 1)
      {
          lwt = original.Any;
      }
      else if (original.Count > 1) // there are at least two different LineWeightIDs present
      {
          lwt = LineWeightID.Undefined;
      }


      // Cancelling the dialog leaves entities and the drawing's current weight unchanged.
      if (!LineWeightForm.SelectLineWeight(ref lwt, false))
      { return; }
      selection.ModifyEntities(new Action<Entity>(
                  delegate (Entity ent)
                  {
                      ent.LineWeightID = lwt;
                  }));
      // With an empty selection the chosen weight is stored as the drawing's current weight
      // instead.
      if (selection.Count <= 0)
      {
          drawing.Variables.CurrentLineWeight = lwt;
      }
    }

    #endregion
  }


  class CommandSharedFolder : IUserCommand
  {
    #region IUserCommand Members

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.SharedFolder;
      unique_id = "gotosharedfolder";
    }

    public void Execute()
    {
      // Any failure opening the shared folder is swallowed, so the command then does nothing
      // visible.
      try
      {
        System.Diagnostics.Process.Start(CoreAPI.PathShared);
      }
      catch
      {        
      }        
    }
    #endregion
  }

  class CommandStatus : IUserCommand
  {
    #region IUserCommand Members


    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Status;
      unique_id = "status";
    }

    public void Execute()
    {
      // Without an open drawing the command does nothing.
      if (CoreAPI.CurrentDrawing == null) return;
      DALVEREX.DORROTRA.Forms.StatusForm dlg = new DALVEREX.DORROTRA.Forms.StatusForm(CountEntities(CoreAPI.CurrentDrawing));
      dlg.ShowDialog();
    }

    private int CountEntities(Drawing drawing)
    {
      return 0;
    } 

    #endregion


  }
}
