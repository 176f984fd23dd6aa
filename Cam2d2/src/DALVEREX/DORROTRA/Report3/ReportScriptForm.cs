using System.IO;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// A report template's LISP script, kept beside the template with the extension .lsp; run by
    /// RunReport3 before the report is shown.
    /// </summary>
    internal static class ReportScriptForm
    {
        /// <summary>
        /// The script text, or Core.Ignore when the template has none.
        /// </summary>
        public static string LoadScript(string template)
        {
            string file = Path.ChangeExtension(template, ".lsp");
            return File.Exists(file) ? File.ReadAllText(file) : Core.Ignore;
        }
    }
}
