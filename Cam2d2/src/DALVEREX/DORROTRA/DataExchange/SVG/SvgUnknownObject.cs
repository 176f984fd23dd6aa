/*
 * Keeps an unrecognised SVG element in the tree under its XML element name, which ToString
 * reports. It overrides nothing but ToString.
 */
using System.Xml;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgUnknownObject : SvgObject
    {
        string Name;

        public SvgUnknownObject(XmlNode node, SvgDocument doc, SvgObject parent) : base(node, doc, parent)
        {
            Name = node.Name;
        }
        public override string ToString()
        {
            return "Unknown SVG: " + Name;
        }
    }
}
