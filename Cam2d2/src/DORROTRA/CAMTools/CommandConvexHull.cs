/*
 * Builds the convex hull of the selected entities. Every vertex of their regions, flattened at the
 * system flatten accuracy, is collected into one list and passed to ConvexHull2d.GrahamScan. The
 * returned points become a closed polyline added in the current colour.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DORROTRA.CAMTools
{
    class CommandConvexHull : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ConvexHull;
            unique_id = ad.ajm.ruj();
        }

        public void Execute()
        {
            InputSelect input_select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            // A cancelled selection ends the command before any geometry is added.
            if (input_select.Activate() != InputResult.OK)
                return;
            List<Point2d> points = new List<Point2d>();
            foreach(LinkListNode<Entity> node in input_select.SelectedEntites)
            {
                PolyList2d polys = node.Data.ToRegion().Flatten(CoreAPI.SystemVariables.FlattenAccuracy);
                foreach (Poly2d p in polys)
                {
                    for(int j = 0; j < p.NodeCount; j++)
                        points.Add(p[j]);
                }
            }
            Poly2d poly = new Poly2d();
            foreach(Point2d p in ConvexHull2d.GrahamScan(points))
            {
                poly.Add(p);
            }
            poly.Closed = true;

            CadAPI.AddPoly(poly, CadColor.CurrentColor);
        }

        #endregion
    }
}
