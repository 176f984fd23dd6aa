/*
 * XML round trip: write into a node passed by reference, read from a node.
 */
using System.Xml;

namespace DALVEREX.DORROTRA
{
    public interface IDrawingXmlIO
    {
        void WriteToXml(DIGWriterData wd, ref XmlNode where);
        void ReadFromXml(DIGReaderData rd, XmlNode where);
    }
}
