/*
 * Typed texture target for BindTexture and CopyTexSubImage2D, two-dimensional only.
 */
namespace Turtle.OpenGL
{
    public enum TextureTarget { Texture2D = GL.GL_TEXTURE_2D }
}
