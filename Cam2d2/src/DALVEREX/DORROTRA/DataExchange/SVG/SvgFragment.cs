/*
 * Renders a nested svg element. Its own width, height, viewBox, x and y give a viewport transform,
 * which is pushed before the element's scope; after the children are drawn, both are removed in
 * the reverse order.
 */
using System.Xml;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgFragment: SvgObject
    {
        public SvgFragment(System.Xml.XmlNode node, SvgDocument document, SvgObject parent) : base(node, document, parent)
        {
        }

        public override void Render(SvgTarget target, SvgContext context)
        {
            // y is not flipped here, and x and y offset the nested viewport; inherited values come
            // from the enclosing scopes.
            context.ComputeSvgMetrics(this, false, true, out var matrix,out var viewbox, out var width, out var height);
            target.PushTransform(matrix, true);
            context.Push(this, target, true);

            foreach(var chld in Children)
            {
                chld.Render(target, context);
            }

            context.Pop(target);

            target.PopTransform();
            base.Render(target, context);

        }

        
    }
}
