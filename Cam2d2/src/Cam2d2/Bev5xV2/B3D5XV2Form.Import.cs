/*
 * Handles importing external files, images and pasted geometry, building meshes and edge curves,
 * and the form's keyboard, mouse and closing events. External CAD files go through a command-line
 * converter that writes a lines file, images become pictures scaled to millimetres, height maps
 * become colored triangle meshes, and clipboard text becomes lines and arcs. The key handler first
 * handles a fixed set of keys itself. Other keys either run a mapped shortcut command or go to the
 * viewport event in Bev5xViewport.ActiveEvent, so that shared event decides which path a key
 * takes. Closing and double-click handling also check that event, so they do not act while a
 * command is running.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using DALVEREX.DORROTRA;
using System.Collections.Immutable;
using System.Diagnostics;
using DALVEREX.DORROTRA.CAD;
using System.Drawing;
using Microsoft.Win32;


namespace Cam2d2.Bev5xV2 {
	public partial class B3D5XV2Form : Form, IHelpIDOverride {

		static void GetTransmagicInfo() {
			int dt;
			int recent;
			int date;

			using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
			  @"SOFTWARE\Wildcrest Software Inc")) {
				if (key != null) {
					var value = (string)(key.GetValue("TMDataStore"));

					// The sub-key path uses only the last segment of the stored data-store path,
					// so a value of "C:\Data\Store" gives "Store".
					string basename;
					var dir = new DirectoryInfo(value);
					basename = dir.Name;

					using (var key2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
					  @"SOFTWARE\Wildcrest Software Inc\" + basename + @"\Main Frame\5.0.1\Settings")) {

						// Each missing key is checked for null before any value is read.
						if (key2 != null) {
							dt = (int)(key2.GetValue("UsingDemoTime"));
							recent = (int)(key2.GetValue("RecentPostsDaysBack"));
							date = (int)(key2.GetValue("mostRecentResetDatenew"));
						}
					}
				}
			}
		}


		/// <summary>
		/// Runs the external converter on fname and returns the path of the lines file it wrote, or
		/// an empty string if the converter is missing or produced no file.
		/// </summary>
		static string ConvertTransMagic(string fname) {
			string tmloc = TransMagicPath();
			if (!System.IO.File.Exists(tmloc)) {
				MessageBox.Show("TransMagic not found. Please ensure it is installed correctly." + tmloc);
				return "";
			}

			string outname = CoreAPI.PathData + @"\transmagic.lines";
			// The previous output is deleted first, so the existence check after the run reflects
			// only this conversion; File.Delete does not throw when the file is absent.
			System.IO.File.Delete(outname);

			// Both paths are wrapped in double quotes so paths with spaces reach the converter as
			// single arguments.
			string args = @"""" + fname + @""" -export lines ""=" + outname + @"""";
			ProcessStartInfo start = new ProcessStartInfo();
			start.FileName = tmloc;

			start.UseShellExecute = false;
			start.CreateNoWindow = true;
			start.RedirectStandardError = true;
			start.RedirectStandardOutput = true;
			start.Arguments = args;

			Process p = Process.Start(start);
			// Redirected output and error streams are drained asynchronously; if they were not
			// read, a full pipe could block the child and WaitForExit would never return.
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			// Blocks the calling thread until the converter finishes.
			p.WaitForExit();

			if (System.IO.File.Exists(outname)) {
				return outname;
			}

			return "";
		}

		/// <summary>
		/// Takes a packed 0xRRGGBB value and returns weighted brightness in 0..1, since the weights
		/// sum to 1; for 0xFF8000, r=1, g≈0.502, b=0, giving 0.3+0.296≈0.596.
		/// </summary>
		static double Luma(int rgb) {
			double r = ((rgb >> 16) & 0xFF) / 255.0;
			double g = ((rgb >> 8) & 0xFF) / 255.0;
			double b = ((rgb) & 0xFF) / 255.0;
			return 0.3 * r + 0.59 * g + 0.11 * b;
		}

		static void ImportImage(string fname) {
			System.Drawing.Image img = System.Drawing.Image.FromFile(fname);

			// Dividing 25.4 by the image's dots per inch gives millimetres per pixel, so a
			// 600-pixel-wide image at 300 dpi becomes 50.8 mm wide.
			double x = 25.4 / img.HorizontalResolution;
			double y = 25.4 / img.VerticalResolution;


			Picture p = new Picture(Plane.XY, img.Width * x, img.Height * y, img.ToByteArray(), false);
			BevAPI.Viewport.Add(p, false);
		}

		/// <summary>
		/// Samples the height field on an xp by yp grid and builds a smooth multicolor mesh; xp and
		/// yp must both be at least 2 because positions are divided by xp-1 and yp-1.
		/// </summary>
		static Mesh ConvertToMesh(DALVEREX.DORROTRA.CAD.HeightMap hf, DALVEREX.DORROTRA.CAD.ColorMap colmap, int xp, int yp) {
			double min = hf.Min;
			double max = hf.Max;
			double height = max - min;
			double xstep = hf.SizeX / xp;
			double ystep = hf.SizeY / yp;

			List<PointRGB> verts = new List<PointRGB>();

			for (int y = 0; y < yp; y++) {
				for (int x = 0; x < xp; x++) {
					// Samples include both edges, so with xp=3 and SizeX=10 the x positions are 0,
					// 5 and 10.
					double xpos = ((double)x) / (xp - 1) * hf.SizeX;
					double ypos = ((double)y) / (yp - 1) * hf.SizeY;
					double v = hf.GetLerp(xpos, ypos);

					// Color comes from height normalised to 0..1 between the field's min and max,
					// so the lowest point maps to the start of the color map and the highest to
					// its end.
					verts.Add(new PointRGB(xpos, ypos, v, colmap.Get((v - min) / height)));

				}

			}

			List<SmoothTriangle> tris = new List<SmoothTriangle>();
			for (int y = 0; y < yp - 1; y++) {
				for (int x = 0; x < xp - 1; x++) {

					// Vertices are stored row by row, so index is y*xp+x; with xp=3 the cell at
					// (0,0) uses p0=0, p1=1, p2=4, p3=3 and yields triangles (0,1,3) and (1,4,3).
					int p0 = y * (xp) + x;
					int p1 = y * (xp) + x + 1;
					int p2 = (y + 1) * (xp) + x + 1;
					int p3 = (y + 1) * (xp) + x;

					tris.Add(new SmoothTriangle(p0, p1, p3));
					tris.Add(new SmoothTriangle(p1, p2, p3));

				}
			}


			// The mesh holds xp*yp vertices and 2*(xp-1)*(yp-1) triangles; normal averaging and
			// edges are turned off.
			Mesh mesh = new Mesh(verts.Count, tris.Count, Mesh.natureType.MulticolorSmooth);
			mesh.NormalAveragingMode = Mesh.normalAveragingType.None;
			mesh.Vertices = verts.ToArray();
			mesh.Triangles = tris.ToArray();
			mesh.EdgeStyle = Mesh.edgeStyleType.None;

			return mesh;




		}

		/// <summary>
		/// Explodes a block reference depth-first, recursing into nested block references, so toadd
		/// receives only non-block entities.
		/// </summary>
		static void ExplodeRecursive(Bev5xViewport vp, BlockReference br, List<Entity> toadd) {
			Entity[] els = vp.Entities.Explode(br, true, false, false);

			foreach (Entity el in els) {
				if (el is BlockReference) {
					ExplodeRecursive(vp, el as BlockReference, toadd);
				} else {
					toadd.Add(el);
				}
			}
		}


		/// <summary>
		/// Collects edge curves from every surface and mesh in the viewport; other entity types
		/// contribute nothing.
		/// </summary>
		static List<Entity> ExtractSurfaceEdges() {
			List<ICurve> curves = new List<ICurve>();

			foreach (Entity e in BevAPI.Viewport.Entities) {
				if (e is Surface) {
					Surface srf = e as Surface;
					foreach (ICurve c in srf.ExtractEdges()) {
						// Surface edges are deduplicated through CurveExists, so an edge already
						// taken from a neighbouring surface is not added again.
						if (!CurveExists(curves, c)) {
							curves.Add(c);
						}
					}
				} else if (e is Mesh) {
					Mesh m = e as Mesh;

					// Mesh edges skip that check, so an edge shared by two triangles is added once
					// for each triangle.
					foreach (IndexTriangle tri in m.Triangles) {
						curves.Add(new Line(m.Vertices[tri.V1], m.Vertices[tri.V2]));
						curves.Add(new Line(m.Vertices[tri.V2], m.Vertices[tri.V3]));
						curves.Add(new Line(m.Vertices[tri.V3], m.Vertices[tri.V1]));

					}


				}
			}

			List<Entity> els = new List<Entity>();

			foreach (ICurve c in curves) {
				els.Add(c as Entity);
			}

			return els;
		}

		/// <summary>
		/// A match requires c2's start within acc of c's end, c2's end within acc of c's start, and
		/// their domain midpoints within acc; the midpoint test separates two different curves that
		/// share end points.
		/// </summary>
		static bool CurveExists(List<ICurve> curves, ICurve c, double acc = 0.1) {
			foreach (ICurve c2 in curves) {

				if (c2.StartPoint.DistanceTo(c.EndPoint) < acc && c2.EndPoint.DistanceTo(c.StartPoint) < acc) {
					if (c2.PointAt(c2.Domain.Mid).DistanceTo(c.PointAt(c.Domain.Mid)) < acc) {
						return true;
					}
				}

			}

			return false;
		}

		/// <summary>
		/// Snaps the camera to whichever standard view has the smallest angle between its paired
		/// direction and the current view normal.
		/// </summary>
		void SnapCamera() {
			var up = new devDept.Geometry.Vector3D(0, -1, 0);
			var right = new devDept.Geometry.Vector3D(1, 0, 0);
			var down = new devDept.Geometry.Vector3D(0, 1, 0);
			var left = new devDept.Geometry.Vector3D(-1, 0, 0);
			var front = new devDept.Geometry.Vector3D(0, 0, -1);
			var back = new devDept.Geometry.Vector3D(0, 0, 1);

			var dir = this.viewportLayout1.ActiveViewport.Camera.ViewNormal;
			var angUp = Vector3D.AngleBetween(dir, up);
			var angRight = Vector3D.AngleBetween(dir, right);
			var angDown = Vector3D.AngleBetween(dir, down);
			var angLeft = Vector3D.AngleBetween(dir, left);
			var angFront = Vector3D.AngleBetween(dir, front);
			var angBack = Vector3D.AngleBetween(dir, back);

			List<KeyValuePair<viewType, double>> lst = new List<KeyValuePair<viewType, double>>();
			lst.Add(new KeyValuePair<viewType, double>(viewType.Top, angUp));
			lst.Add(new KeyValuePair<viewType, double>(viewType.Front, angRight));
			lst.Add(new KeyValuePair<viewType, double>(viewType.Bottom, angDown));
			lst.Add(new KeyValuePair<viewType, double>(viewType.Left, angLeft));
			lst.Add(new KeyValuePair<viewType, double>(viewType.Back, angFront));
			lst.Add(new KeyValuePair<viewType, double>(viewType.Right, angBack));
			// Sorting by angle ascending puts the closest direction first.
			lst.Sort((a, b) => a.Value.CompareTo(b.Value));



			this.viewportLayout1.SetView(lst[0].Key);

			this.viewportLayout1.Invalidate();

		}

		/// <summary>
		/// Fixed keys are handled first and return at once; Return or Space with no active event
		/// re-runs the last command, and anything left falls through to the shortcut table or the
		/// active event.
		/// </summary>
		void Form1_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.F3) {
				SnapCamera();
				return;
			} else if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control && BevAPI.Viewport.SketchPlane != null) {
				var normal = BevAPI.Viewport.SketchPlane.AxisZ.Clone() as devDept.Geometry.Vector3D;
				normal.Normalize();

				Clipboard.SetText(normal.ToString());

				MessageBox.Show(normal.ToString(), "Sketch Plane Normal");
				return;

			} else if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control) {
				// Pasted text is read as line and arc records; empty clipboard text is ignored.
				var txt = Clipboard.GetText();

				if (txt != "") {
					LoadBosseFile(txt);

				}
				return;
			} else if (e.KeyCode == Keys.F8) {
				BevAPI.Ortho = !BevAPI.Ortho;
				return;
			} else if (e.KeyCode == Keys.F9) {
				BevAPI.UseObjectSnap = !BevAPI.UseObjectSnap;
				return;
			} else if (e.KeyCode == Keys.Escape) {

				// Escape leaves pick mode, then cancels whatever event the viewport is running.
				if (BevAPI.Viewport.ActionMode == actionType.SelectByPick) {
					BevAPI.Viewport.ActionMode = actionType.None;

					var ptx = Cursor.Position;
					Cursor.Position = new System.Drawing.Point(ptx.X + 1, ptx.Y);
				}


				this.viewportLayout1.CancelEvent();
				return;
			} else if (e.KeyCode == Keys.F2) {

				// Shift+F2 stores the camera and returns without redrawing; plain F2 restores it,
				// or falls back to the top view when nothing is saved.
				if (e.Modifiers.HasFlag(Keys.Shift)) {
					this.viewportLayout1.SaveView(out viewportLayout1.SavedView);
					BevAPI.ShowTempMessage("Camera Saved", 400);
					return;
				} else {
					if (this.viewportLayout1.SavedView == null) {
						this.viewportLayout1.SetView(viewType.Top, true, true);
					} else {
						this.viewportLayout1.RestoreView(this.viewportLayout1.SavedView);
					}


				}

				this.viewportLayout1.Invalidate();
				return;

			} else if (e.KeyCode == Keys.F4) {
				SnapSketchPlane();
				return;
			} else if (e.KeyCode == Keys.F5) {
				VisibleSurfaces = !VisibleSurfaces;
				BevAPI.UpdateVisibility();
				BevAPI.Viewport.AdjustNearAndFarPlanes();
				return;

			} else if (e.KeyCode == Keys.F6) {
				VisibleToolpaths = !VisibleToolpaths;
				BevAPI.UpdateVisibility();
				return;
			} else if (e.KeyCode == Keys.F7) {
				VisibleCurves = !VisibleCurves;
				BevAPI.UpdateVisibility();
				return;
			} else if (e.KeyCode == Keys.Z && e.Modifiers.HasFlag(Keys.Shift)) {

				ToggleTransparency();
				return;
			} else if (e.KeyCode == Keys.X && e.Modifiers.HasFlag(Keys.Shift)) {
				if (BevAPI.Viewport.ActionMode == actionType.SelectByPick) {
					BevAPI.Viewport.ActionMode = actionType.None;
				} else {
					BevAPI.Viewport.ActionMode = actionType.SelectByPick;
				}


				var pt = Cursor.Position;
				Cursor.Position = new System.Drawing.Point(pt.X + 1, pt.Y);
				return;


			} else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space) {
				if (Bev5xViewport.ActiveEvent == null) {
					if (lastcommand != "") {
						this.RunCommand(lastcommand);
					}
					return;
				}
			}

			ShortKey k = new ShortKey(e.KeyCode, e.Modifiers.HasFlag(Keys.Control), e.Modifiers.HasFlag(Keys.Shift), e.Modifiers.HasFlag(Keys.Alt));

			if (Bev5xViewport.ActiveEvent == null) {
				if (Shortcuts.ContainsKey(k)) {
					this.RunCommand(this.Shortcuts[k]);
				}
			} else {
				// Unless the event ignores accept keys, a bare Space is passed on as Return, and
				// the key press is suppressed so KeyPress does not deliver it a second time.
				if (!Bev5xViewport.ActiveEvent.IgnoreAccept) {
					if (e.KeyCode == Keys.Space && e.Modifiers == Keys.None) {
						k = new ShortKey(Keys.Return, false, false, false);
					}

					e.SuppressKeyPress = true;
				}
				this.viewportLayout1.EventKeyDown(k);
			}
		}

		/// <summary>
		/// Forwards character input to the running viewport event; keys suppressed in KeyDown do
		/// not arrive here.
		/// </summary>
		void B3D5XV2Form_KeyPress(object sender, KeyPressEventArgs e) {
			if (Bev5xViewport.ActiveEvent != null) {
				Bev5xViewport.ActiveEvent.KeyPress(e);
			}
		}

		/// <summary>
		/// Each line of text is split on single spaces: 8 fields give a line (start xyz, end xyz,
		/// width, color) and 11 give a three-point arc (start, middle, end, width, color); lines
		/// with any other field count are skipped.
		/// </summary>
		private void LoadBosseFile(string text) {
			int color5Count = 0;

			foreach (string s in text.Split('\n')) {
				var els = s.Split(' ');
				if (els.Length == 8) {
					var x1 = Format.ParseReal(els[0]);
					var y1 = Format.ParseReal(els[1]);
					var z1 = Format.ParseReal(els[2]);
					var x2 = Format.ParseReal(els[3]);
					var y2 = Format.ParseReal(els[4]);
					var z2 = Format.ParseReal(els[5]);

					var width = (float)Format.ParseReal(els[6]);

					// The color field is parsed as a real and truncated, so "7.9" becomes color 7.
					var color = DALVEREX.DORROTRA.ColorUtil.DORROTRAIntToColor((int)Format.ParseReal(els[7]));

					var p1 = new Point3D(x1, y1, z1);
					var p2 = new Point3D(x2, y2, z2);

					var ln = new devDept.Eyeshot.Entities.Line(p1, p2);
					ln.LineWeightMethod = colorMethodType.byEntity;
					ln.LineWeight = width;

					this.viewportLayout1.Add(ln, color, false);

					if ((int)Format.ParseReal(els[7]) == 5) {
						color5Count++;
					}



				} else if (els.Length == 11) {
					var x1 = Format.ParseReal(els[0]);
					var y1 = Format.ParseReal(els[1]);
					var z1 = Format.ParseReal(els[2]);
					var xm = Format.ParseReal(els[3]);
					var ym = Format.ParseReal(els[4]);
					var zm = Format.ParseReal(els[5]);
					var x2 = Format.ParseReal(els[6]);
					var y2 = Format.ParseReal(els[7]);
					var z2 = Format.ParseReal(els[8]);
					var width = (float)Format.ParseReal(els[9]);

					var color = DALVEREX.DORROTRA.ColorUtil.DORROTRAIntToColor((int)Format.ParseReal(els[10]));

					var p1 = new Point3D(x1, y1, z1);
					var pm = new Point3D(xm, ym, zm);
					var p2 = new Point3D(x2, y2, z2);

					var arc = new DALVEREX.Genamo.Arc3d(new DALVEREX.Genamo.Point3d(x1, y1, z1), new DALVEREX.Genamo.Point3d(xm, ym, zm), new DALVEREX.Genamo.Point3d(x2, y2, z2));
					// When the three points are reported as linear, a straight line from start to
					// end is added instead and the middle point is dropped.
					if (arc.Linear) {
						var ln = new devDept.Eyeshot.Entities.Line(p1, p2);
						ln.LineWeightMethod = colorMethodType.byEntity;
						ln.LineWeight = width;

						this.viewportLayout1.Add(ln, color, false);
					} else {
						var ar = new devDept.Eyeshot.Entities.Arc(p1, pm, p2, false);
						ar.LineWeightMethod = colorMethodType.byEntity;
						ar.LineWeight = width;

						this.viewportLayout1.Add(ar, color, false);
					}

				}

			}

			// The viewport is redrawn once, after all records are added.
			this.viewportLayout1.Invalidate();
		}




		/// <summary>
		/// Looks along the sketch plane's Z axis with its Y axis as up, then zooms to fit; without
		/// a sketch plane it only shows a message.
		/// </summary>
		public void SnapSketchPlane() {
			if (this.viewportLayout1.SketchPlane != null) {
				this.viewportLayout1.SetView(this.viewportLayout1.SketchPlane.AxisZ, this.viewportLayout1.SketchPlane.AxisY, false, 10, false);

				this.viewportLayout1.Invalidate();

				this.viewportLayout1.ZoomFit();

				this.viewportLayout1.Invalidate();
			} else {
				MessageBox.Show(DALVEREX.DORROTRA.LTF.NoSketchPlaneDefined);
			}
		}



		/// <summary>
		/// Closing is refused while a viewport event is active; with unsaved work and an empty
		/// Response the user must confirm, and No is the default button.
		/// </summary>
		void Form1_FormClosing(object sender, FormClosingEventArgs e) {
			// Before shutting down, ensure Saved if needed...
			if (Bev5xViewport.ActiveEvent != null) {
				MessageBox.Show(DALVEREX.DORROTRA.LTF.CommandActive);
				e.Cancel = true;
				return;
			}

			if (BevAPI.NeedSave) {
				if (this.Response == "") {
					var res = MessageBox.Show(
						DALVEREX.DORROTRA.LTF.AreYouSure, DALVEREX.DORROTRA.LTF.CloseWithoutSaving,
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (res == DialogResult.No) {
						e.Cancel = true;
						return;
					}
				}
			}

			// Settings are saved only when the close goes ahead.
			this.SaveSettings();
		}


		/// <summary>
		/// Every entity is switched to per-entity color, and surfaces, Breps, solids and meshes get
		/// their color from GetSurfaceColor.
		/// </summary>
		void UpdateTransparency() {
			//redo the color checking...
			foreach (Entity e in this.viewportLayout1.Entities) {

				e.ColorMethod = colorMethodType.byEntity;

				if (e is Surface) {
					e.Color = GetSurfaceColor(e.Color);
				} else if (e is Brep) {
					e.Color = GetSurfaceColor(e.Color);
				} else if (e is Solid) {
					e.Color = GetSurfaceColor(e.Color);
				} else if (e is Mesh) {
					e.Color = GetSurfaceColor(e.Color);
				}

				if (e is Brep) {
					Brep brep = e as Brep;
					foreach (Brep.Face f in brep.Faces) {
						f.Color = GetSurfaceColor(f.Color);
					}
					// Brep faces carry their own colors, so each face is recolored and the Brep is
					// recompiled with the viewport.
					brep.Compile(new CompileParams(this.viewportLayout1));
				}
			}

			this.viewportLayout1.Invalidate();
		}


		

		/// <summary>
		/// A left double-click with no command or event running calls OnDoubleClick on the first
		/// entity under the cursor that supports it; the break ensures at most one entity responds.
		/// </summary>
		void viewportLayout1_MouseDoubleClick(object sender, MouseEventArgs e) {
			if (!CommandActive) {
				if (e.Button == MouseButtons.Left) {
					if (Bev5xViewport.ActiveEvent == null) {

						int[] its = this.viewportLayout1.GetAllEntitiesUnderMouseCursor(e.Location, true);


						foreach (int i in its) {
							Entity it = this.viewportLayout1.Entities[i];


							if (it is ISupportDoubleClick) {
								(it as ISupportDoubleClick).OnDoubleClick();
								break;
							}
						}




					}
				}
			}
		}


		void ToggleTransparency() {
			ShowTransparent = !ShowTransparent;
			UpdateTransparency();
		}

		void ToggleFlatMode() {
			FlatMode = !FlatMode;

			// Toolpaths are recalculated after every flat-mode toggle.
			BevAPI.RecalcAllToolpaths();
		}

		#region IHelpIDOverride Members


		public bool IsVisibleSurfaces {
			get { return VisibleSurfaces; }
		}

		public bool IsVisibleToolpaths {
			get { return VisibleToolpaths; }
		}

		public bool IsVisibleCurves {
			get { return VisibleCurves; }
		}



		public bool IsVisibleRapids {
			get { return VisibleRapids; }
		}

		public bool IsVisibleFixture {
			get { return VisibleFixture; }
		}


		/// <summary>
		/// Returns "Be3D." followed by the last command while a command is active, and just "Be3D."
		/// otherwise.
		/// </summary>
		public string HelpID {
			get {
				if (CommandActive) {
					return "Be3D." + lastcommand;
				} else {
					return "Be3D.";
				}
			}
		}
		#endregion
	}
}
