/*
 * Provides two modeless modelling commands. Rectangular array selects entities and runs
 * EventRectArray, which shows RectangularArrayForm. On OK the form saves its grid to user
 * settings, adds translated copies of the selection on a grid in the sketch plane, refreshes
 * rapids and closes, and any closing of the form ends the event. RevolveForm revolves a Region,
 * built by GetRegion from picked curves, about an Axis from GetAxis. It keeps a coloured preview
 * solid in the viewport, rebuilt on each change, and on OK keeps the preview as a new solid or
 * applies the revolve to existing solids.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.ComponentModel;
using System.Drawing;
using Ionic.Zip;
using System.Runtime.Serialization.Json;
using Region = devDept.Eyeshot.Entities.Region;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    /////////////////////////// Rectangular array
    public class RectangularArrayForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// The entities to copy, taken as given from the caller; the form reads the list but never
        /// changes it.
        /// </summary>
        List<Entity> ents;
        private IContainer components = null;
        public UniEdit DeltaY;
        public UniEdit DeltaX;
        public UniEdit Columns;
        public UniEdit Rows;
        private Button CancelBtn;
        private Button OkBtn;
        private PictureBox pictureBox3;
        private PictureBox pictureBox2;
        public Button DeltaButton;
        public Button DeltaYButton;
        public Button DeltaXButton;
        /// <summary>
        /// These four mirror the edits only after OK; while the dialog is open, the edits may
        /// differ from them.
        /// </summary>
        public int rows = 10;
        public int cols = 10;
        public double dx = 100.0;
        public double dy = 100.0;

        public RectangularArrayForm(List<Entity> ents)
        {
            InitializeComponent();
            this.ents = ents;
            using (UserConfig Config = new UserConfig(ad.ajm.vzr(), false, false))
            {
                // The fallback of 1 applies only when nothing is saved yet. The field initialisers
                // of 10 and 100 are always overwritten here.
                rows = Config.Int(ad.ajm.vzs(), 1);
                cols = Config.Int(ad.ajm.vzt(), 1);
                dx = Config.Real(ad.ajm.kze(), 1.0);
                dy = Config.Real(ad.ajm.kzd(), 1.0);
            }
            Rows.Value = rows;
            Columns.Value = cols;
            DeltaX.Value = dx;
            DeltaY.Value = dy;
        }

        public string HelpID { get { return ad.ajm.vzu(); } }

        [Command("RectangularArray")]
        public static void RectangularArray()
        {
            BevAPI.SetCommand(LTF.RectangularArray);
            var ents = BevAPI.SelectEntitites(LTF.SelectObjects);
            // With an empty selection no dialog is opened.
            if (ents.Count <= 0) return;
            // The selection is cleared only after ents has been captured, so the list still holds
            // what was chosen.
            BevAPI.Viewport.Entities.ClearSelection();
            EventRectArray ev = new EventRectArray(ad.ajm.dkb(), ents);
            ev.Run();
        }

        /// <summary>
        /// Runs on the OK button and on Enter, because OkBtn is the form's AcceptButton. The form
        /// is opened with Show, so the handler ends by calling Close itself.
        /// </summary>
        private void OkBtn_Click(object sender, EventArgs e)
        {
            // Settings are saved before the copies are built, so the next dialog opens with these
            // values.
            using (UserConfig Config = new UserConfig(ad.ajm.vzr(), false, false))
            {
                Config[ad.ajm.vzs()] = Rows.IntValue;
                Config[ad.ajm.vzt()] = Columns.IntValue;
                Config[ad.ajm.kze()] = DeltaX.Value;
                Config[ad.ajm.kzd()] = DeltaY.Value;
            }
            // IntValue is used for the counts, so they reach the loops as integers, while the
            // spacings stay reals.
            rows = Rows.IntValue;
            cols = Columns.IntValue;
            dx = DeltaX.Value;
            dy = DeltaY.Value;

            // World XY is used only when no sketch plane is set.
            Plane plane = Plane.XY;
            if (BevAPI.Viewport.SketchPlane != null)
                plane = BevAPI.Viewport.SketchPlane;
            // Mapping the plane origin to 2D and back gives the base point for each move vector,
            // so copies shift along the plane's own axes rather than world X and Y.
            Point2D origin2d = plane.Project(plane.Origin);
            Point3D origin3d = plane.PointAt(origin2d);

            // Columns form the outer loop, so copies appear column by column: for two columns and
            // two rows, the cells go (0,1), (1,0), (1,1), written as (col,row).
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    // Cell (0,0) is skipped because the originals already sit there, so each
                    // entity gets rows*cols-1 copies.
                    if (col == 0 && row == 0) continue;
                    // The offset is in sketch-plane coordinates. For example, dx=100, dy=50, col=2
                    // and row=1 give (origin.X+200, origin.Y+50).
                    Point2D p2d = new Point2D(origin2d.X + dx * col, origin2d.Y + dy * row);
                    Point3D p3d = plane.PointAt(p2d);
                    // Both ends lie on the plane, so the move lies in it: on world XY with dx=30
                    // and dy=20, the cell at col 1, row 3 moves by (30, 60, 0).
                    Vector3D move = new Vector3D(origin3d, p3d);
                    // One Transformation per cell is shared by every entity copied into that cell.
                    Transformation tr = new Transformation();
                    tr.Translation(move);
                    foreach (Entity ent in ents)
                    {
                        if (ent is EntityToolPath)
                        {
                            // A tool path is cloned as its BlockReference, wrapped in a new
                            // EntityToolPath, and marked Slave before it is moved.
                            EntityToolPath tp = new EntityToolPath((BlockReference)ent.Clone());
                            tp.Slave = true;
                            tp.TransformBy(tr);
                            _ = Tube5XForm.Axis;
                            BevAPI.Viewport.Add(tp, false);
                        }
                        else
                        {
                            // Only the clone is transformed; the original is left where it was.
                            Entity copy = (Entity)ent.Clone();
                            copy.TransformBy(tr);
                            BevAPI.Viewport.Add(copy, false);
                        }
                    }
                }
            }
            // This runs once, after every copy has been added.
            BevAPI.UpdateRapids();
            // Close raises FormClosed, which makes EventRectArray end the event.
            Close();
        }

        private void DeltaXButton_Click(object sender, EventArgs e)
        {
            // The dialog is hidden while the distance is picked in the viewport, then shown again.
            this.Visible = false;
            DeltaX.Value = BevAPI.GetDist(LTF.SpecifyDistance, null, null, null);
            this.Visible = true;
        }

        /// <summary>
        /// Same steps as DeltaXButton_Click, but the picked distance becomes the row spacing.
        /// </summary>
        private void DeltaYButton_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            DeltaY.Value = BevAPI.GetDist(LTF.SpecifyDistance, null, null, null);
            this.Visible = true;
        }

        private void DeltaButton_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            // The box's width sets the column spacing and its height the row spacing; a box 40
            // wide and 25 high gives dx=40 and dy=25.
            Extents2d box = BevAPI.GetBox(null);
            // A null box leaves both spacings unchanged.
            if (box != null)
            {
                DeltaX.Value = box.Width;
                DeltaY.Value = box.Height;
            }
            this.Visible = true;
        }

        /// <summary>
        /// Runs on Cancel and on Esc, since CancelBtn is the CancelButton; closing ends the event
        /// through FormClosed.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the four edits at x=12, 42 pixels apart, from Rows at y=12 to DeltaY at y=138,
        /// with the pick buttons to their right and OK and Cancel at y=190. The counts show no
        /// decimals and are set up with a minimum of 1; the spacings edit in millimetres, with
        /// USEditUnit set to inches.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RectangularArrayForm));
            this.DeltaY = new UniEdit();
            this.DeltaX = new UniEdit();
            this.Columns = new UniEdit();
            this.Rows = new UniEdit();
            this.CancelBtn = new Button();
            this.OkBtn = new Button();
            this.pictureBox3 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.DeltaButton = new Button();
            this.DeltaYButton = new Button();
            this.DeltaXButton = new Button();
            ((ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // DeltaY
            // 
            this.DeltaY.DefaultColor = Color.Blue;
            this.DeltaY.EditUnit = UnitType.Millimeter;
            this.DeltaY.EditValue = 0D;
            this.DeltaY.Location = new Point(12, 138);
            this.DeltaY.Name = ad.ajm.izp();
            this.DeltaY.Size = new Size(100, 36);
            this.DeltaY.SymbolText = ad.ajm.vzv();
            this.DeltaY.TabIndex = 7;
            this.DeltaY.TextBackColor = SystemColors.Window;
            this.DeltaY.USEditUnit = UnitType.Inch;
            this.DeltaY.ValueUnit = UnitType.Millimeter;
            // 
            // DeltaX
            // 
            this.DeltaX.DefaultColor = Color.Blue;
            this.DeltaX.EditUnit = UnitType.Millimeter;
            this.DeltaX.EditValue = 0D;
            this.DeltaX.Location = new Point(12, 96);
            this.DeltaX.Name = ad.ajm.izq();
            this.DeltaX.Size = new Size(100, 36);
            this.DeltaX.SymbolText = ad.ajm.ogi();
            this.DeltaX.TabIndex = 6;
            this.DeltaX.TextBackColor = SystemColors.Window;
            this.DeltaX.USEditUnit = UnitType.Inch;
            this.DeltaX.ValueUnit = UnitType.Millimeter;
            // 
            // Columns
            // 
            this.Columns.DecimalPlaces = 0;
            this.Columns.DefaultColor = Color.Blue;
            this.Columns.EditValue = 0D;
            this.Columns.Location = new Point(12, 54);
            this.Columns.MinValue = 1D;
            this.Columns.MinValueEnabled = true;
            this.Columns.Name = ad.ajm.exa();
            this.Columns.Size = new Size(100, 36);
            this.Columns.SymbolText = ad.ajm.exa();
            this.Columns.TabIndex = 5;
            this.Columns.TextBackColor = SystemColors.Window;
            // 
            // Rows
            // 
            this.Rows.DecimalPlaces = 0;
            this.Rows.DefaultColor = Color.Blue;
            this.Rows.EditValue = 0D;
            this.Rows.Location = new Point(12, 12);
            this.Rows.MinValue = 1D;
            this.Rows.MinValueEnabled = true;
            this.Rows.Name = ad.ajm.fdy();
            this.Rows.Size = new Size(100, 36);
            this.Rows.SymbolText = ad.ajm.fdy();
            this.Rows.TabIndex = 4;
            this.Rows.TextBackColor = SystemColors.Window;
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.ImeMode = ImeMode.NoControl;
            this.CancelBtn.Location = new Point(93, 190);
            this.CancelBtn.Name = ad.ajm.dkq();
            this.CancelBtn.Size = new Size(75, 23);
            this.CancelBtn.TabIndex = 14;
            this.CancelBtn.Text = ad.ajm.duv();
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
            // 
            // OkBtn
            // 
            this.OkBtn.DialogResult = DialogResult.OK;
            this.OkBtn.ImeMode = ImeMode.NoControl;
            this.OkBtn.Location = new Point(12, 190);
            this.OkBtn.Name = ad.ajm.dkp();
            this.OkBtn.Size = new Size(75, 23);
            this.OkBtn.TabIndex = 13;
            this.OkBtn.Text = ad.ajm.duw();
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new EventHandler(this.OkBtn_Click);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = GlyphsCAD.Columns;
            this.pictureBox3.ImeMode = ImeMode.NoControl;
            this.pictureBox3.Location = new Point(118, 72);
            this.pictureBox3.Name = ad.ajm.gma();
            this.pictureBox3.Size = new Size(16, 16);
            this.pictureBox3.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox3.TabIndex = 20;
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = GlyphsCAD.Rows;
            this.pictureBox2.ImeMode = ImeMode.NoControl;
            this.pictureBox2.Location = new Point(118, 31);
            this.pictureBox2.Name = ad.ajm.hfe();
            this.pictureBox2.Size = new Size(16, 16);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 19;
            this.pictureBox2.TabStop = false;
            // 
            // DeltaButton
            // 
            this.DeltaButton.Image = ((Image)(resources.GetObject(ad.ajm.vzw())));
            this.DeltaButton.ImeMode = ImeMode.NoControl;
            this.DeltaButton.Location = new Point(147, 109);
            this.DeltaButton.Name = ad.ajm.rfn();
            this.DeltaButton.Size = new Size(27, 69);
            this.DeltaButton.TabIndex = 18;
            this.DeltaButton.TabStop = false;
            this.DeltaButton.UseVisualStyleBackColor = true;
            this.DeltaButton.Click += new EventHandler(this.DeltaButton_Click);
            // 
            // DeltaYButton
            // 
            this.DeltaYButton.Image = ((Image)(resources.GetObject(ad.ajm.vzx())));
            this.DeltaYButton.ImeMode = ImeMode.NoControl;
            this.DeltaYButton.Location = new Point(114, 151);
            this.DeltaYButton.Name = ad.ajm.rfo();
            this.DeltaYButton.Size = new Size(27, 27);
            this.DeltaYButton.TabIndex = 16;
            this.DeltaYButton.TabStop = false;
            this.DeltaYButton.UseVisualStyleBackColor = true;
            this.DeltaYButton.Click += new EventHandler(this.DeltaYButton_Click);
            // 
            // DeltaXButton
            // 
            this.DeltaXButton.Image = ((Image)(resources.GetObject(ad.ajm.vzy())));
            this.DeltaXButton.ImeMode = ImeMode.NoControl;
            this.DeltaXButton.Location = new Point(114, 109);
            this.DeltaXButton.Name = ad.ajm.ffl();
            this.DeltaXButton.Size = new Size(27, 27);
            this.DeltaXButton.TabIndex = 15;
            this.DeltaXButton.TabStop = false;
            this.DeltaXButton.UseVisualStyleBackColor = true;
            this.DeltaXButton.Click += new EventHandler(this.DeltaXButton_Click);
            // 
            // RectangularArrayForm
            // 
            this.AcceptButton = this.OkBtn;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(184, 224);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.DeltaButton);
            this.Controls.Add(this.DeltaYButton);
            this.Controls.Add(this.DeltaXButton);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.DeltaY);
            this.Controls.Add(this.DeltaX);
            this.Controls.Add(this.Columns);
            this.Controls.Add(this.Rows);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ad.ajm.vzz();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = ad.ajm.mzp();
            ((ISupportInitialize)(this.pictureBox3)).EndInit();
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Wraps the array dialog in an editor event: Startup creates the form, owned by the main
    /// window, and shows it modeless. The event ends whenever the form closes, whether by OK,
    /// Cancel or OnCancel.
    /// </summary>
    public class EventRectArray : Event3d5x
    {
        private RectangularArrayForm frm;
        private List<Entity> ents;

        public EventRectArray(string Caption, List<Entity> ents) : base(Caption)
        {
            this.ents = ents;
        }

        protected override void Startup()
        {
            frm = new RectangularArrayForm(ents);
            // With an owner set, the form stays above the main window and is minimised with it.
            frm.Owner = BevAPI.MainForm;
            // Closing the form by any route ends the event.
            frm.FormClosed += frm_FormClosed;
            frm.Show();
        }

        public override void OnCancel()
        {
            // frm is null if Startup never ran.
            if (frm != null)
                frm.Close();
            // The form is closed first, so its FormClosed handler calls End before the base cancel
            // runs.
            base.OnCancel();
        }

        private void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }
    }

    /////////////////////////// Revolve
    public class RevolveForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// The outline to revolve, set by GetRegion. While it is null, CalcSolid returns at once,
        /// no preview exists and OK only closes the form.
        /// </summary>
        public Region Reg = null;
        /// <summary>
        /// Set by GetAxis. If it is still null when CalcSolid runs, the exception is caught there
        /// and no preview is made.
        /// </summary>
        public Line Axis;
        public bool FlippedDirection;
        /// <summary>
        /// The preview solid in the viewport, or null. CalcSolid replaces it, OK keeps or drops it,
        /// and FormClosed removes whatever is left.
        /// </summary>
        private Brep S = null;
        /// <summary>
        /// MainForm's transparency from before Shown, put back by FormClosed.
        /// </summary>
        private bool istransparent;
        private IContainer components = null;
        private GroupBox groupBox1;
        private RadioButton ANew;
        private RadioButton ARemove;
        private RadioButton AAdd;
        private Button button4;
        private Button button3;
        private Button SwitchDraft;
        private UniEdit Draft;
        private List<Entity> toremove = new List<Entity>();

        public RevolveForm()
        {
            InitializeComponent();
        }
        [Command("Revolve")]
        public static void CommandRevolve()
        {
            BevAPI.SetCommand(ad.ajm.waa());
            EventRevolve ev = new EventRevolve(ad.ajm.waa());
            ev.Run();
        }
        public string HelpID { get { return ad.ajm.wab(); } }


        /// <summary>
        /// Degrees are converted to radians and negated when flipped. For example, 90 gives about
        /// 1.5708, and flipped gives about -1.5708.
        /// </summary>
        double GetAngle { get => Math.PI / 180 * (this.FlippedDirection ? -Draft.Value : Draft.Value);}
        /// <summary>
        /// Builds Reg from picked curves and shows it. Any exception is swallowed, and assignments
        /// made before it stay, so a failed pick can leave the previous Reg in place.
        /// </summary>
        public void GetRegion()
        {
            try {
                var ents = BevAPI.SelectEntitites(LTF.SelectCurves, ent=>ent is ICurve);
                if (ents == null) return;
                if (ents.Count <= 0) return;

                var list = new List<ICurve>(); 
                foreach (var ent in ents)
                    list.Add(ent as ICurve);

                var reg = new Region(list);
                if (reg != null)
                {
                    // The source curves are kept here and deleted only after a successful revolve.
                    toremove = ents;
                    reg.SortAndOrient();
                    Reg = reg;
                    Reg.Regen(BevAPI.Viewport.GetVisualRefinementDeviation());
                    BevAPI.Viewport.Redraw();
                }
            } catch {}
        }
        /// <summary>
        /// Any exception from the pick is swallowed and leaves Axis unchanged.
        /// </summary>
        public void GetAxis()
        {
            try 
            { 
                Axis = BevAPI.GetAxis(LTF.SelectAxis);
            }
            catch { }
        }

        /// <summary>
        /// 0 is new, 1 is add and 2 is remove. The setter treats any other value as remove.
        /// </summary>
        public int RevolveTypeIndex {
            get
            {
                // Add and New are tested first, so the getter returns 2 whenever neither is
                // checked, even if Remove is not checked either.
                if (ANew .Checked) return 0;
                if (AAdd.Checked) return 1;
                return 2;
            }
            set
            {
                if (value == 0) ANew.Checked = true;
                else if (value == 1) AAdd.Checked = true;
                else ARemove.Checked = true;
            }        
        }
        
        Color GetColor { get
            {
                // Alpha 125 makes the preview half transparent, tinted by mode.
                if (RevolveTypeIndex == 0) return Color.FromArgb(125, Color.Yellow);
                if (RevolveTypeIndex == 1) return Color.FromArgb(125, Color.Green);
                return Color.FromArgb(125, Color.Red);
            }        
        }

        private void RevolveForm_Shown(object sender, EventArgs e)
        {
            // The previous transparency is saved so that FormClosed can restore it.
            istransparent = BevAPI.MainForm.IsTransparent;
            BevAPI.MainForm.IsTransparent = true;
            // Surfaces are faded to alpha 10 so the preview shows through them.
            foreach (Entity ent in BevAPI.Viewport.Entities)
                if (ent is Surface) ent.Color = Color.FromArgb(10, Color.Red);
            BevAPI.Invalidate();
            // Each showing starts from a full 360-degree turn.
            Draft.Value = 360;
            CalcSolid();
        }

        /// <summary>
        /// Rebuilds the preview from Reg, Axis, GetAngle and the mode colour. It runs when the form
        /// is shown, on a flip, on a mode click and when the angle is validated. Any exception
        /// leaves no preview, and the viewport is invalidated in every case.
        /// </summary>
        void CalcSolid()
        {
            if (Reg == null) return;
            // The old preview is removed first, so at most one preview is ever in the viewport.
            if (S != null)
                BevAPI.Viewport.Entities.Remove(S);

            try
            {
                // The angle sign and the axis direction together set which way the outline sweeps.
                S = Reg.RevolveAsBrep(GetAngle, Axis.Direction, Axis.StartPoint, 0);
                if (S != null)
                    BevAPI.Viewport.Entities.Add(S, 0, GetColor);
            }
            catch { }
            finally { BevAPI.Invalidate(); }
        }

        /// <summary>
        /// After Cancel or when the window is closed, S still holds the preview, so it is removed
        /// here; the saved transparency is restored in every case.
        /// </summary>
        private void RevolveForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (S != null)
                BevAPI.Viewport.Entities.Remove(S);
            BevAPI.MainForm.IsTransparent = istransparent;
        }

        /// <summary>
        /// Without a preview (S null), this only closes the form.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (S != null)
            {
                bool ok = false;
                // RevolveTypeIndex yields only 0, 1 or 2, so exactly one branch runs.
                if (RevolveTypeIndex == 0) 
                    ok = RevolveNew();
                else if (RevolveTypeIndex == 1)
                    ok = RevolveAddRemove(true);
                else if (RevolveTypeIndex == 2)
                    ok = RevolveAddRemove(false);
                // The source curves are removed only on success. On failure the preview is dropped
                // and a message is shown.
                if (ok) 
                    foreach (var ent in toremove)
                        BevAPI.Viewport.Remove(ent);
                else
                {
                    MessageBox.Show(ad.ajm.wac());
                    BevAPI.Viewport.Entities.Remove(S);
                }
                // Clearing S stops FormClosed from removing a solid that was just kept.
                S = null;
            }
            this.Close();
        }

        /// <summary>
        /// Applies the revolve to every solid from GetAllSolid3D except the preview, using the Brep
        /// that Viewport.Replace returns for each. With no other solid, or when every solid rejects
        /// it, the result is false and OK shows the failure message.
        /// </summary>
        bool RevolveAddRemove(bool add)
        {
            bool ret = false; 
            foreach (var s in BevAPI.GetAllSolid3D())
            {
                // The preview solid itself is never a target.
                if (s == S) continue;
                var s1 = BevAPI.Viewport.Replace(s) as Brep;
                if (add)
                {
                    // ret becomes true if at least one solid accepts the operation.
                    if (s1.RevolveAdd(Reg, GetAngle, Axis.Direction, Axis.StartPoint))
                        ret = true;
                }
                else
                {
                    if (s1.RevolveRemove(Reg, GetAngle, Axis.Direction, Axis.StartPoint))
                        ret = true;
                }
            }
            // The operation uses Reg and the axis, not S, so the preview can go once every solid
            // has been handled.
            BevAPI.Viewport.Entities.Remove(S);
            BevAPI.Viewport.Entities.Regen();
            BevAPI.Invalidate();
            return ret;
        }
        /// <summary>
        /// button3 calls this only when S is non-null, and it always reports success.
        /// </summary>
        bool RevolveNew()
        {
            // The preview is taken out and added back through Viewport.Add with the surface
            // colour, which makes it a regular solid.
            BevAPI.Viewport.Entities.Remove(S);
            S.Color = BevAPI.MainForm.GetSurfaceColor();
            BevAPI.Viewport.Add(S);
            return true;
        }

        private void SwitchDraft_Click(object sender, EventArgs e)
        {
            // Flipping the direction rebuilds the preview at once.
            FlippedDirection = !FlippedDirection;
            CalcSolid();
        }

        /// <summary>
        /// All three mode buttons share this handler, so the preview is redrawn in the new mode's
        /// colour.
        /// </summary>
        private void ANew_Click(object sender, EventArgs e)
        {
            CalcSolid();
        }

        /// <summary>
        /// The angle is applied when the edit is validated, not on each keystroke.
        /// </summary>
        private void Draft_Validated(object sender, EventArgs e)
        {
            CalcSolid();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three mode toggles share ANew_Click, and New starts checked. The angle edit runs
        /// from 0 to 360 degrees and starts at 360, which GetAngle turns into 2π (about 6.2832).
        /// button3 has the OK click handler, while button4 only carries DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.ANew = new RadioButton();
            this.ARemove = new RadioButton();
            this.AAdd = new RadioButton();
            this.button4 = new Button();
            this.button3 = new Button();
            this.SwitchDraft = new Button();
            this.Draft = new UniEdit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ANew);
            this.groupBox1.Controls.Add(this.ARemove);
            this.groupBox1.Controls.Add(this.AAdd);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = ad.ajm.dte();
            this.groupBox1.Size = new Size(250, 49);
            this.groupBox1.TabIndex = 211;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = ad.ajm.wad();
            // 
            // ANew
            // 
            this.ANew.Appearance = Appearance.Button;
            this.ANew.Checked = true;
            this.ANew.ImeMode = ImeMode.NoControl;
            this.ANew.Location = new Point(6, 19);
            this.ANew.Name = ad.ajm.vul();
            this.ANew.Size = new Size(75, 24);
            this.ANew.TabIndex = 199;
            this.ANew.TabStop = true;
            this.ANew.Text = ad.ajm.jan();
            this.ANew.TextAlign = ContentAlignment.MiddleCenter;
            this.ANew.UseVisualStyleBackColor = true;
            this.ANew.Click += new EventHandler(this.ANew_Click);
            // 
            // ARemove
            // 
            this.ARemove.Appearance = Appearance.Button;
            this.ARemove.ImeMode = ImeMode.NoControl;
            this.ARemove.Location = new Point(168, 19);
            this.ARemove.Name = ad.ajm.vun();
            this.ARemove.Size = new Size(75, 24);
            this.ARemove.TabIndex = 201;
            this.ARemove.Text = ad.ajm.jrr();
            this.ARemove.TextAlign = ContentAlignment.MiddleCenter;
            this.ARemove.UseVisualStyleBackColor = true;
            this.ARemove.Click += new EventHandler(this.ANew_Click);
            // 
            // AAdd
            // 
            this.AAdd.Appearance = Appearance.Button;
            this.AAdd.ImeMode = ImeMode.NoControl;
            this.AAdd.Location = new Point(87, 19);
            this.AAdd.Name = ad.ajm.vum();
            this.AAdd.Size = new Size(75, 24);
            this.AAdd.TabIndex = 200;
            this.AAdd.Text = ad.ajm.fzc();
            this.AAdd.TextAlign = ContentAlignment.MiddleCenter;
            this.AAdd.UseVisualStyleBackColor = true;
            this.AAdd.Click += new EventHandler(this.ANew_Click);
            // 
            // button4
            // 
            this.button4.DialogResult = DialogResult.Cancel;
            this.button4.ImeMode = ImeMode.NoControl;
            this.button4.Location = new Point(142, 119);
            this.button4.Name = ad.ajm.dkt();
            this.button4.Size = new Size(75, 23);
            this.button4.TabIndex = 210;
            this.button4.Text = ad.ajm.duv();
            this.button4.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.ImeMode = ImeMode.NoControl;
            this.button3.Location = new Point(60, 119);
            this.button3.Name = ad.ajm.dku();
            this.button3.Size = new Size(75, 23);
            this.button3.TabIndex = 209;
            this.button3.Text = ad.ajm.duw();
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // SwitchDraft
            // 
            this.SwitchDraft.FlatAppearance.BorderSize = 0;
            this.SwitchDraft.FlatStyle = FlatStyle.Flat;
            this.SwitchDraft.Image = Glyphs.update;
            this.SwitchDraft.ImeMode = ImeMode.NoControl;
            this.SwitchDraft.Location = new Point(107, 80);
            this.SwitchDraft.Name = ad.ajm.vuk();
            this.SwitchDraft.Size = new Size(24, 24);
            this.SwitchDraft.TabIndex = 208;
            this.SwitchDraft.UseVisualStyleBackColor = true;
            this.SwitchDraft.Click += new EventHandler(this.SwitchDraft_Click);
            // 
            // Draft
            // 
            this.Draft.EditUnit = UnitType.DegreesCCW;
            this.Draft.EditValue = 360D;
            this.Draft.Location = new Point(12, 67);
            this.Draft.MaxValue = 360D;
            this.Draft.MaxValueEnabled = true;
            this.Draft.MinValue = 0D;
            this.Draft.MinValueEnabled = true;
            this.Draft.Name = ad.ajm.vuj();
            this.Draft.Size = new Size(88, 36);
            this.Draft.SymbolText = ad.ajm.fwn();
            this.Draft.TabIndex = 207;
            this.Draft.TextBackColor = SystemColors.Window;
            this.Draft.Value = 360D;
            this.Draft.ValueUnit = UnitType.DegreesCCW;
            this.Draft.Validated += new EventHandler(this.Draft_Validated);
            // 
            // RevolveForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(277, 152);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.SwitchDraft);
            this.Controls.Add(this.Draft);
            this.Name = ad.ajm.wae();
            this.Text = ad.ajm.waa();
            this.FormClosed += new FormClosedEventHandler(this.RevolveForm_FormClosed);
            this.Shown += new EventHandler(this.RevolveForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
