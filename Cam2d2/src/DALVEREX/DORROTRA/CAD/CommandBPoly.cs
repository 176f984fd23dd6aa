/*
 * Lets the user pick points one after another and builds a boundary polygon around each pick. For
 * every pick it widens the view to three times the visible world rectangle, collects the entities
 * inside that box, and then restores the view. Dimensions, hatches and text are ignored. All other
 * entities are flattened into regions and passed to the boundary builder along with the picked
 * point and the Control key state. Each outline that comes back is added as a red polyline. Once
 * point input ends, every polyline made during the command is selected.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX.Genamo;
using BPolyAPI = DALVEREX.Genamo.BoundaryPoly2d;

namespace DALVEREX.DORROTRA.CAD {
    public class CommandBPoly : IUserCommand {

        public void GetCommandInfo(
                      out string name,
                      out string unique_id,
                      ref ShortCutEx shortkey)
        {
            name = LTF.BPoly;
            unique_id = ad.ajm.yir();
        }

        public void Execute()
        {
            //3) basic API function call to get a drawing:
            CoreAPI.GetDrawingOrExcept();
            // Clearing the selection here means only this command's new boundaries are selected
            // when it finishes.
            CoreAPI.UnselectAll();
            
            //5) local variables:
            List<LinkListNode<Entity>> outlnodes = new List<LinkListNode<Entity>>();

            //6) start command which asks the user for a point:
            Point2d p;
            while (CoreAPI.GetPoint(out p, null, LTF.PickInsideArea, null, null,
                                    GetPointFlags.SetLastPoint) == InputResult.OK) {
                //assume large initial window size:
                bool controldown = CoreAPI.IsControlDown();
                BPolyAPI bp2d = new BPolyAPI();
               
                Extents2d visregion = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
                // The view is copied before scaling so it can be restored right after the entity
                // search.
                Extents2d save = new Extents2d(visregion);
                // Scaling by 3 about the centre turns, for example, a 100 by 60 view into 300 by
                // 180 with the same centre.
                visregion.Scale(3.0, visregion.Center);


                // The box search runs while the enlarged window is shown; the saved view comes
                // back straight after.
                DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, visregion);
                List<LinkListNode<Entity>> outl;
                InputSelect.FindEntsInBox(true, visregion,
                                    out outl, CoreAPI.CurrentDrawing,null);
                DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, save);

                // 9) analyze what the user has chosen:
                foreach (LinkListNode<Entity> outln in outl) {
                    if (outln.Data is EntityDim || outln.Data is EntityHatch || outln.Data is EntityText)
                        continue;
                    bp2d.Add(outln.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy));
                }

                Region2d outp = bp2d.Compute(p, null, controldown);
                // 10) finalize this command:
                CoreAPI.EchoLine(LTF.Found + ad.ajm.dne() + outp.Count.ToString());
                // 12) store the results in the main ents storage:
                for (int i=0; i<outp.Count; i++) {
                    outlnodes.Add(CadAPI.AddPoly(outp[i], CadColor.Red));
                }

            }
            foreach (LinkListNode<Entity> lln in outlnodes) {
                lln.Data.Selected = true;
            }
        }
    }
}
