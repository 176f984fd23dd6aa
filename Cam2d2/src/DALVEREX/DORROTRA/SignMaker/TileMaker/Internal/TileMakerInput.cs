/*
 * Holds the tile settings, defaulting to 300 × 300 tiles with a joint of 5. Setting the pattern
 * notifies listeners whether width applies; it does not for hexagons, whose outline the engine
 * sizes from the height alone.
 */
namespace DALVEREX.DORROTRA.SignMaker.TileMaker.Internal
{
    public class TileMakerInput
    {
        public double TileHeight = 300;
        public double TileWidth = 300;
        public double JointSize = 5;
        private Pattern pattern;

        public Pattern TilePattern
        {
            get { return pattern; }
            set
            {
                pattern = value;
                if (PatternChanged != null)
                {
                    // Passes false only for Hexagons. The event fires on every assignment, even
                    // when the value does not change.
                    PatternChanged(!(pattern == Pattern.Hexagons));
                }
            }
        }

        public delegate void PatternChangedHandler(bool widthEnabled);
        public event PatternChangedHandler PatternChanged;

        public enum Pattern
        {
            TileGrid,
            JaggedTileGrid,
            Hexagons,
            JaggedTileGridThird
        }
    }
}
