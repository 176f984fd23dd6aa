/*
 * Head0 to Head270 have the values 0 to 3, not their angles.
 */
namespace Cam2d2.Sim3d2
{
	public enum HeadConstruction
	{
		Head0,
		Head90,
		Head180,
		Head270
	}
}
