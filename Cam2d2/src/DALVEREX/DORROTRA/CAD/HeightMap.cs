/*
 * Builds and samples regular grids of height values, maps numbers in 0..1 to colours, and produces
 * fractal noise. HeightMap keeps w by h samples row by row in map, spread over a world rectangle
 * from the origin to (SizeX, SizeY). It is filled from image brightness, tab-separated text,
 * another map, or by dropping a mesh's triangles onto the grid and keeping the highest plane at
 * each sample. Get, GetLerp, GetBicubic and NormalLerp read it back, and Project samples 2D lines
 * into points with normals that CurveFit3D thins. PerlinNoise supplies gradient noise that Fbm and
 * RidgeFbm sum over octaves using amplitudes precomputed in FbmBase.
 */
using Picture = Turtle.Picture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Turtle;
using DALVEREX.Genamo;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace DALVEREX.DORROTRA.CAD
{
    #region classHeightMap
    /// <summary>
    /// The map acts as its own enumerator, so every loop over it shares the single position field.
    /// </summary>
    public class HeightMap : IEnumerator, IEnumerable
    {
        /// <summary>
        /// Sample (x, y) sits at index y * w + x, so a 4 by 3 map stores sample (1, 2) at index 9.
        /// </summary>
        public double[] map;
        int w, h;
        double sx, sy;
        double sxpixel = 1.0, sypixel = 1.0;
        int position;

        public HeightMap(int w, int h, double sizex, double sizey)
        {
            // w and h are assigned before SizeX and SizeY so that the setters compute the sample
            // spacing from the final grid size.
            this.w = w;
            this.h = h;
            this.SizeX = sizex;
            this.SizeY = sizey;
            map = new double[w * h];
        }
        /// <summary>
        /// The world size equals the pixel count, so spacing is slightly above one unit: a 101
        /// pixel wide image gives 101 / 100 = 1.01 units per sample.
        /// </summary>
        public HeightMap(Image img)
        {
            PictureWinRGB pic = PictureWinRGB.FromSoftPicture(new PictureGDIPlus(img).ToSoftPicture());
            w = pic.Width;
            h = pic.Height;
            SizeX = (double)pic.Width;
            SizeY = (double)pic.Height;
            map = new double[w * h];
            for (int x = 0; x < pic.Width; x++)
            {
                for (int y = 0; y < pic.Height; y++)
                {
                    int rgb = pic.UnsafeGetPixel(x, y);
                    Set(x, y, Luma(rgb));
                }
            }
        }
        /// <summary>
        /// Same brightness fill as the Image constructor, but the caller chooses the world size, so
        /// a 201 pixel wide picture with sx 50 gives 0.25 units per sample.
        /// </summary>
        public HeightMap(Picture img, double sx, double sy)
        {
            PictureWinRGB pic = PictureWinRGB.FromSoftPicture(img.ToSoftPicture());
            w = pic.Width;
            h = pic.Height;
            SizeX = sx;
            SizeY = sy;
            map = new double[w * h];
            for (int x = 0; x < pic.Width; x++)
            {
                for (int y = 0; y < pic.Height; y++)
                {
                    int rgb = pic.UnsafeGetPixel(x, y);
                    Set(x, y, Luma(rgb));
                }
            }
        }
        /// <summary>
        /// The weights 0.30, 0.59 and 0.11 sum to 1, so white gives 1.0 and black 0.0, and pure red
        /// (0xFF0000) gives 0.30.
        /// </summary>
        private double Luma(int rgb)
        {
            double r = ((rgb >> 16) & 0xff) / 255.0;
            double g = ((rgb >> 8) & 0xff) / 255.0;
            double b = ((rgb >> 0) & 0xff) / 255.0;
            return (0.30 * r + 0.59 * g + 0.11 * b);
        }
        /// <summary>
        /// Rows are split on newlines and cells on tabs, and the first row alone fixes the width.
        /// </summary>
        public HeightMap(String txt)
        {
            // Decimal commas become dots before parsing, so "1,5" reads as 1.5.
            txt = txt.Replace(',', '.');
            List<string> rows = new List<string>(txt.Split('\n'));
            h = rows.Count;
            List<string> cols = new List<string>(rows[0].Split('\t'));
            w = cols.Count;
            SizeX = w;
            SizeY = h;
            map = new double[w * h];
            int j = 0;
            foreach (var r in rows)
            {
                // Rows from the first one equal to this value onward are not read.
                if (r == General.HF(39294)) break;
                int i = 0;
                cols = new List<string>(r.Split('\t'));
                foreach (string c in cols)
                {
                    try
                    {
                        Set(i, j, Format.ParseReal(c));
                    }
                    catch (Exception e)
                    {
                        // A cell that fails to parse is reported and keeps 0, and i still advances
                        // so later cells in the row stay in their columns.
                        MessageBox.Show(e.Message);
                    }
                    i++;
                }

                j++;
            }
        }
        /// <summary>
        /// Copies sample by sample into a new array, so later edits to either map do not reach the
        /// other.
        /// </summary>
        public HeightMap(HeightMap hm)
        {
            this.w = hm.w;
            this.h = hm.h;
            this.SizeX = hm.SizeX;
            this.SizeY = hm.SizeY;
            map = new double[w * h];
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    this.Set(x, y, hm.Get(x, y));
                }
            }
        }
        /// <summary>
        /// Samples a mesh from above: every sample gets the highest Z of any triangle lying over
        /// it, measured from the mesh's lowest point.
        /// </summary>
        public HeightMap(Mesh m, int samplesx, int samplesy)
        {
            sxpixel = 1.0;
            sypixel = 1.0;
            Extents2d ext = new Extents2d();
            double min = Double.MaxValue;
            // Bounds are regenerated first when BoxMin is null, because the grid extents come from
            // BoxMin and BoxMax.
            if (m.BoxMin == null)
            {
                m.Regen(0.1);
            }

            Point3D bmin = m.BoxMin;
            Point3D bmax = m.BoxMax;
            ext.Append(new Point2d(bmin.X, bmin.Y));
            ext.Append(new Point2d(bmax.X, bmax.Y));
            min = bmin.Z;

            // The bucket size is one twentieth of the mesh width, so a 200 unit wide mesh uses 10
            // unit cells for the overlap search.
            ExtentsGrid2d<Extents2d> grid = new ExtentsGrid2d<Extents2d>(ext.Width / 20.0);
            Dictionary<Extents2d, Triangle3d> dict = new Dictionary<Extents2d, Triangle3d>();

            foreach (var t in m.Triangles)
            {
                Point3d p1 = new Point3d(m.Vertices[t.V1].X, m.Vertices[t.V1].Y, m.Vertices[t.V1].Z);
                Point3d p2 = new Point3d(m.Vertices[t.V2].X, m.Vertices[t.V2].Y, m.Vertices[t.V2].Z);
                Point3d p3 = new Point3d(m.Vertices[t.V3].X, m.Vertices[t.V3].Y, m.Vertices[t.V3].Z);
                Triangle3d tri = new Triangle3d(p1, p2, p3);
                // Shifting by -min makes the mesh bottom Z 0. The extents below use the unshifted
                // p1 to p3, which is fine because only x and y go into them.
                tri.Translate(0, 0, -min);
                if (Calc.Equals(tri.Normal.z, 0.000000001)) continue;
                Extents2d triext = new Extents2d();
                Point2d pl1 = new Point2d(p1.x, p1.y);
                Point2d pl2 = new Point2d(p2.x, p2.y);
                Point2d pl3 = new Point2d(p3.x, p3.y);
                triext.Append(new Point2d(p1.x, p1.y));
                triext.Append(new Point2d(p2.x, p2.y));
                triext.Append(new Point2d(p3.x, p3.y));

                // Each triangle's 2D box is both the grid entry and the dictionary key that GetZ
                // uses to find the triangle again.
                dict[triext] = tri;
                grid.Add(triext);
            }

            HeightMap hm = new HeightMap(samplesx, samplesy, ext.Width, ext.Height);

            this.w = samplesx;
            this.h = samplesy;
            this.SizeX = ext.Width;
            this.SizeY = ext.Height;
            map = new double[w * h];

            for (int x = 0; x < hm.Width; x++)
            {
                for (int y = 0; y < hm.Height; y++)
                {
                    double zmax = 0.0;
                    Point2d pt = this.ToWorld(x, y);
                    // ToWorld gives a position relative to the grid origin, so the mesh's left and
                    // bottom bounds are added to reach mesh coordinates.
                    Point2d renderpt = new Point2d(pt.x + ext.Left, pt.y + ext.Bottom);
                    // minz 0 gives samples lying over no triangle the height of the mesh bottom
                    // after the shift.
                    zmax = GetZ(renderpt, grid, dict, 0);
                    this.Set(x, y, zmax);
                }
            }
        }
        /// <summary>
        /// Returns the highest plane height among the triangles containing pt, or minz when none
        /// contains it.
        /// </summary>
        private double GetZ(Point2d pt, ExtentsGrid2d<Extents2d> grid, Dictionary<Extents2d, Triangle3d> dict, double minz)
        {
            double z = double.MinValue;

            // The grid only narrows the search to triangles whose boxes overlap the point, and the
            // edge test below then rejects those that do not contain it.
            foreach (Extents2d triext in grid.FindOverlapping(new Extents2d(pt, pt)))
            {
                var tri = dict[triext];
                var tol = 0.001;
                var line1 = pt.Side(new Point2d(tri.p1.x, tri.p1.y), new Point2d(tri.p2.x, tri.p2.y), tol);
                var line2 = pt.Side(new Point2d(tri.p2.x, tri.p2.y), new Point2d(tri.p3.x, tri.p3.y), tol);
                var line3 = pt.Side(new Point2d(tri.p3.x, tri.p3.y), new Point2d(tri.p1.x, tri.p1.y), tol);
                bool hasneg = (line1 == Side.LEFT) || (line2 == Side.LEFT) || (line3 == Side.LEFT);
                bool haspos = (line1 == Side.RIGHT) || (line2 == Side.RIGHT) || (line3 == Side.RIGHT);
                // A point left of one edge and right of another lies outside. Points on edges,
                // within tol 0.001, count as inside whichever way the triangle winds.
                if (hasneg && haspos) continue;

                Vector3d n = tri.Normal;
                n.Normalize();

                double a = n.x;
                double b = n.y;
                double c = n.z;
                // The plane is written as a x + b y + c z + d = 0 through the plane origin and
                // solved for z below. A flat triangle at height 5 has n = (0, 0, 1) and d = -5,
                // which gives z1 = 5.
                double d = -n.x * tri.Plane.Origo.x - n.y * tri.Plane.Origo.y - n.z * tri.Plane.Origo.z;

                double z1 = (-a * pt.x - b * pt.y - d) / c;
                if (z1 > z) z = z1;
            }
            if (z == double.MinValue) z = minz;
            return z;
        }
        /// <summary>
        /// Setting SizeX or SizeY rescales world coordinates only. The samples in map are left
        /// untouched.
        /// </summary>
        public double SizeX
        {
            get { return this.sx; }
            set
            {
                this.sx = value;
                // Sample spacing: the first and last samples lie on 0 and SizeX, as GetLerp reads
                // them, so SizeX 100 over w 51 gives 2 units per sample. This assumes w is already set.
                sxpixel = this.sx / (this.w - 1);
            }
        }
        public double SizeY
        {
            get { return this.sy; }
            set
            {
                this.sy = value;
                // Like SizeX, this divides by h - 1, so h must already hold the final row count.
                sypixel = this.sy / (this.h - 1);
            }
        }
        /// <summary>
        /// Setting Width or Height does not resize map or recompute the spacing.
        /// </summary>
        public int Width
        {
            set
            {
                this.w = value;
            }
            get { return this.w; }
        }
        public int Height
        {
            set
            {
                this.h = value;
            }
            get { return this.h; }
        }
        public int Count
        {
            get
            {
                return w * h;
            }
        }
        /// <summary>
        /// Sample (0, 0) maps to the origin and sample (w - 1, h - 1) to (SizeX, SizeY).
        /// </summary>
        public Point2d ToWorld(int x, int y)
        {
            return new Point2d((double)x * sxpixel, (double)y * sypixel);
        }
        /// <summary>
        /// Raw access by flat index in the y * w + x order, with no clamping.
        /// </summary>
        public double this[int i]
        {
            get
            {
                return map[i];
            }
            set
            {
                map[i] = value;
            }
        }
        /// <summary>
        /// Set, Add and Mul index map directly without clamping, unlike Get.
        /// </summary>
        public void Set(int x, int y, double z)
        {
            map[y * w + x] = z;
        }
        public void Add(int x, int y, double z)
        {
            map[y * w + x] += z;
        }
        /// <summary>
        /// Spreads v bilinearly over the four samples around a point given as fractions 0..1 of the
        /// grid, not in world units. With w 5, x 0.3 gives fi 1.2, so column 1 receives 0.8 of the
        /// row share and column 2 receives 0.2.
        /// </summary>
        public void Distibute(double x, double y, double v)
        {
            double fi = x * (w - 1);
            double fj = y * (h - 1);
            // A fraction of 1.0 takes the last cell's far corner, so i + 1 and j + 1 stay on the grid.
            int i = Math.Min((int)fi, w - 2);
            int j = Math.Min((int)fj, h - 2);

            int iplus = i + 1;
            int jplus = j + 1;

            double fracti = fi - i;
            double fractj = fj - j;

            double vj1 = v * (1.0 - fractj);
            double vj2 = v * fractj;

            double h00 = this.Get(i, j);
            double h10 = this.Get(iplus, j);
            double h11 = this.Get(iplus, jplus);
            double h01 = this.Get(i, jplus);

            // Each corner is floored at 0, so when v is negative the total removed can be less
            // than |v|.
            Set(i, j, Math.Max(0, h00 + vj1 * (1.0 - fracti)));
            Set(iplus, j, Math.Max(0, h10 + vj1 * fracti));
            Set(iplus, jplus, Math.Max(0, h11 + vj2 * fracti));
            Set(i, jplus, Math.Max(0, h01 + vj2 * (1.0 - fracti)));
        }
        /// <summary>
        /// Adds m sample by sample by flat index, so m needs the same layout and at least Count
        /// samples.
        /// </summary>
        public void Add(HeightMap m)
        {
            for (int i = 0; i < Count; i++)
            {
                map[i] += m[i];
            }
        }
        public void Mul(int x, int y, double z)
        {
            map[y * w + x] *= z;
        }
        /// <summary>
        /// Out-of-range indices are clamped to the nearest edge sample. GetLerp, GetBicubic and
        /// Normal depend on this when their neighbours fall past the border.
        /// </summary>
        public double Get(int x, int y)
        {
            if (x < 0) x = 0;
            if (y < 0) y = 0;
            if (x >= w) x = w - 1;
            if (y >= h) y = h - 1;

            return map[y * w + x];
        }
        private double Lerp(double t, double a, double b) { return (a + (t * (b - a))); }
        /// <summary>
        /// Cubic through four equally spaced samples at -1, 0, 1 and 2, evaluated at x between 0
        /// and 1. Substituting x = -1, 0, 1 and 2 returns v0, v1, v2 and v3 exactly.
        /// </summary>
        private double Berp(double v0, double v1, double v2, double v3, double x)
        {
            double a = v0 - v1;
            double b = v2 - v1;
            double c = v3 - v1;

            double h10 = (-0.333333333333333) * a + b + (-0.166666666666666) * c;
            double h11 = 0.5 * a + 0.5 * b;
            double h12 = (-0.166666666666666) * a + (-0.5) * b + 0.166666666666666 * c;

            return (v1 + h10 * x + h11 * x * x + h12 * x * x * x);
        }
        /// <summary>
        /// The bounds are inclusive, so x equal to SizeX still counts as inside.
        /// </summary>
        private bool IsOutside(double x, double y)
        {
            return x < 0.0 || x > SizeX || y < 0.0 || y > SizeY;
        }
        /// <summary>
        /// Bilinear height at world point (x, y), or 0 outside the map. With SizeX 10 and w 11, x
        /// 2.5 becomes sample 2.5, so i is 2 and the result is halfway between columns 2 and 3.
        /// </summary>
        public double GetLerp(double x, double y)
        {
            // Returning 0 outside means callers sampling past the edge see a drop to zero rather
            // than the edge height.
            if (IsOutside(x, y)) return 0.0;

            x /= SizeX;
            y /= SizeY;

            x *= (w - 1);
            y *= (h - 1);

            int i = (int)x;
            int iplus = i + 1;

            int j = (int)y;
            int jplus = j + 1;

            double fracti = x - i;
            double fractj = y - j;

            double h1 = Lerp(fracti, Get(i, j), Get(iplus, j));
            double h2 = Lerp(fracti, Get(i, jplus), Get(iplus, jplus));

            return Lerp(fractj, h1, h2);
        }
        /// <summary>
        /// Unlike GetLerp, points outside the map are clamped onto it, so they take edge values
        /// rather than 0.
        /// </summary>
        public double GetBicubic(double x, double y)
        {
            x = Calc.Clamp(x, 0, SizeX);
            y = Calc.Clamp(y, 0, SizeY);

            x /= SizeX;
            y /= SizeY;

            // From here x and y are in sample-index units; Berp takes the samples -1..2 around i, j.
            x *= (w - 1);
            y *= (h - 1);

            int i = (int)x;
            int j = (int)y;

            double fracti = x - i;
            double fractj = y - j;

            double h00 = Get(i - 1, j - 1);
            double h10 = Get(i, j - 1);
            double h20 = Get(i + 1, j - 1);
            double h30 = Get(i + 2, j - 1);

            double h01 = Get(i - 1, j);
            double h11 = Get(i, j);
            double h21 = Get(i + 1, j);
            double h31 = Get(i + 2, j);

            double h02 = Get(i - 1, j + 1);
            double h12 = Get(i, j + 1);
            double h22 = Get(i + 1, j + 1);
            double h32 = Get(i + 2, j + 1);

            double h03 = Get(i - 1, j + 2);
            double h13 = Get(i, j + 2);
            double h23 = Get(i + 1, j + 2);
            double h33 = Get(i + 2, j + 2);

            double v0 = Berp(h00, h10, h20, h30, fracti);
            double v1 = Berp(h01, h11, h21, h31, fracti);
            double v2 = Berp(h02, h12, h22, h32, fracti);
            double v3 = Berp(h03, h13, h23, h33, fracti);

            // Four row cubics are taken across x first, and one more cubic then combines them
            // along y.
            return Berp(v0, v1, v2, v3, fractj);
        }
        /// <summary>
        /// Forward differences toward +x and +y. On the last column or row the difference is zero,
        /// so that direction reads as flat.
        /// </summary>
        public Vector3d Normal(int x, int y)
        {
            double p1 = Get(x, y);
            double p2 = p1, p3 = p1;

            if (x < w - 1)
                p2 = Get(x + 1, y);
            if (y < h - 1)
                p3 = Get(x, y + 1);

            Vector3d d2 = new Vector3d(sxpixel, 0.0, p2 - p1);
            Vector3d d3 = new Vector3d(0.0, sypixel, p3 - p1);
            d2.Normalize();
            d3.Normalize();

            // The cross of the +x and +y tangents always has positive z, so the normal points up.
            // Its length is the sine of the angle between the tangents, which is 1 only where both
            // slopes are flat.
            return (d2.Cross(d3));
        }
        /// <summary>
        /// Uses differences over half a step, with the step defaulting to the sample spacing when
        /// dx or dy is not positive.
        /// </summary>
        public Vector3d NormalLerp(double x, double y, double dx = 0.0, double dy = 0.0)
        {
            // Points outside the map get a straight-up normal, matching the flat 0 that GetLerp
            // returns there.
            if (IsOutside(x, y)) return new Vector3d(0.0, 0.0, 1.0);
            if (dx <= 0.0) dx = sxpixel;
            if (dy <= 0.0) dy = sypixel;

            double p1 = GetLerp(x, y);
            // Within one step of the far edge the probe goes backward, so it stays on the map
            // where GetLerp is nonzero.
            double p2 = x < SizeX - dx ? GetLerp(x + dx * 0.5, y) : GetLerp(x - dx * 0.5, y);
            double p3 = y < SizeY - dy ? GetLerp(x, y + dy * 0.5) : GetLerp(x, y - dy * 0.5);

            Vector3d d2 = new Vector3d(dx, 0.0, p2 - p1);
            Vector3d d3 = new Vector3d(0.0, dy, p3 - p1);

            d2.Normalize();
            d3.Normalize();
            return (d2.Cross(d3));
        }
        /// <summary>
        /// An empty list gives an empty result and a single point gives one sample. Otherwise every
        /// segment is sampled and the joined run is thinned by CurveFit3D.
        /// </summary>
        public List<Pair<Point3d, Vector3d>> Project(List<Point2d> pts)
        {
            List<Pair<Point3d, Vector3d>> res = new List<Pair<Point3d, Vector3d>>();
            if (pts.Count <= 0) return res;
            if (pts.Count == 1)
            {
                Point2d p = pts[0];
                double z = GetLerp(p.x, p.y);
                // The normal step is one tenth of the finer sample spacing, the same step that
                // Project(Line2d) uses.
                double dx = Math.Min(sxpixel, sypixel) * 0.1;
                Vector3d n = NormalLerp(p.x, p.y, dx, dx);

                res.Add(new Pair<Point3d, Vector3d>(new Point3d(p.x, p.y, z), n));
                return res;
            }

            for (int i = 1; i < pts.Count; i++)
            {
                // Each segment starts with the point that ended the previous one, so joints appear
                // twice before thinning.
                res.AddRange(Project(new Line2d(pts[i - 1], pts[i]), true));
            }
            return CurveFit3D(res);
        }
        /// <summary>
        /// Samples the line at steps one tenth of the finer spacing and always includes both
        /// endpoints. With spacing 1 and length 2 the parameter step is 0.05, which gives about 21
        /// points.
        /// </summary>
        public List<Pair<Point3d, Vector3d>> Project(Line2d l, bool normal = true)
        {
            List<Pair<Point3d, Vector3d>> res = new List<Pair<Point3d, Vector3d>>();
            Extents2d ext = l.Extents;
            Point2d start = l.Start;
            Point2d end = l.End;
            double dx = Math.Min(sxpixel, sypixel) * 0.1;
            double part = dx / l.Length;
            List<double> parts = new List<double>();

            double t = 0;
            while (t < 1.0)
            {
                parts.Add(t);
                t += part;
            }
            // Adding 1.0 after the loop guarantees the end point even when the accumulated steps
            // stop short of it.
            parts.Add(1.0);

            for (int i = 0; i < parts.Count; i++)
            {
                Point2d p = l.Eval(parts[i]);
                double z = GetLerp(p.x, p.y);
                Vector3d normal3d = new Vector3d();
                // When normal is false, the pair carries the default zero vector.
                if (normal)
                    normal3d = NormalLerp(p.x, p.y, dx, dx);

                res.Add(new Pair<Point3d, Vector3d>(new Point3d(p.x, p.y, z), normal3d));
            }
            return res;
        }
        /// <summary>
        /// Greedy thinning, which needs at least one point. The run from the last kept point is
        /// extended while IsOk holds. On failure the previous point is kept and i is tested again
        /// from it, or i itself is kept if the previous point is already the last kept one.
        /// </summary>
        public List<Pair<Point3d, Vector3d>> CurveFit3D(List<Pair<Point3d, Vector3d>> pts)
        {
            List<Pair<Point3d, Vector3d>> res = new List<Pair<Point3d, Vector3d>>();
            res.Add(pts[0]);
            int prevnum = 0;
            for (int i = 1; i < pts.Count; i++)
            {
                if (!IsOk(res, pts, i, prevnum))
                {
                    if (i - 1 > prevnum)
                    {
                        res.Add(pts[i - 1]);
                        prevnum = i - 1;
                        // Stepping i back re-tests the same point against the newly kept one,
                        // since the loop then advances i again.
                        i--;
                    }
                    else
                    {
                        res.Add(pts[i]);
                        prevnum = i;
                    }
                }
            }
            // The last input point is always kept, so the result starts and ends where the input
            // does.
            if (prevnum < pts.Count - 1)
            {
                res.Add(pts[pts.Count - 1]);
            }

            return res;
        }
        /// <summary>
        /// A span is acceptable when every point strictly between oldi and newi lies within 0.001
        /// of the chord and its normal is within one degree of the end normals blended linearly
        /// along the chord.
        /// </summary>
        private bool IsOk(List<Pair<Point3d, Vector3d>> res, List<Pair<Point3d, Vector3d>> pts, int newi, int oldi)
        {
            Line3d l = new Line3d(res[res.Count - 1].First, pts[newi].First);
            Vector3d oldn = res[res.Count - 1].Second;
            Vector3d newn = pts[newi].Second;


            for (int i = oldi + 1; i < newi; i++)
            {
                Point3d p = pts[i].First;
                if (l.Distance(p) > 0.001) return false;

                Point3d pt = l.ClosestPointInfinite(p);
                double t = l.Param(pt);
                Vector3d inter = oldn + t * (newn - oldn);
                double ang = inter.Angle(pts[i].Second);
                if (ang > Math.PI / 180) return false;
            }
            return true;
        }
        /// <summary>
        /// Min and Max scan every sample starting from map[0], so the map must hold at least one
        /// sample.
        /// </summary>
        public double Min
        {
            get
            {
                double val = map[0];
                for (int i = 1; i < (w * h); i++)
                {
                    if (map[i] < val)
                        val = map[i];
                }
                return val;
            }
        }
        public double Max
        {
            get
            {
                double val = map[0];
                for (int i = 1; i < (w * h); i++)
                {
                    if (map[i] > val)
                        val = map[i];
                }
                return val;
            }
        }
        /// <summary>
        /// Maps the current range linearly onto min..max. Heights 2..6 fitted to 0..1 send 4 to
        /// 0.5, and a flat map is left as it is.
        /// </summary>
        public void Fit(double min, double max)
        {
            double mymin = this.Min;
            double mymax = this.Max;
            double mydist = mymax - mymin;

            if (mydist == 0) return;

            double newdist = max - min;
            for (int i = 0; i < (w * h); i++)
            {
                map[i] = (((map[i] - mymin) / mydist) * newdist) + min;
            }
        }
        public void Clear(double z)
        {
            for (int i = 0; i < (w * h); i++)
            {
                map[i] = z;
            }
        }
        #region IEnumerator Members

        /// <summary>
        /// Index errors surface as InvalidOperationException, as the IEnumerator contract expects
        /// when Current is read outside the sequence.
        /// </summary>
        public object Current
        {
            get
            {
                try
                {
                    return map[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public bool MoveNext()
        {
            position++;
            return (position < (w * h));
        }

        public void Reset()
        {
            position = 0;
        }

        #endregion

        /// <summary>
        /// Flips heights within their own range, so the min and max swap. With range 2..6, 5
        /// becomes 3.
        /// </summary>
        internal void Invert()
        {
            double mymin = this.Min;
            double mymax = this.Max;
            for (int i = 0; i < (w * h); i++)
            {
                map[i] = -((map[i] - mymin)) + mymax;
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns the map itself, so Reset is needed before iterating again, and two loops at once
        /// share one position.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this;
        }

        #endregion
    }
    #endregion
    #region classColorMap
    public class ColorMap
    {
        /// <summary>
        /// Kept sorted by key, with each key in 0..1 after Add. Get's binary search depends on that
        /// order.
        /// </summary>
        public List<KeyValuePair<double, Color>> colors = new List<KeyValuePair<double, Color>>();

        public ColorMap() { }
        public ColorMap(ColorMap cm)
        {
            foreach (var c in cm.colors)
            {
                colors.Add(new KeyValuePair<double, Color>(c.Key, c.Value));
            }
        }
        /// <summary>
        /// Spreads cnt keys evenly over 0..1, each with c jittered per channel. With random 20 each
        /// offset lies in -10..9 before clamping to 0..255. The unseeded Random gives a different
        /// map on each call.
        /// </summary>
        public ColorMap(Color c, int cnt, int random)
        {
            double step = 1.0;
            // With a single entry the step is unused, and its only key is 0.
            if (cnt > 1) step = 1.0f / (cnt - 1);

            double p = 0.0;
            int hv = (int)(random * 0.5);
            Random rnd = new Random();
            for (int i = 0; i < cnt; i++)
            {
                int ri = Calc.Clamp(c.R + (rnd.Next(random)) - hv, 0, 255);
                int gi = Calc.Clamp(c.G + (rnd.Next(random)) - hv, 0, 255);
                int bi = Calc.Clamp(c.B + (rnd.Next(random)) - hv, 0, 255);
                this.Add(p, Color.FromArgb(ri, gi, bi));
                p += step;
            }
        }
        public ColorMap(string fname)
        {
            // A missing file leaves the map empty, so Get then returns black.
            if (!File.Exists(fname)) return;

            Bitmap img = new Bitmap(fname);

            int w = img.Width;
            for (int i = 0; i < w; i++)
            {
                Color c = img.GetPixel(i, 0);

                // The first pixel row is read left to right, with the left pixel at key 0 and the
                // right pixel at key 1.
                double val = (double)i / (double)(w-1);
                this.Add(val, c);
            }
        }
        private void Sort()
        {
            colors.Sort((a, b) => { return a.Key.CompareTo(b.Key); });
        }
        public int Count
        {
            get { return colors.Count; }
        }
        /// <summary>
        /// Keys are clamped into 0..1. Equal keys are all kept, and the list is re-sorted after
        /// every Add.
        /// </summary>
        public void Add(double key, Color val)
        {
            if (key < 0) key = 0;
            if (key > 1.0) key = 1.0;
            colors.Add(new KeyValuePair<double, Color>(key, val));
            Sort();
        }
        /// <summary>
        /// Binary search for the pair of entries around key, then linear blending of R, G and B,
        /// with alpha fixed at 255. Keys 0 black and 1 white with key 0.25 give (63, 63, 63) after
        /// truncation.
        /// </summary>
        public Color Get(double key)
        {
            int l = 0;
            int r = this.Count - 1;
            if (r < 0) return System.Drawing.Color.Black;
            // Keys beyond the first or last entry take that end colour, which also guarantees l
            // and r bracket key inside the loop.
            if (key <= colors[l].Key) return colors[l].Value;
            if (key >= colors[r].Key) return colors[r].Value;
            while (l <= r)
            {
                int m = (l + r) / 2;
                if (key == colors[m].Key) return (colors[m].Value);
                // r and l move to m, not past it, so the bracket stays around key until the two
                // are adjacent and m equals l.
                if (m == l)
                {
                    double f = (key - colors[l].Key) / (colors[r].Key - colors[l].Key);
                    int ri = (int)((float)colors[l].Value.R + ((float)colors[r].Value.R - (float)colors[l].Value.R) * f);
                    int gi = (int)((float)colors[l].Value.G + ((float)colors[r].Value.G - (float)colors[l].Value.G) * f);
                    int bi = (int)((float)colors[l].Value.B + ((float)colors[r].Value.B - (float)colors[l].Value.B) * f);

                    return System.Drawing.Color.FromArgb(ri, gi, bi);
                }
                if (key < colors[m].Key)
                    r = m;
                else
                    l = m;
            }
            return System.Drawing.Color.Black;
        }
    }
    #endregion
    #region classPerlinNoise
    public class PerlinNoise
    {
        private static int B = 0x100;
        private static int MASK = 0xff;

        private Random rnd;
        /// <summary>
        /// p is a shuffled permutation of 0..255 used to hash lattice corners, and gx and gy hold
        /// one random gradient per hash value.
        /// </summary>
        int[] p = new int[B];
        double[] gx = new double[B];
        double[] gy = new double[B];

        /// <summary>
        /// A seed of 0 gives a time-seeded Random. Any other seed makes the permutation and
        /// gradients repeatable.
        /// </summary>
        public PerlinNoise(int seed)
        {
            if (seed == 0)
                rnd = new Random();
            else
                rnd = new Random(seed);

            p = new int[B];

            for (int i = 0; i < B; i++)
                p[i] = (byte)i;

            // Each slot is swapped with a random slot, so p stays a permutation of 0..255.
            for (int i = 0; i < B; i++)
            {
                int j = rnd.Next() & MASK;

                int tmp = p[i];
                p[i] = p[j];
                p[j] = tmp;
            }

            // The gradient components are uniform in -1..1 and are not normalised.
            for (int i = 0; i < B; i++)
            {
                gx[i] = (rnd.NextDouble() * 2.0) - 1.0;
                gy[i] = (rnd.NextDouble() * 2.0) - 1.0;
            }
        }

        /// <summary>
        /// Gradient noise on the unit lattice. At integer x and y all offsets are zero, so the
        /// result is 0 there.
        /// </summary>
        public double Noise2(double x, double y)
        {
            int bx0 = (int)Math.Floor(x);
            int bx1 = bx0 + 1;
            double rx0 = x - bx0;
            double rx1 = rx0 - 1.0;
            int by0 = (int)Math.Floor(y);
            int by1 = by0 + 1;
            double ry0 = y - by0;
            double ry1 = ry0 - 1.0;

            // Lattice coordinates wrap every 256 units, so the noise repeats with that period.
            bx0 &= 0xff;
            bx1 &= 0xff;
            by0 &= 0xff;
            by1 &= 0xff;

            // Addition binds tighter than &, so this reads p[(by0 + p[bx0]) & 0xff], hashing x and
            // then y into a gradient index.
            int i = p[by0 + p[bx0] & 0xff];
            int j = p[by0 + p[bx1] & 0xff];
            int k = p[by1 + p[bx0] & 0xff];
            int l = p[by1 + p[bx1] & 0xff];

            double u = gx[i] * rx0 + gy[i] * ry0;
            double v = gx[j] * rx1 + gy[j] * ry0;
            double a = gx[k] * rx0 + gy[k] * ry1;
            double b = gx[l] * rx1 + gy[l] * ry1;
            // Smoothstep weights 3t² - 2t³ give zero slope at cell edges, which keeps neighbouring
            // cells joined smoothly.
            double sx = (3.0 - 2.0 * rx0) * rx0 * rx0;
            double sy = (3.0 - 2.0 * ry0) * ry0 * ry0;
            double sa = u - sx * (u - v);
            double sb = a - sx * (a - b);

            return sa - sy * (sa - sb);
        }
    }
    #endregion
    #region Fbm
    public abstract class FbmBase
    {
        protected static int MaxOctaves = 35;

        protected int seed;
        protected PerlinNoise N;

        protected double lac = 2.012385845184326;
        protected double h = 0.8999999761581421;
        /// <summary>
        /// EA[i] is the amplitude for octave i, lac to the power -i·h. With lac 2 and h 1 it runs
        /// 1, 0.5, 0.25, and so on. Octave counts above MaxOctaves + 1 would run past its end.
        /// </summary>
        protected double[] EA = new double[MaxOctaves + 1];

        public FbmBase(int seed)
        {
            this.seed = seed;
            N = new PerlinNoise(seed);

            for (int i = 0; i < MaxOctaves + 1; i++)
            {
                EA[i] = Math.Pow(lac, -i * h);
            }
        }
        public FbmBase(double h, double lac, int seed)
        {
            this.h = h;
            this.lac = lac;
            N = new PerlinNoise(seed);

            for (int i = 0; i < MaxOctaves + 1; i++)
            {
                EA[i] = Math.Pow(lac, -i * h);
            }
        }
        public double Persistance
        {
            get { return h; }
            // Changing persistence or lacunarity rebuilds the whole amplitude table, since every
            // entry depends on both.
            set
            {
                h = value;
                for (int i = 0; i < MaxOctaves + 1; i++)
                {
                    EA[i] = Math.Pow(lac, -i * h);
                }
            }
        }
        public double Lacunarity
        {
            get { return lac; }
            set
            {
                lac = value;
                for (int i = 0; i < MaxOctaves + 1; i++)
                {
                    EA[i] = Math.Pow(lac, -i * h);
                }
            }
        }
        public int Seed
        {
            get { return seed; }
            // A new seed replaces the noise generator, so later values follow the new permutation.
            set
            {
                seed = value;
                N = new PerlinNoise(seed);
            }
        }
        public abstract double Get(double px, double py, double octaves);
    }
    public class Fbm : FbmBase
    {

        public Fbm(int seed) : base(seed) { }
        public Fbm(double h, double lac, int seed) : base(h, lac, seed) { }

        /// <summary>
        /// octaves is a double compared against i, so 2.5 runs octaves 0, 1 and 2. Each octave
        /// multiplies the coordinates by lac and scales the noise by EA[i].
        /// </summary>
        public override double Get(double px, double py, double octaves)
        {
            double val = 0;

            for (int i = 0; i < octaves; i++)
            {
                val += N.Noise2(px, py) * EA[i];
                px *= lac;
                py *= lac;
            }

            return val;
        }
    }

    public class RidgeFbm : FbmBase
    {
        public double Offset { get; set; }
        public double Gain { get; set; }

        public RidgeFbm(int seed) : base(seed) { Offset = 0.7f; Gain = 2.0f; }
        public RidgeFbm(double h, double lac, int seed) : base(h, lac, seed) { Offset = 0.7f; Gain = 2.0f; }

        /// <summary>
        /// Ridged sum: each octave is (Offset - |noise|)² and is weighted by the previous octave's
        /// value times Gain, clamped to 0..1. Low areas therefore damp finer detail.
        /// </summary>
        public override double Get(double px, double py, double octaves)
        {
            double noise = N.Noise2(px, py);
            if (noise < 0) noise = -noise;

            // With noise 0 the first octave is 0.7² = 0.49, and the next weight is 0.49 × 2 =
            // 0.98.
            noise = Offset - noise;
            noise *= noise;

            double result = noise;
            double weight = 1.0;

            // The loop ends early once the weight drops to 0.001 or less, since later octaves
            // would add almost nothing.
            for (int i = 1; i < octaves && weight > 0.001f; i++)
            {
                px *= lac;
                py *= lac;

                weight = Calc.Clamp(noise * Gain, 0.0, 1.0);

                noise = N.Noise2(px, py);
                if (noise < 0) noise = -noise;
                noise = Offset - noise;
                noise *= noise * weight;

                result += noise * EA[i];
            }

            return result;
        }
    }
    #endregion
}
