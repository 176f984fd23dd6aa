/*
 * Imports a Windows Metafile into a Drawing by letting GDI+ enumerate its records and turning
 * drawing records into CAD entities in a given block. ReadStream stores the target drawing, block
 * and header in fields, then EnumMetaRecordCallback is called once per record in file order.
 * Create records fill a WMF-style object table, select records copy pen or brush state into
 * fields, and polygon, polyline, line and ellipse records become entities using that state.
 * Coordinates are flipped vertically and scaled to millimetres, and ellipses are flattened into
 * polylines by VectEllipse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DALVEREX.Genamo;
using System.IO;
using DALVEREX.DORROTRA.Properties;

namespace DALVEREX.DORROTRA.CAD
{
	class FileReaderWMF : IFileReader
	{
		/// <summary>
		/// Current pen and brush state, changed only by WmfSelectObject; both start transparent, so
		/// a polygon or ellipse drawn before any selection gives neither outline nor fill.
		/// </summary>
		private int brushcolor = 7;
		private int pencolor = 7;
		private bool pen_transparent = true;
		private bool brush_transparent = true;

		/// <summary>
		/// Indexed the way the metafile indexes its handles; deleted slots become null so the
		/// indices of other objects stay unchanged.
		/// </summary>
		private List<WMFObject> objects = new List<WMFObject>();
		private MetafileHeader header;
		private Drawing drawing;
		
		private double objectcnt;

		/// <summary>
		/// Current pen position in file units, set by WmfMoveTo and advanced by WmfLineTo.
		/// </summary>
		private short penx, peny;
		private LinkListNode<BlockDefinition> rootblock;

		private enum WMFObjectType
		{
			Brush,
			Font,
			Palette,
			PatternBrush,
			Pen,
			Region
		}

		private class WMFObject
		{
			public WMFObjectType	type;
			public int				rgb;
			public int				width;
			public bool				transparent;
			public WMFObject(WMFObjectType type)
			{
				this.type = type;
			}
		}

		/// <summary>
		/// Converts file units to millimetres through the header's dots per inch: 96 units at 96
		/// DPI gives 25.4.
		/// </summary>
		private double ScaleX(double orgdist)
		{
			return orgdist/header.DpiX*25.4;
		}

		private double ScaleY(double orgdist)
		{
			return orgdist/header.DpiY*25.4;
		}

		/// <summary>
		/// Flips y against the bottom of the header bounds so y points up, then scales; with Bottom
		/// 1000 and y 200 the unscaled y is 800.
		/// </summary>
		private Point2d TransformPoint(short x, short y)
		{
			double mx = x;
			double my = header.Bounds.Bottom - y;
			
			mx = ScaleX(mx);
			my = ScaleY(my);

			return new Point2d(mx, my);
		}

		/// <summary>
		/// Converts from Bytestream order (b,g,r) to .NET order (r,g,b)
		/// </summary>
		private int BGR2RGB(int bgr)
		{
			// Swaps the lowest and third bytes and drops higher bits: 0xFF8040 gives 0x4080FF.
			int b = bgr&255;
			int g = (bgr&65280)>>8;
			int r = (bgr&16711680)>>16; 

			return (((b<<16)|(g<<8))|r);
		}

		/// <summary>
		/// Reuses the first null slot before appending, so a handle freed by WmfDeleteObject goes
		/// to the next created object, keeping indices in step with those the file's select and
		/// delete records use.
		/// </summary>
		private void InsertObject(WMFObject obj)
		{
			for (int q=0; q<objects.Count; q++)
			{
				if (objects[q]==null)
				{
					objects[q] = obj;
					return;
				}
			}
			objects.Add(obj);
		}

		/// <summary>
		/// data points at the record parameters and dataSize is their length in bytes; each size
		/// check makes sure the fixed fields read exist, and returning true lets enumeration
		/// continue.
		/// </summary>
		private unsafe bool EnumMetaRecordCallback(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
		{
			objectcnt ++;

			if (recordType==EmfPlusRecordType.WmfPolygon || recordType==EmfPlusRecordType.WmfPolyline)
			{
				Poly2d poly = new Poly2d();
				short* pdata = (short*)data.ToPointer();
				int cnt = 0;
				// The first short is the point count, capped by the bytes after it at four per
				// point, so a 42-byte record yields at most 10 points whatever it claims.
				if (dataSize >= 2)
				{
					cnt = *pdata;
					pdata ++;
					cnt = Math.Min(cnt, (dataSize - 2) / 4);
				}
				
				for (int q=0; q<cnt; q++)
				{
					short px = *pdata;
					pdata ++;
					short py = *pdata;
					pdata ++;
					
					poly.Add(TransformPoint(px,py));	
				}

				poly.Closed = recordType==EmfPlusRecordType.WmfPolygon;
				// The fill is added before the outline so the outline follows it in the block.
				if (recordType==EmfPlusRecordType.WmfPolygon && !brush_transparent)
				{
					LinkListNode<Entity> hatch = drawing.AddEntity(rootblock, new EntityHatch(poly, HatchStyle.Solid, 0, 0, poly.Start));
					hatch.Data.Color = -brushcolor;
				}

				if (!pen_transparent)
				{
					LinkListNode<Entity> entpoly = drawing.AddEntity(rootblock, new EntityPoly(poly));
					entpoly.Data.Color = -pencolor;
				}
			}
			else if (recordType==EmfPlusRecordType.WmfCreateBrushIndirect && dataSize >= 8)
			{
				WMFObject obj = new WMFObject(WMFObjectType.Brush);

				short* pdata = (short*)data.ToPointer();
				short brshstyle = *pdata;

				obj.transparent = (brshstyle==1);

				pdata ++;
				// The colour is a 32-bit value two bytes in; only its low 24 bits are kept.
				int* pcolor = (int*)pdata;

				obj.rgb = BGR2RGB(*pcolor&0xffffff);
				pdata += 2;

				short hatch = *pdata;

				InsertObject(obj);
			}
			else if (recordType==EmfPlusRecordType.WmfCreatePenIndirect && dataSize >= 10)
			{
				WMFObject obj = new WMFObject(WMFObjectType.Pen);

				short* pdata = (short*)data.ToPointer();
				short penstyle = *pdata;

				obj.transparent = (penstyle==5/*transparent*/);

				pdata ++;
				obj.width = *pdata;
				pdata ++;
				short height = *pdata;
				pdata ++;

				// The colour follows style, width and height, six bytes in.
				int* pcolor = (int*)pdata;
				obj.rgb = BGR2RGB(*pcolor&0xffffff);

				InsertObject(obj);
			}
			else if (recordType==EmfPlusRecordType.WmfCreateFontIndirect)
			{
				// Fonts, palettes, pattern brushes and regions are not drawn but still take a
				// table slot, so later pens and brushes keep the indices the file gives them.
				WMFObject obj = new WMFObject(WMFObjectType.Font);

				InsertObject(obj);
			}
			else if (recordType==EmfPlusRecordType.WmfCreatePalette)
			{
				WMFObject obj = new WMFObject(WMFObjectType.Palette);

				InsertObject(obj);
			}
			else if (recordType==EmfPlusRecordType.WmfCreatePatternBrush)
			{
				WMFObject obj = new WMFObject(WMFObjectType.PatternBrush);

				InsertObject(obj);
			}
			else if (recordType==EmfPlusRecordType.WmfCreateRegion)
			{
				WMFObject obj = new WMFObject(WMFObjectType.Region);

				InsertObject(obj);
			}
			else if (recordType==EmfPlusRecordType.WmfDeleteObject && dataSize >= 2)
			{
				short* ptr = (short*)data.ToPointer();
				short index = *ptr;

				if (index>=0 && index<objects.Count)
				{
					// delete the element
					objects[index] = null;
				}
			}
			else if (recordType==EmfPlusRecordType.WmfSelectObject && dataSize >= 2)
			{
				// get the correct index
				short* ptr = (short*)data.ToPointer();
				short index = *ptr;

				if (index>=0 && index<objects.Count)
				{
					// get the object and select it
					WMFObject obj = objects[index];

					// Selecting any other object type, or an emptied slot, leaves the current
					// state unchanged.
					if (obj!=null)
					{
						if (obj.type == WMFObjectType.Pen)
						{
							pen_transparent = obj.transparent;
							pencolor = obj.rgb;
						}
						else if (obj.type == WMFObjectType.Brush)
						{
							brush_transparent = obj.transparent;
							brushcolor = obj.rgb;
						}
					}
				}
			}
			else if (recordType == EmfPlusRecordType.WmfSetPolyFillMode || recordType == EmfPlusRecordType.WmfSaveDC ||
				recordType == EmfPlusRecordType.WmfRestoreDC || recordType == EmfPlusRecordType.WmfEscape ||
				recordType == EmfPlusRecordType.WmfSelectPalette || recordType == EmfPlusRecordType.WmfRealizePalette)
			{
				// do nothing
			}
			else if (recordType == EmfPlusRecordType.WmfMoveTo && dataSize >= 4)
			{
				short* pdata = (short*)data.ToPointer();

				// WMF stores parameters in reverse order, so y comes before x.
				peny = *pdata++;
				penx = *pdata++;
			}
			else if (recordType == EmfPlusRecordType.WmfLineTo && dataSize >= 4)
			{
				// The start is the position left by the previous MoveTo or LineTo and the end
				// becomes the new one, so consecutive LineTo records chain into connected
				// segments.
				Point2d oldp = TransformPoint(penx, peny);
				short* pdata = (short*)data.ToPointer();
				peny = *pdata++;
				penx = *pdata++;
				Point2d newp = TransformPoint(penx, peny);

				LinkListNode<Entity> line = drawing.AddEntity(rootblock, new EntityLine(new Line2d(oldp,newp)));
				line.Data.Color = -pencolor;
			}
			else if (recordType==EmfPlusRecordType.WmfSetWindowOrg || recordType == EmfPlusRecordType.WmfSetWindowExt ||
				recordType == EmfPlusRecordType.WmfSetMapMode)
			{
				// ignore
			}
			else if (recordType == EmfPlusRecordType.WmfEllipse && dataSize >= 8)
			{
				short* pdata = (short*)data.ToPointer();

				short x1 = *pdata++;
				short x2 = *pdata++;
				short y1 = *pdata++;
				short y2 = *pdata++;

				// p1 takes x from the fourth short and y from the third, p2 takes x from the
				// second and y from the first, following the reversed parameter order; they are
				// opposite box corners.
				Point2d p1 = TransformPoint(y2, y1);
				Point2d p2 = TransformPoint(x2, x1);

				Line2d ubermiddle = new Line2d(p1,p2);
				Poly2d poly=new Poly2d();

				// Centred on the box midpoint with semi-axes half the box width and height,
				// unrotated, over 0 to 6.28 radians with a 0.01 mm chord tolerance.
				VectEllipse(ubermiddle.MidPoint, 0, Math.Abs(p2.x-p1.x)/2, Math.Abs(p2.y-p1.y)/2, 0, 6.28, 0.01, poly);
				poly.Closed = true;

				if (!brush_transparent)
				{
					LinkListNode<Entity> hatch = drawing.AddEntity(rootblock, new EntityHatch(poly, HatchStyle.Solid, 0, 0, poly.Start));
					hatch.Data.Color = -brushcolor;
				}

				if (!pen_transparent)
				{
					LinkListNode<Entity> entpoly = drawing.AddEntity(rootblock, new EntityPoly(poly));
					entpoly.Data.Color = -pencolor;
				}
			}
			else if (recordType==EmfPlusRecordType.WmfStretchDib && dataSize >= 22)
			{
				short* pdata = (short*)data.ToPointer();

				short highpart = pdata[10];
				short lowpart = pdata[9];
				
				short cx = pdata[8];
				short cy = pdata[7];
				short cchords = pdata[6];
				short originy = pdata[5];
				short originx = pdata[4];
				short heightdestrect = pdata[3];

				int height = (int)ScaleX(cx);
				int width = (int)ScaleY(cy);
			}

			return true;
		}

		private double GetAngleStep(double r, double acc)
		{
			// Angle of a chord whose greatest gap to a circle of radius r is acc: r 10 and acc
			// 0.01 give 2*acos(0.999), about 0.0894 radians.
			if (r<1e-9)
				return 1e-9;

			return 2*Math.Acos(1-acc/r);
		}

		private double FindEllipseAccuracy(double r, double acc, double span)
		{
			// Rounds the step count for span up to a whole number, then returns the tolerance for
			// that smaller step, chosen so GetAngleStep(r + result, result) is exactly span/count,
			// which is how VectEllipse gets its step.
			double eangle = GetAngleStep(r + acc, acc);

			int count = (int)Math.Ceiling(span/eangle);
			eangle=span/count;

			double cs = 1-Math.Cos(eangle/2);
			double res =r*cs/(1-cs);

			return res;
		}

		private void VectEllipse(Point2d c, double v, double a, double b, 
			double v1, double v2, double acc,  Poly2d result)
		{

			// Each point is c plus (a cos t, b sin t) rotated by v, with f, g, h and k holding
			// that rotation times the semi-axes; angles closer than acc add no points.
			double f,g,h,k,l,i,j;
			Point2d buff = Point2d.Origo;
			Point2d buff2 = Point2d.Origo;


			if (acc <= 0) 
				acc = 0.001;

			if (Math.Abs(v1-v2) < acc) 
				return;

			double QPI = 2*Math.PI;

			// Moves v1 down by whole turns until it lies below v2 by at least acc, so the loop
			// runs forward.
			while (!(v1 < v2 && Math.Abs(v1 - v2) >= acc)) 
				v1 -= QPI;

			f = a * Math.Cos(v);
			g = b * Math.Sin(v);
			h = a * Math.Sin(v);
			k = b * Math.Cos(v);

			l = a;
			acc = FindEllipseAccuracy(l, acc, Math.Abs(v2-v1));
			l += acc;

			i = GetAngleStep(l,acc);

			buff.x=f * Math.Cos(v1)-g * Math.Sin(v1)+c.x;
			buff.y=h * Math.Cos(v1)+k * Math.Sin(v1)+c.y;

			result.Add(buff);

			if (Math.Abs(i) < 0.001) 
				i=0.001;

			// Inner points start half a step after v1; the exact end point at v2 is always added
			// after the loop.
			j=v1+i/2;

			while (j < v2)
			{
				buff2.x = f * Math.Cos(j) - g * Math.Sin(j) + c.x;
				buff2.y = h * Math.Cos(j) + k * Math.Sin(j) + c.y;
				result.Add(buff2);
				j += i;
			}

			buff2.x = f * Math.Cos(v2) - g * Math.Sin(v2) + c.x;
			buff2.y = h * Math.Cos(v2) + k * Math.Sin(v2) + c.y;
			result.Add(buff2);

		}
 
		public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables)
		{
			inspt = null;

			Metafile metafile = new Metafile(stream);
			// The header supplies the bounds and DPI read by TransformPoint during enumeration.
			header = metafile.GetMetafileHeader();
			drawing = target;
			objects.Clear();
			
			objectcnt = 0;
			this.rootblock = rootblock;

			MetaHeader wmfheader = header.WmfHeader;

			// The small bitmap only provides a Graphics to enumerate with; nothing is rendered
			// since the callback never plays records.
			Graphics gr = Graphics.FromImage(new Bitmap(10,10));
			gr.EnumerateMetafile(metafile, new Point(0,0), new Graphics.EnumerateMetafileProc(EnumMetaRecordCallback));
			gr.Dispose();

			objects.Clear();
		}
		
		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(Resources.FileTypeWindowsMeta, Resources.FileTypeWindowsMetaFilters, typeof (FileReaderWMF)));
		}

		public Image GetPreviewImage(string filename, ref string extrainfo)
		{
			// metafiles are too slow to draw, so loading as image doesnt
			// improve the preview image loading speed
			Metafile metafile = null;

			try
			{
				// A file that is not a metafile leaves metafile null, the next call throws, and
				// the catch turns that into a null preview.
				metafile = Image.FromFile(filename) as Metafile;

				GraphicsUnit gu = GraphicsUnit.Pixel;
				metafile.GetBounds(ref gu);
				Bitmap bmp = new Bitmap(200,150);

				using (Graphics gr = Graphics.FromImage(bmp))
				{
					// Fits 200 by 150 keeping aspect and centres: a 400 by 100 metafile gives
					// ratio 0.5, a 200 by 50 rectangle, offset down by 50.
					double ratio = Math.Min((double)bmp.Width/(double)metafile.Width, (double)bmp.Height/(double)metafile.Height);
					
					Rectangle rect = new Rectangle(0,0,(int)(metafile.Width*ratio), (int) (metafile.Height*ratio));
					rect.Offset((bmp.Width-rect.Width)/2, (bmp.Height-rect.Height)/2);

					gr.DrawImage(metafile, rect);
				}
				return bmp;
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				// The loaded metafile holds its file until it is released.
				if (metafile != null) metafile.Dispose();
			}
		}
	}
}
