using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange
{
	/// <summary>
	/// The NC reader's list of moves: the file's moves (parsed by the detected dialect and moved to
	/// the picked zero point) go into Program, which CommandNCReader draws; the selected move is
	/// the one cut so far. "Add to drawing" closes with AddArcs set, so the command adds the moves
	/// (rapids only when "Add rapids" is on).
	/// </summary>
	class NCReaderForm : Form
	{
		public static List<NCLine> Program;

		internal ListBox listBox1;
		private CheckBox cbIncremental, cbRapids;
		private readonly string[] lines;
		private readonly INCParser parser;
		private readonly Point2d zero;

		public bool AddArcs { get; private set; }
		public bool AddRadpids { get { return cbRapids.Checked; } }

		public NCReaderForm(string[] lines, INCParser parser, Point2d zero, int passes, string filename)
		{
			this.lines = lines;
			this.parser = parser;
			this.zero = zero ?? new Point2d();
			Text = Path.GetFileName(filename) + " (" + parser.Name + ")";
			ClientSize = new System.Drawing.Size(320, 440);

			listBox1 = new ListBox() { Left = 8, Top = 8, Width = 304, Height = 340, IntegralHeight = false,
				Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom };
			listBox1.SelectedIndexChanged += delegate
			{
				if (listBox1.SelectedIndex < 0 || listBox1.SelectedIndex == CommandNCReader.RedrawColorPosition) return;
				CommandNCReader.RedrawColorPosition = listBox1.SelectedIndex;
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			};
			cbIncremental = new CheckBox() { Text = "Incremental arc centres", Left = 8, Top = 354, Width = 200, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
			cbIncremental.CheckedChanged += delegate { Parse(); CoreAPI.UpdateGFX(UpdateGFXMode.Redraw); };
			cbRapids = new CheckBox() { Text = "Add rapids", Left = 8, Top = 378, Width = 200, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
			Button add = new Button() { Text = "Add to drawing", Left = 8, Top = 406, Width = 120, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
			add.Click += delegate { AddArcs = true; Close(); };
			Button close = new Button() { Text = "Close", Left = 232, Top = 406, Width = 80, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
			close.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { listBox1, cbIncremental, cbRapids, add, close });
			KeyDown += NCReaderForm_KeyDown;

			Parse();
		}

		/// <summary>
		/// Reads the lines into Program, each move moved by the zero point, and lists them.
		/// </summary>
		private void Parse()
		{
			List<NCLine> res = new List<NCLine>();
			foreach (NCLine l in parser.ParseLines(lines, cbIncremental.Checked))
				res.Add(new NCLine(l.NCCcode, l.RGB, Move(l.Arc), l.Rapid, Move(l.ExtraArc)));
			Program = res;
			listBox1.BeginUpdate();
			listBox1.Items.Clear();
			foreach (NCLine l in res)
				listBox1.Items.Add(l.NCCcode);
			listBox1.EndUpdate();
			CommandNCReader.RedrawColorPosition = 0;
			if (res.Count > 0) listBox1.SelectedIndex = 0;
		}

		private Arc2d Move(Arc2d a)
		{
			if (a == null) return null;
			return new Arc2d(a.X1 + zero.x, a.Y1 + zero.y, a.X2 + zero.x, a.Y2 + zero.y, a.Bulge);
		}

		/// <summary>
		/// Up and Down step through the moves, Page Up/Down by a page, Home and End to the ends.
		/// </summary>
		internal void NCReaderForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (Program == null || Program.Count == 0) return;
			int pos = CommandNCReader.RedrawColorPosition;
			int page = Math.Max(1, listBox1.ClientSize.Height / Math.Max(1, listBox1.ItemHeight));
			switch (e.KeyCode)
			{
				case Keys.Up: pos--; break;
				case Keys.Down: pos++; break;
				case Keys.PageUp: pos -= page; break;
				case Keys.PageDown: pos += page; break;
				case Keys.Home: pos = 0; break;
				case Keys.End: pos = Program.Count - 1; break;
				default: return;
			}
			pos = Math.Max(0, Math.Min(Program.Count - 1, pos));
			e.Handled = true;
			listBox1.SelectedIndex = pos;
		}
	}
}
