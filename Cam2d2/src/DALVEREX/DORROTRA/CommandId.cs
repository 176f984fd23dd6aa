/*
 * Asks for a point in the current drawing and shows its X and Y as drawing-formatted distances in
 * the temporary info text. It does nothing when no drawing is open or the prompt is cancelled.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    class CommandId : IUserCommand
    {
        #region IUserCommand Members

        /// <summary>
        /// The shortcut parameter is left as the caller passed it.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Id;
            unique_id = "BIGS-18308-01-2BEB3F17";
        }


        public void Execute()
        {
            if (CoreAPI.CurrentDrawing == null) return;

            Point2d pt;
            if (CoreAPI.GetPoint(out pt, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel)
                return;

            CoreAPI.TemporaryInfoText = Coord("X:", pt.x) + " " + Coord("Y:", pt.y);
        }

        /// <summary>
        /// Prefixes the label to the value formatted by the current drawing's distance format, for
        /// example "X:" plus that text.
        /// </summary>
        public string Coord(string name, double value)
        {
            string valuestr = Format.DistToString(CoreAPI.CurrentDrawing, value, false, false);
            return name + valuestr;
        }

        #endregion
    }
}
