namespace DALVEREX.Genamo
{
    /// <summary>A Width by Height grid of on/off pixels; reads outside it give false, writes there are dropped.</summary>
    public class BitGrid
    {
        private bool[,] bits;

        public BitGrid(int width, int height)
        {
            bits = new bool[width, height];
        }

        public int Width { get { return bits.GetLength(0); } }
        public int Height { get { return bits.GetLength(1); } }

        public bool this[int x, int y]
        {
            get { return x >= 0 && y >= 0 && x < Width && y < Height && bits[x, y]; }
            set
            {
                if (x >= 0 && y >= 0 && x < Width && y < Height)
                    bits[x, y] = value;
            }
        }
    }
}
