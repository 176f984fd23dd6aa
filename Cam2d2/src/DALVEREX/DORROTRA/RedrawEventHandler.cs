/*
 * Event signature for redraws that carries a RedrawEventArgsUC.
 */
namespace DALVEREX.DORROTRA
{    
    public delegate void RedrawEventHandler(object sender, RedrawEventArgsUC e);
}
