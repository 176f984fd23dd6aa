/*
 * Gradient element object; the mode argument is not kept, and only the base object is built.
 */
namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    class SvgGradient : SvgObject
    {
        public SvgGradient(SvgGradientMode mode, System.Xml.XmlNode node, SvgDocument document, SvgObject parent) : base(node,document, parent)
        { }
    }
}
