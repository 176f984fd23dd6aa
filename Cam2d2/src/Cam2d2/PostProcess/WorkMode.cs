/*
 * Work modes; None is -1, so the default is Measure at 0.
 */
namespace Cam2d2.PostProcess
{
	public enum WorkMode
	{
		None = -1,
		Measure,
		Drilling,
		Etching,
		PrePiercing,
		Cutting,
		InkjetMarking,
		SpecialMarking
	}
}
