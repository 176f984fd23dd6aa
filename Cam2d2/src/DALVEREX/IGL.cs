namespace DALVEREX
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): the texts of its keys are not in the sources; each
    /// key gives an empty string.
    /// </summary>
    public static class IGL
    {
        public static string GetString(string key)
        {
            return "";
        }
    }
}
