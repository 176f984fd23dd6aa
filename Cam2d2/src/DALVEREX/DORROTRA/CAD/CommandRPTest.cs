/*
 * Imports polylines from a binary rpg file into the current drawing, and also holds geometry and
 * calibration helpers. The calibration helpers are shaped to chain together. A generic routine
 * turns a head's two axes into a list of A/B angle pairs in degrees. LoadMeasuredValues pairs
 * measured DX/DY/DZ offsets from a text file with those pairs, in order. GenerateMeasureGrid then
 * interpolates offsets, carried as MeasuredValue tags on triangle vertices, into a 49 by 49 grid.
 * MapColor turns a DZ value into a negated packed RGB color, the same sign convention Execute
 * applies to imported colors.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandRPTest : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = "RPTest";
            unique_id = "COMMAND_RPTEST";
            shortkey = new ShortCutEx((string)null);
        }
        /// <summary>
        /// The segment is swollen by rad into a polygon, which is intersected with the line. The
        /// method reports the smallest and largest line parameters among the hits, and with no hit
        /// it returns false with both parameters at 0.
        /// </summary>
        private bool IntersectLineSausageParametric(DALVEREX.Genamo.Line2d line, double rad, DALVEREX.Genamo.Line2d sausage, out double mint, out double maxt)
        {
            var poly = sausage.ToPoly().Swell(rad);
            List<DALVEREX.Genamo.Point2d> pts = new List<DALVEREX.Genamo.Point2d>();
            if (Intersect2d.PolyLine(poly, line, pts) == 0)
            {
                mint = maxt = 0.0;
                return false;
            }
            // Both bounds start at the first hit, so a single hit gives mint equal to maxt.
            mint = line.Param(pts[0]);
            maxt = mint;
            for (int i = 1; i < pts.Count; i++)
            {
                double par = line.Param(pts[i]);
                if (par > maxt) maxt = par;
                if (par < mint) mint = par;
            }
            return true;
        }
        /// <summary>
        /// Shifts fromLine sideways by distance, then returns the parameter on onLine where it
        /// crosses that shifted line, using a tolerance of 1e-6.
        /// </summary>
        private double FindParamOnLineWithDistance(DALVEREX.Genamo.Line2d onLine, double distance, DALVEREX.Genamo.Line2d fromLine, bool start)
        {
            fromLine = fromLine.Offset(distance);
            double pointt = 0.0, fromlinet = 0.0;
            DALVEREX.Genamo.Intersect2d.LineLineParametric(onLine, fromLine, out pointt, out fromlinet, 0.000001);
            return pointt;
        }

        private List<Tuple<double, double>> GetIHeadCalibrationSequence(out double mina, out double maxa, out double minb, out double maxb)
        {
            // The major axis lies in the YZ plane, tilted 25 degrees from +Y toward +Z, and the
            // minor axis points along -X.
            Vector3d majorAxis = new Vector3d(0, Math.Cos(25.0 * (Math.PI / 180.0)), Math.Sin(25.0 * (Math.PI / 180.0)));
            Vector3d minorAxis = new Vector3d(-1, 0, 0);
            return GetCalibrationSequenceGeneric(majorAxis, minorAxis, out mina, out maxa, out minb, out maxb);
        }

        private List<Tuple<double, double>> GetLabMachineCalibrationSequence(out double mina, out double maxa, out double minb, out double maxb)
        {
            // The major axis runs along -X and the minor axis along +Y, both in the XY plane.
            Vector3d majorAxis = new Vector3d(-1, 0, 0);
            Vector3d minorAxis = new Vector3d(0, 1, 0);
            return GetCalibrationSequenceGeneric(majorAxis, minorAxis, out mina, out maxa, out minb, out maxb);
        }

        private List<Tuple<double, double>> GetFantasyHeadCalibrationSequence(out double mina, out double maxa, out double minb, out double maxb)
        {
            // The major axis matches the first head, and the minor axis lies in the XY plane, 10
            // degrees from +X toward +Y.
            Vector3d majorAxis = new Vector3d(0, Math.Cos(25.0 * (Math.PI / 180.0)), Math.Sin(25.0 * (Math.PI / 180.0)));
            Vector3d minorAxis = new Vector3d(Math.Cos(10.0 * (Math.PI / 180.0)), Math.Sin(10.0 * (Math.PI / 180.0)), 0);
            return GetCalibrationSequenceGeneric(majorAxis, minorAxis, out mina, out maxa, out minb, out maxb);
        }

        /// <summary>
        /// Each target tool vector is solved into A/B rotations about the given axes. Every
        /// solution within plus or minus 60 degrees on both axes is kept, and the running extremes
        /// are returned through the out parameters.
        /// </summary>
        private List<Tuple<double, double>> GetCalibrationSequenceGeneric(
            Vector3d majorAxis, Vector3d minorAxis, out double total_mina, out double total_maxa, out double total_minb, out double total_maxb)
        {
            List<Tuple<double, double>> rslt = new List<Tuple<double, double>>();
            double minRangeA = -60.0, maxRangeA = 60.0;
            double minRangeB = -60.0, maxRangeB = 60.0;
            // The extremes start at 0, so the returned minima are never above 0 and the maxima
            // never below 0, even if every kept angle has one sign.
            total_mina = total_maxa = total_minb = total_maxb = 0;
            // Tilt a runs 45, 40, ..., 5 (nine values; 0 is excluded by the 0.001 bound). Spin b
            // runs from 0 to 350 in steps of 10 (36 values), giving 324 target vectors.
            for (double a = 45.0; a >= 0.001; a -= 5.0)
            {
                for (double b = 0.0; b <= 360.0 - 0.001; b += 10.0)
                {
                    // The vector starts pointing straight down, is tilted about Y by a, then
                    // turned about Z by b.
                    Vector3d vec = new Vector3d(0, 0, -1);
                    vec.RotateY(a * (Math.PI / 180.0));
                    vec.RotateZ(b * (Math.PI / 180.0));
                    double[] rots;
                    // rots holds two candidate solutions as (A0, B0, A1, B1) in radians. A vector
                    // that cannot be solved aborts the whole sequence with an exception.
                    if (!Cam2d2.BevelToolSolver2.CalcVectorRotation(majorAxis, minorAxis, vec,
                            out rots))
                        throw new Exception("No intersection between vector and calibration axises");
                    // When both solutions agree within 0.01 radians, only the first is used, so
                    // the same pair is not listed twice.
                    int j = 4;
                    if (Math.Abs(rots[0] - rots[2]) < 1e-2 && Math.Abs(rots[1] - rots[3]) < 1e-2)
                        j = 2;
                    for (int i = 0; i < j; i += 2)
                    {
                        double calc_a = rots[i + 0] * (180.0 / Math.PI), calc_b = rots[i + 1] * (180.0 / Math.PI);
                        // A solution beyond plus or minus 60 degrees on either axis is dropped, so
                        // one vector can contribute zero, one or two pairs.
                        if (calc_a < minRangeA || calc_a > maxRangeA || calc_b < minRangeB || calc_b > maxRangeB)
                            continue;
                        rslt.Add(new Tuple<double, double>(calc_a, calc_b));
                        total_mina = Math.Min(calc_a, total_mina);
                        total_maxa = Math.Max(calc_a, total_maxa);
                        total_minb = Math.Min(calc_b, total_minb);
                        total_maxb = Math.Max(calc_b, total_maxb);
                    }
                }
            }
            rslt.Add(new Tuple<double, double>(0, 0)); // Add this for check A and B is 0 status, so we can use the same surface and do not have to calc again
            return rslt;
        }

        /// <summary>
        /// Formats with four decimals, an explicit sign and the word ZERO for zero, independent of
        /// the current culture; for example 1.5 gives "+1.5000" and -2 gives "-2.0000".
        /// </summary>
        public string RTOS(double v)
        {
            return v.ToString("+0.0000;-0.0000;ZERO", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Delegates to Format.RealToString with 3 as the precision argument.
        /// </summary>
        private string RTS(double d)
        {
            return Format.RealToString(d, 3, false);
        }

        public void Execute()
        {
            // The file is read little-endian, as BinaryReader reads it. It starts with four
            // signature bytes and an Int32 polyline count. Each polyline then has an Int32 point
            // count, an Int32 color, a flag byte, and that many x, y, z doubles.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Input RPG Format|*.rpg";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (FileStream fs = new FileStream(ofd.FileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        var sig = br.ReadBytes(4);
                        // The first four bytes must be 'r', 'p', 'g', '1'; anything else throws
                        // before any entity is added.
                        if (sig[0] != 'r' || sig[1] != 'p' || sig[2] != 'g' || sig[3] != '1')
                            throw new Exception("Not a RPG file");
                        int cnt = br.ReadInt32();
                        // Each polyline is added to the current drawing as soon as it is read, so
                        // a read that fails part way leaves the earlier polylines in place.
                        for (int i = 0; i < cnt; i++)
                        {
                            Poly2d poly = new Poly2d();
                            int pcnt = br.ReadInt32();
                            int col = br.ReadInt32();
                            int flags = br.ReadByte();
                            for (int j = 0; j < pcnt; j++)
                            {
                                double x = br.ReadDouble();
                                double y = br.ReadDouble();
                                double z = br.ReadDouble();
                                poly.Add(x, y, z);
                            }
                            // Only bit 0 of the flag byte is used, and it closes the polyline.
                            if ((flags & 1) != 0)
                                poly.Closed = true;
                            EntityPoly nobj = new EntityPoly(poly);
                            // The stored color is negated before assignment, the same sign
                            // convention MapColor uses for its packed RGB values.
                            nobj.Color = -col;
                            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, nobj);
                        }
                    }
                    fs.Close();
                }
            }
            Quad3d qq = new Quad3d(new Point3d(0.0, 0.0, 0.0), new Point3d(10.0, 0.0, 10.0), new Point3d(10.0, 10.0, 10.0), new Point3d(0.0, 10.0, 0.0));
            Vector3d xx = qq.GetNormal(0.5, 0.5);
        }

        /// <summary>
        /// Appends four fixed MCODE lines to the program text; CuttingOn below follows the same
        /// four-line pattern with other codes.
        /// </summary>
        private void CuttingOff(StringBuilder sb)
        {
            sb.AppendLine("MCODE MSTR 3023 ");
            sb.AppendLine("MCODE MSTR 2010 ");
            sb.AppendLine("MCODE MSTR 3024 ");
            sb.AppendLine("MCODE MSTR 2010 ");
        }

        private void CuttingOn(StringBuilder sb)
        {
            sb.AppendLine("MCODE MSTR 2006 ");
            sb.AppendLine("MCODE MSTR 2010 ");
            sb.AppendLine("MCODE MSTR 2005 ");
            sb.AppendLine("MCODE MSTR 2010 ");
        }

        /// <summary>
        /// Picks the triangle edge whose midpoint is nearest pt, checking P1-P2, then P2-P3, then
        /// P3-P1, with ties going to the earlier edge. It returns that edge's endpoints and the
        /// parameter of pt's closest point on the edge's line.
        /// </summary>
        private void FindClosestTriEdgeAndParam(DALVEREX.Genamo.Triangle2d tri, DALVEREX.Genamo.Point2d pt, out DALVEREX.Genamo.Point2d cl1, out DALVEREX.Genamo.Point2d cl2, out double par)
        {
            double d0, d1, d2;
            d0 = new DALVEREX.Genamo.Line2d(tri.P1, tri.P2).MidPoint.Distance(pt);
            d1 = new DALVEREX.Genamo.Line2d(tri.P2, tri.P3).MidPoint.Distance(pt);
            d2 = new DALVEREX.Genamo.Line2d(tri.P3, tri.P1).MidPoint.Distance(pt);
            if (d0 <= d1 && d0 <= d2)
            {
                cl1 = tri.P1; cl2 = tri.P2;
            }
            else if (d1 <= d0 && d1 <= d2)
            {
                cl1 = tri.P2; cl2 = tri.P3;
            }
            else
            {
                cl1 = tri.P3; cl2 = tri.P1;
            }
            DALVEREX.Genamo.Line2d lin = new Line2d(cl1, cl2);
            par = lin.Param(lin.ClosestPoint(pt));
        }

        /// <summary>
        /// Holds one calibration sample: A and B are the angle pair, and DX, DY and DZ are the
        /// offsets measured for it.
        /// </summary>
        private class MeasuredValue
        {
            public double A, B, DX, DY, DZ;
            public MeasuredValue(double a, double b, double dx, double dy, double dz)
            {
                A = a;
                B = b;
                DX = dx;
                DY = dy;
                DZ = dz;
            }
        }

        /// <summary>
        /// Samples a 49 by 49 grid from (mina, minb) to (maxa, maxb), both ends included. The first
        /// index follows A and the second follows B. With A running from -60 to 60, the step is 120
        /// / 48 = 2.5.
        /// </summary>
        private MeasuredValue[,] GenerateMeasureGrid(double mina, double minb, double maxa, double maxb,
            List<Triangle2d> trilist, ExtentsGrid2d<Triangle2d> trigrid, double minDX, double maxDX,
            double minDY, double maxDY, double minDZ, double maxDZ)
        {
            int gridSize = 49;
            double dx = (maxa - mina) / (double)(gridSize - 1);
            double dy = (maxb - minb) / (double)(gridSize - 1);
            double curx = mina, cury = minb;
            MeasuredValue[,] rslt = new MeasuredValue[gridSize, gridSize];
            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    var p = new Point2d(curx, cury);
                    // Every vertex of the chosen triangle must carry a MeasuredValue in its Tag,
                    // because the values read below are used without a null check.
                    var t = FindClosestTriangle(trigrid, trilist, p);
                    double w1 = 0.0, w2 = 0.0, w3 = 0.0;
                    t.GetBarycentricWeights(p, ref w1, ref w2, ref w3);
                    var v1 = t.P1.Tag as MeasuredValue;
                    var v2 = t.P2.Tag as MeasuredValue;
                    var v3 = t.P3.Tag as MeasuredValue;
                    double rdx, rdy, rdz;
                    // The barycentric weights blend the three vertex offsets. If a weight falls
                    // outside 0 to 1, the clamps that follow still keep each result within the
                    // measured ranges.
                    rdx = v1.DX * w1 + v2.DX * w2 + v3.DX * w3;
                    rdy = v1.DY * w1 + v2.DY * w2 + v3.DY * w3;
                    rdz = v1.DZ * w1 + v2.DZ * w2 + v3.DZ * w3;
                    rdx = Calc.Clamp(rdx, minDX, maxDX);
                    rdy = Calc.Clamp(rdy, minDY, maxDY);
                    rdz = Calc.Clamp(rdz, minDZ, maxDZ);
                    var g = new MeasuredValue(curx, cury, rdx, rdy, rdz);
                    rslt[i, j] = g;
                    cury += dy;
                }
                // B resets at the end of each row while A advances one step.
                cury = minb;
                curx += dx;
            }
            return rslt;
        }

        /// <summary>
        /// Searches only the triangles whose extents overlap the point when the grid finds any, and
        /// otherwise every triangle in trilist. It returns the triangle at the least distance, or
        /// null when the searched list is empty.
        /// </summary>
        private Triangle2d FindClosestTriangle(ExtentsGrid2d<Triangle2d> trigrid, List<Triangle2d> trilist, Point2d trackingPoint)
        {
            Set<Triangle2d> nearTris = trigrid.FindOverlapping(trackingPoint.Extents);
            if (nearTris.Count > 0)
            {
                // Reassigning the parameter narrows the search locally and leaves the caller's
                // list untouched.
                trilist = new List<Triangle2d>();
                trilist.AddRange(nearTris);
            }
            else if (nearTris.Count == 1)
            {
                return nearTris.Any;
            }

            double closestDist = double.MaxValue;
            Triangle2d closestTri = null;
            for (int i = 0; i < trilist.Count; i++)
            {
                Triangle2d curTri = trilist[i];
                double d = curTri.Distance(trackingPoint, true);
                if (d < closestDist)
                {
                    closestDist = d;
                    closestTri = curTri;
                }
            }
            return closestTri;
        }

        /// <summary>
        /// A negative dZ is mapped over minDZ to 0 onto blue toward green; any other dZ is mapped
        /// over 0 to maxDZ onto green toward red. Pure green (0, 255, 0) packs to 0x00FF00 and
        /// returns -65280.
        /// </summary>
        private int MapColor(double minDZ, double maxDZ, double dZ)
        {
            System.Drawing.Color mincol, maxcol;
            double aa, bb;
            if (dZ < 0.0)
            {
                mincol = System.Drawing.Color.Blue;
                maxcol = System.Drawing.Color.FromArgb(255, 0, 255, 0);
                aa = minDZ;
                bb = 0.0;
            }
            else
            {
                mincol = System.Drawing.Color.FromArgb(255, 0, 255, 0);
                maxcol = System.Drawing.Color.Red;
                aa = 0.0;
                bb = maxDZ;
            }
            int r = (int)Calc.Map(dZ, aa, bb, mincol.R, maxcol.R);
            int g = (int)Calc.Map(dZ, aa, bb, mincol.G, maxcol.G);
            int b = (int)Calc.Map(dZ, aa, bb, mincol.B, maxcol.B);
            // Red goes into bits 16 to 23, green into bits 8 to 15 and blue into bits 0 to 7, and
            // the packed value is then negated.
            return -((r << 16) | (g << 8) | b);
        }

        /// <summary>
        /// The text file's second line (index 1) gives the point count. Each later line holds DX,
        /// DY and DZ separated by single spaces, and the n-th data line is paired with the n-th
        /// angle pair.
        /// </summary>
        private List<MeasuredValue> LoadMeasuredValues(List<Tuple<double, double>> calangles,
            out double minDX, out double maxDX, out double minDY, out double maxDY, out double minDZ, out double maxDZ)
        {
            List<MeasuredValue> rslt = new List<MeasuredValue>();
            string[] lines = System.IO.File.ReadAllLines(@"c:\temp\out.txt");
            var numpts = int.Parse(lines[1], System.Globalization.CultureInfo.InvariantCulture);
            int cal_pt_num = 0;
            int datalines = 2;
            // Like the calibration angle extremes, these start at 0, so the minima are at most 0
            // and the maxima at least 0.
            minDX = minDY = minDZ = maxDX = maxDY = maxDZ = 0.0;
            // The count must match the number of angle pairs, so a list from the sequence
            // generator must also be measured for its trailing (0, 0) entry.
            if (numpts != calangles.Count)
                throw new Exception("No angle pairs for ext pt");
            for (int i = 0; i < numpts; i++)
            {
                var fields = lines[datalines].Split(' ');
                double dx = double.Parse(fields[0], System.Globalization.CultureInfo.InvariantCulture);
                double dy = double.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture);
                double dz = double.Parse(fields[2], System.Globalization.CultureInfo.InvariantCulture);
                double a = calangles[cal_pt_num].Item1, b = calangles[cal_pt_num].Item2;
                minDX = Math.Min(minDX, dx);
                maxDX = Math.Max(maxDX, dx);
                minDY = Math.Min(minDY, dy);
                maxDY = Math.Max(maxDY, dy);
                minDZ = Math.Min(minDZ, dz);
                maxDZ = Math.Max(maxDZ, dz);
                rslt.Add(new MeasuredValue(a, b, dx, dy, dz));
                cal_pt_num++;
                datalines++;
            }
            return rslt;
        }

    }
}
