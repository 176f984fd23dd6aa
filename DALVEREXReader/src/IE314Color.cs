/*
 * Reads an IGES colour definition (entity 314) as red, green and blue percentages and packs them
 * into a 0xRRGGBB integer. For example 100, 50, 0 becomes 255, 127, 0, which is 0xFF7F00.
 */
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(314)]
    public class IE314Color : IGESEntity
    {
        double r, g,b;

        internal override bool SetParameters(Parameters par)
        {
            r = par.GetReal(1);
            g = par.GetReal(2);
            b = par.GetReal(3);
         return true;
        }

        public int ToRGBInt()
        {
            int rr = (int)(r * 255.0 / 100);
            int rg = (int)(g * 255.0 / 100);
            int rb = (int)(b * 255.0 / 100);
            return (rr<<16)|(rg<<8)|rb;
        }
    }
}
