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

			private List<Region2d> obstacles = new List<Region2d>();

			public void Reset()
			{
				grid = new SpanGrid2(original_grid);
			}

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

		public Matrix2d SheetTransform;

		private NestR11Settings settings;

		private NestR11Optimizer optimizer;

		private Random rnd = new Random();

		private bool filler;

		public int TotalParts;

		private List<NE2Part> parts = new List<NE2Part>();

		private List<NE2Part> fillers = new List<NE2Part>();

		private List<SheetInfo> Sheets = new List<SheetInfo>();

		private List<NE2GroupNEW> tomutate = new List<NE2GroupNEW>();

		private List<int> HotSpots = new List<int>();

		private ToolSetup Tools = new ToolSetup();

		private double PartDistance;

		public double GridSize = 1.0;

		public int RandomSeed = -1;

		public bool Exact = true;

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
				// Folds the clock ticks into a non-negative Int32 so the seed can go straight to
				// Random and be reported back through RandomSeed to replay the same run.
				RandomSeed = (int)(ticks % 2147483647);
			}
			rnd = new Random(RandomSeed);
			this.settings = settings;
			this.optimizer = optimizer;
		}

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

		public void Add(NE2Part p)
		{
			parts.Add(p);
			TotalParts += p.Quantity;
		}

		public void AddFiller(NE2Part p)
		{
			fillers.Add(p);
		}

		public int AddSheet(string name, Region2d s, Region2d original, List<Region2d> obstacles)
		{
			// A mirroring transform flips winding order, so the sheet and obstacles are reversed
			// back after transforming to keep their orientation consistent.
			bool num = SheetTransform.IsMirroring();
			double area = original.Area;
			original.Transform(SheetTransform);
			Extents2d extents = original.Extents;
			s.Transform(SheetTransform);
			if (num)
			{
				s.ReversePolys();
			}
			Extents2d extents2 = s.Extents;
			// Moves the transformed sheet so its lower-left extent sits at the origin; the same
			// shift is applied to obstacles and undone through mat when results are mapped back.
			Matrix2d matrix2d = Matrix2d.CreateTranslation(0.0 - extents2.Left, 0.0 - extents2.Bottom);
			s.Transform(matrix2d);
			extents2 = s.Extents;
			// The sheet counts as rectangular when its outline fills its bounding box, e.g. a 100
			// by 50 sheet with area 5000.
			bool flag = Calc.Equals(extents2.Area, s.Area);
			// Reverses the sheet outline and adds a box grown by 1 around it, so the region
			// becomes a frame whose inside is the free material and whose outside is blocked on
			// the grid.
			s.ReversePolys();
			Extents2d extents2d = s.Extents;
			extents2d.Offset(1.0);
			s.Add(extents2d.ToPoly());
			List<Region2d> list = new List<Region2d>();
			if (obstacles != null)
			{
				foreach (Region2d obstacle in obstacles)
				{
					Region2d region2d = new Region2d(obstacle);
					region2d.Transform(SheetTransform * matrix2d);
					if (num)
					{
						region2d.ReversePolys();
					}
					// Obstacles whose extents miss the grown sheet box are dropped; they can never
					// block a placement.
					if (region2d.Extents.Overlaps(extents2d))
					{
						list.Add(region2d);
					}
				}
			}
			// mat maps nested coordinates back to the caller's sheet space: first undo the origin
			// shift, then the sheet transform.
			SheetInfo item = new SheetInfo(s, matrix2d.Inverse * SheetTransform.Inverse, extents, area, flag, name, GridSize, list);
			Sheets.Add(item);
			return Sheets.Count - 1;
		}

		public List<NE2GroupNEW> Prepare()
		{
			List<NE2GroupNEW> list = new List<NE2GroupNEW>();
			foreach (NE2Part part in parts)
			{
				part.Reset();
				// One group entry is added per batch of at most MaxQty parts, e.g. quantity 7 with
				// MaxQty 3 gives 3 entries, all sharing one group object.
				int num = (int)Math.Ceiling((double)part.Quantity / (double)Tools.MaxQty);
				NE2GroupNEW item = new NE2GroupNEW(part, Tools);
				for (int i = 0; i < num; i++)
				{
					list.Add(item);
				}
			}
			SortArea(list);
			tomutate = new List<NE2GroupNEW>(list);
			return list;
		}

		public List<List<NE2GroupNEW>> PreparePairs()
		{
			List<Pair<NE2Part, double>> list = new List<Pair<NE2Part, double>>();
			foreach (NE2Part part in parts)
			{
				Matrix2d matrix2d = Matrix2d.CreateRotation(part.AlignAngle);
				Matrix2d matrix2d2 = new Matrix2d(matrix2d) * Matrix2d.CreateRotation(Math.PI);
				if (part.Rotation == 1)
				{
					matrix2d2 = new Matrix2d(matrix2d);
				}
				Region2d box = NE2GroupNEW.CalcCluster(part, part, matrix2d, ref matrix2d2, PairType.MinBox);
				// Pair density: twice the part area over the area of the paired cluster's box;
				// pairs closest to 1 are tried first.
				double second = part.Area * 2.0 / box.Extents.Area;
				list.Add(new Pair<NE2Part, double>(part, second));
			}
			list.Sort((Pair<NE2Part, double> a, Pair<NE2Part, double> b) => b.Second.CompareTo(a.Second));
			List<List<NE2GroupNEW>> list2 = new List<List<NE2GroupNEW>>();
			// Candidate j pairs the j densest parts and leaves the rest single; j stops after 11,
			// so at most 11 candidate orders are built.
			for (int j = 1; j <= list.Count; j++)
			{
				List<NE2GroupNEW> list3 = new List<NE2GroupNEW>();
				int num = 0;
				foreach (Pair<NE2Part, double> item in list)
				{
					num++;
					NE2Part first = item.First;
					first.Reset();
					if (num <= j)
					{
						// Half the quantity, rounded down, becomes pairs; an odd leftover part is
						// nested as a single group.
						int num2 = first.Quantity / 2;
						int num3 = (int)Math.Ceiling((double)num2 / (double)Tools.MaxQty);
						Matrix2d matrix2d3 = Matrix2d.CreateRotation(first.AlignAngle);
						Matrix2d alignment = new Matrix2d(matrix2d3) * Matrix2d.CreateRotation(Math.PI);
						if (first.Rotation == 1)
						{
							alignment = new Matrix2d(matrix2d3);
						}
						NE2GroupNEW item2 = new NE2GroupNEW(first, first, Tools, PairType.MinBox, matrix2d3, alignment);
						for (int k = 0; k < num3; k++)
						{
							list3.Add(item2);
						}
						num3 = first.Quantity - num2 * 2;
						num3 = (int)Math.Ceiling((double)num3 / (double)Tools.MaxQty);
						if (num3 > 0)
						{
							item2 = new NE2GroupNEW(first, Tools);
							for (int l = 0; l < num3; l++)
							{
								list3.Add(item2);
							}
						}
					}
					else
					{
						int num4 = (int)Math.Ceiling((double)first.Quantity / (double)Tools.MaxQty);
						NE2GroupNEW item3 = new NE2GroupNEW(first, Tools);
						for (int m = 0; m < num4; m++)
						{
							list3.Add(item3);
						}
					}
				}
				list2.Add(list3);
				if (j <= 10)
				{
					continue;
				}
				break;
			}
			return list2;
		}

		public void SortArea(List<NE2GroupNEW> l)
		{
			l.Sort((NE2GroupNEW a, NE2GroupNEW b) => b.Area.CompareTo(a.Area));
		}

		public void SortLength(List<NE2GroupNEW> l)
		{
			l.Sort((NE2GroupNEW a, NE2GroupNEW b) => b.Length.CompareTo(a.Length));
		}

		public NE2TotalResult Nest(List<NE2GroupNEW> tonest)
		{
			foreach (NE2Part part in parts)
			{
				part.Reset();
			}
			NE2TotalResult nE2TotalResult = new NE2TotalResult(TotalParts);
			List<NE2GroupNEW> list = new List<NE2GroupNEW>();
			List<NE2GroupNEW> list2 = new List<NE2GroupNEW>();
			foreach (NE2GroupNEW item in tonest)
			{
				list2.Add(item);
			}
			for (int i = 0; i < Sheets.Count; i++)
			{
				// Each run works on a copy of the sheet reset to its obstacle-only grid, so stored
				// sheets stay untouched between runs.
				SheetInfo sheet = new SheetInfo(Sheets[i]);
				sheet.Reset();
				// list2 is replaced by whatever did not fit, so each following sheet receives only
				// the leftovers.
				nE2TotalResult.Add(NestSheet(i, sheet, ref list2, ref list));
			}
			return nE2TotalResult;
		}

		public void Accept(List<NE2GroupNEW> tonest, NE2TotalResult res)
		{
			HotSpots.Clear();
			foreach (NE2SheetResult re in res.Res)
			{
				HotSpots.AddRange(re.Grid.HotSpotIndexes());
			}
			tomutate = new List<NE2GroupNEW>(tonest);
		}

		public void Regrid(double fac)
		{
			// The factor compounds: two calls with 0.5 leave a quarter of the starting cell size.
			// Parts, pending groups and sheets are regridded together so all grids share one size.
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

		public List<NE2GroupNEW> Mutate()
		{
			List<NE2GroupNEW> list = new List<NE2GroupNEW>();
			// Fewer than two groups leaves nothing to reorder, and the distinct-index loop below
			// would never end.
			if (tomutate.Count < 2)
			{
				return new List<NE2GroupNEW>(tomutate);
			}
			// Weighted choice over 95: 15 swap, 15 move before another entry, 15 join equal
			// groups, 50 pair or unpair. The copy and area-sort bands have zero width and are
			// never taken.
			int num = 15;
			int num2 = num + 15;
			int num3 = num2;
			int num4 = num3;
			int num5 = num4 + 15;
			int num6 = num5 + 50;
			int num7 = rnd.Next(num6);
			int num8 = rnd.Next(tomutate.Count);
			// Half the time the first pick comes from a hotspot index recorded by the last
			// accepted result, to focus changes where that layout had trouble.
			if (HotSpots.Count > 0 && rnd.NextDouble() < 0.5)
			{
				num8 = HotSpots[rnd.Next(HotSpots.Count)];
			}
			int num9 = num8;
			while (num9 == num8)
			{
				num9 = rnd.Next(tomutate.Count);
			}
			if (num7 < num)
			{
				list = Swap(list, num8, num9);
			}
			else if (num7 < num2)
			{
				for (int i = 0; i < tomutate.Count; i++)
				{
					if (i != num8)
					{
						if (i == num9)
						{
							list.Add(tomutate[num8]);
						}
						list.Add(tomutate[i]);
					}
				}
			}
			else if (num7 < num3)
			{
				list = new List<NE2GroupNEW>(tomutate);
			}
			else if (num7 < num4)
			{
				list = new List<NE2GroupNEW>(tomutate);
				SortArea(list);
			}
			else if (num7 < num5)
			{
				list = JoinAll(tomutate);
			}
			else if (num7 < num6)
			{
				if (tomutate[num8].Parts.Count > 1)
				{
					if (rnd.NextDouble() > 0.4)
					{
						Cluster(list, num8);
					}
					else
					{
						// Splitting a pair puts two single entries in place of each pair entry,
						// keeping the part count.
						NE2GroupNEW item = new NE2GroupNEW(tomutate[num8].Parts[0], Tools);
						for (int j = 0; j < tomutate.Count; j++)
						{
							if (tomutate[j] == tomutate[num8])
							{
								list.Add(item);
								list.Add(item);
								continue;
							}
							list.Add(tomutate[j]);
						}
					}
				}
				else
				{
					Cluster(list, num8);
				}
			}
			return list;
		}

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
					// Gathers every later entry that is the same group object right after its
					// first occurrence, keeping the order of first appearances.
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

		private List<NE2GroupNEW> Swap(List<NE2GroupNEW> tonest, int sel, int sel2)
		{
			tonest = new List<NE2GroupNEW>(tomutate);
			NE2GroupNEW value = tonest[sel];
			tonest[sel] = tonest[sel2];
			tonest[sel2] = value;
			return tonest;
		}

		private void Cluster(List<NE2GroupNEW> tonest, int sel)
		{
			NE2Part a = tomutate[sel].Parts[0];
			PairType type = CalcType();
			Matrix2d matrix2d = ((!(rnd.NextDouble() > 0.9)) ? Matrix2d.CreateRotation(Math.PI) : new Matrix2d());
			if (a.Rotation == 1)
			{
				matrix2d = new Matrix2d();
			}
			if (a.Mirror && rnd.NextDouble() > 0.8)
			{
				matrix2d *= Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1.0, 0.0));
			}
			Matrix2d matrix2d2 = ((rnd.NextDouble() > 0.8) ? Matrix2d.CreateRotation(a.AlignAngle) : new Matrix2d());
			matrix2d = matrix2d2 * matrix2d;
			List<NE2GroupNEW> list = new List<NE2GroupNEW>();
			List<NE2GroupNEW> list2 = new List<NE2GroupNEW>();
			List<NE2GroupNEW> list3 = new List<NE2GroupNEW>();
			// Entries sharing the selected group are pulled out and put back as a block at the
			// selected index, between those that came before and after it.
			for (int i = 0; i < tomutate.Count; i++)
			{
				if (tomutate[i] == tomutate[sel])
				{
					list3.Add(tomutate[i]);
				}
				else if (i < sel)
				{
					list.Add(tomutate[i]);
				}
				else
				{
					list2.Add(tomutate[i]);
				}
			}
			NE2GroupNEW item = new NE2GroupNEW(a, a, Tools, type, matrix2d2, matrix2d);
			// With single entries, every two become one pair; an odd one stays single, e.g. 5
			// entries give 2 pairs plus 1 single.
			int num = list3.Count / 2;
			foreach (NE2GroupNEW item2 in list)
			{
				tonest.Add(item2);
			}
			if (tomutate[sel].Parts.Count > 1)
			{
				for (int j = 0; j < list3.Count; j++)
				{
					tonest.Add(item);
				}
			}
			else
			{
				for (int k = 0; k < num; k++)
				{
					tonest.Add(item);
				}
				if (num * 2 < list3.Count)
				{
					tonest.Add(tomutate[sel]);
				}
			}
			foreach (NE2GroupNEW item3 in list2)
			{
				tonest.Add(item3);
			}
		}

		/// <summary>
		/// Weighted choice over 210: MinBox 40, MaxOverlap 30, MinLength 10, CGDist 10, X 5, Y 5,
		/// MinWaste 60, Staggered 0, so Staggered is never chosen.
		/// </summary>
		private PairType CalcType()
		{
			int num = 40;
			int num2 = num + 30;
			int num3 = num2 + 10;
			int num4 = num3 + 10;
			int num5 = num4 + 5;
			int num6 = num5 + 5;
			int num7 = num6 + 60;
			int num8 = num7;
			int num9 = rnd.Next(num8);
			PairType result = PairType.MinBox;
			if (num9 < num)
			{
				result = PairType.MinBox;
			}
			else if (num9 < num2)
			{
				result = PairType.MaxOverlap;
			}
			else if (num9 < num3)
			{
				result = PairType.MinLength;
			}
			else if (num9 < num4)
			{
				result = PairType.CGDist;
			}
			else if (num9 < num5)
			{
				result = PairType.X;
			}
			else if (num9 < num6)
			{
				result = PairType.Y;
			}
			else if (num9 < num7)
			{
				result = PairType.MinWaste;
			}
			else if (num9 < num8)
			{
				result = PairType.Staggered;
			}
			return result;
		}

		private NE2SheetResult NestSheet(int sheetidx, SheetInfo sheet, ref List<NE2GroupNEW> n, ref List<NE2GroupNEW> nf)
		{
			NE2SheetResult nE2SheetResult = new NE2SheetResult(sheetidx, sheet.area, new Extents2d(sheet.Original), sheet.mat, 0);
			int num = 0;
			double num2 = 0.0;
			foreach (NE2GroupNEW item in n)
			{
				if (item.Priority > num)
				{
					num = item.Priority;
				}
				item.ResetLastRow();
				num2 += item.NestArea;
			}
			// Keeps the tool-count loop below from running zero times.
			if (Tools.MaxQty < Tools.MinQty)
			{
				Tools.MaxQty = Tools.MinQty;
			}
			double num3 = num2 / sheet.Original.Width;
			List<NE2GroupNEW> list = new List<NE2GroupNEW>();
			// Tries tool counts from largest to smallest and priority levels from 0 upward; only
			// groups failing at the largest count are returned as unplaced.
			for (int num4 = Tools.MaxQty; num4 >= Tools.MinQty; num4--)
			{
				for (int i = 0; i <= num; i++)
				{
					for (int j = 0; j < n.Count; j++)
					{
						NE2GroupNEW nE2GroupNEW = n[j];
						if (nE2GroupNEW.Priority != i || nE2GroupNEW.MinQty(num4) < num4)
						{
							continue;
						}
						bool flag = NestGroup(nE2GroupNEW, sheet, nE2SheetResult, num4 - 1, j);
						if (num4 == Tools.MaxQty && !flag)
						{
							list.Add(nE2GroupNEW);
						}
					}
				}
			}
			n = list;
			// Subtracts the part spacing so the trailing gap after the last row is not counted in
			// the used length.
			nE2SheetResult.SetHeight(sheet.grid.NestedLength - PartDistance);
			nE2SheetResult.RegisterGrid(sheet.grid);
			return nE2SheetResult;
		}

		private bool NestGroup(NE2GroupNEW g, SheetInfo sheet, NE2SheetResult res, int headidx, int boxidx = -1)
		{
			double num = 1E-06;
			int num2 = -1;
			Point2d point = default(Point2d);
			double num3 = double.MaxValue;
			for (int i = 0; i < g.VariantCount(headidx); i++)
			{
				SpanGrid2 grid = g.Variant(i, headidx).Grid;
				// Among variants that fit, keeps the one whose centroid sits lowest, breaking ties
				// within 1e-6 by the smaller x.
				if (!sheet.grid.BLF(grid, out var center))
				{
					continue;
				}
				double num4 = center.y + grid.Centroid.y;
				if (num2 < 0 || num4 < num3 - num || (Calc.Equals(num4, num3, num) && center.x < point.x))
				{
					num2 = i;
					point = center;
					num3 = num4;
				}
			}
			if (num2 >= 0)
			{
				NE2Variant nE2Variant = g.Variant(num2, headidx);
				Vector2d vector2d = sheet.grid.Stamp(nE2Variant.Grid, point, Exact, boxidx);
				Matrix2d trans = Matrix2d.CreateTranslation(vector2d.x, vector2d.y);
				bool flag = nE2Variant.Parts.Count > 1;
				for (int j = 0; j < nE2Variant.Parts.Count; j++)
				{
					nE2Variant.Parts[j].NestedQty += nE2Variant.Tools;
					res.Add(nE2Variant.Parts[j], nE2Variant.Trans[j] * trans * sheet.mat, filler: false, nE2Variant.Tools, nE2Variant.ToolDist, Tools.Direction, flag);
				}
				return true;
			}
			return false;
		}
	}
}
