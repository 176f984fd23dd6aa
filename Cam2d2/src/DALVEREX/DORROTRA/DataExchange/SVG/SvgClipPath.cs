namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    /// <summary>
    /// A clipPath element: not drawn in place; its children are drawn (collected) when an object
    /// names it in its clip-path attribute.
    /// </summary>
    public class SvgClipPath : SvgObject
    {
        public SvgClipPath(System.Xml.XmlNode node, SvgDocument document, SvgObject parent)
            : base(node, document, parent)
        {
        }

        public override void Render(SvgTarget target, SvgContext context)
        {
        }

        public void ForceRender(SvgTarget target, SvgContext context)
        {
            context.Push(this, target, false);
            foreach (var child in this.Children)
                child.Render(target, context);
            context.Pop(target);
        }
    }
}
