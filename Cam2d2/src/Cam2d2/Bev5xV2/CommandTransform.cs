/*
 * Scales every object about the origin by one factor that the user types in, starting from a
 * default of 1.
 */
using DALVEREX.DORROTRA;
using devDept.Geometry;
using ad;

namespace Cam2d2.Bev5xV2
{

    internal class CommandTransform
    {
        [Command("Scale")]
        public static void UniformScale()
        {
            BevAPI.SetCommand(LTF.Scale);
            double scale = 1;
            // Only an OK result applies the factor; with 2, a point at (3,1,0) moves to (6,2,0).
            if (CoreAPI.GetDouble(ref scale, LTF.Scale, 0.01, null, ajm.dkb()) == InputResult.OK)
            {
                devDept.Geometry.Transformation t = new devDept.Geometry.Transformation();
                t.Scaling(scale, scale, scale);
                BevAPI.TransformAll(t);
            }
        }
    }
    
}
