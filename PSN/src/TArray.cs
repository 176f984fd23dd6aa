/*
 * PostScript array object that views a window of a shared element array. index is the offset into
 * the stored elements and length is the visible count, so Get and Put check against length and
 * then add index. SubArray and Clone share storage and change only the window, so a Put through
 * one copy shows in every copy. Exec either pushes the array or runs it as a procedure.
 */
using System.Text;

namespace PSN
{
	/// <summary>
	/// Arrays and procedures. The elements sit in a VirtualMemory slot; a copy (dup, a subarray)
	/// shares them and differs only in its window (index and length) and attributes.
	/// </summary>
	public class TArray : TComposite
	{
		int index;
		int length;

		public TArray(VirtualMemory where, int len, bool literal)
		{
			TAny[] data = new TAny[len];
			// Every slot starts as TNull.Instance, so a new array never holds a null reference.
			for (int i = 0; i < len; i++) data[i] = TNull.Instance;
			Literal = literal;
			RegisterCompositeData(where, data);
			index = 0;
			length = len;
		}

		TArray() { }

		public TAny[] RawArray
		{
			get { return (TAny[])this.CompositeData; }
		}

		public int Length
		{
			get { return length; }
		}

		public static TArray Cast(TAny t)
		{
			TArray ret = t as TArray;
			if (ret == null)
				throw new Stop(PostScriptError.typecheck, "Array expected but got " + t.TypeString);
			return ret;
		}

		public TAny Get(int idx)
		{
			if (idx < 0 || idx >= length)
				throw new Stop(PostScriptError.rangecheck, "TArray.Get => index out of bounds");
			// Example: for a.SubArray(2, 3), Get(0) reads RawArray[2], and Get(3) fails the range
			// check.
			return RawArray[index + idx];
		}

		public TAny Get(TAny key)
		{
			TInt idx = key as TInt;
			if (idx == null)
				throw new Stop(PostScriptError.typecheck, "TArray.Get => integer index expected but got " + key.TypeString);
			return Get(idx.IntValue);
		}

		public void Put(int idx, TAny value)
		{
			// Access is checked before the index, so a read-only array reports invalidaccess even
			// for a bad index.
			if (!IsWriteable())
				throw new Stop(PostScriptError.invalidaccess, "TArray.Put => array is read only");
			if (idx < 0 || idx >= length)
				throw new Stop(PostScriptError.rangecheck, "TArray.Put => index out of bounds");
			RawArray[index + idx] = value;
		}

		public void Put(TAny key, TAny value)
		{
			TInt idx = key as TInt;
			if (idx == null)
				throw new Stop(PostScriptError.typecheck, "TArray.Put => integer index expected but got " + key.TypeString);
			Put(idx.IntValue, value);
		}

		public TArray SubArray(int start, int sublength)
		{
			// start may equal length when sublength is 0, which gives an empty window.
			if (start < 0 || sublength < 0 || start + sublength > length)
				throw new Stop(PostScriptError.rangecheck, "TArray.SubArray => array limit out of bounds");
			TArray t = this.Clone() as TArray;
			t.index = index + start;
			t.length = sublength;
			return t;
		}

		/// <summary>
		/// A literal array pushes itself. A procedure runs its elements in order: a procedure
		/// inside it is pushed, not run, everything else is executed.
		/// </summary>
		public override void Exec(ExecutionContext ps)
		{
			if (Literal)
			{
				ps.PushOpClone(this);
				return;
			}
			// PushExec and PopExec bracket the run of this procedure's elements.
			ps.PushExec(this);
			for (int i = 0; i < length; i++)
			{
				TAny t = Get(i);
				// A nested array is pushed whether or not it is literal, so a procedure inside a
				// procedure stays data until something runs it.
				if (t is TArray)
					ps.PushOp(t);
				else
					t.Exec(ps);
			}
			ps.PopExec();
		}

		public override object Clone()
		{
			TArray t = new TArray();
			CopyTo(t);
			t.index = index;
			t.length = length;
			return t;
		}

		public override bool Equals(object obj)
		{
			TArray a = obj as TArray;
			// Equality is by identity, not contents: two arrays are equal only when they share
			// storage and have the same window.
			return a != null && ReferenceEquals(a.CompositeData, CompositeData) && a.index == index && a.length == length;
		}

		public override int GetHashCode()
		{
			return vmindex ^ index;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(Literal ? "[" : "{");
			for (int i = 0; i < length; i++)
			{
				if (i > 0) sb.Append(' ');
				sb.Append(Get(i).ToString());
			}
			sb.Append(Literal ? "]" : "}");
			return sb.ToString();
		}

		public override string TypeString
		{
			get { return "arraytype"; }
		}
	}
}
