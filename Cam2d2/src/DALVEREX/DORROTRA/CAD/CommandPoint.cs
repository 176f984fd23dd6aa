/*
 * Adds point entities at picked positions, repeating until point input returns anything other than
 * OK.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandPoint : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Point;
            unique_id = "943a";
        }

        public void Execute()
        {
            Drawing drawingOrExcept = CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            Point2d point2d;
            while (CoreAPI.GetPoint(out point2d, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                CadAPI.AddPoint(point2d, CadColor.CurrentColor);
                // Stores each added point as the drawing's LastPoint variable.
                drawingOrExcept.Variables.LastPoint = point2d;
            }
        }
    }
}
