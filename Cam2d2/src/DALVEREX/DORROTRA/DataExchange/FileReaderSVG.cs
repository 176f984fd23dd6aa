/*
 * Imports SVG and SVGZ files by loading an SvgDocument and rendering it into SvgCadRenderTarget.
 * The target turns filled paths into solid hatches, stroked paths into poly entities and images
 * into image entities. It keeps stacks of transforms and clip regions that the renderer pushes and
 * pops. Each path is transformed by the top matrix, flattened into polys and intersected with the
 * top clip through Clipper2. Colours are stored as negated RGB, and a colour close to the
 * background gradient top is lightened or darkened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DataExchange.SVG;
using System.Drawing;
using System.Windows.Forms;
using Clipper2Lib;
using System.IO.Compression;

namespace DALVEREX.DORROTRA.DataExchange
{
	class FileReaderSVG : IFileReader
	{
		public Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}

		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat("Scalable Vector Graphics (*.SVG)", "*.svg", typeof(FileReaderSVG)));
			datas.Add(new DrawingFormat("Compressed SVG-files (*.SVGZ)", "*.svgz", typeof(FileReaderSVG)));
		}

		public void ReadStream(Stream stream, Drawing drawing, LinkListNode<BlockDefinition> rootblock,
							   ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
		{
			SvgDocument document;
			if (FigureIfCompressedSvg(stream))
			{
				// leaveOpen keeps the caller's stream open when the GZip stream is disposed.
				using (GZipStream stmSvg = new GZipStream(stream, CompressionMode.Decompress, leaveOpen: true))
				{
					document = SvgDocument.Load(stmSvg);
				}
			}
			else
			{
				document = SvgDocument.Load(stream);
			}
			inspt = null;
			var target = new SvgCadRenderTarget(drawing);
			// SVG lengths are resolved at 96 pixels per inch.
			var ctx = new SvgContext(document, target, pixelsPerInch: 96.0, textData:new SvgTextData());
			document.Render(target, ctx);
		}

		/// <summary>
		/// Only a FileStream whose name ends in ".SVGZ" is treated as compressed. Any other stream
		/// is read as plain SVG.
		/// </summary>
		private bool FigureIfCompressedSvg(Stream stream)
		{
			if(stream is FileStream fs)
			{
				return fs.Name.ToUpperInvariant().EndsWith(".SVGZ");
			}
			return false;
		}
	}
	public class SvgCadRenderTarget : SvgTarget
	{
		private Drawing drawing;
		/// <summary>
		/// Tolerance passed to the Bezier flattening in PathToRegion.
		/// </summary>
		private double flattenTol = 0.01;
		public SvgCadRenderTarget(Drawing drawing)
		{
			this.drawing = drawing;
		}
		/// <summary>
		/// The top of the stack is the intersection of all clips pushed so far, so only the top is
		/// ever tested.
		/// </summary>
		Stack<Region2d> clipStack = new Stack<Region2d>();
		public override void PushClip(SvgPathGeometry clip)
		{
			Region2d reg1 = PathToRegion(clip);
			if (clipStack.Count > 0)
			{
				var cprev = clipStack.Peek();
				Region2d reg = BooleanIntersect(cprev, reg1, false /* clip is closed poly */);
				clipStack.Push(reg);
			}
			else
			{
				clipStack.Push(reg1);
			}
		}

		public override void PopClip()
		{
			clipStack.Pop();
		}

		Stack<Matrix2d> transStack = new Stack<Matrix2d>();
		public override void PushTransform(Matrix2d tr, bool multiply = true)
		{
			if (multiply)
			{
				// The new matrix is composed with the current top. With an empty stack, Transform
				// supplies new Matrix2d() instead.
				Matrix2d trans = tr * Transform;
				transStack.Push(trans);
			}
			else
			{
				transStack.Push(tr);
			}
		}

		public override void PopTransform()
		{
			transStack.Pop();
		}

		public override Matrix2d Transform
		{
			get
			{
				if(transStack.Count == 0)
				{
					return new Matrix2d();
				}
				else
				{
					return transStack.Peek();
				}
			}
		}

		/// <summary>
		/// Each poly with at least two nodes becomes a closed subpath of straight lines.
		/// </summary>
		private SvgPathGeometry PolyPolygonToPath(Region2d pp)
		{
			SvgPathGeometry spg = new SvgPathGeometry();
			foreach(var pl in pp)
			{
				if(pl.NodeCount > 1)
				{
					bool first = true;
					foreach(var p in pl.Points)
					{
						if(first)
						{
							spg.MoveTo(p.X, p.Y);
							first = false;
						}
						else
						{
							spg.LineTo(p.X, p.Y);
						}
					}
					spg.Close();
				}
			}
			return spg;
		}

		public override void FillPath(SvgPathGeometry path, SvgColor color, double opacity = 1)
		{
			// Opacity is mapped to 0–255, and values below 200 are halved. For example, 0.5 gives
			// 127, then 63, so the hatch gets 63/255, about 0.25. Values of 253 and above leave
			// Opacity unset.
			int opa = (int)Turtle.MathUtil.Clamp(opacity * 255.0, 0.0, 255.0);
			if (opa < 200) opa >>= 1;
			if (opa < 1) return;
			Region2d reg = PathToClippedPolyPolygon(path, false);
			if (reg.Count > 0)
			{
				// A fill of None adds nothing, although the clipping has already been done.
				if (color != SvgColor.None)
				{
					var ent = new EntityHatch(reg, HatchStyle.Solid, 0.0, 5.0, Point2d.Origo);
					ent.Color = ColorToNegRGB(ColorUtil.RGBToColor(color.RGB));
					if (opa < 253) ent.Opacity = opa / 255.0;
					drawing.AddEntity(ent);
				}
			}
		}

		/// <summary>
		/// If the colour lies within 0.1 of the background gradient top, measured as distance in
		/// unit RGB, it is darkened on a light background and lightened on a dark one. The result
		/// is the negated packed RGB, so pure red gives -16711680.
		/// </summary>
		private int ColorToNegRGB(Color c)
		{
			int rgb = CoreAPI.SystemVariables.RGBGradientTop;
			double r0 = ((rgb >> 16) & 255) / 255.0;
			double g0 = ((rgb >> 8) & 255) / 255.0;
			double b0 = ((rgb) & 255) / 255.0;

			double r = c.R / 255.0;
			double g = c.G / 255.0;
			double b = c.B / 255.0;

			double dr = r0 - r;
			double dg = g0 - g;
			double db = b0 - b;

			double colmingap = 0.1;

			if(Math.Sqrt(dr*dr + dg*dg + db*db) < colmingap)
			{
				if(ColorUtil.IsLightColor(rgb))
				{
					c = ControlPaint.Dark(c);
				}
				else
				{
					c = ControlPaint.Light(c);
				}
			}
			int p = -((c.R << 16) + (c.G << 8) + c.B);
			return p;
		}

		private Region2d PathToClippedPolyPolygon(SvgPathGeometry path, bool forStroke)
		{
			Region2d from = PathToRegion(path);
			if (clipStack.Count > 0)
			{
				var clip = this.clipStack.Peek();
				// For strokes the path is an open subject, so lines are cut by the clip rather
				// than filled as areas.
				return BooleanIntersect(clip, from, forStroke);
			}
			else
			{
				return from;
			}
		}

		public override void StrokePath(SvgPathGeometry path, SvgColor color, double opacity = 1)
		{
			int opa = (int)Turtle.MathUtil.Clamp(opacity * 255.0, 0.0, 255.0);
			if (opa < 1) return;

			Region2d ppoly = PathToClippedPolyPolygon(path, true /* forStroke */);
			if (color != SvgColor.None)
			{
				foreach (Poly2d pl in ppoly)
				{
					var ent = new EntityPoly(pl);
					ent.Color = ColorToNegRGB(ColorUtil.RGBToColor(color.RGB));
					if (opa < 253) ent.Opacity = opa/255.0;
					drawing.AddEntity(ent);
				}
			}
		}


		/// <summary>
		/// The path is transformed first. Each command then uses its own number of points: MoveTo
		/// and LineTo use 1, QuadricTo uses 2, CubicTo uses 3 and Close uses none. Subpaths with
		/// fewer than two nodes are dropped, and a null path gives null.
		/// </summary>
		private Region2d PathToRegion(SvgPathGeometry path)
		{
			if(path == null)
			{
				return null;
			}
			var geom = this.Transform;
			int pindex = 0;
			Poly2d current = new Poly2d();
			Region2d res = new Region2d();
			Point2d cpt = Point2d.Origo;
			path = path.GetTransformed(geom);
			for (int n = 0; n < path.Commands.Count; n++)
			{
				var cmd = path.Commands[n];
				switch(cmd)
				{
					case SvgPathCommand.MoveTo:
						// Put current to res
						if(current.NodeCount > 1)
						{
							res.Add(current);
							current = new Poly2d();
						}
						// MoveTo only sets the pen. The point becomes a node when the next drawing
						// command adds it.
						cpt = path.Points[pindex++];
						break;
					case SvgPathCommand.LineTo:
						if (current.NodeCount == 0)
						{
							current.Add(cpt);
						}
						cpt = path.Points[pindex++];
						current.Add(cpt);
						break;
					case SvgPathCommand.CubicTo: {
							var p1 = path.Points[pindex++];
							var p2 = path.Points[pindex++];
							var pe = path.Points[pindex++];
							var b = new Bezier2d(cpt, p1, p2, pe);
							var fp = b.Flatten(flattenTol);
							if (current.NodeCount == 0)
							{
								current.Add(cpt);
							}
							// The first flattened point is skipped because it equals cpt, which is
							// already in the poly.
							for (int i=1; i<fp.NodeCount; i++)
							{
								current.Add(fp[i]);
							}
							cpt = pe;
						}
						break;
					case SvgPathCommand.QuadricTo: {
							var p1 = path.Points[pindex++];
							var pe = path.Points[pindex++];
							var b = new QuadraticBezier2d(cpt, p1, pe);
							var fp = b.Flatten(flattenTol);
							if (current.NodeCount == 0)
							{
								current.Add(cpt);
							}
							for (int i = 1; i < fp.NodeCount; i++)
							{
								current.Add(fp[i]);
							}
							cpt = pe;
						}
						break;
					case SvgPathCommand.Close:
						current.Closed = true;
						// A command after Z starts a new subpath at the start of this one.
						if (current.NodeCount > 1)
						{
							cpt = current.Start;
							res.Add(current);
							current = new Poly2d();
						}
						break;
				}
			}
			if(current.NodeCount > 1)
			{
				res.Add(current);
			}
			return res;
		}

		public Region2d BooleanIntersect(Region2d clip, Region2d subject, bool openSubject)
		{
			// The 7 is the decimal precision that ClipperD keeps when rounding coordinates.
			Clipper2Lib.ClipperD c = new ClipperD(7);
			Clipper2Lib.PathsD cl = ToClipperPaths(clip);
			c.AddClip(cl);

			Clipper2Lib.PathsD sp = ToClipperPaths(subject);
			if (openSubject)
			{
				c.AddOpenSubject(sp);
			}
			else
			{
				c.AddSubject(sp);
			}

			Clipper2Lib.PathsD closed = new PathsD(0);
			Clipper2Lib.PathsD open = new PathsD(0);

			// Both paths use the NonZero fill rule. A failed Execute throws instead of returning a
			// partial result.
			if (c.Execute(Clipper2Lib.ClipType.Intersection, Clipper2Lib.FillRule.NonZero, closed, open))
			{
				return FromClipperPaths(closed, open);
			}
			else
			{
				throw new Exception("ClipError");
			}
		}

		internal Clipper2Lib.PathsD ToClipperPaths(Region2d reg)
		{
			var res = new Clipper2Lib.PathsD(Math.Max(1, reg.Count));
			foreach(var pl in reg)
			{
				var pd = ToClipperPath(pl);
				res.Add(pd);
			}
			return res;
		}

		internal Clipper2Lib.PathD ToClipperPath(Poly2d ply)
		{
			var res = new PathD(ply.NodeCount);
			foreach(var p in ply.Points)
			{
				res.Add(new Clipper2Lib.PointD(p.X, p.Y));
			}
			// For a closed poly the start point is repeated as an explicit end point.
			if(ply.Closed)
			{
				var x = ply.Start.X;
				var y = ply.Start.Y;
				
				res.Add(new Clipper2Lib.PointD(x, y));
			}
			return res;
		}

		internal static Region2d FromClipperPaths(Clipper2Lib.PathsD closed, Clipper2Lib.PathsD open)
		{
			Region2d res = new Region2d();
			foreach(var pt in closed)
			{
				Poly2d pl = new Poly2d();
				foreach(var p in pt)
				{
					pl.Add(p.x, p.y);
				}
				pl.Closed = true;
				res.Add(pl);
			}
			foreach(var pt in open)
			{
				Poly2d pl = new Poly2d();
				foreach(var p in pt)
				{
					pl.Add(p.x, p.y);
				}
				// Clipper's open results are passed to TryClose with a tolerance of 0.000001,
				// while closed results are marked closed outright.
				pl.TryClose(0.000001);
				res.Add(pl);
			}
			return res;
		}

		public override void InsertBitmap(MemoryStream stream, double x, double y, double width, double height)
		{
			using (Turtle.Painter painter = CoreAPI.GFX.CreateDisplayPainter())
			{
				Turtle.Picture bitmap = painter.CreatePictureFromStream(stream);
				EntityImage res = new EntityImage(bitmap, x, y, 0.0, 1.0, 1.0);
				// The image is placed at (x, y) at one unit per pixel. This matrix shifts it by
				// its pixel height, then scales it about (x, y) to width by height with Y negated
				// to match SVG's downward y axis. For example, 100 pixels into a width of 50
				// scales by 0.5. The current SVG transform is applied after that.
				Matrix2d tr = Matrix2d.CreateTranslation(0, -bitmap.Height) * Matrix2d.CreateScaling(width / bitmap.Width, -height / bitmap.Height, new Point2d(x, y));
				res.Transform(tr * this.Transform);
				drawing.AddEntity(res);
			}
		}
	}
}
