/*
 * Record of one piece from Abrasive2.Calculate: the Seg value, start and end feeds, quality, and
 * the index of the input edge it came from.
 */
namespace Cam2d2
{
    using DALVEREX.Genamo;

    public class AbrasiveResult
    {
        public lf Seg;
        public double Feed;
        public double Feed2;
        public Quality Qual;
        public int Original;

        public AbrasiveResult(lf f, double fd, double fd2, Quality q, int o)
        {
            this.Seg = f;
            this.Feed = fd;
            this.Feed2 = fd2;
            this.Qual = q;
            this.Original = o;
        }
    }
}
