using System.IO;
using System.Xml;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// One operation of a part instance's process plan (cut, marking, point, rapid, text, 3D and
	/// 4-axis cuts). It names its source geometry in the part definition by kind and index; the
	/// part itself is not saved with it, PartInstance sets it after reading.
	/// </summary>
	public abstract class PrepBase
	{
		public PartDef Part;
		public CuttingSource Source = CuttingSource.None;
		/// <summary>
		/// Index into the part's list for Source (Geometry, OtherObjects or AttachedObjects); -1
		/// when the operation has no source.
		/// </summary>
		public int Index = -1;
		public string Name = "";
		public string Attribute = "";
		/// <summary>
		/// The machine stops before this operation and shows StopMessage; a conditional stop
		/// is one the operator can switch off at the controller.
		/// </summary>
		public bool Stop;
		public bool ConditionalStop;
		public string StopMessage;

		protected PrepBase()
		{
		}

		protected PrepBase(PartDef part, CuttingSource source, int index)
		{
			Part = part;
			Source = source;
			Index = index;
		}

		/// <summary>
		/// Copies the shared fields; the copy refers to the same part definition.
		/// </summary>
		protected PrepBase(PrepBase tocopy)
		{
			Part = tocopy.Part;
			Source = tocopy.Source;
			Index = tocopy.Index;
			Name = tocopy.Name;
			Attribute = tocopy.Attribute;
			Stop = tocopy.Stop;
			ConditionalStop = tocopy.ConditionalStop;
			StopMessage = tocopy.StopMessage;
		}

		public abstract string TypeString { get; }
		public abstract Point2d CutStart { get; }
		public abstract Point2d CutEnd { get; }
		/// <summary>
		/// Where the operation begins, including any rapid in front of the cut.
		/// </summary>
		public virtual Point2d PrepStart
		{
			get { return CutStart; }
		}
		/// <summary>
		/// Where the operation ends, where the next rapid starts from.
		/// </summary>
		public virtual Point2d PrepEnd
		{
			get { return CutEnd; }
		}
		public abstract Region2d ToRegion();
		public abstract PrepBase Copy();
		internal abstract void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx);

		/// <summary>
		/// Mirrors the operation's own geometry about the x axis; operations that only hold
		/// parameters on the part's geometry have nothing to mirror.
		/// </summary>
		internal virtual void ApplyMirrorY()
		{
		}
		/// <summary>
		/// Adjusts the operation after its part definition was mirrored.
		/// </summary>
		internal virtual void RealizeMirror()
		{
		}
		public virtual void InvalidateCache()
		{
		}

		public virtual void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			Source = (CuttingSource)rd.ReadInteger(where, "SOURCE", (int)CuttingSource.None);
			Index = rd.ReadInteger(where, "INDEX", -1);
			Name = rd.ReadString(where, "NAME", "");
			Stop = rd.ReadBool(where, "STOP", false);
			ConditionalStop = rd.ReadBool(where, "CONDSTOP", false);
			StopMessage = rd.ReadString(where, "STOPMSG", "");
		}

		public virtual void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			wd.WriteInteger(where, "SOURCE", (int)Source);
			wd.WriteInteger(where, "INDEX", Index);
			wd.WriteString(where, "NAME", Name);
			wd.WriteBool(where, "STOP", Stop);
			wd.WriteBool(where, "CONDSTOP", ConditionalStop);
			wd.WriteString(where, "STOPMSG", StopMessage ?? "");
		}
	}
}
