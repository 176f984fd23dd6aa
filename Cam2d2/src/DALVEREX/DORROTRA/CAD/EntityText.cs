using System;
using System.Collections.Generic;
using Turtle;
using System.Runtime.InteropServices;
using GDI = Turtle.OpenGL.GDI;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// 需要转换到 TrueType 使用 CreatePath 生成文字的几何。
	/// 有三种预设字体， BradeMex 专用的字体 . gfn , autocad 常用的字体 .shx . 
	/// 用户设置的字体系统中注册的 truetype 字体。
	/// </summary>
	public class EntityText : Entity , IDrawingXmlIO , IExplodable
	{

		#region Constructor
		/// <summary>
		/// Default constructor.
		/// </summary>
		public EntityText()
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="t">Entity to copy.</param>
		public EntityText(EntityText t)
			: base(t)
		{
			text = t.text;
			// The matrix is copied so that transforming the copy never moves the original.
			matrix = new Matrix2d(t.matrix);
			xjustify = t.xjustify;
			yjustify = t.yjustify;
			slantangle = t.slantangle;
			fontname = t.fontname;
		}

		/// <summary>
		/// Constructor using basepoint and angle.
		/// </summary>
		/// <param name="text">The string to put in this entity.</param>
		/// <param name="pos">Position.</param>
		/// <param name="angle">Angle of the text.</param>
		/// <param name="height">Height of the capital letters in modeling units.</param>
		public EntityText(string fontname, string text, Point2d pos, double angle, double height)
		{
			this.fontname = fontname;
			this.text = text;
			// The product is read left to right: scale to height first, then rotate, then move to
			// pos. The same order is used in the Pos setter and in the other constructor.
			this.matrix =
				Matrix2d.CreateScaling(height) *  
				Matrix2d.CreateRotation(angle) *
				Matrix2d.CreateTranslation(pos.x, pos.y);
		}

		/// <summary>
		/// Constructor using sequential values.
		/// </summary>
		/// <param name="text">The string to put in this entity.</param>
		/// <param name="pos">Position.</param>
		/// <param name="angle">Angle of the text.</param>
		/// <param name="height">Height of the capital letters in modeling units.</param>
		/// <param name="xjustify">X-Axis justification</param>
		/// <param name="yjustify">Y-Axis justification</param>
		public EntityText(string fontname, string text, Point2d pos, double angle, double height, TextJustify xjustify, TextJustify yjustify, double slantangle = 0)
		{
			this.fontname = fontname;
			this.text = text;
			this.matrix =
				Matrix2d.CreateScaling(height) *
				Matrix2d.CreateRotation(angle) *
				Matrix2d.CreateTranslation(pos.x, pos.y);
			this.xjustify = xjustify;
			this.yjustify = yjustify;
			this.slantangle = slantangle;

			// This constructor builds the path at once; the other constructors leave it to the
			// first draw or extents query.
			CreateGeometry(text);
		}

		/// <summary>
		/// 修改 Justify，这是一个比较重的函数，有较多的计算
		/// </summary>
		/// <param name="xj"></param>
		/// <param name="yj"></param>
		public void ChangeJustification(TextJustify xj , TextJustify yj ) {
			// The copy takes the new justification while this entity keeps the old one, so the
			// measured shift is the amount the text would jump; applying it afterwards keeps the
			// glyphs where they were on screen.
			EntityText lt = new EntityText(this);
			lt.XJustify = xj;
			lt.YJustify = yj;

			// Left/Left matches the first corners of the two boxes, which is enough to cancel the
			// jump.
			Vector2d v = AlignTexts(this , lt , TextJustify.Left , TextJustify.Left );

			this.XJustify = xj;
			this.YJustify = yj;
			this.Transform(Matrix2d.CreateTranslation(v.x,v.y));
		}

		/// <summary>
		/// Returns the shift that moves _lt so that the chosen corner or midpoint of its box lands
		/// on the same point of _t's box. Both boxes come from the rendered outline, so the result
		/// follows the real glyph shapes rather than the font metrics.
		/// </summary>
		private Vector2d AlignTexts( EntityText _t , EntityText _lt , TextJustify xj , TextJustify yj ) {
			Painter _p = CoreAPI.GFX.CreateDisplayPainter();
			_p.Font = _t.FontName;
			double[] lm = _p.GetTextBounds(_t.Text , _t.BasePoint.x , _t.BasePoint.y , _t.Height , _t.Angle , GetTurtleTextAlign(_t.XJustify , _t.YJustify));
			_p.Font = _lt.FontName;
			double[] lml = _p.GetTextBounds(_lt.Text , _lt.BasePoint.x , _lt.BasePoint.y , _lt.Height , _lt.Angle , GetTurtleTextAlign(_lt.XJustify , _lt.YJustify));
			_p.Dispose();

			Poly2d poly1 = new Poly2d();
			poly1.Add(lm[0] , lm[1]);
			poly1.Add(lm[2] , lm[3]);
			poly1.Add(lm[4] , lm[5]);
			poly1.Add( lm[6] , lm[7] );
			poly1.Closed = true;
			Poly2d poly2 = new Poly2d();
			poly2.Add(lml[0] , lml[1]);
			poly2.Add(lml[2] , lml[3]);
			poly2.Add(lml[4] , lml[5]);
			poly2.Add( lml[6] , lml[7] );
			poly2.Closed = true;
			
			// The painter bounds give the corner order but not a tight shape, so the aligned boxes
			// of the flattened outlines are used instead, and the painter's first corner is only
			// used to pick their start node.
			Poly2d p1 = Calc.AlignedBox(_t.ToRegion().Flatten(0.1 , FlattenMode.TrapezoidTriangulation).GetPoints());
			Poly2d p2 = Calc.AlignedBox(_lt.ToRegion().Flatten(0.1 , FlattenMode.TrapezoidTriangulation).GetPoints());

			// Rotating both boxes to start at the node nearest the painter's first corner makes
			// Arc(0)..Arc(3) refer to the same sides in both boxes, whatever order AlignedBox
			// produced.
			poly1 = SetStartNode(p1 , poly1.Start);
			poly2 = SetStartNode(p2 , poly2.Start);

			// The diagonal from corner 0 to corner 2 gives the box centre for the Center/Center
			// case.
			Line2d l1 = new Line2d( poly1.Arc(0).Start , poly1.Arc(2).Start );
			Line2d l2 = new Line2d( poly2.Arc(0).Start , poly2.Arc(2).Start );
			Vector2d v = new Vector2d(0,0);
			if( xj == TextJustify.Left ) {
				if( yj == TextJustify.Left ) {
					v = new Vector2d( poly2.Arc(0).Start , poly1.Arc(0).Start );
				} else if ( yj == TextJustify.Center ) {
					v = new Vector2d( poly2.Arc(3).MidPoint , poly1.Arc(3).MidPoint );
				} else {
					v = new Vector2d( poly2.Arc(3).Start , poly1.Arc(3).Start );
				}
			} else if( xj == TextJustify.Center ) {
				if( yj == TextJustify.Left ) {
					v = new Vector2d( poly2.Arc(0).MidPoint , poly1.Arc(0).MidPoint );
				} else if( yj == TextJustify.Center ) {
					v = new Vector2d( l2.MidPoint , l1.MidPoint );
				} else {
					v = new Vector2d( poly2.Arc(2).MidPoint , poly1.Arc(2).MidPoint );
				}
			} else {
				if( yj == TextJustify.Left ) {
					v = new Vector2d( poly2.Arc(1).Start , poly1.Arc(1).Start );
				} else if( yj == TextJustify.Center ) {
					v = new Vector2d( poly2.Arc(1).MidPoint , poly1.Arc(1).MidPoint );
				} else {
					v = new Vector2d( poly2.Arc(2).Start , poly1.Arc(2).Start );
				}
			}
			return v;
		}

		/// <summary>
		/// Picks the node nearest pt; on ties the first such node wins. An empty polygon leaves
		/// index 0.
		/// </summary>
		private Poly2d SetStartNode( Poly2d pl , PolyPoint2d pt ) {
			int minindex = 0;
			double mindis = double.MaxValue;
			for( int i = 0 ; i < pl.NodeCount ; i ++ ) {
				double d = pt.Distance(pl[i]);
				if( d < mindis ) {
					minindex = i;
					mindis = d;
				}
			}
			return pl.ChangeStart(minindex);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Font name where this text belongs.
		/// Plain filename refers to the predefined basic font used in DORROTRA.
		/// Anything else can be used by the Turtle font manager. This
		/// in effect is mostly windows fonts that are used.
		/// </summary>
		public string FontName
		{ get { return fontname; } set
			{
				if (fontname != value)
				{
					fontname = value;
					Uncache();
				}
			}
		}

		/// <summary>
		/// X Direction Justification. 基本际升降方向
		/// 使用 TextJustify.None = TextJustify.Left , 与 DXF 不同 .
		/// </summary>
		public TextJustify XJustify
		{ get { return xjustify; } set { xjustify = value;  Uncache(); } }

		
		/// <summary>
		/// Y Direction Justification  基本际升降方向
		/// 使用 TextJustify.None = TextJustify.Left , 与 DXF 不同 .
		/// </summary>
		public TextJustify YJustify
		{ get { return yjustify; } set { yjustify = value;  Uncache(); } }

		/// <summary>
		/// Angle of this text in degrees.
		/// </summary>
		public double Angle
		{
			get { return matrix.XAxis.Angle; }
			// Rotation is about the base point: move it to the origin, rotate by the difference,
			// and move it back, so the text turns in place.
			set { double diff = value - this.Angle;
			Point2d basept = this.BasePoint;
			Transform(
				Matrix2d.CreateTranslation(-basept.X, -basept.Y) *
				Matrix2d.CreateRotation(diff) *
				Matrix2d.CreateTranslation(basept.X, basept.Y)
				);
			}
		}

		/// <summary>
		/// 位置
		/// </summary>
		public Point2d Pos
		{
			get
			{
				Point2d p = new Point2d(0, 0);
				p.Transform(matrix);
				return p;
			}
			set
			{
				// Rebuilds the matrix from the current height and angle, so any other transform in
				// the matrix, such as a non-uniform scale, is dropped.
				matrix = Matrix2d.CreateScaling(Height) * Matrix2d.CreateRotation(Angle) * Matrix2d.CreateTranslation(value.x, value.y);
			}
		}

		/// <summary>
		/// Width of text, this WILL include transformation.
		/// </summary>
		public double DX
		{
			get
			{
				if (cachedpath == null)
					CreateGeometry(text);
				// The unit-space width is passed through matrix so the result is in drawing units.
				// For a width of 4.5 at height 2.5, DX is 11.25.
				Vector2d d = new Vector2d(cachedextents.Width, 0);
				d.Transform(matrix);
				return d.Length;
			}
		}

		/// <summary>
		/// The insertion point is the point at the left, or lower left, of the overall text.
		/// If the overall text is considered as a single line.
		/// </summary>
		public Point2d BasePoint
		{
			get
			{
				this.CreateGeometry(this.text);
				Point2d ret = Point2d.Origo;
				ret.Transform(matrix);
				return ret;
			}
		}

		/// <summary>
		/// Position for the lower left corner of this text.
		/// </summary>
		public Point2d LowLeft
		{
			get
			{
				if (cachedpath == null)
					this.CreateGeometry(this.text);

				Rectangle2 e = cachedpath.Extents;
				Point2d ret = new Point2d(e.XMin,e.YMin);
				ret.Transform(matrix);
				return ret;
			}
		}

		/// <summary>
		/// Height of capital letters.
		/// </summary>
		public double Height
		{
			// Height is the length of the matrix Y axis, because the path is built at unit height.
			get { return matrix.YAxis.Length; }
			set
			{
				// The current height must be nonzero. Multiplying the scale in from the left
				// resizes about the text's own origin and keeps the translation: going from 2 to 5
				// gives sf = 2.5.
				double oldh = Height;
				double sf = value / oldh;
				matrix = Matrix2d.CreateScaling(sf) * matrix;
				Uncache();
			}
		}

		/// <summary>
		/// The text string attached to this entity.
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; Uncache(); }
		}
		#endregion

		/// <summary>
		/// 从 dalverex 字体文件生成路径 , 为了更快地获取 extents , 顺带保存一个 extents box .
		/// </summary>
		/// <param name="intxt"></param>
		public void CreateGeometry(string intxt)
		{
			// The cached path is built once per text string at unit height, origin and zero angle;
			// position, size and rotation come only from matrix when drawing, so moving or
			// rotating needs no rebuild.
			if (cachedpath != null && cachedtext == intxt) return;
			string[] lines2 = intxt.Split(new char[] { '\n' });
			using (PainterGDIPlus p = new PainterGDIPlus(true))
			{
				p.Font = fontname; 
				double lh, lw, _js;
				// Font metrics are taken at size 1.0, so lh is the line spacing in text-height
				// units; filledfont decides later whether the path is filled or stroked.
				p.GetFontDim(1.0 , out lh , out lw , out _js , out filledfont);

				this.cachedtext = intxt;
				this.cachedextents = new Extents2d();
				this.cachedpath = new GFXPath();
				double y = 0;
				// The first line starts above the origin so the block sits on its justification
				// line. For 3 lines and lh = 1.2: Left (baseline) starts at y = 2.4, Center at
				// 1.2, and Right (top) at 0, stepping down by lh each line.
				if( yjustify == TextJustify.Center)
					y = Math.Max(0, lines2.Length - 1) * lh * 0.5;
				else if ( yjustify == TextJustify.Left)
					y = Math.Max(0, lines2.Length - 1) * lh ;


				// Every line uses the same alignment at x = 0, so horizontal justification is
				// applied per line, not to the block as a whole.
				TextAlign _textalign = GetTurtleTextAlign(xjustify, yjustify);
                foreach ( string line2 in lines2) {
					GFXPath pt = p.GetTextPath(line2, 0, y, 1, 0, _textalign);
					cachedpath.AppendPath(pt);
					double[] box = p.GetTextBox(line2, 0, y, 1, 0, _textalign);
					cachedextents.Append(new Extents2d(box[0], box[1], box[2], box[3]));
					y -= lh;
				}

			}
		}

		#region Drawing and Transformation
		/// <summary>
		/// Regenerate the rendering of this entity.
		/// </summary>
		/// <param name="painter"></param>
		/// <returns></returns>
		public override bool Regenerate(Painter painter)
		{
			if (base.Regenerate(painter) == false)
				return false;

			return true;
		}


		/// <summary>
		/// Direct Draw, different from the regen, it renders a non cached immediate vector
		/// representation aimed for interactive editing and so forth.
		/// </summary>
		/// <param name="painter">Painter object.</param>
		/// <param name="rd">RegenData for this regeneration.</param>
		/// <param name="drawmode">0=Normal, -1=Highlighted, 1=Dimmed.</param>
		/// <param name="drw">Drawing this entity belongs to.</param>
		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
		{
			Regenerate(painter);
			DirectDrawInternal( text , painter , regdata , drawmode );
		}

		/// <summary>
		/// 将 CAD 设置转换为 Turtle 的枚举，这种东西可能添加到 TextJustify 作为扩展方法更加贴切 .
		/// </summary>
		/// <param name="xjustify"></param>
		/// <param name="yjustify"></param>
		/// <returns></returns>
		internal static TextAlign GetTurtleTextAlign(TextJustify xjustify, TextJustify yjustify) {
			// TextJustify.Right on the Y axis means top and Left means baseline. Values that are
			// not matched leave BaseLeft.
			TextAlign _textalign = TextAlign.BaseLeft;
			switch (xjustify)
			{
				case TextJustify.Left:
					switch (yjustify)
					{
						case TextJustify.Right:
							_textalign = TextAlign.TopLeft;
							break;
						case TextJustify.Center:
							_textalign = TextAlign.MitLeft;
							break;
						case TextJustify.Left:
							_textalign = TextAlign.BaseLeft;
							break;
					}
					break;
				case TextJustify.Center:
					switch (yjustify)
					{
						case TextJustify.Right:
							_textalign = TextAlign.TopCenter;
							break;
						case TextJustify.Center:
							_textalign = TextAlign.MitCenter;
							break;
						case TextJustify.Left:
							_textalign = TextAlign.BaseCenter;
							break;
					}
					break;
				case TextJustify.Right:
					switch (yjustify)
					{
						case TextJustify.Right:
							_textalign = TextAlign.TopRight;
							break;
						case TextJustify.Center:
							_textalign = TextAlign.MitRight;
							break;
						case TextJustify.Left:
							_textalign = TextAlign.BaseRight;
							break;
					}
					break;
			}
			return _textalign ;

		}
		/// <summary>
		/// Draws the text.
		/// </summary>
		/// <param name="txt">Text to draw.</param>
		/// <param name="painter">Painter.</param>
		/// <param name="rd">Regenerator data.</param>
		/// <param name="drawmode">Drawing mode.</param>
		protected void DirectDrawInternal(string txt, Painter painter, RegenData regdata, DirectDrawMode drawmode)
		{
			this.CreateGeometry(txt);

			if (this.cachedpath == null)
				return;

			// The painter transform is restored in finally, so an early return or an exception
			// while drawing never leaves the painter's transform changed.
			Transform2 oldtr = painter.Transform;
			try
			{
				painter.FillMode = FillMode.EvenOdd;
				Rectangle2 rect = cachedpath.Extents;
				// The entity matrix is put before the current painter transform, so the path is
				// drawn in unit space and placed by the painter.
				painter.Transform = DirectDrawUtil.MatrixToTransform(matrix) * painter.Transform;

				// Visibility is tested on the untransformed path extents through the combined
				// transform, which skips drawing text that is off screen.
				if (!DirectDrawUtil.IsTransformedRectangleVisible(painter, rect))
					return;

				SetDirectPainterAttribs(painter, regdata, drawmode);

				// Outline fonts would show as hollow if stroked, so filled fonts go through
				// FillPathT.
				if (this.filledfont)
					painter.FillPathT(cachedpath);
				else
					painter.DrawPathT(cachedpath);

				painter.Transform = oldtr;
			}
			finally
			{
				painter.Transform = oldtr;
			}
		}
		#endregion

		#region Overriden/Implemented functions
		/// <summary>
		/// Returns the origin point of the text.
		/// </summary>
		public Point2d Position
		{
			get
			{
				Point2d p = new Point2d(0, 0);
				p.Transform(matrix);
				return p;
			}
		}

		/// <summary>
		/// Internal function to Uncache. In addition to resetting cachevalid this function
		/// must implement any other actions or resets that might be necessary e.g. to
		/// handle stacked caching procedures.
		/// </summary>
		public override void Uncache()
		{
			base.Uncache();
			cachedpath = null;
			cachedtext = null;
			cachedextents = null;
		}


		/// <summary>
		/// Provide a set of grip points, if there are any.
		/// </summary>
		/// <param name="grips">List of grips to add any needed to.</param>
		public override void GetGripPoints(List<Grip> grips)
		{
			//The first coordinate is the snap location to move the text
			grips.Add(new Grip(0, matrix.m02, matrix.m12));
		}

		/// <summary>
		/// Transform by using a matrix directly.
		/// </summary>
		/// <param name="matrix">Transformation matrix to use.</param>
		public override void Transform(Matrix2d matrix)
		{
			// The new transform is applied after the existing one, in the same order as the
			// matrices built in the constructors.
			this.matrix *= matrix;
			Uncache();
		}

		/// <summary>
		/// Create a copy of this entity.
		/// </summary>
		/// <returns>A copy of this entity.</returns>
		public override Entity Copy()
		{
			return new EntityText(this);
		}

		/// <summary>
		/// Compute extents for this entity including current transformations in the extents.
		/// </summary>
		/// <returns>The extents of this entity.</returns>
		public override Extents2d Extents
		{
			get
			{
				CreateGeometry(text);
				Rectangle2 r = cachedpath.GetTransformedExtents(DirectDrawUtil.MatrixToTransform(matrix));
				return new Extents2d(r.XMin, r.YMin, r.XMax, r.YMax);
			}
		}

		/// <summary>
		/// Sketch when some grip points have been stretched.
		/// </summary>
		/// <param name="s">XOR drawing device.</param>
		/// <param name="grips">The affected grips.</param>
		/// <param name="stretch">The stretch vector.</param>
		public override void SketchStretched(XORDrawer s, System.Collections.Generic.List<Grip> grips, Vector2d stretch)
		{
			Painter painter = s.GetPainter();
			// A copy is sketched, so the preview never changes the real entity.
			EntityText t = new EntityText(this);
			t.UndefineBasicProperties();
			using (new DirectSketch(painter, Matrix2d.CreateTranslation(stretch.x, stretch.y)))
				t.DirectDraw(painter, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
		}

		/// <summary>
		/// Performs the actual stretch.
		/// </summary>
		/// <param name="grips">The affected grips.</param>
		/// <param name="stretch">The stretch vector.</param>
		public override void Stretch(System.Collections.Generic.List<Grip> grips, Vector2d stretch)
		{
			Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
		}

		/// <summary>
		/// Polygonal representation of this entity.
		/// </summary>
		/// <param name="tolerance">Maximal deviation from true shape. 0 if no deviation is allowed.</param>
		/// <returns>A polygonal representation of this entity.</returns>
		public override Region2d ToRegion(double tolerance)
		{
			return ToRegion(tolerance, new Matrix2d());
		}

		/// <summary>
		/// Polygonal representation of this entity, but transformed according to a
		/// specified matrix.
		/// </summary>
		/// <param name="tolerance">Maximal deviation from true shape.</param>
		/// <param name="tr">The transformation matrix to use.</param>
		/// <returns>A polygonal representation of this entity, transformed.</returns>
		Region2d ToRegion(double tolerance, Matrix2d tr)
		{
			// The tolerance argument is replaced with one tied to the text size: 0.001 of the
			// height, and never below 1e-6.
			tolerance = Height * 0.001;
			CreateGeometry(text);
			Region2d r = DirectDrawUtil.ToRegion(cachedpath, DirectDrawUtil.MatrixToTransform(matrix *tr), Math.Max(tolerance, 1e-6));
			// Glyph contours of filled fonts are closed so they form areas; stroke fonts stay as
			// open polylines.
			if (filledfont) {
				foreach( Poly2d p in r.Polys ) {
					p.Closed = true;
				}
			}
			// Arc fitting uses a tolerance slightly wider than the flattening tolerance so the
			// fitted arcs do not undo the flattening.
			return r.ArcFit(tolerance*1.1);
		}


		/// <summary>
		/// Work method for converting transformable entities into transformable entities. For complicated entities
		/// this function transforms them just approximately but so that the limits of arc-error is never exceeded.
		/// </summary>
		/// <param name="matrix">Matrix to use for the transformation.</param>
		/// <param name="addto">List where any converted entity should be added.</param>
		public override void TransformConvert(Matrix2d matrix, List<Entity> addto)
		{
			EntityText t = Copy() as EntityText ;
			// Only the copy's matrix changes; the text is kept as text rather than turned into
			// geometry.
			t.matrix *= matrix;
			addto.Add(t);
		}

		/// <summary>
		/// Work method. This is the method of finding special intersection snaps with this
		/// primitive (Entity).
		/// </summary>
		/// <param name="otherent">The other entity we're snapping with (it may be this entity).</param>
		/// <param name="pickpos">Pick position at place of snap.</param>
		/// <param name="otherpickpos">Position at which otherent picking was forced to.</param>
		/// <param name="intpts">List of intersection points to add to.</param>
		/// <returns>Returns true if this entity is the snapping instigator, meaning it is atleast the primary entity for triggering snapping.</returns>
		public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
		{
			return false;
		}

		/// <summary>
		/// When snapping given an Uncached pickpoint
		/// </summary>
		/// <param name="type">Snap method to use.</param>
		/// <param name="pickpoint">Mouse position on this entity.</param>
		/// <param name="lastpoint">Last snap made.</param>
		/// <param name="result">Result of the snap made is returned here.</param>
		/// <returns>True if the snap was successful (I.E. found something to snap to).</returns>
		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			switch (type)
			{
				case ObjectSnapType.Grip:
					return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
			}
			return false;
		}



		/// <summary>
		/// Action to take when this entity is double clicked.
		/// </summary>
		/// <param name="self">My link list entry.</param>
		public override void OnDoubleClick(LinkListNode<Entity> self)
		{
			List<LinkListNode<Entity>> texts = new List<LinkListNode<Entity>>();
			CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> e)
			{
				// Every selected text in model space is edited together, not only the clicked one,
				// and all of them are deselected afterwards.
				if (e.Data is EntityText && (e.Data.Selected == true))
					texts.Add(e);
			});

			CoreAPI.Echo(CoreAPI.CommandString(LTF.Properties));
			EditTextForm editt = new EditTextForm();
			editt.ShowEditText(texts);

			foreach (LinkListNode<Entity> e in texts)
				e.Data.Selected = false;
		}

		/// <summary>
		/// Brief information about this particular entity.
		/// </summary>
		public override void WriteInfo()
		{
			CoreAPI.WriteInfoLine(LTF.Text.ToUpper());
			Drawing drw = CoreAPI.GetDrawingOrExcept();
			base.WriteInfo();
			CoreAPI.WriteInfoLine(LTF.Text + ": " + this.text + "");
			CoreAPI.WriteInfoLine(LTF.Height + ": " + Format.DistToString(drw, Height, false, true) + "");

			Vector2d x = new Vector2d(1, 0);
			if (matrix != null)
				x.Transform(matrix);
			CoreAPI.WriteInfoLine(LTF.Angle + ":  " + Format.AngleToString(drw, x.Angle, false, true));
			CoreAPI.WriteInfoLine("Font: " + fontname);
		}
		#endregion

		#region Xml-IO
		public Matrix2d Matrix
		{
			get { return matrix; }
			set { matrix = value; }
		}

		/// <summary>
		/// Write object to Xml.
		/// </summary>
		/// <param name="wd">Writing object.</param>
		/// <param name="where">The xml node to write it to.</param>
		public override void WriteToXml(DIGWriterData wd, ref System.Xml.XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			wd.WriteString(where, "text", text);
			wd.WriteString(where, "fontname", fontname);
			wd.WriteInteger(where, "xjustify", (int)xjustify);
			wd.WriteInteger(where, "yjustify", (int)yjustify);
			wd.WriteMatrix(where, "matrix", matrix);
			// Height is written for readers of the file; ReadFromXml ignores it and takes the
			// height from the matrix.
			wd.WriteReal(where, "height", Height);
		}

		/// <summary>
		/// Read object from Xml.
		/// </summary>
		/// <param name="rd">Reading object.</param>
		/// <param name="where">The xml node to read it from.</param>
		public override void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode where)
		{
			base.ReadFromXml(rd, where);
			this.text = rd.ReadString(where, "text", "");
			this.xjustify = (TextJustify)rd.ReadInteger(where, "xjustify", 0);
			// Missing justification values read as 0 and a missing font as Arial.
			this.yjustify = (TextJustify)rd.ReadInteger(where, "yjustify", 0); ;
			this.matrix = rd.ReadMatrix(where, "matrix", null);
			this.fontname = rd.ReadString(where, "fontname", "Arial");
			// This legacy font name is mapped to Arial on load, so such files open with a font
			// that exists.
			if (fontname.ToUpper() == "GXE.GFN")
				fontname = "Arial";
		}
		#endregion

		#region Explode functions

		/// <summary>
		/// 分解成多段线
		/// </summary>
		/// <param name="result"></param>
		/// <param name="matrix"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		public ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
		{


			// Multi-line text always breaks into one text entity per line; single-line text only
			// becomes polylines when the readjsonnotconvert setting is on.
			if (text.Contains("\n"))
				return this.ExplodeMultiLineText(result, matrix, recursive);

			if (!CoreAPI.GetBoolean("readjsonnotconvert"))
				return ActionBehaviour.NotPossible;

			else
			{
				// The 0.001 passed here is replaced inside ToRegion by a tolerance based on
				// height.
				Region2d rg = ToRegion(0.001, matrix);
				foreach (Poly2d p in rg.Polys)
				{
					EntityPoly a = new EntityPoly(p);
					this.CopyBasePropertiesTo(a);
					result.Add(a);
				}
				return ActionBehaviour.Done;
			}
		}

		/// <summary>
		/// Returns the line spacing at unit height; multiply it by Height to get drawing units.
		/// </summary>
		public double GetLineSpacing() {
			double lh, lw, _js;
			using (PainterGDIPlus p = new PainterGDIPlus(true))
			{
				p.Font = fontname;
				bool filled;
				p.GetFontDim(1.0, out lh, out lw, out _js, out filled);
			}
			return lh;
		}
		/// <summary>
		/// 方法解析多行文本
		/// 兼顾 justify 进行解析
		/// </summary>
		/// <param name="result"></param>
		/// <param name="matrix"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		public ActionBehaviour ExplodeMultiLineText(List<Entity> result, Matrix2d matrix, bool recursive) {
			EntityText t = new EntityText( this );
			// The copy is turned back to angle 0 so the line offsets can be laid out along plain x
			// and y; they are turned back afterwards with the inverse rotation.
			Matrix2d invm = Matrix2d.CreateRotation(-t.Angle) ;
			t.Transform(invm);
			string [] ss = this.Text.Split(new char[]{'\n'});
			for ( int i = 0 ; i < ss.Length ; i ++ ) {
				// Carriage returns and tabs at the ends of each line are removed so Windows line
				// endings do not show up in the single-line texts.
				ss[i] = ss[i].Trim(new char[]{'\r','\t'});
			}

			double lh = GetLineSpacing();

            lh *= this.Height;

			double yy = 0;
			// yy is the offset of the bottom line from the base point. For 3 lines, lh = 1.2 and
			// Height = 1: Right (top) gives -3.4, Center -1.7, Left 0, and each line above adds
			// lh.
			if( yjustify == TextJustify.Right )
				yy = -lh * (ss.Length -1 ) - Height ;
			else if ( yjustify == TextJustify.Center )
				yy = -lh * (ss.Length - 1) * 0.5 - Height * 0.5 ;

			List<EntityText> lst = new List<EntityText>();
			// Lines are placed from the bottom up, so yy grows by lh for each earlier line.
			for ( int i = ss.Length - 1 ; i>= 0 ; i-- ) {
				string s = ss[i];
				EntityText et = new EntityText( fontname , s , t.BasePoint , t.Angle , t.Height );
				this.CopyBasePropertiesTo(et);
				double xx = 0;
				if( xjustify == TextJustify.Right ) {
					// Each line is shifted left by all or half of its own width, giving per-line
					// right or center justification from a left-aligned text.
					xx = -et.DX ;
				} else if ( xjustify == TextJustify.Center ) {
					xx = -et.DX * 0.5;
				}
				et.Transform(Matrix2d.CreateTranslation(xx,yy));
				lst.Add(et);
				yy += lh;
			}
			// All line offsets were computed at zero angle, so the inverse rotation puts each line
			// back at the original angle.
			Matrix2d m = invm.Inverse;
			foreach( EntityText e in lst ) {
				e.Transform(m);
				e.Transform(matrix);
				result.Add(e);
			}
			return ActionBehaviour.Done;
		}
		#endregion

		#region FONT ENUM AND MULTILINE TEXT

		public static List<EnumeratedFont> EnumerateFonts()
		{
			List<EnumeratedFont> _list = new List<EnumeratedFont>();
			_list.Add(new EnumeratedFont("DALVEREX Basic Font", "Arial", EnumeratedFontType.GFN));

			string spath = CoreAPI.PathShared + "fonts\\";
			// The shared fonts folder is created if missing so the listing does not fail on a new
			// install.
			if (!System.IO.Directory.Exists(spath))
				System.IO.Directory.CreateDirectory(spath);
			foreach (string filename in System.IO.Directory.GetFiles(spath, "????????.shx"))
			{
				string fname = System.IO.Path.GetFileNameWithoutExtension(filename);
				_list.Add(new EnumeratedFont(fname, "file://" + filename, EnumeratedFontType.SHX));
			}

			var fonts = new System.Drawing.Text.InstalledFontCollection();
			foreach (var font in fonts.Families)
			{
				string name = font.Name;
				_list.Add(new EnumeratedFont(name, name, EnumeratedFontType.Truetype));
			}
			fonts.Dispose() ;
			return _list;

		}

		public static List<char> EnumerateGlyphs(string fontid)
		{
			try
			{
				// File fonts cannot be queried through GDI, so a fixed character set is returned,
				// sorted, and it may contain duplicates.
				if (fontid.StartsWith("file://"))
				{
					List<char> ll = new List<char>();
					//最大字库
					String ts = @"!゚゛。゜゠ァアィイゥウェエォオカ
ガキギクグケゲコゴサザシジスズセゼソゾタダチヂ
ッツヅテデトドナニヌネノハバパヒビピフブプヘベ
ペホボポマミムメモャヤュユョヨラリルレロワヲンヴヵヶ𠮟髙𠮷
﹅︙ⅰⅱⅲⅳⅴⅵⅶⅷⅸⅹ⩻∬⫓Øቍቔᓻᓼᓾᓿ↺  ‐‒–—
―‖‗‘’‚‛“”„‟†‡‥…‧‰′″‵‹›‼⁄⁇⁈⁉⁑⁻₁∂℗№℡
ℬℯℰℱℳ⅛⅜⅝⅞∁∃∅∆∇∑∫√∝∠∥∧∨∩∪
∴∵∽≒≔≠≡≤≥≦≧≪≫⊂⊃⊆⊇⊥⊿①②③④⑤
⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳⑴⑵⑶⑷⑸
⑹⑺⑻⑼⑽⑾⑿⒀⒁⒂⒃⒄⒅⒆⒇─│┌┐┘└├┬┤┴┼
┿╀├┠┼╊┣╂╋Ⓐⓐ❶❷❸❹❺❻❼❽❾❿➀➁➂➃➄➅➆
ⅠⅡⅢⅣⅤⅥⅦⅧⅨⅩⅪⅫ㍻〒不㍑㏍Α◆ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥ
ΦΧΨΩⅰⅱⅲⅳⅴⅵⅶⅷⅸⅹ㍉㌔㌢㍍㌘㌧㌃㌶㍑㍗㌍㌦㌣㌫㍊㌻㎜㎝㎞㎎㎏㏄㎡㍻〝〟№㏍℡
㊤㊥㊦㊧㊨㉑㉒㉓㉔㉕㉖㉗㉘㉙㉚㍾㍽㍼≒≡∫∮∑√⊥∠∟⊿∵∩∪ⅢⅣⅤⅥⅦⅧⅨⅪⅫ①②③
④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳⑴⑵⑶⑷⑸⑹⑺⑻⑼⑽⑾⑿⒀⒁⒂⒃⒄⒅⒆⒇
ⅠⅡⅢ㍊㍍㎾㎿㍻№㍗㍼㍽㍾㏍℡㊤㊥㊦㊧㊨㉑㉒㉓㉔㉕㉖㉗㉘㉙㉚㏈㏘㏃㏔㏚㏕㎀㎁㎂㎃㎄㎅㎆㎇㎈
㎉㎊㎋㎌㎍㎎㎏㎐㎑㎒㎓㎔㎕㎖㎗㎘㎙㎚㎛㎜㎝㎞㎟㎠㎡㎢㎣㎤㎥㎦㎧㎨㎩㎪㎫㎬㎭㎮㎯㏐㏑㏒㏓㏔㏕㎺㎻㎼㎽㎾㎿㎖㏄㏌㏲㏳㏴㏵㏶㏷㏸㏹㏺㏻
㏼㏽㏾∱∲∳╔╦╗═╬╠╣╚╩╝║╓╥╖╒╤╕╞╪╡╙╨╜─╫╟╢╘╧╛┬┴├┼┤ⅠⅡⅢⅣⅤⅥⅦⅧⅨⅩⅪⅫ！＂＃＄％＆＇＼＾＿｀｜￠＄￡￥＋－×÷＝≠＜＞＇＂°′∥↑↓←
→≒÷∬∮∼‘’“”〔〕｛｝［］《》≦≧…‐∴∵♂♀☞☜◎⇒⇔♯♭▲▼△▽⊙◯
●★◇◆□■↗↘↙↖♪◁〆◁¢£♮ʼ""＇∞°…￢￣‿﹉‾₩А
ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩαβγδεζηθικλμνξο
πρσςτυφχψω αβγδεζηθικλμνξοπρσςτυφχψω АБВГ
ДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ абвгдеёжз
ийклмнопрстуфхцчшщъыьэюя─│┌┐┘└├┬┤┴┼━┃┏┓┛┗┣┳┫┻╋└┌├┤┐┤┘├┴┬─┼├╋
┓┳┃╋┗┻┛┣━╋└┌┣┳┫┻┛┗┓━┻┳┗└┌┃━└┌┐┘├┤┬┴┼┘╋┗┛┓┏┣┻┳┫╋━┃├┐┤┬┴┼
│ⅰⅱⅲⅳⅴⅵⅶⅷⅸⅹ￢￤＇＂㈱№℡∵纊褜鍈銈蓜俉炻昱棈鋹曻彅丨仡仼伀伃伹佖侒侊侚侔俍偀倢俿倞偆偰偂傔僳儁兛兙兛兞
冼凉刕劜劦勀勛匀匇匤卲厓厲叝﨎咜咊咩哿喆坙坥垬埈埇﨏塚增墲夋奓奛奝奣妤妺孖寀甯寘寬尞岦岺峵崧嵓﨑嵂
嵭嶸嶹巐弡弴彧德忞恝悅悊惞惕愠惲愑愷愰憘戓抦揵摠撝搢斅暋\t暠曅曡曣曺曻朎朏杦枻桒 柀栁桄棏﨓楨﨔榘槢樰橫
橆橳橾櫢櫤毖氿汜沆汯泚洄涇浯涖涬淏淸淲淼渹湜渧渼溿澈澵濵瀅瀇瀨炅炫焏煜煆煇凞燁燾犱\t犾猤猪獷玽珉珖珣
珒琇珵琦琪琩琮瑢璉璟甁畯皂皜皞皛皦益睆劯砡硎硤硺礰礼神禥禮禛稳窊窗竫箇箭箱篆篺簆簎簈簞簰簳籙精糒索綉線
綖绉緅緖締缾罍罇罉罣羽羯膓膭膮臈臈艹艻苆茆虒蘱蛔蛩蜶蝓螞蟧血衂衲袴裵覇覩覚覯覰觧訃訙訞詗誝読譓譱讔谳診豈豈貆豝貌賁贖
赶辶迯逎逤逦鄧鄭鄰醙醴釿鈥鈨鈮鈼鉐鉾銏閒鋽錡鍜鎤鎰鏞鐤鑓霳靑頊頍顚顥颷饂馞駂駖駞駱駺駻驪骭骯髄髏鬒鬴鮱鯠鰯鰵鵆鵞鵫鶴
鷗鷲鷺鹵鹼麕麞麢黑鼇㐪㑃㑇㑤㒞㒻㓁㓚㔉㔎㔨㕰㖂㖙㗰㗼㗽㘩㙞㚢㛏㛫㜭㝱㞁㟆㟡㠣㡸㤈㤔㤖㥓㨘
㨛㩉㩮㪎㪚㪠㬎㬙㭂㭎㭖㯏㯓㯗㯠㰟㱕㱘㱩㱮㲼㲾㳙㳢㳻㴓㴛㴽㵆㶸㶺㷎㸆㸾㼆㽓㿏䁷䁻䂖䂯䃬\t䅟
䇛䉼䏙䒑\t䓎䗖䗨䘵䙌䚏䚯䛐䟯㐂䜘䝼䢛䢝䤀䤂䤩㒸䦃䧦\t䨻䪂䬞㑂㑆䲁㑠㒢㓟㔥㣔㣔㥔䳏
䭉㥲㧈㧐㧟㨥㨹㩙㩾㪈㪘㬉㬢㯬㯮㰥㰾㰿㱅㲎㲐㳇㴦㵈㵻䶪\t‐‒–—―‖‗‘’‚‛“”„‟†‡‥…‧‰′″‵‹›‼⁄⁇⁈
⁉⁑⁻₁∂℗№℡ℬℯℰℱℳ⅛⅜⅝⅞∁∃∅∆∇∑∫√∝∠∥∧∨∩∪∴∵∽≒≔≠≡≤≥≦≧≪≫⊂⊃⊆⊇⊥
⊿①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳⑴⑵⑶⑷⑸⑹⑺⑻⑼⑽⑾⑿⒀⒁⒂⒃⒄⒅⒆⒇─│┌┐┘└├┬┤
┴┼╂㏠㏡㏢㏣㏤㏥㏦㏧㏨㏩㏪㏫㏬㏭㏮㏯㏰㏱㏲㏳㏴㏵㏶㏷㏸㏹㏺㏻㏼㏽㏾ⅠⅡⅢⅣⅤⅥⅦⅧⅨⅩⅪⅫ¿!ŒœŠšŸ«¦©®°_–-­&‘’“”·‐〜¡？！…‥（．，）〔〕［］｛｝〈〉《》［］｛｝
〔〕〈〉《》「」『』【】×÷=≠＜＞≦≧〒∽≒≡＿＾‖＼／∫∬∀∃√∽∝∴∵∂
∬∫∵∀∃∈∋⊆⊇⊂⊃∪∩⊕⊗⊥∠∞∇≡≒≪≫∟⊿°′″℃￥＄￠￡％＃＆＊＠§☆★○●◎◇◆□■△▲▽▼※〒→←↑↓〓∥∧∨￢⇒⇔∴∵∝∫∬　ABCDEFGHIJKLMNOPQRSTUVW
XYZＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺabcdefghijklmnopqrstuvwxyz０１２３４
５６７８９ａｂｃｄａｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ0123456789あいうえおアイ
ウエオカガキギクグケゲコゴサザシジスズセゼソゾタダチヂッツヅテデトドナニヌネノハバパヒビピフブプヘベペホボポマミムメモャヤュユョヨラリルレロ
ヲンヴヵヶｳﾞｶﾞｷﾞｸﾞｹﾞｺﾞｻﾞｼﾞｽﾞｾﾞｿﾞﾀﾞﾁﾞﾂﾞﾃﾞﾄﾞﾊﾞﾊﾟﾋﾞﾋﾟﾌﾞﾌﾟﾍﾞﾍﾟﾎﾞﾎﾟﾜﾞｦﾞﾝﾞただ！!? ：；、。・…゛゜ˇ¸＾￣＿ーΑαАа
АаБбВвГгДдЕеёЁ
ЖжЗзИиЙйКкЛлМмНнОоПп
РрСсТтУуФфХхЦцЧчШшЩщ
ЪъЫыЬьЭэЮюЯя─═│║┌╒╔┐╕╗└╘╚┘╛╝├╞╠┤╡╣┬╤╦┴╧╩┼╪╬▀▄█
▌▐░▒▓⌒₀₁₂₃₄₅₆₇₈₉₊₋₌₍₎^｜▁＋－＜＝＞｛｝≠√∼/＼＄￡￥＃＆＊＠☆★○◎●◇◆□■△
▲▽▼→←↑↓∈∋⊆⊇⊂⊃∪∩∧∨￢⇒⇔∀∃⊥∥∠⌒∞∝∂∵∫∬≒≡≠√$¥¢￠£％‰♯♭♪†‡¶@
§☆★〒２０１
ｌ１１１!!!!CＬ(IＩｌ１)０oＯＣＳ２０１AＡＨ１０1Ｉｌ
⊿
            ﬀﬁﬂﬃﬄﬅﬆﬓﬔﬕﬖﬗﬠﬡﬢﬣﬤﬥﬦﬧﬨ﬩שׁשׂשּׁשּׂאַאָאּבּגּדּהּוּזּטּיּךּכּלּמּנּסּףּפּצּקּרּשּתּוֹבֿכֿפֿאּטּלּ
";
                    ll.AddRange(ts);
					ll.Sort();
					return ll;
				}
				else
				{
					using (System.Drawing.Font mfont = new System.Drawing.Font(fontid, 12F))
					{
						return GetAvailableChars(mfont);
					}
				}
			}
			catch
			{
				return new List<char>();
			}
		}



		public override object GetAttribute(string which)
		{
			switch (which)
			{
				case "text":
					return this.Text;
				case "pos":
					return this.BasePoint;
				case "angle":
					return this.Angle;
				default:
					return base.GetAttribute(which);
			}
		}

		public override void SetAttribute(string which, object value)
		{
			switch (which)
			{
				case "text":
					if (value is string)
						this.text = value as string;
					break;
				default:
					base.SetAttribute(which, value);
					break;
			}
		}

		#endregion

		/// <summary>
		/// 获得  char 可用的字符串
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		static List<char> GetAvailableChars(System.Drawing.Font f)
		{

			List<char> availableChars = new List<char>();
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1))
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				{
					IntPtr hdc = g.GetHdc();
					GDI.SelectObject(hdc, f.ToHfont());
					// GetGlyphIndicesW uses UTF-16.
					ushort[] charSequence = new ushort[65535];
					for (int i = 0; i < 65535; ++i)
					{
						charSequence[i] = (ushort)i;
					}

					ushort[] glyphIndices = new ushort[65535];
					uint dwFlags = 1; // GGI_MARK_NONEXISTING_GLYPHS
					uint result = GetGlyphIndicesW(hdc,
						charSequence,
						// the length of the input array
						65535,
						// where to store the result
						ref glyphIndices[0],
						dwFlags);
					for (int i = 0; i < result; ++i)
					{
						// With the flag set, a missing glyph is reported as 0xFFFF; glyph index 0
						// is skipped as well.
						if (glyphIndices[i] != 65535 && glyphIndices[i] != 0)
							availableChars.Add((char)i);
					}
					// The device context must be released before the Graphics object is disposed.
					g.ReleaseHdc(hdc);
				}
			}
			return availableChars;
		}

		#region DALVEREX Font API emulation
		[DllImport("gdi32.dll", EntryPoint = "GetGlyphIndicesW")]
		private static extern uint GetGlyphIndicesW(IntPtr hdc,
			ushort[] text,
			int c,
			ref ushort pgi,
			uint flags);
		#endregion
		#region Instance Fields
		/// <summary>
		/// Text string to output.
		/// </summary>
		protected string text = "";
		protected TextJustify xjustify;
		protected TextJustify yjustify;
		/// <summary>
		/// The text's position, height and angle are all held in this matrix; there are no separate
		/// fields for them.
		/// </summary>
		protected Matrix2d matrix = new Matrix2d();
		protected double slantangle;
		protected string fontname;
		bool filledfont;
		#endregion

		#region Cache
		//Should be reset when Uncache
		Turtle.GFXPath cachedpath;
		/// <summary>
		/// The text that the cached path was built from; a different string forces a rebuild.
		/// </summary>
		string cachedtext;
		Extents2d cachedextents;
		#endregion

	}

	public class EnumeratedFont
	{
		public EnumeratedFont(string name, string fontid, EnumeratedFontType type)
		{
			this.Name = name;
			this.FontID = fontid;
			this.Type = type;
		}
		public string Name;
		public string FontID;
		public EnumeratedFontType Type;

		public override string ToString()
		{
			return this.Name;
		}
	}
}
