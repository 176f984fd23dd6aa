/*
 * Converts a line-based text format into entities in a drawing block. ReadStream scans for section
 * marker lines and hands the reader to section methods, each of which reads up to its own end
 * marker. Contour segments become colour-tagged Arc2d lists, which are drawn once the whole stream
 * is read. Bevel descriptions go into one dictionary shared by all sections, and the static
 * BevelInfo.NextColor hands each new description the next colour in a fixed cycle. After the
 * geometry come a legend of those descriptions and a framed block of general information lines.
 * MTextParser separately flattens formatted text with escape and control codes into plain text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.DataExchange
{
	/// <summary>
	/// Reads the string once, left to right, with one shared cursor: braces are parsed recursively
	/// and formatting codes are dropped. For example, {\H2.5;50%%d} becomes 50°.
	/// </summary>
	public static class MTextParser
	{
		public static string ParseString(string content)
		{
			int pos = 0;
			StringBuilder sb = new StringBuilder();

			RecursiveParse(sb, content, ref pos, 0);

			return sb.ToString();
		}

		/// <summary>
		/// Loops until GetChar returns the '\0' end sentinel or a '}' closes the current group.
		/// readpos is passed by ref, so nested calls and helpers all advance the same cursor.
		/// </summary>
		private static void RecursiveParse(StringBuilder sb, string content, ref int readpos, int recLevel)
		{
			while (true)
			{
				char ch = GetChar(content, ref readpos);
				switch (ch)
				{
					case '\0':
						return;
					case '\\':
						ParseEscapeChar(sb, content, ref readpos);
						break;
					case '{':
						RecursiveParse(sb, content, ref readpos, recLevel + 1);
						break;
					case '}':
						if (recLevel < 0)
							break;
						return;
					case '%':
						{
							// A doubled %% starts a control code; a single % is itself.
							if (PeekChar(content, readpos) != ('%'))
							{
								sb.Append(ch);
								break;
							}
							// Consumes the second %, so ParseControlCode starts on the code
							// letter; "%%p" reaches it with readpos on 'p'.
							GetChar(content, ref readpos);

							ParseControlCode(sb, content, ref readpos);
							break;
						}
					default:
						sb.Append(ch);
						break;
				}
			}
		}

		/// <summary>
		/// Maps the letter after %% to a symbol. The letters o and u produce nothing, and any other
		/// letter is written back, so "%%x" stays "%%x".
		/// </summary>
		private static void ParseControlCode(StringBuilder sb, string content, ref int readpos)
		{
			char ch = GetChar(content, ref readpos);
			switch (ch)
			{
				case 'd':
					sb.Append('°');
					return;

				case 'p':
					sb.Append('±');
					return;

				case 'c':
					sb.Append('Ø');
					return;

				case '%':
					sb.Append('%');
					return;

				case 'o':
				case 'u':
					return;

				default:
					sb.Append('%');
					sb.Append('%');
					sb.Append(ch);
					return;
			}
		}

		/// <summary>
		/// Letters that take an argument consume it up to ';' and emit nothing. Single-letter
		/// switches emit nothing, and unlisted letters are consumed silently too.
		/// </summary>
		private static void ParseEscapeChar(StringBuilder sb, string content, ref int readpos)
		{
			char ch = GetChar(content, ref readpos);
			switch (ch)
			{
				case '\0':
					return;
				case 'A':
				case 'C':
				case 'F':
				case 'H':
				case 'Q':
				case 'T':
				case 'W':
				case 'f':
					// The argument is discarded, so "\fArial;abc" leaves only "abc".
					ReadUntilSemicolon(content, ref readpos);
					return;
				case 'S':
					{
						string str = ReadUntilSemicolon(content, ref readpos);
						string[] parts = null;
						// The first of /, # and ^ found decides the split. "3#4" is written as the
						// value of ad.ajm.dne() followed by "3/4".
						if (str.Contains("/"))
							parts = str.Split('/');
						else if (str.Contains("#"))
							parts = str.Split('#');
						else if (str.Contains("^"))
							parts = str.Split('^');

						if (parts != null)
						{
							// Splitting on a character the string contains gives at least two
							// parts, so parts[1] exists; any further parts are ignored.
							sb.Append(ad.ajm.dne() + parts[0] + "/" + parts[1]);
						}
						else
							sb.Append(str);
						return;
					}
				case 'P':
					sb.Append('\n');
					return;
				case '\\':
				case '{':
				case '}':
					sb.Append(ch);
					return;
				case '~':
					sb.Append(ad.ajm.dne());
					return;
				case 'U':
				case 'u':
					{
						var s = new StringBuilder();
						// Skips the character right after U, then takes exactly four hex digits,
						// so "\U+00B0" gives '°'.
						GetChar(content, ref readpos);
						s.Append(GetChar(content, ref readpos));
						s.Append(GetChar(content, ref readpos));
						s.Append(GetChar(content, ref readpos));
						s.Append(GetChar(content, ref readpos));
						// Digits that are not valid hex make Convert throw, and nothing is
						// written; the four characters stay consumed.
						try
						{
							char res = Convert.ToChar(Convert.ToInt32(s.ToString(), 16));
							sb.Append(res);
						}
						catch (Exception)
						{
						}
						return;
					}
				case 'K':
				case 'L':
				case 'O':
				case 'k':
				case 'l':
				case 'o':
					return;
				case 'B':
				case 'D':
				case 'E':
				case 'G':
				case 'I':
				case 'J':
				case 'M':
				case 'N':
				case 'R':
				case 'V':
				case 'm':
				case 'n':
				case '|':
					return;
			}
		}

		/// <summary>
		/// Returns the text before the next ';' and leaves readpos just after it; at end of input
		/// it returns what was read so far.
		/// </summary>
		private static string ReadUntilSemicolon(string content, ref int readpos)
		{
			StringBuilder sb = new StringBuilder();

			while (true)
			{
				char ch = GetChar(content, ref readpos);

				if (ch == 0 || ch == ';')
					return sb.ToString();

				sb.Append(ch);
			}
		}

		/// <summary>
		/// Returns '\0' past the end instead of throwing, and every loop here treats that as end of
		/// input. The position advances only when a real character is returned.
		/// </summary>
		private static char GetChar(string content, ref int readpos)
		{
			if (readpos >= content.Length)
				return '\0';

			return content[readpos++];
		}

		private static char PeekChar(string content, int readpos)
		{
			if (readpos >= content.Length)
				return '\0';

			return content[readpos];
		}
	}

	/// <summary>
	/// One legend entry per distinct bevel description: Text is both the description and its
	/// dictionary key, and Color is what its contours are drawn in. The static NextColor holds the
	/// last colour handed out.
	/// </summary>
	public class BevelInfo
	{
		public static int NextColor;
		public string Text;
		public int Color;
	}

	public class FileReaderGenV2:IFileReader
	{
		public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
		{
			List<Arc2d> burns = new List<Arc2d>();
			List<Arc2d> idles = new List<Arc2d>();
			List<Arc2d> marks = new List<Arc2d>();
			List<Arc2d> geoms = new List<Arc2d>();
			List<string> infolines = new List<string>();
			Dictionary<string, BevelInfo> beviel_infos = new Dictionary<string, BevelInfo>();

			// Starting at 221 gives the first new bevel of each read colour 16, because
			// GetNextColor maps 221 to 16.
			BevelInfo.NextColor = 221;

			inspt = new Point2d(0, 0);
			StreamReader sr = new StreamReader(stream);
			string line;
			while (ReadLine(sr, out line))
			{
				// Unrecognised lines are skipped. The contour-start marker met outside a section
				// aborts the read with an exception, while another marker only shows a message and
				// reading continues.
				if (line == ad.ajm.xyo())
					ReadBurningData(sr, burns, beviel_infos);
				else if (line == ad.ajm.xyp())
					ReadIdleData(sr, idles, beviel_infos);
				else if (line == ad.ajm.xyq())
					ReadMarkingData(sr, marks, beviel_infos);
				else if (line == ad.ajm.xyr())
					MessageBox.Show(ad.ajm.xyx());
				else if (line == ad.ajm.xys())
					ReadLabeltextData(sr, rootblock);
				else if (line == ad.ajm.xyt())
					ReadGeneralData(sr, infolines);
				else if (line == ad.ajm.xyu())
					throw new Exception(ad.ajm.xyy());
				else if (line == ad.ajm.xyv())
					ReadPartData(sr);
				else if (line == ad.ajm.xyw())
					ReadPartInformation(sr);
			}

			// These extents grow with every drawn arc and set where the legend starts.
			Extents2d exts = new Extents2d();
			foreach (Arc2d arc in burns)
				AddTaggedArc(rootblock, arc, ref exts);
			foreach (Arc2d arc in marks) // marks
				AddTaggedArc(rootblock, arc, ref exts);
			foreach (Arc2d arc in geoms) // contours
				AddTaggedArc(rootblock, arc, ref exts);

			// Text height is a twentieth of the geometry height, but at least 10: a height of 400
			// gives 20, and 100 gives 10. The legend starts two text heights below the bottom and
			// steps down 1.2 heights per line.
			var texth = Math.Max(exts.Height / 20, 10);
			var texty = exts.Bottom - texth * 2.0;
			foreach (BevelInfo data in beviel_infos.Values)
			{
				AddText(rootblock, data.Text, texth, exts.Left, texty, data.Color);
				texty -= texth * 1.2;
			}

			// Info lines go at x 0 after a one-line gap. The union of their text extents, grown by
			// half a text height, becomes the framing polyline.
			if (infolines.Count > 0)
			{
				texty -= texth * 1.2;
				double cornercut = texth * 0.5;
				Extents2d infoexts = new Extents2d();
				foreach (string s in infolines)
				{
					infoexts.Append(AddText(rootblock, s, texth, 0, texty, CadColor.Foreground));
					texty -= texth * 1.2;
				}
				if (infoexts.Valid)
				{
					infoexts.Offset(cornercut);
					EntityPoly poly = new EntityPoly(infoexts.ToPoly());
					poly.Color = CadColor.Foreground;
					CoreAPI.AddEntity(rootblock, poly);
				}
			}
		}

		/// <summary>
		/// Returns the new text's extents so the caller can frame several texts.
		/// </summary>
		private Extents2d AddText(LinkListNode<BlockDefinition> rootblock, string text, double texth, double textx, double texty, int color)
		{
			EntityText te = new EntityText(ad.ajm.xyz(), text, new Point2d(textx, texty), 0, texth);
			te.Color = color;
			CoreAPI.AddEntity(rootblock, te);
			return te.Extents;
		}

		/// <summary>
		/// The colour comes from an int Tag set by ReadSegments, otherwise the foreground colour is
		/// used. Linear arcs become lines, and the arc's extents are added to box either way.
		/// </summary>
		private void AddTaggedArc(LinkListNode<BlockDefinition> rootblock, Arc2d arc, ref Extents2d box)
		{
			int color = CadColor.Foreground;
			if (arc.Tag is int)
				color = (int)arc.Tag;
			if (arc.Linear == true)
			{
				EntityLine p = new EntityLine(arc.X1, arc.Y1, arc.X2, arc.Y2);
				p.Color = color;
				CoreAPI.AddEntity(rootblock, p);
			}
			else
			{
				EntityArc p = new EntityArc(arc);
				p.Color = color;
				CoreAPI.AddEntity(rootblock, p);
			}
			box.Append(arc.Extents);
		}

		/// <summary>
		/// Any reader exception is treated as end of stream, so every section loop simply stops.
		/// </summary>
		private bool ReadLine(StreamReader sr, out string line)
		{
			try
			{
				line = sr.ReadLine();
			}
			catch
			{
				line = null;
				return false;
			}
			return (line != null);
		}

		private bool StartsWith(string str, string startstr)
		{
			return str.StartsWith(startstr);
		}

		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(ad.ajm.xza(), ad.ajm.xzb(), typeof(FileReaderGenV2)));
		}

		public System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}

		/// <summary>
		/// Keeps lines that start with any of three prefixes, unchanged, up to the section end
		/// marker or end of stream.
		/// </summary>
		private void ReadGeneralData(StreamReader sr, List<string> infolines)
		{
			string line;

			while (ReadLine(sr, out line))
			{
				if (StartsWith(line, ad.ajm.xzc()) || StartsWith(line, ad.ajm.xzd()) || StartsWith(line, ad.ajm.xze()))
					infolines.Add(line);

				if (line == ad.ajm.xzf())
					return;
			}
		}

		/// <summary>
		/// Skips the section content up to its end marker; ReadPartInformation does the same with
		/// its own marker.
		/// </summary>
		private void ReadPartData(StreamReader sr)
		{
			string line;

			while (ReadLine(sr, out line))
			{
				if (line == ad.ajm.xzg())
					return;
			}
		}

		private void ReadPartInformation(StreamReader sr)
		{
			string line;

			while (ReadLine(sr, out line))
			{
				if (line == ad.ajm.xzh())
					return;
			}
		}

		/// <summary>
		/// Idle contours start in COLOR_IDLE; the section ends at its marker or at end of stream.
		/// </summary>
		private void ReadIdleData(StreamReader sr, List<Arc2d> arcs, Dictionary<string, BevelInfo> bevelinfos)
		{
			string line;

			while (ReadLine(sr, out line))
			{
				if (line == ad.ajm.xyu())
					ReadContour(sr, arcs, bevelinfos, COLOR_IDLE);
				else if (line == ad.ajm.xzi())
					return;
			}
		}

		/// <summary>
		/// A bevel block can change the colour, and only segments read after it use the new colour.
		/// A returned COLOR_BURN, which the default name always gets, leaves the section colour in
		/// place.
		/// </summary>
		private void ReadContour(StreamReader sr, List<Arc2d> arcs, Dictionary<string, BevelInfo> bevelinfos, int color)
		{
			string line;

			while (ReadLine(sr, out line))
			{
				if (line == ad.ajm.xzj())
				{
					int col = ReadBevelData(sr, bevelinfos);
					if (col != COLOR_BURN)
						color = col;
				}
				else if (StartsWith(line, ad.ajm.xzk()))
				{
					// The count is the number after the separator, truncated by the cast: 3.0
					// gives 3 segments.
					int numseg = (int)GetDoubleValue(line);
					ReadSegments(sr, arcs, numseg, color);
				}
				else if (line == ad.ajm.xzl())
					return;
			}
		}

		/// <summary>
		/// Collects matching lines, each followed by ad.ajm.dkl(), into a trimmed name. Since &amp;
		/// binds tighter than ||, each flagged prefix is tested only against its own flag as set so
		/// far. Flag lines must therefore come before the lines that depend on them.
		/// </summary>
		private int ReadBevelData(StreamReader sr, Dictionary<string, BevelInfo> bevelinfos)
		{
			bool smbev = false;
			bool lgbev = false;

			string bevname = ad.ajm.dkb();
			string line;

			while (ReadLine(sr, out line))
			{
				if (line == ad.ajm.xzm())
				{
					smbev = true;
				}
				else if (line == ad.ajm.xzn())
				{
					lgbev = true;
				}
				else if (line == ad.ajm.xzo())
				{
					smbev = lgbev = true;
				}
				else if (line == ad.ajm.xzp())
					break;
				else if (StartsWith(line, ad.ajm.xzq()) || StartsWith(line, ad.ajm.xzr()) || StartsWith(line, ad.ajm.xzs()))
				{
					bevname += line + ad.ajm.dkl();
				}
				else if (StartsWith(line, ad.ajm.xzt()) & lgbev || StartsWith(line, ad.ajm.xzu()) & smbev || StartsWith(line, ad.ajm.xzv()) & lgbev || StartsWith(line, ad.ajm.xzw()) & smbev)
				{
					bevname += line + ad.ajm.dkl();
				}
			}

			bevname = bevname.Trim();

			// Without any flag, the gathered text is replaced by the fixed default name, so all
			// unflagged bevels share one entry.
			if (!smbev && !lgbev)
				bevname = ad.ajm.xzx();

			var color = COLOR_BURN;

			BevelInfo binf;
			// A known name keeps its colour. A new non-default name takes the next colour in the
			// cycle, and the default name is stored with COLOR_BURN.
			if (!bevelinfos.TryGetValue(bevname, out binf))
			{
				if (bevname != ad.ajm.xzx())
				{
					BevelInfo.NextColor = GetNextColor(BevelInfo.NextColor);
					color = BevelInfo.NextColor;
				}

				var inf = new BevelInfo();
				inf.Color = color;
				inf.Text = bevname;
				bevelinfos[bevname] = inf;
			}
			else
			{
				color = binf.Color;
			}

			return color;
		}

		/// <summary>
		/// Cycles through eleven values: 16, 56, 96, 156, 216, 11, 41, 81, 121, 161, 221, then back
		/// to 16. Any other input restarts at 16, and a twelfth distinct bevel repeats a colour.
		/// </summary>
		private int GetNextColor(int oldcol)
		{
			switch (oldcol)
			{
				case 16: return 56;
				case 56: return 96;
				case 96: return 156;
				case 156: return 216;
				case 216: return 11;
				case 11: return 41;
				case 41: return 81;
				case 81: return 121;
				case 121: return 161;
				case 161: return 221;
				case 221: return 16;
				default: return 16;
			}
		}

		/// <summary>
		/// Parses the text after the first separator with the invariant culture, so a decimal point
		/// is expected in every locale. A line without the separator, or with it at position 0,
		/// throws.
		/// </summary>
		private double GetDoubleValue(string line)
		{
			int p = line.IndexOf(ad.ajm.kmc());

			if (p <= 0)
				throw new Exception(ad.ajm.xzy());

			return double.Parse(line.Substring(p + 1), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Values are taken strictly by line position: the next line is parsed whatever its prefix.
		/// </summary>
		private double ForceReadDoubleValue(StreamReader sr, string startswith)
		{
			string nl;
			ReadLine(sr, out nl);
			return GetDoubleValue(nl);
		}

		/// <summary>
		/// Reads a start point, then nine values per segment in fixed order, and the fifth is
		/// discarded. Each segment starts at the previous end point, even when the previous arc
		/// could not be built.
		/// </summary>
		private void ReadSegments(StreamReader sr, List<Arc2d> arcs, int numseg, int color)
		{
			double xp = ForceReadDoubleValue(sr, ad.ajm.xzz());
			double yp = ForceReadDoubleValue(sr, ad.ajm.yaa());

			for (int cnt = 0; cnt < numseg; cnt++)
			{
				double es = ForceReadDoubleValue(sr, ad.ajm.yab());
				double ee = ForceReadDoubleValue(sr, ad.ajm.yac());
				double dir = ForceReadDoubleValue(sr, ad.ajm.yad());
				double r = ForceReadDoubleValue(sr, ad.ajm.siv());
				ForceReadDoubleValue(sr, ad.ajm.yae());
				double cpx = ForceReadDoubleValue(sr, ad.ajm.yaf());
				double cpy = ForceReadDoubleValue(sr, ad.ajm.yag());
				double xe = ForceReadDoubleValue(sr, ad.ajm.yah());
				double ye = ForceReadDoubleValue(sr, ad.ajm.gdt());

				// A radius at or below 1e-9 is taken as a straight segment from the current point
				// to the end point.
				if (r <= 1e-9)
				{
					Arc2d arc = new Arc2d(new Point2d(xp, yp), new Point2d(xe, ye), 0);
					arc.Tag = color;
					arcs.Add(arc);
				}
				else
				{
					try
					{
						var cp = new Point2d(cpx, cpy);
						// A negative direction gives a counterclockwise arc, and zero or positive
						// gives a clockwise one. If CreateCSE throws, the segment adds no arc.
						if (dir < 0)
						{
							Arc2d arc = Arc2d.CreateCSE(cp, new Point2d(xp, yp), new Point2d(xe, ye), Direction.CounterClockwise);
							arc.Tag = color;
							arcs.Add(arc);
						}
						else
						{
							Arc2d arc = Arc2d.CreateCSE(cp, new Point2d(xp, yp), new Point2d(xe, ye), Direction.Clockwise);
							arc.Tag = color;
							arcs.Add(arc);
						}
					}
					catch (Exception)
					{
					}
				}

				xp = xe;
				yp = ye;
			}
		}

		/// <summary>
		/// Reads a fixed layout: one skipped line, then x, y, an ignored value and the text height.
		/// Two more lines follow, and the second holds the text; a closing marker must come last.
		/// Without that marker a message is shown and the label is dropped; otherwise the text is
		/// drawn in cyan.
		/// </summary>
		private void ReadLabeltextData(StreamReader sr, LinkListNode<BlockDefinition> rootblock)
		{
			string line;
			ReadLine(sr, out line);

			double x = ForceReadDoubleValue(sr, ad.ajm.yai());
			double y = ForceReadDoubleValue(sr, ad.ajm.yaj());
			ForceReadDoubleValue(sr, ad.ajm.yak());
			double texth = ForceReadDoubleValue(sr, ad.ajm.yal());

			ReadLine(sr, out line);
			ReadLine(sr, out line);

			// IndexOf returns -1 when the separator is missing, so the whole line becomes the
			// text.
			string text = line.Substring(line.IndexOf(ad.ajm.kmc()) + 1);

			ReadLine(sr, out line);

			if (line != ad.ajm.yam())
			{
				MessageBox.Show(ad.ajm.yan());
				return;
			}

			AddText(rootblock, text, texth, x, y, CadColor.Cyan);
		}

		/// <summary>
		/// Burn contours start red. ReadMarkingData follows the same pattern with COLOR_MARK and
		/// its own end marker.
		/// </summary>
		private void ReadBurningData(StreamReader sr, List<Arc2d> arcs, Dictionary<string, BevelInfo> bevelinfos)
		{
			string line;

			while (ReadLine(sr, out line))
			{
				if (line == ad.ajm.xyu())
					ReadContour(sr, arcs, bevelinfos, CadColor.Red);
				else if (line == ad.ajm.yao())
					return;
			}
		}

		private void ReadMarkingData(StreamReader sr, List<Arc2d> arcs, Dictionary<string, BevelInfo> bevelinfos)
		{
			string line;

			while (ReadLine(sr, out line))
			{
				if (line == ad.ajm.xyu())
					ReadContour(sr, arcs, bevelinfos, COLOR_MARK);
				else if (line == ad.ajm.yap())
					return;
			}
		}

		const int COLOR_BURN = CadColor.Red;
		const int COLOR_IDLE = CadColor.Blue;
		const int COLOR_MARK = CadColor.Yellow;
		const int COLOR_GEOM = CadColor.Green;
	}
}
