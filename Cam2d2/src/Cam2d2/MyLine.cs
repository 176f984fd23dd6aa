/*
 * Makes an Eyeshot line entity draw itself as a textured line: it flushes buffered line drawing,
 * switches to a color-plus-texture per-pixel shader bound to the `texture` field, and draws from
 * start to end using `TextureCoordinates`.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

namespace Cam2d2
{
    class MyLine : devDept.Eyeshot.Entities.Line
    {
        public TextureBase texture;
        public MyLine(devDept.Eyeshot.Entities.Line another)
            : base(another)
        {
        }
        public Point2D TextureCoordinates { get; set; }
        protected override void Draw(DrawParams data)
        {
            // Pending buffered lines are flushed first, so they are not rendered with the texture
            // shader set below.
            data.RenderContext.EndDrawBufferedLines();
            data.RenderContext.SetShader(shaderType.HlrColorPlusTexturePerPixel, null, false);
            data.RenderContext.SetTexture(this.texture);

            data.RenderContext.DrawLine(StartPoint, EndPoint, TextureCoordinates);

            data.RenderContext.EndDrawBufferedLines();
        } //Draw
    }
}
