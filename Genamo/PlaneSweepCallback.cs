/*
 * Callback type that takes two extents objects, their ids and a result list passed by ref.
 */
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    public delegate PlaneSweepResult PlaneSweepCallback(IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> res);
}
