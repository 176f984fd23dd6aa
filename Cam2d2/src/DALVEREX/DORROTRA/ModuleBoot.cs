/*
 * Provides an empty static Load entry point; calling it does nothing.
 */
using System.Runtime;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class ModuleBoot
	{
        public static void Load()
        {
        }
    }
}
