/*
 * Three draw modes, with Normal first as the default value.
 */
namespace DALVEREX.DORROTRA
{
    public enum DirectDrawMode { Normal, Selected, Plot }    
}
