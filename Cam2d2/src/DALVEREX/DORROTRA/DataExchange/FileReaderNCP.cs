/*
 * Reads a text NC nesting file. The NEST section places parts, and each PROFILE section holds one
 * part outline. Each placed part is added to the drawing as poly entities. The file is split into
 * trimmed lines once. ReadPlan and ReadParts scan the same lines independently, both using
 * ParseNamedNumbers to split a line into letter-keyed values. A plan node refers to a profile by
 * its order in the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
namespace DALVEREX.DORROTRA.DataExchange
{
	public class FileReaderNCP : IFileReader
	{	
		public Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}
		
		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat("NCP-files (*.NCP)", "*.ncp", typeof(FileReaderNCP)));
		}
		
		public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock,
							   ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
		{
			inspt = new Point2d(0.0, 0.0);
			var lines = ReadLines(stream);
			var plan = ReadPlan(lines);
			var parts = ReadParts(lines);
			foreach (var pn in plan)
			{
				AddPart(pn, parts, target, rootblock);
            }
		}

		private void AddPart(PlanNode pn, List<Region2d> parts, Drawing target, LinkListNode<BlockDefinition> rootblock)
		{
			// PartIndex counts PROFILE blocks from zero. A P value beyond the number of profiles
			// makes this index throw.
			var part = new Region2d(parts[pn.PartIndex]);
			var trans = Matrix2d.CreateRotation(pn.Rotation) * Matrix2d.CreateTranslation(pn.X, pn.Y);
			part.Transform(trans);
			foreach (var pl in part)
			{
				var eply = new EntityPoly(pl);
				target.AddEntity(rootblock, eply);
			}
		}

		private List<Region2d> ReadParts(string[] lines)
		{
			var res = new List<Region2d>(); 
			int lc = lines.Length;
			bool inParts = false;
			bool inPart = false;
			int cmd = 0;
			double x1 = 0, y1 = 0, r1 = 0, s1 = 0;
			Poly2d current = new Poly2d();
			Region2d rgn = new Region2d();
			for (int i = 0; i < lc; i++)
			{
				string st = lines[i].ToUpperInvariant();
				if (st.StartsWith("PART"))
				{
					inPart = true;
				} else if (st.StartsWith("ENDPART"))
				{
					// A part whose path is 0.0001 long or shorter, such as one with no moves, is
					// dropped.
					if (current.IsLongerThan(0.0001))
					{
						rgn.Add(current);
					};
					current = new Poly2d();
					inPart = false;
				}else if(st.StartsWith("PROFILE"))
				{
					inParts = true;
				} else if (st.StartsWith("ENDPROFILE"))
				{
					// Every profile is added, even an empty one, so list positions keep matching
					// the P numbers in the plan.
					res.Add(rgn);
					rgn = new Region2d();
					inParts = false;
				}
				else if (inParts)
				{
					// Inuti definitionen.
					var nums = ParseNamedNumbers(lines[i]);
					double v;
					bool p = false;
					// Coordinates are modal: a word missing from the line keeps the previous
					// value. The G code held in cmd is modal as well.
					double x = x1, y = y1, r = r1, s = s1;
					if (nums.TryGetValue("G", out v))
					{
						// Rounds to the nearest integer, so "G02" gives 2.
						cmd = (int)(v+0.5);
					}
					if (nums.TryGetValue("X", out v))
					{
						x = v;
						p = true;
					}
					if (nums.TryGetValue("Y", out v))
					{
						y = v;
						p = true;
					}
					if (nums.TryGetValue("R", out v))
					{
						r = v;
					}
					if (nums.TryGetValue("S", out v))
					{
						s = v;
					}
					// A segment is made only inside PART, when X or Y is given and the G code is
					// not 0. G0 lines just move the position.
					if (inPart && p && cmd != 0)
					{
						// linje eller båge
						if (cmd == 1)
						{
							Line2d e = new Line2d(x1, y1, x, y);
							current.Add(e);
                        }
						else if (cmd == 3 || cmd == 2)
						{
							// R and S give the absolute centre of the arc, and the previous point
							// is its start; an arc back to its start is the full circle, in two
							// halves, as the NC reader makes it.
							Arc2d e, extra;
							ISOMachine.MakeArc(new Point2d(r, s), new Point2d(x1, y1), new Point2d(x, y), cmd == 3 ? Direction.CounterClockwise : Direction.Clockwise, out e, out extra);
							current.Add(e);
							if (extra != null)
								current.Add(extra);
						}
                    }
					// The position is updated outside PART too, so the last move before PART is
					// the start of its first segment.
					x1 = x;
					y1 = y;
					r1 = r;
					s1 = s;
				}
			}
			return res;
		}
		
		private string[] ReadLines(Stream stream)
		{
			var sr = new StreamReader(stream);
			var content = sr.ReadToEnd();
			// Trim removes the '\r' left by Windows line ends.
			var lines = content.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = lines[i].Trim();
			}
			return lines;
		}
		
		public class PlanNode : Point2d
		{
			public int PartIndex;
			public double Rotation;
		}
		
		private List<PlanNode> ReadPlan(string[] lines)
		{
			var res = new List<PlanNode>();
			bool inDef = false;
			// P is modal like X, Y and A. Once a P has been read, each later line in the section
			// adds a node with the values held so far, even a line with no numbers.
			int idx = -1;
			double x = 0.0, y = 0.0, r = 0.0;
			foreach(var line in lines)
			{
				string st = line.ToUpperInvariant();
				if(st.StartsWith("NEST"))
				{
					inDef = true;
				}
				else if(st.StartsWith("ENDNEST"))
				{
					inDef = false;
					return res;
				}
				else if(inDef)
				{
					var nums = ParseNamedNumbers(line);
					double v;
					if(nums.TryGetValue("X", out v))
					{
						x = v;
					}
					if(nums.TryGetValue("Y", out v))
					{
						y = v;
					}
					if(nums.TryGetValue("A", out v))
					{
						// A is in degrees, so A90 gives π/2.
						r = v * (Math.PI / 180.0);
					}
					if(nums.TryGetValue("P", out v))
					{
						// P is 1-based: P1 gives PartIndex 0.
						idx = (int)(v+0.5);
					}
					if(idx >= 1)
					{
						var pn = new PlanNode() { x=x, y=y, Rotation=r, PartIndex=idx-1 };
						res.Add(pn);
                    }
				}
			}
			// A file with no ENDNEST line, or no NEST section, throws here.
			throw new Exception("ContentError.");
		}
		
		/// <summary>
		/// Each letter directly followed by a digit, '.' or '-' becomes an upper-case key.
		/// "G1X10.5Y-3" gives G=1, X=10.5 and Y=-3. A later repeat of a letter overwrites the
		/// earlier value.
		/// </summary>
		private Dictionary<string, double> ParseNamedNumbers(string v)
		{
			var res = new Dictionary<string, double>();
			int sLen = v.Length;
			// The loop stops before the last character, because a key needs at least one character
			// after it.
			for(int i=0;i<(sLen-1);i++)
			{
				if(char.IsLetter(v, i) && IsNumChar(v, i+1))
				{
					string s = v[i].ToString().ToUpperInvariant();
					double d;
					if(ParseNumber(v, i+1, out d))
					{
						res[s] = d;
                    }
                }
            }
			return res;
		}
		
		/// <summary>
		/// Collects the run of number characters from pos. A run that does not parse, such as
		/// "1-2", returns false and its key is skipped.
		/// </summary>
		private bool ParseNumber(string v, int pos, out double d)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			while(pos<v.Length && IsNumChar(v, pos))
			{
				sb.Append(v[pos++]);
			}
			try
			{
				d = double.Parse(sb.ToString(), System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch
			{
				d = 0.0;
				return false;
			}
		}
		
		private bool IsNumChar(string v, int i)
		{
			return char.IsNumber(v, i) || v[i] == '.' || v[i] == '-';
		}
	}
}
