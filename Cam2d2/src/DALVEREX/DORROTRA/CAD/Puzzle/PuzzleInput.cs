namespace DALVEREX.DORROTRA.CAD.Puzzle
{
    /// <summary>
    /// The rows and columns of pieces that CommandPuzzle draws.
    /// </summary>
    public class PuzzleInput
    {
        public int Rows = 3;
        public int Columns = 4;
    }
}
