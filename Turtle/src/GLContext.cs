using System;
using System.Drawing;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Linq;
using System.Windows.Forms;

namespace Turtle
{
    /// <summary>
    /// Abstract Interface for an OpenGL render context
    /// </summary>
    public abstract class GLContext : IDisposable
    {
        /// <summary>
        /// Initialize the OpenGL context from the view's window handle
        /// </summary>
        /// <param name="data">window handle</param>
        /// <returns>true=success, false=failure</returns>
        public abstract bool Init(System.IntPtr data);

        /// <summary>
        /// Close down the OpenGL object
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Release OpenGL resources and finalize the object
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Make the OpenGL context the active context
        /// </summary>
        /// <returns>true=success, false=failure</returns>
        public abstract bool MakeCurrent();

        /// <summary>
        /// The width of the OpenGL display window
        /// </summary>
        public abstract int Width
        {
            // Width and Height are read-only here; the implementation reports the current window
            // size.
            get;
        }

        /// <summary>
        /// The height of the OpenGL display window
        /// </summary>
        public abstract int Height
        {
            get;
        }

        /// <summary>
        /// The handle to the OpenGL's window
        /// </summary>
        public abstract System.IntPtr Handle
        {
            get;
        }

        /// <summary>
        /// Draws the back buffer to the screen.
        /// </summary>
        public abstract void SwapBuffers();

        /// <summary>
        /// Pixels per inch.  Zero=unknown
        /// </summary>
        public abstract float PixelsPerInch
        {
            // Callers that scale by this value must check for zero before dividing by it.
            get;
        }

        /// <summary>
        /// Create a graphics object that can be drawn in the window.
        /// Don't forget to call dispose when you're done!
        /// </summary>
        /// <returns></returns>
        public abstract Graphics CreateGraphics();
    }
}
