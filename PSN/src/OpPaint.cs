/*
 * Implements the painting operators, which turn the graphic state's path or sampled data into
 * calls on the output device. stroke, fill and eofill flatten the current path, convert the
 * current color from the 0..1 range to 0..255, draw through the device and then clear the path
 * with newpath. image and imagemask run a data procedure through ReadSampleData until they have
 * the bytes they need, unpack them sample by sample with ExtractSample into a 32-bit bitmap, and
 * place it with ImageCorners.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using DALVEREX.Genamo;

namespace PSN
{
	/// <summary>
	/// Implements the painting operators: stroke, fill, eofill, erasepage, image and imagemask.
	/// </summary>
	internal static class OpPaint
	{

		/// <summary>
		/// Strokes the current path with the current color at the current line width,
		/// using the current transformation matrix of the graphic state.
		/// </summary>
		/// <param name="ps">The execution context that does the stroke operation.</param>

		public static void  stroke(ExecutionContext ps)
		{
			// Curves are flattened into line segments before the path goes to the device.
			OpPath.flattenpath(ps);
			
			// Red, green and blue color of the graphic state
			double r, g, b;

			ps.GraphicState.GetRealColor(ps, out r, out g, out b);
			// Color components are truncated, not rounded: e.g. r = 0.5 gives (int)127.5 = 127.
			Color c = Color.FromArgb((int) (r*255), (int) (g*255), (int) (b*255));

			// The CTM is passed along with the line width, so the device can apply it when drawing
			// the line width.
			ps.GraphicState.device.DrawPath(ps.GraphicState.path, 
				c, ps.GraphicState.linewidth, ps.GraphicState.ctm);
			
			// The current path is cleared after painting, as with every painting operator here.
			OpPath.newpath(ps);
		} //end stroke()
		
		/// <summary>
		/// Fills the current path using the non-zero winding number rule.
		/// </summary>
		/// <param name="ps">The execution context that does the fill.</param>
		
		public static void fill(ExecutionContext ps)
		{
			// Open subpaths are closed first, because a fill covers only closed regions.
			ps.GraphicState.path.CloseAll();
			OpPath.flattenpath(ps);
			
			// Red, green and blue color of the graphic state
			double r, g, b;

			ps.GraphicState.GetRealColor(ps, out r, out g, out b);
			Color c = Color.FromArgb((int) (r*255), (int) (g*255), (int) (b*255));
			
			// FillMode.Winding is the non-zero winding number rule.
			ps.GraphicState.device.FillPath(ps.GraphicState.path, c, FillMode.Winding);
			
			OpPath.newpath(ps);
		} //end fill()
		
		/// <summary>
		/// Fills the current path using the even-odd filling rule.
		/// </summary>
		/// <param name="ps">The execution context that does the eofill.</param>
		
		public static void  eofill(ExecutionContext ps)
		{
			ps.GraphicState.path.CloseAll();
			OpPath.flattenpath(ps);
			
			// Red, green and blue color of the graphic state
			double r, g, b;

			ps.GraphicState.GetRealColor(ps, out r, out g, out b);
			Color c = Color.FromArgb((int) (r*255), (int) (g*255), (int) (b*255));
			
			// FillMode.Alternate is the even-odd rule: a point is filled when a ray from it
			// crosses the path an odd number of times.
			ps.GraphicState.device.FillPath(ps.GraphicState.path, c, FillMode.Alternate);
			
			OpPath.newpath(ps);
		} //end eofill()

		/// <summary>
		/// Clears current page installed as the "erasepage" operator in Adobe PostScript interpreters
		/// </summary>
		/// <param name="ps">The execution context that does the clear</param>
		public static void erasepage(ExecutionContext ps)
		{
			ps.GraphicState.device.Clear();
		}
	
		/// <summary>
		/// Extracts a sample from the given data using the given bit resolution at the given (byte-)position with the
		/// given (bit-)offset. By referencing bytepos and bitpos, more samples can be extracted from the "data" array.
		/// Only 1 and 8 bits per sample are supported; other depths throw a rangecheck Stop exception.
		/// Extracts the sample pointed to by bytepos and bitpos then advances the stream (passed by reference)
		/// pointed to by  bytepos and bitpos so that bytepos and bitpos immediately follow the sample in the
		/// data stream returned by this method. So that the next time this function is called the next sample is
		/// extracted from the data stream.
		/// </summary>
		/// <param name="bps">Bits per sample: 1 or 8.</param>
		/// <param name="data">The byte array containing the whole image (stream: e.g. from an fstream)</param>
		/// <param name="bytepos">Starting byte position of the next sample.</param>
		/// <param name="bitpos">Starting bit position of the next sample.</param>
		/// <returns>A sample read from the data byte array with offset bitpos/bytepos</returns>
		private static int ExtractSample(int bps, char[] data, ref int bytepos, ref int bitpos) 
		{
			int ret;
			
			switch (bps) 
			{
				case 1: // 1 bit per sample
					// valid result is 0 or 1; scaling would give result 0 or 255.
					ret = ((data[bytepos] >> (7 - bitpos)) & 1) * 255;
					break;
				case 8:
					ret = data[bytepos]; // one byte per sample, ret = bytepos
					break;
				default:
					throw new Stop(PostScriptError.rangecheck, "image => invalid / unsupported bit depth");
			}
			
			// The position moves on by bps bits and the loop carries whole bytes into bytepos;
			// with 8 bits from bitpos 0, bitpos returns to 0 and bytepos goes up by one.
			bitpos += bps;
			
			while (bitpos >= 8) 
			{
				bitpos -= 8;
				++bytepos;
			}
			
			return ret;
		} //end ExtractSample()
		
		/// <summary>
		/// Reads the (pixel) data from the (DataSrc) procedure.
		/// </summary>
		/// <param name="ps">The running PostScript program's execution context.</param>
		/// <param name="proc">The procedure to invoke to read data from for the image data</param>
		/// <param name="bytestoread">The number of bytes to read from (proc)</param>
		/// <returns>Byte array containing the data of the image to be painted on the current page.</returns>
		private static char[] ReadSampleData(ExecutionContext ps, TArray proc, long bytestoread) 
		{
			// The size is checked before allocation because the array length must fit in an int.
			if (bytestoread < 0 || bytestoread > int.MaxValue)
			{
				throw new Stop(PostScriptError.rangecheck, "image => image data size out of range");
			}
			
			// allocate data
			char [] data = new char[bytestoread];
			
			// read data
			int count = 0;
			while (count < bytestoread) 
			{
				// The stack depth is recorded so that the check below can tell whether the
				// procedure left exactly one new entry.
				int stksize = ps.OpStack.Count;
				// Each call to the data procedure supplies the next chunk of sample data as a
				// string.
				proc.Exec(ps);
				
				if (ps.OpStack.Count != (stksize + 1) || !(ps.PeekOp(-1) is TString)) 
				{
					throw new Stop(PostScriptError.rangecheck, "image procedure should put one and only one string on the operand stack");
				}
				
				TString s = (TString) ps.PeekOp(-1);
				ps.PopOp(1);
				// When the data ends early, the rest of the array keeps its default value of 0.
				if (s.Length == 0)
				{
					// an empty string ends the data source
					break;
				}
				// Characters past bytestoread in the last string are discarded.
				for (int i = 0; i < s.Length && count < bytestoread; i++) 
				{
					data[count++] = s.Get(i);
				}
			}
			
			return data;
		} //end ReadSampleData()
		
		/// <summary>
		/// Computes image corners in device space
		/// 		pos    xaxis
		/// 			+--->
		/// 			|
		/// 			|
		/// 			|
		/// 		  v
		/// 		yaxis
		/// </summary>
		/// <param name="ps">The execution context that gets passed around.</param>
		/// <param name="width">Width of the source image</param>
		/// <param name="height">Height of the source image</param>
		/// <param name="imagematrix">Image matrix given on the PostScript stack in a 6 element array.</param>
		/// <param name="pos">The point (x,y) in the generated image: a Point2d.</param>
		/// <param name="xaxis">The top right corner when the image is scaled.</param>
		/// <param name="yaxis">The bottom left corner of the generated image</param>
		private static void ImageCorners(ExecutionContext ps, int width, int height, Matrix2d imagematrix, out Point2d pos, out Point2d xaxis, out Point2d yaxis) 
		{
			// The three corners are image-space points: the origin, the end of the first row
			// (width, 0) and the start of the last row (0, height).
			pos =  new Point2d(0.0, 0.0);
			xaxis = new Point2d(width, 0.0);
			yaxis = new Point2d(0.0, height);
			// For example, with width 100, height 50 and image matrix [100 0 0 50 0 0], the
			// inverse maps (100,0) to (1,0) and (0,50) to (0,1), so the image fills the user-space
			// unit square before the CTM is applied.
			Matrix2d total = imagematrix.Inverse * ps.GraphicState.ctm; // image space is mapped to user space by the inverse image matrix, then by the CTM.
			pos.Transform(total);
			xaxis.Transform(total);
			yaxis.Transform(total);
		} //end ImageCorners()


		/// <summary>
		/// Paints a sampled image read from a procedure, in gray scale.
		/// </summary>
		/// <param name="ps">The execution context that does the image operation.</param>
		public static unsafe void image(ExecutionContext ps) 
		{
			// The data source is on top; width, height, bits per sample and matrix lie below it,
			// at -5 to -2.
			TAny data = ps.PeekOp(- 1);
			
			if (data is TDict) 
			{
				// Dictionary images are not supported, because they require the color models to be implemented
				throw new Stop(PostScriptError.typecheck, "image => dictionary images are a Level 2 feature not yet supported");
			}
			else if (data is TArray)
			{
                // Procedure images.
				TArray TArray = (TArray) data;
				if (TArray.Literal) // procedure must be executable
				{
					throw new Stop(PostScriptError.invalidaccess, "image => procedure is not an executable array");
				}
				
                // Width, height, bitspercomponent, matrix: 5 entries on stack
				int width = TNumber.Cast(ps.PeekOp(- 5)).IntValue;
				int height = TNumber.Cast(ps.PeekOp(- 4)).IntValue;
				int bitspercomponent = TNumber.Cast(ps.PeekOp(- 3)).IntValue;
				Matrix2d imagematrix = OpMatrix.ReadMatrix(ps, - 2);
				
				// Dimensions and depth are checked before any data is read, so a bad value does
				// not run the procedure.
				if (width <= 0 || height <= 0)
				{
					throw new Stop(PostScriptError.rangecheck, "image => invalid image dimensions");
				}
				if (bitspercomponent != 1 && bitspercomponent != 8)
				{
					throw new Stop(PostScriptError.rangecheck, "image => invalid / unsupported bit depth");
				}
				
				// Calculate bytes to read: each row starts on a byte boundary, rows * (columns * bitspercomponent / byte)
				long bytestoread = ((long) width * bitspercomponent + 7) / 8 * height;
				
				char [] data_ = ReadSampleData(ps, TArray, bytestoread);
				
				Point2d p, u, v;

				ImageCorners(ps, width, height, imagematrix, out p, out u, out v);

				int bitoffset = 0, byteoffset = 0;
				// Samples are written straight into the locked bitmap memory through a raw
				// pointer.
				Bitmap bi = new Bitmap(width, height);
				
				// Use fast unsafe-code to draw images into gray scale
				BitmapData biData = bi.LockBits(new System.Drawing.Rectangle(0, 0, bi.Width, bi.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				System.UInt32* raster = (System.UInt32*) biData.Scan0;
				// Stride is given in bytes, so dividing by 4 gives the row pitch in 32-bit pixels
				// used to index rows.
				int pixelsPerRow = biData.Stride / 4;
				// assuming 32 bit color for each pixel.
				
				for (int j = 0;j < height;j++)
				{
					for (int i = 0;i < width;i++) 
					{
						int sample = ExtractSample(bitspercomponent, data_, ref byteoffset, ref bitoffset);
						// The gray sample goes into red, green and blue, with alpha 0xFF for an
						// opaque pixel; e.g. 128 gives 0xFF808080.
						raster[i + (j * pixelsPerRow)] = (uint)(0xFF000000 | (uint)(sample << 16) | (uint)(sample << 8) | ((uint) sample));
					}
					if (bitoffset != 0) { bitoffset = 0; ++byteoffset; } // the next row starts on a new byte
				}
				
				bi.UnlockBits(biData);
				
				// The bitmap is drawn onto the parallelogram given by the three device-space
				// corners and then disposed.
				ps.GraphicState.device.DrawImage(bi, p, u, v);
				bi.Dispose();
				
				// All five operands are popped only after drawing, so a Stop leaves them on the
				// stack.
				ps.PopOp(5);
			}
			else 
			{
				throw new Stop(PostScriptError.typecheck, "image => invalid operand type");
			}
		} //end image


		/// <summary>
		/// Paints the current color through a 1 bit mask read from a procedure.
		/// </summary>
		/// <param name="ps">The execution context that does the imagemask operation.</param>
		public static unsafe void imagemask( ExecutionContext ps)
		{
			TAny data = ps.PeekOp(- 1);
			
			if (data is TDict) 
			{
				// Dictionary images are not supported, because they require the color models to be implemented
				throw new Stop(PostScriptError.typecheck, "imagemask => dictionary images are a Level 2 feature not yet supported");
			}
			else if (data is TArray)
			{
				// Procedures
				TArray TArray = (TArray) data;
				
				if (TArray.Literal) // procedure must be executable
				{
					throw new Stop(PostScriptError.invalidaccess, "imagemask => procedure is not an executable array");
				}
				
				// Width, height, polarity, matrix: 5 entries on stack - unlike image - imagemasks do not describe bits per component
				int width = TNumber.Cast(ps.PeekOp(- 5)).IntValue;
				int height = TNumber.Cast(ps.PeekOp(- 4)).IntValue;
				// In place of bits per sample, the third operand is the polarity boolean that
				// decides which bit value paints.
				bool mask = TBool.Cast(ps.PeekOp(- 3)).Value;
				Matrix2d imagematrix = OpMatrix.ReadMatrix(ps, - 2);
				
				if (width <= 0 || height <= 0)
				{
					throw new Stop(PostScriptError.rangecheck, "imagemask => invalid image dimensions");
				}
				
				// Calculate bytes to read: each row starts on a byte boundary, rows * (columns / byte)
				long bytestoread = ((long) width + 7) / 8 * height;
				
				char [] data_ = ReadSampleData(ps, TArray, bytestoread);
				Point2d p, u, v;

				ImageCorners(ps, width, height, imagematrix, out p, out u, out v);
				
				double r, g, b;

				ps.GraphicState.GetRealColor(ps, out r, out g, out b);
				int red = (int) (r * 255);
				int green = (int) (g * 255);
				int blue = (int) (b * 255);

				int bitoffset = 0, byteoffset = 0;
				Bitmap bi = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				
				// maskpixel has the current color with alpha 0, so it is transparent; rasterline
				// is the same color with alpha 255, so it is opaque.
				uint maskpixel = (uint)((red << 16) | (green << 8) | blue);
				uint rasterline = (uint)((255 << 24) | (red << 16) | (green << 8) | blue);
				uint colorfuel; //unpainted
				
				// Use fast unsafe-code to write the mask pixels
                BitmapData biData = bi.LockBits(new System.Drawing.Rectangle(0, 0, bi.Width, bi.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                System.UInt32* raster = (System.UInt32*)biData.Scan0;
				int pixelsPerRow = biData.Stride / 4;
				// assuming 32 bit color for each pixel.
				
				for (int j = 0;j < height;j++)
				{
					for (int i = 0;i < width;i++) 
					{
						int sample = ExtractSample(1, data_, ref byteoffset, ref bitoffset);
						
						// A pixel is painted when its bit matches the polarity: with true, set
						// bits (sample 255) paint; with false, clear bits paint; every other pixel
						// is left transparent.
						if ((sample != 0) & mask) 
						{
							colorfuel = rasterline;
						}
						else if ((sample == 0) & !mask) 
						{
							colorfuel = rasterline;
						}
						else 
						{
							colorfuel = maskpixel;
						}
						
						raster[i + (j * pixelsPerRow)] = colorfuel;
					}
					// Leftover bits at the end of a row are skipped, because each row of the mask
					// data starts on a new byte.
					if (bitoffset != 0) { bitoffset = 0; ++byteoffset; } // the next row starts on a new byte
				}
				bi.UnlockBits(biData);
				
				ps.GraphicState.device.DrawImage(bi, p, u, v);
				bi.Dispose();
				
				ps.PopOp(5);
			}
			else 
			{
				throw new Stop(PostScriptError.typecheck, "imagemask => invalid operand type");
			}
		} //end imagemask

		
		/// <summary>
		/// Registers all the painting operators with the given interpreter.
		/// </summary>
		/// <param name="i">The interpreter to use with these paint operators.</param> 
		public static void  Register(Interpreter i)
		{
			// Each entry binds a PostScript painting operator name to its method.
			i.RegisterSystemOp("stroke", new OperandDelegate(stroke));
			i.RegisterSystemOp("fill", new OperandDelegate(fill));
			i.RegisterSystemOp("eofill", new OperandDelegate(eofill));
			i.RegisterSystemOp("erasepage", new OperandDelegate(erasepage));
			i.RegisterSystemOp("image", new OperandDelegate(image));
			i.RegisterSystemOp("imagemask", new OperandDelegate(imagemask));
		} 
	} //end class OpPaint
} //end namespace PSN
