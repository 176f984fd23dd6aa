/*
 * Delegate type for widget events whose arguments carry only the sender.
 */
namespace GuppyGUI
{
    public delegate void GuppyEventHandler(GuppyEventArgs e);
}
