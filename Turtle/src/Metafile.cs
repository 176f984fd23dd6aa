/*
 * Types for passing geometry and drawing options between callers and a Painter. The delegates hand
 * arcs, Bezier curves, flattened path steps and lines to callback code one piece at a time. The
 * enums carry mark shapes, hit-test modes and playback options, and IMetafileRecord is the single
 * call through which a record is replayed onto a Painter under those options.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security;

namespace Turtle {
	public delegate void ArcCallback (double x0, double y0, double x1, double y1, double bulge);

	public delegate void BezierCallback (double x1, double y1,
									double x2, double y2,
									double x3, double y3,
									double x4, double y4);

	public delegate void FlattenCallback (double x, double y, FlattenPathOp op);

	public delegate void LineCallback (double x0, double y0, double x1, double y1);

	/// <summary>
	/// FlattenCallback receives one of these per point: MoveTo starts a subpath, LineTo extends it,
	/// and Close ends it.
	/// </summary>
	public enum FlattenPathOp {
		MoveTo,
		LineTo,
		Close,
	}

	/// <summary>
	/// Each base mark has its own bit (1 through 1 &lt;&lt; 27), so marks combine with |; Asterisk
	/// is 2 | 4 = 6 and BallCross is 32 | 2 = 34. Aliases share values, so Enum.ToString may print
	/// either name.
	/// </summary>
	[Flags]
	public enum MarkType {
		None = 0,
		LargeCross = 1 << 0,
		Cross = 1 << 1,
		DiagonalCross = 1 << 2,
		Slit = 1 << 3,
		Pixel = 1 << 4,
		Circle = 1 << 5,
		Triangle = 1 << 6,
		Diamond = 1 << 7,
		Rectangle = 1 << 8,
		FilledRectangle = 1 << 9,
		Roof = 1 << 10,
		Floor = 1 << 11,
		Perpendicular = 1 << 12,
		Ellipsis = 1 << 13,
		SquareCorners = 1 << 14,
		LShapedCorners = 1 << 15,
		TriangleMidpoint = 1 << 16,
		NSEWMidpoints = 1 << 17,
		DiamondMidpoint = 1 << 18,
		Diagonals = 1 << 19,
		CircleCorners = 1 << 20,
		CrossCenter = 1 << 21,
		SquareMidpoints = 1 << 22,
		HalfCircleWithCorner = 1 << 23,
		WarningMark = 1 << 24,
		Annulus = 1 << 25,
		Star5 = 1 << 26,
		Star6 = 1 << 27,
		// The names the CAD files use for the plain marks.
		Nothing = None,
		Dot = Pixel,
		Plus = Cross,
		x = DiagonalCross,
		Square = Rectangle,
		// The names the CAM module uses.
		Box = Rectangle,
		Star = Star5,
		Circle2 = Annulus,
		Asterisk = Cross | DiagonalCross,
		BallCross = Circle | Cross,
	}

	public enum HitTestMode {
		CrossingBox,
		WindowBox,
		CrossingPoly,
		WindowPoly,
		Fence,
		BoundBox,
		Crossing,
		Window,
	}

	/// <summary>
	/// Flags combine with |; Ghost is 1 | 2 = 3, and a test such as (flags &amp; NoColorChange) !=
	/// 0 also holds for Ghost.
	/// </summary>
	[Flags]
	public enum MetafilePlayFlags {
		None = 0,
		NoColorChange = 1 << 0,
		NoOpacityChange = 1 << 1,
		NoLineStyleChange = 1 << 2,
		NoFillStyleChange = 1 << 3,
		/// <summary>Plays in the target's color and opacity (a ghost or selected preview).</summary>
		Ghost = NoColorChange | NoOpacityChange,
	}

	/// <summary>
	/// A record gets both the painter to draw on and the flags, so a single record can be replayed
	/// in different styles.
	/// </summary>
	internal interface IMetafileRecord {
		void Play(Painter target, MetafilePlayFlags flags);
	}
}
