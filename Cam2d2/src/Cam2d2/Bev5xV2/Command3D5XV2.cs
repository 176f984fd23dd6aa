/*
 * Runs the bevel editor dialog and moves geometry between the 2D drawing and the editor's 3D
 * viewport. Execute splits the current selection into at most one part to edit plus loose entities
 * to import, then calls Apply. Apply shows the form modally in a loop: each recognised Response
 * string runs one import or export helper and reopens the dialog, and any other response ends the
 * loop. The helpers share state through static members (fname, BevAPI.MainForm, BevAPI.Viewport,
 * B3D5XV2Form.tfrm and Self). Importing maps drawing coordinates into the editor with the inverted
 * InitialTransform and the sketch-plane offset, and exporting applies the forward transform and
 * the negative offset.
 */
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DALVEREX.Genamo;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.IO;
using Entity = DALVEREX.DORROTRA.Entity;

namespace Cam2d2.Bev5xV2
{
  public class Command3D5XV2 : IUserCommand 
  {
    /// <summary>
    /// Passed to the form by the next Apply call and reset to empty right after the form is built.
    /// </summary>
    public static string fname = "";

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = Yv.S(518);
      unique_id = "{B9A76D20-63C0-11D7-BA65-0006295B1381}";
     }

    public void Execute()
    {
      if (!CoreAPI.IsUnlockedFully(Yv.S(519)))
        return;
      PartDef pdef = null;
      Matrix2d m = null;
      bool pdefnull = true;
      var prtcnt = 0;
      // The first pass only counts selected non-void parts, because the second pass needs to know
      // whether there is exactly one of them.
      CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (ent) =>
      {
        if (ent.Data.Selected && ent.Data is EntityPart && !(ent.Data as EntityPart).Part.Part.VoidPart)
        {
          prtcnt++;
        }
      }
       );
      // With zero or several parts selected, every selected entity goes into selents. For example,
      // two selected parts give prtcnt 2 and pdefnull true, so both parts are imported and Apply
      // gets no pdef.
      pdefnull = (prtcnt != 1);
      var selents = new List<LinkListNode<Entity>>();
      CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (ent) =>
      {
        if (ent.Data.Selected)
        {
          if (ent.Data is EntityPart && !(ent.Data as EntityPart).Part.Part.VoidPart && !pdefnull)
          {
            m = (ent.Data as EntityPart).Matrix;
            pdef = (ent.Data as EntityPart).Part.Part;
          }
          else
          {
            selents.Add(ent);
          }
        }
      }
      );
      // isbevel is true only when the chosen part has no Bev5XData yet, so a part with existing
      // bevel data opens with isbevel false.
      if (pdef != null)
      {
        if (pdef.Bev5XData != null)
        {
          Apply(pdef, BevAPI.Matrix2dToTransform(m), null, null, null, false, selents);
        }
        else
        {
          Apply(pdef, BevAPI.Matrix2dToTransform(m), null, null, null, true, selents);
        }
      }
      else
      {
        Apply(null, null, null, null, null, false, selents);
      }
    }

    /// <summary>
    /// Every argument except pdef and t is optional. The loop below reopens the same form instance,
    /// so its state persists across the import and export round trips until the user ends the
    /// dialog.
    /// </summary>
    public static void Apply(PartDef pdef, Transformation t, List<Poly2d> top = null, List<Poly2d> bot = null, 
      List<Tripple<Poly2d, Poly2d, List<Line3d>>> uniform = null, bool isbevel = false,
      List<LinkListNode<Entity>> selents = null, bool bevel_define = false, bool bevel_cut = false, EntityPart bevel_part = null)
    {
      Material2 mat; Machine2 mac;
      // Nothing is shown unless a material and machine are available.
      if (!CamAPI.GetMatMac(out mat, out mac))
        return;
      using (var frm = new B3D5XV2Form(fname, pdef, t, top, bot, uniform, isbevel, bevel_define, bevel_cut, bevel_part))
      {
        if (selents != null)
        {
          // InitialTransform is cleared while the preselected entities are imported and restored
          // afterwards, so the form's transform is kept out of that one step.
          var prevxform = frm.InitialTransform;
          frm.InitialTransform = null;
          ImportEntities(frm.viewportLayout1, selents);
          frm.InitialTransform = prevxform;
          frm.ZoomFit = true;
        }
        fname = "";
        // Yv.S(379) reopens the dialog without any action; any response not matched here leaves
        // the loop.
        while (true)
        {
          // Response is cleared before each show so that closing the dialog without setting it
          // cannot repeat the previous action.
          frm.Response = "";
          frm.ShowDialog();
          if (frm.Response == Yv.S(520))
          {
            ImportPolys(frm.viewportLayout1);
            frm.ZoomFit = true;
          }
          else if (frm.Response == Yv.S(521))
          {
            ImportPartPolys(frm.viewportLayout1);
            frm.ZoomFit = true;
          }
          else if (frm.Response == Yv.S(378))
          {
            // OpenTube is set even when the selection was cancelled; holes reach the static tube
            // form only when at least one polygon came back.
            var polys = new List<Poly2d>();
            Point2d pos;
            ImportTubeHole(polys, out pos);
            frm.OpenTube = true;
            if (polys.Count > 0)
            {
              B3D5XV2Form.tfrm.AddHole(polys, pos);
            }
          }
          else if (frm.Response == Yv.S(451))
          {
            // OpenTube2 is likewise set before checking whether a polygon was picked.
            var poly = ImportTubeHole2();
            frm.OpenTube2 = true;
            if (poly != null)
            {
              B3D5XV2Form.tfrm.AddTubePoly(poly);
            }
          }
          else if (frm.Response == Yv.S(522))
          {
            ExportPolys2(frm);
          }
          else if (frm.Response == Yv.S(406))
          {
            ExportPolys(frm);
          }
          else if (frm.Response != Yv.S(379)) break;
        }
        // The part is moved by the vector from its extents centre to the picked point. For
        // example, a centre at (10,5) and a pick at (30,5) translate it by (20,0); on cancel it
        // stays put but is still deselected and uncached.
        if (frm.PartToMove != null)
        {
          EntityPart prt = frm.PartToMove.Data as EntityPart;
          prt.Selected = true;
          CoreAPI.Redraw();
          var center = prt.Extents.Center;
          var ents = new List<LinkListNode<Entity>>();
          ents.Add(frm.PartToMove);
          var smp = new InputSuperMovePoint(center, ents);
          CoreAPI.Echo(LTF.SpecifyPoint + Yv.S(523));
          if (smp.Activate() == InputResult.OK)
          {
            Vector2d sp = smp.SelectedPoint - center;
            prt.Transform(Matrix2d.CreateTranslation(sp.x, sp.y));
          }
          prt.Selected = false;
          prt.Uncache();
          CoreAPI.Redraw();
        }      
      }
      // Cleared after the using block has disposed the form.
      B3D5XV2Form.Self = null;
    }

    /// <summary>
    /// Only conversions that yield a CompositeCurve are added. Each curve keeps its source geometry
    /// in EntityData and is drawn purple with line weight 3 on the XY plane, without the part's
    /// placement matrix.
    /// </summary>
    private static void ImportPartPolys(Bev5xViewport vp)
    {
      var entpart = CamAPI.SelectPart()?.Data as EntityPart;
      if (entpart == null ||
         entpart.Part == null ||
         entpart.Part.Part == null)
      {
        return;
      }
      var part = entpart.Part.Part;
      foreach (var geom in part.Geometry)
      {
        var curve = BevAPI.Poly2dToICurve(geom.ToPoly(), Plane.XY);
        if (curve != null && curve is devDept.Eyeshot.Entities.CompositeCurve)
        {
          (curve as devDept.Eyeshot.Entities.Entity).EntityData = geom;
          (curve as devDept.Eyeshot.Entities.Entity).LineWeight = 3f;
          (curve as devDept.Eyeshot.Entities.Entity).LineWeightMethod = colorMethodType.byLayer;
          vp.Add(curve as devDept.Eyeshot.Entities.Entity, Color.Purple, false);
        }
      }
      vp.Invalidate();
    }

    /// <summary>
    /// The selection filter already accepts only entities whose region is one closed polygon; the
    /// same checks are repeated on the picked entity before it is used.
    /// </summary>
    private static Poly2d ImportTubeHole2()
    {
      LinkListNode<Entity> ent;
      if (CoreAPI.SelectEntity(out ent, LTF.SelectObject, null,
        e => { var reg = e.ToRegion();
          if (reg.Count == 1 && reg[0].Closed)
            return true;
          return false;
        }) != InputResult.OK)
      {
        return null;
      }
      if (ent == null)
      {
        return null;
      }
      var region = ent.Data.ToRegion();
      if (region.Count != 1)
      {
        return null;
      }
      Poly2d poly = region[0];
      if (!poly.Closed)
      {
        return null;
      }
      // Forced to counter-clockwise, the same orientation ImportTubeHole gives to closed
      // polylines.
      poly.Direction = Direction.CCW;
      // The base point defaults to the polygon's extents centre.
      var res = CoreAPI.GetPoint(out Point2d p1, poly.Extents.Center, LTF.SpecifyBasePoint, (xs) => { });
      if (res == InputResult.Cancel)
      {
        return null;
      }
      // Shifts the polygon so the base point becomes the origin. For example, base (5,3) moves a
      // vertex at (7,3) to (2,0).
      poly.Translate(-p1.x, -p1.y);
      return poly;
    }


    /// <summary>
    /// Collects circles and closed polylines into polys and asks for one shared base point. On a
    /// cancelled selection pos stays at the default Point2d; on a cancelled base point polys is
    /// cleared, so the caller adds nothing.
    /// </summary>
    private static void ImportTubeHole(List<Poly2d> polys, out Point2d pos)
    {
      var insel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
      insel.Filter += new EntityFilterDelegate(e =>
        {
          if (e is EntityCircle)
          {
            return true;
          }
          EntityPoly p = e as EntityPoly;
          if (p != null && p.Poly.Closed)
          {
            return true;
          }
          return false;
        });
      pos = new Point2d();
      if (insel.Activate() == InputResult.Cancel)
      {
        return;
      }
      Extents2d ext;
      foreach (var ent in insel.SelectedEntites)
      {
        if (ent.Data is EntityCircle)
        {
          polys.Add((ent.Data as EntityCircle).ToPoly());
        }
        else
        {
          // Closed polylines go through a new Poly2d before their direction is set to
          // counter-clockwise; circles are converted with ToPoly as they are.
          Poly2d p = new Poly2d((ent.Data as EntityPoly).Poly);
          p.Direction = Direction.CCW;
          polys.Add(p);
        }
      }
      if (polys.Count <= 0)
      {
        return;
      }
      // The suggested base point is the centre of the combined extents of all collected polygons.
      ext = new Extents2d();
      foreach (var pl in polys)
      {
        ext.Append(pl.Extents);
      }
      var res = CoreAPI.GetPoint(out pos, ext.Center, LTF.SpecifyBasePoint, (xs) => { });
      if (res == InputResult.Cancel)
      {
        polys.Clear();
        return;
      }
    }

    private static void ExportPolys2(B3D5XV2Form frm)
    {
      // Each entity in BevAPI.MainForm.PolysToMove is selected and its start point is marked with
      // a yellow circle of radius 1.
      foreach (var ent in BevAPI.MainForm.PolysToMove)
      {
        ent.Data.Selected = true;
        CadAPI.AddCircle(new Circle2d(ent.Data.ToPoly().Start, 1), CadColor.Yellow);
        CoreAPI.RedrawHalt();
      }
    }

    /// <summary>
    /// Places the form's PolysToMove into the drawing. The matrix is the un-inverted
    /// InitialTransform combined with a translation by minus the projected sketch-plane origin, the
    /// counterparts of the inverse and plus offset used by ImportEntities. The user then drags the
    /// set, and the list is emptied at the end.
    /// </summary>
    private static void ExportPolys(B3D5XV2Form frm)
    {      
      Matrix2d verymatrix = null;

      if (BevAPI.MainForm.InitialTransform != null)
      {        
        verymatrix = BevAPI.ToMatrix3d((Transformation)BevAPI.MainForm.InitialTransform.Clone()).AsMatrix2d();
      }

      if (BevAPI.Viewport.SketchPlane != null)
      {
        var pp = BevAPI.Viewport.SketchPlane.Project(new Point3D(0.0, 0.0, 0.0));
        Matrix2d pm = Matrix2d.CreateTranslation(-pp.X, -pp.Y);
        if (verymatrix != null)
          verymatrix *= pm;
        else
          verymatrix = pm;
      }

      if (verymatrix != null)
        foreach (var ent in frm.PolysToMove)
          ent.Data.Transform(verymatrix);

      // The drag reference point is the centre of the combined extents of all entities being
      // moved.
      Extents2d ext = new Extents2d();
      foreach (var ent in frm.PolysToMove)
      {
        ext.Append(ent.Data.Extents);
      }
      var center = ext.Center;
      var smp = new InputSuperMovePoint(center, frm.PolysToMove);
      CoreAPI.Echo(LTF.SpecifyPoint + Yv.S(523));
      if (smp.Activate() == InputResult.OK)
      {
        Vector2d sp = smp.SelectedPoint - center;
        Matrix2d m = Matrix2d.CreateTranslation(sp.x, sp.y);
        foreach (var ent in frm.PolysToMove)
          ent.Data.Transform(m);
      }

      // Every entity is deselected and uncached whether or not the move was confirmed.
      foreach (var ent in frm.PolysToMove)
      {
        ent.Data.Selected = false;
        ent.Data.Uncache();
      }
      CoreAPI.Redraw();
      frm.PolysToMove.Clear();
    }

    /// <summary>
    /// Does the same selection, keep-original prompt and coordinate mapping as ImportPolys plus
    /// ImportEntities, but without the hatch branch and without the part's other objects, attached
    /// objects and text.
    /// </summary>
    private static void ImportPolysOLD(Bev5xViewport vp)
    {
      Material2 mat; Machine2 mac;
      CamAPI.GetMatMacOrDefault(out mat, out mac);
      Plane pln = new Plane();
      if (vp.SketchPlane != null)
        pln = vp.SketchPlane;
      Vector3D pv = (Vector3D)pln.AxisZ.Clone();
      pv.Length = mat.Thickness;
      InputSelect snpts = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
      var insel = snpts.Activate();
      if (insel != InputResult.OK)
      {
        return;
      }
      var deletepoly = true;
      // Answering No to the keep-original prompt leads to the selected source entities being
      // erased after import.
      if (MessageBox.Show(LTF.KeepOriginal, LTF.Import, MessageBoxButtons.YesNo) == DialogResult.No)
        deletepoly = false;
      Matrix2d xform = null;
      if (BevAPI.MainForm.InitialTransform != null)
      {
        Transformation btrans = (Transformation)BevAPI.MainForm.InitialTransform.Clone();
        btrans.Invert();
        xform = BevAPI.ToMatrix3d(btrans).AsMatrix2d();
      }
      if (BevAPI.Viewport.SketchPlane != null)
      {
        var pp = BevAPI.Viewport.SketchPlane.Project(new Point3D(0.0, 0.0, 0.0));
        Matrix2d pm = Matrix2d.CreateTranslation(pp.X, pp.Y);
        if (xform != null)
          xform *= pm;
        else
          xform = pm;
      }
      foreach (var ent in snpts.SelectedEntites)
      {
        var reg = ent.Data.ToRegion();
        reg.Clean(0.01);
        if (xform != null)
          reg.Transform(xform);
        if (ent.Data is EntityPart)
        {
          EntityPart ep = ent.Data as EntityPart;
          if (ep.Is3D5X())
          {
            using (var mem = new System.IO.MemoryStream(ep.Part.Part.Bev5XData))
            {
              SaveLoad.Load(BevAPI.Viewport, mem);
              BevAPI.Viewport.RebuildEnts();
              BevAPI.Viewport.Invalidate();
            }
          }
          else
          {
            List<PartPoly> polys = new List<PartPoly>();
            foreach (var p in ep.Part.Part.Geometry)
            {
              var pc = new PartPoly(p, true);
              pc.Transform(ep.Matrix);
              if (xform != null)
                pc.Transform(xform);
              polys.Add(pc);
            }
            BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
            BevelPart.CreateBevelPart(mat.Thickness, polys, true);
            BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
          }
        }
        else
        {
          BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
          AddRegionToPlane(vp, reg, pln, Color.Red);
          BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
        }
      }
      if (!deletepoly)
      {
        CoreAPI.CurrentDrawing.EraseEntities(snpts.SelectedEntites);
      }
      vp.Invalidate();
    }

    /// <summary>
    /// Asks for drawing entities, imports them through ImportEntities and, if the user answers No
    /// to keeping the originals, erases them from the drawing.
    /// </summary>
    private static void ImportPolys(Bev5xViewport vp)
    {
      Material2 mat; Machine2 mac;
      CamAPI.GetMatMacOrDefault(out mat, out mac);
      InputSelect snpts = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
      var insel = snpts.Activate();
      if (insel != InputResult.OK)
      {
        return;
      }
      var deletepoly = true;
      if (MessageBox.Show(LTF.KeepOriginal, LTF.Import, MessageBoxButtons.YesNo) == DialogResult.No)
        deletepoly = false;
      ImportEntities(vp, snpts.SelectedEntites);
      if (!deletepoly)
      {
        CoreAPI.CurrentDrawing.EraseEntities(snpts.SelectedEntites);
      }
      vp.Invalidate();
    }

    /// <summary>
    /// Maps each selected drawing entity into the editor viewport. The mapping is the inverted
    /// BevAPI.MainForm.InitialTransform, if any, combined with a translation to the world origin
    /// projected onto the viewport's sketch plane. Each addition is bracketed by undo snapshots.
    /// </summary>
    private static void ImportEntities(Bev5xViewport vp, List<LinkListNode<Entity>> selected)
    {
      Material2 mat; Machine2 mac;
      CamAPI.GetMatMacOrDefault(out mat, out mac);
      Plane pln = new Plane();
      if (vp.SketchPlane != null)
        pln = vp.SketchPlane;
      Vector3D pv = (Vector3D)pln.AxisZ.Clone();
      // Hatches are laid on an XY plane raised to the material thickness.
      Plane dp = Plane.XY;
      dp.Origin.Z = mat.Thickness;
      pv.Length = mat.Thickness;


      Matrix2d xform = null;
      if (BevAPI.MainForm.InitialTransform != null)
      {
        Transformation btrans = (Transformation)BevAPI.MainForm.InitialTransform.Clone();
        btrans.Invert();
        xform = BevAPI.ToMatrix3d(btrans).AsMatrix2d();
      }
      if (BevAPI.Viewport.SketchPlane != null)
      {
        var pp = BevAPI.Viewport.SketchPlane.Project(new Point3D(0.0, 0.0, 0.0));
        Matrix2d pm = Matrix2d.CreateTranslation(pp.X, pp.Y);
        if (xform != null)
          xform *= pm;
        else
          xform = pm;
      }
      foreach (var ent in selected)
      {
        // The region is cleaned with tolerance 0.01 and mapped by xform; it is used by the hatch
        // and plain-entity branches.
        var reg = ent.Data.ToRegion();
        reg.Clean(0.01);
        if (xform != null)
          reg.Transform(xform);
        if (ent.Data is EntityPart)
        {
          EntityPart ep = ent.Data as EntityPart;
          // Parts carrying 3D 5X data are not rebuilt from geometry; their saved Bev5XData stream
          // is loaded straight into the viewport.
          if (ep.Is3D5X())
          {
            using (var mem = new System.IO.MemoryStream(ep.Part.Part.Bev5XData))
            {
              SaveLoad.Load(BevAPI.Viewport, mem);
              BevAPI.Viewport.RebuildEnts();
              BevAPI.Viewport.Invalidate();
            }
          }
          else
          {
            // Each outline is first placed by the part's own matrix, then mapped by xform, so it
            // lands where the part sits in the drawing.
            List<PartPoly> polys = new List<PartPoly>();
            foreach (var p in ep.Part.Part.Geometry)
            {
              var pc = new PartPoly(p, true);
              pc.Transform(ep.Matrix);
              if (xform != null)
                pc.Transform(xform);
              polys.Add(pc);
            }
            BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
            BevelPart.CreateBevelPart(mat.Thickness, polys, true);
            {
              // Other objects, attached objects and the part text are drawn on a copy of the
              // sketch plane shifted by the material thickness along its normal, in red.
              var endplane = (Plane)pln.Clone();
              Vector3D epv = (Vector3D)endplane.AxisZ.Clone();
              epv.Length = mat.Thickness;
              endplane.Translate(epv);
              var opolys = new Region2d();
              foreach (var geo in ep.Part.Part.OtherObjects)
              {
                PartPoly pc = new PartPoly(geo, true);
                pc.Transform(ep.Matrix);
                if (xform != null)
                  pc.Transform(xform);
                opolys.Add(pc.ToPoly());
              }
              foreach (var geo in ep.Part.Part.AttachedObjects)
              {
                var geo1 = geo.ToRegion();
                geo1.Transform(ep.Matrix);
                if (xform != null)
                  geo1.Transform(xform);
                opolys.Add(geo1);
              }
              var txt = ep.GetPartText();
              if (txt != null)
              {
                opolys.Add(txt.ToRegion());
              }
              AddRegionToPlane(vp, opolys, endplane, Color.Red);
              BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
            }
          }
        }
        else if (ent.Data is EntityHatch)
        {
          BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
          // Hatches become surfaces tinted with the hatch colour at alpha 50 out of 255.
          devDept.Eyeshot.Entities.Region sr = new devDept.Eyeshot.Entities.Region(BevAPI.RegionToPlane(reg, dp));
          var clr = ColorUtil.DORROTRAIntToColor((ent.Data as EntityHatch).Color);
          vp.Add(sr.ConvertToSurface(), Color.FromArgb(50, clr), false);
          BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
        }
        else
        {
          BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
          AddRegionToPlane(vp, reg, pln, Color.Red);
          BevAPI.Viewport.UndoSnapshot(Yv.S(181), false);
        }
      }
      vp.Invalidate();
    }

    /// <summary>
    /// Draws each polygon of the region on plane p in the given colour. A single-node polygon
    /// becomes a point entity; other polygons become one composite curve built from their line and
    /// arc segments with tolerance 0.1 and regenerated at 0.01.
    /// </summary>
    private static void AddRegionToPlane(Bev5xViewport vp, Region2d r, Plane p, Color red)
    {
      foreach (var poly in r)
      {
        if (poly.NodeCount == 1)
        {
          devDept.Eyeshot.Entities.Point pt = new devDept.Eyeshot.Entities.Point(p.PointAt(poly.Start.x, poly.Start.y));
          vp.Add(pt, red);
          continue;
        }
        List<ICurve> curves = new List<ICurve>();
        foreach (var arc in poly)
        {
          Point2D p1 = new Point2D(arc.X1, arc.Y1);
          Point2D p2 = new Point2D(arc.X2, arc.Y2);
          if (arc.Linear)
          {
            curves.Add(new devDept.Eyeshot.Entities.Line(p, p1, p2));
          }
          else
          {
            // Arcs are defined through start, midpoint and end, with the flag set for clockwise
            // segments so the sweep side is kept.
            Point2D pm = new Point2D(arc.MidPoint.x, arc.MidPoint.y);
            curves.Add(new devDept.Eyeshot.Entities.Arc(p, p1, pm, p2, arc.Direction == Direction.CW));
          }
        }
        // Skipped when a polygon yields no segments.
        if (curves.Count > 0)
        {
          var cc = BevAPI.CreateCompositeCurve(curves, 0.1, true);
          cc.Regen(0.01);
          vp.Add(cc, red);
        }
      }
    }

  }
}
