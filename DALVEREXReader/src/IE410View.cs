/*
 * Reads an IGES view (entity 410), form 0 only: a view number, a scale, and six bounding pointers.
 * The pointers arrive in the order x-min, y-max, x-max, y-min, z-min, z-max. Any other form is
 * rejected, and Scale then keeps its default of 1.
 */
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(410)]
    public class IE410View : IGESEntity
    {
        public int ViewNumber;
        public int XVMINP;
        public int XVMAXP;
        public int YVMINP;
        public int YVMAXP;
        public int ZVMINP;
        public int ZVMAXP;
        public double Scale = 1;

        internal override bool SetParameters(Parameters par)
        {
            if (Form == 0)
            {
                ViewNumber = par.GetInt(1);
                Scale = par.GetReal(2);
                XVMINP = par.GetInt(3);
                YVMAXP = par.GetInt(4);
                XVMAXP = par.GetInt(5);
                YVMINP = par.GetInt(6);
                ZVMINP = par.GetInt(7);
                ZVMAXP = par.GetInt(8);
            
                return true;
            }
            return false;
        }

       
    }
}
