/*
 * Lets the user inspect and edit the connection vectors of one tool-path block. Each grid row
 * mirrors one entry of the block's Connections list and shows its tilt in degrees and a collision
 * flag. Every edit (picking new points, deleting, reordering, tilting, rotating, interpolating,
 * setting standoff or direction) changes ConnectionVector objects in place. It then calls
 * evt.RecalcLines and evt.RecalcCons, and refreshes the grid through UpdateSelected or
 * RebuildGrid. Interactive edits disable the edit buttons and clear allowclose, so the form cannot
 * close mid-pick. Collision flags depend on a CollisionDetection that is built in the Shown
 * handler, so the grid is first filled there.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using GuppyGUI;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Xml.Serialization;
using System.Text;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Non-modal editor form that also supplies a help identifier through IHelpIDOverride.
	/// </summary>
	public class ConnectForm : NonModalForm, IHelpIDOverride
	{
		#region Members
		/// <summary>
		/// Tool path being edited; its block from GetBlock(null) owns the connections. Points go
		/// through tp.Transformation before display or picking, and through its inverse back into
		/// block coordinates.
		/// </summary>
		private EntityToolPath tp;
		/// <summary>
		/// Receives the indices of selected rows and is asked to recompute lines and connections
		/// after each edit.
		/// </summary>
		private ConnectEvent evt;
		/// <summary>
		/// Head max tilt of the current machine, read in the Shown handler and used as the initial
		/// clamp limit in uniEdit3.
		/// </summary>
		private double maxtilt;
		/// <summary>
		/// Set once in the constructor. When true, the last connection gets no grid row and
		/// interpolation indices wrap modulo the connection count.
		/// </summary>
		internal bool IsClosed;
		/// <summary>
		/// Collision and positioning geometry: stock triangles when stock collisions are active,
		/// otherwise the scene triangles from BevAPI.GetTriangles.
		/// </summary>
		private List<DALVEREX.Genamo.Triangle3d> alltriangles = new List<DALVEREX.Genamo.Triangle3d>();
		/// <summary>
		/// Cleared while an interactive operation runs; FormClosing cancels any close attempt while
		/// it is false.
		/// </summary>
		private bool allowclose = true;
		/// <summary>
		/// Null until the Shown handler runs, and DoCollide dereferences it, so RebuildGrid and
		/// UpdateSelected need Shown to have happened first.
		/// </summary>
		private CollisionDetection Collision;

		/// <summary>
		/// Stock mesh added to the viewport on Shown and removed again in FormClosing.
		/// </summary>
		private Entity StockMesh;
		/// <summary>
		/// Non-null only while EditVector's interactive positioning runs. The tilt, rotate and
		/// clamp buttons then steer this live tool instead of writing to the stored connections.
		/// </summary>
		private PositionTool PosToolEvent;

		#endregion

		#region Constructors
		/// <summary>
		/// Marks the connections as manually sorted from the start. Several edits later clear this
		/// flag around RecalcLines/RecalcCons and then set it again.
		/// </summary>
		public ConnectForm(EntityToolPath tp, ConnectEvent evt)
		{
			InitializeComponent();

			Translator.TranslateForm(this, true);

			tp.Settings.ManuallySortedConnections = true;


			this.tp = tp;
			this.evt = evt;

			ToolPathBlock mb = tp.GetBlock(null);

			// && binds tighter than ||. A Dynamic cut counts as closed only when both top and
			// bottom curves are closed; any other cut type only needs a closed top curve.
			IsClosed = (mb.Settings.CutType == CuttingType.Dynamic) && mb.TopCurve.Closed && mb.BotCurve.Closed || 
				mb.Settings.CutType != CuttingType.Dynamic && mb.TopCurve.Closed;			
		}
		#endregion

		#region IHelpIDOverride Members

		/// <summary>
		/// Help identifier returned from ad.ajm.vru().
		/// </summary>
		public string HelpID {
			get{ return ad.ajm.vru(); }
		}

		#endregion

		/// <summary>
		/// Order matters here: the stock mesh and machine limits come first, then the collision
		/// triangles and the Collision object, and RebuildGrid runs last because it needs
		/// Collision.
		/// </summary>
		private void ConnectForm_Shown(object sender, EventArgs e)
		{
			// The stock mesh is shown only when a stock mode is active and stock collisions are
			// enabled, and only if GetStockMesh returned a mesh.
			if (StockForm.StockMode != EnumStockMode.None && StockForm.StockCollisions) {
				StockMesh = StockForm.GetStockMesh();
				if (StockMesh != null) {
					BevAPI.Viewport.Add(StockMesh, false);
				}
			}

			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			maxtilt = mac.HeadMaxTilt;
			uniEdit3.Value = maxtilt;

			// Dynamic cuts lose interpolation and both tilt and rotate groups. For all other cut
			// types every connection is set non-ruled.
			if (tp.Settings.CutType == CuttingType.Dynamic) {
				InterpolateBtn.Enabled = false;
				groupBox1.Enabled = false;
				groupBox2.Enabled = false;
			}
			else {
				foreach (ConnectionVector con in tp.GetBlock(null).Connections) {
					con.Ruled = false;
				}
			}

			NormalsBtn.Enabled = tp.Settings.CutType == CuttingType.Dynamic;

			// Uses the stock triangles only when stock mode and stock collisions are both on,
			// mirroring the stock-mesh condition above.
			alltriangles = StockForm.StockMode == EnumStockMode.None || !StockForm.StockCollisions ?
				BevAPI.GetTriangles(null, true) : StockForm.GetStock();

			Collision = new CollisionDetection(alltriangles, ToolTriangles());

			RebuildGrid();
		}
		/// <summary>
		/// Meshes each Solid entity of the tool and copies every indexed triangle into a
		/// Triangle3d. Non-solid entities are skipped, so the list is empty if the tool has no
		/// solids.
		/// </summary>
		private List<Triangle3d> ToolTriangles()
		{
			List<Triangle3d> tris = new List<Triangle3d>();
			foreach (Entity ent in BevAPI.GetTool().CreateTool()) {
				if (ent is Solid) {
					Mesh m = (ent as Solid).ConvertToMesh(true);
					foreach (IndexTriangle indt in m.Triangles) {
						Point3D p0 = m.Vertices[indt.V1];
						Point3D p1 = m.Vertices[indt.V2];
						Point3D p2 = m.Vertices[indt.V3];

						Point3d v0 = new Point3d(p0.X, p0.Y, p0.Z);
						Point3d v1 = new Point3d(p1.X, p1.Y, p1.Z);
						Point3d v2 = new Point3d(p2.X, p2.Y, p2.Z);

						tris.Add(new Triangle3d(v0, v1, v2));
					}
				}
			}
			return tris;
		}

		#region Selection
		/// <summary>
		/// Rebuilds evt's selection from the grid and refreshes only the selected rows' tilt and
		/// collision cells. Tilt is stored in radians and shown in degrees with two decimals, so
		/// 0.5236 rad shows as about 30.00.
		/// </summary>
		private void UpdateSelected()
		{
			evt.ClearSelected();

			foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
				evt.AddSelected(r.Index);
				ConnectionVector con = tp.GetBlock(null).Connections[r.Index];
				string div = BevAPI.RealToString(con.ToolTilt * BevAPI.RadToDeg, 2, true);
				r.Cells[1].Value = div;
                r.Cells[2].Value = DoCollide(con) ? ad.ajm.hbf() : ad.ajm.hbe();
            }
			BevAPI.Invalidate();
		}

		/// <summary>
		/// Makes sel the only selected row, scrolls it into view and passes the single selection to
		/// evt.
		/// </summary>
		internal void SetSelected(int sel)
		{
			dataGridView1.ClearSelection();
			dataGridView1.Rows[sel].Selected = true;
			EnsureVisibleRow(sel);
			evt.SetSelected(sel);
			BevAPI.Invalidate();
		}
		/// <summary>
		/// Adds sel to the current selection without clearing the rows already selected.
		/// </summary>
		internal void AddSelected(int sel)
		{
			dataGridView1.Rows[sel].Selected = true;
			EnsureVisibleRow(sel);
			evt.AddSelected(sel);
			BevAPI.Invalidate();
		}
		/// <summary>
		/// Range selection: every row between the row at SelectedRows[0] and sel is selected,
		/// inclusive. With that row at 3 and sel at 7, rows 3 to 7 are added. With nothing selected
		/// it falls back to SetSelected.
		/// </summary>
		internal void AddSelectedTo(int sel)
		{
			if (dataGridView1.SelectedRows.Count > 0) {
				int olds = dataGridView1.SelectedRows[0].Index;
				for (int i = Math.Min(sel, olds); i <= Math.Max(sel, olds); i++) {
					dataGridView1.Rows[i].Selected = true;
					evt.AddSelected(i);
				}
				EnsureVisibleRow(sel);
				BevAPI.Invalidate();
			}
			else {
				SetSelected(sel);
			}
		}

		/// <summary>
		/// Scrolls the DataGridView so the visible area include the row.
		/// Scrolling is kept minimal so we scroll the row to the bottom if not visible
		/// with current scrolling.
		/// </summary>
		/// <param name="rowToShow"></param>
		private void EnsureVisibleRow(int rowToShow)
		{
			DataGridView dataGridView = dataGridView1;
			if ((rowToShow >= 0) && (rowToShow < dataGridView.RowCount)) {
				// Worked example: first displayed row 10, five rows visible, target 17. The target
				// is below the view, so the first row becomes 17 - 4 = 13 and rows 13 to 17 are
				// displayed.
				int visibleRowCount = dataGridView.DisplayedRowCount(false);
				int firstDisplayedRow = dataGridView.FirstDisplayedScrollingRowIndex;
				if (rowToShow < firstDisplayedRow) {
					//
					// The row is "above" the visible area so scroll the minimum
					// needed to show it - i.e. at the top.
					//
					dataGridView.FirstDisplayedScrollingRowIndex = rowToShow;
				}
				else if (rowToShow >= firstDisplayedRow + visibleRowCount) {
					//
					// Scroll down so row is at the bottom of the visible area
					//
					dataGridView.FirstDisplayedScrollingRowIndex = rowToShow - (visibleRowCount - 1);
				}
			}
		}

		/// <summary>
		/// Keeps the Up/Down buttons, evt's selection and the info fields in step with the grid.
		/// The direction text, tilt and standoff always come from the row at SelectedRows[0]; with
		/// no selection a fixed text is shown instead.
		/// </summary>
		private void dataGridView1_SelectionChanged(object sender, EventArgs e)
		{
			EnableDownBtn();
			EnableUpBtn();

			evt.ClearSelected();
			if (dataGridView1.SelectedRows.Count > 0) {
				foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
					evt.AddSelected(r.Index);
				}
			}
			if (dataGridView1.SelectedRows.Count <= 0) {
				VectorInfo.Text = ad.ajm.dkb();
				BevAPI.Invalidate();
			}
			else {
				VectorInfo.Text = tp.GetBlock(null).Connections[dataGridView1.SelectedRows[0].Index].DirInfo();
				UpdateAbsoultTilt(dataGridView1.SelectedRows[0].Index);
				UpdateStandoff(dataGridView1.SelectedRows[0].Index);
				BevAPI.Invalidate();
			}
		}

		/// <summary>
		/// Loads the standoff of connection idx into the Standoff editor without applying it;
		/// Standoff_Validated writes it back.
		/// </summary>
		private void UpdateStandoff(int idx)
		{
			Standoff.Value = tp.GetBlock(null).Connections[idx].Standoff;
			Standoff.Refresh();
		}

		#endregion

		#region Tools
		/// <summary>
		/// Only the row at SelectedRows[0] is edited, even when several rows are selected.
		/// </summary>
		private void ToolTiltBtn_Click(object sender, EventArgs e)
		{
			this.Focus();

			if (dataGridView1.SelectedRows.Count > 0) {

				int idx = dataGridView1.SelectedRows[0].Index;
				EditTool(idx); 
			}
		}
		/// <summary>
		/// Gives the viewport focus and then runs EditVector for idx under every cut type.
		/// </summary>
		public void EditTool(int idx)
		{
			BevAPI.Viewport.Focus();

			if (tp.Settings.CutType == CuttingType.Dynamic) {
				EditVector(idx);
			}
			else {
				EditVector(idx);
			}
		}
		/// <summary>
		/// Turns the live tool vector into an absolute tilt in degrees: the vector is negated and
		/// normalized, then its angle to +Z is taken. For example (0,0,-1) gives 0 and (1,0,-1)
		/// gives 45.
		/// </summary>
		private void PositionToolCallback(Vector3D v)
		{
			Vector3D v2 = (Vector3D)v.Clone();
			v2.Negate();
			v2.Normalize();
			uniEdit1.Value = Vector3D.AngleBetween(Vector3D.AxisZ, v2) * BevAPI.RadToDeg;
			uniEdit1.Refresh();
		}
		/// <summary>
		/// Shows the stored tilt of connection idx, converted from radians to degrees.
		/// </summary>
		private void UpdateAbsoultTilt(int idx)
		{
			uniEdit1.Value = tp.GetBlock(null).Connections[idx].ToolTilt * BevAPI.RadToDeg;
			uniEdit1.Refresh();
		}
		/// <summary>
		/// Re-picks the bottom end of connection idx. It acts only for Dynamic cuts with a bottom
		/// curve. ConRuled is called with tc null, so it always takes the branch that asks for a
		/// bottom point. On success the list entry is replaced by a new object, and the sort flag
		/// is cleared only for the recalculation.
		/// </summary>
		public void EditRuled(int idx)
		{
			ConnectionVector con = tp.GetBlock(null).Connections[idx];

			evt.ClearSelected();
			dataGridView1.ClearSelection();
			SetSelected(idx);

			ToolPathBlock tpb = tp.GetBlock(null);
			CompositeCurve tc = tp.GetSubcurve().ToCompositeCurve();

			CompositeCurve bc = null;
			if (tpb.BotCurve != null && tpb.Settings.CutType == CuttingType.Dynamic) {
				bc = tpb.BotCurve.ToCompositeCurve();
			}

			if (bc != null) { // == dynamic cut
				try {
					AddBtn.Enabled = false;
					DeleteBtn.Enabled = false;
					ToolTiltBtn.Enabled = false;
					SimulateBtn.Enabled = false;
					allowclose = false;
					dataGridView1.Enabled = false;

                    List<List<Point3D>> cp = new List<List<Point3D>>();
                    cp.Add(tpb.GetBotConnectionPoints(tp.Transformation));
                    // TopPos is cloned because ConRuled transforms its pt argument in place.
                    ConnectionVector newcon = ConRuled(null, bc, (Point3D)con.TopPos.Clone(), cp);
                    if(newcon != null) {
						tpb.Connections[idx] = newcon;
						tpb.Settings.ManuallySortedConnections = false;
						evt.RecalcLines();
						evt.RecalcCons();
						tpb.Settings.ManuallySortedConnections = true;
						UpdateSelected();
					}
					
				}
				catch {
                }
				finally {
					allowclose = true;
					dataGridView1.Enabled = true;
					PosToolEvent = null;
					AddBtn.Enabled = true;
					DeleteBtn.Enabled = true;
					ToolTiltBtn.Enabled = true;
					SimulateBtn.Enabled = true;
				}
			}
		}
		/// <summary>
		/// Runs an interactive PositionTool in world coordinates, starting from the connection's
		/// top point, tool position, direction and curve tangent. The result is written back in
		/// block coordinates. A null ResDir leaves the connection unchanged. Buttons and closing
		/// are blocked until the finally block restores them and clears PosToolEvent.
		/// </summary>
		public void EditVector(int idx)
		{
			ConnectionVector con = tp.GetBlock(null).Connections[idx];

			evt.ClearSelected();
			dataGridView1.ClearSelection();
			SetSelected(idx);

			// Each value is cloned before TransformBy, which changes its target in place; without
			// the clones the stored connection would be moved into world space.
			Point3D topsel = (Point3D)con.TopPos.Clone();
			Point3D toolpos = (Point3D)CalcToolPos(con).Clone();
			Vector3D toolvector = (Vector3D)con.Dir.Clone();
			Vector3D surfdir = tp.GetBlock(null).TopCurve.Tangent(con.TopParam);
			topsel.TransformBy(tp.Transformation);
			toolpos.TransformBy(tp.Transformation);
			toolvector.TransformBy(tp.Transformation);
			surfdir.TransformBy(tp.Transformation);

			ToolPathBlock tpb = tp.GetBlock(null);
			CompositeCurve tc = tp.GetSubcurve().ToCompositeCurve();

			CompositeCurve bc = null;
			if (tpb.BotCurve != null && tpb.Settings.CutType == CuttingType.Dynamic) {
				bc = tpb.BotCurve.ToCompositeCurve();
			}

			try {
				AddBtn.Enabled = false;
				DeleteBtn.Enabled = false;
				ToolTiltBtn.Enabled = false;
				InterpolateBtn.Enabled = false;
				SimulateBtn.Enabled = false;
				allowclose = false;
				dataGridView1.Enabled = false;

				PosToolEvent = new PositionTool(LTF.Modify, topsel, toolvector, toolpos, alltriangles,
					surfdir, PositionToolCallback, con.Standoff, tp.Settings.CutType, bc);
				PosToolEvent.Run();

				// A non-null BottomPos, set for Dynamic cuts, also moves the bottom end, with its
				// parameter recomputed on the block's bottom curve.
				if (PosToolEvent.ResDir != null) {
					if (PosToolEvent.BottomPos != null) {
						double bottomparam = tpb.BotCurve.Param(PosToolEvent.BottomPos);
						con.BotParam = bottomparam;
						con.BotPos = PosToolEvent.BottomPos;
					}

					// The edited direction and the tool's extra offset become the connection's Dir
					// and Standoff. The Standoff field is updated to match.
					con.Dir = tp.TransformVectorToBlock(PosToolEvent.ResDir);
					con.Standoff = PosToolEvent.ExtraOffset;
					Standoff.Value = con.Standoff;
					evt.RecalcLines();
					evt.RecalcCons();
					UpdateSelected();
				}
			}
			catch (Exception) {
            }
			finally {
				allowclose = true;
				dataGridView1.Enabled = true;
				PosToolEvent = null;
				AddBtn.Enabled = true;
				DeleteBtn.Enabled = true;
				ToolTiltBtn.Enabled = true;
				InterpolateBtn.Enabled = true;
				SimulateBtn.Enabled = true;
			}
		}

		/// <summary>
		/// Computes where the tool sits on the line through TopPos along -Dir, chosen by
		/// ToolPos.Position. Standoff is added only in Follow mode with addstandoff set. Example:
		/// TopPos (0,0,0), Dir (0,0,-1), FollowOffset 10, Standoff 2, addstandoff true gives length
		/// 12 and a result of (0,0,12).
		/// </summary>
		private Point3D CalcToolPos(ConnectionVector c, bool addstandoff = false)
		{
			ToolPathBlock tpb = tp.GetBlock(null);
			Vector3D dir = (Vector3D)c.Dir.Clone();
			Line tool = new Line(c.TopPos, c.TopPos + dir);

			if (tpb.Settings.ToolPos.Position == ToolPosType.Follow) {

				if (addstandoff) {
					dir.Length = tpb.Settings.ToolPos.FollowOffset + c.Standoff;
				}
				else {
					dir.Length = tpb.Settings.ToolPos.FollowOffset;
				}
				tool.StartPoint -= dir;

				return tool.StartPoint;
			}
			else if (tpb.Settings.ToolPos.Position == ToolPosType.Plane || tpb.Settings.ToolPos.Position == ToolPosType.Stock && StockForm.StockMode == EnumStockMode.None) {

				Plane plane = tpb.Settings.ToolPos.OffsetPlane;
				Vector3D pv = (Vector3D)plane.AxisZ.Clone();
				pv.Length = tpb.Settings.ToolPos.PlaneOffset;
				plane.Translate(pv);
				Vector3D rdir = (Vector3D)dir.Clone();
				rdir.Negate();
				rdir.Length = BevAPI.VecDistToPlane(tool.StartPoint, rdir, plane, 500);

				return tool.StartPoint + rdir;
			}
			else if (tpb.Settings.ToolPos.Position == ToolPosType.Stock) {

				Vector3D rdir = (Vector3D)dir.Clone();
				rdir.Negate();
				rdir.Length = StockForm.VecDistToStock(tool.StartPoint, rdir, 500) + tpb.Settings.ToolPos.PlaneOffset;

				return tool.StartPoint + rdir;
			}
			else {
				Plane plane = Plane.XY;
				Vector3D pv = (Vector3D)plane.AxisZ.Clone();
				pv.Length = tpb.Settings.ToolPos.FixedOffset;
				plane.Translate(pv);
				Vector3D rdir = (Vector3D)dir.Clone();
				rdir.Negate();
				rdir.Length = BevAPI.VecDistToPlane(tool.StartPoint, rdir, plane, 500);

				return tool.StartPoint + rdir;
			}
		}
		#endregion

		#region Form Events
		/// <summary>
		/// Closing is refused while an interactive pick runs; otherwise the temporary stock mesh
		/// leaves the viewport.
		/// </summary>
		private void ConnectForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!allowclose) {
				e.Cancel = true;
				return;
			}
			if(StockMesh != null) {
				BevAPI.Viewport.Remove(StockMesh);
			}
			StockMesh = null;
		}

		/// <summary>
		/// Wired to SimulateBtn. The form is hidden during the simulation and made visible again in
		/// finally, even if the simulation throws.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			try {
				Visible = false;
				SimEvent se = new SimEvent(LTF.Simulate, tp);
				se.Run();
			}
			catch {
			}
			finally {
				Visible = true;
			}
		}

		private void OKBtn_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Like OK, this only closes. Edits were applied to the block as they were made, and
		/// nothing here restores earlier values.
		/// </summary>
		private void CancelBtn_Click(object sender, EventArgs e)
		{
			Close();
		}

		#endregion
		#region Interpolate View
		/// <summary>
		/// Linearly blends Dir and Standoff between the first and last selected connections,
		/// weighted by TopParam, for every connection between them. It needs at least two rows. The
		/// selection must be contiguous; on a closed profile a selection that wraps past the end is
		/// reordered by FixIdsList.
		/// </summary>
		private void InterpolateBtn_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count > 1) {
				int first = dataGridView1.Rows.Count;
				int last = -1;
				List<int> selectedrow_ids = new List<int>();
				for (int i = 0; i < dataGridView1.SelectedRows.Count; i++) {
					int sel = dataGridView1.SelectedRows[i].Index;
					selectedrow_ids.Add(sel);
					if (sel < first) {
						first = sel;
					}
					if (sel > last) {
						last = sel;
					}
				}
				ToolPathBlock tpb = tp.GetBlock(null);

				selectedrow_ids.Sort();
				bool goodrange = true;
				for (int i = 1; i < selectedrow_ids.Count; i++) {
					if (selectedrow_ids[i] != selectedrow_ids[i - 1] + 1) {
						goodrange = false;
						break;
					}
				}

				if (goodrange == false) {
					if (IsClosed) {
						selectedrow_ids = FixIdsList(selectedrow_ids, tpb.Connections.Count);
						if (selectedrow_ids.Count <= 0) {
							MessageBox.Show(LTF.NotPossible);
							return;
						}
						first = selectedrow_ids[0];
						last = selectedrow_ids[selectedrow_ids.Count - 1];
					}
					else {
						MessageBox.Show(LTF.NotPossible);
						return;
					}
				}

				// After FixIdsList, first and last can exceed the connection count, so every index
				// goes through Calc.Mod. The loop stops on != last because last is the end of the
				// wrapped run.
				if (IsClosed) {
					int conlen = tpb.Connections.Count;
					ConnectionVector start = tpb.Connections[DALVEREX.Genamo.Calc.Mod(first, conlen)];
					ConnectionVector end = tpb.Connections[DALVEREX.Genamo.Calc.Mod(last, conlen)];

					// Worked example: start TopParam 2, end 6, middle 3 gives part 0.25, so Dir =
					// start + 0.25 * (end - start), scaled back to the middle vector's original
					// length.
					double d1 = end.TopParam - start.TopParam;
					for (int itr = first + 1; itr != last; itr++) {
						ConnectionVector mid = tpb.Connections[DALVEREX.Genamo.Calc.Mod(itr, conlen)];
						double part = (mid.TopParam - start.TopParam) / d1;
						double ol = mid.Dir.Length;
						mid.Dir = start.Dir + (end.Dir - start.Dir) * part;
						mid.Standoff = start.Standoff + (end.Standoff - start.Standoff) * part;
						mid.Dir.Length = ol;
					}
				}
				else {
					ConnectionVector start = tpb.Connections[first];
					ConnectionVector end = tpb.Connections[last];

					double fulllen = end.TopParam - start.TopParam;
					for (int itr = first + 1; itr < last; itr++) {
						ConnectionVector mid = tpb.Connections[itr];
						double part = (mid.TopParam - start.TopParam) / fulllen;
						double ol = mid.Dir.Length;
						mid.Dir = start.Dir + (end.Dir - start.Dir) * part;
						mid.Standoff = start.Standoff + (end.Standoff - start.Standoff) * part;
						mid.Dir.Length = ol;
					}
				}

				evt.RecalcLines();
				evt.RecalcCons();
				UpdateSelected();
			}
		}

		/// <summary>
		/// Rebuilds a sorted, wrapped selection on a closed profile as one increasing run. j is the
		/// first position where ids[i] != i. The tail from j comes first, then count - 1, then the
		/// leading run shifted by count. Example with count 10: [0,1,7,8] gives j = 2 and
		/// [7,8,9,10,11]. Any list that is still not consecutive comes back empty.
		/// </summary>
		private List<int> FixIdsList(List<int> ids, int count)
		{
			int j = 0;
			for (int i = 0; i < ids.Count; i++) {
				if (ids[i] != i) {
					j = i;
					break;
				}
			}

			List<int> l = new List<int>();
			for (int i = j; i < ids.Count; i++) {
				l.Add(ids[i]);
			}
			l.Add(count - 1);
			for (int i = 0; i < j; i++) {
				l.Add(ids[i] + count);
			}

			bool goodrange = true;
			for (int i = 1; i < l.Count; i++) {
				if (l[i] != l[i - 1] + 1) {
					goodrange = false;
					break;
				}
			}
			if (goodrange == false) {
				l.Clear();
			}
			return l;
		}
		#endregion
		#region Normal View
		/// <summary>
		/// A header click reports RowIndex -1 and is ignored.
		/// </summary>
		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0) {
				return;
			}
			EditTool(e.RowIndex);
		}
		/// <summary>
		/// Absolute tilt from uniEdit1. During live positioning only the tool preview moves, using
		/// the connection at SelectedRows[0]; otherwise every selected connection is tilted and
		/// recalculated.
		/// </summary>
		private void ApplyAbsoluteTilt_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count > 0) {
				if (PosToolEvent != null) {
					ConnectionVector con = tp.GetBlock(null).Connections[dataGridView1.SelectedRows[0].Index];
					PosToolEvent.Set(con.CalcTiltVector(uniEdit1.Value, tp.GetBlock(null)));
				}
				else {
					foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
						tp.GetBlock(null).Connections[r.Index].SetTilt(uniEdit1.Value, tp.GetBlock(null));
					}
					evt.RecalcLines();
					evt.RecalcCons();
					UpdateSelected();
				}
			}
		}

		/// <summary>
		/// Relative tilt: adds uniEdit2 degrees to the current tilt, either the live tool's or each
		/// stored one converted from radians, e.g. 30 + 5 gives 35. The field then resets to 0, so
		/// each click applies the entered delta only once.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count > 0) {
				if (PosToolEvent != null) {
					ConnectionVector con = tp.GetBlock(null).Connections[dataGridView1.SelectedRows[0].Index];
					PosToolEvent.Set(con.CalcTiltVector(PosToolEvent.CurrentTilt + uniEdit2.Value, tp.GetBlock(null)));
				}
				else {
					foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
						ConnectionVector con = tp.GetBlock(null).Connections[r.Index];
						con.SetTilt(con.ToolTilt * BevAPI.RadToDeg + uniEdit2.Value, tp.GetBlock(null));
					}
					evt.RecalcLines();
					evt.RecalcCons();
					UpdateSelected();
				}
				uniEdit2.Value = 0;
			}
		}

		/// <summary>
		/// Clamps tilt to the uniEdit3 limit, which starts at the machine's head max tilt. Only
		/// connections tilted beyond it are changed; smaller tilts are left alone.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count > 0) {
				// Add a security that the move will not be "too much"
				if (PosToolEvent != null) {
					ConnectionVector con = tp.GetBlock(null).Connections[dataGridView1.SelectedRows[0].Index];
					if (PosToolEvent.CurrentTilt > uniEdit3.Value) {
						PosToolEvent.Set(con.CalcTiltVector(uniEdit3.Value, tp.GetBlock(null)));
					}
				}
				else {
					foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
						ConnectionVector con = tp.GetBlock(null).Connections[r.Index];
						if (con.ToolTilt * BevAPI.RadToDeg > uniEdit3.Value) {
							con.SetTilt(uniEdit3.Value, tp.GetBlock(null));
						}
					}
					evt.RecalcLines();
					evt.RecalcCons();
					UpdateSelected();
				}
			}
		}
		#endregion
		#region Edit Buttons

		/// <summary>
		/// Repeats point picks until Accept or a null point. The connection points are rebuilt each
		/// round so new connections show. Dynamic cuts pair the pick with a point on the other
		/// curve through ConRuled. Other cuts map the pick to block space and take an interpolated
		/// direction with standoff 0. A negative index from InsertConnectionSorted means nothing
		/// was inserted.
		/// </summary>
		private void AddBtn_Click(object sender, EventArgs e)
		{
			Transformation inv = (Transformation)tp.Transformation.Clone();
			inv.Invert();

			Focus();
			ToolPathBlock tpb = tp.GetBlock(null);
			CompositeCurve tc = tp.GetSubcurve().ToCompositeCurve();
			CompositeCurve bc = null;

			if (tpb.BotCurve != null && tpb.Settings.CutType == CuttingType.Dynamic) {
				bc = tpb.BotCurve.ToCompositeCurve();
				// The bottom curve is moved into world space for picking; the block's own BotCurve
				// stays in block coordinates.
				bc.TransformBy(tp.Transformation);
			}

			try {
				AddBtn.Enabled = false;
				DeleteBtn.Enabled = false;
				ToolTiltBtn.Enabled = false;
				InterpolateBtn.Enabled = false;
				SimulateBtn.Enabled = false;
				allowclose = false;

				while (true) {
					List<List<Point3D>> cp = new List<List<Point3D>>();
					cp.Add(tpb.GetTopConnectionPoints(tp.Transformation));
					if(bc != null) {
						cp.Add(tpb.GetBotConnectionPoints(tp.Transformation));
					}

					Point3D pt = BevAPI.GetPointOnCurve(LTF.Add, null, cp, out EventOption evttype, out int tempPosOnPolyline, BevAPI.ConvertToList(Event3d5x.Accept), tc, bc);
					if (pt == null || evttype == Event3d5x.Accept) {
						break;
					}
					else {
						int id = -1;
						if (tpb.Settings.CutType == CuttingType.Dynamic) {
							ConnectionVector con = ConRuled(tc, bc, pt, cp);
							if (con != null) {
								id = tpb.InsertConnectionSorted(con);
							}
						}
						else {
							pt.TransformBy(inv);

							double top = tpb.TopCurve.Param(pt);

							Vector3D tangent = tpb.GetInterpolatedDir(top);

							ConnectionVector con = new ConnectionVector(top, pt, tangent, 0);
							id = tpb.InsertConnectionSorted(con);
						}

						if (id >= 0) {
							RebuildGrid();
							evt.RecalcLines();
							evt.RecalcCons();
							tp.Settings.ManuallySortedConnections = true;
							dataGridView1.ClearSelection();
							dataGridView1.Rows[id].Selected = true;
							UpdateSelected();
							EnsureVisibleRow(id);
						}
					}
				}
			}
			catch {
            }
            finally {
				AddBtn.Enabled = true;
				DeleteBtn.Enabled = true;
				ToolTiltBtn.Enabled = true;
				InterpolateBtn.Enabled = true;
				SimulateBtn.Enabled = true;
				allowclose = true;
			}
		}

		/// <summary>
		/// Builds a two-ended connection from a picked point. Whichever curve (tc or bc) lies
		/// closer to pt decides which end it is, and the user then picks the other end. With tc
		/// null the pick always counts as the top point. Both ends are mapped to block space,
		/// snapped onto the block curves and parameterized. Callers pass a non-null bc.
		/// </summary>
		private ConnectionVector ConRuled(CompositeCurve tc, CompositeCurve bc, Point3D pt, List<List<Point3D>> conpts)
		{
			Transformation inv = (Transformation)tp.Transformation.Clone();
			inv.Invert();
			ToolPathBlock tpb = tp.GetBlock(null);
			double tparam = 0;
			double bparam = 0;
			if (tc != null) {
				tc.ClosestPointTo(pt, out tparam);
			}
			if (bc != null) {
				bc.ClosestPointTo(pt, out bparam);
			}
			// The caller's list is emptied so the second pick only offers the other curve's
			// connection points.
			conpts.Clear();

			EventOption BottomBottom = new EventOption(ad.ajm.vrv(), LTF.Closest, new ShortKey(Keys.Enter, false, false, false), true, true, true, null, true);

			Point3D topcon;
			Point3D botcon;

			if (tc == null || pt.DistanceTo(tc.PointAt(tparam)) < pt.DistanceTo(bc.PointAt(bparam))) {

				conpts.Add(tpb.GetBotConnectionPoints(tp.Transformation));

				BevAPI.Viewport.Focus();
				botcon = BevAPI.GetPointOnCurve(LTF.Connect, pt, conpts, out EventOption evtType, out int tempPosOnPolyline, BevAPI.ConvertToList(BottomBottom), bc);

				// Choosing the Enter option snaps the bottom end to the bottom-curve point closest
				// to the first pick instead of the picked point.
				if (evtType == BottomBottom) {
					bc.ClosestPointTo(pt, out bparam);
					botcon = bc.PointAt(bparam);
				}

				pt.TransformBy(inv);
				botcon.TransformBy(inv);

				pt = tpb.TopCurve.ClosestPointTo(pt);
				botcon = tpb.BotCurve.ClosestPointTo(botcon);

				double normal_tb = tpb.TopCurve.Param(pt);
				double normal_tt = tpb.BotCurve.Param(botcon);

				// A negative parameter on either curve makes the pick fail, and null is returned.
				if (normal_tb < 0 || normal_tt < 0) {
					return null;
				}

				return new ConnectionVector(normal_tb, normal_tt, pt, botcon);
			}
			else {

				conpts.Add(tpb.GetTopConnectionPoints(tp.Transformation));

				topcon = BevAPI.GetPointOnCurve(LTF.Connect, pt, conpts, out EventOption evtType, out int tempPosOnPolyline, BevAPI.ConvertToList(Event3d5x.Accept), tc);

				// Accept here snaps the top end to the top-curve point closest to the picked
				// bottom point.
				if (evtType != null && evtType.id == Event3d5x.Accept.id) {
					tc.ClosestPointTo(pt, out tparam);
					topcon = tc.PointAt(tparam);
				}

				pt.TransformBy(inv);
				topcon.TransformBy(inv);
				topcon = tpb.TopCurve.ClosestPointTo(topcon);
				pt = tpb.BotCurve.ClosestPointTo(pt);

				double normal_tt = tpb.TopCurve.Param(topcon);
				double normal_tb = tpb.BotCurve.Param(pt);

				return new ConnectionVector(normal_tt, normal_tb, topcon, pt);
			}
		}

		/// <summary>
		/// Recreates all rows from Connections. On a closed profile the last connection gets no
		/// row, so 5 connections give rows numbered 1 to 4. Column 0 holds the 1-based number.
		/// </summary>
		private void RebuildGrid()
		{
			ToolPathBlock tpb = tp.GetBlock(null);
			dataGridView1.Rows.Clear();
			if (IsClosed) {
				dataGridView1.Rows.Add(tp.GetBlock(null).Connections.Count - 1);
			}
			else {
				dataGridView1.Rows.Add(tp.GetBlock(null).Connections.Count);
			}
			for (int i = 0; i < tpb.Connections.Count; i++) {
				ConnectionVector c = tpb.Connections[i];
				if (IsClosed && i == tpb.Connections.Count - 1) {
					break;
				}
				string div = BevAPI.RealToString(c.ToolTilt * BevAPI.RadToDeg, 2, true);
				dataGridView1.Rows[i].Cells[0].Value = (i+1);
				dataGridView1.Rows[i].Cells[1].Value = div;
                dataGridView1.Rows[i].Cells[2].Value = DoCollide(c) ? ad.ajm.hbf() : ad.ajm.hbe();
            }
		}

        /// <summary>
        /// Places the tool, including its standoff, at its world position and direction, and tests
        /// the tool triangles against the collision triangles.
        /// </summary>
        private bool DoCollide(ConnectionVector con)
        {
            Point3D toolpos = (Point3D)CalcToolPos(con, true).Clone();
            Vector3D toolvector = (Vector3D)con.Dir.Clone();

            toolpos.TransformBy(tp.Transformation);
            toolvector.TransformBy(tp.Transformation);

            return Collision.Collision(GetTransform(toolvector, toolpos));
        }


		/// <summary>
		/// Rotates the tool's reference axis (0,0,-1) onto v about their cross product, then
		/// combines that with a translation to pos. The rotation step is skipped when the angle is
		/// exactly 0.
		/// </summary>
		private Matrix3d GetTransform(Vector3D v, Point3D pos)
		{
			Vector3d top = new Vector3d(0, 0, -1);
			Vector3d tov = new Vector3d(v.X, v.Y, v.Z);

			Matrix3d to = new Matrix3d();

			double angle = top.DiffrentialAngle(tov, top.Cross(tov));
			if (angle != 0) {
				to = Matrix3d.Rotate(DALVEREX.Genamo.Point3d.Origo, top.Cross(tov), angle);
			}
			to = to * Matrix3d.Translate(pos.X, pos.Y, pos.Z);

			return to;
		}
		#endregion
		#region Arrow Buttons
		/// <summary>
		/// Row 0 is never deleted, and neither is the last row of an open profile. With six open
		/// rows, selecting 0, 2 and 5 removes only row 2. Deletion is by object reference, so
		/// earlier removals do not shift later targets. Selection returns to the old first-selected
		/// index, clamped to the last row.
		/// </summary>
		private void DeleteBtn_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count > 0) {
				ToolPathBlock tpb = tp.GetBlock(null);
				List<ConnectionVector> dl = new List<ConnectionVector>();
				int sel = dataGridView1.SelectedRows[0].Index;
				foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
					if (r.Index != 0 && (IsClosed || r.Index != dataGridView1.Rows.Count - 1)) {
						dl.Add(tpb.Connections[r.Index]);
					}
				}
				if (dl.Count <= 0) {
					MessageBox.Show(LTF.NotPossible);
					return;
				}
				foreach (ConnectionVector c in dl) {
					tpb.Connections.Remove(c);
				}
				RebuildGrid();
				evt.RecalcLines();
				evt.RecalcCons();
				if (sel >= dataGridView1.Rows.Count) {
					sel = dataGridView1.Rows.Count - 1;
				}
				if (sel >= 0) {
					SetSelected(sel);
				}
				UpdateSelected();
			}
		}

		/// <summary>
		/// Side rotation by uniEdit4 degrees. It acts on the live tool's current vector while
		/// positioning and on each selected Dir otherwise, then resets the field to 0.
		/// </summary>
		private void button5_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count > 0) {
				if (PosToolEvent != null) {
					ConnectionVector con = tp.GetBlock(null).Connections[dataGridView1.SelectedRows[0].Index];
					PosToolEvent.Set(con.CalcSideRotate(uniEdit4.Value, tp.GetBlock(null), PosToolEvent.currentv));
				}
				else {
					foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
						ConnectionVector con = tp.GetBlock(null).Connections[r.Index];
						con.Dir = con.CalcSideRotate(uniEdit4.Value, tp.GetBlock(null), null);
					}
					evt.RecalcLines();
					evt.RecalcCons();
					UpdateSelected();
				}
				uniEdit4.Value = 0;
			}
		}

		/// <summary>
		/// Forward rotation by uniEdit5 degrees, with the same live and stored behavior as the side
		/// rotation.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count > 0) {
				if (PosToolEvent != null) {
					ConnectionVector con = tp.GetBlock(null).Connections[dataGridView1.SelectedRows[0].Index];
					PosToolEvent.Set(con.CalcForwardRotate(uniEdit5.Value, tp.GetBlock(null), PosToolEvent.currentv));
				}
				else {
					foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
						ConnectionVector con = tp.GetBlock(null).Connections[r.Index];
						con.Dir = con.CalcForwardRotate(uniEdit5.Value, tp.GetBlock(null), null);
					}
					evt.RecalcLines();
					evt.RecalcCons();
					UpdateSelected();
				}
				uniEdit5.Value = 0;
			}
		}

		/// <summary>
		/// Wired to SortBtn. The recalculation runs with ManuallySortedConnections off, the grid is
		/// rebuilt from the resulting order, and the flag is then set again.
		/// </summary>
		private void button3_Click_1(object sender, EventArgs e)
		{
			tp.Settings.ManuallySortedConnections = false;
			evt.RecalcLines();
			evt.RecalcCons();
			RebuildGrid();
			tp.Settings.ManuallySortedConnections = true;
		}


		/// <summary>
		/// Must match the guards in button7_Click. Rows 0 and 1 cannot move up, since row 0 stays
		/// fixed, and on an open profile neither can the last row.
		/// </summary>
		private void EnableUpBtn()
		{
			if (dataGridView1.SelectedRows.Count <= 0) {
				UpBtn.Enabled = false;
				return;
			}
			int sel = dataGridView1.SelectedRows[0].Index;
			if (sel <= 1) {
				UpBtn.Enabled = false;
				return;
			}
			if (!IsClosed && sel >= dataGridView1.Rows.Count - 1) {
				UpBtn.Enabled = false;
				return;
			}
			UpBtn.Enabled = true;
		}
		/// <summary>
		/// Must match the guards in DownBtn_Click. Row 0 and the last grid row cannot move down,
		/// and on an open profile neither can the second to last, which would swap with the fixed
		/// end.
		/// </summary>
		private void EnableDownBtn()
		{
			if (dataGridView1.SelectedRows.Count <= 0) {
				DownBtn.Enabled = false;
				return;
			}
			int sel = dataGridView1.SelectedRows[0].Index;
			if (sel <= 0) {
				DownBtn.Enabled = false;
				return;
			}
			if (sel >= dataGridView1.Rows.Count - 1) {
				DownBtn.Enabled = false;
				return;
			}
			if (sel >= dataGridView1.Rows.Count - 2 && !IsClosed) {
				DownBtn.Enabled = false;
				return;
			}
			DownBtn.Enabled = true;
		}

		/// <summary>
		/// Wired to UpBtn. It swaps the selected entry with the one above in the grid and in
		/// Connections, in step, so row index keeps equal to connection index.
		/// </summary>
		private void button7_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count <= 0) {
				return;
			}
			int sel = dataGridView1.SelectedRows[0].Index;
			if (sel <= 1) {
				return;
			}
			if (!IsClosed && sel >= dataGridView1.Rows.Count - 1) {
				return;
			}

			DataGridViewRow rr = dataGridView1.Rows[sel];
			dataGridView1.Rows.RemoveAt(sel);
			dataGridView1.Rows.Insert(sel - 1, rr);

			ToolPathBlock tpb = tp.GetBlock(null);
			ConnectionVector cc = tpb.Connections[sel];
			tpb.Connections.RemoveAt(sel);
			tpb.Connections.Insert(sel - 1, cc);

			evt.RecalcLines();
			evt.RecalcCons();
			SetSelected(sel - 1);
		}

		/// <summary>
		/// Swaps the selected entry with the one below, under the same rules that EnableDownBtn
		/// uses.
		/// </summary>
		private void DownBtn_Click(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count <= 0) {
				return;
			}
			int sel = dataGridView1.SelectedRows[0].Index;
			if (sel <= 0) {
				return;
			}
			if (sel >= dataGridView1.Rows.Count - 1) {
				return;
			}
			if (sel >= dataGridView1.Rows.Count - 2 && !IsClosed) {
				return;
			}

			DataGridViewRow rr = dataGridView1.Rows[sel];
			dataGridView1.Rows.RemoveAt(sel);
			dataGridView1.Rows.Insert(sel + 1, rr);

			ToolPathBlock tpb = tp.GetBlock(null);
			ConnectionVector cc = tpb.Connections[sel];
			tpb.Connections.RemoveAt(sel);
			tpb.Connections.Insert(sel + 1, cc);

			evt.RecalcLines();
			evt.RecalcCons();
			SetSelected(sel + 1);
		}

		#endregion




		/// <summary>
		/// Wired to button3, for Dynamic cuts only. It discards all connections and creates one at
		/// the start of each subcurve edge, with the bottom end at the closest bottom-curve point.
		/// An open subcurve also gets one at its end point. A working window is shown during the
		/// rebuild.
		/// </summary>
		private void button3_Click_2(object sender, EventArgs e)
		{
			ToolPathBlock tpb = tp.GetBlock(null);
			if (tp.Settings.CutType == CuttingType.Dynamic && tpb.BotCurve != null) {
				GuppyGUI.Window formInfo = BevAPI.ShowNonModalInfo(LTF.Working, ad.ajm.jjm());

				tpb.Connections.Clear();
				CompCurve cc = tp.GetSubcurve();
				for (int i = 0; i < cc.EdgeCount; i++) {
					Point3D ttop = cc.Curve(i).StartPoint;
					Point3D tbot = tpb.BotCurve.ClosestPointTo(ttop);

					double tt = tpb.TopCurve.Param(ttop);
					double tb = tpb.BotCurve.Param(tbot);

					tpb.InsertConnectionSorted(new ConnectionVector(tt, tb, ttop, tbot));
				}
				if (!cc.Closed) {
					Point3D ttop = cc.EndPoint;
					Point3D tbot = tpb.BotCurve.ClosestPointTo(ttop);

					double tt = tpb.TopCurve.Param(ttop);
					double tb = tpb.BotCurve.Param(tbot);

					tpb.InsertConnectionSorted(new ConnectionVector(tt, tb, ttop, tbot));
				}

				RebuildGrid();
				evt.RecalcLines();
				evt.RecalcCons();
				tp.Settings.ManuallySortedConnections = true;

				dataGridView1.ClearSelection();
				dataGridView1.Rows[0].Selected = true;
				UpdateSelected();

				formInfo.Dispose();
			}
		}

		/// <summary>
		/// For Dynamic cuts, reverses the bottom curve and recomputes. A selected row is required
		/// before anything happens.
		/// </summary>
		private void button6_Click(object sender, EventArgs e)
		{
			this.Focus();

			if (dataGridView1.SelectedRows.Count <= 0) {
				return;
			}
			if (tp.Settings.CutType == CuttingType.Dynamic) {
				tp.GetBlock(null).BotCurve.Reverse();
				evt.RecalcLines();
				evt.RecalcCons();
				UpdateSelected();
			}
		}

		/// <summary>
		/// Applies the field to every selected connection. During live positioning it does nothing,
		/// because EditVector takes the standoff from the tool's ExtraOffset when it finishes.
		/// </summary>
		private void Standoff_Validated(object sender, EventArgs e)
		{
			if (dataGridView1.SelectedRows.Count <= 0) {
				return;
			}
			if (PosToolEvent == null) {
				foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
					tp.GetBlock(null).Connections[r.Index].Standoff = Standoff.Value;
				}
				evt.RecalcLines();
				evt.RecalcCons();
				UpdateSelected();
			}
		}

		/// <summary>
		/// Asks for confirmation, with No as the default button, before clearing.
		/// </summary>
		private void button7_Click_1(object sender, EventArgs e)
		{
			if (MessageBox.Show(LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
				return;
			}
			ClearConnections();
		}

		/// <summary>
		/// Removes every connection that Delete could remove: all but row 0 and, on open profiles,
		/// the last row. On closed profiles the connection without a row remains too. Selection
		/// then goes to row 0, or is skipped if the grid is empty.
		/// </summary>
		private void ClearConnections()
		{
			ToolPathBlock tpb = tp.GetBlock(null);
			List<ConnectionVector> dl = new List<ConnectionVector>();
			foreach (DataGridViewRow r in dataGridView1.Rows) {
				if (r.Index != 0 && (IsClosed || r.Index != dataGridView1.Rows.Count - 1)) {
					dl.Add(tpb.Connections[r.Index]);
				}
			}
			if (dl.Count <= 0) {
				return;
			}
			foreach (ConnectionVector c in dl) {
				tpb.Connections.Remove(c);
			}
			RebuildGrid();
			evt.RecalcLines();
			evt.RecalcCons();
			int sel = 0;
			if (sel >= dataGridView1.Rows.Count) {
				sel = dataGridView1.Rows.Count - 1;
			}
			if (sel >= 0) {
				SetSelected(sel);
			}
			UpdateSelected();
		}

		/// <summary>
		/// After confirmation and a clear, re-aims each remaining connection with GetBestNormal in
		/// world space, then loops over top-curve picks. Each new connection gets a best-normal
		/// direction. Once one has been added, an extra option lets the user pick a surface whose
		/// negated normal replaces the last-added connection's direction.
		/// </summary>
		private void NormalsBtn_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
				return;
			}
			ClearConnections();

			Transformation inv = (Transformation)tp.Transformation.Clone();
			inv.Invert();

			Focus();
			ToolPathBlock tpb = tp.GetBlock(null);
			CompositeCurve tc = tp.GetSubcurve().ToCompositeCurve();
			CompositeCurve bc = null;

			try {
				GeometryGrid3d<DALVEREX.Genamo.Triangle3d> grid = new GeometryGrid3d<DALVEREX.Genamo.Triangle3d>();
				AddBtn.Enabled = false;
				DeleteBtn.Enabled = false;
				ToolTiltBtn.Enabled = false;
				InterpolateBtn.Enabled = false;
				SimulateBtn.Enabled = false;
				allowclose = false;

				for (int i = 0; i < tpb.Connections.Count; i++) {
					Point3D conpos = (Point3D)tpb.Connections[i].TopPos.Clone();
					conpos.TransformBy(tp.Transformation);
					Vector3D condir = tpb.Connections[i].Dir;
					condir = tp.TransformVectorToWorld(condir);
					condir = BevAPI.GetBestNormal(conpos, grid, condir);
					tpb.Connections[i].Dir = tp.TransformVectorToBlock(condir);
				}

				RebuildGrid();
				evt.RecalcLines();
				evt.RecalcCons();
				tp.Settings.ManuallySortedConnections = true;

				EventOption SurfaceOption = new EventOption(ad.ajm.vrw(), LTF.SelectSurface, new ShortKey(ad.ajm.vrx()), true, true, true, null, true);
				int lastadded = -1;

				while (true) {
					List<List<Point3D>> cp = new List<List<Point3D>>();
					cp.Add(tpb.GetTopConnectionPoints(tp.Transformation));
					if (bc != null) {
						cp.Add(tpb.GetBotConnectionPoints(tp.Transformation));
					}

					List<EventOption> options = BevAPI.ConvertToList(Event3d5x.Accept);
					if (lastadded >= 0) {
						options = BevAPI.ConvertToList(Event3d5x.Accept, SurfaceOption);
					}

					Point3D pt = BevAPI.GetPointOnCurve(LTF.Add, null, cp, out EventOption evttype, out int tempPosOnPolyline, options, tc, bc);
					if (pt == null || evttype == Event3d5x.Accept) {
						break;
					}

					int id = -1;
					pt.TransformBy(inv);
					double top = tpb.TopCurve.Param(pt);
					Vector3D dir = tpb.GetInterpolatedDir(top);
					dir = tp.TransformVectorToWorld(dir);

					// Reference comparison with the local option object that was offered in this
					// loop.
					if (evttype == SurfaceOption) {
						id = lastadded;
						pt = (Point3D)tpb.Connections[id].TopPos.Clone();
						pt.TransformBy(tp.Transformation);

						devDept.Eyeshot.Entities.Surface surf = BevAPI.SelectSurface(LTF.SelectSurface, out EventOption surfevt, null, out Point3D surfpt, out Vector3D surfdir);
						surf.ClosestPointTo(pt, out double u, out double v);
						dir = (Vector3D)surf.Normal(u, v).Clone();
						dir.Negate();
						tpb.Connections[id].Dir = tp.TransformVectorToBlock(dir);
					}
					else {
						// GetBestNormal works in world space, so the point is moved there and back
						// before the connection is built.
						pt.TransformBy(tp.Transformation);
						dir = BevAPI.GetBestNormal(pt, grid, dir);
						pt.TransformBy(inv);

						ConnectionVector con = new ConnectionVector(top, pt, tp.TransformVectorToBlock(dir), 0);
						id = tpb.InsertConnectionSorted(con);
						lastadded = id;
					}

					if (id >= 0) {
						RebuildGrid();
						evt.RecalcLines();
						evt.RecalcCons();
						// After a surface pick the selection is left unchanged.
						if (evttype != SurfaceOption) {
							tp.Settings.ManuallySortedConnections = true;
							dataGridView1.ClearSelection();
							dataGridView1.Rows[id].Selected = true;
							UpdateSelected();
							EnsureVisibleRow(id);
						}
					}
				}
			}
			catch {
			}
			finally {
				AddBtn.Enabled = true;
				DeleteBtn.Enabled = true;
				ToolTiltBtn.Enabled = true;
				InterpolateBtn.Enabled = true;
				SimulateBtn.Enabled = true;
				allowclose = true;
			}
		}

		/// <summary>
		/// Sets the direction of every selected connection from a picked vector, or with Auto from
		/// the subcurve plane's normal. A vector with Z above 0.1 is flipped, so (0,0,1) becomes
		/// (0,0,-1). It is then moved into block space by the inverse transformation.
		/// </summary>
		private void button8_Click(object sender, EventArgs e)
		{
			try {
				this.Focus();
				AddBtn.Enabled = false;
				DeleteBtn.Enabled = false;
				ToolTiltBtn.Enabled = false;
				InterpolateBtn.Enabled = false;
				SimulateBtn.Enabled = false;
				allowclose = false;

				Vector3D defdir = new Vector3D(0, 0, -1);
				EventOption AutoOption = new EventOption(ad.ajm.laz(), LTF.Auto, new ShortKey(Keys.A, false, false, false), true, true, true, null, true);
				Vector3D dir = BevAPI.SelectVector(LTF.SpecifyDirection, defdir, out EventOption evttype, BevAPI.ConvertToList(AutoOption));

				if (evttype != null && evttype.id == ad.ajm.laz()) {
					dir = tp.GetSubcurve().Plane().AxisZ;
				}

				if (dir != null) {
					if (dir.Z > 0.1) {
						dir.Negate();
					}
					Transformation inv = (Transformation)tp.Transformation.Clone();
					inv.Invert();
					dir.TransformBy(inv);

					foreach (DataGridViewRow r in dataGridView1.SelectedRows) {
						tp.GetBlock(null).Connections[r.Index].Dir = dir;
					}
					evt.RecalcLines();
					evt.RecalcCons();
					UpdateSelected();
				}
			}
			catch {
			}
			finally {
				AddBtn.Enabled = true;
				DeleteBtn.Enabled = true;
				ToolTiltBtn.Enabled = true;
				InterpolateBtn.Enabled = true;
				SimulateBtn.Enabled = true;
				allowclose = true;
			}
		}

		/// <summary>
		/// Copies the connection's direction text to the clipboard.
		/// </summary>
		private void VectorInfo_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Clipboard.SetText(VectorInfo.Text);
			CoreAPI.ShowInfoMessageMS(LTF.CopiedToClipboard, 400);
		}

		/// <summary>
		/// Replaces the tooltip with its translated text each time it pops up. The handler is
		/// detached during the replacement, so any popup raised by SetToolTip does not re-enter it.
		/// </summary>
		private void toolTip1_Popup(object sender, PopupEventArgs e)
		{
			toolTip1.Popup -= toolTip1_Popup;
			toolTip1.SetToolTip(e.AssociatedControl, Translator.GetString(toolTip1.GetToolTip(e.AssociatedControl)));
			toolTip1.Popup += toolTip1_Popup;
		}

		#region Dispose
		/// <summary>
		/// Releases the designer's component container, which owns toolTip1, and then the base
		/// form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Column1 holds the row number, Column2 the tilt in degrees and CollisionCol the collision
		/// text; all are read-only.
		/// </summary>
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn CollisionCol;
		private System.Windows.Forms.Button ToolTiltBtn;
		private System.Windows.Forms.Button InterpolateBtn;
		private System.Windows.Forms.Button DeleteBtn;
		private System.Windows.Forms.Button AddBtn;
		/// <summary>
		/// uniEdit3 is the tilt clamp limit, uniEdit2 the relative tilt delta and uniEdit1 the
		/// absolute tilt; uniEdit4 and uniEdit5 are the side and forward rotation angles.
		/// </summary>
		private DALVEREX.DORROTRA.UniEdit uniEdit3;
		private DALVEREX.DORROTRA.UniEdit uniEdit2;
		private DALVEREX.DORROTRA.UniEdit uniEdit1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button ApplyAbsoluteTilt;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button5;
		private DALVEREX.DORROTRA.UniEdit uniEdit4;
		private DALVEREX.DORROTRA.UniEdit uniEdit5;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button SimulateBtn;
		private System.Windows.Forms.Button DownBtn;
		private System.Windows.Forms.Button UpBtn;
		private System.Windows.Forms.Button SortBtn;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button6;
		private DALVEREX.DORROTRA.UniEdit Standoff;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.Button NormalsBtn;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.Label VectorInfo;

		/// <summary>
		/// Designer layout and event wiring. The handler names do not follow the button names:
		/// SimulateBtn runs button3_Click, UpBtn runs button7_Click, SortBtn runs button3_Click_1,
		/// button3 runs button3_Click_2 and button7 runs button7_Click_1. The grid is read-only
		/// with full-row selection, so rows change only through the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectForm));
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.CollisionCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ToolTiltBtn = new System.Windows.Forms.Button();
			this.InterpolateBtn = new System.Windows.Forms.Button();
			this.DeleteBtn = new System.Windows.Forms.Button();
			this.AddBtn = new System.Windows.Forms.Button();
			this.uniEdit3 = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.ApplyAbsoluteTilt = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.button4 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.uniEdit4 = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit5 = new DALVEREX.DORROTRA.UniEdit();
			this.OKBtn = new System.Windows.Forms.Button();
			this.SimulateBtn = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.DownBtn = new System.Windows.Forms.Button();
			this.UpBtn = new System.Windows.Forms.Button();
			this.SortBtn = new System.Windows.Forms.Button();
			this.button6 = new System.Windows.Forms.Button();
			this.NormalsBtn = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.Standoff = new DALVEREX.DORROTRA.UniEdit();
			this.button7 = new System.Windows.Forms.Button();
			this.button8 = new System.Windows.Forms.Button();
			this.VectorInfo = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeColumns = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.Column1,
				this.Column2,
				this.CollisionCol});
			this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			resources.ApplyResources(this.dataGridView1, ad.ajm.gdd());
			this.dataGridView1.Name = ad.ajm.gdd();
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowTemplate.Height = 24;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.TabStop = false;
			this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(this.Column1, ad.ajm.drz());
			this.Column1.Name = ad.ajm.drz();
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(this.Column2, ad.ajm.dsb());
			this.Column2.Name = ad.ajm.dsb();
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// CollisionCol
			// 
			this.CollisionCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.CollisionCol, ad.ajm.vry());
			this.CollisionCol.Name = ad.ajm.vry();
			this.CollisionCol.ReadOnly = true;
			this.CollisionCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ToolTiltBtn
			// 
			resources.ApplyResources(this.ToolTiltBtn, ad.ajm.vrz());
			this.ToolTiltBtn.Name = ad.ajm.vrz();
			this.toolTip1.SetToolTip(this.ToolTiltBtn, resources.GetString(ad.ajm.vsa()));
			this.ToolTiltBtn.UseVisualStyleBackColor = true;
			this.ToolTiltBtn.Click += new System.EventHandler(this.ToolTiltBtn_Click);
			// 
			// InterpolateBtn
			// 
			resources.ApplyResources(this.InterpolateBtn, ad.ajm.vsb());
			this.InterpolateBtn.Name = ad.ajm.vsb();
			this.toolTip1.SetToolTip(this.InterpolateBtn, resources.GetString(ad.ajm.vsc()));
			this.InterpolateBtn.UseVisualStyleBackColor = true;
			this.InterpolateBtn.Click += new System.EventHandler(this.InterpolateBtn_Click);
			// 
			// DeleteBtn
			// 
			this.DeleteBtn.Image = DALVEREX.DORROTRA.StdBtnIcons.Remove;
			resources.ApplyResources(this.DeleteBtn, ad.ajm.kfx());
			this.DeleteBtn.Name = ad.ajm.kfx();
			this.toolTip1.SetToolTip(this.DeleteBtn, resources.GetString(ad.ajm.vsd()));
			this.DeleteBtn.UseVisualStyleBackColor = true;
			this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
			// 
			// AddBtn
			// 
			this.AddBtn.Image = DALVEREX.DORROTRA.StdBtnIcons.Add;
			resources.ApplyResources(this.AddBtn, ad.ajm.kdd());
			this.AddBtn.Name = ad.ajm.kdd();
			this.toolTip1.SetToolTip(this.AddBtn, resources.GetString(ad.ajm.ueg()));
			this.AddBtn.UseVisualStyleBackColor = true;
			this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
			// 
			// uniEdit3
			// 
			this.uniEdit3.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit3.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.uniEdit3.EditValue = 0D;
			resources.ApplyResources(this.uniEdit3, ad.ajm.fjh());
			this.uniEdit3.MaxValue = 180D;
			this.uniEdit3.MaxValueEnabled = true;
			this.uniEdit3.MinValue = 0D;
			this.uniEdit3.MinValueEnabled = true;
			this.uniEdit3.Name = ad.ajm.fjh();
			this.uniEdit3.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit3.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// uniEdit2
			// 
			this.uniEdit2.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.uniEdit2.EditValue = 0D;
			resources.ApplyResources(this.uniEdit2, ad.ajm.edu());
			this.uniEdit2.MaxValue = 180D;
			this.uniEdit2.MinValue = 0D;
			this.uniEdit2.Name = ad.ajm.edu();
			this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit2.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// uniEdit1
			// 
			this.uniEdit1.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.uniEdit1.EditValue = 0D;
			resources.ApplyResources(this.uniEdit1, ad.ajm.edt());
			this.uniEdit1.MaxValue = 180D;
			this.uniEdit1.MaxValueEnabled = true;
			this.uniEdit1.MinValue = 0D;
			this.uniEdit1.MinValueEnabled = true;
			this.uniEdit1.Name = ad.ajm.edt();
			this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit1.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.button2);
			this.groupBox1.Controls.Add(this.button1);
			this.groupBox1.Controls.Add(this.ApplyAbsoluteTilt);
			this.groupBox1.Controls.Add(this.uniEdit1);
			this.groupBox1.Controls.Add(this.uniEdit2);
			this.groupBox1.Controls.Add(this.uniEdit3);
			resources.ApplyResources(this.groupBox1, ad.ajm.dte());
			this.groupBox1.Name = ad.ajm.dte();
			this.groupBox1.TabStop = false;
			// 
			// button2
			// 
			this.button2.Image = DALVEREX.DORROTRA.Glyphs.update;
			resources.ApplyResources(this.button2, ad.ajm.dky());
			this.button2.Name = ad.ajm.dky();
			this.toolTip1.SetToolTip(this.button2, resources.GetString(ad.ajm.dxo()));
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.Image = DALVEREX.DORROTRA.Glyphs.update;
			resources.ApplyResources(this.button1, ad.ajm.dlc());
			this.button1.Name = ad.ajm.dlc();
			this.toolTip1.SetToolTip(this.button1, resources.GetString(ad.ajm.gcd()));
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// ApplyAbsoluteTilt
			// 
			this.ApplyAbsoluteTilt.Image = DALVEREX.DORROTRA.Glyphs.update;
			resources.ApplyResources(this.ApplyAbsoluteTilt, ad.ajm.vse());
			this.ApplyAbsoluteTilt.Name = ad.ajm.vse();
			this.toolTip1.SetToolTip(this.ApplyAbsoluteTilt, resources.GetString(ad.ajm.vsf()));
			this.ApplyAbsoluteTilt.UseVisualStyleBackColor = true;
			this.ApplyAbsoluteTilt.Click += new System.EventHandler(this.ApplyAbsoluteTilt_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.button4);
			this.groupBox2.Controls.Add(this.button5);
			this.groupBox2.Controls.Add(this.uniEdit4);
			this.groupBox2.Controls.Add(this.uniEdit5);
			resources.ApplyResources(this.groupBox2, ad.ajm.dxl());
			this.groupBox2.Name = ad.ajm.dxl();
			this.groupBox2.TabStop = false;
			// 
			// button4
			// 
			this.button4.Image = DALVEREX.DORROTRA.Glyphs.update;
			resources.ApplyResources(this.button4, ad.ajm.dkt());
			this.button4.Name = ad.ajm.dkt();
			this.toolTip1.SetToolTip(this.button4, resources.GetString(ad.ajm.dxn()));
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button5
			// 
			this.button5.Image = DALVEREX.DORROTRA.Glyphs.update;
			resources.ApplyResources(this.button5, ad.ajm.dti());
			this.button5.Name = ad.ajm.dti();
			this.toolTip1.SetToolTip(this.button5, resources.GetString(ad.ajm.gcg()));
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// uniEdit4
			// 
			this.uniEdit4.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit4.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.uniEdit4.EditValue = 0D;
			resources.ApplyResources(this.uniEdit4, ad.ajm.hyj());
			this.uniEdit4.MaxValue = 180D;
			this.uniEdit4.MinValue = 0D;
			this.uniEdit4.Name = ad.ajm.hyj();
			this.uniEdit4.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit4.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// uniEdit5
			// 
			this.uniEdit5.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit5.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.uniEdit5.EditValue = 0D;
			resources.ApplyResources(this.uniEdit5, ad.ajm.hpo());
			this.uniEdit5.MaxValue = 180D;
			this.uniEdit5.MinValue = 0D;
			this.uniEdit5.Name = ad.ajm.hpo();
			this.uniEdit5.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit5.TextForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// OKBtn
			// 
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.OKBtn, ad.ajm.iac());
			this.OKBtn.Name = ad.ajm.iac();
			this.OKBtn.UseVisualStyleBackColor = true;
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// SimulateBtn
			// 
			this.SimulateBtn.Image = DALVEREX.DORROTRA.Glyphs._24_arrow_next;
			resources.ApplyResources(this.SimulateBtn, ad.ajm.vsg());
			this.SimulateBtn.Name = ad.ajm.vsg();
			this.toolTip1.SetToolTip(this.SimulateBtn, resources.GetString(ad.ajm.vsh()));
			this.SimulateBtn.UseVisualStyleBackColor = true;
			this.SimulateBtn.Click += new System.EventHandler(this.button3_Click);
			// 
			// toolTip1
			// 
			this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
			// 
			// DownBtn
			// 
			resources.ApplyResources(this.DownBtn, ad.ajm.vsi());
			this.DownBtn.Name = ad.ajm.vsi();
			this.toolTip1.SetToolTip(this.DownBtn, resources.GetString(ad.ajm.vsj()));
			this.DownBtn.UseVisualStyleBackColor = true;
			this.DownBtn.Click += new System.EventHandler(this.DownBtn_Click);
			// 
			// UpBtn
			// 
			resources.ApplyResources(this.UpBtn, ad.ajm.vsk());
			this.UpBtn.Name = ad.ajm.vsk();
			this.toolTip1.SetToolTip(this.UpBtn, resources.GetString(ad.ajm.vsl()));
			this.UpBtn.UseVisualStyleBackColor = true;
			this.UpBtn.Click += new System.EventHandler(this.button7_Click);
			// 
			// SortBtn
			// 
			this.SortBtn.Image = DALVEREX.DORROTRA.Glyphs.update;
			resources.ApplyResources(this.SortBtn, ad.ajm.vsm());
			this.SortBtn.Name = ad.ajm.vsm();
			this.toolTip1.SetToolTip(this.SortBtn, resources.GetString(ad.ajm.vsn()));
			this.SortBtn.UseVisualStyleBackColor = true;
			this.SortBtn.Click += new System.EventHandler(this.button3_Click_1);
			// 
			// button6
			// 
			this.button6.Image = DALVEREX.DORROTRA.StdBtnIcons.stdbtn_left;
			resources.ApplyResources(this.button6, ad.ajm.dks());
			this.button6.Name = ad.ajm.dks();
			this.toolTip1.SetToolTip(this.button6, resources.GetString(ad.ajm.gmk()));
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// NormalsBtn
			// 
			this.NormalsBtn.Image = DALVEREX.DORROTRA.StdBtnIcons.bevel_normals2;
			resources.ApplyResources(this.NormalsBtn, ad.ajm.vso());
			this.NormalsBtn.Name = ad.ajm.vso();
			this.toolTip1.SetToolTip(this.NormalsBtn, resources.GetString(ad.ajm.vsp()));
			this.NormalsBtn.UseVisualStyleBackColor = true;
			this.NormalsBtn.Click += new System.EventHandler(this.NormalsBtn_Click);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, ad.ajm.dku());
			this.button3.Name = ad.ajm.dku();
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click_2);
			// 
			// Standoff
			// 
			this.Standoff.DefaultColor = System.Drawing.Color.Blue;
			this.Standoff.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Standoff.EditValue = 0D;
			resources.ApplyResources(this.Standoff, ad.ajm.grf());
			this.Standoff.Name = ad.ajm.grf();
			this.Standoff.TextBackColor = System.Drawing.SystemColors.Window;
			this.Standoff.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Standoff.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Standoff.Validated += new System.EventHandler(this.Standoff_Validated);
			// 
			// button7
			// 
			this.button7.Image = DALVEREX.DORROTRA.StdBtnIcons.Erase;
			resources.ApplyResources(this.button7, ad.ajm.flm());
			this.button7.Name = ad.ajm.flm();
			this.button7.UseVisualStyleBackColor = true;
			this.button7.Click += new System.EventHandler(this.button7_Click_1);
			// 
			// button8
			// 
			resources.ApplyResources(this.button8, ad.ajm.fyr());
			this.button8.Name = ad.ajm.fyr();
			this.button8.UseVisualStyleBackColor = true;
			this.button8.Click += new System.EventHandler(this.button8_Click);
			// 
			// VectorInfo
			// 
			resources.ApplyResources(this.VectorInfo, ad.ajm.vsq());
			this.VectorInfo.Name = ad.ajm.vsq();
			this.VectorInfo.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.VectorInfo_MouseDoubleClick);
			// 
			// ConnectForm
			// 
			this.AcceptButton = this.OKBtn;
			resources.ApplyResources(this, ad.ajm.dlf());
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.VectorInfo);
			this.Controls.Add(this.button8);
			this.Controls.Add(this.NormalsBtn);
			this.Controls.Add(this.button7);
			this.Controls.Add(this.Standoff);
			this.Controls.Add(this.button6);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.SortBtn);
			this.Controls.Add(this.DownBtn);
			this.Controls.Add(this.UpBtn);
			this.Controls.Add(this.SimulateBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.InterpolateBtn);
			this.Controls.Add(this.DeleteBtn);
			this.Controls.Add(this.AddBtn);
			this.Controls.Add(this.ToolTiltBtn);
			this.Controls.Add(this.dataGridView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = ad.ajm.vsr();
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnectForm_FormClosing);
			this.Shown += new System.EventHandler(this.ConnectForm_Shown);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}

}
