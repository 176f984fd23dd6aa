/*
 * Declares the piping module's static Load entry point.
 */
namespace DORROTRA.Piping
{
	internal class ModuleBoot
	{
        public static void Load()
		{
		}
	}
}
