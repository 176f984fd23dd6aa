/*
 * Abstract base for PostScript integers and reals. Cast raises typecheck for non-numbers. Equality
 * compares RealValue within 0.000001, so an int 2 equals a real 2.0000001, and the hash is built
 * from RealValue rounded to six decimals.
 */
using System;

namespace PSN
{
	public abstract class TNumber : TAny
	{
		public abstract double RealValue {  get; set;  }
		public abstract int IntValue { get; }
		public abstract bool IsReal();

		public new static TNumber Cast(TAny t)
		{
			TNumber ret = t as TNumber;
			if (!(t is TNumber)){
				throw new Stop(PostScriptError.typecheck, "Number expected but got " + t.TypeString);
			}
			return ret;
		}
		public override int GetHashCode()
		{
			// throws away anything after 6 decimal places
			return Math.Round(RealValue,6).GetHashCode();
		}
		public override bool Equals(object obj)
		{
			TNumber other = obj as TNumber;
			if (other != null)
			{
				// throws away anything after 6 decimal places
				if (Math.Abs(RealValue - other.RealValue) < 0.000001) return true;
			}
			return false;
		}
	}

}
