/*
 * Checks a cut order so that parts stay at least one tool diameter apart and lead geometry touches
 * nothing. GetCutOrder takes the only cut order or lets the user pick one. CollectGeoms builds a
 * PDGeom per part, repeated for each ghost transform. CheckDistance2 loads every arc into an
 * OverScan2d and tests each overlapping pair. Offending parts are marked Selected, and Execute
 * shows a result message.
 */
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2 {
	public class CommandPartDistance : IUserCommand {
		public void GetCommandInfo(out string name,out string unique_id,ref ShortCutEx shortkey) {
			name=LTF.PartDistance;
			unique_id=ad.ajm.spz(); }
		public void Execute() {
			LinkListNode<Entity> cutorder;
			if(!GetCutOrder(out cutorder)) return;
			// When the clu check fails, Apply returns true, so the success message is shown.
			if(!Apply(cutorder.Data as EntityCutOrder)) {
				System.Windows.Forms.MessageBox.Show(LTF.PartsTooClose); return; }
			System.Windows.Forms.MessageBox.Show(ad.ajm.duw());
		}
		public static bool Apply(EntityCutOrder cutorder) {
			if(!CoreAPI.clu(ad.ajm.ksa())) return true;
			Machine2 mac;Material2 mat;
			CamAPI.GetMatMac(out mat,out mac);
			// mat.PartDistance is used only to widen each part's extents.
			List<PDGeom> geoms=CollectGeoms(cutorder,mac,mat,mat.PartDistance);
			return CheckDistance2(mac, geoms);
		}

		static bool CheckDistance2(Machine2 mac, List<PDGeom> geoms) {
			var over=new OverScan2d<PDArc>();
			// Each arc carries its geometry index as id, so a hit maps back to its part; part arcs
			// are added with the tool diameter and lead arcs with 0.001 as the third argument.
			for(int i=0;i<geoms.Count;i++) {
				foreach(var poly in geoms[i].geom)
					foreach(var arc in poly)
						over.Add(new PDArc(arc, i, false), i, mac.ToolDiameter);
				foreach(var poly in geoms[i].leadgeom)
					foreach(var arc in poly)
						over.Add(new PDArc(arc, i, true), i, 0.001);
			}
			bool distok=true;
			over.FindOverlaps((PDArc a1, PDArc a2) => {
				// if both are leads, just admit we can't (for now) check them
				if(a1.lead && a2.lead) return false;
				// if one is a lead, the two only must not touch each other
				if(a1.lead || a2.lead) {
					if(Distance2d.ArcArc(a1.a, a2.a, true)<0.0001) {
						distok=false;
						geoms[a1.id].part.Selected=true;
						geoms[a2.id].part.Selected=true;
					}
				} else {
					// if both are not leads, allow a tiny tolerance below tooldiam to be secure against rounding errors
					if(Distance2d.ArcArc(a1.a, a2.a, true)+0.0001<mac.ToolDiameter) {
						distok=false;
						geoms[a1.id].part.Selected=true;
						geoms[a2.id].part.Selected=true;
					}
				}
				return false;
			});
			return distok;

		}
		
		static bool CheckDistance(Machine2 mac, List<PDGeom> geoms) {
			bool distok=true;
			for(int i=0; i<geoms.Count; i++) {
				for(int j=i+1; j<geoms.Count; j++) {
					var geom1=geoms[i];
					var geom2=geoms[j];
					if(geom1.extents.Overlaps(geom2.extents)
						&& Distance2d.RegionRegion(geom1.geom, geom2.geom, true)+0.0001<mac.ToolDiameter) {
						geom1.part.Selected=true;
						geom2.part.Selected=true;
						distok=false;
					}
				}
			}
			for(int i=0;i<geoms.Count;i++) {
				for(int j=i+1;j<geoms.Count;j++) {
					var geom1=geoms[i];
					var geom2=geoms[j];
					if(geom1.leadextents.Overlaps(geom2.extents)
						&& Distance2d.RegionRegion(geom1.leadgeom, geom2.geom, true)<0.0001) {
						geom1.part.Selected=true;
						geom2.part.Selected=true;
						distok=false;
					}
					if(geom2.leadextents.Overlaps(geom1.extents)
						&& Distance2d.RegionRegion(geom1.geom, geom2.leadgeom, true)<0.0001) {
						geom1.part.Selected=true;
						geom2.part.Selected=true;
						distok=false;
					}
				}
			}
			return distok;
		}

		/// <summary>
		/// With several cut orders the user must pick one; cancelling returns false and Execute
		/// stops.
		/// </summary>
		static bool GetCutOrder(out LinkListNode<Entity> cutorder) {
			cutorder=null;
			int cnt=0;
			LinkListNode<Entity> foundcut=null;
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) => {
				if(e.Data is EntityCutOrder) {
					cnt++;
					foundcut=e;
				}
			});
			if(cnt==0) return false;
			if(cnt==1) {
				cutorder=foundcut;
				return true;
			}
			if(CoreAPI.SelectEntity(out cutorder,LTF.SelectCutOrder,null,
				e => e is EntityCutOrder)==InputResult.OK)
				return true;
			return false;
		}
		/// <summary>
		/// Nodes without a part node and void parts are skipped, as are parts whose geometry has no
		/// nodes.
		/// </summary>
		static List<PDGeom> CollectGeoms(EntityCutOrder order, Machine2 mac, Material2 mat, double checkdist) {
			var geoms=new List<PDGeom>();
			foreach(CutOrderNode cutnode in order.Nodes) {
				if(cutnode.PartNode == null || cutnode.Part.Part.Part.VoidPart)
					continue;
				PDGeom pdg=new PDGeom();
				pdg.part=cutnode.Part;
				pdg.partnode=cutnode.PartNode;
				pdg.geom=new Region2d(cutnode.Part.GetGeometry());
				if(IsEmptyRegion(pdg.geom))
					continue; // Skip parts with empty geometry
				Region2d lead=new Region2d();
				foreach(PrepBase op in cutnode.Part.Part.Operations) {
					if(op is PrepCut) {
						Region2d prepgeom=(op as PrepCut).GetLeadCollisionGeometry(mac, mat);
						// Lead geometry is moved by the part matrix before being merged into a
						// single lead region.
						prepgeom.Transform(pdg.part.Matrix);
						lead.Add(prepgeom);
					}
				}
				pdg.leadgeom=lead;
				pdg.geom=GhostifyRegion(pdg.geom, pdg.part, mac);
				pdg.extents=pdg.geom.Extents;
				// Only the part extents are widened by half the check distance; the lead extents
				// stay as computed.
				pdg.extents.Offset(checkdist/2.0);
				pdg.leadgeom=GhostifyRegion(pdg.leadgeom, pdg.part, mac);
				pdg.leadextents=pdg.leadgeom.Extents;
				geoms.Add(pdg);
			}
			return geoms;
		}
		/// <summary>
		/// A region counts as empty when it has no polys or when all of its polys have zero nodes.
		/// </summary>
		static bool IsEmptyRegion(Region2d geom) {
			if(geom.Count==0) return true;
			foreach(Poly2d poly in geom) {
				if(poly.NodeCount>0) return false;
			}
			return true;
		}
		static bool HaveEmptyPoly(Region2d reg) {
			foreach(Poly2d poly in reg) {
				if(poly.NodeCount==0) return true;
			}
			return false;
		}
		/// <summary>
		/// Returns one transformed copy of r per ghost transform. Example: three transforms give a
		/// region holding three copies; no transforms give an empty region.
		/// </summary>
		static Region2d GhostifyRegion(Region2d r, EntityPart prt, Machine2 mac) {
			var xforms=prt.Tools.ComputeGhostTransforms();
			Region2d reg=new Region2d();
			foreach(Matrix2d xf in xforms) {
				Region2d tmpreg=new Region2d(r);
				tmpreg.Transform(xf);
				reg.Add(tmpreg);
			}
			return reg;
		}
	}

	/// <summary>
	/// Wraps one arc with its bounding box, the index of its PDGeom and whether it came from a
	/// lead, so overlap callbacks can check both kinds and mark the owning part.
	/// </summary>
	public class PDArc : IExtents2d {
		public Extents2d bb;
		public DALVEREX.Genamo.Extents2d Extents {
			get { return bb; }
			set { bb=value; }
		}
		public Arc2d a;
		public int id;
		public bool lead;
		public PDArc(Arc2d a, int id, bool lead) {
			this.a=a;
			this.bb=a.Extents;
			this.id=id;
			this.lead=lead;
		}
	}
	/// <summary>
	/// Per-part data for the distance check: ghosted part and lead regions, their extents, and the
	/// part entity that gets selected on failure.
	/// </summary>
	public class PDGeom {
		public DALVEREX.Genamo.Extents2d extents;
		public Region2d geom;
		public Region2d leadgeom;
		public DALVEREX.Genamo.Extents2d leadextents;
		public LinkListNode<Entity> partnode;
		public EntityPart part;
	}
}
