/*
 * Head axis identifiers numbered None 0 through Rotation1 10.
 */
using System.Runtime.CompilerServices;

namespace Cam2d2
{
	public enum HeadAxis
	{
		None,
		Major,
		Minor1,
		Minor2,
		Minor3,
		Minor4,
		Minor5,
		Minor6,
		SubMinor,
		Linear1,
		Rotation1
	}
}
