using System;
using System.Collections.Generic;
using System.Xml;
using Turtle;
using DALVEREX.Genamo;
using DORROTRA.ILISP;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Summary description for Entity.
	/// </summary>


	[Serializable]
	public abstract class Entity : IDrawingXmlIO, IDisposable

	{

		/*****************************************************************************************
		 * The most important member function is SketchStretched, that sketches grips
		 * being stretched. It is used by a couple of inplace classes in Features.Modify.cs
		 * and also more directly from editing.cs#MoveGrip
		 * The Stretch should update all geometry.
		 * Transform translate rotate and scale by applying a matrix.
		 * 
		 * GetGripPoints is used by when the object is selected
		 * Extents supposedly returns the extents of the object
		 * ToRegion converts the object to a region
		 */

		#region Fields
		protected LinkListNode<BlockDefinition> block;
		private LinkListNode<LineType> linetype;
		protected Guid guid;
		private LinkListNode<Layer> layer;
		private LineTypeID linetypeid;
		private float z;
		private bool selected;
		private List<Grip> grips;
		private double ltscale;
		private Dictionary<string, string> xdata;
		private bool isRegenerated;
		protected Extents2d cachedSelectionExtents;
		private int color = CadColor.CurrentColor;
		private double opacity = 1;
		private LineWeightID lineweightid = LineWeightID.Undefined;
		#endregion

		#region MAIN member funcions, shared by all DORROTRA API
		/// <summary>
		/// Creates a copy of the object.
		/// </summary>
		/// <returns>The copy.</returns>
		public abstract Entity Copy();

		/// <summary>
		/// Fills the list with the grip points of the entity.
		/// </summary>
		/// <param name="grips"></param>
		public abstract void GetGripPoints(List<Grip> grips);


		//** sketching, drawing and transforming entities 


		/// <summary>
		/// Draws the entity but with updated grips. Used to track what happens to the entity 
		/// as it is being stretched by the user (using grips).
		/// </summary>
		/// <param name="s"></param>
		/// <param name="grips"></param>
		/// <param name="stretch"></param>
		public abstract void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch);


		/// <summary>
		/// Moves the grip to a new position and updates the entity accordingly.
		/// </summary>
		/// <param name="grips"></param>
		/// <param name="stretch"></param>
		public abstract void Stretch(List<Grip> grips, Vector2d stretch);


		/// <summary>
		/// Transforms the entity by a matrix.
		/// </summary>
		/// <param name="matrix"></param>
		public abstract void Transform(Matrix2d matrix);


		//** properties
		/// <summary>
		/// Gets the exents of the enity
		/// </summary>
		public abstract Extents2d Extents { get; }

		/// <summary>
		/// Converts the entity to a 2d region. Arcs are flattened and aproximated by straight lines if necessary
		/// </summary>
		/// <returns>The region aproximating the entity.</returns>
		public abstract Region2d ToRegion(double tolerance);
		#endregion

		#region helpers
		/// <summary>
		/// Get XDATA property
		/// </summary>
		/// <returns></returns>
		public Dictionary<string,string> GetXDATA() 
		{
			return xdata;
		}
		/// <summary>
		/// Get XDATA property
		/// </summary>
		/// <returns></returns>
		public string GetXDATA(string key, string def) 
		{
			if (xdata == null) return def;
			if (!xdata.ContainsKey(key)) return def;
			return xdata[key];
			
		}
		/// <summary>
		/// Set XDATA
		/// </summary>
		/// <param name="key"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		public string SetXDATA(string key, string val) 
		{
			if (xdata == null) xdata = new Dictionary<string, string>();
			return (xdata[key] = val);
		}
		#endregion
		#region GetTangentAtPoint

		/// <summary>
		/// returns the object's direction at the given point.
		/// usually, a single tangent is given for all curves, except lines
		/// which can return their line response, and arcs and circles which can
		/// return 2 tangents (the outward and inward tangents)
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public virtual List<double> GetTangentAtPoint(Point2d pt)
		{
			List<double> res = new List<double>();
			// Param or Eval may throw for a point that is not on the poly. In that case an empty
			// list is returned instead of an exception.
			Poly2d pl = ToPoly();
			double t;
			try
			{
				t = pl.Param(pt);
				double a;
				pl.Eval(t, out a);
				res.Add(a);
			}
			catch 
			{
				return res;
			}
			return res;
		}
		#endregion

		#region GetAtrribute & SetAttribute, to handle extended properties

		
		public virtual object GetAttribute(string which)
		{
			if (which == atrNames.Color) return color;
			if (which == atrNames.Layer) return layer == null ? null : layer.Data.Name;
			if (which == atrNames.Length) return ToPoly().Length;
			if (which == atrNames.Type)
			{
				// The class name is upper-cased and an "ENTITY" prefix is stripped. For example,
				// EntityLine gives "LINE".
				string res = GetType().Name.ToUpper();
				if (res.StartsWith("ENTITY")) res = res.Substring(6); 
				return res;
			}
			if (which == atrNames.Selected) return selected;
			if (which == atrNames.Extents)
			{
				Extents2d e = Extents;
				return LispEngine.ArrayToList(new List<object> { e.Left, e.Bottom, e.Right, e.Top });
			}
			// Names that are not known attributes fall through to xdata. Null is returned when the
			// name is not found there either.
			if ((xdata != null) && (xdata.ContainsKey(which))) return xdata[which];
			return null;
		}

		public virtual void SetAttribute(string which, object value)
		{
			if (which == atrNames.Color)
			{
				// Probably already overrided by layers and other entities
				this.color = (int) value;
			}

			else if (which == atrNames.Layer)
			{
				string layername = (string) value;
				this.layer = CoreAPI.CurrentDrawing.AddLayer(new Layer(layername, -1), true);
			}
				
			else if (which == atrNames.Selected)
			{
				// probably already overrided by regdat
				this.Selected = value != null;
			}

            else if (which == atrNames.Z)
            {
                // Both a float and a double are accepted. Any other boxed type throws at the cast.
                if (value is float) this.Z = (float)value;
                else this.Z = (float)(double)value;
            }

            else if (which == atrNames.LineWeightID)
            {
                // The line weight index is clamped to 0..25. For example, 30 becomes 25 and -3
                // becomes 0.
                int li = (int)value;
                if (li < 0) li = 0;
                if (li > 25) li = 25;
                this.LineWeightID = (LineWeightID)li;
                
            }
			else
			{
				// Unknown attributes are stored as text in xdata, so the original type is lost on
				// GetAttribute.
				if (xdata == null) xdata = new Dictionary<string, string>();
				xdata[which] = value.ToString();
			}
		}
		#endregion

		#region Constructors

		/// <summary> Constructs an entity. Called by every entity constructor. </summary>
		public Entity() { guid = Guid.NewGuid(); }
		
		
		
		/// <summary>
		/// Constructor for copied objects.
		/// </summary>
		/// <param name="e"></param>
		public Entity(Entity e)
		{
			// A copy always gets a new Guid, no block, no selection and no cached grips. Its xdata
			// is a separate dictionary, so editing the copy does not touch the source.
			guid = Guid.NewGuid();
			block = null; //!
			linetype = e.linetype;
			linetypeid = e.linetypeid;
			layer = e.Layer;
			color = e.color;
			opacity = e.opacity;
			lineweightid = e.lineweightid;
			z = e.z;
			selected = false;
			ltscale = e.ltscale;
			grips = null;
			if (e.xdata != null) xdata = new Dictionary <string, string> (e.xdata);
		}

		#endregion

		#region CopyBasePropertiesTo
		/// <summary>
		/// Copy properties of this object to the target one.
		/// </summary>
		/// <param name="target"></param>
		public void CopyBasePropertiesTo(Entity target)
		{
			target.linetype = this.linetype;
			target.linetypeid = this.linetypeid;
			target.layer = this.layer;
			target.color = this.color;
			target.opacity = this.opacity;
			target.lineweightid = this.lineweightid;
			target.z = this.z;
			target.ltscale = this.ltscale;
			// The source's xdata is merged without overwriting. Keys the target already has keep
			// the target's values.
			if (this.xdata != null)
			{
				if (target.xdata == null)
				{
					target.xdata = new Dictionary<string, string>(this.xdata);
				}
				else
				{
                    foreach (KeyValuePair<string, string> lv_pair in this.xdata)
					{
                        if (!target.xdata.ContainsKey(lv_pair.Key)) target.xdata[lv_pair.Key] = lv_pair.Value;
					}

				}
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// The block the entity was created in. null if it is in modelspace.
		/// </summary>
		public LinkListNode<BlockDefinition> Block
		{
			get
			{
				return block;
			}
			set
			{
				block = value;
			}
		}

		/// <summary>
		/// The Z (depth) coordinate of this entity. Default is zero.
		/// </summary>
		public float Z
		{
			get
			{
				return z;
			}
			set
			{
				z = value;
			}
		}


		/// <summary>
		/// Returns the drawing this entity is in.
		/// </summary>
		public Drawing Drawing
		{
			get
			{
                LinkListNode<BlockDefinition> bl = this.Block;
                if (bl == null) return null;
                return bl.Data.Drawing;
			}
		}
		
		/// <summary> A collection of the grip points of this entity. </summary>
		public List<Grip> Grips
		{
			get
			{
				// Grips are built lazily and rebuilt when the list is empty. Uncache sets grips to
				// null to force a rebuild after the geometry changes.
				if (grips == null || grips.Count == 0)
				{
					grips = new List<Grip>();
					this.GetGripPoints(grips);
				}
				return grips;
			}
		}

		/// <summary>
		/// Gets / Sets the linetypescale.
		/// </summary>
		public double LineTypeScale
		{
			// The scale is stored as a magnitude, so -2 is stored as 2.
			set { ltscale = System.Math.Abs(value); }
			get	{ return ltscale; }
		}

		/// <summary>
		/// The layer this entity is on.
		/// </summary>
		public LinkListNode<Layer> Layer
		{
			get
			{
				return layer;
			}
			set
			{
				layer = value;
			}
		}

		/// <summary>
		/// Returns true if the entity is selected.
		/// </summary>
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
			}
		}

		/// <summary>
		/// Gets or sets a value defining if the entity has
		/// a unique lineweight or follows the one of the layer.
		/// </summary>
		public LineWeightID LineWeightID
		{
			get
			{
				return lineweightid;
			}
			set
			{
				lineweightid = value;
			}
		}

		/// <summary>
		/// Gets or sets a value defining if the entity has
		/// a unique linetype or follows the one of the layer.
		/// </summary>
		public LineTypeID LineTypeID 
		{
			get
			{
				return linetypeid;
			}
			set
			{
				linetypeid = value;
			}
		}

		/// <summary>
		/// Gets or sets the Guid.
		/// </summary>
		public Guid Guid
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}


		/// <summary>
		/// The line type used to draw the entity on the screen and plot it.
		/// </summary>
		public LinkListNode<LineType> LineType
		{
			get
			{
				return linetype;
			}
			set
			{
				linetype = value;
			}
		}




		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the color of the entity.
		/// </summary>
		public int Color
		{
			get
			{
				return color;
			}
			set
			{
				// Cached grips and extents are dropped only when the colour actually changes.
				if (value != color)
				{
					color = value;
					Uncache();
				}
			}
		}

		/// <summary>
		/// Gets or sets the opacity of the entity.
		/// </summary>
		public double Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				// Opacity is kept within 0.05..1. For example, 0 becomes 0.05 and 1.5 becomes 1.
				// This setter does not call Uncache.
				double clamped = Turtle.MathUtil.Clamp(value, 0.05, 1);
				if (clamped != opacity)
				{
					opacity = clamped;
				}
			}
		}

		/// <summary>
		/// Sets the color of the entity.
		/// </summary>
		/// <param name="col"></param>
		public virtual void SetColor(int col)
		{
			this.Color = col;
		}

        /// <summary>
        /// Calculates the physical colors this object should be draw in.
        /// Can be subblock draw color or regular.
        /// </summary>
        /// <returns></returns>
        public int PhysicalColor(RegenData regdat)
        {
            // block color
            if (color == CadColor.ByBlock)
            {
                // Colour 257 means "by block". When plotting, the raw block colour index is
                // returned and index 7 is turned into 0. On screen it is turned into RGB.
                if (regdat.ForPlotting) return regdat.BlockColorIndex == CadColor.Foreground ? 0 : regdat.BlockColorIndex;
                return ColorUtil.DORROTRAIntToRGB(regdat.BlockColorIndex);
            }
            // layer color
            if (color == CadColor.ByLayer)
            {
                // Colour 256 means "by layer". With no layer the entity falls back to index 7, so
                // the lookup below never reaches a null layer.
                if (layer == null) return ColorUtil.DORROTRAIntToRGB(CadColor.Foreground);
                if (regdat.ForPlotting) return this.Layer.Data.ColorIndex;
                return ColorUtil.DORROTRAIntToRGB(layer.Data.ColorIndex);
            }
            // A positive colour is a direct colour index. Plotting gets the index and the screen
            // gets RGB.
            if (color > 0)
            {
                if (regdat.ForPlotting) return color;
                return ColorUtil.DORROTRAIntToRGB(color);
            }
            // Zero and negative values store a packed RGB value as its negative, so negating and
            // masking to 24 bits gives the RGB. For example, -0x00FF00 becomes 0x00FF00. When
            // plotting, the raw negative value is passed on unchanged.
            if (regdat.ForPlotting) return color;
            return ((-color) & 0xffffff);
        }
		#endregion

        #region PhysicalLineType

		/// <summary>
		/// Returns the actual line type iside block. E.g. ByBlock is already evaluated.
		/// Layer line type is returned as well.
		/// </summary>
		/// <returns></returns>
		public LinkListNode<LineType> PhysicalLineType(RegenData rd)
		{
            Drawing drw = this.Drawing;
            if (drw == null) return linetype;
            if (linetype == drw.LineTypeByBlock)
			{
				if (rd.BlockLineType != null) return rd.BlockLineType; // can be null
				return linetype;
			}
			if (linetype == drw.LineTypeByLayer)
			{
				Layer layer = this.Layer == null ? null : this.Layer.Data;
				if (layer == null) return linetype;
				return layer.LineType;
			}
			return linetype;
		}
		#endregion

		#region PhysicalLineWeight

		/// <summary>
		/// Rerturns physical line weight to be used by the painter prior to drawing.
		/// </summary>
		/// <param name="regdat"></param>
		/// <param name="lwtindex"></param>
		/// <returns></returns>
		public double PhysicalLineWeight(RegenData regdat, LineWeightID lwtindex)
		{
			LineWeightID lindex;
			// ByLayer reads the layer's weight and gives 0 when there is no layer. Index 0 means
			// ByBlock and takes the weight from regdat.
			if (lwtindex == LineWeightID.ByLayer)
			{
				if (this.layer == null) return 0;
				lindex = this.layer.Data.LineWeightID;
			}
			else if (lwtindex == LineWeightID.ByBlock)
			{
				lindex = regdat.BlockLineWeightIndex;
				// inherit from block
			}
			else
			{
				lindex = lwtindex;
			}
			if (regdat.ForPlotting)
			{
                return LineWeight.LineWeightMillimeter(lindex);
			}
			else
			{
                // On screen the millimetre weight is multiplied by regdat.LineWeightScale.
                // Plotting uses plain millimetres.
                return LineWeight.LineWeightMillimeter(lindex) * regdat.LineWeightScale;
			}
		}
		#endregion


		#region Copy2

		/// <summary>
		/// Copies basic properties from <c>this</c> to <c>res</c>. Is Virtual.
		/// </summary>
		/// <param name="res">The new copied object</param>
		protected virtual void Copy(ref Entity res)
		{
			// Only these base fields are copied here. Unlike the copy constructor, this copies
			// block and selection.
			res.block = this.block;
			res.linetype = this.linetype;
			res.linetypeid = this.linetypeid;
			res.layer = this.layer;
			res.color = this.color;
			res.lineweightid = this.lineweightid;
			res.z = this.z;
			res.selected = this.selected;
		}
		#endregion

		#region Transform and TransformConvert
		/// <summary>
		/// Transforms the entity taking into acount the current UCS. E.g. the feature
		/// should update itself if nessesary. The parent can be an ModelSpace, paperspace
		/// or block. The default implementaation should only return the suggested matrix.
		/// </summary>
		/// <param name="suggested"></param>
		/// <returns></returns>
		public virtual Matrix2d GetFinalTransformMatrix(Matrix2d suggested)
		{
			return suggested;
		}
		#endregion

		#region SelectBrush
		/// <summary>
		/// Gets the average span of the object. Object can cache the span in selectSpan
		/// in a temporary variable during transformation when it is usefull.
		/// </summary>
		public virtual Extents2d SelectionExtents
		{
			get
			{
				// The extents are cached until Uncache clears them. A subclass that changes
				// geometry must call Uncache, or the stale box stays in use.
				if (cachedSelectionExtents == null)
					cachedSelectionExtents = Extents;
				return cachedSelectionExtents;
			}
		}
		#endregion

		#region UndefineBasicProperties


		/// <summary>
		/// Undefines line weight, color, linetype and layer.
		/// </summary>
		protected void UndefineBasicProperties()
		{
			// 258 and Undefined are the "not set" values. The field initialisers also start every
			// entity with them.
			this.Color = CadColor.CurrentColor;
			this.LineWeightID = LineWeightID.Undefined;
			this.LineTypeID = LineTypeID.Undefined;
			this.Layer = null;
		}
		#endregion

		#region SetDirectPainterAttribs

		/// <summary>
		/// Sets painter properties that correspond to object properties set by direct move.
		/// </summary>
		/// <param name="painter"></param>
		/// <param name="regdat"></param>
		/// <param name="drawmode"></param>
		public void SetDirectPainterAttribs(Painter painter, RegenData regdat, DirectDrawMode drawmode)
		{
			// Selected mode returns early with its own contrast colour, dash style and cross
			// hatch, and ignores the entity's own attributes.
			if (drawmode == DirectDrawMode.Selected)
			{
				painter.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Foreground) == 0 ? 16777215 : 0;
				painter.LineStyle = LineStyle.Dash;
				painter.LineWidth = 0;
				painter.Hatch = Hatch.Cross;
				return;
			}
			painter.FillStyle = FillStyle.Solid;
			// layer
			Layer layer = null;
			if (this.Layer != null) layer = this.Layer.Data;
			int ntv = this.Color;

			// 257 resolves to the block colour, 256 to the layer colour or 7 when there is no
			// layer, and 258 (undefined) to 7.
			if (ntv == 257) ntv = regdat.BlockColorIndex;
			else if (ntv == 256)
			{
				if (layer == null) ntv = 7;
				else ntv = layer.ColorIndex;
			}
			else if (ntv == 258) ntv = 7;

			painter.Color = ColorUtil.DORROTRAIntToRGB(ntv);
			painter.Opacity = this.opacity;

			double[] ltdef = LineTypeNewForm.GetLinetypeDef(this.linetypeid, regdat.BlockLineTypeID, layer, 0);

			if (ltdef == null)
			{
				painter.LineStyle = LineStyle.None;
			}
			else
			{
				painter.LineStyleDashes = DirectDrawUtil.MMPatternToPixelsPattern(painter, ltdef);
				painter.LineStyle = LineStyle.Custom;
			}
			if (CoreAPI.SystemVariables.LineWeightOn)
			{
				LineWeightID lwi = this.LineWeightID;
				double lw = 0;
                if (lwi == LineWeightID.ByLayer)
				{
					if (layer != null) lw = LineWeight.LineWeightMillimeter(layer.LineWeightID);
				}
				else if (lwi == LineWeightID.ByBlock)
				{
					lw = LineWeight.LineWeightMillimeter(regdat.BlockLineWeightIndex);
					// inherit from block
				}
				else
				{
					lw = LineWeight.LineWeightMillimeter(lwi);
				}
                // From gdi2 painter MillimetersToPixels and Drawing.LineWeightScale is already applied in RegenData.LineWeightScale
				if (lw != 0) painter.MillimetersToPixels(lw, lw, out lw, out lw);
				painter.LineWidth = lw;				
			}
		}
		#endregion

		#region DirectDraw, Uncache and Register
		/// <summary>
		/// The new draw routine, using Painter instead.
		/// </summary>
		/// <param name="painter"></param>
		/// <param name="regdata"></param>
		/// <param name="mode"></param>
		public virtual void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode mode, Drawing drw)
		{
		}



		/// <summary>
		/// Remove all cached stuff.
		/// </summary>
		public virtual void Uncache()
		{
			// This pairs with Regenerate. The shared counter goes down only for an entity that was
			// counted, so repeated Uncache calls never count twice.
			if (isRegenerated)
			{
				isRegenerated = false;
				TotalNumberOfRegeneratedEntites -= 1;
			}

			grips = null;
			cachedSelectionExtents = null;
		}

		// Entity count
		// Note that this counter may go out of sync if entities are removed without being uncached.
		static public int totalNumRegeneratedEntites = 0;

		/// <summary>
		/// The number of generated entites in the entire drawing.
		/// </summary>
		static public int TotalNumberOfRegeneratedEntites
		{
			get { return totalNumRegeneratedEntites; }
			set { totalNumRegeneratedEntites = value; }
		}


		/// <summary>
		/// Regenerates the entity.
		/// </summary>
		/// <param name="painter"></param>
		/// <returns>true if an regeneration was needed.</returns>
		public virtual bool Regenerate(Painter painter)
		{
			// The counter goes up once per entity until Uncache clears the flag. The return value
			// tells the caller whether this call was the first one.
			if (!isRegenerated)
			{
				isRegenerated = true;
				TotalNumberOfRegeneratedEntites += 1;
				return true;
			}
			return false;
		}

		/// <summary>
		/// True if the entity needs regeneration.
		/// </summary>
		public bool NeedsRegenerate
		{
			get
			{
				return !isRegenerated;
			}
		}
		#endregion

		#region ResolveSnap & helpers

		// Helpers
		Point2d ClosestPointFrom(Point2d from, params Point2d[] pts)
		{
			// ix = -1 marks "nothing found yet". Null points are skipped, so a caller may pass
			// optional points such as a missing tangent point.
			int ix = -1;
			double bestdist = 0;
			for (int i = 0; i < pts.Length; i++)
			{
				if (pts[i] != null)
				{
					double dist = from.SquaredDistance(pts[i]);
					if (ix < 0 | dist < bestdist)
					{
						bestdist = dist;
						ix = i;
					}
				}
			}
			// This is reached only when every point is null, or when the list is empty.
			if (ix < 0) throw new Exception(LTF.DevError + ad.ajm.xkd());
			return pts[ix];
		}

		Point2d ClosestPointFrom(Point2d from, List<PlaneSweepIntersection> pts)
		{
			int ix = -1;
			double bestdist = 0;
			for (int i = 0; i < pts.Count; i++)
			{
				if (pts[i].Point != null)
				{
					double dist = from.SquaredDistance(pts[i].Point);
					if (ix < 0 | dist < bestdist)
					{
						bestdist = dist;
						ix = i;
					}
				}
			}
			if (ix < 0) throw new Exception(LTF.DevError + ad.ajm.xkd());
			return pts[ix].Point;
		}



		/// <summary>
		/// sets result to store the closest snap point, as specified by type.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="pt"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public virtual bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			// All snap types are solved on the flattened region, not on the true curves. Only the
			// segment nearest the pick point is used for end, mid, centre, perpendicular, quadrant
			// and tangent snaps.
			Region2d reg = this.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
			if (reg.Count <= 0) return false;

			int polyind, segind;
			reg.ClosestSegment(pickpoint, out polyind, out segind);
			Arc2d arc = reg[polyind].Arc(segind);

			switch (type)
			{
				case ObjectSnapType.EndPoint:

					result = ClosestPointFrom(pickpoint, arc.Start, arc.End);
					return true;

				case ObjectSnapType.MidPoint:
					result = arc.MidPoint;
					return true;

				case ObjectSnapType.Center:
					if (arc.Linear) return false;
					result = arc.Center;
					return true;

				case ObjectSnapType.Nearest:
					result = reg.ClosestPoint(pickpoint);
					return true;
				case ObjectSnapType.Perpendicular:
					if (arc.Linear)
					{
						Line2d l = new Line2d(arc.Start, arc.End);
						result = l.ClosestPointInfinite(lastpoint);
						return true;
					}
					
					// For an arc, the perpendicular foot lies on the line through lastpoint and
					// the centre. The intersection closest to the pick point is used.
					Line2d prl = new Line2d(lastpoint, arc.Center);
					List<Point2d> tpts = Intersect2d.CircleLine(arc, prl);
					if (tpts.Count == 0) return false;
					result = ClosestPointFrom(pickpoint, tpts.ToArray());
					return true;
				case ObjectSnapType.Quadrant:
					if (arc.Linear) return false;
					Circle2d c = new Circle2d(arc.Center, arc.Radius);
					result = ClosestPointFrom(pickpoint, c.Quadrant(0), c.Quadrant(1), c.Quadrant(2), c.Quadrant(3));
					return true;

				case ObjectSnapType.Tangent:
					if (arc.Linear) return false;
					Circle2d c2 = new Circle2d(arc.Center, arc.Radius);
					Point2d pt1 = c2.TangentPoint(lastpoint, Side.Left);
					Point2d pt2 = c2.TangentPoint(lastpoint, Side.Right);
					// A tangent exists only from outside the circle. If just one side gives a
					// point, the null one is skipped by ClosestPointFrom.
					if (pt1 == null && pt2 == null) return false;
						result = ClosestPointFrom(pickpoint, pt1, pt2);
					return true;


				case ObjectSnapType.Intersection:

					PlaneSweep2d ps = new PlaneSweep2d();
					foreach (Poly2d p in reg.Polys)
					{
						for (int i = 0; i < p.EdgeCount; i++)
						{
							ps.Add(p.Arc(i), 0);
						}
					}
					List<PlaneSweepIntersection> results = new List<PlaneSweepIntersection>();
					if (ps.Sweep(delegate(IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> res)
					             	{
					             		Point2d ip1, ip2;
					             		int res2 = Intersect2d.ArcArc(o1 as Arc2d, o2 as Arc2d, out ip1, out ip2);
					             		if (res2 > 0)
					             		{
					             			if (ip1 != null) res.Add(new PlaneSweepIntersection(ip1, 0, 0));
					             			if (ip2 != null) res.Add(new PlaneSweepIntersection(ip2, 0, 0));
					             			// The sweep stops at the first pair of segments that
					             			// intersect, so only the points of that pair are
					             			// candidates for the snap.
					             			return PlaneSweepResult.Abort;
					             		}
					             		return PlaneSweepResult.OK;
					             	}, ref results))
					{
						result = ClosestPointFrom(pickpoint, results);
						return true;
					}
					return false;

				case ObjectSnapType.Centroid:
					if (reg.Count <= 0) return false;
					// Whether the area or the wire centroid is used depends only on whether the
					// first poly is closed.
					if (reg.Polys[0].Closed)
					{
						reg.Normalize();
						result = reg.Centroid;
						return true;
					}
					result = reg.WireCentroid;
					return true;

				case ObjectSnapType.Grip:
					List<Grip> grips = new List<Grip>();
					this.GetGripPoints(grips);
					if (grips.Count <= 0) return false;
					Point2d[] pts = new Point2d[grips.Count];
					for (int i = 0; i < grips.Count; i++)
					{
						pts[i] = new Point2d(grips[i].x,grips[i].y);
					}
					result = ClosestPointFrom(pickpoint, pts);
					return true;
			}



			return false;
		}
		#endregion

		#region TransformConvert

		public virtual void TransformConvert(Matrix2d matrix, List<Entity> addto)
		{
			// The default converts by transforming a copy. The entity itself is left untouched,
			// and the result is appended to addto.
			Entity e = Copy();
			e.Transform(matrix);
			addto.Add(e);
		}
		#endregion

		public virtual bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
		{
			Region2d reg = ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
			Region2d other = otherent.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);

			int c = Intersect2d.RegionRegion(reg, other, intpts);

            double tol = 0.0001;

            // When the regions do not cross, and each has exactly one poly, an open end lying
            // within tol (0.0001) of the other poly is counted as touching. Every such end is
            // added.
            if (c == 0 && 1==reg.Count && 1==other.Count)
            {
                Poly2d op1 = reg[0];
                Poly2d op2 = other[0];

                Point2d pt;

                if (!op1.Closed)
                {
                    pt = op2.ClosestPoint(op1.Start);
                    if (op1.Start.Distance(pt) < tol) { intpts.Add(pt); c++; }
                    pt = op2.ClosestPoint(op1.End); 
                    if (op1.End.Distance(pt) < tol) { intpts.Add(pt); c++; }
                }

                if (!op2.Closed)
                {
                    pt = op1.ClosestPoint(op2.Start);
                    if (op2.Start.Distance(pt) < tol) { intpts.Add(pt); c++; }
                    pt = op1.ClosestPoint(op2.End);
                    if (op2.End.Distance(pt) < tol) { intpts.Add(pt); c++; }
                }
            }

            return (c > 0);
		}

		/// <summary>
		/// Converts the entity to a 2d region. Arcs are flattened and aproximated by straight lines if necessary
		/// </summary>
		/// <returns>The region aproximating the entity.</returns>
		public Region2d ToRegion()
		{
			return ToRegion(defaultTolerance);
		}

		static double defaultTolerance = 0.001;

		#region IWriteable Members




		// Write and read

		/// <summary>
		/// Writes the entity to an xmlform file.
		/// </summary>
		/// <param name="wd"></param>
		public virtual void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			// A subclass may pass in its own node. Only a null node causes a new FID object to be
			// created in the Entities table.
			if (where == null)
			{
				int fid; // out
				where = wd.CreateFIDObject(wd.Entities, "Entity", this, out fid);
			}
			wd.WriteString(where, "ClassName", this.GetType().UnderlyingSystemType.Name);
			wd.WriteString(where, "Guid", this.guid.ToString());

			// Print out and resolve fids
			int blockfid = 0;
			// Referenced tables are written first, or found, so that their FIDs exist. A zero FID
			// means no block is written.
			if (this.block != null) wd.FindObjectOrCreateIt(this.block.Data, out blockfid);
			if (blockfid != 0) wd.WriteInteger(where, "BlockFID", blockfid);

			int layerfid = 0;
			// Layer 0 is not written. ReadFromXml maps a missing LayerFID (-1) back to the
			// drawing's Layer0, so both sides must keep this pairing.
			if (this.layer != null && this.layer.Data.Name != DrawingTables.Layer0Name)
			{
				wd.FindObjectOrCreateIt(this.layer.Data, out layerfid);
				wd.WriteInteger(where, "LayerFID", layerfid);
			}
			int linetypefid = 0;
			// The Continuous line type is omitted in the same way, and the reader restores
			// rd.Drawing.Continuous when LinetypeFID is missing.
			if (this.linetype != null && this.linetype.Data.Name != DrawingTables.ContinuousLineName)
			{
				wd.FindObjectOrCreateIt(this.linetype.Data, out linetypefid);
				wd.WriteInteger(where, "LinetypeFID", linetypefid);
			}
			// Each value below is written only when it differs from a default. The reader uses its
			// own defaults (LinetypeID 2, LineweightID 0, Color 257, Opacity 1, Z 0, LinetypeScale
			// 1), so a change on either side must be made on both.
			if (this.linetypeid != LineTypeID.ByLayer) wd.WriteInteger(where, "LinetypeID", (int) this.linetypeid);
			if (this.lineweightid != 0) wd.WriteInteger(where, "LineweightID", (int)this.lineweightid);
			if (this.color != CadColor.ByBlock) wd.WriteInteger(where, "Color", this.color);
			if (this.opacity != 1) wd.WriteReal(where, "Opacity", this.opacity);
			if (this.z != 0) wd.WriteReal(where, "Z", this.z);
			if (this.ltscale != 1) wd.WriteReal(where, "LinetypeScale", this.ltscale);
			

			if (xdata != null)
			{
				string enc = "";
				foreach (KeyValuePair<string, string> lv_pair in this.xdata)
				{
					string key = lv_pair.Key;
					string val = lv_pair.Value;

					// The separator is replaced inside keys and values before joining, so a
					// separator inside the data cannot split one pair into several on reading.
					key = key.Replace(ad.ajm.hrq(), ad.ajm.dql()); 
					val = val.Replace(ad.ajm.hrq(), ad.ajm.dql());

					enc = enc + key + ad.ajm.hrq() + val + ad.ajm.hrq();
				}
				enc.TrimEnd('¤');
				wd.WriteString(where, "XDATA", enc);
			}
		}

		/// <summary>
		/// Reads an entity from an xmlform file.
		/// </summary>
		/// <param name="rd"></param>
		public virtual void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			// The stored Guid replaces the one made by the constructor. When none is stored, the
			// constructor's Guid is kept.
			this.Guid = new Guid(rd.ReadString(where, "Guid", guid.ToString()));
			int lfid = rd.ReadInteger(where, "LayerFID", -1);
			if (lfid == -1)
			{
				this.layer = rd.Drawing.Layer0;
			}
			else
			{
				// The FID must already have been read and cached. If the cached object is not a
				// layer node, the layer becomes null.
				this.layer = rd.GetCachedObject(lfid) as LinkListNode<Layer>;
			}

			int linetypeid = rd.ReadInteger(where, "LinetypeFID", -1);

			if (linetypeid == -1)
			{
				this.linetype = rd.Drawing.Continuous;
			}
			else
			{

				this.linetype = rd.GetCachedObject(linetypeid) as LinkListNode<LineType>;
			}
			this.linetypeid = (LineTypeID)rd.ReadInteger(where, "LinetypeID", 2);
			this.lineweightid = (LineWeightID)rd.ReadInteger(where, "LineweightID", 0);
			this.color = rd.ReadInteger(where, "Color", 257);

			this.opacity = rd.ReadReal(where, "Opacity", 1);

			this.z = (float)rd.ReadReal(where, "Z", 0);
			this.ltscale = rd.ReadReal(where, "LinetypeScale", 1);

			string enc = rd.ReadString(where, "XDATA", "");
			if (enc != "")
			{
                // The XDATA string alternates key and value separated by the same character. With
                // an odd item count the last item has no partner and is dropped. For example,
                // "a¤1¤b" splits into 3 items, js is 1, and only a=1 is read.
                List<string> dpx = new List<string>(enc.Split(new char[] { '¤' },
                    StringSplitOptions.None));

                // Any existing xdata is replaced only when at least one full pair is present. An
                // empty string or a single item leaves xdata as it was.
                int js = dpx.Count / 2;
				if (js > 0)
				{
					xdata = new Dictionary<string,string>();
					for (int i = 0; i < js * 2; i += 2)
					{
						xdata[dpx[i]] = dpx[i + 1];
					}
				}
			}
		}

		#endregion

		#region IDrawingXmlIO Members

		/// <summary>
		/// returns true if the entity is sane.
		/// </summary>
		public virtual bool IsValid
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Executes the command pinned to the object that is
		/// chosen when a double click is issued on it.
		/// </summary>
		public virtual void OnDoubleClick(LinkListNode<Entity> self)
		{
			CommandInfo.Apply(self);
		}


        /***********************************
         * Info output 
         ******************************* */
        void WI(string s)
        {
            CoreAPI.WriteInfoLine(s);
        }

        /// <summary>
        /// Writes the info text to console.
        /// </summary>
        public virtual void WriteInfo()
        {
            Drawing drw = CoreAPI.CurrentDrawing;
            if (block != null && block != drw.ModelSpace)
            {
                WI(LTF.Block + ": " + block.Data.Name);
            }
            if (linetype != null && linetype.Data.Pattern != null)
            {
                WI(LTF.Linetype + ": " + linetype.Data.Description);
            }
            if (lineweightid != LineWeightID.ByLayer)
            {
                WI(	LTF.Lineweight + ": " + LineWeight.LineWeightName(lineweightid));
            }
            if (layer != null)
            {
                WI(LTF.Layer + ": " + layer.Data.Name);
            }
            WI(LTF.Depth + ": " + Z.ToString());
            // Colour 256 (by layer) is not printed.
            if (color != CadColor.ByLayer)
                WI(LTF.Color + ": " + CoreUtil.ColorName(color));
            if (xdata != null)
            {
                foreach (KeyValuePair<string, string> lv_pair in this.xdata)
                {
                    CoreAPI.WriteInfoLine(lv_pair.Key + ": " +
                                            lv_pair.Value);
                }
            }
        }

        void WIExtents()
        {
            Extents2d e = this.Extents;
            Func<double, string> fds = delegate(double d) { return Format.DistToString(CoreAPI.CurrentDrawing, d, true,false); };
            WI(LTF.Extents + ": " + fds(e.Width) + "x" + fds(e.Height));

        }


        /// <summary>
        /// Converts the entity to a 2d poly.
        /// </summary>
        /// <returns>The poly.</returns>
        public Poly2d ToPoly()
        {
            return ToPoly(defaultTolerance);
        }

		/// <summary>
		/// Converts the entity to a polyline. 
		/// </summary>
		Poly2d ToPoly(double tol)
		{
            Region2d rg = ToRegion(tol);

			// Only the first poly of the region is returned, so the region must hold at least one
			// poly.
			return rg[0];
		}

		/// <summary>
		/// Returns true if the entity can be copied and pasted.
		/// </summary>
		public virtual bool CanCopy
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region  ParentBlockExplodedRemap 

		/// <summary>
		/// Called when the parent block has been exploded by BLOCKPLODED. Basicalliy, the object
		/// is requested to remove itself from the drawing and create new objects that the
		/// block explodes into. These objects are returned in the copies parameter. The calling
		/// object (BLOCKPLODED) will take the modifications in the list copies in and do nessessary
		/// changes to drawing, undo stack and inputhistory.
		/// 
		/// definition is the link node of the block that was exploded.
		/// 
		/// Returns true if the call was handled and false if execution of the command should be aborted.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="copies"></param>
		public virtual bool ParentBlockplodedRemap(LinkListNode<BlockDefinition> definition, List<LinkListNode<Entity>> copies)
		{
			return false;
		}
		#endregion

		#region GetPendingTangentObject & GetPendingPerpendObject

		/// <summary>
		/// Returns an object of the specified filter. The clospt is the closest point on edge. It
		/// must lie on self, and result must be conntected by a line that includes clospt. This object
		/// is what the pointgetter will append as pending on itself by a call to OnPending. The pointgetter
		/// will allways set filter to a single point filter.
		/// 
		/// If null is returned, the point will be appended as usual.
		/// 
		/// The responsbility of this funciton is to make a new object of appropriate dimension. The implemnentation
		/// below only gets implemented by lines by default to return as perpendicular vertical or horizontal lines.
		/// 
		/// Points are NOT put into modification queue!
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="clospt"></param>
		/// <returns></returns>
        public virtual Geometry2d GetPendingTangentObject(GetPointFlags filter, Point2d clospt)
		{
			return null;
		}

        public virtual Geometry2d GetPendingPerpendObject(Point2d clospt)
		{
			return null;
		}
		

		#endregion

		#region IDisposable Members

		bool disposedValue = false;

		// This code added by Visual Basic to correctly implement the disposable pattern.
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				// The flag is set first, so Dispose followed later by finalization does not
				// uncache twice.
				this.disposedValue = true;
				// A finalizer runs on the finalizer thread. Uncache is handed to the main form's
				// thread when that thread is required and the form is still alive, so the shared
				// counter is changed there; without waiting for it, as the main thread may itself be
				// waiting on the finalizers (the program stood still in a file dialog).
				if (Program.MainForm.InvokeRequired && !Program.MainForm.IsDisposed)
					Program.MainForm.BeginInvoke(new Action(Uncache));
				else
					Uncache();
			}
		}

		// This code added by Visual Basic to correctly implement the disposable pattern.
		~Entity()
		{
			// Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
			Dispose(false);
		}

		// This code added by Visual Basic to correctly implement the disposable pattern.
		public void Dispose()
		{
			// Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion


		public T As<T>() where T : Entity
		{
			return (T)this;
		}
	}
}
