/*
 * Turns drawing calls into a replayable list: every state change or shape is stored as a closure
 * in the PictureMetafile's Records, in call order. Playing a record later calls the same method on
 * whatever painter it is given. The attribute setters also update the base state, so the getters
 * read back what was last set. Only these calls can be recorded; anything needing pixels or
 * pictures throws NotSupportedException, and the size reports 0 by 0.
 */
using System;

namespace Turtle
{
    /// <summary>
    /// Records what is painted on it into a PictureMetafile: color, opacity, line width and style,
    /// paths (the T calls keep their coordinates, so the target's transform applies when played),
    /// lines and marks. It has no pixels.
    /// </summary>
    public class PainterMetafile : Painter
    {
        private readonly PictureMetafile mf;

        public PainterMetafile(PictureMetafile mf)
        {
            this.mf = mf;
        }

        /// <summary>
        /// The play delegate receives the target painter and the flags of that playback, so choices
        /// such as skipping a color change are made when the record is played, not when it is
        /// recorded.
        /// </summary>
        private void Add(Action<Painter, MetafilePlayFlags> play)
        {
            mf.Records.Add(new MetafileRecord(play));
        }

        public override int Color
        {
            get { return base.Color; }
            set { base.Color = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoColorChange) == 0) p.Color = value; }); }
        }

        public override double Opacity
        {
            get { return base.Opacity; }
            set { base.Opacity = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoOpacityChange) == 0) p.Opacity = value; }); }
        }

        public override double LineWidth
        {
            get { return base.LineWidth; }
            // Line width is gated by the same NoLineStyleChange flag as the line style, so that
            // one flag keeps both of the target's settings.
            set { base.LineWidth = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoLineStyleChange) == 0) p.LineWidth = value; }); }
        }

        public override LineStyle LineStyle
        {
            get { return base.LineStyle; }
            set { base.LineStyle = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoLineStyleChange) == 0) p.LineStyle = value; }); }
        }

        /// <summary>
        /// Shapes are replayed whatever the flags are.
        /// </summary>
        public override void DrawPathT(GFXPath path) { Add((p, f) => p.DrawPathT(path)); }
        public override void FillPath(GFXPath path) { Add((p, f) => p.FillPath(path)); }
        public override void DrawLine(double x1, double y1, double x2, double y2) { Add((p, f) => p.DrawLine(x1, y1, x2, y2)); }
        public override void DrawMarkT(double x, double y, MarkType mark, double size) { Add((p, f) => p.DrawMarkT(x, y, mark, size)); }

        public override int Width { get { return 0; } }
        public override int Height { get { return 0; } }
        public override void SetPixel(int x, int y, int rgb) { throw new NotSupportedException(); }
        public override int GetPixel(int x, int y) { throw new NotSupportedException(); }
        public override void Clear(int rgb) { throw new NotSupportedException(); }
        public override void DrawPicture(Picture p, double x, double y) { throw new NotSupportedException(); }
        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h) { throw new NotSupportedException(); }
        public override Picture CreatePictureFromSize(int width, int height) { throw new NotSupportedException(); }
        public override Picture CreatePictureFromSoftPicture(SoftPicture img) { throw new NotSupportedException(); }
        public override void Dispose() { }
    }
}
