/*
 * Win32 ChildWindowFromPointEx flags: CWP_ALL is 0, then bits 1, 2 and 4.
 */
namespace CustomControls.OS
{
    public enum ChildFromPointFlags
    {
        CWP_ALL,
        CWP_SKIPINVISIBLE,
        CWP_SKIPDISABLED,
        CWP_SKIPTRANSPARENT = 4
    }
}
