/*
 * Owner-drawn WinForms toolbar controls: buttons with captions and images, group separators, and
 * menu items. Each button runs a single click callback and can open a left drop-down menu or a
 * right context menu; it tells its ancestor RPToolBar when a menu shows or hides. Buttons with a
 * unique id, and menu items whose Tag is a string, go into the static AllItems registry. The
 * buttons register when they are built; FinalizeLayout registers the menu items before it loads
 * the quick buttons. RPMenuItem's right-click menu adds an item to the quick-access or custom
 * toolbar of the RPTabControl that hosts it. Static settings such as ShowCaptions and the menu
 * texts are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.RPTools
{
	public class RPToolButton : UserControl
	{
		/// <summary>
		/// Acts only if the press that led to this click was a left press, as recorded in
		/// OnMouseDown. The callback runs before the left menu is toggled, and the menu opens just
		/// below the button.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			this.Capture = false;
			this.mouseover = false;
			this.mousedown = false;
			if (this.leftbuttondown)
			{
				if (this.ClickCallback != null)
				{
					this.ClickCallback(this, e);
				}
				if (this.LeftMenu != null)
				{
					if (this.LeftMenu.Visible)
					{
						this.LeftMenu.Close();
					}
					else
					{
						this.LeftMenu.Show(this, 0, this.Height);
					}
				}
			}
		}

		/// <summary>
		/// The getter never returns null, but painting checks the raw field. A null caption
		/// therefore draws no text and centres the image vertically.
		/// </summary>
		public string Caption
		{
			get
			{
				return this.caption ?? "";
			}
			set
			{
				this.caption = value;
			}
		}

		/// <summary>
		/// Treats the second press of a double click as one more click, so a fast double click
		/// fires the action twice.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			this.OnClick(e);
		}

		/// <summary>
		/// The tooltip lives in the TipProvider of an RPTabControl that is the direct parent or the
		/// grandparent. With neither, get returns "" and set is dropped, so it must be set after
		/// the button is placed.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				RPTabControl rptabControl = null;
				RPTabControl rptabControl2 = this.Parent as RPTabControl;
				if (rptabControl2 != null)
				{
					rptabControl = rptabControl2;
				}
				else
				{
					RPTabControl rptabControl3 = ((this.Parent != null) ? (this.Parent.Parent as RPTabControl) : null);
					if (rptabControl3 != null)
					{
						rptabControl = rptabControl3;
					}
				}
				if (rptabControl != null)
				{
					return rptabControl.TipProvider.GetToolTip(this) ?? "";
				}
				return "";
			}
			set
			{
				RPTabControl rptabControl = null;
				RPTabControl rptabControl2 = this.Parent as RPTabControl;
				if (rptabControl2 != null)
				{
					rptabControl = rptabControl2;
				}
				else
				{
					RPTabControl rptabControl3 = ((this.Parent != null) ? (this.Parent.Parent as RPTabControl) : null);
					if (rptabControl3 != null)
					{
						rptabControl = rptabControl3;
					}
				}
				if (rptabControl != null)
				{
					rptabControl.TipProvider.SetToolTip(this, value ?? "");
				}
			}
		}

		/// <summary>
		/// Holds only one handler: adding replaces the previous one, and removing clears it
		/// whichever handler is passed.
		/// </summary>
		public event RPToolButtonExecuteEventHandler Click
		{
			add
			{
				this.ClickCallback = value;
			}
			remove
			{
				this.ClickCallback = null;
			}
		}

		/// <summary>
		/// Example: a caption 40 px wide with a 32x32 image gives width 6+40=46 and height 32+23=55
		/// when captions are shown, or 38 when they are not. Without an image the base height is
		/// 32. ShowCaptions is read only here, so changing it later does not resize existing
		/// buttons.
		/// </summary>
		public RPToolButton(string caption, string unique_id, Image image)
		{
			this.DoubleBuffered = true;
			this.SetStyle(ControlStyles.Selectable, false);
			Size size = Size.Empty;
			Size size2 = Size.Empty;
			this.Text = (caption ?? "");
			if (caption != null)
			{
				size = TextRenderer.MeasureText(caption, this.Font);
			}
			if (image != null)
			{
				size2 = image.Size;
			}
			this.Width = 6 + Math.Max(size.Width, size2.Width);
			if (image != null)
			{
				this.Height = size2.Height;
			}
			else
			{
				this.Height = 32;
			}
			if (RPToolBar.ShowCaptions)
			{
				this.Height += 23;
			}
			else
			{
				this.Height += 6;
			}
			this.Caption = caption;
			this.Image = image;
			if (unique_id != null)
			{
				// Quick copies share their original's unique id and are kept out of AllItems, so
				// they don't replace the original's entry. For other buttons, a duplicate id
				// overwrites the earlier entry.
				if (!(this is RPQuickToolButton))
				{
					RPToolButton.AllItems[unique_id] = this;
				}
				this.UniqueID = unique_id;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The frame is drawn while hovered or pressed, or always when the button is not flat.
			// It looks pressed only while the pointer is both down and over the button, so
			// dragging off shows it released.
			if (this.mouseover || this.mousedown || !this.Flat)
			{
				RPDrawUtil.DrawButtonFrame(e.Graphics, 0, 0, this.Width, this.Height, this.mouseover && this.mousedown, this.TopColor, this.BotColor, this.BorderPen, this.Radius);
			}
			else
			{
				using (SolidBrush solidBrush = new SolidBrush(this.FlatColor))
				{
					e.Graphics.FillRectangle(solidBrush, this.ClientRectangle);
				}
			}
			if (this.Image != null)
			{
				this.DrawImage(e.Graphics);
			}
			if (this.caption != null)
			{
				this.DrawCaption(e.Graphics);
			}
		}

		private void DrawImage(Graphics graphics)
		{
			int width = this.Image.Width;
			int height = this.Image.Height;
			// Centring uses integer division before converting to float, so odd sizes round toward
			// the left and top.
			float x = (float)(this.Width / 2 - width / 2);
			float y;
			if (this.caption != null)
			{
				// With a caption, the image sits 2 px from the top, leaving room for the text that
				// DrawCaption places near the bottom.
				y = 2f;
			}
			else
			{
				y = (float)(this.Height / 2 - height / 2);
			}
			if (this.Enabled)
			{
				graphics.DrawImage(this.Image, x, y, (float)width, (float)height);
				return;
			}
			ControlPaint.DrawImageDisabled(graphics, this.Image, (int)x, (int)y, Color.Transparent);
		}

		private void DrawCaption(Graphics graphics)
		{
			SizeF sizeF = graphics.MeasureString(this.caption, this.Font);
			float x = (float)this.Width / 2f - sizeF.Width / 2f;
			// The caption's bottom edge sits 5 px above the button's bottom edge.
			float y = (float)this.Height - sizeF.Height - 5f;
			if (this.Enabled)
			{
				graphics.DrawString(this.caption, this.Font, this.TextBrush, x, y);
				return;
			}
			ControlPaint.DrawStringDisabled(graphics, this.caption, this.Font, Color.LightGray, new RectangleF(new PointF(x, y), sizeF), StringFormat.GenericDefault);
		}

		/// <summary>
		/// A button with no callback and no menus ignores all mouse tracking. It neither highlights
		/// nor updates leftbuttondown.
		/// </summary>
		private bool TrackingGFXEnabled
		{
			get
			{
				return this.ClickCallback != null || this.LeftMenu != null || this.RightMenu != null;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if (!this.TrackingGFXEnabled)
			{
				return;
			}
			this.mouseover = true;
			this.Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!this.TrackingGFXEnabled)
			{
				return;
			}
			this.mouseover = false;
			this.Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!this.TrackingGFXEnabled)
			{
				return;
			}
			// Reset on every press, so a right click followed by a click event does not run the
			// left action.
			this.leftbuttondown = false;
			if (e.Button == MouseButtons.Left)
			{
				this.mousedown = true;
				this.Invalidate();
				this.leftbuttondown = true;
			}
			else if (e.Button == MouseButtons.Right && this.RightMenu != null)
			{
				// The context menu opens at the pointer, in this button's coordinates.
				this.RightMenu.Show(this, e.Location);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!this.TrackingGFXEnabled)
			{
				return;
			}
			this.mousedown = false;
			this.Invalidate();
			base.OnMouseUp(e);
		}

		/// <summary>
		/// The menu is created on first use, together with the hook that reports its visibility to
		/// the toolbar.
		/// </summary>
		public ToolStripItem AddRightMenuItem(string caption, Image image)
		{
			if (this.RightMenu == null)
			{
				this.RightMenu = new ContextMenuStrip();
				this.RightMenu.VisibleChanged += this.MenuVisibleChanged;
				this.RightMenu.ImageScalingSize = new Size(32, 32);
				this.RightMenu.ShowImageMargin = true;
			}
			return this.RightMenu.Items.Add(caption, image);
		}

		private RPToolBar FindToolbarParent()
		{
			for (Control parent = this.Parent; parent != null; parent = parent.Parent)
			{
				RPToolBar rptoolBar = parent as RPToolBar;
				if (rptoolBar != null)
				{
					return rptoolBar;
				}
			}
			return null;
		}

		/// <summary>
		/// Turns the menu's visibility change into the toolbar's MenuShown or MenuHidden event. If
		/// the button is not inside an RPToolBar, nothing is raised.
		/// </summary>
		private void MenuVisibleChanged(object sender, EventArgs e)
		{
			ContextMenuStrip contextMenuStrip = sender as ContextMenuStrip;
			if (contextMenuStrip == null)
			{
				return;
			}
			RPToolBar rptoolBar = this.FindToolbarParent();
			if (rptoolBar == null)
			{
				return;
			}
			if (contextMenuStrip.Visible)
			{
				rptoolBar.OnMenuShown(contextMenuStrip, e);
				return;
			}
			rptoolBar.OnMenuHidden(contextMenuStrip, e);
		}

		/// <summary>
		/// Passing neither caption nor image adds a separator and returns null. The item's quick
		/// and custom toolbar actions need the toolbar's tab control, so the button should already
		/// sit inside an RPToolBar when items are added.
		/// </summary>
		public RPMenuItem AddLeftMenuItem(string caption, Image image = null, string unique_id = null, bool checkable = false)
		{
			if (this.LeftMenu == null)
			{
				this.LeftMenu = new ContextMenuStrip();
				this.LeftMenu.Closing += delegate(object s, ToolStripDropDownClosingEventArgs e)
				{
					// Clicking the button while its menu is open would close the menu here, and
					// OnClick would then see it hidden and reopen it. Cancelling the close lets
					// OnClick see it visible and close it instead.
					if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked)
					{
						Point position = Cursor.Position;
						if (base.Parent.RectangleToScreen(base.Bounds).Contains(position))
						{
							e.Cancel = true;
						}
					}
				};
				this.LeftMenu.VisibleChanged += this.MenuVisibleChanged;
				this.LeftMenu.ShowImageMargin = false;
			}
			if (image != null)
			{
				this.LeftMenu.ShowImageMargin = true;
				this.LeftMenu.ImageScalingSize = new Size(32, 32);
			}
			if (checkable)
			{
				this.LeftMenu.ShowCheckMargin = true;
			}
			if (caption == null && image == null)
			{
				this.LeftMenu.Items.Add(new ToolStripSeparator());
				return null;
			}
			RPTabControl quicktabs = null;
			RPToolBar rptoolBar = this.FindToolbarParent();
			if (rptoolBar != null)
			{
				quicktabs = rptoolBar.TabControl;
			}
			RPMenuItem rpmenuItem = new RPMenuItem(caption, image, unique_id, quicktabs);
			if (image != null)
			{
				this.LeftMenu.ShowImageMargin = true;
			}
			this.LeftMenu.Items.Add(rpmenuItem);
			return rpmenuItem;
		}

		/// <summary>
		/// Removes the menu entries but leaves any AllItems registrations made for them.
		/// </summary>
		public void ClearLeftMenu()
		{
			if (this.LeftMenu != null)
			{
				this.LeftMenu.Items.Clear();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			e.Graphics.Clear(this.BackColor);
		}

		private bool mouseover;

		private bool mousedown;

		private string caption;

		public Image Image;

		public ContextMenuStrip RightMenu;

		public ContextMenuStrip LeftMenu;

		private bool leftbuttondown;

		/// <summary>
		/// Set through the Click event. TrackingGFXEnabled also reads it to decide whether the
		/// button reacts to the mouse.
		/// </summary>
		internal RPToolButtonExecuteEventHandler ClickCallback;

		public Color TopColor = RPDrawUtil.RGBHooverBG;

		public Color BotColor = RPDrawUtil.RGBHooverBG;

		public Color FlatColor = RPDrawUtil.RGBLightBG;

		public Pen BorderPen = RPToolButton.BorderPenDefault;

		public Brush TextBrush = Brushes.Black;

		public bool Flat = true;

		public int Radius = 1;

		public string UniqueID = "";

		private static Pen BorderPenDefault = Pens.LightGray;

		/// <summary>
		/// One registry shared by all toolbars, keyed by unique id or menu Tag. It holds both
		/// buttons and RPMenuItems, and the last registration for a key wins.
		/// </summary>
		internal static Dictionary<string, object> AllItems = new Dictionary<string, object>();
	}

	/// <summary>
	/// The subclass exists so that the base constructor can skip AllItems registration for
	/// quick-access copies.
	/// </summary>
	public class RPQuickToolButton : RPToolButton
	{
		public RPQuickToolButton(string caption, string unique_id, Image image) : base(caption, unique_id, image)
		{
		}
	}

	public class RPGroupButton : RPToolButton
	{
		public RPGroupButton(string caption) : base(caption, null, null)
		{
			this.TextBrush = RPGroupButton.textbrus;
			this.BackColor = RPDrawUtil.RGBLightBG;
		}

		private static Brush textbrus = new SolidBrush(Color.FromArgb(56, 78, 115));
	}

	public class RPSystemButton : RPToolButton
	{
		/// <summary>
		/// The later assignments replace the earlier ones, so the button ends up flat with a square
		/// frame and a dark fill.
		/// </summary>
		public RPSystemButton(string str, Image image) : base(str, null, image)
		{
			this.TopColor = Color.FromArgb(235, 243, 254);
			this.BotColor = Color.FromArgb(151, 193, 249);
			this.Flat = false;
			this.Radius = 2;
			this.TopColor = RPDrawUtil.RGBLightBG;
			this.BotColor = RPDrawUtil.RGBLightBG;
			this.FlatColor = RPDrawUtil.RGBDarkBG;
			this.Flat = true;
			this.Radius = 0;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			e.Graphics.Clear(RPDrawUtil.RGBDarkBG);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}
	}

	public class RPToolBar : UserControl
	{
		/// <summary>
		/// Height: 108 with captions and group buttons; GroupButtonHeight (20) less without group
		/// buttons; 17 less again without captions, for example 71. The menu texts are static, so
		/// each new toolbar changes them for every RPMenuItem built afterwards. Only the first
		/// system image given is kept.
		/// </summary>
		public RPToolBar(string configfile, Image systemimage, bool showgroupbuttons, string addtoquicktext, string removefromquicktext, string addtocustomtext, string removefromcustomtext, bool addnewdrawingtab)
		{
			this.Dock = DockStyle.Top;
			this.showgroupbuttons = showgroupbuttons;
			RPToolBar.addtoquicktext = addtoquicktext;
			RPToolBar.removefromquicktext = removefromquicktext;
			RPToolBar.addtocustomtext = addtocustomtext;
			RPToolBar.removefromcustomtext = removefromcustomtext;
			int fullHeight = 108;
			if (RPToolBar.ShowCaptions)
			{
				this.Height = fullHeight - (showgroupbuttons ? 0 : RPToolBar.GroupButtonHeight);
			}
			else
			{
				this.Height = fullHeight - (showgroupbuttons ? 0 : RPToolBar.GroupButtonHeight) - 17;
			}
			this.Width = 1000;
			if (RPToolBar._defaultSystemImage == null)
			{
				RPToolBar._defaultSystemImage = systemimage;
			}
			this.TabControl = new RPTabControl(configfile, RPToolBar._defaultSystemImage, showgroupbuttons, addnewdrawingtab);
			this.TabControl.Top = 1;
			this.TabControl.Left = 1;
			this.TabControl.Height = this.Height - 1;
			this.TabControl.Width = 600;
			this.Controls.Add(this.TabControl);
		}

		/// <summary>
		/// This constructor does not consult ShowCaptions, and it leaves the custom-toolbar texts
		/// as they are. Its height is always 108.
		/// </summary>
		public RPToolBar(string configfile, string addtoquicktext, string removefromquicktext)
		{
			this.Dock = DockStyle.Top;
			this.showgroupbuttons = true;
			RPToolBar.addtoquicktext = addtoquicktext;
			RPToolBar.removefromquicktext = removefromquicktext;
			this.Height = 108 - (this.showgroupbuttons ? 0 : RPToolBar.GroupButtonHeight);
			this.Width = 1000;
			this.TabControl = new RPTabControl(configfile, this.showgroupbuttons);
			this.TabControl.Top = 1;
			this.TabControl.Left = 1;
			this.TabControl.Height = this.Height - 1;
			this.TabControl.Width = 600;
			this.Controls.Add(this.TabControl);
		}

		/// <summary>
		/// Adds a hidden tab with an upper-case caption. RPMenuItem's add-to-custom action does
		/// nothing until this has run.
		/// </summary>
		public void CreateCustomToolbar()
		{
			this.CustomToolbar = this.AddTab(LTF.Custom.ToUpperInvariant());
			this.CustomToolbar.Visible = false;
			this.CustomToolbar.MouseDown += this.CustomToolbar_MouseDown;
		}

		private void CustomToolbar_MouseDown(object sender, MouseEventArgs e)
		{
		}

		private void CustomAdd(object sender, EventArgs e)
		{
			string text = "";
			if (InputStringForm.Show("Caption", "Caption for new custom item", ref text, true, false, false))
			{
				MessageBox.Show("Hundreds of reasons why that did not work...");
			}
		}

		public event EventHandler QuickButtonAdded;

		/// <summary>
		/// The new quick button is passed as the sender.
		/// </summary>
		public void OnQuickButtonAdded(RPQuickToolButton btn, EventArgs e)
		{
			if (this.QuickButtonAdded != null)
			{
				this.QuickButtonAdded(btn, e);
			}
		}

		public RPToolButton SystemButton
		{
			get
			{
				return this.TabControl.SystemButton;
			}
		}

		public RPToolBarTabArea AddTab(string caption)
		{
			return this.TabControl.AddTab(caption);
		}

		public void AddDrawing(Drawing drw)
		{
			this.TabControl.AddDrawing(drw);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

		protected override void OnResize(EventArgs e)
		{
			// Setting Height and Width in the constructor raises Resize before TabControl is
			// assigned, hence the null check.
			if (this.TabControl != null)
			{
				this.TabControl.Width = this.Width - this.TabControl.Left;
				this.Refresh();
			}
			base.OnResize(e);
		}

		/// <summary>
		/// The order of steps is fixed: lay out the tabs, update each tab area, register every menu
		/// item in AllItems, and only then load the quick buttons.
		/// </summary>
		public void FinalizeLayout()
		{
			this.TabControl.LayoutTabs();
			foreach (object obj in this.TabControl.Controls)
			{
				RPToolBarTabArea rptoolBarTabArea = obj as RPToolBarTabArea;
				if (rptoolBarTabArea != null)
				{
					rptoolBarTabArea.UpdateLayout();
					rptoolBarTabArea.Height = 10;
				}
			}
			this.FindRPMenuItems(this);
			this.TabControl.LoadQuickButtons();
		}

		internal void UpdateDrawingName(string disp, string tooltip)
		{
			this.TabControl.UpdateDrawingName(disp, tooltip);
		}

		/// <summary>
		/// Registers each RPMenuItem whose Tag is a string and recurses into its sub-menus. Other
		/// item types and their children are skipped.
		/// </summary>
		private void FindRecurseRPMenuItem(ToolStripItemCollection ic)
		{
			if (ic == null)
			{
				return;
			}
			foreach (object obj in ic)
			{
				RPMenuItem rpmenuItem = obj as RPMenuItem;
				if (rpmenuItem != null)
				{
					if (rpmenuItem.Tag is string)
					{
						RPToolButton.AllItems[(string)rpmenuItem.Tag] = rpmenuItem;
					}
					this.FindRecurseRPMenuItem(rpmenuItem.DropDownItems);
				}
			}
		}

		/// <summary>
		/// Searches the control tree for buttons and registers only their left-menu items. It does
		/// not search inside buttons, and right menus are not registered.
		/// </summary>
		private void FindRPMenuItems(Control parent)
		{
			foreach (object obj in parent.Controls)
			{
				Control control = (Control)obj;
				RPToolButton rptoolButton = control as RPToolButton;
				if (rptoolButton != null)
				{
					RPToolButton rptoolButton2 = rptoolButton;
					if (rptoolButton2.LeftMenu != null)
					{
						foreach (object entry in rptoolButton2.LeftMenu.Items)
						{
							RPMenuItem rpmenuItem = entry as RPMenuItem;
							if (rpmenuItem != null)
							{
								string tag = rpmenuItem.Tag as string;
								if (tag != null)
								{
									RPToolButton.AllItems[tag] = rpmenuItem;
								}
								this.FindRecurseRPMenuItem(rpmenuItem.DropDownItems);
							}
						}
					}
				}
				else
				{
					this.FindRPMenuItems(control);
				}
			}
		}

		internal void OnMenuHidden(ContextMenuStrip cms, EventArgs e)
		{
			if (this.MenuHidden != null)
			{
				this.MenuHidden(cms, e);
			}
		}

		internal void OnMenuShown(ContextMenuStrip cms, EventArgs e)
		{
			if (this.MenuShown != null)
			{
				this.MenuShown(cms, e);
			}
		}

		internal void ActivateDrawing()
		{
			this.TabControl.ActivateDrawing(CoreAPI.CurrentDrawing);
		}

		internal void RemoveDrawing(Drawing drw)
		{
			this.TabControl.RemoveDrawing(drw);
		}

		internal void LayoutDrawings()
		{
			this.TabControl.LayoutDrawings();
		}

		public event EventHandler MenuShown;

		public event EventHandler MenuHidden;

		public RPToolBarTabArea CustomToolbar;

		public readonly RPTabControl TabControl;

		/// <summary>
		/// Subtracted from the toolbar height when group buttons are hidden.
		/// </summary>
		public static int GroupButtonHeight = 20;

		/// <summary>
		/// Read when buttons and toolbars are constructed.
		/// </summary>
		public static bool ShowCaptions = true;

		private bool showgroupbuttons;

		private static Image _defaultSystemImage;

		internal static string addtoquicktext = LTF.Addtoquicktoolbar;

		internal static string removefromquicktext = LTF.Removefromquicktoolbar;

		internal static string addtocustomtext = LTF.Addtoquicktoolbar;

		internal static string removefromcustomtext = LTF.Removefromquicktoolbar;

		internal static Dictionary<string, Tuple<string, Image>> CommandMap = new Dictionary<string, Tuple<string, Image>>();
	}

	/// <summary>
	/// A 3 px wide divider. OnPaint fills the whole area itself, so the empty OnPaintBackground
	/// loses nothing, and the line stops 18 px above the bottom.
	/// </summary>
	public class RPGroupSeparator : UserControl
	{
		public RPGroupSeparator()
		{
			this.Width = 3;
			this.Height = 50;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush solidBrush = new SolidBrush(RPDrawUtil.RGBLightBG))
			{
				e.Graphics.FillRectangle(solidBrush, this.ClientRectangle);
			}
			e.Graphics.DrawLine(RPDrawUtil.PenBorder, 1, 1, 1, this.Height - 18);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}

	public class RPMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// The right-click menu has two disabled labels, the caption and "Tag:", followed by an
		/// add-to-quick entry and an add-to-custom entry. The add-to-custom entry's Tag points back
		/// to this item.
		/// </summary>
		public RPMenuItem(string caption, Image image, string unique_id, RPTabControl quicktabs) : base(caption, image)
		{
			if (this.rightmenu == null)
			{
				this.rightmenu = new ContextMenuStrip();
				this.rightmenu.Items.Add(caption, null).Enabled = false;
				this.rightmenu.Items.Add("Tag:", null).Enabled = false;
				this.rightmenu.Items.Add(RPToolBar.addtoquicktext).Click += this.RPMenuItem_Click;
				ToolStripItem toolStripItem = this.rightmenu.Items.Add(RPToolBar.addtocustomtext);
				toolStripItem.Click += this.AddToCustomToolbar;
				toolStripItem.Tag = this;
			}
			this.unique_id = unique_id;
			this.quicktabs = quicktabs;
		}

		/// <summary>
		/// Assumes the tab control sits directly in an RPToolBar; CustomToolbar stays null until
		/// CreateCustomToolbar runs.
		/// </summary>
		private RPToolBarTabArea CustomToolbar
		{
			get
			{
				if (this.quicktabs == null)
				{
					return null;
				}
				return (this.quicktabs.Parent as RPToolBar).CustomToolbar;
			}
		}

		private void AddToCustomToolbar(object sender, EventArgs e)
		{
			ToolStripItem toolStripItem = sender as ToolStripItem;
			if (toolStripItem == null)
			{
				return;
			}
			RPMenuItem rpmenuItem = toolStripItem.Tag as RPMenuItem;
			if (rpmenuItem == null)
			{
				return;
			}
			if (this.CustomToolbar == null)
			{
				return;
			}
			// After adding the entry, the custom tab is brought forward so the new entry is
			// visible.
			RPToolBarTabArea.AddToCustomToolbar(rpmenuItem.Text, rpmenuItem.unique_id, rpmenuItem.Image, this.CustomToolbar);
			RPTabControl rptabControl = this.CustomToolbar.Parent as RPTabControl;
			if (rptabControl != null)
			{
				rptabControl.ActivateTab(this.CustomToolbar);
			}
		}

		/// <summary>
		/// This overload offers only the add-to-quick entry in its right-click menu.
		/// </summary>
		public RPMenuItem(string caption, string unique_id, RPTabControl quicktabs) : base(caption)
		{
			if (this.rightmenu == null)
			{
				this.rightmenu = new ContextMenuStrip();
				this.rightmenu.Items.Add(RPToolBar.addtoquicktext).Click += this.RPMenuItem_Click;
			}
			this.unique_id = unique_id;
			this.quicktabs = quicktabs;
		}

		private void RPMenuItem_Click(object sender, EventArgs e)
		{
			// Uses the static right_clicked_item, which OnMouseDown sets just before showing this
			// item's menu. An item without a unique id adds nothing.
			if (RPMenuItem.right_clicked_item != null)
			{
				string text = RPMenuItem.right_clicked_item.unique_id;
				if (text != null && this.quicktabs != null)
				{
					this.quicktabs.AddQuickAccessButton(text);
					this.quicktabs.LayoutTabs();
				}
			}
		}

		protected override void OnClick(EventArgs e)
		{
			// Only a left press with a callback acts. The owning drop-down is hidden before the
			// callback runs.
			if (this.leftbuttondown && this.ClickCallback != null)
			{
				this.Owner.Hide();
				this.ClickCallback(this, e);
			}
		}

		public event RPToolButtonExecuteEventHandler Click
		{
			add
			{
				this.ClickCallback = value;
			}
			remove
			{
				this.ClickCallback = null;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.leftbuttondown = (e.Button == MouseButtons.Left);
			// The right-click menu opens only when the item knows its tab control, since both of
			// its actions need it.
			if (e.Button == MouseButtons.Right && this.quicktabs != null)
			{
				RPMenuItem.right_clicked_item = this;
				this.rightmenu.Show(Cursor.Position);
			}
		}

		internal RPToolButtonExecuteEventHandler ClickCallback;

		internal bool leftbuttondown;

		internal string unique_id;

		private ContextMenuStrip rightmenu;

		private RPTabControl quicktabs;

		/// <summary>
		/// Shared by all menu items; it holds whichever item was right-clicked most recently.
		/// </summary>
		private static RPMenuItem right_clicked_item;
	}
}
