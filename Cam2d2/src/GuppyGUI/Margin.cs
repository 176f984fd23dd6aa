/*
 * Four edge spacings for a widget, all set to one value by the constructor.
 */
namespace GuppyGUI
{
    public class Margin
    {
        public Margin(int all)
        {
            Left = Top = Right = Bottom = all;
        }

        public int Left, Top, Right, Bottom;
    }
}
