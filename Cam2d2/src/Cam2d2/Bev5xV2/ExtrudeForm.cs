/*
 * Previews an extrusion of a picked curve region and commits it as a solid. Picked curves become
 * Reg, and every option change calls CalcSolid, which rebuilds the translucent preview Brep S from
 * length, direction, end mode and draft. OK either adds S as a new solid or extrudes the region
 * into each existing solid, then deletes the picked curves on success. EventExtrude owns the form,
 * draws contours and a direction arrow over the scene, and ends when the form closes. Options
 * persist in the user config.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Region = devDept.Eyeshot.Entities.Region;


namespace Cam2d2.Bev5xV2
{
	public partial class ExtrudeForm : NonModalForm, IHelpIDOverride
	{
		/// <summary>
		/// Read by EventExtrude for the overlay; CalcSolid does nothing while it is null.
		/// </summary>
		public Region Reg;
		public bool FlippedDirection = false;
		private bool FlippedDraft = false;

		/// <summary>
		/// Curves that formed Reg, deleted only after a successful OK.
		/// </summary>
		private List<Entity> toremove = new List<Entity>();

		/// <summary>
		/// The current preview in the viewport; CalcSolid replaces it, and OK or closing removes
		/// it.
		/// </summary>
		private Brep S;
		bool istransparent;

		public ExtrudeForm()
		{
			InitializeComponent();
		}

		public string HelpID { get { return Tr.ExtrudeForm; } }

		[Command(nameof(CustomCommand.Extrude))]
		public static void Extrude()
		{
			BevAPI.SetCommand(CustomCommand.Extrude);
			EventExtrude ev = new EventExtrude(Enum.GetName(typeof(CustomCommand), CustomCommand.Extrude));
			ev.Run();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Visible = false;
			GetRegion();
			Visible = true;
			CalcSolid();
		}

		public void GetRegion()
		{
			List<Entity> ents = null;
			try
			{
				ents = BevAPI.SelectEntitites(LTF.SelectCurves, (ent) => ent is ICurve, false);

				// A null or empty selection keeps the previous Reg and toremove, and the catch
				// below swallows exceptions with the same effect.
				if (ents == null) return;
				if (ents.Count <= 0) return;

				List<ICurve> ICs = new List<ICurve>();
				foreach (Entity ent in ents)
				{
					ICs.Add(ent as ICurve);
				}
				var Region = new Region(ICs);
				if (Region != null)
				{
					toremove = ents;
					Region.SortAndOrient();
					Reg = Region;
					Reg.Regen(BevAPI.Viewport.GetVisualRefinementDeviation());
					BevAPI.Viewport.Redraw();
				}
			}
			catch { }
		}

		public int ExtrudeTypeIndex
		{
			get
			{
				if (ANew.Checked) return 0;
				if (AAdd.Checked) return 1;
				return 2;
			}
			set
			{
				if (value == 0)
					ANew.Checked = true;
				else if (value == 1)
					AAdd.Checked = true;
				else
					ARemove.Checked = true;
			}
		}

		/// <summary>
		/// The index order differs from the designer's order: 0 is Blind, 1 Symmetric, 2 Through,
		/// and any other value selects Through.
		/// </summary>
		public int EndPosIndex
		{
			get
			{
				if (EBlind.Checked) return 0;
				if (ESymmetric.Checked) return 1;
				return 2;
			}
			set
			{
				if (value == 0)
					EBlind.Checked = true;
				else if (value == 1)
					ESymmetric.Checked = true;
				else
					EThrough.Checked = true;
			}
		}

		public bool IsSymetric { get { return EndPosIndex == 1; } }

		private Extents3d bb;

		/// <summary>
		/// Through mode uses the diagonal of the model extents grown by the region box, so the
		/// extrusion spans the model; bb2 is a copy, so the cached bb never grows.
		/// </summary>
		public double GetLength
		{
			get
			{
				if (bb == null) bb = BevAPI.ModelExtents;
				Extents3d bb2 = new Extents3d(bb);
				if (Reg != null)
				{
					bb2.Append(Reg.BoxMin);
					bb2.Append(Reg.BoxMax);
				}
				if (EndPosIndex == 2) return bb2.Diagonal;
				return Length.Value;
			}
		}

		private double GetFlippedLength
		{
			get
			{
				if (FlippedDirection) return -GetLength;
				return GetLength;
			}
		}

		/// <summary>
		/// With a length of 20, Blind gives 0..20, or 0..-20 when flipped, and Symmetric gives
		/// -10..10 and ignores the flip.
		/// </summary>
		private Interval GetInterval
		{
			get
			{
				Interval interval = new Interval(0, GetFlippedLength);
				if (EndPosIndex == 1) interval = new Interval(-GetLength * 0.5, GetLength * 0.5);
				return interval;
			}
		}

		private double GetDraft
		{
			get
			{
				if (AllowDraft)
				{
					if (FlippedDraft) return -Draft.Value;
					return Draft.Value;
				}
				return 0;
			}
		}

		/// <summary>
		/// Draft is off only for Add or Remove with Symmetric ends, which matches ExtrudeAddRemove
		/// passing no draft there.
		/// </summary>
		private bool AllowDraft
		{
			get
			{
				// extend through surface can have draft angle
				if (ExtrudeTypeIndex == 0 || EndPosIndex != 1) return true;
				return false;
			}
		}

		private Color GetColor { get { if (ExtrudeTypeIndex == 0) return Color.FromArgb(125, Color.Yellow); if (ExtrudeTypeIndex == 1) return Color.FromArgb(125, Color.Green); return Color.FromArgb(125, Color.Red); } }

		private void CalcSolid()
		{
			Draft.Enabled = SwitchDraft.Enabled = AllowDraft;
			Length.Enabled = EndPosIndex != 2;
			if (Reg == null) return;

			Interval interval = GetInterval;

			// The old preview goes first, so at most one preview sits in the viewport; if
			// extrusion throws, S stays null.
			if (S != null)
				BevAPI.Viewport.Entities.Remove(S);
			S = null;

			try
			{
				S = Reg.ExtrudeAsBrep(interval, GetDraft, 0);

				if (S != null)
					BevAPI.Viewport.Entities.Add(S, 0, GetColor);

			}
			catch { }
			finally
			{
				BevAPI.Invalidate();
			}
		}

		private void SwitchDirection_Click(object sender, EventArgs e)
		{
			FlippedDirection = !FlippedDirection;
			CalcSolid();
		}

		private void Length_Validated(object sender, EventArgs e)
		{
			CalcSolid();
		}

		private void EndPos_SelectedIndexChanged(object sender, EventArgs e)
		{
			CalcSolid();
		}

		private void ExtrudeForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Keys join the form Name and the member name, and Shown reads the same keys back.
			using (var cfg = new UserConfig(Enum.GetName(typeof(CustomCommand), CustomCommand.Extrude)))
			{
				cfg[Name + nameof(EndPosIndex)] = EndPosIndex;
				cfg[Name + nameof(ExtrudeTypeIndex)] = ExtrudeTypeIndex;
				cfg[Name + nameof(Length) + nameof(Length.Value)] = Length.Value;
				cfg[Name + nameof(Draft) + nameof(Draft.Value)] = Draft.Value;
			}

			if (S != null)
				BevAPI.Viewport.Entities.Remove(S);

			BevAPI.MainForm.IsTransparent = istransparent;
		}

		private void Draft_Validated(object sender, EventArgs e)
		{
			CalcSolid();
		}

		private void SwitchDraft_Click(object sender, EventArgs e)
		{
			FlippedDraft = !FlippedDraft;
			CalcSolid();
		}

		private void ExtrudeForm_Shown(object sender, EventArgs e)
		{
			bb = BevAPI.ModelExtents;

			istransparent = BevAPI.MainForm.IsTransparent;
			// The scene stays transparent while the form is open, and surfaces get alpha 10 so the
			// preview stands out.
			BevAPI.MainForm.IsTransparent = true;

			foreach (Entity ent in BevAPI.Viewport.Entities)
				if (ent is Surface)
					ent.Color = Color.FromArgb(10, Color.Red);

			BevAPI.Invalidate();

			using (var cfg = new UserConfig(Enum.GetName(typeof(CustomCommand), CustomCommand.Extrude)))
			{
				// The defaults are Blind, New, length 20 and draft 0, and the final CalcSolid
				// builds the preview whether or not the setters raised change events.
				EndPosIndex = cfg.Int(Name + nameof(EndPosIndex), 0);
				ExtrudeTypeIndex = cfg.Int(Name + nameof(ExtrudeTypeIndex), 0);
				Length.Value = cfg.Real(Name + nameof(Length) + nameof(Length.Value), 20);
				Draft.Value = cfg.Real(Name + nameof(Draft) + nameof(Draft.Value), 0);
			}
			CalcSolid();
		}

		private void button3_Click(object sender, EventArgs e)
		{
			BevAPI.MainForm.IsTransparent = istransparent;
			// S is null when there is no region or the extrusion failed, and then OK just closes.
			if (S != null)
			{
				bool ok = false;
				if (ExtrudeTypeIndex == 0)
				{
					ok = ExtrudeNew();
				}
				else if (ExtrudeTypeIndex == 1)
				{
					ok = ExtrudeAddRemove(true);
				}
				else if (ExtrudeTypeIndex == 2)
				{
					ok = ExtrudeAddRemove(false);
				}
				if (ok)
				{
					foreach (Entity e2 in toremove)
					{
						BevAPI.Viewport.Remove(e2);
					}
				}
				else
				{
					// Add or Remove that touched no solid ends here, so the preview is dropped and
					// the picked curves stay.
					MessageBox.Show(Tr.ErrorTheSolidWasNotBooleanedWithAnyObject);
					BevAPI.Viewport.Entities.Remove(S);
				}

				// Cleared so that FormClosed, raised by Close, does not remove the committed
				// solid.
				S = null;
			}

			Close();
		}

		private bool ExtrudeAddRemove(bool add)
		{
			bool cut = false;
			// The preview itself is skipped, cut turns true if any solid reports contact, and the
			// preview is removed whatever the result.
			foreach (Brep sel in BevAPI.GetAllSolid3D())
			{
				if (sel != S)
				{
					bool touch;
					Brep sel2 = (Brep)BevAPI.Viewport.Replace(sel);
					if (IsSymetric)
					{
						// ADD FROM/REMOVE FROM Symmetric
						if (add)
						{
							// ADD FROM Symmetric
							touch = sel2.ExtrudeAdd(Reg, GetInterval);
						}
						else
						{
							// REMOVE FROM Symmetric
							touch = sel2.ExtrudeRemove(Reg, GetInterval);
						}
					}
					else
					{
						if (add)
						{
							// ADD FROM 
							touch = sel2.ExtrudeAdd(Reg, GetFlippedLength, GetDraft);
						}
						else
						{
							// REMOVE FROM
							touch = sel2.ExtrudeRemove(Reg, GetFlippedLength, GetDraft);
						}
					}
					if (touch) cut = true;
				}
			}

			BevAPI.Viewport.Entities.Remove(S);
			BevAPI.Viewport.Entities.Regen();
			BevAPI.Invalidate();
			return cut;
		}

		private bool ExtrudeNew()
		{
			// The preview entity is re-added through Viewport.Add with the surface color, so this
			// path always reports success.
			BevAPI.Viewport.Entities.Remove(S);
			S.Color = BevAPI.MainForm.GetSurfaceColor();

			BevAPI.Viewport.Add(S, false);

			return true;
		}

		private void button4_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ExtrudeType_SelectedIndexChanged(object sender, EventArgs e)
		{
			CalcSolid();
		}

		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			CalcSolid();
		}

		private void EditLeadout_Click(object sender, EventArgs e)
		{
			try
			{
				Visible = false;
				// Any exception from the pick or the cast is swallowed, so Length keeps its value,
				// and finally shows the form again.
				Length.Value = (double)BevAPI.GetDist(LTF.SpecifyDistance, null);
				CalcSolid();
			}
			catch { }
			finally
			{
				Visible = true;
			}
		}
	}

	internal class EventExtrude : Event3d5x
	{
		ExtrudeForm frm;

		public EventExtrude(string Caption) : base(Caption) { }

		public override void DrawOverlayFull(DrawSceneParams myParams)
		{
			if (frm.Reg != null)
			{
				foreach (ICurve ic in frm.Reg.ContourList)
					vp.Draw(ic, 3, Color.DarkBlue);
				if (!frm.IsSymetric)
				{
					// The arrow starts at the region box midpoint projected onto the region plane
					// and moves GetLength along the normal, negated when flipped; in Through mode
					// that offset is the model diagonal.
					Point3D pt = new Line(frm.Reg.BoxMin, frm.Reg.BoxMax).MidPoint;
					Plane plane = frm.Reg.Plane;
					Vector3D v = (Vector3D)plane.AxisZ.Clone();
					if (frm.FlippedDirection)
						v.Negate();
					v.Normalize();

					Point3D pt2 = plane.PointAt(plane.Project(pt));
					pt2 = pt2 + v * frm.GetLength;

					vp.DrawScreenArrow(pt2, v, Color.Green);
				}
			}
		}
		protected override void Startup()
		{
			frm = new ExtrudeForm();
			// Curves are picked before the form appears; with no selection Reg stays null until
			// button1 picks again.
			frm.GetRegion();
			frm.Owner = BevAPI.MainForm;
			frm.FormClosed += frm_FormClosed;
			frm.Show();
		}
		void frm_FormClosed(object sender, FormClosedEventArgs e)
		{
			End();
		}
	}
}
