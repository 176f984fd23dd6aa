/*
 * Binds OpenGL to a Win32 window. The constructor runs Init, which takes the window's device
 * context, sets a double-buffered 24-bit RGBA pixel format on it and creates a WGL rendering
 * context. MakeCurrent must run on the drawing thread before any GL call, and SwapBuffers then
 * shows the back buffer. Close, which Dispose and the finalizer both call, deletes the context,
 * releases the device context and zeroes the handles. Width and Height query the client rectangle
 * on every read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Turtle.OpenGL
{
	public class GLContextWindows : Turtle.GLContext
	{
		public IntPtr HRC = IntPtr.Zero;
		public IntPtr HDC = IntPtr.Zero;
		public IntPtr HWND = IntPtr.Zero;

		public GLContextWindows(IntPtr hwnd)
		{
			Init(hwnd);
		}
		/// <summary>
		/// The finalizer releases the handles if Close was not called; because Close zeroes HWND, a
		/// second pass does nothing.
		/// </summary>
		~GLContextWindows()
		{
			Dispose();
		}
	  
		/// <summary>
		/// Init returns false at the first step that fails, but any handles obtained before that
		/// point stay in the fields, so Close still releases them.
		/// </summary>
		public override bool Init(IntPtr hwnd)
		{
			HWND = hwnd;
			// The result is not used; the P/Invoke call loads opengl32.dll into the process before
			// the pixel-format calls below run.
			GL.GetString(0);

			HDC = GDI.GetDC(hwnd);
			if (HDC == IntPtr.Zero)
			{
				return false;//cant create device context
			}
			//
			// Find a usable pixel format
			//        
			WGL.PIXELFORMATDESCRIPTOR pfd = new WGL.PIXELFORMATDESCRIPTOR();
			// The descriptor must carry its own size for ChoosePixelFormat and SetPixelFormat to
			// accept it.
			pfd.nSize = (ushort)Marshal.SizeOf(typeof(WGL.PIXELFORMATDESCRIPTOR));
			pfd.nVersion = 1;
			pfd.dwFlags = WGL.PFD_FLAGS.PFD_DOUBLEBUFFER | WGL.PFD_FLAGS.PFD_DRAW_TO_WINDOW | WGL.PFD_FLAGS.PFD_SUPPORT_OPENGL;
			pfd.iPixelType = WGL.PFD_PIXEL_TYPE.PFD_TYPE_RGBA;
			pfd.cColorBits = 24;
			pfd.iLayerType = WGL.PFD_LAYER_TYPES.PFD_MAIN_PLANE;
					
			// ChoosePixelFormat returns the 1-based index of the closest match, or 0 on failure. A
			// window's pixel format can be set only once.
			int pixel_format = WGL.ChoosePixelFormat(HDC, ref pfd);
			if (pixel_format <=0)
			{
				return false;//no supported pixel format
			}
	       
			//
			// Set the pixel format
			//
			if (!WGL.SetPixelFormat(HDC, pixel_format, ref pfd))
			{
				return false;
			}
	       
			//
			// Create the GL context
			//
			HRC = WGL.wglCreateContext(HDC);
			if (HRC == IntPtr.Zero)
			{
				//cant create hardware accel context
				return false;
			}
			return true;
	    
		}
		public override void Close()
		{
			// ReleaseDC needs the window the device context came from, so both releases depend on
			// HWND.
			if (HWND != IntPtr.Zero)
			{
				//delete HRC if exists
				if (HRC != IntPtr.Zero)
				{
					WGL.wglDeleteContext(HRC);
				}
				//delete HDC if exists
				if (HDC != IntPtr.Zero)
				{
					GDI.ReleaseDC(HWND, HDC);
				}

				HWND = IntPtr.Zero;
			}
			HRC = IntPtr.Zero;
			HDC = IntPtr.Zero;
		}
		public override bool MakeCurrent()
		{
			// A context is current on at most one thread at a time, and the binding lasts until
			// another call replaces it.
			bool bRes = WGL.wglMakeCurrent(HDC, HRC);
			if(!bRes)
				return false;//cant make current
			
			return true;
		}

		public override void Dispose()
		{
			Close();
		}

		public override int Width
		{
			get
			{
				RECT rect;
				GDI.GetClientRect(HWND, out rect);
				// Client rectangles start at 0,0, so Right - Left is the width in pixels.
				return rect.Right - rect.Left;
			}
		}
		public override int Height
		{
			get
			{
				RECT rect;
				GDI.GetClientRect(HWND, out rect);
				return rect.Bottom - rect.Top;
			}
		}
				
		public override void SwapBuffers()
		{
			WGL.SwapBuffers(HDC);
		}
			
		/// <summary>
		/// This holds from a successful wglCreateContext until Close zeroes HRC.
		/// </summary>
		public bool IsAlive
		{
			get
			{
				if (HRC != IntPtr.Zero)
					return true;
				return false;
			}
		}

		//return 0 if none is found
		public int FindPixelFormat(bool hardware_overlay)
		{
			WGL.PIXELFORMATDESCRIPTOR pfd = new WGL.PIXELFORMATDESCRIPTOR();
			int pfdsize = Marshal.SizeOf(pfd);
			pfd.nSize = (ushort)pfdsize;
			// With index 0 and size 0, DescribePixelFormat fills nothing and returns the highest
			// format index; formats are numbered from 1.
			int max_format = WGL.DescribePixelFormat(HDC, 0, 0,ref pfd);
			List<int> pixel_formats = new List<int>();
			for(int pixel_format = 1; pixel_format <= max_format; pixel_format++)
			{
				WGL.DescribePixelFormat(HDC, pixel_format, pfdsize, ref pfd);
				
				// This keeps only window-capable, OpenGL, double-buffered formats that have alpha
				// bits and at least 24 colour bits.
				if ((pfd.dwFlags & WGL.PFD_FLAGS.PFD_DRAW_TO_WINDOW)==0
					|| (pfd.dwFlags & WGL.PFD_FLAGS.PFD_SUPPORT_OPENGL)==0
					|| (pfd.dwFlags & WGL.PFD_FLAGS.PFD_DOUBLEBUFFER)==0
					|| pfd.cAlphaBits ==0
					|| pfd.cColorBits < 24)
					continue;
				
				if(hardware_overlay)
				{					
					//we need support for layered rendereing for overlay
					if ((pfd.dwFlags & WGL.PFD_FLAGS.PFD_SWAP_LAYER_BUFFERS) == 0
						|| pfd.bReserved== 0)
						continue;

					WGL.LAYERPLANEDESCRIPTOR lpd = new WGL.LAYERPLANEDESCRIPTOR();
					int lpdsize = Marshal.SizeOf(lpd);
					lpd.nSize = (ushort)lpdsize;
					WGL.wglDescribeLayerPlane(HDC, pixel_format, 1, (uint)lpdsize, ref lpd);                    
				}
				pixel_formats.Add(pixel_format);
			}
			if (pixel_formats.Count>0)
			{
				// The lowest-numbered format that passed is returned.
				return pixel_formats[0];
			}
			return 0;
		}
        
		public override IntPtr Handle
		{
			get	{	return HDC; }
		}

		public override Graphics CreateGraphics()
		{
			// The Graphics shares HDC, so it must be disposed before Close releases the device
			// context.
			return Graphics.FromHdc(HDC);
		}
		public override float PixelsPerInch
		{
			get
			{
				// This is the vertical dots per inch of the device context, 96 at 100% display
				// scaling.
				return GDI.GetDeviceCaps(HDC, GDI.DeviceCap.LOGPIXELSY); 
			}
		}
	}
}
