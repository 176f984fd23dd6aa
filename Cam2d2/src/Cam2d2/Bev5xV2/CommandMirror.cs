/*
 * Mirrors copies of the selected entities about a picked plane and leaves the originals in place.
 * Rapids and fixtures are dropped from the selection. Mirrored tool paths are replaced by
 * recalculated master paths with their kerf side swapped, and the rapids are refreshed. If
 * anything throws, all copies are removed again.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using plue = devDept.Geometry;
using devDept.Eyeshot;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandMirror
    {
        [Command("Mirror")]
        public static void Mirror()
        {
            BevAPI.SetCommand(LTF.Mirror);
            List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectObjects);
            List<Entity> ents2 = new List<Entity>();

            foreach (Entity ent in ents)
            {
                if (ent is EntityRapid || ent is EntityFixture)
                    ent.Selected = false;
                else
                    ents2.Add(ent);
            }

            plue.Plane plane = BevAPI.SelectPlane(true);
            BevAPI.ClearSelection();
            // The copies are added to the viewport before they are transformed, which is why the
            // catch block has to remove them.
            List<Entity> ents3 = BevAPI.Copy(ents2);

            foreach(Entity ent in ents3)
            {
                BevAPI.Viewport.Add(ent,false);
            }

            try
            {

                Transformation mirrorMatrix = new Transformation();
                mirrorMatrix.Mirror(plane);

                List<Entity> ents4 = new List<Entity>();
                List<Entity> ents5 = new List<Entity>();
                foreach (Entity ent in ents3)
                {
                    ent.TransformBy(mirrorMatrix);

                    if (ent is EntityToolPath)
                    {
                        EntityToolPath etp = EntityToolPath.ConvertToMaster(ent as EntityToolPath);
                        
                        // A reflection reverses orientation, so a path offset to one side ends up
                        // offset to the other; swapping the kerf side matches the mirrored
                        // geometry.
                        if (etp.Settings.Kerf == KerfType.Left)
                        {
                            etp.Settings.Kerf = KerfType.Right;
                        }
                        else if (etp.Settings.Kerf == KerfType.Right)
                        {
                            etp.Settings.Kerf = KerfType.Left;
                        }
                        
                        // The result is a standalone master path; the transformed copy it came
                        // from is kept in ents5 so it can be removed.
                        etp.Slave = false;
                        ents4.Add(etp);
                        ents5.Add(ent);
                    }
                }
                
                if(ents4.Count>0)
                {
                    foreach (Entity ent in ents5)
                    {
                        BevAPI.Viewport.Remove(ent);
                    }

                    foreach (Entity ent in ents4)
                    {
                        EntityToolPath etp = ent as EntityToolPath;
                        etp.Recalculate();
                        BevAPI.Viewport.Add(ent,false);
                    }

                    BevAPI.UpdateRapids();
                }
            }
            catch
            {
                foreach (Entity ent in ents3)
                {
                    BevAPI.Viewport.Remove(ent);
                }
            }
            BevAPI.Viewport.Entities.Regen();
            BevAPI.Viewport.Invalidate();
        }
    }
}
