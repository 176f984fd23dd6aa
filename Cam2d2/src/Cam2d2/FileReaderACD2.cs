/*
 * Reads a binary ACD drawing into a Drawing, registers the format, and extracts the embedded
 * preview bitmap. ReadStream reads the header, layers, drawing variables, block names with their
 * variables, then each block's entities, then the root entities. ReadEntities turns each record
 * into an entity and routes it by its type variable: ordinary entities are added, part inserts are
 * gathered for ConvertParts, and sheet, cut-order and scrap inserts are rebuilt from entities
 * already read into their block. The static readscale, mac and mat hold per-read state, so one
 * read must finish before the next starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Turtle;
using CAD = DALVEREX.DORROTRA.CAD;

namespace Cam2d2 {
	/// <summary>
	/// Cut order taken from one cut-order insert: a copy of the insert's matrix, one node per poly
	/// in the referenced block, and an optional final rapid move, empty unless the insert's
	/// variables give one.
	/// </summary>
	public class CutOrderDefinition {
		public Matrix2d CutorderInsertMatrix;
		public List<ACDCutOrderNode> Nodes = new List<ACDCutOrderNode>();
		public Poly2d LastRapid = new Poly2d();
	}
	/// <summary>
	/// One path of a cut order, already placed by the insert's matrix, paired with the ID at the
	/// same position in the insert's ID list.
	/// </summary>
	public class ACDCutOrderNode {
		public readonly Poly2d Rapid;
		public readonly string PartID;

		public ACDCutOrderNode(Poly2d rapid, string partid) {
			this.Rapid = rapid;
			this.PartID = partid;
		}
	}

	/// <summary>
	/// Per-block state gathered during a read, keyed by block name in ReadStream.
	/// </summary>
	public class ACDBlockInfo {
		internal LinkListNode<BlockDefinition> blockdef;
		/// <summary>
		/// Filled only for file version 1 and later.
		/// </summary>
		internal Dictionary<string, string> blockvars = new Dictionary<string, string>();
		/// <summary>
		/// Entities read into this block with no special type, mapped to their own variables;
		/// MakeSheet and MakeCutOrder later read this map.
		/// </summary>
		internal Dictionary<Entity, Dictionary<string, string>> entmap = new Dictionary<Entity, Dictionary<string, string>>();
	}

	class FileReaderACD2 : IFileReader {
		/// <summary>
		/// Set from the file name at the start of each ReadStream and read by AddEntityScaled and
		/// MakeSheet.
		/// </summary>
		internal static double readscale = 1.0;

		/// <summary>
		/// The file stores the ordinal of this enum as an int32, so Layer is 0, Block 1, Point 2
		/// and so on; the order must not change. Layer and Block records fall to the default case
		/// in ReadEntities.
		/// </summary>
		enum ACDObjectType {
			Layer, Block, Point, Line, Circle, Arc, Poly, Text, Region, Insert, Image
		};
		/// <summary>
		/// Reset to null at the start of each read, then set by CamAPI.FindBestMacMat from the
		/// drawing variables.
		/// </summary>
		public static Material2 mat = null;
		public static Machine2 mac = null;

		public void ReadStream(System.IO.Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables) {

			mac = null;
			mat = null;

			System.IO.FileStream fs = stream as System.IO.FileStream;
			string fn = "";
			if (fs != null) {
				fn = fs.Name;
				if (fn == null)
					fn = "";
			}

			// With a non-file stream the name is empty and that is what CalcUnitlessFileScaleNew
			// receives.
			readscale = CoreAPI.CalcUnitlessFileScaleNew(fn);
			inspt = null;
			System.IO.BinaryReader br = new System.IO.BinaryReader(stream);
			// Stays -1 for an unknown header, which reads like version 0: fields behind
			// fileversion >= 1 are then not read.
			int fileversion = -1;
			int numents;

			//ACD
			string header = new string(br.ReadChars(11)).ToUpper();
			if (header.StartsWith("ACD:2DFILE")) {
				fileversion = 0;
			} else if (header.StartsWith("ACD:2DFIL2")) {
				fileversion = 1;
			}
			//DORROTRA version
			br.ReadInt32(); br.ReadInt32(); br.ReadInt32(); br.ReadInt32(); br.ReadInt32();
			//Viewextents
			Extents2d rdextents = new Extents2d(br.ReadDouble(), br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
			//Insertpoint
			br.ReadInt32(); br.ReadInt32();
			//Scale
			br.ReadDouble(); br.ReadDouble();

			int layercount = br.ReadInt32();
			List<LinkListNode<Layer>> layers = new List<LinkListNode<Layer>>();

			// Each layer record is an int32 length, that many bytes taken one char per byte, an
			// int32 color and a bool. The list keeps file order because entity records refer to
			// layers by index into it.
			for (int i = 0; i < layercount; i++) {
				int lnamelen = br.ReadInt32();
				char[] lnamechars = null;
				try {
					CheckLength(br, lnamelen);
					byte[] namebytes = br.ReadBytes(lnamelen);
					lnamechars = new char[lnamelen];
					for (int n = 0; n < lnamelen; n++) {
						lnamechars[n] = (char)namebytes[n];
					}
				} catch (Exception ex) {
				}

				int lcol = br.ReadInt32();
				bool visible = br.ReadBoolean();

				Layer l = new Layer(new string(lnamechars), lcol);
				l.Visible = visible;

				// A layer already in the target is kept and the file's color and visibility are
				// dropped; either way the list holds the target's node for that name.
				if (target.FindLayer(new string(lnamechars)) == null)
					target.AddLayer(l);

				layers.Add(target.FindLayer(new string(lnamechars)));
			}

			int varcount = br.ReadInt32();
			int i2 = 0;
			string tempstr = "";
			string varname = "";
			Dictionary<string, string> drawingvars = new Dictionary<string, string>();
			// Variables are varcount name/value pairs of zero-terminated strings, and i2 counts
			// terminators: even ones end a name, odd ones a value. Example: varcount 1 and bytes
			// "A\0B\0" set varname "A", then drawingvars["A"] = "B", and i2 reaches 2 and the loop
			// stops. With varcount 0 nothing is read.
			while (varcount > 0) {
				char a = (char)br.ReadByte();
				if (a == 0x00) {
					if (i2 % 2 == 1) {
						drawingvars[varname] = tempstr;
					} else {
						varname = tempstr;
					}
					tempstr = "";
					i2++;
				} else {
					tempstr += a;
				}
				if (i2 == varcount * 2)
					break;
			}

			List<string> txLog = new List<string>();
			string tempmac = "";
			string tempmat = "";
			string matname = "";
			if (drawingvars.TryGetValue("DMACHINERYTYPE", out tempmac)) {
				txLog.Add(LTF.Machine + ": " + tempmac);
			}
			// Used when no thickness variable is present.
			double thickness = 1.0;
			if (drawingvars.TryGetValue("DMATERIALNAME", out tempmat)) {
				matname = tempmat;
				string tempthiknew = "";
				if (drawingvars.TryGetValue("DMATERIALTHICKNESS", out tempthiknew)) {
					tempmat += " - " + tempthiknew;
					thickness = Format.ParseReal(tempthiknew, 0);
				}
				txLog.Add("Material: " + tempmat);
			}

			CoreAPI.TemporaryInfoText = string.Join(" , ", txLog);

			// Chooses the machine and material from the file's names and thickness and writes them
			// to the static mac and mat.
			CamAPI.FindBestMacMat(tempmac, matname, thickness, out mac, out mat, target);

			int blockcount = br.ReadInt32();
			string blockname;
			List<string> blockNames = new List<string>();
			Dictionary<string, ACDBlockInfo> blockinfos = new Dictionary<string, ACDBlockInfo>();
			List<PartConvertInfo> partinfos = new List<PartConvertInfo>();
			List<CutOrderDefinition> cutorderdefs = new List<CutOrderDefinition>();

			// The first pass only reads names, skips the insert point and reads block variables,
			// creating missing block definitions. Every block must exist before any entity is
			// read, because inserts look up their blocks by name.
			for (int b = 0; b < blockcount; b++) {
				blockname = "";
				while (true) {
					char a = (char)br.ReadByte();
					if (a == 0x00)
						break;
					blockname += a;
				}

				br.ReadDouble(); br.ReadDouble();//insertpoint

				blockNames.Add(blockname);
				ACDBlockInfo blinfo = new ACDBlockInfo();
				blockinfos[blockname] = blinfo;
				blinfo.blockdef = target.BlockByName(blockname);
				if (blinfo.blockdef == null) {
					BlockDefinition bdef = new BlockDefinition(blockname);
					blinfo.blockdef = target.AddBlock(bdef);
				}

				if (fileversion >= 1) {
					int blockvarcount = br.ReadInt32();
					for (int i = 0; i < blockvarcount; i++) {
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
						while (true) {
							char a = (char)br.ReadByte();
							if (a == 0x00)
								break;
							sb.Append(a);
						}
						while (true) {
							char a = (char)br.ReadByte();
							if (a == 0x00)
								break;
							sb2.Append(a);
						}
						blinfo.blockvars[sb.ToString()] = sb2.ToString();
					}
				}
			}

			// Entity lists come in the same order as the names from the first pass, so
			// blockNames[b] matches the b-th list.
			for (int b = 0; b < blockcount; b++) {
				numents = br.ReadInt32();
				LinkListNode<BlockDefinition> blockdef = target.BlockByName(blockNames[b]);
				if (blockdef != null) {
					ReadEntities(blockdef, numents, br, fileversion, layers, blockinfos[blockdef.Data.Name], blockinfos, partinfos, cutorderdefs);
				}
			}

			numents = br.ReadInt32();
			// Root entities get a null block info, so they are never put into an entmap.
			ReadEntities(rootblock, numents, br, fileversion, layers, null, blockinfos, partinfos, cutorderdefs);
			// Parts are converted only after every block and root entity is read, since
			// ConvertParts uses the block infos of the referenced blocks.
			if (partinfos.Count > 0) {
				ConvertParts cp = new ConvertParts(partinfos, blockinfos, rootblock);
				cp.Convert(target);
			}

			int lastblockcount = target.Blocks.Count;
			int lastlayercount = target.Layers.Count;
			// Purging is repeated until block and layer counts stop changing, because removing
			// anonymous blocks can leave further blocks or layers unused.
			while (true) {
				CommandPurge.Apply(target, PurgeFlags.AnonymousBlocks | PurgeFlags.Layers, true);
				if (lastblockcount == target.Blocks.Count && lastlayercount == target.Layers.Count)
					break;
				lastblockcount = target.Blocks.Count;
				lastlayercount = target.Layers.Count;
			}

			CAMVariables camvars = target.DrawingObjects[CAMVariables.static_name] as CAMVariables;
			// Machine and material are stored on the drawing only when it is not the current
			// drawing.
			if (target != CoreAPI.CurrentDrawing && camvars != null) {
				camvars.Mac2 = mac;
				camvars.Mat2 = mat;
			}
		}

		private static int CheckLength(BinaryReader br, int len) {
			Stream s = br.BaseStream;
			// Rejects a negative length, and on seekable streams a length past the bytes left.
			// Non-seekable streams only get the sign check.
			if (len < 0 || (s.CanSeek && len > s.Length - s.Position))
				throw new InvalidDataException("Invalid length in file: " + len);
			return len;
		}

		int ReadColor(BinaryReader br) {
			int col = br.ReadInt32();
			// Stored color 0 means by layer.
			if (col == 0)
				col = CadColor.ByLayer;
			return col;
		}

		void ReadEntities(LinkListNode<BlockDefinition> block, int numents, BinaryReader br, int fileversion, List<LinkListNode<Layer>> layers, ACDBlockInfo blkinfo, Dictionary<string, ACDBlockInfo> blockinfos, List<PartConvertInfo> partinfos, List<CutOrderDefinition> cutorderdefs) {
			Drawing drw = block.Data.Drawing;

			// Each record is an int32 type, the geometry, an int32 layer index and an int32 color,
			// then a count of zero-terminated name/value variable pairs. Every branch must consume
			// exactly its fields, or every later record is misread.
			for (int i = 0; i < numents; i++) {
				Dictionary<string, string> vars = new Dictionary<string, string>();
				Entity ent = null;
				ACDObjectType type = (ACDObjectType)br.ReadInt32();

				switch (type) {
					case ACDObjectType.Point: {
						double x = br.ReadDouble();
						double y = br.ReadDouble();
						ent = new CAD.EntityPoint(x, y) { Layer = layers[br.ReadInt32()], Color = ReadColor(br) };
						break;
					}
					case ACDObjectType.Arc: {
						double xc = br.ReadDouble();
						double yc = br.ReadDouble();
						double swang = br.ReadDouble();
						double radius = br.ReadDouble();
						double startang = br.ReadDouble();
						// End angle is start plus sweep and the sign of the sweep picks the
						// direction. Example: start 0 and sweep -1.5 give end -1.5, clockwise.
						ent = new CAD.EntityArc(Arc2d.CreateCRAA(new Point2d(xc, yc), radius, startang, startang + swang, swang < 0 ? Direction.CW : Direction.CCW)) { Layer = layers[br.ReadInt32()], Color = ReadColor(br) };
						break;
					}
					case ACDObjectType.Line: {
						double x1 = br.ReadDouble();
						double y1 = br.ReadDouble();
						double x2 = br.ReadDouble();
						double y2 = br.ReadDouble();
						ent = new CAD.EntityLine(x1, y1, x2, y2) { Layer = layers[br.ReadInt32()], Color = ReadColor(br) };
						break;
					}
					case ACDObjectType.Circle: {
						double xc = br.ReadDouble();
						double yc = br.ReadDouble();
						double rad = br.ReadDouble();
						ent = new CAD.EntityCircle(xc, yc, rad) { Layer = layers[br.ReadInt32()], Color = ReadColor(br) };
						break;
					}
					case ACDObjectType.Poly: {
						int numverts = br.ReadInt32();
						Poly2d poly = new Poly2d();
						for (int v = 0; v < numverts; v++) {
							double x, y, bulge;
							x = br.ReadDouble();
							y = br.ReadDouble();
							bulge = br.ReadDouble();
							poly.Add(x, y, bulge);
						}
						poly.Closed = br.ReadBoolean();

						ent = new CAD.EntityPoly(poly) { Layer = layers[br.ReadInt32()], Color = ReadColor(br) };
						break;
					}
					// Every ring is closed and added as is to a solid hatch.
					case ACDObjectType.Region: {
						int numpolys = br.ReadInt32();
						Region2d punsie = new Region2d();
						for (int i2 = 0; i2 < numpolys; i2++) {
							Poly2d poly = new Poly2d();
							int numverts = br.ReadInt32();
							for (int v = 0; v < numverts; v++) {
								poly.Add(br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
							}
							poly.Closed = true;
							punsie.AddRaw(poly);
						}
						ent = new CAD.EntityHatch(punsie, CAD.HatchStyle.Solid, 0, 0, Point2d.Origo) { Layer = layers[br.ReadInt32()], Color = ReadColor(br) };

						break;
					}
					case ACDObjectType.Insert: {
						string name = "";
						while (true) {
							char a = (char)br.ReadByte();
							if (a == 0x00)
								break;
							name += a;
						}
						double x = br.ReadDouble();
						double y = br.ReadDouble();
						// The file stores y scale before x scale, and both go to the constructor
						// in that order.
						double yscale = br.ReadDouble();
						double xscale = br.ReadDouble();
						double rotation = br.ReadDouble();
						// Version 1 inserts carry two ints and two doubles more, which are
						// skipped.
						if (fileversion >= 1) {
							br.ReadInt32();
							br.ReadInt32();
							br.ReadDouble();
							br.ReadDouble();
						}
						LinkListNode<BlockDefinition> bdefln = drw.BlockByName(name);
						if (bdefln != null) {
							EntityInsert insert = new EntityInsert(bdefln, new Point2d(x, y), rotation, yscale, xscale);
							ent = insert;
							ent.Layer = layers[br.ReadInt32()];
							ent.Color = ReadColor(br);
						} else {
							CoreAPI.WriteLine("Bysec: Missing block: " + name);
							br.ReadInt32();
							br.ReadInt32();
						}
						break;
					}
					case ACDObjectType.Text: {
						int txlen = CheckLength(br, br.ReadInt32());
						char[] tx = new char[txlen];
						// One byte per character, with no decoding.
						for (int n = 0; n < txlen; n++) {
							tx[n] = (char)br.ReadByte();
						}
						double x = br.ReadDouble();
						double y = br.ReadDouble();
						double rotation = br.ReadDouble();
						double size = br.ReadDouble();

						var txte = new CAD.EntityText(Drawing.DefaultTextStyle, new string(tx), new Point2d(x, y), size, rotation);
						txte.Layer = layers[br.ReadInt32()];
						txte.Color = ReadColor(br);

						ent = txte;
						break;
					}

					case ACDObjectType.Image: {

						// Nine doubles are read and every third is skipped; the other six go to
						// the image matrix.
						double a = br.ReadDouble();
						double b = br.ReadDouble();
						br.ReadDouble();
						double c = br.ReadDouble();
						double d = br.ReadDouble();
						br.ReadDouble();
						double e = br.ReadDouble();
						double f = br.ReadDouble();
						br.ReadDouble();

						var matrix = new Matrix2d(a, b, c, d, e, f);

						int size = CheckLength(br, br.ReadInt32());

						// The image bytes are size-prefixed and read right after the length check.
						ent = new CAD.EntityImage(new PictureGDIPlus(Turtle.SoftPicture.FromStream(new System.IO.MemoryStream(br.ReadBytes(size), false))), matrix);
						ent.Layer = layers[br.ReadInt32()];
						ent.Color = ReadColor(br);

						break;
					}
					default:
						throw new Exception("Ogiltigt objekt! :" + type.ToString());
				}

				int varcount = br.ReadInt32();
				char var;
				for (int i2 = 0; i2 < varcount; i2++) {
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
					while (true) {
						var = (char)br.ReadByte();
						if (var == 0x00)
							break;
						sb.Append(var);
					}
					while (true) {
						var = (char)br.ReadByte();
						if (var == 0x00)
							break;
						sb2.Append(var);
					}
					vars[sb.ToString()] = sb2.ToString();
				}

				if (ent != null) {
					string type2;
					if (!vars.TryGetValue(ACDVariables.TYPE, out type2))
						type2 = "";

					// A part insert is not added to the drawing; it waits in partinfos for
					// ConvertParts.
					if (type2 == ACDVariables.TYPE_PART) {
						EntityInsert ins = ent as EntityInsert;
						if (ins != null) {
							PartConvertInfo p = new PartConvertInfo(ins, vars);
							partinfos.Add(p);
						}
					} else if (type2 == ACDVariables.TYPE_SHEET) {
						EntityInsert ins = ent as EntityInsert;
						if (ins != null) {
							ACDBlockInfo blinfo;
							// The referenced block's entmap is filled only when that block's own
							// entities were read earlier in this pass.
							if (blockinfos.TryGetValue(ins.ReferencedBlock.Data.Name, out blinfo)) {
								MakeSheet(blinfo, ins, vars, block, drw);
							} else {
								CoreAPI.WriteLine("#NoBlockFound #TypeIsSheet");
							}
						}
					} else if (type2 == ACDVariables.TYPE_CUTORDER) {
						EntityInsert ins = ent as EntityInsert;
						if (ins != null) {
							ACDBlockInfo blinfo;
							if (blockinfos.TryGetValue(ins.ReferencedBlock.Data.Name, out blinfo)) {
								cutorderdefs.Add(MakeCutOrder(blinfo, ins, vars, block, drw));
							} else {
								CoreAPI.WriteLine("#NoBlockFound #TypeIsCutOrder");
							}
						}
					} else if (type2 == ACDVariables.TYPE_VIRTUALSCRAP) {
						EntityInsert ins = ent as EntityInsert;
						if (ins != null) {
							// Only block entities in the two colors tested are copied, placed by
							// the insert's matrix and added; the insert itself is not added.
							foreach (Entity blent in ins.ReferencedBlock.Data.Entities) {
								if (blent != null) {
									if (blent.Color == CadColor.Yellow || blent.Color == 76) {
										Entity newent = blent.Copy();
										newent.Transform(ins.Matrix);
										AddEntityScaled(drw, block, newent);
									}
								}
							}
						}
					} else {
						// Recorded only while reading a block, so a later sheet or cut-order
						// insert can find this entity's variables.
						if (blkinfo != null) {
							blkinfo.entmap[ent] = vars;
						}
						AddEntityScaled(drw, block, ent);
					}
				}
			}
		}

		private void AddEntityScaled(Drawing drw, LinkListNode<BlockDefinition> block, Entity ent) {
			// Inserts get only their translation scaled, because the block's own entities were
			// already scaled when added. Example: readscale 25.4 moves an insert at (2, 3) to
			// (50.8, 76.2). Other entities are scaled about the origin.
			if (readscale != 1.0) {

				if (ent is EntityInsert) {
					var ins = ent as EntityInsert;
					(ent as EntityInsert).Matrix.m02 *= readscale;
					ins.Matrix.m12 *= readscale;
				} else {
					ent.Transform(Matrix2d.CreateScaling(readscale));
				}
			}
			drw.AddEntity(block, ent);
		}

		private CutOrderDefinition MakeCutOrder(ACDBlockInfo blockinfo, EntityInsert ins, Dictionary<string, string> insvars, LinkListNode<BlockDefinition> block, Drawing drw) {
			string id;
			if (!insvars.TryGetValue(ACDVariables.CUTORDER_IDS, out id))
				throw new Exception("#CutOrder does not have any IDs");

			// IDs are space-separated; repeated spaces do not make empty IDs.
			string[] ids = id.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			List<Poly2d> cutorders = new List<Poly2d>();

			CutOrderDefinition cod = new CutOrderDefinition();
			cod.CutorderInsertMatrix = new Matrix2d(ins.Matrix);

			// Each poly of the block is copied and placed by the insert's matrix. Other entity
			// types are skipped and do not count against the IDs.
			foreach (var kvp in blockinfo.entmap) {
				Entity ent = kvp.Key;
				Dictionary<string, string> vars = kvp.Value;
				CAD.EntityPoly l = ent as CAD.EntityPoly;
				if (l != null) {

					Poly2d poly = new Poly2d(l.Poly);
					poly.Transform(ins.Matrix);
					cutorders.Add(poly);
				}
			}

			// An explicit point list wins. Example: "0 0 10 5" gives (0, 0) and (10, 5). Otherwise
			// a use flag of "1" makes a move from (0, 0) to the X, Y variables.
			if (insvars.ContainsKey(ACDVariables.CUTORDER_LASTRAPID)) {
				cod.LastRapid = new Poly2d();
				string[] pts = insvars[ACDVariables.CUTORDER_LASTRAPID].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < pts.Length; i += 2) {
					double x = atof(pts[i]);
					double y = atof(pts[i + 1]);
					cod.LastRapid.Add(x, y);
				}
			} else if (insvars.ContainsKey(ACDVariables.CUTORDER_USELASTRAPID) && insvars[ACDVariables.CUTORDER_USELASTRAPID] == "1") {
				double x = atof(insvars[ACDVariables.CUTORDER_LASTRAPIDX]);
				double y = atof(insvars[ACDVariables.CUTORDER_LASTRAPIDY]);
				cod.LastRapid.Add(0, 0);
				cod.LastRapid.Add(x, y);
			}

			// The path count must equal the ID count, or the read throws. Paths and IDs are paired
			// in the order the map yields its entries.
			if (cutorders.Count != ids.Length)
				throw new Exception("#IDs does not match with number of shapes in #CutOrder");
			for (int i = 0; i < cutorders.Count; i++) {
				cod.Nodes.Add(new ACDCutOrderNode(cutorders[i], ids[i]));
			}
			return cod;
		}

		private void MakeSheet(ACDBlockInfo blockinfo, EntityInsert ins, Dictionary<string, string> insvars, LinkListNode<BlockDefinition> block, Drawing drw) {
			Region2d bounds = new Region2d();

			// Polys typed as sheet outline and as hole both go into one region.
			foreach (var kvp in blockinfo.entmap) {
				Entity ent = kvp.Key;
				Dictionary<string, string> vars = kvp.Value;
				string type2;
				if (vars.TryGetValue(ACDVariables.TYPE, out type2)) {
					if (type2 == ACDVariables.TYPE_SHEET_SHEET) {
						var poly = (ent as CAD.EntityPoly).Poly;
						bounds.Add(poly);
					} else if (type2 == ACDVariables.TYPE_SHEET_HOLE) {
						var pol = (ent as CAD.EntityPoly).Poly;
						if (pol != null) {
							bounds.Add(pol);
						}
					}
				}
			}

			// Defaults for missing variables: area 0, empty name, quantity 1, text height 10 and
			// text position (2, 2).
			double area;
			if (insvars.ContainsKey(ACDVariables.SHEET_AREA))
				area = atof(insvars[ACDVariables.SHEET_AREA]);
			else
				area = 0;

			string name;
			if (insvars.ContainsKey(ACDVariables.SHEET_NAME))
				name = insvars[ACDVariables.SHEET_NAME];
			else
				name = "";

			int quantity;
			if (insvars.ContainsKey(ACDVariables.SHEET_QUANTITY))
				quantity = atoi(insvars[ACDVariables.SHEET_QUANTITY]);
			else
				quantity = 1;

			double textheight;
			if (insvars.ContainsKey(ACDVariables.SHEET_TEXTHEIGHT))
				textheight = atof(insvars[ACDVariables.SHEET_TEXTHEIGHT]);
			else
				textheight = 10;

			double relTextPosX;
			if (insvars.ContainsKey(ACDVariables.SHEET_TEXTPOSX))
				relTextPosX = atof(insvars[ACDVariables.SHEET_TEXTPOSX]);
			else
				relTextPosX = 2;

			double relTextPosY;
			if (insvars.ContainsKey(ACDVariables.SHEET_TEXTPOSY))
				relTextPosY = atof(insvars[ACDVariables.SHEET_TEXTPOSY]);
			else
				relTextPosY = 2;

			// Only the translation of a copy of the insert's matrix is scaled, since the block's
			// polys were scaled when read; the insert itself is left unchanged.
			Matrix2d m = new Matrix2d(ins.Matrix);
			m.m02 *= readscale;
			m.m12 *= readscale;
			bounds.Transform(m);
			EntitySheet sheet = new EntitySheet(name, bounds, area);
			sheet.Quantity = quantity;
			sheet.TextHeight = textheight;
			sheet.RelTextPos = new Point2d(relTextPosX, relTextPosY);


			// The sheet replaces the insert, which is not added to the drawing.
			CoreAPI.AddEntity(block, sheet);

		}

		/// <summary>
		/// Blank or whitespace gives 0.0; other text goes to Format.ParseReal.
		/// </summary>
		double atof(string v) {
			if (v.Trim() != "") {
				return Format.ParseReal(v);

			}
			return 0.0;
		}
		/// <summary>
		/// Blank gives 0; other text goes to int.Parse, which throws on non-integer text.
		/// </summary>
		int atoi(string v) {
			if (v.Trim() != "") {
				return int.Parse(v);
			}
			return 0;
		}


		public void GetSupportedFormats(List<DrawingFormat> datas) {
			datas.Add(new DrawingFormat("Bysec 2D", ".acd", typeof(FileReaderACD2)));
		}

		/// <summary>
		/// Reads only the preview: the int32 at byte 11, right after the header, is the offset of a
		/// size-prefixed image block, and 0 or less means none.
		/// </summary>
		public System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo) {
			System.IO.FileStream fs = null;
			System.IO.MemoryStream ms = null;
			try {
				fs = System.IO.File.OpenRead(filename);
				System.IO.BinaryReader br = new System.IO.BinaryReader(fs);

				//ACD
				fs.Seek(11, System.IO.SeekOrigin.Begin);

				int pos = br.ReadInt32();
				if (pos <= 0) {
					br.Close();
					return null;
				}

				fs.Seek(pos, System.IO.SeekOrigin.Begin);

				int size = CheckLength(br, br.ReadInt32());
				ms = new System.IO.MemoryStream(br.ReadBytes(size));
				System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
				// The image is copied into a new Bitmap so its memory stream can be disposed;
				// images that are not bitmaps give null.
				System.Drawing.Bitmap bm = img is System.Drawing.Bitmap ? new System.Drawing.Bitmap(img) : null;
				img.Dispose();
				ms.Dispose();
				fs.Close();

				return bm;
			} catch (Exception ex) {
				try {
					if (ms != null)
						ms.Close();
					if (fs != null)
						fs.Close();
				} catch (Exception ex2) {
				}
				return null;
			}
		}


		// The names of the variables that an ACD file gives its blocks and entities, and the values
		// of its type variable, read by ConvertParts. They are not in the program's sources, so each
		// is empty (hidden, like the strings of ad.ajm): no block of a file matches them until they
		// are known.
		internal static readonly string acdtypename = string.Empty;
		internal static readonly string adjustaccuracylayer = string.Empty;
		internal static readonly string compensationtype = string.Empty;
		internal static readonly string createactiontype = string.Empty;
		internal static readonly string createblocktypecntr = string.Empty;
		internal static readonly string createblocktypeinsert = string.Empty;
		internal static readonly string createblocktypemisc = string.Empty;
		internal static readonly string createblocktypeother = string.Empty;
		internal static readonly string finaldistancetype = string.Empty;
		internal static readonly string finishcuttingtype = string.Empty;
		internal static readonly string fromlengthtype = string.Empty;
		internal static readonly string fromtangentlengthtype = string.Empty;
		internal static readonly string frontLeadIn = string.Empty;
		internal static readonly string geomcuttingtype = string.Empty;
		internal static readonly string geomindextype = string.Empty;
		internal static readonly string hexcolorstring = string.Empty;
		internal static readonly string initialdistancetype = string.Empty;
		internal static readonly string kerfcompdiam = string.Empty;
		internal static readonly string nestcountname = string.Empty;
		internal static readonly string piercingtype = string.Empty;
		internal static readonly string quality = string.Empty;
		internal static readonly string radiusAtAnyPointString = string.Empty;
		internal static readonly string repetitionsname = string.Empty;
		internal static readonly string startcuttingtype = string.Empty;
		internal static readonly string strippedgeomtype = string.Empty;
		internal static readonly string textvalue = string.Empty;
		internal static readonly string tolengthtype = string.Empty;
		internal static readonly string totangentlengthtype = string.Empty;
		internal static readonly string unmappedqualitymessage = string.Empty;

		/// <summary>
		/// The repetitions of a part whose block names none (one cut).
		/// </summary>
		internal static readonly string default_cut_repetitions = "1";

		/// <summary>
		/// Points closer than this (mm) are one point.
		/// </summary>
		internal const double MIN_SUCCESSIVE_DISTANCE = 1e-3;

		/// <summary>
		/// Curve parameters closer than this are one parameter.
		/// </summary>
		internal const double MIN_PARAM_EVAL_DIFFERENCE = 1e-9;

		/// <summary>
		/// How far (mm) a cut is lengthened past its end to overlap its start.
		/// </summary>
		internal const double OVERLAP_LENGTH = 0.1;

		/// <summary>
		/// How near (mm) the middle of a cut must be to that of a contour piece to be the same cut.
		/// </summary>
		internal const double CUT_TEST_TOLERANCE = 1e-3;

		/// <summary>
		/// Angles (radians) closer than this are equal.
		/// </summary>
		internal const double ANGLE_EVAL_TOLERANCE = 1e-3;
	}

	/// <summary>
	/// Part insert and its variables, gathered by ReadEntities and read later by ConvertParts.
	/// </summary>
	public class PartConvertInfo {
		public readonly EntityInsert Insert;
		public readonly Dictionary<string, string> Vars;
		public PartConvertInfo(EntityInsert insert, Dictionary<string, string> vars) {
			this.Insert = insert;
			this.Vars = vars;
		}
		public string MotherID {
			get {
				string v;
				// A missing variable gives an empty string, as with UniqueID.
				if (!Vars.TryGetValue(ACDVariables.NPARTNO, out v))
					return "";
				return v;
			}
		}
		public string UniqueID {
			get {
				string v;
				if (!Vars.TryGetValue(ACDVariables.UNIQUEID, out v))
					return "";
				return v;
			}
		}
		/// <summary>
		/// Numbers referenced blocks in the order they are first asked for: the first gets 0, the
		/// next 1. The same block keeps its number until Clean, and the map is static, so numbers
		/// continue across reads.
		/// </summary>
		public string InstanceID {
			get {
				int id;
				if (blockids.TryGetValue(this.Insert.ReferencedBlock.Data, out id)) {
					return id.ToString();
				}
				id = blockids.Count;
				blockids[this.Insert.ReferencedBlock.Data] = id;
				return id.ToString();
			}
		}

		static Dictionary<BlockDefinition, int> blockids = new Dictionary<BlockDefinition, int>();
		public static void Clean() {
			blockids.Clear();
		}
		/// <summary>
		/// Example: MotherID "A", UniqueID "7" and a block seen first gives "MIDA_UID7_IID0".
		/// Calling this assigns an instance number when the block has none yet.
		/// </summary>
		public override string ToString() {
			return "MID" + this.MotherID + "_UID" + this.UniqueID + "_IID" + this.InstanceID;
		}
	}
}
