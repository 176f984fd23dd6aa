/*
 * Lets the user move the whole model by pairing three source points with three target points. Each
 * pair is typed in unit editors or, for the sources, picked in the viewport. While the dialog is
 * open, a viewport overlay draws the six points and one line per pair, and any edit triggers a
 * redraw. On OK both triples become planes and the model is moved from one to the other. The
 * overlay handler is added in the constructor and removed when the form closes, so every way of
 * closing must go through FormClosed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;


namespace Cam2d2.Bev5xV2
{
	public partial class Adjust3PForm : NonModalForm, IHelpIDOverride
	{
		public Adjust3PForm(Point3D p1,Point3D p2,Point3D p3)
		{
			// Must run before the assignments below, since the editor fields stay null until it
			// creates them.
			InitializeComponent();
			X1.Value = p1.X;
			Y1.Value = p1.Y;
			Z1.Value = p1.Z;
			X2.Value = p2.X;
			Y2.Value = p2.Y;
			Z2.Value = p2.Z;
			X3.Value = p3.X;
			Y3.Value = p3.Y;
			Z3.Value = p3.Z;
			// Targets start equal to the sources, so the move is initially a no-op and each
			// connecting line has zero length.
			TX1.Value = p1.X;
			TY1.Value = p1.Y;
			TZ1.Value = p1.Z;
			TX2.Value = p2.X;
			TY2.Value = p2.Y;
			TZ2.Value = p2.Z;
			TX3.Value = p3.X;
			TY3.Value = p3.Y;
			TZ3.Value = p3.Z;

			// The overlay draws the markers on every viewport repaint until this handler is
			// removed in FormClosed.
			BevAPI.Viewport.OverlayEventFull += Paint3P;
		}

		/// <summary>
		/// Supplies the help key that IHelpIDOverride requires; the value is a fixed string
		/// resource.
		/// </summary>
		public string HelpID
		{
			get
			{
				return CAM2D2STR.Adjust3PHelp;
			}
		}

		/// <summary>
		/// Bound to the command name "Adjust3P". It sets that as the current command, then passes
		/// the three points to Adjust3PEvent and runs it at once.
		/// </summary>
		[Command("Adjust3P")]
		public static void Adjust3pCommand()
		{
			// The dialog opens with all three source and target points at the default-constructed
			// Point3D.
			BevAPI.SetCommand(CAM2D2STR.Adjust3P);
			Point3D p1 = new Point3D();
			Point3D p2 = new Point3D();
			Point3D p3 = new Point3D();
			Adjust3PEvent para = new Adjust3PEvent(CAM2D2STR.Adjust3P, p1, p2, p3);
			para.Run();
		}

		// Ok
		private void button4_Click(object sender, EventArgs e)
		{
			// All six points are rebuilt from the editors at click time, so picked values and
			// typed values both count.
			Point3D p1 = new Point3D(X1.Value, Y1.Value,Z1.Value);
			Point3D p2 = new Point3D(X2.Value, Y2.Value,Z2.Value);
			Point3D p3 = new Point3D(X3.Value, Y3.Value,Z3.Value);
			Point3D t1 = new Point3D(TX1.Value, TY1.Value, TZ1.Value);
			Point3D t2 = new Point3D(TX2.Value, TY2.Value, TZ2.Value);
			Point3D t3 = new Point3D(TX3.Value, TY3.Value, TZ3.Value);

			// Pair order matters: p1 goes with t1, p2 with t2, p3 with t3. Coincident or collinear
			// points in either triple do not define a plane.
			Plane fr = new Plane(p1, p2, p3);
			Plane to = new Plane(t1, t2, t3);

			// The whole model is moved plane to plane. The targets are matched exactly only where
			// the two triangles have the same shape.
			BevAPI.TransformAll(new Align3D(fr, to));
			// Closing raises FormClosed, which removes the overlay handler.
			Close();
		}

		private void Adjust3PForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Without this the viewport keeps calling Paint3P on a closed form.
			BevAPI.Viewport.OverlayEventFull -= Paint3P;
		}

		/// <summary>
		/// Overlay callback that labels all six points and joins each source point to its own
		/// target with a line.
		/// </summary>
		private void Paint3P(devDept.Eyeshot.DrawSceneParams obj)
		{
			// Values are read fresh from the editors on each repaint, so typed changes show once
			// the viewport refreshes.
			Point3D p1 = new Point3D(X1.Value, Y1.Value, Z1.Value);
			Point3D p2 = new Point3D(X2.Value, Y2.Value, Z2.Value);
			Point3D p3 = new Point3D(X3.Value, Y3.Value, Z3.Value);
			Point3D t1 = new Point3D(TX1.Value, TY1.Value, TZ1.Value);
			Point3D t2 = new Point3D(TX2.Value, TY2.Value, TZ2.Value);
			Point3D t3 = new Point3D(TX3.Value, TY3.Value, TZ3.Value);

			// All six labels use the same red, size 12, bold style, anchored with BottomCenter at
			// the point.
			BevAPI.Viewport.Draw(CAM2D2STR.P1, p1.X, p1.Y, p1.Z, Color.Red, 12, ContentAlignment.BottomCenter, FontStyle.Bold);
			BevAPI.Viewport.Draw(CAM2D2STR.P2, p2.X, p2.Y, p2.Z, Color.Red, 12, ContentAlignment.BottomCenter, FontStyle.Bold);
			BevAPI.Viewport.Draw(CAM2D2STR.P3, p3.X, p3.Y, p3.Z, Color.Red, 12, ContentAlignment.BottomCenter, FontStyle.Bold);
			// Targets reuse the source labels so that each pair reads as P1, P2, P3. The line
			// between them shows where each point moves.
			BevAPI.Viewport.Draw(CAM2D2STR.P1, t1.X, t1.Y, t1.Z, Color.Red, 12, ContentAlignment.BottomCenter, FontStyle.Bold);
			BevAPI.Viewport.Draw(CAM2D2STR.P2, t2.X, t2.Y, t2.Z, Color.Red, 12, ContentAlignment.BottomCenter, FontStyle.Bold);
			BevAPI.Viewport.Draw(CAM2D2STR.P3, t3.X, t3.Y, t3.Z, Color.Red, 12, ContentAlignment.BottomCenter, FontStyle.Bold);

			Line line1 = new Line(p1, t1);
			Line line2 = new Line(p2, t2);
			Line line3 = new Line(p3, t3);

			BevAPI.Viewport.Draw(line1, 0, Color.Red, false);
			BevAPI.Viewport.Draw(line2, 0, Color.Red, false);
			BevAPI.Viewport.Draw(line3, 0, Color.Red, false);
		}

		/// <summary>
		/// All eighteen coordinate editors share this handler to redraw the overlay after an edit.
		/// </summary>
		private void X1_Validated(object sender, EventArgs e)
		{
			// Refresh repaints the viewport, which raises OverlayEventFull and so runs Paint3P
			// with the edited values.
			BevAPI.Viewport.Refresh();
		}

		// Cancel
		private void button5_Click(object sender, EventArgs e)
		{
			// Closes without calling TransformAll, so the model is left unchanged. FormClosed
			// still removes the overlay handler.
			Close();
		}

		private void PickP1_Click(object sender, EventArgs e)
		{
			// The dialog is hidden while GetPoint runs so the viewport can be used for picking,
			// then shown again below.
			Hide();

            // GetPoint returns the picked point, and its coordinates replace only the P1 source
            // editors. The targets are left as they were.
            Point3D p1 = BevAPI.GetPoint(LTF.SpecifyPoint, null, null, GetPointAccept.None, true, CAM2D2STR.SelectAdjust3P);

			X1.Value = p1.X;
			Y1.Value = p1.Y;
			Z1.Value = p1.Z;

			// Shown again after the editors are set. Nothing here calls Refresh, so the overlay
			// shows the new point only at the viewport's next repaint.
			Show();

		}

		/// <summary>
		/// Same hide, pick and show sequence as PickP1_Click, but it writes into the P2 source
		/// editors.
		/// </summary>
		private void PickP2_Click(object sender, EventArgs e)
		{
			Hide();

            Point3D p1 = BevAPI.GetPoint(LTF.SpecifyPoint, null, null, GetPointAccept.None, true, CAM2D2STR.SelectAdjust3P);

			X2.Value = p1.X;
			Y2.Value = p1.Y;
			Z2.Value = p1.Z;

			Show();
		}

		/// <summary>
		/// Same hide, pick and show sequence as PickP1_Click, but it writes into the P3 source
		/// editors.
		/// </summary>
		private void PickP3_Click(object sender, EventArgs e)
		{
			Hide();

            Point3D p1 = BevAPI.GetPoint(LTF.SpecifyPoint, null, null, GetPointAccept.None, true, CAM2D2STR.SelectAdjust3P);

			X3.Value = p1.X;
			Y3.Value = p1.Y;
			Z3.Value = p1.Z;

			Show();
		}
		/// <summary>
		/// Disposes the designer components only on an explicit dispose. The overlay handler is
		/// removed in FormClosed, not here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Adjust3PForm));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label15 = new System.Windows.Forms.Label();
			this.X1 = new DALVEREX.DORROTRA.UniEdit();
			this.Y1 = new DALVEREX.DORROTRA.UniEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.Z1 = new DALVEREX.DORROTRA.UniEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.PickP3 = new System.Windows.Forms.Button();
			this.PickP2 = new System.Windows.Forms.Button();
			this.PickP1 = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.X3 = new DALVEREX.DORROTRA.UniEdit();
			this.Y3 = new DALVEREX.DORROTRA.UniEdit();
			this.label7 = new System.Windows.Forms.Label();
			this.Z3 = new DALVEREX.DORROTRA.UniEdit();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.X2 = new DALVEREX.DORROTRA.UniEdit();
			this.Y2 = new DALVEREX.DORROTRA.UniEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.Z2 = new DALVEREX.DORROTRA.UniEdit();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.TX3 = new DALVEREX.DORROTRA.UniEdit();
			this.TY3 = new DALVEREX.DORROTRA.UniEdit();
			this.label10 = new System.Windows.Forms.Label();
			this.TZ3 = new DALVEREX.DORROTRA.UniEdit();
			this.label11 = new System.Windows.Forms.Label();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.label12 = new System.Windows.Forms.Label();
			this.TX2 = new DALVEREX.DORROTRA.UniEdit();
			this.TY2 = new DALVEREX.DORROTRA.UniEdit();
			this.label13 = new System.Windows.Forms.Label();
			this.TZ2 = new DALVEREX.DORROTRA.UniEdit();
			this.label14 = new System.Windows.Forms.Label();
			this.groupBox8 = new System.Windows.Forms.GroupBox();
			this.label16 = new System.Windows.Forms.Label();
			this.TX1 = new DALVEREX.DORROTRA.UniEdit();
			this.TY1 = new DALVEREX.DORROTRA.UniEdit();
			this.label17 = new System.Windows.Forms.Label();
			this.TZ1 = new DALVEREX.DORROTRA.UniEdit();
			this.label18 = new System.Windows.Forms.Label();
			this.button5 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.groupBox8.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label15);
			this.groupBox1.Controls.Add(this.X1);
			this.groupBox1.Controls.Add(this.Y1);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.Z1);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(6, 19);
			this.groupBox1.Name = CAM2D2STR.GroupBox1;
			this.groupBox1.Size = new System.Drawing.Size(182, 93);
			this.groupBox1.TabIndex = 155;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = CAM2D2STR.Point1Group;
			// 
			// label15
			// 
			this.label15.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label15.Location = new System.Drawing.Point(6, 16);
			this.label15.Name = CAM2D2STR.Label15;
			this.label15.Size = new System.Drawing.Size(41, 20);
			this.label15.TabIndex = 149;
			this.label15.Text = CAM2D2STR.LabelX;
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// X1
			// 
			this.X1.DefaultColor = System.Drawing.Color.Blue;
			this.X1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.X1.EditValue = 0;
			this.X1.Location = new System.Drawing.Point(53, 16);
			this.X1.Name = CAM2D2STR.X1;
			this.X1.Size = new System.Drawing.Size(119, 24);
			this.X1.SuffixMode = true;
			this.X1.TabIndex = 67;
			this.X1.TextBackColor = System.Drawing.SystemColors.Window;
			this.X1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.X1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.X1.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// Y1
			// 
			this.Y1.DefaultColor = System.Drawing.Color.Blue;
			this.Y1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Y1.EditValue = 0;
			this.Y1.Location = new System.Drawing.Point(53, 40);
			this.Y1.Name = CAM2D2STR.Y1;
			this.Y1.Size = new System.Drawing.Size(119, 24);
			this.Y1.SuffixMode = true;
			this.Y1.TabIndex = 68;
			this.Y1.TextBackColor = System.Drawing.SystemColors.Window;
			this.Y1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Y1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Y1.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label2
			// 
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(9, 64);
			this.label2.Name = CAM2D2STR.Label2;
			this.label2.Size = new System.Drawing.Size(38, 20);
			this.label2.TabIndex = 151;
			this.label2.Text = CAM2D2STR.LabelZ;
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Z1
			// 
			this.Z1.DefaultColor = System.Drawing.Color.Blue;
			this.Z1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Z1.EditValue = 0;
			this.Z1.Location = new System.Drawing.Point(53, 64);
			this.Z1.Name = CAM2D2STR.Z1;
			this.Z1.Size = new System.Drawing.Size(119, 24);
			this.Z1.SuffixMode = true;
			this.Z1.TabIndex = 69;
			this.Z1.TextBackColor = System.Drawing.SystemColors.Window;
			this.Z1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Z1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Z1.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(9, 40);
			this.label1.Name = CAM2D2STR.Label1;
			this.label1.Size = new System.Drawing.Size(38, 20);
			this.label1.TabIndex = 150;
			this.label1.Text = CAM2D2STR.LabelY;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.PickP3);
			this.groupBox2.Controls.Add(this.PickP2);
			this.groupBox2.Controls.Add(this.PickP1);
			this.groupBox2.Controls.Add(this.groupBox4);
			this.groupBox2.Controls.Add(this.groupBox3);
			this.groupBox2.Controls.Add(this.groupBox1);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = CAM2D2STR.GroupBox2;
			this.groupBox2.Size = new System.Drawing.Size(230, 315);
			this.groupBox2.TabIndex = 156;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = CAM2D2STR.SourcePoints;
			// 
			// PickP3
			// 
			this.PickP3.Image = ((System.Drawing.Image)(resources.GetObject(CAM2D2STR.PickP3_Image)));
			this.PickP3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.PickP3.Location = new System.Drawing.Point(194, 233);
			this.PickP3.Name = CAM2D2STR.PickP3;
			this.PickP3.Size = new System.Drawing.Size(27, 68);
			this.PickP3.TabIndex = 160;
			this.PickP3.TabStop = false;
			this.PickP3.UseVisualStyleBackColor = true;
			this.PickP3.Click += new System.EventHandler(this.PickP3_Click);
			// 
			// PickP2
			// 
			this.PickP2.Image = ((System.Drawing.Image)(resources.GetObject(CAM2D2STR.PickP2_Image)));
			this.PickP2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.PickP2.Location = new System.Drawing.Point(194, 134);
			this.PickP2.Name = CAM2D2STR.PickP2;
			this.PickP2.Size = new System.Drawing.Size(27, 68);
			this.PickP2.TabIndex = 159;
			this.PickP2.TabStop = false;
			this.PickP2.UseVisualStyleBackColor = true;
			this.PickP2.Click += new System.EventHandler(this.PickP2_Click);
			// 
			// PickP1
			// 
			this.PickP1.Image = ((System.Drawing.Image)(resources.GetObject(CAM2D2STR.PickP1_Image)));
			this.PickP1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.PickP1.Location = new System.Drawing.Point(194, 35);
			this.PickP1.Name = CAM2D2STR.PickP1;
			this.PickP1.Size = new System.Drawing.Size(27, 68);
			this.PickP1.TabIndex = 158;
			this.PickP1.TabStop = false;
			this.PickP1.UseVisualStyleBackColor = true;
			this.PickP1.Click += new System.EventHandler(this.PickP1_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.label6);
			this.groupBox4.Controls.Add(this.X3);
			this.groupBox4.Controls.Add(this.Y3);
			this.groupBox4.Controls.Add(this.label7);
			this.groupBox4.Controls.Add(this.Z3);
			this.groupBox4.Controls.Add(this.label8);
			this.groupBox4.Location = new System.Drawing.Point(6, 217);
			this.groupBox4.Name = CAM2D2STR.GroupBox4;
			this.groupBox4.Size = new System.Drawing.Size(182, 93);
			this.groupBox4.TabIndex = 157;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = CAM2D2STR.Point3Group;
			// 
			// label6
			// 
			this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label6.Location = new System.Drawing.Point(6, 16);
			this.label6.Name = CAM2D2STR.Label6;
			this.label6.Size = new System.Drawing.Size(41, 20);
			this.label6.TabIndex = 149;
			this.label6.Text = CAM2D2STR.LabelX;
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// X3
			// 
			this.X3.DefaultColor = System.Drawing.Color.Blue;
			this.X3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.X3.EditValue = 0;
			this.X3.Location = new System.Drawing.Point(53, 16);
			this.X3.Name = CAM2D2STR.X3;
			this.X3.Size = new System.Drawing.Size(119, 24);
			this.X3.SuffixMode = true;
			this.X3.TabIndex = 67;
			this.X3.TextBackColor = System.Drawing.SystemColors.Window;
			this.X3.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.X3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.X3.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// Y3
			// 
			this.Y3.DefaultColor = System.Drawing.Color.Blue;
			this.Y3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Y3.EditValue = 0;
			this.Y3.Location = new System.Drawing.Point(53, 40);
			this.Y3.Name = CAM2D2STR.Y3;
			this.Y3.Size = new System.Drawing.Size(119, 24);
			this.Y3.SuffixMode = true;
			this.Y3.TabIndex = 68;
			this.Y3.TextBackColor = System.Drawing.SystemColors.Window;
			this.Y3.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Y3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Y3.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label7
			// 
			this.label7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label7.Location = new System.Drawing.Point(9, 64);
			this.label7.Name = CAM2D2STR.Label7;
			this.label7.Size = new System.Drawing.Size(38, 20);
			this.label7.TabIndex = 151;
			this.label7.Text = CAM2D2STR.LabelZ;
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Z3
			// 
			this.Z3.DefaultColor = System.Drawing.Color.Blue;
			this.Z3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Z3.EditValue = 0;
			this.Z3.Location = new System.Drawing.Point(53, 64);
			this.Z3.Name = CAM2D2STR.Z3;
			this.Z3.Size = new System.Drawing.Size(119, 24);
			this.Z3.SuffixMode = true;
			this.Z3.TabIndex = 69;
			this.Z3.TextBackColor = System.Drawing.SystemColors.Window;
			this.Z3.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Z3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Z3.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label8
			// 
			this.label8.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label8.Location = new System.Drawing.Point(9, 40);
			this.label8.Name = CAM2D2STR.Label8;
			this.label8.Size = new System.Drawing.Size(38, 20);
			this.label8.TabIndex = 150;
			this.label8.Text = CAM2D2STR.LabelY;
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.X2);
			this.groupBox3.Controls.Add(this.Y2);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.Z2);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Location = new System.Drawing.Point(6, 118);
			this.groupBox3.Name = CAM2D2STR.GroupBox3;
			this.groupBox3.Size = new System.Drawing.Size(182, 93);
			this.groupBox3.TabIndex = 156;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = CAM2D2STR.Point2Group;
			// 
			// label3
			// 
			this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label3.Location = new System.Drawing.Point(6, 16);
			this.label3.Name = CAM2D2STR.Label3;
			this.label3.Size = new System.Drawing.Size(41, 20);
			this.label3.TabIndex = 149;
			this.label3.Text = CAM2D2STR.LabelX;
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// X2
			// 
			this.X2.DefaultColor = System.Drawing.Color.Blue;
			this.X2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.X2.EditValue = 0;
			this.X2.Location = new System.Drawing.Point(53, 16);
			this.X2.Name = CAM2D2STR.X2;
			this.X2.Size = new System.Drawing.Size(119, 24);
			this.X2.SuffixMode = true;
			this.X2.TabIndex = 67;
			this.X2.TextBackColor = System.Drawing.SystemColors.Window;
			this.X2.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.X2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.X2.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// Y2
			// 
			this.Y2.DefaultColor = System.Drawing.Color.Blue;
			this.Y2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Y2.EditValue = 0;
			this.Y2.Location = new System.Drawing.Point(53, 40);
			this.Y2.Name = CAM2D2STR.Y2;
			this.Y2.Size = new System.Drawing.Size(119, 24);
			this.Y2.SuffixMode = true;
			this.Y2.TabIndex = 68;
			this.Y2.TextBackColor = System.Drawing.SystemColors.Window;
			this.Y2.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Y2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Y2.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label4
			// 
			this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label4.Location = new System.Drawing.Point(9, 64);
			this.label4.Name = CAM2D2STR.Label4;
			this.label4.Size = new System.Drawing.Size(38, 20);
			this.label4.TabIndex = 151;
			this.label4.Text = CAM2D2STR.LabelZ;
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Z2
			// 
			this.Z2.DefaultColor = System.Drawing.Color.Blue;
			this.Z2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Z2.EditValue = 0;
			this.Z2.Location = new System.Drawing.Point(53, 64);
			this.Z2.Name = CAM2D2STR.Z2;
			this.Z2.Size = new System.Drawing.Size(119, 24);
			this.Z2.SuffixMode = true;
			this.Z2.TabIndex = 69;
			this.Z2.TextBackColor = System.Drawing.SystemColors.Window;
			this.Z2.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Z2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Z2.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label5
			// 
			this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label5.Location = new System.Drawing.Point(9, 40);
			this.label5.Name = CAM2D2STR.Label5;
			this.label5.Size = new System.Drawing.Size(38, 20);
			this.label5.TabIndex = 150;
			this.label5.Text = CAM2D2STR.LabelY;
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.groupBox6);
			this.groupBox5.Controls.Add(this.groupBox7);
			this.groupBox5.Controls.Add(this.groupBox8);
			this.groupBox5.Location = new System.Drawing.Point(248, 12);
			this.groupBox5.Name = CAM2D2STR.GroupBox5;
			this.groupBox5.Size = new System.Drawing.Size(196, 315);
			this.groupBox5.TabIndex = 157;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = CAM2D2STR.TargetPoints;
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.label9);
			this.groupBox6.Controls.Add(this.TX3);
			this.groupBox6.Controls.Add(this.TY3);
			this.groupBox6.Controls.Add(this.label10);
			this.groupBox6.Controls.Add(this.TZ3);
			this.groupBox6.Controls.Add(this.label11);
			this.groupBox6.Location = new System.Drawing.Point(6, 217);
			this.groupBox6.Name = CAM2D2STR.GroupBox6;
			this.groupBox6.Size = new System.Drawing.Size(182, 93);
			this.groupBox6.TabIndex = 157;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = CAM2D2STR.Point3Group;
			// 
			// label9
			// 
			this.label9.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label9.Location = new System.Drawing.Point(6, 16);
			this.label9.Name = CAM2D2STR.Label9;
			this.label9.Size = new System.Drawing.Size(41, 20);
			this.label9.TabIndex = 149;
			this.label9.Text = CAM2D2STR.LabelX;
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TX3
			// 
			this.TX3.DefaultColor = System.Drawing.Color.Blue;
			this.TX3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TX3.EditValue = 0;
			this.TX3.Location = new System.Drawing.Point(53, 16);
			this.TX3.Name = CAM2D2STR.TX3;
			this.TX3.Size = new System.Drawing.Size(119, 24);
			this.TX3.SuffixMode = true;
			this.TX3.TabIndex = 67;
			this.TX3.TextBackColor = System.Drawing.SystemColors.Window;
			this.TX3.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TX3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TX3.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// TY3
			// 
			this.TY3.DefaultColor = System.Drawing.Color.Blue;
			this.TY3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TY3.EditValue = 0;
			this.TY3.Location = new System.Drawing.Point(53, 40);
			this.TY3.Name = CAM2D2STR.TY3;
			this.TY3.Size = new System.Drawing.Size(119, 24);
			this.TY3.SuffixMode = true;
			this.TY3.TabIndex = 68;
			this.TY3.TextBackColor = System.Drawing.SystemColors.Window;
			this.TY3.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TY3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TY3.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label10
			// 
			this.label10.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label10.Location = new System.Drawing.Point(9, 64);
			this.label10.Name = CAM2D2STR.Label10;
			this.label10.Size = new System.Drawing.Size(38, 20);
			this.label10.TabIndex = 151;
			this.label10.Text = CAM2D2STR.LabelZ;
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TZ3
			// 
			this.TZ3.DefaultColor = System.Drawing.Color.Blue;
			this.TZ3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TZ3.EditValue = 0;
			this.TZ3.Location = new System.Drawing.Point(53, 64);
			this.TZ3.Name = CAM2D2STR.TZ3;
			this.TZ3.Size = new System.Drawing.Size(119, 24);
			this.TZ3.SuffixMode = true;
			this.TZ3.TabIndex = 69;
			this.TZ3.TextBackColor = System.Drawing.SystemColors.Window;
			this.TZ3.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TZ3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TZ3.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label11
			// 
			this.label11.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label11.Location = new System.Drawing.Point(9, 40);
			this.label11.Name = CAM2D2STR.Label11;
			this.label11.Size = new System.Drawing.Size(38, 20);
			this.label11.TabIndex = 150;
			this.label11.Text = CAM2D2STR.LabelY;
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox7
			// 
			this.groupBox7.Controls.Add(this.label12);
			this.groupBox7.Controls.Add(this.TX2);
			this.groupBox7.Controls.Add(this.TY2);
			this.groupBox7.Controls.Add(this.label13);
			this.groupBox7.Controls.Add(this.TZ2);
			this.groupBox7.Controls.Add(this.label14);
			this.groupBox7.Location = new System.Drawing.Point(6, 118);
			this.groupBox7.Name = CAM2D2STR.GroupBox7;
			this.groupBox7.Size = new System.Drawing.Size(182, 93);
			this.groupBox7.TabIndex = 156;
			this.groupBox7.TabStop = false;
			this.groupBox7.Text = CAM2D2STR.Point2Group;
			// 
			// label12
			// 
			this.label12.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label12.Location = new System.Drawing.Point(6, 16);
			this.label12.Name = CAM2D2STR.Label12;
			this.label12.Size = new System.Drawing.Size(41, 20);
			this.label12.TabIndex = 149;
			this.label12.Text = CAM2D2STR.LabelX;
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TX2
			// 
			this.TX2.DefaultColor = System.Drawing.Color.Blue;
			this.TX2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TX2.EditValue = 0;
			this.TX2.Location = new System.Drawing.Point(53, 16);
			this.TX2.Name = CAM2D2STR.TX2;
			this.TX2.Size = new System.Drawing.Size(119, 24);
			this.TX2.SuffixMode = true;
			this.TX2.TabIndex = 67;
			this.TX2.TextBackColor = System.Drawing.SystemColors.Window;
			this.TX2.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TX2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TX2.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// TY2
			// 
			this.TY2.DefaultColor = System.Drawing.Color.Blue;
			this.TY2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TY2.EditValue = 0;
			this.TY2.Location = new System.Drawing.Point(53, 40);
			this.TY2.Name = CAM2D2STR.TY2;
			this.TY2.Size = new System.Drawing.Size(119, 24);
			this.TY2.SuffixMode = true;
			this.TY2.TabIndex = 68;
			this.TY2.TextBackColor = System.Drawing.SystemColors.Window;
			this.TY2.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TY2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TY2.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label13
			// 
			this.label13.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label13.Location = new System.Drawing.Point(9, 64);
			this.label13.Name = CAM2D2STR.Label13;
			this.label13.Size = new System.Drawing.Size(38, 20);
			this.label13.TabIndex = 151;
			this.label13.Text = CAM2D2STR.LabelZ;
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TZ2
			// 
			this.TZ2.DefaultColor = System.Drawing.Color.Blue;
			this.TZ2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TZ2.EditValue = 0;
			this.TZ2.Location = new System.Drawing.Point(53, 64);
			this.TZ2.Name = CAM2D2STR.TZ2;
			this.TZ2.Size = new System.Drawing.Size(119, 24);
			this.TZ2.SuffixMode = true;
			this.TZ2.TabIndex = 69;
			this.TZ2.TextBackColor = System.Drawing.SystemColors.Window;
			this.TZ2.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TZ2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TZ2.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label14
			// 
			this.label14.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label14.Location = new System.Drawing.Point(9, 40);
			this.label14.Name = CAM2D2STR.Label14;
			this.label14.Size = new System.Drawing.Size(38, 20);
			this.label14.TabIndex = 150;
			this.label14.Text = CAM2D2STR.LabelY;
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox8
			// 
			this.groupBox8.Controls.Add(this.label16);
			this.groupBox8.Controls.Add(this.TX1);
			this.groupBox8.Controls.Add(this.TY1);
			this.groupBox8.Controls.Add(this.label17);
			this.groupBox8.Controls.Add(this.TZ1);
			this.groupBox8.Controls.Add(this.label18);
			this.groupBox8.Location = new System.Drawing.Point(6, 19);
			this.groupBox8.Name = CAM2D2STR.GroupBox8;
			this.groupBox8.Size = new System.Drawing.Size(182, 93);
			this.groupBox8.TabIndex = 155;
			this.groupBox8.TabStop = false;
			this.groupBox8.Text = CAM2D2STR.Point1Group;
			// 
			// label16
			// 
			this.label16.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label16.Location = new System.Drawing.Point(6, 16);
			this.label16.Name = CAM2D2STR.Label16;
			this.label16.Size = new System.Drawing.Size(41, 20);
			this.label16.TabIndex = 149;
			this.label16.Text = CAM2D2STR.LabelX;
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TX1
			// 
			this.TX1.DefaultColor = System.Drawing.Color.Blue;
			this.TX1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TX1.EditValue = 0;
			this.TX1.Location = new System.Drawing.Point(53, 16);
			this.TX1.Name = CAM2D2STR.TX1;
			this.TX1.Size = new System.Drawing.Size(119, 24);
			this.TX1.SuffixMode = true;
			this.TX1.TabIndex = 67;
			this.TX1.TextBackColor = System.Drawing.SystemColors.Window;
			this.TX1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TX1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TX1.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// TY1
			// 
			this.TY1.DefaultColor = System.Drawing.Color.Blue;
			this.TY1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TY1.EditValue = 0;
			this.TY1.Location = new System.Drawing.Point(53, 40);
			this.TY1.Name = CAM2D2STR.TY1;
			this.TY1.Size = new System.Drawing.Size(119, 24);
			this.TY1.SuffixMode = true;
			this.TY1.TabIndex = 68;
			this.TY1.TextBackColor = System.Drawing.SystemColors.Window;
			this.TY1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TY1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TY1.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label17
			// 
			this.label17.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label17.Location = new System.Drawing.Point(9, 64);
			this.label17.Name = CAM2D2STR.Label17;
			this.label17.Size = new System.Drawing.Size(38, 20);
			this.label17.TabIndex = 151;
			this.label17.Text = CAM2D2STR.LabelZ;
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TZ1
			// 
			this.TZ1.DefaultColor = System.Drawing.Color.Blue;
			this.TZ1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TZ1.EditValue = 0;
			this.TZ1.Location = new System.Drawing.Point(53, 64);
			this.TZ1.Name = CAM2D2STR.TZ1;
			this.TZ1.Size = new System.Drawing.Size(119, 24);
			this.TZ1.SuffixMode = true;
			this.TZ1.TabIndex = 69;
			this.TZ1.TextBackColor = System.Drawing.SystemColors.Window;
			this.TZ1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TZ1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TZ1.Validated += new System.EventHandler(this.X1_Validated);
			// 
			// label18
			// 
			this.label18.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label18.Location = new System.Drawing.Point(9, 40);
			this.label18.Name = CAM2D2STR.Label18;
			this.label18.Size = new System.Drawing.Size(38, 20);
			this.label18.TabIndex = 150;
			this.label18.Text = CAM2D2STR.LabelY;
			this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// button5
			// 
			this.button5.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button5.Location = new System.Drawing.Point(230, 333);
			this.button5.Name = CAM2D2STR.Button5;
			this.button5.Size = new System.Drawing.Size(75, 23);
			this.button5.TabIndex = 159;
			this.button5.Text = CAM2D2STR.Cancel;
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// button4
			// 
			this.button4.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button4.Location = new System.Drawing.Point(149, 333);
			this.button4.Name = CAM2D2STR.Button4;
			this.button4.Size = new System.Drawing.Size(75, 23);
			this.button4.TabIndex = 158;
			this.button4.Text = CAM2D2STR.Ok;
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// Adjust3PForm
			// 
			this.AcceptButton = this.button4;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button5;
			this.ClientSize = new System.Drawing.Size(454, 363);
			this.Controls.Add(this.button5);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = CAM2D2STR.Self;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = CAM2D2STR.Adjust3P;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Adjust3PForm_FormClosed);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox7.ResumeLayout(false);
			this.groupBox8.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Disposed in Dispose, which checks it for null first, because InitializeComponent here
		/// does not assign it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label15;
		/// <summary>
		/// The coordinate editors X1 to Z3 hold the source points and TX1 to TZ3 hold the targets.
		/// Each one is set to millimetre edit units and inch US units, and shares the X1_Validated
		/// handler.
		/// </summary>
		private UniEdit X1;
		private UniEdit Y1;
		private System.Windows.Forms.Label label2;
		private UniEdit Z1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label6;
		private UniEdit X3;
		private UniEdit Y3;
		private System.Windows.Forms.Label label7;
		private UniEdit Z3;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label3;
		private UniEdit X2;
		private UniEdit Y2;
		private System.Windows.Forms.Label label4;
		private UniEdit Z2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Label label9;
		private UniEdit TX3;
		private UniEdit TY3;
		private System.Windows.Forms.Label label10;
		private UniEdit TZ3;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Label label12;
		private UniEdit TX2;
		private UniEdit TY2;
		private System.Windows.Forms.Label label13;
		private UniEdit TZ2;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.Label label16;
		private UniEdit TX1;
		private UniEdit TY1;
		private System.Windows.Forms.Label label17;
		private UniEdit TZ1;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button4;
		/// <summary>
		/// The three pick buttons are public, unlike the other controls. Each one picks one source
		/// point only.
		/// </summary>
		public System.Windows.Forms.Button PickP3;
		public System.Windows.Forms.Button PickP2;
		public System.Windows.Forms.Button PickP1;
	}
}
