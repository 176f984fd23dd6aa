namespace DALVEREX.Classes
{
    /// <summary>
    /// The plain values the CNC licence module writes with: the value of a field left unset, the
    /// space and empty text of its messages, and the translation of a message.
    /// </summary>
    internal static class Utilities
    {
        internal const string DefaultValue = "";

        internal const string EmptyString = "";

        internal const string Space = " ";

        internal static string Language(string text)
        {
            return DALVEREX.DORROTRA.Translator.GetString(text);
        }
    }
}
