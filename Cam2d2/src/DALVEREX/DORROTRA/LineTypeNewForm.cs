/*
 * Lets the user pick a line type from an owner-drawn list in which each entry shows a sample
 * stroke and its name; SelectedLineType gives the choice once the dialog closes with OK. The
 * public static helpers do not use the form's state: DrawLinetype paints a sample for any line
 * type, LineTypeToString gives its display name, and GetLinetypeDef resolves ByLayer and ByBlock
 * to a concrete pattern.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
	public partial class LineTypeNewForm : Form
	{
		public LineTypeNewForm(LineTypeID selectedLineType, bool useLogical)
		{
			this.InitializeComponent();
			Translator.TranslateForm(this, true);
			this.listBox1.Items.Clear();
			if (useLogical)
			{
				// ByBlock and ByLayer are offered only when useLogical is set, and they come ahead
				// of the concrete types.
				this.listBox1.Items.Add(LineTypeID.ByBlock);
				this.listBox1.Items.Add(LineTypeID.ByLayer);
			}
			this.listBox1.Items.Add(LineTypeID.Continuous);
			this.listBox1.Items.Add(LineTypeID.Dashed);
			this.listBox1.Items.Add(LineTypeID.DashDot);
			this.listBox1.Items.Add(LineTypeID.DashDotDot);
			this.listBox1.Items.Add(LineTypeID.Dotted);
			this.listBox1.Items.Add(LineTypeID.Hidden);
			// If the given type is not in the list, for example ByLayer without useLogical,
			// nothing is selected and SelectedLineType returns Undefined until the user picks an
			// entry.
			if (this.listBox1.Items.Contains(selectedLineType))
			{
				this.listBox1.SelectedItem = selectedLineType;
			}
		}

		public LineTypeID SelectedLineType
		{
			get
			{
				if (this.listBox1.SelectedIndex < 0)
				{
					return LineTypeID.Undefined;
				}
				return (LineTypeID)this.listBox1.SelectedItem;
			}
		}

		/// <summary>
		/// GDI+ scales dash pattern entries by the pen width, so at width 2 the Dashed pattern 6,2
		/// draws 12-pixel dashes with 4-pixel gaps; types without a case, such as Continuous, draw
		/// solid.
		/// </summary>
		private static Pen CreatePen(LineTypeID id, Color color)
		{
			float width = 2f;
			Pen pen = new Pen(color, width);
			switch (id)
			{
			case LineTypeID.Dashed:
				pen.DashPattern = new float[]
				{
					6f,
					2f
				};
				break;
			case LineTypeID.Hidden:
				pen.DashPattern = new float[]
				{
					6f,
					3f
				};
				break;
			case LineTypeID.DashDot:
				pen.DashPattern = new float[]
				{
					6f,
					2f,
					2f,
					2f
				};
				break;
			case LineTypeID.DashDotDot:
				pen.DashPattern = new float[]
				{
					6f,
					2f,
					2f,
					2f,
					2f,
					2f
				};
				break;
			case LineTypeID.Dotted:
				pen.DashPattern = new float[]
				{
					2f,
					3f
				};
				break;
			}
			return pen;
		}

		private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			// The background is painted even for index -1, which occurs when the list is empty.
			e.DrawBackground();
			if (e.Index < 0)
			{
				return;
			}
			LineTypeID id = (LineTypeID)this.listBox1.Items[e.Index];
			LineTypeNewForm.DrawLinetype(e.Graphics, id, this.listBox1.Font, e.Bounds, e.ForeColor);
			e.DrawFocusRectangle();
		}

		public static void DrawLinetype(Graphics g, LineTypeID id, Font font, Rectangle bounds, Color color)
		{
			// The sample runs 48 pixels from 4 pixels inside the left edge along the row's
			// vertical middle; the name starts at left + 56 and is centred on the same line.
			float y = (float)bounds.Top + (float)bounds.Height * 0.5f;
			float sampleLength = 48f;
			using (Pen pen = LineTypeNewForm.CreatePen(id, color))
			{
				g.DrawLine(pen, (float)(bounds.Left + 4), y, (float)bounds.Left + 4f + sampleLength, y);
			}
			using (Brush brush = new SolidBrush(color))
			{
				string name = LineTypeNewForm.LineTypeToString(id);
				SizeF sizeF = g.MeasureString(name, font);
				g.DrawString(name, font, brush, (float)bounds.Left + sampleLength + 8f, y - sizeF.Height * 0.5f);
			}
		}

		private void UICancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void UIOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		public static string LineTypeToString(LineTypeID id)
		{
			switch (id)
			{
			case LineTypeID.Undefined:
				return "Undefined";
			case LineTypeID.ByBlock:
				return LTF.ByBlock;
			case LineTypeID.ByLayer:
				return LTF.ByLayer;
			case LineTypeID.Continuous:
				return LTF.Continuous;
			case LineTypeID.Dashed:
				return "Dashed";
			case LineTypeID.DashDot:
				return "Dash Dot";
			case LineTypeID.DashDotDot:
				return "Dash Dot Dot";
			case LineTypeID.Dotted:
				return "Dotted";
			case LineTypeID.Hidden:
				return "Hidden";
			default:
				return "Unknown";
			}
		}

		/// <summary>
		/// Returns null for a solid line (Continuous, unknown types, or a ByLayer or ByBlock that
		/// cannot be resolved); otherwise it returns the pattern lengths, where a 0 entry is a dot.
		/// </summary>
		public static double[] GetLinetypeDef(LineTypeID id, LineTypeID blockLineTypeID, Layer layer, int recurseDepth = 0)
		{
			// The depth cap stops any chain of references that never reaches a concrete type,
			// returning null.
			if (recurseDepth > 10)
			{
				return null;
			}
			switch (id)
			{
			case LineTypeID.Continuous:
				return null;
			case LineTypeID.ByLayer:
				if (layer == null)
				{
					return null;
				}
				// The layer's own type is resolved with a null layer, so a layer set to ByLayer
				// gives null instead of recursing.
				return LineTypeNewForm.GetLinetypeDef(layer.LineTypeID, blockLineTypeID, null, recurseDepth + 1);
			case LineTypeID.ByBlock:
				// The block's type is resolved with Undefined as the next block type, so a block
				// type of ByBlock ends at null, while ByLayer still uses the layer.
				return LineTypeNewForm.GetLinetypeDef(blockLineTypeID, LineTypeID.Undefined, layer, recurseDepth + 1);
			case LineTypeID.Dashed:
				return new double[]
				{
					4.0,
					1.0
				};
			case LineTypeID.Hidden:
				return new double[]
				{
					4.0,
					2.5
				};
			case LineTypeID.DashDot:
				return new double[]
				{
					4.0,
					1.0,
					0.0,
					1.0
				};
			case LineTypeID.DashDotDot:
				return new double[]
				{
					4.0,
					1.0,
					0.0,
					1.0,
					0.0,
					1.0
				};
			case LineTypeID.Dotted:
				return new double[]
				{
					0.0,
					2.0
				};
			default:
				return null;
			}
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// OK becomes usable once any entry is selected.
			this.UIOK.Enabled = true;
		}

		private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// A double-click confirms in the same way as the OK button.
			this.UIOK_Click(sender, new EventArgs());
		}
	}
}
