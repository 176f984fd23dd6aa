/*
 * Reads a PDF through Eyeshot's ReadPDF and converts only the first page's entities, with the
 * file's layers and blocks, into rootblock without a unit scale. No preview is offered.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using DALVEREX.DORROTRA.CAD;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Block = DALVEREX.DORROTRA.BlockDefinition;
using Entity = DALVEREX.DORROTRA.Entity;
using EyeshotConverter = DALVEREX.DORROTRA.DataExchange.EyeshotConverter;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange
{
    public class FileReaderPDF : IFileReader
    {
        public Image GetPreviewImage(string filename, ref string extrainfo)
        {
            return null;
        }

        public void ReadStream(Stream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
        {
            // The Design instance is created but takes no part in the read.
            Design design = new Design();
            inspt = null;
            var pdfiles = new ReadPDF(stream);
            pdfiles.DoWork();
            EyeshotConverter converter = new EyeshotConverter();
            // Pages[0] means only the first page is imported, and a document with no pages makes
            // this index throw.
            converter.InsertEyeshotObjects(target, rootblock, pdfiles.Pages[0].Entities, pdfiles.Layers, pdfiles.Blocks);
        }

        public void GetSupportedFormats(List<DrawingFormat> datas)
        {
            datas.Add(new DrawingFormat(LTF.PDFFiles, "PDF (*.pdf)|*.pdf|", typeof(FileReaderPDF)));

        }
    }
}
