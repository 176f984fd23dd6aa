using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange
{
	/// <summary>
	/// Interface for the object modeling an NC file.
	/// </summary>
	public interface INCParser
	{
		List<NCLine> ParseLines(string[] lines, bool incremental_arcs);

		string Name { get; }
	}

	/// <summary>
	/// Pairs up an arc to an NC line.
	/// </summary>
	public class NCLine
	{
		public readonly string NCCcode;
		public readonly int RGB;
		public readonly Arc2d Arc;
		/// <summary>
		/// Rapid moves only position the tool, so the machine cuts nothing along them.
		/// </summary>
		public readonly bool Rapid; // do not use when cutting with a machine
		public readonly Arc2d ExtraArc;

		public NCLine(string nccode, int rgb, Arc2d arc, bool rapid, Arc2d extraarc = null)
		{
			NCCcode = nccode;
			RGB = rgb;
			Arc = arc;
			Rapid = rapid;
			ExtraArc = extraarc;
		}

		public override string ToString()
		{
			return NCCcode;
		}

		/// <summary>
		/// DORROTRA color indices.
		/// </summary>
		public static int ColorRapid = CadColor.Blue;
		public static int ColorCutting = CadColor.Red;
	}

	/// <summary>
	/// Decoder of 'L', 1110 ESSI.
	/// </summary>
	public class ESSIMachine : INCParser
	{
		public string Name { get { return "ESSI"; } }

		bool BurnerOn;
		int ToolX, ToolY;
		bool incrementalMode;

		/// <summary>
		/// Parses an ESSI NC program.
		/// </summary>
		/// <param name="lines">The program.</param>
		/// <param name="incremental_arcs">Unused for ESSI due to protocol.</param>
		/// <returns>Table of NCLines which contain original line as well as geometry.</returns>
		public List<NCLine> ParseLines(string[] lines, bool incremental_arcs)
		{
			BurnerOn = false;
			incrementalMode = false;
			ToolX = 0;
			ToolY = 0;
			List<NCLine> NCLines = new List<NCLine>();

			foreach(string line in lines)
			{
				string l = line.Trim();
				if(l == "")
				{
					continue; // skip empty lines
				}
				else if(l == "$SNUM" || l == ad.ajm.yey())
				{
					// The burner state decides whether following moves get the cutting or the
					// rapid color.
					BurnerOn = true; // start laserarc
					NCLines.Add(new NCLine(line, 0, null, false));
				}
				else if(l == "$INCH")
				{
					// $INCH switches to absolute coordinates and $METR to incremental ones; each
					// parse starts absolute.
					incrementalMode = false;
					NCLines.Add(new NCLine(line, 0, null, false));
				}
				else if(l == "$METR")
				{
					incrementalMode = true;
					NCLines.Add(new NCLine(line, 0, null, false));
				}
				else if(l == "$END" || l == "$EJEC")
				{
					BurnerOn = false; // stop laserarc
					NCLines.Add(new NCLine(line, 0, null, false));
				}
				else if(l[0] == '+' || l[0] == '-')
				{
					DoMovement(l, NCLines); // start/end of arc, laserStart/Laserstopp and/or movement (= line)
				}
				else // other code that is not handled by ESSI
				{
					NCLines.Add(new NCLine(line, 0, null, false));
				}
			}
			return NCLines;
		}

		/// <summary>
		/// Split string in +/- separated coords, e.g.: makes array "-20,0" from "-20,0+853,0+1533,0-1106,0-353,0+0,0".
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public string[] ExplodeString(string str)
		{
			char[] split = { '+', '-' };
			List<string> res = new List<string>();
			int pos;
			// The search starts at index 1 so a leading sign stays with its own value, e.g.
			// "+10-20" gives "+10" and "-20".
			while((pos = str.IndexOfAny(split, 1)) >= 0)
			{
				if(pos > 0)
				{
					string part = str.Substring(0, pos);
					res.Add(part);
					str = str.Substring(pos);
				}
			}
			if(str != "")
			{
				res.Add(str);
			}

			for(int i=0; i<res.Count; i++)
			{
				// A lone sign stands for zero, so "+" becomes "+0".
				if(res[i].Length == 1) res[i] += "0"; // make "+" to "+0", "-" to "-0"
			}
			return res.ToArray();
		}

		private void DoMovement(string line, List<NCLine> res)
		{
			try
			{
				List<int> values = new List<int>();
				foreach(string token in ExplodeString(line))
				{
					int val;
					if(!Int32.TryParse(token, out val))
					{
						// One token that is not an integer drops the whole line from the table.
						return; // invalid line => skip
					}
					values.Add(val);
				}
				int color = BurnerOn ? NCLine.ColorCutting : NCLine.ColorRapid;
				if(values.Count == 2)
				{
					// straight line or arc with only start and end given
					int nextToolX = incrementalMode ? ToolX + values[0] : values[0];
					int nextToolY = incrementalMode ? ToolY + values[1] : values[1];
					res.Add(new NCLine(line, color, new Arc2d(Essi2World(ToolX, ToolY), Essi2World(nextToolX, nextToolY), 0.0), !BurnerOn));
					ToolX = nextToolX;
					ToolY = nextToolY;
				}
				else if(values.Count >= 4)
				{
					// arc with end point, center and direction
					int newToolX = incrementalMode ? ToolX + values[0] : values[0];
					int newToolY = incrementalMode ? ToolY + values[1] : values[1];
					int centerX = incrementalMode ? ToolX + values[2] : values[2];
					int centerY = incrementalMode ? ToolY + values[3] : values[3];
					Point2d center = Essi2World(centerX, centerY);
					Point2d newTool = Essi2World(newToolX, newToolY);
					// A trailing '-' marks a negative arc direction; any other ending gives a
					// positive one.
					Direction direction = (line[line.Length - 1] == '-' ? Direction.Negative : Direction.Positive);
					Arc2d arc = Arc2d.CreateCSE(center, Essi2World(ToolX, ToolY), newTool, direction);
					res.Add(new NCLine(line, color, arc, !BurnerOn));
					ToolX = newToolX;
					ToolY = newToolY;
				}
				else
				{
					res.Add(new NCLine(line, 0, null, false));
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Convert from ESSI coordinate system to DORROTRA coordinate system.
		/// </summary>
		/// <param name="ToolX"></param>
		/// <param name="ToolY"></param>
		/// <returns></returns>
		private Point2d Essi2World(int ToolX, int ToolY)
		{
			// ESSI units are tenths, so 1234 becomes 123.4 in world units.
			return new Point2d(ToolX / 10.0, ToolY / 10.0);
		}
	}

	/// <summary>
	/// Decoder of ISO-Code NC.
	/// </summary>
	class ISOMachine : INCParser
	{
		public string Name { get { return "ISO-Code"; } }

		/// =======================================================================

		int MoveMode = 0;
		double X = 0;
		double Y = 0;
		double I = 0;
		double J = 0;
		double R = 0;
		bool RMode = false;
		bool Incr = false;
		bool IncrArc = false;
		bool DoMove = false;

		double PhysicalX = 0;
		double PhysicalY = 0;

		static char[] commentchars = new char[] { ';', '(', '/' };

		double scalefactor = 1.0;

		/// =======================================================================

		public List<NCLine> ParseLines(string[] lines, bool incremental_arcs)
		{
			MoveMode = 0;
			X = 0;
			Y = 0;
			I = 0;
			J = 0;
			R = 0;
			RMode = false;
			Incr = false;
			DoMove = false;

			PhysicalX = 0;
			PhysicalY = 0;
			List<NCLine> res = new List<NCLine>();
			IncrArc = incremental_arcs;
			// The inch drawing default can later be changed by G70 or G71 inside the program.
			if(CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch)
			{
				scalefactor = 25.4;
			}
			else
			{
				scalefactor = 1.0;
			}

			foreach(string l in lines)
			{
				// Blocks on one line may be separated by '|'; each one becomes its own entry.
				string[] subs = l.Split(new char[] { '|' });
				foreach(string line in subs)
				{
					ExecuteLine(line);
					Arc2d create = null;
					Arc2d secondary = null;

					bool BurnerOn = false;
					int color = NCLine.ColorCutting;

					if(DoMove)
					{
						// ***********************— MAKE LINE

						double absX, absY;
						double absI;
						double absJ;
						if(Incr)
						{
							// In incremental mode X and Y are cleared on each block, so an axis
							// that is not given adds nothing.
							absX = X + PhysicalX;
							absY = Y + PhysicalY;
						}
						else
						{
							absX = X;
							absY = Y;
						}
						if(Incr || IncrArc)
						{
							absI = PhysicalX + I;
							absJ = PhysicalY + J;
						}
						else
						{
							absI = I;
							absJ = J;
						}

						if(MoveMode == 0)
						{
							create = new Arc2d(PhysicalX, PhysicalY, absX, absY, 0.0);
							color = NCLine.ColorRapid;
							// G0 rapids set Rapid on the line, so they are shown in the rapid
							// color.
							BurnerOn = true;
						}
						else if(MoveMode == 1)
						{
							create = new Arc2d(PhysicalX, PhysicalY, absX, absY, 0.0);
						}
						else if(MoveMode == 2)
						{
							if(RMode)
							{
								// Under G2 a negative R selects the other of the two possible arcs
								// through the same ends.
								create = Arc2d.CreateSER(new Point2d(PhysicalX, PhysicalY), new Point2d(absX, absY), Math.Abs(R), Direction.Negative, R < 0);
							}
							else
							{
								Point2d pstart = new Point2d(PhysicalX, PhysicalY);
								Point2d pend = new Point2d(absX, absY);
								Point2d pcenter = new Point2d(absI, absJ);
								MakeArc(pcenter, pstart, pend, Direction.Negative, out create, out secondary);
								create.Tag = new Point2d(I, J);
							}
						}
						else if(MoveMode == 3)
						{
							if(RMode)
							{
								Point2d pstart = new Point2d(PhysicalX, PhysicalY);
								Point2d pend = new Point2d(absX, absY);
								double radius = Math.Abs(R);

								// The radius is raised to at least half the chord so an arc can
								// always be built; a chord of 10 with R 4 gives radius 5.
								double radiusmin = pstart.Distance(pend) * 0.5;
								if(radius < radiusmin) radius = radiusmin;
								create = Arc2d.CreateSER(pstart, pend, radius, Direction.Positive, R < 0);
							}
							else
							{
								Point2d pstart = new Point2d(PhysicalX, PhysicalY);
								Point2d pend = new Point2d(absX, absY);
								Point2d pcenter = new Point2d(absI, absJ);
								MakeArc(pcenter, pstart, pend, Direction.Positive, out create, out secondary);
								create.Tag = new Point2d(I, J);
							}
						}

						// The current position advances only on blocks that hold a move.
						PhysicalX = absX;
						PhysicalY = absY;
					}

					// Scaling happens after the position update, so PhysicalX and PhysicalY stay
					// in program units.
					if(scalefactor != 1.0)
					{
						if(create != null) create.Scale(scalefactor);
						if(secondary != null) secondary.Scale(scalefactor);
					}

					res.Add(new NCLine(line, color, create, BurnerOn, secondary));

					// The move flag is cleared so the next block without coordinates adds no
					// geometry.
					DoMove = false;
				}
			}
			return res;
		}

		internal static void MakeArc(Point2d center, Point2d start, Point2d end, Direction direction, out Arc2d arc, out Arc2d extraarc)
		{
			// When start and end coincide within 0.001 the move is a full circle, which one arc
			// cannot hold, so it is split into two halves.
			if(start.Distance(end) < 0.001)
			{
				// complete circle, Start and End of G2/G3 have same pos
				// Make 180 deg. arc and full circle
				Point2d opposite = center + (center - start);
				arc = Arc2d.CreateCSE(center, start, opposite, direction);
				extraarc = Arc2d.CreateCSE(center, opposite, end, direction);
			}
			else
			{
				arc = Arc2d.CreateCSE(center, start, end, direction);
				extraarc = null;
			}
		}

		private void ExecuteLine(string line)
		{
			line = RemoveComments(line);
			// V is read as X, and the two mapped tokens below are read as R before matching.
			line = line.Replace("V", "X");

			bool IJMove = false;

			if(Incr)
			{
				X = 0;
				Y = 0;
			}
			if(Incr || IncrArc)
			{
				// An incremental arc centre left out of a block is 0, as an incremental axis is.
				I = 0;
				J = 0;
			}

			line = line.Replace(ad.ajm.fgf(), "R");
			line = line.Replace(ad.ajm.fgh(), "R");

			// A block with G40 or G41 is skipped whole, including any move on it.
			if(line.Contains("G41") || line.Contains("G40"))
			{
				// ignore cutter compensation codes
				DoMove = false;
				return;
			}

			Regex r = new Regex("(X|Y|I|J|G|R)\\s?(-?\\d*\\.?\\d+)");
			foreach(Match m in r.Matches(line))
			{
				string pre = m.Groups[1].Value.ToUpper();
				double value;
				// A number that fails to parse ends the block; values read before it still apply.
				if(!Double.TryParse(m.Groups[2].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) return;

				if(pre == "G")
				{
					// G0 to G3 set the move mode, which stays in force for later blocks.
					if(value >= 0 && value <= 3) MoveMode = (int) value;
					else if(value == 90) { X = PhysicalX; Y = PhysicalY; Incr = false; }
					else if(value == 91) { X = Y = 0; Incr = true; }
					else if(value == 70) scalefactor = 25.4;
					else if(value == 71) scalefactor = 1;
				}
				else if(pre == "X")
				{
					X = value;
					DoMove = true;
				}
				else if(pre == "Y")
				{
					Y = value;
					DoMove = true;
				}
				else if(pre == "I")
				{
					I = value;
					RMode = false;
					DoMove = true;
					IJMove = true;
				}
				else if(pre == "J")
				{
					J = value;
					RMode = false;
					DoMove = true;
					IJMove = true;
				}
				else if(pre == "R" || pre == "U")
				{
					R = value;
					RMode = true;
					DoMove = true;
				}
			}
			// When a block has both I/J and R, the centre form wins.
			if(IJMove) RMode = false;
		}

		private string RemoveComments(string line)
		{
			// find first comment char
			int comment = line.IndexOfAny(commentchars);
			if(comment >= 0)
			{
				// A leading '/' is skipped and the rest of the line is kept
				if(comment == 0 && line[0] == '/')
				{
					return RemoveComments(line.Substring(1));
				}
				// remove comment from line
				line = line.Substring(0, comment);
			}
			return line;
		}
	}
}
