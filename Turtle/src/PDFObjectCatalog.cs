/*
 * Builds the catalog object's bytes: an obj header with this object's number, a dictionary that
 * points at the page tree by reference, then endobj.
 */
using System.Collections.Generic;

namespace Turtle
{
    /// <summary>The document catalog, the root the trailer points to.</summary>
    class PDFObjectCatalog : PDFObject
    {
        private readonly PDFObjectPages pages;

        public PDFObjectCatalog(PainterPDF writer, PDFObjectPages pages) : base(writer)
        {
            this.pages = pages;
        }

        public override List<byte> FinalOutput()
        {
            List<byte> output = new List<byte>();
            // The generation number is always 0.
            AppendLine(output, StrUtil.Format(ID) + " 0 obj");
            AppendLine(output, "<< /Type /Catalog /Pages " + pages.RefString + " >>");
            AppendLine(output, "endobj");
            return output;
        }
    }
}
