namespace DALVEREX.Genamo
{
	public class Pair<T1, T2>
	{
		public T1 First;
		public T2 Second;

		public Pair ()
		{
		}

		public Pair (T1 t1, T2 t2)
		{
			First = t1;
			Second = t2;
		}

		public override bool Equals (object obj)
		{
			Pair<T1, T2> p = obj as Pair<T1, T2>;
			if (p == null)
				return false;
			return p.First.Equals (First) && p.Second.Equals (Second);
		}

		/// <summary>
		/// Uses only First. Pairs that are equal share a hash because they have equal First values;
		/// pairs with equal First values all collide.
		/// </summary>
		public override int GetHashCode ()
		{
			return First.GetHashCode ();
		}

		public override string ToString ()
		{
			return First.ToString () + ", " + Second.ToString ();
		}
	}
}
