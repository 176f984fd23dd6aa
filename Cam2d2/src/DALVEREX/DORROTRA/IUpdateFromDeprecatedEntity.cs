/*
 * Converts an entity of an older kind into a replacement entity.
 */
namespace DALVEREX.DORROTRA
{
    public interface IUpdateFromDeprecatedEntity
    {
        Entity ConvertToNewEntity();
    }
}
