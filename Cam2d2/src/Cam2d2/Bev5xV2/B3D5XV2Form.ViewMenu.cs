/*
 * Builds the display menu that the "..." button at the right end of the command line opens, and
 * handles each of its items. The menu is rebuilt on every click, so each check mark is read fresh
 * from the form's flags, the viewport document's accuracy level, and BevAPI's ortho and snap
 * settings. Most handlers flip one flag and then either call BevAPI.UpdateVisibility or invalidate
 * the viewport so the change is redrawn. The accuracy handlers also regenerate curved entities.
 * The remaining handlers place the window on load, pass key releases to the viewport and translate
 * tooltips as they pop up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using GuppyGUI;
using ad;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;

namespace Cam2d2.Bev5xV2
{
  public partial class B3D5XV2Form : Form, IHelpIDOverride
  {
    /// <summary>
    /// Each click builds a new ContextMenuStrip, so no menu state is kept between openings and
    /// every check mark reflects the current settings.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      ContextMenuStrip m = new ContextMenuStrip();
      // Items are marked only by their check state, since none is given an image.
      m.ShowCheckMargin = true;
      m.ShowImageMargin = false;

      List<ToolStripItem> t = new List<ToolStripItem>();
      // Each item wires its click straight to a handler below. Some captions get a prefix from ajm
      // before the LTF text.
      ToolStripMenuItem miFlatMode = new ToolStripMenuItem(LTF.FlatMode, null, FlatModeClicked);
      ToolStripMenuItem miTransparent = new ToolStripMenuItem(ajm.wlt() + LTF.Transparent, null, TransparentClicked);
      ToolStripMenuItem miSaveView = new ToolStripMenuItem(ajm.wlu() + LTF.SaveView, null, SaveViewClicked);
      ToolStripMenuItem miRestoreView = new ToolStripMenuItem(ajm.wlv() + LTF.RestoreView, null, RestoreViewClicked);
      ToolStripMenuItem miClosestView = new ToolStripMenuItem(ajm.wlw() + LTF.ClosestView, null, ClosestViewClicked);
      ToolStripMenuItem miSketchView = new ToolStripMenuItem(ajm.wlx() + LTF.SketchView, null, SketchViewClicked);
      ToolStripMenuItem miModelVisible = new ToolStripMenuItem(ajm.wly() + LTF.ModelVisible, null, ModelVisibleClicked);
      ToolStripMenuItem miToolpathsVisible = new ToolStripMenuItem(ajm.wlz() + LTF.ToolpathsVisible, null, ToolpathsVisibleClicked);
      ToolStripMenuItem miCurvesVisible = new ToolStripMenuItem(ajm.wma() + LTF.CurvesVisible, null, CurvesVisibleCLicked);
      ToolStripMenuItem miRapidsVisible = new ToolStripMenuItem(LTF.RapidsVisible, null, RapidsVisibleClicked);
      ToolStripMenuItem miGridVisible = new ToolStripMenuItem(LTF.GridVisible, null, GridVisibleCLicked);
      ToolStripMenuItem miZeroVisible = new ToolStripMenuItem(LTF.ZeroPointVisible, null, ZeroVisibleCLicked);
      ToolStripMenuItem miDataPointsVisible = new ToolStripMenuItem(LTF.DataPointsVisible, null, DataPointsVisibleCLicked);
      ToolStripMenuItem miTableVisible = new ToolStripMenuItem(LTF.TableVisible, null, TableVisibleClicked);
      ToolStripMenuItem miFixtureVisible = new ToolStripMenuItem(LTF.FixtureVisible, null, FixtureVisibleClicked);
      ToolStripMenuItem miMeshFaceSelection = new ToolStripMenuItem(LTF.MeshFaceSelection, null, MeshFaceSelectionClicked);
      ToolStripMenuItem miOrtho = new ToolStripMenuItem(ajm.wmb() + LTF.Ortho, null, OrthoClicked);
      ToolStripMenuItem miSnap = new ToolStripMenuItem(ajm.wmc() + LTF.ObjectSnap, null, SnapClicked);
      ToolStripMenuItem miPerspective = new ToolStripMenuItem(LTF.PerspectiveProjection, null, PerspectiveClicked);
      ToolStripMenuItem miOrthographic = new ToolStripMenuItem(LTF.OrthographicProjection, null, OrthographicClicked);
      // The three accuracy items behave as one choice: each handler writes a fixed level of 0, 1
      // or 2, and the checks below compare against those same values.
      ToolStripMenuItem miAccNormal = new ToolStripMenuItem(LTF.DisplayAccuracyNormal, null, DisplayClickedN);
      ToolStripMenuItem miAccHigh = new ToolStripMenuItem(LTF.DisplayAccuracyHigh, null, DisplayClickedH);
      ToolStripMenuItem miAccXHigh = new ToolStripMenuItem(LTF.DisplayAccuracyExtraHigh, null, DisplayClickedX);
      miFlatMode.Checked = FlatMode;
      miTransparent.Checked = ShowTransparent;
      miModelVisible.Checked = VisibleSurfaces;
      miToolpathsVisible.Checked = VisibleToolpaths;
      miCurvesVisible.Checked = VisibleCurves;
      miRapidsVisible.Checked = VisibleRapids;
      miFixtureVisible.Checked = VisibleFixture;
      miGridVisible.Checked = VisibleGrid;
      miZeroVisible.Checked = VisibleZeroPoint;
      miMeshFaceSelection.Checked = MeshFaceSelection;
      miDataPointsVisible.Checked = VisibleDataPoints;
      // Accuracy is read from the viewport document cast to MyDesignDocument. With DisplayAccuracy
      // 1, only the High item is checked.
      miAccNormal.Checked = (BevAPI.Viewport.Document as MyDesignDocument).DisplayAccuracy == 0;
      miAccHigh.Checked = (BevAPI.Viewport.Document as MyDesignDocument).DisplayAccuracy == 1;
      miAccXHigh.Checked = (BevAPI.Viewport.Document as MyDesignDocument).DisplayAccuracy == 2;
      miTableVisible.Checked = VisibleTable;
      miOrtho.Checked = BevAPI.Ortho;
      miSnap.Checked = BevAPI.UseObjectSnap;
      // Perspective and Orthographic both derive from the one ShowPerspective flag, so exactly one
      // of them is checked.
      miPerspective.Checked = ShowPerspective;
      miOrthographic.Checked = ShowPerspective == false;

      // While a command is active, flat mode cannot be switched. The item is still listed, only
      // disabled.
      if (CommandActive)
        miFlatMode.Enabled = false;

      // The order of adds is the menu order. Separators split it into groups: flat mode;
      // transparency and accuracy; views; visibility; ortho and snap; projection.
      t.Add(miFlatMode);
      t.Add(new ToolStripSeparator());
      t.Add(miTransparent);
      t.Add(miAccNormal);
      t.Add(miAccHigh);
      t.Add(miAccXHigh);
      t.Add(new ToolStripSeparator());
      t.Add(miSaveView);
      t.Add(miRestoreView);
      t.Add(miClosestView);
      t.Add(miSketchView);
      t.Add(new ToolStripSeparator());
      t.Add(miModelVisible);
      t.Add(miToolpathsVisible);
      t.Add(miCurvesVisible);
      t.Add(miRapidsVisible);
      t.Add(miGridVisible);
      t.Add(miZeroVisible);
      t.Add(miDataPointsVisible);
      t.Add(miTableVisible);
      t.Add(miFixtureVisible);
      t.Add(miMeshFaceSelection);
      t.Add(new ToolStripSeparator());
      t.Add(miOrtho);
      t.Add(miSnap);
      t.Add(new ToolStripSeparator());
      t.Add(miPerspective);
      t.Add(miOrthographic);
      foreach (ToolStripItem mi in t) m.Items.Add(mi);
      // The menu is anchored at the button's origin (0,0) and opens upward and to the left, since
      // the button sits at the bottom right of the window.
      m.Show(BottomRightButton, new Point(), ToolStripDropDownDirection.AboveLeft);
    }

    private void MeshFaceSelectionClicked(object sender, EventArgs e)
    {
      // Only the flag flips; this handler requests no redraw.
      MeshFaceSelection = !MeshFaceSelection;
    }

    /// <summary>
    /// The three accuracy handlers differ only in the level they write here.
    /// </summary>
    private void DisplayClickedN(object sender, EventArgs e)
    {
      (BevAPI.Viewport.Document as MyDesignDocument).DisplayAccuracy = 0;
      // A non-modal notice stays up while curved entities are rebuilt at the new level. It is
      // disposed only after the viewport has been invalidated.
      Window w = BevAPI.ShowNonModalInfo(LTF.Regenerate, "Please wait...");
      // This regeneration applies the new level to existing curved entities. Without it, only the
      // stored number would change.
      BevAPI.Viewport.Entities.RegenAllCurved();
      BevAPI.Invalidate();
      w.Dispose();
    }
    private void DisplayClickedH(object sender, EventArgs e)
    {
      (BevAPI.Viewport.Document as MyDesignDocument).DisplayAccuracy = 1;
      Window w = BevAPI.ShowNonModalInfo(LTF.Regenerate, "Please wait...");
      BevAPI.Viewport.Entities.RegenAllCurved();
      BevAPI.Invalidate();
      w.Dispose();
    }
    private void DisplayClickedX(object sender, EventArgs e)
    {
      (BevAPI.Viewport.Document as MyDesignDocument).DisplayAccuracy = 2;
      Window w = BevAPI.ShowNonModalInfo(LTF.Regenerate, "Please wait...");
      BevAPI.Viewport.Entities.RegenAllCurved();
      BevAPI.Invalidate();
      w.Dispose();
    }

    /// <summary>
    /// Fixture, curves, rapids, toolpaths and model share one pattern: flip the flag, then call
    /// BevAPI.UpdateVisibility so the change reaches the display.
    /// </summary>
    private void FixtureVisibleClicked(object sender, EventArgs e)
    {
      VisibleFixture = !VisibleFixture;
      BevAPI.UpdateVisibility();
    }

    private void TableVisibleClicked(object sender, EventArgs e)
    {
      VisibleTable = !VisibleTable;
      // The table is grid 3 of the first viewport, and its Visible follows the flag directly. That
      // grid must exist; InitializeComponent creates four grids for this purpose.
      viewportLayout1.Viewports[0].Grids[3].Visible = VisibleTable;
      BevAPI.Invalidate();
    }

    private void FlatModeClicked(object sender, EventArgs e)
    {
      ToggleFlatMode();
    }
    private void TransparentClicked(object sender, EventArgs e)
    {
      ToggleTransparency();
    }

    /// <summary>
    /// Unlike the other toggles, this item opens the ObjectSnapForm dialog modally. Its check mark
    /// only shows BevAPI.UseObjectSnap as it stood when the menu was built.
    /// </summary>
    private void SnapClicked(object sender, EventArgs e)
    {
      // The using block disposes the dialog once ShowDialog returns.
      using (ObjectSnapForm f = new ObjectSnapForm())
        f.ShowDialog();
    }
    private void OrthoClicked(object sender, EventArgs e)
    {
      // The ortho setting is kept in BevAPI rather than on the form.
      BevAPI.Ortho = !BevAPI.Ortho;
    }
    private void OrthographicClicked(object sender, EventArgs e)
    {
      // The flag is set first, and the projection is derived from it, so the flag and the camera
      // agree.
      ShowPerspective = false;
      viewportLayout1.ActiveViewport.Camera.ProjectionMode = ShowPerspective ? projectionType.Perspective : projectionType.Orthographic;
      // Near and far planes are adjusted for the new projection before the redraw.
      viewportLayout1.AdjustNearAndFarPlanes();
      viewportLayout1.Invalidate();
    }
    private void PerspectiveClicked(object sender, EventArgs e)
    {
      ShowPerspective = true;
      viewportLayout1.ActiveViewport.Camera.ProjectionMode = ShowPerspective ? projectionType.Perspective : projectionType.Orthographic;
      viewportLayout1.AdjustNearAndFarPlanes();
      viewportLayout1.Invalidate();
    }
    private void GridVisibleCLicked(object sender, EventArgs e)
    {
      VisibleGrid = !VisibleGrid;
      // The plain grid is grid 0 of the first viewport.
      viewportLayout1.Viewports[0].Grids[0].Visible = VisibleGrid;
      viewportLayout1.Invalidate();
    }
    private void ZeroVisibleCLicked(object sender, EventArgs e)
    {
      // Zero point and data points only change their flag before the viewport is redrawn.
      VisibleZeroPoint = !VisibleZeroPoint;
      viewportLayout1.Invalidate();
    }
    private void DataPointsVisibleCLicked(object sender, EventArgs e)
    {
      VisibleDataPoints = !VisibleDataPoints;
      viewportLayout1.Invalidate();
    }
    private void CurvesVisibleCLicked(object sender, EventArgs e)
    {
      VisibleCurves = !VisibleCurves;
      BevAPI.UpdateVisibility();
    }

    private void RapidsVisibleClicked(object sender, EventArgs e)
    {
      VisibleRapids = !VisibleRapids;
      BevAPI.UpdateVisibility();
    }
    private void ToolpathsVisibleClicked(object sender, EventArgs e)
    {
      VisibleToolpaths = !VisibleToolpaths;
      BevAPI.UpdateVisibility();
    }

    private void ModelVisibleClicked(object sender, EventArgs e)
    {
      VisibleSurfaces = !VisibleSurfaces;
      BevAPI.UpdateVisibility();
    }

    private void SketchViewClicked(object sender, EventArgs e)
    {
      SnapSketchPlane();
    }

    private void ClosestViewClicked(object sender, EventArgs e)
    {
      SnapCamera();
    }

    private void RestoreViewClicked(object sender, EventArgs e)
    {
      // With no saved view, restoring falls back to the Top view. Otherwise it uses the view
      // stored by Save View.
      if (viewportLayout1.SavedView == null)
        viewportLayout1.SetView(viewType.Top, true, false);
      else
        viewportLayout1.RestoreView(viewportLayout1.SavedView);
      viewportLayout1.Invalidate();
    }

    private void SaveViewClicked(object sender, EventArgs e)
    {
      // SaveView writes into the layout's SavedView field, which RestoreViewClicked checks for
      // null.
      viewportLayout1.SaveView(out viewportLayout1.SavedView);
      BevAPI.ShowTempMessage("Saved current view.", 400);
    }

    private void toolStrip1_MouseEnter(object sender, EventArgs e)
    {
      // Gives the options strip focus as soon as the pointer enters it.
      toolStrip1.Focus();
    }

    private void viewportLayout1_ErrorOccurred(object sender, Workspace.ErrorOccurredEventArgs args)
    {

    }

    private void B3D5XV2Form_Load(object sender, EventArgs e)
    {
      // primary is 0 when the main form's screen is the primary one. In that case this window is
      // maximized there; otherwise CoreAPI maximizes it on the secondary monitor.
      int primary = Screen.FromControl(Program.MainForm).Primary ? 0 : 1;
      if (primary == 0)
        WindowState = FormWindowState.Maximized;
      else
        CoreAPI.MaximizeToSecondaryMonitor(this);
    }

    private void B3D5XV2Form_KeyUp(object sender, KeyEventArgs e)
    {
      // Because KeyPreview is set, key releases reach the form even when a child control has
      // focus. The key code and its Control, Shift and Alt states are packed into a ShortKey for
      // the viewport.
      ShortKey s = new ShortKey(e.KeyCode, e.Modifiers.HasFlag(Keys.Control), e.Modifiers.HasFlag(Keys.Shift), e.Modifiers.HasFlag(Keys.Alt));
      viewportLayout1.EventKeyUp(s);
      return;
    }

    private void B3D5XV2Form_FormClosed(object sender, FormClosedEventArgs e)
    {

    }

    private void viewportLayout1_MouseClick(object sender, MouseEventArgs e)
    {

    }

    private void toolTip1_Popup(object sender, PopupEventArgs e)
    {
      // The handler unsubscribes while it replaces the tooltip text with its translation, then
      // resubscribes. This keeps the SetToolTip call from running this handler again.
      toolTip1.Popup -= toolTip1_Popup;
      string ts = toolTip1.GetToolTip(e.AssociatedControl);
      toolTip1.SetToolTip(e.AssociatedControl, Translator.GetString(ts));
      toolTip1.Popup += toolTip1_Popup;
    }

    protected override void Dispose(bool disposing)
    {
      // components owns the image list and the tooltip, so disposing it releases both together
      // with the form.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The window's controls: the viewport filling the window, below it the command line (the
    /// command name, its prompt, the options strip and the display menu button) and the info line.
    /// The image list holds the toolbar's images (blank placeholders of 32 by 32).
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.viewportLayout1 = new Bev5xViewport();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel5 = new System.Windows.Forms.Panel();
      this.panel6 = new System.Windows.Forms.Panel();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.Prompt = new System.Windows.Forms.Label();
      this.CommandLabel = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.BottomRightButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.Info = new System.Windows.Forms.Label();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel5.SuspendLayout();
      this.SuspendLayout();
      //
      // imageList1
      //
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
      for (int i = 0; i < 69; i++)
        this.imageList1.Images.Add(new System.Drawing.Bitmap(32, 32));
      //
      // viewportLayout1
      //
      this.viewportLayout1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.viewportLayout1.Name = "viewportLayout1";
      // One viewport with four grids: 0 the plain grid, 3 the table (the indices the form uses).
      this.viewportLayout1.Viewports.Add(new Viewport { Grids = new List<Grid> { new Grid(), new Grid(), new Grid(), new Grid() } });
      this.viewportLayout1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.viewportLayout1_MouseClick);
      this.viewportLayout1.ErrorOccurred += new Workspace.ErrorEventHandler(this.viewportLayout1_ErrorOccurred);
      //
      // panel5
      //
      this.panel5.Controls.Add(this.viewportLayout1);
      this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel5.Name = "panel5";
      //
      // CommandLabel
      //
      this.CommandLabel.AutoSize = true;
      this.CommandLabel.Dock = System.Windows.Forms.DockStyle.Left;
      this.CommandLabel.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
      this.CommandLabel.Name = "CommandLabel";
      this.CommandLabel.Padding = new System.Windows.Forms.Padding(3, 6, 3, 0);
      //
      // Prompt
      //
      this.Prompt.AutoSize = true;
      this.Prompt.Dock = System.Windows.Forms.DockStyle.Left;
      this.Prompt.Name = "Prompt";
      this.Prompt.Padding = new System.Windows.Forms.Padding(3, 6, 3, 0);
      //
      // toolStrip1
      //
      this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.MouseEnter += new System.EventHandler(this.toolStrip1_MouseEnter);
      //
      // BottomRightButton
      //
      this.BottomRightButton.Dock = System.Windows.Forms.DockStyle.Fill;
      this.BottomRightButton.Name = "BottomRightButton";
      this.BottomRightButton.Text = "...";
      this.BottomRightButton.Click += new System.EventHandler(this.button1_Click);
      //
      // panel6
      //
      this.panel6.Controls.Add(this.BottomRightButton);
      this.panel6.Dock = System.Windows.Forms.DockStyle.Right;
      this.panel6.Name = "panel6";
      this.panel6.Size = new System.Drawing.Size(32, 30);
      //
      // panel1
      //
      this.panel1.Controls.Add(this.toolStrip1);
      this.panel1.Controls.Add(this.panel6);
      this.panel1.Controls.Add(this.Prompt);
      this.panel1.Controls.Add(this.CommandLabel);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(1200, 30);
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Dock = System.Windows.Forms.DockStyle.Left;
      this.label1.Name = "label1";
      this.label1.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
      //
      // Info
      //
      this.Info.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Info.Name = "Info";
      this.Info.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
      //
      // panel2
      //
      this.panel2.Controls.Add(this.Info);
      this.panel2.Controls.Add(this.label1);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(1200, 22);
      //
      // toolTip1
      //
      this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
      //
      // B3D5XV2Form
      //
      this.ClientSize = new System.Drawing.Size(1200, 800);
      this.Controls.Add(this.panel5);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.panel2);
      this.KeyPreview = true;
      this.Name = "B3D5XV2Form";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Load += new System.EventHandler(this.B3D5XV2Form_Load);
      this.Shown += new System.EventHandler(this.Form1_Shown);
      this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.B3D5XV2Form_KeyUp);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.B3D5XV2Form_FormClosed);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel5.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
