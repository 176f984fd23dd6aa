/*
 * Fills a 2D region that can have holes and islands with a solid colour, an outline only, a
 * texture image, parallel or crossed lines, or a named dash pattern, and stores it in drawing XML.
 * Drawing is lazy: Regenerate fills the cache fields (compiled paths for fill styles, a line list
 * for line styles) only while they are null. DirectDraw then renders from those caches, and
 * Uncache empties them; Transform and the Texture setter call it. Line styles turn the region so
 * the hatch runs horizontally, cut each horizontal line against every edge, pair the sorted
 * crossings into inside spans and turn the spans back. Textures shared by several hatches are
 * written once into a FidObjects node and referenced by number.
 */
using System;
using System.Collections.Generic;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Turtle.OpenGL;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// A hatch entity that can be exploded into polylines or lines and read from or written to
	/// drawing XML.
	/// </summary>
	public class EntityHatch : Entity, IExplodable, IDrawingXmlIO
	{
		#region Data Members

		public double angle; //radians ccw from x-axis
		/// <summary>
		/// Perpendicular distance between neighbouring hatch lines in drawing units. The pattern
		/// constructor stores the pattern scale here as well.
		/// </summary>
		public double spacing;
		public HatchStyle style;
		public Region2d region; // region can have holes and islands
		public Point2d basepoint; //insertion point for hatch

		/// <summary>
		/// Key into HatchPattern.Patterns. The pattern constructor picks Pattern style only for a
		/// known, non-empty name, and GeneratePatternHatch falls back to the default pattern for an
		/// unknown one.
		/// </summary>
		public string PatternName = "";
		/// <summary>
		/// Passed to HatchPattern.Scale before lines are generated. Transform multiplies it by the
		/// ratio of new to old spacing.
		/// </summary>
		public double PatternScale = 1;
		/// <summary>
		/// Assigning this field directly leaves the caches as they are, unlike the Texture
		/// property.
		/// </summary>
		public Texture texture = null;
		/// <summary>
		/// When true, the outline is drawn in the entity colour after a solid fill or a
		/// solid-colour texture fill.
		/// </summary>
		public bool DrawBorder = false;

		/// <summary>
		/// The setter calls Uncache, so the next Regenerate compiles the fill again for the new
		/// texture's transparency.
		/// </summary>
		public Texture Texture
		{
			get { return texture; }
			set 
			{
				texture = value;
				Uncache();
			}
		}

		/// <summary>
		/// Compiled region for Solid, Texture and Contour styles. It is filled unless the style is
		/// Contour or the texture is transparent.
		/// </summary>
		private Turtle.CompiledGFXPath cachedpath;
		/// <summary>
		/// Unfilled outline used for the border pass.
		/// </summary>
		private Turtle.CompiledGFXPath cachedborderpath;
		/// <summary>
		/// Finished hatch segments in drawing coordinates for line and pattern styles.
		/// </summary>
		private List<Line2d> cachedlines;
		/// <summary>
		/// Region extents used by DirectDraw to skip a hatch that lies off screen.
		/// </summary>
		private Extents2d cachedextents;

		#endregion

		#region Constructors

		/// <summary>
		/// Starts as an empty solid hatch at the origin.
		/// </summary>
		public EntityHatch() // 0-param constructor
			: base()
		{
			angle = 0;
			spacing = 0;
			style = HatchStyle.Solid;
			region = new Region2d();
			basepoint = Point2d.Origo;
		}

		/// <summary>
		/// Copies the region before cleaning it with tolerance 1e-6, so the caller's region is not
		/// changed.
		/// </summary>
		public EntityHatch(Region2d reg, int color)
		{
			region = new Region2d(reg);
			region.Clean(1e-6);
			angle = 0;
			spacing = 0;
			style = HatchStyle.Solid;
			basepoint = Point2d.Origo;
			Color = color;
		}

		public EntityHatch(Region2d reg, HatchStyle style, double angle, double distance, Point2d basepoint)
		{
			region = new Region2d(reg);
			region.Clean(1e-6);
			this.angle = angle;
			this.spacing = distance;
			this.style = style;
			this.basepoint = basepoint;
		}

		/// <summary>
		/// The scale goes into both spacing and PatternScale. An empty or unknown name gives a
		/// Solid hatch that still keeps the name.
		/// </summary>
		public EntityHatch(Region2d reg, string patternname, double angle, double scale, Point2d basepoint)
		{
			region = new Region2d(reg);
			region.Clean(1e-6);
			this.angle = angle;
			this.spacing = scale;
			if (patternname != String.Empty && HatchPattern.Patterns.ContainsKey(patternname)) 
				style = HatchStyle.Pattern;
			else
				style = HatchStyle.Solid;
			this.PatternName = patternname;
			this.PatternScale = scale;
			this.basepoint = basepoint;
		}

		/// <summary>
		/// The polygon is copied and becomes the only boundary of a new region.
		/// </summary>
		public EntityHatch(Poly2d p, HatchStyle style, double angle, double distance, Point2d basepoint)
		{
			Poly2d np = new Poly2d(p);
			region = new Region2d();
			region.AddRaw(np);
			region.Clean(1e-6);
			this.angle = angle;
			this.spacing = distance;
			this.style = style;
			this.basepoint = basepoint;
		}

		/// <summary>
		/// Texture hatches use the base double-click. Other hatches are edited on a copy with
		/// CommandHatch. If the edited copy would exceed MaxHatch lines, the original is
		/// deselected, a message is shown and nothing is replaced.
		/// </summary>
		public override void OnDoubleClick(LinkListNode<Entity> self)
		{
			if ((Texture != null) || (this.Style == HatchStyle.Texture))
			{
				base.OnDoubleClick (self);
				return;
			}
			CommandHatch com = new CommandHatch();
			EntityHatch temp = new EntityHatch(this);
			com.Apply(temp);

			double ang;
			double spac;
			temp.GetAngleSpacing(out ang, out spac);
			if (temp.TooManyLines(CadAPI.CADSystemVariables.MaxHatch)) 
			{
				self.Data.Selected=false;
				MessageBox.Show(LTF.NotPossible);
				return;
			}
			CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing,self,temp);
			temp.Uncache();
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Region and base point are copied. The texture reference is shared with the source hatch.
		/// </summary>
		public EntityHatch(EntityHatch hatch) : base(hatch)
		{
			angle = hatch.angle;
			spacing = hatch.spacing;
			style = hatch.style;
			basepoint = new Point2d(hatch.basepoint);
			if (hatch.region != null) region = new Region2d(hatch.region);
			this.texture = hatch.texture;
			this.PatternName = hatch.PatternName;
			this.PatternScale = hatch.PatternScale;
			this.DrawBorder = hatch.DrawBorder;
		}

		/// <summary>
		/// Keeps reg itself rather than a copy and does not clean it. The base point is placed at
		/// the centre of the region's extents.
		/// </summary>
		public EntityHatch(Region2d reg, Texture texture)
		{
			this.texture = texture;
			region = reg;
			style = HatchStyle.Texture;
			basepoint = reg.Extents.Center;
		}
		#endregion

		#region Get/Set methods

		public HatchStyle Style
		{
			get { return style; }
		}

		/// <summary>
		/// Turns the spacing into a vector pointing 90° below the hatch direction, transforms it
		/// and reads length and angle back. Example: a uniform scale by 2 doubles tspacing and
		/// leaves tangle as it was. A null matrix changes nothing.
		/// </summary>
		private void PhysicalSpacingAngle(Matrix2d m, ref double tspacing, ref double tangle)
		{
			if (m == null) return;
			Vector2d v = Vector2d.CreateFromAngleAndLength(tangle - Math.PI/2, tspacing);
			v.Transform(m);
			tspacing = v.Length;
			tangle = v.Angle + Math.PI/2;
		}

		#endregion

		#region Other methods

		/// <summary>
		/// Builds only the caches that are still null, and only when the base regeneration returns
		/// true. Repeated calls are therefore cheap until Uncache clears them.
		/// </summary>
		public override bool Regenerate(Painter painter)
		{
			if (base.Regenerate(painter))
			{
				if (cachedextents == null) cachedextents = region.Extents;
				// Solid, Texture and Contour styles all take this branch and get a compiled fill
				// path plus a separate unfilled outline.
				if (style == HatchStyle.Solid || ((style == HatchStyle.Texture) && texture.IsSolidColor) || (style == HatchStyle.Texture || style == HatchStyle.Contour))
				{
					if (cachedpath == null)
					{
						bool filled = true;
						// Contour and transparent textures compile without fill, so only the
						// boundary is rendered.
						if (style == HatchStyle.Contour) filled = false;
						if (style == HatchStyle.Texture && texture.IsTransparent) filled = false;
						cachedpath = painter.CompileRegion(region, filled);
					}
					if (cachedborderpath == null)
					{
						cachedborderpath = painter.CompileRegion(region, false);
					}
				}
				else if (style == HatchStyle.Texture)
				{
					GFXPath path = DirectDrawUtil.ToPath(region);
					cachedpath = new CompiledGFXPath(path, null, true);
				}
				else if (style == HatchStyle.Pattern)
				{
					if (cachedlines == null)
					{
						cachedlines = new List<Line2d>();
						GeneratePatternHatch(PatternName, PatternScale, cachedlines);

					}
				}
				else
				{
					if (cachedlines == null)
					{
						cachedlines = new List<Line2d>();
						// A Cross hatch adds a second set at right angles, with the same spacing,
						// into the same list.
						GenerateHatch(angle, spacing, cachedlines);
						if (style == HatchStyle.Cross)
							GenerateHatch(angle + Math.PI/2, spacing, cachedlines);
					}
				}

				return true;
			}
			else return false;
		}

		/// <summary>
		/// Regenerates first so the caches exist, then returns early when the cached extents are
		/// not visible through the painter's transform.
		/// </summary>
		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
		{
			Regenerate(painter);
			if (!DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedextents))
				return;
			if (style == HatchStyle.Contour)
			{
				SetDirectPainterAttribs(painter, regdata, drawmode);
				painter.RenderCompiledRegionT(cachedpath);
			}
			else if (style == HatchStyle.Solid || style == HatchStyle.Texture)
			{
				SetDirectPainterAttribs(painter, regdata, drawmode);
				// The texture branch is skipped in Selected mode, so a selected texture hatch
				// renders its cached path with the selection attributes.
				if (style == HatchStyle.Texture && (texture != null) && (drawmode != DirectDrawMode.Selected))
				{
					if (texture.IsSolidColor)
					{
						painter.Color = texture.SolidColor;
						painter.RenderCompiledRegionT(cachedpath);
						if (DrawBorder)
						{
							painter.Color = ColorUtil.DORROTRAIntToRGB(Color);
							painter.RenderCompiledRegionT(cachedborderpath);
						}
					}
					else
					{
						if (texture.IsTransparent)
						{
							painter.RenderCompiledRegionT(cachedpath);
						}
						else
						{
							// Anti-aliasing is switched on for the image fill and restored
							// afterwards, so later entities draw as before.
							bool anti = painter.AntiGrain;
							painter.AntiGrain = true;
							painter.Pattern = texture.TexImage;
							painter.PatternTransform = Transform2.Scale(texture.Scale);
							painter.RenderCompiledRegionT(cachedpath);
							painter.AntiGrain = anti;
							// For an image fill the border is drawn whether or not DrawBorder is
							// set.
							painter.FillStyle = FillStyle.Border;
							painter.Color = ColorUtil.DORROTRAIntToRGB(Color);
							painter.RenderCompiledRegionT(cachedborderpath);
						}
					}
				}
				else
				{
					painter.RenderCompiledRegionT(cachedpath);

					if (DrawBorder)
					{
						painter.Color = ColorUtil.DORROTRAIntToRGB(Color);
						painter.RenderCompiledRegionT(cachedborderpath);
					}
				}
			}
			else
			{
				SetDirectPainterAttribs(painter, regdata, drawmode);
				foreach(Line2d line in cachedlines)
				{
					painter.DrawLineT(line.X1,line.Y1,line.X2,line.Y2);
				}
			}
		}

		/// <summary>
		/// Clearing cachedextents as well makes the next Regenerate read fresh extents after the
		/// region has moved.
		/// </summary>
		public override void Uncache()
		{
			base.Uncache();
			if (cachedpath != null) cachedpath.Dispose();
			cachedlines = null;
			cachedpath = null;
			cachedborderpath = null;
			cachedextents = null;
		}

		/// <summary>
		/// Estimates the line count before any lines are generated. Fill styles never count as too
		/// many. A pattern sums the counts of its scaled lines and stops as soon as the limit is
		/// passed. A Cross hatch doubles the single-direction count.
		/// </summary>
		public bool TooManyLines(int maxlines)
		{
			if ((style == HatchStyle.Solid) || style == HatchStyle.Texture || style == HatchStyle.Contour) return false;
			if (style == HatchStyle.Pattern)
			{
				HatchPattern origpattern = HatchPattern.Patterns[PatternName];
				if (origpattern == null) return (GetHatchLineCount(angle, spacing) > maxlines);
				HatchPattern pattern = new HatchPattern(origpattern);
				pattern.Scale(PatternScale);
				int count = 0;
				foreach (HatchLine hatchline in pattern.Lines)
				{
					count += GetHatchLineCount(hatchline.Angle, hatchline.DY);
					if (count > maxlines) return true;
				}
				return false;
			}
			else
			{
				int temp = GetHatchLineCount(angle, spacing);
				if (style == HatchStyle.Cross) temp *= 2;
				return temp > maxlines;
			}
		}

		/// <summary>
		/// Counts the hatch lines of one direction across the region. Edges are turned by -ang
		/// about the base point, so the lines run horizontally and the extents can be read in that
		/// frame.
		/// </summary>
		public int GetHatchLineCount(double ang, double spac)
		{
			Extents2d ext = new Extents2d();
			foreach(Poly2d poly in region.Polys)
			{
				for(int i=0; i<poly.EdgeCount; i++)
				{
					Arc2d arc = poly.Arc(i);
					arc.Rotate(-ang, basepoint);
					ext.Append(arc.Extents);
				}
			}
			// calculate first hatch line so that basepoint is included
			int steps = (int)Math.Ceiling((basepoint.Y - ext.Bottom)/spac);
			double dy = (ext.Bottom + steps*spac) - basepoint.Y;
			// Example: basepoint.Y 0, ext.Bottom -2.5, spac 1 gives steps 3, dy 0.5 and startY -3.
			// The first line is the one through the base point's lattice that lies at or below the
			// bottom edge. With ext.Top 7 this returns 10.
			double startY = ext.Bottom - dy;	// Y of first hatchline
			return (int)((ext.Top - startY)/spac);
		}

		/// <summary>
		/// Copies the table pattern before scaling it, so the shared entry stays at its own scale.
		/// Each pattern line then adds its own set of dashes to lines.
		/// </summary>
		public void GeneratePatternHatch(string patternName, double patternScale, List<Line2d> lines)
		{
			HatchPattern pattern = null;
			if (HatchPattern.Patterns.ContainsKey(patternName))
				pattern = HatchPattern.Patterns[patternName];
			if (pattern == null)
				pattern = HatchPattern.Patterns[CAD.CADSystemVariables.DefaultPatternName];
			pattern = new HatchPattern(pattern);
			pattern.Scale(patternScale);
			foreach(HatchLine line in pattern.Lines)
			{
				GenerateHatch(line, lines);
			}
		}

		/// <summary>
		/// Generates the dashes for one pattern line. The rotation, band test and even-odd pairing
		/// match the plain GenerateHatch, but they work around the pattern origin and each span is
		/// cut into dashes before it is turned back.
		/// </summary>
		public void GenerateHatch(HatchLine hl, List<Line2d> lines)
		{
			double ang = this.angle + hl.Angle;
			Point2d origin = new Point2d(hl.Origin);
			// The pattern origin is rotated with the hatch angle and set off from the base point,
			// so the whole pattern turns as one and moves with the hatch.
			origin.Rotate(angle);
			origin = origin + basepoint;
			// The absolute value lets a pattern line with a negative offset still step upward from
			// startY.
			double spac = Math.Abs(hl.DY);
			List<Arc2d> arcs = new List<Arc2d>();
			Extents2d ext = new Extents2d();
			foreach(Poly2d poly in region.Polys)
			{
				for(int i=0; i<poly.EdgeCount; i++)
				{
					Arc2d arc = poly.Arc(i);
					arc.Rotate(-ang, origin);
					ext.Append(arc.Extents);
					arcs.Add(arc);
				}
			}
			// Zero, negative, NaN or infinite spacing yields no lines. The negated comparison also
			// catches NaN.
			if (!(spac > 0) || double.IsInfinity(spac)) return;
			// calculate first hatch line so that basepoint is included
			int steps = (int)Math.Ceiling((origin.Y - ext.Bottom)/spac);
			double dy = (ext.Bottom + steps*spac) - origin.Y;
			double startY = ext.Bottom - dy;	// Y of first hatchline
			// The 0.1 allowance keeps a last line that falls on ext.Top with a rounding error. For
			// example, 9.9999999 becomes 10.0999999 and truncates to 10.
			double linecount = (ext.Top - startY)/spac + 0.1;
			// A hatch over the MaxHatch limit returns without adding any lines at all.
			if (double.IsNaN(linecount) || linecount > CadAPI.CADSystemVariables.MaxHatch) return;
			int steps2 = (int)linecount;	// [start, start+steps*space] = y-values for hatchlines
			// hatchlines need to extend beyond all drawable-arcs, starting points and touching points are problematic
			// safety margin needed, but must be <= spac*0.5
			List<List<double>> intersections = new List<List<double>>();
			// Bucket i holds the crossing x-values for the line at y = startY + i*spac.
			for(int i=0; i<=steps2; i++) 
			{
				intersections.Add(new List<double>());
			}
			List<double[]> flats = new List<double[]>(); // straight edges on a line: {line, x1, x2}
			foreach(Arc2d arc in arcs)
			{
				Extents2d arcext = arc.Extents;
				double arcbottom = arcext.Bottom - spac*0.5;
				double arctop = arcext.Top + spac*0.5;
				int arcstart = (int)Math.Ceiling((arcbottom - startY)/spac);
				// Each edge is tested only against lines within half a spacing of its own extents.
				// Example: an edge spanning y 2.2 to 4.7 with startY 0 and spac 1 gives arcstart
				// ceil(1.7) = 2 and arcend floor(5.2) = 5.
				int arcend = (int)Math.Floor((arctop - startY)/spac);
				for(int i=arcstart; i<=arcend; i++)
				{
					double yy = startY + i*spac;
					// The test line reaches one unit beyond the region on both sides, so it
					// crosses every edge completely.
					Line2d linetry = new Line2d(ext.Left - 1, yy, ext.Right + 1, yy); // something to intersect with

					Point2d ip1 = new Point2d(), ip2 = new Point2d();
					int inters = Intersect2d.ArcLine(arc, linetry, ref ip1, ref ip2);
					// Crossings at an arc's start or end are skipped here. The same vertex is
					// shared by two consecutive arcs, and counting it twice would break the in/out
					// pairing below. So is the one point where the line only touches an arc.
					if (inters > 0 && !ip1.Equals(arc.Start, 1e-6) && !ip1.Equals(arc.End, 1e-6) &&
						(inters > 1 || !Touches(arc, yy)))
						intersections[i].Add(ip1.X);
					if (inters > 1 && !ip2.Equals(arc.Start, 1e-6) && !ip2.Equals(arc.End, 1e-6))
						intersections[i].Add(ip2.X);

					// A vertex lying on the line is counted once, only from the arc whose tangent
					// points upward (start) or arrives downward (end), or, touching the line there,
					// lies above it. A vertex where the outline only touches the line then adds 0
					// or 2 points, not 1, and the even-odd pairing stays intact. A straight edge
					// lying on the line adds nothing here; it is kept for the check below.
					bool flat = arc.Linear && Calc.Equals(arc.Start.Y, yy, 1e-6) && Calc.Equals(arc.End.Y, yy, 1e-6);
					if (flat) flats.Add(new double[] {i, arc.Start.X, arc.End.X});
					if (!flat && Calc.Equals(arc.Start.Y, yy, 1e-6) && (Touches(arc, yy) ? arc.Center.Y > yy : arc.StartTangent <= Math.PI))
						intersections[i].Add(arc.Start.X);
					if (!flat && Calc.Equals(arc.End.Y, yy, 1e-6) && (Touches(arc, yy) ? arc.Center.Y > yy : arc.EndTangent > Math.PI))
						intersections[i].Add(arc.End.X);
				}
			}
			// Flat edges are added before sorting, because they decide their pairing from the
			// crossings already gathered.
			AddFlatEdges(intersections, flats);
			for(int i=0; i<intersections.Count; i++)
			{
				intersections[i].Sort(); // x-values
				double yy = i*spac + startY;
				if (intersections[i].Count == 0) continue;
				// After sorting, values pair up as inside spans: crossings 0, 2, 4 and 6 give
				// spans [0,2] and [4,6], leaving the hole between 2 and 4 empty. An unpaired last
				// value is ignored.
				for(int j=1; j<intersections[i].Count; j+= 2)
				{
					if (intersections[i][j] - intersections[i][j-1] < 1e-9) continue; // an edge or touching point, no line
					Line2d line = new Line2d(intersections[i][j-1], yy, intersections[i][j], yy);
					foreach(Line2d l2 in ApplyPattern(line, hl, origin))
					{
						// Dashes are turned back by the same angle about the same origin that was
						// used to level the edges.
						l2.Rotate(ang, origin);
						lines.Add(l2);
					}
				}
			}
		}

		/// <summary>
		/// A straight edge on a line ({line, x1, x2}) has the inside on one side only, so no line
		/// is drawn along it: where the spans so far cover it (an odd count left of its middle),
		/// its two ends are added, and the pieces on both sides of it stay.
		/// </summary>
		private static void AddFlatEdges(List<List<double>> intersections, List<double[]> flats)
		{
			foreach(double[] f in flats)
			{
				int left = 0;
				// Example: an edge from x 2 to 5 with crossings {0, 8} has one value left of its
				// midpoint 3.5. The count is odd, so 2 and 5 are added, and the sorted set 0, 2,
				// 5, 8 gives spans [0,2] and [5,8].
				foreach(double x in intersections[(int)f[0]]) if (x < (f[1] + f[2])/2) left++;
				if (left % 2 == 1) intersections[(int)f[0]].AddRange(new double[] {f[1], f[2]});
			}
		}

		/// <summary>Whether the hatch line at height yy only touches the arc's circle.</summary>
		private static bool Touches(Arc2d arc, double yy)
		{
			// Straight edges never count as touching. Example: centre Y 3, radius 2 and yy 5
			// touch, because |3 - 5| equals the radius.
			return !arc.Linear && Calc.Equals(Math.Abs(arc.Center.Y - yy), arc.Radius, 1e-6);
		}

		/// <summary>
		/// Splits one horizontal span into dashes along the pattern. Each line's phase is shifted
		/// by DX per DY step, counted from bp, which staggers neighbouring lines. Example: bp
		/// (0,0), DY 1, DX 0.5, pattern [0.5, -0.5] and a span at y 2 from 0.3 to 2 give yb 2, stx
		/// 1, xs -1 and start x 0. That yields dashes [0.3,0.5] and [1,1.5].
		/// </summary>
		private List<Line2d> ApplyPattern(Line2d l, HatchLine h, Point2d bp)
		{
			List<Line2d> ql = new List<Line2d>();
			if (h.PatternLength <= 0)
			{
				ql.Add(l);
				return ql;
			}
			int yb = (int)Math.Round((l.Y1 - bp.y)/h.DY); // bottom hatch index
			double stx = bp.x + yb*h.DX; // lower corner x-value
			// Floor steps back to the repetition that starts at or before X1, so a dash already in
			// progress at X1 is clipped rather than lost.
			int xs = (int)Math.Floor((l.X1 - stx)/h.PatternLength); // pattern index
			double x1,x2;
			double x = stx + xs*h.PatternLength; int i;
			do
			{
				for(i=0; i<h.Pattern.Count; i++)
				{
					x1 = x;
					x2 = x + Math.Abs(h.Pattern[i]);
					// Setting x to X2 also ends the outer loop once the span is used up.
					if (x1 >= l.X2) {x = l.X2; break;} // nothing more to do
					// Negative pattern entries are gaps, so only non-negative ones make dashes. A
					// zero entry yields a dot-length segment, and each dash is clipped to [X1,
					// X2]; a dash that ends at X1 (within rounding) gives none.
					if (x2 > l.X1 + 1e-9 && h.Pattern[i] >= 0)
					{
						if (x1 < l.X1) x1 = l.X1;
						if (x2 > l.X2) x2 = l.X2;
						ql.Add(new Line2d(x1, l.Y1, x2, l.Y2));
					}
					x += Math.Abs(h.Pattern[i]);
				}
			}
			while(x < l.X2);
			return ql;
		}

		/// <summary>
		/// Generates one set of continuous parallel lines, turned about the base point. This is the
		/// form used by Parallel, Diagonal and Cross styles.
		/// </summary>
		public void GenerateHatch(double ang, double spac, List<Line2d> lines)
		{
			List<Arc2d> arcs = new List<Arc2d>();
			Extents2d ext = new Extents2d();
			foreach(Poly2d poly in region.Polys)
			{
				for(int i=0; i<poly.EdgeCount; i++)
				{
					Arc2d arc = poly.Arc(i);
					arc.Rotate(-ang, basepoint);
					ext.Append(arc.Extents);
					arcs.Add(arc);
				}
			}
			if (!(spac > 0) || double.IsInfinity(spac)) return;
			// calculate first hatch line so that basepoint is included
			int steps = (int)Math.Ceiling((basepoint.Y - ext.Bottom)/spac);
			double dy = (ext.Bottom + steps*spac) - basepoint.Y;
			double startY = ext.Bottom - dy;	// Y of first hatchline
			double linecount = (ext.Top - startY)/spac + 0.1;
			if (double.IsNaN(linecount) || linecount > CadAPI.CADSystemVariables.MaxHatch) return;
			int steps2 = (int)linecount;	// [start, start+steps*space] = y-values for hatchlines
			// hatchlines need to extend beyond all drawable-arcs, starting points and touching points are problematic
			// safety margin needed, but must be <= spac*0.5
			List<List<double>> intersections = new List<List<double>>();
			for(int i=0; i<=steps2; i++) 
			{
				intersections.Add(new List<double>());
			}
			List<double[]> flats = new List<double[]>(); // straight edges on a line: {line, x1, x2}
			foreach(Arc2d arc in arcs)
			{
				Extents2d arcext = arc.Extents;
				double arcbottom = arcext.Bottom - spac*0.5;
				double arctop = arcext.Top + spac*0.5;
				int arcstart = (int)Math.Ceiling((arcbottom - startY)/spac);
				int arcend = (int)Math.Floor((arctop - startY)/spac);
				for(int i=arcstart; i<=arcend; i++)
				{
					double yy = startY + i*spac;
					Line2d linetry = new Line2d(ext.Left - 1, yy, ext.Right + 1, yy); // something to intersect with

					Point2d ip1 = new Point2d(), ip2 = new Point2d();
					int inters = Intersect2d.ArcLine(arc, linetry, ref ip1, ref ip2);
					// The vertex, tangent and flat-edge rules here are the same as in the pattern
					// overload, so each region boundary adds an even number of values to every
					// line.
					if (inters > 0 && !ip1.Equals(arc.Start, 1e-6) && !ip1.Equals(arc.End, 1e-6) &&
						(inters > 1 || !Touches(arc, yy)))
						intersections[i].Add(ip1.X);
					if (inters > 1 && !ip2.Equals(arc.Start, 1e-6) && !ip2.Equals(arc.End, 1e-6))
						intersections[i].Add(ip2.X);

					bool flat = arc.Linear && Calc.Equals(arc.Start.Y, yy, 1e-6) && Calc.Equals(arc.End.Y, yy, 1e-6);
					if (flat) flats.Add(new double[] {i, arc.Start.X, arc.End.X});
					if (!flat && Calc.Equals(arc.Start.Y, yy, 1e-6) && (Touches(arc, yy) ? arc.Center.Y > yy : arc.StartTangent <= Math.PI))
						intersections[i].Add(arc.Start.X);
					if (!flat && Calc.Equals(arc.End.Y, yy, 1e-6) && (Touches(arc, yy) ? arc.Center.Y > yy : arc.EndTangent > Math.PI))
						intersections[i].Add(arc.End.X);
				}
			}
			AddFlatEdges(intersections, flats);
			for(int i=0; i<intersections.Count; i++)
			{
				intersections[i].Sort(); // x-values
				double yy = i*spac + startY;
				if (intersections[i].Count == 0) continue;
				for(int j=1; j<intersections[i].Count; j+= 2)
				{
					if (intersections[i][j] - intersections[i][j-1] < 1e-9) continue; // an edge or touching point, no line
					Line2d line = new Line2d(intersections[i][j-1], yy, intersections[i][j], yy);
					// Turns each span back about the base point into drawing coordinates.
					line.Rotate(ang, basepoint);
					lines.Add(line);
				}
			}
		}
		#region Grip methods
		/// <summary>
		/// A single grip at the base point. Stretch moves the whole hatch whichever grip is used.
		/// </summary>
		public override void GetGripPoints(List<Grip> grips)
		{
			grips.Add(new Grip(0,basepoint));
		}

		#endregion

		#region Transform methods
		/// <summary>
		/// Clears the caches, maps region and base point, then derives the new angle and spacing
		/// from the transformed direction vectors.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			Uncache();
			if (!matrix.IsUniform())
			{
				// A non-uniform matrix would turn circular arcs into ellipses, so the region is
				// flattened, transformed and then fitted with arcs again within FlattenAccuracy.
				region = region.Flatten(CoreAPI.SystemVariables.FlattenAccuracy, FlattenMode.Arcs); // line>>arc
				region.Transform(matrix);
				region = region.ArcFit(CoreAPI.SystemVariables.FlattenAccuracy); // arc>>poly, poly>>arc(small segments)
			}
			else
			{
				region.Transform(matrix);
			}
			basepoint.Transform(matrix);

			Vector2d dir1 = Vector2d.CreateFromAngleAndLength(angle, 1);
			Vector2d dir2 = Vector2d.CreateFromAngleAndLength(angle + Math.PI/2, spacing);
			dir1.Transform(matrix);
			dir2.Transform(matrix);
			Line2d l = new Line2d(0d, 0d, dir1.x, dir1.y);
			double oldspacing = spacing;
			// The new spacing is the distance from the tip of dir2 to the line along dir1.
			// Example: scaling x by 2 with angle 90° and spacing 1 maps dir2 from (-1,0) to
			// (-2,0), giving spacing 2.
			spacing = l.DistanceInfinite(new Point2d(dir2.x, dir2.y)); // adjust according to render scale
			if (oldspacing > 0) PatternScale *= spacing / oldspacing; // a pattern is drawn at PatternScale: it grows as the spacing does
			angle = dir1.Angle;
			Uncache();
		}
		#endregion

		#region Copy methods
		public override Entity Copy()
		{
			return new EntityHatch(this);
		}

		#endregion

		/// <summary>
		/// Read from the region on each call, not from cachedextents.
		/// </summary>
		public override Extents2d Extents
		{
			get 
			{
				return region.Extents;
			}
		}

		/// <summary>
		/// Draws a translated preview through DirectDraw, with the stretch applied by the sketch
		/// matrix rather than by changing the entity.
		/// </summary>
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			Painter p = s.GetPainter();
			using (new DirectSketch(p, Matrix2d.CreateTranslation(stretch.x, stretch.y)))
			{
				DirectDraw(p, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
			}
		}

		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
		}
		
		/// <summary>
		/// Returns a copy, so changes by the caller do not reach the hatch.
		/// </summary>
		public override Region2d ToRegion(double tolerance)
		{
			return new Region2d(region);
		}

		/// <summary>
		/// Gives the live region. Setting it leaves the caches untouched.
		/// </summary>
		public Region2d RawRegion
		{
			get { return region; }
			set { region = value; }
		}

		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
		}
		
		/// <summary>
		/// A hatch offers no intersection snap points.
		/// </summary>
		public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
		{
			return false;
		}
		#endregion

		#region vk
		/// <summary>
		/// Returns one colour that stands for the hatch: a solid texture's colour, the average
		/// colour of a texture image, or otherwise the entity colour.
		/// </summary>
		public int GetColor()
		{
			if (style == HatchStyle.Texture && texture.IsSolidColor)
			{
				return ColorUtil.ColorToDORROTRAInt(ColorUtil.RGBToColor(texture.SolidColor), 0);
			}
			else if (style == HatchStyle.Texture && texture.TexImage != null)
			{
				return ColorUtil.ColorToDORROTRAInt(ColorUtil.RGBToColor(texture.TexImage.ToSoftPicture().AverageColor()), 0);
			}
			return this.Color;
		}

		#region Explodable members

		/// <summary>
		/// Solid and Texture styles give one polyline per boundary, coloured like the texture where
		/// there is one. Any other style gives one line entity per hatch segment. A solid hatch
		/// with no boundaries returns NotPossible.
		/// </summary>
		public ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
		{
			ActionBehaviour stat = ActionBehaviour.NotPossible;
			if ((style == HatchStyle.Solid) || (style == HatchStyle.Texture))
			{
				foreach (Poly2d poly in this.region.Polys)
				{
					EntityPoly p = new EntityPoly(poly);
					this.CopyBasePropertiesTo(p);
					if (style == HatchStyle.Texture && texture.IsSolidColor)
					{
						p.Color = ColorUtil.ColorToDORROTRAInt(ColorUtil.RGBToColor(texture.SolidColor), 0);
					}
					else if (style == HatchStyle.Texture && texture.TexImage != null)
					{
						// An image texture is represented by the colour of its top-left pixel.
						p.Color = ColorUtil.ColorToDORROTRAInt(ColorUtil.RGBToColor(texture.TexImage.ToSoftPicture().UnsafeGetPixel(0, 0)), 0);
					}
					result.Add(p);
					stat = ActionBehaviour.Done;
				}
			}
			else
			{
				// Reuses the cached segments when they exist. Otherwise it generates a fresh list
				// without storing it in the cache.
				List<Line2d> lines = this.cachedlines;
				if (lines == null)
				{
					lines = new List<Line2d>();
					if (style == HatchStyle.Pattern)
						GeneratePatternHatch(PatternName, PatternScale, lines);
					else 
					{
						GenerateHatch(angle, spacing, lines);
						if (style == HatchStyle.Cross)
							GenerateHatch(angle + Math.PI/2, spacing, lines);
					}
				}
				foreach (Line2d line in lines)
				{
					EntityLine l = new EntityLine(line);
					this.CopyBasePropertiesTo(l);
					result.Add(l);
				}
				stat = ActionBehaviour.Done;
			}
			return stat;
		}

		#endregion

		#region IDrawingXmlIO methods

		/// <summary>
		/// The texture is written once per writer. ObjectCache maps it to its Fid, so later hatches
		/// sharing it write only the reference number. Image textures are stored as base64 JPEG,
		/// and textures without an image store their solid colour.
		/// </summary>
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			int texturenoderef = -1;
			if (this.style == HatchStyle.Texture && this.texture != null)
			{
				Picture img = this.texture.TexImage;
				XmlNode imagenodes = wd.Root["FidObjects"];
				if (imagenodes == null)
				{
					imagenodes = wd.Document.CreateElement("FidObjects");
					wd.Root.AppendChild(imagenodes);
				}
				if (!wd.ObjectCache.TryGetValue(texture, out texturenoderef))
				{
					XmlNode node = wd.CreateFIDObject(imagenodes, "TextureFileRef", texture, out texturenoderef);

					wd.WriteBool(node, "Vector", img == null);
					wd.WriteReal(node, "Angle", texture.Angle);
					wd.WriteReal(node, "ImageScale", texture.Scale);
					wd.WriteReal(node, "ImageTransX", texture.TransX);
					wd.WriteReal(node, "ImageTransY", texture.TransY);
					string picdata = "";

					if (img == null) picdata = texture.SolidColor.ToString();
					else
						using (MemoryStream ms = new MemoryStream())
						{
							using (PictureGDIPlus pic = new PictureGDIPlus(img.ToSoftPicture()))
							{
								pic.Image.Save(ms, ImageFormat.Jpeg);
								picdata = Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
							}
						}

					wd.WriteString(node, "PictureData", picdata);
				}
			}

			wd.WriteInteger(where, "HatchStyle", (int)this.style);
			wd.WriteBool(where, "DrawBorder", this.DrawBorder);
			// Angle, spacing, pattern, base point and the texture reference are written only for
			// styles other than Solid, and ReadFromXml reads them under the same condition.
			if (this.style != HatchStyle.Solid)
			{
				wd.WriteReal(where, "Angle", this.angle);
				wd.WriteReal(where, "Spacing", this.spacing);
				wd.WriteReal(where, "PatternScale", this.PatternScale);
				wd.WriteString(where, "PatternName", this.PatternName);
				wd.WriteReal(where, "BasePointX", this.basepoint.x);
				wd.WriteReal(where, "BasePointY", this.basepoint.y);
				if (texturenoderef >= 0)
					wd.WriteInteger(where, "TextureFileRef", texturenoderef);
			}
			wd.WriteInteger(where, "PolyCount", this.region.Count);
			int polyindex = 0;
			foreach (Poly2d poly in this.region.Polys)
			{
				// Nodes holds x and y for each point in turn; bulges holds one entry per point.
				double[] nodes = new double[poly.NodeCount * 2];
				double[] bulges = new double[poly.NodeCount];
				string nodestag = "Nodes" + polyindex.ToString();
				bool hasbulge = false;
				int arrindex = 0;
				foreach (PolyPoint2d node in poly.Points)
				{
					// Before the two increments arrindex equals twice the point index, so the
					// shift picks the bulge slot. Example: the third point has arrindex 4, giving
					// bulges[2], nodes[4] and nodes[5].
					bulges[arrindex >> 1] = node.Bulge;
					nodes[arrindex++] = node.x;
					nodes[arrindex++] = node.y;
					if (Math.Abs(node.Bulge) > 1e-6) hasbulge = true;
				}
				string closedtag = "Closed" + polyindex.ToString();
				wd.WriteBool(where, closedtag, poly.Closed);
				wd.WriteRealArray(where, nodestag, nodes);
				// Bulges are written only when some point has a bulge above 1e-6, and the reader
				// then treats every bulge as 0.
				if (hasbulge)
				{
					nodestag = "Bulges" + polyindex.ToString();
					wd.WriteRealArray(where, nodestag, bulges);
				}
				polyindex++;
			}
		}

		/// <summary>
		/// Resolves the texture from the reader's ObjectCache by Fid. If it is not there yet, the
		/// texture is built from the matching FidObjects entry and cached for later hatches. The
		/// boundaries then replace whatever the region held before.
		/// </summary>
		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);
			int si = rd.ReadInteger(where, "TextureFileRef", -1);
			if (si >= 0)
			{
				object item;
				rd.ObjectCache.TryGetValue(si, out item);
				this.texture = item as Texture;
				if (this.texture == null)
				{
					XmlElement e = rd.Document.DocumentElement["FidObjects"];
					// A texture reference without a FidObjects node stops reading with an
					// exception.
					if (e == null) throw new Exception("Expecting FidObjects node with Fid: " + si.ToString());
					string idx = si.ToString().Trim();
					foreach (XmlNode node in e.ChildNodes)
					{
						XmlAttribute attr = node.Attributes["Fid"];
						if (attr != null && attr.Value == idx)
						{
							if (rd.ReadBool(node, "Vector", true))
							{
								this.texture = new Texture(rd.ReadInteger(node, "PictureData", 0x00FF0000));
							}
							else
							{
								MemoryStream inms = new MemoryStream(Convert.FromBase64String(rd.ReadString(node, "PictureData")));
								Bitmap outimgold = new Bitmap(inms);
								// The decoded image is redrawn into a new bitmap so the result
								// does not depend on the memory stream that is disposed next.
								Bitmap outimg = new Bitmap(outimgold.Width, outimgold.Height);
								using (Graphics gr = Graphics.FromImage(outimg))
								{
									gr.DrawImage(outimgold, 0, 0, outimgold.Width, outimgold.Height);
								}
								this.texture = new Texture(outimg);
								inms.Dispose();
								outimgold.Dispose();
								outimg.Dispose();
							}
							this.texture.Angle = rd.ReadReal(node, "Angle", 0);
							this.texture.Scale = rd.ReadReal(node, "ImageScale", 1);
							this.texture.TransX = rd.ReadReal(node, "ImageTransX", 0);
							this.texture.TransY = rd.ReadReal(node, "ImageTransY", 0);
							rd.ObjectCache[si] = texture;
						}
					}
				}
			}
			// HatchStyle is read without a default value.
			this.style = (HatchStyle)rd.ReadInteger(where, "HatchStyle");
			this.DrawBorder = rd.ReadBool(where, "DrawBorder", false);
			if (this.style != HatchStyle.Solid)
			{
				this.angle = rd.ReadReal(where, "Angle");
				this.spacing = rd.ReadReal(where, "Spacing");
				this.basepoint.x = rd.ReadReal(where, "BasePointX");
				this.basepoint.y = rd.ReadReal(where, "BasePointY");
				this.PatternScale = rd.ReadReal(where, "PatternScale", 1);
				this.PatternName = rd.ReadString(where, "PatternName", String.Empty);
			}
			// A missing PolyCount reads as one boundary, and a boundary without a Nodes entry is
			// skipped.
			int pc = rd.ReadInteger(where, "PolyCount", 1);
			region.Clear();
			for (int polyindex = 0; polyindex < pc; polyindex++)
			{
				string nodestag = "Nodes" + polyindex.ToString();
				string closedtag = "Closed" + polyindex.ToString();
				double[] nodes = rd.ReadRealArray(where, nodestag);
				if (nodes != null)
				{
					double[] bulges = rd.ReadRealArray(where, "Bulges" + polyindex.ToString());
					int count = nodes.Length / 2;
					// A bulge array whose length does not match the point count is logged and
					// dropped, so every point of that boundary gets bulge 0.
					if (bulges != null && count != bulges.Length)
					{
						rd.ErrorLog.Add("EntityPoly bulges corrupt");
						bulges = null;
					}
					Poly2d poly = new Poly2d();
					// Closed defaults to true when the attribute is absent.
					poly.Closed = rd.ReadBool(where, closedtag, true);
					for (int arrindex = 0; arrindex < count; arrindex++)
					{
						PolyPoint2d node;
						if (bulges != null) node = new PolyPoint2d(nodes[arrindex * 2], nodes[arrindex * 2 + 1], bulges[arrindex]);
						else node = new PolyPoint2d(nodes[arrindex * 2], nodes[arrindex * 2 + 1], 0);
						poly.AddRaw(node);
					}
					this.region.AddRaw(poly);
				}
			}
		}

		/// <summary>
		/// Write entity algorithmic properties to info file
		/// </summary>
		public override void WriteInfo()
		{
			Drawing drw = CoreAPI.GetDrawingOrExcept();
			CoreAPI.WriteInfoLine(LTF.Hatch.ToUpper());
			base.WriteInfo();

			// Styles without a case here, Contour among them, print "Style: undefined".
			switch (this.style)
			{
				case HatchStyle.Cross:
					CoreAPI.WriteInfoLine(LTF.Style + " " + LTF.Cross); break;
				case HatchStyle.Diagonal:
					CoreAPI.WriteInfoLine(LTF.Style + " " + LTF.Diagonal); break;
				case HatchStyle.Solid:
					CoreAPI.WriteInfoLine(LTF.Style + " " + LTF.Solid); break;
				case HatchStyle.Pattern:
					CoreAPI.WriteInfoLine(LTF.Style + " " + LTF.Pattern);
					CoreAPI.WriteInfoLine(LTF.Pattern + " " + PatternName);
					break;
				case HatchStyle.Texture:
					CoreAPI.WriteInfoLine(LTF.Style + ": Picture");
					break;
				default:
					CoreAPI.WriteInfoLine("Style: undefined");
					break;
			}

			if (this.style != HatchStyle.Solid)
			{
				CoreAPI.WriteInfoLine(LTF.Angle + " " + Format.AngleToString(drw, angle, false, true));
				CoreAPI.WriteInfoLine(LTF.Distance + " " + Format.DistToString(drw, spacing, false, true));
			}
			CoreAPI.WriteInfoLine(LTF.Point + " " + Format.PointToString(drw, this.basepoint, false));
		}
		#endregion
		/// <summary>
		/// Gives the hatch's own angle and spacing. For a known pattern it returns the smallest
		/// scaled DY and that line's own angle, which is not added to the hatch angle. A pattern
		/// with no lines leaves spacing at double.MaxValue.
		/// </summary>
		internal void GetAngleSpacing(out double angle, out double spacing)
		{
			angle = this.angle;
			spacing = this.spacing;
			if (this.style == HatchStyle.Pattern)
			{
				HatchPattern temp = HatchPattern.Patterns[PatternName];
				if (temp == null) return;
				temp = new HatchPattern(temp);
				temp.Scale(PatternScale);

				spacing = double.MaxValue;
				foreach (HatchLine hatchline in temp.Lines)
				{
					if (hatchline.DY < spacing)
					{
						spacing = hatchline.DY;
						angle = hatchline.Angle;
					}
				}
			}
		}
		#endregion
	}
}
