/*
 * Asks for three points that define a circle, previewing the circle in red while the third point
 * is picked, then starts an EventSpiral interaction that opens this non-modal form. The form reads
 * start offset, end offset and pitch from user config. It rebuilds a spiral in the circle's plane
 * into plc when it is shown and whenever a field is validated, and EventSpiral draws plc in
 * yellow. OK turns plc into a marking toolpath and saves the three values back to config, and
 * closing the form ends the event.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DrawSceneParams = devDept.Eyeshot.DrawSceneParams;
using Entity = devDept.Eyeshot.Entities.Entity;

#pragma warning disable CS8625
#pragma warning disable CS8600
#pragma warning disable CS8602
#pragma warning disable CS8604
#pragma warning disable CS8603
#pragma warning disable CS8618

namespace Cam2d2.Bev5xV2
{


	public class SpiralMarkingForm : NonModalForm
	{
		private System.ComponentModel.IContainer components = null;

		private Button button1;
		private UniEdit StartRadius;
		private UniEdit EndRadius;
		private UniEdit Pitch;

		/// <summary>
		/// The picked circle; the move-origin button translates it in place, so the EventSpiral
		/// overlay sees the same moved circle.
		/// </summary>
		Circle c;
		public devDept.Eyeshot.Entities.ICurve plc;
		private Button button2;
		private Button button3;

		public SpiralMarkingForm(Circle c)
		{
			InitializeComponent();
			this.c = c;

			using (var cfg = new UserConfig(LocText.SetGeneral, false, false))
			{
				this.StartRadius.Value = cfg.Real(LocText.SetGeneral2, 2);
				this.EndRadius.Value = cfg.Real(LocText.SetGeneral3, 4);
				this.Pitch.Value = cfg.Real(LocText.SetGeneral4, 1);
			}
		}

		[Command("SpiralMarking")]
		public static void CommandSpiralMarking()
		{

			BevAPI.SetCommand(LTF.Spiral);

			Point3D p1, p2, p3;

			p1 = BevAPI.GetPoint(LTF.SpecifyFirstPoint, null, null, GetPointAccept.Lastpoint);
			p2 = BevAPI.GetPoint(LTF.SpecifySecondPoint);
			// The preview builds a circle through the cursor position on each call, and a failed
			// construction is ignored so that position just draws nothing.
			p3 = BevAPI.GetPoint(LTF.SpecifyThirdPoint, null, (a, b) =>
			{
				try
				{
					var c = new Circle(p1, p2, b);
					BevAPI.Viewport.Draw(c, 1, Color.Red, false);
				}
				catch { }
			}
			);

			try
			{

				// If the three points give no circle, the exception is swallowed and no event or
				// form is started.
				var c = new Circle(p1, p2, p3);
                var e = new EventSpiral(LTF.Spiral, c);
				e.Run();
            }
			catch { }
		}

		private void button1_Click(object sender, EventArgs e)
		{
			var cc = new EntityContour(BevAPI.CreateCompositeCurve(plc));
			ToolPathSettings tps = new ToolPathSettings();
			tps.CutType = CuttingType.Fixed;
			tps.Engagement.Mode = EngagementType.Constant;
			tps.Leads.Leadin = 0;
			tps.Leads.Leadout = 0;
			tps.Marking = true;
			tps.AccuracyByMachine = false;
			tps.Accuracy = 0.01;

			// The tool vector is the plane normal, flipped when it points up so Z is never
			// positive: (0,0,1) becomes (0,0,-1), while a normal with Z exactly 0 is kept.
			var z = (Vector3D)c.Plane.AxisZ.Clone();

			if (z.Z > 0)
				z.Negate();

			tps.FixedVector = z;

			var con = new EntityContour(cc);
			EntityToolPath et = EntityToolPath.Create(LocText.SpiralMarking, con, cc, null, tps);
			BevAPI.Viewport.Add(et, false);

			// The first existing rapid entity is refreshed; one is created only if none exists.
			bool hasRapid = false;
			foreach (Entity item in BevAPI.Viewport.Entities)
			{
				if (item is EntityRapid)
				{
					((EntityRapid)item).Update(-1);
					hasRapid = true;
					break;
				}
			}
			if (!hasRapid)
			{
				var er = EntityRapid.Create();
				BevAPI.Viewport.Add(er, false);
				er.Update(-1);
			}

			using (var cfg = new UserConfig(LocText.SetGeneral, false, false))
			{
				cfg[LocText.SetGeneral2] = this.StartRadius.Value;
				cfg[LocText.SetGeneral3] = this.EndRadius.Value;
				cfg[LocText.SetGeneral4] = this.Pitch.Value;
			}


			Close();
		}

		private Poly2d CreateSpiral(double xc, double yc, double sr, double er, int turns)
		{
			// The points alternate between the +X and -X sides, with each half step growing the
			// radius by da/2. For sr=1, er=3 and turns=2 (da=1), the points are 1, -1.5, 2, -2.5
			// and finally 3 on the X axis.
			double da = (er - sr) / turns;
			var p = new Poly2d();
			for (int i = 0; i < turns; i++)
			{

				p.Add(xc + sr + da*i, yc, 1);
				p.Add(xc - sr - da*i - da * 0.5, yc, 1);
			}
			p.Add(xc + er, yc);
			return p;
		}

		private void uniEdit1_Validated(object sender, EventArgs e)
		{
			this.plc = this.CalcSpiral();
			BevAPI.Viewport.Invalidate();
		}

		private devDept.Eyeshot.Entities.ICurve CalcSpiral()
		{
			// The inner radius is the circle radius minus StartRadius, clamped at 0, and the outer
			// radius is the circle radius plus EndRadius. For radius 10, start 2, end 4 and pitch
			// 4, this gives 8 and 14, a=6 and turns=ceil(1.5)=2, so the real spacing is 3 and
			// never exceeds the pitch.
			var stadius = c.Radius - StartRadius.Value;
			if (stadius < 0) stadius = 0;

			var eradius = c.Radius + EndRadius.Value;

			var height = this.Pitch.Value;
			var a = eradius - stadius;
			var turns = (int)Math.Ceiling(a / height);
			height = a / turns;
#pragma warning disable CS8602
			// The spiral is built around the 2D origin and then placed in the circle's plane,
			// which puts it on the circle's centre.
			var plc = BevAPI.Poly2dToICurve(CreateSpiral(0, 0, stadius, eradius, turns), c.Plane);
#pragma warning disable CS8602
			(plc as Entity).Regen(0.01);
#pragma warning restore CS8602
			return plc;
		}

		private void SpiralMarkingForm_Shown(object sender, EventArgs e)
		{
			this.plc = this.CalcSpiral();
			BevAPI.Viewport.Invalidate();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void EndRadius_Load(object sender, EventArgs e)
		{

		}

		private void button3_Click(object sender, EventArgs e)
		{
			// The form is hidden while a point is picked and shown again in finally, even if
			// picking fails.
			this.Hide();
			try
			{
				var p = BevAPI.GetPoint(LTF.SpecifyPoint);
				var s = new Segment3D(c.Center, c.Center + c.Plane.AxisZ);
				// The picked point is projected onto the circle's axis, so the circle only slides
				// along its normal to the picked point's level.
				var pp = s.PointAt(s.Project(p));
				var v = new Vector3D(c.Center, pp);
				c.Translate(v);
                this.plc = this.CalcSpiral();
                BevAPI.Viewport.Invalidate();
			}
			catch { }
			finally
			{
                this.Show();
			}
		}

        #region Visual component designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Oddelanie boli pouzit zdroje.</param>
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
			this.button1 = new System.Windows.Forms.Button();
			this.StartRadius = new DALVEREX.DORROTRA.UniEdit();
			this.EndRadius = new DALVEREX.DORROTRA.UniEdit();
			this.Pitch = new DALVEREX.DORROTRA.UniEdit();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(12, 171);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// StartRadius
			// 
			this.StartRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.StartRadius.EditValue = 1D;
			this.StartRadius.Location = new System.Drawing.Point(12, 12);
			this.StartRadius.MinValue = 0D;
			this.StartRadius.MinValueEnabled = true;
			this.StartRadius.Name = "StartRadius";
			this.StartRadius.Size = new System.Drawing.Size(75, 36);
			this.StartRadius.SymbolText = "mm";
			this.StartRadius.TabIndex = 1;
			this.StartRadius.TextBackColor = System.Drawing.SystemColors.Window;
			this.StartRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.StartRadius.Value = 1D;
			this.StartRadius.Validated += new System.EventHandler(this.uniEdit1_Validated);
			// 
			// EndRadius
			// 
			this.EndRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.EndRadius.EditValue = 4D;
			this.EndRadius.Location = new System.Drawing.Point(12, 54);
			this.EndRadius.MinValue = 0D;
			this.EndRadius.MinValueEnabled = true;
			this.EndRadius.Name = "EndRadius";
			this.EndRadius.Size = new System.Drawing.Size(75, 36);
			this.EndRadius.SymbolText = "mm";
			this.EndRadius.TabIndex = 2;
			this.EndRadius.TextBackColor = System.Drawing.SystemColors.Window;
			this.EndRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.EndRadius.Value = 4D;
			this.EndRadius.Load += new System.EventHandler(this.EndRadius_Load);
			this.EndRadius.Validated += new System.EventHandler(this.uniEdit1_Validated);
			// 
			// Pitch
			// 
			this.Pitch.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Pitch.EditValue = 1D;
			this.Pitch.Location = new System.Drawing.Point(12, 96);
			this.Pitch.MinValue = 0.01D;
			this.Pitch.MinValueEnabled = true;
			this.Pitch.Name = "Pitch";
			this.Pitch.Size = new System.Drawing.Size(75, 36);
			this.Pitch.SymbolText = "pitch";
			this.Pitch.TabIndex = 3;
			this.Pitch.TextBackColor = System.Drawing.SystemColors.Window;
			this.Pitch.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Pitch.Value = 1D;
			this.Pitch.Validated += new System.EventHandler(this.uniEdit1_Validated);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(93, 171);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 4;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(13, 139);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(74, 23);
			this.button3.TabIndex = 5;
			this.button3.Text = "move origion";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// SpiralMarkingForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(176, 206);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.Pitch);
			this.Controls.Add(this.EndRadius);
			this.Controls.Add(this.StartRadius);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpiralMarkingForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SpiralMarking";
			this.Shown += new System.EventHandler(this.SpiralMarkingForm_Shown);
			this.ResumeLayout(false);

		}

        #endregion
    }


    internal class EventSpiral : Event3d5x
    {
        Circle c;
        SpiralMarkingForm frm;

        public EventSpiral(string Caption, Circle c) : base(Caption)
        {
            this.c = c;
        }

        public override void DrawOverlayFull(DrawSceneParams myParams)
        {

            // plc is drawn only once the form exists and has computed a spiral, while the circle
            // is drawn on every pass.
            if ((frm != null) && (frm.plc != null))
            {
                vp.Draw(frm.plc, 2, Color.Yellow, false);
            }
            vp.Draw(c, 2, Color.Red, true);
            base.DrawOverlayFull(myParams);
        }

        protected override void Startup()
        {
            // Closing the form ends this event, so the form's lifetime bounds the interaction.
            frm = new SpiralMarkingForm(c);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += frm_FormClosed;
            frm.Show();
        }

        private void frm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            this.End();
        }
    }
}
