/*
 * Connects the form's toolbar buttons and menu items to a table of static command methods keyed by
 * name, and runs those commands one at a time. RegisterCommands scans the executing assembly for
 * static methods marked with CommandAttribute and stores a delegate for each in Commands.
 * AddButton writes a command name into a button's Tag, and the shared click handler reads it back
 * and passes it to RunCommand. RunCommand blocks re-entry through CommandActive, invokes the
 * delegate, and in its finally block restores the UI and records an undo snapshot. Form1_Shown
 * performs first-show setup and, in bevel define or cut mode, alternates between BevelCut and
 * CommandBevel before closing. The sketch-plane code keeps the planes already used in MRUPlanes,
 * offers them as menu items, and turns each chosen plane to face the camera.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.IO;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using DALVEREX.DORROTRA.RPTools;
using GuppyGUI;
using CaldeRo;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using System.Reflection;
using static ad.ajm;
using Entity = devDept.Eyeshot.Entities.Entity;
using Image = System.Drawing.Image;


namespace Cam2d2.Bev5xV2
{
    public partial class B3D5XV2Form : Form, IHelpIDOverride
    {
        /// <summary>
        /// Creates a toolbar button. A command name goes into Tag so runCommandButtonClick can find
        /// it, and a shortcut plus a command maps that key in Shortcuts, replacing any earlier
        /// mapping for the same key.
        /// </summary>
        RPToolButton AddButton(RPToolBarTabArea tb, string caption, Image image = null, string command = null, ShortKey shortKey = null)
        {
            RPToolButton b = tb.AddButton(caption, image, null, true);
            if (shortKey != null)
            {
                // The tooltip shows the shortcut even when no command is attached, though only a
                // button with a command gets a Shortcuts entry.
                toolTip1.SetToolTip(b, shortKey.ToString());
            }
            if (command != null)
            {
                b.Tag = command;
                b.Click += runCommandButtonClick;

                if (shortKey != null)
                {
                    Shortcuts[shortKey] = command;
                }
            }
            return b;
        }

        /// <summary>
        /// Shared Click handler for toolbar buttons and RPMenuItem entries; both keep the command
        /// name in Tag.
        /// </summary>
        void runCommandButtonClick(object sender, EventArgs e)
        {
            // Starts from the dkb() value, so a sender that is neither a Control nor an RPMenuItem
            // reaches the early return below.
            string command = dkb();
            if (sender is Control)
            {
                command = (sender as Control).Tag as string;
            }
            else if (sender is RPMenuItem)
            {
                command = (sender as RPMenuItem).Tag as string;
            }
            // The as-cast yields null when Tag is not a string, so such senders are ignored too.
            if (command == null || command == dkb()) return; //ignore those buttons with no assigned command
            RunCommand(command);
        }

        void TabControl_PageIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Here we register all commands we know about
        /// 
        /// </summary>
        void RegisterCommands()
        {
            //get all methods having the "Command" attribute, and
            // associate their method with the possible names they may require
            // for example, name with spaces will have no space counterpart
            // so we register both with the single method command we have.
            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (t.IsClass)
                {
                    // Public and NonPublic together let private static methods such as
                    // CatcherPosition register as well as public ones.
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        foreach (object da in mi.GetCustomAttributes(typeof(CommandAttribute), false))
                        {
                            if (mi.IsStatic)
                            {
                                // The key is the attribute's CommandName exactly as written (for
                                // example "MacMat" for MacMat()), and RunCommand looks commands up
                                // by this same string.
                                string ca = (da as CommandAttribute).CommandName;
                                // CreateDelegate throws if the method's signature does not match
                                // CommandDelegate, and nothing here catches that exception.
                                CommandDelegate cd = Delegate.CreateDelegate(typeof(CommandDelegate), mi) as CommandDelegate;
                                // Assigning through the indexer means a later method with the same
                                // command name silently replaces an earlier one.
                                Commands[ca] = cd;
                            }
                            else
                            {
                                MessageBox.Show(wjb() + mi.Name + wjc());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every Shown event. The first run does full setup, and later runs take the short
        /// path below.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
          
            // Bevel-cut mode starts in a fixed front view with camera animation off, and the
            // ZoomFit set here is cleared so no pending fit applies at this point.
            if(bevel_cut)
            {
                //no animation please!
                BevAPI.Viewport.AnimateCamera = false;  //speed up show and work imediately!!!
                BevAPI.Viewport.SetView(viewType.Front);
                ZoomFit = false;
            }
            // After the first show, only a pending zoom-fit is applied and the tfrm dialog is
            // shown if an OpenTube flag is set; the flags are then cleared.
            if (!FirstStart)
            {
                if (ZoomFit)
                {
                    viewportLayout1.ZoomFit();
                    viewportLayout1.Invalidate();
                }
                ZoomFit = false;
                if (OpenTube || OpenTube2)
                    tfrm.ShowDialog();
                OpenTube = OpenTube2 = false;
                BevAPI.Invalidate();
                return;
            }
            OpenTube = OpenTube2 = false;

            Tube5XForm.Axis = null;
            toolStrip1.Renderer = new CustomToolStripProfessionalRenderer();
            // FirstStart is cleared early so that any later Shown event takes the short path
            // above.
            FirstStart = false;
            viewportLayout1.Shaded.ShowEdges = true;
            viewportLayout1.Flat.ShowEdges = true;
            // Must come before the next three lines, because it sets VisibleGrid, VisibleTable and
            // ShowPerspective, which they read.
            LoadSettings();
            viewportLayout1.Viewports[0].Grids[0].Visible = this.VisibleGrid;
            viewportLayout1.Viewports[0].Grids[3].Visible = this.VisibleTable;
            viewportLayout1.ActiveViewport.Camera.ProjectionMode = ShowPerspective ? projectionType.Perspective : projectionType.Orthographic;       
            CommandLabel.Text = dkb();
            Prompt.Text = dkb();
            viewportLayout1.SetDefaultCursor(viewportLayout1.voidcursor);
            viewportLayout1.Refresh();
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            // NoMacMat is read straight after GetMatMacOrDefault. When it is set, the form closes
            // and the flag is reset for the next opening.
            if (NoMacMat)
            {
                Close();
                NoMacMat = false;
                return;
            }
            NoMacMat = false;

            // Sets the table grid's far corner to the machine size, with signs chosen by axis
            // direction. For example, FlippedX with SizeX 3000 and SizeY 1500 gives (-3000, 1500).
            // A direction not listed leaves Max unchanged.
            if (mac.AxisDirection == MachineAxisDirections.Standard ||
                mac.AxisDirection == MachineAxisDirections.FlippedYZ)
            {
                viewportLayout1.Viewports[0].Grids[3].Max = new Point2D(
                    mac.SizeX, mac.SizeY);
            }
            else if (mac.AxisDirection == MachineAxisDirections.FlippedX ||
                     mac.AxisDirection == MachineAxisDirections.FlippedXYZ)
            {
                viewportLayout1.Viewports[0].Grids[3].Max = new Point2D(
                    -mac.SizeX, mac.SizeY);
            }
            else if (mac.AxisDirection == MachineAxisDirections.FlippedXY ||
                     mac.AxisDirection == MachineAxisDirections.FlippedZ)
            {
                viewportLayout1.Viewports[0].Grids[3].Max = new Point2D(
                    -mac.SizeX, -mac.SizeY);
            }
            else if (mac.AxisDirection == MachineAxisDirections.FlippedY ||
                     mac.AxisDirection == MachineAxisDirections.Rotated)
            {
                viewportLayout1.Viewports[0].Grids[3].Max = new Point2D(
                    mac.SizeX, -mac.SizeY);
            }

            FlatMode = BevAPI.IsMachineFlatMode();

            //Load any bodies
            if (pdef != null)
            {
                // The info window stays open while the part loads and is disposed further down,
                // after either loading branch.
                Window PB = BevAPI.ShowNonModalInfo(LTF.Working, jjm());

                //speedup with no animation
                if (isbevel)
                {
                    // Each geometry item is wrapped in a new PartPoly, and the new list goes to
                    // CreateBevelPart, so pdef.Geometry's own list is not touched here.
                    List<PartPoly> loadlist = new List<PartPoly>();
                    foreach (PartPoly ob in pdef.Geometry)
                    {
                        PartPoly iob = new PartPoly(ob, true);
                        loadlist.Add(iob);
                    }

                    //Bevel down the initial part prior to define and/or bevel cut to correct overall shape
                    List<BevelSurface> ltt = BevelPart.CreateBevelPart(mat.Thickness, loadlist, true);

                    if (bevel_part != null)
                    {
                        // The bevel part's matrix is converted to an Eyeshot Transformation so the
                        // generated surfaces sit in that part's placement.
                        Transformation trans = BevAPI.Matrix3dToTransformation(new DALVEREX.Genamo.Matrix3d(bevel_part.Matrix));
                        foreach (BevelSurface bs in ltt)
                            bs.TransformBy(trans);
                    }

                    //Add in the bevel outlines for user to see intersections with die
                    List<Poly2d> acp = new List<Poly2d>();
                    // acp2 holds the OtherObjects outlines, drawn in magenta. acp holds the
                    // regions of AttachedObjects, drawn in red or as points.
                    List<Poly2d> acp2 = new List<Poly2d>();

                    foreach (PartPoly ipp in pdef.OtherObjects)
                        acp2.Add(ipp.ToPoly());
                    foreach (DALVEREX.DORROTRA.Entity et in pdef.AttachedObjects)
                        foreach (Poly2d pp in et.ToRegion())
                            acp.Add(pp);

                    foreach (Poly2d pd in acp2)
                    {
                        // The same matrix is applied to each outline so it lines up with the
                        // transformed bevel surfaces.
                        if (bevel_part != null)
                            pd.Transform(bevel_part.Matrix);
                        
                        var ej = BevAPI.Poly2dToCurve(pd, mat.Thickness);
                        if (ej != null)
                        {
                            // EntityData set to true marks an entity that the cleanup loop in the
                            // bevel define/cut section keeps. The red curves added further down
                            // are not marked, so that loop removes them.
                            ej.EntityData = true;
                            BevAPI.Viewport.Add(ej, Color.Magenta, false);
                        }
                    }
   
                    foreach (Poly2d pd in acp)
                    {

                        if (bevel_part != null)
                            pd.Transform(bevel_part.Matrix);

                        // A single-node region is drawn as a weight-4 magenta point at height
                        // mat.Thickness and is marked to be kept.
                        if (pd.NodeCount == 1)
                        {
                            var pt = new devDept.Eyeshot.Entities.Point(pd[0].x, pd[0].y, mat.Thickness);
                            pt.LineWeightMethod = colorMethodType.byLayer;
                            pt.LineWeight = 4;
                            pt.EntityData = true;
                            if (pt != null)
                                BevAPI.Viewport.Add(pt, Color.Magenta, false);
                        }
                        else
                        {
                            var ew2 = BevAPI.Poly2dToCurve(pd, mat.Thickness);
                            if (ew2 != null)
                            {
                                BevAPI.Viewport.Add(ew2, Color.Red, false);
                            }
                        }
                    }

                    BevAPI.Viewport.Entities.Regen();

                    BevAPI.Viewport.UndoSnapshot(dkb());
                    // Requests the zoom-fit that is applied after loading.
                    ZoomFit = true;
                }
                else
                {
                    //Load in the polyfolds
                    SaveLoad.Load(pdef, true);
                    UpdateTransparency(); //must be after SaveLoad.Load 
                    BevAPI.UpdateVisibility();
                    BevAPI.RecalcAllToolpaths(); //this should always be saved with ents
                }

                PB.Dispose();
                BevAPI.Invalidate();
            }
            else if (fname != dkb() && File.Exists(fname))
            {
                // Used only when there is no pdef and fname names an existing file.
                OpenFile(fname, true, false);
            }
            else
            {
                // With neither a part definition nor an existing file, the viewport just rebuilds
                // its entities.
                BevAPI.Viewport.RebuildEnts();
            }
            //this is really open with no changes
            BevAPI.Viewport.FlagSaved();

            if (ZoomFit)
                viewportLayout1.ZoomFit();
            ZoomFit = false;

            if (pdef != null && isbevel && bevel_part != null)
            {
                //if we are doing bend features or define polyfolds off bevel part

                if (bevel_define || bevel_cut)
                {
                    // CommandActive makes RunCommand ignore button and menu requests while this
                    // loop runs, and the toolbar is hidden as well.
                    CommandActive = true;
                    toolbar.Visible = false;
                    // dv and df are working copies. Each step's out parameter decides whether the
                    // other step runs next.
                    bool dv = bevel_define;
                    bool df = bevel_cut;

                    // obj is true only for the first pass, so only a BevelCut that starts the loop
                    // receives true.
                    bool obj = true;
                    // Example: with bevel_cut set, BevelCut runs and returns dv. If dv is true,
                    // CommandBevel.Apply runs and returns df, and so on. The loop ends on the
                    // first pass where both flags are false.
                    while (true)
                    {
                        // Each pass clears every entity except bevel surfaces, other surfaces, and
                        // entities marked with EntityData true.
                        List<Entity> cpb = new List<Entity>();
                        //Get rid of the outlines
                        foreach (Entity lpa in BevAPI.Viewport.Entities)
                        {
                            if (lpa is BevelSurface) continue;
                            if (lpa is Surface) continue;
                            if (lpa.EntityData != null && lpa.EntityData is bool && (bool)lpa.EntityData) continue;
                            cpb.Add(lpa);
                        }
                        // Entities are removed after the scan, not inside it, so the collection is
                        // not changed while it is being enumerated.
                        foreach (Entity ppb in cpb)
                        {
                            BevAPI.Viewport.Entities.Remove(ppb);
                        }

                        if (df)
                        {
                            df = false;
                            BevelCutForm.BevelCut(ref bevel_part, out dv, obj);
                            CamAPI.UpdateCAMEnts(); //machine likely changed need newer toolpaths
                        }
                        else if (dv)
                        {
                            dv = false;
                            List<PartPoly> result = CommandBevel.Apply(out df, true);
                            // The results are mapped back through the inverse matrix into the
                            // part's own frame before they replace pdef.Geometry.
                            foreach (PartPoly te in result)
                                te.Transform(bevel_part.Matrix.Inverse);
                            pdef.Geometry.Clear();
                            pdef.Geometry.AddRange(result);
                            CamAPI.UpdateCAMEnts(); //machine likely changed need newer toolpaths
                        }
                        else 
                            break;

                        obj = false;
                    }
                    // Sets the form's Response before closing it once the loop has finished.
                    Response = wjd();
                    Close();
                }
            }
        }

        /// <summary>
        /// Reads display and snap preferences. Each value except ObjectSnap has an explicit default
        /// used when the key is missing.
        /// </summary>
        private void LoadSettings()
        {
            using (UserConfig config = new UserConfig(jfm(),false,false))
            {
                bool dark = config.Bool(jfn(), true);
                // This flag selects SetDark or SetLight, and both receive the same dark value.
                if (config.Bool(jfo(), false))
                    BevAPI.SetDark(dark);
                else
                    BevAPI.SetLight(dark);
                
                VisibleGrid = config.Bool(wje(), true);
                VisibleZeroPoint = config.Bool(wjf(), true);
                VisibleDataPoints = config.Bool(wjg(), true);
                VisibleTable = config.Bool(wjh(), false);
                MeshFaceSelection = config.Bool(wji(), true);
                ShowTransparent = config.Bool(wjj(), false);
                ShowPerspective = config.Bool(wjk(), false);
                // The stored int is narrowed through byte before the cast to displayType, with a
                // default of 1.
                viewportLayout1.ActiveViewport.DisplayMode = (displayType)(byte)config.Int(wjl(), 1);
                Transparency = config.Int(wjm(), 150);
                BevAPI.UseObjectSnap = config.Bool(wjn(), false);
                BevAPI.ObjectSnap = (SnapEnum)config.Int(wjo());
            }
        }

        /// <summary>
        /// Writes back the keys LoadSettings reads, except the two colour-scheme keys, plus a
        /// screen value.
        /// </summary>
        private void SaveSettings()
        {
            Screen s = Screen.FromControl(DALVEREX.DORROTRA.Program.MainForm);
            using (UserConfig config = new UserConfig(jfm(), false, false))
            {
                // Stores 0 when the main form is on the primary screen and 1 otherwise.
                config[nxy()] = (s.Primary ? 0 : 1);
                config[wje()] = VisibleGrid;
                config[wjg()] = VisibleDataPoints;
                config[wjf()] = VisibleZeroPoint;
                config[wji()] = MeshFaceSelection;
                config[wjh()] = VisibleTable;
                config[wjj()] = ShowTransparent;
                config[wjk()] = ShowPerspective;
                // Saved as an int, which LoadSettings narrows through byte when reading it back.
                config[wjl()] = (int)viewportLayout1.ActiveViewport.DisplayMode;
                config[wjm()] = Transparency;
                config[wjn()] = BevAPI.UseObjectSnap;
                config[wjo()] = BevAPI.ObjectSnap;

            }
        }

        /// <summary>
        /// Sets up four stationary directional lights. Light3 is the brightest and Light4 points
        /// along +Z. Lights 5 to 8 are switched off, and a fixed ambient colour is set.
        /// </summary>
        void SetLights()
        {
            Bev5xViewport v2 = BevAPI.Viewport;
            v2.Light1.Active = true;
            v2.Light1.Type = lightType.Directional;
            v2.Light1.Stationary = true;
            v2.Light1.Color = Color.FromArgb(60, 60, 60);
            v2.Light1.Direction = new Vector3D(-0.5, 0.7, -0.3);

            v2.Light2.Active = true;
            v2.Light2.Type = lightType.Directional;
            v2.Light2.Stationary = true;
            v2.Light2.Color = Color.FromArgb(60, 60, 60);
            v2.Light2.Direction = new Vector3D(0.5, 0.7, -0.3);

            v2.Light3.Active = true;
            v2.Light3.Type = lightType.Directional;
            v2.Light3.Stationary = true;
            v2.Light3.Color = Color.FromArgb(155, 155, 155);
            v2.Light3.Direction = new Vector3D(0, 1, -0.1);

            v2.Light4.Active = true;
            v2.Light4.Type = lightType.Directional;
            v2.Light4.Stationary = true;
            v2.Light4.Color = Color.FromArgb(50, 50, 50);
            v2.Light4.Direction = new Vector3D(0, 0, 1);

            v2.Light5.Active = false;
            v2.Light6.Active = false;
            v2.Light7.Active = false;
            v2.Light8.Active = false;
            
            v2.AmbientLight = Color.FromArgb(216, 216, 216);
        }

        /// <summary>
        /// here we going to run the command that user selects from random places
        /// </summary>
        /// <param name="cmd">command string</param>
        public void RunCommand(string cmd)
        {
            // This return comes before the try block, so a rejected request leaves the finally
            // block's resets and undo snapshot to the command already running.
            if (CommandActive) { return; }

            try
            {
                // Unknown names do nothing, but the finally block still runs and, for most names,
                // still records an undo snapshot.
                if (Commands.ContainsKey(cmd))
                {
                    // Leaves entity-snap mode and nudges the cursor one pixel to the right before
                    // the command starts.
                    if (BevAPI.Viewport.ActionMode == actionType.EntitySnap)
                    {//fix oob problem with ctlr right clicks
                        BevAPI.Viewport.ActionMode = actionType.None;
                        Cursor.Position = new System.Drawing.Point(Cursor.Position.X + 1, Cursor.Position.Y);
                    }
                    CommandActive = true;
                    SetInfo(dkb(), Color.Black);
                    lastcommand = cmd;
                    // The eww() and ewx() commands keep the toolbar enabled, and the finally block
                    // records no undo snapshot for them.
                    if (cmd != eww() && cmd != ewx()) toolbar.Enabled = false;
                    CommandLabel.Text = cmd;
                    viewportLayout1.Focus();

                    // don't treat the pick event as being on the viewport itself!!
                    viewportLayout1.Capture = false;

                    // The command runs synchronously on this thread. BreakCommandException ends it
                    // quietly, while other exceptions are shown in a message box.
                    Commands[cmd].Invoke();
                }
            }
            catch (BreakCommandException)
            {
                viewportLayout1.Invalidate();
            }
            catch (Exception excc)
            {
                MessageBox.Show(excc.Message);
                viewportLayout1.Invalidate();
            }
            finally
            {
                // Runs after success, a break or an error, and returns the form to its idle state.
                CommandActive = false;
                if (cmd != eww() && cmd != ewx()) toolbar.Enabled = true;
                CommandLabel.Text = dkb();
                Prompt.Text = dkb();
                if (cmd != eww() && cmd != ewx()) viewportLayout1.UndoSnapshot(cmd);
                // Clears the static viewport event so no handler left by the finished command
                // stays active.
                Bev5xViewport.ActiveEvent = null;
                viewportLayout1.CursorShowPickBox = true;
                BevAPI.UpdateVisibility();
            }
        }

        /// <summary>
        /// Works in two stages. The first call records three picked points in static fields and
        /// returns. Each later call picks three new points and reports the differences from those
        /// first points.
        /// </summary>
        [Command("CatcherPosition")]
        static void CatcherPosition()
        {

            Point3D start, end, mid;

            // The stored points are never reset here, so every later call compares against the
            // first set recorded.
            if (CatcherPosOrig1 == null)
            {
                start = BevAPI.GetPoint(wjp());
                end = BevAPI.GetPoint(wjq());
                mid = BevAPI.GetPoint(wjr());
                CatcherPosOrig1 = start;
                CatcherPosOrig2 = end;
                CatcherPosOrig3 = mid;
                return;
            }

            Point3D s2 = BevAPI.GetPoint(wjs());
            Point3D e2 = BevAPI.GetPoint(wjt());
            Point3D m2 = BevAPI.GetPoint(wju());

            // Component-wise offsets. For example, an original start of (10, 0, 5) and a new start
            // of (12, -1, 5) give pt1 = (2, -1, 0).
            Double x = s2.X - CatcherPosOrig1.X;
            Double y = s2.Y - CatcherPosOrig1.Y;
            Double z = s2.Z - CatcherPosOrig1.Z;
            Double x2 = e2.X - CatcherPosOrig2.X;
            Double y2 = e2.Y - CatcherPosOrig2.Y;
            Double z2 = e2.Z - CatcherPosOrig2.Z;
            Double x3 = m2.X - CatcherPosOrig3.X;
            Double y3 = m2.Y - CatcherPosOrig3.Y;
            Double z3 = m2.Z - CatcherPosOrig3.Z;


            Point3D pt1 = new Point3D(x, y, z);
            Point3D pt2 = new Point3D(x2, y2, z2);
            Point3D pt3 = new Point3D(x3, y3, z3);

            string sx = dkb();
            sx += wjv();
            sx += CatcherPosOrig1.ToString() + dqb();
            sx += CatcherPosOrig2.ToString() + dqb();
            sx += CatcherPosOrig3.ToString() + dqb();

            sx += wjw();
            sx += s2.ToString() + dqb();
            sx += e2.ToString() + dqb();
            sx += m2.ToString() + dqb();

            sx += wjx();
            sx += pt1.ToString() + dqb();
            sx += pt2.ToString() + dqb();
            sx += pt3.ToString() + dqb();

            // The report, with the original points, the new points and the offsets, is copied to
            // the clipboard and also shown.
            Clipboard.SetText(sx);
            MessageBox.Show(wjy() + sx);

        }

        [Command("MacMat")]
        public static void MacMat()
        {
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            MacMatForm2 form = new MacMatForm2(mac, mat);
            form.ShowDialog();
            // Toolpaths are recalculated after the dialog closes, whatever the dialog result.
            BevAPI.RecalcAllToolpaths();
            BevAPI.FileName = BevAPI.FileName;
        }

        [Command("Print")]
        public static void Print()
        {
            // Sets the active command text, then prints the viewport.
            BevAPI.SetCommand(LTF.Print);
            BevAPI.Viewport.Print(false);
        }

        [Command("Preferences")]
        public static void Settings()
        {
            BevAPI.SetCommand(LTF.Preferences);
            using (SettingsForm frm = new SettingsForm())
            {
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// sketch controls the sketch plane and the ability to sketch or not
        /// </summary>
        [Command("Sketch")]
        public static void Sketch()
        {
            // Toggles sketching. With no sketch plane set it starts a sketch; otherwise it
            // finishes the current one.
            BevAPI.SetCommand(LTF.Sketch);
            Bev5xViewport s1 = BevAPI.Viewport;
            if (s1.SketchPlane == null)
            {
                // The selected plane goes through SetSketchPlane to face the camera before it
                // becomes the sketch plane.
                Plane p2 = BevAPI.SelectPlane(false);

                if (Self.CADSketch != null)
                {
                    Self.CADSketch.Caption = LTF.Finish;
                    Self.CADSketch.Image = Self.imageList1.Images[wjz()]; //red tick icon
                }
                p2 = SetSketchPlane(p2);
                BevAPI.SetSketchPlane(p2);
                // The dkb() caption and id make AddMRUPlane generate a numbered name for the new
                // entry.
                Self.AddMRUPlane(dkb(), dkb(), p2);

                Vector3D np = p2.AxisZ.Clone() as Vector3D;
                np.Normalize();
                string s = np.ToString();
                np.Negate();
                s = np.ToString();
                // The main grid is hidden while sketching and restored from VisibleGrid when the
                // sketch is finished.
                s1.ActiveViewport.Grids[0].Visible = false;
                if (Self.CADModifySketch != null) Self.CADModifySketch.Enabled = true;
            }
            else //finish the sketch after it was drawn
            {
                // Undoes the start branch: disables modify-sketch, restores the grid, clears the
                // plane and resets the button's caption and icon.
                if (Self.CADModifySketch != null) Self.CADModifySketch.Enabled = false;
                s1.ActiveViewport.Grids[0].Visible = Self.VisibleGrid;
                BevAPI.SetSketchPlane(null);
                if (Self.CADSketch != null)
                {
                    Self.CADSketch.Caption = LTF.Sketch;
                    Self.CADSketch.Image = Self.CADSketchImage; //normal sketch icon
                }
                s1.Entities.UpdateBoundingBox();
                s1.Invalidate();
            }
            
        }
        //this one has all the known planes in the right click
        void AddMRUPlane(string caption, string id, Plane p)
        {
            // Does nothing when there is no drop menu to add to.
            if (CADSketchDrop == null) return;
            // A plane equal to one already stored is not added a second time.
            foreach (Plane pv in MRUPlanes.Values)
            {
                if (pv.Equals(p))//same plane
                    return;
            }
            // Generated names count the stored planes. For example, with two planes stored, the
            // new one is LTF.Plane + huh() + "3".
            if (id == dkb())
                id = caption = LTF.Plane + huh() + (MRUPlanes.Count + 1).ToString();

            RPMenuItem mi = CADSketchDrop.AddLeftMenuItem(caption, null, id);
            mi.Click += S1_Click;
            mi.MouseEnter += S1_MouseEnter;
            mi.MouseLeave += S1_MouseLeave;

            // The id keys the plane, and the S1 handlers look it up through the menu item's
            // unique_id.
            MRUPlanes[id] = p; //where we save plane
        }

        /// <summary>
        /// Hides the preview grid (Grids[2]) that S1_MouseEnter shows.
        /// </summary>
        private void S1_MouseLeave(object sender, EventArgs e)
        {
            Bev5xViewport vu1 = BevAPI.Viewport;

            vu1.ActiveViewport.Grids[2].Visible = false;

            vu1.Invalidate();
        }

        /// <summary>
        /// Previews a stored plane by putting Grids[2] on it while the pointer is over its menu
        /// item.
        /// </summary>
        void S1_MouseEnter(object sender, EventArgs e)
        {
            RPMenuItem mi = sender as RPMenuItem;
            if (!MRUPlanes.ContainsKey(mi.unique_id)) return;
            Plane p12 = MRUPlanes[mi.unique_id];
            if (p12 == null) return;
            Bev5xViewport vu1 = BevAPI.Viewport;

            vu1.ActiveViewport.Grids[2].Plane = p12;
            vu1.ActiveViewport.Grids[2].Visible = true;

            vu1.Invalidate();
        }

        /// <summary>
        /// Picking a stored plane from the menu makes it the sketch plane straight away.
        /// </summary>
        void S1_Click(object sender, EventArgs e)
        {
            RPMenuItem mi = sender as RPMenuItem;
            if (!MRUPlanes.ContainsKey(mi.unique_id)) return;
            Plane p12 = MRUPlanes[mi.unique_id];
            if (p12 == null) return;
            SetMruPlane(p12);
        }

        /// <summary>
        /// Repeats the start branch of Sketch for a known plane, without selecting a plane or
        /// adding it to MRUPlanes.
        /// </summary>
        public void SetMruPlane(Plane p)
        {
            Bev5xViewport s1 = BevAPI.Viewport;

            if (Self.CADSketch != null)
            {
                Self.CADSketch.Caption = LTF.Finish;
                Self.CADSketch.Image = Self.imageList1.Images[wjz()]; //red tick icon
            }

            // The stored plane is passed to SetSketchPlane, which may flip it and returns the
            // orientation actually used.
            p = SetSketchPlane(p);
            BevAPI.SetSketchPlane(p);
            s1.ActiveViewport.Grids[0].Visible = false;
            if (Self.CADModifySketch != null) Self.CADModifySketch.Enabled = true;

            Self.toolbar.Refresh();

            s1.Invalidate();
        }

        /// <summary>
        /// Shows or hides a marker at GetPoint.LastPoint in the active viewport.
        /// </summary>
        public void ShowLastPoint(bool show)
        {
            // The label is created once and reused on later calls.
            if (LastPointLabel == null)
            {
                LastPointLabel = new devDept.Eyeshot.Control.Labels.ImageOnly(Point3D.Origin, Glyphs.point_32);
                LastPointLabel.Alignment = ContentAlignment.MiddleCenter;
                LastPointLabel.Selectable = false;
            }
            // Added only if it is missing, so repeated calls do not add duplicate labels.
            if (!viewportLayout1.ActiveViewport.Labels.Contains(LastPointLabel))
            {
                viewportLayout1.ActiveViewport.Labels.Add(LastPointLabel);
            }
            LastPointLabel.Visible = show;
            LastPointLabel.AnchorPoint = GetPoint.LastPoint;
        }


        /// <summary>
        /// here we are setting the sketch plane and making sure he plane we want is the closest persective to the mouse
        /// </summary>
        /// <param name="p">plane</param>
        /// <returns>new plane</returns>
        public static Plane SetSketchPlane(Plane p)
        {
            // First, Flip is called on the passed plane itself whenever its Z axis has a negative
            // dot product with the camera view normal, so its normal faces the viewer.
            Bev5xViewport v2 = BevAPI.Viewport;

            //this make sure it points at the camera
            if (Vector3D.Dot(v2.ActiveViewport.Camera.ViewNormal, p.AxisZ) < 0)//even its on the opposite direciton
                p.Flip();


            //then correct orientation
            double rz = Math.PI / 2;
            // Three copies are rotated by 90, 180 and 270 degrees about their own Z axis through
            // the origin, giving four candidate orientations with the same normal.
            Plane p1 = p.Clone() as Plane;
            Plane p2 = p.Clone() as Plane;
            Plane p3 = p.Clone() as Plane;
            p1.Rotate(rz, p1.AxisZ, p1.Origin);
            p2.Rotate(rz * 2, p2.AxisZ, p2.Origin);
            p3.Rotate(rz * 3, p3.AxisZ, p3.Origin);

            Point3D origin;
            Vector3D axisX;
            Vector3D axisY;
            Vector3D axisZ;
            v2.ActiveViewport.Camera.GetFrame(out origin, out axisX, out axisY, out axisZ);

            // Each candidate's X axis is measured against the camera's X axis, and the smallest
            // angle wins.
            double angle1 = Vector3D.AngleBetween(axisX, p.AxisX);
            double angle2 = Vector3D.AngleBetween(axisX, p1.AxisX);
            double angle3 = Vector3D.AngleBetween(axisX, p2.AxisX);
            double angle4 = Vector3D.AngleBetween(axisX, p3.AxisX);

            // Comparisons are strict, so ties keep the original plane. For example, angles 1.2,
            // 0.4, 2.0 and 1.6 choose p1, while 0.2, 1.4, 2.9 and 1.7 keep p.
            if (angle2 < angle1 && angle2 < angle3 && angle2 < angle4)
                p = p1;
            else if (angle3 < angle1 && angle3 < angle2 && angle3 < angle4)
                p = p2;
            else if (angle4 < angle1 && angle4 < angle2 && angle4 < angle3)
                p = p3;

            v2.ActiveViewport.Camera.GetFrame(out origin, out axisX, out axisY, out axisZ);

            return p;
        }
    }
}
