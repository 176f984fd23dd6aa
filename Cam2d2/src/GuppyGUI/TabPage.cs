/*
 * A vertical container that registers itself with its Tabs as a new page instead of joining a
 * parent widget.
 */
namespace GuppyGUI
{
    public class TabPage : CompositeWidget
    {
        public TabPage(Tabs tabs, string caption) : base(null, new System.Windows.Forms.TabPage(caption))
        {
            Owner = tabs;
            tabs.AddPage(this);
            Vertical = true;
        }
    }
}
