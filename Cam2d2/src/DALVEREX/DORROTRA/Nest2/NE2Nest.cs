/*
 * Packs groups of parts onto sheets by bottom-left fill on span grids and produces reordered group
 * lists for an outer optimizer to try. Sheets are moved into one common frame by SheetTransform
 * and a translation in AddSheet, and each SheetInfo keeps the matrix that maps placements back.
 * Prepare or PreparePairs builds starting group lists, and Nest runs NestSheet on a fresh copy of
 * each sheet in turn, passing along what did not fit. Accept stores the chosen list and the hot
 * spots of its result, Mutate derives a new list from them, and Regrid rescales every grid.
 * NE2Part.GridSize is static, so the constructor and Regrid change it for every instance.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.Nest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace DALVEREX.DORROTRA.Nest2
{
	public class NE2Nest
	{
		/// <summary>
		/// One sheet in the common nesting frame: its region, a working grid that placements are
		/// stamped on, a snapshot grid to restore from, and mat, which combines the inverse
		/// translation and inverse sheet transform to take placements back to sheet coordinates.
		/// </summary>
		internal class SheetInfo
		{
			public string name = "";

			public Extents2d Extents;

			public Extents2d Original;

			public Matrix2d mat;

			public double area;

			public bool rect;

			public double besth;

			public SpanGrid2 grid;

			public SpanGrid2 original_grid;

			public Region2d sheet;

			/// <summary>
			/// Kept so that Regrid can rebuild the grid with the obstacles at a new cell size.
			/// </summary>
			private List<Region2d> obstacles = new List<Region2d>();

			/// <summary>
			/// Discards every stamp from a previous pass by copying the snapshot, which itself
			/// stays untouched.
			/// </summary>
			public void Reset()
			{
				grid = new SpanGrid2(original_grid);
			}

			/// <summary>
			/// Copies the geometry and both grids so that stamping the copy leaves the stored sheet
			/// unchanged; the obstacle list shares the same Region2d objects, because AddRange
			/// copies references.
			/// </summary>
			public SheetInfo(SheetInfo s)
			{
				name = s.name;
				Extents = new Extents2d(s.Extents);
				Original = new Extents2d(s.Original);
				mat = new Matrix2d(s.mat);
				area = s.area;
				rect = s.rect;
				besth = s.besth;
				grid = new SpanGrid2(s.grid);
				original_grid = new SpanGrid2(s.original_grid);
				sheet = new Region2d(s.sheet);
				obstacles.AddRange(s.obstacles);
			}

			/// <summary>
			/// The snapshot is taken after the obstacles are inserted, so Reset restores a grid
			/// that has obstacles but no parts; besth starts at the full sheet height.
			/// </summary>
			public SheetInfo(Region2d sheet, Matrix2d mat, Extents2d original, double area, bool rect, string name, double gridsize, List<Region2d> obstacles)
			{
				this.sheet = new Region2d(sheet);
				Extents = sheet.Extents;
				this.mat = mat;
				this.area = area;
				this.rect = rect;
				Original = new Extents2d(original);
				besth = Extents.Height;
				this.name = name;
				this.obstacles.AddRange(obstacles);
				grid = SpanGrid2.Create(sheet, gridsize, issheet: true);
				foreach (Region2d obstacle in obstacles)
				{
					grid.Insert(new Region2d(obstacle));
				}
				original_grid = new SpanGrid2(grid);
			}

			/// <summary>
			/// Rebuilds both grids from the sheet and obstacles, so any placements already stamped
			/// are lost.
			/// </summary>
			public void Regrid(double gridsize)
			{
				grid = SpanGrid2.Create(sheet, gridsize, issheet: true);
				foreach (Region2d obstacle in obstacles)
				{
					grid.Insert(new Region2d(obstacle));
				}
				original_grid = new SpanGrid2(grid);
			}
		}

		/// <summary>
		/// Applied to every sheet and obstacle in AddSheet; its inverse becomes part of each
		/// SheetInfo.mat.
		/// </summary>
		public Matrix2d SheetTransform;

		private NestR11Settings settings;

		private NestR11Optimizer optimizer;

		private Random rnd = new Random();

		private bool filler;

		public int TotalParts;

		private List<NE2Part> parts = new List<NE2Part>();

		private List<NE2Part> fillers = new List<NE2Part>();

		private List<SheetInfo> Sheets = new List<SheetInfo>();

		/// <summary>
		/// The current accepted group order, which Mutate works from; set by Prepare and Accept,
		/// and its groups are the ones Regrid rescales.
		/// </summary>
		private List<NE2GroupNEW> tomutate = new List<NE2GroupNEW>();

		/// <summary>
		/// Indexes taken from result grids in Accept and used by Mutate as positions in tomutate.
		/// </summary>
		private List<int> HotSpots = new List<int>();

		private ToolSetup Tools = new ToolSetup();

		private double PartDistance;

		public double GridSize = 1.0;

		public int RandomSeed = -1;

		public bool Exact = true;

		/// <summary>
		/// A seed of -1 is replaced by clock ticks modulo int.MaxValue so that it fits in an int;
		/// the seed is kept in RandomSeed so a run can be repeated by passing it back.
		/// </summary>
		public NE2Nest(NestR11Settings settings, NestR11Optimizer optimizer, double gridsize, int seed, Matrix2d sheettransform, ToolSetup tools, double partdist)
		{
			PartDistance = partdist;
			Tools = tools;
			SheetTransform = sheettransform;
			GridSize = gridsize;
			NE2Part.GridSize = gridsize;
			if (seed != -1)
			{
				RandomSeed = seed;
			}
			else
			{
				long ticks = DateTime.Now.Ticks;
				RandomSeed = (int)(ticks % 2147483647);
			}
			rnd = new Random(RandomSeed);
			this.settings = settings;
			this.optimizer = optimizer;
		}

		/// <summary>
		/// Returns a rotation and/or mirroring for each corner and direction pair; four of the
		/// pairs include a scaling by -1, and BottomLeft with Horizontal matches no branch and
		/// returns a plain new Matrix2d().
		/// </summary>
		public static Matrix2d GetSheetTransform(StartCorner Corner, NestDirection Direction)
		{
			Matrix2d matrix2d = new Matrix2d();
			if (Corner == StartCorner.BottomLeft && Direction == NestDirection.Vertical)
			{
				matrix2d = Matrix2d.CreateRotation(Math.PI / 2.0) * Matrix2d.CreateScaling(-1.0, 1.0);
			}
			else if (Corner == StartCorner.BottomRight && Direction == NestDirection.Horizontal)
			{
				matrix2d = Matrix2d.CreateScaling(-1.0, 1.0);
			}
			else if (Corner == StartCorner.BottomRight && Direction == NestDirection.Vertical)
			{
				matrix2d = Matrix2d.CreateRotation(0.0 - Math.PI / 2.0);
			}
			else if (Corner == StartCorner.TopRight && Direction == NestDirection.Horizontal)
			{
				matrix2d = Matrix2d.CreateRotation(Math.PI);
			}
			else if (Corner == StartCorner.TopRight && Direction == NestDirection.Vertical)
			{
				matrix2d = Matrix2d.CreateRotation(0.0 - Math.PI / 2.0) * Matrix2d.CreateScaling(-1.0, 1.0);
			}
			else if (Corner == StartCorner.TopLeft && Direction == NestDirection.Horizontal)
			{
				matrix2d = Matrix2d.CreateScaling(1.0, -1.0);
			}
			else if (Corner == StartCorner.TopLeft && Direction == NestDirection.Vertical)
			{
				matrix2d = Matrix2d.CreateRotation(Math.PI / 2.0);
			}
			return matrix2d;
		}

		/// <summary>
		/// TotalParts counts quantities, not entries: parts with quantities 3 and 5 give 8.
		/// </summary>
		public void Add(NE2Part p)
		{
			parts.Add(p);
			TotalParts += p.Quantity;
		}

		public void AddFiller(NE2Part p)
		{
			fillers.Add(p);
		}

		/// <summary>
		/// Both s and original are transformed in place, so the caller's regions change. Area is
		/// read before the transform. When the transform mirrors, the polygons are reversed to
		/// restore their winding. The sheet is then translated so its extents start at the origin.
		/// </summary>
		public int AddSheet(string name, Region2d s, Region2d original, List<Region2d> obstacles)
		{
			bool mirroring = SheetTransform.IsMirroring();
			double area = original.Area;
			original.Transform(SheetTransform);
			Extents2d extents = original.Extents;
			s.Transform(SheetTransform);
			if (mirroring)
			{
				s.ReversePolys();
			}
			Extents2d extents2 = s.Extents;
			Matrix2d matrix2d = Matrix2d.CreateTranslation(0.0 - extents2.Left, 0.0 - extents2.Bottom);
			s.Transform(matrix2d);
			extents2 = s.Extents;
			// A 100 by 50 rectangle has area 5000, equal to its extents, so rect is true; an
			// L-shaped sheet gives false.
			bool rect = Calc.Equals(extents2.Area, s.Area);
			// After this point s is the reversed outline plus a rectangle one unit larger than the
			// extents on every side, which is the form SpanGrid2.Create receives with issheet set.
			s.ReversePolys();
			Extents2d extents2d = s.Extents;
			extents2d.Offset(1.0);
			s.Add(extents2d.ToPoly());
			List<Region2d> sheetObstacles = new List<Region2d>();
			if (obstacles != null)
			{
				foreach (Region2d obstacle in obstacles)
				{
					Region2d region2d = new Region2d(obstacle);
					// Obstacles go through the same transform and translation as the sheet. Those
					// whose extents miss the enlarged frame are dropped.
					region2d.Transform(SheetTransform * matrix2d);
					if (mirroring)
					{
						region2d.ReversePolys();
					}
					if (region2d.Extents.Overlaps(extents2d))
					{
						sheetObstacles.Add(region2d);
					}
				}
			}
			// The returned index is the sheet's position in Sheets and is passed on as the sheet
			// index in results.
			SheetInfo item = new SheetInfo(s, matrix2d.Inverse * SheetTransform.Inverse, extents, area, rect, name, GridSize, sheetObstacles);
			Sheets.Add(item);
			return Sheets.Count - 1;
		}

		/// <summary>
		/// Each part gets one single-part group object, added ceil(Quantity / MaxQty) times;
		/// quantity 7 with MaxQty 3 gives three entries of the same object. The list is sorted by
		/// area, largest first, and becomes tomutate.
		/// </summary>
		public List<NE2GroupNEW> Prepare()
		{
			List<NE2GroupNEW> groups = new List<NE2GroupNEW>();
			foreach (NE2Part part in parts)
			{
				part.Reset();
				int batches = (int)Math.Ceiling((double)part.Quantity / (double)Tools.MaxQty);
				NE2GroupNEW item = new NE2GroupNEW(part, Tools);
				for (int i = 0; i < batches; i++)
				{
					groups.Add(item);
				}
			}
			SortArea(groups);
			tomutate = new List<NE2GroupNEW>(groups);
			return groups;
		}

		/// <summary>
		/// Scores each part by pair density, twice its area over the extents area of a MinBox pair
		/// of itself, sorted highest first. Candidate j pairs the j densest parts and keeps the
		/// rest single. After j = 11 the loop stops, so there are at most eleven candidates.
		/// tomutate is not changed.
		/// </summary>
		public List<List<NE2GroupNEW>> PreparePairs()
		{
			List<Pair<NE2Part, double>> densities = new List<Pair<NE2Part, double>>();
			foreach (NE2Part part in parts)
			{
				Matrix2d firstAlign = Matrix2d.CreateRotation(part.AlignAngle);
				// The second copy is turned by half a turn unless Rotation is 1, in which case it
				// keeps the first copy's alignment.
				Matrix2d secondAlign = new Matrix2d(firstAlign) * Matrix2d.CreateRotation(Math.PI);
				if (part.Rotation == 1)
				{
					secondAlign = new Matrix2d(firstAlign);
				}
				Region2d box = NE2GroupNEW.CalcCluster(part, part, firstAlign, ref secondAlign, PairType.MinBox);
				double second = part.Area * 2.0 / box.Extents.Area;
				densities.Add(new Pair<NE2Part, double>(part, second));
			}
			densities.Sort((Pair<NE2Part, double> a, Pair<NE2Part, double> b) => b.Second.CompareTo(a.Second));
			List<List<NE2GroupNEW>> candidates = new List<List<NE2GroupNEW>>();
			for (int j = 1; j <= densities.Count; j++)
			{
				List<NE2GroupNEW> order = new List<NE2GroupNEW>();
				int rank = 0;
				foreach (Pair<NE2Part, double> item in densities)
				{
					rank++;
					NE2Part first = item.First;
					first.Reset();
					if (rank <= j)
					{
						// Quantity 7 with MaxQty 2 gives 3 pairs in ceil(3/2) = 2 pair entries,
						// then 1 leftover part in ceil(1/2) = 1 single entry.
						int pairs = first.Quantity / 2;
						int batches = (int)Math.Ceiling((double)pairs / (double)Tools.MaxQty);
						Matrix2d firstAlign = Matrix2d.CreateRotation(first.AlignAngle);
						Matrix2d alignment = new Matrix2d(firstAlign) * Matrix2d.CreateRotation(Math.PI);
						if (first.Rotation == 1)
						{
							alignment = new Matrix2d(firstAlign);
						}
						NE2GroupNEW group = new NE2GroupNEW(first, first, Tools, PairType.MinBox, firstAlign, alignment);
						for (int k = 0; k < batches; k++)
						{
							order.Add(group);
						}
						batches = first.Quantity - pairs * 2;
						batches = (int)Math.Ceiling((double)batches / (double)Tools.MaxQty);
						if (batches > 0)
						{
							group = new NE2GroupNEW(first, Tools);
							for (int l = 0; l < batches; l++)
							{
								order.Add(group);
							}
						}
					}
					else
					{
						int batches = (int)Math.Ceiling((double)first.Quantity / (double)Tools.MaxQty);
						NE2GroupNEW group = new NE2GroupNEW(first, Tools);
						for (int m = 0; m < batches; m++)
						{
							order.Add(group);
						}
					}
				}
				candidates.Add(order);
				if (j <= 10)
				{
					continue;
				}
				break;
			}
			return candidates;
		}

		/// <summary>
		/// Largest area first.
		/// </summary>
		public void SortArea(List<NE2GroupNEW> l)
		{
			l.Sort((NE2GroupNEW a, NE2GroupNEW b) => b.Area.CompareTo(a.Area));
		}

		/// <summary>
		/// Longest first.
		/// </summary>
		public void SortLength(List<NE2GroupNEW> l)
		{
			l.Sort((NE2GroupNEW a, NE2GroupNEW b) => b.Length.CompareTo(a.Length));
		}

		/// <summary>
		/// Part counters are reset first, so NestedQty reflects only this run; tonest is copied
		/// into left and is not changed.
		/// </summary>
		public NE2TotalResult Nest(List<NE2GroupNEW> tonest)
		{
			foreach (NE2Part part in parts)
			{
				part.Reset();
			}
			NE2TotalResult nE2TotalResult = new NE2TotalResult(TotalParts);
			List<NE2GroupNEW> fillers = new List<NE2GroupNEW>();
			List<NE2GroupNEW> left = new List<NE2GroupNEW>();
			foreach (NE2GroupNEW item in tonest)
			{
				left.Add(item);
			}
			for (int i = 0; i < Sheets.Count; i++)
			{
				// Works on a copy so that the stored sheet's grid stays clean for later runs.
				SheetInfo sheet = new SheetInfo(Sheets[i]);
				sheet.Reset();
				// left is replaced by whatever did not fit, so each following sheet receives only
				// the leftovers.
				nE2TotalResult.Add(NestSheet(i, sheet, ref left, ref fillers));
			}
			return nE2TotalResult;
		}

		/// <summary>
		/// Replaces the hot spots with those of every sheet grid in res and copies tonest as the
		/// new base for Mutate.
		/// </summary>
		public void Accept(List<NE2GroupNEW> tonest, NE2TotalResult res)
		{
			HotSpots.Clear();
			foreach (NE2SheetResult re in res.Res)
			{
				HotSpots.AddRange(re.Grid.HotSpotIndexes());
			}
			tomutate = new List<NE2GroupNEW>(tonest);
		}

		/// <summary>
		/// fac multiplies the current size, so 1.0 with fac 0.5 gives 0.5. Groups in tomutate and
		/// all sheets are rebuilt, and sheet placements are discarded.
		/// </summary>
		public void Regrid(double fac)
		{
			GridSize *= fac;
			NE2Part.GridSize = GridSize;
			foreach (NE2GroupNEW item in tomutate)
			{
				item.ReGrid(GridSize);
			}
			foreach (SheetInfo sheet in Sheets)
			{
				sheet.Regrid(GridSize);
			}
		}

		/// <summary>
		/// With fewer than two entries a copy is returned unchanged. Otherwise one roll of 95
		/// selects swap (15), move (15), join (15) or cluster (50). Half the time, when hot spots
		/// exist, sel comes from them. Because the count is at least two, the sel2 loop ends.
		/// </summary>
		public List<NE2GroupNEW> Mutate()
		{
			List<NE2GroupNEW> result = new List<NE2GroupNEW>();
			if (tomutate.Count < 2)
			{
				return new List<NE2GroupNEW>(tomutate);
			}
			int swapLimit = 15;
			int moveLimit = swapLimit + 15;
			int copyLimit = moveLimit;
			int sortLimit = copyLimit;
			int joinLimit = sortLimit + 15;
			int totalWeight = joinLimit + 50;
			int roll = rnd.Next(totalWeight);
			int sel = rnd.Next(tomutate.Count);
			if (HotSpots.Count > 0 && rnd.NextDouble() < 0.5)
			{
				sel = HotSpots[rnd.Next(HotSpots.Count)];
			}
			int sel2 = sel;
			while (sel2 == sel)
			{
				sel2 = rnd.Next(tomutate.Count);
			}
			if (roll < swapLimit)
			{
				result = Swap(result, sel, sel2);
			}
			else if (roll < moveLimit)
			{
				// Removes sel and reinserts it just before sel2's entry: [A,B,C,D] with sel 0 and
				// sel2 2 gives [B,A,C,D]; with sel 3 and sel2 1 it gives [A,D,B,C].
				for (int i = 0; i < tomutate.Count; i++)
				{
					if (i != sel)
					{
						if (i == sel2)
						{
							result.Add(tomutate[sel]);
						}
						result.Add(tomutate[i]);
					}
				}
			}
			else if (roll < copyLimit)
			{
				result = new List<NE2GroupNEW>(tomutate);
			}
			else if (roll < sortLimit)
			{
				result = new List<NE2GroupNEW>(tomutate);
				SortArea(result);
			}
			else if (roll < joinLimit)
			{
				result = JoinAll(tomutate);
			}
			else if (roll < totalWeight)
			{
				// A group with several parts is re-clustered about 60% of the time. Otherwise it
				// is split, and each of its occurrences becomes two occurrences of a new
				// single-part group of its first part.
				if (tomutate[sel].Parts.Count > 1)
				{
					if (rnd.NextDouble() > 0.4)
					{
						Cluster(result, sel);
					}
					else
					{
						NE2GroupNEW item = new NE2GroupNEW(tomutate[sel].Parts[0], Tools);
						for (int j = 0; j < tomutate.Count; j++)
						{
							if (tomutate[j] == tomutate[sel])
							{
								result.Add(item);
								result.Add(item);
								continue;
							}
							result.Add(tomutate[j]);
						}
					}
				}
				else
				{
					Cluster(result, sel);
				}
			}
			return result;
		}

		/// <summary>
		/// Brings every occurrence of a group together at its first occurrence, keeping the order
		/// of first appearance: [A,B,A,C,B] gives [A,A,B,B,C].
		/// </summary>
		private List<NE2GroupNEW> JoinAll(List<NE2GroupNEW> tomutate)
		{
			List<NE2GroupNEW> list = new List<NE2GroupNEW>();
			Set<NE2GroupNEW> set = new Set<NE2GroupNEW>();
			for (int i = 0; i < tomutate.Count; i++)
			{
				NE2GroupNEW nE2GroupNEW = tomutate[i];
				if (!set.Contains(nE2GroupNEW))
				{
					set.Add(nE2GroupNEW);
					for (int j = i; j < tomutate.Count; j++)
					{
						if (tomutate[j] == nE2GroupNEW)
						{
							list.Add(tomutate[j]);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// The incoming list is ignored. A copy of tomutate with the two positions exchanged is
		/// returned.
		/// </summary>
		private List<NE2GroupNEW> Swap(List<NE2GroupNEW> tonest, int sel, int sel2)
		{
			tonest = new List<NE2GroupNEW>(tomutate);
			NE2GroupNEW value = tonest[sel];
			tonest[sel] = tonest[sel2];
			tonest[sel2] = value;
			return tonest;
		}

		/// <summary>
		/// Fills tonest in place. It pairs the selected group's first part with itself using a
		/// random PairType. About 90% of the time the second copy is turned by half a turn, and
		/// never when Rotation is 1. About 20% of the time it is mirrored when the part allows it,
		/// and about 20% of the time both copies are aligned to AlignAngle. All occurrences of the
		/// selected group are collected at sel's position, and any before sel move there too.
		/// </summary>
		private void Cluster(List<NE2GroupNEW> tonest, int sel)
		{
			NE2Part a = tomutate[sel].Parts[0];
			PairType type = CalcType();
			Matrix2d secondMatrix = ((!(rnd.NextDouble() > 0.9)) ? Matrix2d.CreateRotation(Math.PI) : new Matrix2d());
			if (a.Rotation == 1)
			{
				secondMatrix = new Matrix2d();
			}
			if (a.Mirror && rnd.NextDouble() > 0.8)
			{
				secondMatrix *= Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1.0, 0.0));
			}
			Matrix2d firstMatrix = ((rnd.NextDouble() > 0.8) ? Matrix2d.CreateRotation(a.AlignAngle) : new Matrix2d());
			secondMatrix = firstMatrix * secondMatrix;
			List<NE2GroupNEW> before = new List<NE2GroupNEW>();
			List<NE2GroupNEW> after = new List<NE2GroupNEW>();
			List<NE2GroupNEW> same = new List<NE2GroupNEW>();
			for (int i = 0; i < tomutate.Count; i++)
			{
				if (tomutate[i] == tomutate[sel])
				{
					same.Add(tomutate[i]);
				}
				else if (i < sel)
				{
					before.Add(tomutate[i]);
				}
				else
				{
					after.Add(tomutate[i]);
				}
			}
			NE2GroupNEW pair = new NE2GroupNEW(a, a, Tools, type, firstMatrix, secondMatrix);
			// For a single-part group, 5 occurrences become 2 pairs plus 1 original single; a
			// group that is already paired has each occurrence replaced by the new pair.
			int pairs = same.Count / 2;
			foreach (NE2GroupNEW entry in before)
			{
				tonest.Add(entry);
			}
			if (tomutate[sel].Parts.Count > 1)
			{
				for (int j = 0; j < same.Count; j++)
				{
					tonest.Add(pair);
				}
			}
			else
			{
				for (int k = 0; k < pairs; k++)
				{
					tonest.Add(pair);
				}
				if (pairs * 2 < same.Count)
				{
					tonest.Add(tomutate[sel]);
				}
			}
			foreach (NE2GroupNEW entry in after)
			{
				tonest.Add(entry);
			}
		}

		/// <summary>
		/// One roll of 160 picks MinBox (40), MaxOverlap (30), MinLength (10), CGDist (10), X (5),
		/// Y (5) or MinWaste (60).
		/// </summary>
		private PairType CalcType()
		{
			int minBoxLimit = 40;
			int maxOverlapLimit = minBoxLimit + 30;
			int minLengthLimit = maxOverlapLimit + 10;
			int cgDistLimit = minLengthLimit + 10;
			int xLimit = cgDistLimit + 5;
			int yLimit = xLimit + 5;
			int minWasteLimit = yLimit + 60;
			int totalWeight = minWasteLimit;
			int roll = rnd.Next(totalWeight);
			PairType result = PairType.MinBox;
			if (roll < minBoxLimit)
			{
				result = PairType.MinBox;
			}
			else if (roll < maxOverlapLimit)
			{
				result = PairType.MaxOverlap;
			}
			else if (roll < minLengthLimit)
			{
				result = PairType.MinLength;
			}
			else if (roll < cgDistLimit)
			{
				result = PairType.CGDist;
			}
			else if (roll < xLimit)
			{
				result = PairType.X;
			}
			else if (roll < yLimit)
			{
				result = PairType.Y;
			}
			else if (roll < minWasteLimit)
			{
				result = PairType.MinWaste;
			}
			else if (roll < totalWeight)
			{
				result = PairType.Staggered;
			}
			return result;
		}

		/// <summary>
		/// Tool quantities are tried from MaxQty down to MinQty, then priorities from 0 up, then
		/// groups in list order. A group is tried only when its MinQty for that count is at least
		/// the count, and the variant head index is qty - 1. Raising MaxQty to MinQty changes the
		/// shared Tools object. n is replaced by the groups that found no place during the MaxQty
		/// pass.
		/// </summary>
		private NE2SheetResult NestSheet(int sheetidx, SheetInfo sheet, ref List<NE2GroupNEW> n, ref List<NE2GroupNEW> nf)
		{
			NE2SheetResult nE2SheetResult = new NE2SheetResult(sheetidx, sheet.area, new Extents2d(sheet.Original), sheet.mat, 0);
			int maxPriority = 0;
			double nestArea = 0.0;
			foreach (NE2GroupNEW item in n)
			{
				if (item.Priority > maxPriority)
				{
					maxPriority = item.Priority;
				}
				item.ResetLastRow();
				nestArea += item.NestArea;
			}
			if (Tools.MaxQty < Tools.MinQty)
			{
				Tools.MaxQty = Tools.MinQty;
			}
			double estimatedLength = nestArea / sheet.Original.Width;
			List<NE2GroupNEW> unplaced = new List<NE2GroupNEW>();
			for (int qty = Tools.MaxQty; qty >= Tools.MinQty; qty--)
			{
				for (int i = 0; i <= maxPriority; i++)
				{
					for (int j = 0; j < n.Count; j++)
					{
						NE2GroupNEW nE2GroupNEW = n[j];
						if (nE2GroupNEW.Priority != i || nE2GroupNEW.MinQty(qty) < qty)
						{
							continue;
						}
						bool placed = NestGroup(nE2GroupNEW, sheet, nE2SheetResult, qty - 1, j);
						if (qty == Tools.MaxQty && !placed)
						{
							unplaced.Add(nE2GroupNEW);
						}
					}
				}
			}
			n = unplaced;
			// PartDistance is subtracted from the nested length to give the sheet's reported
			// height.
			nE2SheetResult.SetHeight(sheet.grid.NestedLength - PartDistance);
			nE2SheetResult.RegisterGrid(sheet.grid);
			return nE2SheetResult;
		}

		/// <summary>
		/// Runs BLF for every variant of the head index and keeps the one whose centroid lands
		/// lowest. Values of y within 1e-6 count as equal, and then the smaller x wins, so
		/// 10.0000004 and 10.0 are decided by x. Only the winner is stamped. If no variant fits,
		/// false is returned and the grid is unchanged.
		/// </summary>
		private bool NestGroup(NE2GroupNEW g, SheetInfo sheet, NE2SheetResult res, int headidx, int boxidx = -1)
		{
			double tolerance = 1E-06;
			int best = -1;
			Point2d point = default(Point2d);
			double bestY = double.MaxValue;
			for (int i = 0; i < g.VariantCount(headidx); i++)
			{
				SpanGrid2 grid = g.Variant(i, headidx).Grid;
				if (!sheet.grid.BLF(grid, out var center))
				{
					continue;
				}
				double y = center.y + grid.Centroid.y;
				if (best < 0 || y < bestY - tolerance || (Calc.Equals(y, bestY, tolerance) && center.x < point.x))
				{
					best = i;
					point = center;
					bestY = y;
				}
			}
			if (best >= 0)
			{
				NE2Variant nE2Variant = g.Variant(best, headidx);
				Vector2d vector2d = sheet.grid.Stamp(nE2Variant.Grid, point, Exact, boxidx);
				Matrix2d trans = Matrix2d.CreateTranslation(vector2d.x, vector2d.y);
				bool paired = nE2Variant.Parts.Count > 1;
				for (int j = 0; j < nE2Variant.Parts.Count; j++)
				{
					// Each part's NestedQty grows by the variant's tool count, and its transform
					// chains the variant, the stamp offset and sheet.mat back to sheet
					// coordinates.
					nE2Variant.Parts[j].NestedQty += nE2Variant.Tools;
					res.Add(nE2Variant.Parts[j], nE2Variant.Trans[j] * trans * sheet.mat, filler: false, nE2Variant.Tools, nE2Variant.ToolDist, Tools.Direction, paired);
				}
				return true;
			}
			return false;
		}
	}
}
