/*
 * Reads the ICDF binary format, in which images are stored as tagged records with embedded PNG
 * data. A file opens with a signature string and a version byte, followed by Int32 tags from
 * ICDFEntityType until EOF. GetPreviewImage decodes only the first record, which must be a
 * preview, and ReadStream adds each Image record to rootblock as an EntityImage. Both go through
 * ReadBinaryPngAndSize, which reads a length-prefixed PNG.
 */
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Block = DALVEREX.DORROTRA.BlockDefinition;
using Entity = DALVEREX.DORROTRA.Entity;
using EntityImage = DALVEREX.DORROTRA.CAD.EntityImage;
using EyeshotConverter = DALVEREX.DORROTRA.DataExchange.EyeshotConverter;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Control;
using devDept.Eyeshot;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.DataExchange
{
    public class FileReaderICDF : IFileReader
    {
        /// <summary>
        /// Values are stored as Int32 tags, so Preview is 0, Image is 1, and 999 ends the record
        /// list.
        /// </summary>
        public enum ICDFEntityType
        {
            Preview,
            Image,
            EOF = 999
        };

        /// <summary>
        /// Expects the signature, a version byte, a first tag of 0 (Preview) and one more byte,
        /// then the PNG. Any other first tag, or any exception such as a truncated file, returns
        /// null.
        /// </summary>
        public Image GetPreviewImage(string filename, ref string extrainfo)
        {
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);

                    // BinaryReader.ReadString reads a length-prefixed string, so the signature
                    // must have been written that way.
                    string signature = br.ReadString();
                    if (signature != Constants.DALVEREX_ICDF_SIGNATURE)
                        return null;
                    int version = br.ReadByte();
                    if (br.ReadInt32() != 0)
                        return null;
                    byte b = br.ReadByte();

                    Image bmp = ReadBinaryPngAndSize(br);
                    return bmp;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void GetSupportedFormats(List<DrawingFormat> datas)
        {
            datas.Add(new DrawingFormat(Constants.NAMEICDF, Constants.ICDF_FILTER, typeof(FileReaderICDF)));
        }

        public void ReadStream(Stream stream, Drawing target, LinkListNode<Block> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
        {
            ICDFEntityType icdfenttype;
            BinaryReader br = new BinaryReader(stream);
            string signature = br.ReadString();
            inspt = new Point2d(0.0, 0.0);
            if (signature != Constants.DALVEREX_ICDF_SIGNATURE)
                throw new Exception("Not an ICDF File");
            byte version = br.ReadByte();

            // Reads tags until EOF; a stream that ends without the EOF tag makes ReadInt32 throw
            // EndOfStreamException.
            while ((icdfenttype = (ICDFEntityType)br.ReadInt32()) != ICDFEntityType.EOF)
            {
                switch (icdfenttype)
                {
                    case ICDFEntityType.Preview:
                        br.ReadByte();
                        // The preview is decoded only to move the reader past its bytes, and the
                        // result is discarded.
                        ReadBinaryPngAndSize(br);
                        break;
                    case ICDFEntityType.Image:
                        ReadImage(br, target, rootblock);
                        break;
                }
            }
        }

        /// <summary>
        /// The record layout is one byte, then four doubles (px, py, x, y) and a length-prefixed
        /// PNG; the four values go to EntityImage with 0 as the third argument.
        /// </summary>
        private void ReadImage(BinaryReader br, Drawing target, LinkListNode<Block> rootblock)
        {
            br.ReadByte(); //footer
            double px = br.ReadDouble();
            double py = br.ReadDouble();
            double x = br.ReadDouble();
            double y = br.ReadDouble();
            Image img = ReadBinaryPngAndSize(br);
            EntityImage curEnt = new EntityImage(img, px, py, 0, x, y);
            target.AddEntity(rootblock, curEnt);
            // The decoded image is disposed right after the entity is added.
            img.Dispose();
        }

        /// <summary>
        /// Reads an Int32 byte count and then that many bytes of image data. The result is copied
        /// into a new Bitmap because an Image from Image.FromStream depends on its stream, and the
        /// copy lets both be disposed here.
        /// </summary>
        private Image ReadBinaryPngAndSize(BinaryReader br)
        {
            Int32 count = br.ReadInt32();
            byte[] bytes = br.ReadBytes(count);
            MemoryStream ms = new MemoryStream();
            ms.Write(bytes, 0, count);
            ms.Position = 0;
            var src = Image.FromStream(ms);
            var image = new Bitmap(src);
            src.Dispose();
            ms.Close();
            ms.Dispose();
            return image;
        }
    }
}
