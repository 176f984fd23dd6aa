/*
 * Reads cutting paths in one of two comma-separated layouts, chosen by DetectFLOW from the whole
 * file. OMAX rows carry x, y, bulge and quality, and each row with non-zero quality appends one
 * bulge point. FLOW rows carry a point, a direction, a quality and an optional centre. A line or
 * arc is built from each point to the next, using the previous row's direction and centre. In both
 * layouts, quality 0 ends a contour: HandlePoly adds the accumulated polyline if it is long
 * enough, then empties it for reuse.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static DALVEREX.DORROTRA.LTF;

namespace DALVEREX.DORROTRA.DataExchange
{
	public class FileReaderORD : IFileReader
	{
		public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables)
		{
			Poly2d wpol = new Poly2d();
			Extents2d box = new Extents2d();
			int count = 0;

			// The insertion point is always the origin.
			inspt = new Point2d(0,0);

			StreamReader reader = new StreamReader(stream);


			// Only a FileStream can be read; any other stream returns without adding anything.
			if (!(stream is FileStream))
				return;

			// The stream is closed and the whole file is reread by its path.
			var n = (stream as FileStream).Name;

			(stream as FileStream).Close();

			var lines = System.IO.File.ReadAllLines(n);

			double xv = 0;
			double yv = 0;
			double buv = 0;
			int qv = 0;

			bool flow = DetectFLOW(lines);

			// True while no previous point exists in the current contour, so no segment is drawn
			// to the next point.
			bool fso = true;

			Direction tdir = default(Direction);
			Direction qdir = default(Direction);

			Point2d tar = new Point2d(0, 0);
			Point2d tcr = new Point2d(0, 0);

			// Stays 1.0 until a "VER " line is seen; it changes the FLOW field layout for all
			// later rows.
			double verversion = 1.0;

			for (int ix = 0; ix < lines.Length; ix++)
			{
				if (flow)
				{
					//VERSION 6.2 - 6 Giu 19
					var l = lines[ix];

					if (l.ToUpperInvariant().StartsWith("VER "))
					{
						// Unparsable version text falls back to 1.0. The VER line itself then
						// fails number parsing below, so it adds no segment.
						verversion = Format.ParseReal(l.Substring(4), 1.0);
					}

					Point2d st, rc;
					int tq;
					Direction td;
					// rc receives the row's own point and st its centre.
					if (ParseLineFLOW(l, out rc, out st, out tq, out td, verversion))
					{
						if (!fso)
						{
							// The segment runs from the previous point to this one. The previous
							// row's direction decides between a straight line and an arc about the
							// previous row's centre.
							if (qdir == default(Direction))
								wpol.Add(new Line2d(tcr, rc));
							else
							{
								Arc2d ark = Arc2d.CreateCSE(tar, tcr, rc, qdir);
								wpol.Add(ark);
							}
						}

						// The quality 0 point closes the contour after its incoming segment has
						// been added.
						if (tq == 0)
						{
							count += HandlePoly(wpol, box, target, rootblock);
							fso = true;
						}
						else
						{
							fso = false;
						}

						tcr = new Point2d(rc.x, rc.y);
						tar = new Point2d(st.x, st.y);
						qdir = td;
					}
				}
				else
				{
					if (ParseLineOMAX(lines[ix], out xv, out yv, out buv, out qv))
					{
						// An OMAX quality 0 row flushes the contour, and its own point is not
						// added.
						if (qv == 0)
						{
							count += HandlePoly(wpol, box, target, rootblock);
						}
						else
						{
							wpol.AddRaw(new PolyPoint2d(xv, yv, buv));
						}
					}

				}
			}
			// Flushes whatever contour is still open after the last row.
			count += HandlePoly(wpol, box, target, rootblock);
		}

		/// <summary>
		/// Returns null if any field is not a number or there are no fields. Invariant culture is
		/// used, so "1.5, -2,0,1" gives [1.5, -2, 0, 1] on any locale.
		/// </summary>
		private double[] SplitNumbers(string s)
		{
			var ss = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			List<double> ld = new List<double>();

			foreach (string s1 in ss)
			{
				if (double.TryParse(s1.Trim(), System.Globalization.NumberStyles.Float,
					System.Globalization.CultureInfo.InvariantCulture, out var v))
					ld.Add(v);
				else return null;
			}

			if (ld.Count == 0)
				return null;

			return ld.ToArray();
		}

		private bool ParseLineOMAX(string line, out double x, out double y, out double bulge, out int qual)
		{
			bulge = 0.0;
			x = 0;
			y = 0;
			qual = 0;

			double[] dar = SplitNumbers(line);
			if (dar == null)
				return false;

			// Exactly four fields are required; anything else is not an OMAX row.
			if (dar.Length != 4)
				return false;

			int n = 0;
			x = dar[n++];
			y = dar[n++];
			bulge = dar[n++];
			qual = ToInt(dar[n++]);

			return true;
		}

		/// <summary>
		/// Adds the polyline only if its length exceeds 1e-6, after trying to close it within that
		/// tolerance. Returns 1 when it was added and 0 otherwise.
		/// </summary>
		private int HandlePoly(Poly2d wpol, Extents2d box, Drawing target, LinkListNode<BlockDefinition> rootblock)
		{
			int ret = 0;
			if (wpol.IsLongerThan(1.0E-06))
			{
				wpol.TryClose(1.0E-06);
				target.AddEntity(rootblock, new EntityPoly(wpol));
				box.Append(wpol.Extents);
				ret = 1;
			}

			// The same object is reused for the next contour, so both the closed flag and the
			// points are reset.
			wpol.Closed = false;
			wpol.Clear();

			return ret;
		}

		int ToInt(double d)
		{
			// Rounds half away from zero: 2.5 gives 3, -2.5 gives -3, and 0.4 gives 0.
			return d > 0 ? (int)(d + 0.5) : (int)(d - 0.5);
		}

		/// <summary>
		/// The point comes back as start and the arc centre as center. Fields run: x, y, an extra
		/// field from version 6.0, direction, quality, thickness, another extra field from version
		/// 6.0, then centre x, y. Whenever fields run out, it returns true with the defaults kept.
		/// For example, at version 6.2, "10,20,0,1,1,3,0,5,0" gives start (10,20), CW, quality 1
		/// and centre (5,0).
		/// </summary>
		private bool ParseLineFLOW(string line, out Point2d start, out Point2d center, out int qual, out Direction dir, double version)
		{
			var parts = SplitNumbers(line);

			center = null;
			start = null;
			qual = 0;
			dir = default(Direction);

			if (parts == null)
				return false;

			center = new Point2d(0, 0);

			//X Y
			var x = 0;

			var xv = parts[x++];
			var yv = parts[x++];
			//U
			start = new Point2d(xv, yv);
			if (x >= parts.Length)
				return true;

			//S
			if (version >= 6.0)//VER 6.2 - 6  GIU 19
				x++;

			if (x >= parts.Length)
				return true;

			//TANGENT

			int dnx = ToInt(parts[x++]);
			// Zero keeps the default direction, meaning a straight segment; positive gives CW and
			// negative gives CCW.
			if (dnx == 0)
				dir = default(Direction);
			else if (dnx > 0)
				dir = DALVEREX.Genamo.Direction.CW;
			else
				dir = DALVEREX.Genamo.Direction.CCW;

			if (x >= parts.Length)
				return true;

			//QUALITY
			qual = ToInt(parts[x++]);

			if (x >= parts.Length)
				return true;

			//SHEET THK
			x++;

			if (version >= 6.0)//VER 6.2 - 6 GIU 19
				x++;

			if (x >= parts.Length)
				return true;

			// The centre is read only for arcs.
			if (dir == default(Direction))
				return true;

			center.x = parts[x++];
			center.y = parts[x++];

			return true;
		}

		/// <summary>
		/// Counts the lines whose first non-blank character is a digit, '-' or '.'. If more than
		/// half of them have exactly four comma fields, the file is treated as OMAX. For example, 6
		/// of 10 gives 0.6, so OMAX. With no numeric lines, the result is FLOW.
		/// </summary>
		bool DetectFLOW(string[] sl)
		{
			double count = 0;
			double valid = 0;

			foreach (var Line in sl)
				{
					var sline = Line.Trim();

					if (sline.Length == 0)
						continue;

					var ch = sline[0];

					if (!char.IsDigit(ch) && ch != '-' && ch != '.')
						continue;

					count++;
				if (sline.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length == 4)
					valid++;
				}
				if (count > .001 && (valid / count > .5))
					return false;

			return true;
		}

		public void GetSupportedFormats(System.Collections.Generic.List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(FlowFiles, _("FLOW/OMAX File format *.ord"), typeof(FileReaderORD)));
		}


		public System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}
	}
}
