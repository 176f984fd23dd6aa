using DALVEREX.Genamo;

namespace PSN
{
	/// <summary>
	/// The graphic state of an execution context. The path is kept in device space: points are
	/// transformed by the ctm as they are added, and CurrentPoint maps the last one back to user
	/// space.
	/// </summary>
	public class GraphicState
	{
		internal Device device;
		internal Matrix2d ctm;
		internal Path path = new Path();

		internal double flat = 1.0;
		internal double linewidth = 1.0;
		internal int linecap;
		internal int linejoin;
		internal double miterlimit = 10;
		internal TArray dashpattern;
		internal double dashoffset;

		internal ColorSpace currentcolorspace = ColorSpace.DeviceGray;
		internal double currentgray;
		internal double currentred;
		internal double currentgreen;
		internal double currentblue;

		internal TArray currenttransfer;
		internal TArray spotfunction;
		internal double screenangle = 45;
		internal double screenfrequency = 60;
		internal bool strokeadjust;

		FontDecoder fontdecoder;
		int savelevel;

		/// <summary>
		/// savelevel tags the state for restore; gsave passes -1, which marks states grestore pops.
		/// </summary>
		public GraphicState(ExecutionContext ps, Device dev, int savelevel)
		{
			device = dev;
			this.savelevel = savelevel;
			ctm = new Matrix2d(dev.DefaultMatrix);
			dashpattern = new TArray(ps.LocalMemory, 0, true);
			currenttransfer = new TArray(ps.LocalMemory, 0, false);
			spotfunction = new TArray(ps.LocalMemory, 0, false);
		}

		public int SaveLevel
		{
			get { return savelevel; }
			set { savelevel = value; }
		}

		public FontDecoder FontDecoder
		{
			get { return fontdecoder; }
			set { fontdecoder = value; }
		}

		/// <summary>
		/// Copies every setting and a copy of the path; the save level stays with each state.
		/// </summary>
		public void CopyTo(GraphicState gs)
		{
			gs.device = device;
			gs.ctm = new Matrix2d(ctm);
			gs.path = new Path(path);
			gs.flat = flat;
			gs.linewidth = linewidth;
			gs.linecap = linecap;
			gs.linejoin = linejoin;
			gs.miterlimit = miterlimit;
			gs.dashpattern = dashpattern;
			gs.dashoffset = dashoffset;
			gs.currentcolorspace = currentcolorspace;
			gs.currentgray = currentgray;
			gs.currentred = currentred;
			gs.currentgreen = currentgreen;
			gs.currentblue = currentblue;
			gs.currenttransfer = currenttransfer;
			gs.spotfunction = spotfunction;
			gs.screenangle = screenangle;
			gs.screenfrequency = screenfrequency;
			gs.strokeadjust = strokeadjust;
			gs.fontdecoder = fontdecoder;
		}

		public void NewPath()
		{
			path.Clear();
		}

		public bool HasCurrentPoint()
		{
			return path.SubPaths.Count > 0 && path.CurrentSubPath.Points.Count > 0;
		}

		/// <summary>
		/// The current point in user space; nocurrentpoint when the path is empty.
		/// </summary>
		public Point2d CurrentPoint
		{
			get
			{
				PathPoint p = path.CurrentPoint;
				if (!ctm.IsInvertible)
					throw new Stop(PostScriptError.undefinedresult, "currentpoint => non invertible matrix");
				Point2d res = new Point2d(p.x, p.y);
				res.Transform(ctm.Inverse);
				return res;
			}
		}

		Point2d ToDevice(double x, double y)
		{
			Point2d p = new Point2d(x, y);
			p.Transform(ctm);
			return p;
		}

		public void MoveTo(double x, double y)
		{
			path.MoveTo(ToDevice(x, y));
		}

		public void LineTo(double x, double y)
		{
			path.LineTo(ToDevice(x, y));
		}

		public void RMoveTo(double dx, double dy)
		{
			Point2d cp = CurrentPoint;
			MoveTo(cp.x + dx, cp.y + dy);
		}

		public void RLineTo(double dx, double dy)
		{
			Point2d cp = CurrentPoint;
			LineTo(cp.x + dx, cp.y + dy);
		}

		public void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			path.CurveTo(ToDevice(x1, y1), ToDevice(x2, y2), ToDevice(x3, y3));
		}

		public void RCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			Point2d cp = CurrentPoint;
			CurveTo(cp.x + x1, cp.y + y1, cp.x + x2, cp.y + y2, cp.x + x3, cp.y + y3);
		}

		/// <summary>
		/// Closes the current subpath. With movetostart (the closepath operator) the current point
		/// goes back to the subpath start; Type 1 charstrings pass false and keep it where it is.
		/// </summary>
		public void ClosePath(bool movetostart)
		{
			Point2d start = path.ClosePath();
			if (start != null && movetostart)
				path.MoveTo(new Point2d(start.x, start.y));
		}

		/// <summary>
		/// The current color as red, green and blue in 0..1, whatever the color space.
		/// </summary>
		public void GetRealColor(ExecutionContext ps, out double r, out double g, out double b)
		{
			if (currentcolorspace == ColorSpace.DeviceGray)
			{
				r = g = b = currentgray;
			}
			else
			{
				r = currentred;
				g = currentgreen;
				b = currentblue;
			}
		}
	}
}
