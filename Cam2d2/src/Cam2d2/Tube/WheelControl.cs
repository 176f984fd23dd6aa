/*
 * A user control that draws Value as a shaded horizontal drum with a stripe every 10 degrees and
 * lets a left-button drag turn it. Every set of Value or NormalizeAngle repaints at once.
 * MouseMove turns horizontal drag distance into an angle change, optionally normalizes it, and
 * raises ValueChanged. mousex must be updated on every move so each change is measured from the
 * previous position.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace Cam2d2.Tube
{
	/// <summary>
	/// Summary description for WheelControl.
	/// </summary>
	public class WheelControl : System.Windows.Forms.UserControl
	{
        double val;
        private bool _NormalizeAngle=true;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public WheelControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        protected override void OnPaint(PaintEventArgs e)
        {
            // Each column maps to x in −1..1 and is shaded as a cylinder with normal (x, √(1−x²))
            // lit from a fixed direction; the centre column gets about 0.894 × 0.8 ≈ 0.72
            // intensity plus 50.
            Vector2d invlgdir = new Vector2d(0.5, 1);
            invlgdir.Normalize();

            double invert = 0.8;
            int lightadd = 50;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Rectangle r = ClientRectangle;
            for (int i = 0; i < r.Width; i++)
            {
                double groundpos = ((double)i/r.Width) * 2 - 1;
                double gr = Math.Sin(Math.Acos(groundpos));
                Vector2d groundnormal=new Vector2d(groundpos,gr);
                double intens = Math.Max(0,invlgdir.DotProduct(groundnormal) * invert);
                // Clamping to 255.5 and truncating to int caps each channel at 255.
                int red = (int)(Calc.Clamp(BackColor.R * intens + lightadd, 0, 255.5));
                int green = (int)(Calc.Clamp(BackColor.G * intens + lightadd, 0, 255.5));
                int blue = (int)(Calc.Clamp(BackColor.B * intens + lightadd, 0, 255.5));
                Pen p = new Pen(Color.FromArgb(red,green,blue));
                e.Graphics.DrawLine(p,r.Left + i, r.Bottom, r.Left + i, r.Top);
            }

            // Each 10° mark is turned by val minus a quarter turn, only marks with sin ≤ 0 are
            // drawn, and x maps to column (x+1)/2 of the width; at val 0, the 0° mark lands at the
            // centre.
            for (int i = 0; i < 360; i+=10)
            {
                double z = (i * Calc.DEG2RAD) + val-Calc.HPI;
                double x = Math.Cos(z);
                double y = Math.Sin(z);
                if (y <= 0)
                {
                    // den is bakom
                    double u = (x + 1) * 0.5;

                    float px = (float)(r.Width * u);

                    Vector2d norm = new Vector2d(x, y);
                    norm.Rotate(Calc.HPI);

                    double backintens = Math.Abs(invlgdir.DotProduct(norm) * invert);

                    int red = (int)(Calc.Clamp(BackColor.R * backintens + lightadd, 0, 255.5));
                    int green = (int)(Calc.Clamp(BackColor.G * backintens + lightadd, 0, 255.5));
                    // Blue gets an extra 100 so stripes stand out from the background.
                    int blue = (int)(Calc.Clamp(BackColor.B * backintens + lightadd + 100, 0, 255.5));
                    Pen p = new Pen(Color.FromArgb(red, green, blue));
                    e.Graphics.DrawLine(p, r.Left + px, r.Bottom, r.Left + px, r.Top);
                }
            }
            base.OnPaint(e);
        }

        [DefaultValue(0.0)]
        [Bindable(true)]
        [Category("Formatting and units")]
        [Description("The actual value of the control")]
        public double Value
        {
            get { return val; }
            set 
            {
                val = value;
                // Refresh repaints immediately, including during the intermediate set in
                // MouseMove.
                Refresh();
            }
        }
        [DefaultValue(true)]
        [Bindable(true)]
        [Category("Formatting and units")]
        [Description("Angles always between 0-360")]
        public bool NormalizeAngle
        {
            get
            {
                return _NormalizeAngle;
            }
            set
            {
                _NormalizeAngle =value;
                Refresh();
            }
        }
        int mousex;
        private void WheelControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The drag as a fraction of width is clamped to −1..1 and doubled through asin,
                // e.g. a quarter-width drag adds 2·asin(0.25) ≈ 0.505.
                double change = Math.Asin(Calc.Clamp((double)(e.X - mousex) / ClientRectangle.Width, -1, 1)) * 2;
                Value += change;

                if (NormalizeAngle)
                    Value = Calc.NormalizeAngle(Value);

                // ValueChanged receives the mouse event's sender and arguments.
                OnValueChanged(sender, e);
            }
            // Updated even with no button held, so a drag starts from the last seen position.
            mousex = e.X;
        }
        public event EventHandler ValueChanged;

        protected void OnValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(sender, e);
        }





		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
			// 
			// WheelControl
			// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "اسم";
            this.Size = new System.Drawing.Size(223, 24);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WheelControl_MouseMove);
            this.ResumeLayout(false);
		}
		#endregion
    }
}
