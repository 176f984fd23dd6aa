/*
 * Replaces selected ellipses, splines and polylines with arc-fitted polylines. Execute asks for a
 * tolerance, defaulting to the stored CurvefitTolerance, saves it, then passes the selected
 * entities to Apply. Apply replaces each supported entity in place, counts the others and reports
 * polyline node counts before and after fitting.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace DORROTRA.CAMTools
{
    public class CommandCurveFit : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = ad.ajm.mok();
            unique_id = ad.ajm.ruo();
        }

        public void Execute()
        {
            if (CoreAPI.clu(ad.ajm.jya()))
            {
                 Drawing drw = CoreAPI.GetDrawingOrExcept();
                 InputSelect input_select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);

                double d;
                // A cancelled prompt ends the command before selection; any other result stores
                // the new tolerance and uses it.
                if (CoreAPI.GetDist(out d, null, LTF.SpecifyTolerance, CTApi.Variables.CurvefitTolerance, null) != InputResult.Cancel)
                {
                    CTApi.Variables.CurvefitTolerance = d;
                    if (input_select.Activate() == InputResult.OK)
                    {
                        CoreAPI.EchoLine(ad.ajm.dkb());
                        Apply(drw, input_select.SelectedEntites, d);
                    }
                }
            }
        }

        public void Apply(Drawing drw, List<LinkListNode<Entity>> ents, double tol)
        {
            // Tolerances below 1e-06, including zero and negatives, are raised to 1e-06.
            if (tol < 1e-06) 
                tol = 1e-06;
            int cannotbeused = 0;
            int origcount = 0;
            int newcount = 0;
            foreach (LinkListNode<Entity> node in ents)
            {
                Entity e = node.Data;
                Entity enew = null;

                // ELLIPSE --> POLYLINE
                if (e is EntityEllipse)
                {
                    enew = new EntityPoly(((EntityEllipse)e).Ellipse.ArcFit(tol));
                }
                // SPLINE --> POLYLINE
                else if (e is EntitySpline)
                {
                    enew = new EntityPoly(((EntitySpline)e).ToPoly(tol));
                }
                // POLYLINE --> POLYLINE
                else if (e is EntityPoly)
                {
                    // Only polylines feed the node counts, so the before/after text appears only
                    // when at least one polyline was selected.
                    Poly2d p = ((EntityPoly)e).Poly;
                    origcount += p.NodeCount;
                    p = p.ArcFit(tol);
                    newcount += p.NodeCount;
                    enew = new EntityPoly(p);
                }
                else
                {
                    // Entities of any other type are left unchanged and only counted.
                    cannotbeused++;
                }
                if (enew != null)
                {
                    // Base properties are copied before ReplaceEntity so the new polyline keeps
                    // those of the entity it replaces.
                    e.CopyBasePropertiesTo(enew);
                    CoreAPI.ReplaceEntity(drw, node, enew);
                }
            }
            if (cannotbeused != 0)
            {
                CoreAPI.Echo(cannotbeused.ToString() + ad.ajm.dne() + LTF.couldNotBeUsed);
            }
            if(origcount!=0)
            {
                CoreAPI.TemporaryInfoText = LTF.PolylineNodesBeforeAfter+ad.ajm.dvy() + origcount.ToString() + ad.ajm.dox() + newcount.ToString();
            }

        }
        #endregion
    }
}
