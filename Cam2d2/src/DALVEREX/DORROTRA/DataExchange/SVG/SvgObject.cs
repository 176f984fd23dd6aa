/*
 * Builds a tree of SVG objects from an XmlNode. Each SvgObject copies its node's attributes into a
 * dictionary, expanding one attribute as semicolon-separated declarations and another as class
 * names looked up in the document's class table. When a third attribute is present, the object
 * registers itself with the document under that attribute's value. It then creates one typed child
 * object per element child and one string object per text child. Style-sheet elements are not kept
 * as children; instead their text is merged into the class table. InsertClassAttributes reads that
 * table when an element is parsed, so the order in which sheets and elements are reached matters.
 * SvgObjectParser turns a transform string into a Matrix2d by reading successive name(args) calls
 * and multiplying their matrices together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public class SvgObject
    {
        /// <summary>
        /// Owning document. ParseNode and ParseChildren read it for class lookup, for named-object
        /// registration and to hand to every child, so it must be set before parsing.
        /// </summary>
        public SvgDocument Document;
        public SvgObject Parent;
        //The element name to track convertion errors and use for diagnostics
        public string NodeType;
        /// <summary>
        /// Rebuilt on every ParseNode call. Plain attributes, inline declarations and class
        /// properties all write here, and a later write replaces an earlier one for the same key,
        /// so the order of attributes in the XML decides which value wins.
        /// </summary>
        public Dictionary<string, string> Attributes;
        /// <summary>
        /// Replaced by each ParseChildren call and kept in document order.
        /// </summary>
        public List<SvgObject> Children;

        /// <summary>
        /// Leaves every field null. A derived type using this constructor has to assign Document
        /// before calling ParseNode whenever the node has class or registration attributes or any
        /// children.
        /// </summary>
        protected SvgObject() { }

        /// <summary>
        /// Document and Parent are assigned before ParseNode because attribute handling and child
        /// construction both read them.
        /// </summary>
        public SvgObject(XmlNode node, SvgDocument document, SvgObject parent)
        {
            Document = document;
            Parent = parent;
            ParseNode(node);
        }

        //Assumes the tag itself was already regognized. Parses all parameters and the following subtags and puts them in this instance.
        public void ParseNode(XmlNode node)
        {
            NodeType = node.Name;
            //Parse attributes from html tag
            Attributes = new Dictionary<string, string>();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.NodeType != XmlNodeType.Attribute)
                    {
                        continue;
                    }
                    string value = attr.Value;
                    // This attribute is split into declarations instead of being stored under its
                    // own name. A malformed declaration throws and aborts the whole parse.
                    if (attr.Name == ad.ajm.qlq())
                    {
                        ParseInlineStyle(value);
                    }
                    else if (attr.Name == ad.ajm.qlr())
                    {
                        // Expands each listed class into individual keys. The class attribute
                        // itself is not stored.
                        InsertClassAttributes(value);
                    }
                    else
                    {
                        Attributes[attr.Name] = attr.Value;
                    }
                    // This test is separate from the branch above, so the attribute is both stored
                    // and registered, with its raw value passed as the name.
                    if (attr.Name == ad.ajm.gdz())
                    {
                        Document.AddNamedObject(value, this);
                    }
                }
            }           
            // Attributes are complete before any child is created, so child constructors see this
            // object's final dictionary.
            ParseChildren(node);
        }


        /// <summary>
        /// Copies every property of each listed class into this object, overwriting keys already
        /// present; an unknown class name is silently ignored.
        /// </summary>
        private void InsertClassAttributes(string val)
        {
            // Splitting on whitespace with empty entries removed turns "a  b\n" into "a" and "b".
            // A later class overwrites keys set by an earlier one.
            foreach (string className in val.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Dictionary<string, string> attrs;
                if (Document.Classes.TryGetClass(className, out attrs))
                {
                    foreach (KeyValuePair<string, string> item in attrs)
                    {
                        Attributes[item.Key] = item.Value;
                    }
                }
            }
        }

        //Parses all children parameters and create additional SvgObjects as necessary, for all known types
        internal void ParseChildren(XmlNode xmlparent)
        {
            // Cleared first, so calling this again replaces the children instead of appending to
            // them.
            Children = new List<SvgObject>();
            // Only Text and Element nodes are handled. Comments, whitespace nodes and other node
            // types are skipped.
            foreach (XmlNode child in xmlparent)
            {
                if (child.NodeType == XmlNodeType.Text)
                {
                    string strval = child.InnerText;
                    Children.Add(new SvgShapeString(strval, child, Document, this));
                }
                else if (child.NodeType == XmlNodeType.Element)
                {
                    string name = child.Name;
                    // Names are compared exactly, including case, against a fixed set of
                    // constants, and the first match wins.
                    if (name == ad.ajm.qls())
                        Children.Add(new SvgShapeCircle(child, Document, this));
                    else if (name == ad.ajm.qlt())
                        Children.Add(new SvgShapeRect(child, Document, this));
                    else if (name == ad.ajm.jkg())
                        Children.Add(new SvgShapeLine(child, Document, this));
                    else if (name == ad.ajm.lfr())
                        Children.Add(new SvgShapeEllipse(child, Document, this));
                    else if (name == ad.ajm.qlu())
                        Children.Add(new SvgShapePath(child, Document, this));
                    else if (name == ad.ajm.qlv())
                        Children.Add(new SvgShapePolygon(child, Document, this));
                    else if (name == ad.ajm.qlw())
                        Children.Add(new SvgGroup(child, Document, this));
                    else if (name == ad.ajm.qlx())
                        Children.Add(new SvgUse(child, Document, this));
                    else if (name == ad.ajm.qly())
                        Children.Add(new SvgDefs(child, Document, this));
                    else if (name == ad.ajm.qlz())
                        Children.Add(new SvgGradient(SvgGradientMode.Linear, child, Document, this));
                    else if (name == ad.ajm.qma())
                        Children.Add(new SvgGradient(SvgGradientMode.Radial, child, Document, this));
                    else if (name == ad.ajm.lud())
                        Children.Add(new SvgStop(child, Document, this));
                    else if (name == ad.ajm.qmb())
                        Children.Add(new SvgClipPath(child, Document, this));
                    else if (name == ad.ajm.qmc())
                        Children.Add(new SvgPattern(child, Document, this));
                    else if (name == ad.ajm.qmd())
                        Children.Add(new SvgFragment(child, Document, this));
                    else if (name == ad.ajm.qlq())
                        ParseCSSStyle(child, Document, this);
                    else if (name == ad.ajm.ibo())
                        Children.Add(new SvgText(child, Document, this));
                    else if (name == ad.ajm.qme())
                        Children.Add(new SvgTSpan(child, Document, this));
                    else if (name == ad.ajm.llq())
                        Children.Add(new SvgImage(child, Document, this));
                    else
                        Children.Add(new SvgUnknownObject(child, Document, this));
                }
            }
        }

        /// <summary>
        /// Merges the whole text content of the node into the document's class table.
        /// </summary>
        private void ParseCSSStyle(XmlNode node, SvgDocument document, SvgObject svgObject)
        {
            SvgCSSParser.Parse(node.InnerText, document.Classes);
        }

        //Parses style semicolon separated attributes string (e.g. fill:5; moveto:(1 , 2));
        //Results are put in Attribute Dictionary<string, string>
        public void ParseInlineStyle(string stylestr)
        {
            //Parse attributes string
            string[] attrvals = stylestr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Empty segments from ";;" are dropped. Each remaining segment must split on ':' into
            // exactly two parts, so a value containing a colon throws. For example, "fill:red;
            // stroke : blue" yields fill=red and stroke=blue.
            foreach (string attrval in attrvals)
            {
                string[] attrpair = attrval.Split(new char[] { ':' });
                if (attrpair.Length != 2)
                {
                    throw new Exception(ad.ajm.qmf() + stylestr);
                }
                Attributes[attrpair[0].Trim()] = attrpair[1].Trim();
            }
        }

        /// <summary>
        /// Base objects draw nothing. Drawable types override this.
        /// </summary>
        public virtual void Render(SvgTarget target, SvgContext context) { }

        public virtual Extents2d GetBoundingBox(SvgContext context, SvgTarget target)
        {
            return new Extents2d();
        }

        /// <summary>
        /// Element name, which paint-server error messages include.
        /// </summary>
        public override string ToString() => NodeType;
    }

    public static class SvgObjectParser
    {
        /// <summary>
        /// Returns the default Matrix2d when the input equals one constant or contains no function.
        /// Otherwise it multiplies every parsed function into a single matrix.
        /// </summary>
        public static Matrix2d ParseTransform(string tstr)
        {
            int pos = 0;
            Matrix2d result = new Matrix2d();
            if (tstr == ad.ajm.jmz()) return result;

            string funcname;
            string[] strargs;
            // Each call advances pos past the closing parenthesis. The loop ends when no further
            // name can be read.
            while (TryParseFunction(tstr, out funcname, out strargs, ref pos))
            {
                List<double> args = ConvertToDoubleList(funcname, strargs);
                int argc = args.Count;
                Matrix2d mat;
                double x, y, angle;
                if (funcname == ad.ajm.qmg())
                {
                    CheckArgCount(funcname, args, 6);
                    // The six values are passed to the Matrix2d constructor in the order written.
                    mat = new Matrix2d(args[0], args[1], args[2], args[3], args[4], args[5]);
                }
                else if (funcname == ad.ajm.qmh())
                {
                    // With one argument, y defaults to 0, so (5) becomes a translation of (5, 0).
                    CheckArgCount(funcname, args, 1, 2);
                    x = args[0];
                    y = 0;
                    if (argc == 2) y = args[1];
                    mat = Matrix2d.CreateTranslation(x, y);
                }
                else if (funcname == ad.ajm.lrv())
                {
                    // With one argument the scale is uniform, so (2) becomes (2, 2).
                    CheckArgCount(funcname, args, 1, 2);
                    x = args[0];
                    if (argc == 2) y = args[1];
                    else y = x;
                    mat = Matrix2d.CreateScaling(x, y);
                }
                else if (funcname == ad.ajm.lrq())
                {
                    CheckArgCount(funcname, args, 1, 3);
                    // Degrees are converted to radians, so 90 becomes π/2. The centre defaults to
                    // (0, 0) when x or y is absent.
                    angle = (Math.PI / 180.0) * args[0];
                    x = 0; y = 0;
                    if (argc >= 2) x = args[1];
                    if (argc >= 3) y = args[2];
                    mat = Matrix2d.CreateRotation(angle, new Point2d(x, y));
                }
                else if (funcname == ad.ajm.qmi())
                {
                    CheckArgCount(funcname, args, 1);
                    angle = (Math.PI / 180.0) * args[0];
                    // The single angle, in degrees, becomes the first shearing parameter. The next
                    // branch puts it in the second.
                    mat = Matrix2d.CreateShearing(angle, 0);
                }
                else if (funcname == ad.ajm.qmj())
                {
                    CheckArgCount(funcname, args, 1);
                    angle = (Math.PI / 180.0) * args[0];
                    mat = Matrix2d.CreateShearing(0, angle);
                }
                else
                {
                    throw new Exception(ad.ajm.qmk() + funcname + ad.ajm.ekc());
                }
                // Each new matrix is multiplied on the left of the product so far, so for "A B"
                // the result is B * A. Swapping the operands changes the outcome for pairs that do
                // not commute, such as rotation and translation.
                result = mat * result;
            }
            return result;
        }

        /// <summary>
        /// Inclusive range, so min 1 and max 3 accepts 1, 2 or 3 arguments.
        /// </summary>
        private static void CheckArgCount(string callname, List<double> args, int min, int max)
        {
            if (args.Count < min || args.Count > max)
                throw new Exception(min + ad.ajm.ieq() + max + ad.ajm.qml() + callname + ad.ajm.qmm());
        }
        private static void CheckArgCount(string callname, List<double> args, int expected)
        {
            if (args.Count != expected)
                throw new Exception(expected + ad.ajm.qml() + callname + ad.ajm.qmm());
        }

        private static List<double> ConvertToDoubleList(string callname, string[] strargs)
        {
            List<double> result = new List<double>();
            foreach (string item in strargs)
            {
                double num;
                // The invariant culture means "1.5" parses the same way under every machine
                // locale. Float style allows a sign, a decimal point and an exponent. An empty
                // token list yields an empty list, which every arg-count check rejects.
                if (double.TryParse(item, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num))
                {
                    result.Add(num);
                }
                else
                {
                    throw new Exception(ad.ajm.qmn() + callname + ad.ajm.qmo() + item);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a name up to a break character, then a parenthesised argument list, leaving
        /// readpos just after ')' so the next call continues from there. Arguments are split on
        /// whitespace and commas, so "f(10, 20)" and "f(10 20)" both yield two tokens.
        /// </summary>
        public static bool TryParseFunction(string str, out string name, out string[] strargs, ref int readpos)
        {
            strargs = null;
            name = ParseUntil(str, ad.ajm.hhj(), ref readpos);
            if (name == ad.ajm.dkb()) return false;
            char c = PeekChar(str, readpos);
            // PeekChar returns '0' at the end of input, so a name with no following parenthesis
            // throws here instead of indexing past the string.
            if (c != '(') throw new Exception(ad.ajm.qmp());
            readpos++; //=='('

            string argstr = ParseUntil(str, ad.ajm.dmo(), ref readpos);
            c = PeekChar(str, readpos);
            if (c != ')') throw new Exception(ad.ajm.qmq());
            readpos++; //==')'

            strargs = argstr.Split(new char[] { ' ', '\t', ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < strargs.Length; ++i)
            {
                strargs[i] = strargs[i].Trim();
            }
            return true;
        }

        /// <summary>
        /// Stops on the first character that appears in breakchars without consuming it, so the
        /// caller can inspect it. Whatever was collected is returned trimmed, including at end of
        /// input.
        /// </summary>
        private static string ParseUntil(string str, string breakchars, ref int readpos)
        {
            StringBuilder sb = new StringBuilder();
            while (readpos < str.Length)
            {
                if (breakchars.Contains(str[readpos])) break;
                sb.Append(str[readpos++]);
            }
            return sb.ToString().Trim();
        }

        private static char PeekChar(string str, int readpos)
        {
            // '0' is a placeholder that matches neither parenthesis the callers test for.
            if (readpos >= str.Length) return '0';
            return str[readpos];
        }
    }
}
