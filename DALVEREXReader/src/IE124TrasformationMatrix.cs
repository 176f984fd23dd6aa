/*
 * Reads an IGES transformation matrix (entity 124). Its twelve parameters come in three rows, each
 * of three rotation terms followed by one translation term, and each value is stored at
 * Matrix[column, row], so the translations sit at first index 3. The fourth row stays as the
 * Matrix3d constructor left it.
 */
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(124)]
    public class IE124TrasformationMatrix : IGESEntity
    {
        public Matrix3d Matrix;

        internal override bool SetParameters(Parameters par)
        {
            Matrix = new Matrix3d();
            Matrix[0, 0] = par.GetReal(1);
            Matrix[1, 0] = par.GetReal(2);
            Matrix[2, 0] = par.GetReal(3);
            Matrix[3, 0] = par.GetReal(4);
            Matrix[0, 1] = par.GetReal(5);
            Matrix[1, 1] = par.GetReal(6);
            Matrix[2, 1] = par.GetReal(7);
            Matrix[3, 1] = par.GetReal(8);
            Matrix[0, 2] = par.GetReal(9);
            Matrix[1, 2] = par.GetReal(10);
            Matrix[2, 2] = par.GetReal(11);
            Matrix[3, 2] = par.GetReal(12);
            return true;
        }
    }
}
