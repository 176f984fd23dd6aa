using System.Linq;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgPattern : SvgObject
    {
        public SvgPattern(XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        {
        }

        /// <summary>
        /// Pattern content is not drawn in place.
        /// </summary>
        public override void Render(SvgTarget target, SvgContext context)
        {
            // Pattern content is rendered only when referenced
            base.Render(target, context);
        }

        // Render a pattern which has been referenced from somewhere
        public void ForceRender(SvgTarget target, SvgContext context)
        {
            context.Push(this, target, true);
            foreach (var child in this.Children)
            {
                child.Render(target, context);
            }
            context.Pop(target);
        }

    }


}
