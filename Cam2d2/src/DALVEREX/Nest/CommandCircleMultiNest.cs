/*
 * Packs circles into a rectangle one at a time and searches over the order in which they are
 * placed, drawing each new best layout. Execute takes one of two inputs. Selected circle entities
 * plus a picked boundary entity go to a parallel local search around a single incumbent
 * (PerformNest). Radii read from a text file go to a genetic search (PerformGenetic). Both
 * searches call Nest, which places circles in list order at candidate points cached per radius,
 * while Mutate and its helpers produce reordered copies of a list. The fields rnd, ents and
 * tabucach are shared across these calls, and each search runs until Escape is pressed.
 */
using System.Diagnostics;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;
using DALVEREX.DORROTRA.Nest;
using System.Text;
using System.Threading.Tasks;

namespace DALVEREX.Nest
{
  public class CommandCircleMultiNest : IUserCommand
  {
    /// <summary>
    /// The command name comes from the resource lookup RG.G and also serves as the unique id;
    /// shortkey is passed through untouched.
    /// </summary>
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = RG.G("CircleM");
      unique_id = name;
    }

    /// <summary>
    /// Drives every random choice in mutation, selection and rule picking; the Parallel.For worker
    /// in PerformNest reads it only inside lock(rnd), because System.Random instances are not
    /// thread-safe.
    /// </summary>
    private Random rnd = new Random();
    private NFPSTabuCache tabu = new NFPSTabuCache(6000);
    /// <summary>
    /// Maps a rounded radius to a sequential id string; PerformNest fills it and TabuString reads
    /// it, and the indexer there throws for any radius not registered.
    /// </summary>
    Dictionary<double, string> tabucach = new Dictionary<double, string>();
    /// <summary>
    /// Entities this command has drawn, kept so each redraw can erase the previous layout;
    /// NestCircle also appends candidate-point markers here under lock(ents), since Nest runs
    /// inside Parallel.For.
    /// </summary>
    List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();

    public void Execute()
    {
      ents.Clear();
      Extents2d bb;
      List<MyCircle> circles = new List<MyCircle>();

      //Input data as circles.
      InputSelect slr = new InputSelect(RG.G("NESTSC01"), null, InputSelectStyle.Reselect);
      // Restricts selection to EntityCircle, which the as-cast in the loop below depends on.
      slr.Filter += (ent) =>
        {
          return ent is EntityCircle;
        };
      slr.Activate();
      // An empty selection leads to the file prompt and the genetic search; a non-empty one leads
      // to the boundary prompt and PerformNest.
      if (slr.SelectedEntites.Count <= 0)
      {
        circles = OpenDataset(out bb);
        // Nothing to nest when the dialog was cancelled or no line after the header held a radius.
        if (circles.Count <= 0)
          return;

        //display the bounds as a polygon.
        CadAPI.AddPoly(bb.ToPoly(), (int)ColorMethod.byEntity);
        DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);

        PerformGenetic(bb, circles);
      }
      else
      {
        LinkListNode<Entity> node;
        if (CoreAPI.SelectEntity(out node, RG.G("NestSC02")) != InputResult.OK)
          return;
        // Any picked entity works as the boundary; only its extents are used as the nesting
        // rectangle.
        bb = node.Data.Extents;


        // Ids run 0, 1, 2 and so on in selection order and stay with each circle through
        // reordering, which SanityCheck relies on.
        int cnt = 0;
        foreach (LinkListNode<Entity> l in slr.SelectedEntites)
        {
          EntityCircle circ = l.Data as EntityCircle;
          Circle2d c = circ.Circle;
          circles.Add(new MyCircle(c.Center.x, c.Center.y, c.Radius, cnt++, c.Area));
        }

        PerformNest(bb, circles);
      }
    }

    private List<MyCircle> OpenDataset(out Extents2d bb)
    {
      List<MyCircle> res = new List<MyCircle>();
      OpenFileDialog dlg = new OpenFileDialog();
      bb = new Extents2d();
      if (dlg.ShowDialog() != DialogResult.OK)
        return res;

      List<string> lines = new List<string>(System.IO.File.ReadAllLines(dlg.FileName));
      // Empty entries are not removed, so header fields must be separated by exactly one space or
      // tab, or double.Parse throws on the blank field.
      List<string> parts = new List<string>(lines[0].Split(new char[] { ' ', '\t' }));
      double w = double.Parse(parts[0], CultureInfo.InvariantCulture);
      double x = double.Parse(parts[1], CultureInfo.InvariantCulture);
      double y = double.Parse(parts[2], CultureInfo.InvariantCulture);
      bb = new Extents2d(0, 0, x, y);
      for (int ln = 1; ln < lines.Count; ln++)
      {
        double r;
        // Parsing uses the invariant culture, so a decimal point rather than a comma is expected.
        if (!(double.TryParse(lines[ln].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out r)))
          continue;

        Circle2d c = new Circle2d(0, 0, r);
        res.Add(new MyCircle(0, 0, r, res.Count, c.Area));
      }
      return res;
    }

    //test one nest
    private void PerformTest(Extents2d bb, List<MyCircle> circles)
    {
      Stopwatch sw = new Stopwatch();
      sw.Start();

      CircleNestResult best = null;
      List<CircleNestResult> pop = new List<CircleNestResult>();
      int NESTPOPSIZE = 50;
      //initial population
      for (int i = 0; i < NESTPOPSIZE; i++)
      {
        CircleNestResult res = InitialNests(bb, circles);
        UpdateBest(res, ref best, sw, RG.G("NSTCM23"));
        pop.Add(res);
      }

      while (!CoreAPI.IsEscapeDown())
      {
        System.Windows.Forms.Application.DoEvents();
        var tonest = new List<List<MyCircle>>();
        for (int p = 0; p < NESTPOPSIZE; p++)
        {
          tonest.Add(Mutate(pop[p].tonest));
        }

        Parallel.For(0, NESTPOPSIZE, (i) =>
        {
          var l = Nest(tonest[i], bb, true, true);
          if (l.CompareTo(pop[i]) < 0)
          {
            pop[i] = l;
          }
        });

        for (int p = 0; p < NESTPOPSIZE; p++)
        {
          UpdateBest(pop[p], ref best, sw, RG.G("NSTCM23"));
        }

        pop.Sort();
        if (NESTPOPSIZE > 10)
          NESTPOPSIZE--;
        // With 50 members the size drops to 49 and the first 49 of the sorted list are kept; from
        // 10 on the size stays fixed.
        pop.RemoveRange(NESTPOPSIZE, pop.Count - NESTPOPSIZE);
        CoreAPI.TemporaryInfoText = NESTPOPSIZE.ToString();
      }
    }

    //Genetric algorithem
    private void PerformGenetic(Extents2d bb, List<MyCircle> circles)
    {
      Stopwatch sw = new Stopwatch();
      sw.Start();

      int popsize = 200;
      double crpr = 0.2; //crossover probability
      double mtpr = 0.8; //mutation probability
      double flipper = 1.8; //probability to change X or DX for initial point search.
      CircleNestResult best = null;
      CircleNestResult res;

      List<CircleNestResult> pop = new List<CircleNestResult>();

      // SquekyWheel stops early while Control is held, so the starting population can be smaller
      // than 199 plus one.
      pop = SquekyWheel(bb, circles, popsize - 1);
      foreach (var c in pop)
      {
        UpdateBest(c, ref best, sw, RG.G("NSTCM24"));
      }


      res = InitialNests(bb, circles);
      UpdateBest(res, ref best, sw, RG.G("NSTCM25"));
      pop.Add(res);


      // The first members of poplast get Improve below; this sort makes them the best-ranked in
      // the first generation, and the sort at the end of each loop does the same for the next.
      pop.Sort();
      CoreAPI.EchoLine(RG.G("NSTCM01"));

      //main loop.
      while (true)
      {
        if (CoreAPI.IsEscapeDown())
          break;

        // poplast is a snapshot of the last generation; pop is rebuilt from scratch with children,
        // mutants and the carried-over members.
        var poplast = new List<CircleNestResult>(pop);
        pop.Clear();

        // popsize * crpr is 40.0, so p runs 0 to 39, giving 40 crossover children; the mutation
        // loop below makes 160.
        for (int p = 0; p < popsize * crpr; p++)
        {
          int tournamentSize = 2;
          var p1 = Genetic.SelectBest(poplast, tournamentSize, rnd);
          var p2 = Genetic.SelectBest(poplast, tournamentSize, rnd);

          // Only the first order returned by the crossover is nested.
          var imp = Genetic.CrossoverPMX(p1.tonest, p2.tonest, rnd);
          res = Nest(imp[0], bb, (rnd.NextDouble() < flipper), true);
          UpdateBest(res, ref best, sw, RG.G("NSTCM26"));
          pop.Add(res);
        }

        for (int p = 0; p < popsize * mtpr; p++)
        {
          int tournamentSize = 2;
          var selected = Genetic.SelectWorst(poplast, tournamentSize, rnd);
          // The new list lets Swap reorder the child while the selected parent's tonest keeps its
          // order.
          var n = selected.tonest.Select(c => new MyCircle(c)).ToList();
          Swap(n);
          res = Nest(n, bb, (rnd.NextDouble() < flipper), true);
          UpdateBest(res, ref best, sw, RG.G("NSTCM27"));
          pop.Add(res);
        }



        for (int i = 0; i < poplast.Count; i++)
        {
          System.Windows.Forms.Application.DoEvents();
          CircleNestResult c = poplast[i];
          // i below 20 picks the first 20 of the sorted snapshot; Improve gets about 1 ms and
          // changes c in place when it gains.
          if (i < popsize * 0.1)
          {
            if (Improve(c, bb, 1, true))
              UpdateBest(c, ref best, sw, RG.G("NSTCM28"));
          }
          pop.Add(c);
        }
        // Deduplication comes before the sort and trim, so repeated results do not crowd distinct
        // ones out of the 200 kept slots.
        pop = RemoveDuplicates(pop);
        pop.Sort();
        if (pop.Count > popsize)
          pop.RemoveRange(popsize, pop.Count - popsize);
        // Refills happen only when deduplication left fewer than popsize members.
        while (pop.Count < popsize)
        {
          res = Nest(Mutate(best.tonest), bb, (rnd.NextDouble() < flipper), true);
          UpdateBest(res, ref best, sw, RG.G("NSTCM29"));
          pop.Add(res);
        }

        CoreAPI.TemporaryInfoText = pop[0].cnt.ToString() + RG.G("NSTCM04") + Format.RealToString(pop[0].length, 4, true) + RG.G("NSTCM05") + Format.RealToString(pop[pop.Count - 1].length, 4, true) + RG.G("NSTCM06") + sw.ElapsedMilliseconds.ToString() + RG.G("NSTCM07") + popsize.ToString();
      }
    }

    //Remove duplicates - identify duplicates by their hashcodes.
    private List<CircleNestResult> RemoveDuplicates(List<CircleNestResult> pop)
    {
      List<CircleNestResult> res = new List<CircleNestResult>();
      Set<int> dups = new Set<int>();

      foreach (CircleNestResult p in pop)
      {
        int h = p.GetHashCode();
        if (!dups.Contains(h))
        {
          dups.Add(h);
          res.Add(p);
        }
      }

      return res;
    }

    /// <summary>
    /// Repeatedly nests mutated copies of r's order until t milliseconds pass. A result ranked
    /// lower by CompareTo is copied field by field into r, so the caller's object, and any list
    /// holding it, sees the new layout. With breakonimp set it returns at the first gain; otherwise
    /// later mutations start from the improved order. The clock is checked before each try, so at
    /// least one attempt is made unless a millisecond has already passed.
    /// </summary>
    private bool Improve(CircleNestResult r, Extents2d bb, long t, bool breakonimp = true)
    {
      Stopwatch sw = new Stopwatch();
      sw.Start();
      bool improve = false;
      while (sw.ElapsedMilliseconds < t)
      {
        var res = Nest(Mutate(r.tonest), bb, true, true);
        if (res.CompareTo(r) < 0)
        {
          r.tonest = res.tonest;
          r.circles = res.circles;
          r.length = res.length;
          r.tot = res.tot;
          r.ubox = res.ubox;
          r.cnt = res.cnt;
          improve = true;
          if (breakonimp)
            return true;
        }
      }
      return improve;
    }

    //Sanity check
    //This checks tha no duplicate entries have been returned by nest.
    private void SanityCheck(List<CircleNestResult> pop)
    {
      for (int p = 0; p < pop.Count; p++)
      {
        List<MyCircle> c = new List<MyCircle>(pop[p].tonest);
        c.Sort();

        for (int ii = 1; ii < c.Count; ii++)
        {
          if (c[ii - 1].id == c[ii].id)
          {
            MessageBox.Show(RG.G("NSTCM08") +  p.ToString());
          }
        }

      }
    }

    //Save new solutions.
    private void UpdateBest(CircleNestResult nest, ref CircleNestResult global, Stopwatch sw, string info)
    {
      if (nest.BetterThan(global))
      {
        global = new CircleNestResult()
        {
          circles = new List<MyCircle>(nest.circles),
          tonest = new List<MyCircle>(nest.tonest),
          length = nest.length,
          tot = nest.tot,
          ubox = nest.ubox,
          cnt = nest.cnt
        };
        PlotNest(global, sw, info);
      }
    }

    /// <summary>
    /// Echoes counts, length and elapsed time with the caller's info tag, erases everything in
    /// ents, including the point markers from NestCircle, and draws the placed circles.
    /// </summary>
    private void PlotNest(CircleNestResult nest, Stopwatch sw, string info = "")
    {
      CoreAPI.EchoLine(RG.G("NSTCM09") + nest.cnt.ToString() + RG.G("NSTCM10") + nest.tot.ToString() + RG.G("NSTCM11")
        + Format.RealToString(nest.length, 4, true) + RG.G("NSTCM12") + sw.ElapsedMilliseconds.ToString() + RG.G("NSTCM13") + info);

      CoreAPI.CurrentDrawing.EraseEntities(ents);
      ents.Clear();
      foreach (MyCircle circ in nest.circles)
      {
        ents.Add(CadAPI.AddCircle(circ, (int)ColorMethod.byLayer));

      }
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
    }

    //basic nest - single nest.
    private void PerformNest(Extents2d bb, List<MyCircle> circles)
    {
      Stopwatch sw = new Stopwatch();
      sw.Start();

      int idTab = 0;
      foreach (var c in circles)
      {
        // Truncates each radius to five decimals, so 1.234567 becomes 123456 * 0.00001 = 1.23456.
        // Radii differing only beyond that share one key here and in the per-radius caches Nest
        // builds. Radii whose product exceeds int range overflow in the cast.
        int r = (int)(c.Radius * 100000);
        c.Radius = r * 0.00001;
        if (!tabucach.ContainsKey(c.Radius))
        {
          // Ids follow first appearance: radii 2, 3, 2 register ids 0 and 1.
          tabucach[c.Radius] = idTab.ToString();
          idTab++;
        }
      }

      int cnt = 0;
      int size = 12;

      var tn = new List<List<MyCircle>>();
      var nres = new List<CircleNestResult>();
      for (int t = 0; t < size; t++)
      {
        tn.Add(new List<MyCircle>());
        nres.Add(new CircleNestResult());
      }


      // InitialNests sorts circles in place by descending area, so copy below starts from that
      // order.
      var best = InitialNests(bb, circles);
        
      CoreAPI.EchoLine(RG.G("NSTCM14") + best.cnt.ToString() + RG.G("NSTCM10") + best.tot.ToString() + RG.G("NSTCM15") + best.ubox.ToString() + RG.G("NSTCM16") + best.length.ToString() + RG.G("NSTCM12") + sw.ElapsedMilliseconds.ToString() + RG.G("NSTCM17"));

      foreach (MyCircle circ in best.circles)
      {
        ents.Add(CadAPI.AddCircle(circ, (int)ColorMethod.byLayer));

      }
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

      List<MyCircle> copy = new List<MyCircle>(circles);

      int skp = 0;
      int nxupd = 0;


      while (true)
      {
        // nxupd grows by 12 per round, so the status line refreshes every 42 rounds (504
        // candidates).
        nxupd += size;
        if (nxupd >= 500)
        {
          CoreAPI.TemporaryInfoText = RG.G("NSTCM18") + cnt.ToString() + RG.G("NSTCM19") + sw.ElapsedMilliseconds.ToString() + RG.G("NSTCM13");
          nxupd = 0;
        }
        if (CoreAPI.IsEscapeDown())
          break;
        System.Windows.Forms.Application.DoEvents();

        skp++;
        // skp counts rounds whether or not they improve, so every 20001 rounds circles is rebuilt
        // from copy.
        if (skp > 20000)
        {
          skp = 0;
          circles.Clear();
          circles.AddRange(copy);
        }
        for (int l = 0; l < size; l++)
        {
          tn[l] = Mutate(copy);
          cnt++;
        }
        System.Windows.Forms.Application.DoEvents();

        // Each worker draws its two rule flags, each true with probability 0.7, under the lock and
        // writes only its own nres slot.
        Parallel.For(0, size, (i) =>
        {
          bool cx, sr;
          lock (rnd)
          {
            cx = rnd.NextDouble() < 0.7;
            sr = rnd.NextDouble() < 0.7;
          }
          nres[i] = Nest(tn[i], bb, cx, sr);
         
        });

        CircleNestResult newBest = null;
        for (int l = 0; l < size; l++)
        {
          if (nres[l].BetterThan(newBest))
          {
            newBest = nres[l];
            circles = tn[l];
          }
        }

        // A round's best that does not beat the incumbent is discarded unless Control is held,
        // which forces it in even when worse.
        if (!newBest.BetterThan(best))
        {
          if (!CoreAPI.IsControlDown())
            continue;
        }

        best = newBest;
        copy.Clear();
        copy.AddRange(circles);
        // The printed rate is elapsed milliseconds divided by the number of candidates tried so
        // far.
        CoreAPI.EchoLine(cnt.ToString() + RG.G("NSTCM20") + best.cnt.ToString() + RG.G("NSTCM10") + best.tot.ToString() + RG.G("NSTCM15") + best.ubox.ToString() + RG.G("NSTCM16") + best.length.ToString() + RG.G("NSTCM12") + sw.ElapsedMilliseconds.ToString() + RG.G("NSTCM21") + ((double)sw.ElapsedMilliseconds / (double)cnt).ToString() + RG.G("NSTCM22") );

        CoreAPI.CurrentDrawing.EraseEntities(ents);
        ents.Clear();
        foreach (MyCircle circ in best.circles)
        {
          ents.Add(CadAPI.AddCircle(circ, (int)ColorMethod.byLayer));

        }
        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

      }
    }


    //Order the circles by preference.
    private CircleNestResult Nest(List<MyCircle> circles, Extents2d bb, bool compx, bool secondrule)
    {
      // The cache is local to each call, so parallel Nest calls share no candidate lists.
      var cach = new Dictionary<double, LinkList<Point2d>>();
      var res = new List<MyCircle>();

      //Inital configuration - bottom left and top left pts
      foreach (MyCircle c in circles)
      {
        if (!cach.ContainsKey(c.Radius))
        {
          InitialPos(bb, cach, c);
        }
      }

      double lmax = bb.Left;
      int cnt = 0;
      double area = 0;
      foreach (MyCircle c in circles)
      {
        if (NestCircle(c, bb, res, cach, ref lmax, compx, secondrule))
        {
          c.Tag = 1;
          cnt++;
          area += c.Area;
        }
        else
        {
          c.Tag = 0;
        }

      }
      double length = lmax - bb.Left;
      // Utilization in percent: placed area 30 over length 10 and height 5 gives 60. For an empty
      // list, length is 0 and the division yields NaN.
      double uum = (area / (length * bb.Height)) * 100;

      var nrs = new CircleNestResult()
      {
        tonest = circles.Select(c => new MyCircle(c)).ToList(),
        circles = res,
        ubox = uum,
        length = length,
        cnt = cnt,
        tot = circles.Count
      };
      return nrs;
    }


    //This function determines the initial arragement of circles - this is either:
    //circles are sorted by geatest radius then placed position is then sucessivley 
    //calculated be either the bottom left position, the top left position, or 
    //greates-distance-from-current-postions.
    private CircleNestResult InitialNests(Extents2d bb, List<MyCircle> circles)
    {
      // Sorts the caller's list in place by descending area. It then nests that list with all four
      // combinations of the X/DX rule and the second-circle rule. A later combination replaces the
      // kept result only when BetterThan ranks it higher.
      circles.Sort(delegate (MyCircle a, MyCircle b) { return b.Area.CompareTo(a.Area); });

      var resBest = Nest(circles, bb, true, true);

      var resSecond = Nest(circles, bb, true, false);

      if(resSecond.BetterThan(resBest))
        resBest = resSecond;

      resSecond = Nest(circles, bb, false, false);

      if (resSecond.BetterThan(resBest))
        resBest = resSecond;

      resSecond = Nest(circles, bb, false, true);

      if (resSecond.BetterThan(resBest))
        resBest = resSecond;

      return resBest;
    }

    /// <summary>
    /// Starts from the area-sorted nest and repeatedly re-nests its order sorted by the pen values
    /// Penalize assigns, highest first, collecting one result per pass. min is the used length if
    /// the total area filled the full height: area 50, height 5 and left edge 0 give 10. It stops
    /// at cnt results or while Control is held, and always returns at least the first nest.
    /// </summary>
    private List<CircleNestResult> SquekyWheel(Extents2d bb,List<MyCircle> circles, int cnt)
    {
      var res = new List<CircleNestResult>();
      double area = 0;
      foreach (var c in circles)
      {
        area += c.Area;
      }
      double min = bb.Left + area / bb.Height;

      circles.Sort(delegate (MyCircle a, MyCircle b) { return b.Area.CompareTo(a.Area); });

      var resQuick = Nest(circles, bb, true, true);
 
    
      res.Add(resQuick);
      while (true)
      {
        if (CoreAPI.IsControlDown())
          break;
        System.Windows.Forms.Application.DoEvents();
        if (res.Count >= cnt)
          break;

        resQuick.Penalize(min);
        // Sorting affects only the result's own tonest, which Nest builds as a new list.
        resQuick.tonest.Sort(delegate (MyCircle a, MyCircle b) { return b.pen.CompareTo(a.pen); });
        resQuick = Nest(resQuick.tonest, bb, true, true);
        res.Add(resQuick);
      }

      return res;
    }

    /// <summary>
    /// Copies each circle into a new list and applies one random operation from ShuffleNest2, so n
    /// and its objects stay as they were.
    /// </summary>
    private List<MyCircle> Mutate(List<MyCircle> n)
    {

      var conf = n.Select(c => new MyCircle(c));
      var conf1 = conf.ToList();


      ShuffleNest2(conf1);
      return conf1;

    }

    private void ShuffleNest2(List<MyCircle> n)
    {
      int prbCut1 = 0 + 80;
      int prbCut2 = prbCut1 + 20;
      int prbCutAll = prbCut2 + 20;

      int prbSwap1 = prbCutAll + 5;
      int prbSwap2 = prbSwap1 + 10;
      int prbSwapAll = prbSwap2 + 10;

      // rnd.Next(145) gives p from 0 to 144, so the odds are: one Cut 80/145, two Cuts 20/145, one
      // Swap 20/145, two Swaps 5/145, JoinAll 10/145 and MixAll 10/145.
      int p = rnd.Next(prbSwapAll);

      if (p < prbCut1)
      {
        Cut(n);
        return;
      }

      if (p < prbCut2)
      {
        Cut(n);
        Cut(n);
        return;
      }

      if (p < prbCutAll)
      {
        Swap(n);
        return;
      }

      if (p < prbSwap1)
      {
        Swap(n);
        Swap(n);
        return;
      }

      if (p < prbSwap2)
      {
        JoinAll(n);

        return;
      }

      if (p < prbSwapAll)
      {
        MixAll(n);
        return;
      }
    }

    /// <summary>
    /// Joins each circle's id from tabucach with a trailing dot, so ids 0, 1, 0 give "0.1.0.".
    /// </summary>
    private string TabuString(List<MyCircle> res)
    {
      StringBuilder sb = new StringBuilder();
      foreach (var c in res)
      {
        sb.Append(tabucach[c.Radius] + ".");
      }
      return sb.ToString();
    }

    //cut a sequence and relocate
    private void Cut(List<MyCircle> n)
    {
      // The element is reinserted at a random index of the shortened list; a single element stays
      // put, and an empty list throws on n[i].
      int i = rnd.Next(n.Count);
      MyCircle c = n[i];
      n.RemoveAt(i);

      i = rnd.Next(n.Count);
      n.Insert(i, c);

    }

    /// <summary>
    /// Up to 20 times, j is redrawn while the two radii match, because swapping equal radii would
    /// give the same layout. If the radii still match after that, the pair is swapped anyway,
    /// possibly i with itself.
    /// </summary>
    private void Swap(List<MyCircle> n)
    {
      int i = rnd.Next(n.Count);
      int j = rnd.Next(n.Count);

      for (int l = 0; l < 20; l++)
      {
        if (n[i].Radius == n[j].Radius)
        {
          j = rnd.Next(n.Count);
        }
      }


      MyCircle c = n[i];
      n[i] = n[j];
      n[j] = c;
    }

    /// <summary>
    /// Groups equal radii in the order each radius first appears, keeping relative order within a
    /// group: 3, 1, 3, 2, 1 becomes 3, 3, 1, 1, 2.
    /// </summary>
    private void JoinAll(List<MyCircle> n)
    {
      var copy = new List<MyCircle>(n);
      var s = new Set<double>();
      n.Clear();
      for (int i = 0; i < copy.Count; i++)
      {
        MyCircle c = copy[i];
        if (s.Contains(c.Radius))
          continue;

        s.Add(c.Radius);
        for (int j = i; j < copy.Count; j++)
          if (copy[j].Radius == c.Radius)
            n.Add(copy[j]);
      }
    }

    /// <summary>
    /// Each pass takes the next circle of every radius still holding one, in the dictionary's key
    /// order, until all lists are empty. For 3, 3, 1, 2, 1 the first pass takes one 3, one 1 and
    /// one 2, and the next takes the remaining 3 and 1.
    /// </summary>
    private void MixAll(List<MyCircle> n)
    {
      var copy = new Dictionary<double, List<MyCircle>>();

      foreach (var t in n)
      {
        if (!copy.ContainsKey(t.Radius))
        {
          copy[t.Radius] = new List<MyCircle>();
        }
        copy[t.Radius].Add(t);
      }
      n.Clear();
      bool empty;

      do
      {
        empty = true;
        foreach (double r in copy.Keys)
        {
          if (copy[r].Count > 0)
          {
            n.Add(copy[r][0]);
            copy[r].RemoveAt(0);
            empty = false;
          }
        }

      } while (!empty);
    }

    //Nest circle picks from the linked list of points that a circle can occupy.
    //It uses the ComparePos functions to determine which of different points is the best option for the circle.
    private bool NestCircle(MyCircle c, Extents2d bb, List<MyCircle> res, Dictionary<double, LinkList<Point2d>> cach, ref double lmax, bool compx, bool secondrule)
    {
      // With no candidate left for this radius, c is not placed and is not added to res.
      var l = cach[c.Radius];
      if (l.Count <= 0)
        return false;

      //find the best position.
      LinkListNode<Point2d> best = l.First;
      LinkListNode<Point2d> current;
      // The first point is the default, and each later point replaces it when the rule returns
      // true. ComparePosFirst applies to the very first circle and ComparePosSecond to the second
      // when secondrule is set. After that, ComparePosX applies when compx is set, and
      // ComparePosDX otherwise.
      for (current = best.Next; current != null; current = current.Next)
      {
        lock (ents)
        {
          ents.Add(CadAPI.AddPoint(current.Data, (int)ColorMethod.byLayer));
        }
        //Comparison function - return true if pt is better.
        if (res.Count <= 0)
        {
          if (ComparePosFirst(best.Data, current.Data, c.Radius, lmax))
            best = current;
        }
        else if (secondrule && res.Count == 1)
        {
          if (ComparePosSecond(best.Data, current.Data, c.Radius, lmax))
            best = current;
        }
        else if (compx)
        {
          if (ComparePosX(best.Data, current.Data, c.Radius, lmax))
            best = current;
        }
        else if (ComparePosDX(best.Data, current.Data, c.Radius, lmax))
          best = current;
      }
      c.Center = best.Data;
      double mx = c.Center.x + c.Radius;
      if (mx > lmax)
        lmax = mx;
      res.Add(new MyCircle(c));
      // c is already the last entry of res here, which AddPositions relies on when it skips index
      // res.Count - 1.
      AddPositions(bb, c, res, cach, compx);
      return true;
    }

    /// <summary>
    /// For every cached radius, drops points where a circle of that radius would overlap or touch
    /// c. When compx is false, it also lowers each point's Tag to its clearance from c. It then
    /// adds positions touching both c and a wall, or c and an earlier circle, keeping only those
    /// CheckValid accepts.
    /// </summary>
    private void AddPositions(Extents2d bb, MyCircle c, List<MyCircle> res, Dictionary<double, LinkList<Point2d>> cach, bool compx = false)
    {
      foreach (var rad in cach.Keys)
      {
        var points = cach[rad];
        LinkListNode<Point2d> current = points.First;
        while (current != null)
        {
          Point2d pt = current.Data;
          double dist = c.Center.Distance(pt) - rad - c.Radius;
          if (dist < 0.000000001)
          {
            current = points.Erase(current);
          }
          else
          {
            current = current.Next;
          }
          if (!compx) //A computationally simpler function is only to record 
            //the shortest distance because this only forms an upper 
            //bound of the 'hole' size
          {
            if (dist < (double)pt.Tag)
              pt.Tag = dist;
          }
        }

        //Add new entry points going clockwise from lleft corner
        Extents2d nbb = new Extents2d(bb);
        // Shrinking the box by rad gives the region where the center of a circle of radius rad
        // must lie.
        nbb.Offset(-rad);

        //next circle with all existing circles
        MyCircle cn = new MyCircle(c);
        // Centers at distance c.Radius + rad from c's center are exactly where a circle of radius
        // rad touches c.
        cn.Radius = cn.Radius + rad;
        //Find overlaping points of circles with containing extents.
        foreach (var p in IntersectCircleBox(cn.Center.x, cn.Center.y, cn.Radius, nbb.Left, nbb.Bottom, nbb.Right, nbb.Top))
        {
          if (CheckValid(p, nbb, res, rad))
          {
            if (!compx)
              p.Tag = HoleDegree(p, nbb, res, res.Count - 1, -1, rad);
            cach[rad].AddLast(p);
          }
        }

        //overlaps of adjacent circles.
        for (int l = 0; l < res.Count - 1; l++)
        {
          MyCircle el = new MyCircle(res[l]);
          el.Radius = el.Radius + rad;
          foreach (var p in Intersect2d.CircleCircle(cn, el))
          {
            if (CheckValid(p, nbb, res, rad))
            {

              if (!compx)
                p.Tag = HoleDegree(p, nbb, res, res.Count - 1, l, rad);
              cach[rad].AddLast(p);
            }
          }

        }

      }
    }

    //Prefers smaller holes.
    private bool ComparePosD(Point2d best, Point2d pt, double r, double lmax)
    {

      double tag = ((double)best.Tag);
      double tag2 = ((double)pt.Tag);

      if (tag2 < tag)
        return true;

      if (tag2 == tag)
      {
        if (pt.x < best.x)
          return true;

        if (pt.x > best.x)
          return false;

        if (pt.y < best.y)
          return true;
      }
      return false;
    }

    //Prefer minimum in the x direction only.
    private bool ComparePosXD(Point2d best, Point2d pt, double r, double lmax)
    {
      double tag = ((double)best.Tag);
      double tag2 = ((double)pt.Tag);
      if (pt.x < best.x && ((pt.x + r)) <= lmax)
      {
        return true;
      }
      if (((best.x + r)) <= lmax && (pt.x + r) > lmax)
      {
        return false;
      }
      if (tag2 < tag)
        return true;

      if (tag2 == tag)
      {
        if (pt.x < best.x)
          return true;

        if (pt.x > best.x)
          return false;

        if (pt.y < best.y)
          return true;
      }
      return false;
    }

    //Comparison function expands on the X rule.
    private bool ComparePosDX(Point2d best, Point2d pt, double r, double lmax)
    {
      // Tag 2 at x 5 scores 7 and beats Tag 0 at x 8, which scores 8; equal sums fall back to
      // ComparePosX. Tags are maintained only when compx is false, the only case in which
      // NestCircle uses this rule.
      double tag = ((double)best.Tag) + best.x;
      double tag2 = ((double)pt.Tag) + pt.x;
      if (tag2 < tag)
        return true;
      if (tag2 > tag)
        return false;
      return ComparePosX(best, pt, r, lmax);
    }

    //Prefer minimum in the x direction.
    private bool ComparePosX(Point2d best, Point2d pt, double r, double lmax)
    {

      if (pt.x < best.x)
        return true;

      if (pt.x > best.x)
        return false;

      if (pt.y < best.y)
        return true;

      return false;
    }

    //First three simple choices prefering bottom left when possible.

    private bool ComparePosFirst(Point2d best, Point2d pt, double r, double lmax)
    {
      if (pt.x < best.x)
        return true;

      if (pt.x > best.x)
        return false;

      if (pt.y < best.y)
        return true;

      return false;
    }



    /// <summary>
    /// Highest y wins; among equal y, an x less than or equal to best's replaces it, so of fully
    /// equal points the last one examined is kept.
    /// </summary>
    private bool ComparePosSecond(Point2d best, Point2d pt, double r, double lmax)
    {
      if (pt.y > best.y)
        return true;

      if (pt.y < best.y)
        return false;

      if (pt.x <= best.x)
        return true;

      return false;
    }

    /// <summary>
    /// Largest x wins; ties go to the larger or equal y.
    /// </summary>
    private bool ComparePosThird(Point2d best, Point2d pt, double r, double lmax)
    {
      if (pt.x > best.x)
        return true;

      if (pt.x < best.x)
        return false;

      if (pt.y >= best.y)
        return true;

      return false;
    }

    /// <summary>
    /// Largest x wins; ties go to the smaller or equal y.
    /// </summary>
    private bool ComparePosFourth(Point2d best, Point2d pt, double r, double lmax)
    {
      if (pt.x > best.x)
        return true;

      if (pt.x < best.x)
        return false;

      if (pt.y <= best.y)
        return true;

      return false;
    }

    /// <summary>
    /// Seeds a radius's list with the bottom-left and top-left corners of the box shrunk by the
    /// radius: a box (0,0)-(10,5) with radius 1 gives (1,1) and (1,4). Tag starts at
    /// double.MaxValue so the first clearance measured in AddPositions replaces it.
    /// </summary>
    private static void InitialPos(Extents2d bb, Dictionary<double, LinkList<Point2d>> cach, MyCircle c)
    {
      LinkList<Point2d> l = new LinkList<Point2d>();
      Extents2d nbb = new Extents2d(bb);

      nbb.Offset(-c.Radius);

      //starting points for new circle
      Point2d bl = nbb.BottomLeft;
      bl.Tag = double.MaxValue; //hole degree.
      Point2d tl = nbb.TopLeft;
      tl.Tag = double.MaxValue;

      l.AddLast(bl);
      l.AddLast(tl);

      cach[c.Radius] = l;
    }

    /// <summary>
    /// Starts from the smallest gap to the walls pt does not touch, where a gap under 1e-9 counts
    /// as touching. It then lowers that to the clearance from each placed circle except indices c1
    /// and c2. A point on the left wall, 3 above the bottom and 1 below the top, starts at 1, and a
    /// circle with clearance 0.5 lowers it to 0.5. Any value at or below 1e-6 returns 0 at once.
    /// </summary>
    private double HoleDegree(Point2d pt, Extents2d rect, List<MyCircle> res, int c1, int c2, double radius)
    {
      double e = Double.MaxValue;
      double d1 = pt.x - rect.Left;
      double d2 = pt.y - rect.Bottom;
      double d3 = rect.Top - pt.y;
      if (d1 < 0.000000001 && d2 < 0.000000001)
      {
        e = d3;
      }
      else if (d1 < 0.000000001 && d3 < 0.000000001)
      {
        e = d2;
      }
      else if (d2 < 0.000000001 && d3 < 0.000000001)
      {
        e = d1;
      }
      else if (d1 < 0.000000001)
      {
        e = Math.Min(d2, d3);
      }
      else if (d2 < 0.000000001)
      {
        e = Math.Min(d1, d3);
      }
      else if (d3 < 0.000000001)
      {
        e = Math.Min(d1, d2);
      }
      else
      {
        e = Math.Min(d1, Math.Min(d2, d3));
      }

      for (int i = 0; i < res.Count; i++)
      {
        if (i == c1 || i == c2)
          continue;
        var cres = res[i];
        double d = (pt.Distance(cres.Center) - radius - cres.Radius);

        if (d < e)
        {
          e = d;
        }
        if (e <= 0.000001)
          return 0.0;
      }

      if (e == double.MaxValue)
        e = 0;
      return e;
    }

    /// <summary>
    /// Requires pt inside rect within 1e-9. Shrinking radius by 1e-9 lets exactly touching circles,
    /// which is how candidates are built, pass the overlap test; squared distances avoid a square
    /// root.
    /// </summary>
    private bool CheckValid(Point2d pt, Extents2d rect, List<MyCircle> res, double radius)
    {
      if (pt.x < rect.Left - 0.000000001 || pt.x > rect.Right + 0.000000001 || pt.y < rect.Bottom - 0.000000001 || pt.y > rect.Top + 0.000000001)
      {
        return false;
      }
      radius -= 0.000000001;
      foreach (var c in res)
      {
        var dx = pt.x - c.Center.x;
        var dy = pt.y - c.Center.y;

        if ((dx * dx + dy * dy) < (c.Radius + radius) * (c.Radius + radius))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Checks the bottom, right, top and left edges in that order, keeping crossings only within
    /// each edge's span. An edge at distance d below r is crossed at ±sqrt(r² - d²) along it:
    /// center (5,2), r 3 and bottom edge 0 give x = 5 ± 2.236. A tangent edge, where d equals r,
    /// yields no point because the test is strict.
    /// </summary>
    private List<Point2d> IntersectCircleBox(double cx, double cy, double r, double xmin, double ymin, double xmax, double ymax)
    {
      var res = new List<Point2d>();

      //Find intersects with the box edges.
      var r2 = r * r;
      double dx = Math.Abs(ymin - cy);
      double x, y;
      if (r > dx)
      {
        y = Math.Sqrt(r2 - dx * dx);
        x = cx - y;
        if (x <= xmax && x >= xmin)
          res.Add(new Point2d(x, ymin));
        x = cx + y;
        if (x <= xmax && x >= xmin)
          res.Add(new Point2d(x, ymin));
      }

      dx = Math.Abs(xmax - cx);
      if (r > dx)
      {
        y = Math.Sqrt(r2 - dx * dx);
        x = cy - y;
        if (x <= ymax && x >= ymin)
          res.Add(new Point2d(xmax, x));
        x = cy + y;
        if (x <= ymax && x >= ymin)
          res.Add(new Point2d(xmax, x));
      }


      dx = Math.Abs(ymax - cy);
      if (r > dx)
      {
        y = Math.Sqrt(r2 - dx * dx);
        x = cx + y;
        if (x <= xmax && x >= xmin)
          res.Add(new Point2d(x, ymax));
        x = cx - y;
        if (x <= xmax && x >= xmin)
          res.Add(new Point2d(x, ymax));
      }

      dx = Math.Abs(xmin - cx);
      if (r > dx)
      {
        y = Math.Sqrt(r2 - dx * dx);
        x = cy + y;
        if (x <= ymax && x >= ymin)
          res.Add(new Point2d(xmin, x));
        x = cy - y;
        if (x <= ymax && x >= ymin)
          res.Add(new Point2d(xmin, x));
      }
      return res;
    }
  }
}
