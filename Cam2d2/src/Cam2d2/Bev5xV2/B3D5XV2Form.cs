/*
 * Hosts an Eyeshot viewport in a Windows Forms window and shows ruled top and bottom outlines on
 * two planes, one at Z = 0 and one at the material thickness. The constructor keeps its arguments
 * in fields and publishes the form through the static Self. It then sets the mouse bindings,
 * registers commands and builds the toolbar before adding any geometry it was given. A
 * recent-files menu is kept in sync with a user config entry: clicking an entry reopens that file.
 * Prompt, info and option methods let command code show text and clickable options, and a clicked
 * option is handed back to viewportLayout1.OptionSelected.
 */
#pragma warning disable 0168
#pragma warning disable 1591
using System;
using System.ComponentModel;
using DALVEREX.DORROTRA;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.RPTools;
using System.Linq;
using System.Security.Policy;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using M = System.Math;
using ad;
using Point = devDept.Geometry.Point3D;
using Font = System.Drawing.Font;
using devDept.Serialization;
using Region = DALVEREX.Genamo.Region2d;
namespace Cam2d2.Bev5xV2
{
    public partial class B3D5XV2Form : Form, IHelpIDOverride
    {
        /// <summary>
        /// Form-level state flags; the bevel flags and bevel_part are copied from the constructor
        /// arguments.
        /// </summary>
        private bool CommandActive;
        public RPToolBar toolbar;

        #region Variables
        public static B3D5XV2Form Self;
        RPMenuItem mru;
        public bool isbevel;
        public bool bevel_define, bevel_cut;
        public EntityPart bevel_part;
        /// <summary>
        /// The comparer ignores case, so "Zoom" and "zoom" map to one command delegate.
        /// </summary>
        private Dictionary<string, CommandDelegate> Commands = new Dictionary<string, CommandDelegate>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Maps a key combination to a command name, which is then looked up in Commands.
        /// </summary>
        Dictionary<ShortKey, string> Shortcuts = new Dictionary<ShortKey, string>();
        string lastcommand = ad.ajm.dkb();
        public string fname = ad.ajm.dkb();
        public devDept.Geometry.Transformation InitialTransform;
        public DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> PartToMove;
        public List<DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity>> PolysToMove;
        public string Response = ad.ajm.dkb();
        public bool ZoomFit = false;
        public bool OpenTube;
        public bool OpenTube2;
        public int Transparency = 150;
        public bool ShowTransparent;
        public bool FirstStart = true;
        /// <summary>
        /// Backing field for FlatMode; read it through the property so the button states stay in
        /// step.
        /// </summary>
        bool _flatmode;
        public bool VisibleTable;
        public bool ShowPerspective = false;
        public bool NoMacMat;
        /// <summary>
        /// Planes stored under a string key.
        /// </summary>
        public Dictionary<string, devDept.Geometry.Plane> MRUPlanes = new Dictionary<string, devDept.Geometry.Plane>();

        public bool VisibleSurfaces = true;
        public bool VisibleToolpaths = true;
        public bool VisibleCurves = true;
        public bool VisibleRapids = true;
        public bool VisibleFixture = true;
        public bool VisibleGrid = true;
        public bool VisibleZeroPoint = true;
        public bool VisibleProbePoint = true;
        public bool VisibleDataPoints = true;
        public bool MeshFaceSelection = true;

        public bool FlatMode
        {
            get
            {
                return _flatmode;
            }
            // The null checks let FlatMode be set before the rapid, stock and tube buttons have
            // been assigned. Setting true disables all three buttons, and setting false enables
            // them again.
            set
            {
                _flatmode = value;
                if (BtnRapids != null) BtnRapids.Enabled = !_flatmode;
                if (BtnStock != null) BtnStock.Enabled = !_flatmode;
                if (BtnTube != null) BtnTube.Enabled = !_flatmode;
            }
        }
        public PartDef pdef;
        public RPToolButton CADSketch;
        public Image CADSketchImage;
        public RPToolButton CADModifySketch;
        public RPToolButton CADSketchDrop;
        RPToolButton BtnRapids;
        RPToolButton BtnStock;
        RPToolButton BtnTube;
        public Camera SketchView;
        #endregion Variables

        #region Constructor

        static Point CatcherPosOrig1 = new Point(-616.84, -928.420, -81.3);
        static Point CatcherPosOrig2 = new Point(-616.84, 103.59, -81.3);
        static Point CatcherPosOrig3 = new Point(-643.34, 829.5, -81.3);
        private devDept.Eyeshot.Control.Labels.ImageOnly LastPointLabel;
        public static TubeDesign tfrm;

        private System.ComponentModel.IContainer components;
        public Bev5xViewport viewportLayout1;
        private Panel panel2;
        private ImageList imageList1;
        private ToolStrip toolStrip1;
        private Panel panel1;
        private Label Prompt;
        private Label CommandLabel;
        private ToolTip toolTip1;
        private Panel panel5;
        private Panel panel6;
        private Button BottomRightButton;
        private Label label1;
        private Label Info;

        public B3D5XV2Form(string fname, PartDef pdef, devDept.Geometry.Transformation t, List<Poly2d> top = null, List<Poly2d> bot = null, List<Tripple<Poly2d, Poly2d,List<Line3d>>> uniform = null, bool isbevel = false, bool bevel_define = false, bool bevel_cut = false, EntityPart bevel_part = null)
        {
            // Must run first, because every later step uses controls it creates.
            InitializeComponent();

            // Control.SetStyle is protected, so reflection is used to clear Selectable on
            // BottomRightButton. The button can then be clicked without taking keyboard focus.
            typeof(Button).InvokeMember(
                "SetStyle",
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.InvokeMethod,
                          null, BottomRightButton,
                new object[] {ControlStyles.Selectable, false});

            this.fname = fname;

            // Runs after InitializeComponent so the controls to translate already exist.
            Translator.TranslateForm(this);
            this.pdef = pdef;
            this.isbevel = isbevel;
            this.bevel_define = bevel_define;
            this.bevel_cut = bevel_cut;
            this.bevel_part = bevel_part;
            this.InitialTransform = t;

            // Each new instance replaces the previous one in the static Self.
            Self = this;
            viewportLayout1.UseShaders = false;

            // Middle drag pans, right drag rotates, and Ctrl+middle drag zooms; a middle
            // double-click fits the view (see v_MouseDoubleClick).
            viewportLayout1.Viewports[0].Pan.MouseButton = new MouseButton(MouseButtons.Middle, (devDept.Eyeshot.Control.modifierKeys)0);
            viewportLayout1.Viewports[0].Rotate.MouseButton = new MouseButton(MouseButtons.Right, (devDept.Eyeshot.Control.modifierKeys)0);
            viewportLayout1.Viewports[0].Zoom.MouseButton = new MouseButton(MouseButtons.Middle, (devDept.Eyeshot.Control.modifierKeys)Keys.Control);
            viewportLayout1.Viewports[0].ToolBar.Visible = false;

            viewportLayout1.MouseDoubleClick += v_MouseDoubleClick;
            viewportLayout1.MouseWheel += ViewportLayout1_MouseWheel;

            // A very small near-plane factor keeps geometry close to the camera from being
            // clipped.
            viewportLayout1.ActiveViewport.Camera.NearPlaneDistanceFactor = 0.0001;
            viewportLayout1.ActiveViewport.ViewCubeIcon.Visible = true;
            viewportLayout1.AnimateCamera = true;

            viewportLayout1.ContextMenuStrip = new ContextMenuStrip();
            // The menu's items are cleared each time it opens, so entries from an earlier opening
            // are not kept.
            viewportLayout1.ContextMenuStrip.Opening += delegate { viewportLayout1.ContextMenuStrip.Items.Clear(); };

            RegisterCommands();

            NoMacMat = false;

            // A missing material or machine setup does not stop construction; it only sets
            // NoMacMat. The geometry helpers call GetMatMac again and use zero thickness when no
            // material is returned.
            if (!CamAPI.GetMatMac(out var mat, out var mac))
            {
                NoMacMat = true;
            }

            CreateToolbar();

            // The bot list is only used when top is non-null; uniform is handled separately, so
            // both kinds of geometry can be added.
            if (top != null)
            {
                AddRuledGeometry(top, bot);
            }
            if (uniform != null)
            {
                AddRuledUniform(uniform);
            }

            BevAPI.SetText(ad.ajm.dkb());
        }

        /// <summary>
        /// Builds filled surfaces and red outlines from (top, bottom, lines) triples. All First
        /// polygons are merged into one region and all Second polygons into another, and each
        /// region is cleaned, split, unioned and cleaned again at 0.01 before it becomes a surface.
        /// The outlines are then drawn per triple, together with each triple's 3D lines.
        /// </summary>
        void AddRuledUniform(List<Tripple<Poly2d, Poly2d, List<Line3d>>> luniform)
        {
            CamAPI.GetMatMac(out var mat, out var mac);
            var thickness = mat?.Thickness ?? 0;
            // Plane.XY is cloned so that moving the top origin does not change the shared static
            // plane. With a thickness of 12, the top plane sits at Z = 12 and the bottom plane
            // stays at Z = 0.
            var plane_top = (devDept.Geometry.Plane)devDept.Geometry.Plane.XY.Clone();
            var plane_bot = (devDept.Geometry.Plane)devDept.Geometry.Plane.XY.Clone();
            plane_top.Origin.Z = thickness;

            var top = new Region();
            var bot = new Region();

            foreach (var uni in luniform)
            {
                top.Add(uni.First);
                bot.Add(uni.Second);
            }

            top.Clean();
            bot.Clean();

            // NormalizeSplit gives separate sub-regions; each is unioned and cleaned before it is
            // mapped onto the plane.
            foreach (var r in top.NormalizeSplit())
            {
                var reg = r.Union();
                reg.Clean(0.01);

                var reg2 = new devDept.Eyeshot.Entities.Region(BevAPI.RegionToPlane(reg, plane_top));
                viewportLayout1.Add(reg2.ConvertToSurface(), GetSurfaceColor());
            }
            foreach (var r in bot.NormalizeSplit())
            {
                var reg = r.Union();
                reg.Clean(0.01);

                var reg2 = new devDept.Eyeshot.Entities.Region(BevAPI.RegionToPlane(reg, plane_bot));
                viewportLayout1.Add(reg2.ConvertToSurface(), GetSurfaceColor());
            }

            foreach (var uni in luniform)
            {
                var topcurve = new EntityContour(BevAPI.Poly2dToICurve(uni.First, plane_top) as CompositeCurve);
                topcurve.LineWeight = 3;
                topcurve.LineWeightMethod = colorMethodType.byLayer;
                BevAPI.Viewport.Add(topcurve, Color.Red);

                var botcurve = new EntityContour(BevAPI.Poly2dToICurve(uni.Second, plane_bot) as CompositeCurve);
                botcurve.LineWeight = 3;
                botcurve.LineWeightMethod = colorMethodType.byLayer;
                BevAPI.Viewport.Add(botcurve, Color.Red);

                foreach (var l in uni.Third)
                {
                    // Line3d endpoints are copied as given, so these lines keep their own Z values
                    // and are not moved onto either plane.
                    var line = new Line(l.Start.x, l.Start.y, l.Start.z, l.End.x, l.End.y, l.End.z);
                    viewportLayout1.Add(line, Color.Red);
                }
            }
            ZoomFit = true;
        }

        private void ViewportLayout1_MouseWheel(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Like AddRuledUniform, but each list is drawn independently. Either list may be null, and
        /// regions are built straight from the polygons with no union or 0.01 clean.
        /// </summary>
        private void AddRuledGeometry(List<Poly2d> top, List<Poly2d> bot)
        {
            CamAPI.GetMatMac(out var mat, out var mac);
            var thickness = mat?.Thickness ?? 0;
            var plane_top = (devDept.Geometry.Plane)devDept.Geometry.Plane.XY.Clone();
            var plane_bot = (devDept.Geometry.Plane)devDept.Geometry.Plane.XY.Clone();
            plane_top.Origin.Z = thickness;

            if (top != null)
            {
                foreach (var r2d in top)
                {
                    var topcurve = new EntityContour(BevAPI.Poly2dToICurve(r2d, plane_top) as CompositeCurve);
                    topcurve.LineWeight = 3;
                    topcurve.LineWeightMethod = colorMethodType.byLayer;
                    BevAPI.Viewport.Add(topcurve, Color.Red);
                }
                var reg = new Region(top).NormalizeSplit();

                foreach (var r in reg)
                {
                    var reg2 = new devDept.Eyeshot.Entities.Region(BevAPI.RegionToPlane(r, plane_top));
                    viewportLayout1.Add(reg2.ConvertToSurface(), GetSurfaceColor());
                }
            }
            if (bot != null)
            {
                foreach (var r2d in bot)
                {

                    var botcurve = new EntityContour(BevAPI.Poly2dToICurve(r2d, plane_bot) as CompositeCurve);
                    botcurve.LineWeight = 3;
                    botcurve.LineWeightMethod = colorMethodType.byLayer;
                    BevAPI.Viewport.Add(botcurve, Color.Red);
                }
                var reg = new Region(bot).NormalizeSplit();

                foreach (var r in reg)
                {
                    var reg2 = new devDept.Eyeshot.Entities.Region(BevAPI.RegionToPlane(r, plane_bot));
                    viewportLayout1.Add(reg2.ConvertToSurface(), GetSurfaceColor());
                }
            }
            ZoomFit = true;
        }

        /// <summary>
        /// Only a middle-button double-click fits the view; other buttons are ignored.
        /// </summary>
        void v_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                var v = sender as Bev5xViewport;
                v.ZoomFit();
            }
        }

        /// <summary>
        /// Puts filename at the top of the recent-files menu. It does nothing when there is no
        /// menu, or when the trimmed name equals the ad.ajm.dkb() value.
        /// </summary>
        private void AddToMru(string filename)
        {
            if (mru == null) return;
            filename = filename.Trim();
            if (filename == ad.ajm.dkb()) return;

            // The match ignores case: a name already third in the list moves to the top instead of
            // being added twice. The loop returns right after the move, so the collection is not
            // enumerated after it changes.
            foreach (ToolStripItem itm in mru.DropDownItems)
            {
                if (itm.Text.Equals(filename, StringComparison.InvariantCultureIgnoreCase))
                {
                    mru.DropDownItems.Remove(itm);
                    mru.DropDownItems.Insert(0, itm);
                    SaveMru();
                    return;
                }
            }

            var it = new ToolStripMenuItem(filename);
            it.Click += i_Click;
            mru.DropDownItems.Insert(0, it);
            SaveMru();
        }

        /// <summary>
        /// Fills the menu from the config string by splitting it on commas and trimming each part.
        /// Entries equal to the ad.ajm.dkb() value are skipped, and entries are appended in stored
        /// order.
        /// </summary>
        private void LoadMru()
        {
            if (mru == null) return;
            using (var cfg = new UserConfig(ad.ajm.jfm(), false, false))
            {
                var sl = cfg.String(ad.ajm.wes());
                var mas = sl.Split(',');
                foreach (var s in mas)
                {
                    var ss = s.Trim();
                    if (ss != ad.ajm.dkb())
                        mru.DropDownItems.Add(ss).Click += i_Click;
                }
            }
        }

        /// <summary>
        /// ToolStripItem.ToString returns the item's text, so the clicked menu entry supplies the
        /// file name.
        /// </summary>
        void i_Click(object sender, EventArgs e)
        {
            var filename = sender.ToString();
            if (!System.IO.File.Exists(filename))
            {
                MessageBox.Show(LTF.FileNotFound);
                return;
            }
            // This prompt is shown only when there are unsaved changes, and it defaults to No;
            // answering No cancels the open.
            if (BevAPI.NeedSave &&
                MessageBox.Show(LTF.AreYouSure, LTF.CloseWithoutSaving, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            // For names that do not end with the ad.ajm.obb() value (compared in upper case), the
            // viewport's file list is replaced by this one file before opening.
            if (!filename.ToUpperInvariant().EndsWith(ad.ajm.obb()))
            {
                BevAPI.Viewport.filenames.Clear();
                BevAPI.Viewport.filenames.Add(filename);
            }

            OpenFile(filename);
        }

        /// <summary>
        /// Writes the menu back to config as each item's text followed by ad.ajm.dty(). The counter
        /// is checked after each append, so the 21st item makes i = 21 and stops the loop, and at
        /// most 21 entries are saved.
        /// </summary>
        private void SaveMru()
        {
            if (mru == null) return;
            using (var cfg = new UserConfig(ad.ajm.jfm(), false, false))
            {
                var s = ad.ajm.dkb();
                var i = 0;
                foreach (ToolStripItem itm in mru.DropDownItems)
                {
                    s += itm.Text + ad.ajm.dty();
                    i++;
                    if (i > 20) break;
                }
                cfg[ad.ajm.wes()] = s;
            }
        }
        #endregion

        #region Prompt
        public void SetCommand(string str)
        {
            CommandLabel.Text = str;
        }
        public void SetPrompt(string str)
        {
            Prompt.Text = str;
        }
        /// <summary>
        /// Refresh repaints the label at once, so the message shows even while the UI thread is
        /// still busy.
        /// </summary>
        public void SetInfo(string str, Color col)
        {
            Info.Text = str;
            Info.ForeColor = col;

            Info.Refresh();
        }

        /// <summary>
        /// Removes only the button recorded in o.itm; options that were never added have no itm and
        /// are skipped.
        /// </summary>
        public void DeleteOption(EventOption o)
        {
            if (o.itm != null) { toolStrip1.Items.Remove(o.itm); }
        }

        public void RefreshToolstrip()
        {
            toolStrip1.Refresh();
        }

        /// <summary>
        /// Adds a blue button for the option, followed by a separator. The button's Tag holds the
        /// option so that Option_Click can find it again, and o.itm keeps the button for
        /// DeleteOption. A shortcut that is a default key makes the label bold.
        /// </summary>
        public void AddOption(EventOption o, bool show_shortkey = false)
        {
            ToolStripButton b = new ToolStripButton(o.ToString());
            b.Tag = o;
            b.Click += Option_Click;
            b.ToolTipText = o.ToString();
            b.AutoToolTip = true;
            b.ForeColor = Color.Blue;

            if (o.shortkey != null)
            {
                if (o.shortkey.IsDefaultKey())
                {
                    b.Font = new Font(toolStrip1.Font, toolStrip1.Font.Style | FontStyle.Bold);
                }
            }

            b.Enabled = o.Enabled;

            o.itm = b;

            toolStrip1.Items.Add(b);
            toolStrip1.Items.Add(new ToolStripSeparator());
        }
        /// <summary>
        /// Removes all items from the option strip, separators included.
        /// </summary>
        public void ClearOptions()
        {
            toolStrip1.Items.Clear();
        }

        void Option_Click(object sender, EventArgs e)
        {
            var b = sender as ToolStripButton;
            if (b != null)
            {
                var o = (EventOption)b.Tag;
                if (o != null)
                {
                    // Releases the strip's mouse capture before the viewport handles the chosen
                    // option.
                    toolStrip1.Capture = false;
                    viewportLayout1.OptionSelected(o, false);
                }
            }
        }

        #endregion
    }
}
