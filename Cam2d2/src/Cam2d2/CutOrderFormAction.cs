/*
 * Cut order form actions; None is 0 and AddStartRapids is last at 12.
 */
namespace Cam2d2
{
	public enum CutOrderFormAction
	{
		None,
		AddCuttings,
		AddRapids,
		RedefineRapid,
		Resort,
		Detach,
		TipupAvoidance,
		Done,
		Cancel,
		BoxRapids,
		Stop,
		ZeroPoint,
		AddStartRapids
	}
}
