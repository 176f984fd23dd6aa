/*
 * Lets the user edit the tool layout of prep cuts, where each tool is an active flag paired with
 * an offset. The layout can be edited by hand in a ToolSetupControl, shifted, spaced evenly or
 * generated by AutoTools from repeated copies of a contour. The list constructor maps each PrepCut
 * to its entity node. SelectPrepCut then uses that map to set the shared pc and prt fields, which
 * every edit handler writes back to. After each change the code calls InvalidateCache on the prep
 * cut, Uncache on the part and then redraws. A handler on the global world-redraw event paints the
 * selected cut's path and its ghost copies; it is subscribed in the constructors and removed in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public class ToolpathToolSetupForm : Form
	{
		private IContainer components;

		private ToolSetupControl toolSetupControl1;

		private Panel panel1;

		private Button button1;

		private CheckBox checkBox1;

		private Button button3;

		private Button button4;

		private ListBox listBox1;

		private Button button6;

		private Button button5;

		private Button button2;

		private Button button7;

		private GroupBox groupBox1;

		private ToolTip toolTip1;

		/// <summary>
		/// Filled only by the list constructor; Load lists its prep cuts, and button3/button4
		/// restrict the user's pick to its nodes.
		/// </summary>
		private List<Pair<PrepCut, LinkListNode<Entity>>> AllPreps = new List<Pair<PrepCut, LinkListNode<Entity>>>();
		/// <summary>
		/// Maps each prep cut to its node, whose Data is read as the EntityPart; a prep cut
		/// appearing twice keeps its last node.
		/// </summary>
		private Dictionary<PrepCut,LinkListNode<Entity>> Dict = new Dictionary<PrepCut, LinkListNode<Entity>>();
		/// <summary>
		/// The prep cut currently being edited, together with its part in prt; SelectPrepCut
		/// replaces both.
		/// </summary>
		private PrepCut pc;

		private EntityPart prt;

		/// <summary>
		/// With this constructor AllPreps and Dict stay empty, so the list box is empty and the
		/// redraw handler returns before drawing.
		/// </summary>
		public ToolpathToolSetupForm(PrepCut pc, EntityPart prt, bool  showapply)
		{
			InitializeComponent();
			Translator.TranslateControl(this);
			this.pc = pc;
			this.prt = prt;
			button3.Visible = showapply;
			button4.Visible = true;
			// Dispose removes this handler with an equal delegate; without that, the static event
			// would keep the form alive.
			SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
		}

		/// <summary>
		/// Paints the selected prep cut's cutting path in part coordinates, 4 wide in yellow, then
		/// a copy of it for each ghost transform.
		/// </summary>
		void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
		{
			///draw tool path
			if (listBox1.SelectedItem == null) return;
			PrepCut PC = listBox1.SelectedItem as PrepCut;

			if (PC == null) return;
			Matrix2d m = (Dict[PC].Data as EntityPart).Matrix;
			Poly2d PP, po;

			// The returned path is kept, replacing whatever Cutting wrote into PP through its out
			// parameter.
			PP = PC.Cutting(out PP, out po, 0, 0, false).ToPoly();
			PP.Transform(m);

			e.painter.LineWidth = 4;
			e.painter.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Yellow);
			e.painter.DrawPathT(DirectDrawUtil.ToPath(PP));

			// Ghosts are drawn only for a path longer than 0.001 and a cut with at least one tool.
			if(PP.IsLongerThan(0.001) && PC.Tools.Count>0) foreach (Matrix2d t in PC.GetGhostTransforms())
			{
				Poly2d p = new Poly2d(PP);
				p.Transform(t);
				e.painter.DrawPathT(DirectDrawUtil.ToPath(p));
			}
			
			// Resets the width so later drawing on the shared painter is not affected.
			e.painter.LineWidth = 1;
		}

		public ToolpathToolSetupForm(List<Pair<PrepCut, LinkListNode<Entity>>> preps)
		{
			InitializeComponent();
			Translator.TranslateControl(this);
			AllPreps = preps;
			foreach (Pair<PrepCut, LinkListNode<Entity>> p in AllPreps)
			{
				Dict[p.First] = p.Second;
			}
			button3.Visible = true;
			button4.Visible = true;
			SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);

		}

		/// <summary>
		/// Shows the form modelessly over the main form and pumps messages until DialogResult
		/// becomes OK or Cancel; FormClosing turns None into Cancel, so closing the form ends the
		/// loop and disposal unhooks the redraw handler.
		/// </summary>
		public static void Apply(List<Pair<PrepCut, LinkListNode<Entity>>> preps)
		{
			using (ToolpathToolSetupForm f = new ToolpathToolSetupForm(preps))
			{
				f.Owner = Program.MainForm;
				f.Show();
				while (f != null)
				{
					Application.DoEvents();
					if (f.DialogResult == DialogResult.OK) return;
					if (f.DialogResult == DialogResult.Cancel) return;
				}
			}
		}
		public static void Apply(PrepCut pc,EntityPart prt, bool showapply=false)
		{
			using (ToolpathToolSetupForm f = new ToolpathToolSetupForm(pc,prt, showapply))
			{
				f.Owner = Program.MainForm;
				f.Show();
				while (f != null)
				{
					Application.DoEvents();
					if (f.DialogResult == DialogResult.OK) return;
					if (f.DialogResult == DialogResult.Cancel) return;
				}
			}
		}

		/// <summary>
		/// The slot count is at least the machine's ToolQuantity and covers the highest tool
		/// already used by the part; for example, ToolQuantity 5 and LastTool 6 give 7 slots.
		/// </summary>
		private void toolSetupControl1_Load(object sender, EventArgs e)
		{
			Material2 m;
			Machine2 c;
			CamAPI.GetMatMacOrDefault(out m, out c);

			int quant = c.ToolQuantity;
			if (prt != null)
				quant = Math.Max(c.ToolQuantity, prt.Tools.LastTool + 1);

			toolSetupControl1.MinDistance = c.ToolMinDistance;
			toolSetupControl1.MaxDistance = c.ToolMaxDistance;
			toolSetupControl1.ToolDistance = c.ToolDistance;
			toolSetupControl1.Quantity = quant;

			// A cut with no tools starts with slot 0 active; otherwise its pairs are copied into
			// the control slot by slot.
			if (pc == null || pc.Tools.Count <= 0)
				toolSetupControl1.Activate(0, true);
			else
			{
				for (int i = 0; i < pc.Tools.Count; i++)
				{
					toolSetupControl1.Tools[i] = new Pair<bool, double>(pc.Tools[i].First, pc.Tools[i].Second);
				}
			}

			toolSetupControl1.DistBtnClicked += new ToolSetupControl.DistBtnClickedHandler(ToolSetupControl1_DistBtnClicked);
			toolSetupControl1.ToolsModifed += new ToolSetupControl.ToolsModifiedHandler(ToolSetupControl1_ToolsModifed);

			// Selecting index 0 here fires SelectedIndexChanged as well, and SelectPrepCut is then
			// called again explicitly.
			foreach (var v in AllPreps)
				listBox1.Items.Add(v.First);
			if (listBox1.Items.Count > 0)
			{
				listBox1.SelectedIndex = 0;
				SelectPrepCut();
			}
		}

		/// <summary>
		/// The selected item must be a key of Dict; the control is reloaded from its tools and the
		/// view redrawn so that the handler paints the new selection.
		/// </summary>
		void SelectPrepCut()
		{
			pc = listBox1.SelectedItem as PrepCut;
			prt = Dict[pc].Data as EntityPart;

			toolSetupControl1.SetTools(pc.Tools);
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Copies the control's tools as new pairs, so the prep cut does not share pair objects
		/// that the control later mutates.
		/// </summary>
		void ToolSetupControl1_ToolsModifed(object sender, EventArgs e)
		{
			pc.Tools.Clear();
			foreach (var v in toolSetupControl1.Tools)
				pc.Tools.Add(new Pair<bool, double>(v.First, v.Second));
			pc.InvalidateCache();
			prt.Part.Uncache();
			
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Hides the form while the user picks a distance in the drawing; on OK the value goes to
		/// the slots named by the event. Any exception is discarded, and the form is shown again in
		/// finally.
		/// </summary>
		void ToolSetupControl1_DistBtnClicked(object sender, TSEventArgs e)
		{
			Visible = false;
			try
			{
				toolSetupControl1.Capture = false;
				CoreAPI.FocusDrawingPanel();
				double d;
				if (CoreAPI.GetDist(out d, null, LTF.SpecifyDistance, null, null) == InputResult.OK)
				{
					toolSetupControl1.SetDist(d, e.type, e.idx1, e.idx2);
				}
			}
			catch{ }
			finally
			{
				Visible = true;
			}
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			toolSetupControl1.SpaceInactiveEqual = checkBox1.Checked;
		}

		/// <summary>
		/// Spaces the tools of every listed prep cut with SpaceEqual, using the control's
		/// MinDistance, before closing.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			foreach (PrepCut PC in listBox1.Items)
			{
				SpaceEqual(PC.Tools, toolSetupControl1.MinDistance);
				PC.InvalidateCache();
				(Dict[PC].Data as EntityPart).Part.Uncache();
			}
			Close();
		}

		private void ToolpathToolSetupForm_Shown(object sender, EventArgs e)
		{
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Copies the current layout onto each prep cut the user picks from the AllPreps nodes. The
		/// redraw handler is detached during the pick and reattached afterwards.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			Visible = false;
			try
			{
				SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
				Set<LinkListNode<Entity>> set = new Set<LinkListNode<Entity>>();
				foreach (var p in AllPreps)
					set.Add(p.Second);
				List<Pair<PrepCut, LinkListNode<Entity>>> preps = CamAPI.SelectPrepCuts(set);
				foreach (Pair<PrepCut, LinkListNode<Entity>> p in preps)
				{
					p.First.Tools.Clear();
					foreach (Pair<bool, double> pa in toolSetupControl1.Tools)
						p.First.Tools.Add(new Pair<bool, double>(pa.First, pa.Second));
					p.First.InvalidateCache();
					(p.Second.Data as EntityPart).Part.Uncache();
				}
				SystemEvents.OnRedrawWorld+=new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
				
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}
			catch{ }
			finally
			{
				Visible = true;
				SelectPrepCut();
			}
		}

		/// <summary>
		/// Like button3, but each picked prep cut gets its own layout from AutoTools.
		/// SelectPrepCuts2 fills idxs with the contour indices chosen for each node.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			Visible = false;
			try
			{
				SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				Set<LinkListNode<Entity>> set = new Set<LinkListNode<Entity>>();
				foreach (var p in AllPreps)
					set.Add(p.Second);

				Dictionary<LinkListNode<Entity>,List<int>> idxs = new Dictionary<LinkListNode<Entity>, List<int>>();

				List<Pair<PrepCut, LinkListNode<Entity>>> preps = CamAPI.SelectPrepCuts2(idxs, set);
				foreach (Pair<PrepCut, LinkListNode<Entity>> p in preps)
				{
					List<Pair<bool, double>> tools = AutoTools(p.First,p.Second,idxs[p.Second]);
					p.First.Tools.Clear();
					foreach (Pair<bool, double> pa in tools)
						p.First.Tools.Add(new Pair<bool, double>(pa.First, pa.Second));
					p.First.InvalidateCache();
					(p.Second.Data as EntityPart).Part.Uncache();
				}
				SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);

				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}
			catch { }
			finally
			{
				Visible = true;
				SelectPrepCut();
			}
		}

		/// <summary>
		/// Finds copies of the cut's contour that are identical after translation and lie in the
		/// machine's tool direction from it. It places an active tool at the distance of each
		/// successive copy while the gap stays within [mindis, maxdis), then pads the list with
		/// inactive tools.
		/// </summary>
		private List<Pair<bool, double>> AutoTools(PrepCut c, LinkListNode<Entity> n, List<int> cntridxs)
		{
			List<Pair<bool,double>> tools=new List<Pair<bool, double>>();
			Material2 m;
			Machine2 mc;
			CamAPI.GetMatMacOrDefault(out m, out mc);
			double mindis = mc.ToolMinDistance, maxdis = mc.ToolMaxDistance;
			int toolspace = mc.ToolQuantity;
			ToolDirection tooldir = mc.ToolDirection;
			EntityPart entpart = n.Data as EntityPart;
			PartPoly pp = c.GetPoly();
			tools.Add(new Pair<bool, double>(true, 0));
			Poly2d poly = pp.ToPoly();
			poly.Transform(entpart.Matrix);
			// The source contour's bounding-box centre in part coordinates is the reference for
			// every distance below.
			Point2d centre = poly.Extents.Center;
			List<Poly2d> shortpolys = new List<Poly2d>();
			List<PartPoly> serchpolys = new List<PartPoly>();
			if (c.Source == CuttingSource.OtherObject)
			{
				foreach (PartPoly v in entpart.Part.Part.OtherObjects)
				{
					serchpolys.Add(v);
				}
			}
			else
			{
				foreach (PartPoly v in entpart.Part.Part.Geometry)
				{
					serchpolys.Add(v);
				}
			}
			for (int i = 0; i < serchpolys.Count; i++)
			{
				// The index refers to the position in OtherObjects or Geometry, depending on the
				// cut's source.
				if (!cntridxs.Contains(i)) continue;
				Poly2d pl2 = serchpolys[i].ToPoly();
				pl2.Transform(entpart.Matrix);
				Point2d cpnt = pl2.Extents.Center;
				double dx = cpnt.x - centre.x, dy = cpnt.y - centre.y;
				if (tooldir == ToolDirection.LeftToRight)///y same,x bigger,and equal
				{
					// The strict x comparison excludes the source contour itself. The candidate is
					// moved back onto the source centre and compared with a tolerance of 0.0001.
					if (Calc.Equals(dy, 0) && cpnt.x > centre.x)
					{
						Poly2d pl3 = new Poly2d(pl2);
						pl3.Translate(-dx, -dy);
						if (GeometryMatcher.IdenticalPolys(pl3, poly, 0.0001))
						{
							shortpolys.Add(pl2);
						}
					}
				}
				else if (tooldir == ToolDirection.RightToLeft)
				{
					if (Calc.Equals(dy, 0) && cpnt.x < centre.x)
					{
						Poly2d pl3 = new Poly2d(pl2);
						pl3.Translate(-dx, -dy);
						if (GeometryMatcher.IdenticalPolys(pl3, poly, 0.0001))
						{
							shortpolys.Add(pl2);
						}
					}
				}
				else if (tooldir == ToolDirection.BottomToTop)
				{
					if (Calc.Equals(dx, 0) && cpnt.y > centre.y)
					{
						Poly2d pl3 = new Poly2d(pl2);
						pl3.Translate(-dx, -dy);
						if (GeometryMatcher.IdenticalPolys(pl3, poly, 0.0001))
						{
							shortpolys.Add(pl2);
						}
					}
				}
				else if (tooldir == ToolDirection.TopToBottom)
				{
					if (Calc.Equals(dx, 0) && cpnt.y < centre.y)
					{
						Poly2d pl3 = new Poly2d(pl2);
						pl3.Translate(-dx, -dy);
						if (GeometryMatcher.IdenticalPolys(pl3, poly, 0.0001))
						{
							shortpolys.Add(pl2);
						}
					}
				}
			}
			// Sorts the copies nearest-first along the tool direction, by leading bounding-box
			// edge.
			if (tooldir == ToolDirection.LeftToRight)
			{
				shortpolys.Sort(delegate(Poly2d a, Poly2d b) {
					return a.Extents.Left.CompareTo(b.Extents.Left);
				});
			}
			else if (tooldir == ToolDirection.RightToLeft)
			{
				shortpolys.Sort(delegate(Poly2d a, Poly2d b)
				{
					return b.Extents.Right.CompareTo(a.Extents.Right);
				});
			}
			else if (tooldir == ToolDirection.BottomToTop)
			{
				shortpolys.Sort(delegate(Poly2d a, Poly2d b)
				{
					return a.Extents.Bottom.CompareTo(b.Extents.Bottom);
				});
			}
			else if (tooldir == ToolDirection.TopToBottom)
			{
				shortpolys.Sort(delegate(Poly2d a, Poly2d b)
				{
					return b.Extents.Top.CompareTo(a.Extents.Top);
				});
			}
			// Since precen is set to nextcen just before nextcen++, tc is always 1 and avg is the
			// gap from the previous placed tool. For example, with mindis 100, maxdis 500 and
			// copies at 300, 600 and 1200, tools are placed at 300 and 600, and the gap of 600
			// stops the walk.
			int nextcen = 1;
			int precen = 0;
			double predis = 0;
			bool b1 = false;
			foreach (var v in shortpolys)
			{
				// Copies share the source's row or column, so this straight-line distance is the
				// offset along the tool axis.
				double d = centre.Distance(v.Extents.Center);
				while (nextcen < toolspace)
				{
					double dis = d - predis;
					int tc = nextcen - precen;
					double avg = dis / tc;
					if (avg < mindis)
					{
						b1 = true;
						break;
					}
					else if (avg < maxdis)
					{
						/////布刀
						tools.Add(new Pair<bool, double>(true, d));//follow idx
						precen = nextcen;
						predis = d;
						nextcen++;
						break;
					}
					else
					{
						b1 = true;
						break;
					}
				}
				if (b1) break;
			}
			// If only the base tool at 0 remains, no copy qualified and an empty layout is
			// returned.
			if (tools.Count == 1)
			{
				tools.Clear();
			}
			else while (tools.Count<toolspace) 
			{
					// Continuing the example with ToolQuantity 5, the inactive tools are placed at
					// 700 and 800.
					tools.Add(new Pair<bool, double>(false, tools[tools.Count - 1].Second + mindis));//follow last true
			}
			return tools;
		}

		/// <summary>
		/// Ensures the Apply loop sees a final result however the form is closed.
		/// </summary>
		private void ToolpathToolSetupForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.None)
				DialogResult = DialogResult.Cancel;
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex < 0)
				return;
			SelectPrepCut();
		}

		/// <summary>
		/// Shifts the layout one slot toward the end, refusing when the last slot is active. An
		/// inactive tool at 0 is inserted first, and each gap below the minimum pushes all later
		/// tools. For example, with a minimum of 100, (T,0),(F,100),(F,200) becomes
		/// (F,0),(T,100),(F,200).
		/// </summary>
		private void button6_Click(object sender, EventArgs e)
		{
			panel1.Focus();
			if (pc.Tools[pc.Tools.Count - 1].First) return;
			List<Pair<bool, double>> tools = new List<Pair<bool, double>>();
			tools.Add(new Pair<bool, double>(false, 0));
			for (int i = 0; i < pc.Tools.Count - 1; i++)
			    tools.Add(new Pair<bool, double>(pc.Tools[i].First, pc.Tools[i].Second));
			double mindis = toolSetupControl1.MinDistance;
			for(int i=1;i<tools.Count;i++){
				double dis=tools[i].Second-tools[i-1].Second;
				if (dis<mindis)
				{
					double off=mindis-dis;
					for (int j = i; j < tools.Count; j++)
					{
						tools[j].Second += off;
					}
				}
			}
			pc.Tools = tools;
			for (int i = 0; i < pc.Tools.Count; i++)
			{
				toolSetupControl1.Tools[i] = new Pair<bool, double>(pc.Tools[i].First, pc.Tools[i].Second);
			}
			toolSetupControl1.Refresh();
			pc.InvalidateCache();
			prt.Part.Uncache();
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// Before the first active tool, every slot, including that tool, is set to j*mindistance.
		/// Between two active tools the slots are spread evenly, and after the last one they step
		/// by mindistance. For example, [F,T,F,F,T(700),F] with 100 gives 0,100,300,500,700,800.
		/// </summary>
		private void SpaceEqual(List<Pair<bool,double>> Tools,double mindistance)
		{
			int i1 = -1;
			for (int i = 0; i < Tools.Count; i++)
			{
				if (Tools[i].First)
				{
					if (i1 >= 0)
					{
						double avg = (Tools[i].Second - Tools[i1].Second) / (i - i1);
						for (int j = i1 + 1; j < i; j++)
						{
							Tools[j].Second = Tools[j - 1].Second + avg;
						}
					}
					else
					{
						for (int j = 0; j <= i; j++)
							Tools[j].Second = j * mindistance;
					}
					i1 = i;
				}
			}
			for (int j = i1+1; j < Tools.Count; j++)
				Tools[j].Second = Tools[j-1].Second + mindistance;
		}

		/// <summary>
		/// Shifts the layout one slot toward the start, refusing when slot 0 is active. It rebases
		/// so that the new first tool is at 0 and pushes gaps up to the minimum. For example,
		/// (F,0),(T,150),(F,300) with 100 becomes (T,0),(F,150),(F,250).
		/// </summary>
		private void button5_Click(object sender, EventArgs e)
		{
			panel1.Focus();
			if (pc.Tools[0].First) return;
			List<Pair<bool, double>> tools = new List<Pair<bool, double>>();
			for (int i = 1; i < pc.Tools.Count; i++)
				tools.Add(new Pair<bool, double>(pc.Tools[i].First, pc.Tools[i].Second));
			tools.Add(new Pair<bool, double>(false, 0));
			double firstdis = -tools[0].Second;
			for (int i = 0; i < tools.Count; i++)
				tools[i].Second += firstdis;

			double mindis = toolSetupControl1.MinDistance;
			
			for (int i = 1; i < tools.Count; i++)
			{
				double dis = tools[i].Second - tools[i - 1].Second;
				if (dis < mindis)
				{
					double off = mindis - dis;
					for (int j = i; j < tools.Count; j++)
					{
						tools[j].Second += off;
					}
				}
			}
			pc.Tools = tools;
			for (int i = 0; i < pc.Tools.Count; i++)
			{
				toolSetupControl1.Tools[i] = new Pair<bool, double>(pc.Tools[i].First, pc.Tools[i].Second);
			}
			toolSetupControl1.Refresh();
			pc.InvalidateCache();
			prt.Part.Uncache();
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// The list is owner-drawn, showing each item's 1-based position followed by its Name, in
		/// highlight text when selected.
		/// </summary>
		private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			int i = e.Index;
			if (i < 0) return;
			PrepCut pc = listBox1.Items[i] as PrepCut;
			if (pc == null) return;
			Brush b=SystemBrushes.ControlText;
			if((e.State&DrawItemState.Selected)>0)
				b = SystemBrushes.HighlightText;
			e.Graphics.DrawString("" + (i + 1).ToString() + "" + pc.Name, e.Font, b, e.Bounds);
		}

		/// <summary>
		/// Delegates even spacing to the control itself, then repaints it.
		/// </summary>
		private void button2_Click_1(object sender, EventArgs e)
		{
			panel1.Focus();
			toolSetupControl1.SpaceEqual();
			toolSetupControl1.Invalidate();
		}

		/// <summary>
		/// Auto-generates the current cut's layout against every contour of its part. The part is
		/// wrapped in a new node because AutoTools reads only node.Data. The control's slots are
		/// then rebuilt the same way Load builds them.
		/// </summary>
		private void button7_Click(object sender, EventArgs e)
		{
			panel1.Focus();
			if (pc == null) return;
			pc.Tools.Clear();
			LinkListNode<Entity> node = new LinkListNode<Entity>();
			node.Data = prt;
			List<int> polyidxs = new List<int>();
			if (pc.Source == CuttingSource.OtherObject)
			{
				for(int i=0;i<prt.Part.Part.OtherObjects.Count;i++){
					polyidxs.Add(i);
				}
			}
			else
			{
				for (int i = 0; i < prt.Part.Part.Geometry.Count; i++)
				{
					polyidxs.Add(i);
				}
			}

			foreach (Pair<bool,double> v in AutoTools(pc,node,polyidxs))
				pc.Tools.Add(new Pair<bool, double>(v.First, v.Second));
			pc.InvalidateCache();
			prt.Part.Uncache();

			Material2 m;
			Machine2 c;
			CamAPI.GetMatMacOrDefault(out m, out c);

			int quant = c.ToolQuantity;
			if (prt != null)
				quant = Math.Max(c.ToolQuantity, prt.Tools.LastTool + 1);
			toolSetupControl1.Tools.Clear();
			toolSetupControl1.Quantity = quant;

			if (pc == null || pc.Tools.Count <= 0)
				toolSetupControl1.Activate(0, true);
			for (int i = 0; i < pc.Tools.Count; i++)
			{
				toolSetupControl1.Tools[i] = new Pair<bool, double>(pc.Tools[i].First, pc.Tools[i].Second);
			}
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// Detaches from the static redraw event before the usual component disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: panel1 holds the list and editing buttons, and groupBox1 holds button3
		/// and button4. button1 serves as both the accept and the cancel button.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolpathToolSetupForm));
			panel1 = new System.Windows.Forms.Panel();
			button7 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			button6 = new System.Windows.Forms.Button();
			button5 = new System.Windows.Forms.Button();
			listBox1 = new System.Windows.Forms.ListBox();
			button4 = new System.Windows.Forms.Button();
			checkBox1 = new System.Windows.Forms.CheckBox();
			button3 = new System.Windows.Forms.Button();
			button1 = new System.Windows.Forms.Button();
			groupBox1 = new System.Windows.Forms.GroupBox();
			toolSetupControl1 = new ToolSetupControl();
			toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			panel1.SuspendLayout();
			groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			panel1.BackColor = System.Drawing.SystemColors.ControlLight;
			panel1.Controls.Add(groupBox1);
			panel1.Controls.Add(button7);
			panel1.Controls.Add(button2);
			panel1.Controls.Add(button6);
			panel1.Controls.Add(button5);
			panel1.Controls.Add(listBox1);
			panel1.Controls.Add(checkBox1);
			panel1.Controls.Add(button1);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// button7
			// 
			resources.ApplyResources(button7, "button7");
			button7.FlatAppearance.BorderSize = 0;
			button7.Image = StdBtnIcons.Auto;
			button7.Name = "button7";
			toolTip1.SetToolTip(button7, resources.GetString("button7.ToolTip"));
			button7.UseVisualStyleBackColor = true;
			button7.Click += new System.EventHandler(this.button7_Click);
			// 
			// button2
			// 
			resources.ApplyResources(button2, "button2");
			button2.FlatAppearance.BorderSize = 0;
			button2.Image = StdBtnIcons.PickDistance;
			button2.Name = "button2";
			toolTip1.SetToolTip(button2, resources.GetString("button2.ToolTip"));
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(this.button2_Click_1);
			// 
			// button6
			// 
			resources.ApplyResources(button6, "button6");
			button6.FlatAppearance.BorderSize = 0;
			button6.Image = StdBtnIcons.stdbtn_right;
			button6.Name = "button6";
			toolTip1.SetToolTip(button6, resources.GetString("button6.ToolTip"));
			button6.UseVisualStyleBackColor = true;
			button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// button5
			// 
			resources.ApplyResources(button5, "button5");
			button5.FlatAppearance.BorderSize = 0;
			button5.Image = StdBtnIcons.stdbtn_left;
			button5.Name = "button5";
			toolTip1.SetToolTip(button5, resources.GetString("button5.ToolTip"));
			button5.UseVisualStyleBackColor = true;
			button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// listBox1
			// 
			resources.ApplyResources(listBox1, "listBox1");
			listBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			listBox1.FormattingEnabled = true;
			listBox1.Name = "listBox1";
			listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// button4
			// 
			resources.ApplyResources(button4, "button4");
			button4.Name = "button4";
			toolTip1.SetToolTip(button4, resources.GetString("button4.ToolTip"));
			button4.UseVisualStyleBackColor = true;
			button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// checkBox1
			// 
			resources.ApplyResources(checkBox1, "checkBox1");
			checkBox1.Name = "checkBox1";
			checkBox1.UseVisualStyleBackColor = true;
			checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// button3
			// 
			resources.ApplyResources(button3, "button3");
			button3.Name = "button3";
			toolTip1.SetToolTip(button3, resources.GetString("button3.ToolTip"));
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button1
			// 
			resources.ApplyResources(button1, "button1");
			button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button1.Name = "button1";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(button4);
			groupBox1.Controls.Add(button3);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// toolSetupControl1
			// 
			toolSetupControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(toolSetupControl1, "toolSetupControl1");
			toolSetupControl1.HighColor = System.Drawing.Color.Yellow;
			toolSetupControl1.MaxDistance = 500D;
			toolSetupControl1.MinDistance = 100D;
			toolSetupControl1.Name = "toolSetupControl1";
			toolSetupControl1.Quantity = 5;
			toolSetupControl1.ToolColor = System.Drawing.Color.DarkGray;
			toolSetupControl1.ToolColorActive = System.Drawing.Color.SteelBlue;
			toolSetupControl1.ToolDistance = 300D;
			toolTip1.SetToolTip(toolSetupControl1, resources.GetString("toolSetupControl1.ToolTip"));
			toolSetupControl1.Load += new System.EventHandler(this.toolSetupControl1_Load);
			// 
			// ToolpathToolSetupForm
			// 
			this.AcceptButton = button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = button1;
			this.Controls.Add(toolSetupControl1);
			this.Controls.Add(panel1);
			this.MinimizeBox = false;
			this.Name = "ToolpathToolSetupForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ToolpathToolSetupForm_FormClosing);
			this.Shown += new System.EventHandler(this.ToolpathToolSetupForm_Shown);
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
