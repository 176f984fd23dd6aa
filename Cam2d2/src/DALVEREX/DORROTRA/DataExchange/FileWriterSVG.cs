/*
 * Exports drawings as SVG. WriteStream checks the feature licence, measures the writable entities
 * of the root block, then hands the stream to SVGWriter, which writes the header, the entities and
 * the closing tags and closes the stream. CreateSVG writes a chosen list of entities to an
 * in-memory stream instead.
 */
using System.Collections.Generic;
using System.IO;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange {
    public class FileWriterSVG : IFileWriter {
        public void WriteStream(Stream stream, Drawing source, BlockDefinition rootblock, Set<LinkListNode<Entity>> filter) {
            // Without the licence nothing is written and the stream is left open.
            if (!CoreAPI.IsFeatureLicensed(CT.SVG_EXPORT_FEATURE)) {
                return; // funzionalità di piena versione.
            }
            Extents2d extents = GetExtents(rootblock, filter);

            SVGWriter sw = new SVGWriter(stream, extents, filter);
            sw.WriteBlock(rootblock);
            sw.WriteSentinelAndClose();
        }

        /// <summary>
        /// Extents cover every listed entity with no margin, and the stream stays open with its
        /// position at the end, so a reader must seek back to the start first.
        /// </summary>
        public static MemoryStream CreateSVG(List<LinkListNode<Entity>> ents) {
            Extents2d ext = new Extents2d();
            foreach (LinkListNode<Entity> lle in ents) {
                ext.Append(lle.Data.Extents);
            }

            MemoryStream stream = new MemoryStream();
            SVGWriter sw        = new SVGWriter(stream, ext, null);
            foreach (LinkListNode<Entity> lle in ents) {
                sw.WriteEntity(lle);
            }
            sw.WriteSentinel();

            return stream;
        }

        private Extents2d GetExtents(BlockDefinition rootblock, Set<LinkListNode<Entity>> filter) {
            LinkListNode<Entity> ient = rootblock.Entities.First;

            Extents2d extents = new Extents2d();
            // calcolo bordo disegno ingobbato
            while (ient != null) {
                if (SVGWriter.EntityCanBeWritten(ient, filter)) {
                    extents.Append(ient.Data.Extents);
                }
                ient = ient.Next;
            }

            // The margin is 5% of the diagonal: extents of 100 by 100 have a diagonal of about
            // 141.4, so they are offset by about 7.07.
            if (extents.Valid) {
                extents.Offset(extents.BottomLeft.Distance(extents.TopRight) * 0.05);
            } else {
                extents = new Extents2d(0, 0, 210, 297); // formato A4 mm
            }
            return extents;
        }

        public void GetSupportedFormats(List<DrawingFormat> datas) {
            datas.Add(new DrawingFormat(CT.SVG_FILES_FILTER, CT.SVG_DESCRIPTION, typeof(DALVEREX.DORROTRA.DataExchange.FileWriterSVG)));
        }
    }
}
