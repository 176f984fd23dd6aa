/*
 * Loads an IGES-style database from the stream and copies its drawable entities into the target
 * drawing's root block. If any entity types are unsupported, it first lists them in a message box.
 * TraverseDatabase makes one pass over all entities to choose a starting point. A 404 drawing
 * entity wins, and each of its views is walked. Without one, the last 410 view found is used, and
 * without either, only entities tagged with view 0 are taken. Every route ends in
 * TraverseEntities, which turns each chosen entity into polylines and adds one point or poly
 * entity per non-empty polyline, coloured through IGESColorToDIGColor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Genamo = DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Text;
using static DALVEREX.DORROTRA.LTF;

namespace DALVEREX.DORROTRA.DataExchange
{
	public class FileReaderDALVEREX : IFileReader
	{
		public void ReadStream(Stream stream, Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock, ref Genamo.Extents2d viewextents, out Genamo.Point2d inspt, bool readvariables)
		{
			DALVEREXReader.IGESDB igdrw = new DALVEREXReader.IGESDB();

			igdrw.Load(stream);

			// This reader never supplies an insertion point.
			inspt = null;

			// The box is modal, so the import waits here until the user dismisses it.
			if (igdrw.UnsupportedEntites.Count > 0)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine(UnsupportedObjectType + _("! Objects skipped\nType\t\tForm"));

				foreach (var ue in igdrw.UnsupportedEntites)
				{
					// One row per skipped entity, with type and form separated by tabs to line up
					// under the header.
					sb.AppendLine("" + ue.Type + "\t\t" + ue.Form);
				}

				System.Windows.Forms.MessageBox.Show(sb.ToString());
			}

			CoreAPI.EchoLine("Inserimento disegno il sistema potrebbe rimanere lento per alcuni secondi.");

			TraverseDatabase(igdrw, target, rootblock, viewextents);

		}

		void TraverseDatabase(DALVEREXReader.IGESDB igdrw, Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock, Genamo.Extents2d viewextents)
		{
			// Whenever a later match occurs in the single pass, it overwrites an earlier one, so
			// these keep the last view and drawing in iteration order.
			DALVEREXReader.IE410View mostrecentview = null;
			int mostrecentviewde = 0;
			DALVEREXReader.IE404Drawing drw = null;

			Genamo.Matrix3d rootmatrix = new Genamo.Matrix3d();

			foreach (var entry in igdrw.Entities)
			{
				DALVEREXReader.IGESEntity e = entry.Value;

				if (e is DALVEREXReader.IE410View)
				{
					mostrecentview = e as DALVEREXReader.IE410View;
					// The dictionary key is kept because entities are matched to a view by this
					// key, not by the view object.
					mostrecentviewde = entry.Key;
					continue;
				}
				else if (e is DALVEREXReader.IE404Drawing)
				{
					drw = e as DALVEREXReader.IE404Drawing;
					continue;
				}
			}

			// A drawing entity takes precedence over any view.
			if (drw != null)
			{
				TraverseDrawing(drw, igdrw, target, rootblock, viewextents);
			}
			else if (mostrecentview != null)
			{
				TraverseView(mostrecentview, mostrecentviewde, igdrw, target, rootblock, viewextents);
			}
			else
			{
				// With viewid 0, both view tests in TraverseEntities reduce to View == 0.
				TraverseEntities(0, igdrw, target, rootblock, viewextents, rootmatrix);
			}
		}

		void TraverseDrawing(DALVEREXReader.IE404Drawing drawing, DALVEREXReader.IGESDB igdrw, Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock, Genamo.Extents2d viewextents)
		{
			foreach (var viewref in drawing.Views)
			{
				// A pointer that does not resolve, or resolves to something other than a view, is
				// skipped.
				var e = GetEntityFromPtr(igdrw, viewref.Pointer);

				var v = e as DALVEREXReader.IE410View;

				if (v != null)
				{
					TraverseView(v, viewref.Pointer, igdrw, target, rootblock, viewextents);
				}
			}
		}

		/// <summary>
		/// Returns null for an unknown key instead of throwing. Callers then cast with `as`, so a
		/// missing key and a wrong type both end up as null.
		/// </summary>
		DALVEREXReader.IGESEntity GetEntityFromPtr(DALVEREXReader.IGESDB igdrw, int p)
		{
			if (igdrw.Entities.TryGetValue(p, out var e))
				return e;
			return null;
		}

		void TraverseView(DALVEREXReader.IE410View view, int viewde, DALVEREXReader.IGESDB igdrw, Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock, Genamo.Extents2d viewextents)
		{
			Genamo.Matrix3d rootmatrix;

			// Falls back to a default-constructed matrix when the view's transform pointer does
			// not lead to a 124 matrix entity.
			var rootMat = GetEntityFromPtr(igdrw, view.Transform) as DALVEREXReader.IE124TrasformationMatrix;
			if (rootMat == null)
				rootmatrix = new Genamo.Matrix3d();
			else
				rootmatrix = rootMat.Matrix;

			TraverseEntities(viewde, igdrw, target, rootblock, viewextents, rootmatrix);
		}

		/// <summary>
		/// Adds every independent geometry or annotation entity seen in the given view or in all
		/// views (view 0), and those only logically dependent (members of a group); physically
		/// dependent entities are skipped, as their parents draw them.
		/// </summary>
		void TraverseEntities(int viewid, DALVEREXReader.IGESDB igdrw, Drawing target, Genamo.LinkListNode<BlockDefinition> rootblock, Genamo.Extents2d viewextents, Genamo.Matrix3d rootmatrix)
		{
			foreach (var entry in igdrw.Entities)
			{
				DALVEREXReader.IGESEntity e = entry.Value;

				// Each entity starts from a fresh matrix, so transforms never carry over from one
				// entity to the next.
				Genamo.Matrix3d mat = new Genamo.Matrix3d();

				if (e.View == viewid || e.View == 0)
				{
					if (e.Dependency == DALVEREXReader.Dependency.Independent || e.Dependency == DALVEREXReader.Dependency.LogicallyDependent)
					{
						if (e.Usage == DALVEREXReader.Usage.Geometry || e.Usage == DALVEREXReader.Usage.Annotation)
						{
							// The entity's transform and the transforms it points on to are applied;
							// rootmatrix is passed in but not combined here.
							Genamo.Matrix3d finalmat = mat;
							var transform = GetEntityFromPtr(igdrw, e.Transform) as DALVEREXReader.IE124TrasformationMatrix;
							// Follows the chain of transform pointers, multiplying each matrix on
							// the right, until a pointer no longer resolves to a 124 matrix.
							while (transform != null)
							{
								finalmat = finalmat * transform.Matrix;
								transform = GetEntityFromPtr(igdrw, transform.Transform) as DALVEREXReader.IE124TrasformationMatrix;
							}
							// The unit scale is applied last, so output is in millimetres. For
							// example, with MillimetresPerUnit at 25.4, a segment 2 units long
							// comes out 50.8 long.
							finalmat = finalmat * Genamo.Matrix3d.Scale(igdrw.MillimetresPerUnit, igdrw.MillimetresPerUnit, igdrw.MillimetresPerUnit);

							// 0.001 is the tolerance handed to the conversion. A null region adds
							// nothing for this entity.
							Genamo.Region2d reg = e.ToRegion(finalmat, 0.001);

							if (reg != null)
							{
								// The colour is resolved once per entity and shared by all of its
								// polylines.
								int cid = IGESColorToDIGColor(igdrw, e.Color);

								foreach (Genamo.Poly2d p in reg.Polys)
								{
									if (p.NodeCount == 0)
										continue;

									Entity ent;

									// A single-node polyline becomes a point at that node; two or
									// more nodes become a poly entity.
									if (p.NodeCount == 1)
									{
										ent = new EntityPoint(p[0].x, p[0].y);
									}
									else
									{
										ent = new DALVEREX.DORROTRA.CAD.EntityPoly(p);
									}
									ent.Color = cid; target.AddEntity(rootblock, ent);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Values 0, 1 and 8 give the foreground colour, and 2 to 7 give named colours. Positive
		/// values above 8 also give foreground. A negative value is the negated key of a 314 colour
		/// entity, whose RGB integer is returned negated. For example, -17 looks up key 17, and if
		/// that entity's ToRGBInt() is 255, the result is -255. An unresolved key gives foreground.
		/// </summary>
		int IGESColorToDIGColor(DALVEREXReader.IGESDB igdrw, int ic)
		{
			switch (ic)
			{
				case 0: return CadColor.Foreground;
				case 1: return CadColor.Foreground;
				case 2: return CadColor.Red;
				case 3: return CadColor.Green;
				case 4: return CadColor.Blue;
				case 5: return CadColor.Yellow;
				case 6: return CadColor.Magenta;
				case 7: return CadColor.Cyan;
				case 8: return CadColor.Foreground;
			}
			if (ic == 0 || ic == 1 || ic >= 8) return CadColor.Foreground;
			if (ic < 0)
			{
				DALVEREXReader.IE314Color igc = GetEntityFromPtr(igdrw, -ic) as DALVEREXReader.IE314Color;
				if (igc == null)
					return CadColor.Foreground;

				return -igc.ToRGBInt();
			}
			return CadColor.Foreground;
		}

		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(IGESFiles, _("IGES File *.dalverex,*.iges"), typeof(FileReaderDALVEREX)));
		}


		/// <summary>
		/// No preview is produced for this format; the result is always null.
		/// </summary>
		public System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo)
		{
			return null;
		}
	}
}
