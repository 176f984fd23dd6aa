namespace GuppyGUI
{
    /// <summary>
    /// The native window behind a Guppy window.
    /// </summary>
    public class DriverWindow
    {
        public DriverWindow(object nativeobject)
        {
            NativeObject = nativeobject;
        }

        public object NativeObject { get; private set; }
    }
}
