/*
 * A paint callback that draws through the XORDrawer it is given.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public delegate void NonModalPaintDelegate(XORDrawer s);          
 }
