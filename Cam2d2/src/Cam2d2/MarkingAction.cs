/*
 * Marking choices: Multi, which is 0 and the default, or Single, which is 1.
 */
using System;

namespace Cam2d2
{
	public enum MarkingAction
	{
		Multi,
		Single
	}
}
