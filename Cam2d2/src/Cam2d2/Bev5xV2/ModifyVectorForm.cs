/*
 * Lets the user adjust a direction held by a ModifyVector event through two angles, Tilt and
 * Forward, each measured in one of two planes built once in the constructor from the event's
 * basePoint, dir and vector. Typed angles become a new point by rotating copies of those planes
 * and intersecting them, while a picked point (modes 1 and 3, started by the two plane buttons)
 * becomes angles by projecting onto them. Both paths end in UpdateEdits, which refreshes the
 * fields, writes ModifiedVector and shows a warning image when the tool tilt passes the machine
 * limit. OK copies the angles to the event; Cancel clears ModifiedVector.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    public class ModifyVectorForm : NonModalForm, IHelpIDOverride
    {
        public string HelpID => ADF.PartCutMod;

        /// <summary>
        /// Default of 60 degrees; the constructor replaces it with the machine's HeadMaxTilt.
        /// </summary>
        double maxtilt = 60;
        public ModifyVectorForm(ModifyVector m)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            Material2 mat; Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            this.maxtilt = mac.HeadMaxTilt;
            mEvent = m;
            // p1 contains dir and the normal of the dir–vector plane, and p4 contains dir and
            // vector. Tilt is measured in p1 and Forward in p4.
            var vx = Vector3D.Cross(m.dir, m.vector);
            // Both planes pass through basePoint and the tip of vector; p1 also passes through
            // basePoint minus the cross product, and p4 through the tip of dir.
            var p = m.basePoint + m.dir;
            var p2= m.basePoint + m.vector;
            var p3 = m.basePoint - vx;
            p1=new Plane(m.basePoint, p2, p3);
            p4 = new Plane(m.basePoint, p2, p);
        }
        public void ObjectManipulator_MouseDrag(object sender, ObjectManipulator.ObjectManipulatorEventArgs e)
        {
        }

        /// <summary>
        /// mEvent holds the shared state: the form reads basePoint, dir, vector, qlength, mode and
        /// currentPoint from it and writes currentPoint, ModifiedVector, Tilt and Forward back.
        /// UpdateVector rotates only clones of p1 and p4, so every edit starts from the planes set
        /// in the constructor.
        /// </summary>
        ModifyVector mEvent;
        Plane p1, p4;

        /// <summary>
        /// Mode 1 matches the case in Update that replaces Tilt with the angle of the picked point.
        /// </summary>
        private void AngleToFillButton_Click(object sender, EventArgs e)
        {
            mEvent.CreatePlane(1);
        }

        /// <summary>
        /// Mode 3 matches the case in Update that replaces Forward with the angle of the picked
        /// point.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            mEvent.CreatePlane(3);
        }

        /// <summary>
        /// Runs at the end of UpdateVector, after currentPoint has moved. For example, a
        /// currentPoint straight below basePoint gives a vz pointing down, which negated is +Z, so
        /// ToolTilt is 0 and the warning image is hidden.
        /// </summary>
        internal void UpdateEdits()
        {
            double TiltValue, ForwardValue;
            CalcVals(mEvent.currentPoint, out TiltValue, out ForwardValue);
            this.Tilt.Value = TiltValue;
            this.Forward.Value = ForwardValue;

            // The vector from basePoint to currentPoint becomes the modified direction. Its
            // negation is measured against +Z to get the tool tilt.
            var vz = new Vector3D(mEvent.basePoint, mEvent.currentPoint);
            vz.Normalize();
            // This overwrites the unnormalized vector UpdateVector assigns just before calling
            // here, so after an edit ModifiedVector has unit length.
            mEvent.ModifiedVector = (Vector3D)vz.Clone();
            vz.Negate();
            ToolTilt.Value = Vector3D.AngleBetween(Vector3D.AxisZ, vz);
            // ToolTilt is in radians, so maxtilt is converted from degrees before the comparison.
            // For example, 60 degrees times 0.01745 gives about 1.047 rad.
            pictureBox1.Visible = ToolTilt.Value > maxtilt * BevAPI.DegToRad;
            Refresh();
        }
        /// <summary>
        /// Projects the point onto both planes and returns its polar angles in degrees, folded into
        /// the range (-180, 180]. For example, an angle of 270 degrees becomes -90.
        /// </summary>
        private void CalcVals(Point3D pt, out double TiltValue, out double ForwardValue)
        {
            Point2D p = p1.Project(pt);
            Point2D pt2 = p4.Project(pt);
            Point2d pnt = new Point2d(p.X, p.Y);
            Point2d pnt2 = new Point2d(pt2.X, pt2.Y);
            // Tilt comes from the projection onto p1 and Forward from the projection onto p4, each
            // as the angle of the projected point about the 2D origin of that plane's own
            // coordinates.
            TiltValue = Point2d.Origo.Angle(pnt);
            ForwardValue = Point2d.Origo.Angle(pnt2);
            if (TiltValue > Math.PI)
            {
                TiltValue -= Math.PI * 2.0;
            }
            if (ForwardValue > Math.PI)
            {
                ForwardValue -= Math.PI * 2.0;
            }
            TiltValue *= BevAPI.RadToDeg;
            ForwardValue *= BevAPI.RadToDeg;
        }

        private void uniEdit1_Validated(object sender, EventArgs e)
        {
            // Edits typed into the fields rebuild the vector only in mode 0.
            if (mEvent.mode == 0)
            {
                UpdateVector();
            }
        }

        private void UpdateVector()
        {
            // c has the same direction as vx in the constructor; the p1 copy turns about it by
            // Forward and the p4 copy turns about dir by Tilt.
            Vector3D c = Vector3D.Cross(mEvent.dir, mEvent.vector);
            Plane p2 = (Plane)p1.Clone();
            Plane p3 = (Plane)p4.Clone();
            // Each plane is rotated by its own angle about an axis that lies within it. Their
            // intersection line gives the new direction.
            p3.Rotate(-Tilt.Value * BevAPI.DegToRad, mEvent.dir, mEvent.basePoint);
            p2.Rotate(-Forward.Value * BevAPI.DegToRad, c, mEvent.basePoint);
            // If the rotated planes are parallel, they do not intersect, and the current point
            // stays unchanged.
            if (Plane.Intersection(p2, p3, out Segment3D segment) == planeIntersectionType.IsIntersecting)
            {
                // The intersection line has no fixed sign. Both ends are tried, and the one whose
                // recomputed angles are closer to the entered Tilt and Forward values is kept.
                var vector = new Vector3D(segment.P0, segment.P1);
                // Setting the length to qlength puts both candidate points at the event's working
                // distance from basePoint, whatever the length of the intersection segment.
                vector.Length = mEvent.qlength;
                Point3D pt = mEvent.basePoint + vector;
                Point3D pt2 = mEvent.basePoint - vector;
                CalcVals(pt, out var ang1c, out var ang3c);
                CalcVals(pt2, out var ang1b, out var ang3b);
                double tilt = Tilt.Value;
                double forward = Forward.Value;
                // For example, entered Tilt 30 and Forward 10 against candidate angles 30, 10 and
                // -150, -170 give errors 0 and 360, so the plus end is kept.
                double plusError = Math.Abs(ang1c - tilt) + Math.Abs(ang3c - forward);
                double minusError = Math.Abs(ang1b - tilt) + Math.Abs(ang3b - forward);
                // On a tie the minus end is taken.
                if (plusError < minusError)
                {
                    mEvent.currentPoint = mEvent.basePoint + vector;
                }
                else
                {
                    mEvent.currentPoint = mEvent.basePoint - vector;
                }

                mEvent.ModifiedVector = new Vector3D(mEvent.basePoint, mEvent.currentPoint);
                UpdateEdits();
                BevAPI.Viewport.Redraw();
            }
        }

        /// <summary>
        /// Adds a square quad of side 2 × qlength on the given plane, centred on its 2D origin, in
        /// colour col; for qlength 10 the corners run from (-10,-10) to (10,10).
        /// </summary>
        private void PlotPlane(Plane p1, double qlength, System.Drawing.Color col)
        {
            Point2D pt1 = new Point2D(-qlength, -qlength);
            Point2D pt2 = new Point2D(qlength, -qlength);
            Point2D pt3 = new Point2D(qlength, qlength);
            Point2D pt4 = new Point2D(-qlength, qlength);
            var qd = new devDept.Eyeshot.Entities.Quad(p1, pt1, pt2, pt3, pt4);
            BevAPI.Viewport.Add(qd, col, false);
        }

        /// <summary>
        /// ModifiedVector keeps what the last UpdateEdits wrote, which is what separates this from
        /// Cancel.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            mEvent.Tilt = Tilt.Value;
            mEvent.Forward = Forward.Value;
            Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // A null ModifiedVector tells the event that the edit was cancelled.
            mEvent.ModifiedVector = null;
            Close();
        }
        /// <summary>
        /// Modes 1 and 3 take one angle from the point the user picked and keep the other angle as
        /// entered. The vector is then rebuilt from both angles.
        /// </summary>
        internal void Update(int mode)
        {
            switch (mode)
            {
                case 1:
                case 3:
                    CalcVals(mEvent.currentPoint, out var ang1, out var ang3);
                    if (mode == 1)
                    {
                        Tilt.Value = ang1;
                    }
                    else if (mode == 3)
                    {
                        Forward.Value = ang3;
                    }

                    UpdateVector();
                    break;
                // Other modes, including 0, change nothing here; mode 0 edits arrive through
                // uniEdit1_Validated instead.
                default:
                    break;
            }
        }

        private IContainer components;
        private UniEdit Tilt;
        public Button AngleToFillButton;
        public Button button1;
        private UniEdit Forward;
        private UniEdit ToolTilt;
        private PictureBox pictureBox1;
        private Button button2;
        private Button button3;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tilt and Forward are limited to -180 to 180 degrees and share one Validated handler;
        /// ToolTilt is read-only, stores radians and shows degrees, which is why UpdateEdits
        /// compares it against maxtilt converted to radians.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ModifyVectorForm));
            this.AngleToFillButton = new Button();
            this.button1 = new Button();
            this.pictureBox1 = new PictureBox();
            this.button2 = new Button();
            this.ToolTilt = new UniEdit();
            this.Forward = new UniEdit();
            this.Tilt = new UniEdit();
            this.button3 = new Button();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.AngleToFillButton, "AngleToFillButton");
            this.AngleToFillButton.Name = "AngleToFillButton";
            this.AngleToFillButton.TabStop = false;
            this.AngleToFillButton.UseVisualStyleBackColor = true;
            this.AngleToFillButton.Click += new EventHandler(this.AngleToFillButton_Click);
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.TabStop = false;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.pictureBox1.Image = StdBtnIcons.Stop;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            this.ToolTilt.EditUnit = UnitType.DegreesCCW;
            this.ToolTilt.EditValue = 0D;
            resources.ApplyResources(this.ToolTilt, "ToolTilt");
            this.ToolTilt.Name = "ToolTilt";
            this.ToolTilt.ReadOnly = true;
            this.ToolTilt.TextBackColor = SystemColors.Window;
            this.ToolTilt.ValueUnit = UnitType.RadiansCCW;
            this.Forward.EditUnit = UnitType.DegreesCCW;
            this.Forward.EditValue = 0D;
            resources.ApplyResources(this.Forward, "Forward");
            this.Forward.MaxValue = 180D;
            this.Forward.MaxValueEnabled = true;
            this.Forward.MinValue = -180D;
            this.Forward.MinValueEnabled = true;
            this.Forward.Name = "Forward";
            this.Forward.TextBackColor = SystemColors.Window;
            this.Forward.ValueUnit = UnitType.DegreesCCW;
            this.Forward.Validated += new EventHandler(this.uniEdit1_Validated);
            this.Tilt.EditUnit = UnitType.DegreesCCW;
            this.Tilt.EditValue = 0D;
            resources.ApplyResources(this.Tilt, "Tilt");
            this.Tilt.MaxValue = 180D;
            this.Tilt.MaxValueEnabled = true;
            this.Tilt.MinValue = -180D;
            this.Tilt.MinValueEnabled = true;
            this.Tilt.Name = "Tilt";
            this.Tilt.TextBackColor = SystemColors.Window;
            this.Tilt.ValueUnit = UnitType.DegreesCCW;
            this.Tilt.Validated += new EventHandler(this.uniEdit1_Validated);
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.ToolTilt);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Forward);
            this.Controls.Add(this.AngleToFillButton);
            this.Controls.Add(this.Tilt);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModifyVectorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
