namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Where the plot command keeps its settings and plot styles, and the name a new style starts
    /// with (not a valid name: the user must give another).
    /// </summary>
    internal static class AppSettings
    {
        public const string SettingsFile = "PlotPDF";
        public const string PlotStyleFile = "PlotStyles.xml";
        public const string NoName = "NoName";
    }
}
