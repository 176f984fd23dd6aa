using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// A rapid of a part's toolpath that the Break Toolpath command can pick: its path in world
	/// space, the operation index where the toolpath splits, and whether the operation at that
	/// index (a PrepRapid) is dropped.
	/// </summary>
	internal class RapidDef
	{
		public Poly2d Geom;
		public int Index;
		public bool Remove;

		public RapidDef(Poly2d geom, int index, bool remove)
		{
			Geom = geom;
			Index = index;
			Remove = remove;
		}
	}
}
