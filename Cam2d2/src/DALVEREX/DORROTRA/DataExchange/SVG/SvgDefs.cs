/*
 * Represents a defs container whose Render draws nothing, so neither it nor its children appear
 * when the tree is rendered.
 */
namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgDefs : SvgObject
    {
        public SvgDefs(System.Xml.XmlNode node, SvgDocument document, SvgObject parent):
            base(node,document,parent)
        {

        }

        public override void Render(SvgTarget target, SvgContext context)
        {
            
        }
    }
}
