using System;
using System.Collections.Generic;
using devDept.Geometry;
using DALVEREX.Genamo;
using System.ComponentModel;
using System.Drawing.Design;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Command names of the bevel editor's inspect and part menus. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class ADF
	{
		public static string Inspect { get { return string.Empty; } }
		public static string PartCutMod { get { return string.Empty; } }
		public static string PartLayerMenu { get { return string.Empty; } }
	}
	/// <summary>
	/// Messages by their English text: no translation table is in the sources, so the text given
	/// is the message.
	/// </summary>
	public static class Globs
	{
		public static string GetMessage(string text) { return text; }
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Option ids of the bevel editor's input events. Their values are not in the sources: like
	/// Lex, each gives an empty string, and an event started with an empty option id just waits
	/// for input.
	/// </summary>
	public static class Bev5xAPI
	{
		public static string BevForm { get { return string.Empty; } }
	}
	/// <summary>
	/// Captions of the toolpath dialog's events and its wait window, the same kind of holder as
	/// Lex: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	public static class @this
	{
		public static string ascent2 { get { return string.Empty; } }
		public static string pleasewait { get { return string.Empty; } }
		public static string processcollisions { get { return string.Empty; } }
	}
	/// <summary>
	/// Where the dialogs keep their control states in the user configuration. The toolpath
	/// dialog's Show all box is read from the section and key its change handler writes.
	/// </summary>
	public static class UserParam
	{
		public static class Data
		{
			public static string Param_ToolpathForm_panel1_ShowAll_Checked { get { return ad.ajm.jfm(); } }
			public static string Param_ToolpathForm_panel1_ShowAll_Title { get { return ad.ajm.wrr(); } }
		}
	}
	/// <summary>
	/// Names of the events' option texts (Event3d5x.GetEventName); the texts themselves are not in
	/// the sources.
	/// </summary>
	public enum EventData
	{
		GuppyTuner_Adjust_Height_, GuppyTuner_750mm__30_, GuppyTuner_1000mm__40_, GuppyTuner_1250mm__50_,
		GuppyTuner_1500mm__60_, GuppyTuner_1750mm__70_, GuppyTuner_2000mm__80_, GuppyTuner_2250mm__90_,
		GuppyTuner_2500mm__100_, GuppyTuner_2750mm__110_, GuppyTuner_3000mm__120_, GuppyTuner_Exact_Height_,
		GuppyTuner_Max_Height
	}
	/// <summary>
	/// Prompts and option ids of the sketch and toolpath events. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class CommandMessage
	{
		public static string Or { get { return string.Empty; } }
		public static string Ready { get { return string.Empty; } }
		public static string Sketch_NewVector { get { return string.Empty; } }
		public static string Sketch5X_AutoSelectPlane { get { return string.Empty; } }
		public static string Sketch5X_FlipPlane { get { return string.Empty; } }
		public static string Sketch5X_NewLeadVector { get { return string.Empty; } }
		public static string Sketch5X_SelectNormal { get { return string.Empty; } }
		public static string Sketch5X_SelectPlane { get { return string.Empty; } }
	}

	/// <summary>
	/// Localized texts looked up by key; the texts are not in the sources: like Lex, each gives an
	/// empty string.
	/// </summary>
	public static class Localization
	{
		public static string GetString(string key) { return string.Empty; }

		public static class Text
		{
			public static string UNTITLED { get { return string.Empty; } }
		}
	}

	/// <summary>
	/// Settings names and texts of the spiral marking form; like Lex, each gives an empty string.
	/// </summary>
	public static class LocText
	{
		public static string SetGeneral { get { return string.Empty; } }
		public static string SetGeneral2 { get { return string.Empty; } }
		public static string SetGeneral3 { get { return string.Empty; } }
		public static string SetGeneral4 { get { return string.Empty; } }
		public static string SpiralMarking { get { return string.Empty; } }
	}

	/// <summary>
	/// Texts of the head adjust form; like Lex, each gives an empty string.
	/// </summary>
	public static class CultureMatching
	{
		public static class FormDialogs
		{
			public static class HeadAdjustForm
			{
				public static string NoValidFound { get { return string.Empty; } }
				public static string Normal { get { return string.Empty; } }
				public static string Singularity { get { return string.Empty; } }
				public static string TransformViewerType { get { return string.Empty; } }
			}
		}
	}

	/// <summary>
	/// Settings names of the microjoint form; like Lex, each gives an empty string.
	/// </summary>
	public static class CONFIG
	{
		public static string EIGENSHAPES { get { return string.Empty; } }
		public static string MICROJOINT_LEADIN { get { return string.Empty; } }
		public static string MICROJOINT_LEADOUT { get { return string.Empty; } }
		public static string MICROJOINT_WIDTH { get { return string.Empty; } }
	}

	/// <summary>
	/// Common texts; like Lex, each gives an empty string.
	/// </summary>
	public static class General
	{
		public static string EmptyString { get { return string.Empty; } }
	}

	/// <summary>
	/// The characters a typed point may hold; like Lex, each gives an empty string.
	/// </summary>
	public static class LTT
	{
		public static string Comma { get { return string.Empty; } }
		public static string ValidPointChar { get { return string.Empty; } }
	}

	/// <summary>
	/// Help topic ids of the bevel forms; like Lex, each gives an empty string.
	/// </summary>
	public static class Help
	{
		public static class HelpID
		{
			public static string ObjectSnap { get { return string.Empty; } }
		}
	}
	/// <summary>
	/// Edits one stop of a rapid move: its name and whether it is conditional. cmd comes back 1
	/// to set the stop active, 2 to clear it (offered only on a stop that is active), 0 to leave
	/// it as it was.
	/// </summary>
	public class StopForm : System.Windows.Forms.Form
	{
		System.Windows.Forms.TextBox name = new System.Windows.Forms.TextBox { Left = 8, Top = 30, Width = 250 };
		System.Windows.Forms.CheckBox conditional = new System.Windows.Forms.CheckBox { Left = 8, Top = 58, Width = 250, Text = "Conditional" };
		System.Windows.Forms.Button set = new System.Windows.Forms.Button { Left = 8, Top = 90, Width = 80, Text = "OK" };
		System.Windows.Forms.Button clear = new System.Windows.Forms.Button { Left = 93, Top = 90, Width = 80, Text = "Remove" };
		System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Left = 178, Top = 90, Width = 80, Text = "Cancel", DialogResult = System.Windows.Forms.DialogResult.Cancel };
		int cmd;

		StopForm(string stopname, bool cond, devDept.Geometry.Point3D position, bool inactive)
		{
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new System.Drawing.Size(266, 124);
			Controls.Add(new System.Windows.Forms.Label { Left = 8, Top = 8, Width = 250, Text = position == null ? string.Empty : position.ToString() });
			name.Text = stopname;
			conditional.Checked = cond;
			clear.Enabled = !inactive;
			set.Click += (s, e) => { cmd = 1; DialogResult = System.Windows.Forms.DialogResult.OK; };
			clear.Click += (s, e) => { cmd = 2; DialogResult = System.Windows.Forms.DialogResult.OK; };
			Controls.AddRange(new System.Windows.Forms.Control[] { name, conditional, set, clear, cancel });
			AcceptButton = set;
			CancelButton = cancel;
		}

		public static void EditStop(ref string name, ref bool conditional, devDept.Geometry.Point3D position, bool inactive, out int cmd)
		{
			using (StopForm f = new StopForm(name, conditional, position, inactive))
			{
				cmd = 0;
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				cmd = f.cmd;
				name = f.name.Text;
				conditional = f.conditional.Checked;
			}
		}
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Prompts, names and file filters of the bevel editor. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class Bev5xStrings
	{
		public static string Blank() { return string.Empty; }
		public static string EdgeSeparator() { return string.Empty; }
		public static string ExportingStep() { return string.Empty; }
		public static string Filter01() { return string.Empty; }
		public static string Filter02() { return string.Empty; }
		public static string Filter03() { return string.Empty; }
		public static string Filter04() { return string.Empty; }
		public static string Filter05() { return string.Empty; }
		public static string Filter06() { return string.Empty; }
		public static string Filter07() { return string.Empty; }
		public static string Filter08() { return string.Empty; }
		public static string Filter09() { return string.Empty; }
		public static string Filter10() { return string.Empty; }
		public static string Filter11() { return string.Empty; }
		public static string Filter12() { return string.Empty; }
		public static string Filter13() { return string.Empty; }
		public static string Filter14() { return string.Empty; }
		public static string FirstBlockName() { return string.Empty; }
		public static string FirstEntityPrompt() { return string.Empty; }
		public static string FirstPointPrompt() { return string.Empty; }
		public static string FourthPointPrompt() { return string.Empty; }
		public static string ImportKnownFiles() { return string.Empty; }
		public static string KnownFiles() { return string.Empty; }
		public static string NativeExtension() { return string.Empty; }
		public static string OffsetDistancePrompt() { return string.Empty; }
		public static string ResultSeparator() { return string.Empty; }
		public static string SaveAsFilter() { return string.Empty; }
		public static string SecondBlockName() { return string.Empty; }
		public static string SecondEntityPrompt() { return string.Empty; }
		public static string SecondPointPrompt() { return string.Empty; }
		public static string SelectCurvePrompt() { return string.Empty; }
		public static string SelectFacesPrompt() { return string.Empty; }
		public static string StepDefaultName() { return string.Empty; }
		public static string StepFilter() { return string.Empty; }
		public static string TestPointPrompt() { return string.Empty; }
		public static string TextureImageFile() { return string.Empty; }
		public static string TextureMaterialName() { return string.Empty; }
		public static string ThirdPointPrompt() { return string.Empty; }
		public static string TransMagicFilter() { return string.Empty; }
		public static string TransMagicKnownFiles() { return string.Empty; }
	}
}

namespace Cam2d2.Bev5xV2
{
    public static partial class BevAPI
    {
        /// <summary>
        /// Shows a window with the caption and text that stays open while the caller works;
        /// disposing the returned window closes it.
        /// </summary>
        public static GuppyGUI.Window ShowNonModalInfo(string caption, string text = "")
        {
            GuppyGUI.Window w = new GuppyGUI.Window(caption);
            new GuppyGUI.Label(w, text);
            w.Show();
            System.Windows.Forms.Application.DoEvents();
            return w;
        }
        public const double DegToRad = Math.PI / 180.0;
        public const double RadToDeg = 180.0 / Math.PI;

        /// <summary>
        /// a equals b within tol.
        /// </summary>
        public static bool Equals(double a, double b, double tol = 1e-9)
        {
            return Math.Abs(a - b) <= tol;
        }

        /// <summary>
        /// a is greater than b or equals it within 1e-9.
        /// </summary>
        public static bool GreaterEqual(double a, double b)
        {
            return a > b || Equals(a, b);
        }

        public static double Min(params double[] values)
        {
            double m = values[0];
            for (int i = 1; i < values.Length; i++)
                m = Math.Min(m, values[i]);
            return m;
        }

        /// <summary>
        /// Index i wrapped into 0..n-1, also for negative i: Mod(-1, 4) is 3.
        /// </summary>
        public static int Mod(int i, int n)
        {
            int r = i % n;
            return r < 0 ? r + n : r;
        }

        /// <summary>
        /// The sorted values with each run of values closer than tol to the value kept before them
        /// reduced to that first value.
        /// </summary>
        public static List<double> Unique(List<double> values, double tol)
        {
            List<double> res = new List<double>();
            foreach (double v in values)
            {
                if (res.Count == 0 || Math.Abs(v - res[res.Count - 1]) > tol)
                    res.Add(v);
            }
            return res;
        }

        /// <summary>
        /// The direction between v1 (t = 0) and v2 (t = 1), blended linearly and normalized.
        /// </summary>
        public static Vector3D Interpolate(Vector3D v1, Vector3D v2, double t)
        {
            Vector3D v = new Vector3D(v1.X + (v2.X - v1.X) * t, v1.Y + (v2.Y - v1.Y) * t, v1.Z + (v2.Z - v1.Z) * t);
            v.Normalize();
            return v;
        }

        /// <summary>
        /// Distance from pt to the line through p1 and p2 (to p1 when they coincide).
        /// </summary>
        public static double DistanceLinePoint(Point3D p1, Point3D p2, Point3D pt)
        {
            Vector3D d = new Vector3D(p1, p2);
            Vector3D w = new Vector3D(p1, pt);
            double len = d.Length;
            if (len == 0) return w.Length;
            return Vector3D.Cross(d, w).Length / len;
        }

        /// <summary>
        /// par lies in the first half of the interval.
        /// </summary>
        public static bool IntervalFirstHalf(Interval domain, double par)
        {
            return par <= (domain.Min + domain.Max) * 0.5;
        }

        /// <summary>
        /// The closest pair of points between the lines through a and b: P0 on a's line, P1 on
        /// b's. Null when the lines are parallel.
        /// </summary>
        public static Segment3D ClosestSegment(Segment3D a, Segment3D b)
        {
            Vector3D u = new Vector3D(a.P0, a.P1);
            Vector3D v = new Vector3D(b.P0, b.P1);
            Vector3D w = new Vector3D(b.P0, a.P0);
            double uu = Vector3D.Dot(u, u), uv = Vector3D.Dot(u, v), vv = Vector3D.Dot(v, v);
            double uw = Vector3D.Dot(u, w), vw = Vector3D.Dot(v, w);
            double den = uu * vv - uv * uv;
            if (Math.Abs(den) <= 1e-12 * uu * vv) return null;
            double s = (uv * vw - vv * uw) / den;
            double t = (uu * vw - uv * uw) / den;
            return new Segment3D(
                new Point3D(a.P0.X + u.X * s, a.P0.Y + u.Y * s, a.P0.Z + u.Z * s),
                new Point3D(b.P0.X + v.X * t, b.P0.Y + v.Y * t, b.P0.Z + v.Z * t));
        }

        /// <summary>
        /// How far from pt along dir the plane lies (negative when it lies behind), at most
        /// maxval; maxval when dir runs parallel to the plane.
        /// </summary>
        public static double VecDistToPlane(Point3D pt, Vector3D dir, Plane plane, double maxval)
        {
            Vector3D d = new Vector3D(dir);
            d.Normalize();
            Vector3D n = plane.AxisZ;
            double den = Vector3D.Dot(d, n);
            if (Math.Abs(den) < 1e-12) return maxval;
            double t = Vector3D.Dot(new Vector3D(pt, plane.Origin), n) / den;
            return Math.Min(t, maxval);
        }

        /// <summary>
        /// The plane through the points' centre whose normal is the Newell normal of the points
        /// taken as a polygon; the XY plane's normal when they span no area.
        /// </summary>
        public static Plane FindBestPlane(List<Point3D> pts)
        {
            double cx = 0, cy = 0, cz = 0, nx = 0, ny = 0, nz = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                Point3D a = pts[i];
                Point3D b = pts[(i + 1) % pts.Count];
                cx += a.X; cy += a.Y; cz += a.Z;
                nx += (a.Y - b.Y) * (a.Z + b.Z);
                ny += (a.Z - b.Z) * (a.X + b.X);
                nz += (a.X - b.X) * (a.Y + b.Y);
            }
            Point3D c = new Point3D(cx / pts.Count, cy / pts.Count, cz / pts.Count);
            Vector3D normal = new Vector3D(nx, ny, nz);
            if (normal.Length < 1e-12) normal = new Vector3D(0, 0, 1);
            normal.Normalize();
            return new Plane(c, normal);
        }

        /// <summary>
        /// The point at distance len from p in direction angle (radians).
        /// </summary>
        public static Point2D Polar(Point2D p, double angle, double len)
        {
            return new Point2D(p.X + Math.Cos(angle) * len, p.Y + Math.Sin(angle) * len);
        }

        /// <summary>
        /// Orders start/end pairs left to right by their start point (X, then Y).
        /// </summary>
        public static void SortLeftRight(List<Pair<Point3D, Point3D>> items)
        {
            items.Sort((a, b) =>
            {
                int c = a.First.X.CompareTo(b.First.X);
                return c != 0 ? c : a.First.Y.CompareTo(b.First.Y);
            });
        }

        /// <summary>
        /// The Genamo arc as a model entity: an Arc through its start, middle and end, or a Line
        /// when it is straight.
        /// </summary>
        public static devDept.Eyeshot.Entities.Entity Arc3dToEntity(Arc3d a)
        {
            if (a.Linear)
                return new devDept.Eyeshot.Entities.Line(Point3D(a.StartPoint), Point3D(a.EndPoint));
            return new devDept.Eyeshot.Entities.Arc(Point3D(a.StartPoint), Point3D(a.MidPoint), Point3D(a.EndPoint));
        }

        /// <summary>
        /// The arc entity as a Genamo arc through its start, middle and end points.
        /// </summary>
        public static Arc3d ArcToArc3d(devDept.Eyeshot.Entities.Arc a)
        {
            Point3D mid = a.PointAt((a.Domain.Min + a.Domain.Max) * 0.5);
            return new Arc3d(Point3d(a.StartPoint), Point3d(mid), Point3d(a.EndPoint));
        }

        /// <summary>
        /// One edge of a 2D contour as a Line or Arc entity, its points placed by map.
        /// </summary>
        private static devDept.Eyeshot.Entities.ICurve EdgeToCurve(Arc2d a, Func<Point2d, Point3D> map)
        {
            if (a.Linear)
                return new devDept.Eyeshot.Entities.Line(map(a.Start), map(a.End));
            return new devDept.Eyeshot.Entities.Arc(map(a.Start), map(a.MidPoint), map(a.End));
        }

        private static devDept.Eyeshot.Entities.CompositeCurve PolyToCurve(Poly2d p, Func<Point2d, Point3D> map)
        {
            devDept.Eyeshot.Entities.CompositeCurve cc = new devDept.Eyeshot.Entities.CompositeCurve();
            for (int i = 0; i < p.EdgeCount; i++)
                cc.CurveList.Add(EdgeToCurve(p.Arc(i), map));
            return cc;
        }

        /// <summary>
        /// The 2D contour as a curve at height z.
        /// </summary>
        public static devDept.Eyeshot.Entities.CompositeCurve Poly2dToCurve(Poly2d p, double z)
        {
            return PolyToCurve(p, q => new Point3D(q.x, q.y, z));
        }

        /// <summary>
        /// The 2D contour as a curve in the plane (its X and Y are the plane's coordinates).
        /// </summary>
        public static devDept.Eyeshot.Entities.ICurve Poly2dToICurve(Poly2d p, Plane plane)
        {
            return PolyToCurve(p, q => plane.PointAt(new Point2D(q.x, q.y)));
        }

        /// <summary>
        /// The 2D contour at height z, moved by t.
        /// </summary>
        public static devDept.Eyeshot.Entities.ICurve Poly2dToICurve(Poly2d p, double z, Transformation t)
        {
            devDept.Eyeshot.Entities.CompositeCurve cc = Poly2dToCurve(p, z);
            if (t != null) cc.TransformBy(t);
            return cc;
        }

        /// <summary>
        /// One 2D edge at height z as a Line or Arc entity.
        /// </summary>
        public static devDept.Eyeshot.Entities.Entity Arc2dToEntity(Arc2d a, double z)
        {
            return (devDept.Eyeshot.Entities.Entity)EdgeToCurve(a, q => new Point3D(q.x, q.y, z));
        }

        /// <summary>
        /// The polyline through the path's vertices.
        /// </summary>
        public static Poly3d LinearPathToPoly3d(devDept.Eyeshot.Entities.LinearPath lp)
        {
            Poly3d p = new Poly3d();
            foreach (Point3D v in lp.Vertices)
                p.Add(v.X, v.Y, v.Z);
            return p;
        }

        /// <summary>
        /// The polyline as a path drawn with the given line weight (a closed polyline ends at its
        /// first point again).
        /// </summary>
        public static devDept.Eyeshot.Entities.LinearPath PolyToLinearPath(Poly3d p, float lineweight)
        {
            List<Point3D> pts = new List<Point3D>();
            foreach (DALVEREX.Genamo.Point3d q in p.Points)
                pts.Add(Point3D(q));
            if (p.Closed && pts.Count > 0)
                pts.Add(Point3D(p.Points[0]));
            devDept.Eyeshot.Entities.LinearPath lp = new devDept.Eyeshot.Entities.LinearPath(pts);
            lp.LineWeight = lineweight;
            return lp;
        }

        /// <summary>
        /// The shortest connection between the line through a and the path's segments: P0 on a's
        /// line, P1 on the path; null when the path has no segment off a's direction.
        /// </summary>
        public static Segment3D ClosestSegment(Segment3D a, devDept.Eyeshot.Entities.LinearPath path)
        {
            Segment3D best = null;
            Point3D[] v = path.Vertices;
            for (int i = 1; i < v.Length; i++)
            {
                Segment3D s = ClosestSegment(a, new Segment3D(v[i - 1], v[i]));
                if (s == null) continue;
                // The pair found on the segment's line is kept within the segment.
                Vector3D d = new Vector3D(v[i - 1], v[i]);
                double t = Vector3D.Dot(new Vector3D(v[i - 1], s.P1), d) / Vector3D.Dot(d, d);
                if (t < 0 || t > 1)
                {
                    Point3D end = t < 0 ? v[i - 1] : v[i];
                    Vector3D u = new Vector3D(a.P0, a.P1);
                    double k = Vector3D.Dot(new Vector3D(a.P0, end), u) / Vector3D.Dot(u, u);
                    s = new Segment3D(new Point3D(a.P0.X + u.X * k, a.P0.Y + u.Y * k, a.P0.Z + u.Z * k), end);
                }
                if (best == null || s.Length < best.Length) best = s;
            }
            return best;
        }

        public static devDept.Eyeshot.Entities.CompositeCurve CreateCompositeCurve(params devDept.Eyeshot.Entities.ICurve[] curves)
        {
            return CreateCompositeCurve(curves, 0, false);
        }

        public static devDept.Eyeshot.Entities.CompositeCurve CreateCompositeCurve(IEnumerable<devDept.Eyeshot.Entities.ICurve> curves)
        {
            return CreateCompositeCurve(curves, 0, false);
        }

        /// <summary>
        /// One curve made of the given ones (composite curves among them contribute their
        /// pieces), in the given order or, with sort, chained end to start; a gap up to tol
        /// between two pieces is bridged by a line.
        /// </summary>
        public static devDept.Eyeshot.Entities.CompositeCurve CreateCompositeCurve(IEnumerable<devDept.Eyeshot.Entities.ICurve> curves, double tol, bool sort)
        {
            List<devDept.Eyeshot.Entities.ICurve> pieces = new List<devDept.Eyeshot.Entities.ICurve>();
            foreach (devDept.Eyeshot.Entities.ICurve c in curves)
            {
                if (c is devDept.Eyeshot.Entities.CompositeCurve)
                    pieces.AddRange((c as devDept.Eyeshot.Entities.CompositeCurve).CurveList);
                else
                    pieces.Add(c);
            }
            devDept.Eyeshot.Entities.CompositeCurve cc = new devDept.Eyeshot.Entities.CompositeCurve(pieces, sort);
            for (int i = cc.CurveList.Count - 1; i > 0; i--)
            {
                Point3D a = cc.CurveList[i - 1].EndPoint, b = cc.CurveList[i].StartPoint;
                double gap = a.DistanceTo(b);
                if (gap > 1e-9 && gap <= tol)
                    cc.CurveList.Insert(i, new devDept.Eyeshot.Entities.Line(a, b));
            }
            return cc;
        }

        /// <summary>
        /// Closes the curve with a line from its end to its start when they lie apart by no more
        /// than tol.
        /// </summary>
        public static void CloseCurve(devDept.Eyeshot.Entities.CompositeCurve cc, double tol = 0.01)
        {
            if (cc.CurveList.Count == 0) return;
            Point3D s = cc.StartPoint, e = cc.EndPoint;
            double gap = e.DistanceTo(s);
            if (gap > 1e-9 && gap <= tol)
                cc.CurveList.Add(new devDept.Eyeshot.Entities.Line(e, s));
        }

        /// <summary>
        /// Points along the curve for a quick polyline stand-in: the corners of lines and paths,
        /// 16 steps along every other piece.
        /// </summary>
        public static Point3D[] Vertices(devDept.Eyeshot.Entities.ICurve c)
        {
            List<Point3D> pts = new List<Point3D>();
            List<devDept.Eyeshot.Entities.ICurve> pieces = new List<devDept.Eyeshot.Entities.ICurve>();
            if (c is devDept.Eyeshot.Entities.CompositeCurve)
                pieces.AddRange((c as devDept.Eyeshot.Entities.CompositeCurve).CurveList);
            else
                pieces.Add(c);
            foreach (devDept.Eyeshot.Entities.ICurve p in pieces)
            {
                if (p is devDept.Eyeshot.Entities.Line || p is devDept.Eyeshot.Entities.LinearPath)
                {
                    Point3D[] v = p is devDept.Eyeshot.Entities.Line
                        ? new[] { p.StartPoint, p.EndPoint }
                        : (p as devDept.Eyeshot.Entities.LinearPath).Vertices;
                    foreach (Point3D q in v)
                        if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(q) > 1e-9) pts.Add(q);
                    continue;
                }
                for (int i = 0; i <= 16; i++)
                {
                    Point3D q = p.PointAt(p.Domain.Min + (p.Domain.Max - p.Domain.Min) * i / 16.0);
                    if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(q) > 1e-9) pts.Add(q);
                }
            }
            return pts.ToArray();
        }

        private static int shortcuts;

        /// <summary>
        /// A new id, different from every one given before, for an event option made on the fly.
        /// </summary>
        public static string AllocateShortCut()
        {
            shortcuts++;
            return "ShortCut" + shortcuts;
        }

        /// <summary>
        /// The point of the curve nearest to the line through ray; null when there is none.
        /// </summary>
        public static Point3D ClosestPointOnCurve(devDept.Eyeshot.Entities.ICurve c, Segment3D ray)
        {
            Segment3D s = ClosestSegment(ray, new devDept.Eyeshot.Entities.LinearPath(Vertices(c)));
            if (s == null) return null;
            if (c.ClosestPointTo(s.P1, out double t)) return c.PointAt(t);
            return s.P1;
        }

        /// <summary>
        /// Points along the curve, close enough that no chord strays more than acc from it:
        /// corners of lines and paths as they are, other pieces divided until each chord's middle
        /// lies within acc of the curve.
        /// </summary>
        public static List<Point3D> FlattenICurve(devDept.Eyeshot.Entities.ICurve c, double acc = 0.1)
        {
            List<Point3D> pts = new List<Point3D>();
            List<devDept.Eyeshot.Entities.ICurve> pieces = new List<devDept.Eyeshot.Entities.ICurve>();
            if (c is devDept.Eyeshot.Entities.CompositeCurve)
                pieces.AddRange((c as devDept.Eyeshot.Entities.CompositeCurve).CurveList);
            else
                pieces.Add(c);
            foreach (devDept.Eyeshot.Entities.ICurve p in pieces)
            {
                if (p is devDept.Eyeshot.Entities.Line || p is devDept.Eyeshot.Entities.LinearPath)
                {
                    foreach (Point3D q in Vertices(p))
                        AddPoint(pts, q);
                    continue;
                }
                double t0 = p.Domain.Min, t1 = p.Domain.Max;
                AddPoint(pts, p.PointAt(t0));
                for (int i = 0; i < 8; i++)
                    Subdivide(p, t0 + (t1 - t0) * i / 8, t0 + (t1 - t0) * (i + 1) / 8, acc, 0, pts);
            }
            return pts;
        }

        private static void AddPoint(List<Point3D> pts, Point3D q)
        {
            if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(q) > 1e-9) pts.Add(q);
        }

        private static void Subdivide(devDept.Eyeshot.Entities.ICurve c, double ta, double tb, double acc, int depth, List<Point3D> pts)
        {
            Point3D a = c.PointAt(ta), b = c.PointAt(tb), m = c.PointAt((ta + tb) * 0.5);
            if (depth < 16 && DistanceLinePoint(a, b, m) > acc && a.DistanceTo(b) > acc)
            {
                Subdivide(c, ta, (ta + tb) * 0.5, acc, depth + 1, pts);
                Subdivide(c, (ta + tb) * 0.5, tb, acc, depth + 1, pts);
                return;
            }
            AddPoint(pts, b);
        }

        public static DALVEREX.Genamo.Point3d Point3d(Point3D p)
        {
            return new DALVEREX.Genamo.Point3d(p.X, p.Y, p.Z);
        }

        public static Point3D Point3D(DALVEREX.Genamo.Point3d p)
        {
            return new Point3D(p.x, p.y, p.z);
        }

        /// <summary>
        /// The Genamo matrix (row vectors, translation in row 3) of a devDept transformation
        /// (column vectors, translation in column 3): one is the transpose of the other.
        /// </summary>
        public static Matrix3d ToMatrix3d(Transformation t)
        {
            Matrix3d m = new Matrix3d();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = t[c, r];
            return m;
        }

        public static Transformation Matrix3dToTransformation(Matrix3d m)
        {
            Transformation t = new Transformation();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    t[r, c] = m[c, r];
            return t;
        }

        /// <summary>
        /// A part's placement in the sheet as a transformation in the XY plane.
        /// </summary>
        public static Transformation Matrix2dToTransform(Matrix2d m)
        {
            return Matrix3dToTransformation(new Matrix3d(m));
        }
        /// <summary>
        /// The short form: the plane is searched for at most 500 along dir, the default height of
        /// the collision tests.
        /// </summary>
        public static double VecDistToPlane(Point3D pt, Vector3D dir, Plane plane)
        {
            return VecDistToPlane(pt, dir, plane, 500);
        }

        /// <summary>
        /// The point of the polyline through pts nearest to the line through ray.
        /// </summary>
        public static Point3D ClosestPointOnCurve(List<Point3D> pts, Segment3D ray)
        {
            return ClosestPointOnCurve(new devDept.Eyeshot.Entities.LinearPath(pts), ray);
        }
    }
}

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The bevel editor's helpers that its commands, events and toolpath blocks call: numbers,
    /// conversions between the Genamo and the devDept geometry, and small vector calculations.
    /// The viewport and user input part is in BevAPI.2.cs.
    /// </summary>
    public static partial class BevAPI
    {








































    }
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts of the bevel editor dialogs. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class CAM2D2STR
	{
		public static string Adjust3P { get { return string.Empty; } }
		public static string Adjust3PHelp { get { return string.Empty; } }
		public static string Button4 { get { return string.Empty; } }
		public static string Button5 { get { return string.Empty; } }
		public static string Cancel { get { return string.Empty; } }
		public static string GroupBox1 { get { return string.Empty; } }
		public static string GroupBox2 { get { return string.Empty; } }
		public static string GroupBox3 { get { return string.Empty; } }
		public static string GroupBox4 { get { return string.Empty; } }
		public static string GroupBox5 { get { return string.Empty; } }
		public static string GroupBox6 { get { return string.Empty; } }
		public static string GroupBox7 { get { return string.Empty; } }
		public static string GroupBox8 { get { return string.Empty; } }
		public static string Label1 { get { return string.Empty; } }
		public static string Label10 { get { return string.Empty; } }
		public static string Label11 { get { return string.Empty; } }
		public static string Label12 { get { return string.Empty; } }
		public static string Label13 { get { return string.Empty; } }
		public static string Label14 { get { return string.Empty; } }
		public static string Label15 { get { return string.Empty; } }
		public static string Label16 { get { return string.Empty; } }
		public static string Label17 { get { return string.Empty; } }
		public static string Label18 { get { return string.Empty; } }
		public static string Label2 { get { return string.Empty; } }
		public static string Label3 { get { return string.Empty; } }
		public static string Label4 { get { return string.Empty; } }
		public static string Label5 { get { return string.Empty; } }
		public static string Label6 { get { return string.Empty; } }
		public static string Label7 { get { return string.Empty; } }
		public static string Label8 { get { return string.Empty; } }
		public static string Label9 { get { return string.Empty; } }
		public static string LabelX { get { return string.Empty; } }
		public static string LabelY { get { return string.Empty; } }
		public static string LabelZ { get { return string.Empty; } }
		public static string Ok { get { return string.Empty; } }
		public static string P1 { get { return string.Empty; } }
		public static string P2 { get { return string.Empty; } }
		public static string P3 { get { return string.Empty; } }
		public static string PickP1 { get { return string.Empty; } }
		public static string PickP1_Image { get { return string.Empty; } }
		public static string PickP2 { get { return string.Empty; } }
		public static string PickP2_Image { get { return string.Empty; } }
		public static string PickP3 { get { return string.Empty; } }
		public static string PickP3_Image { get { return string.Empty; } }
		public static string Point1Group { get { return string.Empty; } }
		public static string Point2Group { get { return string.Empty; } }
		public static string Point3Group { get { return string.Empty; } }
		public static string SelectAdjust3P { get { return string.Empty; } }
		public static string Self { get { return string.Empty; } }
		public static string SourcePoints { get { return string.Empty; } }
		public static string TX1 { get { return string.Empty; } }
		public static string TX2 { get { return string.Empty; } }
		public static string TX3 { get { return string.Empty; } }
		public static string TY1 { get { return string.Empty; } }
		public static string TY2 { get { return string.Empty; } }
		public static string TY3 { get { return string.Empty; } }
		public static string TZ1 { get { return string.Empty; } }
		public static string TZ2 { get { return string.Empty; } }
		public static string TZ3 { get { return string.Empty; } }
		public static string TargetPoints { get { return string.Empty; } }
		public static string X1 { get { return string.Empty; } }
		public static string X2 { get { return string.Empty; } }
		public static string X3 { get { return string.Empty; } }
		public static string Y1 { get { return string.Empty; } }
		public static string Y2 { get { return string.Empty; } }
		public static string Y3 { get { return string.Empty; } }
		public static string Z1 { get { return string.Empty; } }
		public static string Z2 { get { return string.Empty; } }
		public static string Z3 { get { return string.Empty; } }
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Marks a static method without arguments as the editor command of the given name;
	/// B3D5XV2Form.RegisterCommands finds these methods and RunCommand invokes them by name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class CommandAttribute : Attribute
	{
		public string CommandName { get; private set; }

		public CommandAttribute(string commandName)
		{
			CommandName = commandName;
		}
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Editor commands named by an enum value rather than a string: the name is the command name
	/// and the key of the command's saved settings.
	/// </summary>
	public enum CustomCommand
	{
		Extrude
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts of the editor's test commands and messages, by dialog. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class L
	{
		public static class b3d5xv2form
		{
			public static string notnormal { get { return string.Empty; } }
			public static string notplanar { get { return string.Empty; } }
			public static string projectionfailed { get { return string.Empty; } }
			public static class test3paling
			{
				public static string getp1 { get { return string.Empty; } }
				public static string getp2 { get { return string.Empty; } }
				public static string getp3 { get { return string.Empty; } }
				public static string x2_xcap { get { return string.Empty; } }
				public static string x3_xcap { get { return string.Empty; } }
				public static string x_xcap { get { return string.Empty; } }
				public static string y2_xcap { get { return string.Empty; } }
				public static string y3_xcap { get { return string.Empty; } }
				public static string y_xcap { get { return string.Empty; } }
				public static string z2_xcap { get { return string.Empty; } }
				public static string z3_xcap { get { return string.Empty; } }
				public static string z_xcap { get { return string.Empty; } }
			}
			public static class testcirclepoints
			{
				public static string nrofpoints_xcap { get { return string.Empty; } }
				public static string selectcircle_xcap { get { return string.Empty; } }
			}
			public static class testwrap
			{
				public static string selectaxis_xcap { get { return string.Empty; } }
			}
		}
	}
}

namespace DALVEREX.DORROTRA.LanguageStrings
{
	/// <summary>
	/// Texts of the mesh export and STL optimizer commands. Their texts are not in the sources:
	/// like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class LTF
	{
		public static string ElapsedTime { get { return string.Empty; } }
		public static string ExportMesh { get { return string.Empty; } }
		public static string NoMeshesToOptimize { get { return string.Empty; } }
		public static string OptimizeStl { get { return string.Empty; } }
		public static string SelectErased { get { return string.Empty; } }
		public static string SelectMesh { get { return string.Empty; } }
		public static string StlFilter { get { return string.Empty; } }
		public static string TextHeight { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Prompts and command names of the solid modelling and bump commands. Their texts are not in
	/// the sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class Loc
	{
		public static string Chamfer { get { return string.Empty; } }
		public static string Cone { get { return string.Empty; } }
		public static string Cylinder { get { return string.Empty; } }
		public static string Fillet { get { return string.Empty; } }
		public static string Loft { get { return string.Empty; } }
		public static string PrimSurface { get { return string.Empty; } }
		public static string SelectEdge { get { return string.Empty; } }
		public static string SpecifyDistance { get { return string.Empty; } }
		public static string SpecifyRadius { get { return string.Empty; } }
		public static string Sphere { get { return string.Empty; } }
		public static string Union1 { get { return string.Empty; } }
		public static string Union2 { get { return string.Empty; } }
		public static string offset { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Fit { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Fit_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Mirror { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_1 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_180 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_1_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_45 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotated { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotated_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Undo { get { return string.Empty; } }
		public static string s_Bump_CmdOption_dec_1 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_dec_1_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_inc_45 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_inc_45_Description { get { return string.Empty; } }
		public static string s_Bump_CutOut_Internal { get { return string.Empty; } }
		public static string s_Bump_CutOut_Internal_Left { get { return string.Empty; } }
		public static string space { get { return string.Empty; } }
	}
	/// <summary>
	/// Asks for a fixed tool vector by two angles in degrees: its tilt from the Z axis and the
	/// direction of that tilt in the XY plane, measured from the X axis.
	/// </summary>
	public class AngleDirVectorForm : System.Windows.Forms.Form
	{
		System.Windows.Forms.NumericUpDown tilt = new System.Windows.Forms.NumericUpDown { Left = 120, Top = 12, Width = 90, Minimum = -180, Maximum = 180, DecimalPlaces = 2 };
		System.Windows.Forms.NumericUpDown direction = new System.Windows.Forms.NumericUpDown { Left = 120, Top = 42, Width = 90, Minimum = -360, Maximum = 360, DecimalPlaces = 2 };

		public AngleDirVectorForm()
		{
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new System.Drawing.Size(224, 110);
			var ok = new System.Windows.Forms.Button { Left = 40, Top = 76, Width = 80, DialogResult = System.Windows.Forms.DialogResult.OK, Text = "OK" };
			var cancel = new System.Windows.Forms.Button { Left = 130, Top = 76, Width = 80, DialogResult = System.Windows.Forms.DialogResult.Cancel, Text = "Cancel" };
			Controls.Add(new System.Windows.Forms.Label { Left = 8, Top = 14, Width = 110, Text = "Tilt (°)" });
			Controls.Add(new System.Windows.Forms.Label { Left = 8, Top = 44, Width = 110, Text = "Direction (°)" });
			Controls.AddRange(new System.Windows.Forms.Control[] { tilt, direction, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The unit vector the dialog gives; null when it is cancelled.
		/// </summary>
		public static DALVEREX.Genamo.Vector3d GetFixedVector()
		{
			using (AngleDirVectorForm f = new AngleDirVectorForm())
			{
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return null;
				double a = (double)f.tilt.Value * Math.PI / 180.0, d = (double)f.direction.Value * Math.PI / 180.0;
				return new DALVEREX.Genamo.Vector3d(Math.Sin(a) * Math.Cos(d), Math.Sin(a) * Math.Sin(d), Math.Cos(a));
			}
		}
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Names of the saved tool path defaults in the user configuration (ToolPathSettings.LoadDefault
	/// and SaveDefault): each key is its own name, the section is ToolSettingsPath.
	/// </summary>
	public static class Registry
	{
		public static string Accuracy { get { return nameof(Accuracy); } }
		public static string AccuracyByMachine { get { return nameof(AccuracyByMachine); } }
		public static string EngagementLength { get { return nameof(EngagementLength); } }
		public static string EngagementsMode { get { return nameof(EngagementsMode); } }
		public static string LeadIn { get { return nameof(LeadIn); } }
		public static string LeadOut { get { return nameof(LeadOut); } }
		public static string LoopsAngle { get { return nameof(LoopsAngle); } }
		public static string LoopsLoopsType { get { return nameof(LoopsLoopsType); } }
		public static string LoopsMinRadius { get { return nameof(LoopsMinRadius); } }
		public static string LoopsMinimal { get { return nameof(LoopsMinimal); } }
		public static string LoopsTilt { get { return nameof(LoopsTilt); } }
		public static string LoopsTiltByMachine { get { return nameof(LoopsTiltByMachine); } }
		public static string Overcut { get { return nameof(Overcut); } }
		public static string Piercing { get { return nameof(Piercing); } }
		public static string Quality { get { return nameof(Quality); } }
		public static string TiltedPiercing { get { return nameof(TiltedPiercing); } }
		public static string TiltedStandoff { get { return nameof(TiltedStandoff); } }
		public static string ToolPosFixedOffset { get { return nameof(ToolPosFixedOffset); } }
		public static string ToolPosFollowOffset { get { return nameof(ToolPosFollowOffset); } }
		public static string ToolPosPlaneOffset { get { return nameof(ToolPosPlaneOffset); } }
		public static string ToolPosPosition { get { return nameof(ToolPosPosition); } }
		public static string ToolSettingsPath { get { return nameof(ToolSettingsPath); } }
		public static string UseOvercut { get { return nameof(UseOvercut); } }
		public static string VectorsDisplayLength { get { return nameof(VectorsDisplayLength); } }
		public static string VectorsMaxLength { get { return nameof(VectorsMaxLength); } }
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts of the catcher rapids dialog. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class ResStrings
	{
		public static string CatcherRapidsFormCaption { get { return string.Empty; } }
		public static string HI_BevCatchRapidsCom { get { return string.Empty; } }
		public static string HI_BevCatchRapidsFormsPage { get { return string.Empty; } }
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Property grid editor named for ToolPathSettings.Leads; the leads are edited through their
	/// own rows (see LeadSettingsConverter), so the editor adds no dialog of its own.
	/// </summary>
	public class LeadEditor : UITypeEditor
	{
	}

	/// <summary>
	/// Property grid editor named for ToolPathSettings.Engagement; edited through its rows.
	/// </summary>
	public class EngagementEditor : UITypeEditor
	{
	}

	/// <summary>
	/// Property grid editor named for ToolPathSettings.ToolPos; edited through its rows.
	/// </summary>
	public class ToolPosEditor : UITypeEditor
	{
	}

	/// <summary>
	/// Property grid editor named for ToolPathSettings.Vectors; edited through its rows.
	/// </summary>
	public class EditVectors : UITypeEditor
	{
	}

	/// <summary>
	/// Shows the lead settings as an expandable row, so Leadin and Leadout are edited in the grid.
	/// </summary>
	public class LeadSettingsConverter : ExpandableObjectConverter
	{
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Marks a field or property of the toolpath data as part of its saved settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class XmlMemberAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a field or property holding an object whose own members are saved with the settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class XmlObjectMemberAttribute : Attribute
	{
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Numbered texts of the bevel editor commands. Their texts are not in the sources: like Lex,
	/// every number gives an empty string.
	/// </summary>
	public static class Yv
	{
		public static string S(int index) { return string.Empty; }
	}
}

namespace AD
{
	/// <summary>
	/// Hidden strings of the bevel editor, the same kind of holder as ad.ajm and Lex: nothing is
	/// decoded, every called accessor returns an empty string.
	/// </summary>
	public static class kvm
	{
		public static string _ { get { return string.Empty; } }
		public static string cbsq { get { return string.Empty; } }
		public static string chl { get { return string.Empty; } }
		public static string cqx { get { return string.Empty; } }
		public static string cvy { get { return string.Empty; } }
		public static string dki { get { return string.Empty; } }
		public static string dyr { get { return string.Empty; } }
		public static string ecn { get { return string.Empty; } }
		public static string efj { get { return string.Empty; } }
		public static string fjf { get { return string.Empty; } }
		public static string ije { get { return string.Empty; } }
		public static string ipf { get { return string.Empty; } }
		public static string ipg { get { return string.Empty; } }
		public static string iph { get { return string.Empty; } }
		public static string jiq { get { return string.Empty; } }
		public static string jir { get { return string.Empty; } }
		public static string jis { get { return string.Empty; } }
	}
}

namespace ad
{
	/// <summary>
	/// Hidden strings of the vector selection, the same kind of holder as ad.ajm and Lex: nothing
	/// is decoded, every called accessor returns an empty string.
	/// </summary>
	public static class strings
	{
		public static string CurrentlySpecified { get { return string.Empty; } }
		public static string Default { get { return string.Empty; } }
		public static string SpecifyAngle { get { return string.Empty; } }
		public static string Straight { get { return string.Empty; } }
		public static string TwoPoints { get { return string.Empty; } }
		public static string noFullstop { get { return string.Empty; } }
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// The values of Machine2.AxisDirection (the order of the machine form's axis direction
	/// list): which machine axes run opposite to the drawing's.
	/// </summary>
	public static class MachineAxisDirections
	{
		public const int Standard = 0;
		public const int FlippedX = 1;
		public const int FlippedY = 2;
		public const int FlippedZ = 3;
		public const int FlippedXY = 4;
		public const int FlippedYZ = 5;
		public const int FlippedXYZ = 6;
		public const int Rotated = 7;
	}

	/// <summary>
	/// The values of StockForm.StockMode: None is no stock.
	/// </summary>
	public static class EnumStockMode
	{
		public const int None = 0;
	}

	/// <summary>
	/// Keys of the bevel module's settings file.
	/// </summary>
	public static partial class CKeys
	{
		public static string CatcherRapidDefaultHeight { get { return nameof(CatcherRapidDefaultHeight); } }
		public static string CatcherRapidOffset { get { return nameof(CatcherRapidOffset); } }
	}

	/// <summary>
	/// The bevel module's settings file (a UserConfig id).
	/// </summary>
	public static class ConfigurationForm
	{
		public static string ConfigurationFile { get { return "Bev5xConfiguration"; } }
	}

	/// <summary>
	/// Texts shown by the module's tools, translated to the user's language.
	/// </summary>
	public static class DORROTRATools
	{
		public static string Translate(string text)
		{
			return DALVEREX.DORROTRA.Translator.GetString(text);
		}
	}

	/// <summary>
	/// Names of the two blocks the collision test builds.
	/// </summary>
	public static partial class Res
	{
		public static string BLOCK1 { get { return nameof(BLOCK1); } }
		public static string BLOCK2 { get { return nameof(BLOCK2); } }
	}

	public static partial class PartsEditor_Resources
	{
		public static string DistanceInput { get { return string.Empty; } }
		public static string PointInput { get { return string.Empty; } }
		public static string PointInput1 { get { return string.Empty; } }
		public static string NextPreviousEvent { get { return string.Empty; } }
		public static string NextPreviousEvent1 { get { return string.Empty; } }
	}

	public static partial class SelectFaces_Resources
	{
		public static string DropCurveMsg { get { return string.Empty; } }
		public static string DropCurveMsgTitle { get { return string.Empty; } }
	}

	public static partial class SketchTool_Resources
	{
		public static string AlignToolText1 { get { return string.Empty; } }
	}

	/// <summary>
	/// Help topic ids of the module's forms.
	/// </summary>
	public static partial class CamLibHelpID
	{
		public static string DataPointsEvent { get { return nameof(DataPointsEvent); } }
	}
}

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Settings file names (UserConfig ids).
	/// </summary>
	public static class CalcPath
	{
		public static class FileNames
		{
			public static string TXTcfg { get { return nameof(TXTcfg); } }
		}
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// An image as the bytes of a PNG file (the form materials and pictures take textures in).
	/// </summary>
	public static class ImageBytes
	{
		public static byte[] ToByteArray(this System.Drawing.Image img)
		{
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				return ms.ToArray();
			}
		}
	}
}

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Asks how leaving the editor treats the edited part: QuitMode 0 replaces the existing
	/// parts, 1 adds a new part, 2 only closes the editor.
	/// </summary>
	public class QuitForm : System.Windows.Forms.Form
	{
		public int QuitMode;

		public QuitForm()
		{
			Text = DALVEREX.DORROTRA.LTF.Close;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new System.Drawing.Size(330, 50);
			string[] captions = { DALVEREX.DORROTRA.LTF.Replace, DALVEREX.DORROTRA.LTF.New, DALVEREX.DORROTRA.LTF.Close };
			for (int i = 0; i < captions.Length; i++)
			{
				int mode = i;
				System.Windows.Forms.Button b = new System.Windows.Forms.Button();
				b.Text = captions[i];
				b.SetBounds(10 + i * 80, 12, 75, 26);
				b.Click += delegate { QuitMode = mode; DialogResult = System.Windows.Forms.DialogResult.OK; };
				Controls.Add(b);
			}
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button();
			cancel.Text = DALVEREX.DORROTRA.LTF.Cancel;
			cancel.SetBounds(250, 12, 75, 26);
			cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Controls.Add(cancel);
			CancelButton = cancel;
		}
	}

	/// <summary>
	/// The settings of the automatic toolpaths: piercing, the qualities of outer and inner
	/// contours, tilted piercing, lead lengths, overcut, which contours to cut and whether to
	/// keep the cuts ruled. The values are kept for the next time.
	/// </summary>
	public class AutoForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Which contours the automatic toolpaths cut.
		/// </summary>
		public enum Wanted { All, External, Internal }

		static PiercingType piercing = PiercingType.Stationary;
		static Quality quality = Quality.Medium, qualityInternal = Quality.Medium;
		static bool tilted, ruled;
		static double leadin = 5, leadout = 2, overcut = 0;
		static Wanted contours = Wanted.All;

		System.Windows.Forms.ComboBox cPiercing, cQuality, cQualityInternal, cContours;
		System.Windows.Forms.CheckBox cTilted, cRuled;
		System.Windows.Forms.NumericUpDown nLeadin, nLeadout, nOvercut;
		int row;

		AutoForm()
		{
			Text = DALVEREX.DORROTRA.LTF.Auto;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			cPiercing = AddCombo(DALVEREX.DORROTRA.LTF.Piercing, Enum.GetValues(typeof(PiercingType)), piercing);
			cQuality = AddCombo(DALVEREX.DORROTRA.LTF.Quality + " " + DALVEREX.DORROTRA.LTF.External, Enum.GetValues(typeof(Quality)), quality);
			cQualityInternal = AddCombo(DALVEREX.DORROTRA.LTF.Quality + " " + DALVEREX.DORROTRA.LTF.Internal, Enum.GetValues(typeof(Quality)), qualityInternal);
			cTilted = AddCheck(DALVEREX.DORROTRA.LTF.Tilt + " " + DALVEREX.DORROTRA.LTF.Piercing, tilted);
			nLeadin = AddNumber(DALVEREX.DORROTRA.LTF.SpecifyLeadin, leadin);
			nLeadout = AddNumber(DALVEREX.DORROTRA.LTF.SpecifyLeadout, leadout);
			nOvercut = AddNumber(DALVEREX.DORROTRA.LTF.OvercutUnit, overcut);
			cContours = AddCombo(DALVEREX.DORROTRA.LTF.Contours, Enum.GetValues(typeof(Wanted)), contours);
			cRuled = AddCheck(DALVEREX.DORROTRA.LTF.Ruled, ruled);
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
			ok.Text = DALVEREX.DORROTRA.LTF.OK;
			ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			ok.SetBounds(110, 12 + row * 28, 75, 26);
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button();
			cancel.Text = DALVEREX.DORROTRA.LTF.Cancel;
			cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancel.SetBounds(195, 12 + row * 28, 75, 26);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(290, 50 + row * 28);
		}

		void AddLabel(string text)
		{
			System.Windows.Forms.Label l = new System.Windows.Forms.Label();
			l.Text = text;
			l.SetBounds(10, 15 + row * 28, 130, 20);
			Controls.Add(l);
		}

		System.Windows.Forms.ComboBox AddCombo(string text, Array values, object value)
		{
			AddLabel(text);
			System.Windows.Forms.ComboBox c = new System.Windows.Forms.ComboBox();
			c.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			foreach (object v in values)
				c.Items.Add(v);
			c.SelectedItem = value;
			c.SetBounds(145, 12 + row++ * 28, 130, 24);
			Controls.Add(c);
			return c;
		}

		System.Windows.Forms.CheckBox AddCheck(string text, bool value)
		{
			AddLabel(text);
			System.Windows.Forms.CheckBox c = new System.Windows.Forms.CheckBox();
			c.Checked = value;
			c.SetBounds(145, 12 + row++ * 28, 130, 24);
			Controls.Add(c);
			return c;
		}

		System.Windows.Forms.NumericUpDown AddNumber(string text, double value)
		{
			AddLabel(text);
			System.Windows.Forms.NumericUpDown n = new System.Windows.Forms.NumericUpDown();
			n.DecimalPlaces = 2;
			n.Maximum = 10000;
			n.Value = (decimal)value;
			n.SetBounds(145, 12 + row++ * 28, 130, 24);
			Controls.Add(n);
			return n;
		}

		/// <summary>
		/// Shows the settings; false when the user cancels (the outputs then hold the last
		/// accepted values).
		/// </summary>
		public static bool Apply(out PiercingType Piercing, out Quality Quality, out Quality QualityInternal, out bool TiltedPiercing,
			out double LeadinLength, out double LeadoutLength, out double Overcut, out int ContourMode, out bool Ruled)
		{
			bool ok;
			using (AutoForm f = new AutoForm())
			{
				ok = f.ShowDialog() == System.Windows.Forms.DialogResult.OK;
				if (ok)
				{
					piercing = (PiercingType)f.cPiercing.SelectedItem;
					quality = (Quality)f.cQuality.SelectedItem;
					qualityInternal = (Quality)f.cQualityInternal.SelectedItem;
					tilted = f.cTilted.Checked;
					leadin = (double)f.nLeadin.Value;
					leadout = (double)f.nLeadout.Value;
					overcut = (double)f.nOvercut.Value;
					contours = (Wanted)f.cContours.SelectedItem;
					ruled = f.cRuled.Checked;
				}
			}
			Piercing = piercing;
			Quality = quality;
			QualityInternal = qualityInternal;
			TiltedPiercing = tilted;
			LeadinLength = leadin;
			LeadoutLength = leadout;
			Overcut = overcut;
			ContourMode = (int)contours;
			Ruled = ruled;
			return ok;
		}
	}
}
