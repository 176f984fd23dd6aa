/*
 * Adds overloads that take the typed enums and forward to the int-taking calls of the same name by
 * a cast. Callers get named values, and passing a plain int still reaches the raw call.
 */
namespace Turtle.OpenGL
{
    /// <summary>The opengl32 calls taking the typed names of the enums beside this file.</summary>
    public static partial class GL
    {
        public static void Begin(BeginMode mode) { Begin((int)mode); }
        public static void Enable(EnableCap cap) { Enable((int)cap); }
        public static void Disable(EnableCap cap) { Disable((int)cap); }
        public static bool IsEnabled(EnableCap cap) { return IsEnabled((int)cap); }
        public static void MatrixMode(MatrixMode mode) { MatrixMode((int)mode); }
        public static void StencilFunc(StencilFunction func, int refval, uint mask) { StencilFunc((int)func, refval, mask); }
        /// <summary>
        /// The three actions are cast one by one, keeping the fail, depth-fail, depth-pass order.
        /// </summary>
        public static void StencilOp(StencilOp fail, StencilOp zfail, StencilOp zpass) { StencilOp((int)fail, (int)zfail, (int)zpass); }
        public static void BindTexture(TextureTarget target, uint texture) { BindTexture((int)target, texture); }
        public static void CopyTexSubImage2D(TextureTarget target, int level, int xoffset, int yoffset, int x, int y, int width, int height)
        {
            CopyTexSubImage2D((int)target, level, xoffset, yoffset, x, y, width, height);
        }
        public static void Clear(ClearBufferMask mask) { Clear((int)mask); }
        /// <summary>
        /// data is passed by ref as the first byte of the caller's buffer, and that buffer must
        /// hold width times height pixels in the chosen format.
        /// </summary>
        public static void ReadPixels(int x, int y, int width, int height, PixelFormat format, PixelType type, ref byte data)
        {
            ReadPixels(x, y, width, height, (int)format, (int)type, ref data);
        }
        public static void BlendFunc(BlendingFactorSrc sfactor, BlendingFactorDest dfactor) { BlendFunc((int)sfactor, (int)dfactor); }
        public static void Hint(HintTarget target, HintMode mode) { Hint((int)target, (int)mode); }
        public static void DrawBuffer(DrawBufferMode mode) { DrawBuffer((int)mode); }
        public static void ReadBuffer(ReadBufferMode mode) { ReadBuffer((int)mode); }
        public static System.IntPtr GetString(StringName name) { return GetString((int)name); }
        /// <summary>The pattern's 16 bits, given as an unsigned literal.</summary>
        public static void LineStipple(int factor, uint pattern) { LineStipple(factor, (ushort)pattern); }
    }
}
