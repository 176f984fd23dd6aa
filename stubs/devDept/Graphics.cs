// Stand-in for devDept's renderer (devDept.Graphics): the render context the program's overridden
// draw methods call. It draws nothing; it keeps the state the program reads back.
using System.Drawing;
using devDept.Geometry;

namespace devDept.Graphics
{
    public enum backgroundStyleType { Solid, LinearGradient, CubicGradient, BottomHalfGradient, BottomToTop, Image }
    public enum depthStencilStateType { Default, lessWithStencilTest, LessOrEqualNoWrite, DepthTestOff }
    public enum blendStateType { Default, AlphaPremultipliedDefault, NoBlend, Blend }
    public enum rasterizerStateType { Default, Fill, Wireframe }
    public enum lightType { Directional, Point, Spot }
    public enum realisticShadowQualityType { Low, Medium, High }
    public enum shaderType { PhongMaterials, Wireframe, DefaultWithEdges, Monochrome, HlrColorPlusTexturePerPixel, NoLights }
    public enum shadowType { None, Realistic }
    public enum primitiveType { Points, Lines, Triangles }
    public enum textureFilteringFunctionType { Linear, Nearest }

    public class OglEntityGraphicsData { }

    /// <summary>A texture made by the render context: its colours.</summary>
    public class TextureBase
    {
        public Color[] Colors { get; }
        public TextureBase(Color[] colors) { Colors = colors; }
    }

    public class VBOParams
    {
        public float[] vertices;
        public float[] normals;
        public primitiveType primitiveMode;
    }

    public class MaterialState { public Color Diffuse { get; set; } = Color.Gray; }

    public class RenderContextBase
    {
        public Color CurrentWireColor { get; private set; } = Color.Black;
        public MaterialState CurrentMaterial { get; } = new MaterialState();
        public MaterialState CurrentBackMaterial { get; } = new MaterialState();
        public bool IsDirect3D => false;
        public bool LightingEnabled() => false;

        public void SetColorWireframe(Color c, bool blend = true) { CurrentWireColor = c; }
        public void SetMaterialFrontDiffuse(Color c, bool blend = true) { CurrentMaterial.Diffuse = c; }
        public void SetMaterialBackDiffuse(Color c, bool blend = true) { CurrentBackMaterial.Diffuse = c; }
        public void SetMaterialFrontAndBackDiffuse(Color c, bool blend = true) { CurrentMaterial.Diffuse = c; CurrentBackMaterial.Diffuse = c; }
        public void SetLineSize(float size, bool updateShader = true) { }
        public void EnableThickLines() { }
        public void EnableLineStipple(bool enable) { }
        public void SetLineStipple(int factor, short pattern, object camera = null) { }
        public void SetState(depthStencilStateType s) { }
        public void SetState(blendStateType s) { }
        public void SetState(rasterizerStateType s, bool b = false) { }
        public void PushShader() { }
        public void PopShader() { }
        public void SetShader(shaderType s, object data = null, bool b = false) { }
        public void PushDepthStencilState() { }
        public void PopDepthStencilState() { }
        public void DrawLine(Point3D a, Point3D b) { }
        public void DrawLines(Point3D[] pts) { }
        public void DrawLineLoop(Point3D[] pts) { }
        public void DrawLineStrip(Point3D[] pts) { }
        public void DrawPoints(Point3D[] pts) { }
        public void DrawQuad(RectangleF r) { }
        public void DrawQuad(Point3D a, Point3D b, Point3D c, Point3D d) { }
        public void DrawTriangles(Point3D[] pts, Vector3D normal) { }
        public void DrawTriangles(Point3D[] pts, Vector3D[] normals, Color[] colors) { }
        public void DrawTriangles(Point3D[] pts, Vector3D[] normals, Color[] colors, bool b) { }
        public void DrawTriangles2D(Point2D[] pts) { }
        public void EndDrawBufferedLines() { }
        public void SetTexture(TextureBase texture) { }
        public TextureBase CreateTexture1D(Color[] colors, textureFilteringFunctionType min, textureFilteringFunctionType mag, bool mip, bool wrap) => new TextureBase(colors);
        /// <summary>Fills a vertex buffer by calling fill with this context; nothing is kept.</summary>
        public void CompileVBO(OglEntityGraphicsData data, System.Action<RenderContextBase, object> fill, VBOParams p, bool b)
        {
            fill(this, p);
        }
        public void Draw(object data, primitiveType type) { }
    }
}
namespace devDept.Serialization
{
    public enum contentType { All, SelectedOnly }
    public enum serializationType { Wbj }
}
