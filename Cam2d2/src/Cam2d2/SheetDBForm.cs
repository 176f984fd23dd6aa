/*
 * Reads every row of the sheets table into SheetDB objects and lists them in a modal dialog, with
 * a zoomed preview of the selected sheet. Delete removes the selected sheet from the database,
 * then from the list. InsertToDrawing copies a loaded sheet's stored entities into the current
 * drawing and then adds the sheet itself.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The sheet database: its sheets (name, material, thickness, size, quantity) with the
	/// preview of the one selected; a sheet may be deleted. apply is set when the user goes on to
	/// nest.
	/// </summary>
	public static class SheetDBForm
	{
		public static void Apply(out bool apply)
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);
			List<SheetDB> sheets = new List<SheetDB>();
			List<DALVEREX.DORROTRA.DB.Row> rows = db.Select("SELECT * FROM sheets");
			// Select may return null, and the dialog then opens with an empty list.
			if (rows != null)
				foreach (DALVEREX.DORROTRA.DB.Row row in rows)
					sheets.Add(new SheetDB { id = row.AsInt("id"), name = row.AsString("name"), mat = row.AsString("mat"), thick = row.AsDouble("thick"), xsize = row.AsDouble("xsize"), ysize = row.AsDouble("ysize"), quantity = row.AsInt("quantity") });
			using (Form f = new Form())
			{
				ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
				PictureBox preview = new PictureBox { Dock = DockStyle.Right, Width = 256, SizeMode = PictureBoxSizeMode.Zoom };
				FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
				Button close = new Button { Text = LTF.Close, DialogResult = DialogResult.Cancel };
				Button nest = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
				// Delete has no DialogResult, so clicking it leaves the dialog open.
				Button delete = new Button { Text = LTF.Delete };
				buttons.Controls.AddRange(new Control[] { close, nest, delete });
				foreach (string col in new string[] { LTF.Name, LTF.Material, LTF.Thickness, "X", "Y", LTF.Quantity })
					list.Columns.Add(col, 90);
				foreach (SheetDB s in sheets)
					list.Items.Add(new ListViewItem(new string[] { s.name, s.mat, Format.RealToString(s.thick, 3, true), Format.RealToString(s.xsize, 1, true), Format.RealToString(s.ysize, 1, true), s.quantity.ToString() }) { Tag = s });
				list.SelectedIndexChanged += delegate
				{
					// The event also fires when the selection is cleared, and the preview is then
					// emptied.
					preview.Image = list.SelectedItems.Count > 0 ? ((SheetDB)list.SelectedItems[0].Tag).PreviewImage : null;
				};
				delete.Click += delegate
				{
					if (list.SelectedItems.Count == 0)
						return;
					((SheetDB)list.SelectedItems[0].Tag).DeleteFromDB();
					list.Items.Remove(list.SelectedItems[0]);
				};
				// Docked controls are laid out from the last one added, so the buttons take the
				// bottom and the preview the right side before the list fills the rest; adding
				// them in another order changes the layout.
				f.Controls.Add(list);
				f.Controls.Add(preview);
				f.Controls.Add(buttons);
				f.AcceptButton = nest;
				f.CancelButton = close;
				f.Text = LTF.SheetDatabase;
				f.ClientSize = new Size(800, 450);
				f.StartPosition = FormStartPosition.CenterParent;
				// Only the nest button returns OK; Close, Esc and the window's close box all leave
				// apply false.
				apply = f.ShowDialog() == DialogResult.OK;
			}
		}

		public static string SheetDBName { get { return SheetDB.SheetDBName; } }

		/// <summary>
		/// Puts a loaded database sheet into the current drawing, with the entities stored on it;
		/// the sheet's node, or null when nothing is loaded.
		/// </summary>
		public static LinkListNode<Entity> InsertToDrawing(SheetDB sdb)
		{
			if (sdb.sht == null)
				return null;
			// Stored entities are added as copies, so the sheet's own list is left unchanged; the
			// sheet is added last, and its node is the one returned.
			foreach (LinkListNode<Entity> e in sdb.ents)
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e.Data.Copy());
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, sdb.sht);
		}
	}
}
