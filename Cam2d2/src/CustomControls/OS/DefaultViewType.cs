/*
 * Only Icons and List are explicit; Details, Thumbnails and Tiles become 28716, 28717 and 28718.
 */
namespace CustomControls.OS
{
    public enum DefaultViewType
    {
        Icons = 28713,
        List = 28715,
        Details,
        Thumbnails,
        Tiles
    }
}
