/*
 * Lets the user choose which columns of a DataGridView are visible. On load, one checked item is
 * listed per column, showing its header and current visibility; on OK, the checks are written back
 * to the columns by index.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
  public partial class VisibleColumnsForm : Form
  {
    DataGridView g;

    public VisibleColumnsForm(DataGridView g)
    {
      InitializeComponent();
      Translator.TranslateForm(this,true);
      this.g = g;
    }
    static public void Apply(DataGridView g)
    {
      using (VisibleColumnsForm dlg = new VisibleColumnsForm(g))
      {
        dlg.ShowDialog();
      }
    }
    private void VisibleColumnsForm_Load(object sender, EventArgs e)
    {
      for (int j = 0; j < g.Columns.Count; j++)
      {
        DataGridViewColumn c = g.Columns[j];
        checkedListBox1.Items.Add(c.HeaderText, c.Visible);
      }
    }

    private void button1_Click(object sender, EventArgs e)
    {
      for (int i = 0; i < checkedListBox1.Items.Count; i++)
      {
        // Item i maps to column i because Load added one item per column in index order.
        g.Columns[i].Visible = checkedListBox1.GetItemChecked(i);
      }
    }
  }
}
