/*
 * Implements the Painter drawing API on OpenGL through OpenTK immediate mode, for a window whose
 * client size fixes a pixel-unit orthographic projection with the origin at the bottom left.
 * Property setters mirror painter state (colour, opacity, line style, hatch, clip, pattern) into
 * GL state as it changes, so later draw calls only issue vertices. Lines, arcs, ellipses and paths
 * all go through CurveBegin, CurveVertex and CurveEnd, which pick a thin line strip, a thick quad
 * strip from ThickLineBuilderGL, or point collection for DashGenerator. Path and region fills use
 * a two-pass stencil parity fill, with every fill bracketed by BeginFill and EndFill to switch
 * pattern texturing or hatch stippling on and off. Pictures are drawn as textures, and text is
 * turned into GDI+ paths and filled from region scans.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using TriangleNet;
using TriangleNet.Geometry;
using TriangleNet.Meshing;

namespace Turtle
{

	public class PainterOpenTK : Painter
	{
		/// <summary>
		/// Kept only so Flush can swap the front and back buffers.
		/// </summary>
		private GraphicsContext context;
		/// <summary>
		/// Client size captured at construction; it sets the viewport and projection and bounds the
		/// rectangle CopyPicture reads.
		/// </summary>
		private int width;
		private int height;
		/// <summary>
		/// Texture form of the current Pattern, bound by BeginFill when the fill style is Pattern.
		/// </summary>
		private PictureOpenTK glpattern;
		/// <summary>
		/// True when glpattern is a converted copy made by this painter, so the Pattern setter and
		/// Dispose must dispose it; false when the caller's own PictureOpenTK is used directly.
		/// </summary>
		private bool owns_glpattern;
		/// <summary>
		/// Clip rectangle in device pixels, handed to Clipper before circles, arcs, ellipses and
		/// path fills are flattened; set to the whole surface in SetupDefaults and then kept in
		/// step by the Clip setter.
		/// </summary>
		private double clipMinX;
		private double clipMinY;
		private double clipMaxX;
		private double clipMaxY;
		private Control control;
		/// <summary>
		/// 128 bytes is the 32 by 32 bit mask GL.PolygonStipple takes: 32 rows of 4 bytes each.
		/// </summary>
		private byte[] currentglhatch = new byte[128];
		/// <summary>
		/// Flattening tolerance given to every curve and path flattening call here; a smaller value
		/// gives more vertices per curve.
		/// </summary>
		private double flattentol = 0.4;
		private float[] vertexBuffer = new float[1000];
		/// <summary>
		/// Last colour sent to GL by the Color setter; -1 matches no 24-bit colour, so the next
		/// assignment always issues GL.Color4.
		/// </summary>
		private int oldcol = -1;

		/// <summary>
		/// The control's client size becomes the drawing surface, and the control itself is kept
		/// for the GDI+ Graphics that text measurement needs.
		/// </summary>
		public PainterOpenTK(GraphicsContext context, Control control)
		{
			this.control = control;
			SetupDefaults(context, control.ClientSize.Width, control.ClientSize.Height);
		}

		/// <summary>
		/// Asks GL for one new buffer object name and returns it; the caller owns the buffer.
		/// </summary>
		public int MakeBuffer()
		{
			int[] buffers = new int[1];
			GL.GenBuffers(1, buffers);
			return buffers[0];
		}

		protected void SetupDefaults(GraphicsContext context, int w, int h)
		{
			this.context = context;
			width = w;
			height = h;

			// A zero or negative size throws before any GL state is touched, so a minimised or not
			// yet laid out control cannot give a painter.
			if(width <= 0 || height <= 0)
			{
				throw new Exception("Trying to create painter from context with no size");
			}

			GL.Viewport(0, 0, width, height);
			GL.Color3(System.Drawing.Color.Black);
			GL.ClearColor(System.Drawing.Color.White);

			GL.MatrixMode(MatrixMode.Projection);
			GL.LoadIdentity();
			// The half-pixel margins put each integer coordinate on a pixel centre: for width 100
			// the x range is -0.5 to 99.5, 100 units over 100 pixels, so x = 0 is the middle of
			// the first column. Bottom below top means y grows upward.
			GL.Ortho(-0.5, width - 1 + 0.5, -0.5, height - 1 + 0.5, 0, 1);

			GL.MatrixMode(MatrixMode.Modelview);
			GL.LoadIdentity();
			GL.Translate(-0.01, -0.01, 0);
			// Blending uses the alpha that the Color and Opacity setters send, so Opacity below 1
			// mixes with what is already drawn.
			GL.Enable(EnableCap.Blend); 
			GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			GL.Disable(EnableCap.Multisample);
			// Drawing and reading both use the back buffer, so GetPixel and CopyPicture see what
			// was drawn before Flush swaps it to the screen.
			GL.DrawBuffer(DrawBufferMode.Back);
			GL.ReadBuffer(ReadBufferMode.Back);
			GL.Disable(EnableCap.ColorLogicOp);
			GL.Disable(EnableCap.LineStipple);
			GL.Disable(EnableCap.DepthTest);

			// The clip fields start as the full surface, then the Clip setter is run with null so
			// the scissor state, the base class clip and these fields agree.
			clipMinX = 0;
			clipMinY = 0;
			clipMaxX = width;
			clipMaxY = height;
			GL.Disable(EnableCap.ScissorTest);
			this.Clip = null;
		}

		public override string Info
		{
			get
			{
				// The result reads like "<renderer> ver:<version>", both strings taken from the
				// current GL context.
				string renderer = GL.GetString(StringName.Renderer);
				string ver = GL.GetString(StringName.Version);
				return renderer + " ver:" + ver;
			}
		}

		/// <summary>
		/// Colours are 0xRRGGBB ints; any higher byte is masked off. For 0x336699 the channels are
		/// 51, 102 and 153, sent as 0.2, 0.4 and 0.6, with the current Opacity as alpha. GL is only
		/// called when the value differs from oldcol.
		/// </summary>
		public override int Color
		{
			get { return base.Color; }
			set
			{
				if(value != oldcol)
				{
					// Changing the colour between GL.Begin and GL.End is allowed, which is how
					// DrawLineT and the simple gradient give each vertex its own colour.
					byte r = (byte)((value & 0xff0000) >> 16);
					byte g = (byte)((value & 0xff00) >> 8);
					byte b = (byte)((value & 0xff));
					GL.Color4(r / 255.0f, g / 255.0f, b / 255.0f, (float)Opacity);
				}
				oldcol = value;
				base.Color = value;
			}
		}

		/// <summary>
		/// A changed opacity re-sends the current colour with the new alpha at once, since GL holds
		/// colour and alpha in a single current colour.
		/// </summary>
		public override double Opacity
		{
			get
			{
				return base.Opacity;
			}

			set
			{
				if(value != this.Opacity)
				{
					byte r, g, b;
					GFXUtil.DecodeRGB(this.Color, out r, out g, out b);
					GL.Color4(r / 255.0f, g / 255.0f, b / 255.0f, (float)value);
				}
				base.Opacity = value;
			}
		}

		/// <summary>
		/// The width is only read at draw time; below 1.5 lines are GL lines, from 1.5 up they are
		/// built as polygons or quad strips.
		/// </summary>
		public override double LineWidth
		{
			get
			{
				return base.LineWidth;
			}
			set
			{
				base.LineWidth = value;
			}
		}

		/// <summary>
		/// Besides switching multisampling, AntiGrain is read by BeginFill, DrawPictureT and
		/// texture fills to choose the texture filter mode.
		/// </summary>
		public override bool AntiGrain
		{
			get
			{
				return base.AntiGrain;
			}
			set
			{
				if(value != this.AntiGrain)
				{
					if(value)
					{
						GL.Enable(EnableCap.Multisample);
					}
					else
					{
						GL.Disable(EnableCap.Multisample);
					}
					base.AntiGrain = value;
				}
				base.AntiGrain = value;
			}
		}

		/// <summary>
		/// Null or Rectangle2i.Empty turns scissoring off; any other rectangle becomes the scissor
		/// box in window pixels, whose bottom-left origin matches the projection set in
		/// SetupDefaults.
		/// </summary>
		public override Rectangle2i Clip
		{
			get
			{
				return base.Clip;
			}
			set
			{
				if(value == Rectangle2i.Empty || value == null)
				{
					GL.Disable(EnableCap.ScissorTest);
				}
				else
				{
					GL.Scissor(value.XMin, value.YMin, value.Width, value.Height);
					GL.Enable(EnableCap.ScissorTest);
				}

				base.Clip = value;
				// The bounds are copied into the clip fields so the Clipper calls crop geometry to
				// the same rectangle the scissor test enforces.
				this.clipMinX = Clip.XMin;
				this.clipMinY = Clip.YMin;
				this.clipMaxX = Clip.XMax;
				this.clipMaxY = Clip.YMax;
			}
		}

		/// <summary>
		/// Setting a different pattern first frees the old GL copy if this painter made it. A
		/// PictureOpenTK value is used as it is and not owned; any other picture, such as a
		/// SoftPicture, is converted into a new texture that is owned and disposed on the next
		/// change or in Dispose.
		/// </summary>
		public override Picture Pattern
		{
			get
			{
				return base.Pattern;
			}
			set
			{
				if(this.Pattern != value)
				{
					if(glpattern != null)
					{
						if(owns_glpattern)
						{
							glpattern.Dispose();
						}
						glpattern = null;
						owns_glpattern = false;
					}

					if(value == null)
					{
						glpattern = null;
						owns_glpattern = false;
					}
					else
					{
						Picture p = this.MakeCompatiblePicture(value);
						glpattern = p as PictureOpenTK;
						owns_glpattern = (glpattern != value);
					}
				}

				base.Pattern = value;
			}
		}

		/// <summary>
		/// The stipple mask is rebuilt only when the hatch changes; it takes effect only between
		/// BeginFill and EndFill while FillStyle is Hatch.
		/// </summary>
		public override Hatch Hatch
		{
			get
			{
				return base.Hatch;
			}
			set
			{
				if(this.Hatch != value)
				{
					SetHatchPattern(value);
				}
				base.Hatch = value;
			}
		}

		/// <summary>
		/// Expands one 8 by 8 pattern to the 32 by 32 stipple: row y takes byte y mod 8 of the
		/// pattern and repeats it 4 times across its 32 bits, so row 9 fills bytes 36 to 39 with
		/// pattern byte 1. The Hatch value indexes HatchDefs directly, so it must be 0 to 6.
		/// </summary>
		void SetHatchPattern(Hatch style)
		{
			int a = 0;
			int b = 0;
			for(int y = 0; y < 32; y++)
			{
				for(int n = 0; n < 4; n++)
				{
					this.currentglhatch[b++] = HatchDefs[(int)style, a];
				}
				a = (a + 1) % 8;
			}
			GL.PolygonStipple(this.currentglhatch);
		}

		/// <summary>
		/// On and off lengths for DashGenerator, used by custom dashes and by dashed lines of width
		/// 1.5 and more; thin dashed lines of these styles use GL.LineStipple instead.
		/// </summary>
		static double[] linestyle_dot = new double[] { 3, 3 };
		static double[] linestyle_longdot = new double[] { 3, 6 };
		static double[] linestyle_dash = new double[] { 9, 3 };
		static double[] linestyle_dashdot = new double[] { 9, 3, 3, 3 };
		static double[] linestyle_dashdotdot = new double[] { 9, 3, 3, 3, 3, 3 };

		/// <summary>
		/// Seven 8 by 8 bit patterns, one byte per row, selected by the Hatch value.
		/// </summary>
		static byte[,] HatchDefs = new byte[,] {
			{ 0, 0, 255, 0, 0, 0, 255, 0 },
			{ 34, 34, 34, 34, 34, 34, 34, 34 },
			{ 8, 16, 32, 64, 128, 1, 2, 4 },
			{ 16, 8, 4, 2, 1, 128, 64, 32 },
			{ 34, 34, 255, 34, 34, 34, 255, 34 },
			{ 24, 24, 36, 66, 129, 129, 66, 36 },
			{ 240, 240, 240, 240, 15, 15, 15, 15 } };

		/// <summary>
		/// Dash array handed to DashGenerator; set by the LineStyle setter or, while the style is
		/// already Custom, by LineStyleDashes.
		/// </summary>
		double[] currentdashes;

		public override double[] LineStyleDashes
		{
			get { return base.LineStyleDashes; }
			set
			{
				// When the style is not yet Custom the array is only stored in the base class; the
				// LineStyle setter reads it back when the style switches to Custom, so either
				// order of setting works.
				if(this.LineStyle == Turtle.LineStyle.Custom)
				{
					this.currentdashes = value;
				}
				base.LineStyleDashes = value;
			}
		}

		/// <summary>
		/// Only a change of style reconfigures GL. The stipple patterns set here are enabled just
		/// around each thin dashed draw, while Custom uses no stipple and relies on DashGenerator
		/// alone.
		/// </summary>
		public override LineStyle LineStyle
		{
			get
			{
				return base.LineStyle;
			}
			set
			{
				if(value != this.LineStyle)
				{
					switch(value)
					{
						case Turtle.LineStyle.Continuous:
							GL.Disable(EnableCap.LineStipple);
							break;
						case Turtle.LineStyle.Dot:
							this.currentdashes = linestyle_dot;
							GL.LineStipple(3, 0xAAAA);
							break;
						case Turtle.LineStyle.Dash:
							this.currentdashes = linestyle_dash;
							GL.LineStipple(2, 0x3F3F);
							break;
						case Turtle.LineStyle.DashDot:
							this.currentdashes = linestyle_dashdot;
							GL.LineStipple(1, 0xFFcc);
							break;
						case Turtle.LineStyle.DashDotDot:
							this.currentdashes = linestyle_dashdotdot;
							GL.LineStipple(3, 0xEAEA);
							break;

						case Turtle.LineStyle.Custom:
							this.currentdashes = this.LineStyleDashes;
							break;

						default:
							GL.Disable(EnableCap.LineStipple);
							break;
					}
				}
				base.LineStyle = value;
			}
		}

		/// <summary>
		/// Draws one GL point at the pixel centre in the given colour, then puts the previous
		/// colour back through the setter so the GL colour and oldcol stay in step.
		/// </summary>
		public override void SetPixel(int x, int y, int rgb)
		{
			int oldc = Color;
			this.Color = rgb;
			GL.Begin(PrimitiveType.Points);
			GL.Vertex2(x, y);
			GL.End();
			this.Color = oldc;
		}

		/// <summary>
		/// Flushes queued commands and reads one RGB pixel from the back buffer; y counts from the
		/// bottom row and no alpha is read.
		/// </summary>
		public override int GetPixel(int x, int y)
		{
			byte[] pixel = new byte[3];
			GL.Flush();
			GL.ReadPixels(x, y, 1, 1, PixelFormat.Rgb, PixelType.UnsignedByte, ref pixel[0]);

			return GFXUtil.EncodeRGB(pixel[0], pixel[1], pixel[2]);
		}

		/// <summary>
		/// Draws a line whose colour runs from rgb1 at the first end to rgb2 at the second. Dashed
		/// styles fall back to the four-argument DrawLineT in the current colour, without the ramp.
		/// </summary>
		public override void DrawLineT(double x1, double y1, double x2, double y2, int rgb1, int rgb2)
		{
			if(this.LineStyle != LineStyle.Continuous)
			{
				DrawLineT(x1, y1, x2, y2);
				return;
			}

			double t_x1, t_y1, t_x2, t_y2;
			// Both ends are transformed here because the thin and thick branches below emit the
			// vertices directly.
			Transform.Apply(x1, y1, out t_x1, out t_y1, true);
			Transform.Apply(x2, y2, out t_x2, out t_y2, true);

			// The colour is set per vertex inside Begin/End and restored at the end through the
			// setter, so later drawing uses the painter colour again.
			int oldc = this.Color;
			if(LineWidth <= 1.5)
			{
				GFXUtil.ExtendByOne(t_x1, t_y1, ref t_x2, ref t_y2);
				GL.Begin(PrimitiveType.Lines);
				Color = rgb1;
				GL.Vertex2(t_x1, t_y1);
				Color = rgb2;
				GL.Vertex2(t_x2, t_y2);
				GL.End();
			}
			else
			{
				double ang = GeomUtil.Angle(x1, y1, x2, y2);
				double R = LineWidth / 2;
				GL.Begin(PrimitiveType.Polygon);
				Color = rgb1;
				AddEndCapVertices(t_x1, t_y1, ang, R, EndCaps);
				Color = rgb2;
				AddEndCapVertices(t_x2, t_y2, ang + Math.PI, R, EndCaps);
				GL.End();
			}
			Color = oldc;
		}

		public override void DrawLine(double x1, double y1, double x2, double y2)
		{
			// Dispatch on style and width: continuous lines are drawn directly, dashed ones either
			// by GL stipple or by splitting into dash pieces, all with the 1.5 width threshold.
			if(this.LineStyle == LineStyle.Continuous)
			{
				if(LineWidth < 1.5)
				{
					DrawLine_ThinContinuous(x1, y1, x2, y2);
				}
				else
				{
					DrawLine_ThickContinuous(x1, y1, x2, y2, EndCaps, EndCaps);
				}
			}
			else
			{
				if(LineWidth < 1.5)
				{
					DrawLine_ThinDashed(x1, y1, x2, y2);
				}
				else
				{
					DrawLine_ThickDashed(x1, y1, x2, y2);
				}
			}
		}

		/// <summary>
		/// The end point is passed by reference through GFXUtil.ExtendByOne and the adjusted end is
		/// drawn; since x2 and y2 are copies, the caller's values do not change.
		/// </summary>
		private void DrawLine_ThinContinuous(double x1, double y1, double x2, double y2)
		{
			GFXUtil.ExtendByOne(x1, y1, ref x2, ref y2);
			GL.Begin(PrimitiveType.Lines);
			GL.Vertex2(x1, y1);
			GL.Vertex2(x2, y2);
			GL.End();
		}

		/// <summary>
		/// Custom dashes are cut by DashGenerator from a two-point polyline; the other styles turn
		/// on the stipple chosen by the LineStyle setter for this one line only.
		/// </summary>
		private void DrawLine_ThinDashed(double x1, double y1, double x2, double y2)
		{
			if(this.LineStyle == LineStyle.Custom)
			{
				double[] pts = new double[] { x1, y1, x2, y2 };
				DrawPolyLine_ThinDashed(false, pts);
			}
			else // legacy dash styles
			{
				GL.Enable(EnableCap.LineStipple);
				DrawLine_ThinContinuous(x1, y1, x2, y2);
				GL.Disable(EnableCap.LineStipple);
			}
		}

		/// <summary>
		/// A thick dashed line is cut into dash pieces the same way as a two-point polyline.
		/// </summary>
		private void DrawLine_ThickDashed(double x1, double y1, double x2, double y2)
		{
			double[] pts = new double[] { x1, y1, x2, y2 };
			DrawPolyLine_ThickDashed(false, pts);
		}

		/// <summary>
		/// Builds one polygon: the start cap's vertices, then the end cap's with the angle turned
		/// by pi, so the outline runs down one side and back up the other without crossing.
		/// </summary>
		private void DrawLine_ThickContinuous(double x1, double y1, double x2, double y2, EndCap startcap, EndCap stopcap)
		{
			 // Render thick line as polygon
			double ang = GeomUtil.Angle(x1, y1, x2, y2);
			double R = LineWidth / 2;

			GL.Begin(PrimitiveType.Polygon);

			AddEndCapVertices(x1, y1, ang, R, startcap);
			AddEndCapVertices(x2, y2, ang + Math.PI, R, stopcap);

			GL.End();
		}

		#region Primitives

		/// <summary>
		/// The corners are inclusive pixel coordinates, hence the +1: (2,3) to (5,3) gives a quad
		/// from x 2 to 6 and y 3 to 4, four pixels wide and one high. Texture coordinates equal the
		/// vertex coordinates; the texture matrix from BeginFill maps them into the pattern.
		/// </summary>
		public override void FillRectangle(double x1, double y1, double x2, double y2)
		{
			double minx = Math.Min(x1, x2);
			double miny = Math.Min(y1, y2);
			double width = Math.Abs(x2 - x1) + 1;
			double height = Math.Abs(y2 - y1) + 1;
			double endx = minx + width;
			double endy = miny + height;

			bool usetex = BeginFill(null);

			GL.Begin(PrimitiveType.Quads);
			if(usetex)
			{
				GL.TexCoord2(minx, miny);
			}
			GL.Vertex2(minx, miny);

			if(usetex)
			{
				GL.TexCoord2(endx, miny);
			}
			GL.Vertex2(endx, miny);

			if(usetex)
			{
				GL.TexCoord2(endx, endy);
			}
			GL.Vertex2(endx, endy);

			if(usetex)
			{
				GL.TexCoord2(minx, endy);
			}
			GL.Vertex2(minx, endy);
			GL.End();

			EndFill();
		}

		/// <summary>
		/// Unlike FillRectangle there is no +1, and each of the four corners is transformed on its
		/// own, so a rotation or shear yields a parallelogram.
		/// </summary>
		public override void FillRectangleT(double x1, double y1, double x2, double y2)
		{
			double minx = Math.Min(x1, x2);
			double miny = Math.Min(y1, y2);
			double width = Math.Abs(x2 - x1);
			double height = Math.Abs(y2 - y1);
			double endx = minx + width;
			double endy = miny + height;

			double ex2 = endx;
			double ey2 = miny;
			double ex3 = minx;
			double ey3 = endy;

			Transform.Apply(minx, miny, out minx, out miny, true);
			Transform.Apply(ex2, ey2, out ex2, out ey2, true);
			Transform.Apply(endx, endy, out endx, out endy, true);
			Transform.Apply(ex3, ey3, out ex3, out ey3, true);

			// Passing Transform lets the texture matrix undo it, so a pattern follows the
			// transformed rectangle instead of staying fixed on screen.
			bool usetex = BeginFill(Transform);
			GL.Begin(PrimitiveType.Quads);
			if(usetex)
			{
				GL.TexCoord2(minx, miny);
			}
			GL.Vertex2(minx, miny);
			if(usetex)
			{
				GL.TexCoord2(ex2, ey2);
			}
			GL.Vertex2(ex2, ey2);
			if(usetex)
			{
				GL.TexCoord2(endx, endy);
			}
			GL.Vertex2(endx, endy);
			if(usetex)
			{
				GL.TexCoord2(ex3, ey3);
			}
			GL.Vertex2(ex3, ey3);
			GL.End();
			EndFill();
		}

		/// <summary>
		/// Starts a curve in one of three modes that CurveVertex and CurveEnd follow. LineStyle and
		/// LineWidth must not change before CurveEnd, because CurveEnd reads them again to decide
		/// how to finish.
		/// </summary>
		private void CurveBegin(double x, double y)
		{
			curveStartX = x;
			curveStartY = y;
			dashgen = false;

			// Custom dashes at any width, or any dashed style at width 1.5 or more, collect the
			// points instead of drawing, since the dash pieces can only be cut once the whole
			// curve is known.
			if((this.LineStyle == Turtle.LineStyle.Custom) || ((LineWidth >= 1.5) && (this.LineStyle != LineStyle.Continuous)))
			{
				dashes = new List<double>();
				dashgen = true;
				dashes.Add(x);
				dashes.Add(y);
				return;
			}

			// Thin curves become a line strip, with the style's stipple enabled for dashed styles;
			// thick continuous curves become a quad strip built by lineBuilder. Either way
			// GL.Begin stays open until CurveEnd, so no other Begin may come in between.
			if(LineWidth < 1.5)
			{
				curveThick = false;
				if(this.LineStyle != LineStyle.Continuous)
				{
					GL.Enable(EnableCap.LineStipple);
				}
				GL.Begin(PrimitiveType.LineStrip);
				GL.Vertex2(x, y);
			}
			else
			{
				GL.Begin(PrimitiveType.QuadStrip);
				lineBuilder.Start(x, y, LineWidth);
				curveThick = true;
			}
		}

		/// <summary>
		/// Shared by CurveBegin, CurveVertex and CurveEnd: whether the current curve is being
		/// collected, and its points as a flat x,y list.
		/// </summary>
		bool dashgen = false;
		List<double> dashes;
		

		private void CurveVertex(double x, double y)
		{
			if(dashgen)
			{
				dashes.Add(x);
				dashes.Add(y);
			}
			else
			{
				if(curveThick)
				{
					lineBuilder.Add(x, y);
				}
				else
				{
					GL.Vertex2(x, y);
				}
			}
		}

		/// <summary>
		/// Finishes the mode CurveBegin picked. Collected points go through DashGenerator; a piece
		/// of exactly four values is one segment and is drawn as a line so thick dashes get end
		/// caps, longer pieces are drawn as open polylines.
		/// </summary>
		private void CurveEnd(bool close)
		{
			if(dashgen)
			{
				List<List<double>> polys;
				DashGenerator.MakePoly(close, dashes.ToArray(), 1, this.currentdashes, out polys);
				foreach(List<double> poly in polys)
				{
					if(poly.Count == 4)  // single segment
					{
						double x1, y1, x2, y2;
						x1 = poly[0]; y1 = poly[1]; x2 = poly[2]; y2 = poly[3];
						if(LineWidth < 1.5)
						{
							DrawLine_ThinContinuous(x1, y1, x2, y2);
						}
						else
						{
							DrawLine_ThickContinuous(x1, y1, x2, y2, this.EndCaps, this.EndCaps);
						}
					}
					else
					{
						if(LineWidth < 1.5)
						{
							DrawPolyLine_ThinContinuous(false, poly.ToArray());
						}
						else
						{
							DrawPolyLine_ThickContinuous(false, poly.ToArray());
						}
					}
				}
				return;
			}

			if(curveThick)
			{
				// Closing a thick curve lets lineBuilder join the last segment back to the first.
				if(close)
					lineBuilder.Close();
				GL.End();
			}
			else
			{
				// A thin line strip is closed by repeating the start point stored in CurveBegin.
				if(close)
				{
					GL.Vertex2(curveStartX, curveStartY);
				}
				GL.End();
				// The stipple is turned off under the same condition CurveBegin used to turn it
				// on, since Custom curves never reach this branch.
				if(this.LineStyle != LineStyle.Continuous)
				GL.Disable(EnableCap.LineStipple);
			}
		}

		/// <summary>
		/// Start point of the current curve, kept so a thin closed curve can return to it.
		/// </summary>
		private double curveStartX;
		private double curveStartY;
		/// <summary>
		/// True when the current curve is a thick quad strip rather than a line strip.
		/// </summary>
		private bool curveThick;

		/// <summary>
		/// Circles with radius below 0.75 become a single pixel at the truncated centre, so (3.9,
		/// 2.2) lights pixel (3, 2).
		/// </summary>
		public override void DrawCircle(double cx, double cy, double radius)
		{
			if(radius < 0.75)
			{	// single pixel
				SetPixel((int)cx, (int)cy, Color);
				return;
			}

			// The return value counts doubles written to clipbuffer; zero or less means nothing of
			// the circle is inside the clip.
			int cnt = Clipper.ClipCircle(cx, cy, radius, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);
			if(cnt <= 0)
			{
				return;
			}

			// Five or more values means separate visible arcs, five doubles each, passed to
			// FlattenArc in the same order DrawArc uses, with each curve starting at its first two
			// values.
			if(cnt >= 5)
			{
				for(int i = 0; i < cnt; i += 5)
				{
					double pcx, pcy, pcr, pcs, pce;
					pcx = clipbuffer[i];
					pcy = clipbuffer[i + 1];
					pcr = clipbuffer[i + 2];
					pcs = clipbuffer[i + 3];
					pce = clipbuffer[i + 4];
					CurveBegin(pcx, pcy);
					GeomUtil.FlattenArc(pcx, pcy, pcr, pcs, pce, true, flattentol,
								delegate(double x, double y, FlattenPathOp moveto) { CurveVertex(x, y); });
					CurveEnd(false);
				}
			}
			else
			{
				// Otherwise the whole circle is drawn as two bulge-1 arcs between its east and
				// west points, closed at the end; radius 10 at (50,50) gives east (60,50) and west
				// (40,50).
				double eastx = cx + radius;
				double westx = cx - radius;

				CurveBegin(eastx, cy);

				GeomUtil.FlattenArc(eastx, cy, westx, cy, 1, false, flattentol,
				            delegate(double x, double y, FlattenPathOp moveto) {	CurveVertex(x,y); });

				GeomUtil.FlattenArc(westx, cy, eastx, cy, 1, false, flattentol,
				            delegate(double x, double y, FlattenPathOp moveto) {	CurveVertex(x, y); });

				CurveEnd(true);
			}
		}

		/// <summary>
		/// Each group of five doubles in clipbuffer is a visible piece given as start point, end
		/// point and bulge; each piece is drawn as its own open curve, and a count of 0 draws
		/// nothing.
		/// </summary>
		public override void DrawArc(double x1, double y1, double x2, double y2, double bulge)
		{
			int pn = Clipper.ClipArc(x1, y1, x2, y2, bulge, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);

			for(int i = 0; i < pn; i += 5)
			{
				x1 = clipbuffer[i];
				y1 = clipbuffer[i + 1];
				x2 = clipbuffer[i + 2];
				y2 = clipbuffer[i + 3];
				bulge = clipbuffer[i + 4];

				CurveBegin(x1, y1);
				GeomUtil.FlattenArc(x1, y1, x2, y2, bulge, true, flattentol,
							delegate(double x, double y, FlattenPathOp moveto) { CurveVertex(x, y); });
				CurveEnd(false);
			}
		}
		#endregion

		public override void DrawEllipse(double cx, double cy, double aradius, double bradius, double tilt)
		{
			 // A full 2*pi sweep makes DrawEllipticArc take its whole-ellipse clipping branch.
			 DrawEllipticArc(cx, cy, aradius, bradius, tilt, 0, Math.PI * 2);
		}


		/// <summary>
		/// Emits the vertices of one line end for a polygon outline. Turning the angle by -pi/2
		/// makes the delta perpendicular to the line: with angle 0, radius 2 at (0,0), delta is
		/// (0,-2), so a flat cap gives (0,2) and (0,-2). A square cap adds two more points pushed
		/// back by the radius, to (-2,2) and (-2,-2); any other cap is a bulge-1 arc between the
		/// two side points.
		/// </summary>
		private void AddEndCapVertices(double x, double y, double angle, double radius, EndCap cap)
		{
			angle += -Math.PI / 2;

			double deltax = Math.Cos(angle) * radius;
			double deltay = Math.Sin(angle) * radius;

			if(cap == EndCap.Flat)
			{
				GL.Vertex2(x - deltax, y - deltay);
				GL.Vertex2(x + deltax, y + deltay);
			}
			else if(cap == EndCap.Square)
			{
				GL.Vertex2(x - deltax, y - deltay);
				GL.Vertex2(x - deltax + deltay, y - deltay - deltax);
				GL.Vertex2(x + deltax + deltay, y + deltay - deltax);
				GL.Vertex2(x + deltax, y + deltay);
			}
			else
			{
				GeomUtil.FlattenArc(x - deltax, y - deltay, x + deltax, y + deltay, 1, true, flattentol,
									delegate(double xp, double yp, FlattenPathOp moveto) { GL.Vertex2(xp, yp); });
			}
		}
		#region Polylines
		
		/// <summary>
		/// Coordinates come as a flat x,y list; any trailing odd value is ignored by the drawing
		/// routines.
		/// </summary>
		public override void DrawPolyLine(bool close, params double[] xy)
		{
			DrawPolylineInternal(close, xy);
		}

		/// <summary>
		/// TransformXY returns a new array unless the transform is null or identity, so the
		/// caller's array is never overwritten.
		/// </summary>
		public override void DrawPolyLineT(bool close, params double[] xy)
		{
			xy = TransformXY(xy, Transform);
			DrawPolylineInternal(close, xy);
		}

		/// <summary>
		/// Same dispatch as DrawLine, on line style and the 1.5 width threshold.
		/// </summary>
		void DrawPolylineInternal(bool close, params double[] xy)
		{
			if(this.LineStyle == LineStyle.Continuous)
			{
				if(LineWidth < 1.5)
				{
					DrawPolyLine_ThinContinuous(close, xy);
				}
				else
				{
					DrawPolyLine_ThickContinuous(close, xy);
				}
			}
			else
			{
				if(LineWidth < 1.5)
				{
					DrawPolyLine_ThinDashed(close, xy);
				}
				else
				{
					DrawPolyLine_ThickDashed(close, xy);
				}
			}
		}

		/// <summary>
		/// Fewer than two points draws nothing; a closed polyline uses a line loop so GL itself
		/// joins the last point to the first.
		/// </summary>
		public void DrawPolyLine_ThinContinuous(bool close, params double[] xy)
		{
			int n = xy.Length >> 1;
			if(n < 2)
			{
				return;
			}
			if(close)
			{
				GL.Begin(PrimitiveType.LineLoop);
			}
			else
			{
				GL.Begin(PrimitiveType.LineStrip);
			}
			for(int i = 0; i < n; i++)
			{
				int ii = i << 1;
				double x = xy[ii];
				double y = xy[ii + 1];
				GL.Vertex2(x, y);
			}
			GL.End();
		}

		/// <summary>
		/// One builder is shared by polylines and curves; Start, Add and Close are always called
		/// between GL.Begin(PrimitiveType.QuadStrip) and GL.End in this class.
		/// </summary>
		ThickLineBuilderGL lineBuilder = new ThickLineBuilderGL();

		/// <summary>
		/// The first point starts the builder with the current LineWidth and each later point
		/// extends it; closing lets the builder join the ends.
		/// </summary>
		public void DrawPolyLine_ThickContinuous(bool close, params double[] xy)
		{
			int n = xy.Length >> 1;
			if(n < 2)
			{
				return;
			}
			
			GL.Begin(PrimitiveType.QuadStrip);
			for(int i = 0; i < n; i++)
			{
				int ii = i << 1;
				double x = xy[ii];
				double y = xy[ii + 1];
				if(i == 0)
				{
					this.lineBuilder.Start(x, y, this.LineWidth);
				}
				else
				{
					this.lineBuilder.Add(x, y);
				}
			}
			if(close)
			{
				this.lineBuilder.Close();
			}
			GL.End();
		}

		/// <summary>
		/// DashGenerator cuts the polyline into dash pieces using currentdashes; two-point pieces
		/// get end caps through DrawLine_ThickContinuous, longer ones are drawn as open thick
		/// polylines.
		/// </summary>
		public void DrawPolyLine_ThickDashed(bool close, params double[] xy)
		{
			List<List<double>> polys;
			DashGenerator.MakePoly(close, xy, 1, this.currentdashes, out polys);
			foreach(List<double> poly in polys)
			{
				if(poly.Count == 4)  // single segment
				{
					double x1, y1, x2, y2;
					x1 = poly[0]; y1 = poly[1]; x2 = poly[2]; y2 = poly[3];
						
					DrawLine_ThickContinuous(x1, y1, x2, y2, this.EndCaps, this.EndCaps);
				}
				else
				{
					DrawPolyLine_ThickContinuous(false, poly.ToArray());
				}
			}
		}

		/// <summary>
		/// Applies tr to every x,y pair into a new array of the same length; a null or identity
		/// transform returns the input array itself.
		/// </summary>
		double[] TransformXY(double[] xy, Transform2 tr)
		{
			if(tr == null || tr.IsIdentity)
			{
				return xy;
			}

			double[] arr = new double[xy.Length];
			int n = xy.Length >> 1;
			for(int i = 0; i < n; i++)
			{
				double x = xy[i * 2], y = xy[i * 2 + 1];
				tr.Apply(x, y, out arr[i * 2], out arr[i * 2 + 1], true);
			}

			return arr;
		}

        /// <summary>
        /// Custom dashes are cut by DashGenerator and each piece drawn as thin lines; the other
        /// dashed styles draw the polyline once with the stipple enabled.
        /// </summary>
        private void DrawPolyLine_ThinDashed(bool close, double[] xy)
        {
            if (this.LineStyle == LineStyle.Custom)
            {
                List<List<double>> polys;
                DashGenerator.MakePoly(close, xy, this.LineWidth, this.currentdashes, out polys);
                foreach (List<double> poly in polys)
                {
                    if (poly.Count == 4)
                    {
                        DrawLine_ThinContinuous(poly[0], poly[1], poly[2], poly[3]);
                    }
                    else
                    {
                        DrawPolyLine_ThinContinuous(false, poly.ToArray());
                    }
                }

            }
            else
            {   // legacy dash styles
                GL.Enable(EnableCap.LineStipple);
                DrawPolyLine_ThinContinuous(close, xy);
                GL.Disable(EnableCap.LineStipple);
            }
        }
		#endregion

		/// <summary>
		/// Clips first; a count of 1 means the ellipse is whole and unclipped, otherwise clipbuffer
		/// holds pairs of start and end angles, one per visible arc.
		/// </summary>
		public override void DrawEllipticArc(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle)
		{
			int cnt;
			if(sweepangle >= Math.PI * 2)
			{
				cnt = Clipper.ClipEllipse(cx, cy, aradius, bradius, tilt, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);
			}
			else
			{
				cnt = Clipper.ClipEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);
			}

			if(cnt == 1)
			{
				// full ellipse
				Point2 first = GeomUtil.EvalEllipseParam(cx, cy, aradius, bradius, tilt, 0);
				// The full ellipse starts at parameter 0 so the first vertex matches where
				// FlattenEllipse begins, and it is closed at the end.
				CurveBegin(first.X, first.Y);
				GeomUtil.FlattenEllipse(cx, cy, aradius, bradius, tilt, flattentol, false,
				            delegate(double x, double y, FlattenPathOp moveto) { CurveVertex(x, y); });
				CurveEnd(true);
			}
			else
			{
				for(int i = 0; i < cnt; i += 2)
				{
					// The sweep is the pair's difference: a pair (0.5, 2.0) gives start 0.5 and
					// sweep 1.5. The start angle is converted to the ellipse parameter to find the
					// arc's first point.
					startangle = clipbuffer[i];
					sweepangle = clipbuffer[i + 1] - clipbuffer[i];
					Point2 first = GeomUtil.EvalEllipseParam(cx, cy, aradius, bradius, tilt, GeomUtil.EllipseAngleToParam(startangle, aradius, bradius));
					CurveBegin(first.X, first.Y);

					GeomUtil.FlattenEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, flattentol, true, 
						delegate(double x, double y, FlattenPathOp moveto) { CurveVertex(x, y); });
					
					CurveEnd(false);
				}
			}
		}

		/// <summary>
		/// Draws a flattened path as separate curves. A curve starts only at the first line after a
		/// move, so a lone MoveTo draws nothing, and a curve counts as closed when its last point
		/// is within 1e-6 of its first in both x and y.
		/// </summary>
		public override void DrawPath(GFXPath path)
		{
			bool curveActive = false;

			double curx = 0;
			double cury = 0;
			double startx = 0;
			double starty = 0;
			
			// Draw directly from flattened polylines
			path.Flatten(flattentol,

				delegate(double x, double y, FlattenPathOp op)
				{
					if(op == FlattenPathOp.MoveTo)
					{
						if(curveActive)
						{
							// check for close flag
							if(MathUtil.Equals(startx, curx, 1e-6) && MathUtil.Equals(starty, cury, 1e-6))
							{
								CurveEnd(true);
							}
							else
							{
								CurveEnd(false);
							}
							curveActive = false;
						}
						curx = x; cury = y;
						return;
					}

					// lineto
					if(!curveActive)
					{
						// The curve begins at the pen position left by the preceding move, which
						// is also kept as the start for the closing test.
						startx = curx; starty = cury;
						CurveBegin(curx, cury);
						curveActive = true;
					}
					CurveVertex(x, y);
					curx = x; cury = y;
				}
				);

			// check for unclosed curve
			if(curveActive)
			{
				// check for close flag
				if(MathUtil.Equals(startx, curx, 1e-6) && MathUtil.Equals(starty, cury, 1e-6))
				{
					CurveEnd(true);
				}
				else
				{
					CurveEnd(false);
				}
				curveActive = false;
			}
		}

		/// <summary>
		/// Draws a path flattened through the painter transform. Unlike DrawPath, closing follows
		/// the Close op from TransformFlatten, and a MoveTo ends the current curve as open.
		/// </summary>
		public override void DrawPathT(GFXPath path)
		{
			bool curveActive = false;

			double penx = 0;
			double peny = 0;

			
			// Draw directly from flattened polylines
			path.TransformFlatten(flattentol, Transform,

				delegate(double x, double y, FlattenPathOp op)
				{
					if(op == FlattenPathOp.MoveTo)
					{
						if(curveActive)
						{
							CurveEnd(false);
						}
						curveActive = false;
					}
					else if(op == FlattenPathOp.Close)
					{
						if(curveActive)
						{
							CurveEnd(true);
						}
						curveActive = false;
					}
					else
					{
						// lineto
						if(!curveActive)
						{
							CurveBegin(penx, peny);
							curveActive = true;
						}
						CurveVertex(x, y);
					}
					// The pen is updated on every op, so the next curve begins at the point of the
					// move that preceded it.
					penx = x; peny = y;
				}
				);

			// check for unclosed curve
			if(curveActive)
			{
				CurveEnd(false);
			}
		}
		/// <summary>
		/// A filled region is compiled into a fan vertex buffer for the stencil fill and stored
		/// together with its path; unfilled regions are left to the base class.
		/// </summary>
		public override CompiledGFXPath CompileRegion(DALVEREX.Genamo.Region2d region, bool filled)
		{
			if(filled == true)
			{
				GFXPath path = GeomUtil.RegionToPath(region);
				GLVBO compiled = GenerateVBOFansFromRegion(region, 0.05);
				return new CompiledGFXPath(path, compiled, true);
			}
			return base.CompileRegion(region, false);
		}

		public override void RenderCompiledRegion(CompiledGFXPath path)
		{
			// Only a filled region compiled to a GLVBO takes the stencil path; anything else goes
			// to the base implementation.
			GLVBO glvbo = path.CompiledPath as GLVBO;
			if(glvbo != null && path.Filled == true)
			{
				this.InternalRenderCompiledRegion(glvbo, null);
				return;
			}
			base.RenderCompiledRegion(path);
		}

		public override void RenderCompiledRegionT(CompiledGFXPath path)
		{
			GLVBO glvbo = path.CompiledPath as GLVBO;
			if(glvbo != null && path.Filled == true)
			{
				// The painter transform is passed so the buffer is drawn under a modelview
				// multiplied by it, without rebuilding the vertices.
				this.InternalRenderCompiledRegion(glvbo, Transform);
				return;
			}
			base.RenderCompiledRegionT(path);
		}

		/// <summary>
		/// Stencil-parity fill. The first pass draws nothing to colour (StencilFunc Never) but
		/// inverts stencil bit 0 for every fan triangle. Pixels covered an odd number of times end
		/// with bit 1, which gives even-odd filling of concave shapes and holes. The second pass
		/// draws the bounding quad where the bit is 1 and sets the bits it draws back to 0, so the
		/// next fill starts from a clear stencil.
		/// </summary>
		public void InternalRenderCompiledRegion(GLVBO vbo, Transform2 t)
		{
			if(t != null)
			{
				// GL takes matrices column by column: the first column (ax, ay) is where the x
				// axis goes, so a point maps to x' = ax*x + bx*y + tx and y' = ay*x + by*y + ty.
				// The push here is undone by the pop at the end.
				double[] matrix = new double[]{ 
					t.ax, t.ay, 0.0, 0.0,
					t.bx, t.by, 0.0, 0.0,
					0.0, 0.0, 1.0, 0.0,
					t.tx, t.ty, 0.0, 1.0 };

				GL.PushMatrix();
				GL.MultMatrix(matrix);
			}
			
			GL.Enable(EnableCap.StencilTest);
			// Since every fragment fails the Never test, the first StencilOp argument, the
			// stencil-fail action Invert, is the one applied, and no colour is written.
			GL.StencilFunc(StencilFunction.Never, 0, 1);
			GL.StencilOp(StencilOp.Invert, StencilOp.Invert, StencilOp.Invert);
			
			// The fill state is set around the first pass as well, so a hatch stipple drops the
			// same pixels here as in the covering pass.
			bool usetex = BeginFill(null);
			vbo.Draw(usetex);
			EndFill();
			
			GL.ColorMask(true, true, true, true);
			// Only pixels whose bit 0 is 1 pass, and the depth-pass action Zero clears each one as
			// it is drawn.
			GL.StencilFunc(StencilFunction.Equal, 1, 1);
			GL.StencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.Zero);
			
			// Draw quad
			usetex = BeginFill(null);
			GL.Begin(PrimitiveType.Quads);
			
			double m1 = 0;
			double m2 = 0;
			double m3 = 0;
			double m4 = 0;
			
			// The simple gradient colours each quad corner by its transformed x: Calc.Map takes
			// the x value with the range min to max and the target 1 to 1.2, and the result
			// becomes the brightness factor for that corner.
			if(this.SimpleGradient)
			{
				Transform2 gt = t != null ? t : Transform2.Identity;
				double x1, y1, x2, y2, x3, y3, x4, y4;
				gt.Apply(vbo.XMin, vbo.YMin, out x1, out y1, true);
				gt.Apply(vbo.XMax, vbo.YMin, out x2, out y2, true);
				gt.Apply(vbo.XMax, vbo.YMax, out x3, out y3, true);
				gt.Apply(vbo.XMin, vbo.YMax, out x4, out y4, true);
				double min = Math.Min(x1, Math.Min(x2, Math.Min(x3, x4)));
				double max = Math.Max(x1, Math.Max(x2, Math.Max(x3, x4)));
				m1 = DALVEREX.Genamo.Calc.Map(x1, min, max, 1, 1.2);
				m2 = DALVEREX.Genamo.Calc.Map(x2, min, max, 1, 1.2);
				m3 = DALVEREX.Genamo.Calc.Map(x3, min, max, 1, 1.2);
				m4 = DALVEREX.Genamo.Calc.Map(x4, min, max, 1, 1.2);
			}
			
			if(usetex)
			{
				GL.TexCoord2(vbo.XMin, vbo.YMin);
			}
			if(this.SimpleGradient)
			{
				GL.Color4(AdjustBrightness(this.Color, m1));
			}
			GL.Vertex2(vbo.XMin, vbo.YMin);
			
			if(usetex)
			{
				GL.TexCoord2(vbo.XMax, vbo.YMin);
			}
			if(this.SimpleGradient)
			{
				GL.Color4(AdjustBrightness(this.Color, m2));
			}
			GL.Vertex2(vbo.XMax, vbo.YMin);
			
			if(usetex)
			{
				GL.TexCoord2(vbo.XMax, vbo.YMax);
			}
			if(this.SimpleGradient)
			{
				GL.Color4(AdjustBrightness(this.Color, m3));
			}
			GL.Vertex2(vbo.XMax, vbo.YMax);
			
			if(usetex)
			{
				GL.TexCoord2(vbo.XMin, vbo.YMax);
			}
			if(this.SimpleGradient)
			{
				GL.Color4(AdjustBrightness(this.Color, m4));
			}
			GL.Vertex2(vbo.XMin, vbo.YMax);
			
			GL.End();
			EndFill();
			GL.Disable(EnableCap.StencilTest);
			
			if(t != null)
			{
				GL.PopMatrix();
			}
		}

		/// <summary>
		/// Scales each channel by factor and clamps to 255, with alpha from Opacity: 0x80F080 with
		/// factor 1.2 gives red 153 and green 288 clamped to 255, and opacity 1 gives alpha 255.
		/// </summary>
		public System.Drawing.Color AdjustBrightness(int color, double factor)
		{
			int r = (color & 0xff0000) >> 16;
			int g = (color & 0xff00) >> 8;
			int b = color & 0xff;
			r = Clamp((int)(r * factor), 0, 255);
			g = Clamp((int)(g * factor), 0, 255);
			b = Clamp((int)(b * factor), 0, 255);
			return System.Drawing.Color.FromArgb((int)(Opacity * 255), r, g, b);
		}

		private static int Clamp(int v, int min, int max)
		{
			if(v < min)
			{
				return min;
			}
			if(v > max)
			{
				return max;
			}
			return v;
		}

		/// <summary>
		/// Fills a rectangle with a vertical colour ramp from y1color on the y1 edge to y2color on
		/// the y2 edge.
		/// </summary>
		public override void FillGradientRectangle(double x1, double y1, double x2, double y2, int y1color, int y2color)
		{
			int oldc = this.Color;

			// When sorting swaps y1 and y2, the colours swap too, so each colour stays with its
			// original edge.
			if(GFXUtil.Sort(ref y1, ref y2))
			{
				int tmp = y1color;
				y1color = y2color;
				y2color = tmp;
			}

			// After sorting, both far edges move out by one so the given corners are covered
			// inclusively, as in FillRectangle.
			GFXUtil.Sort(ref x1, ref x2);
			x2++;
			y2++;

			GL.Begin(PrimitiveType.Quads);

			byte r1, g1, b1, a1;
			GFXUtil.DecodeARGB(y1color, out a1, out r1, out g1, out b1);
			byte r2, g2, b2, a2;
			GFXUtil.DecodeARGB(y2color, out a2, out r2, out g2, out b2);

			// Alpha is inverted: an encoded alpha byte of 0 gives 1.0, fully opaque, and 255 gives
			// fully transparent.
			GL.Color4(r1 / 255.0f, g1 / 255.0f, b1 / 255.0f, (255 - a1) / 255.0f);
			GL.Vertex2(x1, y1);
			GL.Vertex2(x2, y1);
			GL.Color4(r2 / 255.0f, g2 / 255.0f, b2 / 255.0f, (255 - a2) / 255.0f);
			GL.Vertex2(x2, y2);
			GL.Vertex2(x1, y2);
			GL.End();
			// GL.Color4 was called here without going through the setter, so the cache is reset to
			// make the setter re-send the saved colour.
			oldcol = -1;
			this.Color = oldc;
		}

		public override void FillPath(GFXPath path)
		{
			// No transform is passed, so the path coordinates are taken as device pixels.
			InternalFillPath(path, null, this.FillMode);
		}

		public override void FillPathT(GFXPath path)
		{
			InternalFillPath(path, this.Transform, this.FillMode);
		}

		/// <summary>
		/// Drawn in the current colour without BeginFill, so pattern and hatch fill styles do not
		/// apply.
		/// </summary>
		public override void FillTriangle(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			GL.Begin(PrimitiveType.Triangles);
			GL.Vertex2(x1, y1);
			GL.Vertex2(x2, y2);
			GL.Vertex2(x3, y3);
			GL.End();
		}

		public override void FillTriangleT(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			GL.Begin(PrimitiveType.Triangles);
			Transform.Apply(x1, y1, out x1, out y1, true);
			Transform.Apply(x2, y2, out x2, out y2, true);
			Transform.Apply(x3, y3, out x3, out y3, true);
			GL.Vertex2(x1, y1);
			GL.Vertex2(x2, y2);
			GL.Vertex2(x3, y3);
			GL.End();
		}

		#region Bitmap
		/// <summary>
		/// GDI+ takes the six values as m11, m12, m21, m22, dx, dy, so x' = ax*x + bx*y + tx, the
		/// same mapping as the GL matrix in InternalRenderCompiledRegion.
		/// </summary>
		System.Drawing.Drawing2D.Matrix TransformToMatrix(Transform2 tm)
		{
			return new System.Drawing.Drawing2D.Matrix((float)tm.ax, (float)tm.ay, (float)tm.bx, (float)tm.by, (float)tm.tx, (float)tm.ty);
		}

		private void InternalFillPathOld2(GFXPath path, Transform2 trans, FillMode mode)
		{
			// clip the path before filling or the filling code will go crazy.
			GFXPath clipped;
			if(trans == null)
			{
				if(!Clipper.ClipPath(path, clipMinX, clipMinY, clipMaxX, clipMaxY, out clipped))
				{
					return;
				}
			}
			else
			{
				if(!Clipper.ClipTransformedPath(path, trans, clipMinX, clipMinY, clipMaxX, clipMaxY, out clipped))
				{
					return;
				}
			}

			List<List<System.Drawing.Point>> pts = new List<List<System.Drawing.Point>>();

			// vertices must be integral since we are filling
			// polygons without AA

			if(trans == null)
			{
				trans = Transform2.Identity;
			}

			//
			// convert the flattened path to a list of integer vertices
			//
			List<System.Drawing.Point> contour = new List<System.Drawing.Point>();

			// Draw directly from flattened polylines
			clipped.TransformFlatten(this.flattentol, trans,

				delegate(double x, double y, FlattenPathOp op)
				{
					int ix = GFXUtil.RealToInt(x);
					int iy = GFXUtil.RealToInt(y);
					if(op == FlattenPathOp.MoveTo)
					{
						// finish current
						if(contour.Count > 1)
						{
							pts.Add(contour);
						}
						contour = new List<System.Drawing.Point>();
						contour.Add(new System.Drawing.Point(ix, iy));

					}
					else if(op == FlattenPathOp.LineTo)
					{
						int cnt = contour.Count;
						if(cnt == 0 || (contour[cnt - 1].X != ix || contour[cnt - 1].Y != iy))
						{
							contour.Add(new System.Drawing.Point(ix, iy));
						}
					}
				}
				);

			// add last contour
			if(contour.Count > 1)
			{
				pts.Add(contour);
			}

			// Actual filling
			GL.Begin(PrimitiveType.Lines);

			FillPoly.ScanConvert(pts,
								delegate(int left, int yy, int right)
								{
									GL.Vertex2(left, yy);
									GL.Vertex2(right + 1, yy);
								},

								mode == FillMode.EvenOdd);

			GL.End();
		}

		/// <summary>
		/// Fills by stencil parity: pass one draws a triangle fan per contour into stencil bit 0,
		/// and pass two covers the contour bounding box where the bit is 1, which gives even-odd
		/// coverage for concave contours and holes. The box comes from already transformed
		/// vertices, so both passes use the current modelview unchanged.
		/// </summary>
		private void InternalFillPath(GFXPath path, Transform2 trans, FillMode mode)
		{
			// clip the path before filling or the filling code will go crazy.
			GFXPath clipped;
			if(trans == null)
			{
				// Clipping returning false means nothing of the path lies inside, and nothing is
				// drawn.
				if(!Clipper.ClipPath(path, clipMinX, clipMinY, clipMaxX, clipMaxY, out clipped))
				{
					return;
				}
			}
			else
			{
				if(!Clipper.ClipTransformedPath(path, trans, clipMinX, clipMinY, clipMaxX, clipMaxY, out clipped))
				{
					return;
				}
			}

			GL.Enable(EnableCap.StencilTest);
			GL.StencilFunc(StencilFunction.Never, 0, 1);
			GL.StencilOp(StencilOp.Invert, StencilOp.Invert, StencilOp.Invert);

			double xmin, ymin, xmax, ymax;
			// A hatch's stipple leaves out the same pixels here as in the cover pass, so none keeps
			// its bit.
			BeginFill(trans);
			DrawPathWithTriangleFans(clipped, trans, out xmin, out ymin, out xmax, out ymax);
			EndFill();

			// Reenable color buffer
			GL.ColorMask(true, true, true, true);
			GL.StencilFunc(StencilFunction.Equal, 1, 1);
			GL.StencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.Zero);

			// Draw quad
			bool usetex = BeginFill(trans);
			GL.Begin(PrimitiveType.Quads);
			if(usetex)
			{
				GL.TexCoord2(xmin, ymin);
			}
			GL.Vertex2(xmin, ymin);
			if(usetex)
			{
				GL.TexCoord2(xmax, ymin);
			}
			GL.Vertex2(xmax, ymin);
			if(usetex)
			{
				GL.TexCoord2(xmax, ymax);
			}
			GL.Vertex2(xmax, ymax);
			if(usetex)
			{
				GL.TexCoord2(xmin, ymax);
			}
			GL.Vertex2(xmin, ymax);
			GL.End();
			EndFill();
			GL.Disable(EnableCap.StencilTest);
		}

		#endregion

		#region Images

		private void InternalFillPathOld(GFXPath gfxpath, Transform2 trans, FillMode fillMode)
		{
		    double extra = 10; // room for lines to go wide

		    // clip the path before filling or the filling code will go crazy.
		    GFXPath clipped;
		    if (trans == null)
		    {
		        if (!Clipper.ClipPath(gfxpath, clipMinX, clipMinY, clipMaxX + extra, clipMaxY, out clipped))
		        {
		            return;
		        }
		    }
		    else
		    {
		        if (!Clipper.ClipTransformedPath(gfxpath, trans, clipMinX, clipMinY, clipMaxX, clipMaxY, out clipped))
		        {
		            return;
		        }
		    }

		    System.Drawing.Drawing2D.GraphicsPath path = PainterGDIPlus.GetGraphicsPath(clipped);

		    InternalFillPath(path, trans, fillMode);
		}

		/// <summary>
		/// Loads the texture matrix only for pattern fills with a pattern set. It maps device
		/// coordinates back through the inverse transform and then scales by the pattern size, so
		/// with an identity transform and a 64 by 32 pattern the point (128,16) becomes (2,0.5).
		/// The matrix mode is always left as Modelview afterwards, which the drawing code expects.
		/// </summary>
		private void UpdateTextureTransform(Transform2 trans)
		{
			if(Pattern == null || FillStyle != FillStyle.Pattern)
			{
				return;
			}
			if(trans == null)
			{
				trans = Transform2.Identity;
			}

			GL.MatrixMode(MatrixMode.Texture);
			
			Picture p = this.Pattern;
			// Scale to normalize the picture w/h
			Transform2 newtrans = trans.Inverse * Transform2.Stretch(1.0 / p.Width, 1.0 / p.Height);

			// A non-identity PatternTransform is undone as well, so it moves, turns or scales the
			// pattern against the shape.
			if(PatternTransform.IsIdentity == false)
			{
				newtrans = PatternTransform.Inverse * newtrans;
			}

			GL.LoadMatrix( new double[]{
				newtrans.ax, newtrans.ay, 0, 0,
				newtrans.bx, newtrans.by, 0, 0,
				0, 0, 1, 0,
				newtrans.tx, newtrans.ty, 0, 1});

			GL.MatrixMode(MatrixMode.Modelview);
		}

		/// <summary>
		/// Colour saved by BeginFill and restored by EndFill; calls must pair without nesting,
		/// since a nested BeginFill would save white over it.
		/// </summary>
		private int colorBeforeFill;
		/// <summary>
		/// Call this before filling curves or primitives. Use EndFill() when done.
		/// </summary>
		/// <param name="trans"></param>
		/// <returns>True if the selected fill style is a texture, so that the user can supply tex coords</returns>
		private bool BeginFill(Transform2 trans)
		{
			// Update state if necessary
			if(this.FillStyle == FillStyle.Pattern && glpattern != null)
			{
				GL.Enable(EnableCap.Texture2D);
				GL.BindTexture(TextureTarget.Texture2D, glpattern.TextureID);
				UpdateTextureTransform(trans);
				// The texture filter follows AntiGrain, so the pattern is smoothed only while
				// anti-aliasing is on.
				glpattern.UpdateFilterMode(this.AntiGrain);
				colorBeforeFill = this.Color;
				this.Color = 0xFFFFFF; // white, to not interfere with texture color
				return true; // on texture fill
			}
			else if(this.FillStyle == FillStyle.Hatch)
			{
				// Hatch fills get the stipple set by the Hatch setter; a Pattern style whose
				// glpattern is null falls through to a plain colour fill.
				GL.Enable(EnableCap.PolygonStipple);
				return false;
			}
			return false;
		}
		/// <summary>
		/// Call EndFill() after rendering primitive. Undoes state changes done by BeginFill()
		/// </summary>
		private void EndFill()
		{
			if(this.FillStyle == FillStyle.Pattern && glpattern != null)
			{
				this.Color = colorBeforeFill;
				GL.Disable(EnableCap.Texture2D);
			}
			else if(this.FillStyle == FillStyle.Hatch)
			{
				GL.Disable(EnableCap.PolygonStipple);
			}
		}

		/// <summary>
		/// Fills a GDI+ path by asking a GDI+ Region for its scan rectangles under the transform
		/// matrix and drawing each as a quad in device coordinates. Even-odd maps to Alternate and
		/// anything else to Winding.
		/// </summary>
		private void InternalFillPath(System.Drawing.Drawing2D.GraphicsPath path, Transform2 trans, FillMode fillMode)
		{
            path.FillMode = fillMode == FillMode.EvenOdd ? System.Drawing.Drawing2D.FillMode.Alternate : System.Drawing.Drawing2D.FillMode.Winding;

			Region rgn = new Region(path);

			System.Drawing.Drawing2D.Matrix mat;
			if(trans == null || trans.IsIdentity)
			{
				mat = new System.Drawing.Drawing2D.Matrix();
			}
			else
			{
				mat = TransformToMatrix(trans);
			}
			
			// Fill the horizontal lines that consists of the region.

			// scans are added from top-to-bottom, and do not overlap.
			RectangleF[] scans = rgn.GetRegionScans(mat);

            bool usetex = BeginFill(trans);
            GL.Begin(PrimitiveType.Quads);

			foreach(RectangleF rect in scans)
			{
                if (usetex) GL.TexCoord2(rect.Left, rect.Top);
				GL.Vertex2(rect.Left, rect.Top);
                if (usetex) GL.TexCoord2(rect.Right, rect.Top);
				GL.Vertex2(rect.Right, rect.Top);
                if (usetex) GL.TexCoord2(rect.Right, rect.Bottom);
				GL.Vertex2(rect.Right, rect.Bottom);
                if (usetex) GL.TexCoord2(rect.Left, rect.Bottom);
				GL.Vertex2(rect.Left, rect.Bottom);
			}

			GL.End();
            EndFill();
		}

		/// <summary>
		/// Clears the pattern mapping so pictures can give texture coordinates directly in the 0 to
		/// 1 range.
		/// </summary>
		private void ResetTextureTransform()
		{
			GL.MatrixMode(MatrixMode.Texture);
			GL.LoadIdentity();
			GL.MatrixMode(MatrixMode.Modelview);
		}

		/// <summary>
		/// Draws with an identity transform by swapping the painter transform out for the call and
		/// putting it back afterwards.
		/// </summary>
		public override void DrawPicture(Picture p, double x, double y)
		{
			Transform2 oldt = this.Transform;
			this.Transform = Transform2.Identity;

			DrawPictureT(p, x, y);

			this.Transform = oldt;
		}

		/// <summary>
		/// With texw 64 the shift is 0.5 / 64 = 0.0078125 in texture units. Callers pass the
		/// picture size, not the texture size.
		/// </summary>
		private void GetTextureDisplace(out double dx, out double dy, int texw, int texh)
		{
			// GL uses 0.0/0.5 for aligning things to pixels, so we need to displace
			// by 0.5 to avoid lines between joined shapes.
			dx = 0.5 / texw;
			dy = 0.5 / texh;
		}

		/// <summary>
		/// Pictures that are not PictureOpenTK are skipped here, unlike Blit, which converts them
		/// first.
		/// </summary>
		public override void DrawPictureT(Picture p, double x, double y)
		{
			PictureOpenTK glp = p as PictureOpenTK;
			if(glp == null)
			{
				return;
			}

			ResetTextureTransform();
			// Compute texture coord to stop using power-of-two area.
			double texx = ((double)p.Width / glp.TextureWidth); // tex ranges form 0-1
			double texy = ((double)p.Height / glp.TextureHeight); // tex ranges form 0-1
			
			GL.Enable(EnableCap.Texture2D);
			int oldc = Color;
			Color = 0xFFFFFF; // white

			// Compute affine circumscribed rectangle
			double ax = x, ay = y;
			// A, B and C are three corners of the picture's rectangle and D the one opposite A;
			// since an affine transform keeps parallelograms, transforming D directly stays
			// consistent with the other three.
			double bx = x + glp.Width, by = y;
			double cx = x, cy = y + glp.Height;
			
			// D is simple to compute since it's parallelogram
			double dx = x + glp.Width, dy = y + glp.Height;
			
			// Apply painter transform
			Transform.Apply(cx, cy, out cx, out cy, true);
			Transform.Apply(dx, dy, out dx, out dy, true);
			Transform.Apply(bx, by, out bx, out by, true);
			Transform.Apply(ax, ay, out ax, out ay, true);
			
			double dispx, dispy;
			GetTextureDisplace(out dispx, out dispy, glp.Width, glp.Height);

			// Draw the quad containing the transformed texture.
			GL.BindTexture(TextureTarget.Texture2D, glp.TextureID);
			glp.UpdateFilterMode(this.AntiGrain);
			GL.Begin(PrimitiveType.Quads);
			// Texture row 0 is placed at y, which is the bottom edge in this projection.
			GL.TexCoord2(0 + dispx, 0 + dispy);
			GL.Vertex2(ax, ay);
			GL.TexCoord2(texx + dispx, 0 + dispy);
			GL.Vertex2(bx, by);
			GL.TexCoord2(texx + dispx, texy + dispy);
			GL.Vertex2(dx, dy);
			GL.TexCoord2(0 + dispx, texy + dispy);
			GL.Vertex2(cx, cy);
			GL.End();

			Color = oldc;
			GL.Disable(EnableCap.Texture2D);
		}

		/// <summary>
		/// Non-OpenTK pictures are converted into a temporary texture that is disposed at the end,
		/// so blitting them repeatedly converts them each time. Filtering is always off here. The
		/// u/v mapping divides by the texture size, which can be larger than the picture.
		/// </summary>
		public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
		{
			Picture realpic = MakeCompatiblePicture(p);
			PictureOpenTK glp = realpic as PictureOpenTK;
			if(glp == null)
			{
				return; // error, no context
			}

			// MakeCompatiblePicture returns the same object for a PictureOpenTK, so a different
			// object means a temporary conversion to dispose at the end.
			bool created_tmp = (p != realpic);

			ResetTextureTransform();
			glp.UpdateFilterMode(false);

			// map x/y/w/h to 0/1
			double u1 = MathUtil.Map(src_x, 0, glp.TextureWidth, 0, 1);
			double v1 = MathUtil.Map(src_y, 0, glp.TextureHeight, 0, 1);
			double u2 = MathUtil.Map(src_x + src_w, 0, glp.TextureWidth, 0, 1);
			double v2 = MathUtil.Map(src_y + src_h, 0, glp.TextureHeight, 0, 1);
			
			GL.Enable(EnableCap.Texture2D);
			int oldc = Color;
			Color = 0xFFFFFF; // white

			double dispx, dispy;
			GetTextureDisplace(out dispx, out dispy, glp.Width, glp.Height);

			// Draw the quad containing the transformed texture.
			GL.BindTexture(TextureTarget.Texture2D, glp.TextureID);
			GL.Begin(PrimitiveType.Quads);
			GL.TexCoord2(u1 + dispx, v1 + dispy);
			// The destination rectangle is in device pixels; the painter transform is not applied.
			GL.Vertex2(dst_x, dst_y);
			GL.TexCoord2(u2 + dispx, v1 + dispy);
			GL.Vertex2(dst_x + dst_w, dst_y);
			GL.TexCoord2(u2 + dispx, v2 + dispy);
			GL.Vertex2(dst_x + dst_w, dst_y + dst_h);
			GL.TexCoord2(u1 + dispx, v2 + dispy);
			GL.Vertex2(dst_x, dst_y + dst_h);
			GL.End();

			Color = oldc;
			GL.Disable(EnableCap.Texture2D);

			if(created_tmp)
			{
				glp.Dispose();
			}
		}

		/// <summary>
		/// A blank picture of the given size; no pixel data is passed.
		/// </summary>
		public override Picture CreatePictureFromSize(int width, int height)
		{
			return new PictureOpenTK(width, height, null, true);
		}

		public override Picture CreatePictureFromStream(Stream str)
		{
			// The stream is decoded into a SoftPicture first, and its pixels are uploaded as a new
			// texture.
			SoftPicture sp = SoftPicture.FromStream(str);
			return CreatePictureFromSoftPicture(sp);
		}

		public override Picture CreatePictureFromSoftPicture(SoftPicture img)
		{
			return new PictureOpenTK(img.Width, img.Height, img.Pixels, true);
		}

		/// <summary>
		/// Returns the same object when it already is a PictureOpenTK and a new texture otherwise;
		/// the Pattern setter and Blit compare references with this result to decide whether they
		/// own it.
		/// </summary>
		public override Picture MakeCompatiblePicture(Picture p)
		{
			// Compatible if PictureOpenTK, otherwise convert image to an OpenTK Picture
			if(p is PictureOpenTK)
			{
				return p;
			}

			if(p is SoftPicture)
			{
				return CreatePictureFromSoftPicture(p as SoftPicture);
			}

			// Not soft picture, convert
			SoftPicture softpic = p.ToSoftPicture();
			return CreatePictureFromSoftPicture(softpic);
		}

		/// <summary>
		/// Copies a device rectangle of the back buffer into pic, creating or growing it as needed.
		/// Corners are sorted and clamped to the surface and taken inclusively: (-5,10) to (20,3)
		/// becomes x 0 to 20 and y 3 to 10, a 21 by 8 copy.
		/// </summary>
		public override void CopyPicture(ref Picture pic, int x1, int y1, int x2, int y2)
		{
			GL.Flush();
			GFXUtil.Sort(ref x1, ref x2);
			GFXUtil.Sort(ref y1, ref y2);

			if(x1 < 0) { x1 = 0; }
			if(y1 < 0) { y1 = 0; }
			if(x2 >= width) { x2 = width - 1; }
			if(y2 >= height) { y2 = height - 1; }

			int w = x2 - x1 + 1;
			int h = y2 - y1 + 1;

			PictureOpenTK dest = pic as PictureOpenTK;

			if(dest != null)
			{
				// A picture too small in either direction is replaced by one large enough for both
				// its old size and the copy, and the old one is disposed.
				if(dest.Width < w || dest.Height < h) // bigger image? create new one
				{
					pic = CreatePictureFromSize(Math.Max(w, dest.Width), Math.Max(h, dest.Height));
					dest.Dispose();
					dest = pic as PictureOpenTK;
				}
			}
			else // null or not PictureOpenTK
			{
				if(pic != null) pic.Dispose();
				pic = dest = CreatePictureFromSize(w, h) as PictureOpenTK;
			}
			
			if(dest == null)
			{
				return;
			}

			GL.BindTexture(TextureTarget.Texture2D, dest.TextureID);
			// The pixels land at the texture's bottom-left, offset (0,0), read from the back
			// buffer chosen in SetupDefaults.
			GL.CopyTexSubImage2D(TextureTarget.Texture2D, 0, 0, 0, x1, y1, w, h);

		}
		#endregion
		
		#region Other
		public override void Clear(int rgb)
		{
			// The clear colour is always opaque.
			GL.ClearColor(GFXUtil.Red(rgb) / 255.0f, GFXUtil.Green(rgb) / 255.0f, GFXUtil.Blue(rgb) / 255.0f, 1);
			bool usingtextures = GL.IsEnabled(EnableCap.Texture2D);
			if(usingtextures)
			{
				GL.Disable(EnableCap.ScissorTest);
			}
			// Clearing the stencil as well gives the parity fills a zeroed stencil to start from.
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.StencilBufferBit);
			if(usingtextures)
			{
				GL.Enable(EnableCap.ScissorTest);
			}
		}

		public override int Width
		{
			get { return width; }
		}

		public override int Height
		{
			get { return height; }
		}

		public override void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy)
		{
			// A fixed 96 dpi is assumed: 25.4 mm is 96 pixels, so 10 mm becomes about 37.8 pixels.
			const double dpi = 96;
			const double mmperinch = 25.4;
			const double perch = dpi / mmperinch;

			pixx = mmx * perch;
			pixy = mmy * perch;
		}

		public override void Flush()
		{
			// Shows what was drawn into the back buffer.
			context.SwapBuffers();
		}

		private bool _disposed = false;
		/// <summary>
		/// Frees only the pattern texture this painter made itself; the context and control belong
		/// to the caller. Later calls do nothing, since _disposed is set.
		/// </summary>
		public override void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					GL.Flush();

					if(owns_glpattern && glpattern != null)
					{
						owns_glpattern = false;
						glpattern.Dispose();
						glpattern = null;
					}
				}
			}
			_disposed = true;
		}

		// text
		private void InternalDrawText(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
		{
			// Without a cached font for the current Font, the base class draws the text with the
			// painter transform temporarily set to t.
			CachedFont cf = FontUtils.FindOrCreateFont(this.Font);

			if(cf == null)
			{
				Transform2 bakt = this.Transform;
				this.Transform = t;
				base.DrawTextT(txt, x, y, size, angle, align);
				this.Transform = bakt;
				return;
			}

			// The GDI+ Graphics from the control is used by GetTextTransform and is disposed when
			// the block ends.
			using(Graphics g = this.control.CreateGraphics())
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				Transform2 tm = FontUtils.GetTextTransform(cf, g, txt, x, y, size, angle, align, t);
				System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
				// The glyph outline is built at the origin in the cached font's own size;
				// GetTextTransform then places, scales and turns it into device coordinates.
				path.AddString(txt, cf.Font.FontFamily, (int)cf.Font.Style, cf.Font.Size, new PointF(0, 0), System.Drawing.StringFormat.GenericTypographic);
				// NonZero makes overlapping glyph contours fill solidly rather than cancel each
				// other out.
				this.InternalFillPath(path, tm, FillMode.NonZero);
			}
		}

		public override void DrawText(string txt, double x, double y, double size, double angle, TextAlign align)
		{
			this.InternalDrawText(txt, x, y, size, angle, align, Transform2.Identity);
		}

		public override void DrawTextT(string txt, double x, double y, double size, double angle, TextAlign align)
		{
			this.InternalDrawText(txt, x, y, size, angle, align, this.Transform);
		}

		/// <summary>
		/// Builds the same glyph path as text drawing, moves it by the text transform and returns
		/// it as a GFXPath instead of filling it.
		/// </summary>
		public override GFXPath GetTextPath(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
		{
			CachedFont cf = FontUtils.FindOrCreateFont(this.Font);

			if(cf == null)
			{
				return base.GetTextPath(txt, x, y, size, angle, align, t);
			}

			using(Graphics g = this.control.CreateGraphics())
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				Transform2 tm = FontUtils.GetTextTransform(cf, g, txt, x, y, size, angle, align, t);
				System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
				path.AddString(txt, cf.Font.FontFamily, (int)cf.Font.Style, cf.Font.Size, new PointF(0, 0), System.Drawing.StringFormat.GenericTypographic);
				path.Transform(PainterGDIPlus.TransformToMatrix(tm));
				return PainterGDIPlus.GetGFXPath(path);
			}
		}

		public override void GetTextSize(string txt, double size, out double w, out double h)
		{
			CachedFont cf = FontUtils.FindOrCreateFont(this.Font);

			if(cf == null)
			{
				base.GetTextSize(txt, size, out w, out h);
				return;
			}
			using(Graphics g = this.control.CreateGraphics())
			{
				// Measurement uses the control's Graphics; without a cached font the base class
				// measures instead.
				FontUtils.GetTextSize(cf, g, txt, size, out w, out h);
			}
		}

		public override double[] GetTextBounds(string txt, double x, double y, double size, double angle, TextAlign align)
		{
			CachedFont cf = FontUtils.FindOrCreateFont(this.Font);

			if(cf == null)
			{
				return base.GetTextBounds(txt, x, y, size, angle, align);
			}

			double w, h;
			// The box is measured at FontUtils.PathScale rather than at size; size only enters
			// through GetTextTransform.
			GetTextSize(txt, FontUtils.PathScale, out w, out h);

			// Four corners as a flat list of eight values in the order (0,h), (w,h), (w,0), (0,0),
			// each then transformed in place.
			double[] bounds = new double[]{
				0, h,
				w, h,
				w, 0,
				0, 0};

			using(Graphics g = this.control.CreateGraphics())
			{
				// Generate transform
				Transform2 t = FontUtils.GetTextTransform(cf, g, txt, x, y, size, angle, align, Transform2.Identity);
				
				t.Apply(bounds[0], bounds[1], out bounds[0], out bounds[1], true);
				t.Apply(bounds[2], bounds[3], out bounds[2], out bounds[3], true);
				t.Apply(bounds[4], bounds[5], out bounds[4], out bounds[5], true);
				t.Apply(bounds[6], bounds[7], out bounds[6], out bounds[7], true);
			}

			return bounds;
		}

		public override void GetFontDim(double size, out double linespace_pixels, out double ascent_pixels, out double descent_pixels, out bool filled)
		{
			CachedFont cf = FontUtils.FindOrCreateFont(this.Font);
			if(cf == null)
			{
				base.GetFontDim(size, out linespace_pixels, out ascent_pixels, out descent_pixels, out filled);
				return;
			}

			// The cached metrics are per unit of size, so an ascent of 0.8 at size 20 gives 16
			// pixels.
			ascent_pixels = cf.AscentPixels * size;
			descent_pixels = cf.DescentPixels * size;
			linespace_pixels = cf.LineSpacingPixels * size;
			filled = true;
		}

		#endregion

		#region TriangleFan stuff

		/// <summary>
		/// Emits one triangle fan per contour of the transformed, flattened path: each MoveTo ends
		/// the previous fan and starts a new one at that point. The fan's first and last triangles
		/// close the contour implicitly, so a square (0,0), (10,0), (10,10), (0,10) gives two
		/// triangles covering each inside pixel once. Also returns the bounds of all vertices,
		/// which stay 0 for an empty path.
		/// </summary>
		void DrawPathWithTriangleFans(GFXPath path, Transform2 trans, out double _xmin, out double _ymin, out double _xmax, out double _ymax)
		{
			if(trans == null)
			{
				trans = Transform2.Identity;
			}

			double penx = 0;
			double peny = 0;
			double basex = 0;
			double basey = 0;
			bool firstappend = true;
			bool glon = false;
			double xmin = 0;
			double ymin = 0;
			double xmax = 0;
			double ymax = 0;

			path.TransformFlatten(this.flattentol, 
									trans,
				delegate(double x, double y, FlattenPathOp op)
				{
					bool added_vertex = false;

					if(op == FlattenPathOp.MoveTo)
					{
						penx = x;
						peny = y;

						basex = penx;
						basey = peny;
						added_vertex = true;

						if(glon)
						{
							GL.End();
						}
						GL.Begin(PrimitiveType.TriangleFan);
						glon = true;
						GL.Vertex2(penx, peny);
					}
					else
					{
						penx = x;
						peny = y;
						GL.Vertex2(penx, peny);
						added_vertex = true;
					}

					if(added_vertex == true)
					{
						if(firstappend == true)
						{
							xmax = xmin = penx;
							ymax = ymin = peny;
							firstappend = false;
						}
						else
						{
							if(penx < xmin) xmin = penx;
							if(penx > xmax) xmax = penx;
							if(peny < ymin) ymin = peny;
							if(peny > ymax) ymax = peny;
						}
					}
				});
			
			if(glon == true)
			{
				GL.End();
			}

			_xmin = xmin;
			_ymin = ymin;
			_xmax = xmax;
			_ymax = ymax;
		}
		#endregion

		#region Compiled VBO

		/// <summary>
		/// Stores every polygon of the region as a triangle fan in a vertex buffer. Each point is
		/// added as a vertex, and from the third on a triangle (first, previous, current) is added,
		/// so points A, B, C, D give (A,B,C) and (A,C,D). Polygons with fewer than three points add
		/// vertices but no triangles.
		/// </summary>
		GLVBO GenerateVBOFansFromRegion(DALVEREX.Genamo.Region2d reg, double tol)
		{
			GLVBO vbo = new GLVBO();
			foreach(DALVEREX.Genamo.Poly2d ply in reg.Polys)
			{
				int pnt_cnt = 0;
				uint baseidx = 0; // base index
				uint previdx = 0; // previous index
				uint nextidx = 0; // next index

				DynamicFlattenPoly(ply,

				delegate(double x, double y, FlattenPathOp op)
				{
					if(pnt_cnt == 0)
					{
						baseidx = vbo.AddVertex((float)x, (float)y);
					}
					else
					{
						nextidx = vbo.AddVertex((float)x, (float)y);
					}
					pnt_cnt++;

					if(pnt_cnt >= 3)
					{
						vbo.AddTriangle(baseidx, previdx, nextidx);
					}
					previdx = nextidx;
				});
			}
			return vbo;
		}
		#endregion

		#region Concave polygon drawing

		TriangleNet.Mesh Triangulate(DALVEREX.Genamo.Region2d r)
		{
			DALVEREX.Genamo.Region2d r2 = new DALVEREX.Genamo.Region2d();
			TriangleNet.Geometry.Polygon p = new TriangleNet.Geometry.Polygon();
			foreach (DALVEREX.Genamo.Poly2d ply in r)
			{
				DALVEREX.Genamo.Poly2d flat = ply.Flatten(0.1, DALVEREX.Genamo.FlattenMode.Adaptive);
				r2.Add(flat);
				List<TriangleNet.Geometry.Vertex> vl = new List<TriangleNet.Geometry.Vertex>();
				foreach (DALVEREX.Genamo.Point2d pnt in flat.ToPoints())
				{
					vl.Add(new TriangleNet.Geometry.Vertex(pnt.x, pnt.y));
				}

				TriangleNet.Geometry.Contour c = new TriangleNet.Geometry.Contour(vl);
				p.Add(c, flat.Direction == DALVEREX.Genamo.Direction.CCW);
			}
			
			return (TriangleNet.Mesh)new TriangleNet.Meshing.GenericMesher().Triangulate(p);

		}

		/// <summary>
		/// Feeds a polygon to cb as a MoveTo at its start followed by LineTo points; a polygon with
		/// no nodes produces nothing.
		/// </summary>
		private void DynamicFlattenPoly(DALVEREX.Genamo.Poly2d ply, FlattenCallback cb)
		{
			if(ply.NodeCount < 1) return;

			cb(ply.Start.X, ply.Start.Y, FlattenPathOp.MoveTo);
			foreach (DALVEREX.Genamo.Arc2d arc in ply)
			{
				if (arc.Linear == true)
				{
					cb(arc.End.X, arc.End.Y, FlattenPathOp.LineTo);
				}
				else
				{
					// The curved segment's tolerance is a thousandth of its segment height, but
					// never below 0.00001: a height of 2 gives 0.002.
					double tol = Math.Max(0.00001, arc.SegmentHeight / 1000);
					DALVEREX.Genamo.Poly2d inpolylify = arc.Flatten(tol, DALVEREX.Genamo.FlattenMode.Arc);
					// Index 0 is skipped because the arc's start is the end already sent for the
					// previous segment, or the polygon start.
					for(int i = 1; i < inpolylify.NodeCount; i++)
					{
						DALVEREX.Genamo.PolyPoint2d p = inpolylify[i];
						cb(p.X, p.Y, FlattenPathOp.LineTo);
					}
				}
			}
		}

		void DrawPathWithTriangleFans2(GFXPath path, Transform2 trans, out double _xmin, out double _ymin, out double _xmax, out double _ymax)
		{
			if(trans == null)
			{
				trans = Transform2.Identity;
			}

			int penx = 0;
			int peny = 0;
			bool firstappend = true;
			bool glon = false;
			int xmin = 0;
			int ymin = 0;
			int xmax = 0;
			int ymax = 0;

			path.TransformFlatten(this.flattentol,
									trans,
				delegate(double x, double y, FlattenPathOp op)
				{
					int nx = GFXUtil.RealToInt(x);
					int ny = GFXUtil.RealToInt(y);

					bool added_vertex = false;

					if(op == FlattenPathOp.MoveTo)
					{
						penx = nx;
						peny = ny;
						added_vertex = true;

						if(glon)
						{
							GL.End();
						}
						GL.Begin(PrimitiveType.TriangleFan);
						glon = true;
						GL.Vertex2(nx, ny);
					}
					else if(penx != nx || peny != ny) // ignore duplicate points
					{
						penx = nx;
						peny = ny;
						GL.Vertex2(penx, peny);
						added_vertex = true;
					}

					if(added_vertex == true)
					{
						if(firstappend == true)
						{
							xmax = xmin = penx;
							ymax = ymin = peny;
							firstappend = false;
						}
						else
						{
							if(penx < xmin) xmin = penx;
							if(penx > xmax) xmax = penx;
							if(peny < ymin) ymin = peny;
							if(peny > ymax) ymax = peny;
						}
					}
				});

			if(glon == true)
			{
				GL.End();
			}

			_xmin = xmin;
			_ymin = ymin;
			_xmax = xmax;
			_ymax = ymax;
		}
		#endregion
	}
}
