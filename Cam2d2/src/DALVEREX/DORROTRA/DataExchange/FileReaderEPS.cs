/*
 * Imports PostScript and EPS drawings by running the stream through a PostScript interpreter whose
 * output device adds entities to the target drawing under the given root block. The view extents
 * and insertion point come from what the device rendered, and an interpreter stop is rethrown as a
 * plain exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using PSN;

namespace DALVEREX.DORROTRA.DataExchange {
    class FileReaderEPS : IFileReader {
        public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables) {
            inspt = Point2d.Origo;

            try {
                DORROTRAPostScriptDevice dev = new DORROTRAPostScriptDevice(target, rootblock);
                Interpreter interp        = new Interpreter(dev);
                ExecutionContext ctx      = new ExecutionContext(interp);
                ctx.DoStream(stream);
                // With nothing rendered the extents are not valid, so viewextents keeps the
                // caller's value and inspt stays at the origin; otherwise the insertion point is
                // the rendered area's bottom-left corner.
                if (dev.RenderExtents.Valid) {
                    viewextents = dev.RenderExtents;
                    inspt       = viewextents.BottomLeft;
                }
            } catch (PSN.Stop e) {
                string str = e.Message;
                // Only PSN.Stop is caught here: its message is rethrown as is, or with five
                // advisory texts appended when it starts with the PostScript filter prefix; other
                // exceptions pass through unchanged.
                if (e.Message.StartsWith(CT.FLT_POSTSCRIPT)) {
                    str += CT.StS.LiteralCommand;
                    str += CT.StS.Generic;
                    str += CT.StS.FontBasedLiteral;
                    str += CT.StS.Recommended;
                    str += CT.StS.HPGLExport;
                }
                throw new Exception(str);
            }

        }

        public void GetSupportedFormats(List<DrawingFormat> datas) {
            datas.Add(new DrawingFormat(LTF.PostScriptFiles, CT.PS_ENTITY_NAME, typeof(DALVEREX.DORROTRA.DataExchange.FileReaderEPS)));
            datas.Add(new DrawingFormat(LTF.EncapsulatedPostScriptFiles, CT.EPS_ENTITY_NAME, typeof(DALVEREX.DORROTRA.DataExchange.FileReaderEPS)));
        }

        public Image GetPreviewImage(string filename, ref string extrainfo) {
            return null;
        }
    }
}
