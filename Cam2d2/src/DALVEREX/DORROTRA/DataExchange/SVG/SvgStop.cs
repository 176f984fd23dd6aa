/*
 * Reads a gradient stop's offset, colour and opacity from the context into an immutable StopData.
 * Missing attributes fall back to offset 0, black and full opacity, and SvgColor.Black is passed
 * as the fallback for the colour lookup.
 */
using System.Xml;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    class SvgStop : SvgObject
    {
        public SvgStop(XmlNode node, SvgDocument document, SvgObject parent) : base(node, document, parent)
        {

        }

        public StopData GetStopData(SvgContext context)
        {
            double offset = context.ResolveLength("offset", 0, 1);
            SvgColor col = SvgColor.Get(context.ResolveString("stop-color", "#000000"), SvgColor.Black);
            double opacity = context.ResolveNumber("stop-opacity", 1);
            return new StopData(col, offset, opacity);
        }
    }
    class StopData
    {
        public readonly SvgColor Color;
        public readonly double Offset,Opacity;
        public StopData(SvgColor color, double offset,double opacity)
        {
            Color = color;
            Offset = offset;
            Opacity = opacity;
        }
    }
}
