using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using Turtle;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// Base class for dimension entities.
    /// A dimension is a composite entity, consisting of
    /// "witness lines", the dimension line, text, and arrows.
    /// </summary>
    public abstract class EntityDim : Entity, IExplodable, IDrawingXmlIO
    {
        #region Static

        /// <summary>
        /// Diameter symbol.
        /// </summary>
        protected static readonly string diameterSymbol = 'Ø'.ToString();

        /// <summary>
        /// The font of dimension texts (the one the text of a dimension is made with).
        /// </summary>
        public static string DefaultFont { get { return LTF.fik; } }

        #endregion

        #region Instance

        /// <summary>
        /// Additional text.
        /// </summary>
        internal string text = string.Empty;

        /// <summary>
        /// Text position.
        /// </summary>
        internal Point2d textPosition = Point2d.Origo;

        /// <summary>
        /// Holds the last formatted text; it is written by FormatText each time the text is
        /// computed.
        /// </summary>
        internal string dtext = LTF.rAJ;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EntityDim()
        { }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">Item to copy.</param>
        public EntityDim(EntityDim toCopy) : base(toCopy)
        { }

        /// <summary>
        /// Resolves the text position of the dimension, snapping to the dimension
        /// line center if within a defined threshold.
        /// </summary>
        /// <param name="dset">Dimension settings.</param>
        /// <param name="eli">Entity being dimensioned.</param>
        /// <param name="orgpos">Orignal position of the mouse.</param>
        /// <returns>Resulting text position.</returns>
        public static Point2d SnapTextCenter(DimensionSettings dset, EntityDimLinear eli, Point2d orgpos)
        {
            // The parts are computed with the given settings so the snap matches what is drawn.
            Arc2d dimLine;
            Line2d witness1;
            Line2d witness2;
            Point2d arrow1;
            Point2d arrow2;
            bool flippedArrows;
            string text;

            eli.ComputeParts(dset, out dimLine, out witness1, out witness2, out arrow1, out arrow2, out flippedArrows, out text);

            if (arrow1 == null || arrow2 == null)
            {
                return orgpos;
            }

            // The threshold is 8 times the world scale, so it stays the same on screen at any
            // zoom.
            double threshold = 8.0 * DirectDrawUtil.WorldScale;
            Line2d dimToSnap = new Line2d(arrow1, arrow2);
            // The midpoint is taken between the arrow tips, which stays the measured middle even
            // when the line is extended for flipped arrows.
            Point2d snapPoint = dimToSnap.MidPoint;

            if (orgpos.Distance(snapPoint) < threshold)
            {
                return snapPoint;
            }

            return orgpos;
        }

        /// <summary>
        /// Gets a dimension settings with scaling factors applied.
        /// </summary>
        /// <returns>Scaled dimension settings.</returns>
        public static DimensionSettings GetScaledDimSettings(Drawing drawing)
        {
            // A null drawing falls back to the current one, and with no drawing at all default
            // settings are used.
            if (drawing == null)
            {
                drawing = CoreAPI.CurrentDrawing;
            }

            if (drawing == null)
            {
                return new DimensionSettings();
            }

            return drawing.GetDimensionSettings(true);
        }

        /// <summary>
        /// Applies the correct formatting to the given text value.
        /// </summary>
        /// <param name="dimtxt">Optional dimension text (set with dimtextchange).</param>
        /// <param name="dset">Drawing settings.</param>
        /// <param name="prefix">Prefix to insert.</param>
        /// <param name="val">Value to format.</param>
        /// <returns>Formatted text, cannot be null.</returns>
        protected virtual string FormatText(string dimtxt, DimensionSettings dset, string prefix, double val, bool angularDim)
        {
            // Scaling applies to distances only; angles are never scaled.
            if (!angularDim)
            {
                val *= dset.ValueScaling;
            }
            string dimText;

            Drawing drw = Drawing;

            // A dimension not in a drawing uses the current drawing's units; with neither, a plain
            // number is formatted.
            if (drw == null)
            {
                drw = CoreAPI.CurrentDrawing;
            }

            if (drw == null)
            {
                dimText = prefix + Format.RealToString(val,
                        angularDim ? dset.AngularDecimalPlaces : dset.DecimalPlaces, dset.SuppressZeroes);
            }
            else if (angularDim)
            {
                dimText = prefix + Format.AngleToString(drw, val, dset.AngularDecimalPlaces, dset.SuppressZeroes, true,
                    drw.Variables.AngularUnits);
            }
            else
            {
                dimText = prefix + Format.DistToString(drw, val, dset.DecimalPlaces, dset.SuppressZeroes, false,
                    drw.Variables.LinearUnits);
            }

            // Without user text the formatted value is used as is; otherwise every placeholder in
            // the user text is replaced by the value, e.g. a text of "<> mm" style wraps the
            // number.
            if (string.IsNullOrEmpty(dimtxt))
            {
                dtext = dimText;
                return dimText;
            }
            else
            {
                this.dtext = dimtxt.Replace(LTF.Dim_TextPlaceholder, dimText);
                return dimtxt.Replace(LTF.Dim_TextPlaceholder, dimText);
            }
        }

        /// <summary>
        /// Trims a line to the given extents, removing the part of the line inside the
        /// given extents.
        /// </summary>
        /// <param name="ext">Extents to use.</param>
        /// <param name="orgline">Line to trim.</param>
        /// <param name="part1">First part of the line. Will be null if not found.</param>
        /// <param name="part2">Second part of the line. Will be null if not found.</param>
        protected void TrimLineToExtents(Extents2d ext, Line2d orgline, out Line2d part1, out Line2d part2)
        {
            List<double> parameters = new List<double>();
            part1 = null;
            part2 = null;

            // Parameters 0 and 1 bracket the line so the pieces from the ends up to the first and
            // last crossings are tested too.
            parameters.Add(0.0);

            // compute intersections
            double a, b;

            // Only crossings strictly inside both the line and the box edge count; touching an end
            // or a corner exactly is ignored.
            if (Intersect2d.LineLineParametric(orgline, new Line2d(ext.TopLeft, ext.TopRight), out a, out b) &&
                a > 0.0 && a < 1.0 && b > 0.0 && b < 1.0)
            {
                parameters.Add(a);
            }

            if (Intersect2d.LineLineParametric(orgline, new Line2d(ext.BottomLeft, ext.BottomRight), out a, out b) &&
                    a > 0.0 && a < 1.0 && b > 0.0 && b < 1.0)
            {
                parameters.Add(a);
            }

            if (Intersect2d.LineLineParametric(orgline, new Line2d(ext.BottomLeft, ext.TopLeft), out a, out b) &&
                    a > 0.0 && a < 1.0 && b > 0.0 && b < 1.0)
            {
                parameters.Add(a);
            }

            if (Intersect2d.LineLineParametric(orgline, new Line2d(ext.BottomRight, ext.TopRight), out a, out b) &&
                a > 0.0 && a < 1.0 && b > 0.0 && b < 1.0)
            {
                parameters.Add(a);
            }

            parameters.Add(1.0);

            // Sorting makes neighbouring parameters bound consecutive pieces along the line.
            parameters.Sort();

            for (int i = 0; i < parameters.Count - 1; i++)
            {
                Line2d maybeOutside = new Line2d(orgline.Eval(parameters[i]), orgline.Eval(parameters[i + 1]));

                // Pieces of 0.01 units or less are dropped, and a piece counts as outside when its
                // midpoint is outside the extents.
                if (maybeOutside.Length > 0.01 && !ext.Contains(maybeOutside.MidPoint))
                {
                    if (part1 == null)
                    {
                        part1 = maybeOutside;
                    }
                    else if (part2 == null)
                    {
                        part2 = maybeOutside;
                        // At most two pieces are returned; any further outside piece is ignored.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the double click event.
        /// </summary>
        /// <param name="self">Linklist node in drawing.</param>
        public override void OnDoubleClick(LinkListNode<Entity> self)
        {
            string newText = text;
            // The text changes only when the form returns true; cancelling leaves it as it was.
            if (DimTextForm.Apply(ref newText))
            {
                // The cache is cleared before the text changes so the next draw uses the new text.
                Uncache();
                text = newText;
                return;
            }
        }

        /// <summary>
        /// Trims the given extents by removing the part inside the given extents.
        /// </summary>
        /// <param name="ext">Extents to use in the trim.</param>
        /// <param name="orgarc">Original arc to trim.</param>
        /// <param name="part1">First part. Null if not found.</param>
        /// <param name="part2">Second part. Null if not found.</param>
        protected void TrimArcToExtents(Extents2d ext, Arc2d orgarc, out Arc2d part1, out Arc2d part2)
        {
            List<double> parameters = new List<double>();
            part1 = null;
            part2 = null;

            // compute intersections with the 4 lines of the extents

            List<Point2d> points = new List<Point2d>();
            points.AddRange(Intersect2d.ArcSegment(orgarc, new Line2d(ext.TopLeft, ext.TopRight)));
            points.AddRange(Intersect2d.ArcSegment(orgarc, new Line2d(ext.BottomLeft, ext.BottomRight)));
            points.AddRange(Intersect2d.ArcSegment(orgarc, new Line2d(ext.BottomLeft, ext.TopLeft)));
            points.AddRange(Intersect2d.ArcSegment(orgarc, new Line2d(ext.BottomRight, ext.TopRight)));

            // The arc ends are added as bounds so the pieces from each end to the first crossing
            // are included.
            parameters.Add(0.0);
            parameters.Add(1.0);

            foreach (Point2d p in points)
            {
                parameters.Add(orgarc.Param(p));
            }

            parameters.Sort();

            for (int i = 0; i < parameters.Count - 1; i++)
            {
                double paramA = parameters[i];
                double paramB = parameters[i + 1];

                // Zero-length pieces from duplicate parameters, such as a crossing at a corner,
                // are skipped.
                if (!Calc.IsZero(paramB - paramA))
                {
                    Point2d between = orgarc.Eval((paramA + paramB) * 0.5);
                    if (!ext.Contains(between))
                    {
                        if (part1 == null)
                        {
                            // Each piece keeps the original center and direction, so it follows
                            // the same circle.
                            part1 = Arc2d.CreateCSE(orgarc.Center, orgarc.Eval(paramA), orgarc.Eval(paramB), orgarc.Direction);
                        }
                        else if (part2 == null)
                        {
                            part2 = Arc2d.CreateCSE(orgarc.Center, orgarc.Eval(paramA), orgarc.Eval(paramB), orgarc.Direction);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fixes the given witness line to fit correctly in the dimension.
        /// </summary>
        /// <param name="dset">Drawing settings.</param>
        /// <param name="wit">Witness line to fix.</param>
        protected void FixWitnessLine(DimensionSettings dset, ref Line2d wit)
        {
            if (wit == null)
            {
                return;
            }

            // Witness lines no longer than offset plus extension are left unchanged.
            if (wit.Length > dset.WitnessLineExtension + dset.WitnessLineOffset)
            {
                Vector2d dir = wit.End - wit.Start;
                dir.Normalize();
                // The start moves toward the dimension line by the offset, leaving a gap at the
                // measured object, and the end runs past the dimension line by the extension.
                wit = new Line2d(wit.Start + dir * dset.WitnessLineOffset, wit.End + dir * dset.WitnessLineExtension);
            }
        }

        /// <summary>
        /// Creates an arrow.
        /// </summary>
        /// <param name="tip">Tip of the arrow.</param>
        /// <param name="angle">Angle to use.</param>
        /// <param name="settings">Dimension settings.</param>
        /// <param name="p1">Arrow point 1.</param>
        /// <param name="p2">Arrow point 2.</param>
        protected static void MakeArrow(Point2d tip, double angle, DimensionSettings settings,
            out Point2d p1, out Point2d p2)
        {
            // tip angle for arrow
            double arrowAngle = 0.2007128639793479;
            // The hypotenuse is chosen so the arrow's length along its axis equals ArrowLength.
            double hypot = settings.ArrowLength / Math.Cos(arrowAngle);
            // compute the two points of the arrow
            p1 = tip.Polar(angle - arrowAngle, hypot);
            // The two back corners are spread by the same angle on either side of the arrow
            // direction.
            p2 = tip.Polar(angle + arrowAngle, hypot);
        }

        /// <summary>
        /// Draw an arrow at the given position.
        /// </summary>
        /// <param name="painter">Painter to use.</param>
        /// <param name="tip">Tip of the arrow.</param>
        /// <param name="angle">Angle for the arrow.</param>
        /// <param name="settings">Dimension settings.</param>
        protected void DrawArrow(Painter painter, Point2d tip, double angle, DimensionSettings settings)
        {
            Point2d p1, p2;
            MakeArrow(tip, angle, settings, out p1, out p2);

            // The corners are given as tip, p2, p1.
            painter.FillTriangleT(tip.X, tip.Y, p2.X, p2.Y, p1.X, p1.Y);
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Adds the dimension to the given drawing.
        /// </summary>
        /// <param name="drw">Drawing to add to.</param>
        /// <param name="ent">Entity to add.</param>
        internal static void AddDimToDrawing(Drawing drw, Entity ent)
        {
            // Nothing is added when either the drawing or the entity is null.
            if (drw == null || ent == null)
            {
                return;
            }

            // get settings
            DimensionSettings dset = drw.GetDimensionSettings(false);

            // A layer named in the settings is used, and created with color 7 if it does not
            // exist; an empty name keeps the entity's own layer.
            if (!string.IsNullOrWhiteSpace(dset.Layer))
            {
                LinkListNode<Layer> foundLayer = drw.LayerByName(dset.Layer);
                if (foundLayer == null)
                {
                    Layer newLayer = new Layer(dset.Layer, CadColor.Foreground);
                    foundLayer = drw.AddLayer(newLayer, true);
                }

                // assert: found layer not null
                if (foundLayer != null)
                {
                    ent.Layer = foundLayer;
                }
            }

            // The entity is added after its layer is set.
            CoreAPI.AddEntity(drw, ent);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Computes the final text without drawing the entity.
        /// </summary>
        /// <param name="dset">Drawing settigns.</param>
        /// <returns>Text, including surrounding prefixes and symbols.</returns>
        public string ComputeFinalText(DimensionSettings dset)
        {
            Arc2d dimLine;
            Line2d witness1;
            Line2d witness2;
            Point2d arrow1;
            Point2d arrow2;
            bool flippedArrows;
            string text;

            ComputeParts(dset, out dimLine, out witness1,
                out witness2, out arrow1, out arrow2, out flippedArrows, out text);

            // Never returns null, even when ComputeParts gives no text.
            return text ?? string.Empty;
        }

        /// <summary>
        /// Explode default method.
        /// </summary>
        /// <param name="result">Resulting entities.</param>
        /// <param name="matrix">Transformation matrix.</param>
        /// <param name="recursive">True to perform explode recursively.</param>
        /// <returns>Explosion behaviour.</returns>
        public virtual ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
        {
            // get settings
            DimensionSettings dset = GetScaledDimSettings(null);

            Arc2d dimLine;
            Arc2d splitDimLine1 = null;
            Arc2d splitDimLine2 = null;
            Line2d witness1;
            Line2d witness2;
            Point2d arrow1;
            Point2d arrow2;
            bool flippedArrows;
            string dimText;
            Extents2d dimTextExtents = null;
            bool hasDimText = false;

            // Parts are computed with scaled settings, the same as drawing uses, so the exploded
            // pieces match what is shown.
            ComputeParts(dset, out dimLine, out witness1,
                out witness2, out arrow1, out arrow2, out flippedArrows, out dimText);


            // render the text
            if (!string.IsNullOrWhiteSpace(dimText))
            {
                hasDimText = true;
                // Without a dimension line no split lines are made, so that line is left out of
                // the result.
                if (dimLine != null)
                {
                    using (PainterExtentsRecorder rec = new PainterExtentsRecorder())
                    {
                        Rectangle2 r = rec.GetTextPath(dimText, textPosition.x,
                            textPosition.y, dset.TextHeight,
                            0.0, TextAlign.MiddleCenter, Transform2.Identity).Extents;
                        dimTextExtents = new Extents2d(r.XMin, r.YMin, r.XMax, r.YMax);
                        // swell the text height
                        dimTextExtents.Offset(dset.TextHeight * 0.25);
                    }

                    if (dimLine != null)
                    {
                        // Straight dimension lines are trimmed as segments; curved ones go through
                        // the arc trimming.
                        if (dimLine.Linear)
                        {
                            // cut line segment
                            Line2d part1;
                            Line2d part2;
                            TrimLineToExtents(dimTextExtents, new Line2d(dimLine.Start, dimLine.End),
                                out part1, out part2);
                            if (part1 != null)
                            {
                                splitDimLine1 = Arc2d.CreateFromLine(part1);
                            }

                            if (part2 != null)
                            {
                                splitDimLine2 = Arc2d.CreateFromLine(part2);
                            }
                        }
                        else
                        {
                            // cut an arc
                            Arc2d part1;
                            Arc2d part2;
                            TrimArcToExtents(dimTextExtents, dimLine, out part1, out part2);

                            if (part1 != null)
                            {
                                splitDimLine1 = new Arc2d(part1);
                            }
                            if (part2 != null)
                            {
                                splitDimLine2 = new Arc2d(part2);
                            }
                        }
                    }
                }
            }

            // add the two dimension lines
            if (!hasDimText)
            {
                TryAddArcOrLine(dset, dimLine, result);
            }

            if (splitDimLine1 != null)
            {
                TryAddArcOrLine(dset, splitDimLine1, result);
            }

            if (splitDimLine2 != null)
            {
                TryAddArcOrLine(dset, splitDimLine2, result);
            }

            // add the two witness lines
            if (witness1 != null)
            {
                TryAddArcOrLine(dset, Arc2d.CreateFromLine(witness1), result);
            }

            if (witness2 != null)
            {
                TryAddArcOrLine(dset, Arc2d.CreateFromLine(witness2), result);
            }

            // add the arrows
            if (arrow1 != null && dimLine != null)
            {
                // The arrow direction comes from the line's tangents, with half a turn added when
                // the arrows are flipped, to match what DirectDraw shows.
                TryAddArrow(dset, arrow1, dimLine.StartTangent + (flippedArrows ? Math.PI : 0.0), result);
            }

            if (arrow2 != null && dimLine != null)
            {
                TryAddArrow(dset, arrow2, dimLine.EndTangent + (flippedArrows ? 0.0 : Math.PI), result);
            }

            // add the text if needed
            if (hasDimText)
            {
                TryAddText(dset, dimText, textPosition, result);
            }

            return ActionBehaviour.Done;
        }

        /// <summary>
        /// Tries to add text to the list.
        /// </summary>
        /// <param name="dset">Dimension settings.</param>
        /// <param name="txt">Text to add.</param>
        /// <param name="textPosition">Text position.</param>
        /// <param name="result">Result list to add to.</param>
        protected static void TryAddText(DimensionSettings dset, string txt, Point2d textPosition, List<Entity> result)
        {
            // Blank text or a null position adds nothing.
            if (string.IsNullOrWhiteSpace(txt) || textPosition == null)
            {
                return;
            }

            EntityText et = new EntityText(LTF.fik, txt, textPosition, 0.0, dset.TextHeight, TextJustify.Center, TextJustify.Center);
            et.Color = dset.TextColor;
            result.Add(et);
        }

        /// <summary>
        /// Tries to add an arrow to the list.
        /// </summary>
        /// <param name="dset">Dimension settings.</param>
        /// <param name="tip">Tip of the arrow.</param>
        /// <param name="angle">Angle of the arrow.</param>
        /// <param name="result">Result list to add to.</param>
        protected static void TryAddArrow(DimensionSettings dset, Point2d tip, double angle, List<Entity> result)
        {
            if (tip == null)
            {
                return;
            }

            Point2d p1;
            Point2d p2;
            MakeArrow(tip, angle, dset, out p1, out p2);

            // Arrows become solid-filled triangles; the polygon is set counter-clockwise.
            EntityHatch eh = new EntityHatch(new Poly2d(tip, p1, p2) { Direction = DALVEREX.Genamo.Direction.CounterClockwise },
                HatchStyle.Solid, 0.0, 10.0, tip);
            eh.Color = dset.LineColor;
            result.Add(eh);
        }

        /// <summary>
        /// Tries to add an arc or line entity to the list.
        /// </summary>
        /// <param name="dset">Dimension settings.</param>
        /// <param name="a">Geometry to add.</param>
        /// <param name="result">Result list to add to.</param>
        protected static void TryAddArcOrLine(DimensionSettings dset, Arc2d a, List<Entity> result)
        {
            if (a == null)
            {
                return;
            }

            Entity e;

            // Straight geometry becomes a line entity; anything else stays an arc.
            if (a.Linear)
            {
                e = new EntityLine(a.X1, a.Y1, a.X2, a.Y2);
            }
            else
            {
                e = new EntityArc(a);
            }

            e.Color = dset.LineColor;
            result.Add(e);
        }

        /// <summary>
        /// Write to XML.
        /// </summary>
        /// <param name="wd">DIG write data.</param>
        /// <param name="where">XML element to write to.</param>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);

            // Only the user text is saved, not the formatted value; the number is computed again
            // when needed.
            wd.WriteString(where, Wyk.Wyk.wqtCuogw, text);

            wd.WriteReal(where, Wyk.Wyk.xvkFzkj, textPosition.X);
            wd.WriteReal(where, Wyk.Wyk.xvkFzkk, textPosition.Y);
        }

        /// <summary>
        /// Read from XML.
        /// </summary>
        /// <param name="rd">DIG read data.</param>
        /// <param name="where">XML element to read from.</param>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);

            // A missing text entry falls back to LTF.rAJ.
            text = rd.ReadString(where, Wyk.Wyk.wqtCuogw, LTF.rAJ);

            double x = rd.ReadReal(where, Wyk.Wyk.xvkFzkj);
            double y = rd.ReadReal(where, Wyk.Wyk.xvkFzkk);
            textPosition = new Point2d(x, y);
        }

        /// <summary>
        /// Converts the item to a region.
        /// </summary>
        /// <param name="tolerance">Tolerance in world units.</param>
        /// <returns>Region object.</returns>
        /// <remarks>
        /// Converts to explosion entities and creates a region from those.
        /// </remarks>
        public override Region2d ToRegion(double tolerance)
        {
            Region2d resultRegion = new Region2d();

            List<Entity> explodedEntities = new List<Entity>();
            // The region is built from the exploded pieces, so it holds exactly what Explode
            // produces.
            Explode(explodedEntities, new Matrix2d(), false);

            foreach (Entity resultEnt in explodedEntities)
            {
                resultRegion.Polys.AddRange(resultEnt.ToRegion(tolerance).Polys);
            }

            return resultRegion;
        }

        /// <summary>
        /// Gets the float extents of this item.
        /// </summary>
        public override Extents2d Extents
        {
            get
            {
                // get settings
                DimensionSettings dset = GetScaledDimSettings(null);

                Arc2d dimLine;
                Line2d witness1;
                Line2d witness2;
                Point2d arrow1;
                Point2d arrow2;
                bool flippedArrows;
                string dimText;

                ComputeParts(dset, out dimLine, out witness1, out witness2, out arrow1, out arrow2, out flippedArrows, out dimText);

                Extents2d extents = new Extents2d();

                if (dimLine != null)
                {
                    extents.Append(dimLine.Extents);
                }
                if (witness1 != null)
                {
                    extents.Append(witness1.Start);
                    extents.Append(witness1.End);
                }
                if (witness2 != null)
                {
                    extents.Append(witness2.Start);
                    extents.Append(witness2.End);
                }
                // Only the arrow tips are added; the back corners of the arrows are not counted.
                if (arrow1 != null)
                {
                    extents.Append(arrow1);
                }
                if (arrow2 != null)
                {
                    extents.Append(arrow2);
                }

                // render the text
                if (!string.IsNullOrWhiteSpace(dimText))
                {
                    using (PainterExtentsRecorder rec = new PainterExtentsRecorder())
                    {
                        // The text box is added as its two corners so the whole text fits in the
                        // extents.
                        double[] box = rec.GetTextBox(dimText, textPosition.X,
                            textPosition.Y, dset.TextHeight,
                            0.0, TextAlign.MiddleCenter);
                        extents.Append(new Point2d(box[0], box[1]));
                        extents.Append(new Point2d(box[2], box[3]));
                    }
                }
                return extents;
            }
        }

        /// <summary>
        /// Computes the parts of the given dimension using the given drawing settings.
        /// </summary>
        /// <param name="dset">Drawing settings.</param>
        /// <param name="dimLine">Dimension line.</param>
        /// <param name="witness1">Witness line 1.</param>
        /// <param name="witness2">Witness line 2.</param>
        /// <param name="arrow1">First arrow vertex.</param>
        /// <param name="arrow2">Second arrow vertex.</param>
        /// <param name="flippedArrows">True if the arrows needed to be flipped due to
        /// text location/size.</param>
        /// <param name="dimText">Dimension text.</param>
        protected abstract void ComputeParts(DimensionSettings dset,
            out Arc2d dimLine, out Line2d witness1, out Line2d witness2,
                out Point2d arrow1, out Point2d arrow2, out bool flippedArrows, out string dimText);

        #endregion
    }
}
