/*
 * Shows a drop-down of lead names next to a small preview panel and an edit button. Populate loads
 * the leads for a machine type and the control's lead type, refills the list with their names and
 * keeps the previous choice where it can. Changing the selection repaints the panel, whose paint
 * handler builds preview geometry for the chosen lead and hands drawing to LeadForm.DrawLead.
 * Clicking the button or the panel opens a LeadForm dialog seeded with the current lead; on OK the
 * list is reloaded, the dialog's lead is reselected and OnLeadClick is raised.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    /// <summary>
    /// Signature of OnLeadClick; carries no arguments.
    /// </summary>
    public delegate void OnClickHandler();

	public class LeadCombo : System.Windows.Forms.UserControl
	{
		
		/// <summary>
		/// Replaced on every Populate; comboBox1 holds these names in the same order, and leads are
		/// looked up by name.
		/// </summary>
		List<Lead> Leads = new List<Lead>();

		/// <summary>
		/// Passed to DrawLeads on each paint of the preview panel.
		/// </summary>
		public DALVEREX.Genamo.Direction Direction = DALVEREX.Genamo.Direction.Ccw;

        /// <summary>
        /// These two values go unchanged into the LeadForm constructor from both click handlers.
        /// </summary>
        public bool ccw;
        public int ltype;

		/// <summary>
		/// Read by Populate to choose which leads to load.
		/// </summary>
		private LeadType type = LeadType.External;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button button1;


		public LeadCombo()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		#region Properties

		/// <summary>
		/// Raised only after the dialog closes with OK, once the list has been reloaded and
		/// reselected.
		/// </summary>
		[Category("Action")]
		[Description("Fires when lead dialog has been opened.")]
		public event OnClickHandler OnLeadClick;

		/// <summary>
		/// Returns the index left selected, which is -1 only when the list is empty.
		/// </summary>
		public int SetLead(string lead)
		{
			// FindStringExact matches the whole name and ignores case, and returns -1 when nothing
			// matches, which leaves the combo with no selection.
			comboBox1.SelectedIndex = comboBox1.FindStringExact(lead);

			// Fallback to the first item: with items "A" and "B", SetLead("c") finds -1 and ends
			// on index 0.
			if( comboBox1.SelectedIndex < 0 && comboBox1.Items.Count > 0)
			{
				comboBox1.SelectedIndex = 0;
			}

			return comboBox1.SelectedIndex;
		}

		/// <summary>
		/// With an empty list this returns a fixed circular default lead instead of looking
		/// anything up.
		/// </summary>
		public Lead SelectedLead
		{
			get
			{
				if(comboBox1.Items.Count > 0)
				{
					return GetLead(comboBox1.Text);
				}
				else
				{
					return new Lead( String_Enum.File_Circle, 5, 5, Math.PI * 0.25, 5, 5, Math.PI * 0.5, 0, PiercingType.Circular );
				}
			}
		}

		/// <summary>
		/// Linear search by exact, case-sensitive string equality; the first match wins, and a new
		/// Lead built from it is returned, or the same circular default as SelectedLead when no
		/// name matches.
		/// </summary>
		Lead GetLead(string name)
		{
			foreach( Lead lead in Leads )
			{
				if( lead.Name == name )
				{
					return new Lead(lead);
				}
			}
			
			return new Lead( String_Enum.File_Circle, 5, 5, Math.PI * 0.25, 5, 5, Math.PI * 0.5, 0, PiercingType.Circular );
		}

		#endregion

		/// <summary>
		/// Setting this does not reload the list; it takes effect at the next Populate.
		/// </summary>
		[DefaultValue(LeadType.External), 
		Bindable(true), Category("Formatting and units"), 
		Description("The type of lead")]
		public LeadType Type
		{
			get
			{
				return this.type;
			}		
			set
			{
				this.type = value;
			}
		}

		#region Methods

		public void Populate(int mactype)
		{
			Leads = LeadForm.LoadLeads( (MachineType)mactype, this.Type );

			// Read before Items.Clear, which drops the current selection.
			string previousItem = comboBox1.Text;
            comboBox1.Items.Clear();

			foreach( Lead lead in Leads )
			{
				comboBox1.Items.Add( lead.Name );
			}

			// If the earlier name is gone from the new list, SetLead falls back to the first
			// entry.
			SetLead( previousItem );
		}

        /// <summary>
        /// Skipped in the designer because building the preview calls CamAPI for material and
        /// machine data.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            if (!DesignMode)
            {
                DrawLeads(e, Direction);
            }
        }
        /// <summary>
        /// Returns its argument so a poly can be created and recorded in one expression.
        /// </summary>
        static Poly2d RegisterPoly(Poly2d poly, Set<Poly2d> polys)
        {
            polys.Add(poly);
            return poly;
        }
        /// <summary>
        /// The drawing onto panel1 is done by LeadForm.DrawLead, which gets the lead fetched again
        /// by the combo text.
        /// </summary>
        private void DrawLeads(PaintEventArgs e, Direction direction)
        {
            Set<Poly2d> polys;
            Poly2d contour, leadIn, leadOut;
            ComputePolys(direction, out polys, out contour, out leadIn, out leadOut);
            Extents2d extents = new Extents2d();
            extents.Append(leadIn.Extents);
            extents.Append(leadOut.Extents);

            LeadForm.DrawLead(this.GetLead(comboBox1.Text), panel1, 2, 1);
        }
        /// <summary>
        /// Order matters: the background clear comes first, or it would wipe the yellow lead-in and
        /// red lead-out.
        /// </summary>
        private void PaintAll(Poly2d leadIn, Poly2d leadOut, int x, int y, Graphics g)
        {
            PaintBackground(x, y, g);

            PaintPoly(g, leadIn, Color.Yellow);
            PaintPoly(g, leadOut, Color.Red);

        }
        /// <summary>
        /// Builds a 1000 by 1000 square contour, the lead-in and lead-out placed 0.625 from its
        /// corner, an optional pierce circle and the lead's collision geometry, all collected in
        /// polys.
        /// </summary>
        private void ComputePolys(Direction direction, out Set<Poly2d> polys, out Poly2d contour, out Poly2d leadIn, out Poly2d leadOut)
        {
            polys = new Set<Poly2d>();

            Lead lad = this.GetLead(comboBox1.Text);

            double distToCorner = 0.625;

            contour = RegisterPoly(ContourPoly(), polys);

            Material2 mat; Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            leadIn = RegisterPoly(lad.GetLeadin(contour, distToCorner, false), polys);
            leadOut = RegisterPoly(lad.GetLeadout(contour, distToCorner, false), polys);

            var piercediameter = CamAPI.DeterminePierceDiameter(mac, mat, lad.Piercing);
            if (piercediameter > 0)
            {
                // The circle is centred on where the lead-in starts; a pierce diameter of 2 gives
                // radius 1.
                var p = new Circle2d(leadIn.Start, piercediameter * 0.5);
                RegisterPoly(p.ToPoly(), polys);
            }

            // Both are passed by reference to GetCollisionGeometry; their results are not read
            // afterwards.
            LeadResult reason = LeadResult.LeadOk;
            Point2d ptr = null;

            var leadExtraParts = lad.GetCollisionGeometry(contour, distToCorner, distToCorner, true, 1.0, 1.0, ref reason, ref ptr);

            polys.AddRange(leadExtraParts);
        }
        /// <summary>
        /// Draws the label twice in the darker colour, offset one pixel down and one right, then
        /// once in the light colour on top, giving a shadow.
        /// </summary>
        private static void PaintText(Poly2d leadIn, Graphics g)
        {
            Color lightColor = ContourColor;
            Brush darkBrush = new SolidBrush(DarkerColor(lightColor));
            Brush lightBrush = new SolidBrush(lightColor);

            g.DrawString(Cam2d2Utilz.Loc_Resources.LEAD, SystemFonts.SmallCaptionFont, darkBrush, (float)leadIn[0].x, (float)leadIn[0].y + 1);
            g.DrawString(Cam2d2Utilz.Loc_Resources.LEAD, SystemFonts.SmallCaptionFont, darkBrush, (float)leadIn[0].x + 1, (float)leadIn[0].y);
            g.DrawString(Cam2d2Utilz.Loc_Resources.LEAD, SystemFonts.SmallCaptionFont, lightBrush, (float)leadIn[0].x, (float)leadIn[0].y);
        }
        /// <summary>
        /// Antialiasing is set here so that paths drawn afterwards on the same Graphics are
        /// smoothed.
        /// </summary>
        private void PaintBackground(int x, int y, Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            g.Clear(Color.DarkGray);
        }

        #region Static Methods
        private static Poly2d ContourPoly()
        {
            return new Extents2d(0, 0, 1000, 1000).ToPoly();
        }
        /// <summary>
        /// Fits the source extents into the panel rectangle aligned left-bottom, then flips Y and
        /// shifts by the panel height so model Y grows upward on screen.
        /// </summary>
        private Matrix2d ComputeTransform(Extents2d source)
        {
            Extents2d target = new Extents2d();
            target.Append(new Extents2d(0, 0, panel1.Width, panel1.Height));
            return Calc.CalcFit(target, Alignment2d.LeftBottom, source) * Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, panel1.Height);
        }

        #endregion Methods

        #region Calc settings

        /// <summary>
        /// Each of these colour properties is computed again on every access.
        /// </summary>
        private static Color BackgroundColor
        {
            get
            {
                return ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop);
            }
        }

        private static Color ContourColor
        {
            get
            {
                return ColorUtil.DORROTRAIntToColor(CadColor.Red);
            }
        }


        private static Color LeadColor
        {
            get
            {
                return ColorUtil.DORROTRAIntToColor(104);
            }
        }

        /// <summary>
        /// Halves each channel with integer division, so (200, 100, 51) becomes (100, 50, 25);
        /// alpha is fully opaque.
        /// </summary>
        private static Color DarkerColor(Color lightColor)
        {
            // Make the inside color a bit darker
            return Color.FromArgb(lightColor.R / 2, lightColor.G / 2, lightColor.B / 2);
        }

        #endregion Calc settings

        #region Painting

        /// <summary>
        /// Collects every segment into one path and strokes it once with a 2-pixel pen: linear
        /// segments as lines, curved ones by subdivision in DrawArc.
        /// </summary>
        private static void PaintPoly(Graphics g, Poly2d poly, Color color)
        {
            // Draw contour
            using (Pen pen = new Pen(color, 2))
            {
                GraphicsPath curveArgumentList = new GraphicsPath();
                foreach(var arc in poly)
                {
                    if (arc.Linear)
                    {
                        curveArgumentList.AddLine((float)arc.Start.x, (float)arc.Start.y, (float)arc.End.x, (float)arc.End.y);
                    }
                    else
                    {
                        DrawArc(curveArgumentList, arc);
                    }
                }
                
                g.DrawPath(pen, curveArgumentList);
            }
        }

        /// <summary>
        /// Recursive flattening: the gap between the arc midpoint and the chord midpoint is the
        /// arc's height; under 0.25 the arc is drawn as its chord, otherwise it is split at its
        /// midpoint into two halves.
        /// </summary>
        private static void DrawArc(GraphicsPath path, Arc2d arc)
        {
            Point2d mid = arc.MidPoint;
            Point2d anotherPoint = (arc.Start + arc.End) * 0.5;
            var diff = mid.Distance(anotherPoint);
            if (diff < 0.25)
            {
                path.AddLine((float)arc.Start.x, (float)arc.Start.y, (float)arc.End.x, (float)arc.End.y);
            }
            else
            {
                // If Bulge is the tangent of a quarter of the included angle, this yields it for
                // each half; a semicircle's bulge 1 gives about 0.414.
                var curveFactor = Math.Tan(0.5 * Math.Atan(arc.Bulge));
                DrawArc(path, new Arc2d(arc.Start, mid, curveFactor));
                DrawArc(path, new Arc2d(mid, arc.End, curveFactor));
            }
        }

        #endregion Static Methods

        private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            RefreshPreview();
        }

        /// <summary>
        /// Refresh invalidates the panel and repaints it at once, rerunning panel1_Paint.
        /// </summary>
        private void RefreshPreview()
        {
            panel1.Refresh();
        }

        /// <summary>
        /// Fills the list for the current or default machine; skipped in the designer.
        /// </summary>
        private void LeadCombo_Load(object sender, EventArgs e)
		{
			if( !DesignMode )
			{
                Material2 mat; Machine2 mac;
                CamAPI.GetMatMacOrDefault(out mat, out mac);
                Populate((int)mac.Type);
			}
		}

		/// <summary>
		/// Right-aligns the panel 2 pixels from the edge, puts the button 2 pixels left of it and
		/// lets the combo fill the rest: at width 279 the panel sits at 240, the button at 201 and
		/// the combo is 199 wide.
		/// </summary>
		private void LeadCombo_Resize(object sender, System.EventArgs e)
		{
			panel1.Left = Width - panel1.Width - 2;
			button1.Left = panel1.Left - button1.Width - 2;
			comboBox1.Width = button1.Left - 2;
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // comboBox1
            //
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(1,5);
            this.comboBox1.Margin = new System.Windows.Forms.Padding(4);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(184, 24);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            //
            // panel1
            //
            this.panel1.Location = new System.Drawing.Point(230, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = Cam2d2Utilz.Loc_Resources.PANEL1;
            this.panel1.Size = new System.Drawing.Size(37, 34);
            this.panel1.TabIndex = 3;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            this.panel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseClick);
            //
            // button1
            //
            this.button1.Image = new System.Drawing.Bitmap(24, 24);
            this.button1.Location = new System.Drawing.Point(189, -1);
            this.button1.Margin = new System.Windows.Forms.Padding(4);
            this.button1.Name = Cam2d2Utilz.Loc_Resources.BUTTON1;
            this.button1.Size = new System.Drawing.Size(37, 34);
            this.button1.TabIndex = 4;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            //
            // LeadCombo
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.comboBox1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = Cam2d2Utilz.Loc_Resources.LEADCOMBO;
            this.Size = new System.Drawing.Size(279, 37);
            this.Load += new System.EventHandler(this.LeadCombo_Load);
            this.Resize += new System.EventHandler(this.LeadCombo_Resize);
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The container is disposed only on an explicit Dispose, not from a finalizer.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		private void button1_Click(object sender, EventArgs e)
		{
            Material2 mat; Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            LeadForm form = new LeadForm(this.Type, mac.Type, this.ccw, this.ltype);
            // The dialog starts from the lead now selected here.
            form.selectedlead = this.SelectedLead;

            if (form.ShowDialog() == DialogResult.OK)
            {
                // The list is reloaded before reselecting so that a lead chosen or created in the
                // dialog can be found by name.
                Populate((int)mac.Type);
                if (form.selectedlead != null)
                {
                    this.SetLead(form.selectedlead.Name);
                }
                if (OnLeadClick != null)
                {
                    OnLeadClick.Invoke();
                }
            }
        }

        /// <summary>
        /// Same flow as button1_Click, so clicking the preview also opens the lead dialog.
        /// </summary>
        private void panel1_MouseClick(object sender, MouseEventArgs e)
        {
            Material2 mat; Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            LeadForm form = new LeadForm(this.Type, mac.Type, this.ccw, this.ltype);
            form.selectedlead = this.SelectedLead;

            if (form.ShowDialog() == DialogResult.OK)
            {
                Populate((int)mac.Type);
                if (form.selectedlead != null)
                {
                    this.SetLead(form.selectedlead.Name);
                }
                if (OnLeadClick != null)
                {
                    OnLeadClick.Invoke();
                }
            }
        }
    }
}
