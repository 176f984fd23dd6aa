namespace DALVEREX.Genamo
{
	/// <summary>
	/// Three values kept together.
	/// </summary>
	public class Tripple<T1, T2, T3>
	{
		public T1 First;
		public T2 Second;
		public T3 Third;

		public Tripple()
		{
		}

		public Tripple(T1 t1, T2 t2, T3 t3)
		{
			First = t1;
			Second = t2;
			Third = t3;
		}
	}
}
