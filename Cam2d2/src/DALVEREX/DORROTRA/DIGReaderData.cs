using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The state of one .dig read: the document, the drawing read into, and the objects read so
    /// far by FID (layers, line types and blocks as their nodes in the drawing). A value that is
    /// missing or does not parse gives the default.
    /// </summary>
    public class DIGReaderData
    {
        public XmlDocument Document;
        public Drawing Drawing;

        /// <summary>
        /// FID to the object read for it.
        /// </summary>
        public Dictionary<int, object> ObjectCache = new Dictionary<int, object>();

        /// <summary>
        /// What could not be read; the drawing is read on without it.
        /// </summary>
        public List<string> ErrorLog = new List<string>();

        public DIGReaderData(XmlDocument doc, Drawing drawing)
        {
            this.Document = doc;
            this.Drawing = drawing;
        }

        public object GetCachedObject(int fid)
        {
            object o;
            ObjectCache.TryGetValue(fid, out o);
            return o;
        }

        static XmlElement Value(XmlNode where, string name)
        {
            if (where == null)
                return null;
            return where[XmlConvert.EncodeLocalName(name)];
        }

        public bool HasKey(XmlNode where, string name)
        {
            return Value(where, name) != null;
        }

        public string ReadString(XmlNode where, string name, string def = "")
        {
            XmlElement e = Value(where, name);
            return e == null ? def : e.InnerText;
        }

        public int ReadInteger(XmlNode where, string name, int def = 0)
        {
            int v;
            XmlElement e = Value(where, name);
            if (e != null && int.TryParse(e.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                return v;
            return def;
        }

        public double ReadReal(XmlNode where, string name, double def = 0)
        {
            double v;
            XmlElement e = Value(where, name);
            if (e != null && double.TryParse(e.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return v;
            return def;
        }

        public bool ReadBool(XmlNode where, string name, bool def = false)
        {
            XmlElement e = Value(where, name);
            if (e == null)
                return def;
            string s = e.InnerText.Trim();
            if (s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase))
                return true;
            if (s == "0" || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase))
                return false;
            return def;
        }

        /// <summary>
        /// Null when missing or when a number does not parse.
        /// </summary>
        public double[] ReadRealArray(XmlNode where, string name)
        {
            XmlElement e = Value(where, name);
            if (e == null)
                return null;
            string[] parts = e.InnerText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double[] res = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out res[i]))
                    return null;
            }
            return res;
        }

        public Matrix2d ReadMatrix(XmlNode where, string name, Matrix2d def)
        {
            double[] v = ReadRealArray(where, name);
            if (v == null || v.Length != 6)
                return def;
            return new Matrix2d(v[0], v[1], v[2], v[3], v[4], v[5]);
        }

        /// <summary>
        /// The sixteen numbers of a 3D matrix, row by row; the unit matrix when missing.
        /// </summary>
        public Matrix3d ReadMatrix3d(XmlNode where, string name)
        {
            double[] v = ReadRealArray(where, name);
            Matrix3d m = new Matrix3d();
            if (v == null || v.Length != 16)
                return m;
            for (int i = 0; i < 16; i++)
                m[i / 4, i % 4] = v[i];
            return m;
        }
    }
}
