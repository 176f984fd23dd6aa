/*
 * Reads DWF and DWFX files with Eyeshot's ReadDWF and converts them into the target Drawing,
 * following the same steps as the DWG reader. Dimensions are exploded, and the model is scaled by
 * a factor from the file name, used only for FileStreams. Model entities go under rootblock, and
 * each non-empty sheet goes into a new block named from its sheet counter, the block count and the
 * sheet name. No preview is offered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using DALVEREX.DORROTRA.CAD;
using EyeshotConverter = DALVEREX.DORROTRA.DataExchange.EyeshotConverter;
using Entity = DALVEREX.DORROTRA.Entity;
using Block = DALVEREX.DORROTRA.BlockDefinition;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange
{
    public class FileReaderDWF : IFileReader
    {
    

        public Image GetPreviewImage(string filename, ref string extrainfo)
        {
            return null;
        }

        /// <summary>
        /// Throws Exception("Download") when the 2015 redistributable check fails, before anything
        /// is read from the stream.
        /// </summary>
        public void ReadStream(Stream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
        {
            if (!CoreAPI.CheckVSRedistributable(2015))
            {
                throw new Exception("Download");
            }
            var scale = 1.0;
            //Scale an Autodesk File to meters to match the other formats, since it's file based only if the fstream is a real file stream, otherwise assume inches (higher up may cause autodetect based on filename)
            if (stream is FileStream fs)
            {
                scale = CoreAPI.CalcUnitlessFileScaleNew(fs.Name);
            }
            // Unlike the DWG reader, the insertion point is left null.
            inspt = null;

            var DWFOBJ = new ReadDWF(stream);
            DWFOBJ.ExplodeDimensions = true;
            DWFOBJ.DoWork();
            
            var converter = new EyeshotConverter();
            converter.InsertEyeshotObjects(target, rootblock, DWFOBJ.Entities, DWFOBJ.Layers, DWFOBJ.Blocks, scale);
            var sheets = DWFOBJ.DrawingSheets;
            if (sheets != null)
            {
                // n counts only non-empty sheets, so for example the third sheet, if the second is
                // empty, is numbered 2.
                var n = 1;
                foreach (var sheet in sheets)
                {
                    if (sheet.Entities.Count > 0)
                    {
                        var block = new Block("Sheet_" + n + "_" + target.Blocks.Count + "_" + sheet.Name);
                        var lblock = target.AddBlock(block);
                        n++;
                        converter.InsertSheet(target, lblock, sheet.Entities, DWFOBJ.Layers, DWFOBJ.Blocks, scale);
                    }
                }
            }
        }

        public void GetSupportedFormats(List<DrawingFormat> datas)
        {
            // Both extensions get separate entries that share one label and this reader type.
            datas.Add(new DrawingFormat(LTF.DWFFiles, "DWF (*.dwf)|*.dwf|", typeof(FileReaderDWF)));
            datas.Add(new DrawingFormat(LTF.DWFFiles, "DWFX (*.dwfx)|*.dwfx|", typeof(FileReaderDWF)));
        }
    }
}
