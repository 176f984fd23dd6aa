using System.Collections;

namespace PSN
{
	/// <summary>
	/// A dictionary. Its Hashtable sits in a VirtualMemory slot, so copies of the dictionary object
	/// share the entries and save/restore rolls them back.
	/// </summary>
	public class TDict : TComposite
	{
		public TDict(VirtualMemory where, int capacity)
		{
			RegisterCompositeData(where, new Hashtable(capacity < 1 ? 1 : capacity));
		}

		TDict() { }

		public Hashtable Hashtable
		{
			get { return (Hashtable)this.CompositeData; }
		}

		public int Length
		{
			get { return Hashtable.Count; }
		}

		public static TDict Cast(TAny t)
		{
			TDict ret = t as TDict;
			if (ret == null)
				throw new Stop(PostScriptError.typecheck, "Dictionary expected but got " + t.TypeString);
			return ret;
		}

		public void Put(TAny key, TAny value)
		{
			if (!IsWriteable())
				throw new Stop(PostScriptError.invalidaccess, "TDict.Put => dictionary is read only");
			Hashtable[key] = value;
		}

		/// <summary>
		/// A missing key raises undefined; TryGet returns null instead.
		/// </summary>
		public TAny Get(TAny key)
		{
			TAny t = TryGet(key);
			if (t == null)
				throw new Stop(PostScriptError.undefined, "key " + key.ToString() + " not found in dictionary");
			return t;
		}

		public TAny TryGet(TAny key)
		{
			return Hashtable[key] as TAny;
		}

		public override void Exec(ExecutionContext ps)
		{
			ps.PushOpClone(this);
		}

		public override object Clone()
		{
			TDict t = new TDict();
			CopyTo(t);
			return t;
		}

		public override bool Equals(object obj)
		{
			TDict d = obj as TDict;
			return d != null && ReferenceEquals(d.CompositeData, CompositeData);
		}

		public override int GetHashCode()
		{
			return vmindex;
		}

		public override string ToString()
		{
			return "-dict-";
		}

		public override string TypeString
		{
			get { return "dicttype"; }
		}
	}
}
