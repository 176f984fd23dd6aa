using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALVEREX.DORROTRA.DataExchange
{
	public class FileReaderSKYM : IFileReader
	{
		public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock,
							   ref Extents2d viewextents, out Point2d inspt, bool readvariables)
		{
			inspt = Point2d.Origo;
			string content;
			using(var sr = new StreamReader(stream))
			{
				content = sr.ReadToEnd();
			}
			var sf = JsonConvert.DeserializeObject<SkyMakerFile>(content);
			
			foreach(var line in sf.elements.lines)
			{
				// Node indexes are zero-based positions in the nodes array; an index out of range
				// throws.
				double x0 = sf.nodes[line.a].x;
				double y0 = sf.nodes[line.a].y;
				double x1 = sf.nodes[line.b].x;
				double y1 = sf.nodes[line.b].y;
				target.AddEntity(rootblock, new EntityLine(x0, y0, x1, y1));
			}
			foreach(var curve in sf.elements.curves)
			{
				double x0 = sf.nodes[curve.a].x;
				double y0 = sf.nodes[curve.a].y;
				double x1 = sf.nodes[curve.b].x;
				double y1 = sf.nodes[curve.b].y;
				var e2 = CalcEllipseParameters(new Point2d(x0, y0), new Point2d(x1, y1), curve.r1, curve.r2, curve.w);
				target.AddEntity(rootblock, new EntityEllipse(e2));
            }
			
		}
		
		private Ellipse2d CalcEllipseParameters(Point2d p1, Point2d p2, double r1, double r2, double w)
		{
			var vc = p2 - p1;
			double c = vc.Length;
			// This is the law of cosines, giving the angle between the two radii at the far
			// vertex.
			double beta = Math.Acos(-(c*c-r1*r1-r2*r2)/(2 * r1 * r2));
			double horg = 0.0;
			// At a cosine of 1 or -1 or past it (the centre on the chord's line, as for a half
			// circle), the angle is 0 or a half turn, as Acos gives at the ends, not NaN.
			double horgval = -(r2*r2 - c*c - r1*r1) / (2 * c * r1);
			if(horgval <= -1 || horgval >= 1)
			{
				horg = horgval >= 1 ? 0.0 : Math.PI;
			}
			else
			{
				horg = Math.Acos(horgval);
			}
			var eo = new Vector2d(vc);
			eo.Rotate(-horg);
			eo.Length = r1;
			var org = p1 + eo;
			var eh = -w;
			var sh = eh - beta;
			var v0 = p1 - org;
			var v1 = p2 - org;
			// rv0 and rv1 are the end vectors turned so that v0 lies on the X axis: rang is the
			// clockwise turn from v0 to it (and the ellipse's rotation).
			var rang = v0.AngleCW(Vector2d.XAxis);
			Vector2d rv0 = new Vector2d(v0);
			Vector2d rv1 = new Vector2d(v1);
			rv0.Rotate(-rang);
			rv1.Rotate(-rang);
			double er2 = r2;
			if(Math.Abs(sh)<(0.5*Math.PI))
			{
				// This solves the axis-aligned ellipse x²/a²+y²/b²=1 through both end points for
				// b.
				er2 = Math.Sqrt(Math.Abs(((rv0.x*rv0.x*rv1.y*rv1.y-
					rv0.y*rv0.y*rv1.x*rv1.x) / (rv0.x*rv0.x-rv1.x*rv1.x))));
			}
			double er1 = r1;
			if(Math.Abs(eh)>0.0)
			{
				// With b known, a comes from the first end point.
				er1 = Math.Sqrt((rv0.x*rv0.x)*er2*er2/(er2*er2-rv0.y*rv0.y));
			}
			
			
			return new Ellipse2d(org, er1, er2, rang, sh, eh);
		}
		
		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat("Sky Maker (*.SKM)", "*.skm", typeof(FileReaderSKYM)));
		}
		
		public Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}
		
		public class SkyMakerFile
		{
			public Element elements;
			public Node[] nodes;
			public class Line
			{
				public int a;
				public int b;
			}
			public class Curve
			{
				public int a;
				public int b;
				public double r1;
				public double r2;
				public double w;
			}
			public class Node
			{
				public double x;
				public double y;
			}
			public class Element
			{
				public Line[] lines;
				public Curve[] curves;
			}
		}
	}
}
