/*
 * Joins selected open curves into polylines within a user tolerance. Execute accepts lines, arcs,
 * elliptic arcs and open polylines and feeds their regions to Join2d. Each result polyline is
 * added with the properties of the first selected entity, then the originals are erased and the
 * result and closed counts are shown.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    class CommandJoin : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Join;
            unique_id = Encryption.Join;
        }

        public void Execute()
        {
            Drawing dr = CoreAPI.GetDrawingOrExcept();

            InputSelect ss = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            ss.Filter += ss_Filter;
            if (ss.Activate() == InputResult.OK &&
                ss.SelectedEntites.Count > 0)
            {
                double gap;
                // The prompt defaults to the last tolerance entered; cancelling returns before
                // anything changes.
                if (CoreAPI.GetDist(out gap, null, LTF.Tolerance, defgap) == InputResult.Cancel)
                    return;

                defgap = gap;

                Join2d j = new Join2d();

                foreach (LinkListNode<Entity> ent in ss.SelectedEntites)
                {
                    Region2d p = ent.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);

                    j.Add(p);
                }

                // A zero or negative tolerance becomes 1e-6, but defgap keeps the value as
                // entered.
                if (gap <= 0)
                    gap = 1e-6;

                Region2d r = j.Compute(gap);

                Entity backent = ss.SelectedEntites[0].Data;
                int cntcl = 0;
                foreach (Poly2d p in r.Polys)
                {
                    // Result polylines with a single node are not added.
                    if (p.NodeCount > 1)
                    {
                        cntcl += (p.Closed) ? 1 : 0;

                        
                        CadAPI.SmartAddPoly(p, backent.Color, backent.Layer, backent.LineType, backent.LineWeightID);
                    }
                }
                dr.EraseEntities(ss.SelectedEntites);
                CoreAPI.TemporaryInfoText = r.Count.ToString() + " " + LTF.ObjectsCreated + " " + cntcl + " " + LTF.becameClosed;

            }
        }

        bool ss_Filter(Entity ent)
        {
            if (ent is EntityArc ||
                ent is EntityLine)
                return true;

            if (ent is EntityEllipse)
                return ((EntityEllipse)ent).Ellipse.IsArc();

            var p = ent as EntityPoly;
            return p != null && !p.Poly.Closed;
        }

        /// <summary>
        /// Static, so it is shared by every instance and keeps its value between runs.
        /// </summary>
        static double defgap = 0;
    }
}
