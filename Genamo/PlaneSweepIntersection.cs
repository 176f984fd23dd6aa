namespace DALVEREX.Genamo
{
    /// <summary>A point a PlaneSweep2d callback reports, with the ids of the two objects met.</summary>
    public class PlaneSweepIntersection
    {
        public Point2d Point;
        public int ID1, ID2;

        public PlaneSweepIntersection(Point2d point, int id1, int id2)
        {
            Point = point;
            ID1 = id1;
            ID2 = id2;
        }
    }
}
