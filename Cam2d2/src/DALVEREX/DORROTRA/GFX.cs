/*
 * Picks a rendering backend by name, owns that backend's offscreen picture and GL context, and
 * hands out painters bound to them. Init must run first: it stores the control and creates the
 * picture for the chosen driver. After that, CreateDisplayPainter gives a painter for that
 * picture, Flip moves a finished rectangle onto the control, and Resize replaces the picture. The
 * Driver field decides which picture field is live. For OpenTK, a failed capability check makes
 * Init call itself again with "RGB", so the object ends up in RGB mode.
 */
using System;
using System.Collections.Generic;
using OpenTK;

namespace DALVEREX.DORROTRA {

    public class GFX {

        private enum GFXDriver {
            None, DIB32, GDIPlus, RGB, OpenGL, OpenTK
        }
        /// <summary>
        /// Stays None until Init runs; painter creation throws in that state.
        /// </summary>
        private GFXDriver Driver;

        private Turtle.PictureWinRGB dib32;
        private Turtle.PictureGDIPlus gdipic;
        private Turtle.PictureWinRGB rgbpic;

        private Turtle.PictureOpenGL glpic;
        private Turtle.PictureOpenTK tkpic;

        private Turtle.GLContext glcontext;
        private OpenTK.Graphics.GraphicsContext tkcontext;
        /// <summary>
        /// Supplies the window handle for GL contexts and is the target of the GDI+ painters used
        /// in Flip.
        /// </summary>
        System.Windows.Forms.Control control;

        public void Init(string driver, int defwidth, int defheight, System.Windows.Forms.Control ctrl) {
            control = ctrl;

            // Matching ignores case, and any name not listed below falls through to DIB32.
            driver = driver.ToUpper();

            if (driver=="GDI+") {
                Driver = GFXDriver.GDIPlus;
                // Sizes are clamped to at least 10 pixels, so a request of 0 x 600 yields a 10 x
                // 600 picture.
                gdipic = new Turtle.PictureGDIPlus(Math.Max(10, defwidth), Math.Max(10, defheight));
            }
            else if (driver=="RGB") {
                Driver = GFXDriver.RGB;
                rgbpic = new Turtle.PictureWinRGB( Math.Max(10, defwidth), Math.Max(10, defheight));
            }
            else if (driver=="OPENGL") {
                Driver = GFXDriver.OpenGL;
                // The context is made current before the GL picture is created, so the picture is
                // built against it.
                glcontext = new Turtle.OpenGL.GLContextWindows(control.Handle);
                glcontext.MakeCurrent();
                glpic = new Turtle.PictureOpenGL(Math.Max(10, defwidth), Math.Max(10, defheight));
            }
            else if (driver=="OPENTK") {
                Driver = GFXDriver.OpenTK;

                OpenTK.Toolkit.Init(new ToolkitOptions {
                    Backend = PlatformBackend.Default
                });

                var info = OpenTK.Platform.Utilities.CreateWindowsWindowInfo(control.Handle);
                // Asks for 32-bit colour, a 16-bit depth buffer, a 1-bit stencil buffer and 8
                // samples.
                var mode = new OpenTK.Graphics.GraphicsMode(new OpenTK.Graphics.ColorFormat(32), 16, 1, 8);
                tkcontext = new OpenTK.Graphics.GraphicsContext(mode, info);
                // Loads the GL entry points into the new context so the GL.GetString calls in
                // DetectValidOpenGL can run.
                tkcontext.LoadAll();

                tkpic = new Turtle.PictureOpenTK(Math.Max(10, defwidth), Math.Max(10, defheight));

                if (DetectValidOpenGL()==false) {
					// The RGB retry overwrites Driver and creates rgbpic; the OpenTK context and
					// picture already created are left as they are.
					Init("RGB", defwidth, defheight, ctrl);
                    return;
                }
            }
            else {
                Driver = GFXDriver.DIB32;
                dib32 = new Turtle.PictureWinRGB(Math.Max(10, defwidth), Math.Max(10, defheight));
            }
        }

        private bool DetectValidOpenGL() {
			OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.Version);
			// The Version string is fetched and discarded; only the Renderer string is checked.
			var vendor = OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.Renderer);

			List<string> errors = new List<string>();
			// A renderer named "GDI Generic" is the Windows software implementation, so no
			// extension check is done for it.
			if (vendor.ToUpperInvariant().Contains("GDI GENERIC")) {
				errors.Add("GL Driver");
			}
			else {
				var exts = OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.Extensions);
				// The extension list is space-separated, and the dictionary serves as a set, so
				// repeated names are harmless.
				var spl = exts.Split(' ');
				var dict = new Dictionary<string, bool>();
				foreach(var a in spl) {
					dict[a] = true;
				}

				if (!dict.ContainsKey("GL_EXT_bgra")) {
					errors.Add("GL_EXT_bgra");
				}

				if (!dict.ContainsKey("GL_ARB_debug_output")) {
					errors.Add("GL_ARB_debug_output");
				}
			}

			// All missing capabilities are reported in one box, such as "GL_EXT_bgra,
			// GL_ARB_debug_output", before false is returned.
			if (errors.Count>0) {
					System.Windows.Forms.MessageBox.Show("The CAD will be unable to render the OpenGL display because the following required capabilities are not available: "
					+ string.Join(", ", errors) 
					, "OpenGL 3D Display Unavailable"
					, System.Windows.Forms.MessageBoxButtons.OK
					, System.Windows.Forms.MessageBoxIcon.Error);
				
				return false;
			}
			
            return true;
        }

        /// <summary>
        /// None has no case here and reaches the exception.
        /// </summary>
        public Turtle.Painter CreateDisplayPainter() {
            switch (Driver) {
                case GFXDriver.GDIPlus: return new Turtle.PainterGDIPlus(gdipic);
                case GFXDriver.RGB: return new Turtle.PainterWinRGB(rgbpic);
                case GFXDriver.DIB32: return new Turtle.PainterWinRGB(dib32);
                case GFXDriver.OpenGL:
                    // The GL context is made current first so the new painter's calls go to this
                    // context.
                    glcontext.MakeCurrent();
                    return new Turtle.PainterOpenGL(glcontext);

                case GFXDriver.OpenTK:
                    var info = OpenTK.Platform.Utilities.CreateWindowsWindowInfo(control.Handle);
                    tkcontext.MakeCurrent(info);
                    return new Turtle.PainterOpenTK(tkcontext, control);
            }

            throw new Exception("Internal error");
        }

        internal void Flip(Turtle.Painter backpainter, int x1, int y1, int x2, int y2) {
            // Bounds are inclusive, so x1 = 0 and x2 = 99 give a width of 100.
            int w = ((x2 - x1) + 1);
            int h = ((y2 - y1) + 1);

            switch (Driver) {
            
                case GFXDriver.DIB32: {
                        using (Turtle.Painter painter=new Turtle.PainterGDIPlus(this.control)) {
                            // Copies the same rectangle from the offscreen picture to the same
                            // place on the control, using a short-lived GDI+ painter disposed
                            // after each blit.
                            painter.Blit(dib32, x1, y1, w, h, x1, y1, w, h);
                        }
                        break;
                    }
            
                case GFXDriver.GDIPlus: {
                        using (Turtle.Painter painter=new Turtle.PainterGDIPlus(this.control)) {
                            painter.Blit(gdipic, x1, y1, w, h, x1, y1, w, h);
                        }
                        break;
                    }

                case GFXDriver.RGB: { 
                        using (Turtle.Painter painter=new Turtle.PainterGDIPlus(this.control)) {
                            painter.Blit(rgbpic, x1, y1, w, h, x1, y1, w, h);
                        }
                        break;
                    }

                // GL backends draw straight to the context, so presenting means flushing the
                // painter that did the drawing.
                case GFXDriver.OpenGL: 
                        backpainter.Flush();
                        break;
                
                case GFXDriver.OpenTK:
                    var info = OpenTK.Platform.Utilities.CreateWindowsWindowInfo(control.Handle);
                    // The OpenTK context is made current on the control's window again before
                    // flushing.
                    tkcontext.MakeCurrent(info);

                        backpainter.Flush();
                break;
            }
        }

        /// <summary>
        /// Each branch disposes the old picture and creates a blank one of the new clamped size, so
        /// earlier contents are not kept.
        /// </summary>
        internal void Resize(int w, int h) {
            switch (Driver) {
                case GFXDriver.DIB32:
                    if (dib32!=null) {
                        dib32.Dispose();
                    }
                    dib32 = new Turtle.PictureWinRGB(Math.Max(10, w), Math.Max(10, h));
                    break;
                case GFXDriver.GDIPlus:
                    if (gdipic!=null) {
                        gdipic.Dispose();
                    }
                    gdipic = new Turtle.PictureGDIPlus(Math.Max(10, w), Math.Max(10, h));
                    break;
                case GFXDriver.RGB:
                    if (rgbpic!=null) {
                        rgbpic.Dispose();
                    }
                    rgbpic = new Turtle.PictureWinRGB(Math.Max(10, w), Math.Max(10, h));
                    break;
                case GFXDriver.OpenGL:
                    glcontext.MakeCurrent();
                    if (glpic!=null) {
                        glpic.Dispose();
                    }
                    glpic = new Turtle.PictureOpenGL(Math.Max(10, w), Math.Max(10, h));
                    break;
                case GFXDriver.OpenTK:
                    var info = OpenTK.Platform.Utilities.CreateWindowsWindowInfo(control.Handle);
                    tkcontext.MakeCurrent(info);
                    if (tkpic!=null) {
                        tkpic.Dispose();
                    }
                    tkpic = new Turtle.PictureOpenTK(Math.Max(10, w), Math.Max(10, h));
                    break;
            }
        }

        public bool IsOpenGL {
            get {
                return (Driver==GFXDriver.OpenGL) || (Driver==GFXDriver.OpenTK);
            }
        }

        /// <summary>
        /// Creates and disposes a painter just to read Info, so it throws for None just as
        /// CreateDisplayPainter does.
        /// </summary>
        public string GetInfo() {
            string info;
            using (Turtle.Painter painter=CreateDisplayPainter()) {
                info = painter.Info;
            }
            return info;
        }

        public string DriverString {
            get {
                // Gives the enum name, such as "DIB32", or "None" before Init.
                return Driver.ToString();
            }
        }

    }
}
