/*
 * Turns SVG path data, ellipses, circles and rectangles into a flat list of points paired with a
 * list of drawing commands, where MoveTo and LineTo each own one point, QuadricTo two, CubicTo
 * three and Close none. FromSVGString scans the path string with a read position that is passed by
 * reference through SkipDummyChars, ReadNumber, ReadFlag and ParseFloat. It tracks the current
 * point, the subpath start and the last control point so that relative, smooth and close commands
 * resolve to absolute coordinates. Elliptical arcs go through GenerateEllipseArc, which converts
 * endpoint parameters to a center form and emits cubic Bezier segments from arcToBeziers. Box and
 * GetTransformed walk the stored lists and rely on the command-to-point counts above.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using Turtle;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    /// <summary>
    /// Holds one path as parallel lists; any code that appends must add exactly the number of
    /// points its command owns, or later readers such as Box index into the wrong points.
    /// </summary>
    public class SvgPathGeometry
    {
        /// <summary>
        /// Absolute coordinates of every point in command order, with control points stored before
        /// the endpoint they lead to.
        /// </summary>
        public List<Point2d> Points = new List<Point2d>();
        public List<SvgPathCommand> Commands = new List<SvgPathCommand>();

        /// <summary>
        /// Matches an optional sign, digits with an optional decimal point and an optional
        /// exponent, so "10-5" yields "10" and then "-5", and "1.5.5" yields "1.5" and then ".5".
        /// </summary>
        static Regex regexDouble = new Regex(@"([-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?)");

        /// <summary>
        /// Each letter sets the active command, and any number that follows without a new letter
        /// repeats that command, so "L1 2 3 4" draws two lines; an empty string returns a path with
        /// no commands.
        /// </summary>
        static public SvgPathGeometry FromSVGString(string dstr)
        {
            // Shared cursor into dstr; every reader helper advances it past what it consumes.
            int readpos = 0;

            // Numbers before any command letter are read as an absolute moveto.
            char command = 'M';

            // Current position
            double curx = 0;
            double cury = 0;
            // Start of the current subpath, where Z leaves the current point
            double startx = 0, starty = 0;


            double new_x, new_y;

            // Control point, c1 for cubic and quadratic, c2 cubic only
            double c1x, c1y;

            // Previous control point for cubic and quadratic
            Point2d last_control_pt = null;
            // Previous command: S mirrors only after C or S, T only after Q or T
            char prevCMD = ' ';

            // Result path that every command appends to as it is parsed.
            SvgPathGeometry path = new SvgPathGeometry();
            char c;
            // SkipDummyChars returns '\0' at the end of the string, which ends the loop.
            while ((c = SkipDummyChars(dstr, ref readpos)) != '\0')
            {
                // A letter is consumed here; every command except Z then loops back to read its
                // numbers on the next pass, while Z takes no numbers and runs at once.
                if (char.IsLetter(c))
                {
                    command = c;
                    readpos++;
                    if ((command != 'Z') && (command != 'z')) continue;
                }

                // Upper case is absolute, lower case is relative
                bool is_relative = char.IsLower(command);
                // The switch works on the upper-case letter while is_relative keeps the case, so
                // 'm' and 'M' share one branch.
                char CMD = char.ToUpperInvariant(command);
                switch (CMD)
                {
                    case 'M':
                        new_x = ReadNumber(dstr, ref readpos);
                        new_y = ReadNumber(dstr, ref readpos);
                        if (is_relative)
                        {
                            curx = curx + new_x;
                            cury = cury + new_y;
                        }
                        else
                        {
                            curx = new_x; cury = new_y;
                        }

                        // Relative moveto offsets from the current point, which is (0,0) only at
                        // the start of the string.
                        path.MoveTo(curx, cury);
                        // Remembered so that Z can return the current point to this subpath start.
                        startx = curx; starty = cury;

                        // "after a moveto, any subsequent coordinate pairs are to
                        //  be treated as implicit absolute (or relative) lineto commands
                        //  just as if the moveto had the keyword “L” (or “l”) in front of it."                    
                        command = is_relative ? 'l' : 'L';
                        break;
                    case 'L':
                        new_x = ReadNumber(dstr, ref readpos);
                        new_y = ReadNumber(dstr, ref readpos);
                        if (is_relative)
                        {
                            curx = curx + new_x;
                            cury = cury + new_y;
                        }
                        else
                        {
                            curx = new_x; cury = new_y;
                        }
                        path.LineTo(curx, cury);
                        break;

                    // Horizontal line keeps cury and changes only x; V below does the reverse.
                    case 'H':
                        new_x = ReadNumber(dstr, ref readpos);
                        if (is_relative)
                        {
                            curx = curx + new_x;
                        }
                        else
                        {
                            curx = new_x;
                        }
                        path.LineTo(curx, cury);
                        break;
                    case 'V':
                        new_y = ReadNumber(dstr, ref readpos);
                        if (is_relative)
                        {
                            cury = cury + new_y;
                        }
                        else
                        {
                            cury = new_y;
                        }
                        path.LineTo(curx, cury);
                        break;

                    case 'C':
                        c1x = ReadNumber(dstr, ref readpos);
                        c1y = ReadNumber(dstr, ref readpos);

                        double c2x = ReadNumber(dstr, ref readpos);
                        double c2y = ReadNumber(dstr, ref readpos);

                        new_x = ReadNumber(dstr, ref readpos);
                        new_y = ReadNumber(dstr, ref readpos);
                        // All three relative points are offset by the segment's start point, so
                        // the offsets must be added before curx and cury move to the new endpoint.
                        if (is_relative)
                        {
                            c1x += curx;
                            c1y += cury;
                            c2x += curx;
                            c2y += cury;
                            new_x += curx;
                            new_y += cury;
                        }
                        curx = new_x;
                        cury = new_y;
                        // The second control point is kept in absolute coordinates so that a
                        // following S can mirror it.
                        last_control_pt = new Point2d(c2x, c2y);
                        path.CubicTo(c1x, c1y, c2x, c2y, curx, cury);
                        break;

                    case 'S':
                        double first_c2x = ReadNumber(dstr, ref readpos);
                        double first_c2y = ReadNumber(dstr, ref readpos);
                        new_x = ReadNumber(dstr, ref readpos);
                        new_y = ReadNumber(dstr, ref readpos);
                        // Unless the previous command was C or S, the first control point
                        // coincides with the current point.
                        if (last_control_pt == null || (prevCMD != 'C' && prevCMD != 'S'))
                        {
                            c1x = curx;
                            c1y = cury;
                        }
                        else
                        {
                            // Rotating by pi about the current point mirrors the control point, so
                            // a last control (4,2) with current point (5,5) gives (6,8).
                            Point2d pr = new Point2d(last_control_pt);
                            pr.Rotate(Math.PI, new Point2d(curx, cury));
                            c1x = pr.X;
                            c1y = pr.Y;
                        }
                        // The mirrored first control is already absolute, so only the second
                        // control and the endpoint get the relative offset.
                        if (is_relative)
                        {
                            first_c2x += curx;
                            first_c2y += cury;
                            new_x += curx;
                            new_y += cury;
                        }
                        path.CubicTo(c1x, c1y, first_c2x, first_c2y, new_x, new_y);
                        curx = new_x;
                        cury = new_y;
                        // Stored as the new last control point, so a chain of S commands keeps
                        // mirroring.
                        last_control_pt = new Point2d(first_c2x, first_c2y);
                        break;

                    case 'Q':
                        c1x = ReadNumber(dstr, ref readpos);
                        c1y = ReadNumber(dstr, ref readpos);
                        new_x = ReadNumber(dstr, ref readpos);
                        new_y = ReadNumber(dstr, ref readpos);
                        if (is_relative)
                        {
                            c1x += curx;
                            c1y += cury;
                            new_x += curx;
                            new_y += cury;
                        }
                        path.QuadricTo(c1x, c1y, new_x, new_y);
                        // Kept for a following T, which mirrors this quadratic control point.
                        last_control_pt = new Point2d(c1x, c1y);
                        curx = new_x;
                        cury = new_y;
                        break;

                    case 'T':
                        new_x = ReadNumber(dstr, ref readpos);
                        new_y = ReadNumber(dstr, ref readpos);
                        // As with S, the control is mirrored only when the previous command was Q
                        // or T and a control point exists; otherwise it equals the current point,
                        // which gives a straight-looking quadratic.
                        if (last_control_pt == null || (prevCMD != 'Q' && prevCMD != 'T'))
                        {
                            c1x = curx;
                            c1y = cury;
                        }
                        else
                        {
                            Point2d pr = new Point2d(last_control_pt);
                            pr.Rotate(Math.PI, new Point2d(curx, cury));
                            c1x = pr.X;
                            c1y = pr.Y;
                        }
                        if (is_relative)
                        {
                            new_x += curx;
                            new_y += cury;
                        }
                        path.QuadricTo(c1x, c1y, new_x, new_y);
                        // The computed control is stored so that consecutive T commands each
                        // mirror the previous one.
                        last_control_pt = new Point2d(c1x, c1y);
                        curx = new_x;
                        cury = new_y;
                        break;

                    // Arc arguments are rx, ry, x-axis rotation in degrees, two flags and the
                    // endpoint; only the endpoint is relative, while radii and angle are used as
                    // read.
                    case 'A':
                        double rx = ReadNumber(dstr, ref readpos);
                        double ry = ReadNumber(dstr, ref readpos);
                        double angle = ReadNumber(dstr, ref readpos);

                        // A flag is one digit and may run into the next number, as in "0 1010 0".
                        bool largeArcFlag = ReadFlag(dstr, ref readpos);
                        // ReadFlag takes one character and treats anything but '0' as true.
                        bool sweepFlag = ReadFlag(dstr, ref readpos);
                        new_x = ReadNumber(dstr, ref readpos);
                        new_y = ReadNumber(dstr, ref readpos);
                        if (is_relative)
                        {
                            new_x = curx + new_x;
                            new_y = cury + new_y;
                        }
                        // The arc's segments are appended to path, or a single line when a radius
                        // is zero, or nothing when the endpoints coincide.
                        GenerateEllipseArc(curx, cury, rx, ry, angle, largeArcFlag, sweepFlag,
                                           new_x, new_y, path);
                        curx = new_x;
                        cury = new_y;
                        break;
                    case 'Z':
                        // Close stores no point; resetting the current point makes any following
                        // relative command start from the subpath start.
                        path.Close();
                        curx = startx; cury = starty;
                        break;
                    // Reached by any letter outside the SVG path command set; parsing stops with
                    // this exception.
                    default:
                        throw new FormatException("Bad path command: " + command.ToString());

                }
                // Stored in upper case, so the smooth-command checks treat relative and absolute
                // forms alike.
                prevCMD = CMD;
            }

            return path;
        }

        /// <summary>
        /// Builds a circle of radius rx whose y offsets are scaled by ry/rx, so rx=4, ry=2 gives
        /// yscale 0.5 and a top point at cy+2.
        /// </summary>
        static public SvgPathGeometry FromEllipse(double cx, double cy, double rx, double ry)
        {
            var normy = ry / rx;
            return FromCircle(cx, cy, rx, normy);
        }

        static public SvgPathGeometry FromRect(double x, double y, double w, double h)
        {
            SvgPathGeometry ret = new SvgPathGeometry();
            ret.MoveTo(x, y);
            ret.LineTo(x + w, y);
            ret.LineTo(x + w, y + h);
            ret.LineTo(x, y + h);
            ret.Close();
            return ret;
        }

        /// <summary>
        /// Four cubic quarter arcs start at (cx+r, cy) and pass through (cx, cy+r·yscale), (cx−r,
        /// cy) and (cx, cy−r·yscale) before closing; each control point sits c = 0.5519…·r along
        /// the tangent, so r=10 puts it about 5.52 from the quarter point.
        /// </summary>
        static public SvgPathGeometry FromCircle(double cx, double cy, double r, double yscale = 1)
        {
            // "Approximation of a circle by cubic Bezier curves"

            double c = 0.551915024494 * r;

            SvgPathGeometry ret = new SvgPathGeometry();
            ret.MoveTo(cx + r, cy);
            ret.CubicTo(cx + r, cy + c * yscale, cx + c, cy + r * yscale, cx, cy + r * yscale);
            ret.CubicTo(cx - c, cy + r * yscale, cx - r, cy + c * yscale, cx - r, cy);
            ret.CubicTo(cx - r, cy - c * yscale, cx - c, cy - r * yscale, cx, cy - r * yscale);
            ret.CubicTo(cx + c, cy - r * yscale, cx + r, cy - c * yscale, cx + r, cy);
            ret.Close();
            return ret;
        }

        // http://www.w3.org/TR/SVG11/implnote.html#ArcImplementationNotes
        static void GenerateEllipseArc(double lastX, double lastY,
                                       double rx, double ry,
                                       double angle, bool largeArcFlag, bool sweepFlag,
                                       double x, double y, SvgPathGeometry pather)
        {
            // Turns an SVG endpoint arc into center form and appends cubic segments to pather;
            // start and end points that are exactly equal add nothing, following the arc rules of
            // the SVG specification.
            if (lastX == x && lastY == y)
            {
                // handle degenerate case (per SVG doc)
                return;
            }

            // Ensure radii are valid
            if (rx == 0 || ry == 0)
            {
                pather.LineTo(x, y);
                return;
            }

            // Radius signs are dropped, so −5 acts as 5.
            rx = Math.Abs(rx);
            ry = Math.Abs(ry);

            // The rotation is reduced modulo 360 degrees and converted to radians for the sin and
            // cos used in every later step.
            double theta = Math.PI / 180.0 * (angle % 360.0);
            double cosTheta = Math.Cos(theta);
            double sinTheta = Math.Sin(theta);

            // Compute the half distance between the current and the final point
            double dx2 = (lastX - x) / 2.0;
            // Half the vector from the end point to the start point, which is the
            // midpoint-relative position of the start point.
            double dy2 = (lastY - y) / 2.0;

            // Step 1: Compute (x1', y1')
            var x1prpy2 = cosTheta * dx2 + sinTheta * dy2;
            // Rotating by minus theta moves the start point into the ellipse's own axes, giving
            // (x1', y1').
            var x1prmy1 = -sinTheta * dx2 + cosTheta * dy2;

            // Check that radii are large enough
            double rx_sq = rx * rx;
            double ry_sq = ry * ry;
            double x1pr_sq = x1prpy2 * x1prpy2;
            double x1pr_ysq = x1prmy1 * x1prmy1;

            // A value above 1 means the radii are too small for the ellipse to reach both points.
            double check = x1pr_sq / rx_sq + x1pr_ysq / ry_sq;
            if (check > .999999999)
            {
                // scale uniformly until we have a valid arc or a line
                var scale = Math.Sqrt(check) * 1.000000001;
                // Scaling both radii by sqrt(check), plus a tiny margin, makes the ellipse just
                // pass through both points; with check = 4 the radii double.
                rx = (float)(scale * rx);
                ry = (float)(scale * ry);
                rx_sq = rx * rx;
                ry_sq = ry * ry;
            }

            // Step 2 : Compute (cxprPrime, cyprPrime)
            var sign = largeArcFlag == sweepFlag ? -1 : 1;
            // Squared factor of the center's offset from the chord midpoint in rotated space; it
            // is zero when the radii were just scaled up.
            var relpow = (rx_sq * ry_sq - rx_sq * x1pr_ysq - ry_sq * x1pr_sq) / (rx_sq * x1pr_ysq + ry_sq * x1pr_sq);
            relpow = relpow < 0 ? 0 : relpow; // avoid floating point problems
            // The sign chooses one of the two possible centers: equal large-arc and sweep flags
            // take the negative root.
            var coef = sign * Math.Sqrt(relpow);
            var cxpr = coef * (rx * x1prmy1 / ry);
            var cypr = coef * -(ry * x1prpy2 / rx);

            // Step 3: Compute (cx, cy) from (cxpr, cypr)
            var sx2 = (lastX + x) / 2.0;
            var sy2 = (lastY + y) / 2.0;
            // Rotating (cx', cy') back by theta and adding the chord midpoint gives the absolute
            // center.
            var cx = sx2 + (cosTheta * cxpr - sinTheta * cypr);
            var cy = sy2 + (sinTheta * cxpr + cosTheta * cypr);

            // Step 4: Compute startangle & extent
            // Step 4/1: Compute the start vector
            var v0v1x = (x1prpy2 - cxpr) / rx;
            // Start vector from the center to the start point, divided by the radii so the ellipse
            // becomes a unit circle.
            var v0v1y = (x1prmy1 - cypr) / ry;

            // End vector in the same unit-circle space; the end point is the mirror of the start
            // about the midpoint, hence the negated x1' and y1'.
            var v2v3x = (-x1prpy2 - cxpr) / rx;
            var v2v3y = (-x1prmy1 - cypr) / ry;

            // compute startangle = Angle(u, v)
            double startangle;
            {
                // Angle from the x axis (1,0): the dot product reduces to the x component, and the
                // sign comes from y.
                double dot = v0v1x; // since v0v1y and v2v3y not used
                double len = Math.Sqrt(v0v1x * v0v1x + v0v1y * v0v1y);
                startangle = (v0v1y < 0 ? -1 : 1) * Math.Acos(dot / len);
            }

            // Step 4/2: Compute Angle extent: Angle(u, v) *should* be in -/+ 180 degrees range since we dropped abs()
            {
                var dot = v0v1x * v2v3x + v0v1y * v2v3y;
                var len = Math.Sqrt((v0v1x * v0v1x + v0v1y * v0v1y) *
                         (v2v3x * v2v3x + v2v3y * v2v3y));
                // Signed angle between start and end vectors; the cross product sets the sign, and
                // the clamped arccos keeps rounding from producing NaN.
                angle = (v0v1x * v2v3y - v0v1y * v2v3x < 0 ? -1.0f : 1.0f) * ClampedArcCos(dot / len);
            }

            // Start and end at the same unit-circle angle leave no arc to draw, so a straight line
            // stands in.
            if (angle == 0)
            {
                pather.LineTo(x, y);
                return;
            }

            // Step 5: Flip the larger of two arcs to match arc flags
            if (!sweepFlag && angle > 0)
            {
                // With sweepFlag false the extent must be negative, so +90 degrees becomes −270
                // degrees; the branch below makes it positive for sweepFlag true.
                angle -= Math.PI * 2.0; // angle = angle - 360
            }
            else if (sweepFlag && angle < 0)
            {
                angle += Math.PI * 2.0; // angle = angle + 360
            }

            // The parameter angle is reused here as the signed sweep extent in radians.
            angle %= (Math.PI * 2.0);
            startangle %= (Math.PI * 2.0);

            // Unit-circle Bezier points, three per segment, without the start point, which is
            // already the path's current point.
            var ellipsePoints = arcToBeziers(startangle, angle);
            // Built from scaling by the radii, rotation by theta and translation to the center, to
            // carry unit-circle points onto the ellipse.
            Matrix2d tr = Matrix2d.CreateScaling(rx, ry) * Matrix2d.CreateRotation(theta) * Matrix2d.CreateTranslation(cx, cy);
            for (int i = 0; i < ellipsePoints.Length; i++) { ellipsePoints[i].Transform(tr); }

            // Ensure last point has the exact value. Otherwise, we can get slight 
            // rounding errors
            ellipsePoints[ellipsePoints.Length - 1] = new Point2d(x, y);

            // Each step of three points makes one CubicTo: two control points and an endpoint.
            for (var i = 0; i < ellipsePoints.Length; i += 3)
            {
                pather.CubicTo(ellipsePoints[i], ellipsePoints[i + 1], ellipsePoints[i + 2]);
            }
        }

        /// <summary>
        /// Math.Acos returns NaN outside [−1, 1], so the argument is clamped through MathUtil.Clamp
        /// first.
        /// </summary>
        public static double ClampedArcCos(double v)
        {
            return Math.Acos(MathUtil.Clamp(v, -1.0, 1.0));
        }

        /**
     * Generates the cubic bezier points (two control points and an endpoint per
     * segment) approximating a unit circle arc from the given angle over the
     * extent specified.
     * @param angleStart The starting angle (radians).
     * @param angleExtent The extent of the arc (radians).
     */
        static Point2d[] arcToBeziers(double angleStart, double angleExtent)
        {
            // Splits the extent into pieces of at most 90 degrees, so 3π/4 gives ceil(1.5) = 2
            // segments of 3π/8 each.
            int numSegs = (int)Math.Ceiling(Math.Abs(angleExtent) / (Math.PI * 0.5));
            double angleIncrement = angleExtent / numSegs;
            // Control distance 4/3·sin(h/2)/(1+cos(h/2)), which equals 4/3·tan(h/4); for a
            // 90-degree piece it is about 0.5523.
            double controlLength = 1.3333333333333333 * Math.Sin(angleIncrement * 0.5) /
                                  (1.0 + Math.Cos(angleIncrement * 0.5));
            // Three points per segment: two controls and the endpoint.
            Point2d[] coords = new Point2d[numSegs * 3];

            int pos = 0;
            for (int i = 0; i < numSegs; i++)
            {
                // The first control moves from the segment's start point along the tangent (−dy,
                // dx) by controlLength.
                var angle = angleStart + i * angleIncrement;
                // Calculate the endpoint of the segment.
                double dx = Math.Cos(angle);
                double dy = Math.Sin(angle);

                // First control point
                coords[pos++] = new Point2d(
                        dx - controlLength * dy,
                        dy + controlLength * dx);

                // Second control point
                angle += angleIncrement;
                dx = Math.Cos(angle);
                dy = Math.Sin(angle);
                // The second control moves back from the segment's end along the same tangent
                // direction.
                coords[pos++] = new Point2d(
                        dx + controlLength * dy,
                        dy - controlLength * dx);

                // Endpoint of bezier
                coords[pos++] = new Point2d(dx, dy);
            }
            return coords;
        }

        /// <summary>
        /// Skips whitespace and commas, then parses one number; a failure throws FormatException.
        /// </summary>
        static double ReadNumber(string dstr, ref int readpos)
        {
            SkipDummyChars(dstr, ref readpos);

            double ret;
            if (!ParseFloat(dstr, out ret, ref readpos))
            {
                ParseFloat(dstr, out ret, ref readpos);
                ParseFloat(dstr, out ret, ref readpos);
                ParseFloat(dstr, out ret, ref readpos);
                ParseFloat(dstr, out ret, ref readpos);
                ParseFloat(dstr, out ret, ref readpos);
                ParseFloat(dstr, out ret, ref readpos);
                throw new FormatException("Parsing float failed");
            }

            return ret;
        }

        /// <summary>
        /// Reads exactly one character after skipping separators, so "1010" supplies two flags and
        /// then the number "10".
        /// </summary>
        static bool ReadFlag(string dstr, ref int readpos)
        {
            char c = SkipDummyChars(dstr, ref readpos);
            readpos++;
            return c != '0';
        }

        /// <summary>
        /// Finds the regex's first match from position, parses it with the invariant culture so '.'
        /// is always the decimal point, and advances position by the match length; on failure
        /// result is 0 and position is unchanged.
        /// </summary>
        public static bool ParseFloat(string str, out double result, ref int position)
        {
            var m = regexDouble.Match(str, position);
            if (m.Success)
            {
                if (double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    position += m.Length;
                    return true;
                }
            }

            result = 0;
            return false;
        }


        /// <summary>
        /// Returns '\0' past the end, which the callers use as the end-of-input signal.
        /// </summary>
        static char PeekChar(string dstr, int readpos)
        {
            if (readpos < dstr.Length)
            {
                return dstr[readpos];
            }
            return '\0';
        }

        /// <summary>
        /// Returns the next significant character without consuming it, so the caller decides
        /// whether it is a command letter or the start of a number.
        /// </summary>
        static char SkipDummyChars(string dstr, ref int readpos)
        {
            // Skip over what doesnt look like commands
            char c = PeekChar(dstr, readpos);
            while (c != '\0')
            {
                // Commas and any whitespace are both separators in SVG path data.
                if (char.IsWhiteSpace(c) || (c == ','))
                {
                    readpos++;
                    c = PeekChar(dstr, readpos);
                    continue;
                }

                break;
            }
            return c;
        }

        /// <summary>
        /// Begins a new subpath; Box treats its point as the target for a later Close.
        /// </summary>
        public void MoveTo(Point2d pt)
        {
            this.Points.Add(pt);
            this.Commands.Add(SvgPathCommand.MoveTo);
        }

        public void MoveTo(double x, double y)
        {
            MoveTo(new Point2d(x, y));
        }

        public void LineTo(Point2d pt)
        {
            this.Points.Add(pt);
            this.Commands.Add(SvgPathCommand.LineTo);
        }

        public void LineTo(double x, double y)
        {
            LineTo(new Point2d(x, y));
        }

        /// <summary>
        /// Appends three points for one command, in the order control 1, control 2, end.
        /// </summary>
        public void CubicTo(Point2d ctl1, Point2d ctl2, Point2d end)
        {
            this.Points.Add(ctl1);
            this.Points.Add(ctl2);
            this.Points.Add(end);
            this.Commands.Add(SvgPathCommand.CubicTo);
        }

        public void CubicTo(double ctlx1, double ctly1, double ctlx2, double ctly2, double endx, double endy)
        {
            CubicTo(new Point2d(ctlx1, ctly1), new Point2d(ctlx2, ctly2), new Point2d(endx, endy));
        }

        public void QuadricTo(Point2d ctl, Point2d end)
        {
            this.Points.Add(ctl);
            this.Points.Add(end);
            this.Commands.Add(SvgPathCommand.QuadricTo);
        }

        public void QuadricTo(double ctlx, double ctly, double endx, double endy)
        {
            QuadricTo(new Point2d(ctlx, ctly), new Point2d(endx, endy));
        }

        /// <summary>
        /// Adds a command with no point, so Points.Count is not the same as Commands.Count.
        /// </summary>
        public void Close()
        {
            this.Commands.Add(SvgPathCommand.Close);
        }

        /// <summary>
        /// Starts the arc from the last stored point, so at least one point must have been added
        /// first.
        /// </summary>
        public void EllipseTo(Point2d end, double rx, double ry, double tiltAngle, bool largeArcFlag, bool sweepFlag)
        {
            if (Points.Count < 1)
                throw new Exception("You need a start point at least. correct?");

            var cp = Points.Last();
            GenerateEllipseArc(cp.X, cp.Y, rx, ry, tiltAngle, largeArcFlag, sweepFlag, end.X, end.Y, this);
        }

        public void EllipseTo(double endX, double endY, double rx, double ry, double tiltAngle, bool largeArcFlag, bool sweepFlag)
        {
            EllipseTo(new Point2d(endX, endY), rx, ry, tiltAngle, largeArcFlag, sweepFlag);
        }

        /// <summary>
        /// Returns a new geometry with the same commands and a transformed new Point2d for each
        /// point, leaving this path's points untouched.
        /// </summary>
        public SvgPathGeometry GetTransformed(Matrix2d tr)
        {
            SvgPathGeometry result = new SvgPathGeometry();
            result.Commands.AddRange(this.Commands);
            foreach (var pt in this.Points)
            {
                Point2d newpt = new Point2d(pt);
                newpt.Transform(tr);
                result.Points.Add(newpt);
            }

            return result;
        }

        /// <summary>
        /// Appending both lists together keeps each command aligned with its points.
        /// </summary>
        internal void AddPath(SvgPathGeometry path)
        {
            this.Commands.AddRange(path.Commands);
            this.Points.AddRange(path.Points);
        }

        /// <summary>
        /// Walks the commands, taking 1, 2 or 3 points each, and widens the extents by line
        /// endpoints and by the extents of each Bezier curve.
        /// </summary>
        public Extents2d Box
        {
            get
            {
                // The walk starts at the origin, so a path whose first command is not MoveTo
                // measures its first segment from (0,0).
                Point2d curpt = Point2d.Origo;
                Point2d last_mt = curpt;
                int curidx = 0;

                Extents2d res = new Extents2d();
                foreach (var cmd in this.Commands)
                {
                    switch (cmd)
                    {
                        // A MoveTo by itself adds no point to the extents; only drawn segments do.
                        case SvgPathCommand.MoveTo:
                            curpt = Points[curidx++];
                            last_mt = curpt;
                            break;

                        case SvgPathCommand.LineTo:
                            Point2d newpt = Points[curidx++];
                            res.Append(curpt);
                            res.Append(newpt);
                            curpt = newpt;
                            break;

                        // A quadratic's extents come from the curve itself, not just its control
                        // polygon.
                        case SvgPathCommand.QuadricTo:
                            {
                                Point2d ctl = Points[curidx++];
                                Point2d end = Points[curidx++];
                                var b = new QuadraticBezier2d(curpt, ctl, end);
                                res.Append(b.Extents);
                                curpt = end;
                            }
                            break;

                        case SvgPathCommand.CubicTo:
                            {
                                Point2d ctl1 = Points[curidx++];
                                Point2d ctl2 = Points[curidx++];
                                Point2d ctl3 = Points[curidx++];
                                Bezier2d b = new Bezier2d(curpt, ctl1, ctl2, ctl3);
                                res.Append(b.Extents);
                                curpt = ctl3;
                            }
                            break;

                        // Close adds the closing segment back to the last MoveTo point and moves
                        // the current point there.
                        case SvgPathCommand.Close:
                            res.Append(curpt);
                            res.Append(last_mt);
                            curpt = last_mt;
                            break;

                        default:
                            throw new Exception("Unknown command in SvgPathGeomtry" + cmd.ToString());
                    }
                }

                return res;
            }
        }
    }
}
