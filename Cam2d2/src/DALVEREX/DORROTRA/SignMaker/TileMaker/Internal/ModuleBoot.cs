/*
 * Load is an empty entry point, so calling it has no effect.
 */
namespace DALVEREX.DORROTRA.SignMaker.TileMaker.Internal
{
	public class ModuleBoot
	{
		public static void Load()
		{
		}
	}
}
