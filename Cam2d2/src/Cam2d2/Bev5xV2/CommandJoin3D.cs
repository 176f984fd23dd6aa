/*
 * Joins the selected curves into composite curves within a user-given gap tolerance (default
 * 0.01), then replaces the selection with the joined results, drawn in red.
 */
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandJoin3D
    {
        [Command("Join3D")]
        public static void Apply()
        {
            BevAPI.SetCommand(LTF.Join);
            double accept = BevAPI.GetDist(LTF.Accuracy, null, 0.01);
            List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectCurves, (ent => ent is ICurve), false);
            List<ICurve> curves = new List<ICurve>();
            foreach (Entity ent in ents)
            {
                curves.Add(ent as ICurve);
            }
            List<CompositeCurve> joinedCurves = BevAPI.JoinCurves(curves, accept);
            // Every selected curve is removed, and only the composite curves returned by
            // JoinCurves are added back.
            foreach (Entity ent in ents)
            {
                BevAPI.Viewport.Remove(ent);
            }
            foreach (CompositeCurve compCurve in joinedCurves)
            {
                BevAPI.Viewport.Add(compCurve, Color.Red, false);
            }
        }
    }
}
