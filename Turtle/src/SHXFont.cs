/*
 * Parses compiled SHX shape fonts and turns their glyph bytecode into GFXPath outlines. Read
 * checks the text header, then dispatches on the font type to one of three section readers. Each
 * reader fills ShapeData with raw byte blocks keyed by glyph code and takes Info, BaseUp, BaseDown
 * and Orientation from the info record. Drawing runs the other way: RawGetGlyph encodes a rune to
 * a glyph code through FontEncoding, and ParseGlyphId walks that block's commands, moving a pen
 * position shared by reference with any subshapes it calls, while a set of active codes stops
 * cycles. GlyphIdToRune inverts the code mapping so GetAllRunes can list the font's characters.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace Turtle
{
	/// <summary>
	/// Instances come only from the static Read methods, since the constructor is private; the
	/// public fields are filled during Read and drawing does not change them.
	/// </summary>
	public class SHXFont
	{
		public string FileHeader = null;
		public string Version = null;
		public SHXFontType FontType = SHXFontType.Shapes;
		public string Info = null;
		/// <summary>
		/// These three are set from the bytes right after the info text's zero terminator, and keep
		/// their defaults when a shapes file has no shape 0.
		/// </summary>
		public SHXOrientation Orientation;
		public byte BaseUp = 0;
		public byte BaseDown = 0;

		/// <summary>
		/// Keyed by glyph code; each value is the raw block that ParseGlyphId interprets,
		/// optionally beginning with a zero-terminated name.
		/// </summary>
		public Dictionary<uint, byte[]> ShapeData = new Dictionary<uint, byte[]>();

		/// <summary>
		/// Only the unifont reader sets these, from the fourth and fifth bytes after the info text
		/// terminator; each is true when its byte is zero.
		/// </summary>
		private bool IsUnicode = false;
		private bool IsEmbedded = false;

		/// <summary>
		/// Used only for bigfonts, where RuneToGlyphId and GlyphIdToRune map characters to
		/// double-byte codes through it.
		/// </summary>
		private Encoding bigFontEncoding;

		private SHXFont(Encoding bigFontEncoding)
		{
			if (bigFontEncoding == null)
				this.bigFontEncoding = Encoding.Default;
			else
				this.bigFontEncoding = bigFontEncoding;
		}

		/// <summary>
		/// The file stream is closed as soon as parsing ends, because Read loads every glyph block
		/// into memory up front.
		/// </summary>
		public static SHXFont Read(string filename, Encoding bigFontEncoding = null)
		{
			using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filename))
			{
				return SHXFont.Read(fileStream, bigFontEncoding);
			}
		}

		/// <summary>
		/// Reads the text header byte by byte until its terminator, then splits it into identifier,
		/// font type and version.
		/// </summary>
		private static void ReadHeader(BinaryReader br, out string fhead, out SHXFontType fonttype, out string version)
		{
			var fileHeaderBytes = new List<byte>();
			bool headerEndFound = false;
			do
			{
				fileHeaderBytes.Add(br.ReadByte());
				int l = fileHeaderBytes.Count;
				// The terminator is CR, LF, 0x1A; the loop gives up after 101 bytes without
				// finding it.
				if (l > 3 && fileHeaderBytes[l - 3] == 0x0d && fileHeaderBytes[l - 2] == 0x0a && fileHeaderBytes[l - 1] == 0x1a)
				{
					headerEndFound = true;
					break;
				}
			} while (fileHeaderBytes.Count <= 100);

			if (!headerEndFound)
				throw new InvalidDataException("Invalid shx data");
			// The three terminator bytes are dropped, and Split() keeps empty tokens, so the text
			// must be exactly three words with single whitespace between them.
			var headerStrings = Encoding.ASCII.GetString(fileHeaderBytes.ToArray(), 0, fileHeaderBytes.Count - 3).Split();

			if (headerStrings.Length != 3)
				throw new InvalidDataException("Invalid shx data");
			fhead = headerStrings[0];
			// Matching is case-insensitive, so "BIGFONT" and "bigfont" both give BigFont.
			switch (headerStrings[1].ToLowerInvariant())
			{
				case "shapes": fonttype = SHXFontType.Shapes; break;
				case "bigfont": fonttype = SHXFontType.BigFont; break;
				case "unifont": fonttype = SHXFontType.UniFont; break;
				default: throw new InvalidDataException("Unknown shx font type: " + headerStrings[1]);
			}
			version = headerStrings[2];
		}

		/// <summary>
		/// The BinaryReader is not disposed here, so the caller keeps ownership of the stream and
		/// it stays open afterwards.
		/// </summary>
		public static SHXFont Read(Stream stream, Encoding bigFontEncoding = null)
		{
			BinaryReader br = new BinaryReader(stream);
			var font = new SHXFont(bigFontEncoding);
			SHXFont.ReadHeader(br, out font.FileHeader, out font.FontType, out font.Version);
			switch (font.FontType)
			{
				case SHXFontType.Shapes:
					font.ReadShapesFileInfoSection(br);
					break;
				case SHXFontType.UniFont:
					font.ReadUnifontFileInfoSection(br);
					break;
				case SHXFontType.BigFont:
					font.ReadBigfontFileInfoSection(br);
					break;
				default: throw new InvalidDataException("Unknown shx font type");
			}
			return font;
		}

		/// <summary>
		/// Shapes layout: two 16-bit words, an entry count, a table of (shape number, byte length)
		/// pairs, then every shape's bytes in table order.
		/// </summary>
		private void ReadShapesFileInfoSection(BinaryReader br)
		{
			uint r1 = br.ReadUInt16();
			uint r2 = br.ReadUInt16();
			ushort lastShapeNumber = br.ReadUInt16();
			var shapeLengths = new ushort[lastShapeNumber];
			var shapeIndices = new ushort[lastShapeNumber];

			for (ushort i = 0; i < lastShapeNumber; ++i)
			{
				shapeIndices[i] = br.ReadUInt16();
				shapeLengths[i] = br.ReadUInt16();
			}
			// Bytes are consumed strictly in table order, so the lengths must match the data
			// exactly; a repeated shape number keeps the later block.
			for (ushort i = 0; i < lastShapeNumber; ++i)
			{
				byte[] code = br.ReadBytes(shapeLengths[i]);
				this.ShapeData[shapeIndices[i]] = code;
			}
			// Shape 0 is the info record rather than a drawable glyph, so it is taken out of
			// ShapeData.
			if (this.ShapeData.ContainsKey(0))
			{
				byte[] zershape = this.ShapeData[0];
				this.ShapeData.Remove(0);
				// For a block "Font\0" followed by 8, 2, 0, Info becomes "Font", BaseUp 8,
				// BaseDown 2 and Orientation 0.
				int idx = Array.IndexOf(zershape, (byte)0);
				this.Info = Encoding.ASCII.GetString(zershape, 0, idx);
				BaseUp = zershape[++idx];
				BaseDown = zershape[++idx];
				Orientation = (SHXOrientation)zershape[++idx];
			}
		}

		/// <summary>
		/// Unifont layout: a glyph count, an info record of given size, then sequential (code,
		/// length, bytes) records.
		/// </summary>
		private void ReadUnifontFileInfoSection(BinaryReader br)
		{
			// The loop reads one record fewer than the stored count, since the info record is read
			// separately first.
			var numGlyphs = br.ReadUInt32() - 1;
			var infoSize = br.ReadUInt16();

			byte[] infoBytes = br.ReadBytes(infoSize);
			int zeroIdx = Array.IndexOf(infoBytes, (byte)0);
			this.Info = Encoding.ASCII.GetString(infoBytes, 0, zeroIdx);
			BaseUp = infoBytes[++zeroIdx];
			BaseDown = infoBytes[++zeroIdx];
			Orientation = (SHXOrientation)infoBytes[++zeroIdx];
			IsUnicode = infoBytes[++zeroIdx] == 0;
			IsEmbedded = infoBytes[++zeroIdx] == 0;

			for (ushort idx = 0; idx < numGlyphs ; idx++)
			{
				var code = br.ReadUInt16();
				var nb = br.ReadUInt16();
				this.ShapeData[code] = br.ReadBytes(nb);
			}
		}
		/// <summary>
		/// Bigfont layout: counts of glyphs and ranges, the range pairs, then 8-byte index entries
		/// (code, length, absolute offset) whose data is reached by seeking.
		/// </summary>
		private void ReadBigfontFileInfoSection(BinaryReader br)
		{
			var rs1 = br.ReadUInt16();
			var nglyph = br.ReadUInt16();
			var nrange = br.ReadUInt16();

			// The range pairs are consumed only so the reader lands on the index table.
			for (int i = 0; i < nrange; i++)
			{
				var _s = br.ReadUInt16();
				var _e = br.ReadUInt16();
			}
			var codes = new ushort[nglyph];
			var nbytes = new ushort[nglyph];
			var addrs = new UInt32[nglyph];
			for (int i = 0; i < nglyph; i++)
			{
				codes[i] = br.ReadUInt16();
				nbytes[i] = br.ReadUInt16();
				addrs[i] = br.ReadUInt32();
			}

			for (int i = 0; i < nglyph; i++)
			{
				// All-zero index entries are empty slots and get no ShapeData entry.
				if (codes[i] == 0 && nbytes[i] == 0 && addrs[i] == 0)
					continue;
				// Offsets count from the start of the stream, so the stream must be seekable and
				// begin at the font's first byte.
				br.BaseStream.Position = addrs[i];
				ShapeData[codes[i]] = br.ReadBytes(nbytes[i]);
			}
			// zero glyph is the info glyph
			int idx = Array.IndexOf<byte>(this.ShapeData[0], (byte)0);
			// Glyph 0 must exist here; unlike the shapes reader, this one leaves it in ShapeData.
			this.Info = Encoding.ASCII.GetString(this.ShapeData[0], 0, idx);
			// Exactly three bytes after the terminator gives BaseUp, BaseDown, Orientation; a
			// longer record is read as BaseUp, one skipped byte, Orientation, BaseDown.
			if (this.ShapeData[0].Length - idx == 4)
			{
				BaseUp = this.ShapeData[0][++idx];
				BaseDown = this.ShapeData[0][++idx];
				Orientation = (SHXOrientation)this.ShapeData[0][++idx];
			}
			else
			{
				BaseUp = this.ShapeData[0][++idx];
				++idx;
				Orientation = (SHXOrientation)this.ShapeData[0][++idx];
				BaseDown = this.ShapeData[0][++idx];
			}
		}

		/// <summary>
		/// Filled on the first FontEncoding read; FontType is not changed after Read, so the cached
		/// value stays valid.
		/// </summary>
		Encoding cachedEncoding = null;
		/// <summary>
		/// Shapes use code page 437, unifonts UTF-16 little-endian, and bigfonts the encoding given
		/// to Read or Encoding.Default.
		/// </summary>
		public Encoding FontEncoding
		{
			get
			{
				if (cachedEncoding != null)
					return cachedEncoding;
				switch (FontType)
				{
					case SHXFontType.Shapes: cachedEncoding = Encoding.GetEncoding(437); break;
					case SHXFontType.UniFont: cachedEncoding = Encoding.Unicode; break;
					case SHXFontType.BigFont: cachedEncoding = bigFontEncoding; break;
				}
				return cachedEncoding;
			}
		}

		/// <summary>
		/// Encodes the rune with FontEncoding and packs the resulting bytes into the numeric form
		/// used as ShapeData keys; for a shapes font, 'A' gives one byte, so 0x41.
		/// </summary>
		private UInt32 RuneToGlyphId(int rune)
		{
			var ch = char.ConvertFromUtf32(rune);
			byte[] cb = FontEncoding.GetBytes(ch);
			switch (cb.Length)
			{
				case 1:
					return (UInt32)cb[0];
				case 2:
					// A bigfont's codes hold the lead byte as the high byte: Shift-JIS 88 9F gives
					// 0x889F. Elsewhere the first byte is the low byte: UTF-16 'A' (41 00) gives 0x0041.
					if (FontType == SHXFontType.BigFont)
						return ((UInt32)cb[0] << 8) | cb[1];
					return ((UInt32)cb[1] << 8) | cb[0];
				case 3:
					// Three or four bytes are packed little-endian: in a unifont U+1F600 encodes
					// as 3D D8 00 DE and becomes 0xDE00D83D.
					return ((UInt32)cb[2] << 16) | ((UInt32)cb[1] << 8) | cb[0];
				case 4:
					return ((UInt32)cb[3] << 24) | ((UInt32)cb[2] << 16) | ((UInt32)cb[1] << 8) | cb[0];
				default:
					throw new Exception("Failed to get code for character '" + ch + "'");
			}
		}

		/// <summary>
		/// Reverses RuneToGlyphId by laying the code out as bytes and decoding them with
		/// FontEncoding.
		/// </summary>
		private Int32 GlyphIdToRune(UInt32 glyphId)
		{
			byte[] b = BitConverter.GetBytes(glyphId);
			// A bigfont's double-byte code goes lead byte (its high byte) first.
			if (FontType == SHXFontType.BigFont && glyphId > 0xFF)
				Array.Reverse(b, 0, 2);
			// The trailing zero bytes decode to extra characters, but ToInt32 reads only the
			// first; bigfont 0x889F becomes 88 9F 00 00, so the double-byte character comes first.
			byte[] cb = Encoding.Convert(FontEncoding, Encoding.UTF32, b);
			return BitConverter.ToInt32(cb, 0);
		}

		/// <summary>
		/// Draws one glyph at the origin with vertical-only commands skipped; an unknown rune gives
		/// an empty path and zero advance.
		/// </summary>
		public GFXPath RawGetGlyph(int rune, out double advance)
		{
			UInt32 glyphId = RuneToGlyphId(rune);
			GFXPath path = new GFXPath();
			double penX = 0, penY = 0;
			string name;
			ParseGlyphId(glyphId, path, false, ref penX, ref penY, out name, null);
			// The advance is just the pen's final X, so any Y movement the glyph leaves is
			// discarded.
			advance = penX;
			return path;
		}

		/// <summary>
		/// Returns one rune per ShapeData key, in the dictionary's enumeration order.
		/// </summary>
		public int[] GetAllRunes()
		{
			var codes = new int[ShapeData.Count];
			int i = 0;
			foreach (var kvp in ShapeData)
				codes[i++] = GlyphIdToRune(kvp.Key);
			return codes;
		}

		/// <summary>
		/// Scales the path so its extents measure newWidth by newHeight, combined with a
		/// translation by (dx, dy).
		/// </summary>
		private void StretchTransformPath(GFXPath path, double newWidth, double newHeight, double dx, double dy)
		{
			Rectangle2 rect = path.Extents;
			double xscale;
			// A flat or zero-width path keeps scale 1 on that axis instead of dividing by its
			// near-zero size.
			if (Math.Abs(rect.Width) < 0.000001)
				xscale = 1;
			else
				xscale = newWidth / rect.Width;
			double yscale;
			if (Math.Abs(rect.Height) < 0.000001)
				yscale = 1;
			else
				yscale = newHeight / rect.Height;
			path.Transform(Transform2.Stretch(xscale, yscale) * Transform2.Translate(dx, dy));
		}

		/// <summary>
		/// Entry point with an empty active set; penX and penY come back moved to where the glyph
		/// ends, which is how callers get the advance.
		/// </summary>
		public void ParseGlyphId(UInt32 glyphId, GFXPath reg, bool vertical, ref double penX, ref double penY, out string name, Transform2 transform)
		{
			ParseGlyphId(glyphId, reg, vertical, ref penX, ref penY, out name, transform, new HashSet<UInt32>());
		}

		private void ParseGlyphId(UInt32 glyphId, GFXPath reg, bool vertical, ref double penX, ref double penY, out string name, Transform2 transform, HashSet<UInt32> activeGlyphs)
		{
			// These arrays are taken from the shx spec for converting an index into a vector offset
			double[] vecDirsX = { 1.0, 1.0, 1.0, 0.5, 0.0, -0.5, -1.0, -1.0, -1.0, -1.0, -1.0, -0.5, 0.0, 0.5, 1.0, 1.0 };
			double[] vecDirsY = { 0.0, 0.5, 1.0, 1.0, 1.0, 1.0, 1.0, 0.5, 0.0, -0.5, -1.0, -1.0, -1.0, -1.0, -1.0, -0.5 };
			name = "";
			int idx = 0;
			byte code;
			byte[] sd;
			byte n;
			// The glyph's starting pen position is kept as the origin for bigfont extended
			// subshapes.
			double oldPenX = penX;
			double oldPenY = penY;

			// A missing code draws nothing and leaves the pen where it was.
			if (!ShapeData.TryGetValue(glyphId, out sd))
				return;
			// The code stays in the set while its block runs, so a subshape reaching it again
			// throws; it is removed at the end so siblings may reuse it.
			if (!activeGlyphs.Add(glyphId))
				throw new InvalidDataException("Recursive SHX subshape reference: " + glyphId);
			// Scale, pen state and the point stack are local, so each subshape starts pen down (a
			// shape draws from its start unless it lifts the pen) at scale 1.
			bool pen_down = true; double scale = 1.0;
			// Starts a new figure at the pen, so the first LineTo or ArcTo connects from here.
			reg.MoveTo(penX, penY, transform);
			double end_angle, radius;
			Stack<DALVEREX.Genamo.Point2d> oldPositions = new Stack<DALVEREX.Genamo.Point2d>() { };
			// Set by 0x0E to make only the next command consume its operands without drawing or
			// moving.
			bool BigFontSkip = false;

			// jump over null-terminated name (it's only for SHP files).
			if (sd.Length > 0)																// just a safty check
			{
				// If the first zero byte is the block's last byte, no name is taken and commands
				// are read from byte 0.
				int nameEnd = 0;
				while (sd[nameEnd] != 0) nameEnd++;											// skip to end of the name
				if (nameEnd < sd.Length - 1)													// shape name is optional, stop at the end of block
				{
					idx = nameEnd + 1;														// skip this last 0 byte
					name = System.Text.Encoding.ASCII.GetString(sd, 0, nameEnd);
				}
			}
 
			while (idx < sd.Length)
			{
				// Each pass reads one command byte; the case itself consumes that command's
				// operand bytes.
				code = sd[idx++];
				switch (code)
				{
					// A zero byte has no effect here; the loop ends only at the end of the block.
					case 0x00: break;

					case 0x01:
						if (!BigFontSkip)
						{
							pen_down = true;
							reg.MoveTo(penX, penY, transform);
						}
						break;

					case 0x02: if (!BigFontSkip) pen_down = false; break;     /* Pen up */
					// Scale affects lengths read after it: 0x03 0x02 halves them and a following
					// 0x04 0x03 makes them 1.5 times the original.
					case 0x03: n = sd[idx++]; if (!BigFontSkip) scale /= n; break;     /* Divide vector lengths */
					case 0x04: n = sd[idx++]; if (!BigFontSkip) scale *= n; break;     /* Multiply vector lengths */

					case 0x05: /* Push */
						if (BigFontSkip) break;
						// At most four positions can be saved; a fifth push throws.
						if (oldPositions.Count >= 4) throw new Exception("SHX Point stack overflow");
						oldPositions.Push(new DALVEREX.Genamo.Point2d(penX, penY));
						break;

					case 0x06: /* Pop */
						// A pop with nothing saved is ignored.
						if (BigFontSkip || oldPositions.Count <= 0) break;
						DALVEREX.Genamo.Point2d p = oldPositions.Pop();
						reg.MoveTo(p.X, p.Y, transform);
						penX = p.X;
						penY = p.Y;
						break;

					case 0x07: /*subshape */
						UInt32 shpnum = 0;
						byte hb, lb;
						// Each form reads its operands before the skip check, so a skipped subshape
						// still moves idx past its shape number.
						switch (FontType)
						{
							case SHXFontType.Shapes:
								// A shapes subshape is one byte; number 0 is read and ignored.
								shpnum = (UInt32)sd[idx++];
								if (shpnum == 0)
									break;
								if (BigFontSkip) break;
								string subname;
								ParseGlyphId(shpnum, reg, vertical, ref penX, ref penY, out subname, transform, activeGlyphs);
								break;
							case SHXFontType.BigFont:
								// A nonzero byte names a subshape drawn in place; zero starts the
								// extended form with a two-byte code, offsets and target size.
								shpnum = (UInt32)sd[idx++];
								if (shpnum == 0)
								{
									hb = sd[idx++];
									lb = sd[idx++];
									shpnum = (UInt32)lb | ((UInt32)hb << 8);
									// All four operands are read before the skip check and
									// multiplied by the current scale.
									double xoffs = sd[idx++] * scale;
									double yoffs = sd[idx++] * scale;
									double scalex = sd[idx++] * scale;
									double scaley = sd[idx++] * scale;
									if (BigFontSkip) break;
									if (shpnum != 0)
									{
										GFXPath glyphPath = new GFXPath();
										double tpenX = 0, tpenY = 0;
										ParseGlyphId(shpnum, glyphPath, vertical, ref tpenX, ref tpenY, out subname, transform, activeGlyphs);
										// The subshape is drawn into its own path from (0, 0),
										// stretched to the given size and placed relative to this
										// glyph's start, not the current pen, which stays put.
										StretchTransformPath(glyphPath, scalex, scaley, xoffs + oldPenX, yoffs + oldPenY);
										reg.AppendPath(glyphPath);
									}

								}
								else if (!BigFontSkip)
								{
									string subname2;
									ParseGlyphId(shpnum, reg, vertical, ref penX, ref penY, out subname2, transform, activeGlyphs);
								}
								break;
							case SHXFontType.UniFont:
								// Unifont subshapes always take a two-byte code, high byte first:
								// 0x07 0x00 0x41 calls glyph 0x0041.
								hb = sd[idx++];
								lb = sd[idx++];
								if (BigFontSkip) break;
								shpnum = (UInt32)lb | ((UInt32)hb << 8);
								if (shpnum != 0)
								{
									ParseGlyphId(shpnum, reg, vertical, ref penX, ref penY, out subname, transform, activeGlyphs);
								}
								break;
							default:
								break;
						}
						break;

					case 0x08:
						// Operands are signed bytes, so 0x05 0xFE moves by (5, -2) times scale,
						// drawing or just moving depending on pen state.
						double jx = (sbyte)sd[idx++] * scale;
						double jy = (sbyte)sd[idx++] * scale;
						if (BigFontSkip) break;
						penX = penX + jx;
						penY = penY + jy;
						if (pen_down)
							reg.LineTo(penX, penY, transform);
						else
							reg.MoveTo(penX, penY, transform);
						break;

					case 0x09: /* Multiple (dx, dy) */
						while (true)
						{
							// Repeats displacement pairs until a (0, 0) pair, which is consumed
							// even while skipping.
							double jx9 = (sbyte)sd[idx++] * scale;
							double jy9 = (sbyte)sd[idx++] * scale;
							if (jx9 == 0.0 && jy9 == 0.0) break;
							if (BigFontSkip) continue;
							penX = penX + jx9;
							penY = penY + jy9;
							if (pen_down)
								reg.LineTo(penX, penY, transform);
							else
								reg.MoveTo(penX, penY, transform);
						}
						break;

					case 0x0A: /* Octant Arc */
						// For code byte 0x14: bit 0x80 clear means counterclockwise, start octant
						// 1 (45°), four octants, so the arc runs from 45° to 225°.
						radius = sd[idx++] * scale;
						code = sd[idx++];
						if (BigFontSkip) break;
						DALVEREX.Genamo.Direction d = (code & 0x80) == 0 ? DALVEREX.Genamo.Direction.CounterClockwise : DALVEREX.Genamo.Direction.Clockwise;
						int start_octant = (code & 0x70) >> 4;
						int n_octants = code & 0x07;
						bool full = false;
						// An octant count of 0 means a full circle.
						if (n_octants == 0) n_octants = 8;
						if (n_octants >= 8)
							full = true;
						end_angle = start_octant * Math.PI / 4.0;
						double end_angle2 = end_angle + n_octants * Math.PI / 4.0 * (d == DALVEREX.Genamo.Direction.CounterClockwise ? 1 : -1);
						// The center lies one radius from the pen opposite the start angle, so the
						// arc begins exactly at the pen.
						DALVEREX.Genamo.Point2d center = new DALVEREX.Genamo.Point2d(penX, penY).Polar(end_angle + Math.PI, radius);
						DALVEREX.Genamo.Point2d end = center.Polar(end_angle2, radius);
						if (pen_down)
						{
							if (full)
							{
								// a full circle is drawn as two half arcs
								double middle_angle = (end_angle + end_angle2) * 0.5;
								DALVEREX.Genamo.Arc2d arc1 = DALVEREX.Genamo.Arc2d.CreateCRAA(center, radius, end_angle, middle_angle, d);
								// A full circle ends where it starts, so it is split into two half
								// arcs that each have a distinct end point.
								reg.ArcTo(arc1.End.x, arc1.End.y, arc1.Bulge, transform);
								DALVEREX.Genamo.Arc2d arc2 = DALVEREX.Genamo.Arc2d.CreateCRAA(center, radius, middle_angle, end_angle2, d);
								reg.ArcTo(arc2.End.x, arc2.End.y, arc2.Bulge, transform);
							}
							else
							{
								DALVEREX.Genamo.Arc2d arc = DALVEREX.Genamo.Arc2d.CreateCRAA(center, radius, end_angle, end_angle2, d);
								reg.ArcTo(arc.End.x, arc.End.y, arc.Bulge, transform);
							}
						}
						penX = end.X;
						penY = end.Y;
						break;

					case 0x0B: /* Fractional Arc */
						// Offsets are in units of 45/256 degrees: byte 128 gives 22.5°; end bytes
						// 0 through 5 fall below 0.9 and become 45.
						double start_offset = sd[idx++] * 45.0 / 256.0;
						double end_offset = sd[idx++] * 45.0 / 256.0;
						if (end_offset < 0.9)
							end_offset = 45;
						// The radius is a big-endian 16-bit value, then scaled.
						radius = ((sd[idx++] * 256.0) + sd[idx++]) * scale;
						code = sd[idx++];
						if (BigFontSkip) break;
						DALVEREX.Genamo.Direction fd = (code & 0x80) == 0 ? DALVEREX.Genamo.Direction.CounterClockwise : DALVEREX.Genamo.Direction.Clockwise;
						start_octant = (code & 0x70) >> 4;
						n_octants = code & 0x07;
						if (n_octants <= 0)
							n_octants = 8;
						// The last octant is partial and ends at end_offset, so it is not counted
						// as whole: octant count 2 and end byte 0 give start_octant*45 + (45 + 45)
						// in the arc's direction.
						n_octants--;
						double dc = fd == DALVEREX.Genamo.Direction.CounterClockwise ? 1 : -1;
						double fstart = (start_octant * 45.0 + start_offset * dc);
						double fend = (start_octant * 45.0 + (n_octants * 45 + end_offset) * dc);
						DALVEREX.Genamo.Point2d fp = new DALVEREX.Genamo.Point2d(penX, penY);
						DALVEREX.Genamo.Point2d fc = fp.Polar(MathUtil.DegToRad(fstart) + Math.PI, radius);
						DALVEREX.Genamo.Point2d fe = fc.Polar(MathUtil.DegToRad(fend), radius);
						DALVEREX.Genamo.Arc2d farc = DALVEREX.Genamo.Arc2d.CreateCSE(fc, fp, fe, fd);
						if (pen_down) reg.ArcTo(farc.End.x, farc.End.y, farc.Bulge, transform);
						penX = fe.X;
						penY = fe.Y;
						break;

					case 0x0C: /* Bulge */
						// Bulge arc to a signed (x, y) offset; the bulge byte divided by 127 maps
						// 127 to 1.0 and 0x81 to -1.0.
						double xoffset = (sbyte)sd[idx++] * scale;
						double yoffset = (sbyte)sd[idx++] * scale;
						double bulge = (sbyte)sd[idx++] / 127.0;
						if (BigFontSkip) break;
						DALVEREX.Genamo.Arc2d arc3 = new DALVEREX.Genamo.Arc2d(penX, penY, penX + xoffset, penY + yoffset, bulge);
						if (pen_down) reg.ArcTo(arc3.End.x, arc3.End.y, arc3.Bulge, transform);
						penX += xoffset;
						penY += yoffset;
						break;

					case 0x0D: /* flex */
						while (true)
						{
							// Repeats bulge arcs until an offset of (0, 0), which carries no bulge
							// byte.
							xoffset = (sbyte)sd[idx++] * scale;
							yoffset = (sbyte)sd[idx++] * scale;
							if (xoffset == 0.0 && yoffset == 0.0) break;
							bulge = (sbyte)sd[idx++] / 127.0;
							if (BigFontSkip) continue;
							DALVEREX.Genamo.Arc2d arcflex = new DALVEREX.Genamo.Arc2d(penX, penY, penX + xoffset, penY + yoffset, bulge);
							if (pen_down) reg.ArcTo(arcflex.End.x, arcflex.End.y, arcflex.Bulge, transform);
							penX += xoffset;
							penY += yoffset;
						}
						break;

					case 0x0E:
						// In vertical mode 0x0E does nothing and the next command runs normally.
						if (!vertical)
							BigFontSkip = true;
						// continue bypasses the reset at the loop's end, so the skip lasts through
						// exactly one following command.
						continue;

					default:
						if ((code & 0xf0) != 0)
						{
							if (BigFontSkip) break;
							// The low nibble indexes the direction tables and the high nibble
							// multiplies: 0x34 uses entry 4, (0, 1), and moves the pen 3 times
							// scale upward.
							int veclen = code & 0x0f;
							int vecindex = (code & 0xf0) >> 4;
							penX = penX + vecDirsX[veclen] * vecindex * scale;
							penY = penY + vecDirsY[veclen] * vecindex * scale;
							if (pen_down)
								reg.LineTo(penX, penY, transform);
							else
								reg.MoveTo(penX, penY, transform);
							break;
						}
						else
						{
							// Only 0x0F reaches here, since 0x00 to 0x0E are handled above.
							throw new InvalidDataException("Unknown SHX command: " + code);
						}
				} /* switch */

				// Clears the skip after the one command that 0x0E marked.
				BigFontSkip = false;
			}
			activeGlyphs.Remove(glyphId);
		}

		public override string ToString()
		{
			return (Info ?? "<SHX Font>");
		}
	}
}
