/*
 * Splits selected curves into pieces of a chosen distance. Execute offers InputDivide with the
 * stored DivideDist and the length of the first selected entity, then stores the result. Apply
 * replaces each entity with the polylines that Measure returns for its polyline form, passing on
 * its colour, layer, line type and line weight.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;

namespace DORROTRA.CAMTools
{
    internal class CommandDivide : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Divide;
            unique_id = ad.ajm.rup();
        }

        public void Execute()
        {
            if (CoreAPI.clu(ad.ajm.jya()))
            {
                Drawing drw = CoreAPI.GetDrawingOrExcept();
                InputSelect input_select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
                input_select.Filter += delegate(Entity e)
                {
                    if (e is EntityLine || e is EntityCircle || e is EntityPoly || e is EntityEllipse || e is EntityArc || e is EntitySpline)
                        return true;
                    return false;
                };
                if (input_select.Activate() == InputResult.OK)
                {
                    if (input_select.SelectedEntites.Count < 1)
                        return;
                    // Only the first selected entity's length is passed to the distance input,
                    // even when several are selected.
                    double polylen = input_select.SelectedEntites[0].Data.ToPoly().Length;
                    double d;
                    if (GetDist(out d, LTF.SpecifyDistance, CTApi.Variables.DivideDist, polylen) != InputResult.Cancel)
                    {
                        CTApi.Variables.DivideDist = d;
                        CoreAPI.EchoLine(ad.ajm.dkb());
                        Apply(drw, input_select.SelectedEntites, d);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the divide input to a distance. OK uses the chosen value, Default falls back to
        /// defaultdist or 0, and any other result gives 0. The result code is returned so the
        /// caller can skip on Cancel.
        /// </summary>
        private InputResult GetDist(out double dist, string prompt, double? defaultdist, double length)
        {
            InputDivide input_divide = new InputDivide(prompt, defaultdist, length);
            InputResult result = input_divide.Activate();
            if (result == InputResult.OK)
            {
                dist = input_divide.SelectedDistance;
            }
            else if(result == InputResult.Default)
            {
                if (defaultdist.HasValue)
                    dist = defaultdist.Value;
                else
                    dist = 0;
            }
            else
            {
                dist = 0.0;
                CoreAPI.EchoLine(ad.ajm.dkb());
            }
            return result;
        }

        public static void Apply(Drawing drw, List<LinkListNode<Entity>> ents, double dist)
        {
            // Zero or negative distances are raised to 1e-06.
            if (dist < 1e-06)
                dist = 1e-06;

            foreach (LinkListNode<Entity> node in ents)
            {
                Poly2d poly = node.Data.ToPoly();

                if (poly.Length <= dist)
                    continue;
                foreach (Poly2d p in poly.Measure(dist))
                {
                    CadAPI.SmartAddPoly(p, node.Data.Color, node.Data.Layer, node.Data.LineType, node.Data.LineWeightID);
                }
                // The original is erased only after its pieces have been added.
                CoreAPI.CurrentDrawing.EraseEntity(node);
            }

            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
        #endregion
    }
}
