using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Cam2d2
{
	/// <summary>
	/// Lists the lock records of the selected sheets, one group per part guid, with date, database
	/// id, customer, name and quantity of each record.
	/// </summary>
	public class HistoryForm : Form
	{
		public HistoryForm(Dictionary<Guid, List<LockedPartInfo>> parts, List<EntitySheet> sheets)
		{
			Text = "History (" + sheets.Count + " sheets)";
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(560, 400);

			ListView list = new ListView() { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
			list.Columns.Add("Date", 140);
			list.Columns.Add("Id", 60);
			list.Columns.Add("Customer", 130);
			list.Columns.Add("Name", 150);
			list.Columns.Add("Quantity", 70);
			foreach (KeyValuePair<Guid, List<LockedPartInfo>> kv in parts)
			{
				ListViewGroup group = new ListViewGroup(kv.Key.ToString(), kv.Value[0].Name);
				list.Groups.Add(group);
				foreach (LockedPartInfo li in kv.Value)
				{
					ListViewItem item = new ListViewItem(new string[] {
						li.Date.ToString(CultureInfo.CurrentCulture),
						li.DBID.ToString(CultureInfo.CurrentCulture),
						li.Customer, li.Name,
						li.Quantity.ToString(CultureInfo.CurrentCulture) }, group);
					list.Items.Add(item);
				}
			}
			Controls.Add(list);
		}
	}
}
