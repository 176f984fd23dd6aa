/*
 * Release stages in order: Alpha, then Beta, then Production.
 */
namespace DALVEREX.DORROTRA
{
    public enum ProgramReleaseState {Alpha, Beta, Production }
}
