/*
 * Registers a FormulaLAB user command whose Execute picks one part, stops quietly unless the part
 * has operations, and opens FormulaLabForm on it as a modal dialog. The private routines plan and
 * draw feed profiles. Test3 echoes feed and lag for each material thickness. Test2 builds one
 * NCBlock2 per flattened edge of a picked poly, runs forward and backward feed passes, and draws
 * the path and a feed chart coloured from red to yellow. Test blends each corner with a Bezier2dQ
 * whose feed is capped by its largest value from Curvature, then raises the feeds with Planner;
 * SelectPoly, IsOutsideCorner and PlotColorCoded are shared helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;

namespace Cam2d2
{
    /// <summary>
    /// A user command that opens the feed-rate lab dialog for one selected part that has
    /// operations.
    /// </summary>
    public class CommandFormulaLab:IUserCommand
    {
        public void Execute()
        {

            Material2 mat; Machine2 mac;
            CamAPI.GetMatMac(out mat, out mac);

            LinkListNode<Entity> ll = CamAPI.SelectPart();
            // A null node means nothing was picked, and the command ends without a message.
            if (ll == null) { return; } //ERROR

            EntityPart ep = ll.Data as EntityPart;
            // The as cast gives null for a non-part entity, and this line then throws.
            if (ep.Part.OperationsCount <= 0) { return; } //ERROR

            // The dialog is modal and is disposed when it closes.
            using (FormulaLabForm f = new FormulaLabForm(ep))
            {
                f.ShowDialog();
            }
        }

        /// <summary>
        /// For each available thickness, selects it on the material and echoes the medium-quality
        /// feed and the lag at that feed; the last thickness stays selected afterwards.
        /// </summary>
        void Test3()
        {
            Material2 mat; Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac)) { return; }

            CommandCuttingLAB tmp = new CommandCuttingLAB();

            foreach (MaterialThickness m in mat.AvailableThicknesses)
            {
                mat.SelectedThickness = m;

                double feed = mat.HighFeed(mac, Quality.Medium);
                double lag = tmp.CalcLAG(feed, m.Thickness, 255);
                // prec is the lag as a percentage of the thickness: a lag of 0.5 at thickness 10
                // gives 5.
                double prec = lag / m.Thickness * 100;

                double precAdj = m.Thickness / 100;
                precAdj *= 0.05;
                precAdj += 0.05;
                precAdj = 1 - precAdj;
                precAdj *= 0.1;
                precAdj = 0.09;
                double dsQ = precAdj * m.Thickness;
                double dsQFeed = tmp.CalcFeed(dsQ, m.Thickness, 255);

                CoreAPI.EchoLine(

                    "thickness " + m.Thickness.ToString() + " medium quality feed " + feed.ToString("F4")
                    + " lag " + lag.ToString("F4")
                    + " precision " + prec.ToString("F2")
                    + " adjusted " + dsQFeed.ToString("F4")
                    );
            }
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            // The name and the unique id are the same string, and shortkey is left unchanged.
            name = "FormulaLAB";
            unique_id = "FormulaLAB";

            // Registers the id with CommandCustom each time the info is queried.
            CommandCustom.Add(unique_id, true);
        }

        void Test2()
        {
            Material2 mat; Machine2 mac;
            // Stops silently when material and machine are not available; the picked poly is
            // cleaned and flattened to tolerance 0.001 before the blocks are built.
            if (!CamAPI.GetMatMac(out mat, out mac)) { return; }

            Poly2d pl = SelectPoly("Select a part");
            pl.Clean(0.001);
            Poly2d plfl = pl.Flatten(0.001, FlattenMode.None);

            double xMaxRate = 0.1;
            double acc = 10;
            double feed = 20;

            CommandCuttingLAB tmp = new CommandCuttingLAB();
            // feed is replaced by CalcFeed's value for a distance of 8 % of the thickness, and
            // edgeFeed, the speed at both ends of the path, is 30 % of it: a feed of 10 gives 3.
            feed = tmp.CalcFeed(0.08 * mat.Thickness, mat.Thickness, 255);
            double edgeFeed = feed * 0.3;

            // With feed 10, edgeFeed 3 and corner 20, the slowing distance below is (100 − 9) / 40
            // = 2.275.
            double corner = 20;
            // The distance to slow from feed to edgeFeed at deceleration corner, from v² = u² +
            // 2as.
            double startLength = (feed * feed - edgeFeed * edgeFeed) / (2 * corner);

            List<NCBlock2> blocks = new List<NCBlock2>();
            // Each flattened element becomes one block, and all blocks share the same feed,
            // xMaxRate and startLength.
            foreach (Arc2d a in plfl)
            {
                blocks.Add(new NCBlock2(
                    a.Start,
                    a.End,
                    feed,
                    xMaxRate,
                    startLength
                    ));
            }

            // The first block enters at edgeFeed, matching the exit that is forced on the last
            // block after the passes.
            blocks[0].EntryFeed = edgeFeed; ;
            // CalcCorner is called on each block with its successor, in path order, before any
            // feed pass reads the entry feeds.
            for (int i = 1; i < blocks.Count; i++)
            {
                blocks[i - 1].CalcCorner(blocks[i]);
            }

            // Sets each block's TStart to the previous block's TEnd; the first block keeps its own
            // start.
            for (int i = 1; i < blocks.Count; i++)
            {
                blocks[i].TStart = blocks[i - 1].TEnd;
            }

            foreach (NCBlock2 nc in blocks)
            {
                // Forward pass: each block's entry feed is at least edgeFeed, and its commanded
                // feed is capped at what it can reach over its length.
                nc.EntryFeed = Math.Max(edgeFeed, nc.EntryFeed);
                nc.CommandedFeed = Math.Min(nc.CommandedFeed,
                    Math.Sqrt(nc.EntryFeed * nc.EntryFeed + 2 * nc.acc * nc.TLength));
            }

            // Backward pass: starting from edgeFeed at the end of the path, each entry feed is
            // capped so that the block after it can still be reached by braking.
            int ind = blocks.Count - 1;
            // Example: edgeFeed 3, acc 10 and TLength 2 cap the last entry feed at √(9 + 40) = 7.
            blocks[ind].EntryFeed = Math.Min(blocks[ind].EntryFeed,
                Math.Sqrt(edgeFeed * edgeFeed + 2 * blocks[ind].acc * blocks[ind].TLength));

            while (ind > 0)
            {
                // n keeps the index of the later block, whose entry feed is already capped, before
                // ind steps back.
                int n = ind;
                ind--;
                blocks[ind].EntryFeed = Math.Min(blocks[ind].EntryFeed,
                    Math.Sqrt(blocks[n].EntryFeed * blocks[n].EntryFeed + 2 * blocks[ind].acc * blocks[ind].TLength));
            }

            // Second forward pass: an entry feed is raised only as far as the previous block can
            // accelerate, and each exit feed is then matched to the next block's entry.
            for (int i = 0; i < blocks.Count - 1; i++)
            {
                NCBlock2 blk0 = blocks[i];
                NCBlock2 blk1 = blocks[i + 1];

                if (blk0.EntryFeed < blk1.EntryFeed)
                {
                    blk1.EntryFeed = Math.Min(blk1.EntryFeed, Math.Sqrt(blk0.EntryFeed * blk0.EntryFeed + 2 * blk0.acc * blk0.TLength));
                }

                blk0.ExitFeed = blk1.EntryFeed;
            }

            blocks[blocks.Count - 1].ExitFeed = edgeFeed;


            // Each block is split into smaller blocks, kept in path order, and these are what get
            // drawn.
            List<NCBlock2> par = new List<NCBlock2>();
            foreach (NCBlock2 blk in blocks)
            {
                par.AddRange(blk.Split());
            }



            // The colour scale maps edgeFeed to 0 (red) and feed to 1 (yellow): with edgeFeed 3
            // and feed 10, a speed of 6.5 lands at 0.5.
            double minFeed = edgeFeed;
            double maxFeed = feed;

            ColorMap map = new ColorMap();
            map.Add(0.0, Color.Red);
            map.Add(1.0, Color.Yellow);


            // chart plots feed against distance travelled: x is the running length pos and y is
            // each piece's entry and exit feed.
            Poly2d chart = new Poly2d();

            double pos = 0;

            foreach (NCBlock2 nc in par)
            {
                double entry = nc.EntryFeed;
                double exit = nc.ExitFeed;

                chart.Add(new Line2d(
                    pos, entry,
                    pos + nc.Length, exit
                    ));

                pos += nc.Length;
                // The piece itself is drawn at its real position, coloured from its entry feed at
                // the start to its exit feed at the end.
                ColorLine l = new ColorLine(
                    nc.l.Start, nc.l.End,
                    map.Get((entry - minFeed) / (maxFeed - minFeed)),
                    map.Get((exit - minFeed) / (maxFeed - minFeed))
                    );

                l.LineWeightID = LineWeightID.LW0_50;
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, l);
            }

            // The chart segments use the same scale and take each end's colour from its y value,
            // which is a feed.
            foreach (Arc2d a in chart)
            {
                ColorLine l = new ColorLine(
                    a.Start, a.End,
                    map.Get((a.Start.y - minFeed) / (maxFeed - minFeed)),
                    map.Get((a.End.y - minFeed) / (maxFeed - minFeed))
                    );

                l.LineWeightID = LineWeightID.LW0_50;
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, l);
            }
        }

        void Test()
        {
            Poly2d pl = SelectPoly("Select a part");
            Poly2d plfl = pl.Flatten(0.01, FlattenMode.None);

            double xMaxRate = 0.05;
            double acc = 150;
            double jerk = 2000;
            double feed = 35;

            // The picked poly is flattened to tolerance 0.01, and blocks are collected in path
            // order: a straight run up to each blend, then the blend itself.
            List<NCBlock> blocks = new List<NCBlock>();

            Point2d cur = plfl.Start;

            for (int i = 1; i < plfl.EdgeCount; i++)
            {
                // Each pass handles the corner shared by edge i − 1 and edge i.
                Arc2d a0 = plfl.Arc(i - 1);
                Arc2d a1 = plfl.Arc(i);

                // A corner blend may use at most half of the shorter edge, so neighbouring blends
                // never overlap.
                double ds = Math.Min(a0.Length, a1.Length) * 0.5;

                Point2d p0 = a0.Start;
                Point2d p1 = a0.End;
                Point2d p2 = a1.End;

                // n0 and n1 are unit vectors along the two edges that meet at the corner point p1.
                Vector2d n0 = new Vector2d(p1, p0);
                Vector2d n1 = new Vector2d(p1, p2);

                n0.Normalize();
                n1.Normalize();

                double theta = Math.Abs(n0.DifferentialAngle(n1));
                // At 3.14 the term 2 + 2cos(theta) in x is about 2.5e-6, so the clamp keeps the
                // divisor above zero.
                if (theta > 3.14) { theta = 3.14; }

                double m = 0.48148683133516296 * Math.Pow(theta, 0.9927);

                // Example: theta = 0 gives m = 0, so x = 32 · 0.05 / (16 · 2) = 0.05, L1 = 0 and L
                // = 0.05.
                double x = 32.0 * xMaxRate / ((7 * m + 16) * Math.Sqrt(2 + 2 * Math.Cos(theta)));
                double L1 = x * m;
                double L = L1 * 2 + x;

                // The blend is shrunk by 10% each pass until it fits within ds, so the empty
                // branch below never runs.
                while (L > ds)
                {
                    x = x * 0.9;
                    L1 = x * m;
                    L = L1 * 2 + x;
                }

                if (L > ds) //do nothing, this is too small
                {

                }
                else
                {
                    // Three control points lie along n0 at distances L, L − L1 and x from p1, and
                    // three mirror them along n1, so the curve runs from pt0 to pt6.
                    Point2d pt0 = p1 + n0 * L;
                    Point2d pt1 = p1 + n0 * (L - L1);
                    Point2d pt2 = p1 + n0 * (L - 2 * L1);
                    Point2d pt6 = p1 + n1 * L;
                    Point2d pt5 = p1 + n1 * (L - L1);
                    Point2d pt4 = p1 + n1 * (L - 2 * L1);

                    Bezier2dQ b = new Bezier2dQ(pt0, pt1, pt2, pt4, pt5, pt6);

                    Poly2d pl2 = new Poly2d();

                    double maxKappa = 0;
                    // Samples t from 0 to 1 in steps of 0.01; the limit of 1.005 keeps t = 1
                    // despite rounding. It keeps the largest curvature to cap the feed at acc /
                    // maxKappa.
                    for (double t = 0; t <= 1.005; t += 0.01)
                    {
                        pl2.Add(b.Eval(t));
                        double kappa = Curvature(m, t, theta, L);
                        if (kappa > maxKappa)
                        {
                            maxKappa = kappa;
                        }
                    }

                    // blFeed holds the length of the sampled blend polyline, not a feed.
                    double blFeed = pl2.Length;

                    blocks.Add(new NCBlock(new Line2d(cur, pt0), feed));
                    // A zero maxKappa makes acc / maxKappa infinite in double arithmetic, so
                    // Math.Min then keeps feed.
                    blocks.Add(new NCBlock(b, Math.Min(feed, acc / maxKappa), blFeed));

                    // The next straight run starts where this blend ends.
                    cur = pt6;
                }

            }

            // The closing straight run ends at the poly's end; with a single edge it is the only
            // block.
            blocks.Add(new NCBlock(new Line2d(cur, plfl.End), feed));

            Planner(blocks, acc, jerk);

            foreach (NCBlock b in blocks)
            {
                b.Plot(CadColor.Red);
                CoreAPI.EchoLine(b.ToString());
            }
        }

        /// <summary>
        /// Raises every feed together by a step that doubles each pass, 1, 2, 4 and so on, capped
        /// at MaxFeed. It stops at the first block that IsValid rejects.
        /// </summary>
        void Planner(List<NCBlock> blocks, double Amax, double Jmax)
        {
            // All feeds start at 1 and rise together, so the blocks share one speed until MaxFeed
            // caps some of them.
            foreach (NCBlock b in blocks)
            {
                b.Feed = 1.0;
            }

            double ds = 1.0;

            // Each pass checks a different block i, so there are at most Count − 2 raises, and
            // fewer than three blocks leave every feed at 1. After three raises an uncapped feed
            // is 1 + 1 + 2 + 4 = 8.
            for (int i = 1; i < blocks.Count - 1; i++)
            {
                NCBlock c = blocks[i];
                NCBlock p = blocks[i - 1];
                NCBlock n = blocks[i + 1];

                if (!c.IsValid(p, n, Amax, Jmax))
                {
                    break;
                }

                foreach (NCBlock b in blocks)
                {
                    b.Feed += ds;
                    if (b.Feed > b.MaxFeed) { b.Feed = b.MaxFeed; }
                }

                ds = ds * 2;
            }

        }

        /// <summary>
        /// Evaluates a closed-form curvature at parameter u from the n, ang and Lt that Test passes
        /// in (its m, theta and L). The numerator has the factors u, u − 1 and sin(ang), so the
        /// result is zero at both ends of the blend and for ang = 0. A negative result never
        /// replaces maxKappa in Test, which starts at 0.
        /// </summary>
        double Curvature(double n, double u, double ang, double Lt)
        {
            double s = Math.Sin(ang);
            double c = Math.Cos(ang);

            double u2 = u * u;
            double u3 = u2 * u;
            double u4 = u3 * u;
            double u5 = u4 * u;
            double u6 = u5 * u;
            double u7 = u6 * u;
            double u8 = u7 * u;

            double A = (1 - c) * (72 - 72 * n + 18 * n * n);
            double B = 288 * c + 288 * n * (1 - c) - 72 * n * n * (1 - c);
            double C = 432 * (1 - c) + 432 * n * c + n * n * (116 - 100 * c);

            double D = 288 * (c - 1) + 288 * n * (1 - c) + 48 * n * n * (c - 2);
            double E = 72 * (1 - c) - 60 * n * (1 - c) + 6 * n * n * (5 + c);
            double F = 24 * n * (c - 1) + 8 * n * n * (2 - c);
            double G = 12 * n * (1 + c) + 12 * n * n;

            double Ps = A * u8 + B * u7 + C * u6 + D * u5 + E * u4 + F * u3 + G * u2 + n * n;

            return -12 * (2 * n + 1) * n * u * s * (u - 1) * (n * u - 2 * u - 2 * n * u * u * u + n * u * u * u * u + 4 * u * u * u - 2 * u * u * u * u + 1) / (Lt * Math.Pow(Ps, 3.0 / 2.0));
        }

        /// <summary>
        /// Converts the picked entity to a polyline with ToPoly.
        /// </summary>
        Poly2d SelectPoly(string prompt)
        {
            LinkListNode<Entity> curPart;
            CoreAPI.SelectEntity(out curPart, prompt);
            return curPart.Data.ToPoly();
        }

        /// <summary>
        /// A vertex at either end of the poly counts as outside. Elsewhere n0 points back along the
        /// incoming edge and n1 forward along the outgoing one, and a counterclockwise turn from n0
        /// to n1 above π marks an inside corner. A straight continuation gives exactly π and stays
        /// outside.
        /// </summary>
        bool IsOutsideCorner(Poly2d pl, int pos)
        {
            bool b = true;

            if (pos <= 0) { return b; }
            if (pos >= pl.NodeCount - 1) { return b; }

            Arc2d start = pl.Arc(pos - 1);
            Arc2d end = pl.Arc(pos);

            Vector2d n0 = Vector2d.CreateFromAngle(start.EndTangent + Math.PI);    //in
            Vector2d n1 = Vector2d.CreateFromAngle(end.StartTangent);              //out

            if (n0.AngleCCW(n1) > Math.PI) { b = false; }

            return b;
        }

        void PlotColorCoded(List<NCSeg> split)
        {
            ColorMap map = new ColorMap();
            map.Add(0.0, Color.Red);
            map.Add(1.0, Color.Yellow);

            // Feed range over all segments. When all feeds are equal the range is widened by 0.1
            // so the colour scale never divides by zero.
            double min = double.MaxValue;
            double max = 0;

            foreach (NCSeg s in split)
            {
                if (s.EntryFeed < min) { min = s.EntryFeed; }
                if (s.ExitFeed < min) { min = s.ExitFeed; }

                if (s.EntryFeed > max) { max = s.EntryFeed; }
                if (s.ExitFeed > max) { max = s.ExitFeed; }
            }

            if (min == max) { max += 0.1; }

            // Arcs are drawn as ColorArc and straight segments as ColorLine, each coloured from
            // its entry feed at the start to its exit feed at the end. Example: min 2, max 6 and a
            // feed of 4 give map position 0.5.
            foreach (NCSeg s in split)
            {
                Arc2d seg = s.Arc;

                if (!seg.Linear)
                {
                    ColorArc a = new ColorArc(seg, map.Get((s.EntryFeed - min) / (max - min)), map.Get((s.ExitFeed - min) / (max - min)));
                    a.LineWeightID = LineWeightID.LW0_50;
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, a);
                }
                else
                {
                    ColorLine l = new ColorLine(seg.Start, seg.End, map.Get((s.EntryFeed - min) / (max - min)), map.Get((s.ExitFeed - min) / (max - min)));
                    l.LineWeightID = LineWeightID.LW0_50;
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, l);
                }
            }
        }
    }
}
