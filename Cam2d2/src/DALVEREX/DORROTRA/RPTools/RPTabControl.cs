/*
 * Runs a strip along the top of the window that holds toolbar tabs, each with a content pane, then
 * a row of quick-access buttons, then drawing tabs laid out from the right edge, plus a drop-down
 * button that lists the drawings that do not fit. Two indices track the selection: PageIndex for
 * tabs and DrawingIndex for drawings. Their setters raise change events, and ActiveTab and
 * ActiveDrawing map them onto the tabs and drawings lists. LayoutTabs places the tabs and quick
 * buttons and records where they end in LastTabPos, and LayoutDrawings then uses that position to
 * decide how many drawing tabs fit. SaveQuickButtons writes quick-access and custom-toolbar
 * buttons to the config file as one ID per line, and LoadQuickButtons rebuilds them from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.RPTools
{
    public class RPTabControl : UserControl
    {
        /// <summary>
        /// Tab that starts a new drawing. Only the first constructor creates it, and only when
        /// addnewdrawingtab is true, so LayoutDrawings checks it for null.
        /// </summary>
        private RPNewDrawingTab newdrawing;

        /// <summary>
        /// Sits at the far left and is 75 px wide, which is why LayoutTabs starts placing tabs at x
        /// = 75.
        /// </summary>
        internal RPSystemButton SystemButton;
        /// <summary>
        /// Opens the menu of drawing tabs that LayoutDrawings has hidden; it is shown only when the
        /// drawings do not all fit.
        /// </summary>
        internal RPSystemButton DrawingsButton;

        private bool showgroupbuttons;
        /// <summary>
        /// Path of the quick-button file; null turns off both saving and loading.
        /// </summary>
        private string configfile;

        /// <summary>
        /// Used by TipProvider_Draw to move the tooltip window so that it lines up under a drawing
        /// tab.
        /// </summary>
        [DllImport("User32.dll")]
        static extern bool MoveWindow(IntPtr h, int x, int y, int width, int height, bool redraw);

        /// <summary>
        /// -1 means no tab is selected; ActiveTab returns null for any index outside the tabs list.
        /// </summary>
        private int _selectedTab = -1;
        private int _selectedDrawing = -1;
        private List<RPToolBarTab> tabs = new List<RPToolBarTab>();
        private List<RPDrawingTab> drawings = new List<RPDrawingTab>();
        /// <summary>
        /// Parallel to tabs: the pane at index i belongs to tabs[i], and LayoutTabs walks both
        /// lists on that assumption.
        /// </summary>
        public List<RPToolBarTabArea> childpanels = new List<RPToolBarTabArea>();
        /// <summary>
        /// Quick-access buttons in display order; LayoutTabs positions them and SaveQuickButtons
        /// writes their IDs in this order.
        /// </summary>
        internal List<RPToolButton> Buttons = new List<RPToolButton>();
        public ToolTip TipProvider = new ToolTip();

        private static Pen borderpen = Pens.Gray;

        public RPTabControl(string configfile, Image systemimage, bool showgroupbuttons, bool addnewdrawingtab)
        {
            // handle the tooltips
            if (RPToolBar.ShowCaptions)
            {
                TipProvider.InitialDelay = 100;
                TipProvider.AutoPopDelay = 5000;
                TipProvider.ReshowDelay = 100;
            }
            else
            {
                TipProvider.InitialDelay = 10;
                TipProvider.AutoPopDelay = 5000;
                TipProvider.ReshowDelay = 10;
            }

            // Owner drawing lets TipProvider_Draw render drawing previews; TipProvider_Popup runs
            // first and sets the size that Draw fills.
            TipProvider.OwnerDraw = true;
            TipProvider.Popup += TipProvider_Popup;
            TipProvider.Draw += TipProvider_Draw;

            this.configfile = configfile;
            this.showgroupbuttons = showgroupbuttons;
            this.BackColor = RPDrawUtil.RGBDarkBG;

            // Initialize system button
            SystemButton = new RPSystemButton(null, systemimage);
            SystemButton.Width = 75;
            SystemButton.Height = 22;
            SystemButton.Radius = 2;
            SystemButton.Top = 1;
            SystemButton.BackColor = RPDrawUtil.RGBDarkBG;
            SystemButton.TextBrush = Brushes.Black;
            SystemButton.Radius = 2;
            SystemButton.BorderPen = Pens.Navy;
            SystemButton.TextBrush = Brushes.Navy;
            SystemButton.Radius = 0;
            DrawingsButton = new RPSystemButton(null, Glyphs.drawings_small);
            DrawingsButton.Width = 23;
            DrawingsButton.Height = 22;
            DrawingsButton.Top = 1;
            DrawingsButton.BackColor = RPDrawUtil.RGBDarkBG;
            DrawingsButton.Radius = 0;
            DrawingsButton.Visible = true;
            // Computed from the client width at construction time; the right anchor then keeps the
            // button at the right edge when the control is resized.
            DrawingsButton.Left = DrawingButtonPos();
            DrawingsButton.Click += DrawingsButton_Click;
            DrawingsButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            if (addnewdrawingtab)
            {
                this.newdrawing = new RPNewDrawingTab(this);
                // Stays hidden until LayoutDrawings gives it a position to the left of the visible
                // drawing tabs.
                this.newdrawing.Visible = false;
                this.newdrawing.Click += Newdrawing_Click;
                this.Controls.Add(newdrawing);
            }

            this.Controls.Add(SystemButton);
            this.Controls.Add(DrawingsButton);
            
        }

        /// <summary>
        /// Ignored while a user command is running, so no new drawing can start in the middle of
        /// one.
        /// </summary>
        private void Newdrawing_Click(object sender, EventArgs e)
        {
            if (Program.MainForm.user_command_active)
                return;
            CommandNew.Apply();
        }

        /// <summary>
        /// For an inactive drawing tab that has a preview image, draws the caption, the last-save
        /// date and the centred image, and moves the tooltip under the tab. All other cases get the
        /// plain two-line form. Example: with bounds of 210x215 and a 180x185 image, x = 15 and y =
        /// 215 - 185 - 3 = 27.
        /// </summary>
        private void TipProvider_Draw(object sender, DrawToolTipEventArgs e)
        {
            RPDrawingTab tab = e.AssociatedControl as RPDrawingTab;
            if (tab != null && tab.Image != null && this.ActiveDrawing != tab)
            {
                int y = e.Bounds.Height - tab.Image.Height - 3;
                int x = (e.Bounds.Width - tab.Image.Width) / 2;

                Control c = e.AssociatedControl;
                ToolTip tip = (ToolTip)sender;
                // The tooltip's window handle is read by reflection from a non-public instance
                // property of ToolTip and is then used with MoveWindow.
                IntPtr hWnd = (IntPtr)tip.GetType().GetProperty(ad.ajm.okx(), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tip);
                // Places the tooltip's right edge at the tab's right edge, just below the tab,
                // converting from the parent's coordinates to screen coordinates.
                Point screen_location = c.Parent.PointToScreen(new Point(c.Right - e.Bounds.Width, c.Bottom));
                MoveWindow(hWnd, screen_location.X, screen_location.Y, e.Bounds.Width, e.Bounds.Height, false);

                using (SolidBrush brush = new SolidBrush(RPDrawUtil.RGBLightBG))
                    e.Graphics.FillRectangle(brush, e.Bounds);

                e.DrawBorder();
                e.Graphics.DrawImage(tab.Image, x, y);

                // Text rows at y = 2 and y = 15 sit above the image, which is drawn from the
                // bottom of the bounds.
                e.Graphics.DrawString(e.ToolTipText, e.Font, Brushes.Black, 5, 2);
                e.Graphics.DrawString(tab.GetLastSaveDate, e.Font, Brushes.Black, 5, 15);
            }
            else
            {
                e.DrawBackground();
                e.DrawBorder();
                e.Graphics.DrawString(e.ToolTipText, e.Font, Brushes.Black, 1, 2);
                if (tab != null)
                    e.Graphics.DrawString(tab.GetLastSaveDate, e.Font, Brushes.Black, 1, 15);
            }
        }

        /// <summary>
        /// Sizes the tooltip before drawing. The active tab, and a tab without an image, get 10 px
        /// more width and 1.7 times the height, room for the last-save line. A tab with a preview
        /// gets the wider of the text and the image plus 10, by a fixed height of 215. Example:
        /// text 120 wide with a 180-wide image gives 190x215.
        /// </summary>
        private void TipProvider_Popup(object sender, PopupEventArgs e)
        {
            if (e.AssociatedControl is RPDrawingTab)
            {
                RPDrawingTab rpDrawingTab = e.AssociatedControl as RPDrawingTab;
                if (rpDrawingTab == this.ActiveDrawing)
                {
                    e.ToolTipSize = new Size(e.ToolTipSize.Width + 10, (int)(e.ToolTipSize.Height * 1.7));
                    return;
                }
                else
                {
                    if (rpDrawingTab.Image == null)
                    {
                        e.ToolTipSize = new Size(e.ToolTipSize.Width + 10, (int)(e.ToolTipSize.Height * 1.7));
                        return;
                    }

                    int width = Math.Max(e.ToolTipSize.Width, rpDrawingTab.Image.Width);
                    int height = 185 + 20;
                    e.ToolTipSize = new Size(width + 10, height + 10);
                    return;

                }
                
            }
            else
            {
                // Tooltips of other controls keep their measured size.
                e.ToolTipSize = new Size(e.ToolTipSize.Width, e.ToolTipSize.Height);
            }
        }

        /// <summary>
        /// Right-aligns the drawings button and shifts it left past the HMI slot (24 px) and the
        /// rental button when they are visible. Example: client width 800, button width 23, both
        /// visible with a rental width of 60 gives 800 - 23 - 24 - 60 = 693.
        /// </summary>
        private int DrawingButtonPos()
        {
            int x = ClientSize.Width - DrawingsButton.Width;
            if (Program.MainForm.HMIbutton.Visible)
                x -= 24;
            if (Program.MainForm.Rentalbutton.Visible)
                return x - Program.MainForm.Rentalbutton.Width;
            return x;
        }

        /// <summary>
        /// Builds a context menu of the hidden drawing tabs, newest first because it walks the list
        /// backwards. Each item's Tag holds the drawing's index in CoreAPI.Drawings, and the
        /// current drawing gets the checked icon.
        /// </summary>
        private void DrawingsButton_Click(object sender, EventArgs e)
        {
            if (Program.MainForm.user_command_active)
                return;

            Bitmap normal_icon = Glyphs.CORE_New;

            ContextMenuStrip cm = new ContextMenuStrip();
            cm.Width = 200;
            cm.ShowCheckMargin = false;
            cm.ShowImageMargin = false;
            cm.ImageScalingSize = normal_icon.Size;
            int index = 0;
            // Remembered so that closing the menu without a click can restore the selection, since
            // hovering over items changes CurrentDrawing.
            int selected_index = CoreAPI.Drawings.IndexOf(CoreAPI.CurrentDrawing);
            bool itemclicked = false;

            for (int i = drawings.Count - 1; i >= 0; i--)
            {
                RPDrawingTab t = drawings[i];
                if (t.Visible)
                    continue;
                Drawing drw = t.drw;
                ToolStripButton button = new ToolStripButton(drw.FileName, normal_icon);
                index = CoreAPI.Drawings.IndexOf(drw);
                button.Tag = index;
                button.ToolTipText = t.ToolTipText;
                if (index == selected_index)
                    button.Image = Glyphs.CORE_NewChecked;

                // A left click switches to the drawing and re-lays the tabs so that it becomes
                // visible. A right click closes the current drawing, which is the hovered one
                // because MouseEnter set it. If that drawing is gone and came at or before the
                // saved selection, the selection shifts down by one. Example: saved 3, closed 1
                // gives 2.
                button.MouseDown += (from, args) => {
                    if (Program.MainForm.user_command_active)
                        return;

                    int drawing_index = (int)button.Tag;
                    if (args.Button == MouseButtons.Left)
                    {
                        Program.MainForm.CurrentDrawing = CoreAPI.Drawings[drawing_index];
                        CoreAPI.UpdateDisplayName();
                        LayoutDrawings();
                    }
                    if (args.Button == MouseButtons.Right)
                    {
                        int sidx = CoreAPI.Drawings.IndexOf(CoreAPI.CurrentDrawing);
                        CommandClose.Apply(true);
                        if (CoreAPI.Drawings.IndexOf(CoreAPI.CurrentDrawing) < 0)
                            if (selected_index >= sidx)
                                selected_index--;

                        cm.Close();
                    }

                    // Set for both buttons, so the Closed handler leaves the selection as the
                    // click made it.
                    itemclicked = true;
                };
                // Hovering previews a drawing by making it current straight away.
                button.MouseEnter += (from, args) => {
                    Program.MainForm.CurrentDrawing = CoreAPI.Drawings[(int)button.Tag];
                    CoreAPI.UpdateDisplayName();
                };

                index += 1;
                cm.Items.Add(button);
            }
            // Without a click, restores the saved selection, clamped to what is left. Example:
            // saved 5 with 3 drawings left gives 2; saved -1 with drawings left gives 0; no
            // drawings at all gives null.
            cm.Closed += (from, args) => {
                if (!itemclicked)
                {
                    if (selected_index >= CoreAPI.Drawings.Count)
                        selected_index = CoreAPI.Drawings.Count - 1;
                    if (selected_index < 0)
                    {
                        if (CoreAPI.Drawings.Count > 0)
                        {
                            selected_index = 0;
                            Program.MainForm.CurrentDrawing = CoreAPI.Drawings[selected_index];
                        }
                        else
                            Program.MainForm.CurrentDrawing = null;
                    }
                    else
                        Program.MainForm.CurrentDrawing = CoreAPI.Drawings[selected_index];

                    CoreAPI.UpdateDisplayName();
                }

            };

            cm.Width = 200;
            cm.Show(DrawingsButton, new Point(), ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Minimal constructor: leaves SystemButton, DrawingsButton and newdrawing null and the
        /// tooltips at their defaults.
        /// </summary>
        public RPTabControl(string configfile, bool showgroupbuttons)
        {
            this.configfile = configfile;
            this.showgroupbuttons = showgroupbuttons;
            this.BackColor = RPDrawUtil.RGBDarkBG;
        }

        /// <summary>
        /// Valid only once the control sits inside an RPToolBar; otherwise the as-cast yields null
        /// and the property access throws.
        /// </summary>
        private RPToolBarTabArea CustomToolbar
        {
            get
            {
                return (this.Parent as RPToolBar).CustomToolbar;
            }
        }
        /// <summary>
        /// The new tab goes at the end of drawings and is activated at once. Because LayoutDrawings
        /// shows the last tabs in the list, a new drawing is visible after layout.
        /// </summary>
        internal void AddDrawing(Drawing drw)
        {
            
            RPDrawingTab drwt = new RPDrawingTab(this, drw);
            drwt.ToolTipText = drwt.caption;
            // A click in the right 24 px of a tab also closes that drawing; see the mouse overload
            // of ActivateDrawing.
            drwt.MouseDown += (s, e) =>
            {
                if (Program.MainForm.user_command_active)
                    return;

                ActivateDrawing(s, e, drwt);
            };
            this.Controls.Add(drwt);

            this.drawings.Add(drwt);
            ActivateDrawing(drwt);
            LayoutDrawings();
        }

        /// <summary>
        /// Only the active tab is renamed; with no active drawing the call does nothing.
        /// </summary>
        public void UpdateDrawingName(string caption, string tooltip)
        {
            if (ActiveDrawing != null)
            {
                ActiveDrawing.caption = caption;
                ActiveDrawing.ToolTipText = tooltip;
                ActiveDrawing.Invalidate();
            }
        }

        /// <summary>
        /// Bringing the tab to the front lets it draw over the 1 px overlap with its neighbours.
        /// Its preview image is cleared because TipProvider_Draw never shows a preview for the
        /// active tab.
        /// </summary>
        private void ActivateDrawing(RPDrawingTab drw)
        {
            drw.BringToFront();
            this.ActiveDrawing = drw;
            this.ActiveDrawing.Image = null;
            Program.MainForm.CurrentDrawing = drw.drw;
            CoreAPI.UpdateDisplayName();
        }
        /// <summary>
        /// Activation runs first, so the clicked drawing is the current one when CommandClose.Apply
        /// runs for a click in the close area.
        /// </summary>
        private void ActivateDrawing(object sender, MouseEventArgs e, RPDrawingTab drw)
        {
            ActivateDrawing(drw);

            if (e.X > drw.Width - 24)
            {
                CommandClose.Apply(true);
            }
        }

        /// <summary>
        /// Writes the quick-access IDs first, taken from the Buttons of the tab control that hosts
        /// the custom toolbar, and skips buttons without an ID. The custom-toolbar IDs follow, each
        /// with a prefix that LoadQuickButtons uses to route it. The file is overwritten, and a
        /// failed write shows a message box with the path.
        /// </summary>
        internal void SaveQuickButtons() 
        {
            if (configfile == null)
                return;

            List<string> uniqueids = new List<string>();
            foreach (RPToolButton b in (CustomToolbar.Parent as RPTabControl).Buttons)
                if (b.UniqueID != null)
                    uniqueids.Add(b.UniqueID);
            foreach (Control c in CustomToolbar.Controls)
            {
                RPToolButton w = c as RPToolButton;
                if (w != null)
                    uniqueids.Add(ad.ajm.oky() + w.UniqueID);
            }
            try
            {
                File.WriteAllLines(configfile, uniqueids.ToArray());
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.okz() + configfile);
            }
        }

        internal void LoadQuickButtons()
        {
            if (configfile == null || !File.Exists(configfile))
                return;

            // Read in full up front, because each AddQuickAccessButton call below calls
            // SaveQuickButtons, which rewrites the same file.
            string[] uids = File.ReadAllLines(configfile);
            // Iterates a copy of Controls, since the loop removes from the collection. System
            // buttons are kept and every other tool button is disposed.
            foreach (Control c in Controls.Cast<Control>().ToList())
                if (c is RPToolButton && !(c is RPSystemButton))
                {
                    this.Buttons.Remove((RPToolButton)c);
                    this.Controls.Remove(c);
                    c.Dispose();
                }

            foreach (string uid in uids)
            {
                // A line carrying the custom-toolbar prefix loses its first character and is
                // trimmed before the lookup; every other line is a quick-access ID.
                if (uid.StartsWith(ad.ajm.oky()))
                    AddCustomToolbarButton(uid.Substring(1).Trim());
                else
                    AddQuickAccessButton(uid);
            }

        }
        /// <summary>
        /// Appends the tab and its pane to the parallel lists. The first tab added moves PageIndex
        /// from -1 to 0 and so becomes selected.
        /// </summary>
        public RPToolBarTabArea AddTab(string caption)
        {
            RPToolBarTab tab = new RPToolBarTab(this, caption);
            this.tabs.Add(tab);
            RPToolBarTabArea childpane = new RPToolBarTabArea(tab, showgroupbuttons);
            tab.MouseDown += (s, e) => { ActivateTab(childpane); };
            this.childpanels.Add(childpane);
            this.Controls.Add(tab);
            tab.BringToFront();
            this.Controls.Add(childpane);
            if (this.PageIndex < 0)
                this.PageIndex = 0;
            return childpane;
        }

        /// <summary>
        /// Raises the pane, then its tab above it, because the pane starts 1 px under the tab's
        /// bottom edge. The active drawing tab is raised again so that the pane does not cover it.
        /// </summary>
        public void ActivateTab(RPToolBarTabArea ta)
        {
            ta.BringToFront();
            ta.tab.BringToFront();
            if (this.ActiveDrawing != null)
            {
                this.ActiveDrawing.BringToFront();
                this.ActiveDrawing.Image = null;
            }
            ta.tab.TabControl.ActiveTab = ta.tab;
        }

        /// <summary>
        /// The event fires only when the value actually changes.
        /// </summary>
        public int PageIndex
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                if (value != _selectedTab)
                {
                    _selectedTab = value;
                    OnPageIndexChanged();
                }
            }
        }
        public int DrawingIndex
        {
            get
            {
                return _selectedDrawing;
            }
            set
            {
                if (value != _selectedDrawing)
                {
                    _selectedDrawing = value;
                    OnDrawingIndexChanged();
                }
            }
        }


        public event EventHandler PageIndexChanged;
        public event EventHandler DrawingIndexChanged;

        private void OnPageIndexChanged()
        {
            PageIndexChanged?.Invoke(this, new EventArgs());
        }
        private void OnDrawingIndexChanged()
        {
            DrawingIndexChanged?.Invoke(this, new EventArgs());
        }
        
        /// <summary>
        /// IDs missing from RPToolButton.AllItems are skipped silently; both tool buttons and menu
        /// items can supply the caption and image.
        /// </summary>
        internal void AddCustomToolbarButton(string unique_id)
        {
            object button;
            if (!RPToolButton.AllItems.TryGetValue(unique_id, out button))
                return;
            if (button is RPToolButton)
            {   
                RPToolButton rptb = button as RPToolButton;
                RPToolBarTabArea.AddToCustomToolbar(rptb.Caption, unique_id, rptb.Image, this.CustomToolbar);
            }
            else
            if (button is RPMenuItem)
            {
                RPMenuItem rpmi = button as RPMenuItem;
                RPToolBarTabArea.AddToCustomToolbar(rpmi.Text, unique_id, rpmi.Image, this.CustomToolbar);
            }
        }
        /// <summary>
        /// An existing quick button with the same ID is removed first, so adding it again moves it
        /// to the end. If the source has no image, null is returned and that earlier button stays
        /// removed.
        /// </summary>
        internal RPQuickToolButton AddQuickAccessButton(string unique_id)
        {
            foreach (object o in this.Controls)
            {
                RPQuickToolButton qb = o as RPQuickToolButton;
                if (qb != null && qb.UniqueID == unique_id)
                {
                    this.Buttons.Remove(qb);
                    this.Controls.Remove(qb);
                    break;
                }
            }

            object button;
            if (RPToolButton.AllItems.TryGetValue(unique_id, out button))
            {
                RPQuickToolButton rptb = null;
                var rptoolbutton = button as RPToolButton;
                if (rptoolbutton != null)
                {
                    Image timage = rptoolbutton.Image;
                    if (timage != null)
                    {
                        // Scales the source icon to 20x20 with bicubic filtering to fit the 23 px
                        // quick-button slot.
                        Image image = new Bitmap(20, 20);
                        using (Graphics g = Graphics.FromImage(image))
                        {
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.DrawImage(timage, 0, 0, 20, 20);
                        }
                        rptb = new RPQuickToolButton(null, unique_id, image);
                        rptb.FlatColor = RPDrawUtil.RGBDarkBG;
                        rptb.TopColor = RPDrawUtil.RGBDarkBG;
                        rptb.BotColor = Color.Gray;
                        rptb.FlatColor = RPDrawUtil.RGBDarkBG;
                        rptb.TopColor = RPDrawUtil.RGBLightBG;
                        rptb.BotColor = RPDrawUtil.RGBLightBG;
                        rptb.Radius = 0;
                        rptb.BorderPen = borderpen;
                        // Reuses the source's click callback and Tag, so the quick button runs the
                        // same action as the original.
                        rptb.Click += rptoolbutton.ClickCallback;
                        rptb.Tag = rptoolbutton.Tag;

                        this.TipProvider.SetToolTip(rptb, rptoolbutton.Text);
                    }

                }
                else
                if (button is RPMenuItem)
                {
                    RPMenuItem rpb3 = button as RPMenuItem;
                    Image timage = rpb3.Image;
                    if (timage != null)
                    {
                        Image image = new Bitmap(20, 20);
                        using (Graphics g = Graphics.FromImage(image))
                        {
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.DrawImage(timage, 0, 0, 20, 20);
                        }
                        rptb = new RPQuickToolButton(null, unique_id, image);
                        rptb.FlatColor = RPDrawUtil.RGBDarkBG;
                        rptb.TopColor = RPDrawUtil.RGBDarkBG;
                        rptb.BotColor = Color.Gray;
                        rptb.FlatColor = RPDrawUtil.RGBDarkBG;
                        rptb.TopColor = RPDrawUtil.RGBLightBG;
                        rptb.BotColor = RPDrawUtil.RGBLightBG;
                        rptb.Radius = 0;
                        rptb.BorderPen = borderpen;
                        rptb.Click += rpb3.ClickCallback;
                        rptb.Tag = rpb3.Tag;

                        this.TipProvider.SetToolTip(rptb, rpb3.Text);
                    }

                }
                if (rptb == null)
                    return null;

                // Once added, the button registers with the parent toolbar, gets a right-click
                // item to remove it (the item's Tag points back at it), and the file is saved.
                this.Controls.Add(rptb); 
                this.Buttons.Add(rptb);
                RPToolBar tt = this.Parent as RPToolBar;
                if (tt != null)
                    tt.OnQuickButtonAdded(rptb, new EventArgs());
                ToolStripItem tsi = rptb.AddRightMenuItem(RPToolBar.removefromquicktext, null);
                tsi.Tag = rptb;
                tsi.Click += RemoveQuickButton;
                this.SaveQuickButtons();
                return rptb;
            }
            return null;
        }

        /// <summary>
        /// Reads the button from the menu item's Tag, then re-lays the row and saves so that the
        /// file matches what is shown.
        /// </summary>
        private void RemoveQuickButton(object sender, EventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            if (tsi == null)
                return;

            RPToolButton rptb = tsi.Tag as RPToolButton;
            if (rptb == null)
                return;
            this.Buttons.Remove(rptb);
            this.Controls.Remove(rptb);
            this.LayoutTabs();
            this.SaveQuickButtons();
        }
        /// <summary>
        /// Hides the custom toolbar when its last button is removed and then switches to the
        /// application toolbar's tab, so that a hidden pane is never the active one.
        /// </summary>
        public void RemoveCustomButton(object sender, EventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            if (tsi == null)
                return;

            RPToolButton rptb = tsi.Tag as RPToolButton;
            if (rptb == null)
                return;
            this.CustomToolbar.Controls.Remove(rptb);
            rptb.Dispose();
            this.CustomToolbar.Visible = CustomToolbar.Controls.Count > 0;
            if (!this.CustomToolbar.Visible)
                this.ActiveTab = MainForm.AppToolbar.tab;

            this.CustomToolbar.UpdateLayout();
            this.SaveQuickButtons();
        }
        /// <summary>
        /// A non-null result from the editor replaces every custom button with the returned ones,
        /// in the returned order; null leaves the toolbar untouched.
        /// </summary>
        public void EditCustom(object sender, EventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            if (tsi == null)
                return;
            RPToolButton rptb = tsi.Tag as RPToolButton;
            if (rptb == null)
                return;

            var result = EditCustomToolbarForm.Apply(this.CustomToolbar);
            if (result != null)
            {
                this.CustomToolbar.Controls.Clear();
                foreach (RPToolButton r in result)
                    this.AddCustomToolbarButton(r.UniqueID);
                this.CustomToolbar.UpdateLayout();
            }
        }

        /// <summary>
        /// Returns null for an index outside the list. The setter ignores tabs not in the list and
        /// the already active tab; otherwise it repaints all children.
        /// </summary>
        public RPToolBarTab ActiveTab
        {
            get
            {
                if (PageIndex < 0 || PageIndex >= tabs.Count)
                    return null;
                return tabs[PageIndex];
            }
            set
            {
                int t = tabs.IndexOf(value);
                if (t < 0)
                    return;
                if (t == this.PageIndex)
                    return;

                this.PageIndex = t;
                this.Invalidate(true);
            }
        }
        /// <summary>
        /// The setter clears the preview image of the tab being deactivated before moving
        /// DrawingIndex.
        /// </summary>
        public RPDrawingTab ActiveDrawing
        {
            get
            {
                if (DrawingIndex < 0 || DrawingIndex >= drawings.Count)
                    return null;

                return drawings[DrawingIndex];
            }
            set
            {
                int d = drawings.IndexOf(value);
                if (d < 0)
                    return;
                if (d == this.DrawingIndex)
                    return;
                if (DrawingIndex >= 0 && DrawingIndex < drawings.Count)
                    drawings[DrawingIndex].Image = null;

                this.DrawingIndex = d;
                this.Invalidate(true);    
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            
        }
        /// <summary>
        /// Layout runs before the base handler, so subscribers to Resize see the new positions.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            LayoutTabs();
            base.OnResize(e);
        }
        protected override void OnLoad(EventArgs e)
        {
            LayoutTabs();
            base.OnLoad(e);
        }

        /// <summary>
        /// Starting after the 75 px system button, each tab adds its width minus 1, so neighbours
        /// overlap by 1 px. The custom toolbar's tab adds nothing while its pane is empty. Quick
        /// buttons start 16 px later at 23 px each. Example: two 60 px tabs end at 193, and two
        /// buttons end at 255, the new LastTabPos.
        /// </summary>
        internal void LayoutTabs()
        {
            int pwidth = 75;
            int i = 0;
            foreach (RPToolBarTab t in this.tabs)
            {
                RPToolBarTabArea pane = this.childpanels[i++];
                bool part_of_layout = true;
                if (pane == CustomToolbar && CustomToolbar.Controls.Count == 0)
                    part_of_layout = false;
                t.Left = pwidth;
                t.Top = 0;
                if (part_of_layout)
                    pwidth += t.Width - 1;
                pane.Left = 0;
                pane.Top = t.Height - 1;
                pane.Width = this.Width;
                pane.Height = this.Height - t.Height;
            }
            int qauinit = pwidth + 16;
            foreach (RPToolButton b in this.Buttons)
            {
                b.Top = 0;
                b.Left = qauinit;
                b.Width = 23;
                b.Height = 23;
                qauinit += 23;
            }
            this.LastTabPos = qauinit;
            LayoutDrawings();
        }

        /// <summary>
        /// Used until the first LayoutTabs call replaces it.
        /// </summary>
        private int LastTabPos = 100;
        /// <summary>
        /// nvid is the number of whole RPDrawingTab.DWidth slots between LastTabPos and the right
        /// edge. If the drawings overflow, 24 more px are reserved for DrawingsButton and nvid is
        /// recomputed. Example: width 1000, LastTabPos 255, DWidth 150 and HMI visible gives 1000 -
        /// 26 - 24 = 950, so (950 - 255) / 150 = 4.
        /// </summary>
        public void LayoutDrawings()
        {
            int qauinit = LastTabPos;
            int init = this.Width;
            int nvid = (init - qauinit) / RPDrawingTab.DWidth;
            if (nvid < 0)
                nvid = 0;
            if (Program.MainForm.HMIbutton.Visible)
                init -= 26;
            if (Program.MainForm.Rentalbutton.Visible)
                init -= Program.MainForm.Rentalbutton.Width;
            if (drawings.Count > nvid)
            {
                init -= 24;
                nvid = (init - qauinit) / RPDrawingTab.DWidth;
                DrawingsButton.Left = DrawingButtonPos();
                DrawingsButton.Visible = true;
            }
            else if (DrawingsButton != null)
            {
                DrawingsButton.Visible = false;
            }

            List<RPDrawingTab> viz = new List<RPDrawingTab>();
            List<RPDrawingTab> hid = new List<RPDrawingTab>();
            // Shows the last nvid tabs. A hidden active tab is swapped in at the front and the
            // first tab that was visible is hidden instead. Example: 6 tabs, nvid 4, active 0
            // gives visible [0, 3, 4, 5] and hidden [1, 2].
            if (nvid >= drawings.Count)
            {
                viz = drawings;
            }
            else if (nvid <= 0)
            {
                hid = drawings;
            }
            else
            {
                for (int i = drawings.Count - nvid; i < drawings.Count; i++)
                    viz.Add(drawings[i]);
                for (int i = 0; i < drawings.Count - nvid; i++)
                    hid.Add(drawings[i]);

                int idx = viz.IndexOf(ActiveDrawing);
                if (idx < 0)
                {
                    idx = hid.IndexOf(ActiveDrawing);
                    if (idx >= 0)
                    {
                        viz.Insert(0, hid[idx]);
                        hid.RemoveAt(idx);
                        hid.Add(viz[1]);
                        viz.RemoveAt(1);
                    }
                }


            }
            // Visible tabs are placed right to left, so the first one in the list, which can be
            // the swapped-in active tab, sits at the far right.
            foreach (RPDrawingTab t in viz)
            {
                t.Left = init - t.Width;
                init -= t.Width - 1;
                t.Visible = true;
            }
            // The new-drawing tab follows the leftmost visible drawing tab.
            if (newdrawing != null)
            {
                newdrawing.Left = init - newdrawing.Width;
                newdrawing.Visible = true;
            }
            // Hidden tabs are exactly the ones that DrawingsButton_Click lists.
            foreach (RPDrawingTab t in hid)
            {
                t.Visible = false;
            }
        }

        /// <summary>
        /// Activates the first tab showing this drawing; without a match nothing happens. The tabs
        /// are not re-laid here.
        /// </summary>
        internal void ActivateDrawing(Drawing drw)
        {
            foreach (RPDrawingTab rp in drawings)
            {
                if (rp.drw == drw)
                {
                    this.ActivateDrawing(rp);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the first tab showing this drawing and re-lays the tabs; without a match nothing
        /// happens.
        /// </summary>
        internal void RemoveDrawing(Drawing drw)
        {
            foreach (RPDrawingTab rp in drawings)
            {
                if (rp.drw == drw)
                {
                    drawings.Remove(rp);
                    this.Controls.Remove(rp);
                    LayoutDrawings();
                    return;
                }
            }
        }
    }
}
