using System.Collections.Generic;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    /// <summary>
    /// The CSS classes of a document's style sheets: per class name, its properties. A property
    /// given again for the same class replaces the earlier value.
    /// </summary>
    public class SvgClasses
    {
        private readonly Dictionary<string, Dictionary<string, string>> classes = new Dictionary<string, Dictionary<string, string>>();

        public void AddClassValue(string className, string key, string value)
        {
            Dictionary<string, string> attrs;
            if (!classes.TryGetValue(className, out attrs))
            {
                attrs = new Dictionary<string, string>();
                classes.Add(className, attrs);
            }
            attrs[key] = value;
        }

        public bool TryGetClass(string className, out Dictionary<string, string> attrs)
        {
            return classes.TryGetValue(className, out attrs);
        }
    }
}
