/*
 * Builds and edits the toolpaths in the cutlist held by listBox1. For marking, the user picks
 * curves, which are wrapped as composite curves and ordered by their distance from the last
 * toolpath's lead-out. Each is then turned by Mark into a fixed-vector marking toolpath and
 * appended. Bridging builds one base toolpath from the closed contours via GetCurves, then
 * repeatedly splices further contours into it through gaps of the bridge width, replacing the
 * viewport entity each time. Other handlers change settings, order or start point of list items;
 * they keep each item's tp.Position equal to its list index and call UpdateRapids after changes.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.IO;
using System.Linq;

namespace Cam2d2.Bev5xV2
{
	public partial class ToolpathForm : NonModalForm, DALVEREX.DORROTRA.IHelpIDOverride
	{

		/// <summary>
		/// The selected toolpath, if any, is passed on to Mark as the source for CalcSettings. The
		/// form is hidden while picking, and the finally block shows it again and refreshes rapids
		/// even when picking ends in an exception.
		/// </summary>
		private void button10_Click(object sender, EventArgs e)
		{
			EntityToolPath cur = null;
			ToolpathItem item = listBox1.SelectedItem as ToolpathItem;
			if (item != null)
			{
				cur = item.tp;
			}

			try
			{
				this.Visible = false;
				// select marking targets
				List<devDept.Eyeshot.Entities.Entity> objs =
					BevAPI.SelectEntitites(LTF.SelectObjects, delegate (Entity ent)
					{
						return ent as ICurve != null;
					}, false,
					out var pickpos);

				// get marking starting point
				Point3D lastpos = new Point3D(0, 0, 0);
				// The ordering point is the lead-out of the last item in the list, so new markings
				// follow the existing cutlist; with an empty list it stays at the origin.
				if (listBox1.Items.Count > 0)
				{
					lastpos = (listBox1.Items[listBox1.Items.Count - 1] as ToolpathItem).tp.LeadoutPos();
				}

				// sort the curves and iterate
				List<CompositeCurve> textcurves = new List<CompositeCurve>();
				// Curves that are not already composite are wrapped in a new CompositeCurve, so
				// SortCurves will not find that new object in pickpos and falls back to its
				// StartPoint.
				foreach (Entity ent in objs)
				{
					if (ent is CompositeCurve)
					{
						textcurves.Add(ent as CompositeCurve);
					}
					else
					{
						textcurves.Add(new CompositeCurve(ent as ICurve));
					}
				}
				// SortCurves reverses curves in place, so the same objects remain valid keys into
				// selpos.
				foreach (CompositeCurve top in SortCurves(textcurves, lastpos, pickpos, out var selpos))
				{
					EntityContour marking = new EntityContour(top);
					Mark(marking, selpos[top], cur);
				}
			}
			catch (Exception)
			{
				// pattern match out
			}
			finally
			{
				UpdateRapids();
				this.Visible = true;
			}

		}

		// find nearest path endpoint
		private List<CompositeCurve> SortCurves(List<CompositeCurve> textcurves, Point3D lastpos, Dictionary<Entity, Point3D> pickpos, out Dictionary<CompositeCurve, Point3D> selpos)
		{
			// Null curves are skipped and an empty input gives an empty result. All distances are
			// measured from the same lastpos, which is never moved, so curves come out ordered by
			// their nearest end to that one point. Example: lastpos at the origin, A from (5,0) to
			// (1,0), B from (3,0) to (4,0). A's end (1) beats its start (5), so A is reversed and
			// taken first; B follows unreversed.
			selpos = new Dictionary<CompositeCurve, Point3D>();
			List<CompositeCurve> working = new List<CompositeCurve>();
			foreach (CompositeCurve curve in textcurves)
			{
				if (curve != null)
				{
					if (pickpos.ContainsKey(curve))
						selpos[curve] = pickpos[curve];
					else
						selpos[curve] = curve.StartPoint;
					working.Add(curve);
				}
			}

			List<CompositeCurve> finished = new List<CompositeCurve>();

			while (working.Count > 0)
			{
				int ind = 0;
				double d = lastpos.DistanceTo(working[0].StartPoint);
				bool flip = false;
				for (int i = 0; i < working.Count; i++)
				{
					double d1 = lastpos.DistanceTo(working[i].StartPoint);
					double d2 = lastpos.DistanceTo(working[i].EndPoint);
					// Strict comparisons mean ties keep the earlier index, and a start point wins
					// over an end point at the same distance.
					if (d1 < d)
					{
						d = d1;
						ind = i;
						flip = false;
					}
					if (d2 < d)
					{
						d = d2;
						ind = i;
						flip = true;
					}
				}
				if (flip) { working[ind].Reverse(); }
				finished.Add(working[ind]);
				working.RemoveAt(ind);
			}

			return finished;
		}

		// find nearest path endpoint
		private List<LinearPath> SortCurves(List<Entity> textcurves, Point3D lastpos, Dictionary<Entity, Point3D> pickpos, out Dictionary<LinearPath, Point3D> selpos)
		{
			selpos = new Dictionary<LinearPath, Point3D>();
			List<LinearPath> working = new List<LinearPath>();
			foreach (Entity ent in textcurves)
			{
				LinearPath curve = null;
				if (ent is LinearPath)
				{
					curve = ent as LinearPath;
				}
				else if (ent.Vertices != null)
				{
					curve = new LinearPath(ent.Vertices);
				}
				if (curve != null)
				{
					if (pickpos.ContainsKey(ent))
						selpos[curve] = pickpos[ent];
					else
						selpos[curve] = curve.StartPoint;
					working.Add(curve);
				}
			}

			List<LinearPath> finished = new List<LinearPath>();

			while (working.Count > 0)
			{
				int ind = 0;
				double d = lastpos.DistanceTo(working[0].StartPoint);
				bool flip = false;
				for (int i = 0; i < working.Count; i++)
				{
					double d1 = lastpos.DistanceTo(working[i].StartPoint);
					double d2 = lastpos.DistanceTo(working[i].EndPoint);
					if (d1 < d)
					{
						d = d1;
						ind = i;
						flip = false;
					}
					if (d2 < d)
					{
						d = d2;
						ind = i;
						flip = true;
					}
				}
				if (flip) { working[ind].Reverse(); }
				finished.Add(working[ind]);
				working.RemoveAt(ind);
			}

			return finished;
		}



		/// <summary>
		/// Works on a copy of the contour. If closing gaps up to 0.01 makes it closed, its start is
		/// moved to the seam point before the toolpath is created with fixed-vector marking
		/// settings.
		/// </summary>
		private void Mark(EntityContour top, Point3D selpt, EntityToolPath cur)
		{
			EntityContour marking = null;

			marking = new EntityContour(top);
			BevAPI.CloseCurve(marking, .01);
			if (marking.IsClosed)
			{
				List<Point3D> pts = new List<Point3D>();
				foreach (ICurve ic in marking.CurveList) { pts.Add(ic.EndPoint); }
				// Snap candidates are the end point of each segment; a point within half the pick
				// box of the mouse replaces the user's pick position.
				Point3D snapPoint = BevAPI.Snap(pts, BevAPI.Viewport.currentMousePos, BevAPI.Viewport.PickBoxSize / 2);
				if (snapPoint != null) { selpt = snapPoint; }
				// ClosestPointTo gives the parameter t, and SetStart returns a contour rotated to
				// begin there.
				marking.ClosestPointTo(selpt, out double t);
				marking = marking.SetStart(t);
			}
			marking.Regen(0.1);

			if (marking == null)
			{
				MessageBox.Show(LTF.Error);
				return;
			}

			// The source contour is hidden because the new toolpath draws the marking in its
			// place.
			top.Visible = false;
			marking.LineWeight = 3;
			marking.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
			marking.Selectable = false;

			BevAPI.CloseCurve(marking, .1);
			BevAPI.CloseCurve(top, .1);
			// If the marking is still open after closing with tolerance 0.1, top becomes a copy of
			// it, so both contours given to Create match.
			if (!marking.IsClosed)
			{
				top = new EntityContour(marking);
			}


			// create an item
			ToolPathSettings s;
			string name;

			CalcSettings(cur, marking, out s, out name);
			s.CutType = CuttingType.Fixed;
			// Marking settings: a vertical (0,0,-1) tool vector, zero lead vectors, no kerf or
			// overcut, and direct piercing.
			s.FixedVector = new Vector3D(0, 0, -1);
			name = ad.ajm.wrl() + listBox1.Items.Count.ToString();
			s.Leads.LeadinVector = new Vector3D(0, 0, 0);
			s.Leads.LeadoutVector = new Vector3D(0, 0, 0);
			s.Kerf = KerfType.None;
			s.Overcut = 0;
			s.Piercing = PiercingType.Direct;
			s.Marking = true;


			EntityToolPath et = EntityToolPath.Create(name, marking, top, null, s);

			// Add returns the new index, which becomes Position so the toolpath matches its slot
			// in the cutlist.
			int pos = listBox1.Items.Add(new ToolpathItem(et));
			et.Position = pos; // track which spot in the cutlist it goes

			BevAPI.Viewport.Add(et, false);
			BevAPI.Viewport.Invalidate();

			// The rapid-move entity is created and added to the viewport only once, on the first
			// toolpath.
			if (Rapids == null)
			{
				Rapids = EntityRapid.Create();
				BevAPI.Viewport.Add(Rapids, false);
			}

			listBox1.ClearSelected();
			listBox1.SelectedIndex = pos;

		}

		/// <summary>
		/// Stores the checkbox on the selected toolpath; when skiprecalc is set, only the setting
		/// is stored, without recalculation.
		/// </summary>
		private void SixAxisMinimizeTilt_CheckedChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null) { return; }

			EntityToolPath et = (listBox1.SelectedItem as ToolpathItem).tp;
			if (et == null)
			{
				return;
			}

			et.Settings.SixAxisMinimizeTilt = SixAxisMinimizeTilt.Checked;
			if (!skiprecalc)
			{
				this.Recalculate();
				UpdateRapids();
			}
		}

		private void SupressTilt_CheckedChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null) { return; }

			EntityToolPath et = (listBox1.SelectedItem as ToolpathItem).tp;
			if (et == null)
			{
				return;
			}

			et.Settings.SupressTilt = SupressTilt.Checked;
			if (!skiprecalc)
			{
				this.Recalculate();
			}

		}


		private void button11_Click(object sender, EventArgs e)
		{
			// Sorting needs at least two items. After the list is refilled, each Position is
			// renumbered to its new index.
			if (listBox1.Items.Count < 2)
				return;

			List<ToolpathItem> items = new List<ToolpathItem>();

			foreach (ToolpathItem item in listBox1.Items)
			{
				items.Add(item);
			}

			SortItems(items);

			listBox1.Items.Clear();
			listBox1.Items.AddRange(items.ToArray());
			listBox1.SelectedIndex = 0;
			for (int i = 0; i < listBox1.Items.Count; i++)
			{
				(listBox1.Items[i] as ToolpathItem).tp.Position = i;
			}

			UpdateRapids();
		}

		/// <summary>
		/// Sorts items in place by their lead-in and lead-out points, using the mode the user picks
		/// in a dialog. The dialog's initial mode is read from user config, and the chosen mode is
		/// written back to it.
		/// </summary>
		private void SortItems(List<ToolpathItem> items)
		{
			List<Pair<Point3D, Point3D>> ends = new List<Pair<Point3D, Point3D>>();

			// Items are keyed by their lead-in point so they can be recovered after the end pairs
			// are sorted. Items with the same lead-in point share one entry and are taken in turn.
			Dictionary<Point3D, List<ToolpathItem>> sorter = new Dictionary<Point3D, List<ToolpathItem>>();
			foreach (ToolpathItem item in items)
			{
				var p1 = item.tp.LeadinPos();
				var p2 = item.tp.LeadoutPos();
				ends.Add(new Pair<Point3D, Point3D>(p1, p2));
				if (!sorter.TryGetValue(p1, out var same))
				{
					same = new List<ToolpathItem>();
					sorter[p1] = same;
				}
				same.Add(item);
			}


			List<Image> imlist = new List<Image>
			{
				Glyphs.leftright,
				Glyphs.closest
			};
			List<string> stringlist = new List<string>
			{
				LTF.LeftToRight,
				LTF.Closest
			};

			int startindex = 0;
			// Config is opened separately for reading and for writing; each using block disposes
			// it when done.
			using (UserConfig config = new UserConfig(ad.ajm.jfm(), false, false))
			{
				startindex = config.Int(ad.ajm.flc(), 0);
			}

			using (EngagementForm engageForm = new EngagementForm(stringlist, imlist, LTF.Sort, startindex))
				if (engageForm.ShowDialog() == DialogResult.OK)
				{
					// Mode 0 is the first dialog entry (left to right); any other mode uses the
					// closest sorter.
					if (engageForm.mode == 0)
					{
						BevAPI.SortLeftRight(ends);
					}
					else
					{
						ClosestSorter.Sort(ends, null);
					}
					using (UserConfig config = new UserConfig(ad.ajm.jfm(), false, false))
					{
						config[ad.ajm.flc()] = engageForm.mode;
					}
				}
				else
				{
					// On cancel, items are returned untouched, so the caller rebuilds the list in
					// its old order.
					return;
				}

			// Each sorted pair's First must still be a lead-in key in sorter. Example: A and B
			// share lead-in P, so sorter[P] is [A, B]; the first pair with First P yields A and
			// the second yields B.
			items.Clear();
			foreach (var pair in ends)
			{
				var same = sorter[pair.First];
				items.Add(same[0]);
				same.RemoveAt(0);
			}
		}

		private void Tac_CheckedChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null) { return; }

			EntityToolPath et = (listBox1.SelectedItem as ToolpathItem).tp;
			if (et == null)
			{
				return;
			}

			// TAC, VOC and LAG changes are only stored on the settings; these handlers start no
			// recalculation.
			et.Settings.TACOn = Tac.Checked;

		}

		private void Voc_CheckedChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null) { return; }

			EntityToolPath et = (listBox1.SelectedItem as ToolpathItem).tp;
			if (et == null)
			{
				return;
			}

			et.Settings.VOCOn = Voc.Checked;
		}

		private void Lag_CheckedChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null) { return; }

			EntityToolPath et = (listBox1.SelectedItem as ToolpathItem).tp;
			if (et == null)
			{
				return;
			}

			et.Settings.LAGOn = Lag.Checked;
		}

		// delete all
		private void button12_Click(object sender, EventArgs e)
		{
			if (listBox1.Items.Count <= 0)
			{
				return;
			}

			if (MessageBox.Show(this, LTF.AreYouSure,
                    LTF.DeleteAll, MessageBoxButtons.YesNo)
                != DialogResult.Yes)
			{
				return;
			}

			// Each toolpath is removed from the viewport before the list is cleared, so no
			// toolpath stays drawn without a list entry.
			foreach (ToolpathItem item in listBox1.Items)
			{
				if (item != null)
				{
					BevAPI.Viewport.Remove(item.tp);
				}
			}

			listBox1.Items.Clear();
			UpdateSelectionStatus();
			UpdateRapids();
		}

		private void button13_Click(object sender, EventArgs e)
		{
			// Applies the vector maximum and display lengths to every toolpath and recalculates
			// each one.
			foreach (ToolpathItem item in listBox1.Items)
			{
				if (item != null)
				{
					var tp = item.tp;
					tp.Settings.Vectors.MaxLength = VectorLength.Value;
					tp.Settings.Vectors.DisplayLength = DisplayVector.Value;

					item.tp.Recalculate();
				}
			}
		}

		private void VectorLength_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Moves the start of a closed toolpath. The picked point is projected onto the top curve
		/// and set as the new start, then the user edits the lead-in and lead-out interactively;
		/// open curves are rejected with a message.
		/// </summary>
		private void button7_Click_1(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null) { return; }

			EntityToolPath et = (listBox1.SelectedItem as ToolpathItem).tp;

			if (et == null)
			{
				return;
			}

			ICurve c = et.TopICurve();
			if (!c.IsClosed)
			{
				MessageBox.Show(ad.ajm.wru());
				return;
			}

			try
			{
				this.Visible = false;
				EventOption i;
				int co;

				Point3D st = BevAPI.GetPointOnCurve(LTF.SpecifyStartPoint, null,
					null,
					out i, out co, null,
					new devDept.Eyeshot.Entities.ICurve[] { c });

				c.ClosestPointTo(st, out double par);
				var pt = c.PointAt(par);

				et.ChangeStartPos(pt);
				et.Recalculate();
				UpdateRapids();

				et.EditLeadin(false);
				var st2 = et.GetLeadinLine();
				st2.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
				st2.LineWeight = 3;
				// A temporary yellow copy of the lead-in line is shown while the lead-out is
				// edited and removed afterwards.
				BevAPI.Viewport.Entities.Add(st2, Color.Yellow);
				BevAPI.Invalidate();

				// The lead-out plane is a clone of the lead-in plane, so editing one does not move
				// the other.
				et.Settings.Leads.LeadoutPlane = (Plane)et.Settings.Leads.LeadinPlane.Clone();
				et.EditLeadout(false);

				et.Recalculate();
				BevAPI.Viewport.Entities.Remove(st2);
				UpdateRapids();

			}
			catch
			{
				// pattern match out of it
			}
			finally
			{
				this.Visible = true;
			}
		}

		private void ReverseToolpath()
		{
			if (listBox1.SelectedItem == null) { return; }

			EntityToolPath et = (listBox1.SelectedItem as ToolpathItem).tp;

			if (et == null)
			{
				return;
			}

			ICurve c = et.TopICurve();

			// Reverses the selected toolpath's direction, recalculates it and refreshes rapids and
			// edit controls.
			et.Reverse();
			et.Recalculate();
			UpdateRapids();

			UpdateEdits(null);
		}

		// open curves
		private void button14_Click(object sender, EventArgs e)
		{
			OpenCurves = true;
			Close();
		}

		private void BridgeBtn_Click(object sender, EventArgs e)

		{
			// Bridging is refused unless hascam5x is set.
			if (!hascam5x)
			{
				MessageBox.Show(LTF.NotPossible);
				return;
			}

			using (UserConfig config = new UserConfig(ad.ajm.jfm(), false, false))
			{
				// Bridge width defaults to 2 from user config and is then confirmed or changed by
				// the user.
				BridgeWidth = config.Real(ad.ajm.wrv(), 2);
			}

			DALVEREX.DORROTRA.CoreAPI.GetDoubleDist(ref BridgeWidth, LTF.Width, 0.0, null, ad.ajm.dkb());

			EntityToolPath cur = null;

			if (listBox1.SelectedItem != null) { cur = (listBox1.SelectedItem as ToolpathItem).tp; }

			var connection = BevAPI.CollectConnectionSegments();
			var triangles = BevAPI.CollectTriangles(out var extents, null, 20);
			List<EntityContour> leadouts = new List<EntityContour>();
			List<Entity> segs = new List<Entity>();

			List<EntityToolPath> cutout = new List<EntityToolPath>();

			List<List<ICurve>> created = new List<List<ICurve>>();
			EntityToolPath b = null;

			try
			{
				this.Visible = false;

				BevAPI.ShowContours(true);


				List<ICurve> cs = new List<ICurve>();
				// Only closed contours in the viewport are candidates for bridging.
				foreach (Entity ent in BevAPI.Viewport.Entities)
				{
					if (ent is EntityContour)
					{
						if ((ent as EntityContour).IsClosed)
							cs.Add(ent as ICurve);
					}
				}
				ToolPathSettings s = null;
				Point3D startpos = null;
				if (cs.Count > 0)
				{
					Point3D r;
					int seg;
					EntityContour workbox, scrapbox;
					EntityContour underride;
					bool b2;

					// The first GetCurves call, with no start position and no created list, gives
					// the base toolpath b and the point r used as startpos for later calls.
					if (GetCurves(out r, out seg, cs, out workbox, out underride,
							out scrapbox,
							connection, null, out b2, null))
					{

						startpos = r;
						CalcSettings(cur, scrapbox, out s, out string name);
						AutoLeadsAndKerf(scrapbox, s, triangles);
						// The underride contour is passed only for fixed cut types.
						b = EntityToolPath.Create(name, scrapbox, workbox, s.CutType == CuttingType.Fixed ? underride : null, s);

						cutout.Add(b);

						BevAPI.Viewport.Add(b, false);

						if (Rapids == null)
						{
							Rapids = EntityRapid.Create();
							BevAPI.Viewport.Add(Rapids, false);
						}
						UpdateRapids();
					}
				}

				if (b == null)
				{
					return;
				}

				double offset = BridgeWidth;

				// Each pass splices one more contour into b. On failure with b2 set and at least
				// two toolpaths in cutout, the newest toolpath is dropped and the previous one is
				// restored.
				while (cs.Count > 0)
				{
					Point3D r;
					int seg;
					EntityContour workbox, scrapbox;
					EntityContour underride;
					bool b2;

					if (!GetCurves(out r, out seg, cs, out workbox, out underride, out scrapbox,
							connection, startpos, out b2, created))
					{
						// If GetCurves fails without requesting a rollback, or only the base path
						// is left, nothing more can be joined, so the loop ends.
						if (!b2 || cutout.Count < 2)
						{
							break;
						}
						// cutout[0] is always the current b, so removing it exposes the previous
						// toolpath to restore.
						BevAPI.Viewport.Remove(b);
						cutout.RemoveAt(0);
						b = cutout[0];
						BevAPI.Viewport.Add(b, false);
						UpdateRapids();
						continue;
					}

					// t1 is the current toolpath's top curve and t2 the new contour; both are
					// split around their closest points to r.
					var t1 = b.SubCurve();

					CompCurve t2 = new CompCurve(workbox.CurveList, true, 0.001);


					var pt = t1.ClosestPointTo(r);
					var pt2 = t2.ClosestPointTo(r);
					SplitCurve(offset, t1, pt, out var t1a, out var t1b, true);
					SplitCurve(offset, t2, pt2, out var t2a, out var t2b, false);

					// t2a is reversed when needed so its start lies nearer t1a's end, keeping the
					// joined path continuous: t1a, line, t2a, line, t1b.
					if (t1a.EndPoint.DistanceTo(t2a.EndPoint) < t1a.EndPoint.DistanceTo(t2a.StartPoint))
					{
						t2a.Reverse();
					}

					// Junction points are saved before the Add calls extend t1a, because they are
					// used later to build the red top-to-bottom links.
					var j1 = t1a.EndPoint;
					var j2 = t2a.StartPoint;
					var j3 = t2a.EndPoint;
					var j4 = t1b.StartPoint;

					t1a.Add(new Line(t1a.EndPoint, t2a.StartPoint));
					t1a.Add(t2a);
					t1a.Add(new Line(t1a.EndPoint, t1b.StartPoint));
					t1a.Add(t1b);

					EntityContour t4 = null;

					// do the same for underride
					if (s.CutType == CuttingType.Fixed)
					{

						var t3 = b.BotCurve();

						var t4b = new CompCurve(underride.CurveList, true, 0.001);

						// ettu is a temporary toolpath built only so the new contour's bottom
						// curve can be reached through CalcBPos.
						var ettu = EntityToolPath.Create(s.Name, new EntityContour(t2.ToCompositeCurve()), new EntityContour(t2.ToCompositeCurve()), new EntityContour(t4b.ToCompositeCurve()), s);

						// Top split points are mapped to their closest points on the bottom
						// curves, so the underride is split in matching places.
						var pt3 = CalcBPos(b, pt);
						var pt4 = CalcBPos(ettu, pt2);


						SplitCurve(offset, t3, pt3, out var t3a, out var t3b, true);
						SplitCurve(offset, t4b, pt4, out var t4a, out var t4b2, false);
						if (t3a.EndPoint.DistanceTo(t4a.EndPoint) < t3a.EndPoint.DistanceTo(t4a.StartPoint))
						{
							t4a.Reverse();
						}

						var d1 = t3a.EndPoint;
						var d2 = t4a.StartPoint;
						var d3 = t4a.EndPoint;
						var d4 = t3b.StartPoint;

						t3a.Add(new Line(t3a.EndPoint, t4a.StartPoint));
						t3a.Add(t4a);
						t3a.Add(new Line(t3a.EndPoint, t3b.StartPoint));
						t3a.Add(t3b);


						// Four red lines link each top junction to its bottom counterpart; they
						// are collected in segs.
						segs.Add(BevAPI.Viewport.Add(new Line(j1, d1), Color.Red, false));
						segs.Add(BevAPI.Viewport.Add(new Line(j2, d2), Color.Red, false));
						segs.Add(BevAPI.Viewport.Add(new Line(j3, d3), Color.Red, false));
						segs.Add(BevAPI.Viewport.Add(new Line(j4, d4), Color.Red, false));

						t4 = new EntityContour(t3a.ToCompositeCurve());
					}

					BevAPI.Viewport.Remove(b);

					// The spliced curve is used for both the cut and top contours; t4 stays null
					// unless the cut type is fixed.
					b = EntityToolPath.Create(s.Name,
						new EntityContour(
							t1a.ToCompositeCurve() // cut curves
						),
						new EntityContour(
							t1a.ToCompositeCurve()
						), t4, s);

					BevAPI.Viewport.Add(b, false);

					UpdateRapids();

					// Inserting at index 0 keeps cutout ordered newest first, which the rollback
					// relies on.
					cutout.Insert(0, b);
				}

				return;
			}
			catch (BreakCommandException)
			{
				return;
			}
			finally
			{
				// Whatever b holds at the end, after a break, a completed loop or a
				// BreakCommandException, is added to the cutlist and selected.
				if (b != null)
				{
					int pos = listBox1.Items.Add(new ToolpathItem(b));
					b.Position = pos; // track which spot in the cutlist it goes
					listBox1.ClearSelected();
					listBox1.SelectedIndex = pos;
				}
				BevAPI.ShowContours(true);
				this.Visible = true;
			}
		}

		/// <summary>
		/// Returns the point on the toolpath's bottom curve closest to pt.
		/// </summary>
		private Point3D CalcBPos(EntityToolPath t, Point3D pt)
		{
			return t.BotCurve().ClosestPointTo(pt);
		}

		/// <summary>
		/// Removes the parameter range param−w/Length to param+w/Length around the point. Example:
		/// Length 100, w 2, param 0.5 gives pp 0.02; with first set, the pieces are 0..0.48 and
		/// 0.52..1. Otherwise SubCurve is called with 0.52 and 0.96, and t1b is null.
		/// </summary>
		private void SplitCurve(double w, CompCurve t1, devDept.Geometry.Point3D t1pt, out CompCurve t1a, out CompCurve t1b, bool first)
		{
			var param = t1.Param(t1pt);
			var pp = w / t1.Length;
			var pt = param - pp;
			var pt2 = param + pp;

			if (first)
			{
				t1a = t1.SubCurve2(0, pt);
				t1b = t1.SubCurve2(pt2, 1);
			}
			else
			{
				t1a = t1.SubCurve(pt2, 1 - pp * 2);
				t1b = null;
			}
		}

	}
}
