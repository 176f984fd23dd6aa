namespace ImageTracer
{
    /// <summary>
    /// Started by the main window with the other modules (MainForm.ScanAssemblies). The tracer
    /// keeps no state and hooks no events: its command is found by the host's command scan and the
    /// picture entity calls it on double-click.
    /// </summary>
    public static class ModuleBoot
    {
        public static void Load()
        {
        }
    }
}
