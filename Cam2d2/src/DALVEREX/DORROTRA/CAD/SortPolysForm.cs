/*
 * Lets the user reorder a set of polylines and returns them in the new order, or an empty list if
 * the user cancels. Each polyline is wrapped in an SObj that keeps its input index, and the
 * drawing redraw event previews the current order. The static Sort runs a non-modal dialog loop
 * driven by the Action field: buttons set Action and hide the form. The loop stops on 0 (cancel)
 * or 2 (accept) and keeps going on any other value. Editing a parameter only re-enables the Sort
 * button; pressing it runs Sort2, which groups objects into rows with the chosen method, chains
 * them through ConnectRows and rewrites objs. Parameters are loaded from UserConfig on Load and
 * saved back in CloseForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Summary description for SortPolysForm.
	/// </summary>
	public partial class SortPolysForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The working order. ConnectRows and method 7 rewrite it in place, and GetPolys reads it
		/// back.
		/// </summary>
		private List<SObj> objs = new List<SObj>();
		/// <summary>
		/// Union of all input extents. Its BottomLeft is the default start corner when no custom
		/// start point is set.
		/// </summary>
		private Extents2d bb = new Extents2d();

		/// <summary>
		/// Read by the loop in the static Sort: 0 ends with an empty result, 2 ends with GetPolys,
		/// and any other value keeps the dialog running.
		/// </summary>
		public int Action = 0;
		/// <summary>
		/// User-chosen start point, or null. After a successful Sort2 it is replaced by the start
		/// of the first object in the new order.
		/// </summary>
		private Point2d CustomPos;

		/// <summary>
		/// Each SObj records its input index, so method 7 can restore the original order later.
		/// </summary>
		public SortPolysForm(List<Poly2d> polys, Point2d sortpos = null)
		{
			InitializeComponent();
			// Keeps Sort2 from running until Load has filled in the parameter controls.
			loading = true;
			objs = new List<SObj>();
			bb = new Extents2d();
			int cnt = 0;
			foreach (Poly2d p in polys)
			{
				objs.Add(new SObj(p, cnt++));
				bb.Append(p.Extents);
			}
			CustomPos = sortpos;
		}

		/// <summary>
		/// Sorts a group of polygons and returns the result.
		/// If the user cancels, an empty list is returned.
		/// </summary>
		/// <param name="polys">Source polygons.</param>
		/// <param name="sortpos">Start position.</param>
		/// <returns></returns>
		static public List<Poly2d> Sort(List<Poly2d> polys, Point2d sortpos = null)
		{
			List<Poly2d> res = new List<Poly2d>();
			using (SortPolysForm frm = new SortPolysForm(polys, sortpos))
			{
				InputNonModalDialog dlg = new InputNonModalDialog(frm);
				while (dlg.Activate() == InputResult.OK)
				{
					// Action 0 comes from Cancel, from closing the form, or from CloseForm, so res
					// stays empty in those cases.
					if (frm.Action == 0) break;
					else if (frm.Action == 2) { res = frm.GetPolys(); break; }
					else frm.Action = 1;
				}
				// Unsubscribes the preview and saves the parameters before the form is disposed.
				frm.CloseForm();
			}
			return res;
		}

		private List<Poly2d> GetPolys()
		{
			List<Poly2d> res = new List<Poly2d>();
			foreach (SObj obj in objs)
				res.Add(obj.pl);
			return res;
		}

		private void SortPolysForm_Load(object sender, EventArgs e)
		{
			loading = true;
			using (UserConfig cfg = new UserConfig("SortPolysForm", false, false))
			{
				// Stored values override the defaults given here. The stored method index is not
				// read back; Load always selects 7.
				RowTolerance.Value = cfg.Real("RowTolerance", 0.1);
				TiltAngle.Value = cfg.Real("TiltAngle", 45);
				FOV.Value = cfg.Real("FOV", 15);
				Distance.Value = cfg.Real("Distance", 10);
				CX.Value = cfg.Real("CX", 0);
				CY.Value = cfg.Real("CY", 0);
			}
			// Setting the index fires SortMethod_SelectedIndexChanged, which updates the picture
			// and control states and calls Sort. Index 7 keeps the input order.
			SortMethod.SelectedIndex = 7;
			SystemEvents.OnRedrawWorld+=new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);

			loading = false;
			Sort();
			// Sort just enabled the button; it is disabled again because the initial order is
			// already the shown one.
			button3.Enabled = false;
		}

		/// <summary>
		/// Draws each path in yellow, plus a red hidden line from the previous object's end (p2) to
		/// the next object's start (p1), which shows the moves between objects.
		/// </summary>
		private void PlotObjs(List<SObj> objs, Turtle.Painter p)
		{
			Point2d prev = null;
			foreach (SObj obj in objs)
			{
				p.LineWidth = 2;
				p.Color = 0xFFFF00;
				p.LineStyle = Turtle.LineStyle.Solid;
				p.DrawPathT(obj.path);

				if (prev != null)
				{
					p.LineWidth = 1;
					p.Color = 0xFF0000;
					p.LineStyle = Turtle.LineStyle.HiddenLine;
					p.DrawLineT(prev.x, prev.y, obj.p1.pt.x, obj.p1.pt.y);
				}
				prev = obj.p2.pt;
			}
		}

		/// <summary>
		/// Draws paths in grey only. During manual picking this marks the objects not yet chosen.
		/// </summary>
		private void PlotObjs2(List<SObj> objs, Turtle.Painter p)
		{
			foreach (SObj obj in objs)
			{
				p.LineWidth = 2;
				p.Color = 0xA9A9A9;
				p.LineStyle = Turtle.LineStyle.Solid;
				p.DrawPathT(obj.path);
			}
		}

		private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
		{
			Turtle.Painter p = e.painter;

			PlotObjs(objs, p);

			p.Color = 0xADD8E6;
			p.LineWidth = 3;
			p.LineStyle = Turtle.LineStyle.Solid;
			// Marks the first object's start point, so objs must be non-empty whenever the drawing
			// redraws.
			p.DrawMarkT(objs[0].p1.pt.x, objs[0].p1.pt.y, Turtle.MarkType.Plus, 10);
			p.DrawMarkT(objs[0].p1.pt.x, objs[0].p1.pt.y, Turtle.MarkType.Square, 10);

			if (CustomPos != null)
			{
				p.Color = 0xADD8E6;
				p.LineWidth = 3;
				p.LineStyle = Turtle.LineStyle.Solid;
				p.DrawMarkT(CustomPos.x, CustomPos.y, Turtle.MarkType.Plus, 10);
				p.DrawMarkT(CustomPos.x, CustomPos.y, Turtle.MarkType.Square, 10);
			}
		}

		public void CloseForm()
		{
			Action = 0;
			SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
			using (UserConfig cfg = new UserConfig("SortPolysForm", false, false))
			{
				cfg.Set("RowTolerance", RowTolerance.Value);
				cfg.Set("TiltAngle", TiltAngle.Value);
				cfg.Set("FOV", FOV.Value);
				cfg.Set("Distance", Distance.Value);
				cfg.Set("CX", CX.Value);
				cfg.Set("CY", CY.Value);
				cfg.Set("SortMethod", SortMethod.SelectedIndex);
			}
		}

		private void SortPolysForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			CloseForm();
		}

		private void SortMethod_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Picks the method's preview image by key. Index 3 uses RowRPT and index 4 uses
			// RowRTP; index 7 clears the image.
			switch (SortMethod.SelectedIndex)
			{
				case 0: pictureBox1.Image = imageList1.Images["RowY.bmp"]; break;
				case 1: pictureBox1.Image = imageList1.Images["RowX.bmp"]; break;
				case 2: pictureBox1.Image = imageList1.Images["RowTilt.bmp"]; break;
				case 3: pictureBox1.Image = imageList1.Images["RowRPT.bmp"]; break;
				case 4: pictureBox1.Image = imageList1.Images["RowRTP.bmp"]; break;
				case 5: pictureBox1.Image = imageList1.Images["RowFOV.bmp"]; break;
				case 6: pictureBox1.Image = imageList1.Images["RowPT.bmp"]; break;
				case 7: pictureBox1.Image = null; break;
			}
            // Enables only the inputs the chosen method reads in Sort2: tolerance for 0 to 4, tilt
            // for 2, the center group for 3 and 4, FOV and distance for 5, and nothing for 6 and
            // 7.
            switch (SortMethod.SelectedIndex)
            {
                case 0:
                case 1:
                    RowTolerance.Enabled = true;
                    button5.Enabled = true;
                    TiltAngle.Enabled = false;
                    button4.Enabled = false;
                    FOV.Enabled = false;
                    Distance.Enabled = false;
                    button6.Enabled = false;
                    groupBox4.Enabled = false;
                    break;
                case 2:
                    RowTolerance.Enabled = true;
                    button5.Enabled = true;
                    TiltAngle.Enabled = true;
                    button4.Enabled = true;
                    FOV.Enabled = false;
                    Distance.Enabled = false;
                    button6.Enabled = false;
                    groupBox4.Enabled = false;
                    break;
                case 3:
                case 4:
                    RowTolerance.Enabled = true;
                    button5.Enabled = true;
                    TiltAngle.Enabled = false;
                    button4.Enabled = false;
                    FOV.Enabled = false;
                    Distance.Enabled = false;
                    button6.Enabled = false;
                    groupBox4.Enabled = true;
                    break;
                case 5:
                    RowTolerance.Enabled = false;
                    button5.Enabled = false;
                    TiltAngle.Enabled = false;
                    button4.Enabled = false;
                    FOV.Enabled = true;
                    Distance.Enabled = true;
                    button6.Enabled = true;
                    groupBox4.Enabled = false;
                    break;
                case 6:
                case 7:
                    RowTolerance.Enabled = false;
                    button5.Enabled = false;
                    TiltAngle.Enabled = false;
                    button4.Enabled = false;
                    FOV.Enabled = false;
                    Distance.Enabled = false;
                    button6.Enabled = false;
                    groupBox4.Enabled = false;
                    break;
            }
            Sort();
        }

		/// <summary>
		/// Reverses the list and each object's direction, so the row is walked from its old end
		/// back to its old start.
		/// </summary>
		private static void Reverse(List<SObj> res)
		{
			res.Reverse();
			foreach (SObj obj in res)
				obj.Reverse();
		}

		private Point2d StartCornerPos
		{
			get
			{
				Point2d pnt = bb.BottomLeft;
				if (CustomPos != null)
					pnt = CustomPos;
				return pnt;
			}
		}
		/// <summary>
		/// Chains rows into objs, choosing the row order and directions so the chain starts at the
		/// row end nearest the start point. Each row then begins at whichever of its ends is nearer
		/// the previous row's end. Both rows and every row must be non-empty.
		/// </summary>
		private void ConnectRows(List<List<SObj>> rows)
		{
			objs.Clear();

			Point2d s1 = rows[0][0].p1.pt;
			Point2d e1 = rows[0][rows[0].Count - 1].p2.pt;
			Point2d s2 = rows[rows.Count - 1][0].p1.pt;
			Point2d e2 = rows[rows.Count - 1][rows[rows.Count - 1].Count - 1].p2.pt;

			Point2d st = StartCornerPos;

			double d1 = st.SquaredDistance(s1);
			double d2 = st.SquaredDistance(e1);
			double d3 = st.SquaredDistance(s2);
			double d4 = st.SquaredDistance(e2);

			// Enters only when the first row's start (d1) is not the nearest end. If d3 is
			// smallest, the row list is reversed. If d4 is smallest, the row list is reversed and
			// the new first row is also reversed, so the chain starts at the old last object's
			// end.
			if (d1 > d2 || d1 > d3 || d1 > d4)
			{
				if (d2 <= d1 && d2 <= d3 && d2 <= d4)
				{
					Reverse(rows[0]);
				}
				else if (d3 <= d1 && d3 <= d2 && d3 <= d4)
				{
					rows.Reverse();
				}
				else
				{
					rows.Reverse();
					Reverse(rows[0]);
				}
			}
			objs.AddRange(rows[0]);

			for (int i = 1; i < rows.Count; i++)
			{
				d1 = objs[objs.Count - 1].p2.pt.SquaredDistance(rows[i][0].p1.pt);
				d2 = objs[objs.Count - 1].p2.pt.SquaredDistance(rows[i][rows[i].Count - 1].p2.pt);
				// A strict comparison, so on a tie the row keeps its forward direction.
				if (d2 < d1) Reverse(rows[i]);
				objs.AddRange(rows[i]);
			}
		}

		/// <summary>
		/// Only marks a sort as pending and redraws; the actual reordering happens in Sort2 when
		/// the Sort button is pressed.
		/// </summary>
		private void Sort()
		{
			button3.Enabled = true;
			CoreAPI.Redraw();
		}


		private void Sort2()
		{
			if (loading) return;

			//Refresh
			button3.Enabled = false;
			button3.Refresh();

			// Center used by the radial methods 3 and 4.
			Point2d localcenter = new Point2d(CX.Value, CY.Value);
			List<List<SObj>> res = null;

			switch (SortMethod.SelectedIndex)
			{
				case 0:
					// Row direction angle in radians: 0 for method 0, π/2 for method 1, and the
					// tilt in degrees for method 2 (45° gives about 0.785).
					res = SlitSortLinear.Sort(objs, RowTolerance.Value, 0);
					break;
				case 1:
					res = SlitSortLinear.Sort(objs, RowTolerance.Value, Math.PI / 2.0);
					break;
				case 2:
					res = SlitSortLinear.Sort(objs, RowTolerance.Value, TiltAngle.Value * (Math.PI / 180.0));
					break;
				case 3:
					res = SlitSortRadial3.Sort(objs, RowTolerance.Value, localcenter);
					// When the first radial sorter returns null, a second radial sorter is tried
					// with the same inputs.
					if (res == null)
					{
						res = SlitSortRadial1.Sort(objs, RowTolerance.Value, localcenter);
					}
					break;
				case 4:
					res = SlitSortRadial2.Sort(objs, RowTolerance.Value, localcenter);
					break;
				case 5:
					// FOV is converted to radians (15° gives about 0.262) and the sort starts from
					// the start corner.
					res = SlitSortDirectional.Sort(objs, Distance.Value, FOV.Value * (Math.PI / 180.0), StartCornerPos);
					break;
				case 6:
					res = SlitSortClosest.Sort(objs, StartCornerPos);
					break;
				case 7:
					// Restores input order by index. Each object becomes a single-object row, so
					// ConnectRows may still flip objects and reverse the whole sequence when the
					// last object is nearer the start.
					objs.Sort(delegate(SObj a, SObj b) { return a.cnt.CompareTo(b.cnt); });
					res = new List<List<SObj>>();
					foreach (SObj obj in objs)
					{
						List<SObj> ls = new List<SObj>();
						ls.Add(obj);
						res.Add(ls);
					}
					break;
			}

			// On a null result the message is shown and objs stays in its previous order.
			if (res == null) MessageBox.Show(Program.Txt839);

			if (res != null) ConnectRows(res);
			// The next sort starts from where this order begins.
			if (objs != null && objs.Count > 0)
				CustomPos = objs[0].p1.pt;

			CoreAPI.Redraw();
		}

		/// <summary>
		/// Builds one row by letting the user click objects in turn, with the form hidden and the
		/// preview unsubscribed. Picked objects are removed from the given list, and any left
		/// unpicked are appended in their current order.
		/// </summary>
		private List<List<SObj>> ManualSorting(List<SObj> objs)
		{
			Action = 1;
			Hide();
			SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
			CoreAPI.Redraw();

			List<List<SObj>> res = new List<List<SObj>>();

			res.Add(new List<SObj>());
			while (true)
			{
				SObj obj = PickNext(objs, res[0]);
				if (obj == null) break;

				if (res[0].Count <= 0)
				{
					res[0].Add(obj);
				}
				else if (res[0].Count == 1)
				{
					SObj first = res[0][0];

					double d1 = first.p1.pt.SquaredDistance(obj.p1.pt);
					double d2 = first.p1.pt.SquaredDistance(obj.p2.pt);
					double d3 = first.p2.pt.SquaredDistance(obj.p1.pt);
					double d4 = first.p2.pt.SquaredDistance(obj.p2.pt);

					// Orients the first two picks so that first.p2 meets obj.p1 at their closest
					// pair of ends. For example, if d1 (start to start) is smallest, only first is
					// reversed; if d2 is smallest, both are reversed.
					if (d1 <= d2 && d1 <= d3 && d1 <= d4)
					{
						first.Reverse();
					}
					else if (d2 <= d1 && d2 <= d3 && d2 <= d4)
					{
						first.Reverse();
						obj.Reverse();
					}
					else if (!(d3 <= d1 && d3 <= d2 && d3 <= d4))
					{
						obj.Reverse();
					}
					res[0].Add(obj);
				}
				else
				{
					Point2d c = res[0][res[0].Count - 1].p2.pt;
					double d1 = c.SquaredDistance(obj.p1.pt);
					double d2 = c.SquaredDistance(obj.p2.pt);
					// Each later pick is turned so it starts at the end nearest the current chain
					// end.
					if (d2 < d1) obj.Reverse();
					res[0].Add(obj);
				}
				objs.Remove(obj);
			}
			res[0].AddRange(objs);
			Show();
			SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
			return res;
		}

		/// <summary>
		/// While the cursor moves, shows unpicked objects grey, the current chain, and the object
		/// nearest the cursor in red. That object is returned on OK; any other result returns null
		/// and ends picking.
		/// </summary>
		private SObj PickNext(List<SObj> objs, List<SObj> cur)
		{
			SObj obj = null;
			Point2d pick;

			InputResult response = CoreAPI.GetPoint(out pick, null, LTF.SelectObject,
				 new PaintDelegate(delegate(XORDrawer s)
				 {
					 Turtle.Painter p = s.GetPainter();
					 PlotObjs2(objs, p);
					 PlotObjs(cur, p);
					 Point2d pt = s.TrackingPoint;

					 obj = FindClosest(pt, objs);
					 p.LineWidth = 3;
					 p.LineStyle = Turtle.LineStyle.Solid;
					 p.Color = 0xFF0000;
					 p.DrawPathT(obj.path);
				 }), null, GetPointFlags.SetLastPoint);

			if (response != InputResult.OK)
				return null;

			return obj;
		}

		/// <summary>
		/// Linear search for the smallest distance. On ties the earlier object wins, and objs must
		/// be non-empty because the first element seeds the search.
		/// </summary>
		private SObj FindClosest(Point2d pnt, List<SObj> objs)
		{
			SObj res = objs[0];
			double dist = res.pl.Distance(pnt);
			foreach (SObj obj in objs)
			{
				double d = obj.pl.Distance(pnt);
				if (d < dist)
				{
					dist = d;
					res = obj;
				}
			}
			return res;
		}

		/// <summary>
		/// Adds every polyline in the row to the drawing, passing v through unchanged.
		/// </summary>
		private void Plot(List<SObj> row, int v)
		{
			foreach (SObj obj in row)
			{
				CadAPI.AddPoly(obj.pl, v);
			}
		}

		private void StartCorner_SelectedIndexChanged(object sender, EventArgs e)
		{
			Sort();
		}

		private void button10_Click(object sender, EventArgs e)
		{
			// Setting Action to 1 before hiding makes the static Sort loop continue rather than
			// finish.
			Action = 1;
			Hide();
			Point2d pnt;
			if (CoreAPI.GetPoint(out pnt, null, LTF.SpecifyCenter, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
			{
				CX.Value = pnt.x;
				CY.Value = pnt.y;
				Sort();
			}
			Show();
		}

		private void button4_Click(object sender, EventArgs e)
		{
			double angle;
			Action = 1;
			Hide();
			// The prompt works in radians, so the tilt is converted both ways (90° is π/2).
			InputResult r = CoreAPI.GetAngle(out angle, null, LTF.SpecifyAngle, TiltAngle.Value * (Math.PI / 180.0), null);
			if (r == InputResult.OK)
			{
				TiltAngle.Value = angle * (180.0 / Math.PI);
				Sort();
			}
			Show();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Action 2 makes the static Sort return the current order.
			Action = 2;
			Hide();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Action = 0;
			Hide();
		}

		private void button6_Click(object sender, EventArgs e)
		{
			Point2d bp;
			Action = 1;
			Hide();
			// FOV is applied on each side of the drag direction, so 15° previews a 30° wedge whose
			// radius is the drag distance.
			double fov = FOV.Value * (Math.PI / 180.0);
			if (CoreAPI.GetPoint(out bp, null, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
			{
				Point2d endpt;
				InputResult res2 = CoreAPI.GetPoint(out endpt, null, LTF.SpecifyDistance,
					new PaintDelegate(delegate(XORDrawer s)
					{
						Turtle.Painter p = s.GetPainter();
						Point2d pnt = s.TrackingPoint;
						double dist = bp.Distance(pnt);
						double ang = bp.Angle(pnt);
						Point2d p1 = bp.Polar(ang - fov, dist);
						Point2d p2 = bp.Polar(ang + fov, dist);
						Arc2d arc = Arc2d.Create3p(p1, pnt, p2);
						Poly2d pl = new Poly2d();
						pl.Add(bp);
						pl.Add(p1);
						pl.Add(arc);
						pl.Closed = true;
						p.DrawPathT(DirectDrawUtil.ToPath(pl));
					}), bp, GetPointFlags.SetLastPoint);
				if (res2 == InputResult.OK)
				{
					// Stores only the radius; the angle of the drag is not kept.
					Distance.Value = bp.Distance(endpt);
					Sort();
				}
			}
			Show();
		}

		private void button5_Click(object sender, EventArgs e)
		{
			double dist;
			Action = 1;
			Hide();
			InputResult r = CoreAPI.GetDist(out dist, null, LTF.SpecifyTolerance, RowTolerance.Value, null);
			if (r == InputResult.OK)
			{
				RowTolerance.Value = dist;
				Sort();
			}
			Show();
		}

		private void button7_Click(object sender, EventArgs e)
		{
			Action = 1;
			Hide();
			Point2d pnt;
			if (CoreAPI.GetPoint(out pnt, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
			{
				CustomPos = pnt;
				Sort();
			}
			Show();
		}

		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			// Steps to the next method and wraps from 7 back to 0.
			SortMethod.SelectedIndex = (SortMethod.SelectedIndex + 1) % 8;
		}

		private void RowTolerance_Validated(object sender, EventArgs e)
		{
			Sort();
		}

		private void TiltAngle_Validated(object sender, EventArgs e)
		{
			Sort();
		}

		private void FOV_Validated(object sender, EventArgs e)
		{
			Sort();
		}

		private void Distance_Validated(object sender, EventArgs e)
		{
			Sort();
		}

		private void CX_Validated(object sender, EventArgs e)
		{
			Sort();
		}

		private void CY_Validated(object sender, EventArgs e)
		{
			Sort();
		}

		/// <summary>
		/// True until Load finishes; Sort2 does nothing while it is set.
		/// </summary>
		private bool loading = true;
		/// <summary>
		/// The only caller of Sort2 in this form.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			Sort2();
		}
	}
}
