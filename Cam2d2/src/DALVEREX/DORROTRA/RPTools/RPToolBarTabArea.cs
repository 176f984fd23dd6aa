/*
 * The panel under one toolbar tab, holding tool buttons, optional group captions and separators
 * that UpdateLayout places left to right in the order they were added. Its Enabled and Visible
 * states are copied to its tab, and a visibility change makes the tab control lay out its tabs
 * again. Buttons get a right-click menu that copies them to the quick access bar or the custom
 * toolbar, or opens a command's options. The static AddToCustomToolbar builds such a copy, wires
 * it to the source item's click callback and saves the quick buttons.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DALVEREX.DORROTRA.RPTools
{
    public class RPToolBarTabArea : UserControl
    {
        /// <summary>
        /// The header tab this area belongs to. Its TabControl is the route to the owning
        /// RPTabControl.
        /// </summary>
        public RPToolBarTab tab;

        /// <summary>
        /// When false, FinishGroup adds only a separator and no group caption.
        /// </summary>
        bool showgroupbuttons;

        public RPToolBarTabArea(RPToolBarTab tab, bool showgroupbuttons)
        {
            DoubleBuffered = true;
            Width = 100;
            Height = 100;
            this.tab = tab;
            this.showgroupbuttons = showgroupbuttons;
            DoubleBuffered = true;

            EnabledChanged += RPToolBarTabArea_EnabledChanged;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var activeTab = tab.TabControl.ActiveTab;
            var curTab = tab;

            RPDrawUtil.DrawTabArea(e.Graphics, 0, 0, Width - 1, Height);
        }

        void RPToolBarTabArea_EnabledChanged(object sender, EventArgs e)
        {
            tab.Enabled = Enabled;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Hiding the area also hides its tab, so the tab row is laid out again.
            tab.Visible = Visible;
            tab.TabControl.LayoutTabs();
            base.OnVisibleChanged(e);
        }

        public RPToolButton AddButton(
             string caption,
             Image image,
             string quickid =null,
        bool addRightMenuQuickAndCustom = true)
        {
            RPToolButton button;
     
            // Without captions, the text moves to the tooltip and the button shows only its image.
            if (RPToolBar.ShowCaptions)
                button = new RPToolButton(caption, quickid, image);
            else
            {
                button = new RPToolButton("", quickid, image);
                button.ToolTipText = caption;
            }

            button.BackColor = RPDrawUtil.RGBLightBG;

            Controls.Add(button);

            // The menu is built only for buttons with a quickid. Copies made for the custom
            // toolbar pass false and do not get it. The first two entries are disabled and serve
            // as labels.
            if (quickid != null & addRightMenuQuickAndCustom)
            {

                var titem = button.AddRightMenuItem(caption, null);
                titem.Enabled = false;
                titem = button.AddRightMenuItem(LTF.AddTo, null);
                titem.Enabled = false;

                var mitem = button.AddRightMenuItem(RPToolBar.addtoquicktext, null);

                mitem.Tag = button;

                mitem.Click += AddToQuickMenu;

                var item = button.AddRightMenuItem(RPToolBar.addtocustomtext, null);
                item.Tag = button;
                item.Click += AddToCustomToolbar;

                var item1 = button.AddRightMenuItem(LTF.Options, null);
                item1.Tag = button;
                item1.Click += CmdOption;
                // Runs on every opening, so item visibility reflects the registered command at
                // that moment.
                button.RightMenu.Opened += RightMenu_Opened;
            }

            return button;
        }

        void RightMenu_Opened(object sender, EventArgs e)
        {

            var cmenu = sender as ContextMenuStrip;
            if (cmenu == null) return;

            // Any item whose text equals LTF.Properties is shown only when the tagged button's
            // command implements IUserCommandOption.
            foreach (var item in cmenu.Items)
            {
                if (item is ToolStripItem)
                {
                    var titem = (item as ToolStripItem);
                    if (titem.Text == LTF.Properties)
                    {
                        var b = titem.Tag as RPToolButton;
                       
                        var command = Program.MainForm.GetUserCommand(b.UniqueID);
                        if (command != null && command is IUserCommandOption)
                            titem.Visible = true;
                        else
                            titem.Visible = false;
                        
                    }                  
                }
            }



        }

        void CmdOption(object sender, EventArgs e)
        {
            var smenu = sender as ToolStripItem;
            if (smenu == null) return;

            var button = smenu.Tag as RPToolButton;
            if (button == null) return;

            // Commands without options are ignored.
            var command = Program.MainForm.GetUserCommand(button.UniqueID);
            if (command != null && command is IUserCommandOption)
            {
                (command as IUserCommandOption).CommandOption();
            }
        }

        private RPToolBarTabArea CustomToolbar
        {
            // Requires this area to sit two levels below an RPToolBar, whose CustomToolbar is the
            // target.
            get { return (this.Parent.Parent as RPToolBar).CustomToolbar; }
        }

        public static void AddToCustomToolbar(string caption, string uid,Image image,RPToolBarTabArea CustomToolbar)
        {
            object item = null;
            // A uid not in RPToolButton.AllItems adds nothing. The source may be a toolbar button
            // or a menu item, and the copy reuses its ClickCallback.
            if (!RPToolButton.AllItems.TryGetValue(uid, out item)) return;
            var newitem = CustomToolbar.AddButton(caption, image, uid, false);

            if (item is RPToolButton)
            {
                var button = item as RPToolButton;
                newitem.Click += button.ClickCallback;
            }
            else if (item is RPMenuItem)
            {
                var mitem = item as RPMenuItem;
                newitem.Click += mitem.ClickCallback;
            }

            // The copy is tagged with the uid string, while its own menu entries are tagged with
            // the copy.
            newitem.Tag = uid;

            // Remove and Edit are handled by the RPTabControl that is the custom toolbar's parent.
            var tabcontrol = CustomToolbar.Parent as RPTabControl;

            var rItem = newitem.AddRightMenuItem(RPToolBar.removefromcustomtext, null);
            rItem.Tag = newitem;
            rItem.Click += tabcontrol.RemoveCustomButton;

            var rItem3 = newitem.AddRightMenuItem(LTF.Edit, null);
            rItem3.Tag = newitem;
            rItem3.Click += tabcontrol.EditCustom;

            // Making the custom toolbar visible also shows its tab and relays the tab row through
            // OnVisibleChanged. The quick buttons are then saved when the tab's parent is an
            // RPTabControl.
            CustomToolbar.UpdateLayout();
            CustomToolbar.Visible = true;


            var rpTabControl = CustomToolbar.tab.Parent as RPTabControl;
            if (rpTabControl != null)
                rpTabControl.SaveQuickButtons();
        }

        void AddToCustomToolbar(object sender, EventArgs e)
        {
            var smenu = sender as ToolStripItem;
            if (smenu == null) return;

            var button = smenu.Tag as RPToolButton;
            if (button == null) return;

            AddToCustomToolbar(button.Caption,button.UniqueID,button.Image,this.CustomToolbar);
            // Switches to the custom toolbar so the new copy is in view.
            tab.TabControl.ActivateTab(CustomToolbar);
        }

        void AddToQuickMenu(object sender, EventArgs e)
        {
            var smenu = sender as ToolStripItem;
            if (smenu == null) return;

            var button = smenu.Tag as RPToolButton;
            if (button == null) return;

            // Does nothing when the area has no tab or the tab has no control.
            if (tab != null && tab.TabControl != null)
            {
                tab.TabControl.AddQuickAccessButton(button.UniqueID);
                tab.TabControl.LayoutTabs();
            }
        }

        public RPToolButton FinishGroup(string groupname = null)
        {
            RPGroupButton groupButton = null;
            if (showgroupbuttons)
            {

                // Returns null when group buttons are off. A separator is added in both cases and
                // closes the group for UpdateLayout.
                groupButton = new RPGroupButton(groupname);
                groupButton.Height = RPToolBar.GroupButtonHeight;
                Controls.Add(groupButton);
            }

            Controls.Add(new RPGroupSeparator());

            return groupButton;
        }

        public void UpdateLayout()
        {
            // asize is the right end of the last placed control. bsize is the left end of the
            // current group. Both start at a 5 pixel margin.
            int asize = 5;
            int bsize = 5;
            foreach (Control ctl in Controls)
            {
                if (ctl is RPGroupButton)
                {
                    int size = TextRenderer.MeasureText(ctl.Text, ctl.Font).Width + 16;

                    ctl.Left = bsize;
                    // The group caption spans its group's buttons but is at least 25 pixels and
                    // its text width plus 16. For example, buttons from 5 to 85 with 30 pixel text
                    // give left 5 and width max(80, 25, 46) = 80.
                    ctl.Width = Math.Max(Math.Max(asize - bsize, 25), size);

                    // Placed along the bottom, 2 pixels above the edge.
                    ctl.Top = Height - ctl.Height - 2;

                    bsize = ctl.Right;
                    asize = ctl.Right;

                    continue;
                }
                if (ctl is RPGroupSeparator)
                {
                    // A separator goes 2 pixels after the last control and runs from y=5 to 5
                    // pixels above the bottom. The next group starts 2 pixels past it.
                    ctl.Left = asize + 2;
                    ctl.Top = 5;
                    ctl.Height = Height - 10;

                    asize = ctl.Right + 2;
                    bsize = asize;

                    continue;
                }



                // Ordinary buttons sit edge to edge along the top, so a group's buttons must be
                // added before FinishGroup.
                ctl.Left = asize;
                ctl.Top = 5;

                asize = ctl.Right;

            }
        }

    }
}
