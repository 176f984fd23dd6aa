/*
 * Moves a selected set of entities so that one picked point and direction lands on a second picked
 * point and direction. The user picks the entities, a source point and vector, then a target point
 * and vector. Each point and vector pair becomes a plane, and an Align3D built from the two planes
 * is applied through BevAPI, after which the rapids are refreshed.
 */
using System;
using System.Collections.Generic;
using DALVEREX;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandAlignAxis
    {
        [Command("AlignAxis")]
        public static void AlignAxis()
        {
            BevAPI.SetCommand(LTF.AlignAxis);
            bool visiblegrid = BevAPI.MainForm.VisibleGrid;
            // Any exception from the prompts or the transform is swallowed, so the command ends
            // silently.
            try
            {
                List<Entity> ents = BevAPI.SelectEntitites(LTF.SelectObjects);
                Point3D pt1 = BevAPI.GetPoint(ad.ajm.wka());
                Vector3D vec1 = BevAPI.SelectVector(ad.ajm.wkb(), Vector3D.AxisZ);
                Point3D pt2 = BevAPI.GetPoint(ad.ajm.wkc());
                Vector3D vec2 = BevAPI.SelectVector(ad.ajm.wkd(), Vector3D.AxisZ);

                Plane pn1 = new Plane(pt1, vec1);
                Plane pn2 = new Plane(pt2, vec2);
                vec1.Normalize();
                vec2.Normalize();
                // A negative dot product means the two normalized directions are more than 90
                // degrees apart, and in that case the target plane's Z axis is negated before the
                // alignment is built.
                if (Vector3D.Dot(vec1, vec2) < 0)
                {
                    pn2.AxisZ.Negate();
                }
                BevAPI.Transform(new Align3D(pn1, pn2), ents); 
                BevAPI.UpdateRapids();
            }
            catch { }

        }
    }
}
