/*
 * A click callback that takes no arguments and returns nothing.
 */
using System.Runtime.CompilerServices;

namespace Cam2d2
{
	public delegate void OnClickHandler();
}
