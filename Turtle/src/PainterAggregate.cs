/*
 * Sends each painter call to two painters, a and b. Every attribute setter and drawing call goes
 * to a and then to b, while size, pixel reads, picture creation, copying and unit conversion are
 * answered by a alone. The aggregate keeps its own copy of each attribute in the base painter, and
 * most getters read that copy, so the setters must keep all three in step; Info and Clip are read
 * from a instead. Construction copies a's colour, line width and transform into the aggregate and
 * into b, so b starts out drawing in the same colour, width and space as a.
 */
using System.IO;

namespace Turtle
{
    /// <summary>
    /// Paints through two painters at once (a screen painter and an extents recorder, say):
    /// attributes and drawing calls go to both; reads and pictures come from the first. The two
    /// painters stay the caller's to dispose.
    /// </summary>
    public class PainterAggregate : Painter
    {
        /// <summary>
        /// a is the primary painter and answers every query; b only receives calls, and nothing it
        /// returns is ever read here.
        /// </summary>
        private readonly Painter a, b;

        public PainterAggregate(Painter a, Painter b)
        {
            // a must not be null: the constructor reads a.Color below and would throw.
            this.a = a;
            // A plotter aggregate hands on to one painter: the second then only records extents.
            this.b = b ?? new PainterExtentsRecorder();
            // b takes a's state; a derived painter's overrides are not called before it is made.
            base.Color = this.b.Color = a.Color;
            // Only colour, line width and transform are copied; opacity, styles, clip and the
            // other attributes keep whatever each painter already holds until they are set through
            // this aggregate.
            base.LineWidth = this.b.LineWidth = a.LineWidth;
            base.Transform = this.b.Transform = a.Transform;
        }

        public override string Info { get { return a.Info; } }
        /// <summary>
        /// Each setter is a chained assignment: value is stored in b first, then in a, then in the
        /// aggregate's own copy, and each receives value itself rather than what another painter's
        /// getter would report afterwards.
        /// </summary>
        public override int Color { get { return base.Color; } set { base.Color = a.Color = b.Color = value; } }
        public override double Opacity { get { return base.Opacity; } set { base.Opacity = a.Opacity = b.Opacity = value; } }
        public override double LineWidth { get { return base.LineWidth; } set { base.LineWidth = a.LineWidth = b.LineWidth = value; } }
        public override bool AntiGrain { get { return base.AntiGrain; } set { base.AntiGrain = a.AntiGrain = b.AntiGrain = value; } }
        /// <summary>
        /// Clip alone is read back from a, so it reports what a holds rather than the aggregate's
        /// own copy.
        /// </summary>
        public override Rectangle2i Clip { get { return a.Clip; } set { base.Clip = a.Clip = b.Clip = value; } }
        public override Picture Pattern { get { return base.Pattern; } set { base.Pattern = a.Pattern = b.Pattern = value; } }
        public override Hatch Hatch { get { return base.Hatch; } set { base.Hatch = a.Hatch = b.Hatch = value; } }
        public override double[] LineStyleDashes { get { return base.LineStyleDashes; } set { base.LineStyleDashes = a.LineStyleDashes = b.LineStyleDashes = value; } }
        public override LineStyle LineStyle { get { return base.LineStyle; } set { base.LineStyle = a.LineStyle = b.LineStyle = value; } }
        public override FillStyle FillStyle { get { return base.FillStyle; } set { base.FillStyle = a.FillStyle = b.FillStyle = value; } }
        public override EndCap EndCaps { get { return base.EndCaps; } set { base.EndCaps = a.EndCaps = b.EndCaps = value; } }
        public override LineJoin LineJoin { get { return base.LineJoin; } set { base.LineJoin = a.LineJoin = b.LineJoin = value; } }
        public override Transform2 Transform { get { return base.Transform; } set { base.Transform = a.Transform = b.Transform = value; } }
        public override Transform2 PatternTransform { get { return base.PatternTransform; } set { base.PatternTransform = a.PatternTransform = b.PatternTransform = value; } }
        public override FillMode FillMode { get { return base.FillMode; } set { base.FillMode = a.FillMode = b.FillMode = value; } }
        public override string Font { get { return base.Font; } set { base.Font = a.Font = b.Font = value; } }

        /// <summary>
        /// The size is a's alone, whatever b would report.
        /// </summary>
        public override int Width { get { return a.Width; } }
        public override int Height { get { return a.Height; } }
        /// <summary>
        /// Every drawing call reaches a first and then b with the same arguments; arrays, paths and
        /// pictures are passed on as the same objects.
        /// </summary>
        public override void SetPixel(int x, int y, int rgb) { a.SetPixel(x, y, rgb); b.SetPixel(x, y, rgb); }
        public override int GetPixel(int x, int y) { return a.GetPixel(x, y); }
        public override void Clear(int rgb) { a.Clear(rgb); b.Clear(rgb); }
        public override void DrawLine(double x1, double y1, double x2, double y2) { a.DrawLine(x1, y1, x2, y2); b.DrawLine(x1, y1, x2, y2); }
        public override void DrawLineT(double x1, double y1, double x2, double y2) { a.DrawLineT(x1, y1, x2, y2); b.DrawLineT(x1, y1, x2, y2); }
        public override void DrawPolyLine(bool close, params double[] xy) { a.DrawPolyLine(close, xy); b.DrawPolyLine(close, xy); }
        public override void DrawPolyLineT(bool close, params double[] xy) { a.DrawPolyLineT(close, xy); b.DrawPolyLineT(close, xy); }
        public override void DrawCircle(double cx, double cy, double r) { a.DrawCircle(cx, cy, r); b.DrawCircle(cx, cy, r); }
        public override void DrawArc(double x1, double y1, double x2, double y2, double bulge) { a.DrawArc(x1, y1, x2, y2, bulge); b.DrawArc(x1, y1, x2, y2, bulge); }
        public override void DrawPath(GFXPath path) { a.DrawPath(path); b.DrawPath(path); }
        public override void DrawPathT(GFXPath path) { a.DrawPathT(path); b.DrawPathT(path); }
        public override void FillPath(GFXPath path) { a.FillPath(path); b.FillPath(path); }
        public override void FillPathT(GFXPath path) { a.FillPathT(path); b.FillPathT(path); }
        public override void FillRectangle(double x1, double y1, double x2, double y2) { a.FillRectangle(x1, y1, x2, y2); b.FillRectangle(x1, y1, x2, y2); }
        public override void RenderCompiledRegionT(CompiledGFXPath path) { a.RenderCompiledRegionT(path); b.RenderCompiledRegionT(path); }
        public override void DrawText(string txt, double x, double y, double size, double angle, TextAlign align) { a.DrawText(txt, x, y, size, angle, align); b.DrawText(txt, x, y, size, angle, align); }
        public override void DrawTextT(string txt, double x, double y, double size, double angle, TextAlign align) { a.DrawTextT(txt, x, y, size, angle, align); b.DrawTextT(txt, x, y, size, angle, align); }
        public override void DrawPicture(Picture p, double x, double y) { a.DrawPicture(p, x, y); b.DrawPicture(p, x, y); }
        public override void DrawPictureT(Picture p, double x, double y) { a.DrawPictureT(p, x, y); b.DrawPictureT(p, x, y); }
        public override void Blit(Picture p, int dx, int dy, int dw, int dh, int sx, int sy, int sw, int sh) { a.Blit(p, dx, dy, dw, dh, sx, sy, sw, sh); b.Blit(p, dx, dy, dw, dh, sx, sy, sw, sh); }
        /// <summary>
        /// Pictures are created by a only; the same picture object is later handed to both painters
        /// by DrawPicture and Blit.
        /// </summary>
        public override Picture CreatePictureFromSize(int width, int height) { return a.CreatePictureFromSize(width, height); }
        public override Picture CreatePictureFromStream(Stream str) { return a.CreatePictureFromStream(str); }
        public override Picture CreatePictureFromSoftPicture(SoftPicture img) { return a.CreatePictureFromSoftPicture(img); }
        public override Picture MakeCompatiblePicture(Picture p) { return a.MakeCompatiblePicture(p); }
        /// <summary>
        /// Copying a picture and converting millimetres go to a only; b never sees either call.
        /// </summary>
        public override void CopyPicture(ref Picture pic, int x1, int y1, int x2, int y2) { a.CopyPicture(ref pic, x1, y1, x2, y2); }
        public override void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy) { a.MillimetersToPixels(mmx, mmy, out pixx, out pixy); }
        public override void Flush() { a.Flush(); b.Flush(); }
        /// <summary>
        /// Disposing the aggregate leaves both painters usable.
        /// </summary>
        public override void Dispose() { }
    }
}
