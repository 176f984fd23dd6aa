/*
 * Shows one bevelled cut in a dialog: the constructor cuts the part outline down to the cut's own
 * edges, and Shown fills the edge list and the setting controls from the PrepCut. Picking an edge
 * updates its bevel picture, angle and length, then asks for a redraw so that Highlight can paint
 * the cut path and the chosen edge. ApplyChanges reverses the mapping of Shown, writing the
 * controls back into the PrepCut and dropping its caches. Apply then rebuilds the cut path for
 * display, while the close button applies the changes without rebuilding it. The fields pp, ruled
 * and cutpath are shared across these steps.
 */
using Cam2d2;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DALVEREX.DORROTRA
{
/// <summary>
/// Dialog for reviewing one bevelled cut: lists its edges and edits the cut's lead, quality,
/// overcut, standoff, speed and accuracy settings, writing them back into the PrepCut.
/// </summary>
public class PlayPrepCut : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds only the cut's own edges, so an index into it matches a list box index.
		/// </summary>
		private PartPoly pp;
		private PrepCut pc;
		/// <summary>
		/// Plate thickness, which GetBevelType compares against the chamfer heights.
		/// </summary>
		private double thickness;
		/// <summary>
		/// Moves edges from part coordinates into drawing space in Highlight; SetCutPath uses the
		/// part's own Matrix instead.
		/// </summary>
		private Matrix2d matrix;
		/// <summary>
		/// Drawn by Highlight when it is not null; SetCutPath replaces it after Apply.
		/// </summary>
		private Turtle.GFXPath cutpath;
		/// <summary>
		/// True for Advanced or Ruled bevels. It decides which controls are hidden or disabled and
		/// forces the Advanced picture for every edge.
		/// </summary>
		private bool ruled;
		private EntityPart part;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private UniEdit uniEdit1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private UniEdit uniEdit2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox UseQuality;
		private Cam2d2.QualityCombo qualityCombo1;
		private UniEdit Overcut;
		private System.Windows.Forms.CheckBox UseOvercut;
		private UniEdit Leadout;
		private UniEdit Leadin;
		private Cam2d2.PiercingCombo piercingCombo1;
		private System.Windows.Forms.CheckBox TiltedPiercing;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.RadioButton SpeedByThickness;
		private System.Windows.Forms.RadioButton SpeedByEdgeLength;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox Accuracy;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button Apply;
		private UniEdit Standoff;
		private System.Windows.Forms.CheckBox ForceLoops;
		public PlayPrepCut(EntityPart part, PrepCut pc, double thickness, Matrix2d matrix, Turtle.GFXPath cutpath)
		{
			// The controls must exist before the ruled branch below hides label2 and uniEdit1.
			this.InitializeComponent();
			this.pc = pc;
			this.part = part;
			this.thickness = thickness;
			this.matrix = matrix;
			this.cutpath = cutpath;
			// The whole part outline; the next step keeps only the stretch that pc covers.
			PartPoly partPoly = pc.GetPoly();
			// Only the stretch of the part outline this cut covers is kept, so list indices and
			// highlight arcs refer to the cut's own edges, not the whole part.
			this.pp = partPoly.SubPoly(pc.Start, pc.ParametricLength);
			// Advanced and Ruled bevels are shown the same way: no per-edge angle, overcut and
			// accuracy editable, speed mode fixed.
			if (pc.bevel == BevelMode.Advanced || pc.bevel == BevelMode.Ruled)
			{
				this.ruled = true;
			}
			if (this.ruled)
			{
				this.label2.Visible = (this.uniEdit1.Visible = false);
			}
			// Bevel enums are recomputed on the sub-polygon so each listed edge reports its Top,
			// Bottom or Directional side.
			PrepCut.CalcBevEnum(this.pp, pc.bevelinfo);
		}
		/// <summary>
		/// Rebuilds the display path from the cut's current settings, using the machine's tool
		/// diameter.
		/// </summary>
		private void SetCutPath()
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			// Cleared first so a failure in Cutting leaves no stale path for Highlight to draw.
			this.cutpath = null;
			Poly2d poly2d;
			Poly2d poly2d2;
			// Half the tool diameter is passed for both offsets; a 2 mm tool gives 1 mm.
			PartPoly partPoly = this.pc.Cutting(out poly2d, out poly2d2, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, false);
			// Results come back in part coordinates and are moved into drawing space with the part
			// matrix before being turned into a display path.
			partPoly.Transform(this.part.Matrix);
			poly2d.Transform(this.part.Matrix);
			poly2d2.Transform(this.part.Matrix);
			// The combined path holds the cut polygon first, then the two offset polygons appended
			// after it.
			this.cutpath = DirectDrawUtil.ToPath(partPoly.ToPoly());
			this.cutpath.AppendPath(DirectDrawUtil.ToPath(poly2d));
			this.cutpath.AppendPath(DirectDrawUtil.ToPath(poly2d2));
		}
		/// <summary>
		/// Maps a bevel type to its picture. A value not listed in the switch leaves the previous
		/// image in place.
		/// </summary>
		private void SetBevelType(BevelType selected)
		{
			switch (selected)
			{
			case BevelType.VDS:
				this.pictureBox1.Image = Glyphs.VDS;
				return;
			case BevelType.VAS:
				this.pictureBox1.Image = Glyphs.VAS;
				return;
			case BevelType.YAS:
				this.pictureBox1.Image = Glyphs.YAS;
				return;
			case BevelType.YDS:
				this.pictureBox1.Image = Glyphs.YDS;
				return;
			case BevelType.X:
				this.pictureBox1.Image = Glyphs.X;
				return;
			case BevelType.K:
				this.pictureBox1.Image = Glyphs.K;
				return;
			case BevelType.Straight:
				this.pictureBox1.Image = Glyphs.STRAIGHT;
				return;
			case BevelType.Directional:
				this.pictureBox1.Image = Glyphs.FIXED;
				return;
			case BevelType.Advanced:
				this.pictureBox1.Image = Glyphs.ruled;
				return;
			}
		}
		private void PlayPrepCut_Load(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Loads every control from pc once the form is visible. Setting SelectedIndex below raises
		/// listBox1_SelectedIndexChanged, so the first edge's picture, angle and length appear
		/// without a click.
		/// </summary>
		private void PlayPrepCut_Shown(object sender, System.EventArgs e)
		{
			for (int i = 0; i < this.pp.EdgeCount; i++)
			{
				Arc2d arc2d = this.pp.Arc(i);
				BevelEnum bevelEnum = this.pp[i].BevelEnum;
				// Each item reads Line or Arc, then the text from ad.ajm.dne(), then the edge's
				// bevel enum name.
				this.listBox1.Items.Add((arc2d.Linear ? LTF.Line : LTF.Arc) + ad.ajm.dne() + bevelEnum.ToString());
			}
			// Assumes at least one edge; an empty sub-polygon would make index 0 out of range.
			this.listBox1.SelectedIndex = 0;
			this.piercingCombo1.SelectedPiercingType = this.pc.Lead.Piercing;
			// The checkbox shows the inverse of VerticalPiercing, so a vertical lead shows
			// unticked.
			this.TiltedPiercing.Checked = !this.pc.Lead.VerticalPiercing;
			// Drilling forces vertical piercing, so the tilt option is cleared and disabled.
			if (this.piercingCombo1.SelectedPiercingType == PiercingType.Drilling)
			{
				this.TiltedPiercing.Checked = false;
			}
			this.TiltedPiercing.Enabled = (this.piercingCombo1.SelectedPiercingType != PiercingType.Drilling);
			this.UseQuality.Checked = (this.pc.QualityOverride != Quality.None);
			if (this.pc.QualityOverride == Quality.None)
			{
				// With no override the combo still needs a choice; Medium is shown but not applied
				// while UseQuality is unchecked.
				this.qualityCombo1.SelectedQuality = Quality.Medium;
			}
			else
			{
				this.qualityCombo1.SelectedQuality = this.pc.QualityOverride;
			}
			this.qualityCombo1.Enabled = this.UseQuality.Checked;
			this.Leadin.Value = this.pc.Lead.InLength;
			this.Leadout.Value = this.pc.Lead.OutLength;
			this.Standoff.Value = this.pc.Standoff;
			if (this.ruled)
			{
				this.Overcut.Value = this.pc.AdvancedOvercut;
			}
			// Overcut is always ticked on load; for non-ruled cuts the controls are then disabled,
			// and ApplyChanges will copy the Overcut box into AdvancedOvercut.
			this.UseOvercut.Checked = true;
			if (!this.ruled)
			{
				this.Overcut.Enabled = (this.UseOvercut.Enabled = false);
			}
			this.ForceLoops.Checked = this.pc.ForceLoops;
			// Both radio buttons are set explicitly, overriding the designer default that ticks
			// SpeedByThickness.
			this.SpeedByEdgeLength.Checked = !this.pc.SpeedByThickness;
			this.SpeedByThickness.Checked = this.pc.SpeedByThickness;
			int accuracyIndex = 0;
			// Accuracy maps 0.01, 0.005, 0.001 to indices 0, 1, 2; any other stored value shows as
			// index 0 and becomes 0.01 on apply.
			if (this.pc.RuledAcc == 0.01)
			{
				accuracyIndex = 0;
			}
			else
			{
				if (this.pc.RuledAcc == 0.005)
				{
					accuracyIndex = 1;
				}
				else
				{
					if (this.pc.RuledAcc == 0.001)
					{
						accuracyIndex = 2;
					}
				}
			}
			this.Accuracy.SelectedIndex = accuracyIndex;
			if (this.ruled)
			{
				this.SpeedByThickness.Enabled = (this.SpeedByEdgeLength.Enabled = false);
				// Ruled cuts keep the accuracy controls enabled and lock the speed radio buttons;
				// other cuts do the reverse.
				return;
			}
			this.Accuracy.Enabled = (this.label7.Enabled = false);
		}
		/// <summary>
		/// Shows the selected edge's picture, angle and length, then redraws so that Highlight
		/// paints that edge. A negative index, meaning no selection, changes nothing.
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int selectedIndex = this.listBox1.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			BevelEnum bevelEnum = this.pp[selectedIndex].BevelEnum;
			// The ruled flag overrides the chamfer-based type because a ruled edge has no single
			// chamfer picture.
			BevelType bevelType = PlayPrepCut.GetBevelType(this.pp[selectedIndex].Chamfer, this.thickness);
			if (this.ruled)
			{
				bevelType = BevelType.Advanced;
			}
			this.SetBevelType(bevelType);
			// Stays 0 for bevel enums other than Bottom, Top or Directional.
			double value = 0.0;
			if (bevelEnum == BevelEnum.Bottom)
			{
				value = this.pp[selectedIndex].Chamfer.AngleBottom;
			}
			else
			{
				if (bevelEnum == BevelEnum.Top)
				{
					value = this.pp[selectedIndex].Chamfer.AngleTop;
				}
				else
				{
					if (bevelEnum == BevelEnum.Directional)
					{
						value = this.pp[selectedIndex].Chamfer.DirectionalAngle;
					}
				}
			}
			Arc2d arc2d = this.pp.Arc(selectedIndex);
			this.label5.Text = (this.ruled ? LTF.Ruled : bevelEnum.ToString());
			// Chamfer angles are stored in radians; uniEdit1 shows them in degrees.
			this.uniEdit1.Value = value;
			// A read-only display of the edge's arc length, in millimetres or inches.
			this.uniEdit2.Value = arc2d.Length;
			CoreAPI.Redraw();
		}
		/// <summary>
		/// Classifies a chamfer by heights against plate thickness: two-sided bevels are X when the
		/// heights cover the thickness, else K; one-sided bevels are V when within 1e-6 of full
		/// thickness, else Y.
		/// </summary>
		private static BevelType GetBevelType(ChamferInfo ch, double thickness)
		{
			if (ch.Directional)
			{
				return BevelType.Directional;
			}
			// Zero or negative heights on both sides mean no bevel at all.
			if (ch.HeightBottom <= 0.0 && ch.HeightTop <= 0.0)
			{
				return BevelType.Straight;
			}
			// A two-sided bevel needs both angles and both heights positive. With both heights
			// positive but one angle zero, the code falls through to the one-sided checks, where
			// the top height is tested first.
			if (ch.AngleTop > 0.0 && ch.AngleBottom > 0.0 && ch.HeightBottom > 0.0 && ch.HeightTop > 0.0)
			{
				if (ch.HeightTop + ch.HeightBottom >= thickness)
				{
					return BevelType.X;
				}
				return BevelType.K;
			}
			else
			{
				if (ch.HeightTop >= thickness - 1E-06)
				{
					return BevelType.VDS;
				}
				if (ch.HeightBottom >= thickness - 1E-06)
				{
					return BevelType.VAS;
				}
				if (ch.HeightTop > 0.0 && ch.HeightTop < thickness)
				{
					return BevelType.YDS;
				}
				if (ch.HeightBottom > 0.0 && ch.HeightBottom < thickness)
				{
					return BevelType.YAS;
				}
				return BevelType.Straight;
			}
		}
		/// <summary>
		/// Draws nothing while no edge is selected. The cut path is drawn first, so the selected
		/// edge is painted over it.
		/// </summary>
		internal void Highlight(Turtle.Painter p)
		{
			int selectedIndex = this.listBox1.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			if (this.cutpath != null)
			{
				p.Color = 0xFF00FF;
				p.LineWidth = 4.0;
				p.DrawPathT(this.cutpath);
			}
			Arc2d arc2d = this.pp.Arc(selectedIndex);
			// The edge is in part coordinates, so it is moved by the stored matrix before drawing
			// over the cut path.
			arc2d.Transform(this.matrix);
			p.Color = 0xFFFF00;
			p.LineWidth = 4.0;
			p.DrawArcT(arc2d.X1, arc2d.Y1, arc2d.X2, arc2d.Y2, arc2d.Bulge);
		}
		/// <summary>
		/// Writes the settings and closes. The cut path is not rebuilt here; ApplyChanges still
		/// drops the caches.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			this.ApplyChanges();
			base.Close();
		}
		private void UseQuality_CheckedChanged(object sender, System.EventArgs e)
		{
			this.qualityCombo1.Enabled = this.UseQuality.Checked;
		}
		/// <summary>
		/// For non-ruled cuts Shown disables this checkbox, so only ruled cuts can switch the
		/// overcut box.
		/// </summary>
		private void UseOvercut_CheckedChanged(object sender, System.EventArgs e)
		{
			this.Overcut.Enabled = this.UseOvercut.Checked;
		}
		/// <summary>
		/// Applies the same drilling rule as Shown each time the piercing type changes.
		/// </summary>
		private void piercingCombo1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.piercingCombo1.SelectedPiercingType == PiercingType.Drilling)
			{
				this.TiltedPiercing.Checked = false;
			}
			this.TiltedPiercing.Enabled = (this.piercingCombo1.SelectedPiercingType != PiercingType.Drilling);
		}
		/// <summary>
		/// ApplyChanges must run first, because it clears the caches that the Cutting call inside
		/// SetCutPath would otherwise reuse.
		/// </summary>
		private void Apply_Click(object sender, System.EventArgs e)
		{
			this.ApplyChanges();
			this.SetCutPath();
			CoreAPI.Redraw();
		}
		/// <summary>
		/// Copies every control into pc and its Lead, then invalidates the cut's cache and the
		/// part's cache.
		/// </summary>
		private void ApplyChanges()
		{
			// Lead is read, edited and written back at the end, so changes apply even if Lead is a
			// value type.
			Lead lead = this.pc.Lead;
			lead.Piercing = this.piercingCombo1.SelectedPiercingType;
			lead.VerticalPiercing = !this.TiltedPiercing.Checked;
			// Reset first so unticking UseQuality clears a previous override.
			this.pc.QualityOverride = Quality.None;
			if (this.UseQuality.Checked)
			{
				this.pc.QualityOverride = this.qualityCombo1.SelectedQuality;
			}
			lead.InLength = this.Leadin.Value;
			lead.OutLength = this.Leadout.Value;
			// Reset first so unticking UseOvercut removes overcut.
			this.pc.AdvancedOvercut = 0.0;
			this.pc.Standoff = this.Standoff.Value;
			this.pc.ForceLoops = this.ForceLoops.Checked;
			if (this.UseOvercut.Checked)
			{
				this.pc.AdvancedOvercut = this.Overcut.Value;
			}
			// Only the thickness button is read; the edge-length button is always its complement.
			this.pc.SpeedByThickness = this.SpeedByThickness.Checked;
			int selectedIndex = this.Accuracy.SelectedIndex;
			// The default of 0.01 also covers an index of −1 or any index above 2.
			double ruledAcc = 0.01;
			if (selectedIndex == 0)
			{
				ruledAcc = 0.01;
			}
			else
			{
				if (selectedIndex == 1)
				{
					ruledAcc = 0.005;
				}
				else
				{
					if (selectedIndex == 2)
					{
						ruledAcc = 0.001;
					}
				}
			}
			this.pc.RuledAcc = ruledAcc;
			this.pc.Lead = lead;
			// Both caches are dropped so the next Cutting call and the part display use the new
			// settings.
			this.pc.InvalidateCache();
			this.part.Part.Uncache();
		}
		/// <summary>
		/// Releases the components container when disposing, then lets the base Form dispose the
		/// controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Creates and lays out every control. Names and resource keys come from ad.ajm methods.
		/// Standoff, Leadin and Leadout have MinValue 0 with MinValueEnabled set. uniEdit1 holds
		/// radians but edits in degrees. Both uniEdit1 and uniEdit2 are read-only, and uniEdit2
		/// edits in millimetres with inches as its US unit. The Accuracy items are added in the
		/// order that index 0, 1 and 2 map to in Shown and ApplyChanges. The quality and piercing
		/// combos start at Medium and Direct until Shown overwrites them.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::DALVEREX.DORROTRA.PlayPrepCut));
			this.panel1 = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.UseQuality = new System.Windows.Forms.CheckBox();
			this.UseOvercut = new System.Windows.Forms.CheckBox();
			this.TiltedPiercing = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.SpeedByThickness = new System.Windows.Forms.RadioButton();
			this.SpeedByEdgeLength = new System.Windows.Forms.RadioButton();
			this.label7 = new System.Windows.Forms.Label();
			this.Accuracy = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ForceLoops = new System.Windows.Forms.CheckBox();
			this.Standoff = new DALVEREX.DORROTRA.UniEdit();
			this.Apply = new System.Windows.Forms.Button();
			this.piercingCombo1 = new Cam2d2.PiercingCombo();
			this.Leadin = new DALVEREX.DORROTRA.UniEdit();
			this.Leadout = new DALVEREX.DORROTRA.UniEdit();
			this.qualityCombo1 = new Cam2d2.QualityCombo();
			this.Overcut = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox1.SuspendLayout();
			base.SuspendLayout();
			this.panel1.Controls.Add(this.button1);
			resources.ApplyResources(this.panel1, ad.ajm.dkr());
			this.panel1.Name = ad.ajm.dkr();
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button1, ad.ajm.dlc());
			this.button1.Name = ad.ajm.dlc();
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pictureBox1, ad.ajm.dkz());
			this.pictureBox1.Name = ad.ajm.dkz();
			this.pictureBox1.TabStop = false;
			resources.ApplyResources(this.listBox1, ad.ajm.dxp());
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Name = ad.ajm.dxp();
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			resources.ApplyResources(this.label1, ad.ajm.dlb());
			this.label1.Name = ad.ajm.dlb();
			resources.ApplyResources(this.label5, ad.ajm.dyd());
			this.label5.Name = ad.ajm.dyd();
			resources.ApplyResources(this.label2, ad.ajm.dtj());
			this.label2.Name = ad.ajm.dtj();
			resources.ApplyResources(this.label3, ad.ajm.eav());
			this.label3.Name = ad.ajm.eav();
			resources.ApplyResources(this.label4, ad.ajm.ebw());
			this.label4.Name = ad.ajm.ebw();
			resources.ApplyResources(this.UseQuality, ad.ajm.gqx());
			this.UseQuality.Name = ad.ajm.gqx();
			this.UseQuality.UseVisualStyleBackColor = true;
			this.UseQuality.CheckedChanged += new System.EventHandler(this.UseQuality_CheckedChanged);
			resources.ApplyResources(this.UseOvercut, ad.ajm.knd());
			this.UseOvercut.Name = ad.ajm.knd();
			this.UseOvercut.UseVisualStyleBackColor = true;
			this.UseOvercut.CheckedChanged += new System.EventHandler(this.UseOvercut_CheckedChanged);
			resources.ApplyResources(this.TiltedPiercing, ad.ajm.hzr());
			this.TiltedPiercing.Name = ad.ajm.hzr();
			this.TiltedPiercing.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label6, ad.ajm.dzr());
			this.label6.Name = ad.ajm.dzr();
			resources.ApplyResources(this.SpeedByThickness, ad.ajm.hzp());
			this.SpeedByThickness.Checked = true;
			this.SpeedByThickness.Name = ad.ajm.hzp();
			this.SpeedByThickness.TabStop = true;
			this.SpeedByThickness.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.SpeedByEdgeLength, ad.ajm.hzo());
			this.SpeedByEdgeLength.Name = ad.ajm.hzo();
			this.SpeedByEdgeLength.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label7, ad.ajm.dxz());
			this.label7.Name = ad.ajm.dxz();
			this.Accuracy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Accuracy.FormattingEnabled = true;
			this.Accuracy.Items.AddRange(new object[]
			{
				resources.GetString(ad.ajm.kne()),
				resources.GetString(ad.ajm.knf()),
				resources.GetString(ad.ajm.kng())
			});
			resources.ApplyResources(this.Accuracy, ad.ajm.knh());
			this.Accuracy.Name = ad.ajm.knh();
			this.groupBox1.Controls.Add(this.ForceLoops);
			this.groupBox1.Controls.Add(this.Standoff);
			this.groupBox1.Controls.Add(this.Apply);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.TiltedPiercing);
			this.groupBox1.Controls.Add(this.Accuracy);
			this.groupBox1.Controls.Add(this.piercingCombo1);
			this.groupBox1.Controls.Add(this.SpeedByThickness);
			this.groupBox1.Controls.Add(this.Leadin);
			this.groupBox1.Controls.Add(this.SpeedByEdgeLength);
			this.groupBox1.Controls.Add(this.Leadout);
			this.groupBox1.Controls.Add(this.UseQuality);
			this.groupBox1.Controls.Add(this.UseOvercut);
			this.groupBox1.Controls.Add(this.qualityCombo1);
			this.groupBox1.Controls.Add(this.Overcut);
			resources.ApplyResources(this.groupBox1, ad.ajm.dte());
			this.groupBox1.Name = ad.ajm.dte();
			this.groupBox1.TabStop = false;
			resources.ApplyResources(this.ForceLoops, ad.ajm.grg());
			this.ForceLoops.Name = ad.ajm.grg();
			this.ForceLoops.UseVisualStyleBackColor = true;
			this.Standoff.DefaultColor = System.Drawing.Color.Blue;
			this.Standoff.EditUnit = UnitType.DefaultLinearUnits;
			this.Standoff.EditValue = 0.0;
			this.Standoff.FixedDecimals = true;
			resources.ApplyResources(this.Standoff, ad.ajm.grf());
			this.Standoff.MinValue = 0.0;
			this.Standoff.MinValueEnabled = true;
			this.Standoff.Name = ad.ajm.grf();
			this.Standoff.TextBackColor = System.Drawing.SystemColors.Window;
			this.Standoff.USEditUnit = UnitType.DefaultLinearUnits;
			this.Standoff.ValueUnit = UnitType.Millimeter;
			resources.ApplyResources(this.Apply, ad.ajm.fie());
			this.Apply.Name = ad.ajm.fie();
			this.Apply.UseVisualStyleBackColor = true;
			this.Apply.Click += new System.EventHandler(this.Apply_Click);
			resources.ApplyResources(this.piercingCombo1, ad.ajm.fty());
			this.piercingCombo1.Name = ad.ajm.fty();
			this.piercingCombo1.SelectedPiercingType = Cam2d2.PiercingType.Direct;
			this.piercingCombo1.SelectedIndexChanged += new System.EventHandler<System.EventArgs>(this.piercingCombo1_SelectedIndexChanged);
			this.Leadin.DefaultColor = System.Drawing.Color.Blue;
			this.Leadin.EditUnit = UnitType.DefaultLinearUnits;
			this.Leadin.EditValue = 0.0;
			this.Leadin.FixedDecimals = true;
			resources.ApplyResources(this.Leadin, ad.ajm.gbp());
			this.Leadin.MinValue = 0.0;
			this.Leadin.MinValueEnabled = true;
			this.Leadin.Name = ad.ajm.gbp();
			this.Leadin.TextBackColor = System.Drawing.SystemColors.Window;
			this.Leadin.USEditUnit = UnitType.DefaultLinearUnits;
			this.Leadin.ValueUnit = UnitType.Millimeter;
			this.Leadout.DefaultColor = System.Drawing.Color.Blue;
			this.Leadout.EditUnit = UnitType.DefaultLinearUnits;
			this.Leadout.EditValue = 0.0;
			this.Leadout.FixedDecimals = true;
			resources.ApplyResources(this.Leadout, ad.ajm.gbo());
			this.Leadout.MinValue = 0.0;
			this.Leadout.MinValueEnabled = true;
			this.Leadout.Name = ad.ajm.gbo();
			this.Leadout.TextBackColor = System.Drawing.SystemColors.Window;
			this.Leadout.USEditUnit = UnitType.DefaultLinearUnits;
			this.Leadout.ValueUnit = UnitType.Millimeter;
			resources.ApplyResources(this.qualityCombo1, ad.ajm.ftz());
			this.qualityCombo1.Name = ad.ajm.ftz();
			this.qualityCombo1.SelectedQuality = Cam2d2.Quality.Medium;
			this.Overcut.DefaultColor = System.Drawing.Color.Blue;
			this.Overcut.EditUnit = UnitType.DefaultLinearUnits;
			this.Overcut.EditValue = 0.0;
			this.Overcut.FixedDecimals = true;
			resources.ApplyResources(this.Overcut, ad.ajm.hzt());
			this.Overcut.MinValue = 0.0;
			this.Overcut.Name = ad.ajm.hzt();
			this.Overcut.TextBackColor = System.Drawing.SystemColors.Window;
			this.Overcut.USEditUnit = UnitType.DefaultLinearUnits;
			this.Overcut.ValueUnit = UnitType.Millimeter;
			this.uniEdit2.DecimalPlaces = 2;
			this.uniEdit2.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit2.EditUnit = UnitType.Millimeter;
			this.uniEdit2.EditValue = 0.0;
			this.uniEdit2.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit2, ad.ajm.edu());
			this.uniEdit2.Name = ad.ajm.edu();
			this.uniEdit2.ReadOnly = true;
			this.uniEdit2.SuffixMode = true;
			this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Control;
			this.uniEdit2.USDecimalPlaces = 3;
			this.uniEdit2.USEditUnit = UnitType.Inch;
			this.uniEdit1.DecimalPlaces = 2;
			this.uniEdit1.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit1.EditUnit = UnitType.DegreesCCW;
			this.uniEdit1.EditValue = 0.0;
			this.uniEdit1.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit1, ad.ajm.edt());
			this.uniEdit1.Name = ad.ajm.edt();
			this.uniEdit1.ReadOnly = true;
			this.uniEdit1.SuffixMode = true;
			this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Control;
			this.uniEdit1.ValueUnit = UnitType.RadiansCCW;
			resources.ApplyResources(this, ad.ajm.dlf());
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.uniEdit2);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.uniEdit1);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.listBox1);
			base.Controls.Add(this.pictureBox1);
			base.Controls.Add(this.panel1);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = ad.ajm.kni();
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.Load += new System.EventHandler(this.PlayPrepCut_Load);
			base.Shown += new System.EventHandler(this.PlayPrepCut_Shown);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
