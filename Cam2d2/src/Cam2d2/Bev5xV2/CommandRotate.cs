/*
 * Asks the user for objects and a rotation axis, then hands both to an EventRotate that runs the
 * rotation. When a sketch plane is active, the axis is built from a picked base point along the
 * plane normal; otherwise the user picks the axis directly.
 */
using System.Collections.Generic;

using DALVEREX.DORROTRA;
using devDept.Eyeshot;
using Point3d = devDept.Geometry.Point3D;
using devDept.Eyeshot.Entities;
using Plane = devDept.Geometry.Plane;
using System.Windows.Forms;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandRotate
    {
        [Command("Rotate")]
        public static void Rotate()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Rotate);
            List<Entity> ents = BevAPI.SelectEntitites(DALVEREX.DORROTRA.LTF.SelectObjects);
            
            Line axis = null;
            if (BevAPI.Viewport.SketchPlane != null)
            {
                Point3d p = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyBasePoint, null, null, 
                    GetPointAccept.None, true);
                axis = new Line(p, p + BevAPI.Viewport.SketchPlane.AxisZ);
            }
            else
            {
                axis = BevAPI.GetAxis(DALVEREX.DORROTRA.LTF.SelectAxis);
            }

            // A null axis means the user cancelled, so the command ends without a message.
            if (axis == null) return;

            // A zero-length axis has no direction to rotate about, so the user is told and the
            // command ends.
            if (axis.Length() <= 0)
            {
                MessageBox.Show(DALVEREX.DORROTRA.LTF.ZeroAxis);
                return;
            }
                
           
            EventRotate eventRotate = new EventRotate(DALVEREX.DORROTRA.LTF.Rotate, ents, axis);

            eventRotate.Run();
        }
    }
}
