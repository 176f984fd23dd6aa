/*
 * Builds the PDF objects for a document's page tree, per-page resources, RGB images, content
 * streams and tiling patterns, each serialising itself as an "ID 0 obj … endobj" block from
 * FinalOutput. PDFObjectPages owns its pages; each PDFObjectPage creates its own content stream
 * and creates a resource dictionary only when the first image or pattern is registered. Content
 * streams give their /Length as a reference to a separate PDFObjectLength object, which reads the
 * stream's data size only when it is itself written. Patterns are shared: FindOrCreatePattern
 * reuses an existing pattern from the writer's object list when its size and drawing code match.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Turtle
{
	class PDFObjectPages : PDFObject
	{
		private List<PDFObjectPage> pages = new List<PDFObjectPage> ();

		public PDFObjectPages(PainterPDF writer) : base(writer)
		{
		}

		/// <summary>
		/// The new page is attached to this tree, and its position in the list fixes its order in
		/// /Kids.
		/// </summary>
		public PDFObjectPage AddPage ()
		{
			PDFObjectPage page = new PDFObjectPage (writer, this);
			pages.Add (page);
			return page;
		}


		public override List<byte> FinalOutput ()
		{
			List<byte> output = new List<byte> ();

			AppendLine (output, StrUtil.Format (ID) + " 0 obj");
			AppendLine (output, "<<");
			AppendLine (output, "/Type /Pages");
			var kids = new List<string> ();
			foreach (PDFObjectPage page in pages)
				kids.Add (page.RefString);
			// The /Kids references follow AddPage order, and /Count is the same list's size, so
			// the two always agree.
			AppendLine (output, "/Kids [" + string.Join (" ", kids.ToArray ()) + "]");
			AppendLine (output, "/Count " + StrUtil.Format (pages.Count));
			AppendLine (output, ">>");
			AppendLine (output, "endobj");

			return output;
		}
	}

	class PDFObjectPage : PDFObject
	{
		public PDFObjectStream Contents;

		/// <summary>
		/// Stays null until AddResource is first called, so a page without images or patterns
		/// writes no /Resources entry.
		/// </summary>
		private PDFObjectResources Resources;

		public PDFObjectPages Pages;

		public PDFObjectPage (PainterPDF writer, PDFObjectPages pages) : base(writer)
		{
			Contents = new PDFObjectStream(writer);
			Pages = pages;
			this.writer = writer;
		}

		public override List<byte> FinalOutput ()
		{
			List<byte> output = new List<byte> ();

			AppendLine (output, StrUtil.Format (ID) + " 0 obj");
			AppendLine (output, "<<");
			AppendLine (output, "/Type /Page");
			AppendLine (output, "/Parent " + Pages.RefString);
			AppendLine (output, "/Contents " + Contents.RefString);
			if (Resources != null)
				AppendLine (output, "/Resources " + Resources.RefString);
			// PDF measures in points (72 per inch, 25.4 mm per inch), so millimetres are
			// multiplied by 72/25.4; for example, 210 mm becomes about 595.28 points. Every page
			// takes its size from the writer, so all pages share one MediaBox.
			string width_str = PainterPDF.RTOS (writer.PaperWidthMM * 2.834645669291339);
			string height_str = PainterPDF.RTOS (writer.PaperHeightMM * 2.834645669291339);
			AppendLine (output, "/MediaBox [0 0 " + width_str + " " + height_str + "]");
			AppendLine (output, ">>");
			AppendLine (output, "endobj");

			return output;
		}

		public void AddResource (PDFObject resobj)
		{
			if (Resources == null)
				Resources = new PDFObjectResources (writer);
			Resources.AddResource (resobj);
		}
	}

	class PDFObjectResources : PDFObject
	{
		private List<PDFObjectImage> Images = new List<PDFObjectImage> ();
		private List<PDFObjectPattern> Patterns = new List<PDFObjectPattern> ();

		public PDFObjectResources (PainterPDF writer) : base(writer)
		{
		}

		public override List<byte> FinalOutput ()
		{
			List<byte> output = new List<byte> ();

			AppendLine (output, StrUtil.Format (ID) + " 0 obj");
			AppendLine (output, "<<");
			// Each subdictionary is written only when it has entries; with neither, the result is
			// an empty "<< >>" dictionary.
			if (Images.Count > 0) {
				var img_res = new List<string> ();
				foreach (PDFObjectImage img in Images)
					img_res.Add ("/" + img.ResourceName + " " + img.RefString);
				AppendLine (output, "/XObject <<" + string.Join (" ", img_res.ToArray ()) + " >>");
			}
			if (Patterns.Count > 0) {
				var pat_res = new List<string> ();
				foreach (PDFObjectPattern pat in Patterns)
					pat_res.Add ("/" + pat.ResourceName + " " + pat.RefString);
				AppendLine (output, "/Pattern <<" + string.Join (" ", pat_res.ToArray ()) + " >>");
			}
			AppendLine (output, ">>");
			AppendLine (output, "endobj");

			return output;
		}

		public static int uniquecnt = 0;

		/// <summary>
		/// Only images and patterns are accepted, and any other type throws. Contains keeps an
		/// object that is registered twice from being listed twice under the same resource name.
		/// </summary>
		public void AddResource (PDFObject obj)
		{
			if (obj is PDFObjectImage)
			{
				if (!Images.Contains (obj as PDFObjectImage))
					Images.Add (obj as PDFObjectImage);
			}
			else if (obj is PDFObjectPattern)
			{
				if (!Patterns.Contains (obj as PDFObjectPattern))
					Patterns.Add (obj as PDFObjectPattern);
			}
			else
				throw new Exception ("Resources of type " + obj.GetType ().UnderlyingSystemType.ToString () + " not supported");
		}
	}

	class PDFObjectImage : PDFObject
	{
		private int width, height;
		public readonly string ResourceName;

		public PDFObjectImage (PainterPDF writer, Picture pic)
			: base(writer)
		{
			PictureToImageData (pic);
			width = pic.Width;
			height = pic.Height;
			// The counter is static, so names run Image1, Image2 and so on across all writers in
			// the process, not per document.
			ResourceName = "Image" + StrUtil.Format (imageidcnt++);
		}

		static int imageidcnt = 1;

		private void PictureToImageData (Picture pic)
		{
			// Each pixel becomes six hex digits (RR GG BB) for the /ASCIIHexDecode filter.
			SoftPicture sp = pic.ToSoftPicture ();
			StringBuilder sbdata = new StringBuilder ();
			int cnt = 0;
			// The rows are emitted starting from the SoftPicture's last row (j = Height - 1) and
			// ending with row 0, while columns run left to right.
			int j = sp.Height - 1;
			for (int i = 0; i < sp.Height; ++i) {
				for (int k = 0; k < sp.Width; ++k) {
					byte r, g, b;
					GFXUtil.DecodeRGB (sp.GetPixel (k, j), out r, out g, out b);
					string redhex = Convert.ToString (r, 16);
					// Convert.ToString gives no leading zero, so 10 becomes "a" and is padded to
					// "0a" to keep every component two digits wide.
					while (redhex.Length < 2)
						redhex = "0" + redhex;
					string greenhex = Convert.ToString (g, 16);
					while (greenhex.Length < 2)
						greenhex = "0" + greenhex;
					string bluehex = Convert.ToString (b, 16);
					while (bluehex.Length < 2)
						bluehex = "0" + bluehex;
					sbdata.Append (redhex);
					sbdata.Append (greenhex);
					sbdata.Append (bluehex);
					cnt += 6;
					// Six characters are added per pixel, so after 13 pixels cnt is 78 and the
					// 14th makes it 84, which starts a new line; each line therefore holds 84 hex
					// digits, and the decoder ignores the whitespace.
					if (cnt >= 80) {
						cnt = 0;
						sbdata.Append ('\n');
					}
				}
				j--;
			}
			sbdata.Append ('\n');
			data.Clear ();
			// Every character is an ASCII hex digit or a newline, so casting each char to a byte
			// is lossless.
			foreach (char c in sbdata.ToString ())
				data.Add ((byte)c);
		}

		public override List<byte> FinalOutput ()
		{
			List<byte> output = new List<byte> ();

			AppendLine (output, StrUtil.Format (ID) + " 0 obj");
			AppendLine (output, "<<");
			AppendLine (output, "/Type /XObject");
			AppendLine (output, "/Subtype /Image");
			AppendLine (output, "/Width " + StrUtil.Format (width));
			AppendLine (output, "/Height " + StrUtil.Format (height));
			AppendLine (output, "/ColorSpace /DeviceRGB");
			AppendLine (output, "/BitsPerComponent 8");
			AppendLine (output, "/Filter /ASCIIHexDecode");
			// The length counts exactly the hex bytes in data; the empty line that follows only
			// separates the data from the endstream keyword.
			AppendLine (output, "/Length " + data.Count);
			AppendLine (output, ">>");
			AppendLine (output, "stream");
			output.AddRange (data);
			AppendLine (output, "");
			AppendLine (output, "endstream");
			AppendLine (output, "endobj");

			return output;
		}
	}

	class PDFObjectStream : PDFObject
	{
		private PDFObjectLength lengthobject;

		public PDFObjectStream (PainterPDF writer)
			: base(writer)
		{
			// The length is stored in its own object so the stream's data can still grow after
			// this point; the number is read when that object is written.
			lengthobject = new PDFObjectLength (writer, this);
		}

		public override List<byte> FinalOutput ()
		{
			List<byte> output = new List<byte> ();
			AppendLine (output, StrUtil.Format (ID) + " 0 obj");
			AppendLine (output, "<<");
			AppendLine (output, "/Length " + lengthobject.RefString);
			AppendLine (output, ">>");
			AppendLine (output, "stream");
			output.AddRange (data);
			AppendLine (output, "endstream");
			AppendLine (output, "endobj");
			return output;
		}
	}

	class PDFObjectLength : PDFObject
	{
		PDFObject obj;

		public PDFObjectLength (PainterPDF writer, PDFObject obj)
			: base(writer)
		{
			this.obj = obj;
		}

		public override List<byte> FinalOutput ()
		{
			List<byte> output = new List<byte> ();

			AppendLine (output, StrUtil.Format (ID) + " 0 obj");
			// The size is read at output time, so it reflects whatever was added to the target's
			// data before serialisation.
			AppendLine (output, StrUtil.Format (obj.data.Count));
			AppendLine (output, "endobj");

			return output;
		}
	}

	class PDFObjectPattern : PDFObject
	{
		PDFObjectLength lengthobject;
		PDFObjectResources resources;
		int width;
		int height;
		string[] pattern_code;

		public readonly string ResourceName;
		private static int patternidcnt = 1;

		public PDFObjectPattern (PainterPDF writer, int width, int height, params string[] patcode)
			: base(writer)
		{
			lengthobject = new PDFObjectLength (writer, this);
			resources = new PDFObjectResources (writer);
			ResourceName = "P" + StrUtil.Format(patternidcnt++);
			this.width = width;
			this.height = height;
			pattern_code = patcode;
		}

		public void AddResource (PDFObject resource)
		{
			resources.AddResource (resource);
		}

		public static PDFObjectPattern FindOrCreatePattern (PainterPDF writer, int width, int height, params string[] patcode)
		{
			// In this loop iscorrect is true when a candidate differs, so it is cleared first and
			// set again on the first mismatching line.
			bool iscorrect = true;
			foreach (PDFObject obj in writer.AllObjects)
			{
				PDFObjectPattern pat = obj as PDFObjectPattern;
				if (pat == null)
					continue;
				// Candidates with a different width, height or line count are skipped without
				// comparing code. Two empty code arrays of the same size therefore match.
				if (pat.width != width || pat.height != height || pat.pattern_code.Length != patcode.Length)
					continue;
				iscorrect = false;
				for (int i = 0; i < patcode.Length; ++i)
				{
					if (patcode[i] != pat.pattern_code[i])
					{
						iscorrect = true;
						break;
					}
				}
				// An exact match on every line returns the existing pattern; if nothing matches
				// after all objects, a new pattern is created.
				if (!iscorrect)
					return pat;
			}
			return new PDFObjectPattern (writer, width, height, patcode);
		}

		public override List<byte> FinalOutput ()
		{
			List<byte> output = new List<byte> ();
			// The pattern's code is built before the header so that /Length can be written
			// directly as its byte count, with no separate length object.
			List<byte> stream = new List<byte> ();
			foreach (string codeline in pattern_code)
				AppendLine (stream, codeline);
			AppendLine (output, StrUtil.Format (ID) + " 0 obj");
			AppendLine (output, "<<");
			AppendLine (output, "/Type /Pattern");
			// These values make this a coloured tiling pattern (PaintType 1) with constant spacing
			// (TilingType 2). Each cell is one width by height box, repeated at the same step,
			// with an identity matrix.
			AppendLine (output, "/PatternType 1");
			AppendLine (output, "/PaintType 1");
			AppendLine (output, "/TilingType 2");
			AppendLine (output, "/BBox [0 0 " + StrUtil.Format (width) + " " + StrUtil.Format (height) + "]");
			AppendLine (output, "/XStep " + StrUtil.Format (width));
			AppendLine (output, "/YStep " + StrUtil.Format (height));
			AppendLine (output, "/Resources " + resources.RefString);
			AppendLine (output, "/Matrix [1 0 0 1 0 0]");
			AppendLine (output, "/Length " + StrUtil.Format (stream.Count));
			AppendLine (output, ">>");
			AppendLine (output, "stream");
			output.AddRange (stream);
			AppendLine (output, "endstream");
			AppendLine (output, "endobj");

			return output;
		}
	}
}
