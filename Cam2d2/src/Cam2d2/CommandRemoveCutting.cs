/*
 * Implements a CAD command that deletes machining operations from parts in the current drawing.
 * Execute first gathers every cut, mark, point, text and rapid operation on every part as a region
 * in drawing coordinates, mapped to the operation and its part node. If parts are already
 * selected, every operation on them is removed. Otherwise the user picks regions and only those
 * operations are removed. Before each edit, a part or cut-order entity is swapped for a copy, and
 * a part left with no operations is taken out of its cut order.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2
{
    class CommandRemoveCutting : IUserCommand
    {
        /// <summary>
        /// Filled by CamAPI.GetMatMac in Execute; its ToolDiameter sets the width of the cut
        /// regions the user picks from.
        /// </summary>
        Machine2 mac;
        Material2 mat;

        /// <summary>
        /// Gives the display name and a fixed identifier; shortkey is passed by ref and left
        /// unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.RemoveCutting;
            unique_id = "CD24FC15-1D14-49fc-B0F1-234FF4D843FB";
        }

        public void Execute()
        {
            if (!CoreAPI.License("J7HD-EN57-XQ57"))
                return;
            // Execute stops here unless the licence check passes and a material and machine can be
            // obtained.
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;
            // Collects the nodes that ReplaceEntity returns for entities already swapped for
            // copies; both branches below check it before copying.
            var selected_nodes = new Set<LinkListNode<Entity>>();
            // Maps each pickable region to the operation and part node it came from, so a picked
            // region can be traced back to what must be removed.
            var all = new Dictionary<Region2d, RemoveCutting>();
            var regs = new List<Region2d>();
            var selected = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> ent)
            {
                if (ent.Data is EntityPart)
                {
                    if (ent.Data.Selected)
                        selected.Add(ent);
                    var epart = ent.Data as EntityPart;
                    foreach (var prep in epart.Part.Operations)
                    {
                        if (prep is PrepCut)
                        {
                            var pcut = prep as PrepCut;
                            var reg = new Region2d();
                            Poly2d left, right;
                            // The cut outline plus its left and right side polygons, each offset
                            // by half the tool diameter; a 10 mm tool gives offsets of 5 on each
                            // side. Together they make up one pickable region.
                            var main = pcut.Cutting(out left, out right, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, false).ToPoly();
                            reg.Add(main);
                            reg.Add(left);
                            reg.Add(right);
                            // Operation geometry is in part coordinates; the part matrix moves it
                            // into drawing coordinates so it lines up with what the user sees.
                            reg.Transform(epart.Matrix);
                            var to_rem = new RemoveCutting(prep, ent);
                            all.Add(reg, to_rem);
                        }
                        else if (prep is PrepMark)
                        {
                            var reg = (prep as PrepMark).ToRegion();
                            reg.Transform(epart.Matrix);
                            var to_rem = new RemoveCutting(prep, ent);
                            all.Add(reg, to_rem);
                        }
                        else if (prep is PrepPoint)
                        {
                            var reg = (prep as PrepPoint).ToRegion();
                            reg.Transform(epart.Matrix);
                            var to_rem = new RemoveCutting(prep, ent);
                            all.Add(reg, to_rem);
                        }
                        else if (prep is PrepText)
                        {
                            var reg = (prep as PrepText).ToRegion();
                            reg.Transform(epart.Matrix);
                            var to_rem = new RemoveCutting(prep, ent);
                            all.Add(reg, to_rem);
                        }
                        else if (prep is PrepRapid)
                        {
                            var reg = (prep as PrepRapid).ToRegion();
                            reg.Transform(epart.Matrix);
                            var to_rem = new RemoveCutting(prep, ent);
                            all.Add(reg, to_rem);
                        }
                    }
                }
            });
            // With a selection present, the region-picking path is skipped and every operation of
            // each selected part is removed.
            if (selected.Count > 0)
            {
                foreach (var old_node in selected)
                {
                    var selected_ptract = old_node.Data as EntityPart;
                    // Copies the operations first, because OperationsRemove changes
                    // Part.Operations while the loop below runs.
                    var all_op = new List<PrepBase>();
                    foreach (var c in selected_ptract.Part.Operations)
                    {
                        all_op.Add(c);
                    }
                    foreach (var op in all_op)
                    {
                        var node = old_node;
                        var ptract = node.Data as EntityPart;
                        if (!selected_nodes.Contains(node))
                        {
                            // Replaces the part entity with a copy before any change is made to
                            // it.
                            ptract = new EntityPart(ptract);
                            ptract.Part = new PartInstance(ptract.Part); //Added to avoid changing the original part.
                            selected_nodes.Add(CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, ptract));
                        }
                        // Removing the last operation leaves the part with nothing to cut, so the
                        // part is first taken out of its cut order.
                        if (ptract.Part.OperationsCount == 1)
                        {
                            var co_node = CamAPI.CutOrderOfPart(node);
                            if (co_node != null)
                            {
                                var co_entity = co_node.Data as EntityCutOrder;
                                if (!selected_nodes.Contains(co_node))
                                {
                                    // The cut order is also swapped for a copy before its node
                                    // list is changed.
                                    var new_porder = new EntityCutOrder(co_entity);
                                    selected_nodes.Add(CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, co_node, new_porder));
                                    co_entity = new_porder;
                                }
                                for (int i = 0; i < co_entity.Nodes.Count; i++)
                                {
                                    // The casts make this a reference comparison, finding the
                                    // entry that points at this exact part node.
                                    if ((object)co_entity.Nodes[i].PartNode == (object)node)
                                    {
                                        co_entity.Nodes.RemoveAt(i);
                                        co_entity.AssociatedParts.Remove((node.Data as EntityPart).Guid);
                                        break;
                                    }
                                }
                                // A cut order with no parts left is erased from the drawing.
                                if (co_entity.Nodes.Count <= 0)
                                {
                                    CoreAPI.CurrentDrawing.EraseEntity(co_node);
                                }
                            }
                        }
                        ptract.Part.OperationsRemove(op);
                        // Only void parts are erased once empty; other parts stay in the drawing
                        // with no operations.
                        if (ptract.Part.Part.VoidPart && ptract.Part.OperationsCount <= 0)
                        {
                            CoreAPI.CurrentDrawing.EraseEntity(node);
                        }
                        // Redraws after each removal so the drawing reflects the change.
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    }
                }
                return;
            }
            regs.AddRange(all.Keys);
            List<Region2d> result;
            // Lets the user pick among all collected regions; anything other than OK ends the
            // command with nothing changed.
            if (CamAPI.SelectRegions(regs, out result, false, LTF.SelectObjects, null) != InputResult.OK)
                return;
            foreach (var reg in result)
            {
                // Each picked region is used as the key to find its operation and owning part
                // node.
                var op = all[reg].prep;
                var old_node = all[reg].node;
                var node = old_node;
                var ptract = node.Data as EntityPart;
                // Uses the same copy-before-edit steps as the selected-parts branch, applied to
                // one picked operation at a time.
                if (!selected_nodes.Contains(node))
                {
                    ptract = new EntityPart(ptract);
                    ptract.Part = new PartInstance(ptract.Part);
                    selected_nodes.Add(CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, ptract));
                }
                // If this is the part's only remaining operation, the part is removed from its cut
                // order before the operation goes.
                if (ptract.Part.OperationsCount == 1)
                {
                    var co_node = CamAPI.CutOrderOfPart(node);
                    if (co_node != null)
                    {
                        var co_entity = co_node.Data as EntityCutOrder;
                        if (!selected_nodes.Contains(co_node))
                        {
                            var new_porder = new EntityCutOrder(co_entity);
                            selected_nodes.Add(CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, co_node, new_porder));
                            co_entity = new_porder;
                        }
                        for (int i = 0; i < co_entity.Nodes.Count; i++)
                        {
                            if ((object)co_entity.Nodes[i].PartNode == (object)node)
                            {
                                co_entity.Nodes.RemoveAt(i);
                                co_entity.AssociatedParts.Remove((node.Data as EntityPart).Guid);
                                break;
                            }
                        }
                        if (co_entity.Nodes.Count <= 0)
                        {
                            CoreAPI.CurrentDrawing.EraseEntity(co_node);
                        }
                    }
                }
                ptract.Part.OperationsRemove(op);
                // A void part with no operations left is erased.
                if (ptract.Part.Part.VoidPart && ptract.Part.OperationsCount <= 0)
                {
                    CoreAPI.CurrentDrawing.EraseEntity(node);
                }
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }
        }

        /// <summary>
        /// Pairs an operation with the drawing node of the part that owns it, stored as the value
        /// for each region in the lookup map.
        /// </summary>
        private class RemoveCutting
        {
            public PrepBase prep;
            public LinkListNode<Entity> node;

            public RemoveCutting(PrepBase prep, LinkListNode<Entity> node)
            {
                this.prep = prep;
                this.node = node;
            }
        }
    }
}
