/*
 * Predicate over an entity; a true result keeps that entity in the filtered set.
 */
namespace DALVEREX.DORROTRA
{
    public delegate bool EntityFilterDelegate(Entity ent);
}
