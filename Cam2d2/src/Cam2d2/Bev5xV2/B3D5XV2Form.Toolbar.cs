/*
 * Builds the form's tabbed toolbar and its keyboard shortcuts, either by running a Lisp definition
 * file or, when no such file is found, from a fixed layout written in code. The Lisp names
 * registered in CreateLispToolbar call back into handlers here, which read their arguments and
 * pass them to AddButtonTo, AddMenuItemTo or AddSubItemTo. Those helpers store the command string
 * in Tag and attach runCommandButtonClick. Both paths fill the same fields (toolbar, mru,
 * CADSketch, CADModifySketch, CADSketchDrop, BtnRapids, BtnStock, BtnTube) and the Shortcuts map
 * from ShortKey to command string. Both paths end with CreateCustomToolbar, the PageIndexChanged
 * hook and FinalizeLayout, once all tabs exist.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.RPTools;
using DORROTRA.ILISP;

namespace Cam2d2.Bev5xV2
{
    public partial class B3D5XV2Form : Form, IHelpIDOverride
    {
        void CreateToolbar()
        {
            // The toolbar is created and added to the form first, because every later step, in
            // both the script handlers and the fixed layout, adds tabs and items to this field.
            toolbar = new RPToolBar(CoreAPI.PathData + ".gbg",
                Glyphs.sysbutton_new, true,
                LTF.AddToQuickAccessTools, LTF.Delete, LTF.AddToCustomToolbar, LTF.Delete, false);
            Controls.Add(toolbar);

            string CoreData = CoreAPI.PathData;
            string CoreLSP = CoreAPI.PathLSP;
            // The definition file is searched for in this order: .gbi in the LISP directory, then
            // .gbi in the data directory, then .gbd in the LISP directory. If none exists, path is
            // left at the last candidate, the File.Exists test below fails and the fixed layout is
            // built instead.
            String path = Path.Combine(CoreLSP, ".gbi");
            if (!File.Exists(path))
            {
                path = Path.Combine(CoreData, ".gbi");
                if (!File.Exists(path))
                    path = Path.Combine(CoreLSP, ".gbd");
            }
            if (File.Exists(path))
            {
                // CreateLispToolbar catches its own exceptions, so a script that fails part way
                // still reaches the three layout calls below with whatever tabs it had already
                // added.
                CreateLispToolbar(path);
                toolbar.CreateCustomToolbar();
                toolbar.TabControl.PageIndexChanged += TabControl_PageIndexChanged;
                toolbar.FinalizeLayout();
            }
            else
            {
                //
                // system menu...
                //
                var bt = toolbar.SystemButton.AddLeftMenuItem(LTF.New, imageList1.Images[0], ".EW", false);
                // Each system menu item keeps its command string in Tag and shares
                // runCommandButtonClick as its click handler, and the same pattern repeats for the
                // items that follow.
                bt.Tag = ".EW";
                bt.Click += runCommandButtonClick;

                var bw = toolbar.SystemButton.AddLeftMenuItem(LTF.Open, imageList1.Images[1], ".EO", false);
                bw.Tag = ".EO";
                bw.Click += runCommandButtonClick;
                // Shortcuts maps a ShortKey to a command string, so this key runs the same command
                // as the Open menu item.
                Shortcuts.Add(new ShortKey(Keys.O, true, false, false), ".EO");

                var bi = toolbar.SystemButton.AddLeftMenuItem(LTF.Import, imageList1.Images[2], ".EO;@EFI", false);
                bi.Tag = ".EO;@EFI";
                bi.Click += runCommandButtonClick;

                var bg = toolbar.SystemButton.AddLeftMenuItem(LTF.Save, imageList1.Images[3], ".ES", false);
                bg.Tag = ".ES";
                bg.Click += runCommandButtonClick;
                Shortcuts.Add(new ShortKey(Keys.S, true, false, false), ".ES");

                var bv = toolbar.SystemButton.AddLeftMenuItem(LTF.SaveAs, Glyphs.SaveAs, ".SS^C:", false);
                bv.Tag = ".SS^C:";
                bv.Click += runCommandButtonClick;

                var bu = toolbar.SystemButton.AddLeftMenuItem(".ELOA", imageList1.Images[4], ".ELO'A", false);
                bu.Click += runCommandButtonClick;
                bu.Tag = ".ELOA";

                var bp = toolbar.SystemButton.AddLeftMenuItem(LTF.Samples, imageList1.Images[6], ".ENC", false);
                bp.Click += runCommandButtonClick;
                bp.Tag = ".ENC";

                // The recent files entry gets no command or click handler here. It is kept in mru,
                // and LoadMru is called right after the assignment, the same pairing that
                // LispCreateSystemRecentFiles uses.
                mru = toolbar.SystemButton.AddLeftMenuItem(LTF.RecentFiles, imageList1.Images[5], ".[F", false);

                LoadMru();

                var bm = toolbar.SystemButton.AddLeftMenuItem(LTF.Preferences, imageList1.Images[7], ".NA", false);
                bm.Click += runCommandButtonClick;
                bm.Tag = ".NA";

                var bk = toolbar.SystemButton.AddLeftMenuItem(LTF.Properties, imageList1.Images[8], ".KXY", false);
                bk.Click += runCommandButtonClick;
                bk.Tag = ".KXY";

                var bj = toolbar.SystemButton.AddLeftMenuItem(LTF.Layer, imageList1.Images[9], ".KXO", false);
                bj.Click += runCommandButtonClick;
                bj.Tag = ".KXO";

                var bo = toolbar.SystemButton.AddLeftMenuItem(".EGT", Glyphs.dorrotra_print_24, ".FMD", false);
                bo.Click += runCommandButtonClick;
                bo.Tag = ".EGT";

                var bo2 = toolbar.SystemButton.AddLeftMenuItem(".FMD", imageList1.Images[10], ".FMD", false);
                bo2.Click += runCommandButtonClick;
                bo2.Tag = ".FMD";

                //
                // CAD Tab
                //
                var cad = toolbar.AddTab(LTF.CAD);

                // The ShortKey passed to AddButton goes with the Undo command, and the next line
                // adds Backspace as a second key for the same command.
                AddButton(cad, LTF.Undo, imageList1.Images[12], "EWW", new ShortKey(Keys.Z, true, false, false));
                Shortcuts.Add(new ShortKey(Keys.Back, false, false, false), "EWW");

                // FinishGroup closes the group of buttons added since the previous group. Its
                // return value can also hold drop-down items, as Redo is added to it here.
                var redo = cad.FinishGroup(LTF.System).AddLeftMenuItem(LTF.Redo, imageList1.Images[13], ".EWX", false);
                Shortcuts.Add(new ShortKey(Keys.Y, true, false, false), ".EWX");
                redo.Tag = ".EWX";
                redo.Click += runCommandButtonClick;

                AddButton(cad, LTF.Align, imageList1.Images[14], ".MIZ;C:K");

                AddButton(cad, LTF.ZPosition, imageList1.Images[15], ".X\\G^C;Z;N", null);

                AddButton(cad, LTF.Rotate, imageList1.Images[16], ".FHO");

                cad.FinishGroup(LTF.Model);

                // Sketch and Modify are kept in fields so other form code can reach them. Modify
                // starts disabled, as AddButtonTo also does when a script builds the same command.
                CADSketch = AddButton(cad, LTF.Sketch, imageList1.Images[17], ".NFO", new ShortKey(Keys.S, false, false, false));

                CADModifySketch = AddButton(cad, LTF.Modify, imageList1.Images[17], ".X\\G^C;S;E", null);
                CADModifySketch.Enabled = false;

                // The Sketch group's result is stored as CADSketchDrop. On the script path,
                // SKETCH-RECENT sets this field instead.
                CADSketchDrop = cad.FinishGroup(LTF.Sketch);

                AddButton(cad, LTF.Line, imageList1.Images[18], ".MUR", new ShortKey(Keys.L, false, false, false));

                AddButton(cad, LTF.Arc, imageList1.Images[19], ".MJP", new ShortKey(Keys.A, false, false, false));

                AddButton(cad, LTF.Circle, imageList1.Images[20], ".XPO2", new ShortKey(Keys.C, false, false, false));

                // Rectangle, Spline, Text and Axis are added to the value returned for the Draw
                // group, not to the tab itself.
                var draw = cad.FinishGroup(LTF.Draw);

                AddButton(draw, LTF.Rectangle, imageList1.Images[21], ".NAZ", new ShortKey(Keys.N, false, false, false));

                AddButton(draw, LTF.Spline, imageList1.Images[22], ".NIP");

                AddButton(draw, LTF.Text, imageList1.Images[23], ".MCR;E;C:O;0,0;1\"");

                AddButton(draw, LTF.Axis, imageList1.Images[24], ".FUC");

                AddButton(cad, LTF.Extend, imageList1.Images[25], ".MRN;P;R90C:K");

                AddButton(cad, LTF.Project, imageList1.Images[26], ".NAI");

                AddButton(cad, LTF.ZeroFillet, imageList1.Images[27], ".XPO1");

                cad.FinishGroup(LTF.Modify);

                AddButton(cad, LTF.Delete, imageList1.Images[28], "DRQ", new ShortKey(Keys.Delete, false, false, false));
                // Assigning through the indexer replaces any existing binding for E, so both E and
                // the Delete key run the delete command.
                Shortcuts[new ShortKey(Keys.E, false, false, false)] = ("DRQ");

                AddButton(cad, LTF.Move, Glyphs.move, ".MWBC;S;E", new ShortKey(Keys.M, false, false, false));

                AddButton(cad, LTF.Rotate, imageList1.Images[30], ".FHO");

                // Copy uses Keys.C with different flags from Circle (false, true, false against
                // all false), so the two bindings are separate keys in Shortcuts.
                AddButton(cad, LTF.Copy, imageList1.Images[31], ".EWS", new ShortKey(Keys.C, false, true, false));

                var trans = cad.FinishGroup(LTF.Transform);

                AddButton(trans, LTF.Scale, Glyphs.scale, ".NCH", null);

                AddButton(trans, LTF.PolarArray, imageList1.Images[32], ".XPOPOL");

                AddButton(trans, LTF.RectangularArray, imageList1.Images[33], ".XPOREC");

                AddButton(trans, LTF.Explode, imageList1.Images[34], ".MRJ");

                AddButton(cad, LTF.Measure, imageList1.Images[35], ".MVN", new ShortKey(Keys.D, true, false, false));

                AddButton(cad, LTF.Id, imageList1.Images[36], ".MTE");

                cad.FinishGroup(LTF.Info);

                //
                // CAM Tab
                //
                var cam = toolbar.AddTab(LTF.CAM);

                AddButton(cam, LTF.ZeroPoint, imageList1.Images[37], ".X\\GTO");

                AddButton(cam, LTF.Curves, imageList1.Images[38], ".MOM");

                AddButton(cam, LTF.Toolpath, imageList1.Images[39], ".X\\GTDP");
                AddButton(cam, LTF.Auto, imageList1.Images[39], ".X\\TPM");
                // Rapids, Stock and Define are stored in the same fields that AddButtonTo fills
                // when these command strings come from a script.
                BtnRapids = AddButton(cam, LTF.Rapids, imageList1.Images[40], ".X\\GTDR");

                AddButton(cam, LTF.Simulate, imageList1.Images[41], ".X\\GST");

                AddButton(cam, LTF.DataPoints, imageList1.Images[42], ".X\\GTP");

                BtnStock = AddButton(cam, LTF.Stock, imageList1.Images[43], ".X\\TMS");

                AddButton(cam, LTF.CreatePart, imageList1.Images[44], ".X\\TPC");

                BtnTube = AddButton(cam, LTF.Define, imageList1.Images[45], ".X\\N;@BTD");

                cam.FinishGroup(LTF.CAM);

                //
                // Tools Tab
                //
                var tools = toolbar.AddTab(LTF._TOOLS);

                AddButton(tools, LTF.Grid, imageList1.Images[46], ".MRX");

                //
                // get material and machine
                //
                if (CoreAPI.IsFeatureEnabled("PointFixture", true, true, true))
                {
                    // Fixture buttons appear only when the PointFixture feature is on and a
                    // fixture file exists for the current machine. LispCheckPointFixture repeats
                    // this test for the script path, so the two must be kept in step.
                    Material2 m;
                    Machine2 ma;
                    CamAPI.GetMatMacOrDefault(out m, out ma);
                    // The file name comes from the machine's Name, not the material's. Each
                    // character that is invalid in file names becomes an underscore, so a machine
                    // named "Mill: 5x" gives the file PathShared\.stools\Mill_ 5x.gbf.
                    String matName = ma.Name;
                    char[] fileNameInvalidChars = Path.GetInvalidFileNameChars();
                    foreach (char c in fileNameInvalidChars)
                        matName = matName.Replace(c, '_');

                    //
                    // load fixture definition file if it exists.
                    //
                    string fixturePath = CoreAPI.PathShared + "\\.stools\\" + matName + ".gbf";
                    if (File.Exists(fixturePath))
                    {
                        AddButton(tools, LTF.Point, imageList1.Images[47], ".XEOPT");
                        AddButton(tools, LTF.Rapids, imageList1.Images[48], ".XEORP");
                    }
                }

                // The Fixture group is closed even when neither fixture button was added.
                tools.FinishGroup(LTF.Fixture);
                AddButton(tools, LTF.ThreePoints, imageList1.Images[49], ".XPOTPL");
                AddButton(tools, LTF.Import, imageList1.Images[50], ".MJX");
                AddButton(tools, LTF.Export, imageList1.Images[51], ".MRK");
                AddButton(tools, LTF.DropCurve, imageList1.Images[52], ".XPODC");
                AddButton(tools, LTF.Section, imageList1.Images[53], ".NFS");
                AddButton(tools, LTF.Slice, imageList1.Images[54], ".XPOS");
                AddButton(tools, LTF.Normals, imageList1.Images[55], ".X\\UEA3");
                AddButton(tools, LTF.Spiral, imageList1.Images[56], ".OKK");

                tools.FinishGroup(LTF.Tools);

                //
                // tag tube Tab
                //
                var tube = toolbar.AddTab(LTF.Tag);

                AddButton(tube, LTF._TUBE, imageList1.Images[57], "BTS");

                tube.FinishGroup(LTF.AngleTube);

                AddButton(tube, "@BKL", imageList1.Images[58], "@BKL");

                AddButton(tube, "@BKT", imageList1.Images[59], "@BKT");

                AddButton(tube, "@BKF", imageList1.Images[60], "@BKF");

                // Captions can hold line breaks, so "\n90°\n" spreads this label over three lines.
                AddButton(tube, LTF.FOL + "\n90°\n" + LTF.Bends, imageList1.Images[61], "@BKN");

                AddButton(tube, LTF.FOL + "\n45°\n" + LTF.Bends, imageList1.Images[62], "@FOL");

                AddButton(tube, LTF.NONE + "\n45°\n" + LTF.Bends, imageList1.Images[63], "@NONE");

                tube.FinishGroup(LTF.Bends);

                AddButton(tube, LTF.Part, imageList1.Images[64], "@PART");

                AddButton(tube, LTF.Handle, imageList1.Images[65], "@HANDLE");

                AddButton(tube, LTF.Overlap, imageList1.Images[66], "@EXTEND");

                AddButton(tube, LTF.No + "\n" + LTF.Content, imageList1.Images[67], "@NO");

                AddButton(tube, LTF.Exempt, imageList1.Images[68], "@EXEMPT");

                tube.FinishGroup(LTF.Options);

                // This is the same finishing sequence as in the script branch, run after the last
                // tab is built.
                toolbar.CreateCustomToolbar();
                toolbar.TabControl.PageIndexChanged += TabControl_PageIndexChanged;
                toolbar.FinalizeLayout();

            }
        }
        /// <summary>
        /// Writes each image to a file named after its key, in an imagelist folder relative to the
        /// process current directory. CreateLispToolbar changes that directory, so where the files
        /// land depends on whether it has already run.
        /// </summary>
        private void SaveImagelist(ImageList imgs)
        {
            for (int n = 0; n < imgs.Images.Count; n++)
            {
                String f = imgs.Images.Keys[n].ToString();
                imgs.Images[n].Save("imagelist\\" + f);
            }
        }

        void CreateLispToolbar(String path)
        {
            // The definition file builds the toolbar by calling these seven names, each bound to a
            // handler in this class.
            var L = new CoreLisp();
            // Create the Core toolbar commands.
            //
            L.Defun("TOOLBAR-TAB", LispCreateToolbarTab);
            L.Defun("TOOLBAR-BUTTON", LispCreateToolbarButton);
            L.Defun("TOOLBAR-GROUP", LispCreateToolbarGroup);
            L.Defun("SYSTEM-BUTTON", LispCreateSystemButton);
            L.Defun("SYSTEM-RECENT-FILES", LispCreateSystemRecentFiles);
            L.Defun("SKETCH-RECENT", LispCreateSketchRecent);
            L.Defun("CHECK-POINT-FIXTURE", LispCheckPointFixture);

            try
            {
                // the toolbar should be in a file named .gbi in the
                // [application directory]/LISP or [application directory]/SHARED
                // directory. Set up these directories as the current directories
                // before loading it.
                //
                Directory.SetCurrentDirectory(CoreAPI.PathLSP); // shared\lisp directory
                // Load runs the whole file after the current directory is set above. That
                // directory is process-wide and stays changed after this method returns.
                L.Load(path);
            }
            catch (Exception e)
            {
                // Any failure, whether in parsing or inside a handler, is shown in a message box
                // and swallowed, so CreateToolbar goes on to finish the layout.
                MessageBox.Show("Error while parsing Toolbar file\n\n" + e.Message);
            }
        }

        /// <summary>
        /// Returns TypeT.T when the fixture file for the current machine exists and nil (null)
        /// otherwise. The machine name is cleaned the same way as in CreateToolbar, so a script can
        /// test the same condition the fixed layout uses.
        /// </summary>
        object LispCheckPointFixture(LispEngine L, Cons args)
        {
            //
            // if a points file for the current machine is available, return true.
            // otherwise nil.
            //
            if (CoreAPI.IsFeatureEnabled("PointFixture", true, true, true))
            {
                Material2 m;
                Machine2 ma;
                CamAPI.GetMatMacOrDefault(out m, out ma);
                string matName = ma.Name;
                char[] fileNameInvalidChars = Path.GetInvalidFileNameChars();
                foreach (char c in fileNameInvalidChars)
                    matName = matName.Replace(c, '_');

                //
                // load fixture definition file if it exists.
                //
                string fixturePath = CoreAPI.PathShared + "\\.stools\\" + matName + ".gbf";
                if (File.Exists(fixturePath))
                    return TypeT.T;
            }
            return null;
        }

        // Use the RPToolButton argument as the SketchDrop menu
        object LispCreateSketchRecent(LispEngine L, Cons args)
        {
            object ptr = null;
            // One argument is read. If it is not an RPToolButton, the as cast gives null and
            // CADSketchDrop is cleared.
            L.GetArg(ref args, ref ptr, true);
            var button = ptr as RPToolButton;
            L.CheckArgSentinel(args);
            CADSketchDrop = button;
            return null;
        }

        // Add a RPToolButton to the SystemMenu using the argument if passed, otherwise using
        // an internal glyph.
        object LispCreateSystemRecentFiles(LispEngine L, Cons args)
        {
            // The default image name is LTF.Samples. Whenever imgfile still equals it after the
            // optional argument is read, the image that was looked up is replaced by
            // imageList1.Images[5], the same glyph the fixed layout uses for recent files.
            string imgfile = LTF.Samples;
            if (args != null)
                L.GetStringArg(ref args, ref imgfile);
            L.CheckArgSentinel(args);
            var img = GetToolImage(imgfile);
            if (imgfile == LTF.Samples)
                img = imageList1.Images[5];
            mru = toolbar.SystemButton.AddLeftMenuItem(LTF.RecentFiles, img, ".[F", false);
            LoadMru();
            return null;
        }

        // Add a RPToolButtonGroup (outline box) around one or more tool buttons,
        // The argument is the tab area, and the optional second argument
        // is the label text.
        object LispCreateToolbarGroup(LispEngine L, Cons args)
        {
            string caption = null;
            object obj = null;
            // The first argument must be a tab area. The group value returned goes back to the
            // script, which can pass it on to later calls.
            L.GetArg(ref args, ref obj, true);
            var ta = obj as RPToolBarTabArea;
            if (ta == null)
                Errors.BadArgumentType(L, "(TOOLBAR-GROUP tabarea ...)", obj);
            L.GetStringArg(ref args, ref caption);
            return ta.FinishGroup(@caption);
        }

        // Add a RPToolButton (a graphical tool icon that invokes the action
        // when clicked). The argument is the RPToolButtonGroup into which
        // the button will be added.
        object LispCreateToolbarButton(LispEngine L, Cons args)
        {
            string imgfile = null;
            string caption = null;
            string uid = null;
            string shortKey = null;
            object obj = null;
            // The first argument decides the parent type. At the end, the casts are tried in the
            // order tab area, tool button, menu item to choose the helper that builds the item.
            L.GetArg(ref args, ref obj, true);
            var tc = obj as RPToolBarTabArea;
            var tb = obj as RPToolButton;
            var menuitem = obj as RPMenuItem;
            if (tc == null && tb == null && menuitem == null)
                Errors.BadArgumentType(L, "(TOOLBAR-BUTTON toolbutton|tabarea ...)", obj);

            L.GetStringArg(ref args, ref caption);

            // A caption equal to LTF.Delete means a separator, not a button. The separator goes
            // into a menu item's drop-down or a tool button's left menu, and nothing is added for
            // a tab area. The call returns nil here without reading any more arguments.
            if (caption == LTF.Delete)
            {
                if (menuitem != null && caption == LTF.Delete)
                    menuitem.DropDownItems.Add(new ToolStripSeparator());
                else if (tb != null)
                    tb.LeftMenu.Items.Add(new ToolStripSeparator());
                return null;
            }

            // The image and shortcut slots each accept nil as a placeholder, which is skipped and
            // leaves the value null. For example, (TOOLBAR-BUTTON tab "Line" nil ".MUR" "L")
            // leaves imgfile null and sets uid to ".MUR" and shortKey to "L".
            if (args != null && args.Car == null)
                args = args.Cdr as Cons;
            else
                L.GetStringArg(ref args, ref imgfile);

            L.GetStringArg(ref args, ref uid);

            if (args != null && args.Car == null)
                args = args.Cdr as Cons;
            else
            {
                L.GetStringArg(ref args, ref shortKey);
                // A non-empty shortcut is parsed into a ShortKey and bound to uid, replacing any
                // earlier binding for that key. Without a uid nothing is bound, but the text is
                // still passed on for the tooltip.
                if (!string.IsNullOrEmpty(shortKey))
                {
                    ShortKey sk = new ShortKey(shortKey);
                    if (uid != null)
                        Shortcuts[sk] = uid;
                }
            }
            L.CheckArgSentinel(args);
            // GetToolImage returns null for a missing or unloadable image, so the item is then
            // built with no image.
            Image image = GetToolImage(imgfile);

            if (tc != null)
                return AddButtonTo(tc, caption, image, uid, shortKey);
            else if (tb != null)
                return AddMenuItemTo(tb, caption, image, uid, shortKey);
            else
                return AddSubItemTo(menuitem, caption, image, uid, shortKey);
        }

        // Load an image either from a base-64 encoded embedded image string
        // or from a file.
        static Image GetToolImage(string imgfile)
        {
            Image retval = null; //default if no image
            if (imgfile != null)
            {
                // A name counts as a file when it has more than four characters and the fourth
                // character from the end is a dot. So "line.png" counts as a file, while
                // "icon.jpeg" does not and is passed on unchanged. Standard base-64 text has no
                // dots, so an embedded image string never counts as a file.
                bool isFileName =
                    imgfile.Length > 4 && imgfile[imgfile.Length - 4] == '.';
                try
                {
                    //
                    // load image from file if it isn't an embedded image.
                    //
                    if (isFileName)
                        imgfile = Path.Combine(CoreAPI.PathRes, "shared", imgfile);
                    // Any exception from finding or decoding the image is swallowed, which leaves
                    // the result null.
                    retval = CoreLisp.ImageFromFileOrBase64(imgfile);
                }
                catch
                {
                }
            }
            return retval;
        }

        // Lisp wrapper for LispCreateToolbarButton using the System Button as the button's
        // parent.
        object LispCreateSystemButton(LispEngine L, Cons args)
        {
            // The system button is put in front of the script's arguments, so SYSTEM-BUTTON takes
            // the same arguments as TOOLBAR-BUTTON, only without the parent.
            Cons args2 = new Cons(toolbar.SystemButton, args);
            return LispCreateToolbarButton(L, args2);
        }

        // Add a toolbar tab to the control based on the string argument which is the caption
        object LispCreateToolbarTab(LispEngine L, Cons args)
        {
            string caption = null;
            L.GetStringArg(ref args, ref caption);
            L.CheckArgSentinel(args);
            // Returns the new tab area so the script can pass it as the parent for groups and
            // buttons.
            return toolbar.AddTab(@caption);
        }

        RPToolButton AddButtonTo(RPToolBarTabArea parent, string text, Image image,
                    string uid, string shortkey)
        {
            // Tooltips depend on RPToolBar.ShowCaptions. With captions shown, a button with
            // shortcut "L" gets the tooltip "L", and a button with no shortcut gets none. With
            // captions hidden, the tooltip is "Line (L)", or just "Line" when there is no
            // shortcut.
            RPToolButton retval = parent.AddButton(text, image, uid, true);

            if (!string.IsNullOrEmpty(shortkey))
            {
                if (RPToolBar.ShowCaptions)
                    toolTip1.SetToolTip(retval, shortkey);
                else
                    toolTip1.SetToolTip(retval, text + " (" + shortkey + ")");
            }
            else if (!RPToolBar.ShowCaptions)
                toolTip1.SetToolTip(retval, text);

            // These delays belong to the shared toolTip1, so each call resets them for every
            // tooltip on the form. The tooltip shows after 10 ms, hides after 5000 ms and reshows
            // after 10 ms.
            if (!RPToolBar.ShowCaptions)
            {
                toolTip1.InitialDelay = 10;
                toolTip1.AutoPopDelay = 5000;
                toolTip1.ReshowDelay = 10;
            }

            // A null uid gives a button with no Tag and no click handler.
            if (uid != null)
            {
                retval.Tag = uid;
                retval.Click += new RPToolButtonExecuteEventHandler(runCommandButtonClick);
            }

            // Buttons with these command strings are stored in fields or given extra keys, so a
            // script-built toolbar leaves the form in the same state as the fixed layout. For
            // ".NFO", the button's image is also kept in CADSketchImage.
            if (uid == ".NFO")
            {
                CADSketch = retval;
                CADSketchImage = retval.Image;
            }
            else if (uid == ".X\\G^C;S;E")
            {
                CADModifySketch = retval;
                CADModifySketch.Enabled = false;
            }
            else if (uid == ".X\\GTDR")
                BtnRapids = retval;
            else if (uid == ".X\\TMS")
                BtnStock = retval;
            else if (uid == ".X\\N;@BTD")
                BtnTube = retval;
            else if (uid == "EWW")
                Shortcuts[new ShortKey(Keys.Back, false, false, false)] = "EWW";
            else if (uid == "DRQ")
                Shortcuts[new ShortKey(Keys.Delete, false, false, false)] = "DRQ";

            return retval;
        }

        RPMenuItem AddMenuItemTo(RPToolButton parent, string text, Image image, string uid, string shortkey)
        {
            // The shortcut text is used only as the tooltip here. LispCreateToolbarButton binds it
            // in Shortcuts before calling this method.
            RPMenuItem retval = parent.AddLeftMenuItem(text, image, uid, false);
            if (!string.IsNullOrEmpty(shortkey))
                retval.ToolTipText = shortkey;

            if (uid != null)
            {
                retval.Tag = uid;
                retval.Click += new RPToolButtonExecuteEventHandler(runCommandButtonClick);
            }

            return retval;
        }
        RPMenuItem AddSubItemTo(RPMenuItem parent, string caption,
                                Image image, string uid, string shortkey)
        {
            // Sub-items are built directly with the toolbar's TabControl and added to the end of
            // the parent's drop-down list.
            RPMenuItem retval = new RPMenuItem(caption, image, uid, toolbar.TabControl);
            if (!string.IsNullOrEmpty(shortkey))
                retval.ToolTipText = shortkey;
            parent.DropDownItems.Add(retval);
            if (uid != null)
            {
                retval.Tag = uid;
                retval.Click += new RPToolButtonExecuteEventHandler(runCommandButtonClick);
            }
            return retval;
        }



        /// <summary>
        /// Adds a left-menu item to tb. When both command and shortKey are given, the key is bound
        /// to the command, replacing any earlier binding, and the key's text becomes the tooltip.
        /// </summary>
        RPMenuItem AddButton(RPToolButton tb, string caption, Image image = null, string command = null, ShortKey shortKey = null)
        {
            RPMenuItem retval = tb.AddLeftMenuItem(caption, image, command, false);
            if (shortKey != null)
                retval.ToolTipText = shortKey.ToString();
            if (command != null)
            {
                retval.Tag = command;
                retval.Click += new RPToolButtonExecuteEventHandler(runCommandButtonClick);
                if (shortKey != null)
                    Shortcuts[shortKey] = command;
            }
            return retval;
        }

    }
}
