/*
 * A two-tab window for browsing part definitions. The first tab shows one thumbnail per part
 * definition, with the count of copies placed on sheets against the requested quantity. The second
 * tab shows parts from other drawings whose material matches the current drawing's and whose
 * definitions are absent here. Each time the form becomes visible, both lists are rebuilt and
 * Action is reset. A double-click stores the chosen part in QuickNestPart, sets Action to
 * QuickNest and hides the form, so the caller reads both fields after it hides. The button erases
 * off-sheet copies of definitions whose sheet count already meets the quantity.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Cam2d2
{
    /// <summary>
    /// Displays a list of Part imports and blanks, with info about if they are on sheets or not.
    /// </summary>
    public class PartBrowserForm : Form
    {
        /// <summary>
        /// Keyed by the first EntityPart met for each part definition; the value is the combined
        /// region of every entity sharing that definition's guid. Rebuilt by UpdateCounter.
        /// </summary>
        private Dictionary<EntityPart, Region2d> geometry;
        /// <summary>
        /// Copies on sheets per part definition guid. UpdateCounter reads it with the indexer, so
        /// it must hold every guid found in geometry.
        /// </summary>
        private Dictionary<Guid, int> sheetCount;
        /// <summary>
        /// Set to Done whenever the form becomes visible and to QuickNest just before a
        /// double-click hides it.
        /// </summary>
        public WhatToDo Action;
        private CommandPartBrowser.IGeometryVisualizer visualizer;
        /// <summary>
        /// Also used by AddCounterPart to reselect the matching item when the counter list is
        /// rebuilt.
        /// </summary>
        public EntityPart QuickNestPart;
        /// <summary>
        /// Thumbnail size in pixels, shared by the image lists and by the rendering in CreateImage.
        /// </summary>
        private static readonly int ItemWidth = 112;
        private static readonly int ItemHeight = 89;

        private IContainer components;
        private ListView ListViewCount;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private TabPage tabPage1;
        private ListView ListViewImport;
        private Button button1;
        private CheckBox checkBox1;

        const int LVM_FIRST = 0x1000;
        /// <summary>
        /// The Win32 list view message that sets the spacing of large icons.
        /// </summary>
        const int LVM_SETICONSPACING = LVM_FIRST + 53;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        public PartBrowserForm(CommandPartBrowser.IGeometryVisualizer visualizer, bool showall)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.visualizer = visualizer;

            // Must follow InitializeComponent, since the list views are created there and
            // SetIconSpacing needs their window handles.
            InitListView(ListViewCount);
            InitListView(ListViewImport);

            // If showall is true, this raises CheckedChanged, which stores the setting and fills
            // the counter list from within the constructor.
            checkBox1.Checked = showall;
        }

        private void InitListView(ListView listview)
        {
            ImageList imageList = new ImageList();

            // Must be set before SetIconSpacing, which adds this size to the requested gaps.
            imageList.ImageSize = new Size(ItemWidth, ItemHeight);
            listview.LargeImageList = imageList;

            listview.Scrollable = true; // Needed to make SetIconSpacings work
            listview.View = View.LargeIcon;
            // With a 112x89 image, the cell becomes 122 pixels wide and 119 pixels high.
            SetIconSpacing(listview, 10, 30); // On the large size of icon
        }

        private void UpdateAll()
        {
            UpdateCounter();

            UpdateImport();
        }

        private void UpdateImport()
        {
            ClearListView(ListViewImport);

            List<LinkListNode<Entity>> list = FindImportParts();
            foreach (LinkListNode<Entity> node in list)
            {
                AddImportPart(node);
            }
        }

        /// <summary>
        /// Collects, without duplicates, the part definition guid of every EntityPart in the model
        /// space of drw.
        /// </summary>
        private Set<Guid> FindDrawingPartGuids(Drawing drw)
        {
            Set<Guid> guids = new Set<Guid>();
            CoreAPI.TraverseEntities(drw.ModelSpace.Data, node =>
            {
                EntityPart ep = node.Data as EntityPart;
                if (ep != null)
                {
                    guids.Add(ep.Part.Part.guid);
                }
            });
            return guids;
        }

        /// <summary>
        /// Find geometry contained in inactive drawings, but not on active drawing
        /// </summary>
        private List<LinkListNode<Entity>> FindImportParts()
        {
            List<LinkListNode<Entity>> ret = new List<LinkListNode<Entity>>();

            // Without a current material there is nothing to match against, so an empty list is
            // returned.
            if (!CamAPI.GetMatMac(out Material2 currmat, out _))
            {
                return ret;
            }

            // Seeded with the current drawing's guids so those definitions are skipped. Each guid
            // found later is added too, so only the first node met per definition is returned.
            Set<Guid> currparts = FindDrawingPartGuids(CoreAPI.CurrentDrawing);
            foreach (Drawing drw in CoreAPI.Drawings)
            {
                if (drw != CoreAPI.CurrentDrawing)
                {
                    // Drawings with no CAM variables entry, or one of another type, are skipped.
                    if (drw.DrawingObjects.TryGetValue(CAMVariables.static_name, out object o))
                    {
                        CAMVariables camvar = o as CAMVariables;
                        if (camvar != null)
                        {
                            Material2 mat = camvar.Mat2;
                            // A drawing matches only on equal material name, thickness compared
                            // with Calc.Equals, and quality name.
                            if (mat != null && mat.Name == currmat.Name && Calc.Equals(mat.Thickness, currmat.Thickness) && mat.SelectedQuality.Name == currmat.SelectedQuality.Name)
                            {
                                CoreAPI.TraverseEntities(drw.ModelSpace.Data, node =>
                                {
                                    EntityPart ep = node.Data as EntityPart;
                                    if (ep != null)
                                    {
                                        Guid guid = ep.Part.Part.guid;
                                        if (!currparts.Contains(guid))
                                        {
                                            currparts.Add(guid);
                                            ret.Add(node);
                                        }
                                    }
                                });
                            }
                        }
                    }
                }
            }
            return ret;
        }

        private void UpdateCounter()
        {
            // The wait cursor and BeginUpdate/EndUpdate cover the whole rebuild, so the list is
            // redrawn once at the end.
            this.Cursor = Cursors.WaitCursor;

            ListViewCount.BeginUpdate();
            ClearListView(ListViewCount);

            geometry = PartGeometries();
            sheetCount = CamAPI.CountPartsOnSheets();

            foreach (EntityPart part in geometry.Keys)
            {
                int onsheet = sheetCount[part.Part.Part.guid];
                int total = part.Part.Part.Quantity;
                // Unless show-all is checked, only definitions still short are listed. Example: 3
                // of 5 is shown, while 5 of 5 and 6 of 5 are hidden.
                if (checkBox1.Checked || onsheet < total)
                {
                    AddCounterPart(part, onsheet, geometry[part]);
                }
            }

            ListViewCount.EndUpdate();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Images are cleared together with the items because new items take the index of the last
        /// added image.
        /// </summary>
        private static void ClearListView(ListView listview)
        {
            listview.Items.Clear();
            listview.LargeImageList.Images.Clear();
        }

        /// <summary>
        /// Create map with one unique EntityPart for each Part.Part
        /// the part geometry for all entityparts with same part are added together.
        /// </summary>
        private static Dictionary<EntityPart, Region2d> PartGeometries()
        {
            // Maps a definition guid to the EntityPart chosen as its key in pmap.
            Dictionary<Guid, EntityPart> allparts = new Dictionary<Guid, EntityPart>();
            Dictionary<EntityPart, Region2d> pmap = new Dictionary<EntityPart, Region2d>();

            CoreAPI.TraverseEntities(e =>
            {
                if (e.Data is EntityPart ep)
                {
                    // Void parts are left out of the counter list.
                    if (!ep.Part.Part.VoidPart)
                    {
                        if (!allparts.ContainsKey(ep.Part.Part.guid))
                        {
                            pmap[ep] = ep.ToRegion();
                            allparts[ep.Part.Part.guid] = ep;
                        }
                        else
                        {
                            // Later entities of the same definition add their region into the
                            // region of the first entity.
                            pmap[allparts[ep.Part.Part.guid]].Add(ep.ToRegion());
                        }
                    }
                }
            });

            return pmap;
        }

        public void SetIconSpacing(ListView listView1, int hor, int ver)
        {
            hor += listView1.LargeImageList.ImageSize.Width;
            ver += listView1.LargeImageList.ImageSize.Height;

            // Height goes in the high 16 bits and width in the low 16. Example: 119 and 122 give
            // 119*65536 + 122 = 7798906.
            int res = (ver << 16) + hor;
            SendMessage(listView1.Handle, LVM_SETICONSPACING, IntPtr.Zero, (IntPtr)res);
        }

        private void AddCounterPart(EntityPart part, int onSheets, Region2d region2d)
        {
            Image image = CreateImage(part);
            ListViewCount.LargeImageList.Images.Add(image);

            // The new image is last in the list, so its index is Count - 1.
            int ix = ListViewCount.LargeImageList.Images.Count - 1;
            ListViewItem item = CreateCounterItem(part.Part.Part.Name, onSheets, part.Part.Part.Quantity, ix);

            // The tag carries the part and its combined region for the selection and double-click
            // handlers.
            item.Tag = new PartAndGeometry { Part = part, Geometry = region2d };

            item.ToolTipText = CreateToolTipText(part, onSheets);
            ListViewCount.Items.Add(item);
            // Keeps the previously quick-nested part selected after a rebuild.
            if (QuickNestPart == part)
            {
                item.Selected = true;
            }
        }

        private void AddProp(StringBuilder sb, string propname, object propvalue)
        {
            // propvalue must not be null, since ToString is called on it.
            sb.AppendLine(propname + LTF.Main_V + propvalue.ToString());
        }

        /// <summary>
        /// An onsheet of -1 marks a part from the import list, which has no sheet count.
        /// </summary>
        private string CreateToolTipText(EntityPart part, int onsheet)
        {
            int tot = part.Part.Part.Quantity;
            // Example: a quantity of 5 with 3 on sheets gives a remaining count of 2, and the
            // quantity line reads 3 and 5 around LTF.Slash.
            int left = tot - onsheet;
            Region2d part2d = part.Part.Part.Original;
            Drawing drw = CoreAPI.CurrentDrawing;

            StringBuilder sb = new StringBuilder();
            AddProp(sb, LTF.Name, part.Part.Part.Name);
            if (onsheet != -1)
            {
                AddProp(sb, LTF.Remaining, left);
                AddProp(sb, LTF.Quantity, onsheet + LTF.Slash + tot);
            }
            else
            {
                // For import parts, only the definition's quantity is shown.
                AddProp(sb, LTF.Quality, tot);
            }

            AddProp(sb, LTF.Customer, part.Part.Part.Customer);
            AddProp(sb, LTF.Date, Format.DateToString(part.Part.Part.Date));

            // Area and sizes come from the definition's original region and are formatted through
            // the current drawing.
            AddProp(sb, LTF.NetArea, Format.AreaToString(drw, part2d.Area, true, true));
            AddProp(sb, LTF.SizeX, Format.DistToString(drw, part2d.Extents.Width, true, true));
            AddProp(sb, LTF.SizeY, Format.DistToString(drw, part2d.Extents.Height, true, true));

            return sb.ToString();
        }

        private void AddImportPart(LinkListNode<Entity> node)
        {
            // Nodes that hold anything other than an EntityPart are skipped.
            if (!(node.Data is EntityPart part))
            {
                return;
            }
            ListView listview = ListViewImport;
            Image image = CreateImage(part);
            listview.LargeImageList.Images.Add(image);//create thumbnail from geometry, toolpaths, cutlines
            int ix = listview.LargeImageList.Images.Count - 1;
            ListViewItem item = new ListViewItem(part.Part.Part.Name, ix);

            // Unlike the counter list, the tag is the EntityPart itself, which
            // ListViewImport_MouseDoubleClick reads back.
            item.Tag = part;
            item.ToolTipText = CreateToolTipText(part, -1);
            listview.Items.Add(item);
        }

        private Image CreateImage(EntityPart part)
        {
            CamAPI.GetMatMacOrDefault(out _, out Machine2 mac);
            // The part's tool configuration is copied before being replaced for rendering, and the
            // copy is put back after the image is made.
            ToolConfig toolscopy = new ToolConfig(part.Tools);
            part.Tools = ToolConfig.CreateFromTools(1, 0.0, mac.ToolDirection);

            //create image for list from part geom and drawpaths
            ImageDumper2 imageDumper = new ImageDumper2();
            List<Entity> partlist = new List<Entity>() { part };
            Image image = imageDumper.CreateImage(partlist, ItemWidth, ItemHeight, 2, Color.Transparent, true, true);

            part.Tools = toolscopy;
            return image;
        }

        /// <summary>
        /// More placed than requested gives red, an exact match gives green, and fewer gives black.
        /// Example: 6 of 5 is red and 4 of 5 is black.
        /// </summary>
        public static Color Colorize(int partsOnSheets, int requestedParts)
        {
            if (partsOnSheets > requestedParts)
            {
                return Color.Red;
            }
            if (partsOnSheets == requestedParts)
            {
                return Color.Green;
            }
            return Color.Black;
        }

        private static ListViewItem CreateCounterItem(string name, int onSheet, int totalCount, int imageIx)
        {
            // LTF.Formats receives the name, the count on sheets and the quantity as arguments 0
            // to 2.
            string text = string.Format(LTF.Formats, name, onSheet, totalCount);
            return new ListViewItem(text, imageIx)
            {
                ForeColor = Colorize(onSheet, totalCount)
            };
        }

        private void ListViewCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the selection is cleared, the visualizer receives an empty list.
            List<Region2d> parts2d = new List<Region2d>();

            foreach (ListViewItem item in ListViewCount.SelectedItems)
            {
                parts2d.Add((item.Tag as PartAndGeometry).Geometry);
            }

            visualizer.Show(parts2d);
        }

        private void ListViewCount_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Acts only when exactly one item is selected.
            if (ListViewCount.SelectedIndices.Count != 1)
            {
                return;
            }
            ListViewItem item = ListViewCount.SelectedItems[0];
            QuickNestPart = (item.Tag as PartAndGeometry).Part;
            Action = WhatToDo.QuickNest;
            Hide();
        }

        private void PartBrowserForm_VisibleChanged(object sender, EventArgs e)
        {
            // Nothing is rebuilt when the form is hidden, only when it is shown.
            if (Visible)
            {
                UpdateAll();
                Action = WhatToDo.Done;
            }
        }

        private void ListViewImport_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (ListViewImport.SelectedIndices.Count != 1)
            {
                return;
            }
            ListViewItem item = ListViewImport.SelectedItems[0];
            QuickNestPart = item.Tag as EntityPart;
            Action = WhatToDo.QuickNest;
            Hide();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            List<LinkListNode<Entity>> eparts = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(ent =>
            {
                if (ent.Data is EntityPart)
                {
                    eparts.Add(ent);
                }
            });
            // The same list is passed for counting and for removal, so every part entity is both
            // weighed and eligible for erasing.
            CleanNestedParts(eparts, eparts);
        }

        public enum WhatToDo
        {
            Done,
            QuickNest
        }

        /// <summary>
        /// First pass: for each definition, counts copies on sheets, adding Tools.Count for every
        /// entity whose test point lies on a sheet. Second pass: erases entities in remove that lie
        /// on no sheet once their definition's count has reached its quantity. Example: with a
        /// quantity of 4 and sheet entities having Tools.Count 3 and 1, the count is 4, so an
        /// off-sheet copy is erased; with a count of 3 it would stay.
        /// </summary>
        public static void CleanNestedParts(List<LinkListNode<Entity>> cprogs, List<LinkListNode<Entity>> remove)
        {
            Dictionary<Guid, int> count = new Dictionary<Guid, int>();
            // Add throws if cprogs holds the same EntityPart twice.
            Dictionary<EntityPart, bool> onanysheet = new Dictionary<EntityPart, bool>();
            List<Pair<EntitySheet, Extents2d>> sheets = new List<Pair<EntitySheet, Extents2d>>();
            foreach (EntitySheet eps in CamAPI.FindAllSheets())
            {
                sheets.Add(new Pair<EntitySheet, Extents2d>(eps, eps.Geometry.Extents));
            }

            foreach (LinkListNode<Entity> node in cprogs)
            {
                // Every node in cprogs and remove must hold an EntityPart, since the cast result
                // is used without a null check.
                EntityPart ep = node.Data as EntityPart;
                Region2d reg = ep.ToRegion();
                if (reg.Count > 0 && !ep.Part.Part.VoidPart)
                {
                    PartDef pd = ep.Part.Part;
                    if (!count.ContainsKey(pd.guid))
                    {
                        count[pd.guid] = 0;
                    }

                    // The test point is the first point of the first contour or, when that contour
                    // has edges, the midpoint of its first arc offset by -0.001.
                    Point2d pt = reg[0].Points[0];
                    if (reg[0].EdgeCount > 0)
                    {
                        pt = reg[0].Arc(0).Offset(-0.001).MidPoint;
                    }

                    bool isonsheet = false;
                    foreach (Pair<EntitySheet, Extents2d> eps in sheets)
                    {
                        // The cheap extents test runs before the exact region test.
                        if (eps.Second.Contains(pt) && eps.First.Geometry.Contains(pt))
                        {
                            isonsheet = true;
                            count[pd.guid] += ep.Tools.Count;
                            // Stopping at the first matching sheet keeps overlapping sheets from
                            // counting one entity twice.
                            break;
                        }
                    }
                    onanysheet.Add(ep, isonsheet);
                }
            }

            foreach (LinkListNode<Entity> node in remove)
            {
                EntityPart ep = node.Data as EntityPart;
                PartDef pd = ep.Part.Part;
                // The ContainsKey test skips entities left out of the first pass (empty region or
                // void part), for which count may have no entry.
                if (onanysheet.ContainsKey(ep) && count[pd.guid] >= pd.Quantity && !onanysheet[ep])
                {
                    CoreAPI.CurrentDrawing.EraseEntity(node);
                }
            }

            // Redraws once after all erasures.
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            using (UserConfig uc = new UserConfig(LTF.UserConfigName, false, false))
            {
                uc[LTF.UserConfigShowAll] = checkBox1.Checked;
            }
            // Repaints the check box before the rebuild, which may take a while.
            checkBox1.Refresh();
            UpdateCounter();
        }

        /// <summary>
        /// The tag payload of counter list items.
        /// </summary>
        private class PartAndGeometry
        {
            public EntityPart Part;
            public Region2d Geometry;
        }

        private void PartBrowserForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2)
            {
                // KeyPreview is set, so F2 reaches the form even when a child control has focus.
                // Action remains Done.
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Texts and positions come from the form's resources and are translated
        /// afterwards in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PartBrowserForm));
            this.ListViewCount = new ListView();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.checkBox1 = new CheckBox();
            this.button1 = new Button();
            this.tabPage2 = new TabPage();
            this.ListViewImport = new ListView();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListViewCount
            // 
            resources.ApplyResources(this.ListViewCount, "ListViewCount");
            this.ListViewCount.BackColor = SystemColors.Info;
            this.ListViewCount.HideSelection = false;
            this.ListViewCount.MultiSelect = false;
            this.ListViewCount.Name = "ListViewCount";
            this.ListViewCount.ShowItemToolTips = true;
            this.ListViewCount.UseCompatibleStateImageBehavior = false;
            this.ListViewCount.SelectedIndexChanged += new EventHandler(this.ListViewCount_SelectedIndexChanged);
            this.ListViewCount.MouseDoubleClick += new MouseEventHandler(this.ListViewCount_MouseDoubleClick);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.checkBox1);
            this.tabPage1.Controls.Add(this.button1);
            this.tabPage1.Controls.Add(this.ListViewCount);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.ListViewImport);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // ListViewImport
            // 
            this.ListViewImport.BackColor = Color.Azure;
            resources.ApplyResources(this.ListViewImport, "ListViewImport");
            this.ListViewImport.HideSelection = false;
            this.ListViewImport.MultiSelect = false;
            this.ListViewImport.Name = "ListViewImport";
            this.ListViewImport.ShowItemToolTips = true;
            this.ListViewImport.UseCompatibleStateImageBehavior = false;
            this.ListViewImport.MouseDoubleClick += new MouseEventHandler(this.ListViewImport_MouseDoubleClick);
            // 
            // PartBrowserForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartBrowserForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.VisibleChanged += new EventHandler(this.PartBrowserForm_VisibleChanged);
            this.KeyDown += new KeyEventHandler(this.PartBrowserForm_KeyDown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
