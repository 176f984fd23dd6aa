/*
 * Reads an IGES linear dimension (entity 216) as pointers to its note, two leaders and two witness
 * lines. It renders by drawing each referenced entity with the same transform and accuracy and
 * collecting all their polylines.
 */
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    [IGESEntityType(216)]
    public class IE216LinearDimension : IGESEntity
    {
        int GeneralNotePointer = -1;
        int Leader1Pointer = -1;
        int Leader2Pointer = -1;
        int Witness1Pointer = -1;
        int Witness2Pointer = -1;

        internal override bool SetParameters(Parameters par)
        {
            GeneralNotePointer = par.GetInt(1);
            Leader1Pointer = par.GetInt(2);
            Leader2Pointer = par.GetInt(3);
            Witness1Pointer = par.GetInt(4);
            Witness2Pointer = par.GetInt(5);
            return true;
        }

        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Region2d res = new Region2d();
            AppendSubEntity(res, trans, acc, GeneralNotePointer);
            AppendSubEntity(res, trans, acc, Leader1Pointer);
            AppendSubEntity(res, trans, acc, Leader2Pointer);
            AppendSubEntity(res, trans, acc, Witness1Pointer);
            AppendSubEntity(res, trans, acc, Witness2Pointer);
            return res;
        }

        void AppendSubEntity(Region2d target,Matrix3d trans, double acc, int entptr)
        {
            IGESEntity cand;
            // Pointers not found in Database.Entities contribute nothing, and neither do
            // sub-entities whose region is null. All pointers start at -1 until parameters are
            // read.
            if (Database.Entities.TryGetValue(entptr, out cand))
            {
                Region2d rgn = cand.ToRegion(trans, acc);
                if (rgn != null)
                    foreach (Poly2d poly in rgn)
                        target.AddRaw(poly);
            }
        }
    }
}
