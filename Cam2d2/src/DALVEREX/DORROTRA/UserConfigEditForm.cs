using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Edits the values kept under a settings name (a UserConfig): one row a key, its value typed
	/// as text and read back as the kind it was (number, yes/no or text).
	/// </summary>
	public class UserConfigEditForm : System.Windows.Forms.Form
	{
		readonly System.Windows.Forms.DataGridView grid = new System.Windows.Forms.DataGridView();

		UserConfigEditForm(string configid)
		{
			Text = configid;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 360);
			grid.Dock = System.Windows.Forms.DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.Add("key", LTF.Name);
			grid.Columns.Add("value", LTF.Value);
			grid.Columns[0].ReadOnly = true;
			System.Windows.Forms.Panel buttons = new System.Windows.Forms.Panel() { Dock = System.Windows.Forms.DockStyle.Bottom, Height = 36 };
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button() { Text = LTF.OK, Left = 250, Top = 6, DialogResult = System.Windows.Forms.DialogResult.OK };
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button() { Text = LTF.Cancel, Left = 335, Top = 6, DialogResult = System.Windows.Forms.DialogResult.Cancel };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			Controls.Add(grid);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Shows the values kept under configid; on OK the changed ones are kept (a value that
		/// doesn't read as its kind stays as it was).
		/// </summary>
		public static void Apply(string configid)
		{
			using (UserConfig cfg = new UserConfig(configid, false, false))
			using (UserConfigEditForm form = new UserConfigEditForm(configid))
			{
				List<string> keys = new List<string>(cfg.data.Keys);
				foreach (string key in keys)
					form.grid.Rows.Add(key, Convert.ToString(cfg.data[key], System.Globalization.CultureInfo.InvariantCulture));
				if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				foreach (System.Windows.Forms.DataGridViewRow row in form.grid.Rows)
				{
					string key = (string)row.Cells[0].Value;
					string text = Convert.ToString(row.Cells[1].Value);
					try
					{
						cfg[key] = Convert.ChangeType(text, cfg.data[key].GetType(), System.Globalization.CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
