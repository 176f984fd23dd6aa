/*
 * Reports the coordinates of a point the user picks, formatted for the current drawing, in the
 * info area; a null pick does nothing.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
namespace Cam2d2.Bev5xV2
{
    class CommandIDInfo
    {
        [Command("Id")]
        public static void Id()
        {
            BevAPI.SetCommand(LTF.Id);
            devDept.Geometry.Point3D selPt = BevAPI.GetPoint(LTF.SpecifyPoint);
            if (selPt != null)
            {
                BevAPI.SetInfo(DALVEREX.DORROTRA.Format.PointToString(CoreAPI.CurrentDrawing, new Point3d(selPt.X, selPt.Y, selPt.Z), false));
            }
        }
    }
}
