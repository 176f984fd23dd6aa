/*
 * A non-modal dialog that edits the viewport's shared list of data points or, when opened with a
 * tool path, only that path's single data point. The constructor builds a triangle grid of the
 * scene, which is later used to derive a normal for each picked point. It also hooks the overlay
 * that highlights the selected point and loads the saved name list from user config. The buttons
 * pick points, set or flip their direction vectors, rename and reorder them. On closing, list
 * order is written back into the ids, visibility is restored and the overlay is unhooked, and
 * after closing the names are saved. DataPointsEvent opens the form and ends itself when the form
 * closes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace Cam2d2.Bev5xV2
{
	public class DataPointsForm : NonModalForm, DALVEREX.DORROTRA.IHelpIDOverride
	{
		/// <summary>
		/// Bounding extents filled by CollectTriangles alongside the grid.
		/// </summary>
		Extents3d bb;
		/// <summary>
		/// Spatial grid of scene triangles, built once in the constructor and queried by
		/// SetNormalVector, so geometry added later is not included.
		/// </summary>
		GeometryGrid3d<Triangle3d> grid;

		/// <summary>
		/// When non-null, the form works only on this path's DataPoint and hides the add, delete
		/// and move buttons.
		/// </summary>
		EntityToolPath tp;

		#region Windows Fomr 디자이너에서 생성한 코드
		IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DataPointsForm));
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.DownBtn = new System.Windows.Forms.Button();
			this.UpBtn = new System.Windows.Forms.Button();
			this.DeleteBtn = new System.Windows.Forms.Button();
			this.AddBtn = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.Z = new DALVEREX.DORROTRA.UniEdit();
			this.Y = new DALVEREX.DORROTRA.UniEdit();
			this.X = new DALVEREX.DORROTRA.UniEdit();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.button5 = new System.Windows.Forms.Button();
			this.KerfSwitch = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listBox1.FormattingEnabled = true;
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.Name = "listBox1";
			this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// DownBtn
			// 
			resources.ApplyResources(this.DownBtn, "DownBtn");
			this.DownBtn.Name = "DownBtn";
			this.DownBtn.UseVisualStyleBackColor = true;
			this.DownBtn.Click += new System.EventHandler(this.DownBtn_Click);
			// 
			// UpBtn
			// 
			resources.ApplyResources(this.UpBtn, "UpBtn");
			this.UpBtn.Name = "UpBtn";
			this.UpBtn.UseVisualStyleBackColor = true;
			this.UpBtn.Click += new System.EventHandler(this.UpBtn_Click);
			// 
			// DeleteBtn
			// 
			this.DeleteBtn.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Remove;
			resources.ApplyResources(this.DeleteBtn, "DeleteBtn");
			this.DeleteBtn.Name = "DeleteBtn";
			this.DeleteBtn.UseVisualStyleBackColor = true;
			this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
			// 
			// AddBtn
			// 
			this.AddBtn.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Add;
			resources.ApplyResources(this.AddBtn, "AddBtn");
			this.AddBtn.Name = "AddBtn";
			this.AddBtn.UseVisualStyleBackColor = true;
			this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Z
			// 
			this.Z.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Z.EditValue = 0D;
			resources.ApplyResources(this.Z, "Z");
			this.Z.Name = "Z";
			this.Z.TextBackColor = System.Drawing.SystemColors.Window;
			this.Z.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Z.Validated += new System.EventHandler(this.X_Validated);
			// 
			// Y
			// 
			this.Y.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Y.EditValue = 0D;
			resources.ApplyResources(this.Y, "Y");
			this.Y.Name = "Y";
			this.Y.TextBackColor = System.Drawing.SystemColors.Window;
			this.Y.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Y.Validated += new System.EventHandler(this.X_Validated);
			// 
			// X
			// 
			this.X.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.X.EditValue = 0D;
			resources.ApplyResources(this.X, "X");
			this.X.Name = "X";
			this.X.TextBackColor = System.Drawing.SystemColors.Window;
			this.X.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.X.Validated += new System.EventHandler(this.X_Validated);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			resources.ApplyResources(this.button4, "button4");
			this.button4.Name = "button4";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// button5
			// 
			this.button5.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Edit;
			resources.ApplyResources(this.button5, "button5");
			this.button5.Name = "button5";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// KerfSwitch
			// 
			this.KerfSwitch.Image = global::DALVEREX.DORROTRA.Glyphs.update;
			resources.ApplyResources(this.KerfSwitch, "KerfSwitch");
			this.KerfSwitch.Name = "KerfSwitch";
			this.KerfSwitch.UseVisualStyleBackColor = true;
			this.KerfSwitch.Click += new System.EventHandler(this.KerfSwitch_Click);
			// 
			// DataPointsForm2
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.KerfSwitch);
			this.Controls.Add(this.button5);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.Z);
			this.Controls.Add(this.Y);
			this.Controls.Add(this.X);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.DownBtn);
			this.Controls.Add(this.UpBtn);
			this.Controls.Add(this.DeleteBtn);
			this.Controls.Add(this.AddBtn);
			this.Controls.Add(this.listBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataPointsForm2";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataPointsForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DataPointsForm_FormClosed);
			this.Load += new System.EventHandler(this.DataPointsForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		ListBox listBox1;
		Button DownBtn;
		Button UpBtn;
		Button DeleteBtn;
		Button AddBtn;
		Button button1;
		UniEdit X;
		UniEdit Y;
		UniEdit Z;
		Button button2;
		Button button3;
		Button button4;
		ComboBox comboBox1;
		Button button5;
		Button KerfSwitch;

		/// <summary>
		/// Main form's data point visibility before the form forced it on; restored in FormClosing.
		/// </summary>
		bool oldvisible = true;

		public string HelpID { get { return CamLibHelpID.DataPointsEvent; } }

		public DataPointsForm(EntityToolPath t = null)
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);

			tp = t;
			grid = BevAPI.CollectTriangles(out bb, null, 20);

			// Unsubscribed in FormClosing; without that the handler would keep drawing after the
			// form is gone.
			BevAPI.Viewport.OverlayEventFull += Viewport_OverlayEventFull;

			comboBox1.Items.Clear();

			string currname = string.Empty;
			List<string> list = new List<string>();
			using (UserConfig cfg = new UserConfig(ad.ajm.vte(), false, false))
			{
				// Names are stored as one ';'-separated string, and empty pieces are dropped.
				foreach (var s in cfg.String("DPname", "").Split(';'))
				{
					if (!string.IsNullOrEmpty(s))
						list.Add(s);
				}
				currname = cfg.String("DPcurrname", "");
			}
			list.Sort();
			list = Calc.Unique(list);
			foreach (var s in list)
				comboBox1.Items.Add(s);

			// IndexOf gives -1 when the saved current name is not in the list. Example: stored
			// "B;;A" with current "C" gives items A, B, index -1, and the check below then selects
			// index 0 (A). An empty list first gets "Default".
			comboBox1.SelectedIndex = comboBox1.Items.IndexOf(currname);
			if (comboBox1.Items.Count <= 0)
				comboBox1.Items.Add("Default");
			if (comboBox1.SelectedIndex < 0)
				comboBox1.SelectedIndex = 0;
		}

		/// <summary>
		/// Draws nothing without a selected point; otherwise a thick yellow cross of size 20 at the
		/// point's screen position, plus the point itself in tool-path mode.
		/// </summary>
		void Viewport_OverlayEventFull(DrawSceneParams d)
		{
			DataPoint dp = listBox1.SelectedItem as DataPoint;
			if (dp == null)
				return;

			d.RenderContext.SetColorWireframe(Color.Yellow, false);
			d.RenderContext.SetLineSize(4f, true, false);
			d.RenderContext.EnableThickLines();
			
			BevAPI.Viewport.DrawCross(BevAPI.Viewport.WorldToScreen(dp), 20);

			if (tp != null)
			{
				BevAPI.Viewport.DrawDataPoint(dp);
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Asks for one point. If GetPoint returns null, reading p.X throws and the catch returns
		/// null, so a cancelled pick yields null. The new id is the list count plus one.
		/// </summary>
		public DataPoint SelectDP()
		{
			DataPoint ret = null;
			try
			{
				var p = BevAPI.GetPoint(LTF.SpecifyPoint, accept_option: GetPointAccept.Ends, show_status: false);
				ret = new DataPoint(p.X, p.Y, p.Z, comboBox1.Text, listBox1.Items.Count + 1);
				SetNormalVector(ret);
			}
			catch
			{
				return null;
			}
			return ret;
		}

		/// <summary>
		/// The form is hidden while picking. Each picked point takes the combo text as its name,
		/// gets its normal, is appended and selected, and is added to the viewport list. A null
		/// pick ends the loop, exceptions are swallowed, and the form is always shown again.
		/// </summary>
		private void AddBtn_Click(object sender, EventArgs e)
		{
			this.Visible = false;
			try
			{
				while (true)
				{
					var p = BevAPI.GetPoint(LTF.SpecifyPoint, accept_option: GetPointAccept.Ends, show_status: false);
					if (p == null)
						break;
					DataPoint dp = new DataPoint(p.X, p.Y, p.Z, comboBox1.Text, listBox1.Items.Count + 1);
					SetNormalVector(dp);
					var i = listBox1.Items.Add(dp);
					listBox1.SelectedIndex = i;
					BevAPI.Viewport.DataPoints.Add(dp);
					BevAPI.Invalidate();
				}
			}
			catch
			{
			}
			finally
			{
				this.Visible = true;
			}
		}

		/// <summary>
		/// Takes the negated normal of every triangle whose closest point lies within 0.1 of the
		/// data point, then keeps the one nearest to +Z. Example: at an edge with negated normals
		/// (0,0,1) at 0° and (1,0,0) at 90°, (0,0,1) wins. With no triangle in range, vec stays
		/// unchanged.
		/// </summary>
		void SetNormalVector(DataPoint dp)
		{
			var p = new Point3D(dp.X, dp.Y, dp.Z);
			var pt = new DALVEREX.Genamo.Point3d(p.X, p.Y, p.Z);
			List<Vector3D> vec_list = new List<Vector3D>();

			foreach (var t in grid.Collect(p.X, p.Y, p.Z, 0.1))
			{
				if (t.ClosestPoint(pt).Distance(pt) < 0.1)
				{
					var vc = -t.Normal;
					vec_list.Add(new Vector3D(vc.x, vc.y, vc.z));
				}
			}

			Vector3D best = null;
			double d2 = double.MaxValue;
			foreach (var normal in vec_list)
			{
				var deg = Vector3D.AngleBetween(Vector3D.AxisZ, normal) * BevAPI.RadToDeg;
				// A strict less-than means that on a tie the first normal found is kept.
				if (best == null || deg < d2)
				{
					best = normal;
					d2 = deg;
				}
			}

			if (best != null)
				dp.vec = best;
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			DataPoint dp = listBox1.SelectedItem as DataPoint;
			if (dp == null)
				return;

			// Pushes the selected point into the editors; edits come back through X_Validated.
			X.Value = dp.X;
			Y.Value = dp.Y;
			Z.Value = dp.Z;
			BevAPI.Viewport.Redraw();
		}

		private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			int index = e.Index;
			if (index < 0)
				return;
			{
				var text = listBox1.Items[index] as DataPoint;
				Brush myBrush = SystemBrushes.ControlText;
				Font myFont = e.Font;
				// Bit 1 of the draw state is the Selected flag, so a selected row is drawn in
				// highlight text over the highlight background painted by DrawBackground.
				if (((int)e.State & 1) > 0)
				{
					myBrush = SystemBrushes.HighlightText;
				}
				// Concatenation calls DataPoint.ToString, so the row shows the point's name.
				e.Graphics.DrawString(text + "", myFont, myBrush, e.Bounds);
			}
		}

		private void DataPointsForm_Load(object sender, EventArgs e)
		{
			// In list mode the shared points are sorted by id and then renumbered from 0, so the
			// list box follows the saved order. Example: ids 5, 2, 9 become 0, 1, 2 in that order.
			if (tp == null)
				BevAPI.Viewport.DataPoints.Sort((a, b) => (a.id.CompareTo(b.id)));
			int i = 0;
			if (tp == null)
			{
				foreach (var dp in BevAPI.Viewport.DataPoints)
				{
					dp.id = i++;
					listBox1.Items.Add(dp);
				}
			}
			else
			{
				if (tp.DataPoint == null)
					tp.DataPoint = SelectDP();
				if (tp.DataPoint != null)
					listBox1.Items.Add(tp.DataPoint);
				AddBtn.Visible = false;
				DeleteBtn.Visible = false;
				UpBtn.Visible = false;
				DownBtn.Visible = false;
			}
			if (listBox1.Items.Count > 0)
				listBox1.SelectedIndex = 0;
			// Remembers the current visibility, then forces data points visible while the form is
			// open.
			oldvisible = BevAPI.MainForm.VisibleDataPoints;
			BevAPI.MainForm.VisibleDataPoints = true;
			BevAPI.Invalidate();
		}

		/// <summary>
		/// Removes the point from both the viewport list and the list box. The selection stays at
		/// the same index or steps back one. Example: deleting index 2 of 3 selects index 1, and
		/// deleting the only item sets -1, which clears the selection.
		/// </summary>
		private void DeleteBtn_Click(object sender, EventArgs e)
		{
			var i = listBox1.SelectedIndex;
			if (i < 0)
				return;

			DataPoint dp = listBox1.Items[i] as DataPoint;
			if (dp == null)
				return;

			BevAPI.Viewport.DataPoints.Remove(dp);
			listBox1.Items.Remove(dp);
			if (listBox1.Items.Count <= i)
				i--;
			listBox1.SelectedIndex = i;
			BevAPI.Invalidate();
		}

		private void DataPointsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Up and Down move items only in the list box, so their new order is kept by rewriting
			// ids here; Load re-sorts by these ids next time.
			for (int i = 0; i < listBox1.Items.Count; ++i)
				(listBox1.Items[i] as DataPoint).id = i;
			BevAPI.MainForm.VisibleDataPoints = oldvisible;
			BevAPI.Viewport.OverlayEventFull -= Viewport_OverlayEventFull;
		}

		private void UpBtn_Click(object sender, EventArgs e)
		{
			int id = listBox1.SelectedIndex;
			// Index 0 or no selection cannot move up.
			if (id < 1)
				return;
			DataPoint dp = listBox1.Items[id] as DataPoint;
			listBox1.Items.RemoveAt(id);
			listBox1.Items.Insert(id - 1, dp);
			listBox1.SelectedIndex = id - 1;
		}

		private void DownBtn_Click(object sender, EventArgs e)
		{
			int id = listBox1.SelectedIndex;
			// The last item or no selection cannot move down.
			if (id >= listBox1.Items.Count - 1 || id < 0)
				return;
			DataPoint dp = listBox1.Items[id] as DataPoint;
			listBox1.Items.RemoveAt(id);
			listBox1.Items.Insert(id + 1, dp);
			listBox1.SelectedIndex = id + 1;
		}

		private void TName_Validated(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Shared by all three editors: any one of them being validated writes all three current
		/// values into the selected point.
		/// </summary>
		private void X_Validated(object sender, EventArgs e)
		{
			var i = listBox1.SelectedIndex;
			if (i < 0)
				return;
			DataPoint dp = listBox1.Items[i] as DataPoint;
			dp.X = X.Value;
			dp.Y = Y.Value;
			dp.Z = Z.Value;
			BevAPI.Invalidate();
		}

		/// <summary>
		/// Sets the selected point's direction. T gives +Z, P gives the vector from the point to a
		/// picked point, A gives a picked axis turned to point upward, and a picked surface gives
		/// its normal at the closest point. Errors are swallowed and the form is shown again.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			var i = listBox1.SelectedIndex;
			if (i < 0)
				return;

			DataPoint dp = listBox1.Items[i] as DataPoint;

			this.Visible = false;
			try
			{
				EventOption straightBtn = new EventOption(LTF.Straight, LTF.Straight, new ShortKey(Keys.T, false, false, false), true, true, true, null, true);
				EventOption pointBtn = new EventOption(LTF.Point, LTF.Point, new ShortKey(Keys.P, false, false, false), true, true, true, null, true);
				EventOption axisBtn = new EventOption(LTF.Axis, LTF.Axis, new ShortKey(Keys.A, false, false, false), true, true, true, null, true);
				EventOption opt;

				Point3D pt;
				Vector3D v;
				Surface srf = BevAPI.SelectSurface(LTF.NormalToSurface, out opt, BevAPI.ConvertToList(straightBtn, pointBtn, axisBtn), out pt, out v);
				if (opt == straightBtn)
					dp.vec = new Vector3D(0, 0, 1);
				else if (opt == pointBtn)
				{
					GetPoint.LastPoint = dp;
					var p = BevAPI.GetPoint(LTF.SpecifyPoint, dp);
					if (p != null)
						dp.vec = new Vector3D(dp, p);
				}
				else if (opt == axisBtn)
				{
					var axis = BevAPI.GetAxis(LTF.SelectAxis);
					if (axis != null)
					{
						dp.vec = axis.Direction;
						// Example: axis direction (0,0,-1) is negated to (0,0,1), so axis-derived
						// vectors never point down.
						if (dp.vec.Z < 0)
						{
							dp.vec.Negate();
						}
					}
				}
				else if (srf != null)
				{
					double u, v2;
					srf.ClosestPointTo(dp, out u, out v2);
					// Cloned so dp.vec is a separate object from the one Normal returned, since
					// KerfSwitch later negates dp.vec in place.
					dp.vec = (Vector3D)srf.Normal(u, v2).Clone();
				}
			}
			catch { }
			finally
			{
				BevAPI.Invalidate();
				this.Visible = true;
			}
		}

		/// <summary>
		/// Saves every combo item joined with ';' plus the current text. This is why button4
		/// replaces ';' in new names.
		/// </summary>
		private void DataPointsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			using (UserConfig cfg = new UserConfig(ad.ajm.vte(), false, false))
			{
				string[] names = new string[this.comboBox1.Items.Count];
				for (int i = 0; i < this.comboBox1.Items.Count; i++)
					names[i] = comboBox1.Items[i].ToString();
				string str = String.Join(";", names);
				cfg["DPname"] = str;
				cfg["DPcurrname"] = this.comboBox1.Text;
			}

		}

		/// <summary>
		/// Prompts for a new name and adds and selects it. ';' becomes ',' so the name does not
		/// split into two on reload; an existing name is added again.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			string attr = ad.ajm.dkb();
			if (InputStringForm.Show(LTF.Attribute, "", ref attr))
			{
				attr = attr.Replace(';', ',');
				int idx = comboBox1.Items.Add(attr);
				comboBox1.SelectedIndex = idx;
			}
		}

		/// <summary>
		/// Removes the selected name and selects the item now at the same index, or the previous
		/// one if the last was removed. Emptying the list leaves nothing selected, and the next
		/// load falls back to "Default".
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			int sel_index = comboBox1.SelectedIndex;
			if (sel_index >= 0)
			{
				comboBox1.Items.RemoveAt(sel_index);
				if (sel_index >= comboBox1.Items.Count)
					sel_index--;
				if (sel_index >= 0)
					comboBox1.SelectedIndex = sel_index;
			}
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Renames the selected point to the combo text, unless that text equals ad.ajm.dkb().
		/// Refresh repaints the owner-drawn list so the new name shows.
		/// </summary>
		private void button5_Click(object sender, EventArgs e)
		{
			int i = listBox1.SelectedIndex;
			if (i < 0)
				return;
			DataPoint dp = listBox1.Items[i] as DataPoint;
			if (comboBox1.Text != ad.ajm.dkb())
				dp.name = comboBox1.Text;
			listBox1.Refresh();
		}

		/// <summary>
		/// Reverses the selected point's vector in place.
		/// </summary>
		private void KerfSwitch_Click(object sender, EventArgs e)
		{
			int i = listBox1.SelectedIndex;
			if (i < 0)
				return;
			DataPoint dp = listBox1.Items[i] as DataPoint;
			dp.vec.Negate();
			BevAPI.Invalidate();
		}
	}

	/// <summary>
	/// Opens DataPointsForm, with tp set only by the two-argument constructor, owned by the main
	/// form and shown non-modally. The event ends when the form closes, so it lasts as long as the
	/// dialog.
	/// </summary>
	public class DataPointsEvent : Event3d5x
	{
		public DataPointsEvent(string Caption)
			: base(Caption)
		{
		}

		EntityToolPath tp;

		/// <summary>
		/// Opens the dialog on the data points of tp.
		/// </summary>
		public DataPointsEvent(string Caption, EntityToolPath tp)
			: base(Caption)
		{
			this.tp = tp;
		}

		protected override void Startup()
		{
			DataPointsForm frm = new DataPointsForm(tp);
			frm.Owner = BevAPI.MainForm;
			frm.FormClosed += Frm_FormClosed;
			frm.Show();
		}
		private void Frm_FormClosed(object sender, FormClosedEventArgs e)
		{
			End();
		}
	}
}
