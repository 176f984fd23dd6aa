/*
 * Pluggable writer that saves a drawing's root block to a stream; the optional entity filter
 * defaults to null.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.IO;

namespace DALVEREX.DORROTRA
{
    public interface IFileWriter
    {
        void WriteStream(Stream stream, Drawing source, BlockDefinition rootblock, Set<LinkListNode<Entity>> filter = null);
        void GetSupportedFormats(List<DrawingFormat> datas);
    }
}
