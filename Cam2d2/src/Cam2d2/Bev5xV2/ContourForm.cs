/*
 * Keeps a list of contour entities that mirrors contours in the viewport, and offers ways to build
 * and edit them. Contours are built by chaining curves the user picks one by one, from the edges
 * of selected faces, or from every curve in the drawing. Selected contours can be closed,
 * reversed, arc fitted, trimmed, joined, extended or stepped through. Every edit replaces an
 * entity in both the list box and the viewport at the same index, then calls UpdateDisplay to
 * restyle them. Interactive commands hide the form, run a pick loop that can end by throwing
 * BreakCommandException, turn the picked chain into a composite curve closed within 0.1, and show
 * the form again.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using GuppyGUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using devDept.Eyeshot;
using DALVEREX.Genamo;
using ListBox = System.Windows.Forms.ListBox;
namespace Cam2d2.Bev5xV2
{
  public partial class ContourForm : NonModalForm, DALVEREX.DORROTRA.IHelpIDOverride
  {
    /// <summary>
    /// Fixed help topic identifier returned through IHelpIDOverride in place of a per-form default.
    /// </summary>
    public string HelpID => "DORROTRA2022_Popup_Manual_Contour_Menu";

    /// <summary>
    /// Accuracy value loaded from user config in ContourForm_Shown, with 0.1 when nothing is
    /// stored.
    /// </summary>
    private double lastacc = 0.1;

    public ContourForm()
    {
      InitializeComponent();

      // Runs after InitializeComponent because translation works on controls that must already
      // exist. Point.Empty mapped to screen coordinates is the viewport's top-left corner, which
      // becomes the form's top-left corner.
      DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

      // place on same screen as viewport
      this.Location = BevAPI.Viewport.PointToScreen(System.Drawing.Point.Empty);
      
    }

    /// <summary>
    /// Chain picking: after each pick, FindNextCurve joins the chain so far and proposes the curve
    /// that continues from its open end. Back returns the last pick to the pool and Next accepts
    /// the proposal. The loop ends when the joined chain closes, when any other event or no event
    /// comes back, or when picking is cancelled. Whatever was picked still becomes a contour, with
    /// arc fitting.
    /// </summary>
    private void button6_Click(object sender, EventArgs e)
    {           
      
      // The form stays hidden until the contour is built. Focus moves to the main form while the
      // user picks in the viewport.
      this.Visible = false;
      BevAPI.MainForm.Focus();
      // Shared with the draw callback, so each redraw highlights the proposal from the latest
      // FindNextCurve call.
      ICurve nextcurve = null;

      // hide existing contours
      BevAPI.ShowContours(false);

      // Ordered picked chain. A curve moves between this list and icurves, so it is never offered
      // again while it is part of the chain.
      List<ICurve> curves = new List<ICurve>();

      // Joined version of the chain, also read by the draw callback. It stays null until at least
      // one curve is picked.
      CompositeCurve rescurve = null;
            
      // A BreakCommandException from a selection call only stops picking. The contour is still
      // built from the curves gathered so far.
      try
      {

        // in form, need to hide to capture all curves (this form is floating)
        Action<Entity> draw = (Entity ent) =>
        {
          // the real time draw
          BevAPI.Viewport.RenderContext.SetColorWireframe(Color.BlueViolet, false);
          // Thick-line mode must be on for the 2-pixel size below to take effect when drawing
          // wireframe.
          BevAPI.Viewport.RenderContext.EnableThickLines();
          BevAPI.Viewport.RenderContext.SetLineSize(2f, true, false);

          // draw what we already have   
          if (rescurve != null)
          {
            // The chain so far is drawn in blue-violet at 2 px.
            BevAPI.Viewport.Draw(rescurve);
          }

          // highlight the one that would follow
          if (nextcurve != null)
          {
            // The proposed continuation is drawn thicker and in orange, so it stands out from the
            // chain.
            BevAPI.Viewport.RenderContext.SetLineSize(3f, true, false);
            BevAPI.Viewport.RenderContext.SetColorWireframe(Color.DarkOrange, false);
            BevAPI.Viewport.Draw(nextcurve);
          }
        };

        // Candidate pool. Picked curves are removed from it and returned to it on Back.
        List<ICurve> icurves = BevAPI.GetAllCurves(false, true);
        
        // Backspace gives Back and N gives Next. Later checks compare the returned event with
        // these exact instances by reference.
        EventOption backevent = new EventOption(ad.ajm.hbr(), LTF.Back, new ShortKey(Keys.Back), true, true, false, null, true);
        EventOption nextevent = new EventOption(ad.ajm.wnh(), LTF.Next, new ShortKey(Keys.N), true, true, true, null, true);

        // find contour curves
        while (true)
        {          
          ICurve nextcurve1;
          EventOption mouseEvent;

          // The chain is joined again on every pass because Back can shorten it.
          if (curves.Count > 0)
          {
            nextcurve = FindNextCurve(curves, icurves, out rescurve);
            // A closed chain finishes the contour with no further prompt.
            if (rescurve != null && rescurve.IsClosed)
            {
              break;
            }
            // Next is offered only when a continuation exists. Back is offered whenever the chain
            // is non-empty.
            if (nextcurve != null)
            {
              nextcurve1 = BevAPI.SelectICurve(LTF.SelectCurve, icurves, out mouseEvent, out _, draw, BevAPI.ConvertToList(new EventOption[]
              {
          backevent,
          nextevent
              }));
            }
            else
            {
              nextcurve1 = BevAPI.SelectICurve(LTF.SelectCurve, icurves, out mouseEvent, out _, draw, BevAPI.ConvertToList(new EventOption[]
              {
          backevent
              }));
            }
          }
          else
          {
            // Clears a stale composite after Back has emptied the chain, so the draw callback
            // stops showing it. No options are offered here, so Back cannot be chosen with an
            // empty chain.
            rescurve = null;
            nextcurve1 = BevAPI.SelectICurve(LTF.SelectCurve, icurves, out mouseEvent, out _, draw, null);
          }

          // A null curve means an event option was chosen, or nothing was.
          if (nextcurve1 == null)
          {
            if (mouseEvent == backevent)
            {
              // Back returns the newest pick to the pool. This branch is reached only when Back
              // was offered, which needs at least one pick.
              icurves.Add(curves[curves.Count - 1]);
              curves.RemoveAt(curves.Count - 1);
            }
            else
            {
              // Any event other than Back or Next, including none, ends the loop.
              if (mouseEvent != nextevent)
              {
                break;
              }
              // Accepts the proposed continuation. It has already been reversed by FindNextCurve
              // so that it starts at the chain end.
              curves.Add(nextcurve);
              icurves.Remove(nextcurve);
              nextcurve = null;
            }
          }
          else
          {
            // A direct pick is appended as is. FindNextCurve orients the whole chain on the next
            // pass.
            curves.Add(nextcurve1);
            icurves.Remove(nextcurve1);
          }
          // Redraws so the draw callback shows the updated chain and proposal.
          BevAPI.Viewport.Redraw();
        }

      }
      catch (BreakCommandException)
      {
        // do nothing
      }

      if (curves.Count > 0)
      {
        // Joins with a 0.1 gap tolerance and closes within 0.1. An open chain is added as an open
        // contour.
        CompositeCurve cc = BevAPI.CreateCompositeCurve(curves, 0.1, true);
        BevAPI.CloseCurve(cc, 0.1);
        EntityContour ec = new EntityContour(cc);
        AddContour(ec, true);
      }

      this.Visible = true;

      // Restyles the list so the new contour, which AddContour selected, shows in red.
      UpdateDisplay();

    }
            
    /// <summary>
    /// Joins the chain into cc and returns null if cc closes within 0.1. Otherwise cc is oriented
    /// so that its end lies at the newest pick. Pool curves that touch that end within 0.1 are
    /// gathered and turned so they start there. With one match it is returned; with several, the
    /// one whose start tangent is closest to cc's end tangent wins. For example, a straight
    /// continuation at 0 rad beats a right-angle turn at about 1.57 rad.
    /// </summary>
    private ICurve FindNextCurve(List<ICurve> curves, List<ICurve> icurves, out CompositeCurve cc)
    {
      cc = BevAPI.CreateCompositeCurve(curves, 0.1, true);
      BevAPI.CloseCurve(cc, 0.1);

      if (cc.IsClosed)
      {
        return null;
      }

      ICurve lastc = curves[curves.Count - 1];
      // e1 and s1 measure how close cc's end and start lie to either end of the newest pick. For
      // example, e1 = 5 and s1 = 0 means the chain grew at its start, so cc is reversed to put the
      // newest pick at its end.
      double e1 = Math.Min(cc.EndPoint.DistanceTo(lastc.StartPoint), cc.EndPoint.DistanceTo(lastc.EndPoint));
      double s1 = Math.Min(cc.StartPoint.DistanceTo(lastc.StartPoint), cc.StartPoint.DistanceTo(lastc.EndPoint));
      if (s1 < e1) { cc.Reverse(); }

      Point3D endpt = cc.EndPoint;
      
      List<ICurve> matches = new List<ICurve>();

      // Here e1 holds the distance to the candidate's start and s1 the distance to its end.
      foreach (ICurve c in icurves)
      {
        e1 = endpt.DistanceTo(c.StartPoint);
        s1 = endpt.DistanceTo(c.EndPoint);

        // The candidate is kept as is when its start is within 0.1 and nearer than its end. For
        // example, e1 = 0.02 and s1 = 0.05 keeps it unreversed. Otherwise it is accepted reversed
        // if its end is within 0.1.
        if ((e1 < 0.1) && (e1 < s1))
        {
          matches.Add(c);
        }
        else if (s1 < 0.1)
        {
          // Reverse changes the pooled curve itself, so it stays reversed even if another match is
          // chosen.
          c.Reverse();
          matches.Add(c);
        }
      }

      // No curve touches the open end, so nothing is proposed and Next is not offered.
      if (matches.Count <= 0)
      {
        return null;
      }

      if (matches.Count == 1)
      {
        return matches[0];
      }

      // get tangent at end of rescurve
      Vector3D endTan = cc.EndTangent;

      // pick the smallest angle between endtangent and each tangent
      ICurve lowest = null;
      // Scans for the minimum angle. Ties keep the first match found in pool order.
      double lowestAngle = double.MaxValue;
      foreach (ICurve m in matches)
      {
        double angle = Vector3D.AngleBetween(endTan, m.StartTangent);
        if (angle < lowestAngle)
        {
          lowestAngle = angle;
          lowest = m;
        }
      }

      return lowest;
    }

    internal void DrawOverlay(DrawSceneParams myParams)
    {
    }


    /// <summary>
    /// With arcfit set, the contour is replaced by an arc-fitted copy at 0.0001 tolerance. It is
    /// then regenerated at one fifth of the viewport refinement deviation (for example 0.05 gives
    /// 0.01), closed within 0.1 and drawn at weight 3. It goes into the list box and the viewport
    /// in red and becomes the only selection. Setting SelectedIndex raises SelectedIndexChanged,
    /// which runs UpdateDisplay.
    /// </summary>
    private void AddContour(EntityContour ec, bool arcfit)
    {

      if (arcfit)
      {
        ec = ec.ArcFit(0.0001);
      }

      ec.Regen(BevAPI.Viewport.GetVisualRefinementDeviation() * 0.2);
      BevAPI.CloseCurve(ec, 0.1);
      ec.LineWeight = 3;
      ec.LineWeightMethod = colorMethodType.byEntity;

      int idx = listBox1.Items.Add(ec);
      BevAPI.Viewport.Add(ec, Color.Red, false);
      listBox1.ClearSelected();
      listBox1.SelectedIndex = idx;
    }

    /// <summary>
    /// Also the form's cancel button, so Escape takes the same path.
    /// </summary>
    private void button7_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Builds one contour per curve loop that the face selection returns. The loops are arc fitted
    /// in parallel, then added one by one with a progress caption. Loops 0.1 long or shorter are
    /// skipped. The finally block shows the form and refreshes the display both after success and
    /// after cancel.
    /// </summary>
    private void button3_Click(object sender, EventArgs e)
    {
      this.Visible = false;
      BevAPI.ShowContours(false);
      BevAPI.MainForm.Focus();
      try
      {
        SelectFaces selectFaces = new SelectFaces(LTF.SelectSurface, null, true);
        selectFaces.Run();

        Window w = BevAPI.ShowNonModalInfo(LTF.Working, ad.ajm.jjm());

        int i = 1;

        List<EntityContour> ecs = new List<EntityContour>();
        foreach (CompositeCurve cc in selectFaces.SelectedCurves)
        {
          ecs.Add(new EntityContour(cc));
        }

        // Each worker writes only its own slot, ecs[idx], so the parallel arc fit needs no
        // locking. The list is sized before the loop starts.
        System.Threading.Tasks.Parallel.For(0, ecs.Count, (idx) => ecs[idx] = ecs[idx].ArcFit(0.0001));

        // Adding happens after the parallel step, on the calling thread, because AddContour
        // touches the list box and the viewport.
        foreach (EntityContour ec in ecs)
        {
          // Shows the running count out of the total number of loops. For example, the third of
          // ten gives a caption built from 3 and 10.
          w.Caption = ad.ajm.dql() + i.ToString() + ad.ajm.dox() + selectFaces.SelectedCurves.Count.ToString();
          i++;
          if (ec.Length() > 0.1)
          {
            // AddContour is called without arc fitting because the loops were already fitted
            // above.
            AddContour(ec, false);
          }
        }

        w.Dispose();
        return;
      }
      catch (BreakCommandException)
      {
        // do nothing
        return;
      }
      finally
      {
        this.Visible = true;

        UpdateDisplay();
      }
    }

    /// <summary>
    /// Compares curves pairwise. When IsAdjacent finds two that coincide within 0.1, both are
    /// dropped, not just one. For example, [A, B, C] with A coinciding with C gives [B]. The inner
    /// break pairs each curve at most once. The input list's entries are set to null, and the
    /// reference is swapped for the filtered list.
    /// </summary>
    private void RemoveOverlappingCurves(ref List<ICurve> curves)
    {
      // remove curves that overlap each other

      List<ICurve> res = new List<ICurve>();

      for (int i = 0; i < curves.Count; i++)
      {
        if (curves[i] == null) { continue; }
        for (int j = i + 1; j < curves.Count; j++)
        {
          if (curves[j] == null) { continue; }
          if (IsAdjacent(curves[i], curves[j], 0.1))
          {
            curves[i] = null;
            curves[j] = null;
            break;
          }
        }
        if (curves[i] != null)
        {
          res.Add(curves[i]);
        }
      }

      curves = res;
    }

    /// <summary>
    /// Rejects at once when the bounding boxes do not overlap. Otherwise it accepts two cases: both
    /// ends matching in opposite directions, or both matching in the same direction. In either case
    /// the crossed distances must be at least the matched ones, and the midpoint of a must project
    /// onto b within acc. For example, two lines from (0,0) to (10,0) give ss = ee = 0 and sb = eb
    /// = 10. The second branch applies, and the midpoint (5,0) lies on b, so the result is true.
    /// </summary>
    private bool IsAdjacent(ICurve a, ICurve b, double acc)
    {
      // extents overlap?
      Extents3d e1 = new Extents3d((a as Entity).BoxMin, (a as Entity).BoxMax);
      Extents3d e2 = new Extents3d((b as Entity).BoxMin, (b as Entity).BoxMax);
      if (e1.Overlaps(e2) == false) { return false; }
      // end point distance method
      double sb = a.StartPoint.DistanceTo(b.EndPoint);
      double eb = a.EndPoint.DistanceTo(b.StartPoint);
      double ss = a.StartPoint.DistanceTo(b.StartPoint);
      double ee = a.EndPoint.DistanceTo(b.EndPoint);
      // a and b run in opposite directions, with a's start on b's end and a's end on b's start.
      if ((sb < acc) && (eb < acc))
      {
        // When every end lies within acc, as with closed or tiny curves, the end distances cannot
        // tell the curves apart. The midpoint projection decides instead.
        if (BevAPI.GreaterEqual(ss, sb) && BevAPI.GreaterEqual(ss, eb) &&
          BevAPI.GreaterEqual(ee, sb) && BevAPI.GreaterEqual(ee, eb))
        {
          // projected distance method test to deal with closed curves
          Point3D mid = a.PointAt(a.Domain.Mid);
          b.Project(mid, out double t);
          Point3D pt = b.PointAt(t);
          if (mid.DistanceTo(pt) < acc)
          {
            return true;
          }
        }
      }
      else if ((ss < acc) && (ee < acc))
      {
        if (BevAPI.GreaterEqual(sb, ss) && BevAPI.GreaterEqual(sb, ee) &&
          BevAPI.GreaterEqual(eb, ss) && BevAPI.GreaterEqual(eb, ee))
        {
          // projected distance method test to deal with closed curves
          Point3D mid = a.PointAt(a.Domain.Mid);
          b.Project(mid, out double t);
          Point3D pt = b.PointAt(t);
          if (mid.DistanceTo(pt) < acc)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Grows loops greedily. Each loop starts from the first remaining curve and takes the nearest
    /// curve until FindNextAndRemove refuses. The input list is consumed and is empty on return.
    /// </summary>
    private List<CompositeCurve> JoinCurves(List<ICurve> curves, double acc)
    {
      List<CompositeCurve> joined = new List<CompositeCurve>();

      while (curves.Count > 0)
      {
        List<ICurve> loop = new List<ICurve>();
        loop.Add(curves[0]);
        curves.RemoveAt(0);

        while (FindNextAndRemove(curves, loop, acc)) ;

        joined.Add(new CompositeCurve(loop));
      }

      return joined;
    }

    /// <summary>
    /// Returns false when the pool is empty or the loop's own gap ll is already below acc.
    /// Otherwise the pool curve with the smallest distance from any of its ends to either loop end
    /// is attached. It is refused when that distance exceeds ll. For example, with ll = 5, a
    /// candidate 0.01 away is attached but one 7 away ends the loop.
    /// </summary>
    private bool FindNextAndRemove(List<ICurve> curves, List<ICurve> loop, double acc)
    {
      if (curves.Count <= 0)
      {
        return false;
      }

      // loop closed?
      double ll = loop[0].StartPoint.DistanceTo(loop[loop.Count - 1].EndPoint);
      if (ll < acc)
      {
        return false;
      }

      int keep = -1;
      double mindst = double.MaxValue;

      Point3D ep = loop[loop.Count - 1].EndPoint;
      Point3D sp = loop[0].StartPoint;

      for (int i = 0; i < curves.Count; i++)
      {
        // match end of loop to start or end point of curve
        double a = curves[i].StartPoint.DistanceTo(ep);
        double b = curves[i].EndPoint.DistanceTo(ep);
        double c = curves[i].StartPoint.DistanceTo(sp);
        double d = curves[i].EndPoint.DistanceTo(sp);
        double m = BevAPI.Min(a, b, c, d);
        if (m < mindst)
        {
          keep = i;
          mindst = m;
        }
      }

      // keep stays -1 only if no distance fell below double.MaxValue.
      if (keep < 0)
      {
        return false;
      }

      if (ll < mindst)
      {
        return false;
      }

      AddCurve(loop, curves[keep]);
      curves.RemoveAt(keep);

      return true;
    }

    /// <summary>
    /// Picks the smallest of the four end pairings. c's start at the loop end appends it. c's end
    /// at the loop end reverses and appends it. c's start at the loop start reverses and prepends
    /// it. Anything else prepends it unchanged. Ties go to the earlier case, so a curve touching
    /// both loop ends equally is appended.
    /// </summary>
    private void AddCurve(List<ICurve> loop, ICurve c)
    {
      Point3D ep = loop[loop.Count - 1].EndPoint;
      Point3D sp = loop[0].StartPoint;
      double a = c.StartPoint.DistanceTo(ep);
      double b = c.EndPoint.DistanceTo(ep);
      double d = c.StartPoint.DistanceTo(sp);
      double e = c.EndPoint.DistanceTo(sp);

      if ((a <= b) && (a <= d) && (a <= e))
      {
        loop.Add(c);
      }
      else if ((b <= a) && (b <= d) && (b <= e))
      {
        c.Reverse();
        loop.Add(c);
      }
      else if ((d <= a) && (d <= b) && (d <= e))
      {
        c.Reverse();
        loop.Insert(0, c);
      }
      else
      {
        loop.Insert(0, c);
      }
    }

    /// <summary>
    /// Gathers the edges of every Surface entity and ignores any other entity. Each edge is
    /// regenerated at the viewport's refinement deviation before it is returned.
    /// </summary>
    private List<ICurve> ExtractCurves(List<Entity> surfaces)
    {
      List<ICurve> curves = new List<ICurve>();
      foreach (Entity e in surfaces)
      {
        if (e is Surface)
        {
          Surface s = e as Surface;
          curves.AddRange(s.ExtractEdges());
        }
      }
      foreach (ICurve c in curves)
      {
        (c as Entity).Regen(BevAPI.Viewport.GetVisualRefinementDeviation());
      }
      return curves;
    }
        
    /// <summary>
    /// Restores checkBox1 from user config with a default of false. Changing Checked here raises
    /// CheckedChanged, which writes the same value back. Every contour already in the viewport is
    /// listed in viewport order, and Brep entities are rebuilt behind a progress window. Selecting
    /// the first item runs UpdateDisplay through SelectedIndexChanged.
    /// </summary>
    private void ContourForm_Shown(object sender, EventArgs e)
    {
      using (var uc = new UserConfig(ad.ajm.jfm(), false))
      {
        this.checkBox1.Checked = uc.Bool(ad.ajm.wni(), false);
        this.lastacc = uc.Real(ad.ajm.wnj(), 0.1);
      }

      Window w = BevAPI.ShowNonModalInfo(LTF.Working, ad.ajm.jjm());

      foreach (Entity e3 in BevAPI.Viewport.Entities)
      {
        if (e3 is EntityContour)
        {
          EntityContour ec = e3 as EntityContour;
          listBox1.Items.Add(ec);
        }
        else if (e3 is Brep)
        {
          Brep b = e3 as Brep;
          b.Rebuild(0, true);
        }
      }

      w.Dispose();

      if (listBox1.Items.Count > 0)
      {
        listBox1.SelectedIndex = 0; // update display
      }
    }

    /// <summary>
    /// Repeats edge picking with PickEdges, building one contour per round and arc fitting it. A
    /// round that picks nothing stops the session. So does a round whose contour is open, which
    /// ends the do-while. The pool is shared across rounds, so curves taken earlier stay removed.
    /// The main form's transparency is saved first and restored at the end.
    /// </summary>
    private void button4_Click(object sender, EventArgs e)
    {
      this.Visible = false;
      BevAPI.MainForm.Focus();

      bool trans = BevAPI.MainForm.IsTransparent;
      BevAPI.MainForm.IsTransparent = true;
      // hide existing contours
      BevAPI.ShowContours(false);

      List<ICurve> icurves = BevAPI.GetAllCurves(false, false);
      List<ICurve> curves = new List<ICurve>();
      List<Entity> cents = new List<Entity>();
      CompositeCurve cc;
      do
      {
        curves = new List<ICurve>();
        cents = new List<Entity>();
        // Red is cleared before each round, so the finally block only removes an entity set during
        // that round.
        Red = null;
        try
        {
          // Exceptions, including cancel, are swallowed so that any curves already chained are
          // still used.
          PickEdges(icurves, curves, cents);
        }
        catch { }
        finally
        {
          // Removes the highlighted chain curves that PickEdges added to the viewport, whether or
          // not it finished normally.
          foreach (Entity ent in cents)
          {
            BevAPI.Viewport.Entities.Remove(ent);
          }
          if (Red != null)
          {
            BevAPI.Viewport.Entities.Remove(Red);
          }
        }
        if (curves.Count <= 0)
        {
          break;
        }
        // The false argument here differs from the true used in button6_Click. Either way the
        // result is closed within 0.1 before AddContour.
        cc = BevAPI.CreateCompositeCurve(curves, 0.1, false);
        BevAPI.CloseCurve(cc, 0.1);
        EntityContour ec = new EntityContour(cc);
        AddContour(ec, true);
      }
      while (cc.IsClosed);

      BevAPI.MainForm.IsTransparent = trans;

      this.Visible = true;

      UpdateDisplay();
    }

    /// <summary>
    /// Entity removed from the viewport after each PickEdges run in button4_Click and
    /// button9_Click.
    /// </summary>
    private Entity Red = null;

    /// <summary>
    /// Main edge-chaining loop. Each pass redraws the chain as thick blue viewport entities and
    /// works out the candidates. With a chain, those are the curves at either chain end, plus a
    /// proposed continuation. Without one, they are the whole pool. Options are offered to suit the
    /// state, and the pick or event is applied. The loop exits when IsClosed holds, on cancel, or
    /// on an unrecognised event. Every pick goes through AddPC, which removes it from icurves.
    /// </summary>
    private void PickEdges(List<ICurve> icurves, List<ICurve> curves, List<Entity> cents)
    {
      // Endpoints of the open contours already in the viewport, drawn as large crosses so that new
      // chains can be aimed at them.
      List<Point3D> endpoints = new List<Point3D>();
      foreach (Entity e in BevAPI.Viewport.Entities)
      {
        if (e is EntityContour)
        {
          EntityContour ec = e as EntityContour;
          if (!ec.IsClosed)
          {
            endpoints.Add(ec.StartPoint);
            endpoints.Add(ec.EndPoint);
          }
        }
      }

      // Holds the view saved by the zoom toggle. Non-null means the view is zoomed onto the
      // proposal.
      Camera savecam = null;
      ICurve nextcurve = null;
      List<ICurve> matches = null;


      // in form, need to hide to capture all curves (this form is floating)
      Action<Entity> draw = (Entity ent) =>
        {
          // the real time draw
          
          // highlight last endpoint so this is obvious
          if (curves.Count > 0)
          {
            // A small cross marks the chain's current end.
            BevAPI.Viewport.DrawCross(BevAPI.Viewport.WorldToScreen(curves[curves.Count - 1].EndPoint), 10);
          }
          // highlight all endpoints of open contours
          foreach (Point3D ep in endpoints)
          {
            BevAPI.Viewport.DrawCross(BevAPI.Viewport.WorldToScreen(ep), 15);
          }
        };

      // Shortcuts: Backspace undoes, N takes the proposal, M runs along unique continuations, L
      // draws lines, Z toggles zoom, P pans and C takes an existing contour.
      EventOption backevent = new EventOption(ad.ajm.hbr(), LTF.Undo, new ShortKey(Keys.Back), true, true, false, null, true);
      EventOption nextevent = new EventOption(ad.ajm.wnh(), LTF.Next, new ShortKey(Keys.N), true, true, false, null, true);
      EventOption moveevent = new EventOption(ad.ajm.wnk(), LTF.Move, new ShortKey(Keys.M), true, true, false, null, true);
      EventOption lineevent = new EventOption(ad.ajm.jkg(), LTF.Line, new ShortKey(Keys.L), true, true, false, null, true);
      EventOption backwardevent = new EventOption(ad.ajm.wnl(), LTF.Backward, new ShortKey(Keys.B), true, true, false, null, true);
      EventOption zoomevent = new EventOption(ad.ajm.wnm(), LTF.Zoom, new ShortKey(Keys.Z), true, true, false, null, true);
      EventOption panevent = new EventOption(ad.ajm.lpm(), LTF.Pan, new ShortKey(Keys.P), true, true, false, null, true);
      EventOption curveevent = new EventOption(ad.ajm.wnn(), LTF.Curve, new ShortKey(Keys.C), true, true, false, null, true);

      while (true)
      {
        // The previous pass's highlights are removed before the current chain is added again, so
        // the viewport never holds a curve twice.
        foreach (Entity e in cents)
        {
          BevAPI.Viewport.Entities.Remove(e);
        }
        cents.Clear();

        // The chain's own curve objects are restyled and added to the viewport, so the colour and
        // weight change stays on those curves.
        foreach (ICurve c in curves)
        {
          Entity ent = c as Entity;
          ent.LineWeightMethod = colorMethodType.byEntity;
          ent.LineWeight = 4f;
          ent.ColorMethod = colorMethodType.byEntity;
          ent.Color = Color.Blue;
          cents.Add(ent);
          BevAPI.Viewport.Entities.Add(ent);
        }
        BevAPI.Invalidate();
                
        EventOption mouseEvent = null;
        ICurve next = null;
        int fwdcnt = 0;

        // FindNextCurves turns touching curves to fit the chain and sets nextcurve to the best
        // forward continuation, or to null.
        if (curves.Count > 0)
        {
          matches = FindNextCurves(curves, icurves, ref nextcurve, out fwdcnt);
        }
        else
        {
          matches = icurves;
          nextcurve = null;
        }

        // Back and Pan need a chain, Next, Move and Zoom need a proposal, and Line and Curve are
        // offered in every state.
        List<EventOption> options = new List<EventOption>();
        if (curves.Count > 0)
        {
          options.Add(backevent);
        }
        if (nextcurve != null)
        {
          options.Add(nextevent);
          options.Add(moveevent);
        }
        options.Add(lineevent);
        if (nextcurve != null)
        {
          options.Add(zoomevent);
        }
        if (curves.Count > 0)
        {
          options.Add(panevent);
        }
        options.Add(curveevent);



        if (options.Count <= 0)
        {
          options = null;
        }

        // No candidates at all leads straight to line drawing.
        if (matches.Count <= 0)
        {
          next = PickLine(curves, icurves);
        }
        else if (curves.Count <= 0 && matches.Count > 1000)
        {
          next = BevAPI.PickICurve(LTF.SelectEdge, matches);
        }
        else
        {
          try
          {
            // Accept is added to this call only. Any exception, including cancel, ends the loop
            // and keeps the chain as it is.
            options.Add(Event3d5x.Accept);
            next = BevAPI.GetICurve(LTF.SelectEdge, matches, nextcurve, out mouseEvent, draw, options, 3f);
          }
          catch
          {
            break;
          }
        }

        // act on mouse instruction

        if (next == null)
        {
          // hit an event

          if (mouseEvent == curveevent)
          {
            // Contours are shown only while one is being picked, then hidden again.
            BevAPI.ShowContours(true);
            // use contour
            EntityContour contour = BevAPI.GetContour(LTF.SelectCurve, false, null, out Point3D sp);

            BevAPI.ShowContours(false);
            if (contour != null)
            {
              // Works on a copy, so the picked contour in the list is left unchanged.
              EntityContour c2 = new EntityContour(contour);
              if (curves.Count > 0)
              {
                // need to link to end of curve list
                double dst = curves[curves.Count - 1].EndPoint.DistanceTo(c2.StartPoint);
                // The copy is reversed when its end lies nearer the chain end than its start does.
                if (curves[curves.Count - 1].EndPoint.DistanceTo(c2.EndPoint) < dst)
                {
                  c2.Reverse();
                }
                // A gap over 1e-06 is bridged with a straight line. For example, a start 0.05 away
                // from the chain end adds a 0.05-long line first.
                dst = curves[curves.Count - 1].EndPoint.DistanceTo(c2.StartPoint);
                if (dst > 1e-06)
                {
                  curves.Add(new Line(curves[curves.Count - 1].EndPoint, c2.StartPoint));
                }
              }
              // The pieces are appended directly, not through AddPC, so they are never looked for
              // in the pool.
              foreach (ICurve ic in c2.GetIndividualCurves())
              {
                curves.Add(ic);
              }
              nextcurve = null;
            }
          }
          else if (mouseEvent == backevent)
          {
            // Back is offered only with a non-empty chain, so the last element exists.
            icurves.Add(curves[curves.Count - 1]);
            curves.RemoveAt(curves.Count - 1);
          }

          else if (mouseEvent == nextevent)
          {
            curves.Add(nextcurve);
            icurves.Remove(nextcurve);
            nextcurve = null;
          }

          else if (mouseEvent == moveevent)
          {
            // Keeps accepting proposals while exactly one forward curve touches the chain end. It
            // stops at a fork, at a dead end, or when the chain closes. For example, a run of five
            // segments, each meeting only the next, is taken in one keystroke.
            while (nextcurve != null)
            {
              curves.Add(nextcurve);
              icurves.Remove(nextcurve);
              nextcurve = null;

              if (IsClosed(curves) || curves.Count <= 0)
              {
                break;
              }

              matches = FindNextCurves(curves, icurves, ref nextcurve, out fwdcnt);

              if (fwdcnt != 1)
              {
                break;
              }
            }
          }
          else if (mouseEvent == zoomevent)
          {
            // toggle zoom to the next curve

            if (savecam != null)
            {
              // A second Zoom restores the view saved by the first.
              BevAPI.Viewport.RestoreView(savecam);
              savecam = null;
            }
            else
            {
              List<Entity> ents = new List<Entity>();
              ents.Add(nextcurve as Entity);

              BevAPI.Viewport.SaveView(out savecam);

              // Only the proposed curve is fitted.
              BevAPI.Viewport.ZoomFit(ents, false, 100);
            }
          }
          else if (mouseEvent == panevent)
          {
            // Moves the view so that it centres on the chain end.
            PanToPos(curves[curves.Count - 1].EndPoint);
          }
          else if (mouseEvent == lineevent)
          {
            // PickLine adds its lines to the chain itself and returns null on every path, so
            // nothing more is appended here.
            next = PickLine(curves, icurves);
          }

          else if (mouseEvent == backwardevent)
          {
            next = (curves[curves.Count - 1] as Entity).Clone() as ICurve;
            next.Reverse();
          }

          else
          {
            // cancel
            break;
          }
        }


        // AddPC orients the pick and attaches it to the chain's tail, reversing the chain first if
        // the pick fits the head.
        if (next != null)
        {
          AddPC(curves, icurves, next);
        }

        // Ends the loop without another prompt once the chain meets itself within 0.1.
        if (IsClosed(curves))
        {
          break;
        }
        BevAPI.Viewport.Redraw();
      }

    }

    /// <summary>
    /// Projects the camera target and the destination onto the far plane. The camera location is
    /// shifted by the difference between the two projections, and the camera is aimed at the
    /// destination. For example, a destination whose projection lies 20 units right of the target's
    /// projection moves the camera 20 units right. This pans rather than rotates.
    /// </summary>
    private void PanToPos(Point3D destinationPoint)
    {
      Point3D redSpherePoint = BevAPI.Viewport.ActiveViewport.Camera.FarPlane.PointAt(BevAPI.Viewport.ActiveViewport.Camera.FarPlane.Project(BevAPI.Viewport.ActiveViewport.Camera.Target));
      Point3D redSphereMovetoPos = BevAPI.Viewport.ActiveViewport.Camera.FarPlane.PointAt(BevAPI.Viewport.ActiveViewport.Camera.FarPlane.Project(destinationPoint));
      Vector3D mouseSpheres = Vector3D.Subtract(redSpherePoint, redSphereMovetoPos);
      Point3D newCamerPos = BevAPI.Viewport.ActiveViewport.Camera.Location - mouseSpheres;
      BevAPI.Viewport.OrientCamera(newCamerPos, destinationPoint);
    }

    /// <summary>
    /// A chain counts as closed when its first start and last end lie within 0.1 of each other. The
    /// exception is a single curve 1.0 long or shorter, so a lone curve of length 0.5 whose ends
    /// meet still counts as open.
    /// </summary>
    private bool IsClosed(List<ICurve> curves)
    {
      if (curves.Count <= 0)
      {
        return false;
      }
      if (curves[0].StartPoint.DistanceTo(curves[curves.Count - 1].EndPoint) > 0.1)
      {
        return false;
      }
      if ((curves.Count == 1) && (curves[0].Length() <= 1.0))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The pick leaves the pool if it is there. An empty chain just takes it. Otherwise the pick is
    /// appended when its start lies nearer the chain end than its end lies to the chain start. In
    /// the other case the chain is reversed curve by curve and in order, and the reversed pick is
    /// appended, so the chain grows at its tail.
    /// </summary>
    private static void AddPC(List<ICurve> curves, List<ICurve> icurves, ICurve pc)
    {
      if (icurves.Contains(pc))
      {
        icurves.Remove(pc);
      }

      if (curves.Count <= 0)
      {
        curves.Add(pc);
        return;
      }

      // add to end or beginning?
      double adist = pc.StartPoint.DistanceTo(curves[curves.Count - 1].EndPoint);
      double bdist = pc.EndPoint.DistanceTo(curves[0].StartPoint);
      // For example, take a chain from (0,0) to (10,0) and a pick from (-5,0) to (0,0). adist = 15
      // and bdist = 0, so the chain becomes (10,0)→(0,0), followed by (0,0)→(-5,0).
      if (adist < bdist)
      {
        curves.Add(pc);
      }
      else
      {
        List<ICurve> newlist = new List<ICurve>();
        foreach (ICurve c in curves)
        {
          // Reverse changes the chain's curve objects in place, so the same entities now run the
          // other way.
          c.Reverse();
          newlist.Add(c);
        }
        newlist.Reverse();
        curves.Clear();
        foreach (ICurve c in newlist)
        {
          curves.Add(c);
        }
        pc.Reverse();
        curves.Add(pc);
      }
    }

    /// <summary>
    /// Draws straight lines from a chain end to points the user picks, with a rubber band drawn
    /// from the active end. Each line goes through AddPC, and the loop repeats until the chain's
    /// ends meet within 0.1. L swaps the active end, and any other outcome returns. Lines already
    /// added stay in the chain. Their red viewport copies are removed in finally on every exit.
    /// </summary>
    private ICurve PickLine(List<ICurve> curves, List<ICurve> icurves)
    {
      BevAPI.Viewport.PanDown(1);
      List<Entity> ldraw = new List<Entity>();


      try
      {
        // Both ends are read again on each pass because AddPC may reverse the chain.
        do
        {
          Point3D startpoint, endpoint;
          if (curves.Count > 0)
          {
            startpoint = curves[0].StartPoint;
            endpoint = curves[curves.Count - 1].EndPoint;
          }
          else
          {
            // With no chain, start and end are the same picked point. The first line then runs
            // from it to the second point, because the distance test below compares 0 with 0.
            startpoint = endpoint = BevAPI.GetPoint(LTF.SpecifyStartPoint);
          }

          Point3D prevpoint = endpoint;

          EventOption ev;

          // Swapping ends is offered only when a chain exists.
          EventOption toggleevent = new EventOption(ad.ajm.wno(), ad.ajm.wnp(), new ShortKey(Keys.L), true, true, false, null, true);
          List<EventOption> mouseEvents = new List<EventOption>();
          if (curves.Count > 0)
          {
            mouseEvents.Add(toggleevent);
          }

          Point3D endpoint1 = null;
          // A null point with the toggle event swaps the active end and asks again.
          while (endpoint1 == null)
          {
            endpoint1 = BevAPI.GetPoint(LTF.SpecifyEnd, out ev, prevpoint, delegate (Point2D mouse, Point3D pt)
            {
              BevAPI.Viewport.RenderContext.SetColorWireframe(Color.BlueViolet, false);
              BevAPI.Viewport.RenderContext.EnableThickLines();
              BevAPI.Viewport.RenderContext.SetLineSize(2f, true, false);
              // draw what we already have
              foreach (ICurve c in curves)
              {
                BevAPI.Viewport.Draw(c);
              }
            }, mouseEvents, GetPointAccept.Ends);
            if (endpoint1 == null)
            {
              // cancel?
              if (ev == toggleevent)
              {
                // switch end
                if (prevpoint == startpoint)
                {
                  prevpoint = endpoint;
                }
                else
                {
                  prevpoint = startpoint;
                }
              }
              else
              {
                return null;
              }
            }
          }
          // When the active end is the chain start, the line runs from the new point into the
          // start. Otherwise it runs from the chain end out to the new point. AddPC then orients
          // it.
          Line l = null;
          // join to closest end of other curve
          if (prevpoint.DistanceTo(startpoint) < prevpoint.DistanceTo(endpoint))
          {
            l = new Line(endpoint1, startpoint);
          }
          else
          {
            l = new Line(endpoint, endpoint1);
          }
          AddPC(curves, icurves, l);
          l.Color = Color.Red;
          // Shown in red only while lines are being drawn. The chain keeps the line itself.
          BevAPI.Viewport.Entities.Add(l);
          ldraw.Add(l);
        }
        while (curves[0].StartPoint.DistanceTo(curves[curves.Count - 1].EndPoint) >= 0.1);
        return null;
      }
      catch (BreakCommandException)
      {
        // do nothing
        return null;
      }
      finally
      {
        foreach (Entity e in ldraw)
        {
          BevAPI.Viewport.Entities.Remove(e);
        }
      }
    }

    /// <summary>
    /// Proposes the next curve and returns every pool curve touching either chain end within 0.1.
    /// Curves at the end are turned to start there and counted in fwdcnt. Curves at the start are
    /// turned to end there. With several forward curves, the proposal weighs how smoothly each
    /// turns from the last curve against how far each leaves the plane of recent endpoints.
    /// </summary>
    private List<ICurve> FindNextCurves(List<ICurve> curves, List<ICurve> icurves, ref ICurve nextcurve, out int fwdcnt)
    {
      fwdcnt = 0;
      nextcurve = null;

      ICurve lastcurve = curves[curves.Count - 1];
      Point3D ep = lastcurve.EndPoint;
      Point3D sp = curves[0].StartPoint;
      List<Point3D> endpoints = new List<Point3D>();
      for (int i = curves.Count - 1; i >= 0; i--)
      {
        ICurve c = curves[i];
        endpoints.Add(c.StartPoint);
        endpoints.Add(c.EndPoint);
        // The loop takes two points per curve from the newest backwards, so at most the last three
        // curves shape the plane. For example, a chain of five curves uses curves five, four and
        // three.
        if (endpoints.Count >= 6) // use up to 6 end points
        {
          break;
        }
      }

      // find best fitting plane (will fit through endpoint)
      Plane endplane = BevAPI.FindBestPlane(endpoints);
      endplane.Origin = ep; // new origin at end of recent curve

      // find curves within acceptable range
      List<ICurve> forwards = new List<ICurve>();
      List<ICurve> backwards = new List<ICurve>();
      // Reversals here change the pooled curves themselves.
      foreach (ICurve c in icurves)
      {
        double a = ep.DistanceTo(c.StartPoint);
        double b = ep.DistanceTo(c.EndPoint);
        // a measures to the candidate's start and b to its end. The start wins only when it is
        // within 0.1 and strictly nearer.
        if ((a < 0.1) && (a < b))
        {
          forwards.Add(c);
          backwards.Add(c);
          fwdcnt++;
        }
        else if (b < 0.1)
        {
          c.Reverse();
          forwards.Add(c);
          backwards.Add(c);
          fwdcnt++;
        }
        // The same test against the chain start, which orients the candidate so that its end meets
        // the start.
        a = sp.DistanceTo(c.StartPoint);
        b = sp.DistanceTo(c.EndPoint);
        if ((a < 0.1) && (a < b))
        {
          c.Reverse();
          backwards.Add(c);
        }
        else if (b < 0.1)
        {
          backwards.Add(c);
        }
      }


      // A single forward curve is proposed without any angle or plane test.
      if (forwards.Count == 1)
      {
        nextcurve = forwards[0];
      }
      else if (forwards.Count > 1)
      {
        // get tangent at end of lastcurve
        Vector3D endTangent = lastcurve.EndTangent;
        List<KeyValuePair<ICurve, double>> angles = new List<KeyValuePair<ICurve, double>>();
        foreach (ICurve c in forwards)
        {
          double a = Math.Abs(Vector3D.AngleBetween(endTangent, c.StartTangent));
          angles.Add(new KeyValuePair<ICurve, double>(c, a));
        }

        // sort by angle
        angles.Sort((a, b) => a.Value.CompareTo(b.Value));

        // pick from lowest angles, but filter by acceptable plane too
        double hi = double.MaxValue;
        {
          // Angles are sorted ascending, so lo is the best angle. A candidate is skipped only when
          // lo is under 10° and the candidate differs from it by more than 50°. For example, with
          // lo = 2°, a candidate at 80° is skipped. With lo = 30°, every candidate is kept and
          // plane distance decides.
          double lo = angles[0].Value;  // lowest angle
          foreach (KeyValuePair<ICurve, double> kvp in angles)
          {
            ICurve ic = kvp.Key;
            double delta = Math.Abs(kvp.Value - lo);
            if (lo < 10.0 * BevAPI.DegToRad && delta > 50.0 * BevAPI.DegToRad)
            {
              continue; // trap very small curve perturbations when not moving toward huge angle
            }
            // Takes the larger plane distance of the two ends, so a curve with either end leaving
            // the plane loses to a flatter one.
            double d1 = Math.Abs(endplane.DistanceTo(ic.EndPoint));
            double d3 = Math.Abs(endplane.DistanceTo(ic.StartPoint));
            double mx = Math.Max(d1, d3);
            if (mx < hi)
            {
              hi = mx;
              nextcurve = ic;
            }
          }
        }
      }

      // Both ends' neighbours are returned as the pickable set, so the user can also extend the
      // chain backwards.
      return backwards;
    }


    private void button2_Click(object sender, EventArgs e)
    {
      DeleteSelected();
    }

    /// <summary>
    /// Selected items are copied first, because removing from Items changes SelectedItems while it
    /// is being enumerated. Afterwards the old index is selected again, clamped to the new last
    /// item. For example, deleting the last of four items moves the selection from 3 to 2. An empty
    /// list leaves nothing selected.
    /// </summary>
    private void DeleteSelected()
    {
      int idx = listBox1.SelectedIndex;

      List<EntityContour> ecs = new List<EntityContour>();
      foreach (object o in listBox1.SelectedItems)
      {
        ecs.Add(o as EntityContour);
      }

      foreach (EntityContour ec in ecs)
      {
        listBox1.Items.Remove(ec);
        BevAPI.Viewport.Remove(ec);
      }

      if (idx >= listBox1.Items.Count)
      {
        idx = listBox1.Items.Count - 1;
      }
      if (idx >= 0)
      {
        listBox1.SelectedIndex = idx;
      }

      BevAPI.Invalidate();
    }

    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateDisplay();
    }

    /// <summary>
    /// Every contour is drawn blue at weight 2 and shown only when checkBox1 is checked. Selected
    /// contours are then drawn red at weight 4 and shown regardless.
    /// </summary>
    private void UpdateDisplay()
    {
      foreach (object o in listBox1.Items)
      {
        Entity ent = o as EntityContour;
        ent.Visible = this.checkBox1.Checked;
        ent.LineWeight = 2f;
        ent.Color = Color.Blue;
      }
      foreach (object o in listBox1.SelectedItems)
      {
        Entity ent = o as EntityContour;
        ent.Visible = true;
        ent.LineWeight = 4f;
        ent.Color = Color.Red;
      }

      // only 1 selection
      button9.Enabled = listBox1.SelectedItems.Count == 1 && (listBox1.SelectedItem as EntityContour).IsClosed == false;
      // button9 needs one open contour, because it extends open chains. button8 needs one contour
      // of any kind.
      button8.Enabled = listBox1.SelectedItems.Count == 1;

      // A checked checkBox2 hides toolpaths.
      BevAPI.ShowToolpaths(!this.checkBox2.Checked);

      BevAPI.Invalidate();
    }
        
    /// <summary>
    /// The new state is stored in user config so that ContourForm_Shown restores it next time.
    /// </summary>
    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
      UpdateDisplay();

      using (var uc = new UserConfig(ad.ajm.jfm(), false))
      {
        uc[ad.ajm.wni()] = this.checkBox1.Checked;
      }
    }

    private void checkBox2_CheckedChanged(object sender, EventArgs e)
    {
      UpdateDisplay();
    }

    /// <summary>
    /// Each open selected contour is replaced, at the same list index and in the viewport, by a
    /// copy regenerated at 0.1 and then closed. Closed contours are skipped.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      // close all selected
      for (int i = 0; i < listBox1.SelectedIndices.Count; i++)
      {
        int idx = listBox1.SelectedIndices[i];
        EntityContour ec = listBox1.Items[idx] as EntityContour;
        if (!ec.IsClosed)
        {
          EntityContour nec = new EntityContour(ec);
          nec.Regen(0.1);

          // need to close with accuracy of gap, stops long jumps and but closes oversize gaps
          BevAPI.CloseCurve(nec, nec.StartPoint.DistanceTo(nec.EndPoint) + 1e-06);

          BevAPI.Viewport.Remove(ec);
          BevAPI.Viewport.Add(nec, false);
          listBox1.Items[idx] = nec;
        }
      }

      if (listBox1.Items.Count > 0)
      {
        // Calls the ListBox's non-public UpdateHorizontalExtent through reflection, so the
        // horizontal scroll width follows the replaced items.
        var method = typeof(ListBox).GetMethod("UpdateHorizontalExtent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        method.Invoke(listBox1, null);
      }

      UpdateDisplay();
    }

    private void listBox1_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
      {
        DeleteSelected();
      }
    }

    /// <summary>
    /// Asks for confirmation and then removes every contour. Items are copied first because
    /// clearing the list would lose the references needed to remove them from the viewport.
    /// </summary>
    private void button5_Click(object sender, EventArgs e)
    {
      if (listBox1.Items.Count <= 0)
      {
        return;
      }
      DialogResult dr = MessageBox.Show(this, LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo);

      if (dr != DialogResult.Yes)
      {
        return;
      }

      List<EntityContour> ecs = new List<EntityContour>();
      foreach(object o in listBox1.Items)
      {
        ecs.Add(o as EntityContour);
      }

      listBox1.Items.Clear();
      
      foreach(EntityContour ec in ecs)
      {
        BevAPI.Viewport.Remove(ec);
      }

      BevAPI.Invalidate();
    }

    private void button8_Click(object sender, EventArgs e)
    {
      if (listBox1.SelectedItems.Count != 1)
      {
        return;
      }
      EntityContour ec = listBox1.SelectedItem as EntityContour;

      this.Visible = false;
      BevAPI.MainForm.Focus();

      Inspect(ec);

      this.Visible = true;
    }

    /// <summary>
    /// Steps through the contour's segments. Each prompt shows the segment number, the segment
    /// length and the total length, and draws the segment in purple with a cross at its start. Next
    /// and previous wrap around: with 5 segments, Next at index 4 gives 0 and previous at 0 gives
    /// 4. Any other option ends the walk, and exceptions such as cancel are absorbed.
    /// </summary>
    private void Inspect(EntityContour ec)
    {
      int i = 0;
      try
      {
        string tstr = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, ec.Length(), false, true);
        while (true)
        {
          string cstr = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, ec.CurveList[i].Length(), false, true);
          string t2str = ad.ajm.gdr() + cstr + ad.ajm.dox() + tstr + ad.ajm.dmo();
          NextPrevEvent nevent = new NextPrevEvent(LTF.Edge + ad.ajm.dne() + (i + 1).ToString() + ad.ajm.jlp() + ec.CurveList.Count.ToString() + t2str,
            delegate ()
          {
            // The delegate captures i itself, not a copy, so it draws whichever segment is current
            // when it runs.
            BevAPI.Viewport.Draw(ec.CurveList[i], 4f, Color.MediumPurple);
            BevAPI.Viewport.DrawCross(BevAPI.Viewport.WorldToScreen(ec.CurveList[i].StartPoint), 10);
          }
          );
          nevent.Run();
          EventOption me = nevent.SelectedOption;
          // Compared against the same id used by the Next option in the picking loops.
          if (me.id == ad.ajm.wnh())
          {
            i++;
            if (i >= ec.CurveList.Count)
            {
              i = 0;
            }
          }
          else
          {
            if (me.id != ad.ajm.wnq())
            {
              break;
            }
            i--;
            if (i < 0)
            {
              i = ec.CurveList.Count - 1;
            }
          }
          BevAPI.Viewport.Invalidate();
        }
      }
      catch { }
    }

    /// <summary>
    /// Extends the selected contour. Its segments seed the chain, and any pool curve matching a
    /// segment end to end within 1e-06, in either direction, is removed so it is not offered again.
    /// After PickEdges, the result replaces the original without arc fitting.
    /// </summary>
    private void button9_Click(object sender, EventArgs e)
    {
      int idx = listBox1.SelectedIndex;
      if (idx < 0)
      {
        return;
      }

      EntityContour ec = listBox1.SelectedItem as EntityContour;

      this.Visible = false;
      BevAPI.MainForm.Focus();

      bool trans = BevAPI.MainForm.IsTransparent;
      BevAPI.MainForm.IsTransparent = true;
      // hide existing contours
      BevAPI.ShowContours(false);
      List<ICurve> icurves = BevAPI.GetAllCurves(false, true);
      List<ICurve> curves = new List<ICurve>();
      foreach (ICurve c in ec.CurveList)
      {
        curves.Add(c);
        for (int i = 0; i < icurves.Count; i++)
        {
          ICurve n = icurves[i];
          double s2s = c.StartPoint.DistanceTo(n.StartPoint);
          double s2e = c.StartPoint.DistanceTo(n.EndPoint);
          double e2s = c.EndPoint.DistanceTo(n.StartPoint);
          double e2e = c.EndPoint.DistanceTo(n.EndPoint);
          // The break removes at most one matching pool curve per segment.
          if ((s2s < 1e-06 && e2e < 1e-06) || (s2e < 1e-06 && e2s < 1e-06))
          {
            icurves.RemoveAt(i);
            break;
          }
        }
      }

      List<Entity> cents = new List<Entity>();
      try
      {
        PickEdges(icurves, curves, cents);
      }
      catch { }
      finally
      {
        foreach (Entity ent in cents)
        {
          BevAPI.Viewport.Entities.Remove(ent);
        }
        if (Red != null)
        {
          BevAPI.Viewport.Entities.Remove(Red);
        }
        BevAPI.MainForm.IsTransparent = trans;
      }
      if (curves.Count > 0)
      {
        CompositeCurve cc = BevAPI.CreateCompositeCurve(curves, 0.1, false);
        BevAPI.CloseCurve(cc, 0.1);
        EntityContour newec = new EntityContour(cc);
        newec.Regen(BevAPI.Viewport.GetVisualRefinementDeviation() * 0.2);
        newec.LineWeight = 3;
        newec.LineWeightMethod = colorMethodType.byEntity;
        // Inserting at idx pushes the old contour to idx + 1, so removing it afterwards leaves the
        // new one at idx.
        listBox1.Items.Insert(idx, newec);
        listBox1.Items.Remove(ec);
        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Add(newec, Color.Red, false);
        listBox1.SelectedIndex = idx;
      }

      this.Visible = true;

      UpdateDisplay();
    }

    /// <summary>
    /// Each selected contour is replaced by a reversed copy at the same index, in both the viewport
    /// and the list.
    /// </summary>
    private void button10_Click(object sender, EventArgs e)
    {
      // reverse all selected
      for (int i = 0; i < listBox1.SelectedIndices.Count; i++)
      {
        int idx = listBox1.SelectedIndices[i];
        EntityContour ec = listBox1.Items[idx] as EntityContour;
        EntityContour nec = new EntityContour(ec);
        nec.Reverse();

        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Add(nec, false);
        listBox1.Items[idx] = nec;
      }

      if (listBox1.Items.Count > 0)
      {
        var method = typeof(ListBox).GetMethod("UpdateHorizontalExtent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        method.Invoke(listBox1, null);
      }

      UpdateDisplay();
    }

    /// <summary>
    /// Approximates each selected contour by a polyline built at 0.0001 tolerance and turns it back
    /// into a composite. The result replaces the contour at the same index.
    /// </summary>
    private void ConvertCurves()
    {
      for (int i = 0; i < listBox1.SelectedIndices.Count; i++)
      {
        int idx = listBox1.SelectedIndices[i];
        EntityContour ec = listBox1.Items[idx] as EntityContour;
        Poly3D p3 = new Poly3D(ec.CurveList, 0.0001);
        EntityContour nec = new EntityContour(p3.ToCompositeCurve());

        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Add(nec, false);
        listBox1.Items[idx] = nec;
      }

      if (listBox1.Items.Count > 0)
      {
        var method = typeof(ListBox).GetMethod("UpdateHorizontalExtent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        method.Invoke(listBox1, null);
      }

      UpdateDisplay();
    }

    private void button11_Click(object sender, EventArgs e)
    {
      // crude method for arc fit
      for (int i = 0; i < listBox1.SelectedIndices.Count; i++)
      {
        int idx = listBox1.SelectedIndices[i];
        EntityContour ec = listBox1.Items[idx] as EntityContour;
        // ArcFit returns a new contour, which replaces the old one at the same index.
        EntityContour nec = ec.ArcFit(0.0001);
        
        nec.LineWeight = 3;
        nec.LineWeightMethod = colorMethodType.byEntity;

        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Add(nec, false);
        listBox1.Items[idx] = nec;
      }

      if (listBox1.Items.Count > 0)
      {
        var method = typeof(ListBox).GetMethod("UpdateHorizontalExtent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        method.Invoke(listBox1, null);
      }

      UpdateDisplay();
    }

    private void button12_Click(object sender, EventArgs e)
    {
      // arc fit all selected

      if (listBox1.SelectedItems.Count <= 0)
      {
        return;
      }

      // get deviation

      double acc = 0.1;
      using (var uc = new UserConfig(ad.ajm.jfm(), false))
      {
        // The last accuracy used is offered again, with 0.1 as the default.
        acc = uc.Real(ad.ajm.wnj(), 0.1);
      }

      // The input is limited to 0.0001..10. Cancelling leaves every contour unchanged and does not
      // store the value.
      InputResult ir = DALVEREX.DORROTRA.CoreAPI.GetDouble(ref acc, LTF.Accuracy, 0.0001, 10);
      if (ir != InputResult.OK)
      {
        return;
      }

      using (var uc = new UserConfig(ad.ajm.jfm(), false))
      {
        uc[ad.ajm.wnj()] = acc;
      }


      for (int i = 0; i < listBox1.SelectedIndices.Count; i++)
      {
        int idx = listBox1.SelectedIndices[i];
        EntityContour ec = listBox1.Items[idx] as EntityContour;
        EntityContour nec = new EntityContour(ec);

        // Fits a copy, then regenerates it at the chosen accuracy, so the display matches the fit
        // tolerance.
        nec = nec.ArcFit2(acc);

        nec.LineWeight = 3;
        nec.LineWeightMethod = colorMethodType.byEntity;

        nec.Regen(acc);

        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Add(nec, Color.Red, false);
        listBox1.Items[idx] = nec;
      }

      if (listBox1.Items.Count > 0)
      {
        var method = typeof(ListBox).GetMethod("UpdateHorizontalExtent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        method.Invoke(listBox1, null);
      }

      UpdateDisplay();
    }

    private void button13_Click(object sender, EventArgs e)
    {
      // remove last closing line if closed
      for (int i = 0; i < listBox1.SelectedIndices.Count; i++)
      {
        int idx = listBox1.SelectedIndices[i];
        EntityContour ec = listBox1.Items[idx] as EntityContour;
        // Open contours are left alone. For a closed one, the last segment is dropped whatever it
        // is.
        if (ec.IsClosed)
        {
          EntityContour nec = new EntityContour(ec);
          nec.CurveList.RemoveAt(nec.CurveList.Count - 1);
          BevAPI.Viewport.Remove(ec);
          BevAPI.Viewport.Add(nec, false);
          listBox1.Items[idx] = nec;

        }
      }
      if (listBox1.Items.Count > 0)
      {
        var method = typeof(ListBox).GetMethod("UpdateHorizontalExtent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        method.Invoke(listBox1, null);
      }

      UpdateDisplay();
    }

    /// <summary>
    /// Works only on a single closed contour. When Cutoff reports success, the contour is replaced
    /// by its two pieces, drawn in blue.
    /// </summary>
    private void button14_Click(object sender, EventArgs e)
    {
      if (listBox1.SelectedItems.Count != 1)
      {
        return;
      }
      EntityContour ec = listBox1.SelectedItem as EntityContour;
      if (!ec.IsClosed)
      {
        return;
      }

      int idx = listBox1.SelectedIndices[0];

      if (Cutoff(ec, out EntityContour ec1, out EntityContour ec2))
      {
        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Add(ec1, Color.Blue, false);
        BevAPI.Viewport.Add(ec2, Color.Blue, false);
        // After the replace and the insert, ec1 sits at idx and ec2 at idx + 1.
        listBox1.Items[idx] = ec2;
        listBox1.Items.Insert(idx, ec1);
      }
      UpdateDisplay();
    }

    private bool Cutoff(EntityContour ec, out EntityContour ec1, out EntityContour ec2)
    {
      ec1 = null;
      ec2 = null;
      return false;
    }

    /// <summary>
    /// Asks for a point on the contour and splits it at the closest parameter. Each half is
    /// reversed if its start lies nearer the pick, so both halves end at the split point. For
    /// example, a loop picked at P gives two pieces that both finish at P. Any exception gives
    /// false.
    /// </summary>
    private bool Split(EntityContour ec, out EntityContour ec1, out EntityContour ec2)
    {
      ec1 = null;
      ec2 = null;
      try
      {
        Point3D pt = BevAPI.GetPointOnCurve(LTF.SpecifyStartPoint, null, null, out EventOption e, out int idx, null, ec);

        ec.ClosestPointTo(pt, out double t);

        if (ec.SplitAt(t, out ICurve c1, out ICurve c2))
        {
          ec1 = new EntityContour(c1 as CompositeCurve);
          ec2 = new EntityContour(c2 as CompositeCurve);

          if (ec1.StartPoint.DistanceTo(pt) < ec1.EndPoint.DistanceTo(pt))
          {
            ec1.Reverse();
          }
          if (ec2.StartPoint.DistanceTo(pt) < ec2.EndPoint.DistanceTo(pt))
          {
            ec2.Reverse();
          }

          ec1.LineWeight = 3;
          ec1.LineWeightMethod = colorMethodType.byEntity;
          ec2.LineWeight = 3;
          ec2.LineWeightMethod = colorMethodType.byEntity;

          return true;
        }
        return false;
      }
      catch
      {
        return false;
      }

    }

    private void button15_Click(object sender, EventArgs e)
    {
      // The mode is saved here and restored after the contours are added.
      int cmode = AutoToolpaths.ContourMode;
      AutoToolpaths.ContourMode = 2; // identify holes

      List<ICurve> curves = BevAPI.GetAllCurves(false, true);

      Dictionary<double, List<Poly2d>> zlist = new Dictionary<double, List<Poly2d>>();

      // Curves are grouped into 2D polylines in zlist, keyed by a double value.
      AutoToolpaths.ExtractPolys(curves, zlist);

      List<EntityContour> ecs = AutoToolpaths.ExtractContours(zlist);

      foreach (EntityContour ec in ecs)
      {
        // Each extracted contour is arc fitted by AddContour and ends up selected, so the last one
        // added is the selection.
        AddContour(ec, true);
      }
      AutoToolpaths.ContourMode = cmode;
    }
    /// <summary>
    /// Stays false unless the form was closed through button16_Click.
    /// </summary>
    public bool OpenToolpath { get; set; } = false;

    private void button16_Click(object sender, EventArgs e)
    {
      OpenToolpath = true;
      Close();
    }

    /// <summary>
    /// Joins the single selected contour with another contour the user picks. The two are combined
    /// with a 0.1 tolerance, closed within 0.1, and put at the selected index, and the picked one
    /// is removed. It returns early when no other contour exists.
    /// </summary>
    private void button17_Click(object sender, EventArgs e)
    {
      // only allow if one selected
      if (listBox1.SelectedItems.Count != 1)
      {
        return;
      }

      EntityContour ec = listBox1.SelectedItem as EntityContour;
      int idx = listBox1.SelectedIndices[0];

      List<ICurve> curves = new List<ICurve>();
      foreach (object o in listBox1.Items)
      {
        EntityContour c = o as EntityContour;
        if (c != ec)
        {
          curves.Add(c);
        }
      }

      if (curves.Count <= 0)
      {
        return;
      }

      this.Visible = false;
      BevAPI.MainForm.Focus();

      ICurve res = BevAPI.SelectICurve(LTF.SelectCurve, curves, out EventOption me, out Point3D ip);

      if (res != null)
      {
        EntityContour c = res as EntityContour;
        // join

        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Remove(c);

        CompositeCurve nc = BevAPI.CreateCompositeCurve(new List<ICurve> { ec, c }, 0.1, true);
        BevAPI.CloseCurve(nc, 0.1);
        ec = new EntityContour(nc);
        ec.LineWeight = 3;
        ec.LineWeightMethod = colorMethodType.byEntity;
        BevAPI.Viewport.Add(ec, Color.Blue, false);
        // The joined contour replaces the selected one at idx before the partner is removed. If
        // the partner sat earlier in the list, the joined one ends up at idx - 1.
        listBox1.Items[idx] = ec;
        listBox1.Items.Remove(c);
      }

      if (listBox1.Items.Count > 0)
      {
        var method = typeof(ListBox).GetMethod("UpdateHorizontalExtent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        method.Invoke(listBox1, null);
      }

      this.Visible = true;

      UpdateDisplay();
    }

    /// <summary>
    /// Same replacement as button14_Click, but for any single selected contour, open or closed.
    /// </summary>
    private void button18_Click(object sender, EventArgs e)
    {
      // only allow if one selected
      if (listBox1.SelectedItems.Count != 1)
      {
        return;
      }

      EntityContour ec = listBox1.SelectedItem as EntityContour;
      int idx = listBox1.SelectedIndices[0];

      if (Cutoff(ec, out EntityContour ec1, out EntityContour ec2))
      {
        BevAPI.Viewport.Remove(ec);
        BevAPI.Viewport.Add(ec1, Color.Blue, false);
        BevAPI.Viewport.Add(ec2, Color.Blue, false);
        listBox1.Items[idx] = ec2;
        listBox1.Items.Insert(idx, ec1);
      }
    }
  }
}
