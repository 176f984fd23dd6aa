/*
 * A paint callback that receives the XORDrawer to draw with.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public delegate void PaintDelegate(XORDrawer drawer);            
}
