/*
 * Writes a gzip-compressed SVG by routing the plain SVG exporter's output through a GZipStream.
 * The GZipStream is opened without leaveOpen, so closing it also closes the caller's stream.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange {
    public class FileWriterSVGZ : IFileWriter {
        public void WriteStream(Stream stream, Drawing source, BlockDefinition rootblock, Set<LinkListNode<Entity>> filter) {
            GZipStream gzstream = new GZipStream(stream, CompressionMode.Compress);

            FileWriterSVG fwsvg = new FileWriterSVG();
            fwsvg.WriteStream(gzstream, source, rootblock, filter);

            gzstream.Close();
        }
        public void GetSupportedFormats(List<DrawingFormat> datas) {
            datas.Add(new DrawingFormat(CT.SVGZ_FILES_FILTER, CT.SVGZ_DESCRIPTION, typeof(DALVEREX.DORROTRA.DataExchange.FileWriterSVGZ)));
        }
    }
}
