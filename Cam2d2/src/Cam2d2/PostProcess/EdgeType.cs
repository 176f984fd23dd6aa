/*
 * Edge types: External -1, Open 0 (the default) and Internal 1.
 */
namespace Cam2d2.PostProcess
{
	public enum EdgeType
	{
		External = -1,
		Open,
		Internal
	}
}
