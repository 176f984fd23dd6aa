/*
 * Writes a drawing as .dig XML through DIGFileIO, gzip-compressing it when the CompressFile system
 * variable is set. An optional entity filter limits what is saved, and the insertion base is
 * always the origin. On failure the error text is copied to the clipboard, shown in a message box,
 * and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// .digファイルへ出力するクラス
	/// </summary>
	public class FileWriterDIG : IFileWriter
	{
		/// <summary>
		/// ビューの図面データをファイルへ出力する
		/// </summary>
		public void WriteStream(Stream stream, Drawing source, BlockDefinition rootblock, Genamo.Set<Genamo.LinkListNode<Entity>> filter = null)
		{
			try
			{
                Stream targetStream = stream;
                // Compression is decided by the current system setting, not by the target file's
                // name.
                if (CoreAPI.SystemVariables.CompressFile)
                {
                    // Built without leaveOpen, so closing this wrapper also closes the caller's
                    // stream.
                    targetStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress);
                }

				// The set is copied into a list because SaveDrawing takes a list; null means all
				// entities.
				List<Genamo.LinkListNode<Entity>> filterlist = null;
				if(filter != null)
					filterlist = new List<Genamo.LinkListNode<Entity>>(filter);

				Genamo.Point2d insbase = Genamo.Point2d.Origo;
				DIGFileIO.SaveDrawing(targetStream, source, rootblock, true, filterlist, insbase);

                // Closing the GZipStream writes the final compressed block, so skipping it would
                // leave a truncated file. Uncompressed streams are left open for the caller.
                if (CoreAPI.SystemVariables.CompressFile)
                {
                    targetStream.Close();
                }
			}
			catch(Exception e)
			{
				// Includes the stack trace so the copied clipboard text can be pasted into a
				// report.
				string info = CL.DIG_WRITE_ERROR + e.Message + Strings.NewLine + e.StackTrace;
				System.Windows.Forms.Clipboard.SetText(info);
				System.Windows.Forms.MessageBox.Show(info);

				// この時点でファイルへの書き出しは失敗しているから、ここで例外は外に投げてしまう。
				throw;
			}
		}

		/// <summary>
		/// 対応しているフォーマットを教える
		/// </summary>
		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(xio.BST_FORMAT_NAME, xio.BST_FORMAT_EXTENSION, typeof(FileWriterDIG)));
		}
	}
}
