using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using Turtle;
using Xunit;

namespace Tests.Turtle
{
    public class PaintingTests
    {
        /// <summary>
        /// Colours are 0xRRGGBB ints, the same form GetPixel returns, so they compare directly.
        /// </summary>
        const int White = 0xFFFFFF, Red = 0xFF0000, Blue = 0x0000FF, Black = 0;

        /// <summary>
        /// Clearing to White lets every test treat White as untouched. The picture comes back
        /// through out so it can still be read after the caller disposes the painter.
        /// </summary>
        static PainterWinRGB NewPainter(int w, int h, out PictureWinRGB pic)
        {
            pic = new PictureWinRGB(w, h);
            var p = new PainterWinRGB(pic);
            p.Clear(White);
            return p;
        }

        /// <summary>A square with a square hole, both drawn the same way round.</summary>
        static GFXPath Frame()
        {
            // The outer square spans 10..50 and the inner one 20..40. Under even-odd the inner
            // square is a hole, while under nonzero its winding count of 2 is filled.
            var path = new GFXPath();
            path.MoveTo(10, 10); path.LineTo(50, 10); path.LineTo(50, 50); path.LineTo(10, 50); path.CloseSubPath();
            path.MoveTo(20, 20); path.LineTo(40, 20); path.LineTo(40, 40); path.LineTo(20, 40); path.CloseSubPath();
            return path;
        }

        [Fact]
        public void SoftPainterDrawsLinesFillsAndText()
        {
            PictureWinRGB pic;
            double[] bounds;
            using (var p = NewPainter(200, 100, out pic))
            {
                p.Color = Blue;
                p.FillPath(Frame());
                p.Color = Red;
                p.DrawLine(0, 80, 199, 80);
                p.Color = Black;
                p.Font = "DejaVu Sans";
                p.DrawText("HH", 100, 70, 30, 0, TextAlign.BaseLeft);
                bounds = p.GetTextBounds("HH", 100, 70, 30, 0, TextAlign.BaseLeft);
            }
            Assert.Equal(Blue, pic.GetPixel(15, 15));   // in the frame
            Assert.Equal(White, pic.GetPixel(30, 30));  // in the hole (even-odd)
            Assert.Equal(White, pic.GetPixel(60, 30));  // outside
            Assert.Equal(Red, pic.GetPixel(120, 80));
            // The two H's: ink inside the box GetTextBounds gives, none outside it.
            double ylo = System.Math.Min(bounds[1], bounds[5]), yhi = System.Math.Max(bounds[1], bounds[5]);
            int inside = 0, outside = 0;
            // This scan window, x 90..199 and y 0..74, stays clear of the blue frame (x up to 50)
            // and the red line (y 80), so any Black pixel in it must be text. One pixel of
            // vertical slack allows for antialiased edges.
            for (int x = 90; x < 200; x++)
                for (int y = 0; y < 75; y++)
                    if (pic.GetPixel(x, y) == Black)
                    {
                        if (x >= bounds[0] && x <= bounds[2] && y >= ylo - 1 && y <= yhi + 1) inside++;
                        else outside++;
                    }
            // The range only requires that real ink was drawn and that the box was not filled
            // solid.
            Assert.InRange(inside, 100, 1500);
            Assert.Equal(0, outside);
        }

        [Fact]
        public void FillRulesAndClipDecideWhichPixelsArePainted()
        {
            PictureWinRGB pic;
            using (var p = NewPainter(60, 60, out pic))
            {
                p.FillMode = FillMode.NonZero;
                p.Color = Blue;
                p.FillPath(Frame());
                Assert.Equal(Blue, pic.GetPixel(30, 30)); // winding 2 is filled
                p.Clear(White);
                // FillMode is still NonZero here, so the hole is filled too and (25,30) turns
                // blue. The clip ends at x 30, so (35,30) stays white even though it lies inside
                // the frame.
                p.Clip = new Rectangle2i(0, 0, 30, 60);
                p.FillPath(Frame());
                Assert.Equal(Blue, pic.GetPixel(25, 30));
                Assert.Equal(White, pic.GetPixel(35, 30)); // right of the clip box
            }
        }

        [Fact]
        public void DashedLineLeavesGaps()
        {
            PictureWinRGB pic;
            using (var p = NewPainter(60, 20, out pic))
            {
                p.Color = Red;
                p.LineStyle = LineStyle.Dash;   // 9 on, 3 off
                p.DrawLine(0, 10, 50, 10);
            }
            // The dash starts at x 0, so pixels 0..8 are drawn, 9..11 are the gap and 12..20 are
            // drawn again. That makes 5 and 15 red and 11 white.
            Assert.Equal(Red, pic.GetPixel(5, 10));
            Assert.Equal(White, pic.GetPixel(11, 10));
            Assert.Equal(Red, pic.GetPixel(15, 10));
        }

        [Fact]
        public void PdfShowsThePath()
        {
            // A directory named after the process id keeps concurrent runs apart. It is removed
            // once the checks pass.
            string dir = Path.Combine(Path.GetTempPath(), "turtlepdf" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "plot.pdf");
            using (var p = new PainterPDF(pdf, PaperSize.A4, false))
            {
                p.Color = Red;
                p.FillPath(Frame());       // points: 10..50 from the lower left
                p.Color = Blue;
                p.LineWidth = 4;
                p.DrawLine(100, 400, 500, 400);
                var pic = new SoftPicture(20, 20);  // bottom half red, top half blue
                for (int y = 0; y < 20; y++)
                    for (int x = 0; x < 20; x++)
                        pic.SetPixel(x, y, y < 10 ? Red : Blue);
                p.DrawPicture(pic, 300, 100);
                p.FillStyle = FillStyle.Hatch;      // a tiling pattern of lines 4 points apart
                p.Hatch = Hatch.Horizontal;
                p.Transform = Transform2.Translate(100, 600);
                // FillPathT applies Transform, so the frame moves to x 110..150 and y 610..650 and
                // is filled with horizontal hatch lines.
                p.FillPathT(Frame());
            }
            // 72 dpi: one PNG pixel per point, 595 x 842.
            var run = Process.Start(new ProcessStartInfo("pdftoppm", "-png -r 72 -singlefile plot.pdf page")
                { WorkingDirectory = dir, UseShellExecute = false });
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
            using (var bmp = new Bitmap(Path.Combine(dir, "page.png")))
            {
                // PDF y grows upward while bitmap rows grow downward, so point y maps to row top -
                // y.
                int top = bmp.Height - 1;
                Assert.InRange(bmp.Width, 595, 596);
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bmp.GetPixel(15, top - 15).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(30, top - 30).ToArgb()); // the hole
                // The 4-point-wide blue line at y 400 runs from x 100 to 500 and so covers x 300.
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bmp.GetPixel(300, top - 400).ToArgb());
                // The picture's lower left sits at (300,100). Row 104 shows source rows 0..9 (red)
                // and row 116 shows rows 10..19 (blue), so source row 0 is drawn at the bottom.
                Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bmp.GetPixel(310, top - 104).ToArgb());
                Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bmp.GetPixel(310, top - 116).ToArgb());
                int lines = 0;
                for (int y = 612; y < 620; y++)
                    if (bmp.GetPixel(115, top - y).B > 200 && bmp.GetPixel(115, top - y).R < 200) lines++;
                Assert.InRange(lines, 1, 6);        // some rows hatched, not all
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A "shapes" SHX font with shape 0 (info: capital height 8, descent 2) and 'L':
        /// pen up 8 units up, pen down 8 down, 6 right, pen up 2 right.
        /// </summary>
        static byte[] ShxFont(params KeyValuePair<ushort, byte[]>[] extra)
        {
            var shapes = new List<KeyValuePair<ushort, byte[]>>();
            shapes.Add(new KeyValuePair<ushort, byte[]>(0, Concat(Encoding.ASCII.GetBytes("Test font\0"), new byte[] { 8, 2, 0, 0 })));
            shapes.Add(new KeyValuePair<ushort, byte[]>('L', new byte[] { (byte)'L', 0, 0x02, 0x84, 0x01, 0x8C, 0x60, 0x02, 0x20, 0x00 }));
            shapes.AddRange(extra);
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(Encoding.ASCII.GetBytes("AutoCAD-86 shapes 1.0\r\n\x1a"));
            // After the signature come three ushorts: 0, 'L' and the shape count. Then comes an
            // index of (number, length) pairs, then the bodies in the same order, so the lengths
            // alone locate each body.
            bw.Write((ushort)0); bw.Write((ushort)'L'); bw.Write((ushort)shapes.Count);
            foreach (var s in shapes) { bw.Write(s.Key); bw.Write((ushort)s.Value.Length); }
            foreach (var s in shapes) bw.Write(s.Value);
            return ms.ToArray();
        }

        static byte[] Concat(byte[] a, byte[] b)
        {
            var r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }

        [Fact]
        public void ShxFontTextIsDrawnFromTheGlyphStrokes()
        {
            string file = Path.GetTempFileName() + ".shx";
            File.WriteAllBytes(file, ShxFont());
            PictureWinRGB pic;
            using (var p = NewPainter(100, 100, out pic))
            {
                p.Font = "file://" + file;
                p.Color = Black;
                // Capital height 40: the L runs from (20,20) up to (20,60) and right to (50,20).
                p.DrawText("L", 20, 20, 40, 0, TextAlign.BaseLeft);
                double w, h;
                p.GetTextSize("L", 40, out w, out h);
                // With capital height 40 over the font's 8 units the scale is 5, and the L's
                // advance of 6 + 2 = 8 units gives 40.
                Assert.Equal(40, w, 6);
            }
            File.Delete(file);
            // The first two points lie on the vertical and horizontal strokes. (40,40) sits inside
            // the corner, and (20,70) is above the stroke's top at 60.
            Assert.Equal(Black, pic.GetPixel(20, 40));
            Assert.Equal(Black, pic.GetPixel(40, 20));
            Assert.Equal(White, pic.GetPixel(40, 40));
            Assert.Equal(White, pic.GetPixel(20, 70));
        }

        [Fact]
        public void ShxShapeDrawsFromItsStartWithThePenDown()
        {
            // 'U' has no pen codes: 8 up, 8 right, 8 down are drawn, as a shape starts pen down.
            string file = Path.GetTempFileName() + ".shx";
            File.WriteAllBytes(file, ShxFont(new KeyValuePair<ushort, byte[]>('U', new byte[] { (byte)'U', 0, 0x84, 0x80, 0x8C, 0x00 })));
            PictureWinRGB pic;
            using (var p = NewPainter(100, 100, out pic))
            {
                p.Font = "file://" + file;
                p.Color = Black;
                p.DrawText("U", 20, 20, 40, 0, TextAlign.BaseLeft);
            }
            File.Delete(file);
            // At scale 5 the strokes run (20,20) to (20,60), then to (60,60), then down to
            // (60,20). Each checked pixel is the midpoint of one stroke.
            Assert.Equal(Black, pic.GetPixel(20, 40));
            Assert.Equal(Black, pic.GetPixel(40, 60));
            Assert.Equal(Black, pic.GetPixel(60, 40));
        }

        [Fact]
        public void ShxArcWithThePenUpOnlyMovesThePen()
        {
            // 'C': pen up, a half circle bulge arc 8 right (below the baseline), pen down, 8 up.
            string file = Path.GetTempFileName() + ".shx";
            File.WriteAllBytes(file, ShxFont(new KeyValuePair<ushort, byte[]>('C', new byte[] { (byte)'C', 0, 0x02, 0x0C, 8, 0, 127, 0x01, 0x84, 0x00 })));
            PictureWinRGB pic;
            using (var p = NewPainter(100, 100, out pic))
            {
                p.Font = "file://" + file;
                p.Color = Black;
                p.DrawText("C", 20, 40, 40, 0, TextAlign.BaseLeft);
            }
            File.Delete(file);
            // The pen-up arc only moves the pen from (20,40) to (60,40), and the drawn stroke then
            // runs from (60,40) up to (60,80). All rows below 38 staying white shows the arc left
            // no ink below the baseline, with two rows kept free for the stroke's own width.
            Assert.Equal(Black, pic.GetPixel(60, 60));
            for (int y = 0; y < 38; y++)
                for (int x = 0; x < 100; x++)
                    Assert.Equal(White, pic.GetPixel(x, y));
        }

        [Fact]
        public void ShxVerticalOnlyCommandIsSkippedAndSelfReferenceRejected()
        {
            // 'V': a vertical-only 8 right (skipped), then 4 right; 'A' = subshape 'A'.
            byte[] data = ShxFont(new KeyValuePair<ushort, byte[]>('V', new byte[] { (byte)'V', 0, 0x0E, 0x80, 0x40, 0x00 }),
                new KeyValuePair<ushort, byte[]>('A', new byte[] { (byte)'A', 0, 0x07, (byte)'A', 0x00 }));
            SHXFont f = SHXFont.Read(new MemoryStream(data));
            Assert.Equal("Test font", f.Info);
            Assert.Equal(8, f.BaseUp);
            double adv;
            f.RawGetGlyph('V', out adv);
            // An advance of 4 shows that only the final 4-right move counted toward the width.
            Assert.Equal(4, adv);
            // 'A' refers to itself as a subshape. Read still succeeds, and the error surfaces only
            // when the glyph is built.
            Assert.Throws<InvalidDataException>(() => f.RawGetGlyph('A', out adv));
        }

        [Fact]
        public void ShxVerticalOnlySubshapeSkipsItsShapeNumber()
        {
            // 'S': a vertical-only subshape 'P' (skipped with its number), then 4 right; 'P' run as
            // a vector code would go 5 right.
            byte[] data = ShxFont(new KeyValuePair<ushort, byte[]>('S', new byte[] { (byte)'S', 0, 0x0E, 0x07, (byte)'P', 0x40, 0x00 }));
            double adv;
            SHXFont.Read(new MemoryStream(data)).RawGetGlyph('S', out adv);
            // A result of 9 would mean the number byte 'P' had been run as a vector before the
            // 4-right move.
            Assert.Equal(4, adv);
        }

        [Fact]
        public void ShxBigfontFindsADoubleByteCharacter()
        {
            // A Shift-JIS bigfont: the info shape 0 and shape 0x889F ('\u4E9C', bytes 88 9F), 4 right.
            Encoding sjis = Encoding.GetEncoding(932);
            byte[] info = Concat(Encoding.ASCII.GetBytes("Big\0"), new byte[] { 8, 2, 0 });
            byte[] glyph = { 0, 0x40, 0x00 };
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(Encoding.ASCII.GetBytes("AutoCAD-86 bigfont 1.0\r\n\x1a"));
            bw.Write((ushort)0); bw.Write((ushort)2); bw.Write((ushort)1);
            // This 0x81..0x9F pair covers 0x88, the first byte of the glyph's two-byte code.
            bw.Write((ushort)0x81); bw.Write((ushort)0x9F);
            // Each index entry is 8 bytes (ushort number, ushort length, uint offset) and there
            // are two of them. The bodies therefore start right after the index: info at data, and
            // the glyph at data + info.Length.
            int data = (int)ms.Length + 2 * 8;
            bw.Write((ushort)0); bw.Write((ushort)info.Length); bw.Write((uint)data);
            bw.Write((ushort)0x889F); bw.Write((ushort)glyph.Length); bw.Write((uint)(data + info.Length));
            bw.Write(info); bw.Write(glyph);
            SHXFont f = SHXFont.Read(new MemoryStream(ms.ToArray()), sjis);
            double adv;
            // Unicode 0x4E9C encodes under code page 932 to bytes 88 9F, which name shape 0x889F.
            // GetAllRunes must map that shape back to the same character.
            f.RawGetGlyph(0x4E9C, out adv);
            Assert.Equal(4, adv);
            Assert.Contains(0x4E9C, f.GetAllRunes());
        }
    }
}
