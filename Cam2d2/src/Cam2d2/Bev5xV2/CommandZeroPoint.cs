/*
 * Commands that set the viewport's zero point and probe point by picking a point. Each command
 * first seeds GetPoint.LastPoint with a copy of the current point, so the Lastpoint accept mode
 * can offer it. When a probe point exists, the probe command also offers a delete option that
 * clears it instead of moving it.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    internal class CommandZeroPoint
    {
        [Command("ZeroPoint")]
        public static void ZeroPoint()
        {
            BevAPI.SetCommand(LTF.ZeroPoint);
            // The result of the pick replaces the zero point directly.
            GetPoint.LastPoint = (Point3D)BevAPI.Viewport.ZeroPoint.Clone();
            BevAPI.Viewport.ZeroPoint = BevAPI.GetPoint(LTF.SpecifyZeroPoint, null, null, GetPointAccept.Lastpoint, true, ad.ajm.dkb());
        }
        [Command("ProbePoint")]
        public static void ProbePoint()
        {
            BevAPI.SetCommand(LTF.ProbePoint);
            // Only an existing probe point gets the delete option and a seeded LastPoint; without
            // one, a plain pick is made.
            if (BevAPI.Viewport.ProbePoint != null)
            {
                GetPoint.LastPoint = (Point3D)BevAPI.Viewport.ProbePoint.Clone();
                EventOption selected;
                EventOption o1 = new EventOption(ad.ajm.joi(), LTF.Delete, new ShortKey(ad.ajm.fgg()), true, true, false, null, true);
                var o = BevAPI.GetPoint(LTF.SpecifyProbePoint, out selected, null, null, BevAPI.ConvertToList(o1), GetPointAccept.Lastpoint, true, ad.ajm.dkb());
                // selected is compared by reference with o1, so only this option instance counts
                // as the delete choice.
                if (selected == o1)
                {                    
                    BevAPI.Viewport.ProbePoint = null;
                }
                else
                {
                    BevAPI.Viewport.ProbePoint = o;
                }
            }
            else
            {
                BevAPI.Viewport.ProbePoint = BevAPI.GetPoint(LTF.SpecifyProbePoint, null, null, GetPointAccept.Lastpoint, true, ad.ajm.dkb());
            }
        }
    }

}
