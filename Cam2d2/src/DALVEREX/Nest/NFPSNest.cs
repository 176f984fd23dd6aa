/*
 * Places groups of parts onto one or more sheets through occupancy grids, and improves the order
 * in which they are placed by random mutation, with a tabu cache of orders already tried. Callers
 * register groups and fillers with Add and AddFiller and sheets with AddSheet. Set Corner and
 * Direction first, because AddSheet applies the SheetTransform current at that moment. Mutate or a
 * MutateSort method then fills mut from tonest, and Nest places mut followed by the fillers sheet
 * by sheet. RegisterBest, SetBestMut and UpdateParent carry a good order back into tonest as the
 * next parent. Each placement is stamped into a sheet's grid, so every run first calls Reset on
 * the sheet.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Nest2;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Windows.Forms;
using ad;


namespace DALVEREX.Nest
{
    public class NFPSNest
    {
        /// <summary>
        /// Polled after each placement attempt; when it returns true, NestOnSheet returns null, and
        /// so do Nest and the current round of FindBestSheet.
        /// </summary>
        public NFPSProgress StopNest;
        /// <summary>
        /// Per-sheet state: grid is the working occupancy that placements are stamped into, and
        /// original_grid is the untouched copy holding the sheet and its obstacles.
        /// </summary>
        internal class SheetInfo
        {
            public Extents2d Extents;
            public Extents2d Original;
            /// <summary>
            /// Handed to each NFPSSheetResult; AddSheet passes the inverse of the translation that
            /// moved the sheet's extents to the origin.
            /// </summary>
            public Matrix2d mat;
            public double area;
            public bool rect;
            public double besth;
            public SpanGrid2 grid, original_grid;
            public Region2d sheet;

            /// <summary>
            /// Replaces the working grid with a copy of original_grid, dropping every part stamped
            /// by an earlier run while keeping the obstacles.
            /// </summary>
            public void Reset()
            {
                grid = new SpanGrid2(original_grid);
            }

            public string name = "-";
            public SheetInfo(Region2d sheet, Matrix2d mat,
                             Extents2d original,
                             double area,
                             bool rect, string name, double gridsize, List<Region2d> obstacles)
            {
                this.sheet = new Region2d(sheet);
                this.Extents = sheet.Extents;
                this.mat = mat;
                this.area = area;
                this.rect = rect;
                this.Original = new Extents2d(original);
                this.besth = Extents.Height;
                this.name = name;

                // Obstacles are inserted before original_grid is copied, so Reset restores them
                // along with the sheet outline.
                grid = SpanGrid2.Create(sheet, gridsize, true);
                foreach (Region2d obs in obstacles)
                {
                    grid.Insert(new Region2d(obs));
                }
                original_grid = new SpanGrid2(grid);
            }
        }
        /// <summary>
        /// Index of the sheet being filled; NestOnSheet sets it, and Nest and PlacePart read it.
        /// </summary>
        int sheetidx = 0;
        public NestR11Settings settings;
        public NestR11Optimizer optimizer;
        /// <summary>
        /// Highest extents top among the non-filler parts placed on the current sheet; reset to 0
        /// per sheet, and the sheet height reported is Top - PartDistance.
        /// </summary>
        public double Top;
        double PartDistance;
        /// <summary>
        /// True while fillers are placed; filler placements do not raise Top and are flagged as
        /// fillers in the result.
        /// </summary>
        bool filler;

        NFPSTabuCache tabu;
        /// <summary>
        /// Order chosen by SetBestMut; UpdateParent copies it into tonest and then clears it.
        /// </summary>
        List<NFPSGroup> bestmut;
        /// <summary>
        /// Sum of Area*qty over both regular groups and fillers; it is the denominator in
        /// SelectGroup and FreeSort.
        /// </summary>
        public double totarea;
        /// <summary>
        /// Sum of Tools*qty over regular groups only; fillers do not count.
        /// </summary>
        int totalparts;
        double besth;
        List<NFPSVariant> result = new List<NFPSVariant>();
        private StartCorner corner
            ;
        private NestDirection direction;
        public StartCorner Corner
        {
            get { return corner; }
            set { corner = value; UpdateSheetTransforms(); }
        }

        public NestDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
                UpdateSheetTransforms();
            }
        }

        Extents2d sheet = new Extents2d();
        public double stepy = 1;
        public Random rnd = new Random();

        public int RandomSeed = -1;
        /// <summary>
        /// Each distinct group once; SplitGroup indexes this list by a part's Idx, so the k-th
        /// group added is what replaces part k.
        /// </summary>
        List<NFPSGroup> groups = new List<NFPSGroup>();
        /// <summary>
        /// Parent order with one entry per copy; mutations work on copies of it.
        /// </summary>
        List<NFPSGroup> tonest = new List<NFPSGroup>();
        List<NFPSGroup> fillers = new List<NFPSGroup>();
        List<NFPSGroup> best = new List<NFPSGroup>();
        List<NFPSGroup> mut = new List<NFPSGroup>();
        List<SheetInfo> Sheets = new List<SheetInfo>();
        public ToolSetup Tools = new ToolSetup();
        /// <summary>
        /// Maps the chosen start corner and direction onto the frame the grids are filled in; for
        /// example BottomRight with Horizontal mirrors x, so the right edge becomes the left.
        /// BottomLeft with Horizontal matches no branch and keeps the default matrix.
        /// </summary>
        public Matrix2d SheetTransform = new Matrix2d();
        public Matrix2d SheetTransformInverse = new Matrix2d();

        public double GridSize = 1;
        public NFPSNest(NestR11Settings settings, NestR11Optimizer optimizer, double partdist, double gridsize, int seed = -1)
        {
            GridSize = gridsize;
            // The static is shared, so constructing a nester changes the grid size for every
            // NFPSGroup.
            NFPSGroup.GridSize = gridsize;
            if (seed != -1)
            {
                RandomSeed = seed;
            }
            else
            {
                // A seed of -1 means derive one from the clock; the remainder is below
                // int.MaxValue, so it always fits in int and is never negative.
                RandomSeed = (int)(DateTime.Now.Ticks % int.MaxValue);
            }
            rnd = new Random(RandomSeed);
            this.settings = settings; this.optimizer = optimizer;
            PartDistance = partdist;
            tabu = new NFPSTabuCache(settings.Tabu);
        }

        /// <summary>
        /// Rebuilds the transform from scratch on every Corner or Direction change, and stores the
        /// inverse for mapping results back.
        /// </summary>
        void UpdateSheetTransforms()
        {
            SheetTransform = new Matrix2d();
            if (Corner == StartCorner.BottomLeft && Direction == NestDirection.Vertical)
            {
                SheetTransform = Matrix2d.CreateRotation(Calc.halfpi) * Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.BottomRight && Direction == NestDirection.Horizontal)
            {
                SheetTransform = Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.BottomRight && Direction == NestDirection.Vertical)
            {
                SheetTransform = Matrix2d.CreateRotation(-Calc.halfpi);
            }
            else if (Corner == StartCorner.TopRight && Direction == NestDirection.Horizontal)
            {
                SheetTransform = Matrix2d.CreateRotation(Calc.pi);
            }
            else if (Corner == StartCorner.TopRight && Direction == NestDirection.Vertical)
            {
                SheetTransform = Matrix2d.CreateRotation(-Calc.halfpi) * Matrix2d.CreateScaling(-1, 1);
            }
            else if (Corner == StartCorner.TopLeft && Direction == NestDirection.Horizontal)
            {
                SheetTransform = Matrix2d.CreateScaling(1, -1);
            }
            else if (Corner == StartCorner.TopLeft && Direction == NestDirection.Vertical)
            {
                SheetTransform = Matrix2d.CreateRotation(Calc.halfpi);
            }

            SheetTransformInverse = SheetTransform.Inverse;

        }
        /// <summary>
        /// The group goes once into groups and qty times into tonest; with qty 0 it is registered
        /// but has no copies to place.
        /// </summary>
        public void Add(NFPSGroup g, int qty)
        {
            groups.Add(g);
            for (int i = 0; i < qty; ++i)
                tonest.Add(g);
            totarea += (g.Area) * qty;
            totalparts += g.Tools * qty;
        }

        /// <summary>
        /// Fillers stay out of groups and totalparts but still add to totarea, which lowers every
        /// group's selection ratio.
        /// </summary>
        public void AddFiller(NFPSGroup g, int qty)
        {
            for (int i = 0; i < qty; ++i)
                fillers.Add(g);
            totarea += (g.Area) * qty;
        }


        /// <summary>
        /// Add sheet.
        /// </summary>
        /// <param name="name">Name of sheet.</param>
        /// <param name="s">Transformed, translated and inverse</param>
        /// <param name="original">Original sheet region</param>
        /// <param name="obstacles">Obstacles are transformed</param>
        public int AddSheet(string name, Region2d s, Region2d original, List<Region2d> obstacles)
        {
            // Mirroring and area are read before transforming, because the transform changes
            // orientation and the original area is what the result reports.
            var mirroring = SheetTransform.IsMirroring();
            var area = original.Area;
            original.Transform(SheetTransform);
            var origext = original.Extents;

            s.Transform(SheetTransform);
            // A mirroring transform flips polygon winding, so the winding is reversed back.
            if (mirroring)
                s.ReversePolys();

            var ext = s.Extents;
            // Moves the extents' bottom-left corner to the origin; for example, extents starting
            // at (200, 50) are shifted by (-200, -50). m.Inverse is stored as the sheet's matrix.
            var m = Matrix2d.CreateTranslation(-ext.Left, -ext.Bottom);
            s.Transform(m);
            ext = s.Extents;
            // A sheet is rectangular when its region area equals its extents area: a 100×50
            // rectangle gives 5000 both ways, while an L shape gives less.
            var rectish = Calc.Equals(ext.Area, s.Area);
            // The region passed to SheetInfo is the reversed sheet outline plus an enclosing
            // rectangle 1 unit larger on each side.
            s.ReversePolys();
            var offsetext = (s.Extents as Extents2d);
            offsetext.Offset(1);
            s.Add(offsetext.ToPoly());


            List<Region2d> obs = new List<Region2d>();
            foreach (var observ in obstacles)
            {
                var ob = new Region2d(observ);
                // Obstacles get the same transform and translation as the sheet, and only those
                // whose extents touch the enlarged box are kept.
                ob.Transform(SheetTransform * m);
                if (mirroring)
                {
                    ob.ReversePolys();
                }
                if (ob.Extents.Overlaps(offsetext))
                    obs.Add(ob);
            }
            SheetInfo si = new SheetInfo(s, m.Inverse, origext, area, rectish, name, GridSize, obs);
            Sheets.Add(si);
            // The index is into Sheets as it stands now; FindBestSheet rebuilds Sheets in a new
            // order.
            return Sheets.Count - 1;

        }
        public void Sort()
        {
            // Largest area first.
            tonest.Sort((a, b) => b.Area.CompareTo(a.Area));
        }

        public void ClearTabuList()
        {
            tabu.Clear();
        }

        public void SetBestMut()
        {
            // Stores a reference, not a copy: MutateSort methods clear and refill mut in place, so
            // calling one before UpdateParent changes bestmut too. Mutate assigns a new list and
            // leaves it alone.
            bestmut = mut;
        }
        public void UpdateParent()
        {
            if (bestmut != null)
            {
                tonest.Clear();
                tonest.AddRange(bestmut);
            }
            // Cleared, so a second UpdateParent without a new SetBestMut leaves tonest unchanged.
            bestmut = null;
        }

        /// <summary>
        /// Keeps a copy of the order that produced res and records the height each sheet reached.
        /// </summary>
        public void RegisterBest(NFPSTotalResult res)
        {
            best.Clear();
            best.AddRange(mut);
            foreach (var r in res.Res)
            {
                Sheets[r.Idx].besth = r.Height;
            }
        }
        /// <summary>
        /// Greedily reorders the sheets. Each round nests the parts still unplaced on every
        /// remaining sheet, keeps the best result and removes that sheet from the pool. The parts
        /// it left over become the input for the next round. Steps is halved while this runs and
        /// restored at the end. With preferrest, a non-rectangular sheet replaces a rectangular
        /// one, and a rectangular one never replaces a non-rectangular one. With three sheets,
        /// three rounds pick them and a fourth finds none left. If StopNest fires, only the sheets
        /// already picked remain.
        /// </summary>
        public void FindBestSheet(bool preferrest)
        {
            if (Sheets.Count <= 1)
                return;
            // Trial runs use the area-sorted order rather than the current mutation.
            MutateSortArea();
            var steps = settings.Steps;
            settings.Steps /= 2;
            var ltonest = new List<NFPSGroup>();
            var lmut = new List<NFPSGroup>(mut);
            var lSheets = new List<SheetInfo>();
            var SheetIndices = new List<int>();
            for (int i = 0; i < Sheets.Count; ++i)
                SheetIndices.Add(i);
            while (true)
            {
                NFPSSheetResult besttres = null;
                List<NFPSGroup> lbest = null;
                int besti = -1;
                for (int i = 0; i < SheetIndices.Count; ++i)
                {
                    var ilmut = new List<NFPSGroup>(lmut);
                    Sheets[SheetIndices[i]].Reset();
                    var tres = NestOnSheet(SheetIndices[i], ref ilmut, ref ltonest);
                    if (tres != null)
                    {
                        var repl = false;
                        if (besttres == null || tres.CompareTo(besttres) < 0)
                        {
                            repl = true;
                        }
                        if (tres != null && besttres != null && preferrest)
                        {
                            if (!Sheets[tres.Idx].rect && Sheets[besttres.Idx].rect)
                            { repl = true; }
                            else if (Sheets[tres.Idx].rect && !Sheets[besttres.Idx].rect)
                                repl = false;
                        }
                        // && binds tighter than ||, so the first result of a round is always taken
                        // and later ones only when repl is set.
                        if (tres != null && besttres == null || repl)
                        {
                            besttres = tres;
                            lbest = ilmut;
                            besti = SheetIndices[i];
                        }
                    }
                }
                if (besttres == null)
                    break;
                lmut = lbest;
                lSheets.Add(Sheets[besti]);
                SheetIndices.Remove(besti);
            }
            settings.Steps = steps;
            Sheets = lSheets;
        }
        /// <summary>
        /// Works on copies of mut and fillers so they survive the run. Each sheet gets the parts
        /// the previous one left over, sheets with nothing placed are not added, and the loop ends
        /// once no regular parts remain, even if fillers are left. Returns null on stop.
        /// </summary>
        public NFPSTotalResult Nest()
        {
            NFPSTotalResult tot = new NFPSTotalResult(totalparts);
            var lmut = new List<NFPSGroup>(mut);
            var lmutf = new List<NFPSGroup>(fillers);
            for (int i = 0; i < Sheets.Count; ++i)
            {
                Sheets[i].Reset();
                NFPSSheetResult res = NestOnSheet(i, ref lmut, ref lmutf);
                if (res == null) return null;
                if (res.Count > 0)
                    tot.Add(res);
                if (lmut.Count <= 0) break;
            }
            return tot;
        }

        /// <summary>
        /// Places groups from the highest tool count down to MinQty, within each count by priority
        /// from 0 upward, and otherwise in list order; fillers follow by tool count only. Groups
        /// whose Tools fall outside that range, or whose Priority is negative, are neither placed
        /// nor kept in the returned lists. On return, n and nf hold what did not fit.
        /// </summary>
        private NFPSSheetResult NestOnSheet(int idx, ref List<NFPSGroup> n, ref List<NFPSGroup> nf)
        {
            var notplaced = new List<NFPSGroup>();
            var fillsnotplaced = new List<NFPSGroup>();
            sheetidx = idx;
            sheet = Sheets[sheetidx].Extents;
            besth = Sheets[sheetidx].besth;
            NFPSSheetResult t = new NFPSSheetResult(sheetidx, Sheets[sheetidx].area, new Extents2d(Sheets[sheetidx].Original), Sheets[sheetidx].mat, totalparts);

            Top = 0;
            int maxpri = 0;
            foreach (var nn in n)
            {
                if (nn.Priority > maxpri)
                    maxpri = nn.Priority;
                // Placement state kept from the previous sheet is cleared before starting.
                nn.ResetLastPos();
            }
            if (Tools.MaxQty < Tools.MinQty)
                Tools.MaxQty = Tools.MinQty;
            filler = false;
            for (int tools = Tools.MaxQty; tools >= Tools.MinQty; --tools)
            {
                for (int pri = 0; pri <= maxpri; ++pri)
                    foreach (var m in n)
                    {
                        if (m.Tools == tools)
                        {
                            if (m.Priority == pri)
                            {
                                var b = Nest(m, t);
                                if (!b)
                                    notplaced.Add(m);
                            }
                            if (StopNest != null && StopNest())
                            {
                                return null;
                            }
                            // Lets the UI process messages between placements, which is how a stop
                            // request can reach StopNest.
                            Application.DoEvents();
                        }
                    }
            }
            filler = true;
            foreach (var m in nf)
                m.ResetLastPos();
            for (int tools = Tools.MaxQty; tools >= Tools.MinQty; --tools)
            {
                foreach (var m in nf)
                {
                    if (m.Tools == tools)
                    {
                        var b = Nest(m, t);
                        if (!b)
                            fillsnotplaced.Add(m);
                        if (StopNest != null && StopNest())
                        {
                            return null;
                        }
                        Application.DoEvents();
                    }
                }
            }
            n = notplaced;
            nf = fillsnotplaced;
            t.SetHeight(Top - PartDistance);
            return t;
        }

        /// <summary>
        /// Tries every variant. For each, the grid's BLF call finds a position p, and the candidate
        /// is scored by p.y + g.CGH(i). The lowest score wins, and near-equal scores go to the
        /// smaller x. For example, variant 0 at y 10 with CGH 5 scores 15 and variant 1 at y 8 with
        /// CGH 8 scores 16, so variant 0 is placed.
        /// </summary>
        private bool Nest(NFPSGroup g, NFPSSheetResult res)
        {
            var index = -1;
            var pos = new Point2d();
            var top = 0.0;
            for (int i = 0; i < g.Variants; ++i)
            {
                if (Sheets[sheetidx].grid.BLF(g.grids[i], out Point2d p))
                {
                    var ctop = p.y + g.CGH(i);
                    if (index < 0 || (ctop < top || (Calc.Equals(ctop, top) && p.x < pos.x)))
                    {
                        index = i;
                        pos = p;
                        top = ctop;
                    }
                }
            }
            if (index >= 0)
            {
                PlacePart(g, index, pos, res);
                return true;
            }
            return false;
        }
        private void PlacePart(NFPSGroup g, int idx, Point2d pos, NFPSSheetResult res)
        {
            // Stamp marks the grid as occupied and returns the offset that every region of the
            // chosen variant is moved to.
            var offset = Sheets[sheetidx].grid.Stamp(g.grids[idx], pos, false);
            var rots = g.GetVariants(idx);
            for (int yy = 0; yy < rots.Count; ++yy)
            {
                var nf = rots[yy];
                nf.MoveTo(new Point2d(offset.x, offset.y));
                if (!filler)
                {
                    var ctop = nf.Extents.Top;
                    if (ctop > Top)
                        Top = ctop;
                }
                // Every entry with one tool or fewer is added, while an entry with more tools is
                // added only when it comes first.
                if (nf.tools <= 1 || yy == 0)
                    res.Add(nf, filler);
            }
        }

        public static NFPSGroup Group(NFPSPart p1, int rot1, NFPSPart p2, int rot2, PairType type)
        {

            var e1 = p1.Extents[rot1];
            var e2 = p2.Extents[rot2];
            Point2d pr = null;
            switch (type)
            {
                case PairType.CGDist:
                    var cgdist = new PairCompareCGDist(e1, e2, Point2d.Origo, Point2d.Origo, p1.area, p2.area);
                    break;
                case PairType.MaxOverlap:
                    var maxoverlap = new PairCompareMaxOverlap(e1, e2, Point2d.Origo, Point2d.Origo, p1.area, p2.area);
                    break;
                case PairType.MinBox:
                    var minbox = new PairCompareMinBox(e1, e2, Point2d.Origo, Point2d.Origo, p1.area, p2.area);
                    break;
                case PairType.MinLength:
                    var minlength = new PairCompareMinLength(e1, e2, Point2d.Origo, Point2d.Origo, p1.area, p2.area);
                    break;
                case PairType.X:
                case PairType.Y:
                    break;

                default:
                    var minbox2 = new PairCompareMinBox(e1, e2, Point2d.Origo, Point2d.Origo, p1.area, p2.area);
                    break;
            }
            if (pr == null)
                return null;
            CombinedCG(Point2d.Origo, p1.area, pr, p2.area);
            var pr1 = new NFPSGroup();

            return pr1;

        }

        /// <summary>
        /// Area-weighted centre of two points: it lies at dist*a2/(a1+a2) from cg1. With a1=1, a2=3
        /// and dist 4, that is 3 units along, three quarters of the way to cg2. Points closer than
        /// 1e-6 return a copy of cg1.
        /// </summary>
        private static Point2d CombinedCG(Point2d cg1, double a1, Point2d cg2, double a2)
        {
            var l = new Line2d(cg1, cg2);
            var dist = l.Length;
            if (dist <= 1e-6)
            {
                return new Point2d(cg1);
            }
            var d = dist * a2 / (a1 + a2);
            return l.Eval(d / dist);
        }
        public void Mutate()
        {
            // Assigns a new list, leaving tonest unchanged.
            mut = Mutate(tonest);
        }

        public void MutateSortArea()
        {
            mut.Clear();
            mut.AddRange(tonest);
            mut.Sort((a, b) => b.Area.CompareTo(a.Area));
        }

        public void MutateSortLength()
        {
            mut.Clear();
            mut.AddRange(tonest);
            mut.Sort((a, b) => b.Length.CompareTo(a.Length));
        }

        /// <summary>
        /// Mutations accumulate across retries on the same list until its order hash is not in the
        /// tabu cache. After 200 hits, the last order is returned without being recorded.
        /// </summary>
        private List<NFPSGroup> Mutate(List<NFPSGroup> n)
        {
            List<NFPSGroup> res = new List<NFPSGroup>();
            res.AddRange(n);

            if (n.Count < 2)
                return res;

            for (int retry = 0; retry < 200; ++retry)
            {
                Mutate2(res);
                var h = TabuString(res).GetHashCode();
                if (!tabu.Contains(h))
                {
                    tabu.Add(h);
                    break;
                }
            }
            return res;
        }
        /// <summary>
        /// Picks one operation by roulette over the optimizer weights. With Swap1=10, Swap2=5 and
        /// all others 0, swapn is 15, so sel 0–9 does one swap and 10–14 does two. If every weight
        /// is 0, rnd.Next(0) gives 0, no branch matches and the list is left unchanged.
        /// </summary>
        private void Mutate2(List<NFPSGroup> res)
        {
            var act = 0;
            var swap1 = act + optimizer.Swap1;
            var swap2 = swap1 + optimizer.Swap2;
            var swap3 = swap2 + optimizer.Swap3;
            var swap4 = swap3 + optimizer.Swap4;
            var pair = swap4 + optimizer.Pair;
            var split = pair + optimizer.Split;
            var join = split + optimizer.Join;
            var sort = join + optimizer.Sort;

            var swapn = sort + optimizer.Swapn;

            var sel = rnd.Next(swapn);

            if (sel < swap1) { FreeSwap(res); return; }
            if (sel < swap2) { FreeSwap(res); FreeSwap(res); return; }
            if (sel < swap3) { FreeSwap(res); FreeSwap(res); FreeSwap(res); return; }
            if (sel < swap4) { FreeSwap(res); FreeSwap(res); FreeSwap(res); FreeSwap(res); return; }
            if (sel < pair) { Pair(res); return; }
            if (sel < split) { SplitGroup(res); return; }
            if (sel < join) { JoinAll(res); return; }
            if (sel < sort) { FreeSort(res, 0.7 + rnd.NextDouble() * 0.3); return; }

            if (sel < swapn)
            {
                // The last branch makes up to Count-1 uniform swaps, not area-weighted ones.
                var sw = rnd.Next(res.Count);
                for (int i = 0; i < sw; ++i)
                {
                    FreeSwap(res, false);
                }
            }
        }

        /// <summary>
        /// Joins each group's TabuString in list order, so two orders of the same groups give
        /// different keys.
        /// </summary>
        string TabuString(List<NFPSGroup> res)
        {
            var sb = new StringBuilder();
            foreach (var g in res)
            {
                sb.Append(g.TabuString);
            }

            return sb.ToString();
        }
        void FreeSort(List<NFPSGroup> n, double e)
        {
            // Maps e from [0,1] to [0.5,1]; the caller's range 0.7–1.0 becomes 0.85–1.0.
            e = 0.5 + e * 0.5;
            List<Pair<int, double>> dd = new List<Pair<int, double>>();
            for (int i = 0; i < n.Count; ++i)
            {
                var d = Calc.Bias(e, rnd.NextDouble());
                // Only an input e of 0 reaches 0.5, giving a purely random key; otherwise the key
                // is the area share times the biased random, so large groups tend to sort first.
                if (e == 0.5)
                { dd.Add(new Pair<int, double>(i, d)); }
                else
                    dd.Add(new Pair<int, double>(i, (n[i].Area / totarea) * d));
            }

            dd.Sort((p1, p2) => p2.Second.CompareTo(p1.Second));
            var o = new List<NFPSGroup>(n);
            n.Clear();
            foreach (var d in dd)
            {
                n.Add(o[d.First]);
            }
        }
        /// <summary>
        /// Gathers all copies of each group at its first occurrence and keeps the order of first
        /// appearance: A B A C B becomes A A B B C.
        /// </summary>
        void JoinAll(List<NFPSGroup> n)
        {
            var o = new List<NFPSGroup>(n);
            var set = new Set<NFPSGroup>();
            n.Clear();
            for (int i = 0; i < o.Count; ++i)
            {
                var inner = o[i];
                if (!set.Contains(inner))
                {
                    set.Add(inner);
                    for (int j = i; j < o.Count; ++j)
                    {
                        if (o[j] == inner)
                            n.Add(o[j]);
                    }
                }
            }
        }
        /// <summary>
        /// Chooses a random paired single-tool group and replaces each of its copies by the groups
        /// of its parts. Returns false, leaving n unchanged, when there is none.
        /// </summary>
        bool SplitGroup(List<NFPSGroup> n)
        {

            NFPSGroup pair = null;

            var o = new List<NFPSGroup>(n);
            var paired = new List<NFPSGroup>();
            foreach (var x in o)
            {
                if (x.Paired && x.Tools == 1)
                    paired.Add(x);
            }
            if (paired.Count <= 0)
                return false;
            n.Clear();
            pair = paired[rnd.Next(paired.Count)];

            foreach (var x in o)
            {
                if (pair != null && x == pair)
                {
                    foreach (var xx in x.Parts)
                    {
                        n.Add(groups[xx.Idx]);
                    }
                    continue;
                }
                n.Add(x);
            }
            return true;
        }
        bool Pair(List<NFPSGroup> n)
        {
            if (n == null || n.Count <= 0)
            {
                MessageBox.Show(ajm.jvu());
            }

            // Up to 20 area-weighted draws look for a single-tool group.
            var idx = SelectGroup(n);
            var found = false;
            for (int i = 0; i < 20; ++i)
            {
                if (n[idx].Tools > 1)
                    idx = SelectGroup(n);
                else
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                return false;
            var a = new List<NFPSGroup>();
            var b = new List<NFPSGroup>();
            foreach (var x in n)
            {
                if (x == n[idx])
                {
                    a.Add(x);
                }
                else
                {
                    b.Add(x);
                }
            }
            var paired = a[0].Paired;
            // An unpaired group needs at least 4 copies. Its copies become Count/2 pairs plus one
            // single when the count is odd, so 5 copies give 2 pairs and 1 single. An already
            // paired group is replaced copy for copy by a new pair built from its first part.
            if (!paired && a.Count < 4)
                return false;
            var paird = CreatePair(a[0].Parts[0]);
            if (paird == null)
                return false;
            var loops = (int)(a.Count * 0.5);
            if (paired)
                loops = a.Count;
            n.Clear();
            // The new block goes at a random position among the other groups; with no others,
            // Next(0) gives 0.
            idx = rnd.Next(b.Count);
            for (int i = 0; i < idx; ++i)
            {
                n.Add(b[i]);
            }
            for (int i = 0; i < loops; ++i)
                n.Add(paird);
            if (!paired)
                if (loops * 2 < a.Count)
                    n.Add(a[0]);

            for (int i = idx; i < b.Count; ++i)
            {
                n.Add(b[i]);
            }
            return true;
        }

        /// <summary>
        /// Pair type weights out of 70: MinBox 30, MaxOverlap 20, and MinLength, CGDist, X and Y 5
        /// each.
        /// </summary>
        NFPSGroup CreatePair(NFPSPart p)
        {
            var prob = 0;
            var min_box = prob + 30;
            var max_overlap = min_box + 20;
            var minlength = max_overlap + 5;
            var centergravity = minlength + 5;
            var x = centergravity + 5;
            var y = x + 5;
            var sum = rnd.Next(prob, y);
            PairType type = PairType.MinBox;
            if (sum < min_box) type = PairType.MinBox;
            else if (sum < max_overlap) type = PairType.MaxOverlap;
            else if (sum < minlength) type = PairType.MinLength;
            else if (sum < centergravity) type = PairType.CGDist;
            else if (sum < x) type = PairType.X;
            else if (sum < y) type = PairType.Y;
            var r1 = rnd.Next(p.rots.Count);
            var ar = p.rots[r1].First;
            var am = p.rots[r1].Second;
            // The second rotation is the one turned by pi with the same mirror flag. A random
            // rotation is used instead when there is none, or in about 20% of draws.
            var r2 = p.RotIndexOf(ar + Calc.pi, am);
            if (r2 < 0 || rnd.NextDouble() > 0.8) r2 = rnd.Next(p.rots.Count);
            return new NFPSGroup(p, r1, r2, type);

        }

        /// <summary>
        /// Up to 20 redraws of the second index look for a different group of the same priority, so
        /// swaps never mix priority classes. Returns false without swapping if none is found.
        /// </summary>
        bool FreeSwap(List<NFPSGroup> n, bool group = true)
        {
            var cnt = n.Count;
            var idx1 = group ? SelectGroup(n) : rnd.Next(0, cnt);
            var idx2 = group ? this.SelectGroup(n) : rnd.Next(0, cnt);
            for (int i = 0; i < 20; ++i)
            {
                if (n[idx1] == n[idx2] || (n[idx1].Priority != n[idx2].Priority))
                    idx2 = group ? this.SelectGroup(n) : rnd.Next(0, cnt);
            }
            if (n[idx1] == n[idx2] || (n[idx1].Priority != n[idx2].Priority))
                return false;
            var tmp = n[idx1];
            n[idx1] = n[idx2];
            n[idx2] = tmp;
            return true;
        }

        /// <summary>
        /// Each pass walks the list and accepts index i with probability Area/totarea, repeating
        /// until one is accepted, which favours large and early entries. With totarea 100 and areas
        /// 50, 30, 20, index 0 is taken on the first step half the time.
        /// </summary>
        int SelectGroup(List<NFPSGroup> n)
        {
            while (true)
            {
                for (int i = 0; i < n.Count; ++i)
                {
                    var ratio = n[i].Area / totarea;
                    if (rnd.NextDouble() <= ratio)
                        return i;
                }
            }
        }
    }
}
