using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Named settings persisted as an XML list of alternating key and value entries; the file is
	/// read on construction and rewritten on Dispose.
	/// </summary>
	[Serializable]
	public class UserConfig: IDisposable
	{
		
		 private string filename;
		 public Dictionary<string, Object> data = new Dictionary<string, Object>();
		public UserConfig(string configid, bool placeinshared = false, bool configidispath = false)
		{
			 
			string path= CoreAPI.PathData+"configs\\";
			if (placeinshared)
			{
				path = CoreAPI.PathShared;
			}
			
			
			filename = path+ configid+".configdata";
			// When configidispath is set, configid is the full file path and no directory is
			// created.
			if (configidispath) filename = configid;
			
			if(!configidispath) Directory.CreateDirectory(path);
			Load();
		}
		
		public void Clear()
		{
			data = new Dictionary<string, object>();
		}
		
		public bool HasKey(string id)
		{
			return data.ContainsKey(id);
		}
		
		public Object Object(string id, Object defult)
		{
			Object value;
			if (data.TryGetValue(id, out value))
			{
				return value;
			}
			return defult;
		}
		
		public int Int(string id, int def = 0)
		{
			// Casts without conversion, so a stored value of another type throws
			// InvalidCastException.
			return (int)Object(id, def);
		}
		
		public double Real(string id, double def)
		{
			object o = Object(id, def);
			// Accepts a stored int as well as a double, since a whole number may have been saved
			// as int.
			if (o is int)
			{
				return (int)o;
			}
			else
			{
				return (double)o;
			}
		}
		
		public string String(string id, string def)
		{
			return (string)Object(id,def);
		}

		/// <summary>
		/// The text stored under id; empty when there is none.
		/// </summary>
		public string String(string id)
		{
			return String(id, string.Empty);
		}
		
		public bool Bool(string id, bool def)
		{
			return (bool)Object(id,def);
		}
		
		//Sets a value and if null removes it from the dictionary (a little safer)
		public Object Set(string id, Object value)
		{
			return this[id] = value;
		}	
		
		public Object this[string id]
		{
			set
			{
				if (value == null)
				{
					if (data.ContainsKey(id)) data.Remove(id);
					return;
				}
				data[id] = value;
			}
		}
		
		public void Dispose()
		{
			Save();
		}
		
		private void Load()
		{
			List<Object> l;
			try
			{
				if (!File.Exists(filename)) return;
				
				var xs = new XmlSerializer(typeof(List<object>));
				TextReader r = null;
				try
				{
					r = new StreamReader(filename);
					l = xs.Deserialize(r) as List<object>;
				}
				finally
				{
					r.Close();
				}

				// Prior entries are dropped only after the file parsed, so a failed read keeps
				// existing data.
				data.Clear();
				// The list alternates key, value, so an odd count throws and the catch below
				// leaves the entries read so far.
				for (int i = 0; i < l.Count; i+= 2)
				{
					string k = l[i] as string;
					object v = l[i + 1];
					data[k] = v;
				}
			}
			catch (Exception)
			{
			}
		}
		
		private void Save()
		{
			List<Object> l = new List<object>();
			foreach (KeyValuePair<string, Object> kvp in data)
			{
				l.Add(kvp.Key);
				l.Add(kvp.Value);
			}

			var xs = new XmlSerializer(typeof(List<object>));
			// Overwrites the whole file; every value must be a type XmlSerializer can write as
			// object.
			TextWriter w = new StreamWriter(filename);
			try
			{
				xs.Serialize(w, l);
			}
			finally
			{
				w.Close();
			}
		}

		/// <summary>
		/// The settings of the cut order (followed by the machine name) and its zone detection
		/// key, as the cut order command reads them.
		/// </summary>
		public static string CUTORDER { get { return ad.ajm.hcs(); } }
		public static string KEY_ZONE_DETECT { get { return ad.ajm.hug(); } }

		// Names of the report settings and their keys, and the list separator: hidden strings of
		// the same kind as ad.ajm, not in the sources, so each is empty, but for COMMA, which is
		// replaced in texts (String.Replace takes no empty string): one zero char.
		public const string COMMA = "\0";
		public const string REPORT_MARGIN = "";
		public const string KEY_REPORT_MARGIN = "";
		public const string REPORT2 = "";
		public const string KEY_REPORT2_TEMPLATE = "";
		public const string REPORT_PATHS = "";
		public const string KEY_REPORT_PATHS = "";
		// Hidden strings (the keys of the report folders), of the same kind as ad.ajm; not in the
		// sources, so empty.
		public const string ReportFolder = "";
		public const string ReportFolderCost = "";
	}
}
