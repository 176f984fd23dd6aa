/*
 * Delegate type for handlers that receive key event arguments.
 */
namespace GuppyGUI
{
    public delegate void GuppyKeyEventHandler(GuppyKeyArgs e);
}
