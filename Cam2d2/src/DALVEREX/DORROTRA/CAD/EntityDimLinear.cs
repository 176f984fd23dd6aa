using System;
using System.Collections.Generic;
using System.Xml;
using Turtle;
using DALVEREX.Genamo;
using System.Linq;

namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// Provides functionality for a linear DORROTRA drawing dimension.
    /// </summary>
    public class EntityDimLinear : EntityDim
    {
        /// <summary>
        /// First witness line origin in world coordinates.
        /// </summary>
        Point2d witness1Origin;

        /// <summary>
        /// Second witness line origin in world coordinates.
        /// </summary>
        Point2d witness2Origin;

        /// <summary>
        /// Defines the dimension line in relation to the
        /// witness lines.
        /// </summary>
        Point2d dimLinePosition;

        /// <summary>
        /// True if the dimension should be "aligned" with the witness lines.
        /// </summary>
        bool aligned;

        /// <summary>
        /// Angle of the linear dimension line.
        /// </summary>
        double dimLineAngle;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EntityDimLinear()
        { }

        /// <summary>
        /// Writes the entity to XML.
        /// </summary>
        /// <param name="wd">Writedata.</param>
        /// <param name="where">Node in XML.</param>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            // The base entity data is written first and the reader restores it in the same order;
            // the eight values below pair with the reads in ReadFromXml key by key.
            base.WriteToXml(wd, ref where);

            wd.WriteReal(where, Wyk.Wyk.tqdDoleTsfMsj, witness1Origin.X);
            wd.WriteReal(where, Wyk.Wyk.tqdDoleTsfMsk, witness1Origin.Y);

            wd.WriteReal(where, Wyk.Wyk.xvkFzju, witness2Origin.X);
            wd.WriteReal(where, Wyk.Wyk.xvkFzjv, witness2Origin.Y);

            wd.WriteReal(where, Wyk.Wyk.xvkFzkh, dimLinePosition.X);
            wd.WriteReal(where, Wyk.Wyk.xvkFzki, dimLinePosition.Y);

            wd.WriteBool(where, Wyk.Wyk.xvkFzkl, aligned);
            wd.WriteReal(where, Wyk.Wyk.xvkFzkm, dimLineAngle);
        }

        /// <summary>
        /// Reads the object from XML,
        /// </summary>
        /// <param name="rd">Read data.</param>
        /// <param name="where">Node in XML.</param>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);

            // Each key here must match the one used by WriteToXml, otherwise the witness origins
            // load from the wrong values.
            double x = rd.ReadReal(where, Wyk.Wyk.tqdDoleTsfMsj);
            double y = rd.ReadReal(where, Wyk.Wyk.tqdDoleTsfMsk);
            witness1Origin = new Point2d(x, y);

            x = rd.ReadReal(where, Wyk.Wyk.xvkFzju);
            y = rd.ReadReal(where, Wyk.Wyk.xvkFzjv);
            witness2Origin = new Point2d(x, y);
            
            x = rd.ReadReal(where, Wyk.Wyk.xvkFzkh);
            y = rd.ReadReal(where, Wyk.Wyk.xvkFzki);
            dimLinePosition = new Point2d(x, y);

            // The angle is read after the aligned flag, but both are independent values; only the
            // keys tie them to what was written.
            aligned = rd.ReadBool(where, Wyk.Wyk.xvkFzkl);
            dimLineAngle = rd.ReadReal(where, Wyk.Wyk.xvkFzkm);
        }

        /// <summary>
        /// Writes entity-specific information
        /// to the status bar.
        /// </summary>
        public override void WriteInfo()
        {
            // Stays empty when the dimension is not aligned, so only the plain type name is shown.
            string alignedText = string.Empty;
            if (aligned)
            {
                alignedText = zFaUM.SGs.CompileLiteralString("OLzcuc240   ") + LTF.Aligned +
                    zFaUM.SGs.CompileLiteralString("OLzhuw240");
            }
            // The type name goes out before the base class adds its own lines, so it heads the
            // status output.
            CoreAPI.WriteInfoLine(LTF.LinearDimension.ToUpper() + alignedText);

            base.WriteInfo();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="org1">Witness line start point.</param>
        /// <param name="org2">Witness line end point.</param>
        /// <param name="dimlinePos">Position of the dimension line.</param>
        /// <param name="text">Text to use.</param>
        /// <param name="aligned">True if the dimension should be aligned.</param>
        public EntityDimLinear(Point2d org1, Point2d org2,
            Point2d dimlinePos, string text, bool aligned, double dimLineAngle = 0.0)
        {
            witness1Origin = org1;
            witness2Origin = org2;
            // This angle from org1 to org2 is overwritten a few lines below by the parameter, so
            // the stored angle is always the passed value, 0.0 by default.
            this.dimLineAngle = org1.Angle(org2);
            dimLinePosition = dimlinePos;
            // A null text falls back to LTF.rAJ so later formatting never works on a null string.
            this.text = text ?? LTF.rAJ;
            this.aligned = aligned;
            this.dimLineAngle = dimLineAngle;

            // The dimension line is built from the fields set above, so every field it reads must
            // already be assigned here.
            Arc2d dimLine = GetRawDimLine();
            // The text starts at the middle of the dimension line; for example a line from (0,10)
            // to (100,10) puts it at (50,10).
            textPosition = dimLine.MidPoint;
            // The stored position is replaced by the line end, so grip 3 sits on the dimension
            // line itself rather than at the raw pick point.
            dimLinePosition = dimLine.End;
        }

        /// <summary>
        /// In this case, don't care about other entity.
        /// </summary>
        /// <param name="otherent">Other entity.</param>
        /// <param name="pickpos">Pick position for this entity.</param>
        /// <param name="otherpickpos">Pick position for other entity.</param>
        /// <param name="intpts">List of intersections.</param>
        /// <returns>True if snap is resolved.</returns>
        public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
        {
            // Intersection snaps are never resolved by this entity; returning false leaves them to
            // other handling.
            return false;
        }

        /// <summary>
        /// Resolve snap points for this entity.
        /// </summary>
        /// <param name="type">Snap type.</param>
        /// <param name="pickpoint">Pick point for entity selection, in world coordinates.</param>
        /// <param name="lastpoint">Last selected point, in world coordinates.</param>
        /// <param name="result">Result of snap, in world coordinates.</param>
        /// <returns>True if the snap found a valid point.</returns>
        public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
        {
            // Only the end point snap is supported; every other snap type falls through to false.
            if (type == ObjectSnapType.EndPoint)
            {
                Arc2d dimLine = GetRawDimLine();

                if (dimLine == null)
                {
                    return false;
                }

                // Candidates are the two witness origins and both ends of the dimension line, and
                // the closest to the pick wins.
                result = pickpoint.ClosestPoint(new Point2d[] { witness1Origin, witness2Origin, dimLine.Start, dimLine.End });

                if (result != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the raw dime line line.
        /// </summary>
        /// <returns>Raw dim line.</returns>
        Arc2d GetRawDimLine()
        {
            // Aligned dimensions run parallel to the line between the witness origins; the others
            // run along dimLineAngle through dimLinePosition.
            if (aligned)
            {
                Line2d buildLine = new Line2d(witness1Origin, witness2Origin);
                // The sign keeps the offset on the same side of the witness line as
                // dimLinePosition, since the distance used below has no sign (Offset goes right
                // for a positive distance).
                double side = buildLine.Side(dimLinePosition) == Side.Left ? -1.0 : 1.0;
                // Example: witness origins (0,0) and (100,0) with dimLinePosition (30,20) give a
                // dimension line from (0,20) to (100,20).
                return Arc2d.CreateFromLine(buildLine.Offset(buildLine.DistanceInfinite(dimLinePosition) * side));
            }
            else
            {
                // A unit-length helper line through dimLinePosition in direction dimLineAngle;
                // only its direction matters for the projections below.
                Line2d dimDir = new Line2d(dimLinePosition, dimLinePosition.Polar(dimLineAngle, 1.0));
                // Each witness origin is projected onto the infinite helper line; with angle 0 and
                // position (30,20), origin (0,5) maps to (0,20).
                Point2d p1 = dimDir.Eval(dimDir.Param(witness1Origin));
                Point2d p2 = dimDir.Eval(dimDir.Param(witness2Origin));

                // The result runs from the first projection to the second, so a measured length of
                // zero gives a zero-length line.
                dimDir = new Line2d(p1, p2);
                return Arc2d.CreateFromLine(dimDir);
            }
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">Item to copy.</param>
        public EntityDimLinear(EntityDimLinear toCopy) : base(toCopy)
        {
            // Points are rebuilt with new instances so transforming the copy does not move the
            // original.
            witness1Origin = new Point2d(toCopy.witness1Origin);
            witness2Origin = new Point2d(toCopy.witness2Origin);
            textPosition = new Point2d(toCopy.textPosition);
            dimLinePosition = new Point2d(toCopy.dimLinePosition);
            text = toCopy.text;
            aligned = toCopy.aligned;
            dimLineAngle = toCopy.dimLineAngle;
        }

        /// <summary>
        /// Get entity grip points.
        /// </summary>
        /// <param name="grips">List of grips to fill.</param>
        public override void GetGripPoints(List<Grip> grips)
        {
            // Grip IDs 0 to 3 are the ones Stretch tests for; changing the numbering here must be
            // matched there.
            grips.Add(new Grip(0, textPosition));
            grips.Add(new Grip(1, witness1Origin));
            grips.Add(new Grip(2, witness2Origin));
            grips.Add(new Grip(3, dimLinePosition));
        }

        /// <summary>
        /// Transforms this entity using the specified transform.
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        public override void Transform(Matrix2d matrix)
        {
            // Cached data is dropped before the geometry changes so nothing stale is kept.
            Uncache();

            witness1Origin.Transform(matrix);
            witness2Origin.Transform(matrix);
            textPosition.Transform(matrix);
            dimLinePosition.Transform(matrix);
            // The angle is turned into a direction vector, transformed, and read back, so
            // rotations and mirrors change the dimension line direction too.
            Vector2d dimLineTangent = Vector2d.CreateFromAngle(dimLineAngle);
            dimLineTangent.Transform(matrix);
            dimLineAngle = dimLineTangent.Angle;
        }

        /// <summary>
        /// Copies this entity.
        /// </summary>
        /// <returns>A copy of this entity.</returns>
        public override Entity Copy()
        {
            return new EntityDimLinear(this);
        }

        /// <summary>
        /// Transform this dimension.
        /// This actually converts the dimension to text.
        /// <seealso cref="EntityDim.TransformConvert(Matrix2d, List{Entity})"/>
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        /// <param name="addto">List to add the created entities to.</param>
        public override void TransformConvert(Matrix2d matrix, List<Entity> addto)
        {
            base.TransformConvert(matrix, addto);
        }

        /// <summary>
        /// Sketch using a stretch transform.
        /// </summary>
        /// <param name="s">XOR drawer.</param>
        /// <param name="grips">Grips being stretched.</param>
        /// <param name="stretch">Transform to use.</param>
        public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            if (grips.Count > 0)
            {
                // The preview stretches a copy, so the entity itself stays unchanged until the
                // stretch is committed.
                EntityDimLinear newCopy = new EntityDimLinear(this);
                // we need positions computed
                newCopy.UndefineBasicProperties();
                newCopy.Stretch(grips, stretch);
                newCopy.DirectDraw(s.GetPainter(), new RegenData(CoreAPI.CurrentDrawing,
                    s.GetPainter()), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            }
        }

        /// <summary>
        /// Grippy stretch.
        /// </summary>
        /// <param name="grips">Grips to stretch.</param>
        /// <param name="stretch">Transformation to apply.</param>
        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            // Only the first grip in the list is handled; every branch ends with break.
            foreach (Grip g in grips)
            {
                if (g.ID == 0)
                {
                    // Text is kept on the infinite dimension line: the stretched position is
                    // projected back onto it and only that difference is applied.
                    Vector2d difft = GetRawDimLine().ClosestPointInfinite(textPosition + stretch) - textPosition;
                    textPosition += difft;
                    break;
                }
                else
                {
                    Arc2d p = GetRawDimLine();
                    // The text's parameter along the old dimension line is kept so the text keeps
                    // its relative place after the line moves.
                    double oldParam = p.Param(textPosition);
                    if (g.ID == 1)
                    {
                        witness1Origin += stretch;
                    }
                    else if (g.ID == 2)
                    {
                        witness2Origin += stretch;
                    }
                    else if (g.ID == 3)
                    {
                        dimLinePosition += stretch;
                    }
                    // The line is rebuilt after the changed point, so the text and grip 3 follow
                    // the new geometry.
                    p = GetRawDimLine();
                    // text position remains on param, 
                    // apart from the arrows moving far away
                    textPosition = p.Eval(oldParam);

                    // move the arrows to the dim line end
                    dimLinePosition = p.End;
                    break;
                }
            }
            return;
        }

        /// <summary>
        /// Compute the parts of the dimension.
        /// </summary>
        /// <param name="dset">Drawing dimension settings.</param>
        /// <param name="dimLine">Dimension line.</param>
        /// <param name="witness1">Witness line 1.</param>
        /// <param name="witness2">Witness line 2.</param>
        /// <param name="arrow1">First arrow vertex.</param>
        /// <param name="arrow2">Second arrow vertex.</param>
        /// <param name="flippedArrows">True if the arrows needed to be flipped due to
        /// text location/size.</param>
        /// <param name="dimtext">Dimension text.</param>
        protected override void ComputeParts(DimensionSettings dset,
            out Arc2d dimLine, out Line2d witness1, out Line2d witness2,
                out Point2d arrow1, out Point2d arrow2, out bool flippedArrows, out string dimtext)
        {
            // Witness lines run from each origin to the matching end of the dimension line, then
            // get trimmed by the offset and extension settings.
            dimLine = GetRawDimLine();

            witness1 = new Line2d(witness1Origin, dimLine.Start);
            witness2 = new Line2d(witness2Origin, dimLine.End);

            FixWitnessLine(dset, ref witness1);
            FixWitnessLine(dset, ref witness2);

            // Arrow tips are taken before the line is extended below, so they stay at the measured
            // ends.
            arrow1 = dimLine.Start;
            arrow2 = dimLine.End;

            // flip arrows if needed

            // compute parameter of text
            double param = dimLine.Param(textPosition);

            flippedArrows = false;

            // A parameter below 0 means the text lies before the start: the line is pushed two
            // arrow lengths past the end and reaches back to the text.
            if (param < 0.0)
            {
                flippedArrows = true;
                dimLine.End = dimLine.End.Polar(dimLine.Start.Angle(dimLine.End), dset.ArrowLength * 2.0);
                dimLine.SetStart(textPosition);
            }
            else if (param > 1.0)
            {
                // Above 1 the text lies past the end: the line is pushed two arrow lengths before
                // the start and reaches to the text.
                flippedArrows = true;
                dimLine.Start = dimLine.Start.Polar(dimLine.Start.Angle(dimLine.End) + Math.PI, dset.ArrowLength * 2.0);
                dimLine.SetEnd(textPosition);
            }

            // The measured value is the distance between the arrow tips, not the possibly extended
            // line, so moving the text never changes the number.
            dimtext = FormatText(text, dset, LTF.rAJ, arrow1.Distance(arrow2), false);
        }

        /// <summary>
        /// Regenerates the entity.
        /// </summary>
        /// <param name="painter">Turtle painter.</param>
        /// <returns>True.</returns>
        public override bool Regenerate(Painter painter)
        {
            // The base result decides; this override adds nothing beyond it.
            if (!base.Regenerate(painter))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Direct draws the entity.
        /// </summary>
        /// <param name="painter">Painter to use.</param>
        /// <param name="regdata">Regular data.</param>
        /// <param name="drawmode">Draw mode.</param>
        /// <param name="drw">Drawing for this entity.</param>
        public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            DimensionSettings dset = regdata.ScaledDimensionSettings;
            DirectDraw(painter, regdata, drawmode, dset);
        }

        /// <summary>
        /// Direct draw with explicit dimension settings.
        /// </summary>
        /// <param name="painter">Turtle painter.</param>
        /// <param name="regdata">Refresh data.</param>
        /// <param name="drawmode">Draw mode.</param>
        /// <param name="dset">Dimension settings.</param>
        public void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, DimensionSettings dset)
        {
            // Regeneration and painter attributes are set first so the colors set below override
            // them.
            Regenerate(painter);
            SetDirectPainterAttribs(painter, regdata, drawmode);

            // In Selected mode the painter keeps the color set by the attributes, so line and text
            // colors from the settings are skipped.
            bool colorIsDefault = drawmode != DirectDrawMode.Selected;

            if (colorIsDefault)
            {
                painter.Color = ColorUtil.DORROTRAIntToRGB(dset.LineColor);
            }
            Arc2d dimLine;
            Line2d witness1;
            Line2d witness2;
            Point2d arrow1;
            Point2d arrow2;
            bool flippedArrows;
            string dimText;

            // compute the parts of the dimension
            ComputeParts(dset, out dimLine, out witness1, out witness2, out arrow1, out arrow2, out flippedArrows, out dimText);

            // render the text
            Turtle.Rectangle2 dimTextBox = null;
            // The text path is built before the lines so its extents can cut the gap in the
            // dimension line.
            GFXPath dimTextPath = painter.GetTextPath(dimText, textPosition.x, textPosition.y, dset.TextHeight,
                0.0, TextAlign.MiddleCenter, Transform2.Identity);

            dimTextBox = dimTextPath.Extents;

            // draw arrows and witness lines
            DrawArrow(painter, arrow1, dimLine.Start.Angle(dimLine.End) + (flippedArrows ? Math.PI : 0.0), dset);
            // The two arrows point in opposite directions along the line; when flipped, both turn
            // by half a turn so they point inward from outside.
            DrawArrow(painter, arrow2, dimLine.Start.Angle(dimLine.End) + (flippedArrows ? 0.0 : Math.PI), dset);

            painter.DrawLineT(witness1.X1, witness1.Y1, witness1.X2, witness1.Y2);
            painter.DrawLineT(witness2.X1, witness2.Y1, witness2.X2, witness2.Y2);

            Line2d dimLinePart1;
            Line2d dimLinePart2;
            // the dimension line is drawn in two parts.

            GetDimLineParts(dimTextBox, new Line2d(dimLine.Start, dimLine.End),
                out dimLinePart1, out dimLinePart2, dset.TextHeight);

            // Either part can be null when the text covers that side of the line, so each is drawn
            // only if present.
            if (dimLinePart1 != null)
            {
                painter.DrawLineT(dimLinePart1.X1, dimLinePart1.Y1, dimLinePart1.X2, dimLinePart1.Y2);
            }

            if (dimLinePart2 != null)
            {
                painter.DrawLineT(dimLinePart2.X1, dimLinePart2.Y1, dimLinePart2.X2, dimLinePart2.Y2);
            }
            if (colorIsDefault)
            {
                painter.Color = ColorUtil.DORROTRAIntToRGB(dset.TextColor);
            }

            // Text is drawn last so it sits on top of the lines.
            painter.DrawPathT(dimTextPath);
        }

        /// <summary>
        /// Computes the dimension line position based on the
        /// text box.
        /// </summary>
        /// <param name="dimTextBox">Text box for the dimension text.</param>
        /// <param name="dimLine">Dimension line.</param>
        /// <param name="dimLinePart1">Part of the dimension line.</param>
        /// <param name="dimLinePart2">Part of the dimension line.</param>
        /// <param name="textHeight">Text height.</param>
        void GetDimLineParts(Turtle.Rectangle2 dimTextBox, Line2d dimLine, out Line2d dimLinePart1,
            out Line2d dimLinePart2, double textHeight)
        {
            // project the dimension line onto the center of the dimension text
            double centerIntersectionParam = dimLine.Param(new Point2d(dimTextBox.Center.X, dimTextBox.Center.Y));

            // if the parameter is outside the actual dimension line position, need to flip
            if (centerIntersectionParam > 1.0)
            {
                // When the text center lies past the end, the line is stretched to reach it so the
                // cut still falls inside the line.
                dimLine = new Line2d(dimLine.Start, dimLine.Eval(centerIntersectionParam));
            }
            else if (centerIntersectionParam < 0.0)
            {
                dimLine = new Line2d(dimLine.Eval(centerIntersectionParam), dimLine.End);
            }

            Extents2d textExtents = new Extents2d(dimTextBox.CornerMin.X, dimTextBox.CornerMin.Y,
                dimTextBox.CornerMax.X, dimTextBox.CornerMax.Y);
            // The text box is grown by a quarter of the text height on each side so the line stops
            // short of the glyphs.
            textExtents.Offset(textHeight * 0.25);

            TrimLineToExtents(textExtents, dimLine, out dimLinePart1, out dimLinePart2);
        }

        /// <summary>
        /// Gets an intersection of the given extents using a line going through the
        /// extent center, building an angle between it and the positive x-axis.
        /// </summary>
        /// <param name="ext">Extents to use.</param>
        /// <param name="angle">Angle to use.</param>
        /// <returns>Intersection position.</returns>
        Point2d GetIntersectionLineFromCenter(Extents2d ext, double angle)
        {
            Point2d c = ext.Center;
            // The 100-unit probe only gives a direction; the side intersections come from the
            // rectangle edges.
            Line2d l = new Line2d(c, c.Polar(angle, 100.0));

            List<Point2d> points = new List<Point2d>();
            points.AddRange(Intersect2d.SegmentLine(new Line2d(ext.BottomLeft, ext.BottomRight), l));
            points.AddRange(Intersect2d.SegmentLine(new Line2d(ext.BottomRight, ext.TopRight), l));
            points.AddRange(Intersect2d.SegmentLine(new Line2d(ext.TopRight, ext.TopLeft), l));
            points.AddRange(Intersect2d.SegmentLine(new Line2d(ext.TopLeft, ext.BottomLeft), l));

            // With no hit, the center itself is returned.
            if (points.Count == 0)
            {
                return c;
            }

            return points[0];
        }
    }
}
