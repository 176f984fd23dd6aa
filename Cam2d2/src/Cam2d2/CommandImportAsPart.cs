/*
 * Imports one or more files into the current drawing and turns each file's new geometry into parts
 * named after that file. Before each insert it records every existing model-space node, so only
 * nodes added by that insert are considered afterwards. From those it takes arcs, circles,
 * polylines, lines, ellipses and splines on visible, unlocked layers, joins them into outlines and
 * creates parts automatically. Execute gets the file list from an open-file dialog as one
 * '|'-separated string. Apply can also be called directly with paths.
 */
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.IO;

namespace Cam2d2
{
    public class CommandImportAsPart : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Import;
            unique_id = STR.cut2_import_unique_id;
            CommandCustom.Add(unique_id, false);
        }

        public void Execute()
        {
            CoreAPI.GetDrawingOrExcept();

            string strs;
            if (CoreAPI.SelectOpenFileName(out strs, false, true, null,null))
                Apply(strs.Split(new char[] { '|' }));
        }

        public static void Apply(string[] files)
        {
            if (CoreAPI.clu(STR.General_NoDrawingOpen) == false)
                return;
            Material2 mat;
            Machine2 mac;
            if (CamAPI.GetMatMac(out mat,out mac) == false)
                return;
            CoreAPI.GetDrawingOrExcept();
            foreach (string s in files)
            {
                CoreAPI.WriteLine(Constant.DOUBLE_QUOTE_STRING + s + Constant.DOUBLE_QUOTE_STRING);
                Set<LinkListNode<Entity>> ents = new Set<LinkListNode<Entity>>();
                // This snapshot of the current nodes is what separates the geometry from this file
                // from everything already in the drawing.
                CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (LinkListNode<Entity> node)=>{ents.Add(node);});
                
                // A failed insert stops the remaining files as well, and Done is still echoed
                // afterwards.
                if (CoreAPI.InsertFile(s, System.Guid.NewGuid().ToString(), null, true, true, true, true) == false)
                    break;

                List<Entity> objs = new List<Entity>();
                List<LinkListNode<Entity>> todel = new List<LinkListNode<Entity>>();
                CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (LinkListNode<Entity> ient) =>
                 {
                     if (ient.Data.Layer != null)
                     {
                         if (ient.Data.Layer.Data.Visible == false || ient.Data.Layer.Data.Locked)
                             return;
                     }
                     if (ents.Contains(ient))
                         return;
                     Entity ent = ient.Data;
                     if (ent is DALVEREX.DORROTRA.CAD.EntityArc|| ent is DALVEREX.DORROTRA.CAD.EntityCircle || ent is DALVEREX.DORROTRA.CAD.EntityPoly || ent is DALVEREX.DORROTRA.CAD.EntityLine
                         || ent is DALVEREX.DORROTRA.CAD.EntityEllipse || ent is DALVEREX.DORROTRA.CAD.EntitySpline)
                     {
                         objs.Add(ent);
                         todel.Add(ient);
                     }
                 });
                CommandCreatePart.JoinEntities je = new CommandCreatePart.JoinEntities();
                // The join fills this set, but the code does not read it afterwards; erasure uses
                // every collected entity in todel.
                Set<Entity> unjoined = new Set<Entity>();
                Region2d nest = je.Compute(objs, unjoined);
                // If nothing could be joined into outlines, the imported geometry stays in the
                // drawing as it is.
                if (nest.Count > 0)
                {
                    // Parts are named after the file without folder or extension, so
                    // "parts/flange.dxf" gives "flange".
                    if (CamAPI.CreatePartAuto(nest, Path.GetFileNameWithoutExtension(s)).Count > 0)
                    {
                        // The imported entities are erased only when at least one part was
                        // created.
                        CoreAPI.CurrentDrawing.EraseEntities(todel);
                    }
                }
                // The view is redrawn after each file, so progress shows while the remaining files
                // are imported.
                CoreAPI.Redraw();
            }
            CoreAPI.EchoLine(LTF.Done);
        }

    }
}
