/*
 * Wraps a PostScript boolean as a literal object: executing it pushes a clone onto the operand
 * stack, and Equals and GetHashCode use only the wrapped value, so two separate true instances
 * compare equal.
 */
namespace PSN
{
	public class TBool : TAny
	{
		bool val;

		public TBool(bool v)
		{
			val = v;
			Literal = true;
		}
		public bool Value
		{
			get { return val; }
		}
		/// <summary>
		/// Throws a typecheck Stop that names the actual type instead of returning null, so callers
		/// can use the result directly.
		/// </summary>
		public static TBool Cast(TAny t)
		{
			TBool ret = t as TBool;
			if (ret == null)
				throw new Stop(PostScriptError.typecheck, "Boolean expected but got " + t.TypeString);
			return ret;
		}
		public override void Exec(ExecutionContext ps)
		{
			ps.PushOpClone(this);
		}
		public override object Clone()
		{
			TBool t = new TBool(val);
			CopyTo(t);
			return t;
		}
		public override bool Equals(object obj)
		{
			TBool b = obj as TBool;
			return b != null && b.val == val;
		}
		public override int GetHashCode()
		{
			return val.GetHashCode();
		}
		public override string ToString()
		{
			return val ? "true" : "false";
		}
		public override string CVSString()
		{
			return ToString();
		}
		public override string TypeString
		{
			get { return "booleantype"; }
		}
	}
}
