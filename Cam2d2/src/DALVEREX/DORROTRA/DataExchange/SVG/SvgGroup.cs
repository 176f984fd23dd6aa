/*
 * Renders a group element by drawing every child inside one context scope, so the group's
 * transform, clip path and attributes apply to all of its children. Its bounding box is the union
 * of the children's boxes, computed with clipping turned off.
 */
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgGroup: SvgObject
    {
        public SvgGroup(XmlNode node, SvgDocument doc, SvgObject parent) : base(node, doc, parent)
        {

        }

        public override void Render(SvgTarget target, SvgContext context)
        {
            context.Push(this, target,true);

            foreach (var chld in this.Children)
            {
                chld.Render(target, context);
            }
            context.Pop(target);
        }

        public override Extents2d GetBoundingBox(SvgContext context, SvgTarget target)
        {
            context.Push(this, target, false);
            var box = new Extents2d();
            foreach(var obj in this.Children)
            {
                box.Append(obj.GetBoundingBox(context, target));
            }
            context.Pop(target);
            return box;
        }
    }
}
