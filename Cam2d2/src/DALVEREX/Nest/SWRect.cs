/*
 * Holds the working state for nesting rectangular and circular parts on a sheet. SWRect is a
 * part's box with a placement position, a rotation flag that swaps its width and height, and a
 * separate penalty for each orientation. Both sheet classes pick a start corner and sweep
 * direction from the order of the two sheet corners or from explicit settings. They map the sheet
 * into a frame built from that choice and keep the inverse to map results back for drawing. Their
 * CompareTo methods rank nests by sheet utilization with tie-breaks, and their plot methods
 * replace previously drawn entities with copies moved to the nested positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DALVEREX.Nest
{
	public class SWRect
	{
		public LinkListNode<Entity> ent;
		public bool AllowRotate { get; set; }
		public Point2d pos = new Point2d();
		public double area;
		public Extents2d bb;
		double w, h;
		double penalty1, penalty2;
		public double Pen;
		public int penaltycount;
		public bool placed = false;
		public bool Rotated;

		public LinkListNode<double> ap;
		public LinkListNode<double> whp;

		public SWRect(Extents2d bb, bool allowrotate, LinkListNode<Entity> ent = null)
		{
			this.bb = new Extents2d(bb);
			this.w = bb.Width;
			this.h = bb.Height;
			this.ent = ent;
			area = w * h;
			AllowRotate = allowrotate;
		}
		/// <summary>
		/// Copies the box, position, entity node and rotation state; penalties, penaltycount, Pen,
		/// ap and whp are not carried over, so the copy starts with zero penalties.
		/// </summary>
		public SWRect(SWRect r)
		{
			bb = new Extents2d(r.bb);
			w = bb.Width;
			h = bb.Height;
			ent = r.ent;
			area = w * h;
			placed = r.placed;
			pos = new Point2d(r.pos);

			AllowRotate = r.AllowRotate;
			Rotated = r.Rotated;
		}

		/// <summary>
		/// w and h are re-read from the transformed box, so a transform that turns the box also
		/// swaps them.
		/// </summary>
		public void Transform(Matrix2d m)
		{
			bb.Transform(m);
			w = bb.Width;
			h = bb.Height;
		}

		/// <summary>
		/// Built from pos with the orientation-aware Width and Height, so it follows the current
		/// Rotated flag.
		/// </summary>
		public Extents2d Extents => new Extents2d(pos, new Point2d(pos.x + Width, pos.y + Height));

		public double Width
		{
			get
			{
				if (Rotated)
					return h;
				return w;
			}
		}

		public double Height
		{
			get
			{
				if (Rotated)
					return w;
				return h;
			}
		}

		/// <summary>
		/// Reading returns the penalty of the current orientation; setting resets both orientations
		/// to the same value.
		/// </summary>
		public double Penalty
		{
			get
			{
				if (Rotated)
					return penalty2;
				return penalty1;
			}
			set
			{
				penalty1 = value;
				penalty2 = value;
			}
		}

		/// <summary>
		/// Adds the current Height to the active orientation's penalty; for a 4 by 2 box, unrotated
		/// adds 2 to penalty1 and rotated adds 4 to penalty2.
		/// </summary>
		public void Penalize()
		{
			penaltycount++;
			if (Rotated)
				penalty2 += Height;
			else
				penalty1 += Height;
		}
	}

	public class SWRectSheet : IComparable
	{
		public Extents2d sheet;
		public List<SWRect> parts = new List<SWRect>();
		private List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
		public double NestedArea;
		public double Nestedlength;
		public int Count;

		
		public Matrix2d SheetTransform;
		public Matrix2d SheetTransformInv;

		/// <summary>
		/// CalcSheetTransform reads the untransformed sheet size, so it must run before the sheet
		/// is offset by half the part distance and mapped into the nesting frame.
		/// </summary>
		public SWRectSheet(Point2d p1, Point2d p2, double partdist, StartCorner corner, NestDirection dir)
		{
			sheet = new Extents2d(p1, p2);
			CalcSheetTransform(p1, p2, corner, dir);
			sheet.Offset(partdist * 0.5);
			sheet.Transform(SheetTransform);
		}

		public SWRectSheet(SWRectSheet s)
		{
			sheet = new Extents2d(s.sheet);
			NestedArea = s.NestedArea;
			Nestedlength = s.Nestedlength;
			Count = s.Count;
			// The entity list is shared, not copied, so plotting from a copy erases the entities
			// drawn by the original; the parts themselves are copied one by one.
			ents = s.ents;

			SheetTransform = new Matrix2d(s.SheetTransform);
			SheetTransformInv = new Matrix2d(s.SheetTransformInv);

			foreach (SWRect r in s.parts)
			{
				parts.Add(new SWRect(r));
			}
		}

		/// <summary>
		/// The quadrant of p2 relative to p1 picks the start corner, so p1 (0,0) and p2 (-5,3) give
		/// BottomRight. A sheet at least as tall as it is wide defaults to Horizontal, otherwise
		/// Vertical; an explicit corner or direction overrides either default.
		/// </summary>
		void CalcSheetTransform(Point2d p1, Point2d p2, StartCorner corner, NestDirection dir)
		{
			// p2 - p1
			double w = sheet.Width, h = sheet.Height;
			StartCorner sc;
			NestDirection nd = h >= w ? NestDirection.Horizontal : NestDirection.Vertical;

			if (p2.x >= p1.x && p2.y >= p1.y) // first quad.
			{
				sc = StartCorner.BottomLeft;
			}
			else if (p2.x <= p1.x && p2.y >= p1.y) // second quad
			{
				sc = StartCorner.BottomRight;
			}
			else if (p2.x <= p1.x && p2.y <= p1.y) // third quad
			{
				sc = StartCorner.TopRight;
			}
			else // fourth quad
			{
				sc = StartCorner.TopLeft;
			}
			if (corner != StartCorner.Any)
			{
				sc = corner;
			}
			if (dir != NestDirection.Auto)
			{
				nd = dir;
			}

			SheetTransform = GetSheetTransform(sc, nd);
			SheetTransformInv = SheetTransform.Inverse;
		}

		Matrix2d GetSheetTransform(StartCorner Corner, NestDirection Dir)
		{
			// BottomLeft with Horizontal matches no branch, so xfm keeps its default-constructed
			// value.
			Matrix2d xfm = new Matrix2d();
			if (Corner == StartCorner.BottomLeft && Dir == NestDirection.Vertical)
			{
				xfm = Matrix2d.CreateRotation(Calc.PiOver2) * Matrix2d.CreateScaling(-1, 1);
			}
			else if (Corner == StartCorner.BottomRight && Dir == NestDirection.Horizontal)
			{
				xfm = Matrix2d.CreateScaling(-1, 1);
			}
			else if (Corner == StartCorner.BottomRight && Dir == NestDirection.Vertical)
			{
				xfm = Matrix2d.CreateRotation(-Calc.PiOver2);
			}
			else if (Corner == StartCorner.TopRight && Dir == NestDirection.Horizontal)
			{
				xfm = Matrix2d.CreateRotation(Calc.Pi);
			}
			else if (Corner == StartCorner.TopRight && Dir == NestDirection.Vertical)
			{
				xfm = Matrix2d.CreateRotation(-Calc.PiOver2) * Matrix2d.CreateScaling(-1, 1);
			}
			else if (Corner == StartCorner.TopLeft && Dir == NestDirection.Horizontal)
			{
				xfm = Matrix2d.CreateScaling(1, -1);
			}
			else if (Corner == StartCorner.TopLeft && Dir == NestDirection.Vertical)
			{
				xfm = Matrix2d.CreateRotation(Calc.PiOver2);
			}
			return xfm;
		}

		/// <summary>
		/// Divides by the area of the offset sheet held in sheet.
		/// </summary>
		public double SheetUtil => NestedArea / sheet.Area;

		public double BoxUtil => NestedArea / (Nestedlength * sheet.Width);

		/// <summary>
		/// Sorts ascending by SheetUtil; equal utilizations fall back to nested length as a share
		/// of sheet height.
		/// </summary>
		public int CompareTo(object obj)
		{
			SWRectSheet m = obj as SWRectSheet;
			double s1 = this.SheetUtil;
			double s2 = m.SheetUtil;
			if (s1 < s2)
				return -1;
			else if (s1 == s2)
			{
				s1 = this.Nestedlength / sheet.Height;
				s2 = m.Nestedlength / m.sheet.Height;
				return s1.CompareTo(s2);
			}
			return 1;
		}

		/// <summary>
		/// Returns the offset sheet outline mapped back to the original coordinates.
		/// </summary>
		public Poly2d Poly
		{
			get
			{
				Poly2d p = sheet.ToPoly();
				p.Transform(SheetTransformInv);
				return p;
			}
		}

		/// <summary>
		/// Does not erase plotted entities; PlotSheet does that on its next call.
		/// </summary>
		public void Clear()
		{
			parts.Clear();
			NestedArea = 0;
			Nestedlength = 0;
			Count = 0;
		}

		/// <summary>
		/// Each part's entity is copied, moved from its box bb to its nested position pos inside
		/// the sheet frame, then mapped back; every part needs ent set, since Data is read from it.
		/// </summary>
		public void PlotSheet(int col)
		{
			CoreAPI.CurrentDrawing.EraseEntities(ents);
			ents.Clear();
			foreach (SWRect s in parts)
			{
				Entity m = s.ent.Data.Copy();
				Extents2d e = new Extents2d(s.bb);
				e.Transform(SheetTransform);
				Matrix2d xfm;
				if (s.Rotated)
				{
					// A quarter turn about the box's bottom-left corner puts its left edge one box
					// height left of e.Left, so e.Height is added to bring that edge to pos.x.
					xfm = SheetTransform * Matrix2d.CreateRotation(Calc.PiOver2, e.BottomLeft) *
						Matrix2d.CreateTranslation(s.pos.x - e.Left + e.Height, s.pos.y - e.Bottom) * SheetTransformInv;
				}
				else
				{
					xfm = SheetTransform * Matrix2d.CreateTranslation(s.pos.x - e.Left, s.pos.y - e.Bottom) * SheetTransformInv;
				}
				m.Transform(xfm);
				ents.Add(CoreAPI.CurrentDrawing.AddEntity(m));
			}
		}
	}
    public class SWCircleSheet : IComparable
    {
        public Extents2d sheet;
        public Matrix2d SheetTransform;
        public Matrix2d SheetTransformInv;
        /// <summary>
        /// Parts are in original coordinate system
        /// </summary>
        public List<MyCircle> parts = new List<MyCircle>();
        public double NestedArea;
        public double Nestedlength;
        double partdist;
        /// <summary>
        /// Maps the stored sheet back to the original coordinates; the result still carries the
        /// part-distance offset.
        /// </summary>
        public Extents2d OriginalSheet
        {
            get
            {
                Extents2d e = new Extents2d(sheet);
                e.Transform(SheetTransformInv);
                return e;
            }

        }

        /// <summary>
        /// actual parts area/size of sheet area.
        /// </summary>
        public double SheetUtil => NestedArea / Area;

        /// <summary>
        /// parts area/bbox of the parts.
        /// </summary>
        public double BoxUtil
        {
            get
            {
                if (Nestedlength <= 0)
                {
                    return 0;
                }
                // Height is the transformed sheet height taken before the offset; a nest with no
                // length yet gives 0.
                return NestedArea / (Nestedlength * Height);
            }
        }
        public double BBOxUtil
        {
            get
            {
                // NestedBox starts empty, so with no parts this yields 0.
                if (NestedBox.Valid && NestedBox.Area > 0)
                {
                    return NestedArea / NestedBox.Area;
                }
                return 0;
            }
        }
        double Width, Height, Area;

        public int Count
        {
            get
            {
                return parts.Count;
            }
        }

        public Extents2d NestedBox = new Extents2d();
        bool needredraw = true;
        List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
        /// <summary>
        /// along lenght will be swept.  Always Top right or right top.
        /// </summary>
        public SWCircleSheet(Point2d p1, Point2d p2, double partdist, StartCorner corner, NestDirection dir)
        {
            // Width, Height and Area are captured after the transform but before the offset, so
            // the utilizations use the full sheet; the offset adds 1e-06 beyond half the part
            // distance.
            sheet = new Extents2d(p1, p2);
            CalcSheetTransform(p1, p2, corner, dir);
            sheet.Transform(SheetTransform);
            Width = sheet.Width;
            Height = sheet.Height;
            Area = sheet.Area;

            sheet.Offset((partdist * 0.5) + 1e-06);
            this.partdist = partdist;
            needredraw = true;
		}

        public SWCircleSheet(SWCircleSheet s)
        {
            sheet = new Extents2d(s.sheet);
            NestedArea = s.NestedArea;
            Nestedlength = s.Nestedlength;
            NestedBox = new Extents2d(s.NestedBox);
            ents = s.ents;
            partdist = s.partdist;
            Width = s.Width;
            Height = s.Height;
            Area = s.Area;
            needredraw = true;

            SheetTransform = new Matrix2d(s.SheetTransform);
			SheetTransformInv = new Matrix2d(s.SheetTransformInv);

			foreach (MyCircle m in s.parts)
            {
                parts.Add(new MyCircle(m));
            }
        }

        void CalcSheetTransform(Point2d p1, Point2d p2, StartCorner corner, NestDirection dir)
        {
            // p2 - p1
            double w = sheet.Width, h = sheet.Height;
            StartCorner sc;
            NestDirection nd = h >= w ? NestDirection.Horizontal : NestDirection.Vertical;

            if (p2.x >= p1.x && p2.y >= p1.y) // first quad.
            {
                sc = StartCorner.BottomLeft;
            }
            else if (p2.x <= p1.x && p2.y >= p1.y) // second quad
            {
                sc = StartCorner.BottomRight;
            }
            else if (p2.x <= p1.x && p2.y <= p1.y) // third quad
            {
                sc = StartCorner.TopRight;
            }
            else // fourth quad
            {
                sc = StartCorner.TopLeft;
            }
            if (corner != StartCorner.Any)
            {
                sc = corner;
            }
            if (dir != NestDirection.Auto)
            {
                nd = dir;
            }
            SheetTransform = GetSheetTransform(sc, nd);
            SheetTransformInv = SheetTransform.Inverse;
        }
        Matrix2d GetSheetTransform(StartCorner Corner, NestDirection Dir)
        {
            Matrix2d xfm = new Matrix2d();
            if (Corner == StartCorner.BottomLeft && Dir == NestDirection.Vertical)
            {
                xfm = Matrix2d.CreateRotation(Calc.PiOver2) * Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.BottomRight && Dir == NestDirection.Horizontal)
            {
                xfm = Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.BottomRight && Dir == NestDirection.Vertical)
            {
                xfm = Matrix2d.CreateRotation(-Calc.PiOver2);
            }
            else if (Corner == StartCorner.TopRight && Dir == NestDirection.Horizontal)
            {
                xfm = Matrix2d.CreateRotation(Calc.Pi);
            }
            else if (Corner == StartCorner.TopRight && Dir == NestDirection.Vertical)
            {
                xfm = Matrix2d.CreateRotation(-Calc.PiOver2) * Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.TopLeft && Dir == NestDirection.Horizontal)
            {
                xfm = Matrix2d.CreateScaling(1, -1);
            }
            else if (Corner == StartCorner.TopLeft && Dir == NestDirection.Vertical)
            {
                xfm = Matrix2d.CreateRotation(Calc.PiOver2);
            }

            // Every branch result is followed by a quarter turn and a mirror in x, so the circle
            // frame differs from the rectangle frame for the same corner and direction.
            xfm = xfm * Matrix2d.CreateRotation(Calc.PiOver2) * // then sweep along width
                 Matrix2d.CreateScaling(-1, 1);                 // create opposite hand
            return xfm;
        }

        /// <summary>
        /// Orders better nests first: higher SheetUtil, then, within 0.0001, higher BoxUtil, then
        /// more parts; a null argument sorts after this sheet.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            SWCircleSheet m = obj as SWCircleSheet;
            double s1 = this.SheetUtil;
            double s2 = m.SheetUtil;
            if (Calc.Equals(s1, s2, 0.0001))
            {
                if (Calc.Equals(BoxUtil, m.BoxUtil, 0.0001))
                {
                    return m.Count.CompareTo(Count);
                }
                else
                {
                    return m.BoxUtil.CompareTo(BoxUtil);
                }
            }
            else if (s1 > s2)
                return -1;
            else
                return 1;
        }

        public bool BetterThan(SWCircleSheet n)
        {
            return CompareTo(n) < 0;
        }

        public void Clear()
        {
            parts.Clear();
            NestedArea = 0;
            Nestedlength = 0;
            needredraw = true;
            NestedBox = new Extents2d();
        }

        /// <summary>
        /// Re-adds each part through AddCircle, so area, length and box are recomputed from the
        /// parts rather than copied.
        /// </summary>
        public void CopyParts(SWCircleSheet s)
        {
            parts.Clear();
            NestedArea = 0;
            Nestedlength = 0;
            NestedBox = new Extents2d();
            foreach (MyCircle m in s.parts)
            {
                AddCircle(m);
            }
            needredraw = true;
        }

        /// <summary>
        /// Skips all drawing until a change sets needredraw. Each circle's center is mapped back
        /// with SheetTransformInv, and its entity copy is shifted by that center minus c.trans.
        /// </summary>
        public void Plot(int col)
        {
            if (!needredraw)
                return;
            needredraw = false;
            CoreAPI.CurrentDrawing.EraseEntities(ents);
            ents.Clear();
            foreach (MyCircle c in parts)
            {
                Circle2d p = new Circle2d(c);
                p.Transform(SheetTransformInv);
                Entity e = c.ent.Data.Copy();
                Matrix2d m = Matrix2d.CreateTranslation(-c.trans.x + p.Center.x, -c.trans.y + p.Center.y);
                e.Transform(m);
                ents.Add(CoreAPI.CurrentDrawing.AddEntity(e));
            }
        }

        /// <summary>
        /// NestedBox grows by the circle's extents shrunk by half the part distance. Nestedlength
        /// keeps the largest right-edge reach past sheet.Left, less the part distance: with
        /// sheet.Left 0, partdist 2, center x 10 and radius 3 it is 11.
        /// </summary>
        public void AddCircle(MyCircle c)
        {
            Extents2d e = c.Extents;
            e.Offset(-partdist * 0.5);
            NestedBox.Append(e);
            needredraw = true;
            parts.Add(new MyCircle(c));
            NestedArea += c.area;
            double d = (c.Center.x + c.Radius) - sheet.Left - partdist;
            if (d > Nestedlength)
                Nestedlength = d;
        }

        public Poly2d Poly
        {
            get
            {
                Poly2d p = sheet.ToPoly();
                p.Transform(SheetTransformInv);
                return p;
            }
        }
    }
    /// <summary>
    /// Plain holder for a part's entity node, rotation flag, quantity, box or circle, name, image
    /// and area; ToString returns name.
    /// </summary>
    public class R11Rect
    {
        public LinkListNode<Entity> n;
        public bool rotate;
        public int qty;
        public Genamo.Extents2d bb;
        public Genamo.Circle2d c;
        public string name;
        public Image img;
        public double area;

        public override string ToString()
        {
            return name;
        }
    }
}
