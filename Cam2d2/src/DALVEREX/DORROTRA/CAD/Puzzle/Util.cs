using System;

namespace DALVEREX.DORROTRA.CAD.Puzzle
{
    namespace Internal
    {
        public class Util
        {
            /// <summary>
            /// The scale of one head (two units wide) so that it takes a third of the smaller
            /// side of a piece.
            /// </summary>
            public double GetScale(double w, double h, int rows, int cols)
            {
                return Math.Min(w / cols, h / rows) / 6;
            }
        }
    }
}
