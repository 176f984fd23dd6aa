/*
 * Captures all of a Painter's drawing settings in an immutable snapshot and writes them back
 * later, pairing a save with a restore. The Painter constructor copies each property into a
 * readonly field. Restore assigns them all back onto whichever Painter it is given, so a caller
 * can change settings for a while and then return to the captured ones. DefaultAttributes is a
 * fixed baseline built from hard-coded values.
 */
using System;

namespace Turtle
{
    public class GraphicAttributes
    {
        #region Fields
        public readonly Int32 Color;
        public readonly Double Opacity;
        public readonly Boolean AntiGrain;
        public readonly Hatch Hatch;
        public readonly FillStyle FillStyle;
        public readonly Double LineWidth;
        public readonly LineStyle LineStyle;
        /// <summary>
        /// Only the array reference is stored, so a later change to the array's elements also shows
        /// through this snapshot.
        /// </summary>
        public readonly Double[] LineStyleDashes;
        public readonly EndCap EndCaps;
        public readonly LineJoin LineJoin;
        public readonly Picture Pattern;
        public readonly Transform2 Transform;
        public readonly Rectangle2i Clip;
        public readonly Transform2 PatternTransform;
        public readonly FillMode FillMode;
        public readonly String Font;
        /// <summary>
        /// A single shared instance built by the private constructor; because every field is
        /// readonly, it can be restored onto any number of painters.
        /// </summary>
        public static readonly GraphicAttributes DefaultAttributes = new GraphicAttributes();
        #endregion

        #region Constructor
        /// <summary>
        /// Baseline values: full opacity, zero line width, identity transforms, and a null pattern,
        /// clip and font.
        /// </summary>
        private GraphicAttributes()
        {
            this.Color = 0;
            this.Opacity = 1;
            this.AntiGrain = false;
            this.Hatch = Hatch.Cross;
            this.FillStyle = FillStyle.Solid;
            this.LineWidth = 0;
            this.LineStyle = LineStyle.Continuous;
            this.LineStyleDashes = Painter.DefaultLineStyleDashes;
            this.EndCaps = EndCap.Flat;
            this.LineJoin = LineJoin.Bevel;
            this.Pattern = null;
            this.Transform = Transform2.Identity;
            this.Clip = null;
            this.PatternTransform = Transform2.Identity;
            this.FillMode = FillMode.EvenOdd;
            this.Font = null;
        }

        public GraphicAttributes(Painter p)
        {
            this.Color = p.Color;
            this.Opacity = p.Opacity;
            this.AntiGrain = p.AntiGrain;
            this.Hatch = p.Hatch;
            this.FillStyle = p.FillStyle;
            this.LineWidth = p.LineWidth;
            this.LineStyle = p.LineStyle;
            this.LineStyleDashes = p.LineStyleDashes;
            this.EndCaps = p.EndCaps;
            this.LineJoin = p.LineJoin;
            this.Pattern = p.Pattern;
            this.Transform = p.Transform;
            this.Clip = p.Clip;
            this.PatternTransform = p.PatternTransform;
            this.FillMode = p.FillMode;
            this.Font = p.Font;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Overwrites all sixteen settings on p, including transform and clip, so anything changed
        /// on p since the snapshot is lost; the snapshot itself stays unchanged and can be restored
        /// again.
        /// </summary>
        public virtual void Restore(Painter p)
        {
            p.Color = this.Color;
            p.Opacity = this.Opacity;
            p.AntiGrain = this.AntiGrain;
            p.Pattern = this.Pattern;
            p.Hatch = this.Hatch;
            p.FillStyle = this.FillStyle;
            p.LineStyleDashes = this.LineStyleDashes;
            p.LineStyle = this.LineStyle;
            p.LineWidth = this.LineWidth;
            p.EndCaps = this.EndCaps;
            p.LineJoin = this.LineJoin;
            p.Transform = this.Transform;
            p.Clip = this.Clip;
            p.PatternTransform = this.PatternTransform;
            p.FillMode = this.FillMode;
            p.Font = this.Font;
        }
        #endregion
    }
}
