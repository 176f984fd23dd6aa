using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The quick cut dialog: slits or contours picked on geometry (one at a time, or several
	/// slits at once), with quality, piercing, lead lengths, overcut, dual cut, compensation and
	/// the attribute of the cuts. OK starts picking; the command shows the dialog again after.
	/// </summary>
	public class QuickForm : Form
	{
		public ComboBox ModeCombo;
		public CheckBox ConnectPart;
		public CheckBox Compensated;
		/// <summary>
		/// Leads placed interactively instead of automatically.
		/// </summary>
		public CheckBox checkBox2;
		public QualityCombo qualityCombo1;
		public PiercingCombo piercingCombo1;
		/// <summary>
		/// The lead-out length.
		/// </summary>
		public UniEdit uniEdit2;

		private CheckBox cbMulti, cbDual;
		private UniEdit ueLeadIn, ueOverCut;
		private TextBox tbAttr;

		/// <summary>
		/// The leads start as long as the tool is wide.
		/// </summary>
		public QuickForm(double maxToolDiameter)
		{
			Text = "Quick cut";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 400);

			int y = 8;
			ModeCombo = new ComboBox() { Left = 116, Top = y, Width = 176, DropDownStyle = ComboBoxStyle.DropDownList };
			ModeCombo.Items.AddRange(new object[] { "Slit", "Contour" });
			ModeCombo.SelectedIndex = 0;
			AddRow("Mode", ModeCombo, ref y);
			cbMulti = AddCheck("Several slits at once", ref y);
			qualityCombo1 = new QualityCombo() { Left = 116, Top = y, Width = 176 };
			qualityCombo1.SelectedQuality = Quality.Medium;
			AddRow("Quality", qualityCombo1, ref y);
			piercingCombo1 = new PiercingCombo() { Left = 116, Top = y, Width = 176 };
			piercingCombo1.SelectedPiercingType = PiercingType.Direct;
			AddRow("Piercing", piercingCombo1, ref y);
			ueLeadIn = new UniEdit() { Left = 116, Top = y, Width = 176, Value = maxToolDiameter };
			AddRow("Lead-in", ueLeadIn, ref y);
			uniEdit2 = new UniEdit() { Left = 116, Top = y, Width = 176, Value = maxToolDiameter };
			AddRow("Lead-out", uniEdit2, ref y);
			ueOverCut = new UniEdit() { Left = 116, Top = y, Width = 176, Value = 0 };
			AddRow("Overcut", ueOverCut, ref y);
			tbAttr = new TextBox() { Left = 116, Top = y, Width = 176 };
			AddRow("Attribute", tbAttr, ref y);
			cbDual = AddCheck("Dual cut", ref y);
			Compensated = AddCheck("Compensated", ref y);
			ConnectPart = AddCheck("Connect to part", ref y);
			checkBox2 = AddCheck("Place leads interactively", ref y);

			Button ok = new Button() { Text = "OK", Left = 136, Top = y + 8, Width = 75, DialogResult = DialogResult.OK };
			Button cancel = new Button() { Text = "Cancel", Left = 217, Top = y + 8, Width = 75, DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { ok, cancel });
			ClientSize = new System.Drawing.Size(300, y + 40);
		}

		private void AddRow(string label, Control c, ref int y)
		{
			Controls.Add(new Label() { Text = label, Left = 8, Top = y + 4, Width = 104 });
			Controls.Add(c);
			y += 28;
		}

		private CheckBox AddCheck(string text, ref int y)
		{
			CheckBox cb = new CheckBox() { Text = text, Left = 8, Top = y, Width = 284 };
			Controls.Add(cb);
			y += 24;
			return cb;
		}

		public bool MultiMode
		{
			get { return cbMulti.Checked; }
		}

		public bool DualCut
		{
			get { return cbDual.Checked; }
		}

		public double LeadInLength
		{
			get { return ueLeadIn.Value; }
		}

		public double OverCut
		{
			get { return ueOverCut.Value; }
		}

		public string Attr
		{
			get { return tbAttr.Text; }
		}
	}
}
