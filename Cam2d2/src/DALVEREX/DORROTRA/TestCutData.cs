/*
 * Holds one named material's thickness and feed with measured top width, bottom width, LAG and
 * convexity as public fields, set together by the constructor.
 */
namespace DALVEREX.DORROTRA
{
    public class TestCutData
    {
        public string Material;
        public double Thickness;
        public double Feed;
        public double TopWidth;
        public double BotWidth;
        public double LAG;
        public double Convexity;
        /// <summary>
        /// Copies each argument unchanged into the field of the same position.
        /// </summary>
        public TestCutData(string matname, double thick, double feed, double topwidth, double botwidth, double lag, double convexity)
        {
            Material = matname;
            Thickness = thick;
            Feed = feed;
            TopWidth = topwidth;
            BotWidth = botwidth;
            LAG = lag;
            Convexity = convexity;
        }
    }
}
