/*
 * Explodes an entity into the result list with a transform, optionally recursing.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public interface IExplodable
    {
        ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive);
    }
}
