using System; 
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// linetype for objects in Drawing
    /// </summary>
    public class LineType : IDrawingXmlIO
    {
        /// <summary>
        /// Line type data owned by a drawing. Pattern holds alternating dash and gap lengths, dash
        /// first, and a null pattern marks ByBlock or ByLayer.
        /// </summary>
        private string name;
        private string description;
        private double[] pattern;
        private Drawing drawing;
        internal bool ReadOnly;
        /// <summary>
        /// Largest gap length in the pattern, recomputed whenever the pattern is set through a
        /// constructor or read from XML.
        /// </summary>
        private double maxspace;

        /// <summary>
        /// Create new linetype data
        /// </summary>
        internal LineType()
        {
        }

        /// <summary>
        /// Create new linetype data
        /// </summary>
        /// <param name="name">Name of line type, reference is used directly</param>
        /// <param name="description">Description of line type, string is *not* copied,reference is used directly</param>
        /// <param name="pattern">Pattern of segments of line type, float array is copied</param>
        internal LineType(string name, string description, double[] pattern, bool read_only)
        {
            this.name = name;
            this.description = description;
            if (pattern != null)
            {
                // The pattern array is cloned so later edits to the caller's array cannot change
                // this line type or its cached spacing.
                this.pattern = (double[])pattern.Clone();
                ComputeSpacing();
            }
            else
            {
                this.pattern = null;
                // Without a pattern there are no gaps, so the spacing is zero.
                maxspace = 0;
            }
            ReadOnly = read_only;
        }

        /// <summary>
        /// Create new linetype data
        /// </summary>
        /// <param name="name">Name of line type, string is copied</param>
        /// <param name="description">Description of line type, string is *not* copied, reference is used directly</param>
        /// <param name="pattern">Pattern of segments of line type, float array is copied</param>
        public LineType(string name, string description, double[] pattern)
        {
            // Unlike the internal constructor, this one clones the name. It throws if name is
            // null.
            this.name = (string)name.Clone();
            this.description = description;
            if (pattern != null)
            {
                this.pattern = (double[])pattern.Clone();
                ComputeSpacing();
            }
            else
            {
                this.pattern = null;
            }
            ReadOnly = false;
        }

        /// <summary>
        /// Copy linetype data
        /// </summary>
        /// <param name="org">The source linetype data</param>
        public LineType(LineType org)
        {
            this.name = org.name;
            this.description = org.description;
            // The spacing is copied rather than recomputed, because the cloned pattern holds the
            // same values as the source.
            this.maxspace = org.maxspace;
            if (org.pattern != null)
            {
                this.pattern = (double[])org.pattern.Clone();
            }
            this.ReadOnly = org.ReadOnly;
        }

        /// <summary>
        /// Only odd positions (1, 3, 5...) are gaps. For example, {5, 2, 1, 3} gives a maxspace of
        /// 3. A pattern with only negative gaps leaves it at 0.
        /// </summary>
        private void ComputeSpacing()
        {
            maxspace = 0;
            if (pattern == null)
            {
                return;
            }
            // P is true while the loop is on a dash entry and flips after every element.
            bool P = true;
            foreach (double v in pattern)
            {
                if (!P)
                {
                    if (v > maxspace)
                    {
                        maxspace = v;
                    }
                }
                P = !P;
            }
        }

        /// <summary>
        /// Name of line type
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Description of line type
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Pattern of linetype, array length must be even
        /// </summary>
        public double[] Pattern
        {
            // The array itself is returned, not a copy, so changing it bypasses ComputeSpacing and
            // alters every holder of this instance.
            get { return pattern; }
        }

        /// <summary>
        /// The drawing which defines all lines and colors in drawing.
        /// </summary>
        public Drawing Drawing
        {
            get { return drawing; }
            set { drawing = value; }
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>The name of line type</returns>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Draw preview line on surface
        /// </summary>
        /// <param name="where">Graphics object of panel where to paint</param>
        /// <param name="pen">pen</param>
        /// <param name="repeats"></param>
        /// <param name="x1">x coord of left end of line</param>
        /// <param name="x2">x coord or right end of line</param>
        /// <param name="y">y coord of the line</param>
        public void DrawPreviewLine(Graphics where, Pen pen, int repeats, int x1, int x2, int y)
        {
            // A solid line is drawn when there is no pattern to repeat.
            if (pattern == null || pattern.Length < 1)
            {
                where.DrawLine(pen, x1, y, x2, y);
                return;
            }
            double defscale = 0;

            foreach (double p in this.pattern)
            {
                defscale += p;
            }
            // This is the total length of one pattern times repeats, and it is later scaled to the
            // pixel width. If the pattern sums to zero, sc becomes infinite.
            defscale *= repeats;

            double width = x2 - x1;
            if (width < 1)
            {
                // There is nothing to draw when the target is narrower than one pixel, and this
                // also stops a division result from being used on an empty span.
                return;
            }

            // For example, a pattern {4, 2} with repeats 3 gives defscale 18. Across 72 px, sc is
            // 4, so each dash is 16 px and each gap 8 px.
            double sc = width / defscale;
            double x = x1;


            // The index runs over every element of every repeat, and i % pattern.Length wraps back
            // to the pattern start.
            for (int i = 0; i < pattern.Length * repeats; i++)
            {
                double xx = pattern[i % pattern.Length];
                xx = xx * sc;
                // Even indices are dashes. Each dash is at least 0.51 px long so that zero-length
                // dots stay visible.
                if (i % 2 == 0)
                {
                    where.DrawLine(pen, (float)(x), (float)(y), (float)(x + Math.Max(xx, 0.51)), (float)(y));
                }
                // The cursor advances by the unclamped length, so the minimum dot width does not
                // shift later segments.
                x = x + xx;
            }
        }

        /// <summary>
        /// Form button image of line type
        /// </summary>
        /// <returns>A 64x16 pixels 24-bit RGB image</returns>
        public Bitmap ButtonImage()
        {
            Bitmap ret = new Bitmap(64, 16);
            Graphics gfx = Graphics.FromImage(ret);
            // The fill is wider than the 64 px bitmap, and GDI+ clips it to the image.
            gfx.FillRectangle(Brushes.White, 0, 0, 150, 16);
            // The line repeats three times across the full 64 px width, at the vertical centre.
            DrawPreviewLine(gfx, Pens.Black, 3, 0, 64, 8);
            gfx.Dispose();
            return ret;
        }
        /// <summary>
        /// Test if this LineType is identical to obj. 
        /// obj must be type LineType.
        /// </summary>
        /// <param name="obj">Another LineType object</param>
        /// <returns>Return true if this LineType is identical to obj</returns>
        public override bool Equals(object obj)
        {
            LineType other = obj as LineType;
            if (other == null)
            {
                // Non-LineType objects fall back to reference equality.
                return base.Equals(obj);
            }
            if (name != other.Name)
            {
                return false;
            }
            if (description != other.Description)
            {
                return false;
            }
            // This is a reference check first. The elements are only compared when the two arrays
            // are different objects.
            if (pattern != other.Pattern)
            {
                if (pattern == null || other.Pattern == null || pattern.Length != other.Pattern.Length)
                {
                    return false;
                }
                for (int i = 0; i < pattern.Length; i++)
                {
                    if (pattern[i] != other.Pattern[i])
                    {
                        return false;
                    }
                }
            }
            if (ReadOnly != other.ReadOnly)
            {
                return false;
            }

            // drawing is ignored, as linetables are never compared in different drawings
            return true;
        }

        /// <summary>
        /// Compute hash code
        /// </summary>
        /// <returns>Compute hash code</returns>
        public override int GetHashCode()
        {
            // Hashing is by reference while Equals compares by value. Equal line types can
            // therefore hash differently, so do not use value-equal instances as dictionary keys
            // that expect to match each other.
            return base.GetHashCode();
        }

        /// <summary>
        /// Maximum spacing
        /// </summary>
        public double MaxSpacing
        {
            get
            {
                return maxspace;
            }
        }

        #region IDrawingXmlIO Members

        public void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            int index;
            where = wd.CreateFIDObject(wd.Linetypes,LTF.LineType,this,out index);

            wd.WriteString(where, LTF.Name, name);
            wd.WriteString(where, LTF.Description, description);
            // A pattern is only written when it has at least one dash/gap pair. A null pattern
            // (ByBlock, ByLayer) is left out of the XML.
            if (pattern != null && pattern.Length >= 2)
            {
                wd.WriteRealArray(where, LTF.Pattern, pattern);
            }
            wd.WriteBool(where, LTF.ReadOnly, ReadOnly);
        }

        public void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode source)
        {
            name = rd.ReadString(source, LTF.Name);
            description = rd.ReadString(source, LTF.Description);
            pattern = rd.ReadRealArray(source, LTF.Pattern);
            ReadOnly = rd.ReadBool(source, LTF.ReadOnly);
            // This must run after the pattern is read, or MaxSpacing keeps its old value.
            ComputeSpacing();
        }

        #endregion
    }
}
