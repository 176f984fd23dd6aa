/*
 * Four choices of action for a part double-click, with Open3D5X as the default.
 */
using System.Windows.Forms;
using System.Drawing.Design;


namespace DALVEREX.DORROTRA
{
    public enum PartDoubleClick { Open3D5X, PartProperties, EditPart, DefineBevel}
}
