/*
 * Draws an image element whose pixels are embedded as a base64 data URI. The position defaults to
 * 0 and the width and height are required. The image is handed to the target's InsertBitmap inside
 * the element's scope, and that scope is popped even when a step throws.
 */
using System;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgImage: SvgObject
    {
        public SvgImage(System.Xml.XmlNode node, SvgDocument document, SvgObject parent) : base(node, document, parent)
        {
        }
        public override void Render(SvgTarget target, SvgContext context)
        {
            try
            {
                context.Push(this, target,true);
                var x = context.ResolveXCoord("x", 0);
                var y = context.ResolveYCoord("y", 0);

                var width = context.ResolveXCoord("width");
                var height = context.ResolveXCoord("height");
                // xlink:href is tried first and href second; if neither is present, this throws.
                var data = context.ResolveString("xlink:href", "");
                if (data == "")
                {
                    data = context.ResolveString("href", null);
                    if (data == null)
                    {
                        throw new Exception("no xlink:href is used");
                    }
                }
                // Only PNG and JPEG data URIs are accepted; anything else, such as a file path,
                // throws.
                if (data.StartsWith("data:image/png;") || data.StartsWith("data:image/jpg") || data.StartsWith("data:image/jpeg"))
                {
                    // The base64 payload is everything after the first comma of the URI.
                    var btdata = data.Substring(data.IndexOf(',') + 1);
                    using (var mstr = new System.IO.MemoryStream(Convert.FromBase64String(btdata)))
                    {
                        target.InsertBitmap(mstr, x, y, width, height);
                    }
                }
                else
                {
                    throw new Exception("could not resolve the data");
                }
            }
            finally
            {
                context.Pop(target);
            }
        }
    }
}
