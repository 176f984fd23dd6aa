/*
 * Reads a fixed-column text model file into a dictionary of entity objects keyed by directory
 * sequence number. Load sorts lines by the section letter in column 73. It then parses the global
 * section first, setting the delimiters and the unit scale. Next it parses the directory section,
 * which creates one entity per two-line entry. Last come the parameter blocks, matched to those
 * entities through their back-pointers. Entity classes are found once by reflection and chosen by
 * type number; types with no class or rejected parameters are recorded in UnsupportedEntites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
	public class IGESDB
	{
	    #region Entity Database
        /// <summary>
        /// Maps type numbers to handling classes; filled once by the static constructor and read by
        /// CreateEntity.
        /// </summary>
        private static Dictionary<int, Type> EntityTypes;

        static IGESDB()
        {
            EntityTypes = new Dictionary<int, Type>();

	        // Only this assembly is scanned, and a class must be a non-abstract IGESEntity
	        // subclass with the attribute; if two classes claim one number, the later one
	        // enumerated wins.
	        Type[] types = Assembly.GetExecutingAssembly().GetTypes();
	        Type basetype = typeof (IGESEntity);
	        Type attributeType = typeof (IGESEntityTypeAttribute);
            foreach (Type type in types)
	        {
	            if (type.IsSubclassOf(basetype) && !type.IsAbstract)
	            {
	                var attribs = type.GetCustomAttributes(attributeType, false);
	                if (attribs.Length > 0)
	                {
	                    int enttype = (attribs[0] as IGESEntityTypeAttribute).EntityType;
	                    EntityTypes[enttype] = type;
	                }
	            }
	        }
        }
        #endregion

        /// <summary>
        /// Opens an IGES file and parses it into data structures
        /// </summary>
        public void Load(Stream source)
        {
            // UnsupportedEntites is not cleared here, so it accumulates across loads.
            this.Entities.Clear();
            
            List<string> startsection = new List<string>();
            List<string> parametersection = new List<string>();
            List<string> globalsection = new List<string>();
            List<string> dirsection = new List<string>();
            List<string> termsection = new List<string>();

            ReadFile(source, startsection, parametersection, globalsection, dirsection, termsection);

            // Order matters: the global section sets the delimiters ParseParameterLines needs, and
            // the directory section must fill Entities before parameter blocks can attach to them.
            ParseGlobalSection(globalsection);
            ParseDirSection(dirsection);
            ParseParameterSection(parametersection);
        }

	    private void ParseParameterSection(List<string> parametersection)
	    {
	        // i is shared by both loops, so each outer pass starts at the first line of the next
	        // block.
	        int i = 0;
            while (i < parametersection.Count)
            {
                // Columns 66 to 72 hold the owning directory entry's sequence number; consecutive
                // lines with the same value form one block.
                int dirpointer = int.Parse(parametersection[i].Substring(65, 7));
                List<string> section = new List<string>();
                for (; i < parametersection.Count; i++)
                {
                    if (int.Parse(parametersection[i].Substring(65, 7)) != dirpointer)
                        break;

                    section.Add(parametersection[i]);
                }

                // Blocks with no created entity are skipped. Only the first 64 columns carry data.
                // A rejected block is recorded with its first parameter, the type number, and the
                // entity's form.
                if (Entities.ContainsKey(dirpointer))
                {
                    Parameters par = ParseParameterLines(section, 64);
                    if (!Entities[dirpointer].SetParameters(par))
                        UnsupportedEntites.Add(new UnsupportedEntity(par.GetInt(0), Entities[dirpointer].Form));
                }
            }
	    }

	    private void ParseGlobalSection(List<string> globalsection)
	    {
            if (globalsection.Count == 0)
                return;
	        string pars = globalsection[0];
	        int paroffset;
            // A leading delimiter means an empty first field, so the comma default holds and the
            // next field starts at 1. Otherwise the field is like "1H," and its third character is
            // the delimiter; index 4 follows the delimiter after it.
            if (pars[0] == ',')
            {
                ParameterDelimiter = ',';
                paroffset = 1;
            }
            else
            {
                if (!pars.StartsWith("1H"))
                    throw new Exception("Invalid start in globalsection"); // This is not a valid dalverex file
                ParameterDelimiter = pars[2];
                paroffset = 4;
            }
	        // An empty second field keeps the semicolon default. Example: "1H,,1H;," gives ','
	        // first; index 4 is '1', the first 'H' from 4 is at 5, the span is "1H;" and
	        // RecordDelimiter becomes ';'.
	        if (pars[paroffset] == ParameterDelimiter)
	        {
                RecordDelimiter = ';';
	        }
	        else
	        {
	            // The span runs up to and including the character after the first 'H' after the
	            // offset: the delimiter the Hollerith string gives.
	            string sRecDelCode = pars.Substring(paroffset, pars.IndexOf('H', paroffset) - paroffset + 2);
	            sRecDelCode = sRecDelCode.Trim();
	            if (!sRecDelCode.StartsWith("1H") || sRecDelCode.Length != 3)
                    throw new Exception("Invalid start in globalsection"); // This is not a valid dalverex file
                RecordDelimiter = sRecDelCode[2];
	        }
            // Parameters 13 and 14: the model space scale (model to real size) and the units flag
            // (1 inch, 2 mm, 4 foot, 5 mile, 6 m, 7 km, 8 mil, 9 micron, 10 cm, 11 microinch).
            Parameters global = ParseParameterLines(globalsection, 72);
            // A missing or empty flag defaults to 2, a non-integer throws, and a flag outside 1 to
            // 11 gives factor 1.
            int units = global.GetInt(13, 2);
            // The array is indexed by the flag, so index 0 is filler. The scale divides only when
            // parsed as a double, else the divisor is 1. Example: flag 1 and scale 2.0 give 25.4 /
            // 2.0 = 12.7.
            MillimetresPerUnit = (units >= 1 && units <= 11 ? new[] { 1, 25.4, 1, 1, 304.8, 1609344, 1e3, 1e6, 0.0254, 0.001, 10, 0.0000254 }[units] : 1) / (global.Count > 12 && global[12] is double ? (double)global[12] : 1);
	    }

        private char GetChar(string str, int pos)
        {
            if (pos < 0 || pos >= str.Length)
                return '\0';
            return str[pos];
        }

        /// <summary>
        /// numdatachars is 64 for parameter lines and 72 for global lines; pieces are joined
        /// without separators, so a field may span lines.
        /// </summary>
        private Parameters ParseParameterLines(List<string> lines, int numdatachars)
	    {
            StringBuilder g = new StringBuilder(); 
            foreach (string line in lines)
            {
                g.Append(line.Substring(0, numdatachars));
            }

            // Parse parameters
            string parameterline = g.ToString();
            Parameters parameters = new Parameters();
            int p, pe;
            // Each outer pass reads one field; the inner loop stops on its delimiter and the outer
            // p++ steps past it.
            for (p = 0, pe = parameterline.Length; p < pe; p++)
            {
                StringBuilder elem = new StringBuilder();
                bool isstring = false;

                for (; parameterline[p] != ParameterDelimiter && parameterline[p] != RecordDelimiter; p++)
                {
                    char c = parameterline[p];
                    // An 'H' after a run that parses as an integer starts a counted string, copied
                    // whole, delimiters included. Example: "3HA,B;" yields "A,B" and leaves p on
                    // ';'. Any other 'H' stays ordinary text.
                    if (c == 'H')
                    {
                        int len;
                        if (int.TryParse(elem.ToString(), out len))
                        {
                            p++;
                            string data = parameterline.Substring(p, len);
                            p += len;
                            parameters.Add(data);
                            isstring = true;
                            break;
                        }
                    }

                    elem.Append(c);
                }

                // Plain fields are typed in turn: empty becomes null, then int, then double with
                // exponent D read as E ("1.5D2" is 150.0), else raw text.
                string s = elem.ToString();
                if (!isstring)
                {
                    if (s == "")
                    {
                        parameters.Add(null);
                    }
                    else
                    {
                        int intvalue;
                        double dblvalue;
                        if (int.TryParse(s, out intvalue))
                        {
                            parameters.Add(intvalue);
                        }
                        else if (double.TryParse(s.Replace('D', 'E'), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out dblvalue))
                        {
                            parameters.Add(dblvalue);
                        }
                        else
                        {
                            parameters.Add(s);
                        }
                    }
                }

                // The record delimiter ends parsing; anything after it is ignored.
                if (parameterline[p] == RecordDelimiter)
                    break;
            }
	        return parameters;
	    }

        /// <summary>
        /// Reads one 8-column field; blank or non-numeric text gives 0.
        /// </summary>
        private int DirEntryInt(string line, int startpos)
        {
            int result;
            if (int.TryParse(line.Substring(startpos, 8), out result))
                return result;

            return 0;
        }

	    private void ParseDirSection(List<string> dirsection)
		{
		    Entities.Clear();

            // Each entry spans two consecutive lines, hence the step of 2.
            for (int i = 0; i < dirsection.Count; i += 2)
            {
                var line1 = dirsection[i];
                var line2 = dirsection[i + 1];

                // Columns 74 to 80 hold the sequence number that parameter lines point back to;
                // columns 1 to 8 hold the type.
                int dirpointer = int.Parse(line1.Substring(73, 7));
                int enttype = int.Parse(line1.Substring(0, 8));

                IGESEntity entity = CreateEntity(enttype);
                if (entity == null)
                {
                    UnsupportedEntites.Add(new UnsupportedEntity(enttype, DirEntryInt(line2, 32)));
                    continue;
                }

                // Parse line 1
                entity.ParameterData = DirEntryInt(line1, 8);
                entity.Structure = DirEntryInt(line1, 16);
                entity.LineFontPattern = DirEntryInt(line1, 24);
                entity.Level = DirEntryInt(line1, 32);
                entity.View = DirEntryInt(line1, 40);
                entity.Transform = DirEntryInt(line1, 48);
                entity.LabelDisplay = DirEntryInt(line1, 56);
                // The field is four two-digit numbers, left-padded with zeros. Example: "10001"
                // becomes "00010001": blank 0, dependency 1, usage 0, hierarchy 1.
                string status = line1.Substring(64, 8).Trim();
                while (status.Length < 8)
                    status = "0" + status;
                entity.BlankStatus = (BlankStatus)(int.Parse(status.Substring(0, 2)));
                entity.Dependency = (Dependency)(int.Parse(status.Substring(2, 2)));
                entity.Usage = (Usage)(int.Parse(status.Substring(4, 2)));
                entity.Hirearchy = (Hirearchy)(int.Parse(status.Substring(6, 2)));

                // Parse line 2
                entity.LineWeight = DirEntryInt(line2, 8);
                entity.Color = DirEntryInt(line2, 16);
                entity.Form = DirEntryInt(line2, 32);
                entity.Label = line2.Substring(56, 8).Trim();
                entity.Subscript = DirEntryInt(line2, 64);
                Entities[dirpointer] = entity;
            }
		}
		
		/// <summary>
		/// Returns null when no class is registered or construction fails; callers then treat the
		/// type as unsupported.
		/// </summary>
		private IGESEntity CreateEntity(int entitytype)
		{
            Type t;
            if (!EntityTypes.TryGetValue(entitytype, out t))
                return null;

            try
            {
                IGESEntity entity = Activator.CreateInstance(t, (object[])null) as IGESEntity;
                entity.Database = this;
                return entity;
            }
            catch
            {
                MessageBox.Show("Failed to construct " + t.ToString() + ", make sure it has a default constructor");
                return null;
            }
		}

        private static void ReadFile(Stream source, List<string> startsection, List<string> parametersection, List<string> globalsection, List<string> dirsection, List<string> termsection)
        {
            StreamReader sr = new StreamReader(source);
            // Splitting on both CR and LF with empties removed accepts either line ending.
            string[] lines = sr.ReadToEnd().Split(new char[]{'\r', '\n'}, 10000000, StringSplitOptions.RemoveEmptyEntries);
            sr.Close();
            foreach (var _line in lines)
            {
                // Index 72 is column 73, the section letter, matched case-insensitively; Q, R and
                // unlisted letters are ignored.
                if (_line.Length < 73)
                    continue; // Line too short

                switch (char.ToUpper(_line[72]))
                {
                    case 'Q':
                        break;
                    case 'R':
                        break;
                    case 'S':
                        startsection.Add(_line);
                        break;
                    case 'D':
                        dirsection.Add(_line);
                        break;
                    case 'P':
                        parametersection.Add(_line);
                        break;
                    case 'G':
                        globalsection.Add(_line);
                        break;
                    case 'T':
                        termsection.Add(_line);
                        break;
                }
            }
        }
		
        // Data
        public Dictionary<int, IGESEntity> Entities = new Dictionary<int, IGESEntity>();
		/// <summary>Millimetres per model unit, from the global section's units flag and scale.</summary>
		public double MillimetresPerUnit = 1;
		public Set<UnsupportedEntity> UnsupportedEntites = new Set<UnsupportedEntity>();
        /// <summary>
        /// These defaults last until ParseGlobalSection reads the file's declarations and persist
        /// between loads.
        /// </summary>
        private char ParameterDelimiter = ',', RecordDelimiter = ';';
	}
	public enum BlankStatus
	{
		Visible = 0,
		Blank = 1
	}
	public enum Dependency
	{
		Independent = 0,
		PhysicallyDependent = 1,
		LogicallyDependent = 2,
		PhysicallyAndLogicallyDependent = 3
	}
	public enum Usage
	{
		Geometry = 0,
		Annotation = 1,
		Definition = 2,
		Other = 3,
		Positional = 4,
		Parametric2d = 5,
		ConstructionGeometry = 6
	}
	public enum Hirearchy
	{
		GlobalTopDown = 0,
		GlobalDefer = 1,
		HirearchyProperty = 2
	}
    public enum IE214ArrowHead
    {
        Wedge = 1,
        Triangle = 2,
        FilledTriangle = 3,
        None = 4,
        Circle = 5,
        FilledCircle = 6,
        Rectangle = 7,
        FilledRectangle = 8,
        Slash = 9,
        IntegralSign = 10,
        OpenTriangle = 11,
        DimensionOrigin = 12,
    }
    public enum MirrorFlag
    {
        None = 0,
        YAxis = 1,
        XAxis = 2,
    }
}
