/*
 * Edits the lead-in/lead-out profiles kept per machine type in an XML file under the shared
 * PROFILES\Leadins folder, with a separate "_mj" file for microjoint leads. On load the file's
 * leads fill the sorted list box. Selecting one copies its fields into the editors, and each edit
 * writes its value back into that Lead object and calls CalcLead. CalcLead cuts a sample part with
 * PrepCut, measures the gap between the lead-in and lead-out kerf bands, and caches GFXPath fields
 * that the viewport's RedrawWorld handler paints. OK rewrites the whole file from the list;
 * LoadLeads and DrawLead are static and need no form instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;
using System.Xml;
using System.Runtime.InteropServices;
using System.IO;

namespace Cam2d2
{
	public partial class LeadForm : Form
	{
		/// <summary>
		/// Picks the profile file: Microjoint adds the "_mj" suffix to the machine-type file name,
		/// both when loading and when saving.
		/// </summary>
		LeadType leadtype;
		/// <summary>
		/// Lead to preselect by name on load; it is also reset to the current list selection every
		/// time UpdateData runs.
		/// </summary>
		public Lead selectedlead;
		/// <summary>
		/// IDs of removed leads that had an ID of 0 or more; new leads get ID -1 and are never
		/// recorded here.
		/// </summary>
		List<int> deleted = new List<int>();
		MachineType mactype;
		/// <summary>
		/// When true and selectedlead is set, Load adds selectedlead to the list if no loaded lead
		/// matches it by name and value.
		/// </summary>
		public bool addifnotexists = false;

		/// <summary>
		/// ltype is an index into LType (0 to 3), and ccw picks which direction radio button starts
		/// checked.
		/// </summary>
		public LeadForm(LeadType leadtype, MachineType mactype, bool ccw, int ltype)
		{
			this.leadtype = leadtype;
			this.mactype = mactype;
			InitializeComponent();

			// Runs after InitializeComponent because it works on the controls that call creates.
			Translator.TranslateForm(this, true);

			// This fires LType_SelectedIndexChanged, but the list box is still empty here, so
			// CalcLead returns at once.
			LType.SelectedIndex = ltype;
			LCCW.Checked = ccw;
			LCW.Checked = !ccw;
		}
		/// <summary>
		/// Saves every lead in the list box, not only the selected one, and replaces the whole
		/// profile file, so a lead removed from the list is gone from the file.
		/// </summary>
		private void OkBtn_Click(object sender, EventArgs e)
		{
			string filename = mactype.ToString();
			if (leadtype == LeadType.Microjoint)
			{
				filename += "_mj";
			}
			string path = CoreAPI.PathShared + @"PROFILES\Leadins\" + filename + ".xml";

			// Creates the folder when it is missing, so the Save below does not fail on a first
			// run.
			Directory.CreateDirectory(CoreAPI.PathShared + @"PROFILES\Leadins");

			XmlDocument doc = new XmlDocument();
			XmlDeclaration dec = doc.CreateXmlDeclaration(@"1.0", null, null);
			doc.AppendChild(dec);

			XmlElement top = doc.CreateElement(@"leads");
			doc.AppendChild(top);

			XmlElement lead;
			XmlElement lp;
			// Holds the trimmed, upper-cased names already written, so FixName can keep names
			// unique regardless of case.
			List<string> names = new List<string>();
			foreach (Lead l in listBox1.Items)
			{
				lead = doc.CreateElement(@"lead");
				top.AppendChild(lead);

				lp = doc.CreateElement("name");
				// The renamed value is stored back into the Lead object itself, so the list entry
				// shows the saved name.
				l.Name = FixName(l.Name, names);
				names.Add(l.Name.Trim().ToUpper());
				lp.InnerText = l.Name;
				lead.AppendChild(lp);

				lp = doc.CreateElement("in_length");
				lp.InnerText = Format.RealToStringExact(l.InLength);
				lead.AppendChild(lp);

				lp = doc.CreateElement("in_radius");
				lp.InnerText = Format.RealToStringExact(l.InRadius);
				lead.AppendChild(lp);

				lp = doc.CreateElement("in_angle");
				lp.InnerText = Format.RealToStringExact(l.InAngle);
				lead.AppendChild(lp);

				lp = doc.CreateElement("out_length");
				lp.InnerText = Format.RealToStringExact(l.OutLength);
				lead.AppendChild(lp);

				lp = doc.CreateElement("out_radius");
				lp.InnerText = Format.RealToStringExact(l.OutRadius);
				lead.AppendChild(lp);

				lp = doc.CreateElement("out_angle");
				lp.InnerText = Format.RealToStringExact(l.OutAngle);
				lead.AppendChild(lp);

				lp = doc.CreateElement("overcut");
				lp.InnerText = Format.RealToStringExact(l.Overcut);
				lead.AppendChild(lp);

				lp = doc.CreateElement("piercing");
				// Piercing is written as its integer value, and LoadLeads casts it back the same
				// way.
				lp.InnerText = ((int)l.Piercing).ToString();
				lead.AppendChild(lp);

				lp = doc.CreateElement("dynamic");
				// Flags are written as "1" or "0", and LoadLeads treats only "1" as true. The
				// "Dimple" element name is capitalised, and LoadLeads reads it under the same
				// name.
				lp.InnerText = l.Dynamic ? "1" : "0";
				lead.AppendChild(lp);

				lp = doc.CreateElement("Dimple");
				lp.InnerText = l.Dimpled ? "1" : "0";
				lead.AppendChild(lp);
			}

			doc.Save(path);
			// Setting DialogResult closes the modal form; an exception from Save leaves it open.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Appends "_" until the name no longer matches any used name. For example, if names holds
		/// "A", the name "a " becomes "a _", since "A _" is not in the list.
		/// </summary>
		private string FixName(string name, List<string> names)
		{
			string nu = name.Trim().ToUpper();
			foreach (string n in names)
			{
				if (n == nu)
				{
					// Recurses with the untrimmed name, so trailing spaces stay in front of the
					// added underscore.
					return FixName(name + "_", names);
				}
			}
			// Returns the trimmed original whenever there is no clash.
			return name.Trim();
		}

		/// <summary>
		/// A missing file gives an empty list. A file that fails to parse gives a list with one
		/// default Lead, after a message box.
		/// </summary>
		public static List<Lead> LoadLeads(MachineType type, LeadType lt)
		{
			List<Lead> leads = new List<Lead>();

			string filename = type.ToString();
			if (lt == LeadType.Microjoint)
			{
				filename += "_mj";
			}
			string path = CoreAPI.PathShared + @"PROFILES\Leadins\" + filename + ".xml";

			if (!File.Exists(path))
			{
				return leads;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				XmlNodeList lnodes = doc.GetElementsByTagName(@"lead");
				foreach (XmlNode n in lnodes)
				{
					Lead l = new Lead();

					// Unlike the other fields this one has no default, so a lead without a name
					// element throws and the catch below resets the whole list.
					l.Name = n["name"].InnerText;

					l.InLength = Format.ParseReal(ReadXmlChild(n, "in_length", "0"));
					l.InAngle = Format.ParseReal(ReadXmlChild(n, "in_angle", "0"));
					l.InRadius = Format.ParseReal(ReadXmlChild(n, "in_radius", "0"));
					l.OutLength = Format.ParseReal(ReadXmlChild(n, "out_length", "0"));
					l.OutAngle = Format.ParseReal(ReadXmlChild(n, "out_angle", "0"));
					l.OutRadius = Format.ParseReal(ReadXmlChild(n, "out_radius", "0"));
					l.Overcut = Format.ParseReal(ReadXmlChild(n, "overcut", "0"));
					// Piercing is parsed as a real number and then truncated to int before the
					// enum cast, so "2.0" and "2" both give value 2.
					l.Piercing = (PiercingType)(int)Format.ParseReal(ReadXmlChild(n, "piercing", "0"));
					l.Dynamic = ReadXmlChild(n, "dynamic", "0") == "1";
					l.Dimpled = ReadXmlChild(n, "Dimple", "0") == "1";

					// Radii smaller than 0.001 in magnitude are snapped to exactly zero, so tiny
					// stored values count as no arc.
					if (Math.Abs(l.InRadius) < 0.001)
						l.InRadius = 0;
					if (Math.Abs(l.OutRadius) < 0.001)
						l.OutRadius = 0;

					leads.Add(l);
				}
			}
			catch
			{
				MessageBox.Show("Could not load " + type.ToString() + " is incompatable with the current file version, Resetting to default");
				leads.Clear();
				leads.Add(new Lead());
				return leads;
			}
			return leads;
		}
		/// <summary>
		/// A missing child makes the indexer return null, and reading InnerText then throws; the
		/// catch turns that into the default text.
		/// </summary>
		static private string ReadXmlChild(XmlNode n, string name, string def)
		{
			try
			{
				return n[name].InnerText;
			}
			catch (Exception )
			{
			}
			return def;
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Loads the newly selected lead into the editors, then rebuilds the preview and refits the
		/// view to it.
		/// </summary>
		void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateData();
			CalcLead(true);
		}
		/// <summary>
		/// Copies the selected Lead into every editor and syncs the dynamic-length controls.
		/// Nothing happens when the list has no selection.
		/// </summary>
		void UpdateData()
		{
			if (listBox1.SelectedIndex < 0)
				return;
			Drawing drawing = CoreAPI.CurrentDrawing;
			Machine2 m;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out m);
			Lead l = listBox1.SelectedItem as Lead;
			textBox1.Text = l.Name;
			uniEdit1.Value = l.InLength;
			uniEdit2.Value = l.InRadius;
			uniEdit3.Value = l.InAngle;
			uniEdit6.Value = l.OutLength;
			uniEdit5.Value = l.OutRadius;
			uniEdit4.Value = l.OutAngle;
			checkBox2.Checked = l.Dynamic;
			this.Dimple.Checked = l.Dimpled;
			button3.Enabled = checkBox2.Checked;
			uniEdit7.Value = l.Overcut;
			piercingCombo1.SelectedPiercingType = l.Piercing;
			// Reads the piercing back from the combo, so the lead keeps whatever value the combo
			// actually accepted.
			l.Piercing = piercingCombo1.SelectedPiercingType;
			// A dynamic lead's in-length is set through button3's range prompt, so the length
			// editor becomes read-only and drops out of the tab order.
			uniEdit1.ReadOnly = checkBox2.Checked;
			uniEdit1.TabStop = !checkBox2.Checked;
			textBox2.Visible = checkBox2.Checked;

			textBox2.Text = "(Between " +
				Format.DistToString(drawing, l.DynamicMin, true, false, 3, 4) +
				" and " +
				Format.DistToString(drawing, l.DynamicMax, true, false, 3, 4) + ")";

			selectedlead = l;
			// Shows panel1 only when the out-length is positive but below half the largest tool
			// diameter. For example, with MaxToolDiameter 2 an out-length of 0.5 shows it and 1.0
			// hides it.
			panel1.Visible = uniEdit6.Value > 0 && uniEdit6.Value < m.MaxToolDiameter * 0.5;
		}
		/// <summary>
		/// Refreshes the overcut editor from the selected lead and redraws without refitting.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex < 0)
				return;
			Material2 mat;
			Machine2 m;
			CamAPI.GetMatMacOrDefault(out mat, out m);

			Lead l = listBox1.SelectedItem as Lead;
			uniEdit7.Value = l.Overcut;
			CalcLead(false);
		}

		private void piercingCombo1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Refreshes the overcut editor first, then stores the new piercing type in the
			// selected lead.
			checkBox1_CheckedChanged(sender, e);
			if (listBox1.SelectedItem != null)
			{
				(listBox1.SelectedItem as Lead).Piercing = piercingCombo1.SelectedPiercingType;
			}
			CalcLead(false);
		}

		/// <summary>
		/// Stores the dynamic flag, shows the lead's allowed DynamicMin–DynamicMax range, and locks
		/// the in-length editor while the flag is on.
		/// </summary>
		private void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex < 0)
				return;
			Machine2 m;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out m);
			Drawing drawing = CoreAPI.CurrentDrawing;
			Lead l = listBox1.SelectedItem as Lead;
			l.Dynamic = checkBox2.Checked;
			textBox2.Visible = checkBox2.Checked;
			textBox2.Text = "(Between " +
				Format.DistToString(drawing, l.DynamicMin, true, false, 3, 4) +
				" and " +
				Format.DistToString(drawing, l.DynamicMax, true, false, 3, 4) + ")";

			uniEdit1.ReadOnly = checkBox2.Checked;
			uniEdit1.TabStop = !checkBox2.Checked;
			CalcLead(false);
			button3.Enabled = checkBox2.Checked;
		}
		/// <summary>
		/// Case-insensitive and ignores surrounding spaces, so "std " matches "STD".
		/// </summary>
		bool NameExists(string name)
		{
			for (int i = 0; i < listBox1.Items.Count; ++i)
			{
				if ((listBox1.Items[i] as Lead).Name.Trim().ToUpper() == name.Trim().ToUpper())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Starts from a copy of the selected lead when there is one; otherwise it starts from a
		/// default lead named "New".
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			Lead l = new Lead();
			l.Name = "New";

			if (listBox1.SelectedIndex >= 0)
			{
				l = new Lead(listBox1.SelectedItem as Lead);
			}

			// The copy keeps the selected lead's name, so the user must change it in this prompt
			// or the duplicate check below rejects it.
			if (!InputStringForm.Show(LTF.Name, LTF.New, ref l.Name, true, false, false))
				return;
			for (int i = 0; i < listBox1.Items.Count; ++i)
			{
				if ((listBox1.Items[i] as Lead).Name.Trim().ToUpper() == l.Name.Trim().ToUpper())
				{
					MessageBox.Show(LTF.AlreadyExists);
					return;
				}
			}

			// ID -1 marks the lead as new, so deleting it later records nothing in deleted.
			l.ID = -1;
			// The list is sorted, so Add returns the lead's sorted position, and that index is the
			// one selected.
			listBox1.SelectedIndex = listBox1.Items.Add(l);
			panel2.Enabled = panel3.Enabled = listBox1.SelectedIndex >= 0;
			textBox1.Enabled = listBox1.SelectedIndex >= 0;
		}

		/// <summary>
		/// After removal the selection stays at the same index, or moves to the new last item. For
		/// example, removing index 2 of 3 selects index 1, and removing the only item gives -1,
		/// which disables the editors.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex < 0)
				return;
			if (MessageBox.Show(LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
				return;
			Lead l = listBox1.SelectedItem as Lead;
			if (l.ID >= 0)
			{
				deleted.Add(l.ID);
			}
			int i = listBox1.SelectedIndex;
			listBox1.Items.RemoveAt(listBox1.SelectedIndex);
			if (listBox1.Items.Count <= i)
				--i;
			listBox1.SelectedIndex = i;
			panel2.Enabled = panel3.Enabled = listBox1.SelectedIndex >= 0;
			textBox1.Enabled = listBox1.SelectedIndex >= 0;
		}

		/// <summary>
		/// Writes the typed name into the lead at once and reassigns the item so the list box shows
		/// the new text.
		/// </summary>
		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			Lead l = listBox1.SelectedItem as Lead;
			l.Name = textBox1.Text;
			listBox1.Items[listBox1.SelectedIndex] = l;
		}

		/// <summary>
		/// Draws the lead into a plain panel using GDI+. The sample contour is a 1000 by 1000
		/// square, and the lead sits at half the perimeter for Corner leads and at five-eighths for
		/// others.
		/// </summary>
		public static void DrawLead(Lead lin, Panel p, int border, int thick)
		{
			Machine2 m;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out m);
			Extents2d size = new Extents2d(0, 0, 1000, 1000);
			Poly2d poly = size.ToPoly();

			Lead l = new Lead(lin);

			// l and alt are copies of the same lead, so the dotted and solid traces of each path
			// fall on the same line.
			Lead alt = new Lead(l);
			double overcut;

			overcut = alt.Overcut;

			double pos = (alt.Type == LeadType.Corner) ? 0.5 : 0.625;
			// Moves the lead-out back by the overcut, given as a fraction of the perimeter. For
			// example, an overcut of 20 on the 4000-long square gives 0.625 - 0.005 = 0.62.
			double posout = pos - overcut / poly.Length;

			Poly2d plin = l.GetLeadin(poly, pos, true);
			Poly2d plout = l.GetLeadout(poly, posout, true);

			Poly2d plin2 = alt.GetLeadin(poly, pos, true);
			Poly2d plout2 = alt.GetLeadout(poly, posout, true);

			// A lead-out with three edges is rebuilt from its first three points only, so it keeps
			// just its first two edges.
			if (plout.EdgeCount == 3)
			{
				plout = new Poly2d(new Point2d[] { plout[0], plout[1], plout[2] });
			}
			if (plout2.EdgeCount == 3)
			{
				plout2 = new Poly2d(new Point2d[] { plout2[0], plout2[1], plout2[2] });
			}

			Extents2d extent = new Extents2d();
			extent.Append(plin.Extents);
			extent.Append(plout.Extents);

			extent.Append(plin2.Extents);
			extent.Append(plout2.Extents);

			Circle2d circ = null;
			double dia = CamAPI.DeterminePierceDiameter(m, mat, l.Piercing);
			if (dia > 0)
			{
				circ = new Circle2d(plin.Start, dia * 0.5);
				extent.Append(circ.Extents);
			}

			Extents2d area = new Extents2d();
			area.Append(new Extents2d(0, 0, p.Width, p.Height));
			// Fits the extents into the panel with the given border in pixels, then flips y and
			// shifts down by the panel height, because screen y grows downward.
			Matrix2d mat1 = Calc.CalcFit(area, border, extent) * Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, p.Height);
			plin.Transform(mat1);
			plout.Transform(mat1);

			plin2.Transform(mat1);
			plout2.Transform(mat1);

			System.Drawing.Graphics g = p.CreateGraphics();
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.Clear(System.Drawing.Color.DarkGray);
			PaintPoly(g, plout, ColorUtil.DORROTRAIntToColor(200), true, thick);

			PaintPoly(g, plout2, ColorUtil.DORROTRAIntToColor(200), false, thick);

			PaintPoly(g, plin, ColorUtil.DORROTRAIntToColor(104), true, thick);
			PaintPoly(g, plin2, ColorUtil.DORROTRAIntToColor(104), false, thick);
			if (l.Piercing == PiercingType.Circular)
			{
				circ.Transform(mat1);
				PaintPoly(g, circ.ToPoly(), System.Drawing.Color.Green, false, thick);
			}
			else if (lin.Piercing == PiercingType.Drilling)
			{
				circ.Transform(mat1);
				PaintPoly(g, circ.ToPoly(), System.Drawing.Color.LawnGreen, false, thick);
			}
		}

		/// <summary>
		/// A dotted pen uses thick as its width, and a solid pen uses thick + 1.
		/// </summary>
		static void PaintPoly(Graphics g, Poly2d poly, Color color, bool dot, int thick)
		{
			using (Pen p = new Pen(color, dot ? thick : thick + 1))//idk why i hafta +1 here only
			{
				if (dot)
					p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

				GraphicsPath path = new GraphicsPath();
				foreach( Arc2d arc in poly )
				{
					if(arc.Linear)
					{
						path.AddLine((float)arc.Start.x, (float)arc.Start.y, (float)arc.End.x, (float)arc.End.y);
					}
					else
					{
						DrawArc(path, arc);
					}
				}

				g.DrawPath(p, path);
			}
		}
		static void FillPoly(Graphics g, Poly2d poly, Color color)
		{
			using (SolidBrush b = new SolidBrush(color))
			{
				GraphicsPath path = new GraphicsPath();
				foreach (Arc2d arc in poly)
				{
					if (arc.Linear)
					{
						path.AddLine((float)arc.Start.x, (float)arc.Start.y, (float)arc.End.x, (float)arc.End.y);
					}
					else
					{
						DrawArc(path, arc);
					}
				}

				g.FillPath(b, path);
			}
		}
		/// <summary>
		/// Each polygon is closed as its own figure in one path. FillPath uses the path's default
		/// alternate fill mode, so a polygon inside another shows as a hole.
		/// </summary>
		static void FillRegion(Graphics g, Region2d r, Color color)
		{
			using (SolidBrush b = new SolidBrush(color))
			{
				GraphicsPath path = new GraphicsPath();
				foreach (Poly2d poly in r)
				{
					foreach (Arc2d arc in poly)
					{
						if (arc.Linear)
						{
							path.AddLine((float)arc.Start.x, (float)arc.Start.y, (float)arc.End.x, (float)arc.End.y);
						}
						else
						{
							DrawArc(path, arc);
						}
					}
					path.CloseFigure();
				}

				g.FillPath(b, path);
			}
		}
		
		/// <summary>
		/// Approximates an arc by recursive halving. A piece becomes a straight line once its
		/// midpoint lies within 0.25 of its chord's midpoint, which in the screen-space callers
		/// means under a quarter pixel.
		/// </summary>
		static void DrawArc(GraphicsPath path, Arc2d arc)
		{
			Point2d mid = arc.MidPoint;
			Point2d oMid = (arc.Start + arc.End) * 0.5;
			if( mid.Distance(oMid) < 0.25)
			{
				path.AddLine((float)arc.Start.x, (float)arc.Start.y, (float)arc.End.x, (float)arc.End.y);
				return;
			}

			// The bulge of each half arc is the tan of half the atan of the whole arc's bulge. For
			// example, a semicircle with bulge 1 splits into two quarter arcs of bulge tan(pi/8),
			// about 0.414.
			double b = Math.Tan(0.5 * Math.Atan(arc.Bulge));
			DrawArc(path, new Arc2d(arc.Start, mid, b));
			DrawArc(path, new Arc2d(mid, arc.End, b));
		}

		/// <summary>
		/// GDI+ version of CalcLead's preview for a panel. It uses half the largest tool diameter
		/// as the band width and sets the LeadGap label, but does not fill the viewport's path
		/// fields.
		/// </summary>
		void DrawLead2(Lead ll, Panel p, int lstyle, bool ccw)
		{
			Lead l = new Lead(ll);
			Material2 mat;
			Machine2 m;
			CamAPI.GetMatMacOrDefault(out mat, out m);

			Extents2d extents = new Extents2d(0,0,300,300);


			PartDef partdef = new PartDef(new PartPoly(extents.ToPoly(), null), "New", 1);
			Region2d pp = new Region2d();
			pp.Add(extents.ToPoly());

			double pos = 0.625;
			double dir = 1;

			// Style 1 puts the lead at half the square's perimeter instead of five-eighths. On the
			// 300 square that is 600 along instead of 750.
			if(lstyle == 1)
			{
				pos = 0.5;
			}
			else if(lstyle == 2 || lstyle == 3)
			{
				double dd = Math.Max(l.InLength, l.OutLength);
				if (lstyle == 3)
					dd *= 2;
				// Styles 2 and 3 cut a counter-clockwise hole centred in the square. Its radius is
				// the longer of the two lead lengths, doubled for style 3. The hole is also added
				// to the region so it is filled as a hole.
				Circle2d cir = new Circle2d(150, 150, dd);
				Poly2d cp = cir.ToPoly();
				cp.Direction = Direction.CounterClockwise;
				partdef = new PartDef(new PartPoly(cp, null), "New", 1);
				pos = 0.25;
				pp.Add(cp);
			}

			Compensation comp = ccw ? Compensation.ToolOnLeft : Compensation.ToolOnRight;


			dir = ccw ? 1 : -1;

			if (lstyle == 2 || lstyle == 3)
			{
				dir = -1 * dir;
				comp = ccw ? Compensation.ToolOnRight : Compensation.ToolOnLeft;
			}

			double k = m.MaxToolDiameter * 0.5;
			PrepCut pc = new PrepCut(partdef, CuttingSource.Contour, 0, pos, dir, l, comp, "New");
			PartPoly pl = pc.Cutting(out Poly2d pin, out Poly2d pout, k, k, true);

			// A one-node lead is given a second, equal node so Swell and the extents have a
			// segment to work on.
			if (pin.NodeCount == 1)
				pin.Add(pin.Start);
			if (pout.NodeCount == 1)
				pout.Add(pout.Start);

			Poly2d p1 = pin.Swell(k).Union()[0];
			Poly2d p2 = pout.Swell(k).Union()[0];
			Extents2d extents2 = new Extents2d();
			extents2.Append( pin.Extents );
			extents2.Append( pout.Extents );
			extents2.Append( p1.Extents );
			extents2.Append( p2.Extents );
			if (pp.Count > 1)
				extents2.Append( pp[1].Extents );
			extents2.Offset(m.MaxToolDiameter * 0.5);

			Line2d ld = ClosestPoints2d.PolyPoly(p1, p2);
			Circle2d pcircle = null;
			double pd = CamAPI.DeterminePierceDiameter(m, mat, l.Piercing);
			if(pd > 0)
			{
				pcircle = new Circle2d(pin.Start, pd * 0.5);
				extents2.Append(pcircle.Extents);

                if (pd > m.ToolDiameter)
                {
                    Line2d l1 = ClosestPoints2d.PolyPoly(p2, pcircle.ToPoly());
                    if (l1.Length < ld.Length)
                        ld = l1;
                }
            }
			// A length of Double.MaxValue or more is treated as no measurable gap, so the label is
			// hidden.
			double d = ld.Length;
			if (d >= Double.MaxValue)
			{
			    LeadGap.Value = 0;
			    LeadGap.Visible = false;
			}
			else
			{
				LeadGap.Value = d;
				LeadGap.Visible = true;
			}

			Extents2d area = new Extents2d();
			area.Append(new Extents2d(0, 0, p.Width, p.Height));
			Matrix2d mat1 = Calc.CalcFit(area, 6, extents2) * Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, p.Height);
			pin.Transform(mat1);
			pout.Transform(mat1);
			p1.Transform(mat1);
			p2.Transform(mat1);
			pl.Transform(mat1);
			pp.Transform(mat1);
			ld.Transform(mat1);
			System.Drawing.Graphics g = p.CreateGraphics();
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.Clear(System.Drawing.Color.DarkGray);
			FillRegion(g, pp, ColorUtil.DORROTRAIntToColor(0x75));
			PaintPoly(g, pl.ToPoly(), System.Drawing.Color.DarkMagenta, false, 1);
			PaintPoly(g, pout, System.Drawing.Color.Red, true, 1);
			PaintPoly(g, p2, System.Drawing.Color.Red, false, 1);
			PaintPoly(g, pin, System.Drawing.Color.Blue, true, 1);
			PaintPoly(g,  p1, System.Drawing.Color.Blue, false, 1);

			if (l.Piercing == PiercingType.Circular)
			{
				pcircle.Transform(mat1);
				PaintPoly(g,  pcircle.ToPoly(), System.Drawing.Color.Green, false, 1);
			}
			else if (l.Piercing == PiercingType.Drilling)
			{
				pcircle.Transform(mat1);
				PaintPoly(g,  pcircle.ToPoly(), System.Drawing.Color.LawnGreen, false, 1);
			}

			PaintPoly(g,  ld.ToPoly(), System.Drawing.Color.Yellow, true, 2);
		}

		/// <summary>
		/// Each Validated handler below stores its editor's value in the selected lead, then
		/// redraws without refitting the view.
		/// </summary>
		private void uniEdit7_Validated(object sender, EventArgs e)
		{
			(listBox1.SelectedItem as Lead).Overcut = uniEdit7.Value;
			CalcLead(false);
		}

		private void uniEdit1_Validated(object sender, EventArgs e)
		{
			(listBox1.SelectedItem as Lead).InLength = uniEdit1.Value;
			CalcLead(false);
		}

		private void uniEdit6_Validated(object sender, EventArgs e)
		{
			(listBox1.SelectedItem as Lead).OutLength = uniEdit6.Value;
            // Rechecks the panel1 rule used in UpdateData, since the out-length just changed.
            Material2 m;
            Machine2 machine;
            CamAPI.GetMatMacOrDefault(out m, out machine);
            panel1.Visible = uniEdit6.Value > 0 && uniEdit6.Value < machine.MaxToolDiameter * 0.5;
			CalcLead(false);
		}


		private void uniEdit2_Validated(object sender, EventArgs e)
		{
			(listBox1.SelectedItem as Lead).InRadius = uniEdit2.Value;
			CalcLead(false);
		}

		private void uniEdit5_Validated(object sender, EventArgs e)
		{
			(listBox1.SelectedItem as Lead).OutRadius = uniEdit5.Value;
			CalcLead(false);
		}

		private void uniEdit3_Validated(object sender, EventArgs e)
		{
			(listBox1.SelectedItem as Lead).InAngle = uniEdit3.Value;
			CalcLead(false);
		}

		private void uniEdit4_Validated(object sender, EventArgs e)
		{
			(listBox1.SelectedItem as Lead).OutAngle = uniEdit4.Value;
			CalcLead(false);
		}

		/// <summary>
		/// Runs before Shown. It fills the list, chooses the selection, and applies addifnotexists
		/// before the first zoomed preview.
		/// </summary>
		private void LeadForm_Load(object sender, EventArgs e)
		{
			List<Lead> files = LoadLeads(mactype, leadtype);
			listBox1.Items.Clear();
			Lead fin = null;
			if (selectedlead != null)
				fin = new Lead(selectedlead);
			// An empty or missing file still leaves one default lead of this form's lead type to
			// edit.
			if (files.Count <= 0)
			{
				Lead l = new Lead();
				l.Type = leadtype;
				listBox1.Items.Add(l);
				listBox1.SelectedIndex = 0;
			}
			foreach (Lead l in files)
			{
				// Sorted insertion returns each lead's final index. With several equal names, the
				// last one matched stays selected.
				int i = listBox1.Items.Add(l);
				if (selectedlead != null)
				{
					if (l.Name == selectedlead.Name)
					{
						listBox1.SelectedIndex = i;
					}
				}
			}
			if (listBox1.SelectedIndex < 0 && listBox1.Items.Count > 0)
				listBox1.SelectedIndex = 0;

			if (fin != null && addifnotexists)
			{
				bool found = false;
				foreach (Lead l in files)
				{
					if (l.Name == fin.Name)
					{
						found = true;
						break;
					}
				}

				// A name match means the selection is on that loaded lead. Its Type is copied
				// first so that Equals compares only the other fields.
				if (found)
				{
					Lead nfo = listBox1.Items[listBox1.SelectedIndex] as Lead;
					fin.Type = nfo.Type;
					if (!nfo.Equals(fin))
					{
						fin.Type = LeadType.Generic;
						// Picks the first free suffix. For example, if "Std" differs and "Std_1"
						// exists, the copy is named "Std_2" and typed Generic.
						int i = 1;
						string s;
						while (true)
						{
							s = fin.Name + "_" + i.ToString();
							if (!NameExists(s))
								break;
							i++;
						}
						fin.Name = s;
						int id = listBox1.Items.Add(fin);
						listBox1.SelectedIndex = id;
					}
				}
				else
				{
					int j = listBox1.Items.Add(fin);
					listBox1.SelectedIndex = j;

				}

			}
			CalcLead(true);
		}

		/// <summary>
		/// Runs after Load, so these settings override the designer ones. Non-expert users can view
		/// leads but cannot add, delete, rename or edit them.
		/// </summary>
		private void LeadForm_Shown(object sender, EventArgs e)
		{
			Machine2 m;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out m);
			bool expert = CoreAPI.SystemVariables.ExpertUser;
			button1.Enabled = expert;
			button2.Enabled = expert;
			panel2.Enabled = expert;
			panel3.Enabled = expert;
			textBox1.Enabled = expert;

			uniEdit1.MinValueEnabled = true;
			// The in-length may not fall below the largest tool diameter, replacing the designer's
			// minimum of 0.
			uniEdit1.MinValue = m.MaxToolDiameter;
		}

		/// <summary>
		/// Prompts for the dynamic in-length range in the drawing's units and stores it in
		/// millimetres. The range max becomes InLength and the min becomes DynamicMinLength.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			Material2 m;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out m, out mac);

			Lead l = listBox1.SelectedItem as Lead;
			if (l == null)
				return;

			double max = l.DynamicMax;
			double min = l.DynamicMin;

			bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;

			if (!metric)
			{
				max = UnitConverter.Convert(max, UnitType.Millimeter, UnitType.Inch);
				min = UnitConverter.Convert(min, UnitType.Millimeter, UnitType.Inch);
			}
			// The min is asked first, in the range 0 to 1000. The max prompt then starts at least
			// at the min, and the min is its lower bound.
			if (CoreAPI.GetDouble(ref min, LTF.Min, 0, 1000, "New") != InputResult.OK)
				return;
			if (max < min)
			{
				max = min;
			}
			if (CoreAPI.GetDouble(ref max, LTF.Max, min, 1000, "New") != InputResult.OK)
				return;
			if (!metric)
			{
				max = UnitConverter.Convert(max, UnitType.Inch, UnitType.Millimeter);
				min = UnitConverter.Convert(min, UnitType.Inch, UnitType.Millimeter);
			}
			// Clamps after converting back. For example, in inches a min of 0.05 becomes 1.27 mm,
			// and with MaxToolDiameter 2 both min and a max of 0.06 in (1.524 mm) become 2.
			if (min < mac.MaxToolDiameter)
				min = mac.MaxToolDiameter;
			if (max < min)
				max = min;
			l.InLength = max;
			l.DynamicMinLength = min;
			UpdateData();
			CalcLead(false);
		}

		/// <summary>
		/// Keeps focus in the name box while another lead already has the same name, ignoring case
		/// and spaces. The selected lead's own entry is skipped so an unchanged name passes.
		/// </summary>
		private void textBox1_Validating(object sender, CancelEventArgs e)
		{
			int i = listBox1.SelectedIndex;
			if (i < 0)
				return;
			string name = textBox1.Text.Trim().ToUpper();
			for (int j = 0; j < listBox1.Items.Count; ++j)
			{
				if ((j != i) && (listBox1.Items[j] as Lead).Name.Trim().ToUpper() == name)
				{
					MessageBox.Show(LTF.AlreadyExists);
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// Turning the dimple on forces a fixed in-angle, a quarter-turn out-angle, and zero radii
		/// and out-length, and disables those editors. Turning it off restores the values still
		/// held in the editors, because nothing here changed them.
		/// </summary>
		private void Dimple_CheckedChanged(object sender, EventArgs e)
		{
			uniEdit2.Enabled = !this.Dimple.Checked;
			uniEdit3.Enabled = !this.Dimple.Checked;
			groupBox2.Enabled = !this.Dimple.Checked;
			Lead l = listBox1.SelectedItem as Lead;
			if (this.Dimple.Checked)
			{
				l.Dimpled = this.Dimple.Checked;
				l.InRadius = 0;
				l.InAngle = 1.91986217719376253;
				l.OutLength = 0;
				l.OutAngle = Math.PI * 0.5;
				l.OutRadius = 0;
			}
			else
			{
				l.Dimpled = false;
				l.InRadius = uniEdit2.Value;
				l.InAngle = uniEdit3.Value;
				l.OutLength = uniEdit6.Value;
				l.OutRadius = uniEdit5.Value;
				l.OutAngle = uniEdit4.Value;
			}
			CalcLead(false);
		}

		private void LAuto_CheckedChanged(object sender, EventArgs e)
		{
			CalcLead(false);
		}

		private void LType_SelectedIndexChanged(object sender, EventArgs e)
		{
			CalcLead(true);
		}

		private void LCCW_CheckedChanged(object sender, EventArgs e)
		{
			CalcLead(false);
		}
		/// <summary>
		/// Rebuilds the viewport preview for the selected lead and the current style and direction,
		/// using a copy of the lead so the stored one is untouched. zoom refits the view to the
		/// result.
		/// </summary>
		private void CalcLead(bool zoom)
		{
			if (listBox1.SelectedIndex < 0)
				return;
			Lead l = new Lead(listBox1.SelectedItem as Lead);
			int lstyle = LType.SelectedIndex;
			bool ccw = LCCW.Checked;
			Material2 m;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out m, out mac);

			Extents2d extents = new Extents2d(0, 0, 300, 300);

			PartDef partdef = new PartDef(new PartPoly(extents.ToPoly(), null), "New", 1);
			Region2d pp = new Region2d();
			pp.Add(extents.ToPoly());

			double pos = 0.625;
			double dir = 1;

			if (lstyle == 1)
			{
				pos = 0.5;
			}
			else if (lstyle == 2 || lstyle == 3)
			{
				double dd = Math.Max(l.InLength, l.OutLength);
				if (lstyle == 3)
					dd *= 2;
				Circle2d cir = new Circle2d(150, 150, dd);
				Poly2d cp = cir.ToPoly();
				cp.Direction = Direction.CounterClockwise;
				partdef = new PartDef(new PartPoly(cp, null), "New", 1);
				pos = 0.25;
				pp.Add(cp);
			}

			// The tool runs on the lead's side: on the right of counter-clockwise travel round the
			// counter-clockwise square (ccw is tool on the right, as the edit part form gives it).
			Compensation comp = ccw ? Compensation.ToolOnRight : Compensation.ToolOnLeft;

			// dir is +1 for the counter-clockwise choice. Styles 2 and 3 flip both dir and the
			// tool side, since they cut the counter-clockwise hole instead of the square.
			dir = ccw ? 1 : -1;

			if (lstyle == 2 || lstyle == 3)
			{
				dir = -1 * dir;
				comp = ccw ? Compensation.ToolOnLeft : Compensation.ToolOnRight;
			}

			// The bands and arrows are at least 0.1 wide. For example, a 0.1 tool gives 0.05,
			// which is raised to 0.1.
			double kerf = mac.ToolDiameter * 0.5;
			if (kerf < 0.1)
				kerf = 0.1;
			PrepCut pc = new PrepCut(partdef, CuttingSource.Contour, 0, pos, dir, l, comp, "New");

			PartPoly pl = pc.Cutting(out Poly2d pin, out Poly2d pout, kerf, kerf, true);

			if (pin.NodeCount == 1)
				pin.Add(pin.Start);
			if (pout.NodeCount == 1)
				pout.Add(pout.Start);

			Poly2d p1;
			// For circular piercing the in-band is just a kerf-radius circle at the lead-in's end,
			// not the swollen lead-in.
			if (l.Piercing == PiercingType.Circular)
			{
				Circle2d c = new Circle2d(pin.End, kerf);
				p1 = c.ToPoly();
			}
			else
			{
				p1 = pin.Swell(kerf).Union()[0];
			}
			Poly2d p2 = pout.Swell(kerf).Union()[0];

			Poly2d ar1 = CreateArrow(pin, Math.Max(0.4, kerf));
			Poly2d ar2 = CreateArrow(pout, Math.Max(0.4, kerf));
			Extents2d extents2 = new Extents2d();
			extents2.Append(pin.Extents);
			extents2.Append(pout.Extents);
			extents2.Append(p1.Extents);
			extents2.Append(p2.Extents);
			if (pp.Count > 1)
				extents2.Append(pp[1].Extents);

			// The gap is the closest distance between the in-band and the out-band. A pierce
			// circle wider than the tool can replace it when the circle comes closer to the
			// out-band.
			Line2d ld = ClosestPoints2d.PolyPoly(p1, p2);

			Circle2d pcircle = null;
			double pd = CamAPI.DeterminePierceDiameter(mac, m, l.Piercing);
			if (pd > 0)
			{
				pcircle = new Circle2d(pin.Start, pd * 0.5);
				extents2.Append(pcircle.Extents);
                if (pd > mac.ToolDiameter)
                {
                    Line2d l1 = ClosestPoints2d.PolyPoly(p2, pcircle.ToPoly());
                    if (l1.Length < ld.Length)
                        ld = l1;
                }
            }
			extents2.Offset(kerf);

			double d = ld.Length;
			Poly2d ppl = pl.ToPoly();
			// Splits the cut path in half. When the second half comes within 0.001 of the path's
			// start, the cut is taken to cross back over its start, and the gap is shown as zero.
			var sp = ppl.Split(0.5);
			bool hasovercutleft = sp[1].Distance(ppl.Start) > 0.001;
			Path_overcut = null;
			// The overcut stretch is drawn only when it is longer than 0.001; otherwise
			// Path_overcut stays null.
			Poly2d p3 = GetOvercutPoly(sp);
			if (p3.Length > 0.001)
			{
				Path_overcut = DirectDrawUtil.ToPath(p3);
			}

			if (d >= Double.MaxValue)
			{
				LeadGap.Value = 0;
				LeadGap.Visible = false;
			}
			else if(!hasovercutleft)
			{
				ld.Length = 0;
				LeadGap.Value = 0;
				LeadGap.Visible = true;
			}
			else
			{
				LeadGap.Value = d;
				LeadGap.Visible = true;
			}

            // These cached paths are read by RedrawWorld, so they must be rebuilt here before
            // FlagRedraw asks for a repaint.
            Path_prt = DirectDrawUtil.ToPath(pp);
			Path_cutpoly = DirectDrawUtil.ToPath(pl.ToPoly());
			Path_plout = DirectDrawUtil.ToPath(pout);
			Path_arrowout = DirectDrawUtil.ToPath(ar2);
			Path_plout2 = DirectDrawUtil.ToPath(p2);
			Path_plin = DirectDrawUtil.ToPath(pin);
			Path_arrowin = DirectDrawUtil.ToPath(ar1);
			Path_plin2 = DirectDrawUtil.ToPath(p1);
			Path_cl = DirectDrawUtil.ToPath(ld.ToPoly());
			if (!LeadGap.Visible)
				Path_cl = null;
			if (l.Piercing == PiercingType.Circular || l.Piercing == PiercingType.Drilling)
				Path_circle = DirectDrawUtil.ToPath(pcircle.ToPoly());
			else
				Path_circle = null;

		    Path_bb = extents2;
			if (zoom)
				trippleBufferViewport1.ZoomBox(Path_bb);

            trippleBufferViewport1.FlagRedraw(false, false);
		}

        /// <summary>
        /// Builds a chevron at the path's halfway point. Its arms go back from the tangent angle
        /// par by 135 degrees on each side, so the tip points along the direction of travel. A
        /// zero-length path gives two equal points.
        /// </summary>
        private Poly2d CreateArrow(Poly2d pl, double d)
        {
            double par;
            Point2d mid = pl.Eval(0.5, out par);
            Point2d l1 = mid.Polar(par - Math.PI * 0.5 - Math.PI * 0.25, d);
            Point2d r1 = mid.Polar(par + Math.PI * 0.5 + Math.PI * 0.25, d);
            Poly2d result = new Poly2d();
            if (pl.Length <= 0)
            {
                result.Add(mid);
                result.Add(mid);
                return result;
            }
            result.Add(l1);
            result.Add(mid);
            result.Add(r1);
            return result;
        }

        /// <summary>
        /// Takes a stretch of the second half starting at the parameter closest to the first half's
        /// start; SubPoly receives par1 and 1 - par1.
        /// </summary>
        Poly2d GetOvercutPoly(List<Poly2d> cpls)
        {
			double par1 = cpls[1].Param(cpls[1].ClosestPoint(cpls[0].Start));
			return cpls[1].SubPoly(par1, 1 - par1);
        }

		/// <summary>
		/// Screen-ready geometry written by CalcLead and read by RedrawWorld. Path_prt stays null
		/// until the first CalcLead runs, and redraw paints nothing before then.
		/// </summary>
		GFXPath Path_prt, Path_cutpoly, Path_plout, Path_arrowout, Path_plout2, Path_plin, Path_arrowin, Path_plin2, Path_cl, Path_overcut, Path_circle;
		Extents2d Path_bb;
        /// <summary>
        /// Paints in layers: the part fill, the red cut path, dashed lead centrelines, solid kerf
        /// bands with arrows, the pierce circle, then the yellow gap and overcut marks on top.
        /// </summary>
        private void trippleBufferViewport1_RedrawWorld(object sender, RedrawEventArgsUC e)
        {
			Lead l = new Lead(listBox1.SelectedItem as Lead);
			if (Path_prt == null)
                return;

			e.Painter.AntiGrain = true;

			// The lead-in and lead-out use the same colour numbers, 104 and 200, as the GDI+
			// drawing.
			e.Painter.Color = ColorUtil.DORROTRAIntToRGB(0x75);
			e.Painter.FillPathT(Path_prt);
			e.Painter.Color = 0xFF0000;
			e.Painter.LineWidth = 2;
			e.Painter.DrawPathT(Path_cutpoly);
            e.Painter.Color = ColorUtil.DORROTRAIntToRGB(200);
            e.Painter.LineWidth = 3;
			e.Painter.LineStyle = Turtle.LineStyle.Dashed;
			e.Painter.LineStyleDashes = new double[] { 3, 3 };
			e.Painter.DrawPathT(Path_plout);
			e.Painter.Color = ColorUtil.DORROTRAIntToRGB(104);
			e.Painter.DrawPathT(Path_plin);
            e.Painter.LineWidth = 2;
			e.Painter.LineStyle = LineStyle.Solid;
			e.Painter.Color = ColorUtil.DORROTRAIntToRGB(200);
			e.Painter.DrawPathT(Path_plout2);
			e.Painter.DrawPathT(Path_arrowout);
			e.Painter.LineWidth = 2;
			e.Painter.Color = ColorUtil.DORROTRAIntToRGB(104);
			e.Painter.LineStyle = Turtle.LineStyle.Solid;
			e.Painter.DrawPathT(Path_plin2);
			e.Painter.DrawPathT(Path_arrowin);

			if (l.Piercing == PiercingType.Circular)
			{
				e.Painter.Color = 0x008000;
				e.Painter.DrawPathT(Path_circle);
			}
			else if (l.Piercing == PiercingType.Drilling)
			{
				e.Painter.Color = 0x7CFC00;
				e.Painter.DrawPathT(Path_circle);
			}
			if (Path_cl != null)
			{
				e.Painter.Color = 0xFFFF00;
				e.Painter.LineStyle = Turtle.LineStyle.Dashed;
				e.Painter.LineStyleDashes = new double[] { 1, 2 };
				e.Painter.DrawPathT(Path_cl);
			}
			if (Path_overcut != null)
			{
				e.Painter.Color = 0xFFFF00;
				e.Painter.LineStyle = Turtle.LineStyle.Solid;
				e.Painter.LineWidth = 2;
				e.Painter.DrawPathT(Path_overcut);
			}

		}

        /// <summary>
        /// A left click cycles the style 0→1→2→3→0; the index change itself redraws and refits. A
        /// right click only refits the view.
        /// </summary>
        private void trippleBufferViewport1_MouseDown(object sender, MouseEventArgs e)
        {
			if(e.Button == MouseButtons.Left)
			{
				this.LType.SelectedIndex = (this.LType.SelectedIndex + 1) % 4;
			}
			else if( e.Button == MouseButtons.Right )
			{
				CalcLead(true);
			}
        }

        /// <summary>
        /// A middle double-click also refits the view to the current preview.
        /// </summary>
        private void trippleBufferViewport1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
			if(e.Button == MouseButtons.Middle)
			{
				CalcLead(true);
			}
        }

        private void uniEdit6_Validating(object sender, CancelEventArgs e)
        {

        }
    }
}
