/*
 * Typed capability names for Enable, Disable and IsEnabled, each valued as the matching GL
 * constant, so a cast to int passes it straight through.
 */
namespace Turtle.OpenGL
{
    public enum EnableCap
    {
        LineSmooth = GL.GL_LINE_SMOOTH, LineStipple = GL.GL_LINE_STIPPLE, PolygonSmooth = GL.GL_POLYGON_SMOOTH,
        PolygonStipple = GL.GL_POLYGON_STIPPLE, DepthTest = GL.GL_DEPTH_TEST, StencilTest = GL.GL_STENCIL_TEST,
        Blend = GL.GL_BLEND, ColorLogicOp = GL.GL_COLOR_LOGIC_OP, ScissorTest = GL.GL_SCISSOR_TEST,
        Texture2D = GL.GL_TEXTURE_2D, Multisample = GL.GL_MULTISAMPLE,
    }
}
