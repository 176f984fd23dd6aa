/*
 * Lets the user build a part's cutting program by hand. It either starts an empty part anchored at
 * a picked zero point, or works on a full copy of a selected part. It then loops over a non-modal
 * form whose mode picks a lead start, rapid moves, straight cuts, following existing drawing
 * curves, or undo. Drawing curves and part outlines are gathered once into a spatial grid, so the
 * follow modes can find paths touching the current end. Shared fields (the pending lead, the last
 * appended arc, the working part) decide where the next cut starts and whether a new cut operation
 * opens. The working part enters the drawing only on the first edit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using Turtle;

namespace Cam2d2
{
  public class CommandManual : IUserCommand	{
    /// <summary>
    /// The part being edited: a new empty part or a copy of the selected one, never the selected
    /// entity itself.
    /// </summary>
    private EntityPart CurrentPart = null;
    /// <summary>
    /// Drawing node of the selected part, replaced by CurrentPart on the first edit; null when a
    /// new part was created.
    /// </summary>
    private LinkListNode<Entity> OldPartEnt = null;
    /// <summary>
    /// Set by EnsurePartAdded so the part is added or swapped into the drawing only once per run.
    /// </summary>
    private bool CurrentPartInserted = false;
    private bool NewPartCreated =false;
    
    /// <summary>
    /// Pending lead from the previous end (leadstart) to the picked start point (leadend). While
    /// both are set, the next appended arc opens a new cut with this lead.
    /// </summary>
    private Point2d leadstart=null, leadend=null;
    private double leadlen = 0;
    /// <summary>
    /// Zero point of a newly created part. It is the first rapid point and the default start when
    /// the part has no operations.
    /// </summary>
    Point2d ZeroPoint = null;
    ManualForm manualform = null;
    /// <summary>
    /// Piercing and compensation chosen in the start dialog. They are applied to the next cut's
    /// lead and also pick the loop side and the tool-mark offset.
    /// </summary>
    PiercingType leadpiercing;
    Compensation leadcompensation;
    
    /// <summary>
    /// Copy, in drawing coordinates, of the last appended arc. It feeds the direction filter and
    /// loop insertion, and is cleared after a rapid move.
    /// </summary>
    Arc2d last_added_arc = null;
    
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
      name = LTF.Manual;
      unique_id = ad.ajm.spi();
    }
    
    /// <summary>
    /// Builds an independent copy of the selected part: a new instance, a new part definition, and
    /// each operation copied and re-pointed at the new definition. Edits therefore leave the
    /// original untouched until EnsurePartAdded swaps it out.
    /// </summary>
    private EntityPart FullCopyPart(LinkListNode<Entity> workpart) {
      EntityPart ep = workpart.Data as EntityPart;
      EntityPart result = new EntityPart(ep);
      result.Part = new PartInstance(ep.Part, true);
      result.Part.Part = new PartDef(ep.Part.Part);
      result.Part.OperationsClear();
      foreach (object o in ep.Part.Operations) {
        PrepBase prep = ((PrepBase)o).Copy();
        result.Part.OperationsAdd(prep);
        prep.Part = result.Part.Part;
      }
      return result;
    }
    
    public void Execute() {
      if (!CoreAPI.CheckCAMPermission(ad.ajm.ksa())) return;
      Machine2 m;
      Material2 ma;
      if (!CamAPI.GetMatMac(out ma, out m)) return;

      LinkListNode<Entity> workpart;
      // Only parts whose definition has VoidPart set can be picked; pressing Enter instead returns
      // Default and creates a new part.
      InputResult parselres = CoreAPI.SelectEntity(out workpart, LTF.SelectToolpathOrPressEnter, null, (ent) => { var ep = ent as EntityPart; if (ep == null) return false; return ep.Part.Part.VoidPart;   } );

      CoreAPI.WriteLine(ad.ajm.dkb());
      if (parselres == InputResult.Default) {
        // create new part
        CurrentPart = new EntityPart(new PartDef(), new DALVEREX.Genamo.Matrix2d());
        // VoidPart is set so this part can be picked again by a later run of the command.
        CurrentPart.Part.Part.VoidPart = true;
        CurrentPart.Z = 1;
        CurrentPart.Part.Part.OptimizeDiameter = Cam2d2.CamAPI.MaxToolDiameter();
        NewPartCreated = true;
        OldPartEnt = null;
        // get start point
        if (CoreAPI.GetPoint(out ZeroPoint, null, LTF.SpecifyZeroPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK) return;
      } else if (parselres == InputResult.OK) {
        CurrentPart = FullCopyPart(workpart);
        OldPartEnt = workpart;
        NewPartCreated = false;
      } else return;
      CurrentPartInserted = false;
      leadstart = null; leadend = null;
      bool abort = false;
      
      // Recovers the last arc from an existing part, so continuing it keeps the direction filter
      // and loop behaviour.
      last_added_arc = CalcLastCuttingArc();

      // The handler draws the pending lead while the dialog runs and is detached in the finally
      // block.
      SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;
      
      // Built once before the loop, so Next and FollowTo see only paths present when the command
      // started.
      var arclut = CollectPaths();
      
      try {
      using (ManualForm form = new ManualForm()) {
        Quality q = Quality.Medium;
        using (UserConfig cfg = new UserConfig(ad.ajm.iid(), false, false)) {
          // Quality persists in user config; values outside 0..4 fall back to Medium.
          q = (Quality)cfg.Int(ad.ajm.ftu(), (int)q);
          if ((int)q < 0 || (int)q >4) q = Quality.Medium;
        }
        form.DefaultQuality = q;
        InputNonModalDialog nmd = new InputNonModalDialog(form);
        manualform = form;
        form.CuttingActive = IsCuttingActive;
        // Each activation runs one mode. Afterwards the form's cutting state and GUI are refreshed
        // and the part cache is dropped so its display is rebuilt.
        while (!abort && nmd.Activate() == InputResult.OK) {
          switch (form.CurrentMode) {
            case ManualMode.Start: DoStart(); break;
            case ManualMode.Rapid: DoRapid(); break;
            case ManualMode.Line: DoLine(form.SelectedQuality); break;
            case ManualMode.Next: DoNext(arclut, form.SelectedQuality); break;
            case ManualMode.FollowTo: DoFollowTo(arclut, form.SelectedQuality); break;
            case ManualMode.Undo: DoUndo(); break;
            // Any other mode ends the loop.
            default: abort = true; break;
          }
          form.CuttingActive = IsCuttingActive;
          form.UpdateGUI();
          if (CurrentPart != null) CurrentPart.Uncache();
        }
        using (UserConfig cfg = new UserConfig(ad.ajm.iid(), false, false)) {
          cfg[ad.ajm.ftu()] = (int)form.SelectedQuality;
        }
      }
      } finally {

      SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;
      
      }
      
      
      CurrentPart = null;
      leadstart = null; leadend = null;
    }

    /// <summary>
    /// Undo works in priority order. A pending lead is dropped on its own first. Otherwise the last
    /// segment of the last cut goes, or the whole cut operation when its poly holds a single
    /// segment (two nodes). A trailing non-cut operation is removed unless it is the only one.
    /// Finally the last arc is recomputed and the drawing's LastPoint moved to its end, so the next
    /// pick continues there.
    /// </summary>
    void DoUndo() {
      if (leadend != null || leadstart != null) { leadend = null; leadstart = null; CoreAPI.UpdateGFX(UpdateGFXMode.Redraw); return; }
      if (CurrentPart == null) return;
      // Undo changes the part too, so the copy must replace the original first.
      if (!CurrentPartInserted) EnsurePartAdded();
      int opcount = CurrentPart.Part.OperationsCount;
      if (opcount < 1) return;
      PrepCut pc = CurrentPart.Part.OperationsGet(opcount-1) as PrepCut;
      if (pc != null) {
        PartPoly pp = CurrentPart.Part.Part.Geometry[pc.Index];
        if (pp.NodeCount > 2) {
          pp.Pop();
          pc.InvalidateCache();
        } else {
          CurrentPart.Part.OperationsRemoveAt(opcount-1);
        }
      } else {
        if (opcount < 2) return;
        CurrentPart.Part.OperationsRemoveAt(opcount-1);
      }
      CurrentPart.Part.Uncache();
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      last_added_arc = CalcLastCuttingArc();
      if (last_added_arc != null) CoreAPI.CurrentDrawing.Variables.LastPoint = last_added_arc.End;
    }
    
    /// <summary>
    /// Finds path pieces through pt. The grid is queried with pt's box grown by 0.001, candidates
    /// farther than 0.001 are dropped, and the survivors are split at pt.
    /// </summary>
    List<Arc2d> PathsAt(Point2d pt, GeometryGrid2d<Arc2d> grid) {
      Extents2d pext = pt.Extents;
      pext.Offset(0.001);
      List<Arc2d> cnds = grid.Collect(pext);
      List<Arc2d> retval = new List<Arc2d>();
      foreach (Arc2d cnd in cnds) if (cnd.Distance(pt) < 0.001) retval.Add(cnd);
      return SplitPathsAndTag(pt, retval);
    }
    /// <summary>
    /// Splits each arc at its point closest to pt. The piece before that point is reversed, so both
    /// pieces start at pt and lead away. A piece is skipped when pt is within 0.0001 of that end
    /// (zero length). With a last arc, a piece heading straight back along it is dropped. Example:
    /// line (0,0)-(10,0), pt (4,0), last arc ending with heading 0. The forbidden angle is π, so
    /// the reversed piece (4,0)-&gt;(0,0) is dropped and only (4,0)-&gt;(10,0) is kept. Tag keeps
    /// the unsplit source arc.
    /// </summary>
    List<Arc2d> SplitPathsAndTag(Point2d pt, List<Arc2d> paths) {
      List<Arc2d> retval = new List<Arc2d>();
      foreach (Arc2d cnd in paths) {
        Point2d cp = cnd.ClosestPoint(pt);
        Arc2d ca,cb;
        cnd.Split(cnd.Param(cp), out ca, out cb);
        ca.Tag = cnd;
        cb.Tag = cnd;
        double frbdang=0;
        bool filterdir = FilterDirection(out frbdang);
        if (cp.Distance(cnd.Start) > 0.0001) { // if no zero node
          ca.Reverse();
          if (!filterdir || !Calc.AngleEquals(ca.StartTangent, frbdang, 0.000001)) retval.Add(ca); // add node in good direction
        }
        if (cp.Distance(cnd.End) > 0.0001) { // if not zero node
          if (!filterdir || !Calc.AngleEquals(cb.StartTangent, frbdang, 0.000001)) retval.Add(cb);
        }
      }
      return retval;
    }
    /// <summary>
    /// Returns -1 for an empty list; on equal distances the first candidate wins.
    /// </summary>
    int ClosestArcIndex(List<Arc2d> cand, Point2d pt) {
      int res=-1;
      double where =-1;
      for (int i=0;i<cand.Count;i++) {
        double d = cand[i].Distance(pt);
        if (res<0 || d < where) {
          where = d;
          res = i;
        }
      }
      return res;
    }
    /// <summary>
    /// A single candidate is taken without asking. Otherwise the user picks a point and the nearest
    /// candidate wins, and the preview highlights that candidate with a tool mark at its end.
    /// Callers ensure the list is not empty.
    /// </summary>
    bool SelectPath(List<Arc2d> cand, out Arc2d arc) {
      arc = null;
      if (cand.Count == 1) {
        arc = cand[0];
        return true;
      }
      Point2d p;
      if (CoreAPI.GetPoint(out p, null, LTF.SelectPath, (s)=> {
        int i = ClosestArcIndex(cand, s.TrackingPoint);
        s.SetPen(false, 6, 0xffffff, true);
        Arc2d a = cand[i];
        s.DrawWorldArc(a.X1,a.Y1,a.X2,a.Y2,a.Bulge);
        // The tool mark is drawn from a point 10 units back along the candidate's end direction to
        // its end.
        DrawTool(s, a.End.Polar(a.EndTangent + Math.PI, 10), a.End);
      }, null, GetPointFlags.SetLastPoint) != InputResult.OK) return false;
      arc = cand[ClosestArcIndex(cand, p)];
      return true;
    }
    /// <summary>
    /// Appends one path piece leaving the current end point, with loops allowed.
    /// </summary>
    void DoNext(GeometryGrid2d<Arc2d> arclut, Quality q) {
      Point2d lastpt = LastCuttingPoint;
      List<Arc2d> cands = PathsAt(lastpt, arclut);
      if (cands.Count == 0) return;
      Arc2d ba;
      if (!SelectPath(cands, out ba)) return;
      // valasszunk ki egyet
      AppendArc(ba, q, true);
      CurrentPart.Part.Uncache();
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
    }
    /// <summary>
    /// Keeps appending the piece leaving the current end until one passes within 0.001 of the
    /// target, then appends that piece only up to the target. Pressing Enter (Default) keeps the
    /// current end as the target. It stops after 1000 steps, when no piece is found, or when
    /// selection is cancelled. The pieces already appended stay even when the target was not
    /// reached and the message is shown.
    /// </summary>
    void DoFollowTo(GeometryGrid2d<Arc2d> arclut, Quality q) {
      Point2d lastpt = LastCuttingPoint;
      Point2d fwpt;
      var gpres = CoreAPI.GetPoint(out fwpt, new Point2d(lastpt), LTF.SpecifyEnd, null, null, GetPointFlags.SetLastPoint);
      if (gpres == InputResult.OK) lastpt = fwpt;
      if (gpres != InputResult.Default && gpres != InputResult.OK) return;
      int counter =0;
      bool found = false;
      for (;counter<1000;counter++) {
        Point2d curpt = LastCuttingPoint;
        List<Arc2d> cands = PathsAt(curpt, arclut);
        Arc2d ba;
        if (cands.Count == 0 || !SelectPath(cands, out ba)) break;
        // valasszunk ki egyet
        bool found_endpt = ba.Distance(lastpt) < 0.001;
        // On the first step the start itself lies on the target, for example when following a
        // closed contour back to where it began. Touching it there must not end the walk at once.
        if (counter == 0 && curpt.Distance(lastpt) < 0.001) found_endpt = false;
        if (found_endpt) {
          Arc2d aa2, ab2;
          ba.Split(ba.Param(lastpt), out aa2, out ab2);
          // A remaining piece shorter than 0.001 is not appended.
          if (aa2.Length > 0.001) AppendArc(aa2, q, true);
          found = true;
          break;
        } else {
          AppendArc(ba, q, true);
        }
      }
      if (!found) MessageBox.Show(LTF.InvalidValue);
      CurrentPart.Part.Uncache();
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
    }
    /// <summary>
    /// The forbidden angle is the reverse of the last arc's end heading; for example, a heading of
    /// 0 gives π. Returns false when there is no last arc, which disables filtering.
    /// </summary>
    bool FilterDirection(out double forbidden_angle) { 
      forbidden_angle = -1;
      if (last_added_arc != null) {
        forbidden_angle = Calc.NormalizeAngle(last_added_arc.EndTangent + Math.PI);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Gathers lines, arcs, circles, polys, ellipses and splines as arcs, plus the original
    /// outlines of parts moved by each part's matrix. The grid has about sqrt(n)+1 cells per side;
    /// for example, 99 arcs give a 10x10 grid.
    /// </summary>
    GeometryGrid2d<Arc2d> CollectPaths() {
      List<Arc2d> paths_to_go = new List<Arc2d>();
      Extents2d allext = new Extents2d();
      CoreAPI.TraverseEntities( (ient) => {
        var e = ient.Data;
        if (e is EntityCircle || e is EntityLine || e is EntityArc || e is EntityPoly || e is EntityEllipse || e is EntitySpline) {
          foreach (var a in e.ToPoly()) paths_to_go.Add(a);
        } else if (e is EntityPart) {
          var ep = e as EntityPart;
          if (ep.Part.Part.Original != null) {
            var reg = new Region2d(ep.Part.Part.Original);
            reg.Transform(ep.Matrix);
            foreach (var p in reg.Polys) foreach (var a in p) { paths_to_go.Add(a); allext.Append(a.Extents); }
          }
        }
      });
      
      int gridsiz =(int)Math.Sqrt(paths_to_go.Count)+1;
      GeometryGrid2d<Arc2d> retval = new GeometryGrid2d<Arc2d>(allext, gridsiz, gridsiz);
      
      foreach (Arc2d a in paths_to_go) retval.Add(a);
      
      return retval;
      
    }
    /// <summary>
    /// Draws the pending lead. The segment of length leadlen starting at leadend uses colour 104,
    /// and the rest up to leadstart is blue. For example, with a distance of 20 and leadlen 5, the
    /// first 5 units from leadend use the first colour.
    /// </summary>
    void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e) {
      int lm_frstcol = DALVEREX.DORROTRA.ColorUtil.DORROTRAIntToRGB(104);
      int lm_seccol = DALVEREX.DORROTRA.ColorUtil.DORROTRAIntToRGB(CadColor.Blue);
      if (leadstart != null && leadend != null) {
        Line2d l = new Line2d(leadend, leadstart);
        if (l.Length > 0.000001) {
          Point2d bpt = l.Eval(leadlen / l.Length);
          e.Drawer.SetPen(false, 1, lm_frstcol);
          e.Drawer.DrawWorldLine(l.Start, bpt);
          e.Drawer.SetPen(false, 1, lm_seccol);
          e.Drawer.DrawWorldLine(bpt, l.End);
        }
      }
    }
    /// <summary>
    /// Appends picked points to a rapid operation. A trailing rapid is reused; otherwise a new one
    /// is added once it gets its first point. Points are moved into part coordinates by the inverse
    /// matrix. Each point clears the pending lead and the last arc, so the next cut needs a Start
    /// first. At the end, a reused rapid left with no points is removed.
    /// </summary>
    void DoRapid() {
      PrepRapid pr;
      PartInstance cp = CurrentPart.Part;
      Point2d p=null,lastpt=null;
      bool newrapid = false;
      lastpt = LastCuttingPoint;
      int opcount = cp.OperationsCount;
      if (cp.OperationsCount > 0 && cp.OperationsGet(cp.OperationsCount-1) is PrepRapid ) {
        pr = cp.OperationsGet(opcount-1) as PrepRapid;
      } else {
        pr = new PrepRapid(cp.Part);
        newrapid = true;
      }
      while (CoreAPI.GetPoint(out p, null, LTF.SpecifyPoint, (s) => {
        if (lastpt != null) {
          Point2d a = new Point2d(lastpt), b = new Point2d(s.TrackingPoint);
          s.DrawWorldLine(a,b);
        }
      }, lastpt, GetPointFlags.SetLastPoint) == InputResult.OK) {
        Point2d p2 = new Point2d(p);
        p2.Transform(CurrentPart.Matrix.Inverse);
        // For a brand-new part's first rapid, the zero point is inserted first so the move starts
        // there.
        if (opcount == 0 && pr.Points.NodeCount == 0 && ZeroPoint != null) pr.Points.Add(new Point2d(ZeroPoint));
        pr.Points.Add(p2);
        if (newrapid) {
          newrapid = false;
          cp.OperationsAdd(pr);
        }
        lastpt = p;
        EnsurePartAdded();
        leadstart = null; leadend = null;
        CurrentPart.Part.Uncache();
        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        last_added_arc = null;
      }
      if (!newrapid && pr.Points.NodeCount <= 0 && cp.OperationsCount > 0) cp.OperationsRemoveAt(cp.OperationsCount-1);
    }
    /// <summary>
    /// Adds a new part, or replaces the selected original with the copy. This is the only place the
    /// working part enters the drawing.
    /// </summary>
    void EnsurePartAdded() {
      if (CurrentPartInserted) return;
      if (NewPartCreated) CoreAPI.AddEntity(CoreAPI.CurrentDrawing, CurrentPart);
      else CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, OldPartEnt, CurrentPart);
      CurrentPart.Part.Uncache();
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      CurrentPartInserted = true;
    }
    /// <summary>
    /// Takes piercing and compensation from the dialog and a start point, then sets the pending
    /// lead from the current end to that point. Without compensation only a cancel aborts the pick;
    /// with compensation anything but OK aborts.
    /// </summary>
    void DoStart() {
      Point2d p,lastpt;
      using (ManualStartForm form = new ManualStartForm()) {
        if (form.ShowDialog() == DialogResult.OK) {
          leadpiercing = form.Piercing;
          leadcompensation = form.Compensation;
          lastpt = LastCuttingPoint;
          
          if (form.Compensation == Compensation.Off) {
            if (CoreAPI.GetPoint(out p, lastpt, LTF.SpecifyPoint, (s) => {
              s.DrawWorldLine(lastpt, s.TrackingPoint);
              DrawTool(s, lastpt, s.TrackingPoint);
            }, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) return;
          } else {
            if (CoreAPI.GetPoint(out p, null, LTF.SpecifyPoint, (s) => {
              s.DrawWorldLine(lastpt, s.TrackingPoint);
              DrawTool(s, lastpt, s.TrackingPoint);
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK) return;
          }
          if (form.FixedLength) {
            leadstart = lastpt;
            leadend = p;
            // A fixed-length lead is capped by the distance. With a distance of 20 and LeadLength
            // 5, leadlen is 5; with a distance of 3 it is 3.
            leadlen = Math.Min(lastpt.Distance(p), form.LeadLength);
          } else {
            leadstart = lastpt;
            leadend = p;
            leadlen = lastpt.Distance(p);
          }
        }
      }
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
    }
    
    /// <summary>
    /// Inserts a corner loop between two arcs when loops are on and the turn goes against the
    /// compensation side by more than the threshold. Both tangent lines are offset by LoopRadius
    /// toward the turn side and intersected to get the loop centre. It then appends a line to the
    /// foot on the first tangent, an arc to the foot on the second, and a line to nextarc's start.
    /// Parallel tangent lines give no loop. The pieces are appended without loops, so there is no
    /// recursion.
    /// </summary>
    void PossiblyAddLoop(Arc2d prevarc, Arc2d nextarc, Quality q) {
      if (!manualform.LoopActive) return;
      if (prevarc==null || nextarc==null || prevarc.Length < 0.000001 || nextarc.Length < 0.000001) return;
      Compensation cmp = leadcompensation;
      // The loop side comes from the lead compensation, else from the form; if both are Off, a
      // message is shown and no loop is added.
      if (cmp == Compensation.Off) cmp = manualform.LoopSide;
      if (cmp == Compensation.Off) { MessageBox.Show(ad.ajm.spj()); return; }
      Vector2d va = Vector2d.CreateFromAngle(prevarc.EndTangent), vb = Vector2d.CreateFromAngle(nextarc.StartTangent);
      double da = va.DifferentialAngle(vb);
      // With ToolOnLeft only turns below -threshold get a loop, and with ToolOnRight only turns
      // above +threshold. For example, with threshold 0.5 and ToolOnLeft, da = -1.0 loops and da =
      // -0.2 does not.
      if ( (cmp == Compensation.ToolOnLeft && da > -manualform.LoopThreshold) || (cmp == Compensation.ToolOnRight && da < manualform.LoopThreshold) ) return;
      Line2d la = new Line2d(prevarc.End, prevarc.End + va), lb = new Line2d(nextarc.Start, nextarc.Start + vb);
      Line2d egyik = la.Offset(manualform.LoopRadius * (da < 0 ? (-1) : 1));
      Line2d masik = lb.Offset(manualform.LoopRadius * (da < 0 ? (-1) : 1));
      Point2d cp;
      if (!Intersect2d.LineLine(egyik, masik, out cp)) return;
      Circle2d cp1 = new Circle2d(cp, manualform.LoopRadius);
      la = new Line2d(prevarc.End, la.ClosestPointInfinite(cp1.Center));
      lb = new Line2d(lb.ClosestPointInfinite(cp1.Center), nextarc.Start);
      
      AppendArc(Arc2d.CreateFromLine(la), q, false);
      // The arc starts in prevarc's end direction, so the path stays tangent-continuous.
      AppendArc(Arc2d.CreateSED(la.End, lb.Start, va.Angle), q, false);
      AppendArc(Arc2d.CreateFromLine(lb), q, false);
      
      
    }
    
    /// <summary>
    /// Adds an arc given in drawing coordinates. last_added_arc is saved before the arc is moved to
    /// part coordinates. A new cut with its own poly and lead opens when there are no operations,
    /// the last one is not a cut, or a lead is pending; a new cut without a pending lead throws.
    /// Otherwise the last cut's poly is extended. Quality is set on the node before the new last
    /// one, which is the start node of the added segment.
    /// </summary>
    void AppendArc(Arc2d arc, Quality q, bool allow_loops) {
      EnsurePartAdded();
      if (allow_loops) PossiblyAddLoop(last_added_arc,arc, q);
      last_added_arc = new Arc2d(arc);
      arc = new Arc2d(arc);
      arc.Transform(CurrentPart.Matrix.Inverse);
      int opcount = CurrentPart.Part.OperationsCount;
      if (opcount == 0 || !(CurrentPart.Part.OperationsGet(opcount-1) is PrepCut) || leadstart != null) {
        if (leadend == null || leadstart == null) throw new Exception(ad.ajm.spk());
        // The lead angle is measured from the arc's start direction to the lead vector.
        double lla = Vector2d.CreateFromAngle(arc.StartTangent).DifferentialAngle(leadend - leadstart);
        Lead l = new Lead(ad.ajm.spl(), leadlen,0,lla,0,0,0,0, leadpiercing);
        PartPoly pp = new PartPoly(new Poly2d(), null);
        pp.Add(arc);
        pp[pp.NodeCount-2].Quality = q;
        int grindex = CurrentPart.Part.Part.Geometry.Count;
        CurrentPart.Part.Part.Geometry.Add(pp);
        PrepCut pc = new PrepCut(CurrentPart.Part.Part, CuttingSource.Contour, grindex, 0, 1, l, leadcompensation, ad.ajm.spl());
        CurrentPart.Part.OperationsAdd(pc);
        leadstart = null; leadend = null;
      } else {
        PrepCut pc = CurrentPart.Part.OperationsGet(opcount-1) as PrepCut;
        PartPoly pp = CurrentPart.Part.Part.Geometry[pc.Index];
        pp.Add(arc);
        pp[pp.NodeCount-2].Quality = q;
        pc.InvalidateCache();
      }
    }
    /// <summary>
    /// Marks the tool centre at p2, shifted sideways by 10 screen units converted to world units.
    /// The shift is negative for ToolOnLeft, positive for ToolOnRight, and none when compensation
    /// is off.
    /// </summary>
    void DrawTool(XORDrawer s, Point2d p1, Point2d p2) {
      double tv = 10;
      Line2d l = new Line2d(p1, p2);
      double ofs = DirectDrawUtil.WorldScale * tv;
      if (leadcompensation == Compensation.ToolOnLeft) l = l.Offset(-ofs);
      else if (leadcompensation == Compensation.ToolOnRight) l = l.Offset(ofs);
      s.GetPainter().DrawMarkT(l.End.X, l.End.Y, MarkType.Circle, 10);
      
    }
    
    /// <summary>
    /// Appends straight segments (bulge 0) from the current end, one per picked point, until a pick
    /// is not OK.
    /// </summary>
    void DoLine(Quality q) {
      while (true) {
        Point2d lastpt = LastCuttingPoint;
        Point2d p;
        if (CoreAPI.GetPoint(out p, null, LTF.SpecifyPoint, (s) => {
          s.DrawWorldLine(lastpt, s.TrackingPoint);
          DrawTool(s, lastpt, s.TrackingPoint);
        }, lastpt, GetPointFlags.SetLastPoint) != InputResult.OK) return;
        AppendArc(new Arc2d(lastpt, p, 0), q, true);
        EnsurePartAdded();
        CurrentPart.Part.Uncache();
        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      }
    }
    
    /// <summary>
    /// Current end in drawing coordinates, checked in this order. The pending lead end comes first.
    /// With no part or no operations it is the zero point or the origin. When the last operation is
    /// a cut and the last arc is known, it is that arc's end. Otherwise it is the last operation's
    /// CutEnd moved by the part matrix, or null when it has none.
    /// </summary>
    Point2d LastCuttingPoint { get {
      Point2d retval = null;
      if (leadend != null) return leadend;
      else if (CurrentPart == null || CurrentPart.Part.OperationsCount <= 0) {
        if (ZeroPoint != null) return new Point2d(ZeroPoint);
        return new Point2d(); // (0,0)
      }
      if (CurrentPart.Part.OperationsGet(CurrentPart.Part.OperationsCount-1) is PrepCut && last_added_arc != null) {
        return last_added_arc.End;
      }
      Point2d lastcut = CurrentPart.Part.OperationsGet(CurrentPart.Part.OperationsCount-1).CutEnd;
      if (lastcut == null) return null;
      retval = new Point2d(lastcut);
      retval.Transform(CurrentPart.Matrix);
      return retval;
    } }
    
    /// <summary>
    /// Rebuilds the last arc from the last cut's generated path with zero offsets, moved to drawing
    /// coordinates. Returns null with a pending lead, with no operations, when the last operation
    /// is not a cut, or when the path has no edges.
    /// </summary>
    Arc2d CalcLastCuttingArc() {
      if (CurrentPart == null || CurrentPart.Part.OperationsCount <= 0) { return null; }
      if (leadend != null) return null;
      Poly2d dymm, drmm;
      PrepCut pc = CurrentPart.Part.OperationsGet(CurrentPart.Part.OperationsCount-1) as PrepCut;
      if (pc == null) return null;
      PartPoly pp = pc.Cutting(out dymm, out drmm, 0.0, 0.0, true);
      if (pp.EdgeCount < 1) return null;
      Arc2d a = pp.Arc(pp.EdgeCount - 1);
      a.Transform(CurrentPart.Matrix);
      return a;
    }
    /// <summary>
    /// Tells the form whether a cut is in progress: true with a pending lead or when the last
    /// operation is a cut.
    /// </summary>
    bool IsCuttingActive { get {
      if (CurrentPart == null) return false;
      int opcount = CurrentPart.Part.OperationsCount;
      if (leadend != null && leadstart != null) return true; //pioton lefele hagyott lead
      else if (opcount == 0) return false; // reg. nincs vagas, sincs lead
      else if (CurrentPart.Part.OperationsGet(CurrentPart.Part.OperationsCount-1) is PrepCut) return true; // vagas
      return false;
    } }
  }
}
