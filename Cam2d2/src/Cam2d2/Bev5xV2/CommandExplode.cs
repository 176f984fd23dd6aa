/*
 * Two editing commands. Explode replaces selected Breps by their separate surfaces and selected
 * Hatches by the entities their Explode returns. FixTopology hands the whole job to BevAPI and
 * then redraws.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandExplode
    {
        [Command("Explode")]
        public static void Explode()
        {
            BevAPI.SetCommand(LTF.Explode);
            List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectObjects, (ent => ent is Brep || ent is Hatch), false);
            
            List<Entity> newEnts = new List<Entity>();
            
            foreach (Entity ent in ents)
            {
                if (ent is Brep)
                {
                    Surface[] surfs = (ent as Brep).ConvertToSurfaces(0);

                    foreach (Surface surf in surfs)
                    {
                        newEnts.Add(surf);
                    }
                }
                else
                {
                    newEnts.AddRange((ent as Hatch).Explode());
                }
            }

            // Originals are removed only after every conversion has run, so a conversion that
            // throws leaves the drawing unchanged.
            foreach (Entity ent in ents)
            {
                BevAPI.Viewport.Remove(ent);
            }
            
            foreach (var ent in newEnts)
            {
                // Lines and points are added with the default color; everything else, surfaces
                // included, gets the surface color.
                if (ent is Line || ent is devDept.Eyeshot.Entities.Point)
                {
                    BevAPI.Viewport.Add(ent, false);
                }
                else
                {
                    BevAPI.Viewport.Add(ent,BevAPI.MainForm.GetSurfaceColor(),false);
                }
            }

            BevAPI.Invalidate();
        }
        [Command("FixTopology")]
        public static void FixTopology()
        {
            BevAPI.SetCommand(LTF.FixTopology);

            BevAPI.FixTopology();
            BevAPI.Invalidate();
        }
    }
}
