/*
 * Draws a horizontal strip of tab buttons by hand and lets the user select them, drag them into a
 * new order and scroll them when they overflow. TabButtons holds every button, and a "+" button is
 * added first by the constructor. startindex marks the first visible button. Each paint pass
 * measures the buttons, lays them out left to right and stores each button's Rectangle. The mouse
 * handlers use those stored rectangles for hit tests, so a hit test reflects the most recent
 * paint. Dragging works by re-sorting TabButtons on each paint using the moving button's position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace IceCreamCalculator
{
	public class MyTabControl : UserControl
	{
		/// <summary>
		/// The setter raises SelectedIndexChanged only when the value actually changes.
		/// </summary>
		[Category("MyTabControl")]
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				if (selectedIndex != value)
				{
					selectedIndex = value;
					if (SelectedIndexChanged != null)
						SelectedIndexChanged(this, EventArgs.Empty);
				}
			}
		}
		[Category("MyTabControl")]
		public int RightClickIndex { get; set; }
		/// <summary>
		/// Returns null when the index is out of range. Setting a button that is not in TabButtons
		/// is ignored.
		/// </summary>
		[Category("MyTabControl")]
		public MyTabButton SelectedButton
		{
			get
			{
				if (selectedIndex >= 0 && selectedIndex < TabButtons.Count)
					return TabButtons[selectedIndex];
				return null;
			}
			set
			{
				if (TabButtons.Contains(value))
					SelectedIndex = TabButtons.IndexOf(value);
			}
		}

		/// <summary>
		/// The name is cleared because Paint draws text only for a non-empty Name, so only the
		/// image shows.
		/// </summary>
		public void SetNewTabImage(Image img)
		{
			NewTabBtn.Image = img;
			NewTabBtn.Name = "";
			Refresh();
		}
		public MyTabButton GetButton(int idx)
		{
			return TabButtons[idx];
		}
		public int AddButton(MyTabButton button)
		{
			TabButtons.Add(button);
			return TabButtons.Count - 1;
		}
		public void InsertButton(int idx, MyTabButton button)
		{
			TabButtons.Insert(idx, button);
		}
		public int IndexOf(MyTabButton button)
		{
			return TabButtons.IndexOf(button);
		}
		/// <summary>
		/// When the removed slot is at or before the selection, the index shifts down so it still
		/// points to the same button. This does not raise SelectedIndexChanged.
		/// </summary>
		public void RemoveButtonAt(int idx)
		{
			TabButtons.RemoveAt(idx);
			if (idx <= selectedIndex)
				selectedIndex--;
		}
		public int Count { get { return TabButtons.Count; } }

		public List<MyTabButton> TabButtons = new List<MyTabButton>();
		public Point mousepos = new Point(0, 0);

		int selectedIndex;
		/// <summary>
		/// This is the index of the first button drawn. Buttons before it are hidden while
		/// scrolled.
		/// </summary>
		int startindex;

		MyTabButton NewTabBtn;

		/// <summary>
		/// These fields hold the drag state. MovePos is the button's left edge when the mouse went
		/// down, and MoveLoc is the mouse X at that moment. The dragged position is MovePos plus
		/// how far the mouse has moved since.
		/// </summary>
		int MovePos;
		int MoveLoc;
		bool Moving;
		MyTabButton MoveBtn;

		private IContainer components;
		private ToolTip toolTip1;
		private Button RightBtn;
		private Button LeftBtn;

		public MyTabControl()
		{
			InitializeComponent();

			NewTabBtn = new MyTabButton("+");
			TabButtons.Add(NewTabBtn);
			SelectedIndex = 0;
		}
		[Category("MyTabControl")]
		public event EventHandler SelectedIndexChanged;
		[Category("MyTabControl")]
		public event EventHandler ButtonRightClicked;
		[Category("MyTabControl")]
		public event EventHandler NewTabClicked;

		/// <summary>
		/// Sets each button's font and width, and places MidPos at the centre of its slot. For
		/// example, widths 40, 50 and 30 give MidPos values of 20, 65 and 115 and a total of 120.
		/// </summary>
		private int GetTotalWidth()
		{
			int x = 0;
			foreach (MyTabButton btn in TabButtons)
			{
				btn.Font = Font;
				btn.Width = btn.GetWidth();
				btn.MidPos = x + btn.Width / 2;
				x += btn.Width;
			}
			return x;
		}

		private void MyTabControl_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			e.Graphics.Clear(BackColor);

			// if total width > control width, button appear
			int totalwidth = GetTotalWidth();
			// Both scroll buttons appear only when the tabs are wider than the control minus 20
			// pixels. When they are hidden, scrolling resets.
			RightBtn.Visible = totalwidth > Width - 20;
			LeftBtn.Visible = totalwidth > Width - 20;
			if (!LeftBtn.Visible)
				startindex = 0;
			if (startindex >= TabButtons.Count)
				startindex = TabButtons.Count - 1;

			// Hidden buttons are cut from the list for this pass so layout, sorting and drawing
			// cover only visible ones. They are put back at the end of the method.
			List<MyTabButton> removed = new List<MyTabButton>();
			// remove MyTabButtons that will not be shown
			for (int i = 0; i < startindex; i++)
				removed.Add(TabButtons[i]);
			TabButtons.RemoveRange(0, startindex);

			// total width
			totalwidth = GetTotalWidth();

			// if mouse is down on a button, it may be dragged.
			if (Moving)
			{
				int new_x = MovePos + (mousepos.X - MoveLoc);

				if (new_x < 0)
					new_x = 0;
				// Keeps the dragged button inside the visible tab strip.
				if (new_x + MoveBtn.Width > totalwidth)
					new_x = totalwidth - MoveBtn.Width;

				int old_mid = MoveBtn.MidPos;
				MoveBtn.MidPos = new_x + MoveBtn.Width / 2;
				// MidPos is moved to the leading edge so the button passes a neighbour once that
				// edge crosses the neighbour's centre. For example, with widths of 40, dragging
				// the first button to x=25 gives MidPos 65, which is greater than 60, so the sort
				// puts it second.
				if (MoveBtn.MidPos > old_mid)
					MoveBtn.MidPos = new_x + MoveBtn.Width;
				else
					MoveBtn.MidPos = new_x;

				TabButtons.Sort(delegate (MyTabButton a, MyTabButton b) { return a.MidPos.CompareTo(b.MidPos); });

				// The centre is restored after sorting so the next pass compares positions from a
				// normal midpoint.
				MoveBtn.MidPos = new_x + MoveBtn.Width / 2;

			}
			totalwidth = 0;
			for (int i = 0; i < TabButtons.Count; i++)
			{
				MyTabButton btn = TabButtons[i];
				// Converts the position in the trimmed list back to an index in the full list, for
				// the selection test.
				int idx = startindex + i;

				// The dragged button is skipped here and drawn last, so it appears on top at the
				// mouse position.
				if (!Moving || btn != MoveBtn)
					btn.Paint(e.Graphics, totalwidth, 2, btn.Width, Height - 1 - 2, (!Moving && (idx == SelectedIndex)), mousepos, Moving);
				totalwidth += btn.Width + 1;
			}
			e.Graphics.DrawLine(Pens.Gray, totalwidth, Height - 1, Width, Height - 1);

			e.Graphics.DrawLine(Pens.Gray, 0, Height - 1, Padding.Left, Height - 1);

			if (Moving)
			{
				int new_x = MovePos + (mousepos.X - MoveLoc);

				if (new_x < 0)
					new_x = 0;
				if (new_x + MoveBtn.Width > totalwidth)
					new_x = totalwidth - MoveBtn.Width;

				// draw moving item
				MoveBtn.Paint(e.Graphics, new_x, 2, MoveBtn.Width, Height - 1 - 2, true, mousepos, Moving);
			}

			// Restores the hidden buttons in front, so indices seen outside Paint are full-list
			// indices again.
			TabButtons.InsertRange(0, removed);
		}

		private void MyTabControl_MouseDown(object sender, MouseEventArgs e)
		{
			mousepos = e.Location;
			if (e.Button == MouseButtons.Left)
			{
				// prepare moving when mouse is down 
				int idx = GetButtonIndex(mousepos);
				// A drag starts only when there is more than one button to reorder.
				if (idx >= 0 && Count > 1) // if only one element, then not move
				{
					Moving = true;
					MoveBtn = TabButtons[idx];
					MovePos = MoveBtn.Rectangle.Left;
					MoveLoc = mousepos.X;
				}
				if (idx >= 0 && idx != SelectedIndex)
					SelectedIndex = idx;
			}
		}

		private void MyTabControl_MouseMove(object sender, MouseEventArgs e)
		{
			mousepos = e.Location;
			if (Moving)
				Refresh();
			else
			{
				SetToolTip();
				Refresh();
			}
		}

		private void MyTabControl_MouseUp(object sender, MouseEventArgs e)
		{
			// stop moving
			if (Moving)
			{
				// The sorts during the drag may have moved the button, so its new index becomes
				// the selection.
				int idx = IndexOf(MoveBtn);
				if (idx >= 0 && idx != SelectedIndex)
					SelectedIndex = idx;
			}
			Moving = false;
		}
		private void SetToolTip()
		{
			string txt = toolTip1.GetToolTip(this);
			int idx = GetButtonIndex(mousepos);
			string msg = "";
			if (idx >= 0)
			{
				msg = TabButtons[idx].ToolTipText;
			}
			if (msg != txt)
				toolTip1.SetToolTip(this, msg);
		}

		/// <summary>
		/// The search starts at startindex because hidden buttons keep stale rectangles from
		/// earlier paints. Returns -1 when no visible button contains the point.
		/// </summary>
		private int GetButtonIndex(Point pos)
		{
			for (int i = startindex; i < TabButtons.Count; i++)
				if (TabButtons[i].Rectangle.Contains(pos))
					return i;
			return -1;
		}

		private void MyTabControl_MouseLeave(object sender, EventArgs e)
		{
			// Moves the point outside every button so no hover highlight is drawn after the mouse
			// leaves.
			mousepos = new Point(-1, 0);
			Refresh();
		}

		private void MyTabControl_MouseClick(object sender, MouseEventArgs e)
		{
			// call with right mouse click
			if (e.Button == MouseButtons.Right && ButtonRightClicked != null)
			{
				RightClickIndex = GetButtonIndex(e.Location);
				ButtonRightClicked(this, e);
			}
		}

		/// <summary>
		/// Each click shifts the visible window by one button, clamped to the list bounds, and then
		/// repaints.
		/// </summary>
		private void LeftBtn_Click(object sender, EventArgs e)
		{
			startindex++;
			if (startindex >= TabButtons.Count)
				startindex = TabButtons.Count - 1;
			Refresh();
		}

		private void RightBtn_Click(object sender, EventArgs e)
		{
			startindex--;
			if (startindex < 0)
				startindex = 0;
			Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyTabControl));
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.RightBtn = new System.Windows.Forms.Button();
			this.LeftBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 5000;
			this.toolTip1.InitialDelay = 500;
			this.toolTip1.ReshowDelay = 300;
			// 
			// RightBtn
			// 
			this.RightBtn.BackColor = System.Drawing.Color.Gainsboro;
			this.RightBtn.Dock = System.Windows.Forms.DockStyle.Right;
			this.RightBtn.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.RightBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.RightBtn.Image = ((System.Drawing.Image)(resources.GetObject("RightBtn.Image")));
			this.RightBtn.Location = new System.Drawing.Point(906, 0);
			this.RightBtn.Margin = new System.Windows.Forms.Padding(0);
			this.RightBtn.Name = "RightBtn";
			this.RightBtn.Size = new System.Drawing.Size(16, 40);
			this.RightBtn.TabIndex = 0;
			this.RightBtn.UseVisualStyleBackColor = false;
			this.RightBtn.Click += new System.EventHandler(this.RightBtn_Click);
			// 
			// LeftBtn
			// 
			this.LeftBtn.BackColor = System.Drawing.Color.Gainsboro;
			this.LeftBtn.Dock = System.Windows.Forms.DockStyle.Right;
			this.LeftBtn.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.LeftBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.LeftBtn.Image = ((System.Drawing.Image)(resources.GetObject("LeftBtn.Image")));
			this.LeftBtn.Location = new System.Drawing.Point(890, 0);
			this.LeftBtn.Margin = new System.Windows.Forms.Padding(0);
			this.LeftBtn.Name = "LeftBtn";
			this.LeftBtn.Size = new System.Drawing.Size(16, 40);
			this.LeftBtn.TabIndex = 1;
			this.LeftBtn.UseVisualStyleBackColor = false;
			this.LeftBtn.Click += new System.EventHandler(this.LeftBtn_Click);
			// 
			// MyTabControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.LeftBtn);
			this.Controls.Add(this.RightBtn);
			this.DoubleBuffered = true;
			this.Name = "MyTabControl";
			this.Size = new System.Drawing.Size(922, 40);
			this.toolTip1.SetToolTip(this, "MyTabControl");
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MyTabControl_Paint);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MyTabControl_MouseClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MyTabControl_MouseDown);
			this.MouseLeave += new System.EventHandler(this.MyTabControl_MouseLeave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MyTabControl_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MyTabControl_MouseUp);
			this.ResumeLayout(false);

		}
	}

	public class MyTabButton
	{
		public string Name { get; set; }
		public object Tag { get; set; }
		public Rectangle Rectangle { get; set; }
		public Image Image { get; set; }
		public string ToolTipText { get; set; } = "";
		public Font Font;
		public int MidPos;
		public int Width;

		public MyTabButton(string name)
		{
			Name = name;
		}
		/// <summary>
		/// Uses the text width plus a space, with a minimum of 30. When an image is set, the image
		/// width alone decides, again with a minimum of 30.
		/// </summary>
		internal int GetWidth()
		{
			int w = Math.Max(TextRenderer.MeasureText(Name + " ", Font).Width, 30);
			if (Image != null) w = Math.Max(Image.Width, 30);
			return w;
		}
		/// <summary>
		/// Also stores the drawn rectangle in Rectangle, which hit tests rely on. Unselected
		/// buttons are drawn 3 pixels lower and shorter, so the selected one looks raised and
		/// joined to the strip.
		/// </summary>
		internal void Paint(Graphics g, int x, int y, int w, int h, bool selected, Point mousepos, bool moving)
		{
			Rectangle rect = new Rectangle(x, y, w, h + 1);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			Rectangle = rect;
			Rectangle unselrect = new Rectangle(x, y + 3, w, h - 3);

			if (selected)
			{
				GraphicsPath roundedrect = RoundedRect(rect, 4, 4, 0, 0);
				if (!moving && rect.Contains(mousepos))
				{
					using (LinearGradientBrush br = new LinearGradientBrush(rect, Color.FromArgb(200, 200, 255), Color.FromArgb(255, 255, 255), 90))
						g.FillPath(br, roundedrect);
				}
				else
				{
					using (LinearGradientBrush br = new LinearGradientBrush(rect, Color.FromArgb(240, 240, 240), Color.FromArgb(255, 255, 255), 90))
						g.FillPath(br, roundedrect);
				}

				g.DrawPath(Pens.Gray, roundedrect);

			}
			else
			{
				GraphicsPath roundedrect = RoundedRect(unselrect, 3, 3, 0, 0);
				using (LinearGradientBrush br = new LinearGradientBrush(unselrect, Color.FromArgb(220, 220, 220), Color.FromArgb(245, 245, 245), 90))
					g.FillPath(br, roundedrect);
				if (!moving && rect.Contains(mousepos))
				{
					g.FillPath(new SolidBrush(Color.FromArgb(30, Color.Blue)), roundedrect);
				}
				g.DrawPath(Pens.Gray, roundedrect);
			}

			if (Name != "")
			{
				Brush brush = Brushes.Black;
				g.DrawString(Name, Font, brush, rect, format);
			}
			if (Image != null)
				g.DrawImage(Image, rect);
		}

		/// <summary>
		/// Each corner arc uses a box twice the radius in size. For example, a radius of 4 gives an
		/// 8x8 box in that corner. A radius of 0 adds a zero-length line at the corner point, which
		/// leaves a square corner.
		/// </summary>
		private GraphicsPath RoundedRect(Rectangle bounds, int TopLeftRadius, int TopRightRadius, int BottomRightRadius, int BottomLeftRadius)
		{
			// To make the code more readable, declare some simple variable...
			int l = TopLeftRadius * 2;
			int r = TopRightRadius * 2;
			int f = BottomRightRadius * 2;
			int d = BottomLeftRadius * 2;

			// We'll need a rectangle for each one of the arcs at the corners
			// TopLeft
			Rectangle arc1 = new Rectangle(bounds.Location, new Size(l, l));
			// TopRight
			Rectangle arc2 = new Rectangle(bounds.Location, new Size(r, r));
			// BottomRight
			Rectangle arc3 = new Rectangle(bounds.Location, new Size(f, f));
			// BottomLeft
			Rectangle arc4 = new Rectangle(bounds.Location, new Size(d, d));

			// I need a funciton for the GraphicsPath that forms the shape of the control
			GraphicsPath path = new GraphicsPath();

			// 1. TopLeft
			if (TopLeftRadius == 0)
			{
				path.AddLine(arc1.Location, arc1.Location);
			}
			else
			{
				path.AddArc(arc1, 180, 90);
			}

			// 2. TopRight
			arc2.X = bounds.Right - r;
			if (TopRightRadius == 0)
			{
				path.AddLine(arc2.Location, arc2.Location);
			}
			else
			{
				path.AddArc(arc2, 270, 90);
			}

			// 3. BottomRight
			arc3.X = bounds.Right - f;
			arc3.Y = bounds.Bottom - f;
			if (BottomRightRadius == 0)
			{
				path.AddLine(arc3.Location, arc3.Location);
			}
			else
			{
				path.AddArc(arc3, 0, 90);
			}

			// 4. BottomLeft 
			arc4.Y = bounds.Bottom - d;
			arc4.X = bounds.Left;
			if (BottomLeftRadius == 0)
			{
				path.AddLine(arc4.Location, arc4.Location);
			}
			else
				path.AddArc(arc4, 90, 90);

			path.CloseFigure();
			return path;
		}

	}
}
