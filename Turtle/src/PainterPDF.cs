/*
 * Renders Painter drawing calls onto a single PDF page. Each drawing method appends PDF
 * content-stream operators to the page's contents, while images and tiling patterns become
 * separate objects that are registered in the resources of the page or pattern using them. The
 * constructor builds the catalog, the pages node and the page, passing this painter to each.
 * Dispose serialises every object in AllObjects, records each one's byte offset, and follows them
 * with the cross-reference table and trailer. A clip is kept in a saved graphics state that stays
 * open until the clip changes or Dispose closes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Turtle
{
    /// <summary>
    /// Painter that writes one PDF page. A pixel is one PDF point (1/72 inch), origin at the
    /// paper's lower left, so painter coordinates go into the content stream unchanged. The file
    /// is written on Dispose.
    /// </summary>
    public class PainterPDF : Painter
    {
        /// <summary>
        /// The objects Dispose writes, in file order; the cross-reference entries list their
        /// offsets in this same order, after the free entry.
        /// </summary>
        internal readonly List<PDFObject> AllObjects = new List<PDFObject>();
        /// <summary>
        /// Millimetre size after the landscape swap, so A4 landscape is 297 by 210.
        /// </summary>
        public readonly double PaperWidthMM, PaperHeightMM;
        private readonly string filename;
        private readonly PDFObjectCatalog catalog;
        private readonly PDFObjectPage page;
        /// <summary>
        /// True while a "q" opened for the clip still needs its matching "Q".
        /// </summary>
        private bool clipping = false;
        private bool disposed = false;

        public PainterPDF(string filename, PaperSize paper, bool landscape)
        {
            this.filename = filename;
            double w, h;
            PaperSizeMM(paper, out w, out h);
            PaperWidthMM = landscape ? h : w;
            PaperHeightMM = landscape ? w : h;
            // The pages node is made first because the catalog takes it, and the single page is
            // then added to it.
            PDFObjectPages pages = new PDFObjectPages(this);
            catalog = new PDFObjectCatalog(this, pages);
            page = pages.AddPage();
        }

        /// <summary>Portrait width and height of the paper in millimetres.</summary>
        public static void PaperSizeMM(PaperSize paper, out double w, out double h)
        {
            // A4 and any unlisted value fall to the default of 210 by 297 mm.
            switch (paper)
            {
                case PaperSize.A0: w = 841; h = 1189; break;
                case PaperSize.A1: w = 594; h = 841; break;
                case PaperSize.A2: w = 420; h = 594; break;
                case PaperSize.A3: w = 297; h = 420; break;
                case PaperSize.A5: w = 148; h = 210; break;
                case PaperSize.Letter: w = 216; h = 279; break;
                case PaperSize.Legal: w = 216; h = 356; break;
                default: w = 210; h = 297; break;
            }
        }

        /// <summary>A number as PDF writes it: invariant culture, at most four decimals.</summary>
        public static string RTOS(double d)
        {
            // Invariant culture keeps the decimal point a dot; for example 1.23456 becomes
            // "1.2346" and 2.0 becomes "2".
            return d.ToString("0.####", CultureInfo.InvariantCulture);
        }

        private void Emit(string s)
        {
            PDFObject.AppendLine(page.Contents.data, s);
        }

        private string ColorString(int rgb)
        {
            // Each 0 to 255 channel becomes a 0 to 1 fraction, so 255 gives "1" and 128 gives
            // "0.502".
            return RTOS(GFXUtil.Red(rgb) / 255.0) + " " + RTOS(GFXUtil.Green(rgb) / 255.0) + " " + RTOS(GFXUtil.Blue(rgb) / 255.0);
        }

        /// <summary>Sets colour, width, caps, joins and dashes for a stroke.</summary>
        private void StrokeState()
        {
            // The full stroke state is written before every stroke, so no earlier state can leak
            // in; RG sets the stroke colour only and leaves fills alone.
            Emit(ColorString(Color) + " RG");
            Emit(RTOS(LineWidth) + " w");
            // PDF cap codes: 0 butt, 1 round, 2 projecting square.
            Emit((EndCaps == EndCap.Round ? "1" : EndCaps == EndCap.Square ? "2" : "0") + " J");
            // PDF join codes: 0 miter, 1 round, 2 bevel.
            Emit((LineJoin == LineJoin.Round ? "1" : LineJoin == LineJoin.Bevel ? "2" : "0") + " j");
            double[] dashes = CurrentDashes;
            if (dashes == null)
                Emit("[] 0 d");
            else
            {
                // Dash lengths grow with the line width but never shrink: at width 0.5 the dashes
                // {2,1} stay [2 1], and at width 3 they become [6 3].
                double scale = Math.Max(1, LineWidth);
                StringBuilder sb = new StringBuilder("[");
                foreach (double d in dashes)
                    sb.Append(RTOS(d * scale)).Append(' ');
                Emit(sb.ToString().TrimEnd() + "] 0 d");
            }
        }

        /// <summary>
        /// Millimetres to points at 72 per 25.4 mm; an A4 width of 210 mm gives 595.28, rounded to
        /// 595.
        /// </summary>
        public override int Width { get { return (int)Math.Round(PaperWidthMM * 72 / 25.4); } }
        public override int Height { get { return (int)Math.Round(PaperHeightMM * 72 / 25.4); } }

        public override void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy)
        {
            pixx = mmx * 72 / 25.4;
            pixy = mmy * 72 / 25.4;
        }

        /// <summary>The clip box is set in a saved graphics state, restored when it changes.</summary>
        public override Rectangle2i Clip
        {
            get { return base.Clip; }
            set
            {
                // A PDF clip can only narrow, so the old clip is popped with Q before the new one
                // is pushed with q and set by "re W n".
                base.Clip = value;
                if (clipping)
                    Emit("Q");
                // A null or empty rectangle removes the clip.
                clipping = value != null && value != Rectangle2i.Empty;
                if (clipping)
                    Emit("q " + value.XMin + " " + value.YMin + " " + value.Width + " " + value.Height + " re W n");
            }
        }

        public override void SetPixel(int x, int y, int rgb)
        {
            // A one-point square filled in the given colour.
            Emit(ColorString(rgb) + " rg " + x + " " + y + " 1 1 re f");
        }

        /// <summary>A PDF page can't be read back; unpainted paper is white.</summary>
        public override int GetPixel(int x, int y)
        {
            return 0xFFFFFF;
        }

        public override void Clear(int rgb)
        {
            // Fills the whole page, but any open clip still limits it.
            Emit(ColorString(rgb) + " rg 0 0 " + Width + " " + Height + " re f");
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            StrokeState();
            Emit(RTOS(x1) + " " + RTOS(y1) + " m " + RTOS(x2) + " " + RTOS(y2) + " l S");
        }

        /// <summary>One stroked PDF path; the dashes run on along it.</summary>
        public override void DrawPolyLine(bool close, params double[] xy)
        {
            // At least two points are needed; an odd trailing value is ignored by the loop
            // condition.
            if (xy == null || xy.Length < 4)
                return;
            StrokeState();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i + 1 < xy.Length; i += 2)
                sb.Append(RTOS(xy[i])).Append(' ').Append(RTOS(xy[i + 1])).Append(i == 0 ? " m\n" : " l\n");
            // "s" closes the path before stroking, while "S" strokes it open.
            sb.Append(close ? "s" : "S");
            Emit(sb.ToString());
        }

        /// <summary>The flattened path as PDF path operators, closing subpaths with h.</summary>
        private string PathString(GFXPath path)
        {
            StringBuilder sb = new StringBuilder();
            // Curves are flattened into straight segments within FlattenTolerance, and the
            // callback turns each point or close into an operator.
            path.Flatten(FlattenTolerance, delegate(double x, double y, FlattenPathOp op)
            {
                if (op == FlattenPathOp.Close)
                    sb.Append("h\n");
                else
                    sb.Append(RTOS(x)).Append(' ').Append(RTOS(y)).Append(op == FlattenPathOp.MoveTo ? " m\n" : " l\n");
            });
            return sb.ToString();
        }

        public override void DrawPath(GFXPath path)
        {
            StrokeState();
            Emit(PathString(path) + "S");
        }

        /// <summary>The tiling pattern for the current hatch, as lines of PDF code in an 8 by 8 cell.</summary>
        private PDFObjectPattern HatchPattern()
        {
            List<string> code = new List<string>();
            // The colour is part of the cell code, so each colour gives different pattern code.
            code.Add(ColorString(Color) + " RG 0.5 w");
            switch (Hatch)
            {
                case Hatch.Horizontal: code.Add("0 2 m 8 2 l 0 6 m 8 6 l S"); break;
                case Hatch.Vertical: code.Add("2 0 m 2 8 l 6 0 m 6 8 l S"); break;
                case Hatch.ForwardDiagonal: code.Add("0 8 m 8 0 l S"); break;
                case Hatch.BackwardDiagonal: code.Add("0 0 m 8 8 l S"); break;
                case Hatch.Cross: code.Add("0 2 m 8 2 l 0 6 m 8 6 l 2 0 m 2 8 l 6 0 m 6 8 l S"); break;
                case Hatch.DiagonalCross: code.Add("0 8 m 8 0 l 0 0 m 8 8 l S"); break;
                // Any other hatch fills two diagonal 4 by 4 squares, a checkerboard.
                default: code.Add(ColorString(Color) + " rg 0 0 4 4 re 4 4 4 4 re f"); break;
            }
            return PDFObjectPattern.FindOrCreatePattern(this, 8, 8, code.ToArray());
        }

        /// <summary>The tiling pattern that repeats the Pattern picture, one point per pixel.</summary>
        private PDFObjectPattern PicturePattern()
        {
            PDFObjectImage img = new PDFObjectImage(this, Pattern);
            // The cell is the picture's size, and cm stretches the image's unit square to fill it.
            PDFObjectPattern pat = PDFObjectPattern.FindOrCreatePattern(this, Pattern.Width, Pattern.Height,
                "q " + Pattern.Width + " 0 0 " + Pattern.Height + " 0 0 cm /" + img.ResourceName + " Do Q");
            // The cell code names the image, so the image must be in the pattern's own resources.
            pat.AddResource(img);
            return pat;
        }

        public override void FillPath(GFXPath path)
        {
            PDFObjectPattern pat = null;
            // Hatch comes first; the Pattern style with no Pattern picture falls back to the solid
            // colour.
            if (FillStyle == FillStyle.Hatch)
                pat = HatchPattern();
            else if (FillStyle == FillStyle.Pattern && Pattern != null)
                pat = PicturePattern();
            if (pat != null)
            {
                // The page must list the pattern for its name to resolve in the content stream.
                page.AddResource(pat);
                // Selects the pattern colour space for fills, then sets the pattern as the fill
                // colour.
                Emit("/Pattern cs /" + pat.ResourceName + " scn");
            }
            else
                Emit(ColorString(Color) + " rg");
            // "f*" fills by the even-odd rule, "f" by nonzero winding.
            Emit(PathString(path) + (FillMode == FillMode.EvenOdd ? "f*" : "f"));
        }

        /// <summary>The picture at (x,y), one point per picture pixel.</summary>
        public override void DrawPicture(Picture p, double x, double y)
        {
            PDFObjectImage img = new PDFObjectImage(this, p);
            page.AddResource(img);
            // An image is drawn into the unit square, so cm scales it to p.Width by p.Height and
            // moves it to (x,y); q and Q keep the matrix change local.
            Emit("q " + p.Width + " 0 0 " + p.Height + " " + RTOS(x) + " " + RTOS(y) + " cm /" + img.ResourceName + " Do Q");
        }

        /// <summary>The picture at (x,y), one unit per picture pixel, through the transform (turned, mirrored).</summary>
        public override void DrawPictureT(Picture p, double x, double y)
        {
            PDFObjectImage img = new PDFObjectImage(this, p);
            page.AddResource(img);
            // Stretch maps the unit square to the picture's size, then the picture is moved to
            // (x,y) and the painter's transform is applied last; the six fields go to cm as a b c
            // d e f.
            Transform2 t = Transform2.Stretch(p.Width, p.Height) * Transform2.Translate(x, y) * Transform;
            Emit("q " + RTOS(t.ax) + " " + RTOS(t.ay) + " " + RTOS(t.bx) + " " + RTOS(t.by) + " " + RTOS(t.tx) + " " + RTOS(t.ty) + " cm /" + img.ResourceName + " Do Q");
        }

        /// <summary>The source box of p scaled onto the destination box.</summary>
        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            // An empty source box is skipped, which also avoids dividing by zero in the scale.
            if (src_w <= 0 || src_h <= 0)
                return;
            PDFObjectImage img = new PDFObjectImage(this, p);
            page.AddResource(img);
            double sx = (double)dst_w / src_w, sy = (double)dst_h / src_h;
            // Worked example: a 10 by 10 source box at (5,5) of a 100 by 100 picture onto 20 by 20
            // at (50,60) gives sx 2, so the picture is drawn 200 by 200 at (40,50) and the clip
            // keeps only the destination box.
            Emit("q " + dst_x + " " + dst_y + " " + dst_w + " " + dst_h + " re W n " +
                RTOS(p.Width * sx) + " 0 0 " + RTOS(p.Height * sy) + " " + RTOS(dst_x - src_x * sx) + " " + RTOS(dst_y - src_y * sy) +
                " cm /" + img.ResourceName + " Do Q");
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            // Pictures for this painter are in-memory SoftPictures.
            return new SoftPicture(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            return img;
        }

        /// <summary>Writes the file: header, objects, cross-reference table, trailer.</summary>
        public override void Dispose()
        {
            // A second Dispose writes nothing.
            if (disposed)
                return;
            disposed = true;
            // Closes the clip's saved state so the q and Q operators balance.
            if (clipping)
                Emit("Q");
            List<byte> file = new List<byte>();
            PDFObject.AppendLine(file, "%PDF-1.4");
            // Byte offsets from the start of the file, one per object.
            List<int> offsets = new List<int>();
            // Objects made while writing (none today) would be missed, so iterate a copy.
            foreach (PDFObject obj in AllObjects.ToArray())
            {
                offsets.Add(file.Count);
                file.AddRange(obj.FinalOutput());
            }
            // Saved for startxref, which must give the byte position of the xref keyword.
            int xref = file.Count;
            PDFObject.AppendLine(file, "xref");
            // One subsection starting at object 0, with one entry per object plus the free entry
            // 0.
            PDFObject.AppendLine(file, "0 " + StrUtil.Format(offsets.Count + 1));
            // Entry 0 is the head of the free list, with generation 65535.
            PDFObject.AppendLine(file, "0000000000 65535 f ");
            foreach (int off in offsets)
                PDFObject.AppendLine(file, off.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n ");
            PDFObject.AppendLine(file, "trailer");
            // Size counts all entries including entry 0, and Root points to the catalog.
            PDFObject.AppendLine(file, "<< /Size " + StrUtil.Format(offsets.Count + 1) + " /Root " + catalog.RefString + " >>");
            PDFObject.AppendLine(file, "startxref");
            PDFObject.AppendLine(file, StrUtil.Format(xref));
            PDFObject.AppendLine(file, "%%EOF");
            // The whole file is built in memory and written in one call, replacing any existing
            // file.
            File.WriteAllBytes(filename, file.ToArray());
        }
    }
}
