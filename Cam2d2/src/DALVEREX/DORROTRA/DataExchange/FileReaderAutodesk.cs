/*
 * Adds DWG and DXF import and reads those drawings, plus STEP, STL and IGES models, through the
 * Eyeshot translators, and puts the results into the target Drawing with EyeshotConverter.
 * GetPreviewImage takes the thumbnail stored inside a drawing file by walking its binary layout,
 * without loading the drawing itself. ReadStream, and ReadStreamOLD which reaches its translator
 * through reflection, set a unit scale from the file name only when the stream is a FileStream.
 * They then run the translator and insert the model entities under rootblock. After that, each
 * non-empty drawing sheet goes into a new block of its own. One converter serves the model and all
 * sheets, so the hatch patterns given to it once apply to both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using EyeshotConverter = DALVEREX.DORROTRA.DataExchange.EyeshotConverter;
using Entity = DALVEREX.DORROTRA.Entity;
using System.Reflection;
using Block = DALVEREX.DORROTRA.BlockDefinition;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange
{
    public class FileReaderAutodesk : IFileReader
    {
        public Image GetPreviewImage(string filename, ref string extrainfo)
        {
            // FileShare.ReadWrite lets the preview be read even while another process has the file
            // open for writing.
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var reader = new BinaryReader(fs);
                // Only files whose first two bytes are 'A' then 'C' are examined, and anything
                // else returns null, so the caller gets no preview instead of an exception; the ||
                // stops after a first-byte mismatch.
                if (reader.ReadByte() != 'A' || reader.ReadByte() != 'C')
                {
                    fs.Close();

                    return null;
                }

                // The Int32 stored at offset 0x0D is taken as the absolute file position of the
                // image section.
                reader.BaseStream.Seek(0x0D, SeekOrigin.Begin);

                int previewaddress = reader.ReadInt32();

                reader.BaseStream.Seek(previewaddress, SeekOrigin.Begin);

                // The section must start with exactly these 16 bytes; a short read at the end of
                // the file or any differing byte returns null.
                var startSentinel = new byte[]
                    {0x1F, 0x25, 0x6D, 0x07, 0xD4, 0x36, 0x28, 0x28, 0x9D, 0x57, 0xCA, 0x3F, 0x9D, 0x44, 0x10, 0x2B};
                var sent = reader.ReadBytes(16);
                if(sent.Length != 16)
                {
                    return null;
                }
                for (int i = 0; i < 16; i++)
                {
                    if (startSentinel[i] != sent[i])
                        return null;
                }

                reader.ReadInt32(); //overall size of image area
                // A count byte gives how many directory records follow; each known record is a
                // code byte plus two Int32 values, and both values must be read even for ignored
                // codes so the next code starts at the right byte.
                var numberofimageheadersdetected = reader.ReadByte();
                int headerstartbmp = 0,
                    headerstartpng = 0,
                    datastartbmp = 0,
                    datastartpng = 0;
                bool bmpfound = false, pngfound = false;

                // A section that lists no records has no image to return.
                if (numberofimageheadersdetected == 0)
                {
                    return null;
                }

                for (int i = 0; i < numberofimageheadersdetected; i++)
                {
                    int code = reader.ReadByte();

                    switch (code)
                    {
                        case 0x01: //header 
                            reader.ReadInt32(); //start address
                            reader.ReadInt32(); //header length
                            break;
                        case 0x02: //bmp
                            bmpfound = true;
                            // For bitmap and PNG records the first Int32 is used as an absolute
                            // start position and the second as the number of bytes to read from
                            // there.
                            headerstartbmp = reader.ReadInt32();
                            datastartbmp = reader.ReadInt32();
                            break;
                        case 0x03: //wmf
                            reader.ReadInt32();
                            reader.ReadInt32();
                            break;
                        case 0x06: //png
                            pngfound = true;
                            headerstartpng = reader.ReadInt32();
                            datastartpng = reader.ReadInt32();
                            break;
                    }
                }

                // A bitmap record takes priority, and the PNG record is only tried when no bitmap
                // record was listed.
                if (bmpfound)
                {
                    reader.BaseStream.Seek(headerstartbmp, SeekOrigin.Begin);
                    // The stored bitmap has no file header. The little-endian 16-bit value at
                    // bytes 0x0E–0x0F of the block is read as version, and any value below 8 gives
                    // no preview.
                    var headeraddrbmpbytes = reader.ReadBytes(datastartbmp);
                    var version = headeraddrbmpbytes[0x0F] * 0x100 + headeraddrbmpbytes[0x0E];
                    if (version < 8)
                        return null;
                    // The buffer is 14 bytes longer, so a bitmap file header can be put in front
                    // of the stored block and Image.FromStream can decode it. Bytes 0–1 get the
                    // bitmap signature. Bytes 10–11 get the low half of the pixel-data offset, set
                    // one way for version 8 and another for higher versions. All other header
                    // bytes stay zero.
                    var bih = new byte[datastartbmp + 14];
                    bih[0] = 0x42;
                    bih[1] = 0x4D;
                    if (version == 8)
                    {
                        bih[10] = 0x36;
                        bih[11] = 0x04;
                    }
                    else
                    {
                        bih[10] = 0x36;
                        bih[11] = 0x00;
                    }

                    // The stored block follows the 14-byte header, so a 1000-byte block gives a
                    // 1014-byte buffer.
                    headeraddrbmpbytes.CopyTo(bih, 14);
                    return Image.FromStream(new MemoryStream(bih)) as Bitmap;
                }

                if (pngfound)
                {
                    reader.BaseStream.Seek(headerstartpng, SeekOrigin.Begin);
                    // PNG bytes need no added header and are decoded as they are read.
                    return Image.FromStream(new MemoryStream(reader.ReadBytes(datastartpng))) as Bitmap;
                }

                return null;
            }
        }



        /// <summary>
        /// Runs the STEP reader synchronously and inserts its entities, layers and blocks under
        /// rootblock without passing a scale; viewextents and readvariables are not used, and inspt
        /// is always null.
        /// </summary>
        void ReadStreamSTEP(FileStream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
        {
            inspt = null;
            var read = new ReadSTEP(stream);
            read.DoWork();
            var converter = new EyeshotConverter();
            converter.InsertEyeshotObjects(target, rootblock, read.Entities, read.Layers, read.Blocks);
        }
        /// <summary>
        /// The STL reader yields entities only, so null is passed for layers and blocks.
        /// </summary>
        void ReadStreamSTL(FileStream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
        {
            inspt = null;
            var read = new ReadSTL(stream, true);
            read.DoWork();
            var converter = new EyeshotConverter();
            converter.InsertEyeshotObjects(target, rootblock, read.Entities, null, null);
        }


        /// <summary>
        /// Loads the translator assembly from a file at run time and drives its ReadAutodesk type
        /// through reflection; otherwise it follows the same steps as ReadStream. It throws when
        /// the redistributable check fails or the assembly file is absent.
        /// </summary>
        public void ReadStreamOLD(Stream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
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
            // The insertion point is always the origin for this format.
            inspt = new Point2d(0.0, 0.0);

            string _File;
            // The assembly file is chosen to match the bitness of the running process.
            if (Environment.Is64BitProcess == true)
            {
                _File = Path.Combine(CoreAPI.PathBin, Constants.DLLAUTOCAD);

            }
            else
            {
                _File = Path.Combine(CoreAPI.PathBin, Constants.DLLAUTOCAD32);
            }
            if (!File.Exists(_File))
            {
                throw new Exception(_File +
                                    " could not be found! please reinstall or repair the current version of DaNalyzer to resolve this issue.");
            }
            Type type = null;
            // The first exported type named ReadAutodesk, compared without regard to case, is
            // used.
            var exportedTypes = Assembly.LoadFrom(_File).GetExportedTypes();
            if (exportedTypes.Length > 0)
            {
                foreach (var item in exportedTypes)
                {
                    if (item.Name.Equals("ReadAutodesk", StringComparison.OrdinalIgnoreCase))
                    {
                        type = item;
                        break;
                    }
                }
            }

            if (type != null)
            {
                // Only a constructor taking exactly (Stream, string, bool, bool) is accepted, and
                // it is invoked with the stream, null, false and false.
                var constructor = type.GetConstructor(new[] { typeof(Stream), typeof(string), typeof(bool), typeof(bool) });
                if (constructor != null)
                {
                    var _dxfReader = constructor.Invoke(new object[] { stream, null, false, false });
                    // Casting to ReadFileAsyncWithBlocksAndLayers gives typed access to DoWork,
                    // Entities, Layers and Blocks. Properties that exist only on the loaded type
                    // are set by reflection, before DoWork, so that they take effect on the read.
                    var obj = _dxfReader as ReadFileAsyncWithBlocksAndLayers;
                    type.GetProperty("UseAbsoluteCoordinates").SetValue(_dxfReader, true);
                    var explode = type.GetProperty("ExplodeDimensions");
                    var dims = (bool)explode.GetValue(_dxfReader);
                    explode.SetValue(_dxfReader, false); //not reliable
                    obj.DoWork();
                    // Hatch patterns are taken from the reader after DoWork and given to the
                    // converter before any entity is inserted.
                    var hatches = (HatchPatternKeyedCollection)type.GetProperty("HatchPatterns").GetValue(_dxfReader);
                    var converter = new EyeshotConverter();
                    converter.hatches = hatches;
                    converter.InsertEyeshotObjects(target, rootblock, obj.Entities, obj.Layers, obj.Blocks, scale);
                    var sheets = type.GetProperty("DrawingSheets", BindingFlags.Public | BindingFlags.Instance).GetValue(_dxfReader) as SheetKeyedCollection;
                    if (sheets != null)
                    {
                        // n counts only sheets that have entities, and names are built the same
                        // way as in ReadStream.
                        var n = 1;
                        foreach (var sheet in sheets)
                        {
                            if (sheet.Entities.Count > 0)
                            {
                                var block = new Block("Sheet_" + n + "_" + target.Blocks.Count + "_" + sheet.Name);
                                var lblock = target.AddBlock(block);
                                n++;
                                // Unlike ReadStream, sheets here go through InsertEyeshotObjects
                                // with its extra false argument rather than InsertSheet.
                                converter.InsertEyeshotObjects(target, lblock, sheet.Entities, obj.Layers, obj.Blocks, scale, false);
                            }
                        }
                    }
                }
                else
                {
                    // When the constructor or type is missing, a message is shown and the method
                    // returns without throwing, leaving target unchanged.
                    MessageBox.Show("Constructor ReadAutodesk could not be found in DaNCADIO2018.DLL, please verify and update if nescessary");
                    return;
                }
            }
            else
            {
                MessageBox.Show("DaNCADIO2018.DLL could not be found");
            }
        }

        /// <summary>
        /// Main DWG/DXF reader, which uses ReadAutodesk directly. ExplodeDimensions is set to true
        /// and SkipLayouts to false, so layouts are not skipped and sheet entities can come back in
        /// DrawingSheets.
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
            // The insertion point is always the origin for this format.
            inspt = new Point2d(0.0, 0.0);
            var read = new ReadAutodesk(stream, null, true, false);
            read.ExplodeDimensions = true;
            read.SkipLayouts = false;
            read.DoWork();
            
            var hatches = read.HatchPatterns;
            var converter = new EyeshotConverter();
            converter.hatches = hatches;
            // Model entities go into rootblock, scaled by the factor from the file name; sheets
            // follow in separate blocks.
            converter.InsertEyeshotObjects(target, rootblock, read.Entities, read.Layers, read.Blocks, scale);
            var sheets = read.DrawingSheets;
            if (sheets != null)
            {
                var n = 1;
                foreach (var sheet in sheets)
                {
                    if (sheet.Entities.Count > 0)
                    {
                        // n counts only non-empty sheets, so the numbers stay consecutive, and the
                        // current block count keeps names distinct: for example, the second
                        // non-empty sheet named A1, with 5 blocks in target, becomes Sheet_2_5_A1.
                        var block = new Block("Sheet_" + n + "_" + target.Blocks.Count + "_" + sheet.Name);
                        var lblock = target.AddBlock(block);
                        n++;
                        converter.InsertSheet(target, lblock, sheet.Entities, read.Layers, read.Blocks, scale);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as the STEP reader, with no scale; inspt is always null.
        /// </summary>
        public void ReadStreamIGES(Stream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
        {
            inspt = null;
            var read = new ReadIGES(stream, true);
            read.DoWork();
            var converter = new EyeshotConverter();
            converter.InsertEyeshotObjects(target, rootblock, read.Entities, read.Layers, read.Blocks);
        }

        /// <summary>
        /// Both entries map to this reader; the second filter accepts .dwg and .dxf together, and
        /// it also offers All Files.
        /// </summary>
        public void GetSupportedFormats(List<DrawingFormat> datas)
        {
            datas.Add(new DrawingFormat(LTF.DXFFiles, Constants.ACADMODEL_FILTER, typeof(FileReaderAutodesk)));
            datas.Add(new DrawingFormat(LTF.DWGFiles, "AUTOCAD *.dwg *.dxf | *.dwg;*.dxf|All Files|*.*", typeof(FileReaderAutodesk)));

        }
    }
}
