/*
 * Holds the null object: executing a literal null pushes a fresh copy, and any two nulls compare
 * equal.
 */
namespace PSN
{
	internal class TNull : TAny
	{
    public static TNull Instance = new TNull();
		
		public override void Exec( ExecutionContext ps )
		{
			// A non-literal null does nothing when executed.
			if( Literal )
				ps.PushOpClone( this );
		}

		public override object Clone()
		{
			return new TNull();
		}
		
		public override string ToString()
		{
			return "null";
		}

		public override string TypeString
		{
			get
			{
				return "nulltype";
			}
		}

		public override bool Equals(object obj)
		{
			if( obj is TNull )
				return true;

			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
	}

}
