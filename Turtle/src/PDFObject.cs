using System.Collections.Generic;

namespace Turtle
{
    /// <summary>
    /// One numbered object of the PDF file PainterPDF writes. Creating it registers it with the
    /// writer, which numbers objects from 1 in creation order; FinalOutput gives its bytes
    /// ("N 0 obj ... endobj") when the file is written.
    /// </summary>
    abstract class PDFObject
    {
        protected PainterPDF writer;
        public readonly int ID;
        /// <summary>Stream content, for objects that have a stream.</summary>
        internal List<byte> data = new List<byte>();

        protected PDFObject(PainterPDF writer)
        {
            this.writer = writer;
            writer.AllObjects.Add(this);
            ID = writer.AllObjects.Count;
        }

        /// <summary>The indirect reference to this object, "N 0 R".</summary>
        public string RefString
        {
            get { return StrUtil.Format(ID) + " 0 R"; }
        }

        /// <summary>Appends the line as ASCII bytes and a newline.</summary>
        public static void AppendLine(List<byte> output, string line)
        {
            foreach (char c in line)
                output.Add((byte)c);
            output.Add((byte)'\n');
        }

        public abstract List<byte> FinalOutput();
    }
}
