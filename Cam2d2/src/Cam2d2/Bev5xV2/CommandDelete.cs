/*
 * Runs the Delete command. It asks the user to pick entities and removes each one from the
 * viewport. Only when at least one entity was picked does it then refresh rapids and master/slave
 * links.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Cam2d2.Bev5xV2;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using DALVEREX.Genamo;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandDelete
    {
        [Command("Delete")]
        public static void Delete()
        {
            BevAPI.SetCommand(LTF.Delete);
            List<Entity> selents = BevAPI.SelectEntitites(LTF.SelectObjects);
            if (selents.Count > 0)
            {
                foreach (Entity ent in selents)
                {
                    BevAPI.Viewport.Remove(ent);
                }
                // The refresh runs after all removals, so rapids and master/slave links are
                // rebuilt once from the reduced entity set.
                BevAPI.UpdateRapids();
                BevAPI.UpdateMasterSlaves();
            }
        }
    }
}
