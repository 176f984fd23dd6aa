/*
 * Turns objects the user picks into marking, text and point operations, either on the picked part
 * itself or on a new void part that holds world-space copies of the objects. Execute shows a
 * dialog in a loop, sends each round to CutSingle or CutMulti, and stops when the static
 * close_command flag is set. Both paths skip part objects that already carry an operation, and
 * both use ComputeStartEndParam to choose where and in which direction a polyline is marked. When
 * marks go onto a part, that part is first replaced in the drawing by a copy with its own
 * PartInstance. The replacedparts set is created once per Execute and passed to every round, so a
 * copy made earlier in the run is recognised and not copied again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    /// <summary>
    /// Holds no instance state: everything a run needs passes between methods as arguments, except
    /// the static close_command flag.
    /// </summary>
    public class CommandMarking : IUserCommand
    {
        /// <summary>
        /// CutMulti sets this on entry, and SelectSinglePartObject sets it when selection ends with
        /// Cancel. Execute reads it after each round and leaves the dialog loop when it is true.
        /// Being static, it is shared by every instance.
        /// </summary>
        public static bool close_command = false;

        /// <summary>
        /// Only name and unique_id are assigned; shortkey is passed by ref and left as it came in.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Marking;
            unique_id = ad.ajm.spm();
        }

        public void Execute()
        {
            // Nothing below runs unless this check passes.
            if (!CoreAPI.clu(ad.ajm.ksa())) return;

            // Reset so that a Cancel from an earlier run does not end this run at once.
            close_command = false;
            // Lives across all dialog rounds, so a part copied for attaching in one round is
            // recognised in the next and not copied again.
            Set<EntityPart> replacedparts = new Set<EntityPart>();

            using (MarkingForm markingform = new MarkingForm())
            {
                // Each OK starts one marking round with the current dialog settings; any other
                // dialog result ends the command.
                while (markingform.ShowDialog() == DialogResult.OK)
                {
                    string attrib = markingform.AttribCombo.Text;
                    // usecontours is the inverse of the ExcludeContours box. An Action that is
                    // neither Single nor Multi does nothing, and the dialog shows again.
                    if (markingform.Action == MarkingAction.Single)
                        CutSingle(replacedparts, !markingform.ExcludeContours.Checked, markingform.ConnectToPart.Checked, attrib, markingform.SpecialMarking);
                    else if (markingform.Action == MarkingAction.Multi)
                        CutMulti(replacedparts, !markingform.ExcludeContours.Checked, markingform.ConnectToPart.Checked, attrib, markingform.SpecialMarking);

                    // CutMulti always sets the flag, so a multi round ends the command. After
                    // CutSingle the flag is true only when selection was cancelled; otherwise the
                    // dialog reopens for another round.
                    if (close_command) return;
                }
            }
        }

        /// <summary>
        /// Returns true when any operation of the instance refers to the same source kind and
        /// index. For example, a PrepMark on Contour 2 makes Contour 2 count as used, while
        /// OtherObject 2 stays free. The match is on source and index only, not on the kind of
        /// operation.
        /// </summary>
        private bool IsObjectUsedForAnything(PartInstance inst, CuttingSource source, int index)
        {
            foreach (PrepBase prep in inst.Operations)
                if (prep.Source == source && prep.Index == index)
                    return true;
            return false;
        }

        /// <summary>
        /// Batch marking that keeps the selection order inside each batch and afterwards sorts the
        /// finished operations by closest start point from currpos with PointSortClosest. Part
        /// polylines are measured in the part's own coordinates; they are moved to world
        /// coordinates only when copied into the void part.
        /// </summary>
        private void CutMultiOLD(Set<EntityPart> replacedparts, bool usecontours, bool connecttopart, string attribute, bool SpecialMarking)
        {
            List<MultiObject> sel;
            Set<EntityPart> usedparts = new Set<EntityPart>();
            // Set before selection, so the command ends after this round whether or not the
            // selection succeeds.
            close_command = true;
            // The filter keeps every object that is not a part and drops part objects that already
            // have an operation.
            if (CamAPI.SelectMultiplePartObjects(usecontours, usecontours, true, true, true, true, out sel, delegate(Poly2d ply, MultiObject mo)
            {
                EntityPart part = mo.Part.Data as EntityPart;
                if (part == null) return true;
                return !IsObjectUsedForAnything(part.Part, mo.Source, mo.Index);
            }, true, true, false) != InputResult.OK) return;

            List<List<MultiObject>> lists;
            // With connecttopart the selection is split by CamAPI.SplitMultiObjects and each
            // resulting list is handled as its own batch; otherwise all objects form one batch.
            if (connecttopart) lists = CamAPI.SplitMultiObjects(sel);
            else
            {
                lists = new List<List<MultiObject>>();
                lists.Add(sel);
            }

            Point2d mousetranspos = new Point2d();
            foreach (List<MultiObject> mos in lists)
            {
                // Each batch gets its own void part, which enters the drawing only if objects are
                // copied into it.
                PartDef newpartdef = new PartDef(new Region2d(), ad.ajm.okp(), 1, 0, ContourFlags.None);
                newpartdef.VoidPart = true;
                List<PrepBase> markoperations = new List<PrepBase>();

                // currpos is where the closest-point sort starts. Both positions start at the
                // origin unless an attached part moves them to its lower-left extent corner.
                Point2d currpos = new Point2d(0, 0);
                mousetranspos = new Point2d(0, 0);

                EntityPart currparttoattach = mos[0].Part.Data as EntityPart;
                // The first object of the batch decides which part is copied for attaching.
                if (currparttoattach != null && connecttopart && !replacedparts.Contains(currparttoattach))
                {
                    // The copy, with its own PartInstance, replaces the original in the drawing,
                    // so operations added later go to the copy.
                    EntityPart newpart = new EntityPart(currparttoattach);
                    newpart.Part = new PartInstance(currparttoattach.Part);
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, mos[0].Part, newpart);
                    replacedparts.Add(newpart);
                    currparttoattach = newpart;
                    mousetranspos = currparttoattach.Extents.BottomLeft;
                    currpos = currparttoattach.Extents.BottomLeft;
                }

                foreach (MultiObject mo in mos)
                {
                    currparttoattach = mo.Part.Data as EntityPart;
                    if (currparttoattach == null)
                    { // we have an external object! so we put the object in the partprep
                        // Objects that are not parts are flattened to a region with tolerance
                        // 0.01, and each of its polylines is copied into the void part.
                        Region2d reg = mo.Part.Data.ToRegion(0.01);
                        foreach (Poly2d ply in reg)
                        {
                            if (ply.NodeCount == 0) continue;
                            // A one-node polyline is a point. It is stored as a two-node,
                            // zero-length polyline in OtherObjects and as an EntityPoint in
                            // AttachedObjects, and it is marked by a PrepPoint.
                            if (ply.NodeCount == 1)
                            {
                                PrepPoint newprep = new PrepPoint(newpartdef);
                                newprep.Attribute = attribute;
                                newprep.Pos = new Point2d(ply.Start);

                                Poly2d ptpoly = new Poly2d();
                                ptpoly.Add(ply.Start);
                                ptpoly.Add(ply.Start);
                                newpartdef.OtherObjects.Add(new PartPoly(ptpoly, null));
                                newpartdef.AttachedObjects.Add(new EntityPoint(new Point2d(ply.Start)));
                                markoperations.Add(newprep);
                            }
                            else
                            {
                                double startparam, paramlen;
                                ComputeStartEndParam(mousetranspos, ply, out startparam, out paramlen);
                                // The tool position moves to where marking of this polyline ends,
                                // so the next polyline's start is chosen from there.
                                mousetranspos = ply.Eval(startparam + paramlen);
                                newpartdef.OtherObjects.Add(new PartPoly(ply, null));
                                markoperations.Add(new PrepMark(newpartdef, attribute, startparam, paramlen, newpartdef.OtherObjects.Count - 1, CuttingSource.OtherObject, SpecialMarking));
                            }
                        }
                        continue;
                    }

                    if (mo.Source == CuttingSource.OtherObject)
                    {
                        double startparam, paramlen;
                        // The polyline is read in the part's own coordinates and is transformed
                        // only in the branch that copies it into the void part.
                        Poly2d ply = currparttoattach.Part.Part.OtherObjects[mo.Index].ToPoly();
                        ComputeStartEndParam(mousetranspos, ply, out startparam, out paramlen);
                        mousetranspos = ply.Eval(startparam + paramlen);

                        PrepMark newprepmark;
                        if (connecttopart)
                        {
                            // With connecttopart the mark refers to the part's own object by
                            // mo.Index, and the part is queued for Uncache at the end.
                            newprepmark = new PrepMark(currparttoattach.Part.Part, attribute, startparam, paramlen, mo.Index, CuttingSource.OtherObject, SpecialMarking);
                            usedparts.Add(currparttoattach);
                        }
                        else
                        {
                            ply.Transform(currparttoattach.Matrix);
                            newpartdef.OtherObjects.Add(new PartPoly(ply, null));
                            newprepmark = new PrepMark(newpartdef, attribute, startparam, paramlen, newpartdef.OtherObjects.Count - 1, CuttingSource.OtherObject, SpecialMarking);
                        }
                        markoperations.Add(newprepmark);
                    }
                    else if (mo.Source == CuttingSource.Contour)
                    {
                        double startparam, paramlen;
                        Poly2d ply = currparttoattach.Part.Part.Geometry[mo.Index].ToPoly();
                        ComputeStartEndParam(mousetranspos, ply, out startparam, out paramlen);
                        mousetranspos = ply.Eval(startparam + paramlen);

                        PrepMark newprepmark;
                        if (connecttopart)
                        {
                            newprepmark = new PrepMark(currparttoattach.Part.Part, attribute, startparam, paramlen, mo.Index, CuttingSource.Contour, SpecialMarking);
                            usedparts.Add(currparttoattach);
                        }
                        else
                        {
                            ply.Transform(currparttoattach.Matrix);
                            newpartdef.Geometry.Add(new PartPoly(ply, null));
                            newprepmark = new PrepMark(newpartdef, attribute, startparam, paramlen, newpartdef.Geometry.Count - 1, CuttingSource.Contour, SpecialMarking);
                        }
                        markoperations.Add(newprepmark);
                    }
                    else if (mo.Source == CuttingSource.AttachedObject)
                    {
                        // Attached objects that are neither texts nor points add no operation.
                        Entity enttxt = currparttoattach.Part.Part.AttachedObjects[mo.Index];
                        if (enttxt is EntityText)
                        {
                            PrepText newpreptext;
                            if (connecttopart)
                            {
                                newpreptext = new PrepText(currparttoattach.Part.Part, CuttingSource.AttachedObject, mo.Index, attribute, SpecialMarking);
                                usedparts.Add(currparttoattach);
                            }
                            else
                            {
                                EntityText txt = new EntityText(enttxt as EntityText);
                                txt.Transform(currparttoattach.Matrix);
                                newpartdef.AttachedObjects.Add(txt);
                                newpreptext = new PrepText(newpartdef, CuttingSource.AttachedObject, newpartdef.AttachedObjects.Count - 1, attribute, SpecialMarking);
                            }
                            markoperations.Add(newpreptext);
                        }
                        else if (enttxt is EntityPoint)
                        {
                            PrepPoint newpreppoint;
                            if (connecttopart)
                            {
                                newpreppoint = new PrepPoint(currparttoattach.Part.Part);
                                newpreppoint.Pos = new Point2d((enttxt as EntityPoint).Point);
                                newpreppoint.Attribute = attribute;
                                usedparts.Add(currparttoattach);
                            }
                            else
                            {
                                EntityPoint ept = new EntityPoint(enttxt as EntityPoint);
                                ept.Transform(currparttoattach.Matrix);
                                newpartdef.AttachedObjects.Add(ept);
                                newpreppoint = new PrepPoint(newpartdef);
                                newpreppoint.Pos = new Point2d(ept.Point);
                                newpreppoint.Attribute = attribute;
                            }
                            markoperations.Add(newpreppoint);
                        }
                    }
                }


                // Insert operations
                PointSortClosest pts = new PointSortClosest();
                // Each operation travels through the sort as the Tag on its start point.
                List<Point2d> orderedpnts = new List<Point2d>();
                foreach (PrepBase prepbase in markoperations)
                {
                    Point2d pnt = prepbase.CutStart;
                    pnt.Tag = prepbase;
                    orderedpnts.Add(pnt);
                }
                // PointSortClosest orders the start points beginning from currpos.
                orderedpnts = PointSortClosest.Sort(orderedpnts, currpos);

                // At this point currparttoattach is the part of the last object in the batch, or
                // null if that object was not a part.
                if (connecttopart && currparttoattach != null)
                {
                    foreach (Point2d pnt in orderedpnts)
                        currparttoattach.Part.OperationsAdd(pnt.Tag as PrepBase);
                }

                // The void part is added only if at least one object was copied into it.
                if (newpartdef.OtherObjects.Count > 0 || newpartdef.AttachedObjects.Count > 0 || newpartdef.Geometry.Count > 0)
                {
                    EntityPart newpart = new EntityPart(newpartdef, new Matrix2d());
                    newpart.Z = 1;
                    foreach (Point2d pnt in orderedpnts)
                        newpart.Part.OperationsAdd(pnt.Tag as PrepBase);
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                }
            }

            // Each part that received an operation is uncached once, followed by a single redraw.
            if (usedparts.Count != 0)
            {
                foreach (EntityPart part in usedparts) part.Part.Uncache();
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }

        /// <summary>
        /// Batch marking in travel order. Within each batch, FindNextAndRemove repeatedly takes the
        /// object nearest to the tool position, and the tool then moves to the end of each marked
        /// polyline. Operations are therefore created in travel order and added in that order
        /// without a separate sort. Part polylines are transformed into world coordinates before
        /// their start and direction are chosen, so they compare correctly with the world tool
        /// position.
        /// </summary>
        private void CutMulti(Set<EntityPart> replacedparts, bool usecontours, bool connecttopart, string attribute, bool SpecialMarking)
        {
            List<MultiObject> sel;
            Set<EntityPart> usedparts = new Set<EntityPart>();
            // Set before selection, so the command ends after this round even if selection fails
            // or is cancelled.
            close_command = true;
            // The filter lets objects that are not parts through and rejects part objects for
            // which IsObjectUsedForAnything finds an operation.
            if (CamAPI.SelectMultiplePartObjects(usecontours, usecontours, true, true, true, true, out sel, delegate(Poly2d ply, MultiObject mo)
            {
                EntityPart part = mo.Part.Data as EntityPart;
                if (part == null) return true;
                return !IsObjectUsedForAnything(part.Part, mo.Source, mo.Index);
            }, true, true, false) != InputResult.OK) return;

            List<List<MultiObject>> lists;
            // With connecttopart, CamAPI.SplitMultiObjects divides the selection into lists
            // handled one by one; otherwise one list holds everything.
            if (connecttopart) lists = CamAPI.SplitMultiObjects(sel);
            else
            {
                lists = new List<List<MultiObject>>();
                lists.Add(sel);
            }

            Point2d mousetranspos = new Point2d();
            foreach (List<MultiObject> mos in lists)
            {
                // A fresh void part per batch collects world copies; it reaches the drawing only
                // when something was copied into it.
                PartDef newpartdef = new PartDef(new Region2d(), ad.ajm.okp(), 1, 0, ContourFlags.None);
                newpartdef.VoidPart = true;
                List<PrepBase> markoperations = new List<PrepBase>();

                // Each batch starts the tool at the world origin unless its first object's part is
                // copied below.
                mousetranspos = new Point2d(0, 0);

                EntityPart currparttoattach = mos[0].Part.Data as EntityPart;
                // Only the first object of the batch can trigger the copy, and only once per part
                // per command run, because replacedparts persists across rounds.
                if (currparttoattach != null && connecttopart && !replacedparts.Contains(currparttoattach))
                {
                    EntityPart newpart = new EntityPart(currparttoattach);
                    newpart.Part = new PartInstance(currparttoattach.Part);
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, mos[0].Part, newpart);
                    replacedparts.Add(newpart);
                    currparttoattach = newpart;
                    // The tool position is kept in world coordinates, where the objects of
                    // every part and the loose ones are compared.
                    mousetranspos = currparttoattach.Extents.BottomLeft;
                }
                // Greedy nearest-neighbour order. With the tool at (0,0), an object whose nearer
                // end is at (3,4) is 5 away and one ending at (0,2) is 2 away, so the second is
                // taken first. The loop empties mos.
                while (mos.Count > 0) {
                    MultiObject mo = FindNextAndRemove(mos, mousetranspos);
                    currparttoattach = mo.Part.Data as EntityPart;
                    if (currparttoattach == null)
                    { // we have an external object! so we put the object in the partprep
                        // Objects that are not parts are flattened with tolerance 0.01 and copied
                        // into the void part, which has an identity matrix, so they keep their
                        // world position.
                        Region2d reg = mo.Part.Data.ToRegion(0.01);
                        foreach (Poly2d ply in reg)
                        {
                            if (ply.NodeCount == 0) continue;
                            // A one-node polyline becomes a PrepPoint, stored both as a
                            // zero-length two-node polyline and as an EntityPoint.
                            if (ply.NodeCount == 1)
                            {
                                PrepPoint newprep = new PrepPoint(newpartdef);
                                newprep.Attribute = attribute;
                                newprep.Pos = new Point2d(ply.Start);

                                Poly2d ptpoly = new Poly2d();
                                ptpoly.Add(ply.Start);
                                ptpoly.Add(ply.Start);
                                newpartdef.OtherObjects.Add(new PartPoly(ptpoly, null));
                                newpartdef.AttachedObjects.Add(new EntityPoint(new Point2d(ply.Start)));
                                markoperations.Add(newprep);
                            }
                            else
                            {
                                double startparam, paramlen;
                                // The world tool position and the world polyline are in the same
                                // frame here.
                                ComputeStartEndParam(mousetranspos, ply, out startparam, out paramlen);
                                // The tool moves to the end of the marked run. An open polyline
                                // walked backwards (start 1, length -1) is evaluated at 0, its
                                // first node.
                                mousetranspos = ply.Eval(startparam + paramlen);
                                newpartdef.OtherObjects.Add(new PartPoly(ply, null));
                                markoperations.Add(new PrepMark(newpartdef, attribute, startparam, paramlen, newpartdef.OtherObjects.Count - 1, CuttingSource.OtherObject, SpecialMarking));
                            }
                        }
                        continue;
                    }

                    if (mo.Source == CuttingSource.OtherObject)
                    {
                        double startparam, paramlen;
                        Poly2d ply = currparttoattach.Part.Part.OtherObjects[mo.Index].ToPoly();
                        // Moved to world coordinates so ComputeStartEndParam compares it with the
                        // world tool position and the next FindNextAndRemove call measures from a
                        // world point.
                        ply.Transform(currparttoattach.Matrix);
                        ComputeStartEndParam(mousetranspos, ply, out startparam, out paramlen);
                        mousetranspos = ply.Eval(startparam + paramlen);

                        PrepMark newprepmark;
                        if (connecttopart)
                        {
                            // The mark refers by mo.Index to the part's untransformed object; only
                            // the start and length come from the world copy.
                            newprepmark = new PrepMark(currparttoattach.Part.Part, attribute, startparam, paramlen, mo.Index, CuttingSource.OtherObject, SpecialMarking);
                            usedparts.Add(currparttoattach);
                        }
                        else
                        {
                            // The new part uses an identity matrix, so the copied polyline is
                            // taken in world coordinates.
                            newpartdef.OtherObjects.Add(new PartPoly(ply, null));
                            newprepmark = new PrepMark(newpartdef, attribute, startparam, paramlen, newpartdef.OtherObjects.Count - 1, CuttingSource.OtherObject, SpecialMarking);
                        }
                        markoperations.Add(newprepmark);
                    }
                    else if (mo.Source == CuttingSource.Contour)
                    {
                        double startparam, paramlen;
                        Poly2d ply = currparttoattach.Part.Part.Geometry[mo.Index].ToPoly();
                        // Same world transform as for other objects, for the same reason.
                        ply.Transform(currparttoattach.Matrix);
                        ComputeStartEndParam(mousetranspos, ply, out startparam, out paramlen);
                        mousetranspos = ply.Eval(startparam + paramlen);

                        PrepMark newprepmark;
                        if (connecttopart)
                        {
                            newprepmark = new PrepMark(currparttoattach.Part.Part, attribute, startparam, paramlen, mo.Index, CuttingSource.Contour, SpecialMarking);
                            usedparts.Add(currparttoattach);
                        }
                        else
                        {
                            // The world copy goes into Geometry, and the mark refers to it by its
                            // new last index.
                            newpartdef.Geometry.Add(new PartPoly(ply, null));
                            newprepmark = new PrepMark(newpartdef, attribute, startparam, paramlen, newpartdef.Geometry.Count - 1, CuttingSource.Contour, SpecialMarking);
                        }
                        markoperations.Add(newprepmark);
                    }
                    else if (mo.Source == CuttingSource.AttachedObject)
                    {
                        // Only texts and points yield operations here, and neither moves the tool
                        // position.
                        Entity enttxt = currparttoattach.Part.Part.AttachedObjects[mo.Index];
                        if (enttxt is EntityText)
                        {
                            PrepText newpreptext;
                            if (connecttopart)
                            {
                                // The text mark refers to the part's own attached object by its
                                // index.
                                newpreptext = new PrepText(currparttoattach.Part.Part, CuttingSource.AttachedObject, mo.Index, attribute, SpecialMarking);
                                usedparts.Add(currparttoattach);
                            }
                            else
                            {
                                EntityText txt = new EntityText(enttxt as EntityText);
                                // The text is copied and moved to world coordinates before being
                                // attached to the void part.
                                txt.Transform(currparttoattach.Matrix);
                                newpartdef.AttachedObjects.Add(txt);
                                newpreptext = new PrepText(newpartdef, CuttingSource.AttachedObject, newpartdef.AttachedObjects.Count - 1, attribute, SpecialMarking);
                            }
                            markoperations.Add(newpreptext);
                        }
                        else if (enttxt is EntityPoint)
                        {
                            PrepPoint newpreppoint;
                            if (connecttopart)
                            {
                                newpreppoint = new PrepPoint(currparttoattach.Part.Part);
                                newpreppoint.Pos = new Point2d((enttxt as EntityPoint).Point);
                                // Source and Index are set so that IsObjectUsedForAnything treats
                                // this point as used in later selections.
                                newpreppoint.Source = CuttingSource.AttachedObject;
                                newpreppoint.Index = mo.Index;
                                newpreppoint.Attribute = attribute;
                                usedparts.Add(currparttoattach);
                            }
                            else
                            {
                                // The point is copied and transformed to world coordinates, so it
                                // sits correctly in the identity-matrix void part.
                                EntityPoint ept = new EntityPoint(enttxt as EntityPoint);
                                ept.Transform(currparttoattach.Matrix);
                                newpartdef.AttachedObjects.Add(ept);
                                newpreppoint = new PrepPoint(newpartdef);
                                newpreppoint.Pos = new Point2d(ept.Point);
                                newpreppoint.Attribute = attribute;
                            }
                            markoperations.Add(newpreppoint);
                        }
                    }
                }

                // Insert operations
                List<Point2d> orderedpnts = new List<Point2d>();
                // No sort is needed: markoperations already follows the order in which
                // FindNextAndRemove took the objects.
                foreach (PrepBase prepbase in markoperations)
                {
                    Point2d pnt = prepbase.CutStart;
                    pnt.Tag = prepbase;
                    orderedpnts.Add(pnt);
                }

                // currparttoattach here is the part of the last object the while loop took, or
                // null if that object was not a part.
                if (connecttopart && currparttoattach != null)
                {
                    foreach (Point2d pnt in orderedpnts)
                        currparttoattach.Part.OperationsAdd(pnt.Tag as PrepBase);
                }

                // The void part enters the drawing only when it received copied polylines,
                // contours or attached objects.
                if (newpartdef.OtherObjects.Count > 0 || newpartdef.AttachedObjects.Count > 0 || newpartdef.Geometry.Count > 0)
                {

                    // The identity matrix leaves the world-coordinate copies where they were
                    // picked. Z is set to 1.
                    EntityPart newpart = new EntityPart(newpartdef, new Matrix2d());
                    newpart.Z = 1;
                    foreach (Point2d pnt in orderedpnts)
                        newpart.Part.OperationsAdd(pnt.Tag as PrepBase);
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                }
            }

            // Parts that received operations are uncached once each, then a single redraw follows.
            if (usedparts.Count != 0)
            {
                foreach (EntityPart part in usedparts) part.Part.Uncache();
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }

        /// <summary>
        /// Removes and returns the object whose nearer end, measured by WorldDistance, is closest
        /// to toolpos; on a tie the earlier object in the list wins. Returns null for an empty
        /// list, which the caller's loop never passes in. Because each call scans the whole
        /// remaining list, a batch of n objects costs about n²/2 distance checks.
        /// </summary>
        private MultiObject FindNextAndRemove(List<MultiObject> mos, Point2d toolpos) {
            if (mos.Count <= 0) return null;
            MultiObject nearest = mos[0];
            double mindis = WorldDistance(nearest, toolpos);
            for (int i = 1; i < mos.Count; i++) {
                double dis = WorldDistance(mos[i], toolpos);
                if (dis < mindis) {
                    mindis = dis;
                    nearest = mos[i];
                }
            }
            // Removing the object here is what lets the caller's while loop end.
            mos.Remove(nearest); 
            return nearest;
        }

        /// <summary>
        /// The distance from toolpos to the nearer end of the object, placed by its part's matrix.
        /// </summary>
        private static double WorldDistance(MultiObject mo, Point2d toolpos) {
            Poly2d ply = mo.GetPoly();
            // Objects that belong to a part are moved by the part's matrix; other objects are
            // measured as they are.
            if (mo.Part.Data is EntityPart) ply.Transform((mo.Part.Data as EntityPart).Matrix);
            // Either end counts, because ComputeStartEndParam may walk an open polyline backwards
            // from its end.
            return Math.Min(ply.Start.Distance(toolpos), ply.End.Distance(toolpos));
        }

        /// <summary>
        /// Marks one picked object at a time until selection ends. All world copies of this round
        /// go into one void part that is created up front and added to the drawing the first time
        /// something is put in it. The pick position from SelectSinglePartObject is in the picked
        /// part's own coordinates for a part pick and in world coordinates otherwise.
        /// </summary>
        private void CutSingle(Set<EntityPart> replacedparts, bool usecontours, bool connecttopart, string attribute, bool SpecialMarking)
        {
            PartPoly sel_contour, sel_otherobj;
            EntityText sel_text;
            EntityPoint sel_point;
            int index;
            LinkListNode<Entity> sel_part;
            Point2d transpos;
            Region2d extgeom;

            // The part starts with an identity matrix and Z set to 1, and stays out of the drawing
            // until its first use; added records whether it has been added.
            EntityPart newpart = new EntityPart(new PartDef(new Region2d(), ad.ajm.okp(), 1, 0, ContourFlags.None), new Matrix2d());
            newpart.Part.Part.VoidPart = true;
            newpart.Z = 1;
            bool added = false;


            // The loop ends when SelectSinglePartObject returns false, that is, when entity
            // selection does not return OK.
            while (SelectSinglePartObject(usecontours, true, true, true, out sel_contour, out sel_otherobj, out extgeom, out sel_text, out sel_point, out index, out sel_part, out transpos))
            {
                EntityPart currpart = sel_part.Data as EntityPart;
                if (currpart != null)
                {
                    // For a part pick exactly one of these outputs is set, so src names the
                    // collection and index is the position within it.
                    CuttingSource src = CuttingSource.None;
                    if (sel_contour != null) src = CuttingSource.Contour;
                    else if (sel_otherobj != null) src = CuttingSource.OtherObject;
                    else if (extgeom != null || sel_text != null || sel_point != null) src = CuttingSource.AttachedObject;

                    // An object that already has an operation is skipped silently, and the next
                    // pick starts.
                    if (IsObjectUsedForAnything(currpart.Part, src, index))
                        continue;
                }

                if (extgeom != null)
                {
                    bool changed = false;
                    foreach (Poly2d ply in extgeom)
                    {
                        // Polylines with more than one node that are longer than 0.001 get a mark,
                        // and one-node polylines become points; all others are skipped.
                        if (ply.NodeCount > 1 && ply.IsLongerThan(0.001))
                        {
                            double startparam, paramlen;
                            // transpos is a world position here, because picks of objects that are
                            // not parts are not transformed.
                            ComputeStartEndParam(transpos, ply, out startparam, out paramlen);

                            newpart.Part.Part.OtherObjects.Add(new PartPoly(ply, null));
                            newpart.Part.OperationsAdd(new PrepMark(newpart.Part.Part, attribute, startparam, paramlen, newpart.Part.Part.OtherObjects.Count - 1, CuttingSource.OtherObject, SpecialMarking));
                            changed = true;
                        }
                        else if (ply.NodeCount == 1)
                        {
                            // Unlike the batch path, the point is not stored as geometry in the
                            // void part; only the operation holds its position.
                            PrepPoint newprep = new PrepPoint(newpart.Part.Part);
                            newprep.Attribute = attribute;
                            newprep.Pos = new Point2d(ply.Start.x, ply.Start.y);
                            newpart.Part.OperationsAdd(newprep);
                            changed = true;
                        }
                    }
                    // The void part is added to the drawing once; later changes only redraw.
                    if (changed)
                    {
                        if (!added)
                        {
                            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
                            added = true;
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                }
                else
                {
                    currpart = sel_part.Data as EntityPart;
                    // With connecttopart the part is replaced by a copy with its own PartInstance,
                    // at most once per part in this command run.
                    if (connecttopart && !replacedparts.Contains(currpart))
                    {
                        EntityPart newpart1 = new EntityPart(currpart);
                        newpart1.Part = new PartInstance(currpart.Part);
                        CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, sel_part, newpart1);
                        replacedparts.Add(newpart1);
                        currpart = newpart1;
                    }

                    if (sel_contour != null)
                    {
                        double startparam, paramlen;
                        // Read from the part's own definition in local coordinates, which matches
                        // transpos, since SelectSinglePartObject moved the pick into the part's
                        // coordinates.
                        Poly2d ply = currpart.Part.Part.Geometry[index].ToPoly();
                        ComputeStartEndParam(transpos, ply, out startparam, out paramlen);

                        if (connecttopart)
                        {
                            PrepMark newprepmark = new PrepMark(currpart.Part.Part, attribute, startparam, paramlen, index, CuttingSource.Contour, SpecialMarking);
                            // A non-negative result from RemovePrep is used as the position for
                            // the new mark, so it takes the removed operation's place in the
                            // sequence; a negative result means the mark is appended.
                            int alreadyindex = currpart.Part.RemovePrep(CuttingSource.Contour, index, null);
                            if (alreadyindex < 0) currpart.Part.OperationsAdd(newprepmark);
                            else currpart.Part.OperationsInsert(alreadyindex, newprepmark);
                        }
                        else
                        {
                            // The start and length were computed before the transform and are kept
                            // for the world copy.
                            ply.Transform(currpart.Matrix);
                            newpart.Part.Part.Geometry.Add(new PartPoly(ply, null));
                            newpart.Part.OperationsAdd(new PrepMark(newpart.Part.Part, attribute, startparam, paramlen, newpart.Part.Part.Geometry.Count - 1, CuttingSource.Contour, SpecialMarking));
                            if (!added)
                            {
                                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
                                added = true;
                            }
                        }

                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                    else if (sel_otherobj != null)
                    {
                        double startparam, paramlen;
                        Poly2d ply = currpart.Part.Part.OtherObjects[index].ToPoly();
                        ComputeStartEndParam(transpos, ply, out startparam, out paramlen);
                        if (connecttopart)
                        {
                            PrepMark newprepmark = new PrepMark(currpart.Part.Part, attribute, startparam, paramlen, index, CuttingSource.OtherObject, SpecialMarking);
                            int alreadyindex = currpart.Part.RemovePrep(CuttingSource.OtherObject, index, null);
                            if (alreadyindex < 0) currpart.Part.OperationsAdd(newprepmark);
                            else currpart.Part.OperationsInsert(alreadyindex, newprepmark);
                            // The instance is uncached after its operations change.
                            currpart.Part.Uncache();
                        }
                        else
                        {
                            ply.Transform(currpart.Matrix);
                            newpart.Part.Part.OtherObjects.Add(new PartPoly(ply, null));
                            newpart.Part.OperationsAdd(new PrepMark(newpart.Part.Part, attribute, startparam, paramlen, newpart.Part.Part.OtherObjects.Count - 1, CuttingSource.OtherObject, SpecialMarking));
                            if (!added)
                            {
                                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
                                added = true;
                            }
                            // The void part is uncached after receiving a new object and
                            // operation.
                            newpart.Part.Uncache();
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                    else if (sel_text != null)
                    {
                        if (connecttopart)
                        {
                            PrepText newpreptext = new PrepText(currpart.Part.Part, CuttingSource.AttachedObject, index, attribute, SpecialMarking);
                            int alreadyindex = currpart.Part.RemovePrep(CuttingSource.AttachedObject, index, null);
                            if (alreadyindex < 0) currpart.Part.OperationsAdd(newpreptext);
                            else currpart.Part.OperationsInsert(alreadyindex, newpreptext);
                            currpart.Part.Uncache();
                        }
                        else
                        {
                            // The text is copied from the part, moved to world coordinates, and
                            // attached to the void part.
                            EntityText txt = new EntityText(currpart.Part.Part.AttachedObjects[index] as EntityText);
                            txt.Transform(currpart.Matrix);
                            newpart.Part.Part.AttachedObjects.Add(txt);
                            PrepText newtext = new PrepText(newpart.Part.Part, CuttingSource.AttachedObject, newpart.Part.Part.AttachedObjects.Count - 1, attribute, SpecialMarking);
                            newpart.Part.OperationsAdd(newtext);

                            if (!added)
                            {
                                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
                                added = true;
                            }
                            else newpart.Part.Uncache();
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                    else if (sel_point != null)
                    {
                        if (connecttopart)
                        {
                            PrepPoint newprep = new PrepPoint(currpart.Part.Part);
                            newprep.Attribute = attribute;
                            newprep.Pos = new Point2d(sel_point.Point);
                            // Source and Index let IsObjectUsedForAnything find this point on
                            // later picks.
                            newprep.Source = CuttingSource.AttachedObject;
                            newprep.Index = index;

                            int alreadyindex = currpart.Part.RemovePrep(CuttingSource.AttachedObject, index, null);
                            if (alreadyindex < 0) currpart.Part.OperationsAdd(newprep);
                            else currpart.Part.OperationsInsert(alreadyindex, newprep);
                        }
                        else
                        {
                            // The point is copied and moved to world coordinates for the
                            // identity-matrix void part.
                            EntityPoint ept = new EntityPoint(currpart.Part.Part.AttachedObjects[index] as EntityPoint);
                            ept.Transform(currpart.Matrix);
                            newpart.Part.Part.AttachedObjects.Add(ept);
                            PrepPoint newprep = new PrepPoint(newpart.Part.Part);
                            newprep.Attribute = attribute;
                            newprep.Pos = new Point2d(ept.Point);
                            newpart.Part.OperationsAdd(newprep);

                            if (!added)
                            {
                                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
                                added = true;
                            }
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses where marking starts and its signed extent, treating polyline parameters as
        /// running from 0 to 1. A polyline without edges gets start 0 and length 1. A closed
        /// polyline starts at the parameter of the point closest to the pick and runs one full
        /// loop. An open one starts at its nearer end: closest parameter 0.8 gives start 1 and
        /// length -1, walking backwards; 0.3, and exactly 0.5, give start 0 and length 1.
        /// </summary>
        private static void ComputeStartEndParam(Point2d transpickpos, Poly2d ply, out double startparam, out double paramlen)
        {
            if (ply.EdgeCount < 1)
            {
                startparam = 0;
                paramlen = 1;
            }
            else
            {
                // transpickpos must be in the same coordinates as ply for the closest point to be
                // meaningful.
                double param = ply.Param(ply.ClosestPoint(transpickpos));
                if (ply.Closed)
                {
                    startparam = param;
                    paramlen = 1;
                }
                else
                {
                    if (param > 0.5)
                    {
                        startparam = 1;
                        paramlen = -1;
                    }
                    else
                    {
                        startparam = 0;
                        paramlen = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for picks until one hits an object of a part or, when external is set, any entity
        /// that is not a part. Returns false with the outputs reset when entity selection is not
        /// OK. For part picks it tests other objects (skipping inkjet ones), then contours, then
        /// attached texts and points, and the first hit wins. For other picks index stays -1, and
        /// only externgeom and a world transpickpos are set.
        /// </summary>
        private bool SelectSinglePartObject(bool contours, bool otherobjects, bool texts, bool external, out PartPoly contour, out PartPoly otherobj, out Region2d externgeom, out EntityText text, out EntityPoint point, out int index, out LinkListNode<Entity> selectedpart, out Point2d transpickpos)
        {
            // i stays negative until an object is hit and is the loop condition; a part pick that
            // hits nothing leads to another pick.
            int i = -1;

            contour = null;
            otherobj = null;
            text = null;
            point = null;
            index = -1;
            transpickpos = null;
            selectedpart = null;
            externgeom = null;

            while (i < 0) {
                InputResult res = CoreAPI.SelectEntity(out selectedpart, LTF.SelectObject);
                if (res != InputResult.OK) {
                    // Only Cancel sets close_command. Any other non-OK result just ends
                    // CutSingle's loop, and Execute reopens the dialog.
                    close_command = (res == InputResult.Cancel);
                    return false;
                }

                CoreAPI.EchoLine(ad.ajm.dkb());

                Point2d transpickpos1 = CoreAPI.CursorWorldPosition;
                // A new point is built from the cursor position before it is transformed below.
                transpickpos = new Point2d(transpickpos1);

                // When external is false, a pick of something that is not a part is ignored and
                // selection repeats.
                if (!(selectedpart.Data is EntityPart)) {
                    if (!external) continue;
                    externgeom = selectedpart.Data.ToRegion();
                    break;
                }

                EntityPart sel_part = selectedpart.Data as EntityPart;
                // The world pick box and pick point are moved into the part's coordinates with the
                // inverse matrix, so they compare with the part's untransformed objects.
                Poly2d worldpickbox = DirectDrawUtil.GetWorldPickBox(CoreAPI.CurrentDrawing).ToPoly();
                int j = 0;
                
                worldpickbox.Transform(sel_part.Matrix.Inverse);
                transpickpos.Transform(sel_part.Matrix.Inverse);

                if (otherobjects)
                {
                    for (int o = 0; o < sel_part.Part.Part.OtherObjects.Count; o++)
                    {
                        PartPoly pp = sel_part.Part.Part.OtherObjects[o];
                        // Inkjet other objects cannot be picked here.
                        if (pp.IsInkjet)
                            continue;
                        Poly2d otherobjpoly = pp.ToPoly();
                        // A hit is any intersection between the pick box outline and the object's
                        // polyline.
                        if (Intersect2d.PolyPoly(worldpickbox, otherobjpoly).Count > 0)
                        {
                            otherobj = pp;
                            i = o;
                            break;
                        }
                        j++;
                    }
                }

                // j is reset so the index counts within the collection being searched.
                j = 0;
                if (i < 0 && contours)
                {
                    foreach (PartPoly poly in sel_part.Part.Part.Geometry)
                    {
                        Poly2d otherobjpoly = poly.ToPoly();
                        if (Intersect2d.PolyPoly(worldpickbox, otherobjpoly).Count > 0)
                        {
                            contour = poly;
                            i = j;
                            break;
                        }
                        j++;
                    }
                }

                j = 0;
                // j counts every attached object, including ones that are neither text nor point,
                // so it stays the position in AttachedObjects.
                if (i < 0 && texts) {
                    foreach (Entity att in sel_part.Part.Part.AttachedObjects) {
                        if (att is EntityText) {
                            EntityText txt = att as EntityText;
                            Region2d txtworldpoly = txt.ToRegion();
                            List<Point2d> intr = new List<Point2d>();
                            // A text is hit when its region intersects the pick box.
                            if (Intersect2d.RegionPoly(txtworldpoly, worldpickbox, intr) > 0) {
                                text = txt;
                                i = j;
                                break;
                            }
                        }
                        if (att is EntityPoint) {
                            EntityPoint pt = att as EntityPoint;
                            // A point is hit when it lies inside the pick box.
                            if (worldpickbox.Contains(pt.Point)) {
                                point = pt;
                                i = j;
                                break;
                            }
                        }
                        j++;
                    }
                }
            }

            // For a pick of something that is not a part, i is still -1 here.
            index = i;
            return true;
        }
    }
}
