/*
 * Serializable tool travel directions; LeftToRight is 0 and the default.
 */
using System;

namespace Cam2d2
{
	[Serializable]
	public enum ToolDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom
	}
}
