/*
 * Default is 28712, and each later member counts up to Thumbstrip at 28719.
 */
namespace CustomControls.OS
{
    public enum FolderViewMode
    {
        Default = 28712,
        Icon,
        SmallIcon,
        List,
        Details,
        Thumbnails,
        Title,
        Thumbstrip
    }
}
