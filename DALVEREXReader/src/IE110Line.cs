/*
 * Reads an IGES line (entity 110) as two 3D endpoints. It renders them by transforming both with
 * trans, dropping z, and keeping the first polyline that Line2d.ToRegion produces for the segment.
 */
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(110)]
    public class IE110Line : IGESEntity
    {
        public Point3d Start, End;
        internal override bool SetParameters(Parameters par)
        {
            Start = new Point3d(par.GetReal(1), par.GetReal(2), par.GetReal(3));
            End = new Point3d(par.GetReal(4), par.GetReal(5), par.GetReal(6));
            return true;
        }
        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Point3d sp = new Point3d(Start);
            Point3d ep = new Point3d(End);
            sp.Transform(trans);
            ep.Transform(trans);

            Region2d res = new Region2d();
            res.Add(new Line2d(sp.x, sp.y,ep.x,ep.y).ToRegion(acc)[0]);
            return res;
        }
    }
}
