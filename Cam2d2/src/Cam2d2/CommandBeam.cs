/*
 * Nests copies of 2D part regions into a rectangle or strip. Execute takes one selected entity and
 * hands its region to CreateGridTestNFP, which builds pair transforms from NFP vertices, asks for
 * a sheet, and searches rotation angles in parallel with BeamSingleNest, plotting the best lattice
 * until Escape. BeamPart, BeamGroup and BeamVariant turn parts into rasterized SpanGrid3 shapes.
 * Beam places those shapes greedily in group order and ranks candidate positions through
 * VariantPos. SimulatedAnnealing mutates group order and variant choice across a population of
 * Beam copies to lower the nested height, and BeamStatistics summarises recorded (time, height)
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.Nest;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.Nest2;
using Turtle;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Cam2d2
{
	/// <summary>
	/// User command whose nested types hold all nesting state; the command object itself keeps only
	/// the random source and the two paths painted by the redraw handler.
	/// </summary>
	public class CommandBeam : DALVEREX.DORROTRA.IUserCommand
	{
		#region IUserCommand Members

		/// <summary>
		/// Random source for the Metropolis acceptance test in SimulatedAnnealing; each Beam has
		/// its own generator for mutations.
		/// </summary>
		private Random rnd = new Random();
		/// <summary>
		/// Path of the current annealing solution's sheet region, rebuilt in SimulatedAnnealing
		/// whenever a child is accepted and filled semi-transparently by
		/// SystemEvents_OnRedrawWorld.
		/// </summary>
		private GFXPath RegCur;
		/// <summary>
		/// Drawn as a green outline by SystemEvents_OnRedrawWorld whenever it is not null.
		/// </summary>
		private GFXPath RegCurOverlap;

		/// <summary>
		/// Fills in the command name and identifier; shortkey is passed by reference but left
		/// unchanged.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = "Beam";
			unique_id = "{9B9CB100-A4DA-470C-B588-86F605AFF384}";
		}

		/// <summary>
		/// Ends silently unless the entity selection returns OK.
		/// </summary>
		public void Execute()
		{
			LinkListNode<Entity> ent;
			if (CoreAPI.SelectEntity(out ent, "", null, (EntityFilterDelegate)null) != InputResult.OK)
				return;

			// The region is normalized and cut down to its first polygon inside CreateGridTestNFP,
			// so any holes or extra loops are dropped.
			CreateGridTestNFP(ent.Data.ToRegion());
		}

		#endregion

		public CommandBeam()
		{

		}

		#region --- [Class] (BeamGroup) ---

		/// <summary>
		/// Allowed rotations of a part, read by CalcOrientation: Auto gives 30-degree steps aligned
		/// with Calc.AlignMER plus the unrotated pose, None one pose, Deg90 four quarter turns,
		/// Deg180 two poses.
		/// </summary>
		public enum BeamRotation
		{
			Auto = 0,
			None = 1,
			Deg90 = 2,
			Deg180 = 3,
		}

		/// <summary>
		/// One part type with a quantity still to nest and its precomputed placement variants.
		/// Beam.Mutate can split a group into two groups sharing the same BeamPart, so several
		/// groups may refer to one part.
		/// </summary>
		internal class BeamGroup
		{
			/// <summary>
			/// Static counter shared by every group; each constructor call, copies included, takes
			/// the next value as id, which Beam.HashId uses to tell group orders apart.
			/// </summary>
			private static int HID = 0;
			public int id;
			public BeamPart Part;
			public int Qty;
			public List<BeamVariant> Variants = new List<BeamVariant>();

			public BeamGroup(BeamPart part, int qty)
			{
				id = HID++;
				Qty = qty;
				Part = part;
			}

			/// <summary>
			/// Copies every variant and repoints its Part to the new group, so dictionaries keyed
			/// by group (Beam.Quantity) and CheckQuantity attribute the copied variants to the copy
			/// and not to the source group.
			/// </summary>
			public BeamGroup(BeamGroup bg)
			{
				id = HID++;
				Qty = bg.Qty;
				Part = bg.Part;
				foreach (var v in bg.Variants)
				{
					BeamVariant vn = new BeamVariant(v);
					vn.Part = this;
					this.Variants.Add(vn);
				}
			}

			/// <summary>
			/// Largest Qty among the variants with a floor of 1, so a group with no variants or
			/// only single-part variants reports 1; Mutate uses a value above 1 to tell that
			/// multi-part variants exist.
			/// </summary>
			public int MaxShapesInVariant
			{
				get
				{
					int max = 1;
					foreach (var v in Variants)
					{
						if (v.Qty > max) max = v.Qty;
					}
					return max;
				}
			}

			/// <summary>
			/// Picks uniformly at random among the variants whose Qty equals maxcnt. At least one
			/// such variant must exist; with none, the index list is empty and reading its first
			/// element throws.
			/// </summary>
			internal BeamVariant SelectVariant(int maxcnt, Random rnd)
			{
				List<int> idx = new List<int>();
				for (int i = 0; i < Variants.Count; i++)
				{
					if (Variants[i].Qty == maxcnt) idx.Add(i);
				}
				return Variants[idx[rnd.Next(idx.Count)]];
			}

			/// <summary>
			/// Splits Variants by Qty: the group keeps those whose count differs from maxcnt and
			/// the ones equal to maxcnt are returned.
			/// </summary>
			internal List<BeamVariant> RemoveVariants(int maxcnt)
			{
				List<BeamVariant> varr = new List<BeamVariant>();
				List<BeamVariant> rem = new List<BeamVariant>();
				foreach (var v in Variants)
				{
					if (v.Qty != maxcnt) varr.Add(v);
					else rem.Add(v);
				}

				Variants = varr;
				return rem;
			}

			/// <summary>
			/// Builds a variant of cnt copies in a horizontal line, each shifted by dx from the
			/// previous. For cnt 3 and dx 10 the copies sit at x offsets 0, 10 and 20, and the new
			/// variant's Qty is 3. A cnt of 1 or less returns a single copy.
			/// </summary>
			internal BeamVariant CreateRow(BeamVariant v, double dx, int cnt)
			{
				Region2d r = new Region2d(v.Grid.Region);
				Region2d rr = new Region2d(v.Grid.Region);
				for (int i = 1; i < cnt; i++)
				{
					rr.Translate(dx, 0);
					r.Add(rr);
				}
				return new BeamVariant(SpanGrid3.Create(r, v.Grid.GridSize), this, cnt);
			}

			/// <summary>
			/// Makes multi-part variants from v. For Row type with a sheet, it builds a row sized
			/// to the sheet and falls back to an X pair when the row would have two or fewer
			/// copies. For other types the second copy may be turned 180 degrees and placed by
			/// SpanGrid3.Pair. An empty list means Pair found no offset.
			/// </summary>
			internal List<BeamVariant> CreatePair(BeamVariant v, PairType3 type, bool rotate, Extents2d sheet = null)
			{
				List<BeamVariant> vn = new List<BeamVariant>();

				Region2d rr1 = new Region2d(v.Grid.Region);
				Region2d rr2 = new Region2d(v.Grid.Region);
				if (type == PairType3.Row && sheet != null)
				{
					// Only the x part of the pair offset is used as the spacing between
					// neighbouring copies in the row.
					double dx = SpanGrid3.Pair(rr1, rr2, PairType3.X, v.Grid.GridSize).x;
					Extents2d extpart = rr1.Extents;
					// Number of copies that fit across the sheet, capped by how many of this
					// variant the group quantity allows. Example: sheet width 100, part width 30
					// and dx 20 give floor(70/20)+1 = 4. With Qty 10 and v.Qty 1 the cap is 10, so
					// the else branch lowers the count to 3 and a row of three is built.
					int cnt0 = (int)Math.Floor((sheet.Width - extpart.Width) / dx) + 1;
					int maxleft = Qty / v.Qty;
					if (cnt0 > maxleft) cnt0 = maxleft;
					else cnt0--;

					if (cnt0 > 2)
					{
						for (int i = 1; i < cnt0; i++)
						{
							rr2.Translate(dx, 0);
							rr1.Add(rr2);
						}
						// Every orientation allowed by the part's rotation setting becomes its own
						// row variant, rotated and moved so its bounding box starts at the origin.
						foreach (var p in CalcOrientation(rr1, v.Part.Part.Rotation, false))
						{
							Region2d rrn = new Region2d(rr1);
							Matrix2d mrot = Matrix2d.CreateRotation(p.First);
							rrn.Transform(mrot);
							extpart = rrn.Extents;
							rrn.Translate(-extpart.Left, -extpart.Bottom);
							vn.Add(new BeamVariant(SpanGrid3.Create(rrn, v.Grid.GridSize), this, cnt0));
						}
						return vn;
					}

					type = PairType3.X;
				}

				// When rotate is set, the second copy is turned 180 degrees unless the part
				// forbids rotation; otherwise both copies keep the same pose.
				if (rotate)
				{
					if (v.Part.Part.Rotation != BeamRotation.None)
						rr2.Rotate(Math.PI);
				}
				Vector2d delta = SpanGrid3.Pair(rr1, rr2, type, v.Grid.GridSize);
				if (delta != null)
				{
					rr2.Translate(delta);
					rr1.Add(rr2);

					// The orientation list is cleared and replaced by the zero angle, so a
					// successful pair yields exactly one variant with twice the source quantity.
					List<Pair<double, bool>> orgs = CalcOrientation(rr1, v.Part.Part.Rotation, false);
					orgs.Clear();
					orgs.Add(new Pair<double, bool>(0, false));
					foreach (var p in orgs)
					{
						Region2d rrn = new Region2d(rr1);
						Matrix2d mrot = Matrix2d.CreateRotation(p.First);
						rrn.Transform(mrot);
						Extents2d extpart = rrn.Extents;
						rrn.Translate(-extpart.Left, -extpart.Bottom);
						 vn.Add(new BeamVariant(SpanGrid3.Create(rrn, v.Grid.GridSize), this, v.Qty * 2));
					}
				}

				return vn;
			}

			/// <summary>
			/// Returns idx when that variant's Qty fits within the group quantity; otherwise a
			/// random index among the variants that fit. At least one variant must fit, or indexing
			/// the empty list throws.
			/// </summary>
			internal int SelectPair(int idx, Random rnd)
			{
				if (Variants[idx].Qty <= Qty) return idx;

				List<int> idxs = new List<int>();
				for (int i = 0; i < Variants.Count; i++)
				{
					if (Variants[i].Qty <= Qty) idxs.Add(i);
				}
				return idxs[rnd.Next(idxs.Count)];
			}
		}

		#endregion

		#region --- [Class] BeamCluster ---

		/// <summary>
		/// Holds a part's quantity, rotation and mirror permissions and the rasterized orientation
		/// variants built from them; the Children list starts empty.
		/// </summary>
		public class BeamCluster
		{
			/// <summary>
			/// Grid cell size shared by every cluster when rasterizing variants.
			/// </summary>
			public static double GridSize = 1.0;
			
			#region --- Initialization ---
			
			private int Quantity;
			private double Area;
			private int Parts;
			private int PartTypes;
			private int Level;
			private bool AllowMirror;
			private bool AllowRotate;
			private double RotationStep;
			
			// common
			private List<SpanGrid3> Variants;
			private List<BeamCluster> Children;
			
			public BeamCluster()
			{
				this.Quantity = 0;
				this.AllowRotate = false;
				this.AllowMirror = false;
				this.RotationStep = 0;
				this.Area = 0;
				this.Parts = 0;
				this.PartTypes = 0;
				this.Level = 0;

				this.Children = new List<BeamCluster>();
				this.Variants = new List<SpanGrid3>();
			}
			
			public BeamCluster(Region2d prt, int Quantity, bool AllowRotate, bool AllowMirror, double RotationStep) : this()
			{
				this.Quantity = Quantity;
				this.AllowRotate = AllowRotate;
				this.AllowMirror = AllowMirror;
				this.RotationStep = RotationStep;
				this.Area = prt.Area;
				this.Parts = 1;
				this.PartTypes = 1;
				this.Level = 0;

				this.CreateVariants(prt);
			}
			
			#endregion
			
			#region --- Method to create variants ---
			
			/// <summary>
			/// Lists (angle, mirrored) poses. Without rotation only angle 0 is used, plus its
			/// mirror when allowed. With rotation, angles run from 0 in RotationStep increments
			/// while below 2π; a step of zero or less becomes π/2, giving 0, π/2, π and 3π/2.
			/// Mirroring doubles each pose.
			/// </summary>
			private List<Pair<double,bool>> GetOrientations(Region2d r)
			{
				double step = RotationStep;
				if (RotationStep <= 0) step = Math.PI / 2;

				List<Pair<double, bool>> or = new List<Pair<double, bool>>();

				if (!AllowRotate)
				{
					or.Add(new Pair<double, bool>(0, false));
					if (AllowMirror) or.Add(new Pair<double, bool>(0, true));
				}
				else
				{
					for (double a = 0; a < Math.PI * 2; a += step) {
						or.Add(new Pair<double, bool>(a, false));
						if (AllowMirror) or.Add(new Pair<double, bool>(a, true));
					}
				}
				return or;
			}
			
			/// <summary>
			/// Rasterizes one SpanGrid3 per pose. Mirrored poses start from a copy flipped about
			/// the x axis whose polygons are reversed to restore their winding. Each pose is
			/// rotated, then shifted so its bounding box's bottom-left lands on the origin before
			/// rasterizing.
			/// </summary>
			private void CreateVariants(Region2d reg)
			{
				this.Variants = new List<SpanGrid3>();
				List<Pair<double, bool>> variants = GetOrientations(reg);

				Region2d regmirror = new Region2d(reg);
				regmirror.Mirror(Point2d.Origo, new Point2d(1, 0));
				regmirror.ReversePolys();
				
				foreach (var var in variants)
				{
					Matrix2d m = !var.Second ? new Matrix2d() : Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0));
					Region2d rv = !var.Second ? new Region2d(reg) : new Region2d(regmirror);
					Matrix2d mrot = Matrix2d.CreateRotation(var.First);
					rv.Transform(mrot);
					Extents2d BB0 = rv.Extents;
					rv.Translate(-BB0.Left, -BB0.Bottom);
					this.Variants.Add(SpanGrid3.Create(rv, GridSize));
				}
			}
			
			#endregion

		}
		
		#endregion
		
		#region --- [Class] (BeamPart) ---

		/// <summary>
		/// Part geometry and nesting options. The first polygon of the region is taken as the outer
		/// contour: AreaOuter and Length come from it, while Area covers the whole region.
		/// </summary>
		internal class BeamPart
		{
			public Region2d Reg;
			public int Qty;
			public BeamRotation Rotation;
			public bool Mirror;
			private Extents2d bbox = new Extents2d();
			public double Area;
			public double AreaOuter;
			public double Length;

			public Extents2d Extents { get { return bbox; } }
			/// <summary>
			/// Outer area divided by bounding box area; a circle of radius 1 in its 2 by 2 box
			/// gives about 0.785. Sort and NewIdea rank parts by AreaOuter times this value.
			/// </summary>
			public double Util { get { return AreaOuter / Extents.Area; } }

			public BeamPart(Region2d r, int qty, BeamRotation rot, bool mirror)
			{
				Reg = r;
				Qty = qty;
				Rotation = rot;
				Mirror = mirror;
				Area = r.Area;
				AreaOuter = r[0].Area;
				bbox = r.Extents;
				Length = r[0].Length;
			}
		}

		#endregion

		#region --- [Class] (BeamVariant) ---

		/// <summary>
		/// One placeable shape, made of one part or several combined copies, rasterized into Grid.
		/// Extents, centroid and area are cached from the grid region, and ConvexGrid holds a
		/// rasterized grown hull that Beam stamps into OverlapSheet.
		/// </summary>
		internal class BeamVariant
		{
			public SpanGrid3 Grid;
			public BeamGroup Part;
			public int Qty; //quantity
			public Extents2d Extents;
			public Point2d CG;
			public double Area;
			public SpanGrid3 ConvexGrid;

			/// <summary>
			/// Copies both grids through the SpanGrid3 copy constructor but keeps the same owning
			/// group; BeamGroup's copy constructor repoints Part afterwards.
			/// </summary>
			public BeamVariant(BeamVariant v)
			{
				this.Part = v.Part;
				this.Qty = v.Qty;
				this.Extents = new Extents2d(v.Extents);
				this.CG = new Point2d(v.CG);
				this.Area = v.Area;
				this.Grid = new SpanGrid3(v.Grid);
				this.ConvexGrid = new SpanGrid3(v.ConvexGrid);
			}

			/// <summary>
			/// Qty is how many parts this shape contains, and CheckQuantity counts it against the
			/// group total.
			/// </summary>
			public BeamVariant(SpanGrid3 g, BeamGroup part, int qty)
			{
				this.Extents = g.Region.Extents;
				this.CG = g.Region.Centroid;
				this.Area = g.Region.Area;
				this.Grid = g;
				this.Part = part;
				this.Qty = qty;

				this.ConvexGrid = CreateConvexGrid(g.Region, this.Grid.GridSize);
			}

			/// <summary>
			/// Grows every closed CCW polygon with at least two nodes by ten grid cells using round
			/// joins. The grown polygons are flattened and wrapped in one Graham-scan hull, then
			/// rasterized. With a grid size of 0.5 the growth is 5 units.
			/// </summary>
			private SpanGrid3 CreateConvexGrid(Region2d r, double gs)
			{
				Region2d r1 = new Region2d();
				foreach (var p in r)
				{
					if (p.NodeCount < 2) continue;
					if (!p.Closed) continue;
					if (p.Direction != Direction.CCW) continue;
					Poly2d pp = new Poly2d(p);
					pp = pp.Offset(gs * 10, OffsetGapType.Round, 0, true);
					r1.Add(pp);
				}
				return SpanGrid3.Create(ConvexHull2d.GrahamScan(r1.Flatten(gs, FlattenMode.Fast)), gs);
			}

			/// <summary>
			/// Rebuilds Grid from the rotated region and refreshes Extents and CG; Area is left as
			/// it is, since rotation keeps the area.
			/// </summary>
			public void Rotate(double ang)
			{
				Region2d rr = new Region2d(Grid.Region);
				rr.Rotate(ang);
				Grid = SpanGrid3.Create(rr, Grid.GridSize);
				Extents = Grid.Region.Extents;
				CG = Grid.Region.Centroid;
			}

			/// <summary>
			/// Does nothing when the size already matches; otherwise rebuilds the grid and its hull
			/// grid from the current region.
			/// </summary>
			public void Regrid(double gs)
			{
				if (Grid.GridSize != gs)
				{
					Grid = SpanGrid3.Create(new Region2d(Grid.Region), gs);
					ConvexGrid = CreateConvexGrid(Grid.Region, Grid.GridSize);
				}
			}

			/// <summary>
			/// True when the count already nested for the owning group plus this shape's count
			/// stays within the group quantity. With group Qty 5 and 4 already nested, a pair with
			/// Qty 2 gives 6 and is refused. The group must be a key in the dictionary.
			/// </summary>
			public bool CheckQuantity(Dictionary<BeamGroup, int> Quantity)
			{
				return Quantity[Part] + Qty <= Part.Qty;
			}

			public double Util { get { return Area / Extents.Area; } }
		}

		#endregion

		#region --- [Class] (VariantPos) ---

		/// <summary>
		/// A candidate position of a variant on Beam.Sheet together with scores computed once in
		/// the constructor; in every Compare method a negative result means this candidate is
		/// preferred.
		/// </summary>
		internal class VariantPos
		{
			/// <summary>
			/// Position in sheet grid terms; Sheet.GetTranslation turns it into a world offset, and
			/// its y is used as the row index stored in Beam.LastRow.
			/// </summary>
			public Point2d pos;
			public BeamVariant variant;
			public Beam B;

			/// <summary>
			/// Height of the nested box after adding the part, divided by part height; L2 is the
			/// height growth divided by part height.
			/// </summary>
			public double L1;
			public double L2;
			/// <summary>
			/// Overlap area with OverlapSheet, raw and divided by the part box area; CompareO1 and
			/// CompareO2 prefer the larger value.
			/// </summary>
			public double O1;
			public double O2;
			/// <summary>
			/// Combined box area over part box area; R2 is the box area growth scaled by the larger
			/// of the two height and width products.
			/// </summary>
			public double R1;
			public double R2;
			public Point2d CG;
			/// <summary>
			/// Heights of the part's top and bottom above the bottom of the combined box.
			/// </summary>
			public double TopDist;
			public double BotDist;
			public double CGMidDist;

			public VariantPos(Point2d pt, BeamVariant v, Beam b)
			{
				pos = pt;
				variant = v;
				B = b;
				CalcCosts(b.NestedExtents, b.Boxes);
			}

			/// <summary>
			/// Converts the grid position to a world translation and moves the part box and
			/// centroid by it. It merges that box with the nested extents and reads the overlap
			/// against OverlapSheet. Example: nested height 10, part height 4, combined height 12
			/// give L1 = 3 and L2 = (12 - 10) / 4 = 0.5.
			/// </summary>
			private void CalcCosts(Extents2d oldbb, GeometryGrid2d<Extents2d> Boxes)
			{
				Vector2d vec = B.Sheet.GetTranslation(pos.x, pos.y, variant.Grid);

				Extents2d partbb = new Extents2d(variant.Extents);
				partbb.Translate(vec);

				CG = new Point2d(variant.CG);
				CG.Translate(vec);

				Extents2d bb = new Extents2d(oldbb);
				bb.Append(partbb);

				double ov = B.OverlapSheet.OverlapArea(variant.Grid, pos);

				L1 = bb.Height / partbb.Height;
				L2 = (bb.Height - oldbb.Height) / partbb.Height;
				R1 = bb.Area / partbb.Area;

				R2 = bb.Area - oldbb.Area;
				R2 /= Math.Max(partbb.Height * bb.Height, partbb.Width * bb.Width);

				O1 = ov;
				O2 = ov / partbb.Area;

				TopDist = partbb.Top - bb.Bottom;
				BotDist = partbb.Bottom - bb.Bottom;

				// Distance from the moved centroid to the top-middle point of the whole sheet
				// extents.
				CGMidDist = B.Sheettents.TopMid.Distance(CG);
			}

			/// <summary>
			/// Draws the placed region filled in col and outlined in the foreground colour,
			/// returning the created entities so callers can erase them.
			/// </summary>
			public List<LinkListNode<Entity>> Plot(int col)
			{
				Region2d r = new Region2d(variant.Grid.Region);
				Vector2d vec = B.Sheet.GetTranslation(pos.x, pos.y, variant.Grid);
				r.Translate(vec);
				List<LinkListNode<Entity>> en = new List<LinkListNode<Entity>>();

				en.Add(CadAPI.AddSolidRegion(r, col));
				en.AddRange(CadAPI.AddRegion(r, CadColor.Foreground));
				return en;
			}

			public int CompareL1(VariantPos p)
			{
				return L1.CompareTo(p.L1);
			}

			public int CompareL2(VariantPos p)
			{
				return L2.CompareTo(p.L2);
			}

			/// <summary>
			/// Argument order is reversed so a larger overlap sorts first.
			/// </summary>
			public int CompareO1(VariantPos p)
			{
				return p.O1.CompareTo(O1);
			}

			/// <summary>
			/// Values equal within Calc.Equals' default tolerance count as a tie; fac is not read.
			/// </summary>
			public int CompareO2(VariantPos p, double fac = 0.001)
			{
				if (Calc.Equals(O2, p.O2))
					return 0;

				return p.O2.CompareTo(O2);
			}

			public int CompareR1(VariantPos p)
			{
				return R1.CompareTo(p.R1);
			}

			public int CompareR2(VariantPos p)
			{
				return R2.CompareTo(p.R2);
			}

			/// <summary>
			/// Lower centroid wins. On equal heights the centroid farther from the sheet's
			/// top-middle wins, then the one further left.
			/// </summary>
			public int CompareCG(VariantPos p)
			{
				if (Calc.Equals(CG.Y, p.CG.Y))
				{
					if (Calc.Equals(CGMidDist, p.CGMidDist))
						return CG.X.CompareTo(p.CG.X);
					else
						return p.CGMidDist.CompareTo(CGMidDist);
				}
				return CG.Y.CompareTo(p.CG.Y);
			}

			/// <summary>
			/// Ranks by distance from the sheet's top-middle first, larger preferred, and falls
			/// back to CompareCG on a tie.
			/// </summary>
			public int CompareCGMin(VariantPos p)
			{
				if (Calc.Equals(CGMidDist, p.CGMidDist))
					return CompareCG(p);
				else
					return p.CGMidDist.CompareTo(CGMidDist);
			}

			/// <summary>
			/// Lower part top wins; equal tops fall back to CompareCG.
			/// </summary>
			public int CompareTop(VariantPos p)
			{
				if (Calc.Equals(TopDist, p.TopDist))
					return CompareCG(p);
				else
					return TopDist.CompareTo(p.TopDist);
			}

			/// <summary>
			/// A single-part candidate beats a multi-part one when its top lies below the other's
			/// bottom, and the reverse holds too. Otherwise, when both tops lie below the beam's
			/// LowerBound, Type2 decides, else Type1. Example: LowerBound 50, tops 40 and 45 use
			/// Type2; tops 40 and 60 use Type1.
			/// </summary>
			public int Compare(VariantPos p)
			{
				bool lowbelow = TopDist < B.LowerBound;
				bool plowbelow = p.TopDist < p.B.LowerBound;

				if (variant.Qty == 1 && p.variant.Qty > 1 && TopDist < p.BotDist)
					return -1;
				if (variant.Qty > 1 && p.variant.Qty == 1 && p.TopDist < BotDist)
					return 1;


				if (lowbelow && plowbelow) return ComparePos(B.Type2, p);

				return ComparePos(B.Type1, p);
			}

			public static int cnto2 = 0;
			public static int cntcm = 0;
			public static int cntc = 0;

			/// <summary>
			/// Computes all comparisons up front, then combines them per nest type. PRI types are
			/// lexicographic: PRI_CGO2CM is top, then CG, then O2. PRI_O2CMCG is O2, then CG, then
			/// CGMin. PRI_L1R1O2CG is L1, R1, O2, then CG. SUM ranks by the smaller L1 - O2 + R1.
			/// VEC adds the five signs, so -1, -1, +1, 0, +1 is a tie.
			/// </summary>
			private int ComparePos(BeamNestType t, VariantPos p)
			{
				int cl1 = CompareL1(p);
				int co2 = CompareO2(p, 0.01);
				int cr1 = CompareR1(p);
				int ccg = CompareCG(p);
				int ccgm = CompareCGMin(p);
				int ctop = CompareTop(p);

				switch (t)
				{
					case BeamNestType.CG: return ccg;
					case BeamNestType.PRI_CGO2CM:
						if (ctop == 0)
						{
							if (ccg == 0) return co2;
							return ccg;
						}
						return ctop;
					case BeamNestType.PRI_O2CMCG:
						if (co2 == 0)
						{
							if (ccg == 0) return ccgm;
							return ccg;
						}
						return co2;
					case BeamNestType.PRI_L1R1O2CG:
						int cc = L1.CompareTo(p.L1);
						if (cc == 0)
						{
							int cr = R1.CompareTo(p.R1);
							if (cr == 0)
							{
								int ci = co2;
								if (ci == 0) return ccg;
								else return ci;
							}
							else return cr;
						}
						else return cc;
					case BeamNestType.SUM_L1O2R1:
						double v1 = L1 - O2 + R1;
						double v2 = p.L1 - p.O2 + p.R1;
						return v2.CompareTo(v1);
					case BeamNestType.VEC_L1R1O2CGCM:
						return cl1 + cr1 + co2 + ccg + ccgm;
					default: return 0;
				}
			}
		}

		#endregion

		#region --- [Class] (Beam) --- 

		/// <summary>
		/// Selects the rule set ComparePos uses to rank candidate positions; None and any unknown
		/// value rank every pair as equal.
		/// </summary>
		public enum BeamNestType
		{
			CG = 0,
			PRI_O2CMCG = 1,
			PRI_CGO2CM = 2,
			VEC_L1R1O2CGCM = 3,
			PRI_L1R1O2CG = 4,
			SUM_L1O2R1 = 5,
			None = 6,
		}

		/// <summary>
		/// Order keys for Beam.Sort. Values 0 to 5 are what Mutate and SimulatedAnnealing choose
		/// from; AreaSimilar is not handled by Sort.
		/// </summary>
		public enum BeamSortType
		{
			OuterArea,
			OuterLength,
			ModifiedUtil,
			BoxLength,
			BoxArea,
			Random,
			AreaSimilar,
		}

		/// <summary>
		/// One candidate solution: an ordered list of groups, the variant chosen per group, the
		/// rasterized sheets that receive placements, and the nested result. Beams compare by
		/// nested height.
		/// </summary>
		internal class Beam : IComparable
		{
			/// <summary>
			/// OriginalSheet is the empty template that Restart copies back into Sheet, which
			/// collects placed parts, and into OverlapSheet, which gets edge strips and grown part
			/// hulls. Boxes is a spatial grid of placed boxes tagged with group indices.
			/// </summary>
			public SpanGrid3 OriginalSheet;
			public SpanGrid3 Sheet;
			public SpanGrid3 OverlapSheet;
			public GeometryGrid2d<Extents2d> Boxes;

			/// <summary>
			/// TotalArea sums area times quantity over all parts; MutArea sums one outer area per
			/// group and grows when a group is split.
			/// </summary>
			public double TotalArea = 0;
			public double MutArea = 0;
			public double NestedArea = 0;
			public int TotalQuantity = 0;
			public int NestedQuantity = 0;
			/// <summary>
			/// Height target: first the area-based ideal strip height, later 95% of the best height
			/// found. It switches Compare between Type1 and Type2 and lets NestPart3 try single
			/// parts.
			/// </summary>
			public double LowerBound = 0;
			
			public BeamNestType Type1 = BeamNestType.PRI_CGO2CM;
			public BeamNestType Type2 = BeamNestType.PRI_O2CMCG;
			
			public List<BeamGroup> Groups = new List<BeamGroup>();
			/// <summary>
			/// Parts nested so far per group, and the index in each group's Variants that NestPart3
			/// tries first.
			/// </summary>
			public Dictionary<BeamGroup, int> Quantity = new Dictionary<BeamGroup, int>();
			public Dictionary<BeamGroup, int> SelectedPair = new Dictionary<BeamGroup, int>();
			public Extents2d NestedExtents = new Extents2d();
			public Extents2d Sheettents = new Extents2d();
			
			public Random rnd = new Random();
			public BeamBump Bump;
			public bool ExactNest = false;
			
			/// <summary>
			/// Both are keyed by variant objects, so every variant of every group must be
			/// registered here before nesting, or the lookups throw.
			/// </summary>
			public Dictionary<BeamVariant, bool> ValidVariants = new Dictionary<BeamVariant, bool>();
			public Dictionary<BeamVariant, int> LastRow = new Dictionary<BeamVariant, int>();

			public int Lookahead;
			/// <summary>
			/// When positive, placement also searches starting this many rows above the variant's
			/// last row.
			/// </summary>
			public int RowOffset;
			public bool UseBRF = true;

			public Beam()
			{
			}

			/// <summary>
			/// Copies sheets, boxes and dictionaries, but the BeamGroup objects are shared with the
			/// source, so reordering Groups is independent while changes made to a group object
			/// show in both beams. Bump is not copied; Restart rebuilds it.
			/// </summary>
			public Beam(Beam b)
			{
				Sheet = new SpanGrid3(b.Sheet);
				OverlapSheet = new SpanGrid3(b.OverlapSheet);
				OriginalSheet = new SpanGrid3(b.OriginalSheet);
				Groups.AddRange(b.Groups);
				Quantity = new Dictionary<BeamGroup, int>(b.Quantity);
				SelectedPair = new Dictionary<BeamGroup, int>(b.SelectedPair);
				LastRow = new Dictionary<BeamVariant, int>(b.LastRow);
				Boxes = new GeometryGrid2d<Extents2d>(b.Boxes);
				NestedExtents = new Extents2d(b.NestedExtents);
				ValidVariants = new Dictionary<BeamVariant, bool>(b.ValidVariants);

				TotalArea = b.TotalArea;
				MutArea = b.MutArea;
				NestedArea = b.NestedArea;
				TotalQuantity = b.TotalQuantity;
				NestedQuantity = b.NestedQuantity;
				LowerBound = b.LowerBound;
				Sheettents = new Extents2d(b.Sheettents);
				Type1 = b.Type1;
				Type2 = b.Type2;
				ExactNest = b.ExactNest;
				UseBRF = b.UseBRF;
				Lookahead = b.Lookahead;
				RowOffset = b.RowOffset;
			}

			/// <summary>
			/// Initial beam: LowerBound is total part area over sheet width, so 500 area on a width
			/// of 50 gives 10. Boxes is a 20 by 20 grid over the sheet extents.
			/// </summary>
			public Beam(SpanGrid3 s, List<BeamGroup> v, List<BeamPart> Parts)
			{
				Sheet = new SpanGrid3(s);
				OverlapSheet = new SpanGrid3(s);
				OriginalSheet = new SpanGrid3(Sheet);
				Sheettents = Sheet.Region.Extents;
				Groups = v;

				foreach (var cb in Parts)
				{
					TotalArea += cb.Reg.Area * cb.Qty;
					TotalQuantity += cb.Qty;
				}

				foreach (var g in v)
				{
					Quantity[g] = 0;
					SelectedPair[g] = 0;

					MutArea += g.Part.AreaOuter;

					foreach (var vv in g.Variants)
					{
						LastRow[vv] = 0;
						ValidVariants[vv] = true;
					}
				}

				Boxes = new GeometryGrid2d<Extents2d>(Sheet.Region.Extents, 20, 20);
				LowerBound = TotalArea / OriginalSheet.Width;
			}

			#region --- Sorting ---

			/// <summary>
			/// Orders groups by descending key; Random shuffles with the beam's generator, and any
			/// other value leaves the order unchanged.
			/// </summary>
			public void Sort(BeamSortType type)
			{
				if (type == BeamSortType.OuterArea) Groups.Sort(delegate(BeamGroup a, BeamGroup b) { return b.Part.AreaOuter.CompareTo(a.Part.AreaOuter); });
				else if (type == BeamSortType.OuterLength) Groups.Sort(delegate (BeamGroup a, BeamGroup b) { return b.Part.Length.CompareTo(a.Part.Length); });
				else if (type == BeamSortType.BoxLength) Groups.Sort(delegate (BeamGroup a, BeamGroup b) { return b.Part.Extents.Length.CompareTo(a.Part.Extents.Length); });
				else if (type == BeamSortType.BoxArea) Groups.Sort(delegate (BeamGroup a, BeamGroup b) { return b.Part.Extents.Area.CompareTo(a.Part.Extents.Area); });
				else if (type == BeamSortType.ModifiedUtil) 
					Groups.Sort((a, b) => (b.Part.AreaOuter * b.Part.Util).CompareTo(a.Part.AreaOuter * a.Part.Util) );
				else if (type == BeamSortType.Random) Calc.RandomShuffle(Groups, rnd);
			}

			/// <summary>
			/// Sorts by descending outer area, then greedily collects groups. After each group,
			/// later groups whose Similarity lies between 0 and sim are pulled in directly behind
			/// it, until the scan meets a group whose area ratio exceeds sim. Example: areas 10 and
			/// 8 give a ratio of 0.8.
			/// </summary>
			private void SortAreaSimilar(double sim)
			{
				Groups.Sort(delegate (BeamGroup a, BeamGroup b) { return b.Part.AreaOuter.CompareTo(a.Part.AreaOuter); });
				List<BeamGroup> grs = new List<BeamGroup>();
				for (int i = 0; i < Groups.Count; i++)
				{
					BeamGroup gr1 = Groups[i];
					if (gr1 == null) continue;
					Groups[i] = null;
					grs.Add(gr1);
					for (int j = i + 1; j < Groups.Count; j++)
					{
						BeamGroup gr2 = Groups[j];
						if (gr2 == null) continue;

						//area
						double diffarea = 1 - Math.Abs(gr1.Part.AreaOuter - gr2.Part.AreaOuter) / Math.Max(gr1.Part.AreaOuter, gr2.Part.AreaOuter);
						if (diffarea > sim) break;

						//best overlap pair
						double o=Similarity(gr1.Variants, gr2.Variants);
						if (o >= 0 && o <= sim)
						{
							Groups[j] = null;
							grs.Add(gr2);
						}
					}
				}

				Groups = grs;
			}

			/// <summary>
			/// Smallest non-negative value of 1 - overlap / larger grid area over all variant
			/// pairs, overlapped at the origin. A perfect match returns 0 at once; -1 means no pair
			/// produced a non-negative value.
			/// </summary>
			private double Similarity(List<BeamVariant> v1, List<BeamVariant> v2)
			{
				double max = -1;
				foreach (var vr1 in v1)
				{
					double a1 = vr1.Grid.GridArea();
					foreach (var vr2 in v2)
					{
						double a2 = vr2.Grid.GridArea();
						double o = vr1.Grid.OverlapArea(vr2.Grid, new Point2d(0, 0));
						double sim = 1 - o / Math.Max(a1, a2);
						if (sim == 0) return 0;
						if (sim < 0) continue;
						if (max < 0 || sim < max) max = sim;
					}
				}
				return max;
			}

			#endregion

			#region --- Box Utilization ---

			/// <summary>
			/// Cuts the nested extents into rows horizontal bands, skipping the bottom and top
			/// band, and returns the band whose grid rows hold the most free cells. With rows 12
			/// and height 120 each band is 10 high and bands 1 to 10 are examined. With fewer than
			/// three rows an empty extents is returned.
			/// </summary>
			public Extents2d FindFreeExtents(int rows)
			{
				Extents2d res = new Extents2d();
				double max = -1;

				double h = NestedExtents.Height / rows;
				double y0 = NestedExtents.Bottom;
				// Row indices are clamped to the range of Sheet.free so bands reaching past the
				// grid do not index outside it.
				for (int i = 1; i < rows - 1; i++)
				{
					Extents2d b = new Extents2d(NestedExtents.Left, y0 + i * h, NestedExtents.Right, y0 + i * h + h);
					int b0 = Sheet.Row(b.Bottom - Sheet.BasePoint.y);
					int b1 = Sheet.Row(b.Top - Sheet.BasePoint.y);
					if (b1 >= Sheet.free.Count) b1 = Sheet.free.Count - 1;
					if (b0 < 0) b0 = 0;
					double w = 0;
					for (int j = b0; j <= b1; j++)
					{
						w += Sheet.free[j];
					}
					if (w > max)
					{
						res = b;
						max = w;
					}
				}
				return res;
			}

			#endregion

			#region --- Mutation ---

			/// <summary>
			/// Applies random changes in sequence. With 10% chance the highest placed group is
			/// moved next to a similar one. Then 20% changes one group's variant choice and
			/// returns, 5% splits a group and returns, and 20% swaps a group taken from the freest
			/// band. Finally an order change is made: similar swap, full re-sort, similar move,
			/// neighbour swap or random move.
			/// </summary>
			public void Mutate(bool allowtype = true)
			{
				if (Groups.Count <= 1) return;
				double r = 0;

				//highest group
				if (rnd.NextDouble() < 0.1)
				{
					//mutate highest
					int ihighest = FindHighest();
					// RandAreaSimilarClose can return its own argument, so the loop repeats until
					// a different index comes back.
					int i0 = ihighest;
					while (i0 == ihighest) i0 = RandAreaSimilarClose(ihighest);

					MutateMove(ihighest, i0);
				}

				double pmutbias = 0.05;
				double pmix = 0.2;
				double pmutvariant = 0.2;

				r = rnd.NextDouble();
				if (r < pmutvariant) {
					//group move
					int idxbig = RandTotAreaIdx();
					BeamGroup g0 = Groups[idxbig];
					if (g0.MaxShapesInVariant > 1)
					{

						// With 30% chance a multi-part choice is reset to variant 0; otherwise
						// SelectPair picks a random variant that fits the group quantity.
						if (rnd.NextDouble() < 0.3 && g0.Variants[SelectedPair[g0]].Qty > 1) SelectedPair[g0] = 0;
						else SelectedPair[g0] = g0.SelectPair(rnd.Next(g0.Variants.Count), rnd);
						return;
					}
				}

				//bias
				r = rnd.NextDouble();
				if (r < pmutbias)
				{
					// Up to Groups.Count attempts to find, by area-weighted choice, a group with
					// more than one part to split in two. Example: Qty 7 becomes 3 and 4. Both
					// inserts use the same index, so the half with 4 ends up first and is then
					// swapped with a similar group.
					for (int i = 0; i < Groups.Count; i++)
					{
						int idxbig = RandAreaIdx(rnd.NextDouble() * MutArea);
						if (Groups[idxbig].Qty > 1)
						{
							int sv = SelectedPair[Groups[idxbig]];
							BeamGroup gnew1 = new BeamGroup(Groups[idxbig]);
							BeamGroup gnew2 = new BeamGroup(Groups[idxbig]);
							gnew1.Qty = Groups[idxbig].Qty / 2;
							gnew2.Qty = Groups[idxbig].Qty - gnew1.Qty;
							Groups.RemoveAt(idxbig);
							Groups.Insert(idxbig, gnew1);
							Groups.Insert(idxbig, gnew2);

							int other = RandAreaSimilarClose(idxbig);
							MutateSwap(idxbig, other);
							Quantity[gnew1] = 0;
							Quantity[gnew2] = 0;
							// Each half keeps the previous variant index when it still fits its
							// smaller quantity, otherwise a random fitting one.
							SelectedPair[gnew1] = gnew1.SelectPair(sv, rnd);
							SelectedPair[gnew2] = gnew2.SelectPair(sv, rnd);
							// The removed group's outer area is replaced by two copies of it, so
							// the total grows by exactly one outer area.
							MutArea += gnew1.Part.AreaOuter;

							// The copied variants are new dictionary keys and must be registered,
							// or PlaceVariant2 would throw when nesting the new groups.
							foreach (var v in gnew1.Variants)
							{
								ValidVariants[v] = true;
								LastRow[v] = 0;
							}
							foreach (var v in gnew2.Variants)
							{
								ValidVariants[v] = true;
								LastRow[v] = 0;
							}

							return;
						}
					}
				}

				r = rnd.NextDouble();
				if (r < pmix)
				{
					// Box tags are the group indices written by Stamp, so idxs names the groups
					// placed in the band with the most free cells.
					List<Extents2d> bb = Boxes.Collect(FindFreeExtents(12));
					List<int> idxs = new List<int>();

					foreach (var v in bb)
					{
						if (v.Tag != null)
							idxs.Add((int)v.Tag);

					}

					if (idxs.Count > 0)
					{
						int idx0 = RandAreaIdx(idxs);
						MutateSwap(idx0, RandAreaSimilarClose(idx0));
						return;
					}
				}

				//mutate individual
				r = rnd.NextDouble();
				if (r < 0.3)
				{
					int idx0 = RandAreaIdx(rnd.NextDouble() * MutArea);
					int idx1 = idx0;
					while (idx1 == idx0) idx1 = RandAreaSimilarClose(idx0);

					MutateSwap(idx0, idx1);
				}

				else if (r < 0.35) Sort((BeamSortType)rnd.Next(6));
				else if (r < 0.70)
				{
					int idx0 = RandAreaIdx(rnd.NextDouble() * MutArea);
					int idx1 = idx0;
					while (idx1 == idx0) idx1 = RandAreaSimilarClose(idx0);
					MutateMove(idx0, idx1);
				}
				else if (r < 0.90)
				{
					int idx0 = RandAreaIdx(rnd.NextDouble() * MutArea);
					int idx1 = idx0 + 1;
					if (idx1 >= Groups.Count) idx1 = idx0 - 1;
					MutateSwap(idx0, idx1);
				}
				else
				{
					int idx0 = rnd.Next(Groups.Count);
					int idx1 = idx0;
					while (idx1 == idx0) idx1 = rnd.Next(Groups.Count);
					MutateMove(idx0, idx1);
				}
			}

			/// <summary>
			/// Returns the group index tagged on the placed box with the highest top. Boxes must
			/// hold at least one box, otherwise ebb stays null and reading its tag throws.
			/// </summary>
			private int FindHighest()
			{
				//by area
				Extents2d ebb = null;
				foreach (var b in Boxes.ToList())
				{
					if (ebb == null || b.Top > ebb.Top) ebb = b;
				} 
				return (int)ebb.Tag;
			}

			/// <summary>
			/// With 70% chance changes one area-weighted group's variant choice and returns;
			/// otherwise, or when that group has only single-part variants, tries to split a group
			/// as Mutate does.
			/// </summary>
			public void Mutate2(bool allowtype = true)
			{
				if (Groups.Count <= 1) return;
				double r = 0;

				r = rnd.NextDouble();
				
				//group move
				if (r < 0.7)
				{
					int idxbig = RandTotAreaIdx();
					BeamGroup g0 = Groups[idxbig];
					if (g0.MaxShapesInVariant > 1)
					{

						if (rnd.NextDouble() < 0.3 && g0.Variants[SelectedPair[g0]].Qty > 1) SelectedPair[g0] = 0;
						else SelectedPair[g0] = g0.SelectPair(rnd.Next(g0.Variants.Count), rnd);
						return;
					}
				}

				//bias
				for (int i = 0; i < Groups.Count; i++)
				{
					int idxbig = RandAreaIdx(rnd.NextDouble() * MutArea);
					if (Groups[idxbig].Qty > 1)
					{
						int sv = SelectedPair[Groups[idxbig]];
						BeamGroup gnew1 = new BeamGroup(Groups[idxbig]);
						BeamGroup gnew2 = new BeamGroup(Groups[idxbig]);
						gnew1.Qty = Groups[idxbig].Qty / 2;
						gnew2.Qty = Groups[idxbig].Qty - gnew1.Qty;
						Groups.RemoveAt(idxbig);
						Groups.Insert(idxbig, gnew1);
						Groups.Insert(idxbig, gnew2);

						int other = RandAreaSimilarClose(idxbig);
						MutateSwap(idxbig, other);
						Quantity[gnew1] = 0;
						Quantity[gnew2] = 0;
						SelectedPair[gnew1] = gnew1.SelectPair(sv, rnd);
						SelectedPair[gnew2] = gnew2.SelectPair(sv, rnd);
						MutArea += gnew1.Part.AreaOuter;

						foreach (var v in gnew1.Variants)
						{
							ValidVariants[v] = true;
							LastRow[v] = 0;
						}
						foreach (var v in gnew2.Variants)
						{
							ValidVariants[v] = true;
							LastRow[v] = 0;
						}

						return;
					}
				}
			}

			/// <summary>
			/// Same order mutations as the end of Mutate, without variant changes or group splits.
			/// </summary>
			public void MutateOrder()
			{
				if (Groups.Count <= 1) return;

				double r = 0;

				r = rnd.NextDouble();
				if (r < 0.2)
				{
					List<Extents2d> bb = Boxes.Collect(FindFreeExtents(12));
					List<int> idxs = new List<int>();

					foreach (var v in bb)
					{
						if (v.Tag != null)
							idxs.Add((int)v.Tag);

					}

					if (idxs.Count > 0)
					{
						int idx0 = RandAreaIdx(idxs);
						MutateSwap(idx0, RandAreaSimilarClose(idx0));
						return;
					}
				}

				//mutate individual
				r = rnd.NextDouble();
				if (r < 0.3)
				{
					int idx0 = RandAreaIdx(rnd.NextDouble() * MutArea);
					int idx1 = idx0;
					while (idx1 == idx0) idx1 = RandAreaSimilarClose(idx0);

					MutateSwap(idx0, idx1);
				}

				else if (r < 0.35) Sort((BeamSortType)rnd.Next(6));
				else if (r < 0.70)
				{
					int idx0 = RandAreaIdx(rnd.NextDouble() * MutArea);
					int idx1 = idx0;
					while (idx1 == idx0) idx1 = RandAreaSimilarClose(idx0);
					MutateMove(idx0, idx1);
				}
				else if (r < 0.90)
				{
					int idx0 = RandAreaIdx(rnd.NextDouble() * MutArea);
					int idx1 = idx0 + 1;
					if (idx1 >= Groups.Count) idx1 = idx0 - 1;
					MutateSwap(idx0, idx1);
				}
				else
				{
					int idx0 = rnd.Next(Groups.Count);
					int idx1 = idx0;
					while (idx1 == idx0) idx1 = rnd.Next(Groups.Count);
					MutateMove(idx0, idx1);
				}
			}

			/// <summary>
			/// Roulette choice weighted by outer area times quantity. Example: weights 30 and 10
			/// give the first group a 75% chance. The last index is a fallback for rounding.
			/// </summary>
			private int RandTotAreaIdx()
			{
				List<double> areas = new List<double>();
				double totarea = 0;
				foreach (var g in Groups)
				{
					double aa = g.Part.AreaOuter * g.Qty;
					areas.Add(aa);
					totarea += aa;
				}

				double sum = 0;
				double idx0 = rnd.NextDouble() * totarea;
				for (int i = 0; i < Groups.Count; i++)
				{
					sum += Groups[i].Part.AreaOuter * Groups[i].Qty;
					if (idx0 <= sum) return i;
				}
				return Groups.Count - 1;
			}

			/// <summary>
			/// Swaps a group's variant list and keeps ValidVariants and LastRow in step: the old
			/// variants are removed and the new ones registered as valid at row 0.
			/// </summary>
			private void ReplaceVariant(int idx, List<BeamVariant> list)
			{
				foreach (var v in Groups[idx].Variants)
				{
					ValidVariants.Remove(v);
					LastRow.Remove(v);
				}

				Groups[idx].Variants = list;
				foreach (var v in Groups[idx].Variants)
				{
					ValidVariants[v] = true;
					LastRow[v] = 0;
				}
			}

			/// <summary>
			/// val is not read; the choice is the quantity-weighted roulette of RandTotAreaIdx.
			/// </summary>
			private int RandAreaIdx(double val)
			{
				return RandTotAreaIdx();
			}

			/// <summary>
			/// Roulette over the given indices weighted by outer area; an index listed twice weighs
			/// double, and idxs must not be empty.
			/// </summary>
			private int RandAreaIdx(List<int> idxs)
			{
				//by area
				double sum = 0;
				foreach (int i in idxs)
				{
					sum += Groups[i].Part.AreaOuter;
				}

				double per = rnd.NextDouble() * sum;
				double area = 0;
				foreach (int i in idxs)
				{
					area += Groups[i].Part.AreaOuter;
					if (per <= area) return i;
				}
				return idxs[0];
			}

			/// <summary>
			/// Collects neighbour indices alternately left and right of idx, at least five or a
			/// biased random fraction of the group count. It may overshoot by one, and stops when
			/// both ends are passed. Each neighbour is weighted by 1 - |own share - its share| of
			/// their summed area. Example: own area 4, neighbours 4 and 2, sum 6, weights 1 and
			/// about 0.67.
			/// </summary>
			private int RandAreaSimilarClose(int idx)
			{
				int range = (int)(Calc.Bias(0.1, rnd.NextDouble()) * Groups.Count) - 1;
				double area = Groups[idx].Part.AreaOuter;
				if (range < 5) range = 5;
				List<int> idxs = new List<int>();

				int f = 1;
				while (idxs.Count < range)
				{
					int idx1 = idx - f;
					int idx2 = idx + f;
					if (idx1 >= 0) idxs.Add(idx1);
					if (idx2 < Groups.Count) idxs.Add(idx2);

					f++;
					if (idx1 < 0 && idx2 >= Groups.Count) break;
				}

				double sum = 0;
				foreach (int i in idxs)
				{
					sum += Groups[i].Part.AreaOuter;
				}

				area = Groups[idx].Part.AreaOuter / sum;
				double asum = 0;
				foreach (int i in idxs)
				{
					asum += 1-Math.Abs(area-Groups[i].Part.AreaOuter / sum);
				}
				double per = rnd.NextDouble() * asum;
				double area0 = 0;
				foreach (int i in idxs)
				{
					area0 += 1 - Math.Abs(area - Groups[i].Part.AreaOuter / sum);
					if (per <= area0) return i;
				}
				return idx;
			}

			/// <summary>
			/// Removes the group and reinserts it; when moving forward the target index drops by
			/// one because the removal shifted later items. For A B C D, moving index 0 to 2 gives
			/// B A C D.
			/// </summary>
			private void MutateMove(int sel1, int sel2)
			{
				BeamGroup bv = Groups[sel1];
				Groups.RemoveAt(sel1);
				if (sel2 > sel1)
					--sel2;
				Groups.Insert(sel2, bv);
			}

			private void MutateSwap(int sel1, int sel2)
			{
				BeamGroup bv = Groups[sel1];
				Groups[sel1] = Groups[sel2];
				Groups[sel2] = bv;
			}

			#endregion

			#region --- Nesting ---

			/// <summary>
			/// Resets the sheet, then places each group in list order, repeating NestPart3 until it
			/// finds no more room; the list order therefore sets placement priority.
			/// </summary>
			public void Nest()
			{
				Restart();

				for (int i = 0; i < Groups.Count; i++)
				{
					while (NestPart3(Groups[i], i)) ;
				}
			}

			/// <summary>
			/// Places the given groups on the current state without Restart, tagging boxes with
			/// indices into tonest.
			/// </summary>
			public void Nest(List<BeamGroup> tonest)
			{
				for (int i = 0; i < tonest.Count; i++)
				{
					while (NestPart(tonest[i], i)) ;
				}
			}

			/// <summary>
			/// Restores the empty sheets, counters and boxes. OverlapSheet receives strips along
			/// the left and right edges five grid cells wide and a bottom strip 1.1 times as high.
			/// With grid size 2 the side strips are 10 wide and the bottom strip 11 high.
			/// </summary>
			public void Restart()
			{
				Sheet = new SpanGrid3(OriginalSheet);
				OverlapSheet = new SpanGrid3(OriginalSheet);
				Bump = new BeamBump(Sheettents);
				Bump.Add(Sheet.Region);

				foreach (var g in Quantity.Keys.ToList()) Quantity[g] = 0;
				foreach (var g in LastRow.Keys.ToList()) LastRow[g] = 0;
				foreach (var g in ValidVariants.Keys.ToList()) ValidVariants[g] = true;

				NestedArea = 0;
				NestedQuantity = 0;
				Extents2d R = Sheet.Region.Extents;

				Boxes = new GeometryGrid2d<Extents2d>(R, 20, 20);

				double margin = Sheet.GridSize * 5.0;
				OverlapSheet.Insert(new Extents2d(R.Left, R.Bottom, R.Left + margin, R.Top).ToRegion(0.1));
				OverlapSheet.Insert(new Extents2d(R.Right - margin, R.Bottom, R.Right, R.Top).ToRegion(0.1));
				OverlapSheet.Insert(new Extents2d(R.Left, R.Bottom, R.Right, R.Bottom + margin * 1.1).ToRegion(0.1));
				
				NestedExtents.Clear();
			}

			/// <summary>
			/// Looks ahead over cnt groups from i0 and stamps the best position across all their
			/// variants, tagging it with the winning group's index.
			/// </summary>
			private bool NestPart2(List<BeamGroup> tonest, int i0, int cnt)
			{
				VariantPos best = null;
				int besti = i0;
				for (int i = i0; i < i0 + cnt; i++)
				{
					if (i >= tonest.Count) break;

					foreach (var v in tonest[i].Variants)
					{
						VariantPos vp, vp2;
						if (PlaceVariant(v, out vp, out vp2))
						{
							if (best == null || vp.Compare(best) < 0)
							{
								best = vp;
								besti = i;
							}
							if (vp2 != null && vp2.Compare(best) < 0)
							{
								best = vp2;
								besti = i;
							}

							if (RowOffset > 0 && vp != null)
								if (PlaceVariant(v, out vp, out vp2, RowOffset))
								{
									if (best == null || vp.Compare(best) < 0) { best = vp; besti = i; }
									if (vp2 != null && vp2.Compare(best) < 0) { best = vp2; besti = i; }
								}
						}
					}
				}

				if (best == null)
					return false;

				Stamp(best, besti);
				return true;

			}

			/// <summary>
			/// Tries every variant of the group through PlaceVariant and stamps the best candidate;
			/// variants that fail are marked invalid until the next Restart.
			/// </summary>
			private bool NestPart(BeamGroup bg, int idx)
			{
				VariantPos best = null;
				
				foreach (var v in bg.Variants)
				{
					VariantPos vp, vp2;
					if (PlaceVariant(v, out vp, out vp2))
					{
						if (best == null || vp.Compare(best) < 0)
						{
							best = vp;
						}
						if (vp2 != null && vp2.Compare(best) < 0)
						{
							best = vp2;
						}
					}
				}

				if (best == null)
					return false;

				Stamp(best, idx);
				return true;
			}

			/// <summary>
			/// First ranks all positions of the group's selected variant when it holds several
			/// parts. Single-part variants are also tried when that gave nothing or the nested
			/// height already exceeds LowerBound. The overall best is stamped.
			/// </summary>
			private bool NestPart3(BeamGroup bg, int idx)
			{
				VariantPos best = null;

				int itsel = SelectedPair[bg];
				if (bg.Variants[itsel].Qty > 1)
				{
					BeamVariant v = bg.Variants[itsel];
					List<VariantPos> vps = PlaceVariant2(v);
					foreach (var vp in vps)
					{
						if (best == null || vp.Compare(best) < 0)
						{
							best = vp;
						}
					}
				}

				if (best == null || NestedExtents.Height > LowerBound)
				{
					for (int i = 0; i < bg.Variants.Count; i++)
					{
						BeamVariant v = bg.Variants[i];
						if (v.Qty > 1) continue;
						List<VariantPos> vps = PlaceVariant2(v);

						foreach (var vp in vps)
						{
							if (best == null || vp.Compare(best) < 0)
							{
								best = vp;
							}
						}
					}
				}

				if (best == null)
					return false;

				Stamp(best, idx);
				return true;
			}

			/// <summary>
			/// Returns every position Sheet.BF yields from the variant's last row, plus, when
			/// RowOffset is positive and some were found, those from RowOffset rows higher. Unlike
			/// PlaceVariant it never marks a variant invalid.
			/// </summary>
			private List<VariantPos> PlaceVariant2(BeamVariant v)
			{
				List<VariantPos> vps = new List<VariantPos>();
				if (!ValidVariants[v] || !v.CheckQuantity(Quantity)) return vps;

				foreach (var pos in Sheet.BF(v.Grid, LastRow[v]))
				{
					vps.Add(new VariantPos(pos, v, this));
				}

				if (RowOffset > 0 && vps.Count > 0)
				foreach (var pos in Sheet.BF(v.Grid, LastRow[v]+RowOffset))
				{
					vps.Add(new VariantPos(pos, v, this));
				}
				return vps;

			}

			/// <summary>
			/// Finds one position via BLF starting at the variant's last row plus rowoffset, and
			/// optionally a BRF alternative from that row. A variant over quota or without room is
			/// marked invalid and skipped until Restart.
			/// </summary>
			private bool PlaceVariant(BeamVariant v, out VariantPos vp1, out VariantPos vp2, int rowoffset = 0)
			{
				vp1 = vp2 = null;
				if (!ValidVariants[v] || !v.CheckQuantity(Quantity)) {
					ValidVariants[v] = false;
					return false;
				}
				
				vp1 = PlaceBLF(v, LastRow[v] + rowoffset);
				if (vp1 == null)
				{
					ValidVariants[v] = false;
					return false;
				}

				if (UseBRF) vp2 = PlaceBRF(v, (int)vp1.pos.y);
				return true;
			}

			/// <summary>
			/// Commits a placement and returns the placed region. Without ExactNest the variant and
			/// hull grids are stamped at the grid position. With ExactNest the region is first
			/// pushed by DoBump; the box is pushed with it, so NestedExtents and Boxes record the
			/// pushed position. The hull gets the same push.
			/// </summary>
			public Region2d Stamp(VariantPos p, int idx)
			{
				// Later searches for the same variant start from this row.
				LastRow[p.variant] = (int)p.pos.y;
				Region2d rr = new Region2d(p.variant.Grid.Region);
				Extents2d bb = new Extents2d(p.variant.Extents);

				Vector2d vec = Sheet.GetTranslation(p.pos.x, p.pos.y, p.variant.Grid);
				rr.Translate(vec);
				bb.Translate(vec);

				Region2d rrOverlap = new Region2d(p.variant.ConvexGrid.Region);
				rrOverlap.Translate(vec);

				if (!ExactNest)
				{
					Sheet.Stamp(p.variant.Grid, (int)p.pos.y, p.pos.x);
					Sheet.Region.Add(rr);
					OverlapSheet.Stamp(p.variant.ConvexGrid, (int)p.pos.y, p.pos.x);
					OverlapSheet.Region.Add(rrOverlap);
				}
				else
				{
					Vector2d vbump = DoBump(rr, bb);
					Bump.Add(rr);
					Sheet.Insert(rr);
					rrOverlap.Translate(vbump);
					OverlapSheet.Insert(rrOverlap);
				}

				Quantity[p.variant.Part] += p.variant.Qty;

				NestedExtents.Append(bb);

				NestedArea += p.variant.Area;
				NestedQuantity += p.variant.Qty;

				bb.Tag = idx;
				Boxes.Add(bb);
				return rr;
			}

			/// <summary>
			/// Pushes the region straight down by up to three grid cells. If it stops earlier it
			/// has made contact, and it then slides up to ten cells along the direction Bump
			/// reports, turned to point downward, only when that direction has a real downward
			/// component. Returns the total displacement.
			/// </summary>
			private Vector2d DoBump(Region2d r, Extents2d bb)
			{
				bool dodoublebump = true;
				Vector2d dbump = new Vector2d(0, 0);
				double b;
				Vector2d v = Vector2d.CreateFromAngleAndLength(Math.PI * 3.0 / 2.0, Sheet.GridSize * 3);

				double d = Bump.Bump(r, v, out b);

				v.Length = d;

				if (v.Length < Sheet.GridSize * 3.0 - 0.000001)
				{
					dbump = v;
					r.Translate(v);
					bb.Translate(v);

					if (dodoublebump)
					{
						v = Vector2d.CreateFromAngleAndLength(b, Sheet.GridSize * 10);
						if (v.y > 0) v = -v;
						if (v.y < -1e-6)
						{
							d = Bump.Bump(r, v, out b);
							v.Length = d;
							if (v.Length > 0)
							{
								dbump += v;
								r.Translate(v);
								bb.Translate(v);
							}
						}
					}
				}
				return dbump;
			}

			private VariantPos PlaceBRF(BeamVariant v, int lasty)
			{
				Point2d pt;
				if (!Sheet.BRF(v.Grid, out pt, lasty)) return null;

				return new VariantPos(pt, v, this);
			}

			private VariantPos PlaceBLF(BeamVariant v, int lasty)
			{
				Point2d pt;
				if (!Sheet.BLF(v.Grid, out pt, lasty)) return null;

				return new VariantPos(pt, v, this);
			}

			#endregion

			public double UtilBox { get { return NestedArea / NestedExtents.Area; } }

			/// <summary>
			/// Compares nested heights with a 1e-4 margin: this beam counts as lower only when it
			/// is lower by more than 1e-4, and equal heights compare as higher. obj must be a Beam.
			/// </summary>
			public int CompareTo(object obj)
			{
				Beam b = obj as Beam;
				return NestedExtents.Height.CompareTo(b.NestedExtents.Height - 1e-4);
			}

			/// <summary>
			/// Hash of both nest types and the sequence of group ids and selected variant indices;
			/// SimulatedAnnealing keeps these in its tabu cache to skip repeated layouts.
			/// </summary>
			internal int HashId()
			{
				StringBuilder s = new StringBuilder();
				s.Append((int)Type1);
				s.Append(',');
				s.Append((int)Type2);
				foreach (var g in Groups)
				{
					s.Append(g.id);
					s.Append(',');
					s.Append(SelectedPair[g]);
					s.Append(',');
				}
				return s.ToString().GetHashCode();
			}

			/// <summary>
			/// Rebuilds the template sheet and every variant grid at grid size gs and resets the
			/// working sheets; nesting needs a Restart afterwards, which Nest performs.
			/// </summary>
			internal void Regrid(double gs)
			{
				if (gs == OriginalSheet.GridSize) return;
				OriginalSheet = SpanGrid3.Create(OriginalSheet.Region, gs);
				Sheet = new SpanGrid3(OriginalSheet);
				OverlapSheet = new SpanGrid3(OriginalSheet);
				foreach (var g in Groups)
				{
					foreach (var v in g.Variants) v.Regrid(OriginalSheet.GridSize);
				}
			}
		}

		#endregion

		#region --- [Class] (BeamSingleNest) ---

		/// <summary>
		/// Fills a rectangle with a lattice of one part and a paired copy defined by a pair matrix,
		/// trying a row shift found by dropping rows onto each other and several offsets along the
		/// row.
		/// </summary>
		internal class BeamSingleNest
		{
			/// <summary>
			/// ACCCNT divides the part's larger side to give the pairing accuracy; UVCNT is the
			/// number of samples used in row-offset and start-shift searches.
			/// </summary>
			static double ACCCNT = 100;
			static double UVCNT = 30;

			Extents2d sheet;
			Region2d rr;
			PairType3 type;
			bool rotatepair;
			bool mirrorpair;
			Matrix2d PairM;

			/// <summary>
			/// Pairs with a given matrix; type and the pair flags keep their defaults.
			/// </summary>
			public BeamSingleNest(Extents2d sheet, Region2d rr, Matrix2d pm)
			{
				this.sheet = new Extents2d(sheet);
				this.rr = new Region2d(rr);
				this.PairM = pm;
			}

			/// <summary>
			/// Leaves PairM null, which makes NestPaired search the pair offset with
			/// SpanGrid3.Pair.
			/// </summary>
			public BeamSingleNest(Extents2d sheet, Region2d rr, PairType3 type, bool rotatepair, bool mirrorpair)
			{
				this.sheet = new Extents2d(sheet);
				this.rr = new Region2d(rr);
				this.type = type;
				this.rotatepair = rotatepair;
				this.mirrorpair = mirrorpair;
			}

			/// <summary>
			/// Rotates the part by ang and wraps the pair matrix with the opposite and forward
			/// rotation, so the pairing defined on the unrotated part applies to the rotated one.
			/// The angle and pair settings are recorded on the result.
			/// </summary>
			public BeamSingleNestResult Nest(double ang, bool align = false)
			{
				Region2d r = new Region2d(rr);
				r.Rotate(ang);
				BeamSingleNestResult bres = NestPaired(sheet, r, type, rotatepair, mirrorpair, align, Matrix2d.CreateRotation(-ang) * PairM * Matrix2d.CreateRotation(ang), rr);
				bres.ang = ang;

				bres.type = type;
				bres.rotatepair = rotatepair;
				bres.mirrorpair = mirrorpair;
				return bres;
			}

			/// <summary>
			/// Joins the part with its paired copy, derives the row spacing DX, the slanted row
			/// vector UV and the straight stacking vector V0, and fills the sheet once with V0 and
			/// UVCNT times with UV shifted along the row. The best fill by CompareQtyUtil is kept.
			/// A 50 by 20 part gives an accuracy of 0.5 and shifts about 1.67 apart.
			/// </summary>
			public static BeamSingleNestResult NestPaired(Extents2d sheet, Region2d rr, PairType3 type, bool rotatepair, bool mirrorpair, bool align, Matrix2d PairM, Region2d rorig)
			{
				BeamSingleNestResult best = null;

				Region2d r = new Region2d(rr);
				Extents2d rext = r.Extents;
				double acc =  Math.Max(rext.Width, rext.Height) / ACCCNT;

				//find pair
				Region2d rpair = new Region2d(r);
				Matrix2d mpair = new Matrix2d();
				if (PairM != null) //predefined matrix
				{
					mpair = new Matrix2d(PairM);
					rpair.Transform(mpair);
					// A mirroring matrix flips the winding, so the polygons are reversed back.
					if (mpair.IsMirroring()) rpair.ReversePolys();
				}
				else //auto type
				{
					if (rotatepair) mpair *= Matrix2d.CreateRotation(Math.PI);
					if (mirrorpair) mpair *= Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0));
					rpair.Transform(mpair);
					if (mpair.IsMirroring()) rpair.ReversePolys();
					Vector2d v0 = SpanGrid3.Pair(r, rpair, type, acc);
					rpair.Translate(v0);
					// The found offset is appended to the pair matrix so it maps the part straight
					// onto its placed partner.
					mpair = mpair * Matrix2d.CreateTranslation(v0.x, v0.y);
				}
				r.Add(rpair);

				//calc nest
				double DX = CalcDX(new Region2d(r));
				Vector2d UV = CalcUV(r, DX, acc);
				Vector2d V0 = CalcV0(r, DX);

				BeamSingleNestResult bres = FillRectangle(sheet, rr, mpair, DX, V0, 0);
				if (best == null || bres.CompareQtyUtil(best) < 0)
					best = bres;

				for (double s = 0; s < rext.Width; s += rext.Width / UVCNT)
				{
					BeamSingleNestResult bres0 = FillRectangle(sheet, rr, mpair, DX, UV, s);
					if (best == null || bres0.CompareQtyUtil(best) < 0)
						best = bres0;
				}

				return best;
			}

			/// <summary>
			/// Places the combined box of part and partner with RectangleNestNew.Calculate and
			/// records each placement as a matrix that moves the box corner to the sheet corner;
			/// only the part's own box is added to the result.
			/// </summary>
			static BeamSingleNestResult RectNest(Extents2d sheet, Region2d rr, Matrix2d PT)
			{
				Region2d r0 = new Region2d(rr);
				Region2d r1 = new Region2d(rr);
				r1.Transform(PT);

				Extents2d bb0 = r0.Extents;
				Extents2d bb1 = r1.Extents;
				Extents2d bb = new Extents2d(bb0);
				bb.Append(bb1);
				BeamSingleNestResult bres = new BeamSingleNestResult(sheet, rr);
				foreach (var m in RectangleNestNew.Calculate(sheet.Width, sheet.Height, bb.Width, bb.Height))
				{
					Matrix2d mm = Matrix2d.CreateTranslation(-bb.Left, -bb.Bottom) * m * Matrix2d.CreateTranslation(sheet.Left, sheet.Bottom);
					Extents2d ebb = new Extents2d(bb0);
					ebb.Transform(mm);
					bres.Add(mm, ebb);
				}

				return bres;
			}

			/// <summary>
			/// Builds two lattices, one for the part and one for its transformed copy, sharing DX
			/// and UV and starting dxstart to the right. Rows whose box would begin below the sheet
			/// are skipped, and each loop ends at the first row whose box top passes the sheet top.
			/// The fill is finally slid left to the sheet edge.
			/// </summary>
			static BeamSingleNestResult FillRectangle(Extents2d sheet, Region2d rr, Matrix2d PT, double DX, Vector2d UV, double dxstart)
			{
				Region2d r0 = new Region2d(rr);
				Region2d r1 = new Region2d(rr);
				r1.Transform(PT);

				Extents2d bb0 = r0.Extents;
				Extents2d bb1 = r1.Extents;
				Extents2d bb = new Extents2d(bb0);
				bb.Append(bb1);

				Vector2d v0 = bb0.BottomLeft - bb.BottomLeft;
				Vector2d v1 = bb1.BottomLeft - bb.BottomLeft;

				v0.x += dxstart;
				v1.x += dxstart;

				List<Vector2d> pqs0 = new List<Vector2d>();
				List<Vector2d> pqs1 = new List<Vector2d>();
				int c;
				Vector2d v;
				int row = 0;
				while (true)
				{
					GetPosQty(sheet, bb0, v0, UV, DX, row++, out v, out c);
					if (bb0.Bottom + v.y < sheet.Bottom - 1e-6) continue;
					if (bb0.Top + v.y > sheet.Top + 1e-6) break;
					for (int i = 0; i < c; i++) pqs0.Add(new Vector2d(v.x + DX * i, v.y));
				}
				row = 0;
				while (true)
				{
					GetPosQty(sheet, bb1, v1, UV, DX, row++, out v, out c);
					if (bb1.Bottom + v.y < sheet.Bottom - 1e-6) continue;
					if (bb1.Top + v.y > sheet.Top + 1e-6) break;
					for (int i = 0; i < c; i++) pqs1.Add(new Vector2d(v.x + DX * i, v.y));
				}
				BeamSingleNestResult bres = new BeamSingleNestResult(sheet, rr);
				foreach (var p1 in pqs0)
				{
					bb = new Extents2d(bb0);
					bb.Translate(p1);
					bres.Add(Matrix2d.CreateTranslation(p1.x, p1.y), bb);
				}
				foreach (var p1 in pqs1)
				{
					bb = new Extents2d(bb1);
					bb.Translate(p1);
					bres.Add(PT * Matrix2d.CreateTranslation(p1.x, p1.y), bb);
				}

				bres.BottomLeft();
				return bres;
			}

			/// <summary>
			/// Lays copies of the joined shape in a row spaced dx across about three widths, then
			/// drops a second row from one height above at offsets of width/UVCNT. The drop with
			/// the lowest landing wins, on equal heights the smaller x. It is refined with steps
			/// UVCNT times finer around the winner, and the row offset found is returned.
			/// </summary>
			private static Vector2d CalcUV(Region2d r, double dx, double acc)
			{
				Extents2d bb = r.Extents;
				Region2d r0 = new Region2d();
				for (double x = 0; x <= bb.Width * 2 + dx; x += dx)
				{
					Region2d rr = new Region2d(r);
					rr.Translate(x, 0);
					r0.Add(rr);
				}

				BeamBump bump = new BeamBump(new Extents2d(bb.Left, bb.Bottom, bb.Left + bb.Width * 3, bb.Bottom + bb.Height * 3));
				bump.Add(r0);

				double step = (bb.Width / UVCNT);

				Vector2d vbox = null;
				Vector2d v1 = null;
				double x1 = 0;

				for (double x = 0; x < bb.Width; x += step)
				{
					Region2d rr1 = new Region2d(r0);
					Vector2d v = new Vector2d(x, bb.Height);
					rr1.Translate(v);

					Vector2d v_1 = DoDoubleBump(bump, rr1, bb.Height);

					if (vbox == null || Calc.Equals(v_1.y, vbox.y, 1e-4) && v_1.x < vbox.x || !Calc.Equals(v_1.y, vbox.y, 1e-4) && v_1.y < vbox.y)
					{
						x1 = x;
						vbox = v_1;
						v1 = v + v_1;
					}
				}

				if (vbox != null)
				{
					for (double x = Math.Max(0, x1 - step); x < x1 + step; x += step / UVCNT)
					{
						Region2d rr1 = new Region2d(r0);
						Vector2d v = new Vector2d(x, bb.Height);
						rr1.Translate(v);

						Vector2d v_1 = DoDoubleBump(bump, rr1, bb.Height);

						if (vbox == null || Calc.Equals(v_1.y, vbox.y, 1e-4) && v_1.x < vbox.x || !Calc.Equals(v_1.y, vbox.y, 1e-4) && v_1.y < vbox.y)
						{
							x1 = x;
							vbox = v_1;
							v1 = v + v_1;
						}
					}
					return v1;
				}

				// Reached only when the coarse loop runs no iterations, as with zero width; rows
				// are then stacked straight up.
				return new Vector2d(0, bb.Height);
			}

			/// <summary>
			/// Same row of copies, dropped from one height above with no shift and straight down
			/// only; the result is the vertical stacking vector.
			/// </summary>
			private static Vector2d CalcV0(Region2d r, double dx)
			{
				Extents2d bb = r.Extents;
				Region2d r0 = new Region2d();
				for (double x = 0; x < bb.Width * 2 + dx; x += dx)
				{
					Region2d rr = new Region2d(r);
					rr.Translate(x, 0);
					r0.Add(rr);
				}

				BeamBump bump = new BeamBump(new Extents2d(bb.Left, bb.Bottom, bb.Left + bb.Width * 3, bb.Bottom + bb.Height * 3));
				bump.Add(r0);

				Region2d rr1 = new Region2d(r0);
				Vector2d v1 = new Vector2d(0, bb.Height);
				rr1.Translate(v1);

				Vector2d v2 = new Vector2d(0, -bb.Height);
				double angle;
				double db = bump.Bump(rr1, v2, out angle);

				return v1 + new Vector2d(0, -db);

			}

			/// <summary>
			/// Drops the region by up to dist; on contact it slides once along the reported
			/// direction, turned downward. Returns the sum of both moves, or zero when the first
			/// drop met nothing.
			/// </summary>
			private static Vector2d DoDoubleBump(BeamBump bmp, Region2d r, double dist)
			{
				Vector2d dbump = new Vector2d(0, 0);
				double angle;

				Vector2d v1 = Vector2d.CreateFromAngleAndLength(Math.PI * 3.0 / 2.0, dist);
				double d = bmp.Bump(r, v1, out angle);

				v1.Length = d;
				if (v1.Length < dist)
				{
					dbump = v1;
					r.Translate(v1);

					v1 = Vector2d.CreateFromAngleAndLength(angle, dist);
					if (v1.y > 0) v1 = -v1;
					if (v1.y < -1e-6)
					{
						d = bmp.Bump(r, v1, out angle);
						v1.Length = d;
						if (v1.Length > 0)
						{
							dbump += v1;
							r.Translate(v1);
						}
					}
				}
				return dbump;
			}

			public static double CalcDX(Region2d r)
			{
				return SpanGrid3.XSeparation(r);
			}

			/// <summary>
			/// Places a row: moves the box by UV times row plus v0 from the sheet corner, then
			/// shifts it by whole DX steps to the first slot at or right of the sheet's left edge
			/// and counts the copies that fit. Example: left 0, right 100, corner x 25, DX 10,
			/// width 15: shift -20, corner 5, qty floor(80/10)+1 = 9.
			/// </summary>
			private static void GetPosQty(Extents2d sheet, Extents2d bb, Vector2d v0, Vector2d UV, double DX, int row, out Vector2d t, out int qty)
			{
				Point2d cl = bb.BottomLeft;

				t = sheet.BottomLeft - cl + UV * row + v0;
				Point2d clt = cl + t;

				Vector2d p1 = new Vector2d();

				if (clt.x >= sheet.Left)
					p1 = new Vector2d(-DX * ((Math.Floor((-sheet.Left + clt.x + 1e-6) / DX))), 0);
				else
					p1 = new Vector2d(+DX * Math.Ceiling((sheet.Left - clt.x - 1e-6) / DX), 0);


				clt.x += p1.x;

				qty = (int)(Math.Floor((sheet.Right - clt.x - bb.Width) / DX)) + 1;
				t = t + p1;
			}

			/// <summary>
			/// Counts copies fitting in width and the width they use. Example: width 100, box 15,
			/// DX 10 gives floor(85/10) = 8 steps, w = 95, qty 9.
			/// </summary>
			public static void GetWidthQty(double width, Extents2d bb, double DX, out int qty, out double w)
			{
				qty = (int)Math.Floor((width - bb.Width) / DX);
				w = bb.Width + qty * DX;
				qty = qty + 1;
			}
		}

		#endregion

		#region --- [Class] (BeamSingleNestResult) ---

		/// <summary>
		/// Outcome of one fill: a transform per placed copy of r, the union box of the placed
		/// copies, and the sheet used. Sorting a list of results puts the best first by
		/// CompareQtyUtil.
		/// </summary>
		internal class BeamSingleNestResult : IComparable
		{
			List<Matrix2d> transforms = new List<Matrix2d>();
			public Region2d r;
			Extents2d box = new Extents2d();
			double Area = 0;

			Extents2d sheet;
			public PairType3 type;
			public bool rotatepair;
			public bool mirrorpair;
			public double ang;

			/// <summary>
			/// Appends the translation to every transform and moves the box and sheet with it.
			/// </summary>
			public void Translate(double x, double y)
			{
				Matrix2d m = Matrix2d.CreateTranslation(x, y);
				for (int i = 0; i < transforms.Count; i++)
				{
					transforms[i] = transforms[i] * m;
				}
				box.Translate(x, y);
				sheet.Translate(x, y);
			}

			public BeamSingleNestResult(BeamSingleNestResult b)
			{
				this.transforms = new List<Matrix2d>(b.transforms);
				r = new Region2d(b.r);
				Area = b.Area;
				box = new Extents2d(b.box);
				sheet = new Extents2d(b.sheet);
				type = b.type;
				rotatepair = b.rotatepair;
				mirrorpair = b.mirrorpair;
				ang = b.ang;
			}

			public BeamSingleNestResult(Extents2d sheet, Region2d r)
			{
				this.sheet = new Extents2d(sheet);
				this.r = new Region2d(r);
				Area = r.Area;
			}

			public void Add(Matrix2d m, Extents2d bb)
			{
				transforms.Add(m);
				box.Append(bb);
			}

			public int CompareTo(object obj)
			{
				BeamSingleNestResult bb = obj as BeamSingleNestResult;
				return CompareQtyUtil(bb);
			}

			/// <summary>
			/// More copies wins; on equal counts the lower box wins, and on equal height the higher
			/// utilization.
			/// </summary>
			public int CompareQtyUtil(BeamSingleNestResult b)
			{
				if (Quantity == b.Quantity)
				{
					if (Calc.Equals(box.Height, b.box.Height)) return b.Util.CompareTo(Util);
					else return box.Height.CompareTo(b.box.Height);
				}
				return b.Quantity.CompareTo(Quantity);
			}

			public int CompareUtilQty(BeamSingleNestResult b)
			{
				if (Calc.Equals(Util, b.Util))
				{
					if (Quantity == b.Quantity)
						return box.Height.CompareTo(b.box.Height);
					else
						return b.Quantity.CompareTo(Quantity);

				}
				return b.Util.CompareTo(Util);
			}

			public int Quantity { get { return transforms.Count; } }
			/// <summary>
			/// Area of all copies over the box that holds them, not over the sheet.
			/// </summary>
			public double Util { get { return Area * Quantity / box.Area; } }

			public List<LinkListNode<Entity>> Plot(int col1, int col2)
			{
				List<LinkListNode<Entity>> en = new List<LinkListNode<Entity>>();
				CoreAPI.EchoLine(Language.sli("Drawing with") + " " + Quantity.ToString() + " " + Language.slj("pcs, util: ") + Format.RealToString(Util*100, 2, true) + "%");
				en.Add(CadAPI.AddExtents(sheet, col1));
				en.Add(CadAPI.AddExtents(box, col2));
				foreach (var t in transforms)
				{
					Region2d rr = new Region2d(r);
					rr.Transform(t);
					en.Add(CadAPI.AddSolidRegion(rr, col1));
					en.AddRange(CadAPI.AddRegion(rr, col2));
				}
				return en;
			}

			/// <summary>
			/// Slides every copy left so the box starts at the sheet's left edge; a box already at
			/// or left of the edge is left alone.
			/// </summary>
			internal void BottomLeft()
			{
				double left = box.Left - sheet.Left;
				if(left > 0)
				{
					Matrix2d m = Matrix2d.CreateTranslation(-left, 0);
					for(int i = 0; i < transforms.Count; i++)
					{
						transforms[i] = transforms[i] * m;
					}
					box.Translate(-left, 0);
				}
			}
		}

		#endregion

		#region --- [Class] (BeamStatistics) ---

		/// <summary>
		/// Aggregates several runs, each a list of (elapsed ms, height) entries. Height is turned
		/// into utilization as total part area over height times sheet width, in percent. Per run
		/// it keeps the first value and the last one at or before 10, 60, 180, 300 and 600 seconds.
		/// Averages divide by the number of runs, so they are NaN before the first Add.
		/// </summary>
		internal class BeamStatistics
		{
			private Extents2d sheet = null;
			private double totarea = 0;

			private double worst600 = Double.MaxValue;
			private double tutil0 = 0;
			private double tutil10 = 0;
			private double tutil60 = 0;
			private double tutil180 = 0;
			private double tutil300 = 0;
			private double tutil600 = 0;
			private double best600 = 0;
			private List<double> bestlist = new List<double>();
			private double bestmax = 0;
			private long timetobest = 0;

			private double best600l = Double.MaxValue;
			private double tl0 = 0;
			private double tl10 = 0;
			private double tl60 = 0;
			private double tl180 = 0;
			private double tl300 = 0;
			private double tl600 = 0;
			private double worst600l = 0;
			private double bestminl = Double.MaxValue;
			private List<double> bestlistl = new List<double>();

			private int trials;

			public BeamStatistics(Extents2d sheet, double totarea)
			{
				this.sheet = new Extents2d(sheet);
				this.totarea = totarea;
			}

			public double Best600 { get { return best600; } }
			public double Worst600 { get { return worst600; } }
			public double Best { get { return bestmax; } }
			public long TimeTobest { get { return timetobest; } }
			public double StdDev { get { return Calc.StandardDeviation(bestlist); } }

			public double AvgUtil0 { get { return tutil0 / trials; } }
			public double AvgUtil10 { get { return tutil10 / trials; } }
			public double AvgUtil60 { get { return tutil60 / trials; } }
			public double AvgUtil180 { get { return tutil180 / trials; } }
			public double AvgUtil300 { get { return tutil300 / trials; } }
			public double AvgUtil600 { get { return tutil600 / trials; } }

			public double Best600l { get { return best600l; } }
			public double Worst600l { get { return worst600l; } }
			public double Bestl { get { return bestminl; } }
			public double StdDevL { get { return Calc.StandardDeviation(bestlistl); } }

			public double AvgL0 { get { return tl0 / trials; } }
			public double AvgL10 { get { return tl10 / trials; } }
			public double AvgL60 { get { return tl60 / trials; } }
			public double AvgL180 { get { return tl180 / trials; } }
			public double AvgL300 { get { return tl300 / trials; } }
			public double AvgL600 { get { return tl600 / trials; } }


			public void Add(List<Pair<long, double>> res)
			{
				trials++;
				double util0 = 0, util10 = 0, util60 = 0, util180 = 0, util300 = 0, util600 = 0, maxutil = 0;
				double l0 = 0, l10 = 0, l60 = 0, l180 = 0, l300 = 0, l600 = 0;
				double minheight = Double.MaxValue;
				for (int i = 0; i < res.Count; i++)
				{
					Pair<long, double> pp = res[i];
					long time = pp.First;
					double height = pp.Second;
					// Example: total area 800 at height 10 on a width 100 sheet gives 80%.
					double util = totarea / (height * sheet.Width) * 100.0;
					
					if (i == 0) { util0 = util; l0 = height; }
					if (time <= 10000) { util10 = util; l10 = height; }
					if (time <= 60000) { util60 = util; l60 = height; }
					if (time <= 180000) { util180 = util; l180 = height; }
					if (time <= 300000) { util300 = util; l300 = height; }
					if (time <= 600000) { util600 = util; l600 = height; }

					if (util > maxutil) maxutil = util;
					// Records the time of the latest entry while this run's best so far exceeds
					// the best of earlier runs.
					if (maxutil > bestmax) timetobest = pp.First;
					if (time <= 10000) { l10 = height; }
					if (time <= 60000) { l60 = height; }
					if (time <= 180000) { l180 = height; }
					if (time <= 300000) { l300 = height; }
					if (time <= 600000) { l600 = height; }
					if (height < minheight) minheight = height;
				}

				// A checkpoint with no entry inherits the previous checkpoint's value, so all
				// later checkpoints carry the last known result.
				if (util10 <= 0) util10 = util0;
				if (util60 <= 0) util60 = util10;
				if (util180 <= 0) util180 = util60;
				if (util300 <= 0) util300 = util180;
				if (util600 <= 0) util600 = util300;

				if (l10 <= 0) l10 = l0;
				if (l60 <= 0) l60 = l10;
				if (l180 <= 0) l180 = l60;
				if (l300 <= 0) l300 = l180;
				if (l600 <= 0) l600 = l300;

				tutil0 += util0;
				tutil10 += util10;
				tutil60 += util60;
				tutil180 += util180;
				tutil300 += util300;
				tutil600 += util600;

				bestlist.Add(util600);
				if (util600 > best600) best600 = util600;
				if (util600 < worst600) worst600 = util600;
				if (maxutil > bestmax) bestmax = maxutil;

				tl0 += l0;
				tl10 += l10;
				tl60 += l60;
				tl180 += l180;
				tl300 += l300;
				tl600 += l600;

				bestlistl.Add(l600);
				if (l600 < best600l) best600l = l600;
				if (l600 > worst600l) worst600l = l600;
				if (minheight < bestminl) bestminl = minheight;
			}
		}

		#endregion

		#region --- Nesting Commands ---

		/// <summary>
		/// Searches rotations in three rounds, ±10° in 1° steps, ±1° in 0.1°, ±0.1° in 0.01°, each
		/// centred on the best so far. It keeps the angle whose row uses the most width while
		/// fitting as many copies as the unrotated part. Returns radians.
		/// </summary>
		private double FindBestRotation(Region2d rr, double width)
		{
			Extents2d bb = rr.Extents;
			Point2d origin = bb.BottomLeft;
			double bestdeg = 0;
			double bestw;
			int bestqty;
			BeamSingleNest.GetWidthQty(width, bb, BeamSingleNest.CalcDX(rr), out bestqty, out bestw);

			double[] ranges = { 10, 1, 0.1 };
			double[] steps = { 1, 0.1, 0.01 };
			for (int k = 0; k < ranges.Length; k++)
			{
				double center = bestdeg;
				for (double deg = center - ranges[k]; deg < center + ranges[k]; deg += steps[k])
				{
					Region2d r = new Region2d(rr);
					r.Rotate(deg * Calc.DEG2RAD);
					Extents2d ext = r.Extents;
					Vector2d v = origin - ext.BottomLeft;
					r.Translate(v);
					ext.Translate(v);
					int qty;
					double w;
					BeamSingleNest.GetWidthQty(width, ext, BeamSingleNest.CalcDX(r), out qty, out w);
					if (w > bestw && qty == bestqty)
					{
						bestw = w;
						bestdeg = deg;
					}
				}
			}
			return bestdeg * Calc.DEG2RAD;
		}

		/// <summary>
		/// Interactive search for the best single-part lattice. It builds up to 12 pair matrices: 6
		/// from the half-turned copy, 2 from the unrotated copy and, if chosen, 4 mirrored. It
		/// reads a sheet from a point and a corner and scores every pair at each angle in parallel,
		/// then searches in three phases. Each new best is plotted in place of the old one.
		/// </summary>
		private void CreateGridTestNFP(Region2d rr)
		{
			rr.Normalize();
			rr = new Region2d(new Poly2d[] { rr[0] });
			bool mirror = CoreAPI.GetYesNo("", false) == 1;

			List<Matrix2d> pairs = new List<Matrix2d>();
			CreatePairs(rr, Matrix2d.CreateRotation(Math.PI), pairs, 6);
			CreatePairs(rr, Matrix2d.CreateRotation(0), pairs, 2);
			if (mirror)
				CreatePairs(rr, Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0)), pairs, 4);

			Point2d p1;
			CoreAPI.GetPoint(out p1, null, "", null, null, GetPointFlags.SetLastPoint);
			Point2d p2;
			CoreAPI.GetCorner(out p2, p1, "", null);
			// Widens the sheet corner by 1e-6 in both directions.
			p2.x += 1e-6;
			p2.y += 1e-6;
			Extents2d sheet = new Extents2d(p1, p2);

			List<BeamSingleNest> singles = new List<BeamSingleNest>();
			foreach (var m in pairs) singles.Add(new BeamSingleNest(sheet, rr, m));

			List<BeamSingleNestResult> res = new List<BeamSingleNestResult>();
			for (int i = 0; i < singles.Count; i++) res.Add(null);

			BeamSingleNestResult best = null;
			List<LinkListNode<Entity>> plotted = new List<LinkListNode<Entity>>();
			List<double> angs = new List<double>();
			// 72 steps of 5 degrees across the angle list, together with the alignment angles from
			// GetAngles.
			int cnt = 72;
			double step = 360.0 / cnt * Calc.DEG2RAD;
			GetAngles(rr, sheet, angs, step);

			Stopwatch sw = new Stopwatch();
			sw.Start();
			int iter = 0;
			List<BeamSingleNestResult> angbest = new List<BeamSingleNestResult>();

			//coarse search over candidate angles
			foreach (double ang in angs)
			{
				CoreAPI.TemporaryInfoText = Format.RealToString(ang * (180.0 / Math.PI), 2, true) + "" + iter.ToString() + "" + sw.ElapsedMilliseconds.ToString();
				iter++;
				Application.DoEvents();
				if (CoreAPI.IsEscapeDown()) return;

				// Each parallel index writes only its own slot of res.
				Parallel.For(0, singles.Count, j => { res[j] = singles[j].Nest(ang); });

				BeamSingleNestResult local = null;
				foreach (var x in res)
				{
					if (local == null || x.CompareQtyUtil(local) < 0) local = x;
					if (best == null || x.CompareQtyUtil(best) < 0)
					{
						best = x;
						CoreAPI.CurrentDrawing.EraseEntities(plotted);
						plotted = best.Plot(CadColor.Red, CadColor.Yellow);
						CoreAPI.Redraw();
					}
				}
				if (local != null) angbest.Add(new BeamSingleNestResult(local));
			}

			//refine around the best angles
			CoreAPI.EchoLine("");
			// Refines the 30 best angles twice. Six samples start half a step below each angle and
			// rise in sevenths of a step, so with a 5° step the offsets run from -2.5° to +1.07°.
			// The step is divided by 8 for the second pass.
			cnt = Math.Min(30, angbest.Count);
			for (int pass = 0; pass < 2; pass++)
			{
				angbest.Sort();
				for (int z = 0; z < cnt; z++)
				{
					BeamSingleNestResult local = null;
					for (int s = 0; s < 6; s++)
					{
						CoreAPI.TemporaryInfoText = "" + iter.ToString() + "" + sw.ElapsedMilliseconds.ToString();
						iter++;
						Application.DoEvents();
						if (CoreAPI.IsEscapeDown()) return;

						double frac = s / 7.0;
						double a = angbest[z].ang - step * 0.5 + frac * step;
						Parallel.For(0, singles.Count, j => { res[j] = singles[j].Nest(a); });

						foreach (var x in res)
						{
							if (local == null || x.CompareQtyUtil(local) < 0) local = x;
							if (best == null || x.CompareQtyUtil(best) < 0)
							{
								best = x;
								CoreAPI.CurrentDrawing.EraseEntities(plotted);
								plotted = best.Plot(CadColor.Magenta, CadColor.Yellow);
								CoreAPI.Redraw();
							}
						}
					}
					// An angle's entry is replaced only when one of its samples beat it.
					if (local.CompareQtyUtil(angbest[z]) < 0) angbest[z] = local;
				}
				step /= 8.0;
			}

			//random search until escape
			CoreAPI.EchoLine("");
			Random rand = new Random();
			// Random angles until Escape, keeping and plotting any improvement.
			while (true)
			{
				CoreAPI.TemporaryInfoText = "" + iter.ToString() + "" + sw.ElapsedMilliseconds.ToString();
				iter++;
				Application.DoEvents();
				if (CoreAPI.IsEscapeDown()) break;

				double a = rand.NextDouble() * Math.PI * 2;
				Parallel.For(0, singles.Count, j => { res[j] = singles[j].Nest(a); });

				foreach (var x in res)
				{
					if (best == null || x.CompareQtyUtil(best) < 0)
					{
						best = x;
						CoreAPI.CurrentDrawing.EraseEntities(plotted);
						plotted = best.Plot(CadColor.Red, CadColor.Yellow);
						CoreAPI.Redraw();
					}
				}
			}
		}

		/// <summary>
		/// Computes the NFP of the transformed copy around the original and turns its qty most
		/// pocket-like vertices into pair matrices: the transform m followed by a shift to that
		/// vertex.
		/// </summary>
		private void CreatePairs(Region2d rr, Matrix2d m, List<Matrix2d> PairM, int qty)
		{
			Region2d r = new Region2d(rr);
			r.Transform(m);
			if (m.IsMirroring()) r.ReversePolys();

			Region2d nfp = NFP.Calculate(r.Flatten(0.01, default(FlattenMode)), rr.Flatten(0.01, default(FlattenMode)));
			foreach (Point2d p in FindBestPos(nfp, qty))
			{
				PairM.Add(m * Matrix2d.CreateTranslation(p.x, p.y));
			}
		}

		/// <summary>
		/// Scores the copy's box at each NFP vertex against the part box and adds three candidate
		/// pair matrices: the vertex with the smallest combined box area, one kept by the maxval
		/// test, and the one with the least box overlap. nfp must contain at least one vertex.
		/// </summary>
		private void BoxPairs(Region2d r1, Matrix2d m, Region2d nfp, List<Matrix2d> PairM)
		{
			Region2d r2 = new Region2d(r1);
			r2.Transform(m);
			Extents2d bb1 = r1.Extents;
			Extents2d bb2 = r2.Extents;

			Point2d pminarea = null;
			Point2d pmax = null;
			Point2d pminoverlap = null;
			double minarea = 0;
			double maxval = 0;
			double minoverlap = 0;
			foreach (Poly2d p in nfp)
			{
				for (int k = 0; k < p.NodeCount; k++)
				{
					Extents2d bb = new Extents2d(bb2);
					bb.Translate(p[k].x, p[k].y);
					double overlap = bb.OverlapArea(bb1);
					bb.Append(bb1);
					double area = bb.Area;
					double len = bb.Length;
					if (pminarea == null || area < minarea)
					{
						pminarea = p[k];
						minarea = area;
					}
					if (pmax == null || area > maxval)
					{
						pmax = p[k];
						maxval = len;
					}
					if (pminoverlap == null || overlap < minoverlap)
					{
						pminoverlap = p[k];
						minoverlap = overlap;
					}
				}
			}

			PairM.Add(m * Matrix2d.CreateTranslation(pminarea.x, pminarea.y));
			PairM.Add(m * Matrix2d.CreateTranslation(pmax.x, pmax.y));
			PairM.Add(m * Matrix2d.CreateTranslation(pminoverlap.x, pminoverlap.y));
		}

		/// <summary>
		/// Takes the vertices where the path turns right and ranks them by distance from the
		/// region's convex hull, deepest pockets first. It returns at most p of them, fewer if
		/// there are not enough candidates.
		/// </summary>
		private List<Point2d> FindBestPos(Region2d reg, int p)
		{
			Poly2d hull = ConvexHull2d.GrahamScan(reg);
			List<Pair<Point2d, double>> cand = new List<Pair<Point2d, double>>();
			foreach (Poly2d poly in reg)
			{
				for (int i = 0; i < poly.NodeCount; i++)
				{
					if (poly[i + 1].Side(poly[i - 1], poly[i], 1e-6) == Side.Right)
					{
						double dist = hull.Distance(poly[i]);
						cand.Add(new Pair<Point2d, double>(poly[i], dist));
					}
				}
			}

			cand.Sort((a, b) => b.Second.CompareTo(a.Second));
			if (p > cand.Count) p = cand.Count;

			List<Point2d> res = new List<Point2d>();
			for (int i = 0; i < p; i++) res.Add(cand[i].First);
			return res;
		}

		/// <summary>
		/// Builds candidate angles: three alignment angles, each with its quarter-turn variants,
		/// skipping any that are exactly zero, plus every step from 0 to below π. All are
		/// normalized and sorted, and angles within one degree of each other are merged.
		/// </summary>
		private static void GetAngles(Region2d rr, Extents2d sheet, List<double> angs, double step)
		{
			List<Point2d> hull = ConvexHull2d.GrahamScan(rr.Flatten(0.01, FlattenMode.Fast)[0].ToPoints());

			double[] aligns = { -Calc.AlignHeight(hull, sheet.Height), -Calc.AlignHeight(hull, sheet.Width), -Calc.AlignMER(hull) };
			foreach (double a in aligns)
			{
				if (a == 0) continue;
				angs.Add(a);
				angs.Add(a + Math.PI / 2);
				angs.Add(a + Math.PI);
				angs.Add(a + Math.PI * 3.0 / 2.0);
			}

			for (double a = 0; a < Math.PI; a += step) angs.Add(a);
			for (int i = 0; i < angs.Count; i++) angs[i] = Calc.NormalizeAngle(angs[i]);

			angs.Sort();
			List<double> unique = new List<double>(Calc.Unique(angs, Calc.DEG2RAD));
			angs.Clear();
			angs.AddRange(unique);
		}

		/// <summary>
		/// Paints the current annealing region yellow at 20% opacity with a solid outline, and the
		/// overlap path as a green outline.
		/// </summary>
		private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
		{
			if (RegCur != null)
			{
				Painter p = e.painter;
				p.Color = 0xFFFF00;
				p.Opacity = 0.2;
				p.FillPathT(RegCur);
				p.Opacity = 1.0;
				p.DrawPathT(RegCur);
			}
			if (RegCurOverlap != null)
			{
				Painter p = e.painter;
				p.Color = 0x008000;
				p.Opacity = 1.0;
				p.DrawPathT(RegCurOverlap);
			}
		}

		/// <summary>
		/// Turns a part outline into nesting geometry. Closed polygons that are CCW or at least
		/// minarea in area are offset by off. Open paths are swelled into thin shapes, by 0.001
		/// when off is zero or less. The union is cleaned, and only closed polygons with more than
		/// one edge are kept.
		/// </summary>
		private Region2d CalcPart(Region2d r, double off, double minarea)
		{
			Region2d parts = new Region2d();
			foreach (Poly2d p in r)
			{
				if (p.NodeCount < 2) continue;
				Poly2d pp = new Poly2d(p);
				if (p.Closed)
				{
					if (p.Direction == Direction.CCW || p.Area >= minarea)
					{
						if (off > 0) pp = pp.Offset(off, OffsetGapType.Round, 0, true);
						parts.Add(pp);
					}
				}
				else
				{
					if (off <= 0) pp = pp.Swell(0.001);
					else pp = pp.Swell(off);
					parts.Add(pp);
				}
			}

			Region2d res = new Region2d();
			parts.Clean();
			parts.Normalize();
			foreach (Poly2d p in parts.Union())
			{
				p.Clean(0.0001);
				if (p.EdgeCount > 1 && p.Closed) res.Add(p);
			}
			return res;
		}

		/// <summary>
		/// Maps a list of allowed degrees to a rotation mode; [0, 90] gives Deg90 and [0, 180]
		/// gives Deg180. Any other combination falls back to Deg90.
		/// </summary>
		private BeamRotation GetRotation(List<int> rots)
		{
			if (rots.Count <= 0) return BeamRotation.None;
			if (rots.Count == 1 && rots[0] == 0) return BeamRotation.None;
			if (rots.Count == 1 && rots[0] == 90) return BeamRotation.Deg90;
			if (rots.Count == 1 && rots[0] == 180) return BeamRotation.Deg180;
			if (rots.Count >= 2 && rots[0] == 0 && rots[1] == 90) return BeamRotation.Deg90;
			if (rots.Count >= 2 && rots[0] == 0 && rots[1] == 180) return BeamRotation.Deg180;

			CoreAPI.EchoLine("");
			return BeamRotation.Deg90;
		}

		/// <summary>
		/// Prompts for rotation mode, mirroring and part spacing, grows the sheet by half the
		/// spacing, and builds parts offset by half the spacing. The grid size defaults to the
		/// ideal strip height over 500, so area 2000 on width 100 gives height 20 and grid 0.04. A
		/// line is drawn at the ideal height, then annealing runs with 8 children and no time
		/// limit.
		/// </summary>
		private void NewIdea(Extents2d bb, List<LinkListNode<Entity>> prts)
		{
			int rot = 2;
			CoreAPI.GetInt(ref rot, "", 0, 3);
			bool mirror = CoreAPI.GetYesNo("", false) == 1;
			double dist = 0;
			CoreAPI.GetDouble(ref dist, "", null, null, "");
			bb.Offset(dist * 0.5);

			// The smallest CCW polygon area across all parts becomes CalcPart's area threshold.
			double minarea = Double.MaxValue;
			foreach (var n in prts)
			{
				Region2d r = new Region2d((n.Data as EntityPart).Part.Part.Original);
				r.Normalize();
				foreach (Poly2d p in r)
				{
					if (p.Direction == Direction.CCW)
					{
						double area = p.Area;
						if (area < minarea) minarea = area;
					}
				}
			}

			List<BeamPart> parts = new List<BeamPart>();
			double totarea = 0;
			foreach (var n in prts)
			{
				EntityPart ep = n.Data as EntityPart;
				Region2d r = new Region2d(ep.Part.Part.Original);
				r.Transform(ep.Matrix);
				r.Normalize();
				r = CalcPart(r, dist * 0.5, minarea);
				parts.Add(new BeamPart(r, ep.Part.Part.Quantity, (BeamRotation)rot, mirror));
				totarea += r.Area * ep.Part.Part.Quantity;
			}
			if (parts.Count <= 0) return;

			parts.Sort((a, b) => (b.AreaOuter * b.Util).CompareTo(a.AreaOuter * a.Util));

			double height = totarea / bb.Width;
			if (height > bb.Height) height = bb.Height;
			double grid = height / 500.0;
			CoreAPI.GetDouble(ref grid, "", null, null, "");
			CoreAPI.EchoLine("" + grid.ToString());
			CadAPI.AddLine(new Line2d(new Point2d(bb.Left, bb.Bottom + height), new Point2d(bb.Right, bb.Bottom + height)), CadColor.Yellow);

			List<BeamGroup> groups = new List<BeamGroup>();
			foreach (BeamPart bp in parts)
			{
				BeamGroup g = new BeamGroup(bp, bp.Qty);
				g.Variants = CreateVariants(g, bb.Width, grid);
				groups.Add(g);
			}

			Beam beam = new Beam(SpanGrid3.Create(bb, grid), groups, parts);
			SimulatedAnnealing(beam, 8, 0);
		}

		/// <summary>
		/// Adds to the single variants, for groups of two or more: pair variants of four pair types
		/// with and without rotation, X pairs, and rows. Rows use the full fitting count, one less,
		/// then repeated halvings above 2, so a count of 9 yields rows of 9, 8 and 4.
		/// </summary>
		private List<BeamVariant> CreateVariants2(BeamGroup p, double grid, Extents2d sheet)
		{
			List<BeamVariant> ls = CreateVariants(p, sheet.Width, grid);
			if (p.Qty < 2) return ls;

			PairType3[] firsttypes = { PairType3.BestOverlap, PairType3.MinBox, PairType3.MaxOverlap, PairType3.MinLength };
			List<BeamVariant> pairs = new List<BeamVariant>();
			foreach (BeamVariant v in ls)
			{
				foreach (PairType3 t in firsttypes)
				{
					List<BeamVariant> pv = p.CreatePair(v, t, true, sheet);
					if (pv.Count > 0) pairs.Add(pv[0]);
					pv = p.CreatePair(v, t, false, sheet);
					if (pv.Count > 0) pairs.Add(pv[0]);
				}
				pairs.AddRange(p.CreatePair(v, PairType3.X, true, sheet));
				pairs.AddRange(p.CreatePair(v, PairType3.X, false, sheet));

				//rows
				double dx = SpanGrid3.Pair(v.Grid.Region, v.Grid.Region, PairType3.X, grid).x;
				Extents2d ext = v.Grid.Region.Extents;
				int cnt = (int)Math.Floor((sheet.Width - ext.Width) / dx) + 1;
				if (cnt > p.Qty) cnt = p.Qty;
				if (cnt > 2) AddRow(pairs, p, v, dx, cnt);
				cnt--;
				if (cnt > 2) AddRow(pairs, p, v, dx, cnt);
				cnt++;
				for (cnt /= 2; cnt > 2; cnt /= 2) AddRow(pairs, p, v, dx, cnt);
			}

			ls.AddRange(pairs);
			return ls;
		}

		/// <summary>
		/// Adds the row, plus a quarter-turned copy when the part allows 90-degree or automatic
		/// rotation.
		/// </summary>
		private void AddRow(List<BeamVariant> list, BeamGroup p, BeamVariant v, double dx, int cnt)
		{
			BeamVariant row = p.CreateRow(v, dx, cnt);
			list.Add(row);
			if (p.Part.Rotation == BeamRotation.Deg90 || p.Part.Rotation == BeamRotation.Auto)
			{
				BeamVariant rrow = new BeamVariant(row);
				rrow.Rotate(Math.PI / 2);
				list.Add(rrow);
			}
		}

		/// <summary>
		/// Visual test: lays single variants, pairs, rows and pairs of pairs side by side in the
		/// drawing, one line per variant, then frames the pair-of-pairs with the smallest box area,
		/// box length, hull area and hull length in magenta. Each frame is drawn once even when
		/// several measures pick the same one.
		/// </summary>
		private void PairParts(List<BeamPart> Parts, double grid, Extents2d sheet)
		{
			double dist = 10;
			CoreAPI.GetDist(out dist, null, "", dist, null);
			Point2d pt;
			CoreAPI.GetPoint(out pt, null, "", null, null, GetPointFlags.SetLastPoint);
			Extents2d totbb = new Extents2d(pt, pt);

			//single variants
			List<BeamGroup> groups = new List<BeamGroup>();
			foreach (BeamPart part in Parts)
			{
				BeamGroup g = new BeamGroup(part, part.Qty);
				List<Pair<double, bool>> orients = CalcOrientation(g.Part.Reg, g.Part.Rotation, g.Part.Mirror);
				List<BeamVariant> ls = new List<BeamVariant>();

				Region2d regmirror = new Region2d(g.Part.Reg);
				regmirror.Mirror(Point2d.Origo, new Point2d(1, 0));
				regmirror.ReversePolys();

				foreach (var o in orients)
				{
					Region2d r = !o.Second ? new Region2d(g.Part.Reg) : new Region2d(regmirror);
					r.Transform(Matrix2d.CreateRotation(o.First));
					Extents2d bb = r.Extents;
					r.Translate(-bb.Left, -bb.Bottom);
					PlotPair(totbb, r, CadColor.Red, dist);
					ls.Add(new BeamVariant(SpanGrid3.Create(r, grid), g, 1));
				}
				g.Variants.AddRange(ls);
				groups.Add(g);
			}

			//pairs and rows
			List<BeamVariant> pairs = new List<BeamVariant>();
			foreach (BeamGroup g in groups)
			{
				foreach (BeamVariant v in g.Variants)
				{
					// Starts a new line of drawings dist above the previous one.
					totbb = new Extents2d(totbb.Left, totbb.Top + dist, totbb.Left, totbb.Top + dist);

					List<BeamVariant> pv = g.CreatePair(v, PairType3.BestOverlap, true, sheet);
					if (pv.Count > 0)
					{
						pairs.Add(pv[0]);
						PlotPair(totbb, pv[0].Grid.Region, CadColor.Yellow, dist);
					}
					pv = g.CreatePair(v, PairType3.MinBox, true, sheet);
					if (pv.Count > 0)
					{
						pairs.Add(pv[0]);
						PlotPair(totbb, pv[0].Grid.Region, CadColor.Cyan, dist);
					}
					pv = g.CreatePair(v, PairType3.MaxOverlap, true, sheet);
					if (pv.Count > 0)
						PlotPair(totbb, pv[0].Grid.Region, CadColor.Yellow, dist);
					pv = g.CreatePair(v, PairType3.X, true, sheet);
					if (pv.Count > 0)
					{
						pairs.Add(pv[0]);
						PlotPair(totbb, pv[0].Grid.Region, CadColor.Cyan, dist);
					}

					double dx = SpanGrid3.Pair(v.Grid.Region, v.Grid.Region, PairType3.X, grid).x;
					Extents2d ext = v.Grid.Region.Extents;
					int cnt = (int)Math.Floor((sheet.Width - ext.Width) / dx) + 1;
					if (cnt > g.Qty) cnt = g.Qty;
					if (cnt > 2) PlotPair(totbb, g.CreateRow(v, dx, cnt).Grid.Region, CadColor.Green, dist);
					cnt--;
					if (cnt > 2) PlotPair(totbb, g.CreateRow(v, dx, cnt).Grid.Region, CadColor.Green, dist);
					for (cnt /= 2; cnt > 2; cnt /= 2) PlotPair(totbb, g.CreateRow(v, dx, cnt).Grid.Region, CadColor.Green, dist);
				}
			}

			//pairs of pairs
			BeamGroup first = groups[0];
			// The first group's variants are replaced by the collected pairs so CreatePair can
			// combine pairs with pairs; Parts must not be empty.
			first.Variants = pairs;
			List<Region2d> regs = new List<Region2d>();
			List<Extents2d> boxes = new List<Extents2d>();
			List<Poly2d> hulls = new List<Poly2d>();
			foreach (BeamVariant v in pairs)
			{
				totbb = new Extents2d(totbb.Left, totbb.Top + dist, totbb.Left, totbb.Top + dist);

				List<BeamVariant> pv = first.CreatePair(v, PairType3.BestOverlap, true, sheet);
				if (pv.Count > 0)
				{
					Region2d r = PlotPair(totbb, pv[0].Grid.Region, CadColor.Yellow, dist);
					regs.Add(r);
					boxes.Add(r.Extents);
					hulls.Add(ConvexHull2d.GrahamScan(r.Flatten(grid, default(FlattenMode))));
				}
				pv = first.CreatePair(v, PairType3.MinBox, true, sheet);
				if (pv.Count > 0)
				{
					Region2d r = PlotPair(totbb, pv[0].Grid.Region, CadColor.Cyan, dist);
					regs.Add(r);
					boxes.Add(r.Extents);
					hulls.Add(ConvexHull2d.GrahamScan(r.Flatten(grid, default(FlattenMode))));
				}
			}

			int iboxarea = -1, iboxlen = -1, ihullarea = -1, ihulllen = -1;
			double minboxarea = Double.MaxValue, minboxlen = Double.MaxValue, minhullarea = Double.MaxValue, minhulllen = Double.MaxValue;
			for (int i = 0; i < regs.Count; i++)
			{
				hulls[i].Closed = true;
				double boxarea = boxes[i].Area;
				double boxlen = boxes[i].Length;
				double hullarea = hulls[i].Area;
				double hulllen = hulls[i].Length;
				if (boxarea < minboxarea)
				{
					iboxarea = i;
					minboxarea = boxarea;
				}
				if (boxlen < minboxlen)
				{
					iboxlen = i;
					minboxlen = boxlen;
				}
				if (hullarea < minhullarea)
				{
					ihullarea = i;
					minhullarea = hullarea;
				}
				if (hulllen < minhulllen)
				{
					ihulllen = i;
					minhulllen = hulllen;
				}
			}

			CadAPI.AddExtents(regs[iboxarea].Extents, CadColor.Magenta);
			if (iboxlen != iboxarea)
				CadAPI.AddExtents(regs[iboxlen].Extents, CadColor.Magenta);
			if (ihullarea != iboxarea && ihullarea != iboxlen)
				CadAPI.AddExtents(regs[ihullarea].Extents, CadColor.Magenta);
			if (ihulllen != iboxarea && ihulllen != iboxlen && ihulllen != ihullarea)
				CadAPI.AddExtents(regs[ihulllen].Extents, CadColor.Magenta);
		}

		/// <summary>
		/// Places a copy of r with its bottom-left at the running box's bottom-right, then extends
		/// that box to include it plus a gap of dist. The caller's box is changed in place, so
		/// repeated calls line drawings up left to right.
		/// </summary>
		private Region2d PlotPair(Extents2d totbb, Region2d r, int col, double dist)
		{
			Region2d rr = new Region2d(r);
			Extents2d bb = rr.Extents;
			Vector2d v = totbb.BottomRight - bb.BottomLeft;
			rr.Translate(v);
			bb.Translate(v);
			totbb.Append(bb);
			totbb.Append(new Point2d(bb.Right + dist, bb.Bottom));
			CadAPI.AddRegion(rr, col);
			return rr;
		}

		/// <summary>
		/// Anneals over a population of childs beams, each first sorted by a different order key.
		/// Each round every child starts from the current beam, is mutated until its HashId is new
		/// to the tabu cache (at most 100 tries), and is nested in parallel; the lowest child is
		/// then tested for acceptance. Runs until maxt ms, when set, or Escape with Shift. Returns
		/// each new best as (ms, height).
		/// </summary>
		private List<Pair<long, double>> SimulatedAnnealing(Beam b, int childs, long maxt = 0)
		{
			List<Pair<long, double>> progress = new List<Pair<long, double>>();
			List<Beam> beams = new List<Beam>();
			b.UseBRF = true;
			b.ExactNest = true;
			while (beams.Count < childs)
			{
				Beam nb = new Beam(b);
				beams.Add(nb);
				nb.Type1 = BeamNestType.PRI_CGO2CM;
				nb.Type2 = BeamNestType.PRI_O2CMCG;
				nb.Sort((BeamSortType)((beams.Count - 1) % 6));
			}

			Beam best = null;
			List<LinkListNode<Entity>> plotted = new List<LinkListNode<Entity>>();
			// At t0 a utilization loss of 0.01 is accepted with probability 0.5 (about 0.0144); at
			// tn with probability 0.01 (about 0.0022).
			double t0 = -0.01 / Math.Log(0.5);
			double tmax = t0;
			double tn = -0.01 / Math.Log(0.01);
			double restartratio = 1.05;
			double temp = t0;
			int n = 50;
			double tbest = 0;
			bool mutate = false;
			int cur = 0;
			int iter = 0;
			NFPSTabuCache tabu = new NFPSTabuCache(1000);
			bool improved = false;
			double mingrid = b.OriginalSheet.GridSize * 0.3;

			Stopwatch sw = new Stopwatch();
			sw.Start();
			while (true)
			{
				if (maxt > 0 && sw.ElapsedMilliseconds > maxt) break;
				iter++;
				cur++;
				Application.DoEvents();
				if (CoreAPI.IsEscapeDown() && CoreAPI.IsShiftDown()) break;

				//create children
				for (int i = 0; i < childs; i++)
				{
					BeamNestType type1 = beams[i].Type1;
					BeamNestType type2 = beams[i].Type2;
					int lookahead = beams[i].Lookahead;
					int rowoffset = beams[i].RowOffset;
					// The first round nests the initial sorted beams; afterwards each child
					// restarts from the current solution but keeps its own nest types, lookahead
					// and row offset.
					if (best != null) beams[i] = new Beam(b);
					beams[i].Type1 = type1;
					beams[i].Type2 = type2;
					beams[i].Lookahead = lookahead;
					beams[i].RowOffset = rowoffset;

					if (mutate)
					{
						for (int k = 0; k < 100; k++)
						{
							beams[i].Mutate(true);
							int hash = beams[i].HashId();
							if (!tabu.Contains(hash))
							{
								tabu.Add(hash);
								break;
							}
						}
					}
				}

				Parallel.For(0, childs, j => { beams[j].Nest(); });
				mutate = true;

				Beam bestchild = beams[0];
				for (int i = 1; i < childs; i++)
				{
					if (beams[i].CompareTo(bestchild) < 0) bestchild = beams[i];
				}

				//acceptance
				if (best == null)
				{
					b = bestchild;
					RegCur = DirectDrawUtil.ToPath(b.Sheet.Region);
					CoreAPI.Redraw();
				}
				else
				{
					// Positive when the child packs worse. The child is taken when it is lower,
					// packs no worse, or passes exp(-delta / temp); for example delta 0.01 at temp
					// 0.0144 is accepted half the time.
					double delta = b.UtilBox - bestchild.UtilBox;
					if (bestchild.CompareTo(b) < 0 || delta <= 0 || rnd.NextDouble() < Math.Exp(-delta / temp))
					{
						b = bestchild;
						RegCur = DirectDrawUtil.ToPath(b.Sheet.Region);
						CoreAPI.Redraw();
					}
				}

				//new best
				if (best == null || b.CompareTo(best) < 0)
				{
					bool isfirst = best == null;
					improved = true;
					tbest = temp;
					best = new Beam(b);
					CoreAPI.CurrentDrawing.EraseEntities(plotted);
					plotted.Clear();
					plotted.Add(CadAPI.AddSolidRegion(b.Sheet.Region, 153));
					plotted.AddRange(CadAPI.AddRegion(b.Sheet.Region, CadColor.Red));

					string info = Format.RealToString(best.NestedExtents.Height, 4, true) + "" + sw.Elapsed.ToString() + "" + Format.RealToString(best.UtilBox * 100, 2, true) + "" + best.Groups.Count.ToString() + "" + tbest.ToString() + "" + best.NestedQuantity.ToString();
					if (maxt <= 0) CoreAPI.EchoLine(info);
					else CoreAPI.TemporaryInfoText = info;
					CoreAPI.Redraw();

					mutate = false;
					// New best: the lower bound drops to 95% of its height, which moves Compare to
					// Type2 for candidates below it.
					b.LowerBound = best.NestedExtents.Height * 0.95;
					best.LowerBound = b.LowerBound;
					plotted.Add(CadAPI.AddLine(new Line2d(new Point2d(best.NestedExtents.Left - 10, best.NestedExtents.Bottom + b.LowerBound), new Point2d(best.NestedExtents.Right + 10, best.NestedExtents.Bottom + b.LowerBound)), CadColor.Magenta));
					progress.Add(new Pair<long, double>(sw.ElapsedMilliseconds, best.NestedExtents.Height));
					if (maxt > 0 && isfirst) CommandZoomExtents.Apply();
				}

				double avgms = (double)sw.ElapsedMilliseconds / iter;
				if (maxt <= 0)
					CoreAPI.TemporaryInfoText = iter.ToString() + "" + sw.Elapsed.ToString() + "" + Format.RealToString(b.UtilBox * 100, 2, true) + "" + b.Groups.Count.ToString() + "" + b.Type1.ToString() + "" + b.Type2.ToString() + "" + temp.ToString() + "" + b.ExactNest.ToString() + "" + avgms.ToString() + "" + b.Lookahead.ToString() + "" + b.Sheet.GridSize.ToString();

				//reheat
				if (cur > n)
				{
					t0 = tbest * 2;
					tbest *= 1.2;
					tmax *= 0.95;
					if (tmax < tn * 2) tmax = -0.01 / Math.Log(0.5);
					if (!improved) t0 = tmax;
					if (t0 > tmax) t0 = tmax;
					if (best.UtilBox / b.UtilBox > restartratio)
					{
						b = new Beam(best);
						mutate = false;
					}
					if (!improved) b.Regrid(Math.Max(mingrid, b.OriginalSheet.GridSize * 0.7));
					improved = false;
					cur = 0;
					GC.Collect();
				}

				// Heats the schedule up when the current solution trails the best; best 0.80 and
				// current 0.76 give w = 1 + 0.05 × 10 = 1.5.
				double w = 1 + (best.UtilBox - b.UtilBox) / best.UtilBox * 10;
				temp = GetT(t0, tn, n, cur) * w;
			}

			if (maxt > 0) CoreAPI.CurrentDrawing.EraseEntities(plotted);
			return progress;
		}

		/// <summary>
		/// Falls quadratically from T0 at cur 0 to Tn at cur n. With T0 0.0144, Tn 0.0022, n 50 and
		/// cur 25, f is 0.5 and the result about 0.0052.
		/// </summary>
		private double GetT(double T0, double Tn, int n, int cur)
		{
			double range = T0 - Tn;
			double f = (double)(n - cur) / n;
			return Tn + range * f * f;
		}

		/// <summary>
		/// Draws the schedule as a polyline, with the round on the x axis and the temperature
		/// scaled relative to T0 and the range.
		/// </summary>
		private void TGraph(double T0, double Tn, int n)
		{
			double range = T0 - Tn;
			Poly2d p = new Poly2d();
			for (int i = 0; i < n; i++)
			{
				double t = GetT(T0, Tn, n, i);
				p.Add(new Point2d(i, (t - T0) / range * n));
			}
			CadAPI.AddPoly(p, CadColor.Red);
		}

		#endregion

		#region --- Static Utils ---

		/// <summary>
		/// Lists (angle, mirrored) poses for a part. Auto uses 30° steps offset by the MER
		/// alignment plus the plain pose; Deg90 and Deg180 use quarter or half turns. Circular
		/// parts fall back to a single zero pose. Squares and rectangles keep only aligned
		/// unmirrored poses: 0, 45 and 90° for squares, 0 and 90° for rectangles, as far as the
		/// mode allows.
		/// </summary>
		public static List<Pair<double, bool>> CalcOrientation(Region2d reg, BeamRotation rotation, bool mirror)
		{
			bool calcrot = false;
			int anginc = 0;
			if ((int)rotation == 0)
			{
				anginc = 30;
				calcrot = true;
			}
			else if (rotation == BeamRotation.None) anginc = 0;
			else if (rotation == BeamRotation.Deg90) anginc = 90;
			else if (rotation == BeamRotation.Deg180) anginc = 180;

			List<Pair<double, bool>> angs = new List<Pair<double, bool>>();
			for (int i = 0; i < 360; i += anginc)
			{
				AddRot(i * Calc.DEG2RAD, false, angs);
				if (mirror)
					AddRot(i * Calc.DEG2RAD, true, angs);
				// With no rotation the step is zero, so the loop adds the unrotated pose once and
				// stops.
				if (anginc <= 0) break;
			}

			double aroff = 0;
			if (calcrot)
			{
				angs.Clear();
				aroff = Calc.AlignMER(reg);
				for (int i = 0; i < 360; i += anginc)
				{
					double angle = i * Calc.DEG2RAD;
					AddRot(angle - aroff, false, angs);
					if (i == 0) AddRot(angle, false, angs);
					if (mirror)
					{
						AddRot(angle - aroff, true, angs);
						if (i == 0) AddRot(angle, true, angs);
					}
					if (anginc <= 0) break;
				}
			}

			bool iscircular = false;
			bool issquare = false, isrect = false, istriangle = false;
			Classify(reg, calcrot, out iscircular, out isrect, out issquare, out istriangle);

			if (iscircular)
			{
				angs.Clear();
			}
			else if (issquare)
			{
				angs.Clear();
				AddRot(0 - aroff, false, angs);
				if (rotation == 0)
					AddRot(Math.PI / 4 - aroff, false, angs);
				if (rotation == 0 || rotation == BeamRotation.Deg90)
					AddRot(Math.PI / 2 - aroff, false, angs);
			}
			else if (isrect)
			{
				angs.Clear();
				AddRot(0 - aroff, false, angs);
				if (rotation == 0 || rotation == BeamRotation.Deg90)
					AddRot(Math.PI / 2 - aroff, false, angs);
			}

			if (angs.Count <= 0)
				angs.Add(new Pair<double, bool>(0, false));

			return angs;
		}

		/// <summary>
		/// Normalizes the angle and skips it when a pose with the same mirror flag lies within 3
		/// degrees.
		/// </summary>
		private static void AddRot(double r, bool m, List<Pair<double, bool>> rot)
		{
			double rr = Calc.NormalizeAngle(r);
			for (int i = 0; i < rot.Count; i++) if (m == rot[i].Second && Calc.Equals(rot[i].First, rr, 3 * Calc.DEG2RAD)) return;
			rot.Add(new Pair<double, bool>(rr, m));
		}

		/// <summary>
		/// Builds one single-part variant per allowed pose, rotated and moved so its bounding box
		/// starts at the origin.
		/// </summary>
		private List<BeamVariant> CreateVariants(BeamGroup p, double w, double grid)
		{
			List<Pair<double, bool>> variants = CalcOrientation(p.Part.Reg, p.Part.Rotation, p.Part.Mirror);
			List<BeamVariant> ls = new List<BeamVariant>();

			Region2d regmirror = new Region2d(p.Part.Reg);
			regmirror.Mirror(Point2d.Origo, new Point2d(1, 0));
			regmirror.ReversePolys();

			foreach (var v in variants)
			{
				Matrix2d m = !v.Second ? new Matrix2d() : Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0));
				Region2d r = !v.Second ? new Region2d(p.Part.Reg) : new Region2d(regmirror);
				Matrix2d mrot = Matrix2d.CreateRotation(v.First);
				r.Transform(mrot);
				Extents2d BB0 = r.Extents;
				r.Translate(-BB0.Left, -BB0.Bottom);
				ls.Add(new BeamVariant(SpanGrid3.Create(r, grid), p, 1));
			}
			return ls;
		}

		/// <summary>
		/// Shows a growing row of copies, one more each step, halting between steps and erasing the
		/// copies afterwards; the count is capped by maxcnt and by how many fit in w. r is moved in
		/// place.
		/// </summary>
		private void CreateRows(Region2d r, double w, int maxcnt)
		{
			double dx = SpanGrid3.XSeparation(r);
			int cntmax = (int)Math.Floor((w - r.Extents.Width) / dx) + 1;
			if (cntmax > maxcnt) cntmax = maxcnt;


			List<Region2d> rs = new List<Region2d>();
			for (int i = 0; i < cntmax; i++)
			{
				rs.Add(new Region2d(r));
				r.Translate(dx, 0);
			}

			List<LinkListNode<Entity>> d = new List<LinkListNode<Entity>>();
			for (int j = 0; j < cntmax; j++)
			{
				for (int i = 0; i <= j; i++)
				{
					d.Add(CadAPI.AddSolidRegion(rs[i], CadColor.Red));
				}
				CoreAPI.Redraw();
				CoreAPI.Halt();
				CoreAPI.CurrentDrawing.EraseEntities(d);
				d.Clear();
			}
		}

		/// <summary>
		/// Pairs the part with a half-turned copy at the MinBox offset and draws as many joined
		/// pairs as fit in w; r ends up holding the pair.
		/// </summary>
		private void TestPair(Region2d r, double w)
		{
			Region2d r0 = new Region2d(r);
			r0.Rotate(Math.PI);
			Vector2d v = SpanGrid3.Pair(r, r0, PairType3.MinBox, 0.1);
			if (v != null)
			{
				Region2d r1 = new Region2d(r0);
				r1.Translate(v);
				r.Add(r1);

				double dx = SpanGrid3.XSeparation(r);
				if (dx > 0)
				{
					int cntmax = (int)Math.Floor((w - r.Extents.Width) / dx) + 1;
					for (int i = 0; i < cntmax; i++)
					{
						CadAPI.AddSolidRegion(r, CadColor.Red);
						r.Translate(dx, 0);
					}
				}
			}
		}


		/// <summary>
		/// Flattens with a tolerance of 0.1% of the larger box side, optionally aligns by MER, and
		/// tests only the first polygon. It is circular by IsCircular(0.99). It is rectangular when
		/// it fills over 95% of its box, square when it fills over 95% of a square on the larger
		/// side, and triangular when it fills over 95% of half its box.
		/// </summary>
		private static void Classify(Region2d reg, bool align, out bool iscircular, out bool isrectangular, out bool issquare, out bool istriangle)
		{
			Extents2d Ext = reg.Extents;
			double gs = Math.Max(Ext.Width, Ext.Height) * 0.001;
			Region2d r = reg.Flatten(gs, FlattenMode.Fast);
			if (align)
			{
				r.Rotate(-Calc.AlignMER(r));
				Ext = r.Extents;
			}

			double maxd = Math.Max(Ext.Width, Ext.Height);
			iscircular = r[0].IsCircular(0.99);
			isrectangular = r[0].Area / Ext.Area > 0.95;
			issquare = r[0].Area / (maxd * maxd) > 0.95;
			istriangle = r[0].Area / (Ext.Area * 0.5) > 0.95;
		}

		#endregion
	}
}
