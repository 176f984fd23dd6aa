using System.Runtime.InteropServices;

namespace Turtle
{
	/// <summary>
	/// A point inside two overlapping loops drawn the same way has winding count 2: EvenOdd leaves
	/// it empty, NonZero fills it.
	/// </summary>
	public enum FillMode
	{
		EvenOdd,
		NonZero,
	};
	public enum LineStyle
	{
		Continuous,
		Dash,
		Dot,
		DashDot,
		DashDotDot,
		Custom,
		// The names the program's callers use for the first two; None: no dash pattern.
		Solid = Continuous,
		Dashed = Dash,
		None = Continuous,
		// Dashed lines under other names (the CAD move preview, hidden lines of the sort form).
		Dash2 = Dash,
		HiddenLine = Dash,
	};
	public enum Hatch
	{
		Horizontal,
		Vertical,
		ForwardDiagonal, //backslash '\'
		BackwardDiagonal, //slash '/'
		Cross,
		DiagonalCross,
		Checkers,
	};


	public enum LineJoin
	{
		Miter,
		Bevel,
		Round,
	};
	public enum EndCap
	{
		Flat,
		Square,
		Round,
	};
	public enum FillStyle
	{
		Solid,
		Hatch,
		Pattern,
		// The outline drawn after a picture fill: plain colour again.
		Border = Solid,
	};
	/// <summary>
	/// Numbering starts at 1, so R2_WHITE is 16; the order fixes every value.
	/// </summary>
	public enum BinaryRasterOperations
	{
		R2_BLACK = 1,
		R2_NOTMERGEPEN,
		R2_MASKNOTPEN,
		R2_NOTCOPYPEN,
		R2_MASKPENNOT,
		R2_NOT,
		R2_XORPEN,
		R2_NOTMASKPEN,
		R2_MASKPEN,
		R2_NOTXORPEN,
		R2_NOP,
		R2_MERGENOTPEN,
		R2_COPYPEN,
		R2_MERGEPENNOT,
		R2_MERGEPEN,
		R2_WHITE,
	};
	/// <summary>
	/// Holds only header fields; biSize should hold the structure size, 40 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAPINFO
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}

	public delegate void FillHLineDelegate(int x1, int y, int x2);
}
