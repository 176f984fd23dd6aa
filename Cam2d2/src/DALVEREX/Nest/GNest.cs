/*
 * Packs 2D regions into a rectangular sheet by working on cell grids. GPart keeps one rotated copy
 * of a region per angle step, each with its own grid and world transform. GNest places the parts
 * and tracks the grid overlap of every pair in shared GStat entries. Run first builds a nest by
 * scanning rows bottom-up and left to right; each call then lowers the usable height and moves
 * parts until no pair overlaps. When a full pass leaves the penalized overlap sum unchanged, the
 * pairs with the highest overlap-to-penalty ratio get penalties. Gridsize and Lambda are static,
 * so every nest and part shares them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest {
    /// <summary>
    /// Width, Height and part positions are in grid cells, and GridToWorld converts cells to world
    /// units. Construct the GNest before adding parts, because the GPart constructor builds its
    /// first grid with the static Gridsize.
    /// </summary>
    public class GNest {
        public List<GPart> Parts = new List<GPart>();
        /// <summary>
        /// Pair statistics indexed by part index. [i,j] and [j,i] hold one shared GStat and the
        /// diagonal stays null, which is why every loop skips j == idx. It is null until the first
        /// Run calls Initialize.
        /// </summary>
        public GStat[,] Stat;
        /// <summary>
        /// Sum of the parts' world areas, set in Initialize; CalcPartWeights and Utilization divide
        /// by it or into it.
        /// </summary>
        public double PartArea;
        public Extents2d Sheet;
        /// <summary>
        /// Fraction of Height removed by each Run, rounded up to at least one cell.
        /// </summary>
        public double Decrease=0.01;
        /// <summary>
        /// Weight of one penalty point in augmented overlap. Initialize sets it to 2% of the
        /// largest part grid area, truncated, so parts under 50 cells make it zero, and augmented
        /// overlap then equals raw overlap.
        /// </summary>
        public static int Lambda = 1;
        public static double Gridsize = 1;
        /// <summary>
        /// Usable sheet width in cells, fixed by InitialNest; Height is the top of the initial nest
        /// and shrinks with each Run.
        /// </summary>
        public int Width;
        public int Height;
        private Random rnd = new Random();
        /// <summary>
        /// CAD entities drawn by the last Plot, erased by the next one.
        /// </summary>
        public List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
        /// <summary>
        /// Highest drawn top in world units from the last Plot.
        /// </summary>
        public double PlotHeight;

        public GNest(Extents2d sheet, double gridsize) {
            Sheet = sheet;
            // Static, so constructing another nest changes the cell size used by every GPart grid
            // built afterwards.
            GNest.Gridsize=gridsize;
        }

        /// <summary>
        /// rot is the rotation step in radians. Add all parts before the first Run, because
        /// Initialize sizes Stat from Parts.Count only once.
        /// </summary>
        public void AddPart(Region2d prt, double rot) {
            Parts.Add(new GPart(prt, rot));
        }

        /// <summary>
        /// Runs one height-reduction step. The first call builds the initial nest. Each call then
        /// lowers Height and shifts parts until the augmented overlap is zero. It returns true when
        /// the lower height was reached, and false on Escape, when Height is 1 or less, or when the
        /// lower height would be below the tallest part.
        /// </summary>
        public bool Run() {
            // Only the first call builds Stat and the initial layout; later calls continue from
            // the current positions.
            if (Stat == null) {
                Initialize();
                Plot(CadColor.Red);
            }
            if (Height <= 1)
                return false;
            // Penalties are forced back to zero after 5·n² cycles since the last reset; 20 parts
            // give 2000 cycles.
            int timeout = 5 * Parts.Count * Parts.Count;
            List<int> randomParts = new List<int>();
            for (int i = 0; i < Parts.Count; i++)
                randomParts.Add(i);
            // Example: Height 250 gives ceil(2.5) = 3 and a new Height of 247; Height 40 gives
            // 0.4, raised to 1.
            int heightDec = (int)Math.Ceiling(Height * Decrease);
            if (heightDec < 1) heightDec = 1;
            // This check runs before Height changes, so a refusal leaves the nest as it was.
            foreach (GPart p in Parts)
                if (p.Height > Height - heightDec)
                    return false;
            Height -= heightDec;
            // Parts sticking out above the new height are pushed down first. Penalties from the
            // previous height are then cleared, so the loop starts from raw overlap.
            HeightDecreased();
            ResetPenalties();
            int lastOverlap = OverlapA();
            int cycles = 0;
            int timeoutCounter = 0;
            int minCostCycles = 0;
            int randomCycles = 0;
            // A pair's augmented overlap is zero exactly when its raw overlap is zero, so the loop
            // ends only when no pair overlaps, or on Escape.
            while (lastOverlap>0) {
                // Holding Control redraws the layout in green with live counters.
                if (CoreAPI.IsControlDown()) {
                    Plot(CadColor.Green);
                    CoreAPI.TemporaryInfoText = LTF._("Costmin: ") + lastOverlap + LTF._(" Iteration: ") + Overlap() + LTF._(" Cycles: ") + cycles + LTF._(" timeout: ") + minCostCycles + LTF._(" random: ") + randomCycles;
                }
                // Lets the window handle its messages between passes.
                Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) return false;
                // Besides the timeout, each cycle has a 0.1% chance of a reset.
                if ((timeoutCounter > timeout) || (rnd.NextDouble() < 0.001)) {
                    timeoutCounter = 0;
                    randomCycles++;
                    ResetPenalties();
                }
                // Each pass visits every part once, in a fresh random order.
                Calc.RandomShuffle(randomParts, rnd);
                foreach (int pidx in randomParts) {
                    Application.DoEvents();
                    MovePart2(pidx);
                }

                int newOverlap = OverlapA();
                // A pass that leaves the augmented sum unchanged counts as stuck; penalties then
                // raise the cost of the worst pairs.
                if (newOverlap == lastOverlap) {
                    Penalize();
                }
                lastOverlap = newOverlap;
                cycles++;
                timeoutCounter++;
            }
            return true;
        }

        /// <summary>
        /// Adds one penalty to every pair whose Utility is above 90% of the largest Utility.
        /// Example: utilities 10, 9.5 and 8 give a threshold of 9, so only the first two pairs are
        /// penalized. Pairs without overlap have Utility 0 and are never above the threshold, so
        /// they are never penalized.
        /// </summary>
        private void Penalize() {
            double maxUtility = -1;
            for (int i = 0; i < Parts.Count; i++) {
                for (int j = i + 1; j < Parts.Count; j++) {
                    double u=Stat[i,j].Utility;
                    if (u > maxUtility)
                        maxUtility = u;
                }
            }
            maxUtility -= maxUtility * 0.1;
            for (int i = 0; i < Parts.Count; i++) {
                for (int j = i + 1; j < Parts.Count; j++) {
                    if (Stat[i, j].Utility > maxUtility)
                        Stat[i,j].Penalty++;
                }
            }
        }

        /// <summary>
        /// Raw overlap over every unordered pair, each counted once because j starts above i.
        /// </summary>
        public int Overlap() {
            int sum = 0;
            for (int i = 0; i < Parts.Count; i++) {
                for (int j = i + 1; j < Parts.Count; j++) {
                    sum += Stat[i,j].Overlap;
                }
            }
            return sum;
        }
        /// <summary>
        /// Same sum with penalties added, which is the cost Run drives to zero.
        /// </summary>
        public int OverlapA() {
            int sum = 0;
            for (int i = 0; i < Parts.Count; i++) {
                for (int j = i + 1; j < Parts.Count; j++) {
                    sum += Stat[i, j].AugmentedOverlap;
                }
            }
            return sum;
        }
        /// <summary>
        /// Raw overlap between part idx and all the others, read from the symmetric Stat.
        /// </summary>
        public int Overlap(int idx) {
            int sum = 0;
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx) {
                    sum += Stat[j, idx].Overlap;
                }
            }
            return sum;
        }
        public int OverlapA(int idx) {
            int sum = 0;
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx) {
                    sum += Stat[j, idx].AugmentedOverlap;
                }
            }
            return sum;
        }
        
        /// <summary>
        /// Computes overlap from the current grid positions instead of reading Stat, so the Find
        /// methods can test positions that have not been placed yet. Boxes that are strictly apart
        /// return 0 without a grid test, while boxes that only touch still go to OverlapArea. The
        /// augmented form adds Lambda times the pair's penalty only when cells really overlap, in
        /// the same way as GStat.AugmentedOverlap.
        /// </summary>
        public int Overlap(int idx1,int idx2,bool augmented) {
            GPart a = Parts[idx1];
            GPart b = Parts[idx2];
            if (a.Right < b.Left) return 0;
            if (a.Left > b.Right) return 0;
            if (a.Top < b.Bottom) return 0;
            if (a.Bottom > b.Top) return 0;

            int overlap = a.Grid.OverlapArea(b.Grid);

            if (overlap > 0 & augmented)
                overlap += Lambda * Stat[idx1, idx2].Penalty;
            return overlap;
        }
        /// <summary>
        /// Only the upper triangle is cleared, which covers every pair because the entries are
        /// shared.
        /// </summary>
        public void ResetPenalties() {
            for (int i = 0; i < Parts.Count; i++)
                for (int j = i+1; j < Parts.Count; j++)
                    Stat[i,j].Penalty= 0;
        }

        /// <summary>
        /// Erases what the previous Plot drew, then draws each part's current rotation moved by its
        /// accumulated Matrix. PlotHeight records the highest top drawn. The region is drawn from a
        /// copy, so the transform leaves the stored region untouched.
        /// </summary>
        public void Plot(int col) {
            CoreAPI.CurrentDrawing.EraseEntities(ents);
            ents.Clear();
            PlotHeight = 0;
            foreach (GPart p in Parts) {
                Region2d r = new Region2d(p.Region);
                r.Transform(p.Matrix);
                double t=r.Extents.Top;
                if(t>PlotHeight)
                    PlotHeight = t;
                ents.AddRange(CadAPI.AddRegion(r, col));
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

        }

        private void Initialize() {
            // Must run before anything reads Stat, and it runs only once, from Run.
            Stat = new GStat[Parts.Count,Parts.Count];
            PartArea = 0;
            int maxGridArea = 0;
            for (int i = 0; i < Parts.Count; i++) {
                PartArea += Parts[i].Area;
                int a = Parts[i].Grid.Area();
                if (a > maxGridArea)
                    maxGridArea = a;
                // One GStat per unordered pair, stored under both orders, so a single write in
                // PlacePart updates both views.
                for (int j = i + 1; j < Parts.Count; j++) {
                    GStat stat = new GStat();
                    Stat[i, j] = stat;
                    Stat[j, i] = stat;
                }
            }
            // Example: a largest grid area of 1234 cells gives Lambda 24.
            Lambda = (int)(maxGridArea*0.02);
            InitialNest();
        }
        private void InitialNest() {
            SpanGrid sheetGrid = CreateSheetGrid();
            int hh = sheetGrid.Height;
            int ww = sheetGrid.Width;
            // Weights divide by PartArea, which Initialize has just summed.
            CalcPartWeights();
            List<int> randomParts = SortParts(0.95);
            foreach (int i in randomParts) {
                GPart p = Parts[i];
                int yy = 0;
                int xx = 0;
                // A part with no free spot keeps its current position, leaves Height unchanged and
                // is left for the overlap loop to settle.
                if (FindPosFromLeft(p, sheetGrid, ref xx, ref yy)) {
                    // Positions found on the sheet grid are stored one cell lower and further
                    // left, and Width below is the sheet grid width less two cells; the two
                    // adjustments match.
                    p.Pos = new Point(xx - 1, yy - 1);
                    if(p.Top>Height)
                        Height=p.Top;
                    // Adds the part's grid to the sheet grid, so later Overlap tests on it include
                    // this part.
                    sheetGrid.Insert(p.Grid,xx,yy);
                }
            }
            Width = sheetGrid.Width - 2;
            // Stat overlaps start at zero. Placing each part again at its own position fills in
            // the real pairwise overlap before any Run loop reads it.
            for (int i = 0; i < Parts.Count; i++)
                PlacePart(i, Parts[i].Left, Parts[i].Bottom);
        }
        /// <summary>
        /// Returns the first free spot, scanning rows from y = 0 upward and, within a row, from x =
        /// 0 rightward, so a lower spot always beats one further left. s.Overlap sets jump, the
        /// step to the next column tried, and jump goes back to 1 on each new row. Both bounds are
        /// strict, so spots where the part would end exactly at the grid's top or right edge are
        /// not tried.
        /// </summary>
        private bool FindPosFromLeft(GPart p, SpanGrid s, ref int xpos, ref int ypos) {
            int hh = s.Height;
            int ww = s.Width;
            int h = p.Height;
            int w = p.Width;
            for (int yy = 0; yy < hh - h; yy++) {
                int jump = 1;
                for (int xx = 0; xx < ww - w; xx += jump) {
                    if(!s.Overlap(p.Grid, xx, yy, ref jump)){
                        xpos = xx;
                        ypos = yy;
                        return true;
                    }
                }
            }
            return false;        
        }
        /// <summary>
        /// The sheet grid is built from two contours: the sheet rectangle with its direction
        /// reversed, and the same extents offset by a tenth of a cell.
        /// </summary>
        private SpanGrid CreateSheetGrid() {
            List<Poly2d> contours = new List<Poly2d>();
            Poly2d outer = Sheet.ToPoly();
            outer.Reverse();
            contours.Add(outer);
            Extents2d bottleneck = new Extents2d(Sheet);
            bottleneck.Offset(GNest.Gridsize*0.1);
            contours.Add(bottleneck.ToPoly());
            SpanGrid sg = new SpanGrid(contours, Gridsize);
            return sg;
        }

        /// <summary>
        /// Example: 7 cells at Gridsize 0.5 give 3.5 world units.
        /// </summary>
        public static double GridToWorld(int v) {
            return v * Gridsize;
        }
        /// <summary>
        /// Maps each part's share of PartArea linearly onto 0.15 to 0.85. Example: areas 10, 30 and
        /// 60 out of 100 give shares 0.1, 0.3 and 0.6, normalized to 0, 0.4 and 1, and final
        /// weights of 0.15, 0.43 and 0.85.
        /// </summary>
        private void CalcPartWeights() {
            double weightMin = double.MaxValue;
            double weightMax = 0;
            foreach (GPart p in Parts) {
                p.Weight = p.Area / PartArea;
                if (p.Weight < weightMin)
                    weightMin = p.Weight;
                if (p.Weight > weightMax)
                    weightMax = p.Weight;
            }
            foreach (GPart p in Parts) {
                double weightRange = weightMax - weightMin;
                p.Weight = (p.Weight - weightMin) * (1 / weightRange);
                p.Weight = p.Weight * 0.7 + 0.15;
            }
        }
        /// <summary>
        /// e is mapped onto 0.5 to 1, so 0.95 becomes 0.975. Each part's sort key is its Weight
        /// times Calc.Bias of a random number, or the biased number alone when e maps to 0.5.
        /// Indices are returned in descending key order, which sets the placement order in
        /// InitialNest.
        /// </summary>
        private List<int> SortParts(double e) {
            e = 0.5 + e * 0.5;
            List<Pair<int, double>> q = new List<Pair<int, double>>();
            for (int i = 0; i < Parts.Count; i++) {
                double rnd = Calc.Bias(e, this.rnd.NextDouble());
                if (e == 0.5)
                    q.Add(new Pair<int, double>(i, rnd));
                else
                    q.Add(new Pair<int, double>(i, Parts[i].Weight*rnd));
            }
            q.Sort(delegate(Pair<int, double> p1, Pair<int, double> p2) {return p2.Second.CompareTo(p1.Second); });
            List<int> l = new List<int>();
            foreach (Pair<int, double> p in q)
                l.Add(p.First);
            return l;
        }

        #region Brezenham
        /// <summary>
        /// Returns every grid point on the line from A to B, both ends included, for max(dX, dY) +
        /// 1 points in all. Example: (0,0) to (3,1) gives Pk 2, Pk1 −4 and a start of −1, and
        /// yields (0,0), (1,0), (2,1), (3,1). The coordinate parameters are changed as the line is
        /// walked.
        /// </summary>
        private List<Point> Bresenham(int Ax, int Ay, int Bx, int By) {
            List<Point> l = new List<Point>();
            int dX = Math.Abs(Bx - Ax); //Get the difference of the two x coordinates
            int dY = Math.Abs(By - Ay); //Get the difference of the two y coordinates
            int stepX;
            int xCalc;
            if ((Ax > Bx)) {
                stepX = -1;
            }                                     //If the difference in A and B is less than 0, then the step is negative 
            else {
                stepX = 1;                  //If not, then the step is positive
            }
            int stepY;
            int yCalc;
            if ((Ay > By)) {
                stepY = -1;
            }                                    //If the difference in A and B is less than 0, then the step is negative 
            else { //If not, then the step is positive
                stepY = 1;
            }
            if ((dX >= dY)) //If the difference in X is greater than the difference in Y, then draw going down the X axis
            {
                int Pk = (dY << 1); //Multiply the difference in Y by two, and save it to variable Pk
                int Pk1 = (Pk - (dX << 1)); //Take the difference in Y, multiply it by two, and then substract the difference in X from it
                yCalc = (Pk - dX); //Take the Pkn value above and then substract the difference in X
                for (; dX >= 0; dX--) {
                    l.Add(new Point(Ax, Ay));
                    if ((yCalc > 0)) { 
                        //If the Pkn value above is above 0, then the y-axis calculation is above 0
                        Ax = (Ax + stepX);
                        Ay = (Ay + stepY);
                        yCalc = (yCalc + Pk1);
                    } else { 
                        //If not, then only increase x by the x-axis steps
                        Ax = (Ax + stepX);
                        yCalc = (yCalc + Pk);
                    }//and then increase Pkn accordingly
                }
            } else { 
                //If dY is farther than dX, draw upwards
                int Pk = (dX << 1);
                int Pk1 = (Pk - (dY << 1));
                xCalc = (Pk - dY);
                for (; dY >= 0; dY--) {
                    l.Add(new Point(Ax, Ay));
                    if ((xCalc > 0)) {
                        Ax = (Ax + stepX);
                        Ay = (Ay + stepY);
                        xCalc = (xCalc + Pk1);
                    } else {
                        Ay = (Ay + stepY);
                        xCalc = (xCalc + Pk);
                    }
                }
            }
            return l;
        }
        #endregion

        #region MovePart methods
        /// <summary>
        /// Compares a full vertical scan with a full horizontal scan and keeps the horizontal
        /// result only if it is strictly lower. The Find methods leave the part at the last
        /// position they tested, so its position is restored before each scan and before PlacePart.
        /// </summary>
        private bool MovePart(int i) {
            int o = OverlapA(i);
            if (o <= 0)
                return false;
            int x1 = Parts[i].Left;
            int y1 = Parts[i].Bottom;
            int x2;
            int y2;
            int best=FindVer(i, out x2, out y2);
            if(best>0){
                Parts[i].Pos=new Point(x1,y1);
                int px;
                int py;
                int hor=FindHor(i,out px,out py);
                if(hor<best){
                    x2=px;
                    y2=py;
                }
            }
            Parts[i].Pos = new Point(x1, y1);
            if(x1!=x2 || y1!=y2){
                PlacePart(i, x2, y2);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The cost to beat is the part's augmented overlap with the parts it really overlaps. mw
        /// and mh are the largest width and height among those parts, and half of each bounds the
        /// search distance. Down, left, right and up are tried in that order, moving to the next
        /// only while no strictly lower cost has been found. The part is then restored and placed
        /// at the first improvement. Stat changes only through PlacePart, so a failed search leaves
        /// it unchanged.
        /// </summary>
        private bool MovePart2(int idx) {
            int overlap = 0;
            int mw = 0;
            int mh = 0;
            for (int i = 0; i < Parts.Count; i++) {
                if (i != idx) {
                    if (Stat[i, idx].Overlap > 0) {
                        overlap += Stat[i, idx].AugmentedOverlap;
                        if (Parts[i].Width > mw)
                            mw = Parts[i].Width;
                        if (Parts[i].Height > mh)
                            mh = Parts[i].Height;
                    }
                }
            }
            if (overlap <= 0)
                return false;
            int x1 = Parts[idx].Left;
            int y1 = Parts[idx].Bottom;
            int wh = (int)(mw * 0.5);
            int hh = (int)(mh * 0.5);
            int max = Math.Max(wh, hh);

            bool quick = false;

            int xb;
            int yb;
            // With quick off, each directional scan runs until it reaches zero overlap or its step
            // budget runs out.
            int best = FindDown(idx, out xb, out yb, wh, quick);
            if (best >= overlap) {
                Parts[idx].Pos = new Point(x1, y1);
                best = FindLeft(idx, out xb, out yb, hh, quick);
            }
            if (best >= overlap) {
                Parts[idx].Pos = new Point(x1, y1);
                best = FindRight(idx, out xb, out yb, hh, quick);
            }
            if (best >= overlap) {
                Parts[idx].Pos = new Point(x1, y1);
                best = FindUp(idx, out xb, out yb, wh, quick);
            }
            Parts[idx].Pos = new Point(x1, y1);
            if (best < overlap) {
                PlacePart(idx, xb, yb);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tries each rotation in turn, keeping the part's centre of gravity where it was and
        /// clamping the part into the sheet. From there it casts 10 rays at random angles, each max
        /// cells long, and places the part at the first ray result below the current cost. If
        /// nothing improves, the original rotation index and position are restored.
        /// </summary>
        private bool MovePart3(int idx) {
            int overlap = 0;
            int mw = 0;
            int mh = 0;
            for (int i = 0; i < Parts.Count; i++) {
                if (i != idx) {
                    if (Stat[i, idx].Overlap > 0) {
                        overlap += Stat[i, idx].AugmentedOverlap;
                        if (Parts[i].Width > mw)
                            mw = Parts[i].Width;
                        if (Parts[i].Height > mh)
                            mh = Parts[i].Height;
                    }
                }
            }
            if (overlap <= 0)
                return false;
            int x1 = Parts[idx].Left;
            int y1 = Parts[idx].Bottom;
            int wh = (int)(mw * 0.5);
            int hh = (int)(mh * 0.5);
            int max = Math.Max(wh, hh);

            bool quick = true;

            int xb;
            int yb;
            int ri=Parts[idx].Idx;
            Point cg = Parts[idx].CG;

            for (int i = 0; i < Parts[idx].Count; i++) {
                Parts[idx].Idx = i;
                // Setting CG after switching Idx moves the new rotation's grid so its centroid
                // lands on the old one.
                Parts[idx].CG = cg;
                Parts[idx].ClampPos(Width, Height);
                int x2 = Parts[idx].Left;
                int y2 = Parts[idx].Bottom;
                for (int j = 0; j < 10; j++) {
                    Parts[idx].Pos = new Point(x2, y2);
                    double angle = rnd.NextDouble() * Math.PI * 2;
                    int best = FindAngle(idx, angle, out xb, out yb, max, quick);
                    if (best < overlap) {
                        PlacePart(idx, xb, yb);
                        return true;
                    }
                }
            }
            Parts[idx].Idx = ri;
            Parts[idx].Pos = new Point(x1, y1);
            return false;
        }

        /// <summary>
        /// Moves one random part to a random spot with its box inside Width by Height;
        /// Random.Next's upper bound is exclusive.
        /// </summary>
        private void MoveRandom() {
            int idx = rnd.Next(Parts.Count);
            PlacePart(idx, rnd.Next(Width - Parts[idx].Width), rnd.Next(Height - Parts[idx].Height));
        }
        /// <summary>
        /// Needs at least two parts for the redraw loop to find a second index.
        /// </summary>
        private void SwapParts() {
            int idx1 = rnd.Next(Parts.Count);
            int idx2 = rnd.Next(Parts.Count);
            while(idx2==idx1)
                idx2=rnd.Next(Parts.Count);
            int x1,y1,x2,y2;
            SwapPos(Parts[idx1].Grid, Parts[idx2].Grid, out x1, out y1, out x2, out y2);
            PlacePart(idx1, x1, y1);
            PlacePart(idx2, x2, y2);
        }

        /// <summary>
        /// Exchanges the centres of two grids: each new lower-left corner is the other grid's
        /// centre minus its own half size, then clamped. Example: g1 at (0,0), 10 by 4, and g2 at
        /// (20,10), 4 by 6, give (17,11) for g1 and (3,−1) for g2, which is clamped to (3,0).
        /// </summary>
        private void SwapPos(SpanGrid g1, SpanGrid g2, out int px1, out int py1, out int px2, out int py2) {
            int x1 = g1.Left;
            int y1 = g1.Bottom;
            int x2 = g2.Left;
            int y2 = g2.Bottom;

            int wh1 = (int)(g1.Width * 0.5);
            int hh1 = (int)(g1.Height * 0.5);
            int wh2 = (int)(g2.Width * 0.5);
            int hh2 = (int)(g2.Height * 0.5);

            int xc1 = x1 + wh1;
            int yc1 = y1 + hh1;
            int xc2 = x2 + wh2;
            int yc2 = y2 + hh2;

            px1 = xc2 - wh1;
            py1 = yc2 - hh1;
            px2 = xc1 - wh2;
            py2 = yc1 - hh2;

            px1 = ClampX(g1, px1);
            py1 = ClampY(g1, py1);
            px2 = ClampX(g2, px2);
            py2 = ClampY(g2, py2);
        }
        /// <summary>
        /// Tries single diagonal steps in the order (+1,+1), (−1,+1), (−1,−1), (+1,−1). It takes
        /// the first step whose augmented overlap against nearby parts is below the part's current
        /// total. Nearby parts are those whose boxes come within one cell of the part's box.
        /// </summary>
        private bool Separate(int idx) {
            int overlap=OverlapA(idx);
            if (overlap<=0)
                return false;
            int x1 = Parts[idx].Left;
            int y1 = Parts[idx].Bottom;
            List<int> ovPart = new List<int>();
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx && Parts[j].Right >= Parts[idx].Left - 1 && Parts[j].Left <= Parts[idx].Right + 1 && Parts[j].Bottom <= Parts[idx].Top+1 && Parts[j].Top >= Parts[idx].Bottom-1)
                    ovPart.Add(j);
            }
            if (ValidPos(idx, x1 + 1, y1 + 1)) {
                Parts[idx].Pos = new Point(x1 + 1, y1 + 1);
                int ov=0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p, true);
                if (ov < overlap) {
                    Parts[idx].Pos=new Point(x1,y1);
                    PlacePart(idx, x1 + 1, y1 + 1);
                    return true;
                }
            }
            if (ValidPos(idx, x1 - 1, y1 + 1)) { 
                Parts[idx].Pos = new Point(x1 - 1, y1 + 1);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p, true);
                if (ov < overlap) {
                    Parts[idx].Pos=new Point(x1,y1);
                    PlacePart(idx, x1 - 1, y1 + 1);
                    return true;
                }
            }
            if (ValidPos(idx, x1 - 1, y1 - 1)) { 
                Parts[idx].Pos = new Point(x1 - 1, y1 - 1);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p, true);
                if (ov < overlap) {
                    Parts[idx].Pos=new Point(x1,y1);
                    PlacePart(idx, x1 - 1, y1 - 1);
                    return true;
                }
            }
            if (ValidPos(idx, x1 + 1, y1 - 1)) {
                Parts[idx].Pos = new Point(x1 + 1, y1 - 1);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p, true);
                if (ov < overlap) {
                    Parts[idx].Pos=new Point(x1,y1);
                    PlacePart(idx, x1 + 1, y1 - 1);
                    return true;
                }
            }
            Parts[idx].Pos=new Point(x1,y1);
            return false;
        }

        /// <summary>
        /// True when the part's whole box lies within 0..Width by 0..Height at lower-left corner
        /// (x, y).
        /// </summary>
        private bool ValidPos(int idx, int x, int y) {
            if (x < 0 || y < 0)
                return false;
            if (x + Parts[idx].Width > Width)
                return false;
            if (y + Parts[idx].Height > Height)
                return false;
            return true;
        }
        /// <summary>
        /// The low side is clamped first and the high side second, so the high side decides when
        /// the grid is wider than Width.
        /// </summary>
        private int ClampX(SpanGrid g, int x) {
            if (x < 0) x = 0;
            if (x + g.Width > Width) x = Width-g.Width;
            return x;
        }        
        private int ClampY(SpanGrid g, int y) {
            if (y < 0) y = 0;
            if (y + g.Height > Height) y = Height-g.Height;
            return y;
        }        

        /// <summary>
        /// Walks the line points from the current position towards endp and stops at the first
        /// position where the part's box leaves the sheet. Each point is scored against all other
        /// parts. It keeps the lowest cost and its position, stops at zero and, with quick, stops
        /// at the first improvement after the starting point. If the starting point is already
        /// invalid, it returns int.MaxValue.
        /// </summary>
        private int FindAngle(int idx, double angle, out int x, out int y, int max,bool quick) {
            x = Parts[idx].Left;
            y = Parts[idx].Bottom;
            Point2d endp=new Point2d(x, y).Polar(angle, max);
            List<Point> pp = Bresenham(x, y, (int)endp.x, (int)endp.y);
            int best = int.MaxValue;
            bool first=true;
            foreach (Point p in pp) {
                if (!ValidPos(idx, p.X, p.Y))
                    break;
                Parts[idx].Pos = new Point(p.X, p.Y);
                int ov = 0;
                for (int j = 0; j < Parts.Count; j++) {
                    if (j != idx) {                        
                        ov+=Overlap(idx, j,true);
                    }
                }
                if (ov < best) {
                    best = ov;
                    x = p.X;
                    y = p.Y;
                    if (best <= 0)
                        break;
                    if (first==false & quick)
                        break;
                    first = false;
                }
            }
            return best;
        }        
        /// <summary>
        /// Scans downward from the current row, scoring only parts that share the part's column
        /// range and start at or below its top. The first position tested always sets best. max is
        /// spent one step per tested position, so a max of 0 or 1 tests only the current row. Ties
        /// keep the position found first, so the scan favours staying put.
        /// </summary>
        private int FindDown(int idx, out int x, out int y, int max, bool quick) {
            List<int> ovPart=new List<int>();
            for (int j = 0; j < Parts.Count; j++) {
                if ( j != idx && Parts[j].Right >= Parts[idx].Left && Parts[j].Left <= Parts[idx].Right && Parts[j].Bottom <= Parts[idx].Top) 
                    ovPart.Add(j);
            }

            int best = int.MaxValue;
            x = Parts[idx].Left;
            y = Parts[idx].Bottom;
            bool first = true;
            for (int down = y; down >= 0; down--) {
                Parts[idx].Pos = new Point(x, down);
                int ov = 0;
                foreach (int p in ovPart)
                    ov+=Overlap(idx, p,true);
                if (ov < best) {
                    best = ov;
                    y = down;
                    if (best <= 0)
                        break;
                    if (first == false & quick)
                        break;
                    first = false;
                }
                max--;
                if (max <= 0)
                    break;
            }
            return best;
        }        
        /// <summary>
        /// Upward counterpart of FindDown. It scores parts whose top is at or above the part's
        /// bottom and stops before the part would reach Height.
        /// </summary>
        private int FindUp(int idx, out int x, out int y, int max, bool quick) {
            List<int> ovPart = new List<int>();
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx && Parts[j].Right >= Parts[idx].Left && Parts[j].Left <= Parts[idx].Right && Parts[j].Top >= Parts[idx].Bottom)
                    ovPart.Add(j);
            }
            int best = int.MaxValue;
            x = Parts[idx].Left;
            y = Parts[idx].Bottom;
            bool first = true;
            for (int up = y; up < Height - Parts[idx].Height; up++) {
                Parts[idx].Pos = new Point(x, up);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p,true);
                if (ov < best) {
                    best = ov;
                    y = up;
                    if (best <= 0)
                        break;
                    if (first == false & quick)
                        break;
                    first = false;
                }
                max--;
                if (max <= 0)
                    break;
            }
            return best;
        }        
        /// <summary>
        /// Leftward counterpart of FindDown, scoring parts that share the part's row range and
        /// start at or left of its right edge; only x changes.
        /// </summary>
        private int FindLeft(int idx, out int x, out int y, int max, bool quick) {
            List<int> ovPart = new List<int>();
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx && Parts[j].Top >= Parts[idx].Bottom && Parts[j].Bottom <= Parts[idx].Top && Parts[j].Left <= Parts[idx].Right )
                    ovPart.Add(j);
            }
            int best = int.MaxValue;
            x = Parts[idx].Left;
            y = Parts[idx].Bottom;
            bool first = true;
            for (int left = x; left >= 0; left--) {
                Parts[idx].Pos = new Point(left, y);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p,true);
                if (ov < best) {
                    best = ov;
                    x = left;
                    if (best <= 0)
                        break;
                    if (first == false & quick)
                        break;
                    first = false;
                }
                max--;
                if (max <= 0)
                    break;
            }
            return best;
        }        
        /// <summary>
        /// Rightward counterpart of FindLeft. It scores parts that end at or right of the part's
        /// left edge and stops before the part would reach Width.
        /// </summary>
        private int FindRight(int idx, out int x, out int y, int max, bool quick) {
            List<int> ovPart = new List<int>();
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx && Parts[j].Top >= Parts[idx].Bottom && Parts[j].Bottom <= Parts[idx].Top && Parts[j].Right >= Parts[idx].Left)
                    ovPart.Add(j);
            }
            int best = int.MaxValue;
            x = Parts[idx].Left;
            y = Parts[idx].Bottom;
            bool first = true;
            for (int right = x; right < Width - Parts[idx].Width; right++) {
                Parts[idx].Pos = new Point(right, y);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p,true);
                if (ov < best) {
                    best = ov;
                    x = right;
                    if (best <= 0)
                        break;
                    if (first == false & quick)
                        break;
                    first = false;
                }
                max--;
                if (max <= 0)
                    break;
            }
            return best;
        }        
        /// <summary>
        /// Scans the whole column from row 0 upward, keeping the lowest-cost row, so ties favour
        /// the lowest row. If the part is as tall as Height, no row is tested and it returns
        /// int.MaxValue with y = 0.
        /// </summary>
        private int FindVer(int idx, out int x, out int y) {
            List<int> ovPart = new List<int>();
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx && Parts[j].Right >= Parts[idx].Left && Parts[j].Left <= Parts[idx].Right)
                    ovPart.Add(j);
            }
            int best = int.MaxValue;
            x = Parts[idx].Left;
            y = 0;
            for (int down = 0; down < Height - Parts[idx].Height; down++) {
                Parts[idx].Pos = new Point(x, down);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p,true);
                if (ov < best) {
                    best = ov;
                    y = down;
                    if (best <= 0)
                        break;
                }
            }
            return best;
        }
        /// <summary>
        /// Row counterpart of FindVer, scanning x from 0 rightward with y kept at the part's
        /// bottom.
        /// </summary>
        private int FindHor(int idx, out int x, out int y) {
            List<int> ovPart = new List<int>();
            for (int j = 0; j < Parts.Count; j++) {
                if (j != idx && Parts[j].Top >= Parts[idx].Bottom && Parts[j].Bottom <= Parts[idx].Top)
                    ovPart.Add(j);
            }
            int best = int.MaxValue;
            x = 0;
            y = Parts[idx].Bottom;
            for (int left = 0; left < Width - Parts[idx].Width; left++) {
                Parts[idx].Pos = new Point(left, y);
                int ov = 0;
                foreach (int p in ovPart)
                    ov += Overlap(idx, p, true);
                if (ov < best) {
                    best = ov;
                    x = left;
                    if (best <= 0)
                        break;
                }
            }
            return best;
        }      
  
        /// <summary>
        /// Parts above the new Height are lowered so their top meets it exactly, keeping their x;
        /// PlacePart refreshes their overlaps.
        /// </summary>
        private void HeightDecreased() {
            for (int i = 0; i < Parts.Count; i++)
                if (Parts[i].Top > Height)
                    PlacePart(i,Parts[i].Left, Height - Parts[i].Height);
        }
        /// <summary>
        /// The only method that writes Stat overlaps: it moves the part and recomputes its raw
        /// overlap with every other part. Because entries are shared, one write per pair keeps both
        /// orders current. Penalties are left as they are.
        /// </summary>
        private void PlacePart(int idx, int x, int y) {
            Parts[idx].Pos = new Point(x, y);
            for (int i = 0; i < Parts.Count; i++) {
                if (i != idx) {
                    Stat[idx, i].Overlap = Overlap(idx, i, false);
                }
            }
        }
        #endregion
        /// <summary>
        /// PartArea is zero until Initialize, so this reads 0 before the first Run.
        /// </summary>
        public double Utilization {
            get { return PartArea / Sheet.Area; }
        }
    }

    /// <summary>
    /// One region per rotation step, each with its own lazily built grid and world transform. Idx
    /// selects the active rotation for every property below.
    /// </summary>
    public class GPart {
        public double Area;
        /// <summary>
        /// Active rotation index; Matrix, Region, Grid and the position properties all follow it.
        /// </summary>
        public int Idx=-1;
        public int AreaGrid;
        /// <summary>
        /// Set by GNest.CalcPartWeights to a value between 0.15 and 0.85.
        /// </summary>
        public double Weight;
        private List<Region2d> Regions = new List<Region2d>();
        private List<SpanGrid> Grids = new List<SpanGrid>();
        private List<Matrix2d> Matrixes = new List<Matrix2d>();
        public bool Static = false;

        public int Count {
            get { return Regions.Count; }
        }

        public Matrix2d Matrix {
            get { return Matrixes[Idx]; }
            set { Matrixes[Idx] = value; }
        }
        public Region2d Region {
            get { return Regions[Idx]; }
        }
        /// <summary>
        /// The grid for a rotation is built on first use, which also moves that rotation's stored
        /// region to the grid origin.
        /// </summary>
        public SpanGrid Grid {
            get {
                if (Grids[Idx] == null)
                    CreateGrid(Region);
                return Grids[Idx]; }
        }

        public int Top {
            get { return Grid.Pos.Y + Grid.Height; }
        }
        public int Bottom {
            get { return Grid.Pos.Y; }
        }
        public int Left {
            get { return Grid.Pos.X; }
        }
        public int Right {
            get { return Grid.Pos.X + Grid.Width; }
        }
        public int Height {
            get { return Grid.Height; }
        }
        public int Width {
            get { return Grid.Width; }
        }

        /// <summary>
        /// Moving the grid by a number of cells also appends the same move, in world units, to
        /// Matrix, so drawing stays aligned with the grid. The old Pos must be read before it is
        /// overwritten. Example: Gridsize 0.5 and a move from (2,3) to (6,3) add a translation of
        /// (2.0, 0).
        /// </summary>
        public Point Pos {
            get { return Grid.Pos; }
            set {
                double dx = GNest.GridToWorld(value.X - Grid.Pos.X);
                double dy = GNest.GridToWorld(value.Y - Grid.Pos.Y);
                Grid.Pos = new Point(value.X, value.Y);
                Translate(dx, dy);            
            }
        }
        /// <summary>
        /// Centroid in sheet cells: the grid's own centroid offset plus Pos. Setting it places the
        /// grid so that its centroid lands on the given point.
        /// </summary>
        public Point CG { 
            get { return new Point(Grid.cg.X + Grid.Pos.X, Grid.cg.Y + Grid.Pos.Y);}
            set { Pos = new Point(value.X - Grid.cg.X, value.Y - Grid.cg.Y);}
        }
        /// <summary>
        /// Same rule as GNest.ClampX and ClampY: the high side wins when the part is larger than
        /// the area.
        /// </summary>
        public void ClampPos(int w, int h) {
            int x=Pos.X;
            int y=Pos.Y;
            if(x<0) 
                x=0;
            if(x+Width>w)
                x=w-Width;
            if (y < 0)
                y = 0;
            if (y + Height > h)
                y = h - Height;
            Pos = new Point(x, y);
        }
        /// <summary>
        /// Flattens the region with a tolerance of a tenth of a cell, then shifts both the stored
        /// region and the flattened copy so the flattened extents start at the origin. The grid and
        /// the drawn region therefore share that origin, and any later offset lives in Pos and
        /// Matrix.
        /// </summary>
        private void CreateGrid(Region2d r) {
            Region2d flatten=r.Flatten(GNest.Gridsize * 0.1, FlattenMode.Miter);
            Extents2d extr= flatten.Extents;
            r.Translate(-extr.Left, -extr.Bottom);
            flatten.Translate(-extr.Left, -extr.Bottom);
            Grids[Idx] = new SpanGrid(flatten.Polys, GNest.Gridsize);
            Grids[Idx].cg=Grids[Idx].Centroid();
        }

        /// <summary>
        /// Adds a rotation at angles 0, rot, 2·rot and so on while below 2π; π/2 gives four
        /// rotations. rot must be positive for the loop to end. AreaGrid is taken from rotation 0.
        /// </summary>
        public GPart(Region2d r,double rot) {
            Area = r.Area;
            for(double a=0;a<Math.PI*2;a+=rot){
                Region2d nr=new Region2d(r);
                nr.Rotate(a);
                Regions.Add(nr);
                Matrixes.Add(new Matrix2d());
                Grids.Add(null);
            }
            Idx = 0;
            AreaGrid = Grid.Area();
        }

        /// <summary>
        /// Appends a world translation to the active rotation's transform.
        /// </summary>
        public void Translate(double dx, double dy) {
            Matrix = Matrix * Matrix2d.CreateTranslation(dx, dy);
        }
        /// <summary>
        /// Draws the active rotation without recording the entities, so GNest.Plot's erase does not
        /// remove them.
        /// </summary>
        public void Plot(int col) {
            Region2d r = new Region2d(Region);
            r.Transform(Matrix);
            CadAPI.AddRegion(r, col);
        }
    }

    /// <summary>
    /// Shared state for one pair of parts: Overlap is the raw grid overlap written by PlacePart,
    /// and Penalty counts the times Penalize picked the pair.
    /// </summary>
    public class GStat {
        public int Overlap;
        public int Penalty;
        /// <summary>
        /// Example: Overlap 12 with Penalty 2 gives Utility 4. Each penalty lowers the pair's
        /// chance of being picked again.
        /// </summary>
        public double Utility{
            get{ return (double)Overlap / (Penalty+1); }
        }
        /// <summary>
        /// Zero when the pair does not overlap, so penalties never add cost to separated parts.
        /// Example: Overlap 12, Lambda 24 and Penalty 2 give 60.
        /// </summary>
        public int AugmentedOverlap{
            get{ 
                if(Overlap<=0)
                    return 0;
                return Overlap + GNest.Lambda*Penalty; 
            }
        }
    }
}
