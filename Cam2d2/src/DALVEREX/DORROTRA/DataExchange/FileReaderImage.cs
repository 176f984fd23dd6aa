/*
 * Loads a GIF, JPEG or PNG file as a single image entity and makes small previews of image files.
 * The formats are offered only when the "ImageEmbedding" subscription check passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
  
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.DataExchange
{
	class FileReaderImage : IFileReader
	{
		public Image GetPreviewImage(string filename, ref string extrainfo)
		{
			try
			{
				Bitmap image;
				// The pixels are copied into a new bitmap so that the file is released when the
				// bitmap read from the file is disposed.
				using (Bitmap origImg = new Bitmap(filename))
				{
					image = new Bitmap(origImg);
				}
				if (image.Width > image.Height)
				{
					// For a landscape image the width is fixed at 205. For example, 410x205 gives
					// 205x102, after integer division of 42025 by 410.
					return image.GetThumbnailImage(205, 205 * image.Height / image.Width, null, IntPtr.Zero);
				}
				else
				{
					// A 200x400 image yields 85x170.
					return image.GetThumbnailImage(170 * image.Width / image.Height, 170, null, IntPtr.Zero);
				}
			}
			catch
			{
				// Any failure, such as a missing file or one that is not an image, gives no
				// preview.
				return null;
			}
		}

		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			if(!CoreAPI.HasSubcription("ImageEmbedding", true, true, true))
			{
				return;
			}
			datas.Add(new DrawingFormat("GIF-files (*.GIF)", "*.gif", typeof(FileReaderImage)));
			datas.Add(new DrawingFormat("JPEG-files (*.JPG)", "*.jpg", typeof(FileReaderImage)));
			datas.Add(new DrawingFormat("PNG-files (*.PNG)", "*.png", typeof(FileReaderImage)));
		}

		public void ReadStream(Stream stream, Drawing drawing, LinkListNode<BlockDefinition> rootblock,
							   ref Extents2d viewextents, out Point2d inspt, bool readvariables = true)
		{
			inspt = new Point2d(0, 0);
			Bitmap bitmap = new Bitmap(stream);
			// 25.4 mm per inch divided by dots per inch gives the size of one pixel in
			// millimetres, about 0.2646 at 96 dpi.
			double uw = 25.4 / bitmap.HorizontalResolution;
			double uh = 25.4 / bitmap.VerticalResolution;
			EntityImage res = new EntityImage(bitmap, 0, 0, 0, uw, uh);
			CoreAPI.AddEntity(rootblock, res);
		}
	}
}
