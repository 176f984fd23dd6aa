/*
 * Draws a small toggle square that paints itself as a raised or sunken bevel filled with its
 * BackColor. A click flips Checked, which repaints through Invalidate, then raises CheckedChanged.
 * Setting Checked from code repaints but raises no event. Resizing also repaints, because every
 * paint coordinate comes from Width and Height.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    public class ColorRadioButton : UserControl
    {
        private bool _Checked = false;
        private IContainer components = null;

        public ColorRadioButton()
        {
            InitializeComponent();
        }

        public bool Checked
        {
            get { return _Checked; }
            set { _Checked = value; this.Invalidate(); }
        }
        public event EventHandler CheckedChanged;

        private void ColorRadioButton_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            Color c1 = Color.FromArgb(227, 227, 227);
            Color c2 = Color.FromArgb(105, 105, 105);
            Color c3 = Color.FromArgb(255, 255, 255);
            Color c4 = Color.FromArgb(160, 160, 160);
            // When checked, the light and dark colors of both outlines are swapped so the box
            // looks pressed in, and the fill moves from offset 4 to 5, one pixel down and right.
            // At the default 25x25 size the fill is 16x16 either way.
            if (Checked == true)
            {
                DrawBox(e.Graphics, 0, 0, this.Width - 1, this.Height - 1, c2, c1);
                DrawBox(e.Graphics, 1, 1, this.Width - 2, this.Height - 2, c4, c3);
                e.Graphics.FillRectangle(new SolidBrush(this.BackColor), 5, 5, this.Width - 9, this.Height - 9);
            }
            else
            {
                DrawBox(e.Graphics, 0, 0, this.Width - 1, this.Height - 1, c1, c2);
                DrawBox(e.Graphics, 1, 1, this.Width - 2, this.Height - 2, c3, c4);
                e.Graphics.FillRectangle(new SolidBrush(this.BackColor),
                    4, 4, this.Width - 9, this.Height - 9);
            }
        }

        /// <summary>
        /// The top and left edges use c1 and stop one pixel short of the far end. The bottom and
        /// right edges use c2 and reach the corner, so c2 owns the bottom-right pixel.
        /// </summary>
        private void DrawBox(Graphics g, int x1, int y1, int x2, int y2, Color c1, Color c2)
        {
            Pen p1 = new Pen(c1);
            Pen p2 = new Pen(c2);
            g.DrawLine(p1, x1, y1, x2 - 1, y1);
            g.DrawLine(p1, x1, y1, x1, y2 - 1);
            g.DrawLine(p2, x1, y2, x2, y2);
            g.DrawLine(p2, x2, y2, x2, y1);
        }

        private void ColorRadioButton_Resize(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void ColorRadioButton_MouseDown(object sender, MouseEventArgs e)
        {
            Checked = !Checked;
            // The event fires only after the new state is stored, so handlers read the updated
            // Checked.
            this.CheckedChanged?.Invoke(this, new EventArgs());
    }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ColorRadioButton
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "ColorRadioButton";
            this.Size = new Size(25, 25);
            this.Paint += new PaintEventHandler(this.ColorRadioButton_Paint);
            this.MouseDown += new MouseEventHandler(this.ColorRadioButton_MouseDown);
            this.Resize += new EventHandler(this.ColorRadioButton_Resize);
            this.ResumeLayout(false);
        }
    }
}
