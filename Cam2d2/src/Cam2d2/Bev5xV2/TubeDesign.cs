/*
 * Runs a modal editor where a tube is defined and a list of hole and cutoff operations is built.
 * The tube can be circular, rectangular or a picked profile. The operations are previewed in four
 * viewports, and the finished tube is added to the main model, saved or exported. listBox1 holds
 * the working operations, and RecalculateTube rebuilds the solid from TubeDefinition by applying
 * them in list order, so failed ones are drawn red. Each operation kind has a hidden tab page
 * whose fields redraw a red preview on every change; OK turns the fields into an operation that
 * UpdateList appends, or puts in place of the selected entry when EditOperation is set. Picking a
 * hole or profile closes this dialog and the main form with a Response string. AddHole and
 * AddTubePoly fill CurTubeHole or CurTubePoly, which a later Shown of the same instance opens for
 * editing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public partial class TubeDesign : Form, DALVEREX.DORROTRA.IHelpIDOverride
    {
        /// <summary>
        /// Entities of the preview now drawn in viewportLayout1, either the red edit preview or the
        /// green copy of the selected entry. Every preview method removes these from the viewport
        /// before replacing the list; otherwise old previews would pile up on screen.
        /// </summary>
        private List<devDept.Eyeshot.Entities.Entity> Preview = new List<devDept.Eyeshot.Entities.Entity>();
        /// <summary>
        /// Solid built by the last RecalculateTube or TubeBtn_Click. It is kept so the next rebuild
        /// can remove it from the viewport first. The Ctrl path of button3_Click adds it to the
        /// main model as it is.
        /// </summary>
        devDept.Eyeshot.Entities.Solid Tube;
        /// <summary>
        /// Base tube parameters plus the saved operation list. While the dialog is open, the
        /// working list is listBox1, which is copied back into Operations only when saving or
        /// building the final tube.
        /// </summary>
        TubeData TubeDefinition;
        /// <summary>
        /// True until the first Shown event has finished. Later Shown events of the same instance
        /// take the branch that resumes a pick.
        /// </summary>
        private bool first = true;
        /// <summary>
        /// Set when an edit page was opened from an existing list entry, so UpdateList puts the
        /// result at the selected index instead of appending it. UpdateList clears it again.
        /// </summary>
        private bool EditOperation;
        /// <summary>
        /// Picked-profile hole being edited on tab page 2. Unlike the other kinds, it is changed in
        /// place by HPos_Validated, which is why restoreHole exists.
        /// </summary>
        TubeHole CurTubeHole;
        /// <summary>
        /// Puts back the values the stored picked hole had when its edit page was opened.
        /// </summary>
        private Action restoreHole;
        /// <summary>
        /// Tube profile chosen for tube type 2. When it is not null at a later Shown, the tube
        /// definition page is reopened.
        /// </summary>
        Poly2d CurTubePoly;

        /// <summary>
        /// Fixed help key reported through IHelpIDOverride for this form.
        /// </summary>
        public string HelpID
        {
            get
            {
                return "FRM_TubeDesign";
            }
        }

        public TubeDesign()
        {
            InitializeComponent();

            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

            // Overrides the designer's mouse bindings for the 3D viewport: middle button pans,
            // right button rotates, and Ctrl plus middle zooms. Its toolbar is hidden as well.
            viewportLayout1.Viewports[0].Pan.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.None);
            viewportLayout1.Viewports[0].Rotate.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Right, devDept.Eyeshot.Control.modifierKeys.None);
            viewportLayout1.Viewports[0].Zoom.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl);
            viewportLayout1.Viewports[0].ToolBar.Visible = false;

            // The other three viewports only get pan and zoom rebound the same way; their rotate
            // binding is left as set in InitializeComponent.
            viewportLayout1.Viewports[1].Pan.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.None);
            viewportLayout1.Viewports[1].Zoom.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl);
            viewportLayout1.Viewports[1].ToolBar.Visible = false;

            viewportLayout1.Viewports[2].Pan.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.None);
            viewportLayout1.Viewports[2].Zoom.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl);
            viewportLayout1.Viewports[2].ToolBar.Visible = false;

            viewportLayout1.Viewports[3].Pan.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.None);
            viewportLayout1.Viewports[3].Zoom.MouseButton =
                new devDept.Eyeshot.Control.MouseButton(MouseButtons.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl);
            viewportLayout1.Viewports[3].ToolBar.Visible = false;


            // An empty context menu replaces any viewport menu. Its items are cleared each time it
            // opens, so the viewport shows no menu entries of its own.
            viewportLayout1.ContextMenuStrip = new ContextMenuStrip();
            viewportLayout1.ContextMenuStrip.Opening += (_, __) =>
            {
                viewportLayout1.ContextMenuStrip.Items.Clear();
            };


        }


        /// <summary>
        /// Command entry point. It stops when the license pre-check fails. It keeps the new dialog
        /// in the shared static B3D5XV2Form.tfrm and blocks in ShowDialog until the dialog closes.
        /// </summary>
        [Command("DesignTube")]
        public static void DesignTube()
        {
            if (!CoreAPI.PreLicenseCheck("DesignTube"))
                return;

            BevAPI.SetCommand(LTF.Define);
            B3D5XV2Form.tfrm = new TubeDesign();

            B3D5XV2Form.tfrm.ShowDialog();

            return;
        }

        /// <summary>
        /// The first showing loads the tube and operations. Later showings of the same instance
        /// resume whatever pick caused the dialog to close: a tube profile first, otherwise a hole,
        /// otherwise they reset the tube type radio button when no profile is stored.
        /// </summary>
        private void TubeDesign_Shown(object sender, EventArgs e)
        {
            if (first)
            {

                // Flat buttons with a 1-pixel item height and fixed sizing leave the tab headers
                // effectively invisible. Pages are then switched only from code by index: 0 list,
                // 1 circular hole, 2 picked hole, 3 planar cutoff, 4 cylindrical cutoff, 5
                // rectangular hole, 6 tube.
                tabControl1.Appearance = TabAppearance.FlatButtons;
                tabControl1.ItemSize = new System.Drawing.Size(0, 1);
                tabControl1.SizeMode = TabSizeMode.Fixed;

                TubeDefinition = new TubeData();

                // The last working tube is reloaded from the data folder when present. Otherwise
                // the TubeData defaults are used.
                if (System.IO.File.Exists(CoreAPI.PathData + "chisa.cfn"))
                {
                    TubeDefinition.Load(CoreAPI.PathData + "chisa.cfn");
                }

                viewportLayout1.Entities.Clear();


                AddBaseTube();

                listBox1.Items.Clear();
                // Each loaded operation rebuilds its own stored preview against the loaded tube
                // before it is listed, so selecting it can show that preview at once.
                foreach (var op in TubeDefinition.Operations)
                {
                    op.UpdatePreview(TubeDefinition);
                    listBox1.Items.Add(op);
                }
                RecalculateTube();

                viewportLayout1.Viewports[0].SetView(devDept.Eyeshot.viewType.Home);
                viewportLayout1.Viewports[0].ZoomFit();

                viewportLayout1.Viewports[1].ZoomFit();
                viewportLayout1.Viewports[2].ZoomFit();
                viewportLayout1.Viewports[3].ZoomFit();


                // Selecting the first entry raises SelectedIndexChanged, which draws its stored
                // preview.
                if (listBox1.Items.Count > 0)
                    listBox1.SelectedIndex = 0;
            }
            else
            {
                if (CurTubePoly != null)
                {
                    tabControl1.SelectedTab = tabControl1.TabPages[6];
                    PreviewTube();
                }
                else if (CurTubeHole != null)
                {
                    // The viewport is rebuilt before the hole page opens so the tube reflects the
                    // current list. EditHole then draws the red preview of CurTubeHole on top.
                    AddBaseTube();
                    RecalculateTube();
                    EditHole(CurTubeHole);
                }
                else if (TubeDefinition.Poly == null)
                {
                    radioButton1.Checked = true;
                }
            }

            first = false;
        }

        /// <summary>
        /// Draws the reference geometry: a nearly transparent blue copy of the base tube (alpha 5)
        /// and a red dashed axis from x = 0 to x = Length along the X axis. The solid with
        /// operations applied is added separately by RecalculateTube.
        /// </summary>
        private void AddBaseTube()
        {
            var tube = TubeDefinition.CreateTube();
            viewportLayout1.Entities.Add(tube, Color.FromArgb(5, Color.Blue));

            var axis = new devDept.Eyeshot.Entities.Line(0, 0, 0, TubeDefinition.Length, 0, 0);

            // The dash pattern of 5 drawn and 5 skipped is registered only once by name, since
            // this method runs again on every rebuild.
            if (!viewportLayout1.LineTypes.Contains("AxisLineType"))
                viewportLayout1.LineTypes.Add("AxisLineType", new float[2] { 5, -5 });

            axis.LineTypeName = "AxisLineType";
            axis.LineTypeMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
            axis.LineWeight = 2;
            axis.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
            viewportLayout1.Entities.Add(axis, System.Drawing.Color.Red);
        }

        /// <summary>
        /// Finishes an edit page. With an operation, it stores the current red preview entities in
        /// it, appends it or puts it in place of the selected entry, and rebuilds the solid. With
        /// null, as used by every Cancel handler, it only redraws the selected entry's stored
        /// preview. In both cases the edit state is reset afterwards.
        /// </summary>
        void UpdateList(TubeOperation op)
        {
            if (op != null)
            {
                // The preview is copied into the operation before the list is changed, because
                // selecting the entry below redraws op.Preview through
                // listBox1_SelectedIndexChanged.
                op.Preview.Clear();
                op.Preview.AddRange(Preview);
                if (EditOperation)
                {
                    // Remove and insert at the same index keeps the position of the operation, and
                    // so its order of application in RecalculateTube. For example, editing entry 2
                    // of 4 leaves it third.
                    var i = listBox1.SelectedIndex;
                    listBox1.Items.RemoveAt(i);
                    listBox1.Items.Insert(i, op);
                    listBox1.SelectedIndex = i;
                }
                else
                {
                    listBox1.Items.Add(op);
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                }

                RecalculateTube();
            }
            else
            {
                UpdatePreview();
            }

            CurTubeHole = null;
            restoreHole = null;
            EditOperation = false;
        }

        /// <summary>
        /// Rebuilds the displayed solid from scratch: it starts from a fresh base tube and applies
        /// every listed operation in list order. Apply may replace the solid through ref. An
        /// operation whose Apply returns false stays in the list but is flagged invalid.
        /// </summary>
        private void RecalculateTube()
        {
            // The previous solid must be taken out of the viewport first, or each rebuild would
            // leave another copy on screen.
            if (Tube != null)
            {
                viewportLayout1.Entities.Remove(Tube);
            }
            Tube = TubeDefinition.CreateTube();

            foreach (var op in listBox1.Items)
            {


                (op as TubeOperation).Valid = true;
                if (!(op as TubeOperation).Apply(ref Tube, TubeDefinition))
                {
                    (op as TubeOperation).Valid = false;
                }
            }
            // Repaints the owner-drawn list so the new Valid flags take effect as red or normal
            // text.
            listBox1.Refresh();

            viewportLayout1.Entities.Add(Tube, 0, Color.Gray);
            viewportLayout1.Entities.Regen();
            viewportLayout1.Invalidate();
        }

        /// <summary>
        /// Starts a new circular hole with radius 20. When a hole of any kind is selected, its
        /// placement and through flag are copied so the new hole starts at the same spot. The
        /// radius is copied only from another circular hole. EditOperation stays false, so OK
        /// appends.
        /// </summary>
        private void CircularHoleBtn_Click(object sender, EventArgs e)
        {
            TubeCircularHole tch = new TubeCircularHole(20);

            if (listBox1.SelectedItem != null)
            {
                var h = listBox1.SelectedItem as TubeHole;
                if (h != null)
                {
                    tch.Pos = h.Pos;
                    tch.Rot = h.Rot;
                    tch.Tilt = h.Tilt;
                    tch.Offset = h.Offset;
                    tch.Through = h.Through;
                    if (h is TubeCircularHole)
                        tch.Radius = (h as TubeCircularHole).Radius;
                }
            }
            EditCircularHole(tch);

        }

        /// <summary>
        /// Loads the hole's values into tab page 1 and draws its preview. Edits never touch tch
        /// itself: the preview and OKCH_Click both build fresh objects from the fields, so Cancel
        /// needs no restore.
        /// </summary>
        private void EditCircularHole(TubeCircularHole tch)
        {
            Username.Text = tch.Name;
            Pos.Value = tch.Pos;
            Rot.Value = tch.Rot;
            Tilt.Value = tch.Tilt;
            Offset.Value = tch.Offset;
            Radius.Value = tch.Radius;
            CHThrough.Checked = tch.Through;

            tabControl1.SelectedTab = tabControl1.TabPages[1];

            CreateCircularHolePreview();
        }

        /// <summary>
        /// Same pattern as EditCircularHole for tab page 5. RotAxis goes to RCHoleRot, and X, Y and
        /// Fillet set the rectangle size and corner rounding.
        /// </summary>
        private void EditRectangularHole(TubeRectangularHole tch)
        {
            RCName.Text = tch.Name;
            RCPos.Value = tch.Pos;
            RCRot.Value = tch.Rot;
            RCTilt.Value = tch.Tilt;
            RCOffset.Value = tch.Offset;
            RCHoleRot.Value = tch.RotAxis;
            RCX.Value = tch.X;
            RCY.Value = tch.Y;
            RCFillet.Value = tch.Fillet;
            RCThrough.Checked = tch.Through;

            tabControl1.SelectedTab = tabControl1.TabPages[5];

            CreateRectangularHolePreview();
        }

        /// <summary>
        /// Fills tab page 2 for a picked-profile hole. The preview is built from CurTubeHole
        /// itself, not from the fields, so CurTubeHole must already be set by the caller.
        /// </summary>
        private void EditHole(TubeHole tch)
        {
            HName.Text = tch.Name;
            HPos.Value = tch.Pos;
            HRot.Value = tch.Rot;
            HTilt.Value = tch.Tilt;
            HOffset.Value = tch.Offset;
            HRotAxis.Value = tch.RotAxis;
            HThrough.Checked = tch.Through;

            tabControl1.SelectedTab = tabControl1.TabPages[2];

            CreateHolePreview();

        }

        private void EditPlanarCutoff(TubePlanarCutoff tch)
        {
            PCOName.Text = tch.Name;
            PCOPos.Value = tch.Pos;
            PCORot.Value = tch.Rot;
            PCOTilt.Value = tch.Tilt;
            PCOTrimEnd.Checked = tch.TrimEnd;

            tabControl1.SelectedTab = tabControl1.TabPages[3];

            CreatePlanarCutoffPreview();
        }

        private void EditCylindricalCutoff(TubeCylindricalCutoff tch)
        {
            CCOName.Text = tch.Name;
            CCOPos.Value = tch.Pos;
            CCORot.Value = tch.Rot;
            CCOTilt.Value = tch.Tilt;
            CCORadius.Value = tch.Radius;
            CCOOffset.Value = tch.Offset;
            CCOTrimEnd.Checked = tch.TrimEnd;

            tabControl1.SelectedTab = tabControl1.TabPages[4];

            CreateCylindricalCutoffPreview();
        }

        /// <summary>
        /// Builds a throwaway circular hole from the page 1 fields only to get its preview
        /// entities. It replaces any earlier preview and draws the new one in translucent red
        /// (alpha 50). The stored operation list is not changed.
        /// </summary>
        private void CreateCircularHolePreview()
        {
            var preview = new TubeCircularHole(Radius.Value);
            preview.Name = Username.Text;
            preview.Pos = Pos.Value;
            preview.Rot = Rot.Value;
            preview.Tilt = Tilt.Value;
            preview.Offset = Offset.Value;
            preview.Through = CHThrough.Checked;

            if (Preview.Count > 0)
            {
                foreach (var ent in Preview)
                {
                    viewportLayout1.Entities.Remove(ent);
                }

                Preview.Clear();
            }

            Preview = preview.CreatePreview(TubeDefinition);

            foreach (var ent in Preview)
            {
                viewportLayout1.Entities.Add(ent, 0, Color.FromArgb(50, Color.Red));
            }
            viewportLayout1.Invalidate();
        }

        private void CreateRectangularHolePreview()
        {
            var preview = new TubeRectangularHole(RCX.Value, RCY.Value, RCFillet.Value);
            preview.Name = RCName.Text;
            preview.Pos = RCPos.Value;
            preview.Rot = RCRot.Value;
            preview.Tilt = RCTilt.Value;
            preview.Offset = RCOffset.Value;
            preview.RotAxis = RCHoleRot.Value;
            preview.Through = RCThrough.Checked;

            if (Preview.Count > 0)
            {
                foreach (var ent in Preview)
                {
                    viewportLayout1.Entities.Remove(ent);
                }

                Preview.Clear();
            }

            Preview = preview.CreatePreview(TubeDefinition);

            foreach (var ent in Preview)
            {
                viewportLayout1.Entities.Add(ent, 0, Color.FromArgb(50, Color.Red));
            }
            viewportLayout1.Invalidate();
        }

        private void CreateHolePreview()
        {
            // Without a current hole there is nothing to draw, for example when a field of page 2
            // loses focus after the edit was finished.
            if (CurTubeHole == null)
                return;

            if (Preview.Count > 0)
            {
                foreach (var ent in Preview)
                {
                    viewportLayout1.Entities.Remove(ent);
                }

                Preview.Clear();
            }

            Preview = CurTubeHole.CreatePreview(TubeDefinition);

            foreach (var ent in Preview)
            {
                viewportLayout1.Entities.Add(ent, 0, Color.FromArgb(50, Color.Red));
            }
            viewportLayout1.Invalidate();
        }

        private void CreatePlanarCutoffPreview()
        {
            var preview = new TubePlanarCutoff();
            preview.Name = PCOName.Text;
            preview.Pos = PCOPos.Value;
            preview.Rot = PCORot.Value;
            preview.Tilt = PCOTilt.Value;
            preview.TrimEnd = PCOTrimEnd.Checked;

            if (Preview.Count > 0)
            {
                foreach (var ent in Preview)
                {
                    viewportLayout1.Entities.Remove(ent);
                }

                Preview.Clear();
            }

            Preview = preview.CreatePreview(TubeDefinition);

            foreach (var ent in Preview)
            {
                viewportLayout1.Entities.Add(ent, 0, Color.FromArgb(50, Color.Red));
            }
            viewportLayout1.Invalidate();
        }

        private void CreateCylindricalCutoffPreview()
        {
            var preview = new TubeCylindricalCutoff();
            preview.Radius = CCORadius.Value;
            preview.Name = CCOName.Text;
            preview.Pos = CCOPos.Value;
            preview.Rot = CCORot.Value;
            preview.Tilt = CCOTilt.Value;
            preview.Offset = CCOOffset.Value;
            preview.TrimEnd = CCOTrimEnd.Checked;

            if (Preview.Count > 0)
            {
                foreach (var ent in Preview)
                {
                    viewportLayout1.Entities.Remove(ent);
                }

                Preview.Clear();
            }

            Preview = preview.CreatePreview(TubeDefinition);

            foreach (var ent in Preview)
            {
                viewportLayout1.Entities.Add(ent, 0, Color.FromArgb(50, Color.Red));
            }
            viewportLayout1.Invalidate();
        }

        /// <summary>
        /// Creates a new operation from the fields rather than changing the one being edited;
        /// UpdateList puts it in place of the old entry when EditOperation is set. The page is
        /// switched before UpdateList so the list page is visible when its preview is redrawn.
        /// </summary>
        private void OKCH_Click(object sender, EventArgs e)
        {
            var tch = new TubeCircularHole(Radius.Value);
            tch.Name = Username.Text;
            tch.Pos = Pos.Value;
            tch.Rot = Rot.Value;
            tch.Tilt = Tilt.Value;
            tch.Offset = Offset.Value;
            tch.Through = CHThrough.Checked;

            viewportLayout1.Invalidate();

            tabControl1.SelectedTab = tabPage1;

            UpdateList(tch);


        }

        private void CancelCH_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabPage1;

            UpdateList(null);

        }

        private void CH_Validated(object sender, EventArgs e)
        {
            CreateCircularHolePreview();
        }

        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            EditOperations();
        }

        /// <summary>
        /// Opens the edit page that matches the selected operation's type. The rectangular and
        /// circular checks must come before TubeHole, because both are handled as TubeHole
        /// elsewhere in this form and would otherwise open the generic hole page.
        /// </summary>
        private void EditOperations()
        {
            var op = listBox1.SelectedItem as TubeOperation;
            if (op == null)
                return;

            if (op is TubeCircularHole)
            {
                EditOperation = true;
                EditCircularHole((op as TubeCircularHole));
            }
            else if (op is TubeRectangularHole)
            {
                EditOperation = true;
                EditRectangularHole(op as TubeRectangularHole);
            }
            else if (op is TubeHole)
            {
                EditOperation = true;
                // Picked holes are edited in place, so every editable value is captured in locals
                // now. CancelH_Click can then put them back through restoreHole.
                CurTubeHole = op as TubeHole;
                var h = CurTubeHole;
                var name = h.Name;
                var pos = h.Pos;
                var rot = h.Rot;
                var tilt = h.Tilt;
                var offset = h.Offset;
                var rotAxis = h.RotAxis;
                var through = h.Through;
                restoreHole = () =>
                {
                    h.Name = name;
                    h.Pos = pos;
                    h.Rot = rot;
                    h.Tilt = tilt;
                    h.Offset = offset;
                    h.RotAxis = rotAxis;
                    h.Through = through;
                };
                EditHole(CurTubeHole);
            }
            else if (op is TubePlanarCutoff)
            {
                EditOperation = true;
                EditPlanarCutoff(op as TubePlanarCutoff);

            }
            else if (op is TubeCylindricalCutoff)
            {
                EditOperation = true;
                EditCylindricalCutoff(op as TubeCylindricalCutoff);
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Replaces whatever preview is shown with the stored preview of the selected operation, in
        /// translucent green. Nothing new is drawn when no entry is selected, for example after the
        /// last entry was deleted.
        /// </summary>
        private void UpdatePreview()
        {

            if (Preview.Count > 0)
            {
                foreach (var ent in Preview)
                {
                    viewportLayout1.Entities.Remove(ent);
                }

                Preview.Clear();
            }

            if (listBox1.SelectedIndex >= 0)
            {
                // Entities are copied into the Preview field's own list, so the next Preview.Clear
                // empties only that list and not the operation's stored preview.
                Preview.AddRange((listBox1.Items[listBox1.SelectedIndex] as TubeOperation).Preview);
                foreach (var ent in Preview)
                {
                    viewportLayout1.Entities.Add(ent, 0, Color.FromArgb(50, Color.Green));
                }
            }

            viewportLayout1.Invalidate();
        }

        /// <summary>
        /// Asks the main form to start a tube hole pick by setting its Response, then closes both
        /// this dialog and the main form. The pick result reaches this form through AddHole.
        /// </summary>
        private void HoleBtn_Click(object sender, EventArgs e)
        {
            BevAPI.MainForm.Response = "Select Tube Hole";//NonTranslatable
            Close();
            BevAPI.MainForm.Close();

        }

        /// <summary>
        /// Writes every page 2 field straight into CurTubeHole and redraws its preview. This is the
        /// in-place change that restoreHole undoes on Cancel.
        /// </summary>
        private void HPos_Validated(object sender, EventArgs e)
        {
            if (CurTubeHole == null)
                return;

            CurTubeHole.Name = HName.Text;
            CurTubeHole.Pos = HPos.Value;
            CurTubeHole.Rot = HRot.Value;
            CurTubeHole.Tilt = HTilt.Value;
            CurTubeHole.Offset = HOffset.Value;
            CurTubeHole.RotAxis = HRotAxis.Value;
            CurTubeHole.Through = HThrough.Checked;

            CreateHolePreview();

        }

        /// <summary>
        /// Undoes in-place edits only when the hole came from the list. A newly picked hole has no
        /// restore action and is simply dropped when CurTubeHole is cleared.
        /// </summary>
        private void CancelH_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabPage1;

            if (restoreHole != null)
            {
                restoreHole();
                listBox1.Refresh();
            }

            CurTubeHole = null;

            UpdateList(null);

        }

        /// <summary>
        /// The hole object itself is passed on, so a list entry that was edited is put back in its
        /// own place with the values already written by HPos_Validated.
        /// </summary>
        private void OKH_Click(object sender, EventArgs e)
        {
            viewportLayout1.Invalidate();

            tabControl1.SelectedTab = tabPage1;

            UpdateList(CurTubeHole);

        }

        /// <summary>
        /// Keeps the hole's name in step on every keystroke, not only on Validated.
        /// </summary>
        private void HName_TextChanged(object sender, EventArgs e)
        {
            if (CurTubeHole != null)
                CurTubeHole.Name = HName.Text;
        }

        /// <summary>
        /// Builds the final tube from the current list, ignoring failed operations, and adds it to
        /// the main model without saving the list. Then it closes.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            var tube = TubeDefinition.CreateTube();
            foreach (var op in listBox1.Items)
            {
                (op as TubeOperation).Apply(ref tube, TubeDefinition);
            }

            // The solid goes to the main viewport with the main form's surface color and is
            // regenerated before the main view is invalidated.
            BevAPI.Viewport.Add(tube, BevAPI.MainForm.GetSurfaceColor(), false);
            BevAPI.Viewport.Entities.Regen();
            BevAPI.Invalidate();
            Close();
        }

        /// <summary>
        /// Starts a new planar cutoff. Its placement and TrimEnd are copied only when the selected
        /// entry is also a planar cutoff.
        /// </summary>
        private void CutoffPlanarBtn_Click(object sender, EventArgs e)
        {
            TubePlanarCutoff tch = new TubePlanarCutoff();

            if (listBox1.SelectedItem != null)
            {
                var mop = listBox1.SelectedItem as TubePlanarCutoff;
                if (mop != null)
                {
                    tch.Pos = mop.Pos;
                    tch.Rot = mop.Rot;
                    tch.Tilt = mop.Tilt;
                    tch.TrimEnd = mop.TrimEnd;
                }
            }
            EditPlanarCutoff(tch);
        }

        private void PCOPos_Validated(object sender, EventArgs e)
        {
            CreatePlanarCutoffPreview();

        }

        private void OKPCO_Click(object sender, EventArgs e)
        {
            var tch = new TubePlanarCutoff();
            tch.Name = PCOName.Text;
            tch.Pos = PCOPos.Value;
            tch.Rot = PCORot.Value;
            tch.Tilt = PCOTilt.Value;
            tch.TrimEnd = PCOTrimEnd.Checked;

            viewportLayout1.Invalidate();

            tabControl1.SelectedTab = tabPage1;

            UpdateList(tch);

        }

        private void CancelPCO_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabPage1;

            UpdateList(null);

        }

        /// <summary>
        /// Starts a new cylindrical cutoff. Radius, offset, placement and TrimEnd are copied only
        /// when the selected entry is also a cylindrical cutoff.
        /// </summary>
        private void CutoffCylindricalBtn_Click(object sender, EventArgs e)
        {
            TubeCylindricalCutoff tch = new TubeCylindricalCutoff();

            if (listBox1.SelectedItem != null)
            {
                var mop = listBox1.SelectedItem as TubeCylindricalCutoff;
                if (mop != null)
                {
                    tch.Radius = mop.Radius;
                    tch.Offset = mop.Offset;
                    tch.Pos = mop.Pos;
                    tch.Rot = mop.Rot;
                    tch.Tilt = mop.Tilt;
                    tch.TrimEnd = mop.TrimEnd;
                }
            }
            EditCylindricalCutoff(tch);

        }

        private void CCOPos_Validated(object sender, EventArgs e)
        {
            CreateCylindricalCutoffPreview();
        }

        private void OKCCO_Click(object sender, EventArgs e)
        {
            var tch = new TubeCylindricalCutoff();
            tch.Name = CCOName.Text;
            tch.Radius = CCORadius.Value;
            tch.Offset = CCOOffset.Value;
            tch.Pos = CCOPos.Value;
            tch.Rot = CCORot.Value;
            tch.Tilt = CCOTilt.Value;
            tch.TrimEnd = CCOTrimEnd.Checked;

            viewportLayout1.Invalidate();

            tabControl1.SelectedTab = tabPage1;

            UpdateList(tch);

        }

        private void CancelCCO_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabPage1;

            UpdateList(null);

        }

        /// <summary>
        /// Receives picked outlines for a new hole. Each one is shifted so that pos becomes the
        /// origin; for example, a vertex at (105, 40) with pos (100, 30) ends up at (5, 10). The
        /// caller's polylines are changed in place. With an empty list, CurTubeHole keeps its
        /// previous value.
        /// </summary>
        internal void AddHole(List<Poly2d> polys, Point2d pos)
        {
            // A pending profile is dropped so the next Shown opens the hole, not the tube page.
            CurTubePoly = null;

            foreach (var polly in polys)
            {
                polly.Translate(-pos.X, -pos.Y);
            }
            if (polys.Count > 0)
            {
                CurTubeHole = new TubeHole(polys);
                // When a hole of any kind is selected, the new hole takes over its placement so it
                // starts at the same spot.
                if (listBox1.SelectedItem != null)
                {
                    var mop = listBox1.SelectedItem as TubeHole;
                    if (mop != null)
                    {
                        CurTubeHole.Pos = mop.Pos;
                        CurTubeHole.Rot = mop.Rot;
                        CurTubeHole.Tilt = mop.Tilt;
                        CurTubeHole.Offset = mop.Offset;
                        CurTubeHole.RotAxis = mop.RotAxis;
                        CurTubeHole.Through = mop.Through;
                    }
                }
            }
        }

        /// <summary>
        /// Receives a picked tube profile. It is rotated by -90 degrees, so a vertex at (10, 0)
        /// moves to (0, -10), then mirrored in the line from Point2d.Origo to Point2d.YAxis.
        /// Mirroring reverses the winding, so the direction is set to CCW afterwards. The pending
        /// hole is dropped so the next Shown opens the tube page.
        /// </summary>
        internal void AddTubePoly(Poly2d pl)
        {

            pl.Rotate(-Math.PI / 2);
            pl.Mirror(Point2d.Origo, Point2d.YAxis);
            pl.Direction = Direction.CCW;

            CurTubePoly = pl;
            CurTubeHole = null;


        }

        /// <summary>
        /// Starts a new 20 by 20 rectangular hole with no fillet. Placement, RotAxis and through
        /// flag come from any selected hole; size and fillet come only from another rectangular
        /// hole.
        /// </summary>
        private void RectangularHoleBtn_Click(object sender, EventArgs e)
        {
            TubeRectangularHole tch = new TubeRectangularHole(20, 20, 0);
            if (listBox1.SelectedItem != null)
            {
                var mop = listBox1.SelectedItem as TubeHole;

                if (mop != null)
                {
                    tch.Pos = mop.Pos;
                    tch.Rot = mop.Rot;
                    tch.Tilt = mop.Tilt;
                    tch.Offset = mop.Offset;
                    tch.RotAxis = mop.RotAxis;
                    tch.Through = mop.Through;

                    if (mop is TubeRectangularHole)
                    {
                        tch.X = (mop as TubeRectangularHole).X;
                        tch.Y = (mop as TubeRectangularHole).Y;
                        tch.Fillet = (mop as TubeRectangularHole).Fillet;
                    }
                }
            }

            EditRectangularHole(tch);

        }

        private void RCPos_Validated(object sender, EventArgs e)
        {
            CreateRectangularHolePreview();
        }

        /// <summary>
        /// As with the other OK handlers, this builds a fresh operation from the page 5 fields and
        /// lets UpdateList append it or put it in place of the selected entry.
        /// </summary>
        private void OKRC_Click(object sender, EventArgs e)
        {
            var tch = new TubeRectangularHole(RCX.Value, RCY.Value, RCFillet.Value);
            tch.Name = RCName.Text;
            tch.Pos = RCPos.Value;
            tch.Rot = RCRot.Value;
            tch.Tilt = RCTilt.Value;
            tch.Offset = RCOffset.Value;
            tch.RotAxis = RCHoleRot.Value;
            tch.Through = RCThrough.Checked;

            viewportLayout1.Invalidate();

            tabControl1.SelectedTab = tabPage1;

            UpdateList(tch);
        }

        private void CancelRC_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabPage1;

            UpdateList(null);

        }

        /// <summary>
        /// After deleting, the same index stays selected, or the one before it when the last entry
        /// was removed. With 3 entries and index 2 deleted, index 1 is selected. Deleting the only
        /// entry gives -1, which clears the selection. The solid is then rebuilt without the
        /// operation.
        /// </summary>
        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0)
                return;

            var id = listBox1.SelectedIndex;
            listBox1.Items.RemoveAt(id);
            if (id >= listBox1.Items.Count)
                id--;
            listBox1.SelectedIndex = id;
            RecalculateTube();
        }

        /// <summary>
        /// Owner drawing lets operations flagged invalid by the last rebuild show in red text, even
        /// when selected.
        /// </summary>
        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {

            e.DrawBackground();

            // We can't draw an item that doesn't
            // exist, so abort.
            if (e.Index < 0)
            {
                return;
            }

            // Set up the brush to draw the item in
            Brush itemBrush = Brushes.Black;

            // If item is selected, use the highlight brush for the
            // standard system colors.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                itemBrush = SystemBrushes.HighlightText;
            }

            e.DrawBackground();

            // Get the item to display
            var op = listBox1.Items[e.Index] as TubeOperation;
            if (!op.Valid)
                itemBrush = Brushes.Red;

            // Draw the item
            e.Graphics.DrawString
            (
                op.ToString(),
                listBox1.Font,
                itemBrush,
                e.Bounds.Left,
                e.Bounds.Top
            );
        }

        private void button2_Click(object sender, EventArgs e)
        {
            EditOperations();
        }

        /// <summary>
        /// Finishes the design. With Ctrl held, it adds the solid already shown in this dialog and
        /// skips saving. Otherwise it saves the list to the data folder, builds the tube from
        /// CreateTube3D, applies every operation with a progress bar, and warns once if any failed.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out _, out mac);

            if (CoreAPI.IsControlDown())
            {
                // On machines with a sixth axis, the tube axis from x = 0 to x = Length is handed
                // to Tube5XForm before the solid is added. AlignAxis runs only after the solid is
                // in the main viewport.
                if (mac.SixAxisExists)
                {
                    Tube5XForm.Axis = new devDept.Eyeshot.Entities.Line(0, 0, 0, TubeDefinition.Length, 0, 0);
                }

                BevAPI.Viewport.Add(Tube, BevAPI.MainForm.GetSurfaceColor(), false);
                BevAPI.Viewport.Entities.Regen();
                if (mac.SixAxisExists)
                {
                    Tube5XForm.AlignAxis();
                }
                BevAPI.Invalidate();

                Close();
            }
            else
            {
                var bw = BevAPI.ShowNonModalInfo(LTF.Working, "Tube Preview");
                TubeDefinition.Operations.Clear();
                foreach (var op in listBox1.Items)
                {
                    TubeDefinition.Operations.Add(op as TubeOperation);
                }

                TubeDefinition.Save(CoreAPI.PathData + "chisa.cfn");

                var tube = TubeDefinition.CreateTube3D();

                progressBar1.Maximum = listBox1.Items.Count;
                bool failed = false;
                for (int ff = 0; ff < listBox1.Items.Count; ff++)
                {
                    // Lets the form repaint between operations so the progress bar advances while
                    // the solids are computed.
                    Application.DoEvents();
                    progressBar1.Value = ff + 1;
                    if (!(listBox1.Items[ff] as TubeOperation).Apply(ref tube, TubeDefinition))
                    {
                        failed = true;
                    }
                }
                if (failed)
                {
                    MessageBox.Show("There was problems with operations that overlaps.");
                }

                if (mac.SixAxisExists)
                {
                    Tube5XForm.Axis = new devDept.Eyeshot.Entities.Line(0, 0, 0, TubeDefinition.Length, 0, 0);
                }

                BevAPI.Viewport.Add(tube, BevAPI.MainForm.GetSurfaceColor(), false);
                BevAPI.Viewport.Entities.Regen();
                if (mac.SixAxisExists)
                {
                    Tube5XForm.AlignAxis();
                }
                BevAPI.Invalidate();

                bw.Dispose();

                Close();
            }
        }

        void TESTSPLIT()
        {
            viewportLayout1.Entities.Clear();

            var cyl = devDept.Eyeshot.Entities.Brep.CreateCylinder(100, 500, 0);

            var circ = new devDept.Eyeshot.Entities.Circle(devDept.Geometry.Plane.XY, 98);
            cyl.ExtrudeRemove(new devDept.Eyeshot.Entities.Region(circ), 500);

            cyl.Rotate(Math.PI * 0.5, devDept.Geometry.Vector3D.AxisY);

            viewportLayout1.Entities.Add(cyl, 0, Color.FromArgb(50, Color.Gray));
            viewportLayout1.Invalidate();

            var plane = new devDept.Geometry.Plane(new devDept.Geometry.Point3D(250, 0, 0), new devDept.Geometry.Vector3D(1, 0, 0));
            plane.Rotate(0.2, plane.AxisY, plane.Origin);
            viewportLayout1.Entities.Add(new devDept.Eyeshot.Entities.Line(plane.Origin, plane.Origin + plane.AxisX * 100), 0, Color.Red);
            viewportLayout1.Entities.Add(new devDept.Eyeshot.Entities.Line(plane.Origin, plane.Origin + plane.AxisY * 100), 0, Color.Green);
            viewportLayout1.Entities.Add(new devDept.Eyeshot.Entities.Line(plane.Origin, plane.Origin + plane.AxisZ * 100), 0, Color.Blue);

            if (cyl.SplitBy(plane, out var above, out var below) == devDept.Geometry.booleanFailureType.noIntersection)
            {
                if (above.Length > 0)
                    viewportLayout1.Entities.Add(above[0], 0, Color.Red);
                if (below.Length > 0)
                    viewportLayout1.Entities.Add(below[0], 0, Color.Green);
            }

            viewportLayout1.Invalidate();
        }
        void ToDevDept()
        {
            var cyl = devDept.Eyeshot.Entities.Brep.CreateCylinder(100, 500, 0);

            var circ = new devDept.Eyeshot.Entities.Circle(devDept.Geometry.Plane.XY, 98);
            cyl.ExtrudeRemove(new devDept.Eyeshot.Entities.Region(circ), 500);

            cyl.Rotate(Math.PI * 0.5, devDept.Geometry.Vector3D.AxisY);

            var plane = new devDept.Geometry.Plane(new devDept.Geometry.Point3D(250, 0, 0), new devDept.Geometry.Vector3D(1, 0, 0));
            plane.Rotate(0.2, plane.AxisY, plane.Origin);

            if (cyl.SplitBy(plane, out var above, out var below) == devDept.Geometry.booleanFailureType.noIntersection)
            {
                MessageBox.Show("Unable to split with 3D model");
            }
            else
            {
                MessageBox.Show("Split with 3D model sucessful");
            }
        }

        /// <summary>
        /// Saves the current list as the working tube in the data folder and closes without adding
        /// anything to the main model.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            TubeDefinition.Operations.Clear();
            foreach (var op in listBox1.Items)
            {
                TubeDefinition.Operations.Add(op as TubeOperation);
            }

            TubeDefinition.Save(CoreAPI.PathData + "chisa.cfn");

            Close();

        }

        /// <summary>
        /// Opens tab page 6 with the stored tube values. Type 0, 1 and 2 select radioButton1, 2 and
        /// 3. Type 0 enables radius and diameter, type 1 enables X, Y, fillet and rotation, and
        /// type 2 enables profile selection and rotation. The viewport shows only the bare tube
        /// while this page is open.
        /// </summary>
        private void TubeBtn_Click(object sender, EventArgs e)
        {
            TName.Text = TubeDefinition.Name;
            TLength.Value = TubeDefinition.Length;
            TThickness.Value = TubeDefinition.Thickness;
            TRot.Value = TubeDefinition.Rotation;
            TRadius.Value = TubeDefinition.Radius;
            TDiameter.Value = (TubeDefinition.Radius * 2);
            TX.Value = TubeDefinition.X;
            TY.Value = TubeDefinition.Y;
            TFillet.Value = TubeDefinition.Fillet;
            CurTubePoly = TubeDefinition.Poly;


            int lab = TubeDefinition.Type;

            // Changing a radio button's Checked state raises CheckedChanged, which runs
            // TLength_Validated and PreviewTube before the rest of this method runs.
            radioButton1.Checked = lab == 0;
            radioButton2.Checked = lab == 1;
            radioButton3.Checked = lab == 2;

            TRot.Enabled = lab != 0;
            TX.Enabled = lab == 1;
            TY.Enabled = lab == 1;
            TFillet.Enabled = lab == 1;
            TSelectBtn.Enabled = lab == 2;
            TRadius.Enabled = lab == 0;
            TDiameter.Enabled = lab == 0;

            viewportLayout1.Entities.Clear();

            Tube = TubeDefinition.CreateTube();
            viewportLayout1.Entities.Add(Tube, 0, Color.Gray);

            viewportLayout1.Invalidate();

            tabControl1.SelectedTab = tabControl1.TabPages[6];

        }

        /// <summary>
        /// Discards the tube page values by rebuilding the viewport from the unchanged
        /// TubeDefinition and its operations.
        /// </summary>
        private void CancelTube_Click(object sender, EventArgs e)
        {

            viewportLayout1.Entities.Clear();

            AddBaseTube();


            RecalculateTube();

            tabControl1.SelectedTab = tabPage1;

            UpdatePreview();
        }

        /// <summary>
        /// Commits the tube page into TubeDefinition, then reapplies all listed operations to the
        /// new base tube. The profile is copied, so later changes to CurTubePoly do not reach the
        /// definition.
        /// </summary>
        private void OKTube_Click(object sender, EventArgs e)
        {
            TubeDefinition.Name = TName.Text;
            TubeDefinition.Length = TLength.Value;
            TubeDefinition.Thickness = TThickness.Value;
            TubeDefinition.Rotation = TRot.Value;
            TubeDefinition.Radius = TRadius.Value;
            TubeDefinition.X = TX.Value;
            TubeDefinition.Y = TY.Value;
            TubeDefinition.Fillet = TFillet.Value;
            if (CurTubePoly != null)
                TubeDefinition.Poly = new Poly2d(CurTubePoly);

            if (radioButton1.Checked)
            {
                TubeDefinition.Type = 0;
            }
            else if (radioButton2.Checked)
            {
                TubeDefinition.Type = 1;
            }
            else
            {
                TubeDefinition.Type = 2;
            }


            viewportLayout1.Entities.Clear();

            AddBaseTube();


            RecalculateTube();

            tabControl1.SelectedTab = tabPage1;

            UpdatePreview();

        }

        /// <summary>
        /// Shared handler for every tube page field and radio button. The diameter is recomputed
        /// from the radius first, so both fields agree before the preview is drawn.
        /// </summary>
        private void TLength_Validated(object sender, EventArgs e)
        {
            TDiameter.Value = TRadius.Value * 2;
            PreviewTube();
        }

        /// <summary>
        /// Draws the tube described by the page fields using a temporary TubeData, so
        /// TubeDefinition is unchanged until OKTube_Click. When the profile type is chosen but no
        /// profile exists yet, it starts a profile pick instead, closing the dialog and the main
        /// form.
        /// </summary>
        void PreviewTube()
        {

            if (radioButton3.Checked && CurTubePoly == null)
            {
                BevAPI.MainForm.Response = "Select Tube Profile";//NonTranslatable
                Close();
                BevAPI.MainForm.Close();
                return;
            }

            var tubeDefinition = new TubeData();
            tubeDefinition.Length = TLength.Value;
            tubeDefinition.Thickness = TThickness.Value;
            tubeDefinition.Rotation = TRot.Value;
            tubeDefinition.Radius = TRadius.Value;
            tubeDefinition.X = TX.Value;
            tubeDefinition.Y = TY.Value;
            tubeDefinition.Fillet = TFillet.Value;
            if (CurTubePoly != null)
                tubeDefinition.Poly = new Poly2d(CurTubePoly);

            if (radioButton1.Checked)
            {
                tubeDefinition.Type = 0;
            }
            else if (radioButton2.Checked)
            {
                tubeDefinition.Type = 1;
            }
            else
            {
                tubeDefinition.Type = 2;
            }

            int lab = tubeDefinition.Type;

            TRot.Enabled = lab != 0;
            TX.Enabled = lab == 1;
            TY.Enabled = lab == 1;
            TFillet.Enabled = lab == 1;
            TSelectBtn.Enabled = lab == 2;
            TRadius.Enabled = lab == 0;
            TDiameter.Enabled = lab == 0;

            var tube = tubeDefinition.CreateTube();

            // The viewport is cleared so only the previewed bare tube is shown, without operations
            // or axis.
            viewportLayout1.Entities.Clear();

            viewportLayout1.Entities.Add(tube, 0, Color.Gray);
            viewportLayout1.Invalidate();
        }

        private void TSelectBtn_Click(object sender, EventArgs e)
        {
            BevAPI.MainForm.Response = "Select Tube Profile";//NonTranslatable
            Close();
            BevAPI.MainForm.Close();
        }

        /// <summary>
        /// Saves the base tube and current operation list to a chosen tube file. Operations are
        /// synced from listBox1 first, because the list is the working copy.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            using (var saveFileDialog1 = new SaveFileDialog())
            {
                saveFileDialog1.FileName = TubeDefinition.Name;
                saveFileDialog1.Filter = "DORROTRA Tube (*.ictb)|*.ictb";//NonTranslatable
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    TubeDefinition.Operations.Clear();
                    foreach (var op in listBox1.Items)
                    {
                        TubeDefinition.Operations.Add(op as TubeOperation);
                    }
                    TubeDefinition.Save(saveFileDialog1.FileName);
                }
            }
        }

        /// <summary>
        /// Loads a tube file into the existing TubeDefinition and rebuilds the list, previews and
        /// solid the same way as the first Shown. Here all four viewports are refitted without
        /// resetting the 3D view.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {

            using (var openFileDialog1 = new OpenFileDialog())
            {
                string Filters = LTF.AllFiles;
                Filters += "DORROTRA Tube (*.ictb)|*.ictb";//NonTranslatable
                openFileDialog1.Filter = Filters;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    TubeDefinition.Load(openFileDialog1.FileName);

                    viewportLayout1.Entities.Clear();

                    AddBaseTube();
                    listBox1.Items.Clear();
                    foreach (var op in TubeDefinition.Operations)
                    {
                        op.UpdatePreview(TubeDefinition);
                        listBox1.Items.Add(op);
                    }
                    RecalculateTube();

                    viewportLayout1.Viewports[0].ZoomFit();
                    viewportLayout1.Viewports[1].ZoomFit();
                    viewportLayout1.Viewports[2].ZoomFit();
                    viewportLayout1.Viewports[3].ZoomFit();

                    if (listBox1.Items.Count > 0)
                        listBox1.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Exports the finished tube as a STEP file. The chosen path is held in Filters. Operations
        /// are applied to a CreateTube3D solid regardless of their result, and the file is written
        /// with the viewport's layers, blocks and current block units.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            var saveFileDialog1 = new SaveFileDialog();
            string Filters = LTF.AllFiles;
            saveFileDialog1.FileName = "Tube";//NonTranslatable
            saveFileDialog1.Filter = "STEP 3D Model|*.stp";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Filters = saveFileDialog1.FileName;
            }
            else
            {
                return;
            }

            var bw = BevAPI.ShowNonModalInfo(LTF.Working, "Tube Preview");

            TubeDefinition.Operations.Clear();
            foreach (var op in listBox1.Items)
            {
                TubeDefinition.Operations.Add(op as TubeOperation);
            }

            var tube = TubeDefinition.CreateTube3D();
            progressBar1.Maximum = listBox1.Items.Count;
            for (int ff = 0; ff < listBox1.Items.Count; ff++)
            {
                Application.DoEvents();
                progressBar1.Value = ff + 1;
                (listBox1.Items[ff] as TubeOperation).Apply(ref tube, TubeDefinition);
            }

            var write = new devDept.Eyeshot.Translators.WriteSTEP(new devDept.Eyeshot.Translators.WriteParamsWithUnits(new List<devDept.Eyeshot.Entities.Entity>() { tube }, viewportLayout1.Layers, viewportLayout1.Blocks, viewportLayout1.CurrentBlock.Units, false), Filters);

            write.DoWork();

            bw.Dispose();

            // Resets the progress bar after the export, since it is shared with button3_Click.
            progressBar1.Value = 0;
        }

        /// <summary>
        /// Halves the diameter into the radius; for example, 50 gives 25. No redraw happens here;
        /// the next TLength_Validated doubles the radius back, so the diameter stays 50.
        /// </summary>
        private void TDiameter_Validated(object sender, EventArgs e)
        {
            TRadius.Value = TDiameter.Value * 0.5;
        }
    }
}
