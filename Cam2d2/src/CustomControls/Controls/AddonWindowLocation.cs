/*
 * Where an addon window sits: None, Right or Bottom.
 */
namespace CustomControls.Controls
{
    public enum AddonWindowLocation
    {
        None,
        Right,
        Bottom
    }
}
