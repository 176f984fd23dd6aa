/*
 * Renders a use element by drawing a referenced named object shifted by the element's x and y.
 * Prepare resolves the reference, checking href first and then xlink:href. It pushes a translation
 * onto the target and returns the named object or null. Callers must pop that transform whether or
 * not the lookup succeeded. Render draws the object in a fresh context carrying over document, DPI
 * and text data, while GetBoundingBox measures it in the current context.
 */
using System.Xml;
using Genamo = DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    class SvgUse : SvgObject
    {
        public SvgUse(XmlNode node, SvgDocument document, SvgObject parent) : base(node, document, parent)
        {            
        }

        SvgObject Prepare(SvgTarget target, SvgContext context)
        {
            string targetid = context.ResolveString("href", "");
            if(targetid == "")
            {
                // Only an empty or missing plain href leads to the prefixed attribute.
                targetid = context.ResolveString("xlink:href", null);
            }
            double x = context.ResolveXCoord("x", 0);
            double y = context.ResolveYCoord("y", 0);
            double width = context.ResolveXCoord("width", 0);
            double height = context.ResolveYCoord("height", 0);

            // With x=10 and y=5 the referenced content is shifted by (10, 5).
            var transformation = Genamo.Matrix2d.CreateTranslation(x, y);

            // The translation is pushed before the lookup, so it is on the stack in every case,
            // matching the unconditional PopTransform in both callers.
            target.PushTransform(transformation);

            SvgObject sub;

            if(Document.TryGetNamedObject(targetid,out sub))
            {
                return sub;
            }
            return null;
        }

        public override void Render(SvgTarget target, SvgContext context)
        {
            context.Push(this, target, true);

            SvgObject sub = Prepare(target, context);

            if (sub != null)
            {
                // A new context is built here instead of reusing the current one, carrying over
                // document, DPI and current text settings.
                SvgContext subcontext = new SvgContext(context.Document, target, false, context.DPI, context.TextData);
                sub.Render(target, subcontext);
            }
            target.PopTransform();

            context.Pop(target);
        }


        public override Genamo.Extents2d GetBoundingBox(SvgContext context, SvgTarget target)
        {
            context.Push(this, target, false);
            SvgObject sub = Prepare(target, context);
            // A missing reference gives an empty extents value.
            Genamo.Extents2d bnd = sub != null ? sub.GetBoundingBox(context, target) : new Genamo.Extents2d();
            target.PopTransform();
            context.Pop(target);
            return bnd;
        }
    }
}
