/*
 * Keeps a settings file in memory as a two-level dictionary, from section name to key to raw text,
 * loaded once by the constructor. The typed Write overloads format values with the invariant
 * culture and mark the object as modified. The typed Read methods fetch the raw text and parse it
 * back, returning the caller's default when the section or key is missing or when an int, float or
 * bool fails to parse. Nothing reaches disk until UpdateFile runs, either directly or through
 * Dispose, and it then rewrites the whole file from the dictionary, so comment lines and other
 * dropped lines are lost. Strings are escaped with '§' so that each value fits on one line.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace DALVEREX.DORROTRA
{
	public class IniFile : object, IDisposable
	{
		public IniFile(string filename)
			: base()
		{
			// Count is a static tally that rises on each construction, whether or not the file
			// exists.
			IniFile.Count++;
			this.filename = filename;
			// A missing file is not an error: the object starts empty, and the first UpdateFile
			// after a write creates the file.
			if (System.IO.File.Exists(filename))
			{
				string[] lines = System.IO.File.ReadAllLines(filename);
				// Keys that appear before any [section] header belong to the section whose name is
				// the empty string.
				string sectionName = "";
				foreach (string line in lines)
				{
					string trimmed = line.Trim();
					if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
					{
						// Brackets, spaces and tabs are stripped from both ends, so '[ View ]'
						// becomes the section 'View'.
						sectionName = trimmed.Trim(new char[]
						{
							'[', ']', ' ', '\t'
						});
					}
					else
					{
						// A line whose trimmed form starts with '#' is a comment and is skipped,
						// so it is not kept for rewriting.
						if (!trimmed.StartsWith("#"))
						{
							int eq;
							// A line with no '=', or starting with '=' (eq 0), is dropped. A
							// repeated key keeps its last value.
							if ((eq = line.IndexOf('=')) > 0)
							{
								// Key and value are cut from the untrimmed line, so the whitespace
								// around them is kept: ' a = 1' gives key ' a ' and value ' 1'.
								// ReadInt and ReadFloat trim values, but lookups need the exact
								// key.
								string key = line.Substring(0, eq);
								string value = line.Substring(eq + 1);
								Dictionary<string, string> dictionary;
								// A section is created only when its first key is found, so an
								// empty [section] in the file does not show up in Sections.
								if (!this.data.TryGetValue(sectionName, out dictionary))
								{
									dictionary = new Dictionary<string, string>();
									this.data[sectionName] = dictionary;
								}
								dictionary[key] = value;
							}
						}
					}
				}
			}
		}

		public void Clear()
		{
			this.data.Clear();
			// Setting modified makes the next UpdateFile write an empty file rather than keep the
			// old contents.
			this.modified = true;
		}

		/// <summary>
		/// Returns the section's existing dictionary or adds an empty one; every Write goes through
		/// it, so writing creates any missing section.
		/// </summary>
		private Dictionary<string, string> GenerateSection(string sectionName)
		{
			Dictionary<string, string> dictionary;
			if (this.data.TryGetValue(sectionName, out dictionary))
			{
				return dictionary;
			}
			dictionary = new Dictionary<string, string>();
			this.data[sectionName] = dictionary;
			return dictionary;
		}

		public void Write(string section, string key, int value)
		{
			this.GenerateSection(section)[key] = this.FormatInt(value);
			this.modified = true;
		}

		private string FormatInt(int i)
		{
			return i.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public void Write(string section, string key, double value)
		{
			this.GenerateSection(section)[key] = this.FormatFloat(value);
			this.modified = true;
		}

		public void Write(string section, string key, Color value)
		{
			this.GenerateSection(section);
			// Channels are stored as fractions from 0 to 1, not as bytes: R=51 gives 51/255 = 0.2,
			// so (255,128,0) is written as '1, 0.50196078, 0'. Alpha is not stored.
			double r = (double)value.R / 255.0;
			double g = (double)value.G / 255.0;
			double b = (double)value.B / 255.0;
			string rgb = this.FormatFloat(r) + ", " + this.FormatFloat(g) + ", " + this.FormatFloat(b);
			// Going through the string overload escapes the text and sets modified.
			this.Write(section, key, rgb);
		}

		public void Write(string section, string key, DALVEREX.Genamo.Point3d p)
		{
			// Components are separated by a comma and a space; ReadPoint3d splits on the comma,
			// and its parser accepts the leading space.
			string value = this.FormatFloat(p.X) + ", " + this.FormatFloat(p.Y) + ", " + this.FormatFloat(p.Z);
			this.Write(section, key, value);
		}

		public void Write(string section, string key, DALVEREX.Genamo.Vector3d p)
		{
			string value = this.FormatFloat(p.x) + ", " + this.FormatFloat(p.y) + ", " + this.FormatFloat(p.z);
			this.Write(section, key, value);
		}

		public void Write(string section, string key, DALVEREX.Genamo.Point2d p)
		{
			string value = this.FormatFloat(p.X) + ", " + this.FormatFloat(p.Y);
			this.Write(section, key, value);
		}

		public void Write(string section, string key, DALVEREX.Genamo.Vector2d p)
		{
			string value = this.FormatFloat(p.x) + ", " + this.FormatFloat(p.y);
			this.Write(section, key, value);
		}

		private string FormatColor(Color value)
		{
			return "#" + value.R.ToString("X2", System.Globalization.CultureInfo.InvariantCulture) + value.G.ToString("X2", System.Globalization.CultureInfo.InvariantCulture) + value.B.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Invariant culture with up to eight decimals and no trailing zeros or grouping: 2.0 gives
		/// '2', 1.0/3 gives '0.33333333', and 1e-9 rounds to '0'.
		/// </summary>
		private string FormatFloat(double val)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.########}", new object[]
			{
				val
			});
		}

		internal bool SectionExists(string section)
		{
			return this.data.ContainsKey(section);
		}

		internal bool KeyExists(string section, string key)
		{
			// The section check runs first, so the indexer does not throw for a missing section.
			return this.SectionExists(section) && this.data[section].ContainsKey(key);
		}

		public void Write(string section, string key, string value)
		{
			// Escaping turns control characters into two-character sequences, so a value never
			// spans lines when UpdateFile writes one key=value per line.
			this.GenerateSection(section)[key] = IniFile.WriteEscapedString(value, true, '§');
			this.modified = true;
		}

		public void Write(string section, string key, bool value)
		{
			// Stored as 'True' or 'False', which bool.TryParse in ReadBool accepts.
			this.GenerateSection(section)[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			this.modified = true;
		}

		/// <summary>
		/// Null, not an empty string, signals a missing section or key; each Read method relies on
		/// this to pick the default.
		/// </summary>
		private string GetSectionValue(string sectionName, string keyName)
		{
			Dictionary<string, string> dictionary;
			string result;
			if (this.data.TryGetValue(sectionName, out dictionary) && dictionary.TryGetValue(keyName, out result))
			{
				return result;
			}
			return null;
		}

		public Color ReadColor(string section, string key, Color _default)
		{
			// A -1 in x marks a missing value, so a stored negative red component also returns the
			// default; a malformed value throws from ReadPoint3d instead.
			DALVEREX.Genamo.Point3d point3d = this.ReadPoint3d(section, key, new DALVEREX.Genamo.Point3d(-1.0, -1.0, -1.0));
			if (point3d.x < 0.0)
			{
				return _default;
			}
			// Each channel is clamped to 0–255 after scaling and rounded to the nearest whole
			// number, e.g. 0.2 gives 51 and 1.5 gives 255. Alpha is always 255.
			int r = (int)Math.Round(Math.Max(Math.Min(point3d.X * 255.0, 255.0), 0.0));
			int g = (int)Math.Round(Math.Max(Math.Min(point3d.Y * 255.0, 255.0), 0.0));
			int b = (int)Math.Round(Math.Max(Math.Min(point3d.Z * 255.0, 255.0), 0.0));
			return Color.FromArgb(255, r, g, b);
		}

		public int ReadInt(string section, string key, int _default)
		{
			string sectionValue = this.GetSectionValue(section, key);
			if (sectionValue == null)
			{
				return _default;
			}
			int result;
			// Text that cannot be parsed, such as '1.5' or a number beyond int range, falls back
			// to the default instead of throwing.
			if (this.ParseInt(sectionValue, out result))
			{
				return result;
			}
			return _default;
		}

		private bool ParseInt(string si, out int res)
		{
			// NumberStyles.Integer allows a sign and surrounding whitespace but no decimal point
			// or thousands separators.
			return int.TryParse(si.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out res);
		}

		public double ReadFloat(string section, string key, double _default)
		{
			string sectionValue = this.GetSectionValue(section, key);
			if (sectionValue == null)
			{
				return _default;
			}
			double result;
			if (this.ParseFloat(sectionValue, out result))
			{
				return result;
			}
			return _default;
		}

		private bool ParseFloat(string si, out double res)
		{
			// NumberStyles.Float accepts signs, a decimal point and exponents such as '1e-3' but
			// not thousands separators; under the invariant culture the point must be '.'.
			return double.TryParse(si.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out res);
		}

		public string ReadString(string section, string key, string _default)
		{
			string sectionValue = this.GetSectionValue(section, key);
			if (sectionValue == null)
			{
				return _default;
			}
			// Undoes the '§' escaping applied by Write(string); ints, floats and bools are read
			// raw because their writers produce no escape characters.
			return IniFile.ParseEscapedString(sectionValue, '§');
		}

		public bool ReadBool(string section, string key, bool _default)
		{
			string sectionValue = this.GetSectionValue(section, key);
			if (sectionValue == null)
			{
				return _default;
			}
			bool result;
			// bool.TryParse ignores case, so 'true' and 'TRUE' both read as true; any other text
			// gives the default.
			if (bool.TryParse(sectionValue, out result))
			{
				return result;
			}
			return _default;
		}

		public DALVEREX.Genamo.Point3d ReadPoint3d(string section, string key, DALVEREX.Genamo.Point3d _default)
		{
			// Reading through ReadString unescapes the text before it is split.
			string value = this.ReadString(section, key, null);
			if (value == null)
			{
				return _default;
			}
			string[] parts = value.Split(new char[]
			{
				','
			});
			double x;
			double y;
			double z;
			// Example: '0.2, 0.4, 1' splits into '0.2', ' 0.4' and ' 1', and Float style allows
			// the leading spaces. Any number of parts other than three fails this test.
			if (parts.Length == 3 && double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x) && double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y) && double.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out z))
			{
				return new DALVEREX.Genamo.Point3d(x, y, z);
			}
			// Unlike the scalar readers, a value that is present but malformed throws instead of
			// returning the default.
			throw new Exception("3D Point in [" + section + "]:" + key + " is invalid: " + value);
		}

		public DALVEREX.Genamo.Point2d ReadPoint2d(string section, string key, DALVEREX.Genamo.Point2d _default)
		{
			string value = this.ReadString(section, key, null);
			if (value == null)
			{
				return _default;
			}
			string[] parts = value.Split(new char[]
			{
				','
			});
			double x;
			double y;
			if (parts.Length == 2 && double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x) && double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
			{
				return new DALVEREX.Genamo.Point2d(x, y);
			}
			throw new Exception("2D Point in [" + section + "]:" + key + " is invalid: " + value);
		}

		public DALVEREX.Genamo.Vector3d ReadVector3d(string section, string key, DALVEREX.Genamo.Vector3d _default)
		{
			// The default is converted to a Point3d so the point parser can be reused; with a null
			// default, a missing key returns null.
			DALVEREX.Genamo.Point3d point3d = this.ReadPoint3d(section, key, (_default == null) ? null : new DALVEREX.Genamo.Point3d(_default.x, _default.y, _default.z));
			if ((object)point3d == null)
			{
				return null;
			}
			return new DALVEREX.Genamo.Vector3d(point3d.x, point3d.y, point3d.z);
		}

		public DALVEREX.Genamo.Vector2d ReadVector2d(string section, string key, DALVEREX.Genamo.Vector3d _default)
		{
			// Only the x and y of the 3D default are used.
			DALVEREX.Genamo.Point2d point2d = this.ReadPoint2d(section, key, (_default == null) ? null : new DALVEREX.Genamo.Point2d(_default.x, _default.y));
			if ((object)point2d == null)
			{
				return null;
			}
			return new DALVEREX.Genamo.Vector2d(point2d.x, point2d.y);
		}

		public void UpdateFile()
		{
			// Writes only when something has changed since loading or since the last save.
			if (this.modified)
			{
				this.modified = false;
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, Dictionary<string, string>> eDictionary in this.data)
				{
					// Each section is written as its header followed by its key=value lines, with
					// no spaces around '=', which is the layout the constructor reads.
					lines.Add("[" + eDictionary.Key + "]");
					foreach (KeyValuePair<string, string> eDictionary2 in eDictionary.Value)
					{
						lines.Add(eDictionary2.Key + "=" + eDictionary2.Value);
					}
				}
				System.IO.File.WriteAllLines(this.filename, lines.ToArray());
			}
		}

		public string[] Sections
		{
			get
			{
				// Returns a copied array, so callers cannot add or remove sections through it.
				List<string> list = new List<string>();
				list.AddRange(this.data.Keys);
				return list.ToArray();
			}
		}

		public string[] ReadSectionKeys(string section)
		{
			Dictionary<string, string> dictionary;
			if (this.data.TryGetValue(section, out dictionary))
			{
				List<string> list = new List<string>();
				foreach (string eDictionary in dictionary.Keys)
				{
					list.Add(eDictionary);
				}
				return list.ToArray();
			}
			// A missing section yields an empty array rather than null.
			return new string[0];
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Saves only on explicit disposal; the disposed flag makes repeated calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}
			if (disposing)
			{
				this.UpdateFile();
			}
			this.disposed = true;
		}

		/// <summary>
		/// Decodes what WriteEscapedString produces: with '§' as the escape, '§n' becomes a newline
		/// and '§§' becomes one '§'. An escape followed by any other character yields that
		/// character, and an escape at the very end yields '\0', because ReadNextChar returns '\0'
		/// past the end.
		/// </summary>
		public static string ParseEscapedString(string instr, char escapeChar = '\\')
		{
			int i = 0;
			int length = instr.Length;
			StringBuilder stringBuilder = new StringBuilder();
			while (i < length)
			{
				char c = IniFile.ReadNextChar(instr, ref i);
				if (c == escapeChar)
				{
					c = IniFile.ReadNextChar(instr, ref i);
					switch (c)
					{
					case '0':
						stringBuilder.Append('\0');
						continue;
					case 'a':
						stringBuilder.Append('\a');
						continue;
					case 'b':
						stringBuilder.Append('\b');
						continue;
					case 'f':
						stringBuilder.Append('\f');
						continue;
					case 'n':
						stringBuilder.Append('\n');
						continue;
					case 'r':
						stringBuilder.Append('\r');
						continue;
					case 't':
						stringBuilder.Append('\t');
						continue;
					case 'v':
						stringBuilder.Append('\v');
						continue;
					default:
						stringBuilder.Append(c);
						continue;
					}
				}
				stringBuilder.Append(c);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Each listed control character becomes the escape character plus a letter or '0', and a
		/// literal escape character is doubled, so 'a\tb§' becomes 'a§tb§§'. Other characters are
		/// copied unchanged.
		/// </summary>
		public static string WriteEscapedString(string instr, bool ASCIIMode, char escapeChar = '\\')
		{
			int i = 0;
			int length = instr.Length;
			StringBuilder stringBuilder = new StringBuilder();
			string escape = escapeChar.ToString();
			string oldValue = escape + escape;
			while (i < length)
			{
				char c = IniFile.ReadNextChar(instr, ref i);
				switch (c)
				{
				case '\0':
					stringBuilder.Append(escape + "0");
					break;
				case '\a':
					stringBuilder.Append(escape + "a");
					break;
				case '\b':
					stringBuilder.Append(escape + "b");
					break;
				case '\f':
					stringBuilder.Append(escape + "f");
					break;
				case '\n':
					stringBuilder.Append(escape + "n");
					break;
				case '\r':
					stringBuilder.Append(escape + "r");
					break;
				case '\t':
					stringBuilder.Append(escape + "t");
					break;
				case '\v':
					stringBuilder.Append(escape + "v");
					break;
				default:
					if (c == escapeChar)
					{
						stringBuilder.Append(oldValue);
					}
					else
					{
						stringBuilder.Append(c);
					}
					break;
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Returns '\0' instead of throwing when pos is past the end, and advances pos only when a
		/// character is read.
		/// </summary>
		private static char ReadNextChar(string str, ref int pos)
		{
			if (pos >= str.Length)
			{
				return '\0';
			}
			return str[pos++];
		}

		/// <summary>
		/// Set by each Write and by Clear; UpdateFile writes only while it is true and then resets
		/// it.
		/// </summary>
		private bool modified;
		/// <summary>
		/// Maps section name to key to raw stored text; the default string comparer makes keys
		/// case-sensitive.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();
		private string filename;
		private bool disposed;
		public static int Count;
	}
}
