namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The settings a new drawing takes when there is no template: CFGDirectory is the config
    /// (UserConfig id) the dimension style dialog saves as default (DimSettingsForm).
    /// </summary>
    public static class SystemDirectory
    {
        public const string CFGDirectory = "dimension.cfg";
    }
}
