/*
 * Named integer color numbers for CAM drawing categories, held as internal constants in a public
 * static class. Several categories share a number, so they cannot be told apart by color value
 * alone.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace Cam2d2
{
	public static class CAMColors
	{
		internal const int RGBPart = 117;

		internal const int RGBDBPart = 173;

		internal const int RGBOtherObjects = 6;

		internal const int RGBMarking = 2;

		internal const int RGBDrilling = 231;

		internal const int RGBPartBorder = 159;

		internal const int RGBVisualBevel = 119;

		internal const int RGBRuledBevel = 157;

		/// <summary>
		/// Same number as RGBMarking, which is 2.
		/// </summary>
		internal const int RGBSelect = 2;

		internal const int RGBSheetCollar = 250;

		internal const int RGBSheetSolid = 254;

		internal const int RGBSheet = 6;

		internal const int RGBCutting = 1;

		internal const int RGBCutting5X = 20;

		internal const int RGBLead = 104;

		internal const int RGBLeadOut = 200;

		internal const int RGBGhostParts = 252;

		internal const int RGBCutOrder = 171;

		internal const int RGBRapid = 5;

		internal const int RGBLoops = 6;

		internal const int RGBInkjetCut = 51;

		/// <summary>
		/// The value 6 is shared with RGBOtherObjects, RGBSheet and RGBLoops, while RGBInkjetCut
		/// uses 51.
		/// </summary>
		internal const int RGBInkjetNoCut = 6;
	}
}
