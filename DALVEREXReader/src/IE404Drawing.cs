/*
 * Reads an IGES drawing (entity 404): a list of views, each with a pointer and an origin in
 * drawing space, followed by a list of annotation entity pointers. ViewReference holds one view's
 * pointer, origin and orientation angle.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    public class ViewReference
    {
        public int Pointer;
        public Point2d Origin;
        public double OrientationAngle;
  
        public ViewReference(int ptr,double orgx, double orgy, double orientationangle)
        {
            Pointer=ptr;
            Origin = new Point2d(orgx, orgy);
            OrientationAngle=orientationangle;
        }
    }
    [IGESEntityType(404)]
    public class IE404Drawing : IGESEntity
    {
        public  List<ViewReference> Views = new List<ViewReference>();
        public  List<int> AnnotationEntities = new List<int>();

        internal override bool SetParameters(Parameters par)
        {
            int nview = par.GetInt(1);
            int pc = 2;
            for (int i = 0; i < nview; i++)
            {
                int pid = par.GetInt(pc++);
                double xoffs = par.GetReal(pc++);
                double yoffs = par.GetReal(pc++);
                double darwing_view_orient_angel = 0;
                // Only form 1 carries an orientation angle per view. In other forms each view
                // takes three parameters and its angle stays 0.
                if (Form == 1)
                    darwing_view_orient_angel = par.GetReal(pc++);
                ViewReference view = new ViewReference(pid,xoffs, yoffs,darwing_view_orient_angel);
                Views.Add(view);
            }

            // The annotation count comes immediately after the last view's parameters.
            int numann = par.GetInt(pc++);

            for (int i = 0; i < numann; i++)
            {
                int ptr = par.GetInt(pc++);
                AnnotationEntities.Add(ptr);
            }
            return true;
        }

        
    }
}
