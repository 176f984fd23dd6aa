/*
 * Keeps picture pixels in a GL texture whose sides are rounded up to powers of two. Construction
 * converts the 0xRRGGBB pixels to RGBA bytes, creates and fills the texture and sets nearest
 * filtering. ToSoftPicture reads the whole texture back and keeps only the picture's corner.
 * NextPow2 and ToTextureBytes are shared with PictureOpenTK.
 */
namespace Turtle
{
    /// <summary>
    /// A picture held in an OpenGL texture (opengl32 calls), sized up to powers of two; the
    /// picture sits in the texture's lower-left corner. Needs the painter's context current.
    /// </summary>
    public class PictureOpenGL : Picture
    {
        private readonly int width, height;
        public readonly int TextureWidth, TextureHeight;
        /// <summary>
        /// 0 means no texture. It stays 0 when the constructor is told not to upload, and Dispose
        /// resets it, so a second Dispose does nothing.
        /// </summary>
        public uint TextureID;
        /// <summary>
        /// Null until the first UpdateFilterMode, so that call always sets the texture parameters;
        /// later calls with the same value return at once.
        /// </summary>
        private bool? linear;

        public PictureOpenGL(int width, int height)
            : this(width, height, null, true)
        {
        }

        /// <summary>pixels: 0xRRGGBB, bottom row first, or null for an undefined picture;
        /// upload: make the texture now.</summary>
        public PictureOpenGL(int width, int height, int[] pixels, bool upload)
        {
            this.width = width;
            this.height = height;
            TextureWidth = NextPow2(width);
            TextureHeight = NextPow2(height);
            if (upload)
                Upload(pixels);
        }

        internal static int NextPow2(int v)
        {
            // Doubles from 1 until it reaches v: 100 gives 128, 128 stays 128, and 0 or 1 give 1.
            int p = 1;
            while (p < v) p <<= 1;
            return p;
        }

        /// <summary>RGBA bytes of the texture: the pixels in its lower-left corner.</summary>
        internal static byte[] ToTextureBytes(int[] pixels, int width, int height, int tw, int th)
        {
            // Rows keep their order with a stride of tw, so for width 3 and tw 4 the pixel (2,1)
            // starts at byte (1 * 4 + 2) * 4 = 24. Padding, and the whole buffer when pixels is
            // null, stays zero, which is black with alpha 0; picture pixels get alpha 255.
            byte[] data = new byte[tw * th * 4];
            if (pixels == null)
                return data;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int c = pixels[y * width + x], i = (y * tw + x) * 4;
                    data[i] = GFXUtil.Red(c);
                    data[i + 1] = GFXUtil.Green(c);
                    data[i + 2] = GFXUtil.Blue(c);
                    data[i + 3] = 255;
                }
            return data;
        }

        private void Upload(int[] pixels)
        {
            byte[] data = ToTextureBytes(pixels, width, height, TextureWidth, TextureHeight);
            TextureID = OpenGL.GL.GenTexture();
            OpenGL.GL.BindTexture(OpenGL.GL.GL_TEXTURE_2D, TextureID);
            // The texture is bound first so that TexImage2D fills it, and ref data[0] hands over
            // the start of the byte array.
            OpenGL.GL.TexImage2D(OpenGL.GL.GL_TEXTURE_2D, 0, OpenGL.GL.GL_RGBA, TextureWidth, TextureHeight, 0, OpenGL.GL.GL_RGBA, OpenGL.GL.GL_UNSIGNED_BYTE, ref data[0]);
            UpdateFilterMode(false);
        }

        /// <summary>Linear filtering when smooth, else nearest pixel.</summary>
        public void UpdateFilterMode(bool smooth)
        {
            if (linear == smooth)
                return;
            linear = smooth;
            OpenGL.GL.BindTexture(OpenGL.GL.GL_TEXTURE_2D, TextureID);
            int mode = smooth ? OpenGL.GL.GL_LINEAR : OpenGL.GL.GL_NEAREST;
            OpenGL.GL.TexParameteri(OpenGL.GL.GL_TEXTURE_2D, OpenGL.GL.GL_TEXTURE_MIN_FILTER, mode);
            OpenGL.GL.TexParameteri(OpenGL.GL.GL_TEXTURE_2D, OpenGL.GL.GL_TEXTURE_MAG_FILTER, mode);
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        public override SoftPicture ToSoftPicture()
        {
            byte[] data = new byte[TextureWidth * TextureHeight * 4];
            OpenGL.GL.BindTexture(OpenGL.GL.GL_TEXTURE_2D, TextureID);
            OpenGL.GL.GetTexImage(OpenGL.GL.GL_TEXTURE_2D, 0, OpenGL.GL.GL_RGBA, OpenGL.GL.GL_UNSIGNED_BYTE, ref data[0]);
            SoftPicture sp = new SoftPicture(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * TextureWidth + x) * 4;
                    sp.SetPixel(x, y, GFXUtil.EncodeRGB(data[i], data[i + 1], data[i + 2]));
                }
            return sp;
        }

        public override void Dispose()
        {
            if (TextureID != 0)
                OpenGL.GL.DeleteTexture(TextureID);
            TextureID = 0;
        }
    }
}
