/*
 * Turns arcs, ellipses, splines, circles and polys into flattened polys within a chord tolerance.
 * Execute asks for the tolerance, which defaults to and is saved in CTApi.Variables, then asks for
 * a selection. Apply replaces each supported entity in place and reports how many entities were of
 * other types.
 */
using ad;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DORROTRA.CAMTools
{
    public class CommandVectorize : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Vectorize;
            unique_id = "DALVEREX_{EC7F0AA9-E9DB-43E0-A136-295CFA60EB87}";
        }

        public void Execute()
        {
            if (!CoreAPI.GetLicInfo(ajm.jya()))
                return;

            Drawing drw = CoreAPI.GetDrawingOrExcept();

            InputSelect insel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            double tol;

            // Only Cancel stops here. The tolerance is stored before the selection is made, so it
            // is kept even if the selection is abandoned.
            if (CoreAPI.GetDist(out tol, null, LTF.SpecifyTolerance, CTApi.Variables.VectorizeTolerance) != InputResult.Cancel)
            {
                CTApi.Variables.VectorizeTolerance = tol;

                if (insel.Activate() == InputResult.OK)
                {
                    CoreAPI.EchoLine(ajm.dkb());
                    Apply(drw, insel.SelectedEntites, tol);
                }
            }
        }

        public void Apply(Drawing drw, List<LinkListNode<Entity>> ents, double tol)
        {
            // Any tolerance below 0.000001, including zero or a negative input, is raised to
            // 0.000001.
            if (tol < 0.000001)
                tol = 0.000001;

            int notsopported = 0;
            foreach (LinkListNode<Entity> n in ents)
            {
                Entity e = n.Data;
                Entity newe = null;

                if (e is EntityArc)
                {
                    EntityArc ea = e as EntityArc;
                    newe = new EntityPoly(ea.Arc.Flatten(tol, FlattenMode.Distance));
                } 
                else if (e is EntityEllipse)
                {
                    EntityEllipse ey = e as EntityEllipse;
                    newe = new EntityPoly(ey.Ellipse.Flatten(tol));
                }
                else if (e is EntitySpline)
                {
                    // A spline uses half the tolerance to convert it to a poly and the other half
                    // to flatten that poly.
                    newe = new EntityPoly((e as EntitySpline).ToPoly(tol * 0.5).Flatten(tol * 0.5, FlattenMode.Count));
                }
                else if (e is EntityCircle)
                {
                    EntityCircle ec = e as EntityCircle;
                    newe = new EntityPoly(ec.Circle.Flatten(tol, FlattenMode.Count));
                }
                else if (e is EntityPoly)
                {
                    EntityPoly ep = e as EntityPoly;
                    newe = new EntityPoly(ep.Poly.Flatten(tol, FlattenMode.Count));
                }
                else
                    notsopported++;

                // Unsupported entities are left unchanged; converted ones keep the original
                // entity's base properties.
                if (newe != null)
                {
                    e.CopyBasePropertiesTo(newe);
                    CoreAPI.ReplaceEntity(drw, n, newe);
                }
            }

            if (notsopported != 0)
            {
                CoreAPI.EchoLine(notsopported.ToString() + ajm.dne() + LTF.couldNotBeUsed);
            }
        }
    }
}
