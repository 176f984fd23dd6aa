/*
 * Holds inherited text settings and applies them while a text element's children render. Render
 * pushes the element into the context and copies the current SvgTextData. It fills the copy from
 * the element's attributes and installs it for the children, where string children turn it into
 * glyph outlines. The previous data is restored even if a child throws. SvgTSpan reuses this
 * behaviour unchanged.
 */
using System.Xml;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgTextData
    {
        /// <summary>
        /// Baseline start point in user units.
        /// </summary>
        public double xpos=0, ypos=0;
        public SvgTextData Copy()
        {
            // A shallow copy is enough because every field is a number or an immutable string.
            return (SvgTextData)this.MemberwiseClone();
        }

        public double emsize=16;
        public string fontStyle = "normal";
        public string fontFamily = "";
        public string fontWeight="normal";
    }
    public class SvgText : SvgObject
    {
        public SvgText(XmlNode node, SvgDocument document, SvgObject parent) : base(node, document, parent)
        {
        }
        public override void Render(SvgTarget target, SvgContext context)
        {
            context.Push(this, target, true);
            SvgTextData newdata = context.TextData.Copy();
            SvgTextData olddata = context.TextData;
            // All six fields are overwritten, each with its own default, so whether a parent's
            // values carry over depends on how the context resolves attributes.
            ReadDataFromNode(context, this, ref newdata);
            try
            {
                context.TextData = newdata;
                foreach (SvgObject child in Children)
                {
                    child.Render(target, context);
                }

            }
            finally
            {
                context.TextData = olddata;
            }
            context.Pop(target);
        }
        private void ReadDataFromNode(SvgContext context, SvgText svgtxt, ref SvgTextData data)
        {
            data.xpos = context.ResolveXCoord("x", 0);
            data.ypos = context.ResolveYCoord("y", 0);
            // Font size is resolved like a vertical length, so unit conversion matches y
            // coordinates; the default is 16.
            data.emsize = context.ResolveYCoord("font-size", 16);
            data.fontStyle = context.ResolveString("font-style", "normal");
            data.fontFamily = context.ResolveString("font-family", "");
            data.fontWeight = context.ResolveString("font-weight", "normal");
        }
    }
    class SvgTSpan : SvgText
    {
        public SvgTSpan(System.Xml.XmlNode node, SvgDocument document, SvgObject parent) : base(node, document, parent)
        {

        }
    }
}
