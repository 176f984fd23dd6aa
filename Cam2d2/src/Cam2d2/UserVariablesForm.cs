/*
 * Edits five user values in text boxes, each beside a label whose caption can be renamed by
 * double-clicking it. Apply passes the current values in through the constructor and shows the
 * form modally. Only on OK does it copy the values captured in button1_Click back to the caller.
 * Captions are read from the "User" config section under keys User1 to User5 on load, and written
 * back there only on OK.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
  public partial class UserVariablesForm : Form
  {
    /// <summary>
    /// These hold the text box values captured on OK. They stay null otherwise, and Apply reads
    /// them only after an OK result.
    /// </summary>
    string u1;
    string u2;
    string u3;
    string u4;
    string u5;

    void UserVariablesForm_FormClosing(object sender, FormClosingEventArgs e)
    {
    }

    void Us1_Click(object sender, EventArgs e)
    {
    }

    void Us1_DoubleClick(object sender, EventArgs e)
    {
      string x = Us1.Text;
      // The dialog edits x in place, and the caption changes only when it returns true. Entering
      // the value LTF.Us1 (after trimming) restores the default caption instead of storing that
      // text.
      if (InputStringForm.Show(LTF.Name, LTF.Rename, ref x, true, false, false))
      {
        if (x.Trim() == LTF.Us1)
          Us1.Text = LTF.Us1_name;
        else
          Us1.Text = x;
      }
    }

    void Us2_Click(object sender, EventArgs e)
    {
    }

    void Us2_DoubleClick(object sender, EventArgs e)
    {
      string x = Us2.Text;
      if (InputStringForm.Show(LTF.Name, LTF.Rename, ref x, true, false, false))
      {
        if (x.Trim() == LTF.Us1)
          Us2.Text = LTF.Us2_name;
        else
          Us2.Text = x;
      }
    }

    void Us3_DoubleClick(object sender, EventArgs e)
    {
      string x = Us3.Text;
      if (InputStringForm.Show(LTF.Name, LTF.Rename, ref x, true, false, false))
      {
        if (x.Trim() == LTF.Us1)
          Us3.Text = LTF.Us3_name;
        else
          Us3.Text = x;
      }
    }

    void Us4_DoubleClick(object sender, EventArgs e)
    {
      string x = Us4.Text;
      if (InputStringForm.Show(LTF.Name, LTF.Rename, ref x, true, false, false))
      {
        if (x.Trim() == LTF.Us1)
          Us4.Text = LTF.Us4_name;
        else
          Us4.Text = x;
      }
    }

    void Us5_DoubleClick(object sender, EventArgs e)
    {
      string x = Us5.Text;
      if (InputStringForm.Show(LTF.Name, LTF.Rename, ref x, true, false, false))
      {
        if (x.Trim() == LTF.Us1)
          Us5.Text = LTF.Us5_name;
        else
          Us5.Text = x;
      }
    }

    void UserVariablesForm_Load(object sender, EventArgs e)
    {
      // Each caption is read from the "User" section, with the matching LTF default name passed as
      // the second argument.
      using (UserConfig pc = new UserConfig("User", true, false))
      {
        Us1.Text = pc.String("User1", LTF.Us1_name);
        Us2.Text = pc.String("User2", LTF.Us2_name);
        Us3.Text = pc.String("User3", LTF.Us3_name);
        Us4.Text = pc.String("User4", LTF.Us4_name);
        Us5.Text = pc.String("User5", LTF.Us5_name);
      }
    }

    void button1_Click(object sender, EventArgs e)
    {
      // The values are copied here because the OK button's DialogResult closes the form once this
      // handler returns. Captions are saved only on this path, so Cancel discards any renames.
      u1 = User1.Text;
      u2 = User2.Text;
      u3 = User3.Text;
      u4 = User4.Text;
      u5 = User5.Text;
      using (UserConfig pc = new UserConfig("User", true, false))
      {
        pc["User1"] = Us1.Text;
        pc["User2"] = Us2.Text;
        pc["User3"] = Us3.Text;
        pc["User4"] = Us4.Text;
        pc["User5"] = Us5.Text;
      }
    }

    public UserVariablesForm(string u1, string u2, string u3, string u4, string u5)
    {
      InitializeComponent();
      Translator.TranslateForm(this, true);
      User1.Text = u1;
      User2.Text = u2;
      User3.Text = u3;
      User4.Text = u4;
      User5.Text = u5;
    }

    /// <summary>
    /// All five refs are overwritten, and true is returned, only on OK; on Cancel or close they
    /// keep their inputs.
    /// </summary>
    static public bool Apply(ref string u1, ref string u2, ref string u3, ref string u4, ref string u5)
    {
      using (UserVariablesForm dlg = new UserVariablesForm(u1, u2, u3, u4, u5))
      {
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          u1 = dlg.u1;
          u2 = dlg.u2;
          u3 = dlg.u3;
          u4 = dlg.u4;
          u5 = dlg.u5;
          return true;
        }
      }
      return false;
    }
  }
}
