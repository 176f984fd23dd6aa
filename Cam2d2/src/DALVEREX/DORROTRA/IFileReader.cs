/*
 * Pluggable reader that loads a stream into a drawing under a root block, updating the view
 * extents by reference and returning an insert point. It also lists the formats it supports and
 * gives file previews; readvariables defaults to true.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.IO;

namespace DALVEREX.DORROTRA
{
    public interface IFileReader
    {
        void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true);
        void GetSupportedFormats(List<DrawingFormat> datas);
        System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo);
    }
}
