/*
 * Holds one placed PartDef together with its ordered list of machining operations (PrepBase
 * objects) and turns that list into drawings and XML. Every list mutator except OperationsAddRaw
 * ends in Uncache, which drops the cached metafile and extents and resets each PrepCut's own
 * cache, so the next DirectDraw rebuilds the picture from the operations. DirectDraw sorts each
 * operation's geometry into layers by kind, records them once into a PictureMetafile, and replays
 * that recording while its extents are visible. WriteToXml and ReadFromXml save the operations in
 * list order and relink slave operations to their masters by saved position, passed through a
 * static index field on the slave types.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Turtle;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using ml = ad.ajm;

namespace Cam2d2
{
	// SHARING WARNING: There is special code
	//	in ClipboardAPI to preserve link between
	//	PartDef and Instance info. Keep that in mind
	//	if changing anything in this class
	public class PartInstance : IDrawingXmlIO
	{
		/// <summary>
		/// Shared reference, not a copy: the copy constructors pass the same PartDef on, and
		/// ReadFromXml resolves it through the reader's object cache from the integer WriteToXml
		/// stored.
		/// </summary>
		public PartDef Part;
		/// <summary>
		/// Order matters: CutStart reads the first entry, CutEnd the last, DirectDraw joins
		/// consecutive entries with travel lines, and WriteToXml numbers child elements by position
		/// in this list.
		/// </summary>
		List<PrepBase> operations = new List<PrepBase>();

		public IEnumerable<PrepBase> Operations
		{
			get
			{
				// Enumerates the live list, so adding or removing operations while a caller is
				// still iterating makes List<T> throw InvalidOperationException.
				foreach (PrepBase b in operations)
					yield return b;
			}
		}

		public void OperationsClear()
		{
			operations.Clear();
			Uncache();
		}
		public void OperationsSet(List<PrepBase> op)
		{
			// The instance keeps the passed list itself, not a copy, so later edits the caller
			// makes through its own reference do not run Uncache.
			operations = op;
			Uncache();
		}
		public int OperationsCount
		{
			get
			{
				return operations.Count;
			}
		}
		public void OperationsAddRaw(PrepBase pb)
		{
			// Only the added operation's cache is invalidated; the instance's cached drawing
			// stays, so a caller that has already drawn this instance must call Uncache itself.
			// ReadFromXml adds through here.
			operations.Add(pb);
			pb.InvalidateCache();
		}
		public void OperationsAdd(PrepBase pb)
		{
			operations.Add(pb);
			pb.InvalidateCache();
			Uncache();
		}
		public void OperationsAdd(params PrepBase[] pbs)
		{
			OperationsAddRange(new List<PrepBase>(pbs));
		}
		public void OperationsAddRange(List<PrepBase> pb)
		{
			// AddRange keeps the given order; unlike the single-item OperationsAdd, the added
			// operations' own InvalidateCache is not called, only the PrepCut reset inside Uncache
			// applies to them.
			operations.AddRange(pb);
			Uncache();
		}
		public void OperationsInsert(int idx,PrepBase pb)
		{
			operations.Insert(idx,pb);
			Uncache();
		}
		public void OperationsRemoveAt(int idx)
		{
			operations.RemoveAt(idx);
			Uncache();
		}
		public void OperationsRemove(PrepBase pb)
		{
			operations.Remove(pb);
			Uncache();
		}
		public PrepBase OperationsGet(int idx)
		{
			return operations[idx];
		}
		public void OperationsSet(int idx,PrepBase pb)
		{
			operations[idx] = pb;
			Uncache();
		}

		/// <summary>
		/// A fresh Guid per instance unless the copying constructor is asked to keep it; WriteToXml
		/// stores it and ReadFromXml restores it.
		/// </summary>
		public Guid guid = Guid.NewGuid();
		public PartInstance(PartDef def)
		{
			Part = def;
		}
		public PartInstance(PartInstance instance)
		{
			// Copies the operation list shallowly: the new instance gets its own list holding the
			// same PrepBase objects, and a new guid from the field initializer.
			Part = instance.Part;
			operations.AddRange(instance.operations);
		}
		// save Guid 
		public PartInstance(PartInstance instance,bool copyguid)
		{
			Part = instance.Part;
			// With copyguid false this behaves like the single-argument copy constructor.
			if(copyguid)
				guid = instance.guid;
			operations.AddRange(instance.operations);
		}
		public PartInstance()
		{
		}

		// filter: return false to keep item
		public int RemovePrep(CuttingSource source, int index, Func<PrepBase,bool> filter)
		{
			// Rebuilds the list rather than removing in place so matches can be dropped in one
			// pass. An operation is dropped when its Source and Index both match and the filter is
			// null or returns true. The result is the position in the rebuilt list where the last
			// dropped operation stood, or -1 when nothing matched. Example: [A(s,1), B(s,2),
			// C(s,1)] with index 1 and no filter drops A (position 0), keeps B, drops C (position
			// 1), so it returns 1 and leaves [B].
			List<PrepBase> newop = new List<PrepBase>();
			int elpos = -1;
			foreach (PrepBase pb in operations)
			{
				if (pb.Source == source && pb.Index == index)
				{
					if (filter == null || filter(pb))
					{
						elpos = newop.Count;
						continue;
					}
				}
				newop.Add(pb);
			}
			operations = newop;
			Uncache();
			return elpos;
		}

		// start address of cut, not including speedup or lead
		public Point2d CutStart
		{
			get
			{
				// With no operations the result is a default-constructed Point2d; otherwise it is
				// a new Point2d built from the first operation's start.
				if (OperationsCount > 0)
				{
					return new Point2d(OperationsGet(0).CutStart);
				}
				return new Point2d();
			}
		}
		public Point2d CutEnd
		{
			get
			{
				if (OperationsCount > 0)
				{
					return new Point2d(OperationsGet(OperationsCount - 1).CutEnd);
				}
				return new Point2d();
			}
		}

		public Region2d ToRegion()
		{
			return Part.ToRegion();
		}
		public Region2d ToRegionAll()
		{
			return Part.ToRegionAll();
		}
		public Extents2d Extents
		{
			get
			{
				// Taken from the part definition's full region, so operation geometry does not
				// affect it.
				return ToRegionAll().Extents;
			}
		}
		private void AddQualityPolys(Quality over, PartPoly cutpoly, Region2d cutpolysXR, Region2d cutpolysR, Region2d cutpolysM, Region2d cutpolysF,Region2d cutpolysXF)
		{
			Poly2d cutpolysXRp = new Poly2d();
			Poly2d cutpolysRp = new Poly2d();
			Poly2d cutpolysMp = new Poly2d();
			Poly2d cutpolysFp = new Poly2d();
			Poly2d cutpolysXFp = new Poly2d();
			Quality prevquality = Quality.None;
			int i;
			for ( i = 0; i < cutpoly.EdgeCount; i++)
			{
				Quality qual = cutpoly[i].Quality;
				if (over != Quality.None)
					qual = over;
				if (qual != prevquality)
				{
					if (prevquality == Quality.None)
					{
						if (cutpolysXRp.EdgeCount > 0)
							cutpolysXR.Add(cutpolysXRp);
					}
					else if (prevquality == Quality.Rough)
					{
						if (cutpolysRp.EdgeCount > 0)
							cutpolysR.Add(cutpolysRp);
					}
					else if (prevquality == Quality.Medium)
					{
						if (cutpolysMp.EdgeCount > 0)
							cutpolysM.Add(cutpolysMp);
					}
					else if (prevquality == Quality.Fine)
					{
						if (cutpolysFp.EdgeCount > 0)
							cutpolysF.Add(cutpolysFp);
					}
					else if (prevquality == Quality.XFine)
					{
						if (cutpolysXFp.EdgeCount > 0)
							cutpolysXF.Add(cutpolysXFp);
					}
					cutpolysXRp.Clear();
					cutpolysRp.Clear();
					cutpolysMp.Clear();
					cutpolysFp.Clear();
					cutpolysXFp.Clear();
				}
				if (cutpoly[i].Quality == Quality.None)
					cutpolysXRp.Add(cutpoly.Arc(i).ToPoly(),false);
				else if (cutpoly[i].Quality == Quality.Rough)
					cutpolysRp.Add(cutpoly.Arc(i).ToPoly(),false);
				else if (cutpoly[i].Quality == Quality.Medium)
					cutpolysMp.Add(cutpoly.Arc(i).ToPoly(),false);
				else if (cutpoly[i].Quality == Quality.Fine)
					cutpolysFp.Add(cutpoly.Arc(i).ToPoly(),false);
				else if (cutpoly[i].Quality == Quality.XFine)
					cutpolysXFp.Add(cutpoly.Arc(i).ToPoly(),false);
				prevquality = qual;
			}
			// close off last one
			i = cutpoly.EdgeCount - 1;
			if (cutpoly[i].Quality == Quality.None)
			{
				if (cutpolysXRp.EdgeCount > 0)
					cutpolysXR.Add(cutpolysXRp);
				return;
			}
			if (cutpoly[i].Quality == Quality.Rough)
			{
				if (cutpolysRp.EdgeCount > 0)
					cutpolysR.Add(cutpolysRp);
				return;
			}
			if (cutpoly[i].Quality == Quality.Medium)
			{
				if (cutpolysMp.EdgeCount > 0)
					cutpolysM.Add(cutpolysMp);
				return;
			}
			if (cutpoly[i].Quality == Quality.Fine)
			{
				if (cutpolysFp.EdgeCount > 0)
					cutpolysF.Add(cutpolysFp);
				return;
			}
			if (cutpoly[i].Quality == Quality.XFine)
			{
				if (cutpolysXFp.EdgeCount > 0)
					cutpolysXF.Add(cutpolysXFp);
			}
		}

		private void CrossPoly(Point2d c,double r,Region2d cross)
		{
			// Builds a plus sign of two lines, each 2r long and crossing at c; for r = 1 at (5,5)
			// the vertical runs from (5,4) to (5,6) and the horizontal from (4,5) to (6,5).
			Line2d l0 = new Line2d(c.x,c.y - r,c.x,c.y + r);
			Line2d l1 = new Line2d(c.x - r,c.y,c.x + r,c.y);
			cross.AddRaw(l0.ToPoly());
			cross.AddRaw(l1.ToPoly());
		}
		public void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode,bool ghost, Machine2 mac,Material2 mat, Matrix2d ghostmatrix)
		{
			// The part itself is drawn on every call; only the operation graphics below go through
			// the cache.
			if (Part != null)
			{
				Part.DirectDraw(painter,regdata,drawmode,ghost, mat);
			}
			// The metafile is built only when the cache is empty, using the machine, material,
			// ghost flag and ghost matrix of that call; later calls with other arguments replay
			// the same recording until Uncache clears it. With no operations the cache becomes an
			// empty metafile with empty extents.
			if (cached_gfx == null)
			{
				cached_gfx = new PictureMetafile();
				cached_extents = new Extents2d();
				// Each region collects one drawing layer; after the loop the layers are drawn in a
				// fixed order, each in its own color, so layers drawn later paint over earlier
				// ones where they overlap.
				Region2d cut_orth = new Region2d();
				Region2d pp_orth = new Region2d();
				Region2d cut_oblique = new Region2d();
				Region2d mark = new Region2d();
				Region2d cut = new Region2d();
				Region2d gui = new Region2d();
				Region2d ghost_xrough = new Region2d();
				Region2d ghost_rough = new Region2d();
				Region2d ghost_medium = new Region2d();
				Region2d ghost_fine = new Region2d();
				Region2d ghost_xfine = new Region2d();
				Region2d ghost_target = new Region2d();
				Region2d pt = new Region2d();
				Region2d cross = new Region2d();
				Region2d loops = new Region2d();
				Region2d cut_aux = new Region2d();
				Region2d table = new Region2d();
				Region2d cut4 = new Region2d();
				// Point operations are drawn after all layers as cross marks, each in its own
				// color, so positions and colors are kept together in call order.
				List<Pair<Point2d, int>> pointcolor = new List<Pair<Point2d, int>>();

				if (OperationsCount > 0)
				{
					using (PainterMetafile mfp = new PainterMetafile(cached_gfx))
					{

						cached_extents = new Extents2d();
						// End of the last operation that had a start point; it links consecutive
						// operations with travel lines.
						Point2d prevend = null;
						foreach (PrepBase cut2 in operations)
						{
							Point2d start = cut2.PrepStart;
							// Operations without a start are skipped entirely and leave prevend
							// unchanged, so the next travel line starts from the operation before
							// them.
							if (start == null)
								continue;
							if (prevend != null)
							{
								// Gaps above 1e-6 become dashed travel lines in the gui layer;
								// touching ends draw nothing.
								if (prevend.Distance(start) > 0.000001)
									gui.Add(new Line2d(prevend,start).ToPoly());
							}
							if (cut2 is PrepCut)
							{
								PrepCut pcut = cut2 as PrepCut;
								// prevend is null for the first operation, so a speedup lead on
								// the first cut has no line to draw.
								if (pcut.Lead.Type == LeadType.Speedup && prevend != null)
									cut_oblique.Add(new Line2d(prevend,start).ToPoly());
								Poly2d temp2, temp3;
								// Cutting returns the main cut path and, through temp2 and temp3,
								// two further polylines; both offsets passed are half the tool
								// diameter.
								PartPoly cutpoly = pcut.Cutting(out temp2,out temp3,mac.ToolDiameter*0.5, mac.ToolDiameter*0.5, false);
								// Each ghost transform is conjugated by ghostmatrix (ghostmatrix *
								// mat2 * ghostinv) so it acts in the ghost's coordinate frame;
								// copies are transformed, leaving the source polylines as they
								// are.
								Matrix2d ghostinv = ghostmatrix.Inverse;
								Poly2d cutpolyP = cutpoly.ToPoly();
								// Paths of length 0.001 or less are skipped; the main path only
								// gets ghost copies when the cut has tools, while temp2 and temp3
								// get them regardless.
								if (cutpolyP.IsLongerThan(0.001))
								{
									cut.AddRaw(cutpolyP);
									if (pcut.Tools.Count > 0)
									{
										foreach (Matrix2d mat2 in pcut.GetGhostTransforms())
										{
											Poly2d p2 = new Poly2d(cutpolyP);
											p2.Transform(ghostmatrix * mat2 * ghostinv);
											ghost_target.Add(p2);
										}
									}
								}
								if (temp2.IsLongerThan(0.001))
								{
									// Stationary piercing puts temp2 on the blue cut_orth layer;
									// other piercing types put it with the pierce markers on
									// pp_orth.
									if (pcut.Lead.Piercing == PiercingType.Stationary)
										cut_orth.AddRaw(temp2);
									else
										pp_orth.AddRaw(temp2);
									foreach (Matrix2d mat2 in pcut.GetGhostTransforms())
									{
										Poly2d p2 = new Poly2d(temp2);
										p2.Transform(ghostmatrix * mat2 * ghostinv);
										ghost_target.Add(p2);
									}
								}
								if (temp3.IsLongerThan(0.001))
								{
									cut_aux.AddRaw(temp3);
									foreach (Matrix2d mat2 in pcut.GetGhostTransforms())
									{
										Poly2d p2 = new Poly2d(temp3);
										p2.Transform(ghostmatrix * mat2 * ghostinv);
										ghost_target.Add(p2);
									}
								}
								int ne = cutpoly.EdgeCount;
								BevelEnum lbe = BevelEnum.None;
								for (int ei = 0; ei < ne; ei++)
								{
									Arc2d arc = cutpoly.Arc(ei);
									ChamferInfo ci = cutpoly[ei].Chamfer;
									lbe = cutpoly[ei].BevelEnum;
									PartPoint pp = cutpoly[ei];
									// Only loop polylines carried by edges are collected in this
									// pass; they go to the magenta loops layer.
									if (pp.loopPoly != null)
									{
										loops.AddRaw(pp.loopPoly);
									}
								}
								Point2d pierce = new Point2d(pcut.CutStart);
								double pd = CamAPI.DeterminePierceDiameter(mac,mat,pcut.Lead.Piercing);

								// The pierce circle of diameter pd is centered on temp2's start,
								// not on CutStart; for pd = 2 the circle has radius 1, and
								// drilling adds a cross with arms of 1.
								if (pd > 0)
								{
									pp_orth.AddRaw(new Circle2d(temp2.Start, pd * 0.5).ToPoly());
									if (pcut.Lead.Piercing == PiercingType.Drilling)
									{
										CrossPoly(temp2.Start,pd*0.5,cross);
									}
								}
							}
							else if (cut2 is PrepRapid)
							{
								// A rapid goes to the dashed travel layer as one polyline through
								// its points.
								Poly2d p2 = new Poly2d((cut2 as PrepRapid).Points);
								gui.AddRaw(p2);
							}
							else if (cut2 is PrepMark || cut2 is PrepText)
							{
								Region2d tr = cut2.ToRegion();
								foreach (Poly2d p2 in tr.Polys)
								{
									mark.Polys.Add(p2); // because polys have not been marked as polys with holes and outer items
								}
							}
							else if (cut2 is PrepCut3d)
							{
								Region2d vr = (cut2 as PrepCut3d).ToRegion();
								// The master goes to mark or cut by its Marking flag; its pierce
								// circle sits at the lead-in position.
								if((cut2 as PrepCut3d).Marking)
									mark.Add(vr);
								else
									cut.Add(vr); // assuming orth is always cut because a master/slave must contain a normal cut too...
								// draw the pierce spot at initial position (including split pierce)
								Point2d pierce = new Point2d((cut2 as PrepCut3d).Leadin.Position.x,(cut2 as PrepCut3d).Leadin.Position.y);

								double pd = CamAPI.DeterminePierceDiameter(mac, mat, (cut2 as PrepCut3d).piercing);
								if (pd > 0)
								{
									pp_orth.AddRaw(new Circle2d(pierce, pd * 0.5).ToPoly());
								}
								if ((cut2 as PrepCut3d).Rapid != null)
								{
									// The rapid path is extended to CutStart so the dashed line
									// meets the cut.
									Poly2d lead = (cut2 as PrepCut3d).Rapid.ToPoly2d();
									lead.Add(cut2.CutStart);
									gui.Add(lead);
								}
							}
							else if (cut2 is PrepCut3dSlave)
							{
								// Only the region and the rapid are drawn for this slave.
								Region2d vr = (cut2 as PrepCut3dSlave).ToRegion();
								cut.Add(vr);
								// nothing; no pierce
								if ((cut2 as PrepCut3dSlave).Rapid != null)
								{
									Poly2d lead = (cut2 as PrepCut3dSlave).Rapid.ToPoly2d();
									lead.Add(cut2.CutStart);
									gui.Add(lead);
								}
							}
							else if (cut2 is PrepCut4)
							{
								// An exception in this branch is shown in a message box and
								// drawing continues with the next operation; layers already filled
								// by this operation before the throw keep their entries.
								try
								{
									System.Collections.Generic.List<Circle2d> piercecircles = new System.Collections.Generic.List<Circle2d>();
									System.Collections.Generic.List<Point2d> DBs = new System.Collections.Generic.List<Point2d>();
									// ViewRegion returns the cut region, a travel region through
									// vrgui, and pierce circles in piercecircles.
									Region2d vr = (cut2 as PrepCut4).ViewRegion(out Region2d vrgui,piercecircles,DBs);
									if (vrgui != null)
										gui.Add(vrgui);
									foreach (Circle2d p in piercecircles)
									{
										pp_orth.AddRaw(p.ToPoly());
									}
									if ((cut2 as PrepCut4).Marking)
										mark.Add(vr);
									else
										cut4.Add(vr);
									Poly2d tp = (cut2 as PrepCut4).GetTablePoly();
									if (tp.EdgeCount > 0)
										table.Add(tp);
									// draw the pierce spot at initial position (including split pierce)
									Point2d pierce = new Point2d((cut2 as PrepCut4).Leadin.Position.x, (cut2 as PrepCut4).Leadin.Position.y);
									double pd = CamAPI.DeterminePierceDiameter(mac, mat, (cut2 as PrepCut4).piercing);
									if (pd > 0)
									{
										pp_orth.AddRaw(new Circle2d(pierce, pd * 0.5).ToPoly());
										if ((cut2 as PrepCut4).piercing == PiercingType.Drilling)
										{
											CrossPoly(pierce, pd * 0.5, cross);
										}
									}
									if ((cut2 as PrepCut4).Rapid != null)
									{
										Poly2d lead = (cut2 as PrepCut4).Rapid.ToPoly2d();
										// CutStart is appended only when the operation has
										// cutting, so a rapid alone is not joined to a start
										// point.
										if ((cut2 as PrepCut4).HasCutting)
											lead.Add(cut2.CutStart);
										gui.Add(lead);
									}
								}
								catch (Exception ex)
								{
									MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
								}
							}
							else if (cut2 is PrepCut4Slave)
							{
								System.Collections.Generic.List<Circle2d> piercecircles = new System.Collections.Generic.List<Circle2d>();
								System.Collections.Generic.List<Point2d> DBs = new System.Collections.Generic.List<Point2d>();
								Region2d vr = (cut2 as PrepCut4Slave).ViewRegion(out Region2d vrgui, piercecircles, DBs);
								if (vrgui != null)
									gui.Add(vrgui);
								foreach (Circle2d p in piercecircles)
								{
									pp_orth.AddRaw(p.ToPoly());
								}
								// Marking is taken from the master, so a slave follows its
								// master's layer.
								if ((cut2 as PrepCut4Slave).Master.Marking)
									mark.Add(vr);
								else
									cut4.Add(vr);
								// NO "PIERCE" HERE
								Poly2d tp = (cut2 as PrepCut4Slave).GetTablePoly();
								if (tp.EdgeCount > 0)
									table.Add(tp);
								if ((cut2 as PrepCut4Slave).Rapid != null)
								{
									Poly2d lead = (cut2 as PrepCut4Slave).Rapid.ToPoly2d();
									if ((cut2 as PrepCut4Slave).HasCutting)
										lead.Add(cut2.CutStart);
									gui.Add(lead);
								}
							}
							else if (cut2 is PrepPoint)
							{
								PrepPoint pc = cut2 as PrepPoint;
								Point2d pt_pos = pc.Pos;
								// Default is the red cut layer; the type switch below runs only
								// when not ghosting, so ghost drawing puts every point in red on
								// cut.
								Region2d reg = cut;
								int pre_color = CadColor.Red;
								if (!ghost)
								{
									if (pc.Type == PointType.Cutting)
									{
										reg = cut; // because point is not shown in shaded selection, it is nice to keep it red...
										pre_color = CadColor.Red;
									}
									else if (pc.Type == PointType.Marking)
									{
										reg = mark;
										pre_color = CadColor.Yellow;
									}
									else if (pc.Type == PointType.Piercing)
									{
										reg = cut;
										pre_color = CadColor.Red;
									}
									else if (pc.Type == PointType.Subroutine)
									{
										reg = cut;
										pre_color = CadColor.Red;
									}
									else
									{
										// Types not listed, including Drilling, go to the pt layer
										// in color 231.
										reg = pt;
										pre_color = 231;
									}
								}
								// *** point has a non null subroutne type text attribute -> the text is shown instead of the point
								if (pc.Type == PointType.Subroutine)
								{
									// draw text at x,y in color
									string subname = pc.Attribute;
									if (subname==ml.edn()) // subroutine name not set 
										subname = ml.or1();
									Point2d center = new Point2d(pc.Pos);
									// Subroutine points draw their name as centered text of height
									// SubHeight straight into the metafile in pre_color instead of
									// a circle; only the center widens the extents.
									EntityText etitle = new EntityText(ml.oc(),subname,center,
										 0,
										 pc.SubHeight  );
									etitle.XJustify = TextJustify.Center;
									etitle.YJustify = TextJustify.Center;
									mfp.Color = ColorUtil.DORROTRAIntToRGB(pre_color);
									mfp.DrawPathT(DirectDrawUtil.ToPath(etitle.ToRegion()));
									cached_extents.Append(center);
								}
								else
								{
									// The drawn radius depends on type: Cutting subtracts half the
									// largest tool diameter (Radius 5, MaxToolDiameter 4 gives 3),
									// Marking uses half the tool diameter, Piercing uses half the
									// piercing diameter on plasma machines and adds half the tool
									// diameter otherwise (3 and 1 give 2), and Drilling uses half
									// the drill diameter.
									double pt_radius = pc.Radius;
									if (pc.Type == PointType.Cutting)
									{
										pt_radius -= mac.MaxToolDiameter * 0.5;
									}
									else if (pc.Type == PointType.Marking)
									{
										pt_radius = mac.ToolDiameter * 0.5;
									}
									else if (pc.Type == PointType.Piercing)
									{
										if (mac.Type == MachineType.PLASMA)
											pt_radius = mat.PiercingDiameter * 0.5;
										else
											pt_radius = mat.PiercingDiameter * 0.5 + mac.ToolDiameter * 0.5;
									}
									else if (pc.Type == PointType.Drilling)
									{
										pt_radius = mac.DrillDiameter * 0.5;
										// The drilling cross uses the point's own Radius, not the
										// drill radius.
										CrossPoly(pt_pos, pc.Radius, cross);
									}
									// Every point gets a cross mark; a circle is added only for a
									// positive radius, so a cutting radius no larger than half the
									// tool still shows its position.
									if (pt_radius <= 0)
									{
										pointcolor.Add(new Pair<Point2d, int>(new Point2d(pt_pos), pre_color));
									}
									else
									{
										pointcolor.Add(new Pair<Point2d, int>(new Point2d(pt_pos), pre_color));
										reg.Add(new Circle2d(pt_pos, pt_radius).ToPoly());
									}
								}
							}
							// Updated for every operation that reaches here, including one whose
							// branch threw and was caught.
							prevend = cut2.PrepEnd;
						}
						mfp.LineWidth = 1;
						mfp.LineStyle = LineStyle.Solid;
						if (cached_extents == null)
							cached_extents = new Extents2d();
						// The table outline is drawn first, dashed, and does not widen
						// cached_extents; the line style is set back to solid for the layers after
						// it.
						if (table.Count > 0)
						{
							mfp.LineStyle = LineStyle.Dash;
							mfp.Color = 8421504;
							mfp.DrawPathT(DirectDrawUtil.ToPath(table));
							mfp.LineStyle = LineStyle.Solid;
						}
						// Ghost copies are drawn two wide before the red cut layer.
						if (ghost_target.Count > 0)
						{
							mfp.Color = ColorUtil.ColorToRGB(System.Drawing.Color.OrangeRed);
							mfp.LineWidth = 2;
							cached_extents.Append(ghost_target.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(ghost_target));
							mfp.LineWidth = 1;
						}
						if (cut.Count > 0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Red);
							cached_extents.Append(cut.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(cut));
						}
						if (ghost_rough.Count > 0)
						{
							cached_extents.Append(ghost_rough.Extents);
							mfp.LineWidth = 2;
							mfp.Color = ColorUtil.DORROTRAIntToRGB(10);
							mfp.DrawPathT(DirectDrawUtil.ToPath(ghost_rough));
							mfp.LineWidth = 1;
						}
						if (ghost_medium.Count > 0)
						{
							cached_extents.Append(ghost_medium.Extents);
							mfp.LineWidth = 2;
							mfp.Color = ColorUtil.DORROTRAIntToRGB(170);
							mfp.DrawPathT(DirectDrawUtil.ToPath(ghost_medium));
							mfp.LineWidth = 1;
						}
						if (ghost_fine.Count > 0)
						{
							cached_extents.Append(ghost_fine.Extents);
							mfp.LineWidth = 2;
							mfp.Color = ColorUtil.DORROTRAIntToRGB(90);
							mfp.DrawPathT(DirectDrawUtil.ToPath(ghost_fine));
							mfp.LineWidth = 1;
						}
						if (ghost_xfine.Count > 0)
						{
							cached_extents.Append(ghost_xfine.Extents);
							mfp.LineWidth = 2;
							mfp.Color = ColorUtil.DORROTRAIntToRGB(130);
							mfp.DrawPathT(DirectDrawUtil.ToPath(ghost_xfine));
							mfp.LineWidth = 1;
						}
						if (ghost_xrough.Count > 0)
						{
							cached_extents.Append(ghost_xrough.Extents);
							mfp.LineWidth = 2;
							mfp.Color = ColorUtil.DORROTRAIntToRGB(210);
							mfp.DrawPathT(DirectDrawUtil.ToPath(ghost_xrough));
							mfp.LineWidth = 2;
						}
						if (cut4.Count > 0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(20);
							cached_extents.Append(cut4.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(cut4));
						}
						if (pp_orth.Count > 0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(104);
							cached_extents.Append(pp_orth.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(pp_orth));
						}
						if (cut_aux.Count > 0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(200);
							cached_extents.Append(cut_aux.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(cut_aux));
						}
						if (cut_orth.Count > 0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Blue);
							cached_extents.Append(cut_orth.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(cut_orth));
						}
						if (mark.Count > 0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Yellow);
							cached_extents.Append(mark.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(mark));
						}
						if (pt.Count>0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(231);
							cached_extents.Append(pt.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(pt));
						}
						if (cross.Count>0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(231);
							cached_extents.Append(cross.Extents);
							mfp.LineWidth = 3;
							mfp.DrawPathT(DirectDrawUtil.ToPath(cross));
							mfp.LineWidth = 1;
						}
						if (loops.Count > 0)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Magenta);
							cached_extents.Append(loops.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(loops));
						}
						// Marks have a fixed size of 5 passed to DrawMarkT; only their positions
						// widen the extents.
						foreach (Pair<Point2d, int> p2 in pointcolor)
						{
							mfp.Color = ColorUtil.DORROTRAIntToRGB(p2.Second);
							mfp.DrawMarkT(p2.First.x, p2.First.y, MarkType.Cross, 5);
							cached_extents.Append(p2.First);
						}
						// Travel lines are dashed blue and the style is not restored afterwards;
						// only cut_oblique after it sets solid again.
						if (gui.Count > 0)
						{
							mfp.LineStyle = LineStyle.Dash;
							mfp.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Blue);
							cached_extents.Append(gui.Extents);
							mfp.DrawPathT(DirectDrawUtil.ToPath(gui));
						}
						// Speedup leads are drawn last, three wide in yellow, and do not widen
						// cached_extents.
						if (cut_oblique.Count > 0)
						{
							mfp.LineStyle = LineStyle.Solid;
							mfp.LineWidth = 3;
							mfp.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Yellow);
							mfp.DrawPathT(DirectDrawUtil.ToPath(cut_oblique));
						}
					}
				}
			}
			// Visibility is tested against the recorded extents; nothing is played when they are
			// off screen or when EntityPart.ShowRapids is off.
			if (DirectDrawUtil.IsTransformedRectangleVisible(painter, cached_extents))
			{
				if (cached_gfx != null && EntityPart.ShowRapids)
				{
					if (ghost)
						painter.Color = ColorUtil.DORROTRAIntToRGB(252);
					// Selected mode and ghost drawing both replay with the Ghost flag; ghost
					// drawing also sets the painter color first.
					cached_gfx.Play(painter, ((drawmode == DirectDrawMode.Selected) | ghost) ? MetafilePlayFlags.Ghost : MetafilePlayFlags.None);
				}
			}
		}

		/// <summary>
		/// Null means the picture is rebuilt on the next DirectDraw.
		/// </summary>
		private PictureMetafile cached_gfx = null;
		private Extents2d cached_extents = null;

		public void Uncache()
		{
			cached_gfx = null;
			cached_extents = null;
			// Iterates the current list, so after a list replacement such as OperationsSet the new
			// operations are the ones reset.
			foreach (PrepBase pb in this.Operations)
			{
				if (pb is PrepCut)
					(pb as PrepCut).ResetCache();
			}
		}
		public void WriteToXml(DIGWriterData wd,ref XmlNode where)
		{
			int nops = OperationsCount;
			wd.WriteString(where,ml.cdi(),guid.ToString());
			// The part is stored as its integer key in the writer's object cache, so the PartDef
			// must already be registered there.
			wd.WriteInteger(where, ml.cdf(), wd.ObjectCache[Part]);
			wd.WriteInteger(where,ml.cdl(),OperationsCount);
			// The first pass creates one child element per operation, named from a fixed prefix
			// plus its index, writes the type tag and records each master's index; the second pass
			// writes the bodies, so a slave placed before its master can still find the master's
			// index.
			List<XmlNode> nodes = new List<XmlNode>();
			Dictionary<PrepCut3d, int> cut3ds = new Dictionary<PrepCut3d, int>();
			Dictionary<PrepCut4, int> cut4s = new Dictionary<PrepCut4, int>();
			for (int i=0;i<nops;i++)
			{
				PrepBase op = OperationsGet(i);
				string tag = ml.dzf();
				XmlNode node = wd.Document.CreateElement(ml.cdm() + i.ToString());
				// The type tag chosen here must match the case in ReadFromXml; any subtype not
				// listed aborts the save with an exception.
				if (op is PrepCut)
					wd.WriteString(node,tag,ml.cdn());
				else if (op is PrepMark)
					wd.WriteString(node,tag,ml.cdo());
				else if (op is PrepPoint)
					wd.WriteString(node,tag,ml.cdp());
				else if (op is PrepRapid)
					wd.WriteString(node,tag,ml.cdr());
				else if (op is PrepText)
					wd.WriteString(node,tag,ml.cds());
				else if (op is PrepCut3d)
				{
					wd.WriteString(node,tag,ml.cdt());
					cut3ds.Add(op as PrepCut3d,i);
				}
				else if (op is PrepCut3dSlave)
					wd.WriteString(node, tag, ml.cdu());
				else if (op is PrepCut4)
				{
					wd.WriteString(node, tag, ml.cdv());
					cut4s.Add(op as PrepCut4, i);
				}
				else if (op is PrepCut4Slave)
					wd.WriteString(node, tag, ml.cdw());
				else
					throw new Exception("can't write PrepBase");
				nodes.Add(node);
				where.AppendChild(node);
			}
			for (int i=0;i<nops;i++)
			{
				PrepBase op = OperationsGet(i);
				XmlNode tg = nodes[i];
				if(op is PrepCut3dSlave)
				{
					PrepCut3dSlave sl = op as PrepCut3dSlave;
					// The master's position reaches the slave through a static field read by the
					// slave's own WriteToXml, so it is set right before that call; a master
					// missing from this list makes the dictionary lookup throw
					// KeyNotFoundException.
					PrepCut3dSlave.XmlMasterIndex = cut3ds[sl.Master];
				}
				else if (op is PrepCut4Slave)
				{
					PrepCut4Slave sl = op as PrepCut4Slave;
					PrepCut4Slave.XmlMasterIndex = cut4s[sl.Master];
				}
				try
				{
					op.WriteToXml(wd, ref tg);
				}
				catch (Exception ex)
				{
					// The failure is reported and rethrown, so the save stops at the first
					// operation that cannot be written.
					MessageBox.Show("PartInstance.WriteToXml:OperationsGet(:"+op.TypeString+":).WriteToXml failed: "+ex.Message);
					throw;
				}
			}
		}
		public void ReadFromXml(DIGReaderData rd,XmlNode where)
		{
			// Falls back to the current guid when the value is absent.
			guid = new Guid(rd.ReadString(where,ml.cdi(),guid.ToString()));
			int partref = rd.ReadInteger(where,ml.cdf());
			// The integer refers to an object read earlier into the reader's cache; anything that
			// is not a PartDef ends the load.
			Part = rd.ObjectCache[partref] as PartDef;
			if (Part==null)
				throw new Exception("invalid PartInstance");
			int nops = rd.ReadInteger(where,ml.cdl());
			Dictionary<PrepCut3dSlave,int> cut3ds = new Dictionary<PrepCut3dSlave, int>();
			Dictionary<PrepCut4Slave, int> cut4s = new Dictionary<PrepCut4Slave, int>();
			List<PrepBase> saved = new List<PrepBase>();
			// Child elements are looked up by name; a missing element for an index throws
			// KeyNotFoundException. Operations are appended to whatever the list already holds,
			// through OperationsAddRaw, so loading does not clear the instance's cached drawing.
			Dictionary<string,XmlNode> cn = CoreAPI.GetChildNodes(where);
			for (int i=0;i<nops;i++)
			{
				string tag = ml.dzf();
				XmlNode onode = cn[ml.cdm() + i.ToString()];
				string type = rd.ReadString(onode,tag);
				PrepBase op;
				if (type == ml.cdn())
					op = new PrepCut();
				else if (type == ml.cdo())
					op = new PrepMark();
				else if (type == ml.cdp())
					op = new PrepPoint();
				else if (type == ml.cdr())
					op = new PrepRapid();
				else if (type == ml.cds())
					op = new PrepText();
				else if (type == ml.cdt())
					op = new PrepCut3d();
				else if (type == ml.cdu())
					op = new PrepCut3dSlave();
				else if (type == ml.cdv())
					op = new PrepCut4();
				else if (type == ml.cdw())
					op = new PrepCut4Slave();
				else
					throw new Exception("unknown type of OperationsGet");
				// Each operation fills itself from its element and is then bound to this
				// instance's Part.
				op.ReadFromXml(rd,onode);
				op.Part = Part;
				// Every read operation goes into saved, including the advanced bevel cuts dropped
				// below, so positions in saved match the written indices.
				saved.Add(op);
				if (op is PrepCut3dSlave)
				{
					// Read right after this slave's ReadFromXml, before the next operation's read
					// can overwrite the static field.
					cut3ds[op as PrepCut3dSlave] = PrepCut3dSlave.XmlMasterIndex;
				}
				if (op is PrepCut4Slave)
				{
					cut4s[op as PrepCut4Slave] = PrepCut4Slave.XmlMasterIndex;
				}
				if (op is PrepCut && (op as PrepCut).bevel == BevelMode.Advanced)
				{
					// advanced bevel cuts are not kept
					continue;
				}

				// Skipping an advanced bevel cut leaves later operations at lower positions than
				// their saved index, so slaves are relinked through the saved order instead of
				// OperationsGet.
				OperationsAddRaw(op);
			}
			// Slaves are relinked only after every operation is read, because a slave can be saved
			// before its master and the master index refers to a position in the saved order.
			foreach (KeyValuePair<PrepCut3dSlave, int> kv in cut3ds)
			{
				PrepCut3dSlave sl = kv.Key;
				int master = kv.Value;
				// An index pointing at anything other than a PrepCut3d fails here; one beyond the
				// end of saved throws ArgumentOutOfRangeException from the list.
				PrepCut3d mop = saved[master] as PrepCut3d;
				if (mop == null)
					throw new Exception("master op wrong");
				sl.Master = mop;
			}
			foreach (KeyValuePair<PrepCut4Slave, int> kv in cut4s)
			{
				PrepCut4Slave sl = kv.Key;
				int master = kv.Value;
				// Same rule as above for four-part cut slaves: the saved entry must be a PrepCut4.
				PrepCut4 mop = saved[master] as PrepCut4;
				if (mop == null)
					throw new Exception("master of cut4 wrong");
				sl.Master = mop;
			}
		}
	}
}
