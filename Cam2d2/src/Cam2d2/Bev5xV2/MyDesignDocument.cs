/*
 * Scales the base document's visual refinement deviation by a selectable accuracy level; higher
 * levels return smaller deviations.
 */
using devDept.Eyeshot;
using DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public class MyDesignDocument : DesignDocument
    {
        /// <summary>
        /// 0 keeps the base deviation, 1 halves it, and any other value, including negatives,
        /// multiplies it by 0.2.
        /// </summary>
        public int DisplayAccuracy = 0;

        public override double GetVisualRefinementDeviation()
        {
            if (DisplayAccuracy==0)
            {
                return base.GetVisualRefinementDeviation();
            }
            else if (DisplayAccuracy==1)
            {
                return base.GetVisualRefinementDeviation() * 0.5;
            }
            else
            {
                return base.GetVisualRefinementDeviation() * 0.2;
            }
        }
    }
}
