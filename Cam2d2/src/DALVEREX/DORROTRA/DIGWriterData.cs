using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The state of one .dig write: the XML document, its tables (Linetypes, Layers, Blocks,
    /// Entities), and the FID of every object written so far. An object that others refer to is
    /// written once, as an element with an FID attribute, and referred to by that number.
    /// Each value is an element named after its key holding the value as text.
    /// </summary>
    public class DIGWriterData
    {
        public XmlDocument Document;
        public XmlElement Root;
        public XmlElement Linetypes;
        public XmlElement Layers;
        public XmlElement Blocks;
        public XmlElement Entities;

        /// <summary>
        /// Object written so far to its FID.
        /// </summary>
        public Dictionary<object, int> ObjectCache = new Dictionary<object, int>();

        private int nextfid = 1;

        public DIGWriterData()
        {
            Document = new XmlDocument();
            Root = Document.CreateElement(dig.ROOT);
            Document.AppendChild(Root);
            Linetypes = AddTable(dig.LINETYPES);
            Layers = AddTable(dig.LAYERS);
            Blocks = AddTable(dig.BLOCKS);
            Entities = AddTable(dig.ENTITIES);
        }

        XmlElement AddTable(string name)
        {
            XmlElement e = Document.CreateElement(name);
            Root.AppendChild(e);
            return e;
        }

        /// <summary>
        /// A new element in parent for obj, with the next FID.
        /// </summary>
        public XmlElement CreateFIDObject(XmlNode parent, string name, object obj, out int fid)
        {
            fid = nextfid++;
            XmlElement e = Document.CreateElement(XmlConvert.EncodeLocalName(name));
            e.SetAttribute(dig.FID, fid.ToString(CultureInfo.InvariantCulture));
            parent.AppendChild(e);
            ObjectCache[obj] = fid;
            return e;
        }

        /// <summary>
        /// The FID of obj, writing obj first when it has not been written yet. Table objects and
        /// entities make their own element; any other object gets one in FidObjects.
        /// </summary>
        public void FindObjectOrCreateIt(object obj, out int fid)
        {
            if (ObjectCache.TryGetValue(obj, out fid))
                return;
            IDrawingXmlIO io = obj as IDrawingXmlIO;
            if (io == null)
                throw new Exception("Cannot write object of type " + obj.GetType().Name);
            XmlNode where = null;
            if (!(obj is Layer || obj is LineType || obj is BlockDefinition || obj is Entity))
            {
                XmlNode fidobjects = Root[dig.FIDOBJECTS];
                if (fidobjects == null)
                {
                    fidobjects = Document.CreateElement(dig.FIDOBJECTS);
                    Root.AppendChild(fidobjects);
                }
                where = CreateFIDObject(fidobjects, obj.GetType().Name, obj, out fid);
            }
            io.WriteToXml(this, ref where);
            fid = ObjectCache[obj];
        }

        XmlElement Value(XmlNode where, string name, string text)
        {
            XmlElement e = Document.CreateElement(XmlConvert.EncodeLocalName(name));
            e.InnerText = text;
            where.AppendChild(e);
            return e;
        }

        public void WriteString(XmlNode where, string name, string value)
        {
            Value(where, name, value ?? "");
        }

        public void WriteInteger(XmlNode where, string name, int value)
        {
            Value(where, name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteReal(XmlNode where, string name, double value)
        {
            Value(where, name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void WriteBool(XmlNode where, string name, bool value)
        {
            Value(where, name, value ? "1" : "0");
        }

        /// <summary>
        /// Numbers separated by spaces.
        /// </summary>
        public void WriteRealArray(XmlNode where, string name, double[] values)
        {
            string[] s = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                s[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            Value(where, name, string.Join(" ", s));
        }

        /// <summary>
        /// The six numbers of the matrix; a null matrix writes nothing.
        /// </summary>
        public void WriteMatrix(XmlNode where, string name, Matrix2d m)
        {
            if (m == null)
                return;
            double[] v = new double[6];
            for (int i = 0; i < 6; i++)
                v[i] = m[i];
            WriteRealArray(where, name, v);
        }

        /// <summary>
        /// The sixteen numbers of a 3D matrix, row by row; a null matrix writes nothing.
        /// </summary>
        public void WriteMatrix3d(XmlNode where, string name, Matrix3d m)
        {
            if (m == null)
                return;
            double[] v = new double[16];
            for (int i = 0; i < 16; i++)
                v[i] = m[i / 4, i % 4];
            WriteRealArray(where, name, v);
        }
    }
}
