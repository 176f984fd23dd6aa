/*
 * Lisp file categories numbered 0 to 3; Standard is the default.
 */
namespace Cam2d2.LispEditor
{
    public enum LispFileType
    {
        Standard,
        PostProcessor,
        DORROTRALsp,
        Preparation
    }
}
