/*
 * Holds a PostScript integer as a literal number; executing it pushes a clone, and both text forms
 * use the invariant culture so output does not depend on the locale.
 */
using System.Globalization;

namespace PSN
{
	public class TInt : TNumber
	{
		int val;

		public TInt(int v)
		{
			val = v;
			Literal = true;
		}
		public override double RealValue
		{
			get { return val; }
			// Setting a real truncates toward zero, e.g. 2.7 becomes 2 and -2.7 becomes -2.
			set { val = (int)value; }
		}
		public override int IntValue
		{
			get { return val; }
		}
		public override bool IsReal()
		{
			return false;
		}
		public override void Exec(ExecutionContext ps)
		{
			ps.PushOpClone(this);
		}
		public override object Clone()
		{
			TInt t = new TInt(val);
			CopyTo(t);
			return t;
		}
		public override string ToString()
		{
			return val.ToString(CultureInfo.InvariantCulture);
		}
		public override string CVSString()
		{
			return val.ToString(CultureInfo.InvariantCulture);
		}
		public override string TypeString
		{
			get { return "integertype"; }
		}
	}
}
