/*
 * Turns G-code text into a list of per-line motion records. ParseGCode makes a fresh parser, so
 * modal state (move mode, incremental mode, unit scale, arc center, radius mode and position)
 * carries from line to line within one call but not between calls. Numeric #n variables are
 * substituted first. Each line then has its comments removed and its words applied in order to
 * that state, and is stored as a position snapshot with arc and rapid flags. Lines that move no
 * axis are dropped.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Text.RegularExpressions;

namespace TrajectoryCalculator
{
    public class CNCParserSettings
    {
        public Dictionary<char, CNCParserAxes> AxisMap = new Dictionary<char, CNCParserAxes>();
        public bool IncrementalArcs = false;

        public CNCParserSettings()
        {
            AxisMap['X'] = CNCParserAxes.XAxis;
            AxisMap['Y'] = CNCParserAxes.YAxis;
            AxisMap['Z'] = CNCParserAxes.ZAxis;
            AxisMap['A'] = CNCParserAxes.AAxis;
            AxisMap['B'] = CNCParserAxes.BAxis;
            AxisMap['C'] = CNCParserAxes.CAxis;
            AxisMap['D'] = CNCParserAxes.DAxis;
            AxisMap['E'] = CNCParserAxes.EAxis;
        }

        public CNCParserAxes GetAxis(char ch)
        {
            CNCParserAxes axis;
            // The lookup ignores case; a letter with no entry falls back to the X axis.
            if (AxisMap.TryGetValue(char.ToUpperInvariant(ch), out axis))
                return axis;
            return CNCParserAxes.XAxis;
        }
    }

    public class AxisPos
    {
        public double X;
        public double Y;
        public double Z;
        public double A;
        public double B;
        public double C;
        public double D;
        public double E;

        public AxisPos()
        {
        }

        public AxisPos(AxisPos toCopy)
        {
            X = toCopy.X;
            Y = toCopy.Y;
            Z = toCopy.Z;
            A = toCopy.A;
            B = toCopy.B;
            C = toCopy.C;
            D = toCopy.D;
            E = toCopy.E;
        }
    }

    public class CNCLineData
    {
        /// <summary>
        /// Flags of the axes written on this line, combined with |=. A value of None makes the line
        /// drop out of the result.
        /// </summary>
        public CNCParserAxes ChangedAxes;
        public AxisPos AbsPosition;
        public Point2d ArcCenter;
        public bool CCW; //false=clockwise
        public bool Rapid;
        public int LineNumber;
    }

    public class CNCParser
    {
        /// <summary>
        /// A semicolon or parenthesis starts a comment; a slash is a block-delete mark at the start
        /// of a line and ends the line elsewhere.
        /// </summary>
        static char[] commentchars=new char[]{';','(','/'};

        Dictionary<char, CNCParserAxes> AxisMap = new Dictionary<char, CNCParserAxes>();

        public CNCParser()
        {
        }

        /// <summary>
        /// Modal values kept across lines: the last I, J and R, Incr set by G91, MoveMode set by G0
        /// to G3, and RMode, which tells whether the center comes from R.
        /// </summary>
        double I, J, R;
        bool Incr;
        int MoveMode;
        bool RMode;
        bool DoMove;

        AxisPos AxPos=new AxisPos();


        public static List<CNCLineData> ParseGCode(string gcode, CNCParserSettings settings)
        {
            CNCParser p = new CNCParser();
            return p.ParseGCodeInternal(gcode, settings);
        }

        /// <summary>
        /// 1 for millimetres (G71) or 25.4 after G70; it scales I, J, R and values that land on the
        /// X, Y or Z axis.
        /// </summary>
        double scalefactor = 1;

        List<CNCLineData> ParseGCodeInternal(string gcode, CNCParserSettings settings)
        {
            gcode=ReplaceWJSVariables(gcode);

            string[] strs = gcode.Split('\n');

            List<CNCLineData> path = new List<CNCLineData>();

            // Counting starts at 1 and includes blank and dropped lines, so record numbers match
            // the source text.
            int linenumber = 1;
            
            foreach (string s in strs)
            {
                CNCLineData l=ParseLine(s.Trim(), settings, linenumber);

                if (l!=null && l.ChangedAxes != CNCParserAxes.None)
                    path.Add(l);

                linenumber++;
            }

            return path;
        }

        string ReplaceWJSVariables(string gcode)
        {
            Dictionary<string, string> reps = new Dictionary<string, string>();

            // Matches definitions such as #12 = 3.5 on their own line. Only values that parse as
            // numbers are kept, and a later definition of the same number wins.
            Regex r = new Regex(@"^#([0-9]+) ?= ?(.+)$", RegexOptions.Multiline);

            foreach (Match m in r.Matches(gcode))
            {
                string varname = m.Groups[1].Value;
                string varvalue = m.Groups[2].Value;

                double temp;

                if (!double.TryParse(varvalue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out temp))
                    continue;

                reps[varname] = varvalue;
            }

            // Each use is replaced as text, so X#12 becomes X3.5. The definition line becomes 3.5
            // = 3.5, which holds no axis word and is dropped.
            foreach (KeyValuePair<string,string> kvp in reps)
            {
                // "#1" does not match inside "#12".
                gcode = Regex.Replace(gcode, "#" + kvp.Key + "(?![0-9])", kvp.Value);
            }

            return gcode;
        }

        CNCLineData ParseLine(string line, CNCParserSettings settings, int linenumber)
        {
            CNCLineData cnclinedata = new CNCLineData();

            cnclinedata.LineNumber = linenumber;

            line = RemoveComments(line);

            // The word pattern matches only uppercase letters, so these four lowercase letters are
            // folded first.
            line = line.Replace('x', 'X');
            line = line.Replace('c', 'C');
            line = line.Replace('z', 'Z');
            line = line.Replace('a', 'A');

            bool Idefined = false;
            // The arc start, from which a radius word finds the center.
            double startX = AxPos.X, startY = AxPos.Y;

            // D0 is read as a radius word: D05.0 becomes R5.0, so it sets R rather than the D
            // axis.
            line = line.Replace("D0", "R");
            line = line.Replace("D00", "R");

            // Lines with these markers return before any word is read, so modal state is left
            // untouched and the line is dropped as moving no axis.
            if (line.Contains("R0A") || line.Contains("RsA"))
            {
                cnclinedata.ChangedAxes = CNCParserAxes.None;
                return cnclinedata;
            }

            // Each match is a letter followed by a signed decimal, such as X-1.5 or I.25. Words
            // apply left to right, so a G91 placed after an X on the same line affects only the
            // words after it.
            Regex r = new Regex(@"([ABCDEFGIJKLNPQRSXYZ])([+-]?[0-9]*\.?[0-9]+)");
            int nmatch = 0;
            foreach (Match m in r.Matches(line))
            {
                string cmd = m.Groups[1].Value.ToUpper();
                double val;

                if (!double.TryParse(m.Groups[2].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val))
                {
                    return cnclinedata;
                }

                if (cmd == "G")
                {
                    // G0 to G3 set the move mode, G90 and G91 select absolute or incremental
                    // coordinates, G70 and G71 select inch or millimetre scaling, and other G
                    // codes are ignored. G120 returns at once: later words are skipped, and the
                    // record comes back without its position snapshot or arc fields.
                    if (val >= 0 && val <= 3)
                        MoveMode = (int)val;
                    else if (val == 90)
                        Incr = false;
                    else if (val == 91)
                        Incr = true;
                    else if (val == 70)
                        scalefactor = 25.4;
                    else if (val == 71)
                        scalefactor = 1;
                    else if (val == 120)
                        return cnclinedata;
                }
                else if (cmd == "X")
                {
                    // The letter goes through the settings map, so X may drive another axis;
                    // ApplyCoord returns that axis as the flag to record.
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('X'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "Y")
                {
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('Y'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "Z")
                {
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('Z'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "A")
                {
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('A'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "B")
                {
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('B'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "C")
                {
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('C'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "D")
                {
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('D'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "E")
                {
                    cnclinedata.ChangedAxes |= ApplyCoord(val, settings.GetAxis('E'), AxPos, Incr);
                    DoMove = true;
                }
                else if (cmd == "I")
                {
                    I = val * scalefactor;
                    RMode = false;
                    DoMove = true;
                    Idefined = true;
                }
                else if (cmd == "J")
                {
                    J = val * scalefactor;
                    RMode = false;
                    DoMove = true;
                    Idefined = true;
                }
                else if (cmd == "R" || cmd == "r")
                {
                    R = val * scalefactor;
                    RMode = true;
                    DoMove = true;
                }
                nmatch++;
            }

            if (Idefined) 
                RMode = false;

            cnclinedata.AbsPosition = new AxisPos(AxPos);

            if (MoveMode == 2 || MoveMode == 3)
            {
                if (RMode)
                {
                    // The center lies on the chord's bisector, right of it for a clockwise arc
                    // and left for a counterclockwise one; a negative radius takes the arc over
                    // 180 degrees and the center to the other side.
                    double dx = AxPos.X - startX, dy = AxPos.Y - startY;
                    // Worked case in G2 from (0,0) to (2,0) with R = 1.4142: R^2/L^2 - 0.25 =
                    // 0.25, so h = 0.5 and the center is (1, -1), at distance R from both ends. If
                    // R is shorter than half the chord, Max clamps h to 0 and the center falls on
                    // the chord's midpoint.
                    double h = Math.Sqrt(Math.Max(0, R * R / (dx * dx + dy * dy) - 0.25)) * Math.Sign(R) * (MoveMode == 2 ? 1 : -1);
                    I = (startX + AxPos.X) / 2 + h * dy;
                    J = (startY + AxPos.Y) / 2 - h * dx;
                }
                cnclinedata.ArcCenter = new Point2d(I, J);
                cnclinedata.CCW = MoveMode == 3;
            }

            cnclinedata.Rapid = MoveMode == 0;

            return cnclinedata;
        }

        /// <summary>
        /// Sets or adds to one field of pos, depending on incr, and returns the axis so the caller
        /// can OR it into ChangedAxes.
        /// </summary>
        CNCParserAxes ApplyCoord(double value, CNCParserAxes axis, AxisPos pos, bool incr)
        {
            // G70 inch values are kept in mm; the rotary axes stay in degrees.
            if (axis == CNCParserAxes.XAxis || axis == CNCParserAxes.YAxis || axis == CNCParserAxes.ZAxis)
                value *= scalefactor;
            switch (axis)
            {
                case CNCParserAxes.XAxis:
                    if (incr) pos.X += value;
                    else pos.X = value;
                    break;
                case CNCParserAxes.YAxis:
                    if (incr) pos.Y += value;
                    else pos.Y = value;
                    break;
                case CNCParserAxes.ZAxis:
                    if (incr) pos.Z += value;
                    else pos.Z = value;
                    break;
                case CNCParserAxes.AAxis:
                    if (incr) pos.A += value;
                    else pos.A = value;
                    break;
                case CNCParserAxes.BAxis:
                    if (incr) pos.B += value;
                    else pos.B = value;
                    break;
                case CNCParserAxes.CAxis:
                    if (incr) pos.C += value;
                    else pos.C = value;
                    break;
                case CNCParserAxes.DAxis:
                    if (incr) pos.D += value;
                    else pos.D = value;
                    break;
                case CNCParserAxes.EAxis:
                    if (incr) pos.E += value;
                    else pos.E = value;
                    break;
            }
            return axis;
        }

        string RemoveComments(string line)
        {
            int i=line.IndexOfAny(commentchars);

            if(i>=0)
            {
                // A leading slash is dropped and the rest of the line is still parsed. A slash
                // elsewhere, or any ; or (, cuts the line at that point, so G1 (a) X5 keeps only
                // G1.
                if (i == 0 && line[0] == '/')
                    return RemoveComments(line.Substring(1));

                line = line.Substring(0, i);
            }

            return line;
        }
    }
}
