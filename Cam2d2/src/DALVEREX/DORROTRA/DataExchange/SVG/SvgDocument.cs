/*
 * Root object of a parsed SVG file, built from the first svg element of an XML stream. It owns the
 * id table used to resolve references such as clip-path targets, and it holds the CSS classes. It
 * renders its children under the context's viewport transform and supplies the viewBox, width and
 * height readers that SvgContext.ComputeSvgMetrics uses to size viewports.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Xml;
using System.IO;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgDocument : SvgObject
    {
        private Dictionary<string, SvgObject> namedObjects = new Dictionary<string, SvgObject>();
        public SvgClasses Classes = new SvgClasses();
        
        public SvgDocument(System.Xml.XmlNode node)
        {
            this.Document = this;
            this.Parent = null;
            ParseNode(node);
        }

        public static SvgDocument Load(string filename)
        {
            using (var fs = new FileStream(filename, FileMode.Open))
                return Load(fs);
        }
        public static SvgDocument Load(Stream stream)
        {
            // With XmlResolver set to null, external resources referenced by the XML, such as
            // DTDs, are not fetched.
            var xml = new XmlDocument() { XmlResolver = null };
            xml.Load(stream);
            // The first svg element in document order becomes the root object.
            return new SvgDocument(xml.GetElementsByTagName("svg")[0]);
        }

        public override void Render(SvgTarget target, SvgContext context)
        {
            var scope = new SvgContextScope(this, false, false);
            // The viewport transform computed when the context was built is pushed, and a scope
            // for the document is added, so attributes on the svg element are inherited by every
            // child.
            target.PushTransform(context.ViewportTransform, true);
            context.PushScope(scope);
            foreach (var child in Children)
            {
                child.Render(target, context);
            }
            context.Pop(target);
        }

        public bool TryGetViewBox(SvgObject obj, out Extents2d box)
        {
            // Returns false only when the attribute is absent; a value that is present but
            // malformed throws FormatException.
            if (!obj.Attributes.TryGetValue("viewBox", out string s))
            {
                box = null;
                return false;
            }
            // Empty entries from separator runs such as "0,  0 10 10" are dropped before the
            // count of four is checked.
            string[] values = s.Split(new char[] { ' ', '\n', '\r', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length != 4)
            {
                throw new FormatException("Could not parse viewBox, since it contains other then 4 values.");
            }
            if (!ParseFloat(values[0], out double x1) ||
                !ParseFloat(values[1], out double y1) ||
                !ParseFloat(values[2], out double x2) ||
                !ParseFloat(values[3], out double y2))
            {
                throw new FormatException("Could not parse viewBox, could not parse contents as floats.");
            }
            // The four values are min-x, min-y, width and height, and width and height are taken
            // as absolute values, so "10 20 -100 50" gives the corners (10, 20) and (110, 70).
            box = new Extents2d(x1, y1, x1 + Math.Abs(x2), y1 + Math.Abs(y2));
            return true;
        }

        private bool ParseFloat(string str, out double value)
        {
            return double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Resolves through the context's scope stack, so the attribute may come from an enclosing
        /// object. double.MinValue marks a missing or unparsable number, which gives false and a
        /// width of 0.
        /// </summary>
        public bool TryGetWidth(SvgContext context, string name, out double width)
        {
            var w = context.ResolveXCoord(name, double.MinValue);
            if (w == double.MinValue)
            {
                width = 0;
                return false;
            }
            else
            {
                width = w;
                return true;
            }
        }

        /// <summary>
        /// Same as TryGetWidth, except that percentages are taken vertically.
        /// </summary>
        public bool TryGetHeight(SvgContext context, string name, out double height)
        {
            var h = context.ResolveYCoord(name, double.MinValue);
            if (h == double.MinValue)
            {
                height = 0;
                return false;
            }
            else
            {
                height = h;
                return true;
            }
        }

        public void AddNamedObject(string id, SvgObject obj)
        {
            // The key carries a "url:#" prefix; TryGetNamedObject adds it to a "#id" lookup.
            namedObjects["url:#" + id] = obj;
        }

        /// <summary>
        /// Accepts "url(#id)", "#id" or a key that already has the prefix. For example, "url( #c1
        /// )" is unwrapped and trimmed to "#c1" and looked up as "url:#c1"; a bare id without '#'
        /// is looked up unchanged.
        /// </summary>
        public bool TryGetNamedObject(string id, out SvgObject obj)
        {
            var name = id.Trim();
            // Check if the URL-wrapper is in the name, due to older specifications
            if (name.StartsWith("url("))
            {
                name = name.Substring(4);
                name = name.TrimEnd(new char[] { ')' });
                name = name.Trim();
            }
            return namedObjects.TryGetValue(name.StartsWith("#") ? "url:" + name : name, out obj);
        }

        /// <summary>
        /// Union of the children's boxes, computed inside a scope for the document so that
        /// inherited attributes and transforms apply; clip paths are not applied.
        /// </summary>
        public override Extents2d GetBoundingBox(SvgContext context, SvgTarget target)
        {
            context.Push(this, target, false);
            var box = new Extents2d();
            foreach (var obj in this.Children)
            {
                box.Append(obj.GetBoundingBox(context, target));
            }
            context.Pop(target);
            return box;
        }
    }
}
