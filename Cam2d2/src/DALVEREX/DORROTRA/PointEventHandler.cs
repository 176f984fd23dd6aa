/*
 * Event signature that carries a PointEventArgs along with its sender.
 */
using DALVEREX.Genamo;


namespace DALVEREX.DORROTRA
{
    public delegate void PointEventHandler(object sender, PointEventArgs e);   
}
