/*
 * Log module tags; the leading underscore in _3D5X makes it a valid identifier.
 */
namespace DALVEREX.DORROTRA
{        
    public enum LogModuleDorrotra { None, CAD, CAM, _3D5X};
}
