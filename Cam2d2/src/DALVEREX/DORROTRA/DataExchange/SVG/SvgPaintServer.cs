/*
 * Chooses how a shape's fill or stroke is painted, based on a paint string. A string starting with
 * a particular prefix is looked up as a named object, which must be a gradient or a pattern. Two
 * other constants select a server that draws nothing, and anything else is parsed as a colour.
 * Gradient servers gather stops from the gradient and from every gradient it references, then
 * paint one averaged colour. Pattern servers tile the pattern's children over the shape's bounding
 * box, clipped to the shape. Context and target state are pushed and popped in matched pairs
 * around each nested read or render.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.DataExchange.SVG;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public abstract class SvgPaintServer
    {
        public abstract void Fill(SvgContext context, SvgPathGeometry geom, SvgTarget target);
        public abstract void Stroke(SvgContext context, SvgPathGeometry geom, SvgTarget target);

        /// <summary>
        /// Throws when a reference names nothing, when it names something other than a gradient or
        /// pattern, or when a colour cannot be parsed. The opacity argument is used only for solid
        /// colours.
        /// </summary>
        public static SvgPaintServer Parse(SvgContext context, string str, double opacity, SvgTarget target)
        {
            if (str.StartsWith(ad.ajm.qmr()))
            {
                SvgObject obj;
                // The whole string, prefix included, is used as the lookup key.
                if (!context.Document.TryGetNamedObject(str, out obj))
                {
                    throw new Exception(ad.ajm.qms() + str + ad.ajm.dmo());
                }
                SvgGradient grad = obj as SvgGradient;
                if (grad != null) return new SvgPaintServerGradient(context, grad, target);
                SvgPattern pat = obj as SvgPattern;
                if (pat != null) return new SvgPaintServerPattern(context, pat, target);
                throw new Exception(ad.ajm.qmt() + obj.ToString() + ad.ajm.qmu() + str);

            } 
            else if (str == ad.ajm.jmz() || str == ad.ajm.kya())
            {
                return new SvgPaintServerNone();
            } 
            else
            {
                // Null is passed as the fallback, and a null result is treated as unparsable.
                SvgColor color = SvgColor.Get(str, null);
                if (color == null)
                    throw new Exception(ad.ajm.qmv() + str);
                return new SvgPaintServerSolidColor(color, opacity);
            }
        }
    }

    class SvgPaintServerGradient : SvgPaintServer
    {
        /// <summary>
        /// Stops from the whole reference chain, sorted by offset once collection finishes.
        /// </summary>
        List<StopData> stops = new List<StopData>();
        /// <summary>
        /// Each gradient may be visited once. If A references B and B references A, the second
        /// visit to A throws instead of recursing forever.
        /// </summary>
        HashSet<SvgGradient> visitedGradients = new HashSet<SvgGradient>();
        public SvgPaintServerGradient(SvgContext context, SvgGradient grad, SvgTarget target)
        {
            RecursiveAppendGradientTemplate(context, grad, target);
            stops.Sort((a, b) => a.Offset.CompareTo(b.Offset));
        }

        private void RecursiveAppendGradientTemplate(SvgContext context, SvgGradient grad, SvgTarget target)
        {
            if (!visitedGradients.Add(grad))
            {
                throw new Exception("Circular gradient reference: " + grad.ToString());
            }
            // The gradient is pushed only to read its reference attribute and is popped before
            // recursing, so the referenced gradient is read from the same context depth.
            context.Push(grad, target, true);
            string refId = context.ResolveString(ad.ajm.yfj(), ad.ajm.dkb());
            context.Pop(target);

            // No reference means the compared default was returned, and the chain ends.
            if (refId != ad.ajm.dkb())
            {
                SvgObject obj;
                if (!context.Document.TryGetNamedObject(refId, out obj))
                {
                    throw new Exception(ad.ajm.yfp() + refId);
                }
                SvgGradient grad2 = obj as SvgGradient;
                if (grad2 == null)
                {
                    throw new Exception(ad.ajm.yfq() + obj?.ToString() + ad.ajm.yfr());
                }
                RecursiveAppendGradientTemplate(context, grad2, target);
            }

            context.Push(grad, target, true);
            // Only SvgStop children count. Each stop is pushed on top of its gradient so
            // GetStopData resolves values within that context.
            foreach (SvgObject child in grad.Children)
            {
                SvgStop stop = child as SvgStop;
                if (stop != null)
                {
                    context.Push(child, target, true);
                    stops.Add(stop.GetStopData(context));
                    context.Pop(target);
                }
            }
            context.Pop(target);
        }

        /// <summary>
        /// Takes the arithmetic mean of each channel using integer division, plus the mean opacity.
        /// For stops 0xFF0000 at opacity 1 and 0x0000FF at opacity 0.5, the result is 0x7F007F at
        /// 0.75. With no stops it gives colour 0 at opacity 1.
        /// </summary>
        private void GetMedianColor(out SvgColor color, out double opacity)
        {
            int ra = 0;
            int ga = 0;
            int ba = 0;
            double oa = 0;
            foreach (StopData stop in stops)
            {
                int rgb = stop.Color.RGB;
                ra += (rgb & 0xFF0000) >> 16;
                ga += (rgb & 0xFF00) >> 8;
                ba += (rgb & 0xFF);
                oa += stop.Opacity;
            }
            if (stops.Count > 0)
            {
                ra /= stops.Count;
                ga /= stops.Count;
                ba /= stops.Count;
                oa /= stops.Count;
            }
            else
            {
                oa = 1.0;
            }
            color = new SvgColor((ra << 16) | (ga << 8) | ba);
            opacity = oa;
        }

        /// <summary>
        /// The gradient is painted as one flat averaged colour. Stroke below does the same.
        /// </summary>
        public override void Fill(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
            SvgColor scolor;
            double sopacity;
            GetMedianColor(out scolor, out sopacity);
            target.FillPath(geom, scolor, sopacity);
        }

        public override void Stroke(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
            SvgColor scolor;
            double sopacity;
            GetMedianColor(out scolor, out sopacity);
            target.StrokePath(geom, scolor, sopacity);
        }
    }

    public class SvgPaintServerNone : SvgPaintServer
    {
        public override void Fill(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
        }

        public override void Stroke(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
        }
    }

    class SvgPaintServerPattern : SvgPaintServer
    {
        private SvgContext context;
        private SvgPattern pat;
        private SvgTarget target;

        /// <summary>
        /// Reassigned on every Fill and set to null when the pattern has no view box.
        /// </summary>
        Extents2d viewBox;

        public SvgPaintServerPattern(SvgContext context, SvgPattern pat, SvgTarget target)
        {
            this.context = context;
            this.pat = pat;
            this.target = target;
        }

        public override void Fill(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
            // The pattern is pushed so its own attributes are resolved. It is popped before any
            // tile is drawn.
            context.Push(pat, target, true);

            bool viewport_units = (context.ResolveString(ad.ajm.yfs(), ad.ajm.yfd()) == ad.ajm.qkl());
            bool relative_units = (context.ResolveString(ad.ajm.yft(), ad.ajm.qkl()) == ad.ajm.qkl());
            Matrix2d transform = SvgObjectParser.ParseTransform(context.ResolveString(ad.ajm.yfu(), ad.ajm.jmz()));
            string overflow = context.ResolveString(ad.ajm.yfv(), ad.ajm.yfw());

            if (!context.Document.TryGetViewBox(pat, out viewBox))
            {
                viewBox = null;
            }

            string viewtname;
            if (!(pat.Attributes.TryGetValue(ad.ajm.yfi(), out viewtname) ||
                  pat.Attributes.TryGetValue(ad.ajm.yfj(), out viewtname)))
            {
                viewtname = string.Empty;
            }

            double x = context.ResolveXCoord(ad.ajm.juj(), 0);
            double y = context.ResolveYCoord(ad.ajm.qkf(), 0);
            Extents2d geomextents = geom.Box;
            // In relative units the length is resolved against a reference of 1 and then
            // multiplied by the box size. A resolved 0.25 on a box 200 wide therefore gives tiles
            // 50 wide.
            double w = context.ResolveLength(ad.ajm.fjp(), 0, relative_units ? 1 : geomextents.Width);
            double h = context.ResolveLength(ad.ajm.qec(), 0, relative_units ? 1 : geomextents.Height);
            context.Pop(target);
            if (relative_units)
            {
                w *= geomextents.Width;
                h *= geomextents.Height;
            }

            // Starts as the parsed pattern transform. A view box replaces it with a mapping of the
            // box onto the tile. For example, a view box 10 wide with w of 50 scales by 5.
            Matrix2d patscale = transform;
            if (viewBox != null)
            {
                patscale = Matrix2d.CreateTranslation(-viewBox.Left, -viewBox.Bottom)
                    * Matrix2d.CreateScaling(w / viewBox.Width, h / viewBox.Height);
            }
            else if (viewport_units)
            {
                // Without a view box, viewport units measure the pattern content by rendering it
                // into a bounding-box collector, then scale that content to fill one tile.
                var temp = new SvgTargetCollector(SvgCollectFlags.BoundingBox);
                pat.ForceRender(temp, new SvgContext(context.Document, context.Target, false, context.DPI, context.TextData));
                Extents2d tempext = temp.Box;
                patscale = Matrix2d.CreateScaling(w / tempext.Width, h / tempext.Height);
            }

            // Tiles of 0.01 or less in either direction draw nothing, which also keeps the tiling
            // loops from running almost endlessly.
            if (w > 0.01 && h > 0.01)
            {
                // The origin is the pattern's x and y, offset from the box corner in relative
                // units. It is then moved by whole tiles so the first tile starts at or just left
                // of the box. For example, x0=130 with Left=20 and w=50 steps back to -20, which
                // the forward loop keeps because -20 is not below -30.
                double x0 = 0, y0 = 0;
                if (relative_units)
                {
                    x0 = geomextents.Left + x;
                    y0 = geomextents.Bottom + y;
                }
                else
                {
                    x0 = x;
                    y0 = y;
                }
                while (x0 > geomextents.Left) x0 -= w;
                for (; x0 < geomextents.Left - w; x0 += w) ;
                while (y0 > geomextents.Bottom) y0 -= h;
                for (; y0 < geomextents.Bottom - h; y0 += h) ;

                // The shape clip surrounds all the tiles and is removed by the final PopClip.
                target.PushClip(geom);
                // Tiles render through a new context built from the caller's document, target, DPI
                // and text data, not through the caller's context.
                SvgContext context2 = new SvgContext(context.Document, context.Target, false, context.DPI, context.TextData);
                for (double xx = x0; xx < geomextents.Right; xx += w)
                {
                    for (double yy = y0; yy < geomextents.Top; yy += h)
                    {
                        context2.Push(pat, target, true);
                        target.PushTransform(Matrix2d.CreateTranslation(xx, yy), true);
                        // The tile clip extends 0.01 beyond each edge, so neighbouring tiles
                        // overlap by 0.02.
                        target.PushClip(SvgPathGeometry.FromRect(-0.01, -0.01, w + 2 * 0.01, h + 2 * 0.01));
                        foreach (SvgObject child in pat.Children)
                        {
                            // Pushed and popped around each child, so every child receives the
                            // same mapping.
                            target.PushTransform(patscale, true);
                            child.Render(target, context2);
                            target.PopTransform();
                        }
                        // Pops run in the reverse order of the pushes above.
                        target.PopClip();
                        target.PopTransform();
                        context2.Pop(target);
                    }
                }
                target.PopClip();
            }
        }

        public override void Stroke(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
            // Strokes ignore the pattern and use one constant colour, falling back to black, at
            // full opacity.
            new SvgPaintServerSolidColor(SvgColor.Get(ad.ajm.qgl(), SvgColor.Black), 1).Stroke(context, geom, target);
        }
    }
    public class SvgPaintServerSolidColor : SvgPaintServer
    {
        private double opacity;
        private SvgColor color;

        /// <summary>
        /// Opacity comes from Parse and is applied to both fill and stroke.
        /// </summary>
        public SvgPaintServerSolidColor(SvgColor color, double opacity)
        {
            this.color = color;
            this.opacity = opacity;
        }

        public override void Fill(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
            target.FillPath(geom, color, opacity);
        }

        public override void Stroke(SvgContext context, SvgPathGeometry geom, SvgTarget target)
        {
            target.StrokePath(geom, color, opacity);
        }
    }
}
