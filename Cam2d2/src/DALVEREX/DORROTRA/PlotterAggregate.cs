/*
 * Wraps a Painter for plotting and rewrites each colour and line width through a PlotStyle.
 * Colours matching a palette index take the style's colour and pen width for that index. They are
 * then adjusted against the background and converted for the style's colour mode. Pictures and
 * patterns are turned gray in non-colour modes, with gray copies cached per source picture until
 * Dispose. Setting Color also sets the line width, so LineWidth reaches the painter directly only
 * for colours outside the palette.
 */
using Turtle;
using DALVEREX.Genamo;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
    public class PlotterAggregate : PainterAggregate
    {
        public PlotStyle PlotStyle;
        // This variable holds the user specified rgb color, so that we dont lose it when indexing
        public int UserColor;
        public Drawing Drawing;

        private double default_lineweight;

        private int background_rgb;

        public PlotterAggregate(Drawing drawing, Painter painter, PlotStyle plotstyle, int background_rgb)
            : base(painter, null)
        {
            PlotStyle = plotstyle;
            Drawing = drawing;
            this.background_rgb = background_rgb;
            InitLUT(plotstyle);
        }

        /// <summary>
        /// Picks the plot style named in the user config, matched case-insensitively, or a new
        /// PlotStyle built from ad.ajm.feo() when none matches.
        /// </summary>
        public PlotterAggregate(Drawing drawing, Painter painter, int background_rgb)
            : base(painter, null)
        {
            Drawing = drawing;
            this.background_rgb = background_rgb;

            string plottername = ad.ajm.dkb();
            using( var config = new UserConfig( ad.ajm.mbd(), false, false ) )
            {
                plottername = config.String( ad.ajm.kyd(), ad.ajm.dkb() ).ToUpper();
            }

            var styles = CommandPlotPDF2.LoadPlotStyles();
            foreach (var s in styles)
                if (s.Name.ToUpper() == plottername)
                {
                    PlotStyle = s;
                    break;
                }

            if (PlotStyle == null)
                PlotStyle = new PlotStyle(ad.ajm.feo(), false);

            InitLUT(PlotStyle);
        }

        /// <summary>
        /// Same case-insensitive lookup and fallback as the constructor, so the result is never
        /// null.
        /// </summary>
        static public PlotStyle FindPlotStyleByName(string stylename)
        {
            PlotStyle style = null;
            stylename = stylename.ToUpper();
            foreach (var s in CommandPlotPDF2.LoadPlotStyles())
                if (s.Name.ToUpper() == stylename)
                {
                    style = s;
                    break;
                }

            if (style == null)
                style = new PlotStyle(ad.ajm.feo(), false);

            return style;
        }

        private Dictionary<int, int> RgbToPlotIndexLUT = new Dictionary<int, int>();
        private Dictionary<Picture, SoftPicture> GrayLUT = new Dictionary<Picture, SoftPicture>();

        /// <summary>
        /// Maps the RGB of each palette index from 1 to 255 back to that index; if two indices
        /// share an RGB value, the higher index wins.
        /// </summary>
        private void InitLUT(PlotStyle style)
        {
            for (int i = 1; i <= 255; i++)
            {
                // convert color in style to actual rgb
                int rgb = ColorUtil.DORROTRAIntToRGB(i);
                RgbToPlotIndexLUT[rgb] = i;
            }
        }

        /// <summary>
        /// Takes rgb and a line width in millimetres and returns the plotted rgb and a width in
        /// pixels.
        /// </summary>
        private void PhysicalPlotProps(ref int rgb, ref double lwt)
        {
            int found_index = 7;
            // Colours not in the palette keep their rgb and the passed line width.
            if (RgbToPlotIndexLUT.TryGetValue(rgb, out found_index))
            {
                rgb = ColorUtil.DORROTRAIntToRGB(this.PlotStyle.Color[found_index]);
                lwt = this.PlotStyle.Penwidth[found_index];
            }

            // if the plotstyle gives us white, but we're printing with a light background
            // just filter it to black
            bool backgroundcolorislight = ColorUtil.IsLightColor(background_rgb);
            // On a light background pure white becomes black, and on a dark one pure black becomes
            // white, so lines stay visible.
            if (backgroundcolorislight && rgb == 0xFFFFFF)
                rgb = 0;
            else if (!backgroundcolorislight && rgb == 0)
                rgb = 0xFFFFFF;

            // apply color mode
            if (PlotStyle.ColorMode == PlotColorMode.Color)
            {
                // no need to do anything
            }
            else if (PlotStyle.ColorMode == PlotColorMode.BlackAndWhite)
            {
                // Black and white mode is two-tone: everything except the background-like colour
                // becomes the contrasting colour, black on light backgrounds and white on dark ones.
                if (backgroundcolorislight)
                {
                    // E.g. red 0xFF0000 on a light background becomes 0.
                    if (rgb != 0xFFFFFF)
                        rgb = 0;
                }
                else
                {
                    if (rgb != 0)
                        rgb = 0xFFFFFF;
                }
            }
            else if (PlotStyle.ColorMode == PlotColorMode.GrayScale)
            {
                rgb = GFXUtil.ColorToGray(rgb);
            }

            // convert from mm to pixels
            double lwtpix;
            // Both axes get the same input and the same output variable, so the single resulting
            // value is used as the width.
            MillimetersToPixels(lwt, lwt, out lwtpix, out lwtpix);

            lwt = lwtpix;
        }

        public override int Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                // Remembers the requested colour so LineWidth can tell whether it is a palette
                // colour.
                UserColor = value;

                // implement plot styles
                int rgb = value;
                // Starts from the last requested width, which the style replaces for palette
                // colours.
                double lwt = default_lineweight;
                PhysicalPlotProps(ref rgb, ref lwt);

                base.Color = rgb;
                base.LineWidth = lwt;
            }
        }

        public override double LineWidth
        {
            get
            {
                return base.LineWidth;
            }
            set
            {
                // Stored for the next Color set; for palette colours the style's pen width set by
                // Color stays in effect.
                default_lineweight = value;
                if (!RgbToPlotIndexLUT.ContainsKey(UserColor))
                    base.LineWidth = value;
            }
        }

        // given a bitmap return a pen plot friendly bitmap depending of the plotconfig
        private Picture GetFinalPicture(Picture p)
        {
            if (p == null)
                return null;

            // In any mode other than Color, returns a gray copy made once per source picture and
            // kept in GrayLUT.
            if (this.PlotStyle.ColorMode != PlotColorMode.Color)
            {
                SoftPicture gray;
                if (!GrayLUT.TryGetValue(p, out gray))
                {
                    gray = p.ToSoftPicture().ToGrayScale();
                    GrayLUT[p] = gray;
                }
                return gray;
            }

            return p;
        }

        public override void DrawPicture(Picture p, double x, double y)
        {
            Picture gp = GetFinalPicture(p);
            base.DrawPicture(gp, x, y);
            // Gray pictures held in GrayLUT are reused by later draws, so they are not disposed here.
            if (gp != null && gp != p && !GrayLUT.ContainsKey(p))
                gp.Dispose();
        }

        public override void DrawPictureT(Picture p, double x, double y)
        {
            Picture gp = GetFinalPicture(p);
            base.DrawPictureT(gp, x, y);
            if (gp != null && gp != p && !GrayLUT.ContainsKey(p))
                gp.Dispose();
        }

        public override Picture Pattern
        {
            get
            {
                return base.Pattern;
            }
            set
            {
                // Patterns get the same gray conversion as drawn pictures.
                base.Pattern = GetFinalPicture(value);
            }
        }

        /// <summary>
        /// Disposes the cached gray copies before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            foreach (var gray in GrayLUT.Values)
                gray.Dispose();
            GrayLUT.Clear();
            base.Dispose();
        }
    }
}
