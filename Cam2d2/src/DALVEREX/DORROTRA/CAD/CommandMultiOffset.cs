/*
 * Offsets a selection of closed shapes as one region: the shapes are merged into a Region2d, split
 * by NormalizeSplit, each part offset and unioned, and the result added as a new region. The
 * originals are then erased unless the user chooses to keep them. The static gapmode is reset here
 * and can be changed by OffsetDistance while its prompt is active.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
  internal class CommandMultiOffset : IUserCommand
  {
    internal static DALVEREX.Genamo.OffsetGapType gapmode;

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
    {
      name = LTF.MultiOffset;
      unique_id = "1158a";
      CommandCustom.Add(unique_id, true);
    }

    public void Execute()
    {
      CoreAPI.GetDrawingOrExcept();
      // Reset first so that a mode chosen in an earlier run does not carry over into this one.
      CommandMultiOffset.gapmode = DALVEREX.Genamo.OffsetGapType.Extend;
      OffsetDistance offsetDistance = new OffsetDistance(LTF.SpecifyDistance, CadAPI.Variables.DefaultOffsetDistance);
      if (offsetDistance.Activate() == InputResult.Cancel)
        return;
      double selectedDistance = offsetDistance.SelectedDistance;
      InputSelect inputSelect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
      inputSelect.Filter += ent =>
      {
        if (ent is EntityCircle)
          return true;
        // Ellipse arcs are excluded, just as open polys are, so only closed outlines reach the
        // region.
        if (ent is EntityEllipse entityEllipse && !entityEllipse.Ellipse.IsArc())
          return true;
        return ent is EntityPoly entityPoly && entityPoly.Poly.Closed;
      };
      if (inputSelect.Activate() != InputResult.OK || inputSelect.SelectedEntites.Count <= 0)
        return;
      Region2d reg = new Region2d();
      foreach (LinkListNode<Entity> selectedEntite in inputSelect.SelectedEntites)
      {
        Poly2d poly2d = selectedEntite.Data.ToPoly();
        reg.Add(poly2d);
      }
      List<Region2d> region2dList = reg.NormalizeSplit();
      Region2d reg1 = new Region2d();
      double absThresholdDist = 0.0;
      // Chamfer is passed on to Offset as Extend with threshold |d|. Extend gets |d|×1000, and Arc
      // keeps 0. For d = -2 that gives 2 and 2000.
      if (CommandMultiOffset.gapmode == DALVEREX.Genamo.OffsetGapType.Chamfer)
      {
        absThresholdDist = Math.Abs(selectedDistance);
        CommandMultiOffset.gapmode = DALVEREX.Genamo.OffsetGapType.Extend;
      }
      else if (CommandMultiOffset.gapmode == DALVEREX.Genamo.OffsetGapType.Extend)
        absThresholdDist = Math.Abs(selectedDistance * 1000.0);
      foreach (Region2d reg2 in region2dList)
      {
        // A part whose offset or union throws is skipped, so the added region can lack that part.
        try
        {
          reg1.Add(reg2.Offset(selectedDistance, CommandMultiOffset.gapmode, absThresholdDist).Union());
        }
        catch
        {
        }
      }
      CadAPI.AddRegion(reg1, CadColor.CurrentColor);
      if (MessageBox.Show(LTF.KeepOriginal, LTF.MultiOffset, MessageBoxButtons.YesNo) != DialogResult.No)
        return;
      CoreAPI.CurrentDrawing.EraseEntities(inputSelect.SelectedEntites);
    }
  }
}
