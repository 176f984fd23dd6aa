/*
 * Shows a modal 3D preview of a machining head in an Eyeshot design control. The user turns its
 * major and minor axes by dragging in the view, by the two wheels, by typed values, by solving for
 * a chosen tool direction, or by following directions streamed over UDP. Axis changes go through
 * RedrawEyeshot, which transforms the head model, updates the angle labels and redraws the scene;
 * timer steps are redrawn only once they add up to more than 0.1 degree. In link mode a pool
 * thread receives directions, solves them on the UI thread into targets LinkA/LinkB, and a 10 ms
 * UI timer steps rmaj/rmin toward them. Apply shows the dialog and hands back the construction
 * rotation index chosen in Head2Rotation.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq;
using devDept.Geometry;
using Cam2d2.Sim3d2;
using Cam2d2.Bev5xV2;
using System.Net;
using Color = System.Drawing.Color;
using Point = devDept.Eyeshot.Entities.Point;
using ad;
using Strings = DALVEREX.DORROTRA.Strings;

namespace Cam2d2
{
  public class HeadPreviewForm : Form
  {
    /// <summary>
    /// Head definition this form previews; it supplies the name, axis lines and angle limits used
    /// throughout.
    /// </summary>
    HeadDefinition h;
    /// <summary>
    /// Simulation head drawn into model1; it is created in HeadPreviewForm_Load, not the
    /// constructor, so it is null until the form loads.
    /// </summary>
    HeadUni head;

    /// <summary>
    /// Entities added to model1 by UpdateAxis and UpdateCompass, kept so that the next call can
    /// remove exactly them.
    /// </summary>
    List<Entity> AxisEnts = new List<Entity>();
    List<Entity> CompassEnts = new List<Entity>();
    /// <summary>
    /// Current major and minor axis angles in degrees. Every input path writes these, and
    /// RedrawEyeshot and the link code read them. They are never wrapped, so they can run past 360.
    /// </summary>
    double rmaj;
    double rmin;

    /// <summary>
    /// Cursor x from the last mouse move; drag distance is measured against it.
    /// </summary>
    int mousex;
    int mousey;
    /// <summary>
    /// Third angle passed to TransformEyeshotModel. Only Shift-drag changes it, and button2 does
    /// not reset it.
    /// </summary>
    double daxis;
    Machine2 mac;
    /// <summary>
    /// Construction rotation index 0..3, matching the four Head2Rotation items; Apply reads it back
    /// after the dialog closes.
    /// </summary>
    public int rot;
    /// <summary>
    /// Chooses which folder prefix the PNG snapshot and the mesh files are saved under.
    /// </summary>
    bool stat;
    /// <summary>
    /// UI timer that exists only while link mode is on; EndLINK stops it and sets it back to null.
    /// </summary>
    System.Windows.Forms.Timer movetimer = null;
    /// <summary>
    /// Target major/minor angles in degrees that the solver writes and Movetimer_Tick moves toward.
    /// They start at 0.
    /// </summary>
    double LinkA;
    double LinkB;
    Random linkrnd = new Random();

    /// <summary>
    /// Besides holding the receive task, a non-null value is the run flag that UDPReceive checks on
    /// each pass.
    /// </summary>
    Task linktask = null;

    /// <summary>
    /// Largest step in degrees per timer tick; at 10 ms per tick, the default of 8 allows up to 800
    /// degrees per second.
    /// </summary>
    double minstep = 8;

    static UdpClient udpServer = null;

    DALVEREX.Genamo.Vector3d udpdir = new Vector3d(0, 0, -1);
    Line udpline = null;

    private System.ComponentModel.IContainer components = null;
    private devDept.Eyeshot.Control.Design model1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button button1;
    private DALVEREX.DORROTRA.UniLabel Minor;
    private DALVEREX.DORROTRA.UniLabel Major;
    private System.Windows.Forms.Button button2;
    private DALVEREX.DORROTRA.UniLabel Tilt;
    private System.Windows.Forms.Button button3;
    private System.Windows.Forms.Button button4;
    private System.Windows.Forms.ToolTip toolTip1;
    private Cam2d2.Tube.WheelControl MinorWheel;
    private Cam2d2.Tube.WheelControl MajorWheel;
    private System.Windows.Forms.CheckBox checkBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox Head2Rotation;
    private System.Windows.Forms.CheckBox checkBox2;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox Tools;
    private DALVEREX.DORROTRA.UniLabel CB;
    private DALVEREX.DORROTRA.UniLabel CA;
    private System.Windows.Forms.CheckBox checkBox3;

    /// <summary>
    /// Only stores the arguments and sets up the viewport; head is built later in Load because it
    /// needs the finished control.
    /// </summary>
    public HeadPreviewForm(HeadDefinition h, Machine2 mac, int rot, bool stat)
    {
      InitializeComponent();
      this.stat = stat;
      this.rot = rot;
      this.mac = mac;
      // Middle pans, right rotates and Ctrl+middle zooms, which leaves a plain left drag free for
      // turning axes in model1_MouseMove.
      model1.Viewports[0].Pan.MouseButton = new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, modifierKeys.None);
      model1.Viewports[0].Rotate.MouseButton = new devDept.Eyeshot.Control.MouseButton(MouseButtons.Right, modifierKeys.None);
      model1.Viewports[0].Zoom.MouseButton = new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, modifierKeys.Ctrl);
      model1.Viewports[0].ToolBar.Visible = false;

      model1.MouseDoubleClick += Model1_MouseDoubleClick;
      model1.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
      // The strip is emptied each time it opens, so the right-click used for rotating brings up no
      // menu entries.
      model1.ContextMenuStrip.Opening += ((sender, e) => { model1.ContextMenuStrip.Items.Clear(); });
      this.h = h;
      model1.ActiveViewport.Background.TopColor = System.Drawing.Color.FromArgb(70, 100, 100);
      model1.ActiveViewport.Background.BottomColor = System.Drawing.Color.FromArgb(0, 0, 0);
      model1.ActiveViewport.Background.StyleMode = devDept.Graphics.backgroundStyleType.BottomToTop;
      model1.CompileUserInterfaceElements();
      model1.Invalidate();
    }

    private void Model1_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Middle)
      {
        model1.BoundingBox.OverrideSceneExtents = false;
        // Regenerating before the fit makes the extents reflect the head's current transform.
        model1.Entities.Regen();
        model1.ZoomFit();
        model1.BoundingBox.OverrideSceneExtents = true;
      }
    }

    private void ZoomFit()
    {
      model1.BoundingBox.OverrideSceneExtents = false;
      model1.Entities.Regen();
      model1.ZoomFit();
      model1.BoundingBox.OverrideSceneExtents = true;

    }

    /// <summary>
    /// Shows the preview as a modal dialog and returns the construction rotation the user picked
    /// through rot.
    /// </summary>
    public static void Apply(HeadDefinition h, Machine2 mac, ref int rot, bool stat = false)
    {
      // The form is disposed only after rot is read back, so the value set by
      // Head2Rotation_SelectedIndexChanged is still available.
      using (HeadPreviewForm hpf = new HeadPreviewForm(h, mac, rot, stat))
      {
        hpf.ShowDialog();
        rot = hpf.rot;
      }
    }

    private void HeadPreviewForm_Load(object sender, EventArgs e)
    {
      this.Text = h.Name;
      head = new Cam2d2.Sim3d2.HeadUni(model1, mac, false, h);
      head.CuttingOn = false;
      // Changing SelectedIndex from its initial -1 raises Head2Rotation_SelectedIndexChanged,
      // which sets the construction rotation, draws axes and calls RedrawEyeshot. That is why head
      // must exist before this line. A rot outside 0..3 makes the ComboBox throw.
      Head2Rotation.SelectedIndex = rot;
      model1.Entities.Regen();
      model1.SetView(viewType.Dimetric);
      model1.ZoomFit();
      // After the first fit, the scene extents are fixed to a ±2000 box, so later regens do not
      // rescale the view. ZoomFit and a middle double-click turn the override off briefly to fit
      // the real geometry.
      model1.BoundingBox.OverrideSceneExtents = true;
      model1.BoundingBox.Min = new Point3D(-2000, -2000, -2000);
      model1.BoundingBox.Max = new Point3D(2000, 2000, 2000);
      model1.ActiveViewport.Camera.NearPlaneDistanceFactor = .0001;
    }

    private void RedrawEyeshot()
    {
      // The wheels work in radians and the labels in degrees, so the same angle is converted for
      // each.
      MajorWheel.Value = rmaj * Calc.Deg2Rad;
      MinorWheel.Value = rmin * Calc.Deg2Rad;

      Major.Value = rmaj;
      Minor.Value = rmin;
      // Angles outside the head's configured limits are shown in red. A major axis that can rotate
      // without limit is never flagged.
      Major.ForeColor = (rmaj < h.MajorMin || rmaj > h.MajorMax) ? Color.Red : Color.Black;
      Minor.ForeColor = (rmin < h.MinorMin || rmin > h.MinorMax) ? Color.Red : Color.Black;
      if (h.MajorInfinite)
        Major.ForeColor = Color.Black;

      Major.Refresh();
      Minor.Refresh();

      // The transform has to run before UpdateConstraints and GetToolVector, so that the
      // constraints and the vector read from it reflect the new axis angles.
      head.TransformEyeshotModel(0, 0, 0, rmaj, rmin, daxis, 0, 0);

      head.UpdateConstraints();

      // The tool vector is negated here, so a head at rest that points straight down gives a tilt
      // of 0. CA repeats the same tilt, and CB is the azimuth of the vector's XY projection in
      // degrees.
      var tv = -head.GetToolVector(rmaj, rmin);
      Tilt.Value = tv.Angle(-Vector3d.ZAxis) * Calc.Rad2Deg;
      CA.Value = tv.Angle(-Vector3d.ZAxis) * Calc.Rad2Deg;
      var tvxy = new Vector2d(tv.x, tv.y);
      CB.Value = tvxy.Angle * Calc.Rad2Deg;

      Tilt.Refresh();

      // Regen rebuilds the transformed entities; Refresh then repaints at once rather than waiting
      // for a later paint.
      model1.Entities.Regen();
      model1.Refresh();
    }

    private void model1_MouseMove(object sender, MouseEventArgs e)
    {
      // Axis dragging is disabled while any action mode such as SelectByPick is active, so picking
      // a part does not also turn the head.
      if (model1.ActionMode != actionType.None)
      {
        base.OnMouseMove(e);
        return;
      }

      if (e.Button == MouseButtons.Left)
      {

        // Left-dragging changes an axis by one degree per horizontal pixel: Ctrl turns the minor
        // axis, Shift turns daxis, and no modifier turns the major axis. Ctrl takes priority over
        // Shift.
        var p1 = (ModifierKeys & Keys.Shift) == Keys.Shift;
        var p2 = (ModifierKeys & Keys.Control) == Keys.Control;
        // For example, a drag 15 pixels to the left with no key held gives dx = -15, and rmaj
        // drops by 15 degrees.
        var dx = e.X - mousex;
        if (p2)
        {
          rmin += dx;
        }
        else if (p1)
        {
          daxis += dx;
        }
        else if (!p2 && !p1)
        {
          rmaj += dx;
        }
        RedrawEyeshot();
      }

      // The position is updated on every move, even when no button is down, so the first drag step
      // is measured from where the cursor actually was.
      mousex = e.X;
      mousey = e.Y;

    }


    private void button1_Click(object sender, EventArgs e)
    {
      // Renders a 560x560 image of the current view. The path depends only on stat and h.Name, so
      // saving again for the same head writes to the same file.
      var bitmap = model1.RenderToBitmap(new Size(560, 560), false, true);
      var file = CoreAPI.PathShared + Strings.Fwi() + h.Name + Strings.Fwj();
      if (stat)
        file = CoreAPI.PathShared + Strings.Fwk() + h.Name + Strings.Fwj();
      bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
    }

    private void button2_Click(object sender, EventArgs e)
    {
      // Only the major and minor angles return to zero; daxis and any link targets are left as
      // they are.
      rmaj = 0;
      rmin = 0;
      RedrawEyeshot();
    }

    private void button3_Click(object sender, EventArgs e)
    {
      // The next pick raises model1_SelectionChanged, which opens the colour dialog; Escape in
      // model1_KeyDown leaves this mode without recolouring.
      model1.ActionMode = actionType.SelectByPick;
    }

    private void model1_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Escape)
      {
        model1.ActionMode = actionType.None;
        model1.Entities.ClearSelection();
        model1.Invalidate();
      }
    }

    /// <summary>
    /// Recolouring applies only while SelectByPick mode is on, which button3 turns on. Only block
    /// references are recoloured; the colour is also written into every entity of the referenced
    /// block, and the existing alpha is kept.
    /// </summary>
    private void model1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Outside pick mode the handler returns at once, so later selection changes are ignored
      // here, including any from the clearing below once ActionMode has been reset.
      if (model1.ActionMode == actionType.None)
        return;
      using (ColorDialog c = new ColorDialog())
      {
        if (c.ShowDialog() == DialogResult.OK)
        {

          foreach (var sell in e.AddedItems)
          {
            if (sell.Item is Entity ent)
            {
              if (ent is BlockReference br)
              {
                br.ColorMethod = colorMethodType.byEntity;
                br.Color = Color.FromArgb(ent.Color.A, c.Color);
                // Entities inside a block are shared by every reference to that block, so the new
                // colour shows wherever the block is inserted.
                foreach (var ent2 in model1.Blocks[br.BlockName].Entities)
                {
                  ent2.Color = Color.FromArgb(ent.Color.A, c.Color);
                  ent2.ColorMethod = colorMethodType.byEntity;
                }
              }
            }
          }
        }
      }
      // Pick mode ends whether the dialog was confirmed or cancelled, so each button3 press
      // recolours at most once.
      model1.ActionMode = actionType.None;
      model1.Entities.ClearSelection();
      model1.Invalidate();
    }

    private void button4_Click(object sender, EventArgs e)
    {
      // Writes one mesh file per head unit, and units that have no Mesh entities are skipped. The
      // folder prefix depends on stat, the same way the snapshot in button1_Click does.
      foreach (var u in head.Units)
      {
        var ml = new List<Mesh>();
        foreach (var ent in u.Block.Entities)
          if (ent is Mesh msh)
            ml.Add(msh);
        if (ml.Count > 0)
        {
          if (stat)
            SaveMeshModel.Save(CoreAPI.PathShared + Strings.Fwk() + h.Name + Strings.Drl() + u.Name + Strings.Fun(), ml);
          else
            SaveMeshModel.Save(CoreAPI.PathShared + Strings.Fwi() + h.Name + Strings.Drl() + u.Name + Strings.Fun(), ml);
        }
      }
      // The message is shown after the loop even when no unit had any mesh to save.
      MessageBox.Show(Strings.Fwl());
    }

    private void MajorWheel_ValueChanged(object sender, EventArgs e)
    {
      // The wheel reports radians; RedrawEyeshot writes the converted value back to the wheel and
      // the label.
      rmaj = MajorWheel.Value * Calc.Rad2Deg;
      RedrawEyeshot();
    }

    private void MinorWheel_ValueChanged(object sender, EventArgs e)
    {
      rmin = MinorWheel.Value * Calc.Rad2Deg;
      RedrawEyeshot();
    }

    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
      // The same check box both draws the axis lines and makes the parts see-through, so the lines
      // are visible inside the model.
      UpdateAxis();
      UpdateTransparency(checkBox1.Checked);
    }

    /// <summary>
    /// An alpha of 100 makes the parts see-through so the axis lines drawn by UpdateAxis stay
    /// visible. One named block is left out and keeps its alpha.
    /// </summary>
    private void UpdateTransparency(bool transparent)
    {
      // Only the alpha changes; each entity keeps its RGB, so colours picked through button3
      // survive toggling.
      int alpha = transparent ? 100 : 255;

      foreach (var block in model1.Blocks)
      {
        if (block.Name != Strings.Fwm())
        {
          foreach (var ent in block.Entities)
          {
            ent.Color = System.Drawing.Color.FromArgb(alpha, ent.Color.R, ent.Color.G, ent.Color.B);
          }
        }
      }

      model1.Invalidate();
    }

    /// <summary>
    /// Removes the previously added axis entities first, so that toggling or rotating never leaves
    /// duplicate lines. Each axis is drawn 1000 units long from its start, with the head's
    /// construction rotation applied.
    /// </summary>
    private void UpdateAxis()
    {
      foreach (var ent in AxisEnts)
      {
        model1.Entities.Remove(ent);
      }
      AxisEnts.Clear();

      if (checkBox1.Checked)
      {
        var l = new Line3d(h.MajorAxis);
        l = new Line3d(l.Start, l.Start + l.Direction * 1000);
        Line lm = new Line(l.Start.x, l.Start.y, l.Start.z, l.End.x, l.End.y, l.End.z);
        lm.LineWeightMethod = colorMethodType.byEntity;
        lm.LineWeight = 3;
        // Only the construction rotation is applied, not the current major and minor angles, so
        // these lines stay put while the axes are turned.
        lm.TransformBy(head.ConstructionRotation);
        AxisEnts.Add(lm);
        model1.Entities.Add(lm, System.Drawing.Color.Blue);

        // A point of size 12 marks where each axis starts, in the same colour as its line: blue
        // for major, red for minor.
        Point pt = new Point(lm.StartPoint, 12);
        AxisEnts.Add(pt);
        model1.Entities.Add(pt, System.Drawing.Color.Blue);

        l = new Line3d(h.MinorAxis1);
        l = new Line3d(l.Start, l.Start + l.Direction * 1000);
        Line lm2 = new Line(l.Start.x, l.Start.y, l.Start.z, l.End.x, l.End.y, l.End.z);
        lm2.LineWeightMethod = colorMethodType.byEntity;
        lm2.LineWeight = 3;
        lm2.TransformBy(head.ConstructionRotation);

        AxisEnts.Add(lm2);
        model1.Entities.Add(lm2, System.Drawing.Color.Red);

        Point pt2 = new Point(lm2.StartPoint, 12);
        AxisEnts.Add(pt2);
        model1.Entities.Add(pt2, System.Drawing.Color.Red);
      }

      model1.Invalidate();

    }

    private void Head2Rotation_SelectedIndexChanged(object sender, EventArgs e)
    {
      // rot is updated so that Apply returns the choice. The head rotation has to be set before
      // UpdateAxis and RedrawEyeshot, because both read it.
      rot = Head2Rotation.SelectedIndex;
      head.SetConstructionRotation(Head2Rotation.SelectedIndex);
      UpdateAxis();
      RedrawEyeshot();
    }

    private void checkBox2_CheckedChanged(object sender, EventArgs e)
    {
      // Either way the scene is redrawn afterwards, so the labels match the angles at which link
      // mode started or stopped.
      if (checkBox2.Checked)
        StartLINK();
      else
        EndLINK();
      RedrawEyeshot();
    }

    /// <summary>
    /// Clearing linktask only asks the receive loop to stop. It does not close the socket or cancel
    /// a Receive that is still blocking.
    /// </summary>
    private void EndLINK()
    {
      linktask = null;
      // The static UDP client stays open and bound here; a later StartLINK reuses it.
      movetimer.Stop();
      movetimer = null;
    }

    private void StartLINK()
    {
      // A new timer is made on each start, and its Tick handler is attached to it alone, so
      // stopping and starting does not stack handlers.
      movetimer = new System.Windows.Forms.Timer();
      movetimer.Interval = 10;
      movetimer.Tick += Movetimer_Tick;
      movetimer.Start();
      // The UDP client is static and bound to port 11000 when first needed. It is reused by later
      // StartLINK calls and by other instances of this form until a form with the link on closes,
      // because binding the port a second time would fail.
      if (udpServer == null)
      {
        udpServer = new UdpClient(11000);
      }
      // Task.Start schedules UDPReceive on the thread pool, so the blocking Receive never holds up
      // the UI thread.
      linktask = new Task(UDPReceive);
      linktask.Start();
    }

    /// <summary>
    /// Runs on a pool thread started by StartLINK and loops until EndLINK sets linktask to null;
    /// the loop only sees that after Receive returns, so it exits after the next datagram arrives,
    /// or at once when closing the form closes the socket. Each datagram is solved on the UI
    /// thread, which writes LinkA and LinkB for the UI timer.
    /// </summary>
    private void UDPReceive()
    {
      // A local copy is taken so that FormClosing setting udpServer to null cannot cause a null
      // reference here. Closing the client instead makes Receive throw, and the handlers below end
      // the loop.
      var server = udpServer;
      while (linktask != null)
      {
        // Receive overwrites this endpoint with the sender's address, which the loop does not use.
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 11000);
        byte[] receiveBytes;
        try
        {
          receiveBytes = server.Receive(ref RemoteIpEndPoint);
        }
        catch (ObjectDisposedException)
        {
          return;
        }
        catch (SocketException)
        {
          return;
        }
        // A datagram is used only if it splits into exactly three comma-separated fields that all
        // parse as invariant-culture numbers, so "11.15" needs a dot whatever the locale. Anything
        // else is dropped without a message.
        string receiveString = Encoding.ASCII.GetString(receiveBytes);
        //Example: 11.152358,-6.08613,-3.574336
        string[] receiveVals = receiveString.Split(',');
        if (receiveVals.Length == 3)
        {
          var d0 = double.TryParse(receiveVals[0], System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out var x);
          var d1 = double.TryParse(receiveVals[1], System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out var y);
          var d2 = double.TryParse(receiveVals[2], System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out var z);

          if (d0 && d1 && d2)
          {
            // The solve runs on the UI thread through BeginInvoke because it reads rmaj, rmin and
            // Head2Rotation and writes LinkA and LinkB, which Movetimer_Tick uses on that thread.
            // The lambda captures this datagram's x, y and z.
            BeginInvoke(new Action(() =>
            {
            // X is negated before solving, so an incoming "1,0,-1" is solved as the direction
            // (-1,0,-1) after normalizing.
            var v = new Vector3d(-x, y, z);
            v.Normalize();
            var r = Head2Rotation.SelectedIndex;
            double v3addrot = 0;
            if (r == 1)
              v3addrot = 90;
            else if (r == 2)
              v3addrot = 180;
            else if (r == 3)
              v3addrot = 270;
            // Undoes the head's construction rotation chosen in Head2Rotation (index 0..3 maps to
            // 0, 90, 180, 270 degrees) so the solver works in the head's own frame.
            v.RotateZ(-v3addrot * Calc.Deg2Rad);

            var r1 = h.MajorAxis.Direction;
            var r2 = h.MinorAxis1.Direction;
            // The solver returns two axis solutions: p[0]/p[1] and p[2]/p[3] (major, minor). When
            // it returns false the last target is kept and the head keeps moving toward it.
            if (BevelToolSolver2.CalcVectorRotation(r1, r2, v, out var p))
            {
              // Angles are normalised while still in radians and only then turned into degrees for
              // AngleDiff.
              p[0] = Calc.NormalizeAngle(p[0]);
              p[1] = Calc.NormalizeAngle(p[1]);
              p[2] = Calc.NormalizeAngle(p[2]);
              p[3] = Calc.NormalizeAngle(p[3]);
              p[0] *= Calc.Rad2Deg;
              p[1] *= Calc.Rad2Deg;
              p[2] *= Calc.Rad2Deg;
              p[3] *= Calc.Rad2Deg;

              // Each axis gets the shortest signed move from its current angle to each solution,
              // so x2/y2 belong to the first solution and xy2/yx2 to the second.
              var x2 = AngleDiff(rmaj, p[0]);
              var xy2 = AngleDiff(rmaj, p[2]);

              var y2 = AngleDiff(rmin, p[1]);
              var yx2 = AngleDiff(rmin, p[3]);


              // Chooses the solution whose larger single-axis move is smaller. For example, moves
              // of (10, 40) against (30, 20) score 40 against 30, so the second solution is taken.
              var kamout = Math.Max(Math.Abs(x2), Math.Abs(y2));
              var kamout2 = Math.Max(Math.Abs(xy2), Math.Abs(yx2));

              // On a tie the first solution, p[0]/p[1], is kept.
              if (kamout <= kamout2)
              {
                // The target is the current angle plus the shortest signed difference, not the raw
                // solver angle, so the head never winds the long way round across the 0/360 seam.
                LinkA = rmaj + x2;
                LinkB = rmin + y2;
              }
              else
              {
                LinkA = rmaj + xy2;
                LinkB = rmin + yx2;
              }
            }
            }));
          }
        }
      }
    }

    /// <summary>
    /// Moves both axes toward LinkA/LinkB by at most minstep degrees per 10 ms tick. The step on
    /// the axis with the smaller gap is scaled so that both axes arrive together. For example, with
    /// gaps dx=20, dy=5 and minstep 8, the steps are 8 and 2.
    /// </summary>
    private void Movetimer_Tick(object sender, EventArgs e)
    {
      // Worked example: dx = -20 and dy = 5 give avdx = 20 and avdy = 5. stepdx is 8 and stepdy is
      // 5*8/20 = 2, and after the sign step rmaj moves by -8 and rmin by +2.
      var dx = LinkA - rmaj;
      var dy = LinkB - rmin;
      var avdx = Math.Abs(dx);
      var avdy = Math.Abs(dy);
      // When a gap is below minstep the step equals the gap. For dx = 3 and dy = 1 the steps are 3
      // and 1, so both axes land on the target exactly.
      var stepdx = Math.Min(minstep, avdx);
      var stepdy = Math.Min(minstep, avdy);

      // The avdx != 0 check keeps the division from hitting zero. When both gaps are zero, the
      // else branch is skipped as well and both steps stay 0.
      bool scaleY = avdx > avdy && avdx != 0;

      if (scaleY)
        stepdy = avdy * stepdx / avdx;
      else if (avdy != 0)
        stepdx = avdx * stepdy / avdy;

      if (dx < 0)
        stepdx = -stepdx;

      if (dy < 0)
        stepdy = -stepdy;

      // The timer keeps ticking once the targets are reached; the steps are then 0 and nothing is
      // redrawn.
      rmaj += stepdx;
      rmin += stepdy;
      // Redraws only when an axis has moved more than 0.1 degree since the last redraw, which
      // limits how often the scene is regenerated.
      if (Math.Abs(rmaj - oldmaj) > .1 || Math.Abs(rmin - oldmin) > .1)
      {
        RedrawEyeshot();
        oldmaj = rmaj;
        oldmin = rmin;
      }
    }

    /// <summary>
    /// Same solve-and-pick logic as UDPReceive, but it aims at a random downward direction instead
    /// of a received one.
    /// </summary>
    private void Linktimer_Tick(object sender, EventArgs e)
    {
      // The z component of -2 against x and y in [-1,1] keeps the random direction pointing
      // downward, within about 35 degrees of -Z.
      Vector3d v = new Vector3d(linkrnd.NextDouble() * 2 - 1, linkrnd.NextDouble() * 2 - 1, -2);
      v.Normalize();
      // A false result from the solver leaves LinkA and LinkB unchanged.
      if (BevelToolSolver2.CalcVectorRotation(h.MajorAxis.Direction, h.MinorAxis1.Direction, v, out var p))
      {

        p[0] = Calc.NormalizeAngle(p[0]);
        p[1] = Calc.NormalizeAngle(p[1]);
        p[2] = Calc.NormalizeAngle(p[2]);
        p[3] = Calc.NormalizeAngle(p[3]);
        p[0] *= Calc.Rad2Deg;
        p[1] *= Calc.Rad2Deg;
        p[2] *= Calc.Rad2Deg;
        p[3] *= Calc.Rad2Deg;

        var x2 = AngleDiff(rmaj, p[0]);
        var xy2 = AngleDiff(rmaj, p[2]);

        var y2 = AngleDiff(rmin, p[1]);
        var yx2 = AngleDiff(rmin, p[3]);


        var kamout = Math.Max(Math.Abs(x2), Math.Abs(y2));
        var kamout2 = Math.Max(Math.Abs(xy2), Math.Abs(yx2));
        // As in UDPReceive, a tie keeps the first solution, and targets are offsets from the
        // current angles, not raw solver angles.
        if (kamout <= kamout2)
        {
          LinkA = rmaj + x2;
          LinkB = rmin + y2;
        }
        else
        {
          LinkA = rmaj + xy2;
          LinkB = rmin + yx2;
        }
      }
    }

    /// <summary>
    /// Returns the signed shortest rotation in degrees from 'from' to 'to': CW comes out positive
    /// and CCW negative, whichever is smaller. For example, going from 350 to 10 returns the
    /// 20-degree path rather than the 340-degree one.
    /// </summary>
    private double AngleDiff(double from, double to)
    {
      from *= Calc.Deg2Rad;
      to *= Calc.Deg2Rad;
      var x = Calc.AngularDifferance(from, to, Direction.CW);
      var y = Calc.AngularDifferance(from, to, Direction.CCW);
      // When both directions are equally long, as from 0 to 180, the positive CW value is
      // returned.
      if (y < x)
        return -y * Calc.Rad2Deg;
      return x * Calc.Rad2Deg;
    }

    private void HeadPreviewForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (movetimer != null)
      {
        // Stopping the timer keeps it from moving the axes while the form is torn down.
        movetimer.Stop();
      }
      if (linktask != null)
      {
        linktask = null;
        // Closing the static client makes the blocking Receive in UDPReceive throw so the task
        // returns. Setting it to null lets the next StartLINK bind the port again.
        udpServer.Close();
        udpServer = null;
      }
    }

    /// <summary>
    /// Right-clicking the link toggle edits minstep, the largest per-tick step in degrees that
    /// Movetimer_Tick uses.
    /// </summary>
    private void checkBox2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        // minstep is edited in place and takes effect on the next timer tick.
        CoreAPI.GetDouble(ref minstep, Strings.Fiw());
      }
    }

    private void Tools_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Index 1 aims the head at a direction the user enters and takes the solver's first solution
      // as it is. Index 2 re-solves the current tool direction, negated as in RedrawEyeshot. Both
      // set rmaj and rmin directly, so the change is immediate and does not go through the link
      // timer.
      if (Tools.SelectedIndex == 1)
      {
        //vector from user
        var v = AngleDirVectorForm.GetFixedVector();
        v.Normalize();
        var r = Head2Rotation.SelectedIndex;
        double v3addrot = 0;
        if (r == 1)
          v3addrot = 90;
        else if (r == 2)
          v3addrot = 180;
        else if (r == 3)
          v3addrot = 270;
        v.RotateZ(-v3addrot * Calc.Deg2Rad);
        var r1 = h.MajorAxis.Direction;
        var r2 = h.MinorAxis1.Direction;
        if (BevelToolSolver2.CalcVectorRotation(r1, r2, v, out var p))
        {

          //convert back
          p[0] = Calc.NormalizeAngle(p[0]);
          p[1] = Calc.NormalizeAngle(p[1]);
          p[2] = Calc.NormalizeAngle(p[2]);
          p[3] = Calc.NormalizeAngle(p[3]);
          p[0] *= Calc.Rad2Deg;
          p[1] *= Calc.Rad2Deg;
          //move axis
          rmaj = p[0];
          rmin = p[1];
          RedrawEyeshot();

        }
      } else if (Tools.SelectedIndex == 2) {
        var v = -head.GetToolVector(rmaj, rmin);
        v.Normalize();
        var r = Head2Rotation.SelectedIndex;
        double v3addrot = 0;
        if (r == 1)
          v3addrot = 90;
        else if (r == 2)
          v3addrot = 180;
        else if (r == 3)
          v3addrot = 270;
        v.RotateZ(-v3addrot * Calc.Deg2Rad);
        var r1 = h.MajorAxis.Direction;
        var r2 = h.MinorAxis1.Direction;
        if (BevelToolSolver2.CalcVectorRotation(r1, r2, v, out var p))
        {

          //convert back
          p[0] = Calc.NormalizeAngle(p[0]);
          p[1] = Calc.NormalizeAngle(p[1]);
          p[2] = Calc.NormalizeAngle(p[2]);
          p[3] = Calc.NormalizeAngle(p[3]);
          p[0] *= Calc.Rad2Deg;
          p[1] *= Calc.Rad2Deg;
          p[2] *= Calc.Rad2Deg;
          p[3] *= Calc.Rad2Deg;

          var x2 = AngleDiff(rmaj, p[0]);
          var xy2 = AngleDiff(rmaj, p[2]);

          var y2 = AngleDiff(rmin, p[1]);
          var yx2 = AngleDiff(rmin, p[3]);


          var kamout = Math.Max(Math.Abs(x2), Math.Abs(y2));
          var kamout2 = Math.Max(Math.Abs(xy2), Math.Abs(yx2));
          // Here the comparison is the reverse of the one used in UDPReceive: the p[2]/p[3]
          // solution is taken when the first solution needs the smaller move.
          if (kamout <= kamout2)
          {
            rmaj = p[2];
            rmin = p[3];
          }
          else
          {
            rmaj = p[0];
            rmin = p[1];
          }
          // Folds the minor angle into the range (-180, 180], so for example 270 becomes -90.
          if (rmin > 180)
            rmin -= 360;
          RedrawEyeshot();
        }
      }
      // Resets the combo box to its first entry, so the same action can be picked again. This
      // re-enters the handler with index 0, which does nothing.
      Tools.SelectedIndex = 0;

    }

    private void Major_MouseDoubleClick(object sender, MouseEventArgs e)
    {

    }

    private void Minor_MouseDoubleClick(object sender, MouseEventArgs e)
    {

    }

    private void Major_DoubleClick(object sender, EventArgs e)
    {
      // The prompt starts from the wheel's value in degrees, which RedrawEyeshot keeps equal to
      // rmaj. A cancelled prompt leaves the angle unchanged.
      var maj = MajorWheel.Value * Calc.Rad2Deg;
      if (CoreAPI.GetDouble(ref maj, Strings.Fwn()) == DALVEREX.DORROTRA.InputResult.OK)
      {
        rmaj = maj;
        RedrawEyeshot();
      }
    }

    private void Minor_DoubleClick(object sender, EventArgs e)
    {
      var maj = MinorWheel.Value * Calc.Rad2Deg;
      if (CoreAPI.GetDouble(ref maj, Strings.Fwn()) == DALVEREX.DORROTRA.InputResult.OK)
      {
        // Same flow as Major_DoubleClick, applied to the minor angle and its wheel.
        rmin = maj;
        RedrawEyeshot();
      }
    }

    private void checkBox3_CheckedChanged(object sender, EventArgs e)
    {
      UpdateCompass();
    }

    /// <summary>
    /// Angles at the last timer-driven redraw. Movetimer_Tick compares against them to apply its
    /// 0.1-degree redraw threshold. They start at 0.
    /// </summary>
    double oldmaj;
    double oldmin;
    /// <summary>
    /// Removes the previous compass and, when the box is checked, draws at the origin a red circle
    /// of radius 100, two red 200-long lines along X and Y, and four blue labels at their ends. The
    /// labels reuse the four texts of the Head2Rotation items.
    /// </summary>
    private void UpdateCompass()
    {
      foreach (var ent in CompassEnts)
      {
        model1.Entities.Remove(ent);
      }
      CompassEnts.Clear();

      if (checkBox3.Checked)
      {
        Circle c = new Circle(0, 0, 0, 100);
        Line lx = new Line(0, -100, 0, 0, 100, 0);
        Line ly = new Line(-100, 0, 0, 100, 0, 0);
        Text tx = new Text(100, 0, Strings.Dmw(), 20);
        Text ty = new Text(0, 100, Strings.Fwo(), 20);
        Text tx2 = new Text(-100, 0, Strings.Fwp(), 20);
        Text ty2 = new Text(0, -100, Strings.Fwq(), 20);
        CompassEnts.Add(c);
        CompassEnts.Add(lx);
        CompassEnts.Add(ly);
        CompassEnts.Add(tx);
        CompassEnts.Add(ty);
        CompassEnts.Add(tx2);
        CompassEnts.Add(ty2);
        model1.Entities.Add(c, System.Drawing.Color.Red);
        model1.Entities.Add(lx, System.Drawing.Color.Red);
        model1.Entities.Add(ly, System.Drawing.Color.Red);
        model1.Entities.Add(tx, System.Drawing.Color.Blue);
        model1.Entities.Add(ty, System.Drawing.Color.Blue);
        model1.Entities.Add(tx2, System.Drawing.Color.Blue);
        model1.Entities.Add(ty2, System.Drawing.Color.Blue);
      }
      model1.Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
      // components holds the tooltip, which is released here along with the form.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the viewport, toolbar, grid and side panel and wires the control events. The Pan,
    /// Rotate and Zoom mouse buttons set here are replaced in the constructor right after this
    /// runs.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      var cancelButton = new devDept.Eyeshot.Control.CancelToolBarButton(Strings.Duv(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
      var progressBar = new devDept.Eyeshot.Control.ProgressBar(devDept.Eyeshot.Control.ProgressBar.styleType.Circular, 0, Strings.Fhi(), Color.Black, Color.Transparent, Color.Green, 1D, false, cancelButton, false, 0.1D, 0.333D, true);
      var renderedSettings = new devDept.Eyeshot.Control.DisplayModeSettingsRendered(true, devDept.Eyeshot.edgeColorMethodType.SingleColor, Color.Black, 1F, 2F, devDept.Eyeshot.silhouettesDrawingType.LastFrame, false, devDept.Graphics.shadowType.Realistic, null, true, true, 0.3F, devDept.Graphics.realisticShadowQualityType.High);
      var backgroundSettings = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.BottomToTop, Color.FromArgb(245, 245, 245), Color.DodgerBlue, Color.FromArgb(102, 163, 210), 0.75D, null, devDept.Eyeshot.colorThemeType.Auto, 0.33D);
      var camera = new devDept.Eyeshot.Camera(new Point3D(0D, 0D, 45.00000000000001D), 380D, new Quaternion(0.018434349666532526D, 0.03953259043497208D, 0.4222160228000619D, 0.9054451828447543D), devDept.Eyeshot.projectionType.Perspective, 40D, 6.069998046795028D, false, 0.001D);
      var homeButton = new devDept.Eyeshot.Control.HomeToolBarButton(Strings.Fhj(), devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
      var magnifyingGlassButton = new devDept.Eyeshot.Control.MagnifyingGlassToolBarButton(Strings.Fhk(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
      var zoomWindowButton = new devDept.Eyeshot.Control.ZoomWindowToolBarButton(Strings.Fhl(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
      var zoomButton = new devDept.Eyeshot.Control.ZoomToolBarButton(Strings.Fhm(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
      var panButton = new devDept.Eyeshot.Control.PanToolBarButton(Strings.Fhn(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
      var rotateButton = new devDept.Eyeshot.Control.RotateToolBarButton(Strings.Fho(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
      var zoomFitButton = new devDept.Eyeshot.Control.ZoomFitToolBarButton(Strings.Fhp(), devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
      var toolBar = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] { homeButton, magnifyingGlassButton, zoomWindowButton, zoomButton, panButton, rotateButton, zoomFitButton });
      var histogram = new devDept.Eyeshot.Control.Histogram(30, 80, Strings.Fwr(), Color.Blue, Color.Gray, Color.Black, Color.Red, Color.LightYellow, false, true, false, Strings.Fws());
      var grid = new devDept.Eyeshot.Control.Grid(new Point3D(-100D, -100D, 0D), new Point3D(100D, 100D, 0D), 10D, new Plane(new Point3D(0D, 0D, 0D), new Vector3D(0D, 0D, 1D)), Color.FromArgb(63, 128, 128, 128), Color.FromArgb(127, 255, 0, 0), Color.FromArgb(127, 0, 128, 0), false, false, false, false, 10, 100, 10, Color.FromArgb(127, 90, 90, 90), Color.Transparent, false, Color.FromArgb(12, 0, 0, 255));
      var originSymbol = new devDept.Eyeshot.Control.OriginSymbol(10, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new System.Drawing.Font(Strings.Dkf(), 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0), Color.Black, Color.Black, Color.Black, Color.Black, Color.Red, Color.Green, Color.Blue, Strings.Dzf(), Strings.Ffz(), Strings.Drs(), Strings.Fge(), false, null, false);
      var rotateSettings = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new Point3D(0D, 0D, 0D), false);
      var zoomSettings = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, false, 10, true);
      var panSettings = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, modifierKeys.Ctrl), 25, true);
      var navigationSettings = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, modifierKeys.None), new Point3D(-1000D, -1000D, -1000D), new Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
      var coordinateSystemIcon = new devDept.Eyeshot.Control.CoordinateSystemIcon(new System.Drawing.Font(Strings.Dkf(), 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0), Color.Black, Color.Black, Color.Black, Color.Black, Color.FromArgb(80, 80, 80), Color.FromArgb(80, 80, 80), Color.OrangeRed, Strings.Dzf(), Strings.Ffz(), Strings.Drs(), Strings.Fge(), true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, null, false);
      var viewCubeIcon = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, Color.FromArgb(255, 20, 147), true, Strings.Fhq(), Strings.Fhr(), Strings.Fhs(), Strings.Fht(), Strings.Fhu(), Strings.Fhv(), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, null, Color.White, Color.Black, 120, false, true, null, null, null, null, null, null, false, new Quaternion(0D, 0D, 0D, 1D), true);
      var viewport = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(967, 607), backgroundSettings, camera, new devDept.Eyeshot.Control.ToolBar[] { toolBar }, new devDept.Eyeshot.Control.Legend[0], histogram, devDept.Eyeshot.displayType.Rendered, true, false, false, false, new devDept.Eyeshot.Control.Grid[] { grid }, new devDept.Eyeshot.Control.OriginSymbol[] { originSymbol }, false, rotateSettings, zoomSettings, panSettings, navigationSettings, coordinateSystemIcon, viewCubeIcon, viewType.Trimetric);
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(HeadPreviewForm));
      this.model1 = new devDept.Eyeshot.Control.Design();
      this.panel1 = new System.Windows.Forms.Panel();
      this.checkBox3 = new System.Windows.Forms.CheckBox();
      this.CB = new DALVEREX.DORROTRA.UniLabel();
      this.CA = new DALVEREX.DORROTRA.UniLabel();
      this.label2 = new System.Windows.Forms.Label();
      this.Tools = new System.Windows.Forms.ComboBox();
      this.checkBox2 = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.Head2Rotation = new System.Windows.Forms.ComboBox();
      this.checkBox1 = new System.Windows.Forms.CheckBox();
      this.MinorWheel = new Cam2d2.Tube.WheelControl();
      this.MajorWheel = new Cam2d2.Tube.WheelControl();
      this.button4 = new System.Windows.Forms.Button();
      this.button3 = new System.Windows.Forms.Button();
      this.Tilt = new DALVEREX.DORROTRA.UniLabel();
      this.button2 = new System.Windows.Forms.Button();
      this.Minor = new DALVEREX.DORROTRA.UniLabel();
      this.Major = new DALVEREX.DORROTRA.UniLabel();
      this.button1 = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.model1)).BeginInit();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // model1
      // 
      this.model1.AntiAliasing = true;
      this.model1.AskForAntiAliasing = true;
      this.model1.Cursor = System.Windows.Forms.Cursors.Default;
      this.model1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.model1.Location = new System.Drawing.Point(0, 0);
      this.model1.Name = Strings.Fhw();
      this.model1.ProgressBar = progressBar;
      this.model1.Rendered = renderedSettings;
      this.model1.Size = new System.Drawing.Size(967, 607);
      this.model1.TabIndex = 0;
      this.model1.Text = Strings.Fhw();
      this.model1.Viewports.Add(viewport);
      this.model1.WaitCursorMode = devDept.Eyeshot.Control.waitCursorType.Automatic;
      this.model1.SelectionChanged += new devDept.Eyeshot.Control.Workspace.SelectionChangedEventHandler(this.model1_SelectionChanged);
      this.model1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.model1_KeyDown);
      this.model1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.model1_MouseMove);
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.checkBox3);
      this.panel1.Controls.Add(this.CB);
      this.panel1.Controls.Add(this.CA);
      this.panel1.Controls.Add(this.label2);
      this.panel1.Controls.Add(this.Tools);
      this.panel1.Controls.Add(this.checkBox2);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.Head2Rotation);
      this.panel1.Controls.Add(this.checkBox1);
      this.panel1.Controls.Add(this.MinorWheel);
      this.panel1.Controls.Add(this.MajorWheel);
      this.panel1.Controls.Add(this.button4);
      this.panel1.Controls.Add(this.button3);
      this.panel1.Controls.Add(this.Tilt);
      this.panel1.Controls.Add(this.button2);
      this.panel1.Controls.Add(this.Minor);
      this.panel1.Controls.Add(this.Major);
      this.panel1.Controls.Add(this.button1);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel1.Location = new System.Drawing.Point(0, 607);
      this.panel1.Name = Strings.Dkr();
      this.panel1.Size = new System.Drawing.Size(967, 54);
      this.panel1.TabIndex = 1;
      // 
      // checkBox3
      // 
      this.checkBox3.AutoSize = true;
      this.checkBox3.Location = new System.Drawing.Point(790, 25);
      this.checkBox3.Name = Strings.Fbc();
      this.checkBox3.Size = new System.Drawing.Size(94, 17);
      this.checkBox3.TabIndex = 139;
      this.checkBox3.Text = Strings.Fwt();
      this.checkBox3.UseVisualStyleBackColor = true;
      this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
      // 
      // CB
      // 
      this.CB.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CB.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
      this.CB.EditValue = 0D;
      this.CB.Location = new System.Drawing.Point(402, 33);
      this.CB.Margin = new System.Windows.Forms.Padding(0);
      this.CB.Name = Strings.Fwu();
      this.CB.Size = new System.Drawing.Size(40, 13);
      this.CB.SymbolText = Strings.Fwv();
      this.CB.TabIndex = 138;
      // 
      // CA
      // 
      this.CA.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CA.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
      this.CA.EditValue = 0D;
      this.CA.Location = new System.Drawing.Point(402, 19);
      this.CA.Margin = new System.Windows.Forms.Padding(0);
      this.CA.Name = Strings.Fww();
      this.CA.Size = new System.Drawing.Size(40, 13);
      this.CA.SymbolText = Strings.Fwx();
      this.CA.TabIndex = 137;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(516, 6);
      this.label2.Name = Strings.Dtj();
      this.label2.Size = new System.Drawing.Size(33, 13);
      this.label2.TabIndex = 136;
      this.label2.Text = Strings.Ebh();
      // 
      // Tools
      // 
      this.Tools.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.Tools.FormattingEnabled = true;
      this.Tools.Items.AddRange(new object[] { Strings.Dkb(), Strings.Fwy(), Strings.Fwz() });
      this.Tools.Location = new System.Drawing.Point(516, 25);
      this.Tools.Name = Strings.Ebh();
      this.Tools.Size = new System.Drawing.Size(143, 21);
      this.Tools.TabIndex = 135;
      this.Tools.SelectedIndexChanged += new System.EventHandler(this.Tools_SelectedIndexChanged);
      // 
      // checkBox2
      // 
      this.checkBox2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.checkBox2.Appearance = System.Windows.Forms.Appearance.Button;
      this.checkBox2.AutoSize = true;
      this.checkBox2.Location = new System.Drawing.Point(922, 28);
      this.checkBox2.Name = Strings.Dkv();
      this.checkBox2.Size = new System.Drawing.Size(40, 23);
      this.checkBox2.TabIndex = 134;
      this.checkBox2.Text = Strings.Fxa();
      this.checkBox2.UseVisualStyleBackColor = true;
      this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
      this.checkBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.checkBox2_MouseDown);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(664, 7);
      this.label1.Name = Strings.Dlb();
      this.label1.Size = new System.Drawing.Size(47, 13);
      this.label1.TabIndex = 133;
      this.label1.Text = Strings.Fxb();
      // 
      // Head2Rotation
      // 
      this.Head2Rotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.Head2Rotation.FormattingEnabled = true;
      this.Head2Rotation.Items.AddRange(new object[] { Strings.Dmw(), Strings.Fwo(), Strings.Fwp(), Strings.Fwq() });
      this.Head2Rotation.Location = new System.Drawing.Point(664, 25);
      this.Head2Rotation.Margin = new System.Windows.Forms.Padding(2);
      this.Head2Rotation.Name = Strings.Fxc();
      this.Head2Rotation.Size = new System.Drawing.Size(80, 21);
      this.Head2Rotation.TabIndex = 132;
      this.Head2Rotation.SelectedIndexChanged += new System.EventHandler(this.Head2Rotation_SelectedIndexChanged);
      // 
      // checkBox1
      // 
      this.checkBox1.AutoSize = true;
      this.checkBox1.Location = new System.Drawing.Point(790, 7);
      this.checkBox1.Name = Strings.Dkw();
      this.checkBox1.Size = new System.Drawing.Size(70, 17);
      this.checkBox1.TabIndex = 9;
      this.checkBox1.Text = Strings.Fxd();
      this.checkBox1.UseVisualStyleBackColor = true;
      this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // MinorWheel
      // 
      this.MinorWheel.Location = new System.Drawing.Point(302, 27);
      this.MinorWheel.Name = Strings.Fxe();
      this.MinorWheel.NormalizeAngle = false;
      this.MinorWheel.Size = new System.Drawing.Size(71, 15);
      this.MinorWheel.TabIndex = 8;
      this.MinorWheel.ValueChanged += new System.EventHandler(this.MinorWheel_ValueChanged);
      // 
      // MajorWheel
      // 
      this.MajorWheel.Location = new System.Drawing.Point(212, 27);
      this.MajorWheel.Name = Strings.Fxf();
      this.MajorWheel.NormalizeAngle = false;
      this.MajorWheel.Size = new System.Drawing.Size(71, 15);
      this.MajorWheel.TabIndex = 7;
      this.MajorWheel.ValueChanged += new System.EventHandler(this.MajorWheel_ValueChanged);
      // 
      // button4
      // 
      this.button4.Image = (System.Drawing.Image)resources.GetObject(Strings.Fxg());
      this.button4.Location = new System.Drawing.Point(95, 6);
      this.button4.Name = Strings.Dkt();
      this.button4.Size = new System.Drawing.Size(40, 40);
      this.button4.TabIndex = 6;
      this.toolTip1.SetToolTip(this.button4, Strings.Fxh());
      this.button4.UseVisualStyleBackColor = true;
      this.button4.Click += new System.EventHandler(this.button4_Click);
      // 
      // button3
      // 
      this.button3.Image = DALVEREX.DORROTRA.Glyphs.Color;
      this.button3.Location = new System.Drawing.Point(49, 6);
      this.button3.Name = Strings.Dku();
      this.button3.Size = new System.Drawing.Size(40, 40);
      this.button3.TabIndex = 5;
      this.toolTip1.SetToolTip(this.button3, Strings.Fxi());
      this.button3.UseVisualStyleBackColor = true;
      this.button3.Click += new System.EventHandler(this.button3_Click);
      // 
      // Tilt
      // 
      this.Tilt.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Tilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
      this.Tilt.EditValue = 0D;
      this.Tilt.Location = new System.Drawing.Point(402, 6);
      this.Tilt.Margin = new System.Windows.Forms.Padding(0);
      this.Tilt.Name = Strings.Fxj();
      this.Tilt.Size = new System.Drawing.Size(40, 13);
      this.Tilt.SymbolText = Strings.Fxk();
      this.Tilt.TabIndex = 4;
      // 
      // button2
      // 
      this.button2.Image = (System.Drawing.Image)resources.GetObject(Strings.Fxl());
      this.button2.Location = new System.Drawing.Point(141, 6);
      this.button2.Name = Strings.Dky();
      this.button2.Size = new System.Drawing.Size(40, 40);
      this.button2.TabIndex = 3;
      this.toolTip1.SetToolTip(this.button2, Strings.Fxm());
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // Minor
      // 
      this.Minor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Minor.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
      this.Minor.EditValue = 0D;
      this.Minor.Location = new System.Drawing.Point(302, 11);
      this.Minor.Margin = new System.Windows.Forms.Padding(0);
      this.Minor.Name = Strings.Fxn();
      this.Minor.Size = new System.Drawing.Size(52, 13);
      this.Minor.SymbolText = Strings.Fio();
      this.Minor.TabIndex = 2;
      this.toolTip1.SetToolTip(this.Minor, Strings.Fxo());
      this.Minor.DoubleClick += new System.EventHandler(this.Minor_DoubleClick);
      this.Minor.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Minor_MouseDoubleClick);
      // 
      // Major
      // 
      this.Major.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Major.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
      this.Major.EditValue = 0D;
      this.Major.Location = new System.Drawing.Point(212, 11);
      this.Major.Margin = new System.Windows.Forms.Padding(0);
      this.Major.Name = Strings.Fxp();
      this.Major.Size = new System.Drawing.Size(52, 13);
      this.Major.SymbolText = Strings.Fiq();
      this.Major.TabIndex = 1;
      this.toolTip1.SetToolTip(this.Major, Strings.Fxq());
      this.Major.DoubleClick += new System.EventHandler(this.Major_DoubleClick);
      this.Major.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Major_MouseDoubleClick);
      // 
      // button1
      // 
      this.button1.Image = (System.Drawing.Image)resources.GetObject(Strings.Fxr());
      this.button1.Location = new System.Drawing.Point(3, 6);
      this.button1.Name = Strings.Dlc();
      this.button1.Size = new System.Drawing.Size(40, 40);
      this.button1.TabIndex = 0;
      this.toolTip1.SetToolTip(this.button1, Strings.Fxs());
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // HeadPreviewForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(967, 661);
      this.Controls.Add(this.model1);
      this.Controls.Add(this.panel1);
      this.MinimizeBox = false;
      this.Name = Strings.Fxt();
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = Strings.Fxt();
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HeadPreviewForm_FormClosing);
      this.Load += new System.EventHandler(this.HeadPreviewForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.model1)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
