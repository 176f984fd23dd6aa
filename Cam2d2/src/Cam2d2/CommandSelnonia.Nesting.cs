/*
 * Provides interactive nesting experiments and export commands for parts placed on a sheet.
 * TestNewNest runs a time-limited search over part orders. Each round, Mutate builds twelve new
 * orders, guided by hot spots and filtered through a tabu cache of order hashes. NestSheet places
 * each order on its own copy of a span grid by calling CGNest. The order with the shortest nested
 * length is kept, and the static grid size NE2Part.GridSize is halved when progress stalls. The
 * other methods export parts to DXF with a CSV list, show pairing and bump results, copy a screen
 * area to the clipboard, print a PMX crossover and lay out circles in a staggered pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Data;
using System.Web;
using System.Diagnostics;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.Nest;
using DALVEREX.DORROTRA.Nest2;
using DALVEREX.DORROTRA.DataExchange;
using DALVEREX.Nest;
using Turtle;

namespace Cam2d2
{
	public partial class CommandSelnonia : IUserCommand
	{
        private void TestNewNest()
        {
            var parts = CamAPI.SelectParts();
            LinkListNode<Entity> sheetent;
            CoreAPI.SelectEntity(out sheetent, "Välj PLÅT", null);
            Extents2d sheet = sheetent.Data.Extents;


            // This value is overwritten from the part sizes before it is used, so the sheet height
            // only matters until then.
            NE2Part.GridSize = sheet.Height / 1000d;
            List<NE2Part> nparts = new List<NE2Part>();
            List<NE2Group> ngroups = new List<NE2Group>();

            List<NE2Group> toNest1 = new List<NE2Group>();
            int ncnt = 0;
            int gcnt = 0;
            double gspace = 0;

            double minlength = double.MaxValue;
            double maxlength = 0;

            // Measures the larger bounding-box side of every selected part after its placement
            // matrix is applied, to size the grid relative to the biggest and smallest part.
            foreach (LinkListNode<Entity> np in parts)
            {
                EntityPart prt = np.Data as EntityPart;
                Geometry2d geom = new Region2d(prt.Part.Part.Original);
                geom.Transform(prt.Matrix);
                Extents2d entx = geom.Extents;
                double cmax = Math.Max(entx.Width,entx.Height);

                if (cmax < minlength)
                {
                    minlength = cmax;
                }
                if (cmax > maxlength)
                {
                    maxlength = cmax;
                }
            }

            // Grid cells are one twentieth of the largest part, and the floor for later refinement
            // is at most a fifth of that. For example, maxlength 400 gives GridSize 20; minlength
            // 50 gives 2.5, which stays under the cap of 4, while minlength 200 would give 10 and
            // be capped to 4.
            double GridSize = maxlength / 20;
            double mingridsize = minlength / 20;
            NE2Part.GridSize = GridSize;
            if (mingridsize > NE2Part.GridSize * 0.2)
            {
                mingridsize = NE2Part.GridSize * 0.2;
            }

            foreach (LinkListNode<Entity> np in parts)
            {
                EntityPart prt = np.Data as EntityPart;

                Region2d g = new Region2d(prt.Part.Part.Original);
                g.Transform(prt.Matrix);

                // r keeps the unmodified transformed outline, while g is rebuilt by CreateGeometry
                // with spacing gspace; NE2Part receives both, and its area comes from the first
                // polygon of g.
                Region2d r = new Region2d(g);
                g = CreateGeometry(g, gspace, 0);

                NE2Part nprt = new NE2Part(r, g, ncnt++, prt.Part.Part.Quantity, g[0].Area, 0, false, new Matrix2d(), 0);
                nparts.Add(nprt);
                NE2Group ng = new NE2Group(nprt,gcnt++);
                
                ngroups.Add(ng);
                // One group is created per part type, but it is enqueued once per unit of
                // quantity, so several list entries can reference the same NE2Group object and
                // share its idx.
                for (int i = 0; i < prt.Part.Part.Quantity; i++)
                {
                    toNest1.Add(ng);
                }
            }

            sheet.Offset(gspace);
            // Sorting by descending area makes the first candidate order place large groups first;
            // later mutations start from this order.
            toNest1.Sort(delegate (NE2Group a, NE2Group b) { return b.Area.CompareTo(a.Area); });
            double minOverAll = double.MaxValue;

            List<LinkListNode<Entity>> bestSheet = new List<LinkListNode<Entity>>();
            List<int> mutationIndexes = new List<int>();
            int unimproved = 0;

            List<NE2Group> bestNest = new List<NE2Group>(toNest1);
            Stopwatch watch = new Stopwatch();
            watch.Start();

            int ntries = 12;
            List<List< NE2Group>> tnes = new List<List<NE2Group>>();
            for (int i = 0; i < ntries; i++)
            {
                tnes.Add(new List<NE2Group>());
            }

            long lastimprovement = watch.ElapsedMilliseconds;

            // The tabu cache stores hashes of order strings, so orders already tried are mostly
            // avoided across rounds until the grid size changes.
            NFPSTabuCache tabu = new NFPSTabuCache(6000);
            int totalruns = 0;
            while (true)
            {
                // DoEvents keeps the drawing responsive while the loop runs, and it is also what
                // lets the Escape and Control checks see key presses; Escape ends the search,
                // leaving the last shown result in the drawing.
                System.Windows.Forms.Application.DoEvents();

                if (CoreAPI.IsEscapeDown())
                {
                    break;
                }

                // A fresh master grid is built each round because NE2Part.GridSize can shrink
                // between rounds; each trial gets its own copy so the parallel placements never
                // share a grid.
                SpanGrid2 sgMaster = SpanGrid2.Create(sheet, NE2Part.GridSize, true);
                List<SpanGrid2> sheets = new List<SpanGrid2>();
                for (int j = 0; j < ntries; j++)
                {
                    // All twelve trials mutate the same current order, so a round explores
                    // neighbours of one order rather than chaining mutations.
                    tnes[j] = Mutate(toNest1, mutationIndexes, rnd,tabu);
                    sheets.Add(new SpanGrid2(sgMaster));
                }

                // The trials run concurrently. Each writes only to its own list and grid, but all
                // of them read the static NE2Part.GridSize, which is changed only outside this
                // call.
                Parallel.For(0, ntries, i =>
                {
                    NestSheet(tnes[i], sheets[i]);
                });
                SpanGrid2 sgBest = null;
                // With <=, a later trial wins a tie. The winner becomes the next current order
                // even when it is worse than the best so far, so the search can move away from a
                // local best; bestNest keeps the best order.
                for (int i = 0; i < ntries; i++)
                {
                    if (sgBest == null || sheets[i].NestedLength <= sgBest.NestedLength)
                    {
                        sgBest = sheets[i];
                        toNest1 = tnes[i];
                    }
                }
                totalruns += ntries;

                // Hot-spot indexes of the winning sheet steer the next round's mutations toward
                // the positions they name.
                mutationIndexes = sgBest.HotSpotIndexes();
                // An improvement must beat the best by more than 0.001 to count; holding Control
                // forces a redraw of the current round's winner even without an improvement.
                if (sgBest.NestedLength < (minOverAll - 0.001) || CoreAPI.IsControlDown() )
                {
                    minOverAll = sgBest.NestedLength;
                    // The previous best display is erased before the new red outline and yellow
                    // hot-spot circles are drawn, so only one result is shown at a time.
                    CoreAPI.CurrentDrawing.EraseEntities(bestSheet);
                    bestSheet.Clear();

                    bestSheet.AddRange(CadAPI.AddRegion(sgBest.region, CadColor.Red));
                    foreach (Circle2d h in sgBest.HotSpot())
                    {
                        bestSheet.Add(CadAPI.AddCircle(h, CadColor.Yellow));
                    }
                    CoreAPI.EchoLine(minOverAll.ToString() + " mm² in " + watch.ElapsedMilliseconds.ToString() + " ms " + totalruns.ToString() + " körningar ");
                    CoreAPI.Redraw();
                    bestNest = new List<NE2Group>(toNest1);

                    unimproved = 0;
                    lastimprovement = watch.ElapsedMilliseconds;

                }
                // The search is capped at 30 seconds of elapsed time, after which the method
                // reports the best length and returns without restoring the best order.
                if (watch.ElapsedMilliseconds > 30000)
                {
                    CoreAPI.EchoLine(minOverAll.ToString() + " mm² in " + watch.ElapsedMilliseconds.ToString() + " ms " + totalruns.ToString() + " körningar ");


                    return;
                }

                unimproved++;
                // After 5 seconds without improvement, the grid is halved if still above the
                // floor. Starting at 20 with a floor of 2.5, it goes to 10, then 5, then 2.5, and
                // stops there because 2.5 is not greater than 2.5.
                if (watch.ElapsedMilliseconds - lastimprovement > 5000 )
                {
                    
                    if (NE2Part.GridSize > mingridsize)
                    {
                        NE2Part.GridSize = NE2Part.GridSize * 0.5;

                        foreach (NE2Group ng in ngroups)
                        {
                            // Every group is re-gridded at the new size, and the search restarts
                            // from the best order with an empty tabu cache, because hashes found
                            // at the coarser grid no longer describe results at this size.
                            ng.ReGrid(NE2Part.GridSize);
                        }
                        CoreAPI.EchoLine("NYTT GRIDSIZE: " + NE2Part.GridSize.ToString() + " i tid: " + watch.ElapsedMilliseconds.ToString());
                        unimproved = 0;
                        lastimprovement = watch.ElapsedMilliseconds;
                        toNest1 = new List<NE2Group>(bestNest);
                        tabu.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Groups are placed strictly in list order, each stamped with its list position; groups
        /// that do not fit are skipped, because the result of CGNest is ignored.
        /// </summary>
        private void NestSheet(List<NE2Group> tonest, SpanGrid2 sheet)
        {
            for (int i = 0; i < tonest.Count; i++)
            {
                CGNest(tonest[i], sheet, i);
            }
        }
        /// <summary>
        /// Tries up to 100 extra mutations to find an order whose hash is not in the tabu cache. If
        /// all of them are tabu, the last one is used anyway. The chosen order's hash is always
        /// recorded.
        /// </summary>
        private List<NE2Group> Mutate(List<NE2Group> bestnest, List<int> mutidx, Random rnd,NFPSTabuCache tabu)
        {
            List<NE2Group> tonest = Mutate2(bestnest, mutidx, rnd);
            for (int n = 0;n < 100;n++)
            {
                // Orders are compared by hash only, so two different orders whose strings hash
                // equally count as the same.
                int h = TabuString(tonest).GetHashCode();
                if (!tabu.Contains(h))
                {
                    break;
                }
                tonest = Mutate2(bestnest, mutidx, rnd);
            }
            tabu.Add(TabuString(tonest).GetHashCode());
            return tonest;
        }
        /// <summary>
        /// Builds a key from group idx values in order, e.g. idx 2, 0, 1 gives "2:0:1:". Swapping
        /// two copies of the same group yields an identical key.
        /// </summary>
        private string TabuString(List<NE2Group> res)
        {
            StringBuilder sb = new StringBuilder();
            foreach(NE2Group ng in res)
            {
                sb.Append(ng.idx.ToString() + ":");
            }
            return sb.ToString();
        }
        private List<NE2Group> Mutate2(List<NE2Group> bestnest, List<int> mutidx, Random rnd)
        {
            List<NE2Group> tonest = new List<NE2Group>();

            // With fewer than two entries no distinct second index exists, so a plain copy is
            // returned.
            if (bestnest.Count < 2)
            {
                return new List<NE2Group>(bestnest);
            }

            // insert random element to another random position

            int i1 = rnd.Next(bestnest.Count);
            // In 80 percent of cases the moved element is taken from the hot-spot indexes, which
            // must be valid positions in bestnest.
            if (mutidx.Count > 0 && rnd.NextDouble() < 0.8)
            {
                i1 = mutidx[rnd.Next(mutidx.Count)];
            }
            int i2 = i1;
            while (i2 == i1)
            {
                i2 = rnd.Next(bestnest.Count);
            }

            // Half of the time, the element at i1 is moved to just before the element at i2,
            // working in the original indexing. For example, [A,B,C,D] with i1=0 and i2=2 gives
            // [B,A,C,D], while i1=3 and i2=1 gives [A,D,B,C]. Otherwise the two elements are
            // swapped.
            if (rnd.NextDouble() < 0.5)
            {
                for (int i = 0; i < bestnest.Count; i++)
                {
                    if (i != i1)
                    {
                        if (i == i2)
                        {
                            tonest.Add(bestnest[i1]);
                        }
                        tonest.Add(bestnest[i]);
                    }
                }
            }
            else
            {
                tonest = new List<NE2Group>(bestnest);
                NE2Group tmp = tonest[i1];
                tonest[i1] = tonest[i2];
                tonest[i2] = tmp;
            }

            return tonest;
        }
        /// <summary>
        /// Tries every rotation or variant of the group and keeps the placement whose centroid ends
        /// lowest, breaking ties treated as equal by Calc.Equals with the smaller x. The chosen
        /// grid is then stamped into the sheet with idx. It returns false when no variant fits,
        /// leaving the sheet unchanged.
        /// </summary>
        private bool CGNest(NE2Group g, SpanGrid2 sheet, int idx)
        {
            int variant = -1;
            Point2d pos = new Point2d();
            double maxy = 0;

            for (int i = 0; i < g.Variants.Count; i++)
            { 
                Point2d s;
                SpanGrid2 partgrid = g.Variants[i].Grid;
                if (sheet.BLF(partgrid, out s, null))
                {
                    double topy = s.y + partgrid.Centroid.y;
                    if (variant < 0 || topy < maxy || (Calc.Equals(topy,maxy) && s.x < pos.x))
                    {
                        variant = i;
                        pos = s;
                        maxy = topy;
                    }
                }
            }

            if (variant >= 0)
            {
                sheet.Stamp(g.Variants[variant].Grid,pos, true, idx);
                return true;
            }
            return false;
        }

        private void ConvertToDXF()
        {
            LinkListNode<Entity> sheetent;
            CoreAPI.SelectEntity(out sheetent, "Välj PLÅT", null);
            Extents2d sheet = sheetent.Data.Extents;
            List<LinkListNode<Entity>> parts = CamAPI.SelectParts();


            // The output folder is the drawing path without its extension, and the CSV file sits
            // beside it. For example, C:\jobs\a.dwg gives the folder C:\jobs\a, the list
            // C:\jobs\a.csv and parts C:\jobs\a\Del_0001.dxf.
            string basefile = CoreAPI.CurrentDrawing.FileName;
            string basename = Path.GetFileNameWithoutExtension(basefile);
            string dir = Path.GetDirectoryName(basefile) + "\\" + basename;
            string csvfile = basefile = dir + ".csv";

            Directory.CreateDirectory(dir);


            // The CSV is a single semicolon-separated line: the sheet height with three decimals,
            // then a file name and quantity pair for each part in selection order.
            string list = Format.RealToString(sheet.Height,3,true) + ";";
            FileWriterDXF writer = new FileWriterDXF();
            for (int i = 0;i < parts.Count;i++)
            {
                string file = "Del_" + (i + 1).ToString("0000") + ".dxf";
                basefile = dir + "\\" + file;
 
                EntityPart ep = parts[i].Data as EntityPart;
                // Clean is called on the part's stored geometry with tolerance 0.01 before that
                // part is written.
                ep.Part.Part.Original.Clean(0.01);
                list =  list + file + ";" + ep.Part.Part.Quantity.ToString() + ";";

                // Each part is written alone through a one-entity set, and FileMode.Create
                // overwrites any earlier export with the same number.
                FileStream fileStream = new FileStream(basefile, FileMode.Create);
                Set<LinkListNode<Entity>> ents = new Set<LinkListNode<Entity>>();
                ents.Add(parts[i]);                                

                writer.WriteStream(fileStream, CoreAPI.CurrentDrawing,CoreAPI.CurrentDrawing.ModelSpace.Data, ents);
                fileStream.Close();

            }
            File.WriteAllText(csvfile, list);

        }
        private void TestBumping()
        {
            InputSelect i1 = new InputSelect("Välj mönster", null, InputSelectStyle.UseExisting);
            if (i1.Activate() != InputResult.OK)
            {
                return;
            }
            Region2d reg = new Region2d();
            foreach (LinkListNode<Entity> p in i1.SelectedEntites)
            {
                reg.Add(p.Data.ToRegion());
            }

            // The bin is sized from the pattern's extents, and arcs are split before geometry is
            // added; the second region gets the same split before bumping.
            NE2Bump bin = new NE2Bump(reg.Extents);
            CreateGrid3 createGrid = new CreateGrid3();
            bin.Add(createGrid.SplitArcs(reg));

            InputSelect i2 = new InputSelect("Välj sparad polygon", null, InputSelectStyle.UseExisting);
            if (i2.Activate() != InputResult.OK)
            {
                return;
            }
            Region2d reg2 = new Region2d(); ;
            foreach (LinkListNode<Entity> p in i2.SelectedEntites)
            {
                reg2.Add(p.Data.ToRegion());
            }
            reg2 = createGrid.SplitArcs(reg2);

            // The distance returned by Bump for a limit of 1000 is applied downward in y, and the
            // moved region is drawn in red.
            double len = bin.Bump(reg2,1000);
            reg2.Translate(0, -len);

           CadAPI.AddRegion(reg2, CadColor.Red);
        }
        private void NFPSlide()
        {

            List<LinkListNode<Entity>> parts = CamAPI.SelectParts();
            LinkListNode<Entity> sheetent;
            CoreAPI.SelectEntity(out sheetent, "Välj PLÅT", null);
            Extents2d sheet = sheetent.Data.Extents;

            List<SpanGrid2> toNestp = new List<SpanGrid2>();
            List<Region2d> ps = new List<Region2d>();
            List<int> amt = new List<int>();

            double maxsize = 0;
            double smallest = double.MaxValue;

            foreach (LinkListNode<Entity> np in parts)
            {
                EntityPart prt = np.Data as EntityPart;
                Region2d g = new Region2d(prt.Part.Part.Original);
                Extents2d entx = g.Extents;
                // Each part is moved so its bounding box starts at the origin, with a 1e-9 lift in
                // y; the placement matrix is not applied here.
                g.Translate(-entx.Left, -entx.Bottom + 1e-9);

                // maxsize sums bounding-box area times quantity, but amt is set to 1, so each part
                // type enters the grid list only once.
                maxsize += entx.Area * prt.Part.Part.Quantity;
                
                if (g[0].Area < smallest)
                {
                    smallest = g[0].Area;
                }
                amt.Add(1);
                ps.Add(g);
            }

            // The grid size is one hundredth of the square root of the average area per part type.
            // For example, totals of 20000 and 30000 over two types give sqrt(25000)/100, which is
            // about 1.58.
            double meangridsize = Math.Sqrt(maxsize / (double)ps.Count) / 100d;
            // create copy list without inner holes
            List<Region2d> d = new List<Region2d>();
            foreach (Region2d g in ps)
            {
                Region2d r = new Region2d();
                foreach (Poly2d p in g)
                {
                    // Counter-clockwise polygons are always kept, and other polygons only when
                    // their area exceeds the smallest first-polygon area among the parts.
                    if ( p.Direction == Direction.CCW || p.Area > smallest)
                    {

                        r.Add(p);
                    }
                }
                d.Add(r);
            }

            double o = 0;
            ps = d;
            // Create master grids
            Dictionary<SpanGrid2, int> asd = new Dictionary<SpanGrid2, int>();
            for (int i = 0; i < ps.Count; i++)
            {
                    SpanGrid2 sg = SpanGrid2.Create(ps[i].PSOffset(o * 0.5), meangridsize, false);
                    asd[sg] = i;
                for (int j = 0; j < amt[i]; j++)
                {
                    toNestp.Add(sg);
                }
            }

            // Draws the first grid's region and then shows each pair type of the first two entries
            // in turn, so at least two parts must be selected.
            CadAPI.AddRegion(toNestp[0].region, CadColor.Red);
            TestPair(toNestp[0], toNestp[1], PairType.MinWaste);
            TestPair(toNestp[0], toNestp[1], PairType.CGDist);
            TestPair(toNestp[0], toNestp[1], PairType.MaxOverlap);
            TestPair(toNestp[0], toNestp[1], PairType.MinBox);
            TestPair(toNestp[0], toNestp[1], PairType.MinLength);
            TestPair(toNestp[0], toNestp[1], PairType.Staggered);
            TestPair(toNestp[0], toNestp[1], PairType.X);
            TestPair(toNestp[0], toNestp[1], PairType.Y);

        }
        /// <summary>
        /// Pair returns the translation that moves p2 next to p1 for the given pair type. The moved
        /// copy is drawn in yellow and labelled with the type name; after Halt returns it is
        /// erased.
        /// </summary>
        private void TestPair(SpanGrid2 p1, SpanGrid2 p2,PairType pt)
        {
            Vector2d v = p1.Pair(p2,pt);
            Region2d r2 = new Region2d(p2.region);
            r2.Translate(v);
            List<LinkListNode<Entity>> list = new List<LinkListNode<Entity>>();
            list.AddRange(CadAPI.AddRegion(r2, CadColor.Yellow));
            CoreAPI.Redraw();
            CoreAPI.TemporaryInfoText = pt.ToString();
            CoreAPI.Halt();
            CoreAPI.CurrentDrawing.EraseEntities(list);

        }
        private void CopyImageToClipboard()
        {
            Point2d p1;
            InputResult r;
            r = CoreAPI.GetPoint(out p1, null, "Välj start envinkel ", null, null, GetPointFlags.SetLastPoint);

            if (r != InputResult.OK)
            {
                return;
            }

            Point2d p2;

            r = CoreAPI.GetCorner(out p2, p1, "Select corner", null);
            if (r != InputResult.OK)
            {
                return;
            }

            // Entities are sorted by ascending Z before being passed to the image dumper.
            List<Entity> sel = DirectDrawUtil.GetEntsOnScreen(CoreAPI.CurrentDrawing).Select(n => n.Data).ToList();

            sel.Sort(delegate (Entity a, Entity b)
            {
                return a.Z.CompareTo(b.Z);
            });
            Extents2d ext = new Extents2d(p1, p2);
            // The picked rectangle is converted to screen pixels, which sets the bitmap size; the
            // painter is disposed before the image is placed on the clipboard.
            Rectangle2i rect = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, ext);

            PictureGDIPlus picture = new PictureGDIPlus(rect.Width, rect.Height);
            using (PainterGDIPlus painter = new PainterGDIPlus(picture))
            {
                var imd = new DALVEREX.DORROTRA.ImageDumper2();
                imd.CreateImage(CoreAPI.CurrentDrawing, painter, sel, ext, 3, System.Drawing.Color.White, true, true, true);
            }
            Clipboard.SetImage(picture.Image);
        }


        private void TestPMX()
        {
            // Two independent random shuffles of the same 14 letters give valid permutations as
            // parents; every result from CrossoverPMX is echoed as a numbered generation.
            char[] chars = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N' };
            List<char> p1 = new List<char>();
            List<char> p2 = new List<char>();

            Random rnd = new Random();

            for (int i = 0; i < 14; i++)
            {
                p1.Add(chars[i]);
                p2.Add(chars[i]);
            }
            Calc.RandomShuffle(p1, rnd);
            Calc.RandomShuffle(p2, rnd);

            CoreAPI.EchoLine("===============");
            CoreAPI.Echo("Förälder 1: ");
            foreach (char x in p1)
            {
                CoreAPI.Echo(x.ToString() + ":");
            }
            CoreAPI.EchoLine("===============");
            CoreAPI.Echo("Förälder 2: ");
            foreach (char x in p2)
            {
                CoreAPI.Echo(x.ToString() + ":");
            }
            List<List<char>> listres = Genetic.CrossoverPMX(p1, p2, rnd);
            for (int i = 0; i < listres.Count; i++)
            {
                CoreAPI.EchoLine("===============");
                CoreAPI.Echo("Generation " + i.ToString() + ": ");
                foreach (char x in listres[i])
                {
                    CoreAPI.Echo(x.ToString() + ":");
                }
            }
        }
        private void TestCircleNest()
        {
            Point2d first = new Point2d(0, 0);
            Circle2d c = new Circle2d(0, 0, 1);
            Extents2d v = c.Extents;
            // This value, which is c.Radius (1), is passed to Pattern3B as the radius and also
            // used as the drawn circle radius.
            double diameter = c.Radius;
            List<Point2d> res = new List<Point2d>();
            Point2d ret;
            // The rectangle's first corner is fixed at the origin. Each tracking update recomputes
            // the circle centres from the current width and height and previews them. After the
            // pick, the last computed centres are added as circles.
            CoreAPI.GetPoint(out ret, null, LTF.SpecifyCorner, (XORDrawer s) =>
            {
                double width = Math.Abs(first.X - s.TrackingPoint.X);
                double height = Math.Abs(first.Y - s.TrackingPoint.Y);
                res = Pattern3B(Math.Abs(first.X - s.TrackingPoint.X), Math.Abs(first.Y - s.TrackingPoint.Y), diameter);
                Painter p = s.GetPainter();
                p.DrawRectangleT(first.X, first.Y, s.TrackingPoint.X, s.TrackingPoint.Y);
                foreach (Point2d i in res)
                {
                    p.DrawCircleT(i.x, i.y, diameter);
                }
            }, null, GetPointFlags.SetLastPoint);

            foreach (Point2d i in res)
            {
                CadAPI.AddCircle(new Circle2d(i, diameter), CadColor.Foreground);
            }
            Extents2d ext = new Extents2d(first, ret);
            CadAPI.AddPoly(ext.ToPoly(), CadColor.Foreground);
        }
        private static bool IsValid(Point2d pt, double radius, List<Circle2d> res)
        {
            // Shrinking the radius by 1e-9 makes tangent circles count as not overlapping. The
            // cheap test on y-distance rejects far circles before the squared-distance comparison.
            radius = radius - 0.000000001;
            foreach (Circle2d c in res)
            {
                if ((Math.Abs(c.Center.y - pt.y) < radius + radius) &&
                    (pt.SquaredDistance(c.Center) < (c.Radius + radius) * (c.Radius + radius)))
                {
                    return false;
                }
            }
            return true;
        }
        private static List<Point2d> IntersectCircleRight(double cx, double cy, double r, double xmax)
        {
            List<Point2d> intersections = new List<Point2d>();

            double ry;
            double r2 = r * r;
            // Intersects the circle with the vertical line x = xmax. For example, centre (0,0),
            // r=5 and xmax=3 give d=4 and the points (3,4) and (3,-4). A tangent line, with r
            // equal to the distance, returns an empty list.
            ry = Math.Abs(xmax - cx);
            if (r > ry)
            {
                double d = Math.Sqrt(r2 - (ry * ry));
                intersections.Add(new Point2d(xmax, cy + d));
                intersections.Add(new Point2d(xmax, cy - d));
            }
            return intersections;
        }
        private static Point2d IntersectCircleRight2(double cx, double cy, double r, double xmax)
        {
            List<Point2d> intersections = new List<Point2d>();

            double r2 = r * r;
            double ry = Math.Abs(xmax - cx);
            // Only the upper point is returned, and no check is made, so callers need r >= |xmax -
            // cx|; otherwise Math.Sqrt returns NaN.
            double d = Math.Sqrt(r2 - (ry * ry));
            return new Point2d(xmax, cy + d);
        }
        private static List<Point2d> Pattern3B(double width, double height,
    double radius)
        {
            // Rows are a diameter apart in x and r·√3 apart in y, the pitch of hexagonal packing.
            // For r=1 that is 2 and about 1.732.
            double side = radius + radius;
            double side3 = Math.Sqrt(side * side - radius * radius);
            double c = 0.000000001;

            List<List<Point2d>> rad = new List<List<Point2d>>();
            double y = radius;
            int starty = -1;
            int endy = -1;
            double x;
            while ((y + radius < height))
            {
                List<Point2d> r = new List<Point2d>();
                List<Point2d> r2 = new List<Point2d>();
                x = radius;
                int cnt = 0;
                while (x + radius < width + c)
                {
                    Point2d g = new Point2d(x, y);
                    g.Tag = 7;
                    r.Add(g);
                    x += side;
                    cnt++;
                }
                rad.Add(r);
                // Once a row is full, one more circle is added if its centre still lies within the
                // width; it overhangs the right edge and is tagged 1. starty and endy record the
                // first and last rows that have such a circle.
                if (x < width + c)
                {
                    Point2d g = new Point2d(x, y);
                    g.Tag = 1;
                    r.Add(g);

                    if (starty < 0)
                    {
                        starty = rad.Count - 1;
                    }
                    endy = rad.Count - 1;
                }
                y += side3;

                // Odd rows start one radius further right, so their circles sit in the gaps of the
                // row below.
                x = side;
                if ((y + radius) < (height + c))
                {
                    int r2cnt = 0;
                    while (x + radius < width + c)
                    {
                        r2cnt++;
                        x += side;
                    }
                    
                    x = side;
                        // If this staggered row would hold fewer circles than the row below, a row
                        // one full diameter above that row still fits, and no further row would
                        // fit, the row is stacked straight above at x=radius instead of staggered.
                        if (r2cnt < cnt && (y - side3 + (side) + radius < (height + c))
                            && (y + side3 + radius >= height)
                            )
                        {
                        x = radius;
                        y = (y - side3 + (side));
                    }
                    while (x + radius < width + c)
                    {
                        Point2d g = new Point2d(x, y);
                        g.Tag = 7;
                        r2.Add(g);
                        x += (side);
                    }
                    rad.Add(r2);
                    if (x < width + c)
                    {
                        Point2d g = new Point2d(x, y);
                        g.Tag = 1;
                        r2.Add(g);
                        if (starty < 0)
                        {
                            starty = rad.Count - 1;
                        }
                        endy = rad.Count - 1;
                    }
                }

                y += side3;
            }
            // Starting after the first overhanging row and stepping by two, the last circle of
            // each row up to before endy is retagged 2.
            for (int ycnt = starty+1; ycnt < endy;ycnt+=2)
            {
                rad[ycnt].Last().Tag = 2;
            }
            // In every row, the rightmost circle still tagged 7 is retagged 5. For width 7, height
            // 4 and r=1, that gives the circles at (5,1) and (6,2.732).
            for (int i = 0;i < rad.Count;i++)
            {
                for(int j=(rad[i].Count-1);j >= 0;j--)
                {
                    Point2d p = rad[i][j];
                    if ((int)p.Tag == 7)
                    {
                        p.Tag = 5;
                        break;
                    }
                }
            }
            return Compress(rad, width, height, radius);

        }
    }
}
