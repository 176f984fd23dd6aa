/*
 * Scaling is either uniform or non-uniform; Uniform is the default.
 */
namespace DALVEREX.DORROTRA
{
    internal enum ScaleMode { Uniform, NonUniform }
}
