/*
 * Joins the clockwise cut operations of the picked parts into one chained cut on a new part marked
 * as void. After a dialog gives the cut quality, the user picks parts that carry cut operations.
 * Each clockwise cut is taken off its part, and its contour, lead-in and the previous cut's
 * lead-out go onto one shared polyline in selection order, with optional user-picked bridge points
 * between cuts. Each changed part is replaced in the drawing. The polyline then becomes the
 * contour of a single PrepCut on the "Chain" part, which is added to the drawing.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;
using System.Windows.Forms;

using Poly2d = DALVEREX.Genamo.Poly2d;

namespace Cam2d2
{
    internal class CommandChainCutting : IUserCommand
    {
        /// <summary>
        /// Supplies the display name and fixed id; shortkey is passed by ref and left as the caller
        /// set it.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ChainCutting;
            unique_id = "command.cam.chaincutting";
        }

        /// <summary>
        /// Runs the command once: dialog, one selection pass, rewriting of the picked parts, then
        /// creation of the chain part; any exit before the selection leaves the drawing unchanged.
        /// </summary>
        public void Execute()
        {
            // Stops before any dialog when this check fails.
            if (!CoreAPI.clu("createT"))
            {
                return;
            }
            // Stays true until the user cancels a bridge-point prompt; once false, later joined
            // cuts are appended with no bridge points and no further prompts.
            bool picking = true;
            Material2 material;
            Machine2 machine;
            if (!CamAPI.GetMatMac(out material, out machine))
            {
                return;
            }
            // Only a default; the dialog's choice replaces it and goes to the picked bridge points
            // and to each lead-out's last node.
            Quality quality = Quality.XRough;
            using (ChainCuttingForm chainCuttingForm = new ChainCuttingForm())
            {
                if (chainCuttingForm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                quality = chainCuttingForm.Quality;
            }
            InputSelect inputSelect = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
            inputSelect.SetMode(InputSelectMode.Fence);
            // Accepts only part entities with at least one PrepCut among their operations, so each
            // selected entity in the loop below is an EntityPart.
            inputSelect.Filter += delegate(Entity e)
            {
                if (!(e is EntityPart))
                {
                    return false;
                }
                foreach (PrepBase prepBase in (e as EntityPart).Part.Operations)
                {
                    if (prepBase is PrepCut)
                    {
                        return true;
                    }
                }
                return false;
            };
            inputSelect.EnableSinglePick = true;
            // The chain part starts with no geometry; its one contour and cut are added after the
            // selection, and its optimize diameter is the largest tool diameter.
            PartDef partDef = new PartDef();
            partDef.Name = "Chain";
            partDef.VoidPart = true;
            partDef.OptimizeDiameter = CamAPI.MaxToolDiameter();
            EntityPart entityPart = new EntityPart(partDef, new Matrix2d());
            LinkListNode<Entity> linkListNode = null;
            // Holds the compensation of the last PrepCut seen in any selected part, clockwise or
            // not; Off turns compensation off for the chain.
            Compensation comp = Compensation.Off;
            // Every path through the body ends in break, so only one selection is processed per
            // run.
            while (inputSelect.Activate() == InputResult.OK)
            {
                inputSelect.SetMode(InputSelectMode.Fence);
                if (inputSelect.SelectedEntites.Count <= 0)
                {
                    break;
                }
                // Shared chain polyline; chainLength takes the parametric length of the first
                // joined cut, and lead copies that cut's lead with the overcut set to zero.
                PartPoly partPoly = new PartPoly();
                Lead lead = new Lead();
                double chainLength = 0.0;
                bool firstCut = true;
                // Lead-out of the last joined cut, held back until a later cut joins.
                PartPoly leadoutPoly = new PartPoly();
                foreach (LinkListNode<Entity> current in inputSelect.SelectedEntites)
                {
                    EntityPart sourcePart = current.Data as EntityPart;
                    // Operations kept on this part; joined clockwise cuts are left out.
                    List<PrepBase> list = new List<PrepBase>();
                    foreach (PrepBase prepBase in sourcePart.Part.Operations)
                    {
                        bool keepOperation = true;
                        PrepCut prepCut = prepBase as PrepCut;
                        if (prepCut != null)
                        {
                            comp = prepCut.Compensation;
                            // Only cuts on clockwise contours are chained; all others stay on
                            // their part.
                            if (sourcePart.Part.Part.Geometry[prepBase.Index].Direction == Direction.Clockwise)
                            {
                                keepOperation = false;
                                if (firstCut)
                                {
                                    lead = new Lead(prepCut.Lead);
                                    lead.Overcut = 0.0;
                                    chainLength = prepCut.ParametricLength;
                                }
                                else if (Math.Sign(prepCut.ParametricLength) == Math.Sign(chainLength))
                                {
                                    // The previous cut's lead-out is appended first, so bridge
                                    // points follow on from where that cut leaves its contour;
                                    // only for a cut that is joined, so it is appended once.
                                    partPoly.Add(leadoutPoly);
                                    // Preview copy of the chain so far; each picked point is added
                                    // to it so the preview follows every pick.
                                    Poly2d jigpoly = partPoly.ToPoly();
                                    while (picking)
                                    {
                                        Point2d point2d;
                                        // The preview draws the chain, a thin line from its end to
                                        // this part's cut start, and lines through the cursor
                                        // whose width is the machine's largest tool diameter
                                        // divided by the world scale.
                                        InputResult point = CoreAPI.GetPoint(out point2d, null, LTF.SpecifyPoint, delegate (XORDrawer xordrw)
                                        {
                                            Painter painter = xordrw.GetPainter();
                                            painter.Color = 0xFF0000;
                                            GFXPath path = DirectDrawUtil.ToPath(jigpoly);
                                            painter.DrawPathT(path);
                                            painter.DrawLineT(jigpoly.End.x, jigpoly.End.y, sourcePart.CutStart.x, sourcePart.CutStart.y);
                                            painter.Color = 0xFF0000;
                                            painter.EndCaps = EndCap.Round;
                                            painter.LineWidth = machine.MaxToolDiameter / DirectDrawUtil.WorldScale;
                                            painter.DrawLineT(jigpoly.End.x, jigpoly.End.y, xordrw.TrackingPoint.x, xordrw.TrackingPoint.y);
                                            painter.DrawLineT(xordrw.TrackingPoint.x, xordrw.TrackingPoint.y, sourcePart.CutStart.x, sourcePart.CutStart.y);
                                        }, null, GetPointFlags.SetLastPoint);
                                        // Cancel ends picking for this gap and all later ones;
                                        // Default ends it only for this gap.
                                        if (point == InputResult.Cancel)
                                        {
                                            picking = false;
                                        }
                                        else
                                        {
                                            if (point == InputResult.Default)
                                            {
                                                break;
                                            }
                                            jigpoly.Add(point2d);
                                            PartPoint partPoint = new PartPoint(point2d.x, point2d.y);
                                            partPoint.Quality = quality;
                                            partPoly.Add(partPoint);
                                        }
                                    }
                                }
                                // Example: a first cut of length 40 sets chainLength to 40; a
                                // later cut of -25 has sign -1, not 1, so a message is shown and
                                // that cut stays on its part. The first cut always matches itself.
                                if (Math.Sign(prepCut.ParametricLength) == Math.Sign(chainLength))
                                {
                                    // Lead-out values follow the latest joined cut, so the chain's
                                    // lead ends with the last cut's lead-out.
                                    lead.OutAngle = prepCut.Lead.OutAngle;
                                    lead.OutLength = prepCut.Lead.OutLength;
                                    lead.OutRadius = prepCut.Lead.OutRadius;
                                    PartPoly cutPoly = new PartPoly();
                                    PartPoly subPoly = sourcePart.Part.Part.Geometry[prepCut.Index].SubPoly(prepCut.Start, prepCut.ParametricLength);
                                    // The first cut enters through the chain's lead, so only later
                                    // cuts bring their own lead-in, which takes the quality of the
                                    // contour's first node.
                                    if (!firstCut)
                                    {
                                        PartPoly leadinPoly = new PartPoly(prepCut.LeadinPoly);
                                        for (int i = 0; i < leadinPoly.NodeCount; i++)
                                        {
                                            leadinPoly[i].Quality = subPoly[0].Quality;
                                        }
                                        cutPoly.Add(leadinPoly);
                                    }
                                    cutPoly.Add(subPoly);
                                    // The part's matrix is applied so that pieces taken from
                                    // differently placed parts line up on one polyline.
                                    cutPoly.Transform(sourcePart.Matrix);
                                    leadoutPoly = new PartPoly(prepCut.LeadoutPoly);
                                    leadoutPoly.Transform(sourcePart.Matrix);
                                    for (int i = 0; i < leadoutPoly.NodeCount; i++)
                                    {
                                        // Lead-out nodes take the quality of the contour's
                                        // second-to-last node; the final node, where a bridge
                                        // begins, gets the dialog quality.
                                        leadoutPoly[i].Quality = subPoly[subPoly.NodeCount - 2].Quality;
                                    }
                                    leadoutPoly[leadoutPoly.NodeCount - 1].Quality = quality;
                                    partPoly.Add(cutPoly);
                                    firstCut = false;
                                }
                                else
                                {
                                    MessageBox.Show(LTF.NonMatchingCutDir);
                                    // A cut whose sign does not match is neither removed nor
                                    // chained.
                                    keepOperation = true;
                                }
                            }
                        }
                        if (keepOperation)
                        {
                            list.Add(prepBase);
                        }
                    }
                    // A fresh instance with the filtered operations replaces the part entity,
                    // which is left selected.
                    PartInstance partInstance = new PartInstance(sourcePart.Part);
                    partInstance.OperationsSet(list);
                    EntityPart updatedPart = new EntityPart(sourcePart);
                    updatedPart.Part = partInstance;
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, current, updatedPart);
                    updatedPart.Selected = true;
                }
                // Index that the new contour will get, used by the PrepCut below.
                int count = partDef.Geometry.Count;
                double start = 0.0;
                double dir = 1.0;
                Compensation compensation = Compensation.ToolOnRight;
                // A negative chain length reverses the polyline and starts the cut at parameter 1
                // running in direction -1 with the tool on the left; e.g. -60 gives start 1, dir
                // -1, ToolOnLeft.
                if (chainLength < 0.0)
                {
                    partPoly.Reverse();
                    start = 1.0;
                    dir = -1.0;
                    compensation = Compensation.ToolOnLeft;
                }
                if (comp == Compensation.Off)
                {
                    compensation = Compensation.Off;
                }
                partDef.Geometry.Add(partPoly);
                PrepBase[] operations = new PrepBase[]
                {
                    new PrepCut(partDef, CuttingSource.Contour, count, start, dir, lead, compensation, "Chain")
                };
                entityPart.Part.OperationsAdd(operations);
                // As the loop runs once, this finds null and the chain part is added to the
                // drawing.
                if (linkListNode != null)
                {
                    break;
                }
                linkListNode = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entityPart);
                break;
            }
            // Clears the selection, including the replaced parts marked selected above.
            CoreAPI.UnselectAll();
        }
    }
}
