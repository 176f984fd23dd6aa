/*
 * Streams SVG text straight to a byte stream. The constructor writes the document header and an
 * inner group that flips the Y axis, then entities are written one at a time, each as a circle,
 * arc, line, ellipse or path element styled with the current color. Every coordinate is shifted by
 * the extents' left and bottom edges so that corner lands at the group's origin. A sentinel method
 * must be called last to close the open group and document; the file variant also closes the
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.DataExchange {
    internal class SVGWriter {
        private Stream stream;

        private Color color = Color.Black;
        private double penwidth = 1.0;

        private Set<LinkListNode<Entity>> filter;

        /// <summary>
        /// Left and bottom of the extents, subtracted from every x and y written, e.g. with left 10
        /// and bottom 20 the point (15, 30) is written as (5, 10).
        /// </summary>
        private double geomDX;
        private double geomDY;

        public SVGWriter(Stream stream, Extents2d extents, Set<LinkListNode<Entity>> filter) {
            this.stream = stream;
            this.filter = filter;
            geomDX      = extents.Left;
            geomDY      = extents.Bottom;

            // Header order matters: the canvas is sized to the extents, and the inner group gets
            // scale factors 1 and -1 with a vertical shift of -Height so Y-up drawing coordinates
            // come out upright in SVG's Y-down space.
            Write(CT.SVG_PREAMBLE);
            Write(CT.SVG_CANVAS_FORMAT, 0, 0, extents.Width, extents.Height, extents.Width, extents.Height);
            Write(CT.SVG_INNERCANVAS_FORMAT, 1, -1);
            Write(CT.SVG_INNERCANVAS_TRANSLATE, 0, -extents.Height);
        }

        /// <summary>
        /// Rejects null nodes or entities, anything outside a non-null filter, and entities on a
        /// hidden layer; with a null filter only the layer check applies.
        /// </summary>
        public static bool EntityCanBeWritten(LinkListNode<Entity> ent, Set<LinkListNode<Entity>> filter) {
            if (ent == null || ent.Data == null)
                return false;
            if (filter != null) {
                if (!filter.Contains(ent))
                    return false;
            }
            Entity e = ent.Data;
            if (e.Layer != null) {
                if (e.Layer.Data != null) {
                    if (e.Layer.Data.Visible == false)
                        return false;
                }
            }
            return true;
        }

        public void WriteEntity(LinkListNode<Entity> ient) {
            if (EntityCanBeWritten(ient, filter) == false)
                return; // non va stampata

            // The three low bytes of the physical color are unpacked, and the order passed to
            // FromArgb puts bits 16 to 23 in the Color's red channel and bits 0 to 7 in its blue
            // channel, with full opacity.
            int abgr = ient.Data.PhysicalColor(ient.Data.Drawing.CreateRegenData());
            int r = ((abgr >> 0) & 0xFF), g = ((abgr >> 8) & 0xFF), b = ((abgr >> 16) & 0xFF);

            color = Color.FromArgb(255, b, g, r);

            Entity e = ient.Data;
            if (e is EntityCircle) {
                WriteCircle(((EntityCircle)e).Circle);
            } else if (e is EntityEllipse) {
                WriteEllipse(((EntityEllipse)e).Ellipse);
            } else if (e is EntityArc) {
                WriteArc(((EntityArc)e).Arc);
            } else if (e is EntityLine) {
                WriteLine(((EntityLine)e).Line);
            } else if (e is EntityText) {
                WriteText((EntityText)e);
            } else if (e is EntityHatch) {
                WriteHatch((EntityHatch)e);
            } else if (e is Cam2d2.EntityPart) {
                WritePart((Cam2d2.EntityPart)e);
            } else {
                // Any other entity type is approximated as a region with tolerance 0.1 and drawn
                // as an outline.
                Region2d region = e.ToRegion(0.1);
                this.WriteRegion(region, false);
            }
        }
        /// <summary>
        /// Parts are drawn twice from the same region: first filled with the part's fill color,
        /// then outlined in black; the shared color is left black afterwards.
        /// </summary>
        private void WritePart(Cam2d2.EntityPart ep) {
            int abgr = ep.Part.Part.GetFillRGB();
            int r = ((abgr >> 0) & 0xFF), g = ((abgr >> 8) & 0xFF), b = ((abgr >> 16) & 0xFF);

            color = Color.FromArgb(255, b, g, r);
            List<Poly2d> geom = ep.GetGeometry();
            Region2d reg = new Region2d();
            foreach (Poly2d poly in geom) {
                reg.AddRaw(poly);
            }
            WriteRegion(reg, true);
            color = Color.Black;
            WriteRegion(reg, false);
        }
        private void WriteHatch(EntityHatch eh) {
            // Only solid and texture hatches are filled; other styles are written as outlines.
            bool fill = (eh.Style == HatchStyle.Solid || eh.Style == HatchStyle.Texture);
            Region2d region = eh.ToRegion(0.1);
            WriteRegion(region, fill);
        }

        private void WriteText(EntityText et) {
            Region2d region = et.ToRegion(0.1);
            // Fonts whose names start with the stroke-font prefix are pen-drawn outlines; other
            // fonts are written as filled shapes.
            if (et.FontName.StartsWith(CT.FONTNAME_GENAMO)) {
                WriteRegion(region, false); // penna
            } else {
                WriteRegion(region, true); // riempimento
            }
        }

        public void WriteBlock(BlockDefinition block) {
            for (LinkListNode<Entity> lln = block.Entities.First; lln != null; lln = lln.Next) {
                WriteEntity(lln);
            }
        }

        public void WriteCircle(Circle2d c) {
            Write(CT.SVG_CIRCLE,
                c.Center.X - geomDX, c.Center.Y - geomDY, c.Radius, StyleString(false));
        }

        public void WriteArc(Arc2d a) {
            // Arcs whose segment height is below 0.1 are written as a straight line between the
            // endpoints; otherwise the large-arc flag is set from a sweep of at least pi and the
            // sweep flag from counter-clockwise direction.
            if (a.SegmentHeight < 0.1) {
                WriteLine(new Line2d(a.Start, a.End));
            } else {
                Write(CT.SVG_ARC,
                   a.Start.X - geomDX, a.Start.Y - geomDY,
                   a.Radius, a.Radius, 0, a.SweepAngle >= Angle.Pi ? 1 : 0,
                   a.Direction == DALVEREX.Genamo.Direction.CCW ? 1 : 0,
                   a.End.X - geomDX, a.End.Y - geomDY,
                   StyleString(false));
            }
        }

        private void WriteLine(Line2d l) {
            Write(CT.SVG_LINE,
                l.X1 - geomDX, l.Y1 - geomDY,
                l.X2 - geomDX, l.Y2 - geomDY,
                StyleString(false));
        }

        public void WriteEllipse(Ellipse2d elp) {
            double startX, startY, startRot, endX, endY;
            Point2d st = elp.Start, en = elp.End;
            double st0 = elp.StartParam;
            // The end parameter is wrapped past the start before the sweep is taken, e.g. start
            // 5.5 and end 0.5 give end 0.5 + 2pi, about 6.78, so the sweep is about 1.28 rad,
            // roughly 73 degrees.
            double en0 = elp.EndParam; if (en0 < st0) en0 += Angle.TwoPi;
            double ts  = en0 - st0;

            startX = st.X; startY = st.Y; startRot = elp.MajorAxis.Angle;
            endX = en.X; endY = en.Y;
            // A sweep above 359 degrees is written as a whole ellipse rotated by the major axis
            // angle; shorter ones become a path arc with the sweep flag always 1.
            if (ts * Angle.RAD2DEG > 359.0) {
                Write(CT.SVG_ELLIPSE,
                    elp.Center.X - geomDX, elp.Center.Y - geomDY,
                    elp.MajorAxis.Angle * Angle.RAD2DEG, elp.MajorRadius, elp.MinorRadius,
                    StyleString(false));
            } else {
                Write(CT.SVG_ARC,
                    startX - geomDX, startY - geomDY,
                    elp.MajorRadius, elp.MinorRadius, startRot * Angle.RAD2DEG, ts >= Angle.Pi ? 1 : 0,
                    1,
                    endX - geomDX, endY - geomDY, StyleString(false));
            }
        }

        /// <summary>
        /// The whole region goes into one path element: each polyline with edges starts a subpath
        /// at its start point, adds a line or arc command per edge and closes only if the polyline
        /// is closed; the style attribute follows the path data.
        /// </summary>
        private void WriteRegion(Region2d reg, bool filled) {
            Write(CT.SVG_POLY_OPEN);
            foreach (Poly2d poly in reg) {
                if (poly.EdgeCount > 0) {
                    Write(CT.SVG_POLY_START, poly.Start.X - geomDX, poly.Start.Y - geomDY);
                    foreach (Arc2d a in poly) {
                        if (!a.Linear)
                            Write(CT.SVG_POLY_ARC,
                                a.Radius, a.Radius, 0, a.SweepAngle >= Angle.Pi ? 1 : 0,
                                a.Direction == DALVEREX.Genamo.Direction.CCW ? 1 : 0,
                                a.End.X - geomDX, a.End.Y - geomDY);
                        else
                            Write(CT.SVG_POLY_LINE, a.End.X - geomDX, a.End.Y - geomDY);
                    }
                    if (poly.Closed) {
                        Write(CT.SVG_POLY_CLOSE);
                    }
                }
            }
            Write(CT.SVG_PATH_DATA_END);
            Write(StyleString(filled));
            Write(CT.SVG_POLY_END);
        }

        // dati filled e attributi attuali, costruisci stringa svg che definisce
        // gli attributi di riempimento e penna
        private string StyleString(bool fill) {
            // Outline style strokes in the current color at the pen width with no fill; filled
            // style fills in the current color with no stroke.
            List<string> styles = new List<string>();
            if (fill == false) {
                styles.Add( CT.SVG_STROKE + RGBString(color));
                styles.Add( CT.SVG_STROKEWIDTH + RTOS(penwidth) + CT.SVG_PXSIZE);
                styles.Add( CT.SVG_STROKEOPAC);
            } else {
                styles.Add( CT.SVG_NO_STROKE);
            }
            if (fill == true) {
                styles.Add( CT.SVG_FILLCOLOR + RGBString(color));
                styles.Add( CT.SVG_FILLOPAC);
            } else {
                styles.Add( CT.SVG_NO_FILL);
            }
            return CT.SVG_STYLE + string.Join(CT.SVG_SEP, styles.ToArray()) + CT.SVG_STYLE_6;
        }

        // data classe di colori, reso stringa RGB()
        private string RGBString(Color color) {
            int r = color.R, g = color.G, b = color.B;
            // Colors with all three channels above 240 are written as black, e.g. white (255, 255,
            // 255) becomes rgb(0, 0, 0).
            if (r > 240 && g > 240 && b > 240) { r = g = b = 0; }
            return string.Format(CT.SVG_COLOR, ITOA(r), ITOA(g), ITOA(b));
        }


        /// <summary>
        /// Closes the inner group and the document but leaves the stream open, as CreateSVG needs
        /// to return it.
        /// </summary>
        public void WriteSentinel() {
            Write(CT.SVG_INNERCANVAS_CLOSE);
            Write(CT.SVG_CANVAS_CLOSE);
        }

        // usare quando si vuole ANCHE chiudere lo stream (file writer)
        public void WriteSentinelAndClose() {
            Write(CT.SVG_INNERCANVAS_CLOSE_FILE);
            Write(CT.SVG_CANVAS_CLOSE);
            stream.Close();
        }

        // formattazione coi punti al posto che le virgole
        private string RTOS(double d) {
            // G17 keeps enough digits to round-trip the double, with invariant formatting.
            return d.ToString("G17", NumberFormatInfo.InvariantInfo);
        }
        private string ITOA(int i) {
            return i.ToString(NumberFormatInfo.InvariantInfo);
        }

        private void Write(string fmt, params object[] data) {
            // Each call formats in invariant culture and writes the UTF-8 bytes at once, so output
            // order follows call order exactly.
            string res = string.Format(NumberFormatInfo.InvariantInfo, fmt, data);
            byte[] bf = Encoding.UTF8.GetBytes(res);
            stream.Write(bf, 0, bf.Length);
        }
    }
}
