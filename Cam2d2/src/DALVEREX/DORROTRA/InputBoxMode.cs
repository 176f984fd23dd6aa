/*
 * Four box input modes, with Crossing as the zero default.
 */
namespace DALVEREX.DORROTRA
{
    public enum InputBoxMode { Crossing, Window, CrossingWindow, WindowZoom }
    
}
