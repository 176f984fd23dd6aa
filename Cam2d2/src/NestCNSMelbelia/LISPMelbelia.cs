/*
 * Drives the CNS nesting engine from collected parts and sheets. Callers first adjust Settings
 * through the constructor or Set, and register entities with AddPart and AddSheet; Run then builds
 * a launching order, applies gap, objective, origin, multiplicity and multi-torch options, adds
 * every sheet and part, and nests within a time limit. The order handle and the two dictionaries
 * mapping CNS sheets and parts back to their properties are rebuilt on each Run, read by Nest, and
 * passed explicitly to the static RegisterSolution. RegisterSolution turns the engine's solution
 * into a Solution with per-sheet layouts and counts, which Nest adds to the drawing.
 */
namespace NestCNSMelbelia
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using DALVEREX.Genamo;
  using DALVEREX.DORROTRA;
  using System.Linq;
  using M2D = DALVEREX.DORROTRA.DirectDrawUtil;


  public class LISPMelbelia
  {
    /// <summary>
    /// Valid only during Run: created there and deleted before it returns.
    /// </summary>
    private CNS.Order order;

    /// <summary>
    /// Filled during Run so engine handles in the solution can be traced back to the registered
    /// sheets and parts.
    /// </summary>
    private Dictionary<CNS.Part, PartProperties> dictparts;
    private Dictionary<CNS.Sheet, SheetProperties> dictsheets;
    private int TotPartCount;


    private List<PartProperties> Parts = new List<PartProperties>();
    private List<SheetProperties> Sheets = new List<SheetProperties>();

    public NestSettings Settings = new NestSettings();

    public LISPMelbelia(double partdist = -1)
    {
      if (partdist >= 0) this.Settings.PartDistance = partdist;
    }
    /// <summary>
    /// The id is matched case-insensitively and the value is cast straight to the expected type, so
    /// a value of another boxed type throws; FILLERS and MATRIX take an int where any nonzero value
    /// means true. An unknown id returns false and changes nothing.
    /// </summary>
    public bool Set(string id, object value)
    {
      id = id.ToUpperInvariant();

      if (id == "PARTDIST")
        this.Settings.PartDistance = (double)value;
      else if (id == "ORIGIN")
        this.Settings.Origin = (StartCornerEnum)value;
      else if (id == "DIRECTIONS")
        this.Settings.NestDirection = (ObjectiveEnum)value;
      else if (id == "MIRROR")
        this.Settings.Mirror = (MirrorPartEnum)value;
      else if (id == "FILLERS")
        this.Settings.FillersAfterFrontLine = 0 != (int)value;
      else if (id == "MATRIX")
        this.Settings.Torch.Use = 0 != (int)value;
      else if (id == "MODE")
        this.Settings.Torch.Mode = (MultiTorchMode)value;
      else if (id == "TORCHES")
        this.Settings.Torch.Quantity = (int)value;
      else if (id == "REAL1")
        this.Settings.Torch.FixedDist = (double)value;
      else if (id == "MULTIPLICITY")
        this.Settings.Multiplicity = (CNS.MultiplicityPreference)value;
      else
        return false;

      return true;
    }
    public bool AddPart(LinkListNode<Entity> n, int qty, int filler, RotSteps rot, bool flip, PriorityEnum priority, bool useholes)
    {
      // When the entity is not an EntityPart, a new PartDef stands in, so the default colour is
      // used.
      Cam2d2.PartDef pdef = new Cam2d2.PartDef();
      if (n.Data is Cam2d2.EntityPart)
        pdef = (n.Data as Cam2d2.EntityPart).Part.Part;
      System.Drawing.Color pcolor = ColorUtil.DORROTRAIntToColor(117);
      // A part keeps its own colour only while coloured-part display is on, which the auto-colour
      // command turns on.
      if (pdef.PartColor.HasValue && CoreAPI.SystemVariables.ColoredParts)
        pcolor = pdef.PartColor.Value;
      PartProperties p = new PartProperties(n, qty, pcolor);
      p.Filler = filler;
      p.RotationStep = rot;
      p.Flip = flip;
      p.Priority = priority;
      p.UseHoles = useholes;
      this.Parts.Add(p);
      return true;
    }
    public bool AddSheet(LinkListNode<Entity> n)
    {
      SheetProperties s = new SheetProperties(n, null);
      this.Sheets.Add(s);
      return true;
    }
    public bool AddObstacle(LinkListNode<Entity> n)
    {
      SheetProperties s = new SheetProperties(n, null);
      this.Sheets.Add(s);
      return true;
    }
    /// <summary>
    /// Returns null when there are no sheets, the licence or trial check fails, or the summed part
    /// quantity is zero; otherwise it returns the entities added by Nest, which may also be null.
    /// </summary>
    public List<List<object>> Run(double time, int sorder = 0)
    {
      if (this.Sheets.Count <= 0)
        return null;

      dictparts = new Dictionary<CNS.Part, PartProperties>();
      dictsheets = new Dictionary<CNS.Sheet, SheetProperties>();
      TotPartCount = 0;

      if (!CoreAPI.CheckLicenseLicensedValue("Melbelia")) return null;
      if (!CoreAPI.CheckLicenseTrialValue("Melbelia", false, true, false))
      {
        System.Windows.Forms.MessageBox.Show("The evaluation period for this export is expired");
        return null;
      }

      // Stock & Machine
      Cam2d2.Material2 mat; Cam2d2.Machine2 mac; Cam2d2.CamAPI.GetMatMacOrDefault(out mat, out mac);

      // With PartDistanceByMaterial set, the material's gap replaces the value given through
      // PARTDIST or the constructor.
      double distparts = Settings.PartDistanceByMaterial ? mat.PartDistance : Settings.PartDistance;

      this.order = CNS.NewLaunchingOrder();
      CNS.SetInterpartGap(this.order, distparts);
      // The first sheet decides the objective when the direction is Automatic.
      SetDirectionAndOrigin(this.Sheets[0]);
      // Any multiplicity other than PreferNoMultiplicity is sent as PreferMultiplicity.
      CNS.SetMultiplicityPreference(order, Settings.Multiplicity == CNS.MultiplicityPreference.PreferNoMultiplicity ? CNS.MultiplicityPreference.PreferNoMultiplicity : CNS.MultiplicityPreference.PreferMultiplicity);
      CNS.SetFillLastNestingStrategy(this.order, Settings.FillersAfterFrontLine); // Use fillers after the front line


      // The machine's tool distances overwrite the torch settings on each Run, including a
      // FixedDist given through REAL1.
      Settings.Torch.MinDist = mac.ToolMinDistance;
      Settings.Torch.MaxDist = mac.ToolMaxDistance;
      Settings.Torch.FixedDist = mac.ToolDistance;

      // Multi-torch options are set only for more than one torch; vertical tool travel marks the
      // torch line as horizontal.
      if (Settings.Torch.Use && Settings.Torch.Quantity > 1)
      {
        bool isHor = mac.ToolDirection == Cam2d2.ToolDirection.BottomToTop || mac.ToolDirection == Cam2d2.ToolDirection.TopToBottom;

        // Constant passes the fixed distance as both min and max, so the torch spacing cannot vary;
        // the other mode allows the machine's min to max range.
        if (Settings.Torch.Mode == MultiTorchMode.Constant)
        {
          CNS.SetMultiTorchMode(this.order, true, Settings.Torch.Quantity, Settings.Torch.FixedDist, Settings.Torch.FixedDist, isHor);
          CNS.SetMultiTorchCuttingPreference(this.order, CNS.MultiTorchCuttingPreference.TorchStrongCuttingPreference, true);
          CNS.SetMultiTorchObjective(this.order, 1, 1000, false, 0);
        }
        else
        {
          CNS.SetMultiTorchMode(this.order, true, Settings.Torch.Quantity, mac.ToolMinDistance, mac.ToolMaxDistance, isHor);
          CNS.SetMultiTorchCuttingPreference(this.order, CNS.MultiTorchCuttingPreference.TorchStrongCuttingPreference, false);
          CNS.SetMultiTorchObjective(this.order, 1, 1000, true, 0);
        }
      }

      int nsht = 0;
      foreach (SheetProperties s in this.Sheets)
      {
        // Each sheet gets its running index, the sort order and half the part gap; the final flag
        // is true only for Automatic direction without torches. The returned CNS sheet keys the
        // dictionary used to map results back.
        dictsheets[s.AddSheetToOrder(this.order, nsht++, sorder, distparts * 0.5, (Settings.NestDirection == ObjectiveEnum.Automatic) && !Settings.Torch.Use)] = s;
      }
      foreach (PartProperties p in this.Parts)
      {
        p.AddPartToOrder(this.order, false, Settings.Mirror);

        dictparts[p.cnspart] = p;

      }
      // Testiamo se disegnare
      foreach (var kv in dictparts) TotPartCount += kv.Value.Quantity;
      // Quantities are summed per dictionary entry, so zero total means nothing to nest and the
      // order is released early.
      if (TotPartCount <= 0)
      {
        CNS.DeleteLaunchingOrder(this.order);
        return null;
      }

      var r = this.Nest(time);
      CNS.DeleteLaunchingOrder(this.order);
      return r;
    }
    /// <summary>
    /// Objective priority is an explicit direction first, then tool direction when several torches
    /// are used, then the sheet's shape, and finally MinimizeXThenY when no sheet is given.
    /// </summary>
    public void SetDirectionAndOrigin(SheetProperties sht)
    {
      Cam2d2.Material2 mat; Cam2d2.Machine2 mac; Cam2d2.CamAPI.GetMatMacOrDefault(out mat, out mac);

      if (Settings.NestDirection == ObjectiveEnum.Corner)
        CNS.SetObjective(this.order, CNS.Objective.MinimizeArea);
      else if (Settings.NestDirection == ObjectiveEnum.Horizontal)
        CNS.SetObjective(this.order, CNS.Objective.MinimizeXThenY);
      else if (Settings.NestDirection == ObjectiveEnum.Vertical)
      {
        CNS.SetObjective(this.order, CNS.Objective.MinimizeYThenX);
      }
      else if (Settings.Torch.Use && Settings.Torch.Quantity > 1)
      {
        if (mac.ToolDirection == Cam2d2.ToolDirection.BottomToTop || mac.ToolDirection == Cam2d2.ToolDirection.TopToBottom) //Horizontal lines
        {
          CNS.SetObjective(this.order, CNS.Objective.MinimizeXThenY);
        }
        else //Vertical lines
        {
          CNS.SetObjective(this.order, CNS.Objective.MinimizeYThenX);
        }
      }
      else if (sht != null)
      {
        // A 3000 by 1500 sheet, being wider than tall, is nested along X first; a square sheet
        // also takes MinimizeXThenY.
        if (sht.bb.Width >= sht.bb.Height) //Horizontal lines
        {
          CNS.SetObjective(this.order, CNS.Objective.MinimizeXThenY);
        }
        else //Vertical lines
        {
          CNS.SetObjective(this.order, CNS.Objective.MinimizeYThenX);
        }
      }
      else
      {
        CNS.SetObjective(this.order, CNS.Objective.MinimizeXThenY);
      }

      // The setting is cast directly to the engine's origin, so the two enums must share values;
      // byMachine instead maps the machine's default zero corner, falling back to BottomLeft.
      CNS.Origin o = (CNS.Origin)Settings.Origin;
      if (Settings.Origin == StartCornerEnum.byMachine)
      {
        if (mac.DefaultZeroCorner == Cam2d2.SheetCorner.LowerLeft) o = CNS.Origin.BottomLeft;
        else if (mac.DefaultZeroCorner == Cam2d2.SheetCorner.LowerRight) o = CNS.Origin.BottomRight;
        else if (mac.DefaultZeroCorner == Cam2d2.SheetCorner.UpperLeft) o = CNS.Origin.TopLeft;
        else if (mac.DefaultZeroCorner == Cam2d2.SheetCorner.UpperRight) o = CNS.Origin.TopRight;
        else o = CNS.Origin.BottomLeft;
      }
      CNS.SetOrigin(this.order, o);
    }
    /// <summary>
    /// Blocks until the engine finishes or the time limit passes, then converts the solution; it
    /// returns null when RegisterSolution rejects the solution.
    /// </summary>
    private List<List<object>> Nest(double time)
    {
      List<List<object>> es = null;

      // Computation parameters any time after NewLaunchingOrder and before launching computation
      CNS.UnLockLaunchingOrder(this.order, CoreAPI.GetNestCode());
      // The order must be unlocked with the nest code before the problem is written to order.txt
      // under the data path and the computation starts.
      CNS.GenerateLaunchingOrderProblem(this.order, CoreAPI.PathData + @"\order.txt");

      // Launch the computation
      CNS.Computation comp = CNS.LaunchLocalComputation(this.order, time);

      // Waiting the end of the computation
      CNS.WaitComputationTermination(comp);

      // getting the solution
      CNS.Solution cnssol = CNS.GetSolution(comp);

      Solution s = RegisterSolution(cnssol, this.dictsheets, this.dictparts, TotPartCount);
      if (s == null)
        return null;

      es = new List<List<object>>();
      s.AddToDrawing(10, false, false, es);

      return es;
    }
    /// <summary>
    /// Returns null when there are no nestings or no placement falls within a part's requested
    /// quantity. Sheets is the sum of multiplicities, Layouts the number of distinct nestings, and
    /// the ratio is the fill ratio as a percentage with two decimals.
    /// </summary>
    internal static Solution RegisterSolution(CNS.Solution solution, Dictionary<CNS.Sheet, SheetProperties> dictsheets, Dictionary<CNS.Part, PartProperties> dictparts, int TotPartCount)
    {
      // Stock & Machine
      Cam2d2.Material2 mat; Cam2d2.Machine2 mac; Cam2d2.CamAPI.GetMatMacOrDefault(out mat, out mac);

      int nNestings = CNS.GetNumberOfNestings(solution);
      if (nNestings <= 0) return null;

      Solution s = new Solution(T.H304("uKAq84"), solution);

      s.Ratio = Format.RealToString(CNS.GetFillRatio(solution) * 100, 2, false) + T.H304("ZQAr9Z");
      Extents2d solutionExtents = new Extents2d();
      int totalSheets = 0, usedParts = 0, totalFillers = 0;
      Dictionary<PartProperties, int> dicFilter = new Dictionary<PartProperties, int>();

      for (int ni = 0; ni != nNestings; ni++) //Ogni nesting/layout in cui è stata divisa la lastra, risulta sulla lastra intera
      {
        CNS.Nesting nesting = CNS.GetNesting(solution, ni);
        CNS.Sheet sheet = CNS.GetSheet(nesting);

        // Multiplicity
        int nMult = CNS.GetMultiplicity(nesting);
        // A nesting with multiplicity 3 counts three physical sheets and produces three identical
        // SolutionSheet entries below.
        totalSheets += nMult;

        // Common cut
        int nCommoncut = CNS.GetNumberOfCommonCuts(nesting);

        // Only the last nesting's dimensions are reported, as LastWidth and LastHeight.
        if (ni == (nNestings - 1))
        {
          double width = 0, height = 0; 
          CNS.GetNestingDimensions(nesting, ref width, ref height);
          s.LastWidth = Format.DistToString(CoreAPI.CurrentDrawing, width, false);
          s.LastHeight = Format.DistToString(CoreAPI.CurrentDrawing, height, false);
        }

        for (int nnest = 0; nnest < nMult; nnest++) //Ogni layout può essere ripetuto più volte, non bisogna mettere nulla davanti al primo ciclo
        {
          Extents2d bb = new Extents2d();
          // Extents come from the sheet's bounding box alone, not from the placed parts.
          bb.Append(dictsheets[sheet].bb);

          // aggiungiamo il foglio/ostacolo
          SolutionSheet sol = new SolutionSheet(ni);
          sol.AddSheet(dictsheets[sheet], 1);
          sol.AddSheetPath(M2D.ToPath(dictsheets[sheet].geometry));

          List<Region2d> ccparts = new List<Region2d>();

          // partimo da cnssheet cercando le parti
          int npart = CNS.GetNumberOfNestedParts(nesting);
          CNS.Part cnspart = default(CNS.Part); double x = 0, y = 0, alpha = 0; bool flip = true;
          CNS.GetMultiplicity(nesting);
          for (int i = 0; i != npart; i++)
          {
            // clip di ogni parte posizionata
            CNS.GetNestedPart(nesting, i, ref cnspart, ref x, ref y, ref flip, ref alpha);
            PartProperties partOp = dictparts[cnspart];

            // Placements are counted per part across all nestings and their repetitions; with
            // Quantity 3 and five placements, three count as used parts and two as fillers.
            if (!dicFilter.ContainsKey(partOp)) dicFilter[partOp] = 0;
            dicFilter[partOp]++;
            if (dicFilter[partOp] > partOp.Quantity)
              totalFillers++;
            else
              usedParts++;


            // copiamo la parte e prendiamo i parametri
            int pri = 0;
            int nPrio = 1;
            double cost = 0;
            CNS.GetPartTorchInfos(nesting, i, ref pri, ref nPrio, ref cost);

            // posizioniamo la geometria
            Matrix2d tr = new Matrix2d();
            // Flipping mirrors the part across the X axis, after which it is rotated by alpha
            // converted from degrees to radians (90 gives pi/2) and then moved to x, y.
            if (flip) tr = DALVEREX.Genamo.Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0));
            tr = tr * Matrix2d.CreateRotation(alpha * (System.Math.PI / 180)) * Matrix2d.CreateTranslation(x, y);

            sol.AddPart(partOp, tr, pri, nPrio, cost);

            //Path
            Region2d imp = new Region2d(partOp.geometry2);
            imp.Transform(tr);
            sol.AddPartPath(M2D.ToPath(imp));

            Region2d cccp = new Region2d(partOp.geometrycc);
            cccp.Transform(tr);
            ccparts.Add(cccp);
          }
          sol.AddExtents(bb);
          solutionExtents.Append(bb);
          s.AddSheetSolution(sol);
        }
      }
      if (usedParts <= 0)
        return null;
      s.Layouts = nNestings;
      s.Sheets = totalSheets;
      s.Parts = usedParts;
      s.Fillers = totalFillers;
      s.totparts = TotPartCount;

      return s;
    }
  }
}
