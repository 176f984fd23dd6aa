/*
 * Reads an IGES point (entity 116) with its position and subfigure pointer. Only the position is
 * rendered: it is transformed by trans, z is dropped, and it becomes a single-node polyline.
 */
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(116)]
    public class IE116Point : IGESEntity
    {
        Point3d Position;
        int SubfigurePointer;
        internal override bool SetParameters(Parameters par)
        {
            Position = new Point3d(par.GetReal(1), par.GetReal(2), par.GetReal(3));
            SubfigurePointer = par.GetInt(4, 0);

            return true;
        }

        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Point3d pos = new Point3d(Position);
            pos.Transform(trans);

            Poly2d poly = new Poly2d();
            poly.Add(pos.x, pos.y);
            Region2d res = new Region2d();
            res.AddRaw(poly);
            return res;
        }
    }
}
