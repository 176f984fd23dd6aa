/*
 * Edits the name, quantity, customer and date of the part inside the given EntityPart, and picks
 * an export method. The constructor fills the controls from system-variable defaults and from the
 * part's Bev5XCurves flag. Shown loads the '#' counter from a shared file. button5 stores the
 * defaults and sets triangulate. FormClosing runs whichever way the dialog closes: it expands '#'
 * and "{filename}" in the name and writes all four values into the part.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
	public partial class PartPropertiesForm : Form, DALVEREX.DORROTRA.IHelpIDOverride
	{

		EntityPart prt;
		/// <summary>
		/// Value substituted for '#' in the part name. It starts at 1, is replaced from
		/// PartCounter.txt when the form is shown, can be edited via button3, and is raised once by
		/// GetPartName.
		/// </summary>
		int partcounter = 1;
		/// <summary>
		/// Written only by button5: true when the second export entry (index 1) is selected.
		/// </summary>
		public bool triangulate;

		string filename = "";

		public PartPropertiesForm(EntityPart prt, string filename)
		{
			InitializeComponent();
			DALVEREX.DORROTRA.Translator.TranslateForm(this);
			// Only the bare name is kept, so "C:\work\a.dxf" becomes "a"; an empty result later
			// disables button6.
			this.filename = Path.GetFileNameWithoutExtension(filename);
			this.prt = prt;
			LoadCustomerCombo();
			PartNameEdit.Text = CamAPI.SystemVariables.DefaultPartName5X;
			uniEdit1.Value = CamAPI.SystemVariables.PartQuantity;
			// Index 0 when Bev5XCurves is set, otherwise 1; button5 reads index 1 as triangulate.
			ExportMethod.SelectedIndex = prt.Part.Part.Bev5XCurves ? 0 : 1;
		}

		private void LoadCustomerCombo()
		{
			CustomerCombo.Items.Clear();

			try
			{
				// Each line of Customer.txt becomes one entry; a missing or unreadable file is
				// swallowed and leaves the list empty.
				List<string> lines = new List<string>(File.ReadLines(DALVEREX.DORROTRA.CoreAPI.PathShared + @"doc\Customer.txt"));
				CustomerCombo.Items.AddRange(lines.ToArray());
			}
			catch { }

			// IndexOf gives -1 when the default customer is not listed, which leaves nothing
			// selected.
			CustomerCombo.SelectedIndex = CustomerCombo.Items.IndexOf(CamAPI.SystemVariables.DefaultCustomerName);
		}

		public string HelpID { get { return "DORROTRA_Bev5X_Part_Properties"; } }

		private void PartPropertiesForm_Shown(object sender, EventArgs e)
		{
			button6.Enabled = filename != "";
			// The counter is re-read every time the form is shown, and the button caption follows
			// it.
			partcounter = ReadPartCounter();
			SetIndexButtonText();
		}

		static int ReadPartCounter()
		{
			int partcnt = 1;
			string path = DALVEREX.DORROTRA.CoreAPI.PathShared + @"PartCounter.txt";

			if (File.Exists(path))
			{
				string snum = File.ReadAllText(path);
				// A missing file or text that is not an integer, such as "abc", yields 1.
				if (!int.TryParse(snum, out partcnt)) partcnt = 1;
			}

			return partcnt;
		}

		void SetIndexButtonText()
		{
			button3.Text = "index:" + partcounter.ToString();
		}

		private void button3_Click(object sender, EventArgs e)
		{
			int pc = partcounter;
			// A copy is edited within 0..1000000000 and kept only on OK; the caption is refreshed
			// either way.
			if (DALVEREX.DORROTRA.CoreAPI.GetInt(ref pc,
				DALVEREX.DORROTRA.LTF.Counter, 0, 1000000000) == DALVEREX.DORROTRA.InputResult.OK)
			{
				partcounter = pc;
			}
			SetIndexButtonText();
		}

		private void button4_Click(object sender, EventArgs e)
		{
			string val = "";
			if (DALVEREX.DORROTRA.InputStringForm.Show(DALVEREX.DORROTRA.LTF.Customer, "", ref val))
			{
				// Semicolons become commas, so "A;B" is added as "A,B".
				val = val.Replace(';', ',');
				// The combo is sorted, so Add returns the item's sorted position, and that
				// position is selected.
				int index = CustomerCombo.Items.Add(val);
				CustomerCombo.SelectedIndex = index;
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			int index = CustomerCombo.SelectedIndex;
			if (index >= 0)
			{
				CustomerCombo.Items.RemoveAt(index);
				// Selection stays at the same position, or moves to the new last item; removing
				// index 2 of 3 selects 1, and removing the only item selects nothing.
				if (index >= CustomerCombo.Items.Count) index--;
				if (index >= 0)
				{
					CustomerCombo.SelectedIndex = index;
				}
			}
		}

		private void PartPropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			string newname = PartNameEdit.Text.Trim();
			// A blank or whitespace-only name falls back to the stored default name.
			if (newname == "") newname = CamAPI.SystemVariables.DefaultPartName5X;
			string name = GetPartName(newname, ref partcounter);
			prt.Part.Part.Name = name;
			prt.Part.Part.Quantity = uniEdit1.IntValue;
			// With a drop-down list style this is the selected item's text, or empty when nothing
			// is selected.
			prt.Part.Part.Customer = CustomerCombo.Text;
			prt.Part.Part.Date = dateTimePicker1.Value;
		}

		/// <summary>
		/// Every '#' receives the same counter value and the counter rises by one in total, so
		/// "P#-#" with 7 gives "P7-7" and leaves 8. "{filename}" becomes the current drawing's file
		/// name without extension, or empty when that name is null.
		/// </summary>
		static string GetPartName(string srcname, ref int partcnt)
		{
			string dstname = srcname;

			if (dstname.IndexOf('#') >= 0)
			{
				dstname = dstname.Replace(@"#", partcnt.ToString());
				partcnt++;
			}

			if (dstname.IndexOf(@"{filename}") >= 0)
			{
				string s1 = Path.GetFileNameWithoutExtension(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.FileName ?? "");
				dstname = dstname.Replace(@"{filename}", s1);
			}

			return dstname;

		}

		private void button1_Click(object sender, EventArgs e)
		{

		}

		private void button6_Click(object sender, EventArgs e)
		{
			//#2 dxfファイル名
			PartNameEdit.Text = filename;
			PartNameEdit.Focus();
			PartNameEdit.SelectAll();
			// The file name is also put on the clipboard.
			Clipboard.SetText(filename);
		}

		private void button5_Click(object sender, EventArgs e)
		{
			// Saves the raw trimmed text with '#' and "{filename}" still unexpanded, so the next
			// dialog starts from the template.
			CamAPI.SystemVariables.DefaultPartName5X = PartNameEdit.Text.Trim();
			CamAPI.SystemVariables.PartQuantity = uniEdit1.IntValue;
			triangulate = ExportMethod.SelectedIndex == 1;
		}

	}



}
