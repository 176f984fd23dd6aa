/*
 * The steps and outcomes of block creation, with None as the zero default.
 */
namespace DALVEREX.DORROTRA
{
    public enum CreateBlockFormAction { None, PickObjects, SelectBasePoint, CreateBlockRetain, CreateBlockConvert, CreateBlockDelete }
}
