/*
 * One-step command that turns loose drawing geometry into parts and, when the fast-mode setting is
 * on, straight into a processed cut order. It takes selected arcs, circles, polylines, lines,
 * ellipses and splines on visible, unlocked layers. When none of these are selected, it takes
 * every such entity instead. It joins them into outlines and creates parts using the cutting and
 * piercing qualities read from the user configuration. CommandOption edits the same fast-mode key
 * that Execute reads, so the two must use the same group and key.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Collections.Generic;

namespace Cam2d2
{
    class CommandFastForward : IUserCommand, IUserCommandOption
    {

        /// <summary>
        /// The flag is read with a default of true and written back, so the setting is stored
        /// before the edit form for the group is opened.
        /// </summary>
        public void CommandOption()
        {
            using (UserConfig u = new UserConfig(STR.cut2_group, false, false))
            {
                bool do_nest = u.Bool(STR.cut2_fast_mode2, true);
                u[STR.cut2_fast_mode2] = do_nest;
            }
            UserConfigEditForm.Apply(STR.cut2_group);
        }

        public void Execute()
        {
            if (CoreAPI.clu(STR.General_NoDrawingOpen) == false)
                return;
            Material2 selectedMaterial;
            Machine2 selectedMachine;
            if (CamAPI.GetMatMac(out selectedMaterial, out selectedMachine) == false)
                return;

            // Fast mode defaults to on when the setting has never been stored.
            bool do_nest = true;
            using (UserConfig u = new UserConfig(STR.cut2_group, false, false))
            {
                do_nest = u.Bool(STR.cut2_fast_mode2, true);
            }
            List<Entity> objs = new List<Entity>();
            List<LinkListNode<Entity>> todel = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities((LinkListNode<Entity> ient) =>
             {
                 // Entities with no layer are not filtered by layer state.
                 if (ient.Data.Layer != null)
                 {
                     if (ient.Data.Layer.Data.Visible == false || ient.Data.Layer.Data.Locked)
                         return;
                 }
                 Entity ent = ient.Data;
                 if (ent.Selected)
                 {
                     if (ent is DALVEREX.DORROTRA.CAD.EntityArc || ent is DALVEREX.DORROTRA.CAD.EntityCircle || ent is DALVEREX.DORROTRA.CAD.EntityPoly || ent is DALVEREX.DORROTRA.CAD.EntityLine
                         || ent is DALVEREX.DORROTRA.CAD.EntityEllipse || ent is DALVEREX.DORROTRA.CAD.EntitySpline)
                     {
                         objs.Add(ent);
                         todel.Add(ient);
                     }
                 }
             });
            // Falling back to all eligible entities means an empty selection processes the whole
            // visible, unlocked drawing.
            if (objs.Count <= 0)
            {
                CoreAPI.TraverseEntities((LinkListNode<Entity> ient) =>
                 {
                     if (ient.Data.Layer != null)
                     {
                         if (ient.Data.Layer.Data.Visible == false || ient.Data.Layer.Data.Locked)
                             return;
                     }
                     Entity ent = ient.Data;
                     if (ent is DALVEREX.DORROTRA.CAD.EntityArc || ent is DALVEREX.DORROTRA.CAD.EntityCircle || ent is DALVEREX.DORROTRA.CAD.EntityPoly || ent is DALVEREX.DORROTRA.CAD.EntityLine
                         || ent is DALVEREX.DORROTRA.CAD.EntityEllipse || ent is DALVEREX.DORROTRA.CAD.EntitySpline)
                     {
                         objs.Add(ent);
                         todel.Add(ient);
                     }
                 });
            }
            CommandCreatePart.JoinEntities je = new CommandCreatePart.JoinEntities();
            // The join puts the entities it closed into outlines into this set; only they are
            // erased below, the others are left in the drawing.
            Set<Entity> joined = new Set<Entity>();
            Region2d nest = je.Compute(objs, joined);

            string partname = CamAPI.SystemVariables.DefaultPartName;
            int ptcnt = 1;
            System.DateTime dt = System.DateTime.Now;
            string customer = CamAPI.SystemVariables.DefaultCustomerName;

            int cuttingQuality, cuttingPiercing, scribingPiercing;
            using (UserConfig u = new UserConfig(STR.cut2_group, false, false))
            {
                // Each quality defaults to 2 when unset and is cast to Quality when the parts are
                // created.
                cuttingQuality = u.Int(STR.cut2_fast_cutting_quality, 2);
                cuttingPiercing = u.Int(STR.cut2_fast_cutting_piercing, 2);
                scribingPiercing = u.Int(STR.cut2_fast_scribing_piercing, 2);
            }

            bool optimize = true;
            bool curvefitting = CamAPI.SystemVariables.CurveFit;
            List<LinkListNode<Entity>> entlist = CreatePartForm.Apply(partname, nest, false, selectedMachine, 
                ptcnt, 
                optimize, customer, dt, curvefitting, null,
                (Quality)cuttingQuality,
                (Quality)cuttingPiercing,
                (Quality)scribingPiercing, false, true, false//bool addtokeep, bool delold, bool closecut
                );
            // Source entities are erased only when part creation returned entities, so a failed
            // creation leaves the drawing unchanged.
            if (entlist.Count > 0)
            {
                CoreAPI.CurrentDrawing.EraseEntities(todel.FindAll(n => joined.Contains(n.Data)));
                // With fast mode off the command ends after the parts are created.
                if (do_nest)
                {
                    LinkListNode<Entity> cutorder_ent =
                        CommandCutorder.CreateCutorder(entlist);
                    // Processing runs only when the cut order step returned an EntityCutOrder.
                    if (cutorder_ent != null && cutorder_ent.Data is EntityCutOrder)
                    {
                        CommandProcess2 cp = new CommandProcess2();
                        cp.Apply(cutorder_ent.Data as EntityCutOrder, null, null, true);
                    }
                }
            }
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Process;
            unique_id = STR.cut2_fast_unique_id;
        }
    }
}
