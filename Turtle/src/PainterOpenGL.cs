/*
 * Draws lines, polylines, arcs, circles, ellipses, paths, filled regions, pictures and text with
 * immediate-mode OpenGL calls on a GLContext that the constructor makes current. Attribute setters
 * send color, opacity, smoothing, scissor, stipple and pattern state to GL as soon as a value
 * changes, so draw calls find that state already in place. Stroked curves go through CurveBegin,
 * CurveVertex and CurveEnd. These either stream a thin GL line strip, build a thick triangle strip
 * through the shared line builder, or buffer the points so a dash generator can cut them into
 * pieces. Fills clip the path first, then mark its area in the stencil buffer with triangle fans
 * and cover its bounding box, or let GDI+ turn it into scan rectangles. BeginFill and EndFill wrap
 * each fill to switch pattern texture or hatch stipple on and off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Turtle.OpenGL;
using GL = Turtle.OpenGL.GL;

namespace Turtle
{
    /// <summary>Painter implementation using OpenGL</summary>
    public class PainterOpenGL : Painter
    {
        /// <summary>
        /// All GL state is set up in SetupDefaults, which also stores the context. Construction
        /// throws when the context reports a zero or negative width or height.
        /// </summary>
        public PainterOpenGL(GLContext context)
        {
            SetupDefaults(context);
        }

        /// <summary>
        /// Asks GL for one new buffer object name through the array form of GenBuffers and returns
        /// it; the caller owns that name. The context must be current.
        /// </summary>
        public int MakeBuffer()
        {
            int[] arr = new int[1];
            GL.GenBuffers(1, arr);
            return arr[0];
        }

        #region -Protected Members-

        /// <summary>
        /// Kept after setup for the services that need the window rather than GL state: pixel
        /// density in MillimetersToPixels, presenting in Flush, and GDI+ Graphics objects for
        /// measuring and building text.
        /// </summary>
        private GLContext context;

        #endregion

        #region -Setup-

        // this method setup rendering states in OpenGL used by the implementation
        protected void SetupDefaults(GLContext context)
        {
            this.context = context;
            // GL calls act on the current context, so the context must be made current before any
            // of the state changes below or they would land on some other context.
            context.MakeCurrent();

            width = context.Width;
            height = context.Height;

            // With zero size the orthographic box below would collapse: width 0 gives left -0.5
            // and right -0.5. Creation fails here instead.
            if (width <= 0 || height <= 0)
                throw new System.Exception("Trying to create painter from context with no size");

            // The viewport covers the whole surface; the scissor test, not the viewport, is what
            // Clip changes later.
            GL.Viewport(0, 0, width, height);
            GL.Color4(0.0f, 0.0f, 0.0f, 1.0f);
            GL.ClearColor(1.0f, 1.0f, 1.0f, 1.0f);

            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            // Maps one unit to one pixel with y growing upward from the bottom-left corner. The
            // half-pixel margins put integer coordinates on pixel centers: a 640-wide context
            // spans x from -0.5 to 639.5, so x = 0 is the middle of the first column.
            GL.Ortho(-0.5, width - 1 + 0.5, -0.5, height - 1 + 0.5, 0.0, 1.0);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            // Shifts all geometry a hundredth of a pixel toward the lower left. Polygon edges
            // placed on integers, which are pixel centers under this projection, then fall just
            // beside those centers instead of on them. A quad from x 2 to 6 covers exactly the
            // centers 2 to 5, which the inclusive rectangle code relies on.
            GL.Translate(-0.01, -0.01, 0.0);

            // Source-alpha blending makes the alpha from Opacity, and the alpha of gradient
            // colors, mix with what is already drawn.
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            // Smoothing starts off and is switched by the AntiGrain setter. The hints are set now
            // so they already apply when smoothing is turned on.
            GL.Disable(EnableCap.LineSmooth);
            GL.Disable(EnableCap.PolygonSmooth);
            GL.Disable(EnableCap.Multisample);
            GL.Hint(HintTarget.LineSmoothHint, HintMode.Nicest);
            GL.Hint(HintTarget.PolygonSmoothHint, HintMode.Nicest);

            // Drawing, GetPixel and CopyPicture all use the back buffer; Flush swaps it to the
            // screen.
            GL.DrawBuffer(DrawBufferMode.Back);
            GL.ReadBuffer(ReadBufferMode.Back);

            // Logic ops, stipple and depth testing start off. Stippling is only switched on around
            // single thin dashed draws and curves.
            GL.Disable(EnableCap.ColorLogicOp);
            GL.Disable(EnableCap.LineStipple);
            GL.Disable(EnableCap.DepthTest);

            // These double copies of the clip rectangle are passed to every Clipper call. The Clip
            // assignment that follows refreshes them from base.Clip.
            clipMinX = 0;
            clipMinY = 0;
            clipMaxX = width;
            clipMaxY = height;
            GL.Disable(EnableCap.ScissorTest);
            Clip = null;
        }

        #endregion

        #region -Information-

        /// <summary>
        /// Joins the renderer string and the version string that the driver reports, as
        /// "&lt;renderer&gt; ver:&lt;version&gt;". Reading them needs the context to be current.
        /// </summary>
        public override string Info
        {
            get
            {
                string vendor = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(GL.GetString(StringName.Renderer));
                string version = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(GL.GetString(StringName.Version));
                return vendor + " ver:" + version;
            }
        }
        #endregion

        #region -Attribute Properties-

        public override Int32 Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                // GL gets a new current color only when the value changes. Alpha is taken from
                // Opacity, so color and opacity always go out together in one Color4 call.
                // DecodeRGB splits the packed value into bytes, and each byte is scaled to 0..1,
                // so 255 becomes 1.0 and 128 about 0.502.
                if (value != Color)
                {
                    byte R, G, B;
                    GFXUtil.DecodeRGB(value, out R, out G, out B);
                    GL.Color4(R / 255f, G / 255f, B / 255f, (float)Opacity);
                }
                base.Color = value;
            }
        }

        public override double Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                // Mirrors the Color setter: the current RGB is sent again with the new alpha, so a
                // later color change keeps this opacity.
                if (value != Opacity)
                {
                    byte R, G, B;
                    GFXUtil.DecodeRGB(this.Color, out R, out G, out B);
                    GL.Color4(R / 255.0f, G / 255.0f, B / 255.0f, (float)value);
                }
                base.Opacity = value;
            }
        }

        /// <summary>
        /// No GL line width is set here. The width only picks the drawing route: below 1.5 uses GL
        /// lines of the default width, and 1.5 or more builds filled geometry of exactly this
        /// width.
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

        public override bool AntiGrain
        {
            get
            {
                return base.AntiGrain;
            }
            set
            {
                // Line and polygon smoothing are switched together. Picture and pattern drawing
                // also read this flag to choose texture filtering.
                if (value != AntiGrain)
                {
                    if (value)
                    {
                        GL.Enable(EnableCap.LineSmooth);
                        GL.Enable(EnableCap.PolygonSmooth);
                    }
                    else
                    {
                        GL.Disable(EnableCap.LineSmooth);
                        GL.Disable(EnableCap.PolygonSmooth);
                    }
                }
                base.AntiGrain = value;
            }
        }

        public override Rectangle2i Clip
        {
            get
            {
                return base.Clip;
            }
            set
            {
                // Empty or null turns the scissor test off. Otherwise Scissor takes the lower-left
                // corner and size in window pixels, which matches the y-up projection.
                if (value == Rectangle2i.Empty || value == null)
                {
                    GL.Disable(EnableCap.ScissorTest);
                }
                else
                {
                    GL.Scissor(value.XMin, value.YMin, value.Width, value.Height);
                    GL.Enable(EnableCap.ScissorTest);
                }
                base.Clip = value;
                // The copies let curves and fills be cut in software by Clipper before they reach
                // GL, in addition to the GL scissor.
                clipMinX = Clip.XMin;
                clipMinY = Clip.YMin;
                clipMaxX = Clip.XMax;
                clipMaxY = Clip.YMax;
            }
        }

        /// <summary>
        /// GL texture form of Pattern, used by BeginFill. owns_glpattern is true when this painter
        /// made the texture by converting another picture kind and so must dispose it. A
        /// PictureOpenGL handed in directly is shared with the caller and never disposed here.
        /// </summary>
        private PictureOpenGL glpattern;
        private bool owns_glpattern;
        double clipMinX, clipMinY, clipMaxX, clipMaxY;

        public override Picture Pattern
        {
            get
            {
                return base.Pattern;
            }
            set
            {
                // Setting the same picture again keeps the current texture. Otherwise the old
                // texture is let go, and disposed only if this painter owns it, before a new one
                // is made.
                if (this.Pattern != value)
                {
                    // release old 
                    if (glpattern != null)
                    {
                        if (owns_glpattern)
                            glpattern.Dispose();
                        glpattern = null;
                        owns_glpattern = false;
                    }

                    if (value == null)
                    {
                        glpattern = null;
                        owns_glpattern = false;
                    }
                    else
                    {
                        // MakeCompatiblePicture returns a PictureOpenGL unchanged and a new object
                        // for other kinds, so reference inequality means this painter made a copy
                        // it must later dispose.
                        glpattern = MakeCompatiblePicture(value) as PictureOpenGL;
                        owns_glpattern = (glpattern != value);
                    }
                }
                base.Pattern = value;
            }
        }

        /// <summary>
        /// 128 bytes is the 32x32 bit mask that PolygonStipple expects: 32 rows of 4 bytes each.
        /// </summary>
        byte[] currentglhatch = new byte[128];

        public override Hatch Hatch
        {
            get
            {
                return base.Hatch;
            }
            set
            {
                // The stipple mask is rebuilt only on a change. BeginFill switches it on only for
                // hatch fills.
                if (this.Hatch != value)
                    SetHatchPattern(value);
                base.Hatch = value;
            }
        }

        /// <summary>
        /// Dash lengths of the active style, given to DashGenerator for custom dashes at any width
        /// and for thick dashed lines of every style. Thin preset styles use the GL stipple
        /// instead.
        /// </summary>
        private double[] currentdashes;

        private void SetHatchPattern(Hatch style)
        {
            int s = 0;
            int t = 0;
            // Tiles the 8x8 entry into the 32x32 mask. Each of the 32 rows repeats its 8-bit row
            // in all 4 bytes, and the rows cycle through the 8 entry rows, so row 8 uses entry row
            // 0 again. The Hatch value indexes the first dimension of HatchDefs.
            for (int x = 0; x < 32; x++)
            {
                for (int y = 0; y < 4; y++)
                    currentglhatch[t++] = HatchDefs[(int)style, s];
                s = (s + 1) % 8;
            }
            // Only loads the mask; it takes effect when BeginFill enables PolygonStipple.
            GL.PolygonStipple(currentglhatch);
        }

        public override double[] LineStyleDashes
        {
            get
            {
                return base.LineStyleDashes;
            }
            set
            {
                // New dash values take effect right away only while the style is Custom. Otherwise
                // they are stored in the base class and read when the style is later switched to
                // Custom.
                if (this.LineStyle == Turtle.LineStyle.Custom)
                    currentdashes = value; // update immediatly
                base.LineStyleDashes = value;
            }
        }

        public override LineStyle LineStyle
        {
            get
            {
                return base.LineStyle;
            }
            set
            {
                if (value != this.LineStyle)
                {
                    // Preset styles set both a dash array, for generated dashes, and a GL stipple,
                    // for thin lines. The stipple is only enabled around single thin dashed draws,
                    // not here. Custom has no stipple, so all custom dashing is generated in
                    // software.
                    switch (value)
                    {
                        case LineStyle.Continuous:
                            GL.Disable(EnableCap.LineStipple);
                            break;
                        case LineStyle.Dot:
                            currentdashes = linestyle_dot;
                            GL.LineStipple(3, 0xAAAAU);
                            break;
                        case LineStyle.Dash:
                            currentdashes = linestyle_dash;
                            GL.LineStipple(2, 0x3F3F);
                            break;
                        case LineStyle.DashDot:
                            currentdashes = linestyle_dashdot;
                            GL.LineStipple(1, 0xFFCCU);
                            break;
                        case LineStyle.DashDotDot:
                            currentdashes = linestyle_dashdotdot;
                            GL.LineStipple(3, 0xEAAAU);
                            break;
                        case LineStyle.Custom:
                            currentdashes = this.LineStyleDashes;
                            break;
                        default:
                            // invalid enum
                            GL.Disable(EnableCap.LineStipple);
                            break;
                    }
                }
                base.LineStyle = value;
            }
        }

        #endregion

        #region -Drawing Primitives-

        #region Lines

        /// <summary>
        /// Preset dash arrays given to DashGenerator when the matching style is active. They are
        /// shared static arrays, and currentdashes may point to them, so they must not be changed
        /// in place.
        /// </summary>
        private static double[] linestyle_dot = { 3, 3 };
        private static double[] linestyle_dash = { 9, 3 };
        private static double[] linestyle_dashdot = { 9, 3, 3, 3 };
        private static double[] linestyle_dashdotdot = { 9, 3, 3, 3, 3, 3 };

        /// <summary>
        /// Draws one GL point in the given color by swapping the painter color for the call. The
        /// Color setter then sends rgb, combined with the current Opacity, to GL, and the old color
        /// is restored afterwards.
        /// </summary>
        public override void SetPixel(Int32 x, Int32 y, Int32 rgb)
        {
            int oldcolor = this.Color;
            this.Color = rgb;
            GL.Begin(BeginMode.Points);
            GL.Vertex2(x, y);
            GL.End();
            this.Color = oldcolor;
        }

        /// <summary>
        /// Flush sends queued commands before the read, which comes from the back buffer chosen in
        /// setup. y counts from the bottom row, as in drawing. The three bytes are packed again
        /// with EncodeRGB.
        /// </summary>
        public override Int32 GetPixel(Int32 x, Int32 y)
        {
            byte[] rgbpixel = new byte[3];

            GL.Flush();
            GL.ReadPixels(x, y, 1, 1, PixelFormat.Rgb, PixelType.UnsignedByte, ref rgbpixel[0]);
            return GFXUtil.EncodeRGB(rgbpixel[0], rgbpixel[1], rgbpixel[2]);
        }

        /// <summary>
        /// Picks one of four routes from style and width. A thick dashed line goes through the
        /// polyline dash route as a two-point array.
        /// </summary>
        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            if (this.LineStyle == Turtle.LineStyle.Continuous)
            {
                if (this.LineWidth < 1.5)
                    DrawLine_ThinContinuous(x1, y1, x2, y2);
                else
                    DrawLine_ThickContinuous(x1, y1, x2, y2, EndCaps, EndCaps);
            }
            else
            {
                if (this.LineWidth < 1.5)
                    DrawLine_ThinDashed(x1, y1, x2, y2);
                else
                    DrawPolyLine_ThickDashed(false, new double[] { x1, y1, x2, y2 });
            }

        }

        private void DrawLine_ThinContinuous(double x1, double y1, double x2, double y2)
        {
            GL.Begin(BeginMode.Lines);
            GL.Vertex2(x1, y1);
            GL.Vertex2(x2, y2);
            GL.End();
        }

        /// <summary>
        /// Custom dashes have no GL stipple, so they are cut in software through the polyline
        /// route. Preset styles enable the stipple set by LineStyle only around this one line, so
        /// other drawing stays solid.
        /// </summary>
        private void DrawLine_ThinDashed(double x1, double y1, double x2, double y2)
        {
            if (this.LineStyle == Turtle.LineStyle.Custom)
            {
                double[] xy = new double[4] { x1, y1, x2, y2 };
                DrawPolyLine_ThinDashed(false, xy);
            }
            else
            {
                GL.Enable(EnableCap.LineStipple);
                DrawLine_ThinContinuous(x1, y1, x2, y2);
                GL.Disable(EnableCap.LineStipple);
            }
        }

        // 1.5 <= width (in pixels)
        private void DrawLine_ThickContinuous(double x1, double y1, double x2, double y2, EndCap startcap, EndCap stopcap)
        {
            // A quad strip with the start cap vertices followed by the end cap vertices, seen from
            // the opposite direction (angle + pi), spans the stroke body between them. With flat
            // caps this is four vertices: one rectangle LineWidth wide.
            double angle = GeomUtil.Angle(x1, y1, x2, y2);
            double radius = this.LineWidth / 2.0;
            GL.Begin(BeginMode.QuadStrip);
            AddEndCapVertices(x1, y1, angle, radius, startcap);
            AddEndCapVertices(x2, y2, angle + Math.PI, radius, stopcap);
            GL.End();
        }

        #endregion

        #region Rectangle and Polygon Regions

        /// <summary>
        /// Corners are inclusive pixels, so the quad reaches one unit past the larger coordinate:
        /// (2,3)-(5,3) gives x 2..6 and y 3..4. With the setup translation that covers pixel
        /// centers 2 to 5 in one row, a 4x1 block.
        /// </summary>
        public override void FillRectangle(double x1, double y1, double x2, double y2)
        {
            double minx = Math.Min(x1, x2);
            double miny = Math.Min(y1, y2);
            double width = Math.Abs(x2 - x1) + 1;
            double height = Math.Abs(y2 - y1) + 1;
            double maxx = minx + width;
            double maxy = miny + height;
            // BeginFill gets null: the rectangle is already in device coordinates, so the texture
            // matrix only scales the pattern. Texture coordinates equal vertex positions whenever
            // a pattern is active.
            bool usingtransform = BeginFill(null);

            GL.Begin(BeginMode.Quads);

            if (usingtransform) GL.TexCoord2(minx, miny);
            GL.Vertex2(minx, miny);
            if (usingtransform) GL.TexCoord2(maxx, miny);
            GL.Vertex2(maxx, miny);
            if (usingtransform) GL.TexCoord2(maxx, maxy);
            GL.Vertex2(maxx, maxy);
            if (usingtransform) GL.TexCoord2(minx, maxy);
            GL.Vertex2(minx, maxy);

            GL.End();

            EndFill();
        }

        /// <summary>
        /// Same inclusive corner rule as FillRectangle, but all four corners go through Transform,
        /// so a rotation or shear gives a general quad.
        /// </summary>
        public override void FillRectangleT(double x1, double y1, double x2, double y2)
        {
            double minx = Math.Min(x1, x2);
            double miny = Math.Min(y1, y2);
            double width = Math.Abs(x2 - x1) + 1;
            double height = Math.Abs(y2 - y1) + 1;
            double maxx = minx + width;
            double maxy = miny + height;
            // get all corners
            double maxx_mminy_x = maxx;
            double maxx_mminy_y = miny;
            double minx_mmaxy_x = minx;
            double minx_mmaxy_y = maxy;
            // transform into world coordinates
            this.Transform.Apply(minx, miny, out minx, out miny, true);
            this.Transform.Apply(maxx_mminy_x, maxx_mminy_y, out maxx_mminy_x, out maxx_mminy_y, true);
            this.Transform.Apply(maxx, maxy, out maxx, out maxy, true);
            this.Transform.Apply(minx_mmaxy_x, minx_mmaxy_y, out minx_mmaxy_x, out minx_mmaxy_y, true);

            // Texture coordinates are the transformed corner points. BeginFill with Transform
            // makes the texture matrix undo that transform, so the pattern stays fixed to user
            // space instead of to the screen.
            bool usingtransform = BeginFill(this.Transform);

            GL.Begin(BeginMode.Quads);
            if (usingtransform) GL.TexCoord2(minx, miny);
            GL.Vertex2(minx, miny);
            if (usingtransform) GL.TexCoord2(maxx_mminy_x, maxx_mminy_y);
            GL.Vertex2(maxx_mminy_x, maxx_mminy_y);
            if (usingtransform) GL.TexCoord2(maxx, maxy);
            GL.Vertex2(maxx, maxy);
            if (usingtransform) GL.TexCoord2(minx_mmaxy_x, minx_mmaxy_y);
            GL.Vertex2(minx_mmaxy_x, minx_mmaxy_y);
            GL.End();

            EndFill();
        }

        /// <summary>
        /// State of the one curve being streamed between CurveBegin and CurveEnd. These fields and
        /// the open GL primitive are shared, so curves cannot nest and no other GL drawing may
        /// happen in between.
        /// </summary>
        private bool curveThick;
        private double curveStartX, curveStartY;
        private List<double> dashes;
        private bool dashgen;

        private void CurveBegin(double x, double y)
        {
            curveStartX = x;
            curveStartY = y;

            // remember the dashed stuff was already pre-clipped
            // also we have to generate the dashes here first so the points can be clipped

            dashgen = false;
            // Any custom dash style, or any non-continuous style at width 1.5 or more, buffers the
            // whole curve so DashGenerator can cut it at once. Thin lines of the other styles
            // stream into a GL line strip, stippled for presets. Thick continuous lines stream
            // into a triangle strip through lineBuilder.
            if (this.LineStyle == Turtle.LineStyle.Custom || (this.LineWidth >= 1.5 && this.LineStyle != Turtle.LineStyle.Continuous))
            {
                // thick dashed or custom dashes
                dashes = new List<double>();
                // The first point goes into the buffer here; CurveVertex adds the rest as x,y
                // pairs.
                dashgen = true;
                dashes.Add(x);
                dashes.Add(y);
            }
            else if (this.LineWidth < 1.5)
            {
                // thin
                curveThick = false;
                if (this.LineStyle != Turtle.LineStyle.Continuous)
                    GL.Enable(EnableCap.LineStipple); // thin dashed
                // The strip stays open across CurveVertex calls, and only CurveEnd ends it.
                GL.Begin(BeginMode.LineStrip);
                GL.Vertex2(x, y);
            }
            else
            {
                // thick non-dashed
                GL.Begin(BeginMode.TriangleStrip);
                // lineBuilder receives the points while the triangle strip is open, with the line
                // width fixed at the start.
                lineBuilder.Start(x, y, LineWidth);
                curveThick = true;
            }
        }

        /// <summary>
        /// Sends each point to whichever mode CurveBegin chose, using the dashgen and curveThick
        /// flags it set.
        /// </summary>
        private void CurveVertex(double x, double y)
        {
            if (dashgen)
            {
                dashes.Add(x);
                dashes.Add(y);
            }
            else if (curveThick)
            {
                lineBuilder.Add(x, y);
            }
            else
                GL.Vertex2(x, y);
        }

        private void CurveEnd(bool close)
        {
            // process dashes
            if (dashgen)
            {
                // the dash pattern counts from the beginning of the curve
                List<List<double>> polys;
                // DashGenerator cuts the buffered points into visible pieces. Two-point pieces are
                // drawn as single lines with EndCaps at both ends. Longer pieces become open
                // polylines. Width decides thin or thick, so a thin custom style still ends up as
                // plain GL lines without stipple.
                DashGenerator.MakePoly(close, dashes.ToArray(), 1.0, this.currentdashes, out polys);
                foreach (List<double> poly in polys)
                {
                    if (poly.Count == 4)
                    {
                        double x1 = poly[0];
                        double y1 = poly[1];
                        double x2 = poly[2];
                        double y2 = poly[3];
                        if (LineWidth < 1.5)
                            DrawLine_ThinContinuous(x1, y1, x2, y2);
                        else
                            DrawLine_ThickContinuous(x1, y1, x2, y2, EndCaps, EndCaps);
                    }
                    else
                    {
                        if (this.LineWidth < 1.5)
                            DrawPolyLine_ThinContinuous(false, poly.ToArray());
                        else
                            DrawPolyLine_ThickContinuous(false, poly.ToArray());
                    }
                }
            }
            else
            {
                // Streamed curves end here. A thick closed curve lets lineBuilder join its ends,
                // while a thin one repeats the start point to close the strip.
                if (curveThick)
                {
                    if (close) lineBuilder.Close();
                }
                else
                {
                    if (close) GL.Vertex2(curveStartX, curveStartY);
                }

                GL.End();
                // Only thin non-continuous strips enabled the stipple in CurveBegin, so only they
                // switch it off again.
                if (!curveThick && this.LineStyle != Turtle.LineStyle.Continuous)
                    GL.Disable(EnableCap.LineStipple);
            }
        }

        public override void DrawCircle(double cx, double cy, double radius)
        {
            // dont draw small circles
            if (radius < 0.75)
            {
                // The center is truncated toward zero, so (10.9, 4.2) sets pixel (10, 4) in the
                // current color.
                SetPixel((int)cx, (int)cy, this.Color);
                return;
            }

            // no dash offset, easy
            int cnt;

            // get the clipped circle data
            cnt = Clipper.ClipCircle(cx, cy, radius, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);

            // invalid data?
            if (cnt <= 0)
                return;

            // Clipper fills clipbuffer with groups of five values for each visible arc: start x,
            // start y, end x, end y and bulge. A count from 1 to 4 is taken as the whole circle
            // lying inside the clip, and zero or less as nothing visible.
            double x1, y1;
            double x2, y2;

            // partial circle?
            if (cnt >= 5)
            {
                // one or more clipped arcs
                for (int i = 0; i < cnt; i += 5)
                {
                    // Each visible arc becomes its own open curve, so a dash pattern starts over
                    // at every clipped piece.
                    x1 = clipbuffer[i + 0];
                    y1 = clipbuffer[i + 1];
                    x2 = clipbuffer[i + 2];
                    y2 = clipbuffer[i + 3];
                    double bulge = clipbuffer[i + 4];
                    CurveBegin(x1, y1);
                    GeomUtil.FlattenArc(x1, y1, x2, y2, bulge, true, flattentol, delegate(double x, double y, FlattenPathOp moveto)
                    {
                        CurveVertex(x, y);
                    });
                    CurveEnd(false);
                }
            }
            else
            {
                // full circle ... possibly with dash wrap around
                double left = cx + radius;
                // The circle starts at (cx + radius, cy), goes half way round to (cx - radius, cy)
                // with bulge 1, a half circle, and comes back the same way.
                double right = cx - radius;

                CurveBegin(left, cy);
                // generate first half
                GeomUtil.FlattenArc(left, cy, right, cy, 1, false, flattentol, delegate(double x, double y, FlattenPathOp moveto)
                {
                    CurveVertex(x, y);
                });
                // generate second half; dont flatten twice
                GeomUtil.FlattenArc(right, cy, left, cy, 1, false, flattentol, delegate(double x, double y, FlattenPathOp moveto)
                {
                    CurveVertex(x, y);
                });

                // The whole circle is one closed curve, so the end joins back to the start point
                // instead of leaving a gap.
                CurveEnd(true);
            }
        }

        /// <summary>
        /// Uses the same five-value groups as a clipped circle. Each visible piece is drawn as a
        /// separate open curve, and a count of zero draws nothing.
        /// </summary>
        public override void DrawArc(double x1, double y1, double x2, double y2, double bulge)
        {
            int cnt = Clipper.ClipArc(x1, y1, x2, y2, bulge, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);
            for (int i = 0; i < cnt; i += 5)
            {
                x1 = clipbuffer[i + 0];
                y1 = clipbuffer[i + 1];
                x2 = clipbuffer[i + 2];
                y2 = clipbuffer[i + 3];
                bulge = clipbuffer[i + 4];
                CurveBegin(x1, y1);
                GeomUtil.FlattenArc(x1, y1, x2, y2, bulge, true, flattentol, delegate(double x, double y, FlattenPathOp moveto)
                {
                    CurveVertex(x, y);
                });
                CurveEnd(false);
            }
        }

        /// <summary>
        /// A sweep of exactly 2*pi makes DrawEllipticArc take its whole-ellipse clipping branch.
        /// </summary>
        public override void DrawEllipse(double cx, double cy, double aradius, double bradius, double tilt)
        {
            // let DrawEllipticArc handle the rest (for the moment)
            DrawEllipticArc(cx, cy, aradius, bradius, tilt, 0, 2.0 * Math.PI);
        }

        /// <summary>
        /// Emits the vertices across one line end, from the point radius to one side of (x, y) to
        /// the point radius to the other side, at right angles to angle. Flat gives just those two.
        /// Square adds two corners pushed radius further outward along the line, lengthening the
        /// stroke by half its width. Any other cap flattens a half circle with bulge 1.0 between
        /// the two side points.
        /// </summary>
        private void AddEndCapVertices(double x, double y, double angle, double radius, EndCap cap)
        {
            // With angle a, dx = r*sin(a) and dy = -r*cos(a). That makes (dx, dy) perpendicular to
            // the line and (dy, -dx) point backward along it, which is outward at this end.
            angle -= Math.PI / 2; // rotate left 90 degree
            double dx = Math.Cos(angle) * radius;
            double dy = Math.Sin(angle) * radius;

            if (cap == EndCap.Flat)
            {
                GL.Vertex2(x - dx, y - dy);
                GL.Vertex2(x + dx, y + dy);
            }
            else if (cap == EndCap.Square)
            {
                // The two extra corners are the side points moved by (dy, -dx), one radius away
                // from the line end.
                GL.Vertex2(x - dx, y - dy);
                GL.Vertex2(x - dx + dy, y - dy - dx);
                GL.Vertex2(x + dx + dy, y + dy - dx);
                GL.Vertex2(x + dx, y + dy);
            }
            else
            {
                GeomUtil.FlattenArc(x - dx, y - dy, x + dx, y + dy, 1.0, true, flattentol, delegate(double xp, double yp, FlattenPathOp moveto)
                {
                    GL.Vertex2(xp, yp);
                });
            }
        }

        /// <summary>
        /// xy holds flat x,y pairs in device coordinates; close adds the segment from the last
        /// point back to the first.
        /// </summary>
        public override void DrawPolyLine(bool close, params double[] xy)
        {
            DrawPolylineInternal(close, xy);
        }

        public override void DrawPolyLineT(bool close, params double[] xy)
        {
            // Points are transformed into device coordinates first, so LineWidth and dash lengths
            // stay in pixels and are not scaled by the transform.
            xy = TransformXY(xy, this.Transform);
            DrawPolylineInternal(close, xy);
        }

        /// <summary>
        /// Same four-way choice on style and width as DrawLine, applied to a whole point list.
        /// </summary>
        private void DrawPolylineInternal(bool close, params double[] xy)
        {
            if (this.LineStyle == Turtle.LineStyle.Continuous)
            {
                if (this.LineWidth < 1.5)
                    DrawPolyLine_ThinContinuous(close, xy);
                else
                    DrawPolyLine_ThickContinuous(close, xy);
            }
            else
            {
                if (this.LineWidth < 1.5)
                    DrawPolyLine_ThinDashed(close, xy);
                else
                    DrawPolyLine_ThickDashed(close, xy);
            }
        }

        public void DrawPolyLine_ThinContinuous(bool close, params double[] xy)
        {
            // xy holds x,y pairs, so 5 values give 2 points and the odd trailing value is ignored.
            // Fewer than two points draws nothing.
            int count = xy.Length >> 1;
            if (count < 2)
                return;

            // LineLoop has GL draw the closing segment, so the first point is not repeated.
            if (close)
                GL.Begin(BeginMode.LineLoop);
            else
                GL.Begin(BeginMode.LineStrip);

            for (int i = 0; i < count; i++)
            {
                int j = i << 1;
                double x = xy[j];
                double y = xy[j + 1];
                GL.Vertex2(x, y);
            }

            GL.End();
        }

        /// <summary>
        /// Fewer than two points draws nothing. The first point starts lineBuilder with the current
        /// width, and the rest extend the strip.
        /// </summary>
        public void DrawPolyLine_ThickContinuous(bool close, params double[] xy)
        {
            int count = xy.Length >> 1;
            if (count < 2)
                return;

            GL.Begin(BeginMode.TriangleStrip);
            for (int i = 0; i < count; i++)
            {
                int j = i << 1;
                double x = xy[j];
                double y = xy[j + 1];
                if (i == 0) lineBuilder.Start(x, y, LineWidth);
                else lineBuilder.Add(x, y);
            }
            // close makes lineBuilder join the last point back to the first inside the same strip.
            if (close) lineBuilder.Close();
            GL.End();
        }

        /// <summary>
        /// The whole polyline is cut into dash pieces at once, so the pattern runs on across its
        /// corners. Two-point pieces take the single thick segment route with EndCaps on both ends,
        /// and longer pieces become open thick polylines.
        /// </summary>
        public void DrawPolyLine_ThickDashed(bool close, params double[] xy)
        {
            List<List<double>> polys;
            DashGenerator.MakePoly(close, xy, 1.0, this.currentdashes, out polys);
            foreach (List<double> poly in polys)
            {
                if (poly.Count == 4)
                {
                    double x1 = poly[0];
                    double y1 = poly[1];
                    double x2 = poly[2];
                    double y2 = poly[3];
                    DrawLine_ThickContinuous(x1, y1, x2, y2, EndCaps, EndCaps);
                }
                else
                {
                    DrawPolyLine_ThickContinuous(false, poly.ToArray());
                }
            }

        }

        /// <summary>
        /// A null or identity transform returns the input array itself, so callers must not change
        /// the result. Otherwise a new array of the same length is filled pair by pair; with an odd
        /// length its last slot stays 0.
        /// </summary>
        private double[] TransformXY(double[] xy, Transform2 tr)
        {
            if (tr == null || tr.IsIdentity)
                return xy;
            else
            {
                double[] result = new double[xy.Length];
                int n = xy.Length >> 1;
                for (int i = 0; i < n; i++)
                {
                    double x = xy[i * 2 + 0];
                    double y = xy[i * 2 + 1];
                    tr.Apply(x, y, out result[i * 2 + 0], out result[i * 2 + 1], true);
                }
                return result;
            }
        }

        private void DrawPolyLine_ThinDashed(bool close, double[] xy)
        {
            if (this.LineStyle == Turtle.LineStyle.Custom)
            {
                List<List<double>> polys;
                // Custom dashes are generated in software from currentdashes, and each piece is
                // drawn as a solid thin line or polyline.
                DashGenerator.MakePoly(close, xy, LineWidth, currentdashes, out polys);
                foreach (List<double> poly in polys)
                {
                    if (poly.Count == 4)
                        DrawLine_ThinContinuous(poly[0], poly[1], poly[2], poly[3]);
                    else
                        DrawPolyLine_ThinContinuous(false, poly.ToArray());
                }
            }
            else
            {
                // Preset styles use the stipple set by LineStyle, switched on only for this draw.
                GL.Enable(EnableCap.LineStipple);
                DrawPolyLine_ThinContinuous(close, xy);
                GL.Disable(EnableCap.LineStipple);
            }
        }

        public override void DrawEllipticArc(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle)
        {
            int cnt;
            // A sweep of a full turn or more clips the whole ellipse; anything less clips only the
            // arc.
            if (sweepangle >= Math.PI * 2)
                cnt = Clipper.ClipEllipse(cx, cy, aradius, bradius, tilt, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);
            else
                cnt = Clipper.ClipEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, clipbuffer, clipMinX, clipMinY, clipMaxX, clipMaxY);

            // clipbuffer then holds pairs of start and end angles for the visible pieces. A count
            // of exactly 1 means the whole ellipse is visible, and it is drawn as one closed curve
            // starting at parameter 0.
            if (cnt == 1)
            {
                Point2 firstp = GeomUtil.EvalEllipseParam(cx, cy, aradius, bradius, tilt, 0.0);
                CurveBegin(firstp.X, firstp.Y);
                GeomUtil.FlattenEllipse(cx, cy, aradius, bradius, tilt, flattentol, false, delegate(double x, double y, FlattenPathOp moveto)
                {
                    CurveVertex(x, y);
                });
                CurveEnd(true);
            }
            else
            {
                // A count of zero draws nothing. Each pair becomes its own open curve; a pair
                // (0.5, 2.0) gives a sweep of 1.5 radians starting at 0.5.
                for (int i = 0; i < cnt; i += 2)
                {
                    startangle = clipbuffer[i];
                    sweepangle = clipbuffer[i + 1] - clipbuffer[i];
                    // The clip result is an angle, while EvalEllipseParam takes an ellipse
                    // parameter, so the start angle is converted before the first point is
                    // computed.
                    Point2 firstp = GeomUtil.EvalEllipseParam(cx, cy, aradius, bradius, tilt, GeomUtil.EllipseAngleToParam(startangle, aradius, bradius));
                    CurveBegin(firstp.X, firstp.Y);
                    GeomUtil.FlattenEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, flattentol, true, delegate(double x, double y, FlattenPathOp moveto)
                    {
                        CurveVertex(x, y);
                    });
                    CurveEnd(false);
                }
            }
        }


        #endregion

        #region -Drawing Paths-

        /// <summary>
        /// Flattens the path and groups consecutive non-MoveTo points into curves. A curve begins
        /// at the last MoveTo position when the first segment after it arrives, and it ends at the
        /// next MoveTo or after flattening. Points are not transformed.
        /// </summary>
        public override void DrawPath(GFXPath path)
        {
            bool curveActive = false;
            double startx = 0, starty = 0;
            double curx = 0, cury = 0;

            path.Flatten(flattentol, delegate(double x, double y, FlattenPathOp op)
            {
                if (op != FlattenPathOp.MoveTo)
                {
                    if (!curveActive)
                    {
                        startx = curx;
                        starty = cury;
                        CurveBegin(curx, cury);
                        curveActive = true;
                    }
                    CurveVertex(x, y);
                    curx = x;
                    cury = y;
                }
                else
                {
                    if (curveActive)
                    {
                        // A curve counts as closed when its last point lies within 1e-6 of its
                        // first in both x and y. It is then ended with close set, which joins a
                        // strip to its start or passes close to the dash generator.
                        if (MathUtil.Equals(startx, curx, 1e-6) && MathUtil.Equals(starty, cury, 1e-6))
                            CurveEnd(true);
                        else
                            CurveEnd(false);
                        curveActive = false;
                    }
                    curx = x;
                    cury = y;
                }
            });
            // The last curve is still open after flattening and gets the same closed test.
            if (curveActive)
            {
                if (MathUtil.Equals(startx, curx, 1e-6) && MathUtil.Equals(starty, cury, 1e-6))
                    CurveEnd(true);
                else
                    CurveEnd(false);
                curveActive = false;
            }
        }

        /// <summary>
        /// Groups points the same way after Transform is applied during flattening. Closing comes
        /// only from explicit Close events, not from comparing end points, so a MoveTo or the end
        /// of the path leaves the curve open.
        /// </summary>
        public override void DrawPathT(GFXPath path)
        {
            bool curveActive = false;
            // hacked transform stuff
            double penx = 0, peny = 0;

            // penx and peny keep the last reported point, so a curve that begins on a line-to
            // starts from the previous MoveTo or Close position.
            path.TransformFlatten(flattentol, this.Transform, delegate(double x, double y, FlattenPathOp op)
            {
                if (op == FlattenPathOp.MoveTo)
                {
                    if (curveActive)
                        CurveEnd(false);
                    curveActive = false;
                }
                else if (op == FlattenPathOp.Close)
                {
                    if (curveActive)
                        CurveEnd(true);
                    curveActive = false;
                }
                else // line to
                {
                    if (!curveActive)
                    {
                        CurveBegin(penx, peny);
                        curveActive = true;
                    }
                    CurveVertex(x, y);
                }
                penx = x;
                peny = y;
            });
            if (curveActive)
                CurveEnd(false);
        }

        #endregion

        #region -Filling Paths and alike-

        public override void FillGradientRectangle(double x1, double y1, double x2, double y2, Int32 y1color, Int32 y2color)
        {
            Int32 oldcolor = this.Color;
            // Sort returns true when it swapped, so the colors follow their y values. With y1 = 50
            // and y2 = 10 the range becomes 10..50 and the two colors are exchanged too.
            if (GFXUtil.Sort(ref y1, ref y2))
            {
                Int32 temp = y1color;
                y1color = y2color;
                y2color = temp;
            }
            GFXUtil.Sort(ref x1, ref x2);
            // Edges are inclusive pixels, as in FillRectangle, so the far edges move out by one.
            x2++;
            y2++;
            GL.Begin(BeginMode.Quads);
            byte r, g, b, a;
            GFXUtil.DecodeARGB(y1color, out a, out r, out g, out b);
            byte r2, g2, b2, a2;
            GFXUtil.DecodeARGB(y2color, out a2, out r2, out g2, out b2);
            // The alpha byte is used as transparency: 0 is opaque, and a = 64 gives (255 - 64) /
            // 255, about 0.75. Each color applies to a pair of vertices, so the gradient runs
            // along y.
            GL.Color4((float)r / 255, (float)g / 255, (float)b / 255, (float)(255 - a) / 255);
            GL.Vertex2(x1, y1);
            GL.Vertex2(x2, y1);
            GL.Color4((float)r2 / 255, (float)g2 / 255, (float)b2 / 255, (float)(255 - a2) / 255);
            GL.Vertex2(x2, y2);
            GL.Vertex2(x1, y2);
            GL.End();
            byte R0, G0, B0;
            // The gradient colors replaced the GL current color. The Color setter skips GL when
            // the value has not changed, so the painter color and opacity are sent here directly.
            GFXUtil.DecodeRGB(oldcolor, out R0, out G0, out B0);
            GL.Color4(R0 / 255f, G0 / 255f, B0 / 255f, (float)Opacity);
            this.Color = oldcolor;
        }

        /// <summary>
        /// No transform: the path is already in device coordinates.
        /// </summary>
        public override void FillPath(GFXPath path)
        {
            InternalFillPath(path, null, this.FillMode);
        }

        /// <summary>
        /// The painter Transform is applied inside clipping and flattening, and BeginFill uses it
        /// to keep a pattern fixed to user space.
        /// </summary>
        public override void FillPathT(GFXPath path)
        {
            InternalFillPath(path, this.Transform, this.FillMode);
        }

        /// <summary>
        /// The GDI+ Matrix constructor takes m11, m12, m21, m22, dx and dy, so ax and ay form the
        /// first row and tx and ty the offset.
        /// </summary>
        private System.Drawing.Drawing2D.Matrix TransformToMatrix(Transform2 tm)
        {
            return new System.Drawing.Drawing2D.Matrix((float)tm.ax, (float)tm.ay, (float)tm.bx, (float)tm.by, (float)tm.tx, (float)tm.ty);
        }

        /// <summary>
        /// Clips the path, flattens it to integer-rounded points and scan-converts the contours
        /// into horizontal spans drawn as GL lines.
        /// </summary>
        private void InternalFillPathOld2(GFXPath path, Transform2 trans, FillMode mode)
        {
            GFXPath clippedpath;
            if (trans != null)
            {
                if (!Clipper.ClipTransformedPath(path, trans, clipMinX, clipMinY, clipMaxX, clipMaxY, out clippedpath))
                    return;
            }
            else
            {
                if (!Clipper.ClipPath(path, clipMinX, clipMinY, clipMaxX, clipMaxY, out clippedpath))
                    return;
            }

            // Contours with fewer than two points are dropped, and a point equal to the previous
            // one is skipped.
            List<List<System.Drawing.Point>> pts = new List<List<System.Drawing.Point>>();

            if (trans == null) trans = Transform2.Identity;

            List<System.Drawing.Point> contour = new List<System.Drawing.Point>();
            clippedpath.TransformFlatten(flattentol, trans, delegate(double x, double y, FlattenPathOp op)
            {
                int xi = GFXUtil.RealToInt(x);
                int yi = GFXUtil.RealToInt(y);
                if (op == FlattenPathOp.MoveTo)
                {
                    if (contour.Count > 1) pts.Add(contour);
                    contour = new List<System.Drawing.Point>();
                    contour.Add(new System.Drawing.Point(xi, yi));
                }
                else if (op == FlattenPathOp.LineTo)
                {
                    int n = contour.Count;
                    if (contour.Count == 0 || (contour[n - 1].X != xi || contour[n - 1].Y != yi))
                        contour.Add(new System.Drawing.Point(xi, yi));
                }
            });
            if (contour.Count > 1) pts.Add(contour);

            OpenGL.GL.Begin(BeginMode.Lines);
            // Each span is inclusive at both ends, so its line runs to right + 1 to cover the last
            // pixel; the last argument picks even-odd filling.
            FillPoly.ScanConvert(pts, delegate(int left, int yy, int right)
            {
                GL.Vertex2(left, yy);
                GL.Vertex2(right + 1, yy);
            }, mode == FillMode.EvenOdd);
            OpenGL.GL.End();
        }

        private void InternalFillPath(GFXPath path, Transform2 trans, FillMode mode)
        {
            GFXPath clippedpath;
            if (trans != null)
            {
                if (!Clipper.ClipTransformedPath(path, trans, clipMinX, clipMinY, clipMaxX, clipMaxY, out clippedpath))
                    return;
            }
            else
            {
                if (!Clipper.ClipPath(path, clipMinX, clipMinY, clipMaxX, clipMaxY, out clippedpath))
                    return;
            }
            // Stencil fill, first pass: with color writes off, every fan triangle flips the
            // stencil bit of the pixels it covers. Pixels covered an odd number of times end with
            // bit 1, which gives even-odd coverage.
            OpenGL.GL.Enable(EnableCap.StencilTest);
            OpenGL.GL.StencilFunc(StencilFunction.Always, 0, 1);
            // The test always passes, and each of fail, depth fail and pass inverts, so every
            // covered fragment flips the bit.
            OpenGL.GL.StencilOp(StencilOp.Invert, StencilOp.Invert, StencilOp.Invert);
            OpenGL.GL.ColorMask(false, false, false, false);

            double xmin, ymin, xmax, ymax;
            // The fans also report the bounding box of all flattened points, the area the cover
            // quad must span.
            DrawPathWithTriangleFans(clippedpath, trans, out xmin, out ymin, out xmax, out ymax);

            OpenGL.GL.ColorMask(true, true, true, true);
            // Second pass: only pixels with bit 1 are painted, and each painted pixel resets its
            // bit to zero. That leaves the stencil clear for the next fill.
            OpenGL.GL.StencilFunc(StencilFunction.Equal, 1, 1);
            OpenGL.GL.StencilOp(StencilOp.Zero, StencilOp.Zero, StencilOp.Zero);
            // The cover quad takes texture coordinates from its device positions, matching the
            // texture matrix that BeginFill builds.
            bool usingtransform = BeginFill(trans);
            OpenGL.GL.Begin(BeginMode.Quads);
            if (usingtransform) GL.TexCoord2(xmin, ymin);
            OpenGL.GL.Vertex2(xmin, ymin);
            if (usingtransform) GL.TexCoord2(xmax, ymin);
            OpenGL.GL.Vertex2(xmax, ymin);
            if (usingtransform) GL.TexCoord2(xmax, ymax);
            OpenGL.GL.Vertex2(xmax, ymax);
            if (usingtransform) GL.TexCoord2(xmin, ymax);
            OpenGL.GL.Vertex2(xmin, ymax);
            OpenGL.GL.End();
            EndFill();

            OpenGL.GL.Disable(EnableCap.StencilTest);
        }

        private void InternalFillPathOld(GFXPath gfxpath, Transform2 trans, FillMode fillMode)
        {
            GFXPath clippedpath;
            // Without a transform the clip box is widened by this amount on the right before
            // clipping.
            float maxscanwidth = 10;
            if (trans != null)
            {
                if (!Clipper.ClipTransformedPath(gfxpath, trans, clipMinX, clipMinY, clipMaxX, clipMaxY, out clippedpath))
                    return;
            }
            else
            {
                if (!Clipper.ClipPath(gfxpath, clipMinX, clipMinY, clipMaxX + maxscanwidth, clipMaxY, out clippedpath))
                    return;
            }

            // fallback to GDI+ when calling OpenGL becomes a bottleneck
            System.Drawing.Drawing2D.GraphicsPath gp = PainterGDIPlus.GetGraphicsPath(clippedpath);
            // GDI+ turns the clipped path into region scans, which are then drawn as GL quads.
            InternalFillPath(gp, trans, fillMode);
        }

        private void UpdateTextureTransform(Transform2 trans)
        {
            // Only pattern fills with a picture get a texture matrix; for other fill styles the
            // matrix is left as it is.
            if (FillStyle == FillStyle.Pattern && this.Pattern != null)
            {
                if (trans == null) trans = Transform2.Identity;
                OpenGL.GL.MatrixMode(MatrixMode.Texture);
                Picture p = this.Pattern;
                // we scale to the inverse size of the picture
                Transform2 tm = trans.Inverse * Transform2.Stretch(1.0 / p.Width, 1.0 / p.Height); // scale to size of texture
                // add transform
                if (!PatternTransform.IsIdentity) tm *= PatternTransform.Inverse; // extra pattern transform specified by user
                // Fills use device positions as texture coordinates. The matrix maps them back to
                // user space through trans.Inverse, then to texture units by dividing by the
                // picture size, so a 64-pixel-wide picture spans one texture unit per 64 user
                // units. A user PatternTransform is undone the same way. LoadMatrix expects
                // column-major order: ax and ay are what x adds to the new x and y, and tx and ty
                // are the offset.
                double[] matrix = new double[] {
                    tm.ax, tm.ay, 0, 0,
                    tm.bx, tm.by, 0, 0,
                    0    , 0    , 1, 0,
                    tm.tx, tm.ty, 0, 1 };
                // Model-view is selected again afterwards, because the vertex code expects that
                // matrix mode.
                OpenGL.GL.LoadMatrix(matrix);
                OpenGL.GL.MatrixMode(MatrixMode.Modelview);
            }
        }

        private bool BeginFill(Transform2 trans)
        {
            // Returns true only for a pattern fill with a GL texture; callers must then emit
            // texture coordinates equal to the vertex positions.
            if (this.FillStyle == FillStyle.Pattern && this.glpattern != null)
            {
                OpenGL.GL.Enable(OpenGL.EnableCap.Texture2D);
                OpenGL.GL.BindTexture(OpenGL.TextureTarget.Texture2D, glpattern.TextureID);
                UpdateTextureTransform(trans);
                glpattern.UpdateFilterMode(AntiGrain);
                colorBeforeFill = this.Color;
                // A white color lets the texture show the picture's own colors with the current
                // opacity. The previous color is kept for EndFill.
                this.Color = 0xFFFFFF;
                return true;
            }
            else if (this.FillStyle == FillStyle.Hatch)
            {
                // Hatch fills only enable the stipple built by the Hatch setter and are drawn in
                // the current color.
                OpenGL.GL.Enable(OpenGL.EnableCap.PolygonStipple);
            }
            return false;
        }

        /// <summary>
        /// One slot holds the color saved by BeginFill, so pattern fills cannot nest.
        /// </summary>
        private int colorBeforeFill;

        /// <summary>
        /// Undoes what BeginFill enabled, judged again from FillStyle and glpattern, so neither may
        /// change between the two calls. It must come after GL.End.
        /// </summary>
        private void EndFill()
        {
            if (this.FillStyle == FillStyle.Pattern && this.glpattern != null)
            {
                this.Color = colorBeforeFill;
                OpenGL.GL.Disable(OpenGL.EnableCap.Texture2D);
            }
            else if (this.FillStyle == FillStyle.Hatch)
            {
                OpenGL.GL.Disable(OpenGL.EnableCap.PolygonStipple);
            }
        }

        private void InternalFillPath(System.Drawing.Drawing2D.GraphicsPath path, Transform2 trans, FillMode fillMode)
        {
            // EvenOdd maps to Alternate and anything else to Winding.
            path.FillMode = fillMode == FillMode.EvenOdd ? System.Drawing.Drawing2D.FillMode.Alternate : System.Drawing.Drawing2D.FillMode.Winding;

            System.Drawing.Region rgn = new System.Drawing.Region(path);
            System.Drawing.Drawing2D.Matrix mm;
            if (trans == null || trans.IsIdentity)
                mm = new System.Drawing.Drawing2D.Matrix();
            else
                mm = TransformToMatrix(trans);
            // GDI+ rasterizes the region under the matrix into device-pixel rectangles, so the
            // transform is applied here rather than in GL.
            System.Drawing.RectangleF[] rects = rgn.GetRegionScans(mm);

            // Each rectangle is drawn as a GL quad. Rectangle corners also serve as texture
            // coordinates for pattern fills.
            bool usingtransform = BeginFill(trans);
            GL.Begin(BeginMode.Quads);
            foreach (System.Drawing.RectangleF r in rects)
            {
                if (usingtransform) GL.TexCoord2(r.Left, r.Top);
                GL.Vertex2(r.Left, r.Top);
                if (usingtransform) GL.TexCoord2(r.Right, r.Top);
                GL.Vertex2(r.Right, r.Top);
                if (usingtransform) GL.TexCoord2(r.Right, r.Bottom);
                GL.Vertex2(r.Right, r.Bottom);
                if (usingtransform) GL.TexCoord2(r.Left, r.Bottom);
                GL.Vertex2(r.Left, r.Bottom);
            }
            GL.End();

            EndFill();
        }

        /// <summary>
        /// Picture drawing supplies explicit texture coordinates, so a pattern matrix left by
        /// UpdateTextureTransform is cleared first; model-view is selected again after.
        /// </summary>
        private void ResetTextureTransform()
        {
            OpenGL.GL.MatrixMode(MatrixMode.Texture);
            OpenGL.GL.LoadIdentity();
            OpenGL.GL.MatrixMode(MatrixMode.Modelview);
        }

        #endregion

        #endregion

        #region -Drawing Pictures-

        /// <summary>
        /// Clears Transform for the call, so DrawPictureT places the picture at (x, y) in device
        /// pixels at its own size. The transform is restored afterwards.
        /// </summary>
        public override void DrawPicture(Picture p, double x, double y)
        {
            Transform2 oldTransform = this.Transform;
            this.Transform = Transform2.Identity;
            DrawPictureT(p, x, y);
            this.Transform = oldTransform;
        }

        private void GetTextureDisplace(out double dx, out double dy, int texw, int texh)
        {
            // "AFAICT the best way to do this is to add a 1/2-pixel 
            // offset to all 2D texture coordinates in your program, 
            // relying on NEAREST interpolation (the default)."
            dx = 0.5 / texw;
            // A 200-pixel-wide picture gives dx = 0.0025, half of one pixel's width in 0..1 units.
            dy = 0.5 / texh;
        }

        public override void DrawPictureT(Picture p, double x, double y)
        {
            // Only PictureOpenGL pictures are drawn; any other kind returns without drawing.
            PictureOpenGL gpts = p as PictureOpenGL;
            if (gpts == null)
                return;

            ResetTextureTransform();

            double texminx = 0, texminy = 0, texmaxx, texmaxy;
            // The texture can be larger than the picture, so only 0..Width/TextureWidth of it is
            // used: a 100-pixel picture in a 128-wide texture reaches 0.78125.
            texmaxx = (double)p.Width / gpts.TextureWidth;
            texmaxy = (double)p.Height / gpts.TextureHeight;

            GL.Enable(EnableCap.Texture2D);
            int c = this.Color;
            // White lets the texture's own colors show; the painter color is restored after
            // drawing.
            this.Color = 0xFFFFFF;
            double x1, y1, x2, y2, x3, y3, x4, y4;
            x1 = x; y1 = y;
            x2 = x + gpts.Width; y2 = y;
            x4 = x; y4 = y + gpts.Height;
            x3 = x + gpts.Width; y3 = y + gpts.Height;
            // All four corners go through Transform, so the picture can come out rotated or
            // skewed.
            Transform.Apply(x4, y4, out x4, out y4, true);
            Transform.Apply(x3, y3, out x3, out y3, true);
            Transform.Apply(x2, y2, out x2, out y2, true);
            Transform.Apply(x1, y1, out x1, out y1, true);
            double dx, dy;
            GetTextureDisplace(out dx, out dy, gpts.Width, gpts.Height);

            // lock and fill
            OpenGL.GL.BindTexture(OpenGL.TextureTarget.Texture2D, gpts.TextureID);
            // Texture filtering follows AntiGrain.
            gpts.UpdateFilterMode(AntiGrain);

            GL.Begin(BeginMode.Quads);

            GL.TexCoord2(texminx + dx, texminy + dy);
            GL.Vertex2(x1, y1);
            GL.TexCoord2(texmaxx + dx, texminy + dy);
            GL.Vertex2(x2, y2);
            GL.TexCoord2(texmaxx + dx, texmaxy + dy);
            GL.Vertex2(x3, y3);
            GL.TexCoord2(texminx + dx, texmaxy + dy);
            GL.Vertex2(x4, y4);

            GL.End();
            this.Color = c;
            GL.Disable(EnableCap.Texture2D);
        }

        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            // Any picture kind is accepted: MakeCompatiblePicture converts it, and a converted
            // copy is disposed at the end.
            PictureOpenGL gpts = this.MakeCompatiblePicture(p) as PictureOpenGL;
            if (gpts == null)
                return;
            bool deletepicture = p != gpts;
            ResetTextureTransform();
            // Filtering is set with false, the same value used when AntiGrain is off. Coordinates
            // are device pixels, and Transform is not applied.
            gpts.UpdateFilterMode(false);

            // Source pixel ranges map to 0..1 over the texture size. For example, src_x = 50 in a
            // 200-wide texture gives 0.25.
            double texminx = MathUtil.Map(src_x, 0, gpts.TextureWidth, 0, 1);
            double texminy = MathUtil.Map(src_y, 0, gpts.TextureHeight, 0, 1);
            double texmaxx = MathUtil.Map(src_x + src_w, 0, gpts.TextureWidth, 0, 1);
            double texmaxy = MathUtil.Map(src_y + src_h, 0, gpts.TextureHeight, 0, 1);

            GL.Enable(EnableCap.Texture2D);
            int c = this.Color;
            // White lets the texture's own colors show; the painter color is restored after
            // drawing.
            this.Color = 0xFFFFFF;

            double dx, dy;
            GetTextureDisplace(out dx, out dy, gpts.Width, gpts.Height);
            OpenGL.GL.BindTexture(OpenGL.TextureTarget.Texture2D, gpts.TextureID);

            GL.Begin(BeginMode.Quads);

            GL.TexCoord2(texminx + dx, texminy + dy);
            GL.Vertex2(dst_x, dst_y);
            GL.TexCoord2(texmaxx + dx, texminy + dy);
            GL.Vertex2(dst_x + dst_w, dst_y);
            GL.TexCoord2(texmaxx + dx, texmaxy + dy);
            GL.Vertex2(dst_x + dst_w, dst_y + dst_h);
            GL.TexCoord2(texminx + dx, texmaxy + dy);
            GL.Vertex2(dst_x, dst_y + dst_h);

            GL.End();
            this.Color = c;
            GL.Disable(EnableCap.Texture2D);

            // Only a copy made by the conversion above is disposed; the caller's picture is left
            // alone.
            if (deletepicture)
                gpts.Dispose();
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new PictureOpenGL(width, height, null, true);
        }

        /// <summary>
        /// Decodes the stream into a SoftPicture and converts it to a GL picture.
        /// </summary>
        public override Picture CreatePictureFromStream(Stream str)
        {
            SoftPicture img = SoftPicture.FromStream(str);
            return CreatePictureFromSoftPicture(img);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            return new PictureOpenGL(img.Width, img.Height, img.Pixels, true);
        }

        /// <summary>
        /// Returns the same object for a PictureOpenGL and a new one otherwise. Callers compare
        /// references to learn whether they must dispose the result, as Pattern and Blit do.
        /// </summary>
        public override Picture MakeCompatiblePicture(Picture p)
        {
            // always compatible
            if (p is PictureOpenGL)
                return p;

            // easy conversion
            if (p is SoftPicture)
                return CreatePictureFromSoftPicture(p as SoftPicture);

            // dunno what data this is, get data and copy it
            SoftPicture img = p.ToSoftPicture();
            return CreatePictureFromSoftPicture(img);
        }

        public override void CopyPicture(ref Picture pic, int x1, int y1, int x2, int y2)
        {
            // this is not exactly secure, any command waiting to be flushed might change pixels inbetween
            GL.Flush();
            // The corners are sorted, then clamped to the surface. On a 640x480 surface, (-5,
            // 10)-(20, 0) copies x 0..20 and y 0..10, a 21x11 block.
            GFXUtil.Sort(ref x1, ref x2);
            GFXUtil.Sort(ref y1, ref y2);
            if (x1 < 0) x1 = 0;
            if (y1 < 0) y1 = 0;
            if (x2 >= width) x2 = width - 1;
            if (y2 >= height) y2 = height - 1;
            int w = x2 - x1 + 1;
            int h = y2 - y1 + 1;

            PictureOpenGL p = pic as PictureOpenGL;

            if (p != null)
            {
                // A GL picture that is large enough is reused. Otherwise it grows to the larger
                // size in each dimension: a 100x50 picture asked for 80x90 becomes 100x90.
                if (p.Width < w || p.Height < h)
                {
                    // resize
                    pic = CreatePictureFromSize(Math.Max(w, p.Width), Math.Max(h, p.Height));
                    p.Dispose(); // oldschool
                    p = pic as PictureOpenGL;
                }
            }
            else
            {
                // A picture of any other kind is disposed and replaced with a GL picture of
                // exactly the requested size.
                if (pic != null)
                    pic.Dispose();
                pic = p = CreatePictureFromSize(w, h) as PictureOpenGL;
            }

            if (p == null)
                return;

            OpenGL.GL.BindTexture(OpenGL.TextureTarget.Texture2D, p.TextureID);
            // Copies w x h pixels from the read buffer, the back buffer, at (x1, y1) into the
            // texture's lower-left corner. A reused larger texture keeps its old pixels outside
            // that area.
            OpenGL.GL.CopyTexSubImage2D(OpenGL.TextureTarget.Texture2D, 0, 0, 0, x1, y1, w, h);
        }
        #endregion

        #region -Control of Rendering-

        public override void Clear(Int32 rgb)
        {
            GL.ClearColor(GFXUtil.Red(rgb) / 255.0f, GFXUtil.Green(rgb) / 255.0f, GFXUtil.Blue(rgb) / 255.0f, 1.0f);
            // The scissor test is switched off for the clear so the whole surface is cleared
            // whatever Clip is, then switched back on. The clear color stays set to rgb
            // afterwards.
            bool wasenabled = GL.IsEnabled(EnableCap.ScissorTest);
            if (wasenabled)
                GL.Disable(EnableCap.ScissorTest);
            GL.Clear(ClearBufferMask.ColorBufferBit);
            if (wasenabled)
                GL.Enable(EnableCap.ScissorTest);
        }

        private int width;
        public override int Width
        {
            get { return width; }
        }

        private int height;
        public override int Height
        {
            get { return height; }
        }

        public override void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy)
        {
            double inchesPerMillimeter = 1 / 25.4;
            // At 96 pixels per inch, 25.4 mm gives 96 pixels and 10 mm about 37.8.
            double pixelsPerMillimeter = (double)context.PixelsPerInch * inchesPerMillimeter;
            pixx = mmx * pixelsPerMillimeter;
            pixy = mmy * pixelsPerMillimeter;
        }

        /// <summary>
        /// Presents the back buffer that all drawing targets.
        /// </summary>
        public override void Flush()
        {
            context.SwapBuffers();
        }

        #endregion

        #region -IDisposable-
        public override void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Keeps Dispose from running its cleanup twice.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Runs once. Only an owned, converted pattern texture is released here; a pattern given as
        /// a PictureOpenGL and the context stay with their owners.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Pending GL commands are sent before the texture is released.
                    GL.Flush();
                    // free all attached resources
                    if (owns_glpattern && glpattern != null)
                    {
                        owns_glpattern = false;
                        glpattern.Dispose();
                        glpattern = null;
                    }
                }
                _disposed = true;
            }
        }

        #endregion

        #region -Text Rendering-

        private void InternalDrawText(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            CachedFont f = FontUtils.FindOrCreateFont(Font);

            // Without a cached font, drawing falls back to the base class text routine.
            if (f == null)
            {
                base.DrawTextT(txt, x, y, size, angle, align);
                return;
            }

            // The Graphics object from the context is used for measuring in GetTextTransform, and
            // the using block disposes it.
            using (System.Drawing.Graphics gfx = context.CreateGraphics())
            {
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                // The glyph path is built at the origin. GetTextTransform gives the transform that
                // places, scales, rotates and aligns it, including t.
                Transform2 fontt = FontUtils.GetTextTransform(f, gfx, txt, x, y, size, angle, align, t);

                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();

                gp.AddString(txt, f.Font.FontFamily, (int)f.Font.Style, f.Font.Size,
                    new System.Drawing.PointF(0, 0), System.Drawing.StringFormat.GenericTypographic);
                // Glyphs are filled with non-zero winding through GDI+ region scans, so they
                // follow the current fill style and color.
                InternalFillPath(gp, fontt, FillMode.NonZero);
            }
        }

        public override void DrawText(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            InternalDrawText(txt, x, y, size, angle, align, Transform2.Identity);
        }

        public override void DrawTextT(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            InternalDrawText(txt, x, y, size, angle, align, Transform);
        }

        public override GFXPath GetTextPath(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            CachedFont f = FontUtils.FindOrCreateFont(Font);
            if (f == null)
                return base.GetTextPath(txt, x, y, size, angle, align, t);
            using (System.Drawing.Graphics gfx = context.CreateGraphics())
            {
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                Transform2 fontt = FontUtils.GetTextTransform(f, gfx, txt, x, y, size, angle, align, t);
                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                gp.AddString(txt, f.Font.FontFamily, (int)f.Font.Style, f.Font.Size,
                    new System.Drawing.PointF(0, 0), System.Drawing.StringFormat.GenericTypographic);
                // Builds the same glyph path as InternalDrawText, but applies the font transform
                // to the path and returns it as a GFXPath instead of filling it.
                gp.Transform(PainterGDIPlus.TransformToMatrix(fontt));
                return PainterGDIPlus.GetGFXPath(gp);
            }
        }

        /// <summary>
        /// Without a cached font the base class measures; otherwise FontUtils measures with a
        /// Graphics object from the context.
        /// </summary>
        public override void GetTextSize(string txt, double size, out double w, out double h)
        {
            CachedFont f = FontUtils.FindOrCreateFont(Font);
            if (f == null)
            {
                base.GetTextSize(txt, size, out w, out h);
                return;
            }
            using (System.Drawing.Graphics gfx = context.CreateGraphics())
            {
                FontUtils.GetTextSize(f, gfx, txt, size, out w, out h);
            }
        }

        public override double[] GetTextBounds(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            double w, h;

            CachedFont f = FontUtils.FindOrCreateFont(Font);
            if (f == null)
                return base.GetTextBounds(txt, x, y, size, angle, align); // old method

            // calculate text dimensions in pixels
            GetTextSize(txt, FontUtils.PathScale, out w, out h);
            // get all 4 corners
            double[] box = { 0, h, w, h, w, 0, 0, 0 };

            // get font transform
            using (System.Drawing.Graphics gfx = context.CreateGraphics())
            {
                // The size measured at FontUtils.PathScale is mapped by the font transform, built
                // with an identity transform, so the painter Transform does not affect the result.
                // The result holds eight values: the corners (0,h), (w,h), (w,0) and (0,0) as x,y
                // pairs, in that order.
                Transform2 fontt = FontUtils.GetTextTransform(f, gfx, txt, x, y, size, angle, align, Transform2.Identity);

                fontt.Apply(box[0], box[1], out box[0], out box[1], true);
                fontt.Apply(box[2], box[3], out box[2], out box[3], true);
                fontt.Apply(box[4], box[5], out box[4], out box[5], true);
                fontt.Apply(box[6], box[7], out box[6], out box[7], true);
            }

            return box;
        }

        public override void GetFontDim(double size, out double linespace_pixels, out double ascent_pixels, out double descent_pixels, out bool filled)
        {
            CachedFont f = FontUtils.FindOrCreateFont(Font);
            if (f == null)
            {
                base.GetFontDim(size, out linespace_pixels, out ascent_pixels, out descent_pixels, out filled);
                return;
            }
            // The cached metrics are scaled by size: an ascent of 0.8 at size 12 gives 9.6 pixels.
            ascent_pixels = f.AscentPixels * size;
            descent_pixels = f.DescentPixels * size;
            linespace_pixels = f.LineSpacingPixels * size;
            filled = true; // always return vector glyphs, so the font info is highly invalid
        }

        #endregion

        #region -Misc-

        #region DrawPath Methods

        /// <summary>
        /// Shared by every thick continuous stroke, so only one such stroke can be built at a time.
        /// </summary>
        private ThickLineBuilderGL lineBuilder = new ThickLineBuilderGL();
        /// <summary>
        /// Flattening tolerance for arcs, ellipses, paths and round caps, in the units of the
        /// flattened coordinates; smaller values give more vertices.
        /// </summary>
        private double flattentol = 0.4;
        private float[] vertexBuffer = new float[1000];

        /// <summary>
        /// Takes flattened path events and draws each contour as a GL triangle fan rooted at its
        /// MoveTo point, ending the previous fan first. Every point, MoveTo included, grows a
        /// running bounding box. Under the stencil inversion, pixels inside the contour end up
        /// covered an odd number of times, which is what InternalFillPath relies on.
        /// </summary>
        private sealed class TriangleFanBuilder
        {
            internal void AddVertex(double x, double y, FlattenPathOp op)
            {
                bool b = false;
                if (op == FlattenPathOp.MoveTo)
                {
                    penx = x;
                    peny = y;
                    basex = penx;
                    basey = peny;
                    b = true;
                    // A new contour ends the fan still open, because a fan can only have one root
                    // point.
                    if (glon) GL.End();
                    GL.Begin(BeginMode.TriangleFan);
                    glon = true;
                    GL.Vertex2(penx, peny);
                }
                else
                {
                    penx = x;
                    peny = y;
                    GL.Vertex2(penx, peny);
                    b = true;
                }
                // The first point sets the box; later points only widen it.
                if (b)
                {
                    if (firstappend)
                    {
                        xmin = xmax = penx;
                        ymin = ymax = peny;
                        firstappend = false;
                    }
                    else
                    {
                        if (penx < xmin) xmin = penx;
                        if (penx > xmax) xmax = penx;
                        if (peny < ymin) ymin = peny;
                        if (peny > ymax) ymax = peny;
                    }

                }
            }
            public double penx;
            public double peny;
            public double basex;
            public double basey;
            public bool glon;
            public bool firstappend;
            public double xmin; public double xmax;
            public double ymin; public double ymax;
        }

        private void DrawPathWithTriangleFans(GFXPath path, Transform2 trans, out double _xmin, out double _ymin, out double _xmax, out double _ymax)
        {
            TriangleFanBuilder d = new TriangleFanBuilder();
            if (trans == null) trans = Transform2.Identity;
            d.penx = 0;
            d.peny = 0;
            d.basex = 0;
            d.basey = 0;
            // firstappend makes the first point set the box; an empty path leaves it at all zeros.
            d.firstappend = true;
            d.glon = false;
            d.xmin = 0;
            d.ymin = 0;
            d.xmax = 0;
            d.ymax = 0;
            // Flattening applies the transform, so vertices and the reported box are in device
            // coordinates.
            path.TransformFlatten(flattentol, trans, d.AddVertex);
            // The builder only ends a fan when the next MoveTo arrives, so the last fan is ended
            // here.
            if (d.glon) GL.End();
            _xmin = d.xmin;
            _ymin = d.ymin;
            _xmax = d.xmax;
            _ymax = d.ymax;
        }

        /// <summary>
        /// Integer form of the fan builder: each point is rounded with RealToInt, and a point that
        /// lands on the same integer position as the previous one is skipped, so near-duplicates
        /// add no zero-area triangles.
        /// </summary>
        private sealed class IntTriangleFanBuilder
        {
            internal void AddVertex(double x, double y, FlattenPathOp op)
            {
                int xi = GFXUtil.RealToInt(x);
                int yi = GFXUtil.RealToInt(y);
                bool anyactions = false;
                if (op == FlattenPathOp.MoveTo)
                {
                    penx = xi;
                    peny = yi;
                    anyactions = true;
                    if (glon) GL.End();
                    GL.Begin(BeginMode.TriangleFan);
                    glon = true;
                    GL.Vertex2(xi, yi);
                }
                else
                {
                    // Only a move to a new integer position emits a vertex and widens the box.
                    if (penx != xi || peny != yi)
                    {
                        penx = xi;
                        peny = yi;
                        GL.Vertex2(penx, peny);
                        anyactions = true;
                    }
                }
                if (anyactions)
                {
                    if (firstappend)
                    {
                        xmin = xmax = penx;
                        ymin = ymax = peny;
                        firstappend = false;
                    }
                    else
                    {
                        if (penx < xmin) xmin = penx;
                        if (penx > xmax) xmax = penx;
                        if (peny < ymin) ymin = peny;
                        if (peny > ymax) ymax = peny;
                    }

                }
            }
            public int penx;
            public int peny;
            public bool glon;
            public bool firstappend;
            public int xmin; public int xmax;
            public int ymin; public int ymax;
        }

        /// <summary>
        /// Same flow as DrawPathWithTriangleFans, but through the integer builder, so the reported
        /// box holds whole numbers.
        /// </summary>
        private void DrawPathWithTriangleFans2(GFXPath path, Transform2 trans, out double _xmin, out double _ymin, out double _xmax, out double _ymax)
        {
            IntTriangleFanBuilder d = new IntTriangleFanBuilder();
            if (trans == null) trans = Transform2.Identity;
            d.penx = 0;
            d.peny = 0;
            d.firstappend = true;
            d.glon = false;
            d.xmin = 0;
            d.ymin = 0;
            d.xmax = 0;
            d.ymax = 0;
            path.TransformFlatten(flattentol, trans, d.AddVertex);
            if (d.glon) GL.End();
            _xmin = d.xmin;
            _ymin = d.ymin;
            _xmax = d.xmax;
            _ymax = d.ymax;
        }

        #endregion

        #region Hatches

        /// <summary>
        /// One 8x8 bit pattern for each Hatch value, one byte per row. SetHatchPattern tiles the
        /// selected entry into GL's 32x32 stipple mask.
        /// </summary>
        private static byte[,] HatchDefs = { 
                            {0b00000000, // horizontal lines
						     0b00000000,
						     0b11111111,
						     0b00000000,
						     0b00000000,
						     0b00000000,
						     0b11111111,
						     0b00000000},
                            {0b00100010, // vertical lines
						     0b00100010,
						     0b00100010,
						     0b00100010,
						     0b00100010,
						     0b00100010,
						     0b00100010,
						     0b00100010},
                            {0b00001000, // diagonal lines
						     0b00010000,
						     0b00100000,
						     0b01000000,
						     0b10000000,
						     0b00000001,
						     0b00000010,
						     0b00000100},
                            {0b00010000, // diagonal lines, other direction
						     0b00001000,
						     0b00000100,
						     0b00000010,
						     0b00000001,
						     0b10000000,
						     0b01000000,
						     0b00100000},
                            {0b00100010, // one level of horizontal/vertical cross
						     0b00100010,
						     0b11111111,
						     0b00100010,
						     0b00100010,
						     0b00100010,
						     0b11111111,
						     0b00100010},
                            {0b00011000, // one level of diagonal crosshatch
						     0b00011000,
						     0b00100100,
						     0b01000010,
						     0b10000001,
						     0b10000001,
						     0b01000010,
						     0b00100100},
                            {0b11110000, // checkerboard blocks
						     0b11110000,
						     0b11110000,
						     0b11110000,
						     0b00001111,
						     0b00001111,
						     0b00001111,
						     0b00001111}};

        #endregion

        #endregion
    }
}
