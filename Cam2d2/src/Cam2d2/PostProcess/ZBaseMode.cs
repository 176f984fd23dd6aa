/*
 * Z base references: OnTable 0, MaterialThickness 1 and MaximumZ 2.
 */
namespace Cam2d2.PostProcess
{
	public enum ZBaseMode
	{
		OnTable,
		MaterialThickness,
		MaximumZ
	}
}
