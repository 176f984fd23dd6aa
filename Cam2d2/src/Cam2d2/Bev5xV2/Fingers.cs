/*
 * Holds a rectangular grid of finger positions read from a per-machine text file, plus a list of
 * picked points with direction vectors, and turns each picked point that lies on the grid into a
 * tab-separated row. Load() builds the file path from the current machine's name, and Load(fname)
 * fills XPos, YPos, r and suction. Add and Clear keep Positions and Angles the same length. Prep
 * and GetIndex both match a point to a grid node by XY distance below 1 and report one-based
 * indices.
 */
#region Using Directives
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
#endregion

namespace Cam2d2.Bev5xV2
{
    public class Fingers
    {
        /// <summary>
        /// Defaults stay in effect until a file supplies the fourth and fifth data lines.
        /// </summary>
        public double r = 44, suction = 98;
        public bool Display = true;
        public List<Point3D> Positions = new List<Point3D>();
        /// <summary>
        /// Holds direction vectors, not angles, index-aligned with Positions.
        /// </summary>
        public List<Vector3D> Angles = new List<Vector3D>();

        public List<double> XPos = new List<double>();
        public List<double> YPos = new List<double>();

        public Fingers() { }

        public void Load()
        {
            Machine2 Mach;
            Material2 Mat;
            CamAPI.GetMatMacOrDefault(out Mat, out Mach);

            string sn = Mach.Name;
            // Characters invalid in file names are replaced with '_' so any machine name yields a
            // usable file name.
            foreach (char c in Path.GetInvalidFileNameChars()) sn = sn.Replace(c, '_');
            string fname = CoreAPI.PathShared + "Bev5X\\" + sn + ".txt";
            Load(fname);
        }

        public void Load(string fname)
        {
            // With no file, the grid lists, r and suction are left as they were.
            if (!File.Exists(fname)) return;
            string[] lines = File.ReadAllLines(fname);

            List<string> ss = new List<string>();
            foreach (string s in lines)
            {
                string s1 = s.Trim();
                // After skipping '#' comments and blank lines, data lines are read by position:
                // base x,y, X offsets, Y offsets, r, suction.
                if (s1.StartsWith("#") || s1 == "") continue;

                ss.Add(s1);
            }


            string[] f1 = ss[0].Split(',');
            double x0 = double.Parse(f1[0], CultureInfo.InvariantCulture);
            double y0 = double.Parse(f1[1], CultureInfo.InvariantCulture);

            f1 = ss[1].Split(',');
            // Offsets are added to the base and appended to any existing entries, e.g. base
            // "100,50" with X line "0,20" adds 100 and 120.
            foreach (string s in f1) XPos.Add(x0 + double.Parse(s, CultureInfo.InvariantCulture));

            f1 = ss[2].Split(',');
            foreach (string s in f1) YPos.Add(y0 + double.Parse(s, CultureInfo.InvariantCulture));
            r = double.Parse(ss[3], CultureInfo.InvariantCulture);
            suction = double.Parse(ss[4], CultureInfo.InvariantCulture);
        }

        public void Save()
        {
        }

        internal void Clear()
        {
            Positions.Clear();
            Angles.Clear();
        }

        public void Add(Point3D pos, Line l)
        {
            // Stores a fresh point so later changes to the caller's object do not alter the stored
            // list.
            Positions.Add(new Point3D(pos.X, pos.Y, pos.Z));
            Angles.Add(new Vector3D(l.StartPoint, l.EndPoint));
        }
        public void Add(Point3D pos, Vector3D v)
        {
            Positions.Add(new Point3D(pos.X, pos.Y, pos.Z));
            Angles.Add(new Vector3D(v.X, v.Y, v.Z));
        }

        public List<string> Prep()
        {
            List<string> ss = new List<string>();
            for (int i = 0; i < Count; i++)
            {
                Point3D p0 = Positions[i];
                Point3D p1 = new Point3D(p0.X, p0.Y, 0);
                // The line runs from the position along its vector and feeds both angle
                // calculations.
                Line l = new Line(p0, p0 + Angles[i]);
                bool soloved = false;
                for (int x = 0; x < XPos.Count; x++)
                {
                    double xxx = XPos[x];

                    for (int y = 0; y < YPos.Count; y++)
                    {
                        double yyy = YPos[y];
                        // Only XY is compared, and the first node in X-then-Y order wins; a
                        // position near no node adds no row, so the result can be shorter than
                        // Count.
                        if (new Point3D(xxx, yyy, 0).DistanceTo(p1) < 1)
                        {
                            string x0 = DALVEREX.DORROTRA.Format.RealToString(xxx, 3, true);
                            string y0 = DALVEREX.DORROTRA.Format.RealToString(yyy, 3, true);
                            string z0 = DALVEREX.DORROTRA.Format.RealToString(l.StartPoint.Z, 3, true);
                            double ang1 = AngleInXYPlane(l);
                            double ang2 = AngleFromXYPlane(l);
                            string a1 = DALVEREX.DORROTRA.Format.RealToString(ang1, 5, false);
                            string a2 = DALVEREX.DORROTRA.Format.RealToString(ang2, 5, false);

                            // Row is one-based X and Y index, grid x, grid y, the position's z (3
                            // decimals), then the angle in the XY plane and the angle from it (5
                            // decimals).
                            ss.Add((x + 1).ToString(CultureInfo.InvariantCulture) + "\t" + (y + 1).ToString(CultureInfo.InvariantCulture) + "\t" + x0 + "\t" + y0 + "\t" + z0 + "\t" + a1 + "\t" + a2);
                            soloved = true;
                            break;
                        }
                    }
                    if (soloved) break;
                }
            }
            return ss;
        }

        private static double AngleFromXYPlane(Line l)
        {
            Vector3d v = new Vector3d(
                             new Point3d(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z),
                             new Point3d(l.EndPoint.X, l.EndPoint.Y, l.EndPoint.Z));
            double a = Plane3d.XY.Angle(v);
            return a;
        }

        private static double AngleInXYPlane(Line l)
        {
            Point2d p1 = new Point2d(l.StartPoint.X, l.StartPoint.Y);
            Point2d p2 = new Point2d(l.EndPoint.X, l.EndPoint.Y);
            Line2d l2 = new Line2d(p1, p2);
            double a = l2.Angle;
            return a;
        }

        internal void GetIndex(double ptx, double pty, out int xidx, out int yidx)
        {
            // Both stay -1 when no grid node lies within distance 1.
            xidx = yidx = -1;
            Point3D p1 = new Point3D(ptx, pty, 0);
            for (int i = 0; i < XPos.Count; i++)
            {
                double xp = XPos[i];
                for (int j = 0; j < YPos.Count; j++)
                {
                    double yp = YPos[j];
                    if (new Point3D(xp, yp, 0).DistanceTo(p1) < 1)
                    {
                        xidx = i + 1;
                        yidx = j + 1;
                        return;
                    }
                }
            }
        }

        public int Count => Positions.Count;
    }
}
