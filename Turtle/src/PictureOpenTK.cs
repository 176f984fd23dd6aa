/*
 * Does the same as PictureOpenGL through OpenTK's bindings. It uses the same power-of-two texture
 * size and RGBA bytes, built by PictureOpenGL's helpers, the same cached filter mode and the same
 * readback of the lower-left corner.
 */
using OpenTK.Graphics.OpenGL;

namespace Turtle
{
    /// <summary>
    /// A picture held in an OpenGL texture through OpenTK, sized up to powers of two with the
    /// picture in the lower-left corner. Needs the painter's context current.
    /// </summary>
    public class PictureOpenTK : Picture
    {
        private readonly int width, height;
        public readonly int TextureWidth, TextureHeight;
        /// <summary>
        /// Stays 0 when the constructor does not upload, since nothing here creates a texture
        /// later. Dispose deletes only a nonzero ID and then resets it.
        /// </summary>
        public int TextureID;
        /// <summary>
        /// Null until the first UpdateFilterMode, which the upload path calls, so the first call
        /// always sets both filters.
        /// </summary>
        private bool? linear;

        public PictureOpenTK(int width, int height)
            : this(width, height, null, true)
        {
        }

        /// <summary>pixels: 0xRRGGBB, bottom row first, or null; upload: make the texture now.</summary>
        public PictureOpenTK(int width, int height, int[] pixels, bool upload)
        {
            this.width = width;
            this.height = height;
            TextureWidth = PictureOpenGL.NextPow2(width);
            TextureHeight = PictureOpenGL.NextPow2(height);
            if (upload)
            {
                byte[] data = PictureOpenGL.ToTextureBytes(pixels, width, height, TextureWidth, TextureHeight);
                TextureID = GL.GenTexture();
                GL.BindTexture(TextureTarget.Texture2D, TextureID);
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, TextureWidth, TextureHeight, 0, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, data);
                UpdateFilterMode(false);
            }
        }

        public void UpdateFilterMode(bool smooth)
        {
            if (linear == smooth)
                return;
            linear = smooth;
            GL.BindTexture(TextureTarget.Texture2D, TextureID);
            // The TextureMinFilter value is passed for the magnification filter too; Linear and
            // Nearest are the same GL constants for both.
            int mode = (int)(smooth ? TextureMinFilter.Linear : TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, mode);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, mode);
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        public override SoftPicture ToSoftPicture()
        {
            // The buffer holds the whole padded texture, since GetTexImage writes all of it. Rows
            // are then read with the texture's stride, and alpha is dropped.
            byte[] data = new byte[TextureWidth * TextureHeight * 4];
            GL.BindTexture(TextureTarget.Texture2D, TextureID);
            GL.GetTexImage(TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, data);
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
                GL.DeleteTexture(TextureID);
            TextureID = 0;
        }
    }
}
