/*
 * Exposes OpenGL through a static partial GL class: the integer values that GL expects for its
 * enum arguments, fixed-function entry points imported from opengl32.dll, and buffer-object
 * functions looked up through WGL.wglGetProcAddress at each call. Nothing is cached between calls,
 * so every call goes straight to the driver for whichever context is current on the thread.
 * GenTexture and DeleteTexture wrap the array-based texture calls for a single name and keep the
 * static debug dictionary in step with the names they hand out and take back.
 */
namespace Turtle.OpenGL {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Security;
	
	/// <summary>
	/// Direct imports from opengl32.dll, the buffer calls through wglGetProcAddress. Every call
	/// acts on the context current on the calling thread, so MakeCurrent must come first.
	/// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each call.
	/// </summary>
	public static partial class GL    {    	
		#region OPENGL32.DLL

		/// <summary>
		/// Every DllImport below shares this name; the runtime loads the DLL on the first call that
		/// uses it.
		/// </summary>
		const string module = "opengl32.dll";
    	
		/// <summary>
		/// Primitive modes for Begin, DrawArrays and DrawElements; GL_QUADS, GL_QUAD_STRIP and
		/// GL_POLYGON exist only in the fixed-function pipeline.
		/// </summary>
		public const int GL_POINTS = 0x0000;
		public const int GL_LINES = 0x0001;
		public const int GL_LINE_LOOP = 0x0002;
		public const int GL_LINE_STRIP = 0x0003;
		public const int GL_TRIANGLES = 0x0004;
		public const int GL_TRIANGLE_STRIP = 0x0005;
		public const int GL_TRIANGLE_FAN = 0x0006;
		public const int GL_QUADS = 0x0007;
		public const int GL_QUAD_STRIP = 0x0008;
		public const int GL_POLYGON = 0x0009;
		/// <summary>
		/// Capabilities for Enable, Disable and IsEnabled; each stays set until changed, and it
		/// applies to the context current at the time of the call.
		/// </summary>
		public const int GL_BLEND = 0x0BE2;		
		public const int GL_TEXTURE_2D = 0x0DE1;
		public const int GL_LINE_STIPPLE = 0x0B24;
		public const int GL_STENCIL_TEST = 0x0B90;
		public const int GL_CULL_FACE = 0x0B44;
		public const int GL_SCISSOR_TEST = 0x0C11;
		public const int GL_POLYGON_STIPPLE = 0x0B42;
		public const int GL_INDEX_LOGIC_OP = 0x0BF1;
		public const int GL_COLOR_LOGIC_OP = 0x0BF2;
		public const int GL_LINE_SMOOTH = 0x0B20;
		public const int GL_POLYGON_SMOOTH = 0x0B41;
		public const int GL_DEPTH_TEST = 0x0B71;	
		public const int GL_MULTISAMPLE = 0x809D;
		
		/// <summary>
		/// Parameter names for PixelStorei and GetInteger. With the default unpack alignment of 4,
		/// a 5-pixel RGB row of 15 bytes is read as 16, so tightly packed data needs
		/// PixelStorei(GL_UNPACK_ALIGNMENT, 1).
		/// </summary>
		public const int GL_UNPACK_ALIGNMENT = 0x0CF5;
		public const int GL_PACK_ALIGNMENT = 0x0D05;
		public const int GL_FRAMEBUFFER_BINDING = 0x8CA6;
		public const int GL_STENCIL_BITS = 0x0D57;
		public const int GL_SAMPLES = 0x80A9;

		/// <summary>
		/// Names for GetString, whose returned pointer refers to a string owned by the driver; read
		/// it with Marshal.PtrToStringAnsi and never free it.
		/// </summary>
		public const int GL_VENDOR = 0x1F00;
		public const int GL_RENDERER = 0x1F01;
		public const int GL_VERSION = 0x1F02;
		public const int GL_EXTENSIONS = 0x1F03;

		public const int GL_RGB = 0x1907;
		public const int GL_RGBA = 0x1908;

		/// <summary>
		/// Element types for pixel data, vertex arrays and index arrays.
		/// </summary>
		public const int GL_BYTE = 0x1400;
		public const int GL_UNSIGNED_BYTE = 0x1401;
		public const int GL_SHORT  = 0x1402;
		public const int GL_UNSIGNED_SHORT = 0x1403;
		public const int GL_INT  = 0x1404;
		public const int GL_UNSIGNED_INT = 0x1405;
		public const int GL_FLOAT  = 0x1406;
		public const int GL_2_BYTES = 0x1407;
		public const int GL_3_BYTES = 0x1408;
		public const int GL_4_BYTES = 0x1409;
		public const int GL_DOUBLE = 0x140A;

		/// <summary>
		/// Parameter names for TexParameteri, and below them the values it accepts for filtering
		/// and wrapping.
		/// </summary>
		public const int GL_TEXTURE_MIN_FILTER = 0x2801;
		public const int GL_TEXTURE_MAG_FILTER = 0x2800;
		public const int GL_TEXTURE_WRAP_S = 0x2802;
		public const int GL_TEXTURE_WRAP_T = 0x2803;

		public const int GL_NEAREST  = 0x2600;
		public const int GL_LINEAR   = 0x2601;
		public const int GL_REPEAT   = 0x2901;
		public const int GL_CLAMP_TO_EDGE = 0x812F;
		
		/// <summary>
		/// With BlendFunc(GL_SRC_ALPHA, GL_ONE_MINUS_SRC_ALPHA) the result is src*a + dst*(1-a); a
		/// source of 1 with alpha 0.25 over a destination of 0 gives 0.25.
		/// </summary>
		public const int GL_SRC_ALPHA = 0x0302;
		public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;

		/// <summary>
		/// Bits that are ORed into the Clear mask; GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT is
		/// 0x4100.
		/// </summary>
		public const int GL_COLOR_BUFFER_BIT = 0x00004000;
		public const int GL_DEPTH_BUFFER_BIT = 0x00000100;
		public const int GL_ACCUM_BUFFER_BIT = 0x00000200;
		public const int GL_STENCIL_BUFFER_BIT = 0x00000400;

		/// <summary>
		/// GetError returns and clears one recorded error per call, so draining all of them means
		/// calling it until it returns GL_NO_ERROR.
		/// </summary>
		public const int GL_NO_ERROR = 0x0000;
		public const int GL_INVALID_ENUM = 0x0500;
		public const int GL_INVALID_VALUE = 0x0501;
		public const int GL_INVALID_OPERATION = 0x0502;
		public const int GL_STACK_OVERFLOW = 0x0503;
		public const int GL_STACK_UNDERFLOW = 0x0504;
		public const int GL_OUT_OF_MEMORY = 0x0505;

		/// <summary>
		/// Comparison functions for StencilFunc.
		/// </summary>
		public const int GL_NEVER = 0x0200;
		public const int GL_LESS = 0x0201;
		public const int GL_EQUAL = 0x0202;
		public const int GL_LEQUAL = 0x0203;
		public const int GL_GREATER = 0x0204;
		public const int GL_NOTEQUAL = 0x0205;
		public const int GL_GEQUAL = 0x0206;
		public const int GL_ALWAYS = 0x0207;

		/// <summary>
		/// Stencil actions for StencilOp; GL_ZERO is 0, the same value as GL_NONE and GL_POINTS.
		/// </summary>
		public const int GL_KEEP  = 0x1E00;
		public const int GL_ZERO  = 0;
		public const int GL_REPLACE = 0x1E01;
		public const int GL_INCR  = 0x1E02;
		public const int GL_INCR_WRAP = 0x8507;
		public const int GL_DECR  = 0x1E03;
		public const int GL_DECR_WRAP = 0x8508;
		public const int GL_INVERT  = 0x150A;		

		/// <summary>
		/// Targets for MatrixMode; LoadIdentity, Ortho, Translate, Scale and LoadMatrix then act on
		/// the stack chosen there.
		/// </summary>
		public const int GL_MODELVIEW = 0x1700;
		public const int GL_PROJECTION = 0x1701;
		public const int GL_TEXTURE = 0x1702;

		/// <summary>
		/// Opcodes for LogicOp, which take effect only while GL_COLOR_LOGIC_OP is enabled; drawing
		/// the same pixels twice with GL_XOR restores what was there before.
		/// </summary>
		public const int GL_CLEAR = 0x1500;
		public const int GL_AND = 0x1501;
		public const int GL_AND_REVERSE = 0x1502;
		public const int GL_COPY = 0x1503;
		public const int GL_AND_INVERTED = 0x1504;
		public const int GL_NOOP = 0x1505;
		public const int GL_XOR = 0x1506;
		public const int GL_OR = 0x1507;
		public const int GL_NOR = 0x1508;
		public const int GL_EQUIV = 0x1509;
		public const int GL_OR_REVERSE = 0x150B;
		public const int GL_COPY_INVERTED = 0x150C;
		public const int GL_OR_INVERTED = 0x150D;
		public const int GL_NAND = 0x150E;
		public const int GL_SET = 0x150F;
		
		public const int GL_NONE = 0;	
		            
		/// <summary>
		/// Buffer names for DrawBuffer and ReadBuffer.
		/// </summary>
		public const int GL_FRONT_LEFT    = 0x0400;
		public const int GL_FRONT_RIGHT   = 0x0401;
		public const int GL_BACK_LEFT     = 0x0402;
		public const int GL_BACK_RIGHT    = 0x0403;
		public const int GL_FRONT      = 0x0404;
		public const int GL_BACK      = 0x0405;
		public const int GL_LEFT      = 0x0406;
		public const int GL_RIGHT      = 0x0407;
		public const int GL_FRONT_AND_BACK   = 0x0408;
		public const int GL_AUX0      = 0x0409;
		public const int GL_AUX1      = 0x040A;
		public const int GL_AUX2      = 0x040B;
		public const int GL_AUX3      = 0x040C;

		/// <summary>
		/// Hint targets and modes for Hint; the driver is free to ignore any of them.
		/// </summary>
		public const int GL_PERSPECTIVE_CORRECTION_HINT   = 0x0C50;
		public const int GL_POINT_SMOOTH_HINT  = 0x0C51;
		public const int GL_LINE_SMOOTH_HINT  = 0x0C52;
		public const int GL_POLYGON_SMOOTH_HINT  = 0x0C53;
		public const int GL_FOG_HINT  = 0x0C54;
		public const int GL_DONT_CARE = 0x1100;
		public const int GL_FASTEST = 0x1101;
		public const int GL_NICEST = 0x1102;
		public const int GL_COLOR = 0x1800;

		/// <summary>
		/// The first six values are client arrays for EnableClientState; the targets after them are
		/// for BindBuffer.
		/// </summary>
		public const int GL_VERTEX_ARRAY = 0x8074;
		public const int GL_NORMAL_ARRAY = 0x8075;
		public const int GL_COLOR_ARRAY = 0x8076;
		public const int GL_INDEX_ARRAY = 0x8077;
		public const int GL_TEXTURE_COORD_ARRAY = 0x8078;
		public const int GL_EDGE_FLAG_ARRAY = 0x8079;
		public const int GL_ARRAY_BUFFER = 0x8892;
		public const int GL_ELEMENT_ARRAY_BUFFER = 0x8893;
		public const int GL_PIXEL_PACK_BUFFER = 0x88EB;
		public const int GL_PIXEL_UNPACK_BUFFER = 0x88EC;
		public const int GL_UNIFORM_BUFFER = 0x8A11;
		public const int GL_TEXTURE_BUFFER = 0x8C2A;
		public const int GL_TRANSFORM_FEEDBACK_BUFFER = 0x8C8E;
		public const int GL_COPY_READ_BUFFER = 0x8F36;
		public const int GL_DRAW_INDIRECT_BUFFER = 0x8F3F;
		public const int GL_SHADER_STORAGE_BUFFER = 0x90D2;
		public const int GL_DISPATCH_INDIRECT_BUFFER = 0x90EE;
		public const int GL_QUERY_BUFFER = 0x9192;
		public const int GL_ATOMIC_COUNTER_BUFFER = 0x92C0;
		
		/* Buffer Usage */
		public const int GL_STREAM_DRAW = 0x88E0;
		/// <summary>
		/// Usage hints for the last argument of BufferData; they guide where the driver keeps the
		/// data but do not restrict later reads or writes.
		/// </summary>
		public const int GL_STREAM_READ = 0x88E1;
		public const int GL_STREAM_COPY = 0x88E2;
		public const int GL_STATIC_DRAW = 0x88E4;
		public const int GL_STATIC_READ = 0x88E5;
		public const int GL_STATIC_COPY = 0x88E6;
		public const int GL_DYNAMIC_DRAW = 0x88E8;
		public const int GL_DYNAMIC_READ = 0x88E9;
		public const int GL_DYNAMIC_COPY = 0x88EA;

		/// <summary>
		/// This applies only while GL_LINE_STIPPLE is enabled. Bits of the pattern are read from
		/// the low bit up, each repeated factor times, so factor 2 with 0x00FF draws 16 pixels on
		/// and then 16 off.
		/// </summary>
		[DllImport(module, EntryPoint = "glLineStipple")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void LineStipple(int factor, ushort pattern);

		/// <summary>
		/// C# overload resolution picks the entry point from the argument types: double arguments
		/// reach glVertex2d and int literals reach glVertex2i. Each call must sit between Begin and
		/// End.
		/// </summary>
		[DllImport(module, EntryPoint = "glVertex2d")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Vertex2(double x, double y);

		[DllImport(module, EntryPoint = "glVertex2f")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Vertex2(float x, float y);

		[DllImport(module, EntryPoint = "glVertex2i")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Vertex2(int x, int y);

		/// <summary>
		/// This sets the current texture coordinate, which the next vertex takes, so it must be
		/// called before that vertex rather than after it.
		/// </summary>
		[DllImport(module, EntryPoint = "glTexCoord2d")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void TexCoord2(double x, double y);

		/// <summary>
		/// This closes the primitive opened by Begin; without it, later state calls fail with
		/// GL_INVALID_OPERATION.
		/// </summary>
		[DllImport(module, EntryPoint = "glEnd")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void End();

		/// <summary>
		/// Between Begin and End only vertex, colour and texture-coordinate calls are allowed; even
		/// GetError there raises GL_INVALID_OPERATION.
		/// </summary>
		[DllImport(module, EntryPoint = "glBegin")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Begin(int mode);

		[DllImport(module, EntryPoint = "glEnable")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Enable(int cap);

		[DllImport(module, EntryPoint = "glDisable")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Disable(int cap);

		/// <summary>
		/// Components run from 0 to 1, and the colour sticks to every later vertex until it is
		/// changed.
		/// </summary>
		[DllImport(module, EntryPoint = "glColor4f")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Color4(float r, float g, float b, float a);

		/// <summary>
		/// Texture 0 unbinds the target; later texture calls act on whichever name is bound here.
		/// </summary>
		[DllImport(module, EntryPoint = "glBindTexture")]
		[SuppressUnmanagedCodeSecurity]
        public static extern void BindTexture(int target, uint texture);

		[DllImport(module, EntryPoint = "glPixelStorei")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void PixelStorei(int pname, int param);

		/// <summary>
		/// The out parameter gives room for one name only, so callers pass n = 1, as GenTexture
		/// does.
		/// </summary>
		[DllImport(module, EntryPoint = "glGenTextures")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void GenTextures(int n, out uint textures);

		/// <summary>
		/// The single out int fits only parameter names that return one integer, such as
		/// GL_STENCIL_BITS or GL_SAMPLES. Constant int arguments convert to uint implicitly, but
		/// int variables need a cast.
		/// </summary>
		[DllImport(module, EntryPoint = "glGetIntegerv")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void GetInteger(uint pname, out int pars);

		/// <summary>
		/// Names of 0 and names that were never generated are silently ignored by GL.
		/// </summary>
		[DllImport(module, EntryPoint = "glDeleteTextures")]
		[SuppressUnmanagedCodeSecurity]
        public static extern void DeleteTextures(int n, uint[] textures);

		/// <summary>
		/// The result is IntPtr.Zero when no context is current.
		/// </summary>
		[DllImport(module, EntryPoint = "glGetString")]
		[SuppressUnmanagedCodeSecurity]
		public static extern IntPtr GetString(int stringname);
		
		/// <summary>
		/// This overload takes unmanaged memory, or IntPtr.Zero to reserve storage for the texture
		/// without uploading any pixels.
		/// </summary>
		[DllImport(module, EntryPoint = "glTexImage2D")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void TexImage2D(int target,int level, int internalFormat, int width,int height,int border,
					 				int format, int type, IntPtr pixels);

		/// <summary>
		/// Pass ref array[0] here; the interop layer pins the managed array for the duration of the
		/// call. Rows are read bottom-up with GL_UNPACK_ALIGNMENT padding.
		/// </summary>
		[DllImport(module, EntryPoint = "glTexImage2D")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void TexImage2D(int target,int level, int internalFormat, int width,int height,int border,
					 				int format, int type, ref byte pixels);

		
		/// <summary>
		/// This acts on the texture currently bound to target.
		/// </summary>
		[DllImport(module, EntryPoint = "glTexParameteri")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void TexParameteri(int target, int pname, int param);

		/// <summary>
		/// This copies from the current read buffer into the bound texture, and the rectangle must
		/// fit inside the texture.
		/// </summary>
		[DllImport(module, EntryPoint = "glCopyTexSubImage2D")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void CopyTexSubImage2D(int target,int level,int xoffset,int yoffset,int x,int y,int width,int height);

		/// <summary>
		/// This only sets the colour; nothing changes until Clear is called with
		/// GL_COLOR_BUFFER_BIT.
		/// </summary>
		[DllImport(module, EntryPoint = "glClearColor")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void ClearColor(float red, float green, float blue, float alpha);

		[DllImport(module, EntryPoint = "glBlendFunc")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void BlendFunc(int sfactor, int dfactor);

		/// <summary>
		/// The origin is the bottom-left corner of the window, whereas GDI client rectangles start
		/// at the top left.
		/// </summary>
		[DllImport(module, EntryPoint = "glViewport")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Viewport(int x, int y, int width, int height);

		[DllImport(module, EntryPoint = "glLoadIdentity")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void LoadIdentity();

		/// <summary>
		/// Ortho multiplies the current matrix, so calling LoadIdentity first avoids compounding.
		/// Ortho(0, 800, 0, 600, -1, 1) maps x = 400 to 0 in normalized coordinates.
		/// </summary>
		[DllImport(module, EntryPoint = "glOrtho")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Ortho(double left, double right, double bottom, double top, double near_val, double far_val);
				
		/// <summary>
		/// Translate and Scale multiply onto the current matrix, so the transform issued last is
		/// applied to vertices first.
		/// </summary>
		[DllImport(module, EntryPoint = "glTranslated")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Translate(double x, double y, double z);

		[DllImport(module, EntryPoint = "glScaled")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Scale(double x, double y, double z);

		[DllImport(module, EntryPoint = "glClear")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Clear(int mask);
		
		[DllImport(module, EntryPoint = "glGetError")]
		[SuppressUnmanagedCodeSecurity]
		public static extern int GetError();

		/// <summary>
		/// The test passes when (refval &amp; mask) compares true against (stencil &amp; mask);
		/// GL_EQUAL with refval 1 and mask 0xFF draws only where the stencil holds 1.
		/// </summary>
		[DllImport(module, EntryPoint = "glStencilFunc")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void StencilFunc (int func, int refval, uint mask);

		/// <summary>
		/// The three actions apply when the stencil test fails, when it passes but the depth test
		/// fails, and when both pass.
		/// </summary>
		[DllImport(module, EntryPoint = "glStencilOp")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void StencilOp (int fail, int zfail, int zpass);
		
		/// <summary>
		/// With all four set to false, drawing changes only the stencil and depth buffers.
		/// </summary>
		[DllImport(module, EntryPoint = "glColorMask")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void ColorMask (bool red, bool green, bool blue, bool alpha);

		/// <summary>
		/// This applies only while GL_SCISSOR_TEST is enabled, with the origin at the bottom left.
		/// </summary>
		[DllImport(module, EntryPoint = "glScissor")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Scissor (int x, int y, int width, int height);

		[DllImport(module, EntryPoint = "glMatrixMode")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void MatrixMode (int mode);

		/// <summary>
		/// img must hold width * height * components bytes for the level, padded per
		/// GL_PACK_ALIGNMENT.
		/// </summary>
		[DllImport(module, EntryPoint = "glGetTexImage")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void GetTexImage (int target, int level, int format, int type, ref byte img);

		/// <summary>
		/// GLboolean is a single byte, and the default bool marshaling would read four.
		/// </summary>
		[DllImport(module, EntryPoint = "glIsEnabled")]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IsEnabled (int cap);

		/// <summary>
		/// The matrix is 16 doubles in column-major order and replaces the current matrix rather
		/// than multiplying onto it.
		/// </summary>
		[DllImport(module, EntryPoint = "glLoadMatrixd")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void LoadMatrix ([In]double[] matrix);

		/// <summary>
		/// The pattern is a 32 by 32 bit mask, which is 128 bytes, and it applies only while
		/// GL_POLYGON_STIPPLE is enabled.
		/// </summary>
		[DllImport(module, EntryPoint = "glPolygonStipple")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void PolygonStipple ([In]byte[] pattern);
		
		[DllImport(module, EntryPoint = "glLogicOp")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void LogicOp (int opcode);
				
		/// <summary>
		/// Drawing to GL_BACK shows only after SwapBuffers, while GL_FRONT draws straight onto the
		/// visible buffer.
		/// </summary>
		[DllImport(module, EntryPoint = "glDrawBuffer")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void DrawBuffer (int mode);

		[DllImport(module, EntryPoint = "glReadBuffer")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void ReadBuffer (int mode);
		
		[DllImport(module, EntryPoint = "glFlush")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void Flush ();

		[DllImport(module, EntryPoint = "glHint")]
	    [SuppressUnmanagedCodeSecurity]
		public static extern void Hint (int hint_target, int hint_mode);

		/// <summary>
		/// Rows come back bottom-up, and data must hold the whole rectangle padded per
		/// GL_PACK_ALIGNMENT.
		/// </summary>
		[DllImport(module, EntryPoint = "glReadPixels")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void ReadPixels ( int x, int y, int width, int height, int format, int type, ref byte data);

		/// <summary>
		/// The copy lands at the raster position set by RasterPos; type is GL_COLOR for pixel
		/// colours.
		/// </summary>
		[DllImport(module, EntryPoint = "glCopyPixels")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void CopyPixels( int x, int y, int width, int height, int type);

		[DllImport(module, EntryPoint = "glRasterPos2i")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void RasterPos(int x, int y);

		[DllImport(module, EntryPoint = "glEnableClientState")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void EnableClientState(int cap);

		[DllImport(module, EntryPoint = "glDisableClientState")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void DisableClientState(int cap);
		
		/// <summary>
		/// With a buffer bound to GL_ARRAY_BUFFER, pointer is a byte offset into it; otherwise the
		/// client memory must stay pinned until the draw call. A size of 2 with GL_FLOAT and stride
		/// 0 gives 8 bytes per vertex.
		/// </summary>
		[DllImport(module, EntryPoint = "glVertexPointer")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void VertexPointer(int size, int type, int stride, IntPtr pointer);

		/// <summary>
		/// This reads count vertices starting at index first from each enabled client array.
		/// </summary>
		[DllImport(module, EntryPoint = "glDrawArrays")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void DrawArrays(int mode, int first, int count);

		/// <summary>
		/// The buffer calls are OpenGL 1.5, which opengl32.dll does not export: their addresses
		/// come from the current context's driver through wglGetProcAddress.
		/// </summary>
		static T Proc<T>(string name)
		{
			// The lookup runs on every call. wglGetProcAddress returns zero with no current
			// context or for an unsupported name, and GetDelegateForFunctionPointer throws on a
			// zero pointer.
			return Marshal.GetDelegateForFunctionPointer<T>(WGL.wglGetProcAddress(name));
		}

		/// <summary>
		/// Delegates for native function pointers use the platform's default calling convention,
		/// which is stdcall on 32-bit Windows and matches the GL entry points.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		delegate void BindBufferProc(int target, int bufferid);
		public static void BindBuffer(int target, int bufferid) { Proc<BindBufferProc>("glBindBuffer")(target, bufferid); }

		[SuppressUnmanagedCodeSecurity]
		delegate void BufferDataProc(int target, int size, ref float data, int usage);
		/// <summary>
		/// size is in bytes, so 100 floats is 400; pass ref array[0] for the first element.
		/// </summary>
		public static void BufferData(int target, int size, ref float data, int usage) { Proc<BufferDataProc>("glBufferData")(target, size, ref data, usage); }

		[SuppressUnmanagedCodeSecurity]
		delegate void GenBuffersProc(int n, [Out]int[] buffers);
		/// <summary>
		/// The driver writes n names into buffers, so the array needs at least n slots.
		/// </summary>
		public static void GenBuffers(int n, [Out]int[] buffers) { Proc<GenBuffersProc>("glGenBuffers")(n, buffers); }

		[SuppressUnmanagedCodeSecurity]
		delegate void DeleteBuffersProc(int n, [In]int[] buffers);
		public static void DeleteBuffers(int n, [In]int[] buffers) { Proc<DeleteBuffersProc>("glDeleteBuffers")(n, buffers); }

		/// <summary>
		/// indices is a byte offset into the buffer bound to GL_ELEMENT_ARRAY_BUFFER, or a pinned
		/// pointer when no buffer is bound.
		/// </summary>
		[DllImport(module, EntryPoint = "glDrawElements")]
		[SuppressUnmanagedCodeSecurity]
		public static extern void DrawElements(int mode, int count, int elementtype, IntPtr indices);

		
        /// <summary>
        /// Keys are texture names handed out by GenTexture and not yet passed to DeleteTexture;
        /// every value stored is true.
        /// </summary>
        static Dictionary<uint, bool> debug = new Dictionary<uint, bool>();
		public static uint GenTexture()
		{
            uint[] textures = new uint[1];
			// The name is written straight into the array slot and then recorded in debug before
			// it is returned.
			GenTextures(1, out textures[0]);
            debug[textures[0]] = true;
            return textures[0];
		}

		public static void DeleteTexture(uint texture)
		{
			uint[] textures = new uint[1] {texture};
            // Remove returns false without error for a name that is not present, so deleting twice
            // leaves the dictionary unchanged.
            debug.Remove(texture);
            DeleteTextures(1, textures);
		}
		
		#endregion
    }
}
