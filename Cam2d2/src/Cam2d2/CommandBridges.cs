using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2 {
  using DORROTRA = DALVEREX.DORROTRA;

  public class CommandBridges : DORROTRA.IUserCommand {
    internal class BridgeUndoData {
      internal BridgeGeometry Geom;
      internal PartPoly OldPoly;
      public LinkListNode<DORROTRA.Entity> partnode;
      public EntityPart oldpart;
    }
    private PartPoly srcpoly;

    public void GetCommandInfo(out string name,out string unique_id,ref DORROTRA.ShortCutEx shortkey) {
      name=DORROTRA.LTF.Bridges;
      unique_id = ad.ajm.sls();
      DORROTRA.CommandCustom.Add(unique_id,false);
    }
    /// <summary>
    /// Interactive loop: the first pick starts a void tracker part from a contour, and each later
    /// pick bridges another contour into the tracker's single contour. Backspace undoes one step.
    /// </summary>
    public void Execute() {
      if(!DORROTRA.CoreAPI.clu(ad.ajm.ksa()))
        return;

      Machine2 m;
      Material2 mat;
      if(! CamAPI.GetMatMac(out mat, out m))
        return;

      srcpoly = null;
      Stack<BridgeUndoData> undos = new Stack<BridgeUndoData>();
      using(BridgesForm frm=new BridgesForm(m,mat)) {
        if(frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
          return;

        // A copy of the lead is used so the form's selection is not changed; the overcut is kept
        // as the gap length and removed from the lead.
        Lead lead = new Lead(frm.leadCombo1.SelectedLead);
        double bridgeovercut = lead.Overcut;
        lead.Overcut = 0; //  since we are computing the overcut ourselves

        double width = frm.BridgeWidth;
        double bridgerad = frm.Radius;

        // now collect all possible contours
        List<BridgeGeometry> geo;
        // Collects world-space contours of every non-void part; each can be joined at most once
        // (Used).
        ComputeGeometries(out geo,frm.Compensation);

        bool done_already=false;
        LinkListNode<DORROTRA.Entity> node=null;
        PartPoly auxpoly = null;
        EntityPart tracker = null;
        while(! done_already) {
          if(!AnyGeometriesLeft(geo))
            break;

          JigClosest jig=new JigClosest(geo,auxpoly,width);
          if(jig.Activate() != DORROTRA.InputResult.OK) {
            break;
          }

          // undo
          if(jig.SelectedIndex == -1) {
            if(!jig.do_undo) {  // esc key pressed
              done_already=true;
              break;
            } else {
              // undo....if available
              if(undos.Count <= 0)
                continue;

              // Puts back the tracker contour saved before the last join and frees its source
              // geometry. If that join also changed a source part, the saved part is restored.
              BridgeUndoData undo = undos.Pop();
              undo.Geom.Used = false;
              // Needs node to be set; the first undo item is only pushed after node is assigned,
              // so a non-empty stack implies a tracker exists.
              EntityPart part = node.Data as EntityPart;
              part.Part.Part.Geometry[0] = new PartPoly(undo.OldPoly,true);
              part.Part.OperationsGet(0).InvalidateCache();
              part.Uncache();
              part.Part.Uncache();
              // auxpoly must follow the restored contour, since the next bridge is computed
              // against it.
              auxpoly = new PartPoly(undo.OldPoly,true);
              if(undo.partnode != null) // undo erased part
                DORROTRA.CoreAPI.ReplaceEntity(DORROTRA.CoreAPI.CurrentDrawing,undo.partnode,undo.oldpart);
              if(undos.Count <= 0) { // the first pick undone: the tracker goes too
                DORROTRA.CoreAPI.CurrentDrawing.EraseEntity(node);
                node = null;
                auxpoly = null;
              }
              DORROTRA.CoreAPI.UpdateGFX(DORROTRA.UpdateGFXMode.Redraw);
              continue;
            }
          }
          
          // user selected one, save undo item
          geo[jig.SelectedIndex].Used = true;

          if(node == null) {
            // first geometry - always do this
            srcpoly = geo[jig.SelectedIndex].Poly;
            // Opens the first contour with a gap of the lead overcut at the picked point. This
            // open poly is the start of the chained cut.
            auxpoly = MakeCutPoly(srcpoly,jig.SelectedPoint,-bridgeovercut,frm.Compensation,null,0);
            // no transformation needed as we always got it from a part
            tracker = new EntityPart(new PartDef(auxpoly,ad.ajm.rwh(),1),new Matrix2d());
            tracker.Part.Part.OptimizeDiameter = CamAPI.MaxToolDiameter();
            lead.Overcut = 0; //  since we are computing the overcut ourselves
            tracker.Part.Part.VoidPart = true;

            // make a single contour for the boundary
            if(frm.Compensation == Compensation.ToolOnLeft)
              tracker.Part.OperationsAdd(new PrepCut(tracker.Part.Part,CuttingSource.Contour,0,1,-1,
                                                                        lead,frm.Compensation,ad.ajm.rwh()));
            else
              tracker.Part.OperationsAdd(new PrepCut(tracker.Part.Part,CuttingSource.Contour,0,0,1,
                                                                        lead,frm.Compensation,ad.ajm.rwh()));

            node = DORROTRA.CoreAPI.AddEntity( DORROTRA.CoreAPI.CurrentDrawing, tracker );

            // add undo item
            EntityPart part = node.Data as EntityPart;
            BridgeUndoData makeundo = new BridgeUndoData();
            makeundo.Geom = geo[jig.SelectedIndex];
            // Saves the tracker's contour as it stood before this step, which is what undo puts
            // back.
            makeundo.OldPoly = part.Part.Part.Geometry[0];
            undos.Push(makeundo);

            // remove the already cut contour
            RemoveAlreadyCutContour(makeundo,geo[jig.SelectedIndex],srcpoly.Start);
          } else {
            // subsequent geometries
            // first make a PartPoly out of the Poly2d
            // subsequents do not compensate - that only has to be done once
            PartPoly existingpoly = new PartPoly(geo[jig.SelectedIndex].Poly,true);

            // compute the bridge points - cursorpt does not come out exactly, so need to split it here
            Point2d p1_1, p1_2, p2_1, p2_2;
            // Returns false when the bridge would cross the end of auxpoly's parameter range, and
            // that pick is then ignored.
            if(ComputeBridgePoints(auxpoly.ToPoly(),existingpoly.ToPoly(),jig.SelectedPoint,width,
                                   out p1_1, out p1_2, out p2_1, out p2_2)) {
             
              Arc2d larc = null;
              Arc2d rarc = null;
              Arc2d oarc = null;
              Arc2d iarc = null;
              // Each bridge corner is rounded only when the radius is above 0.001. A pair of
              // fillets is dropped when the pair intersects, since they would cross over each
              // other.
              if(bridgerad > 0.001) {
                Point2d newp2_1 = new Point2d(p1_1);
                Point2d newp2_2 = new Point2d(p1_2);
                ComputeBridgeRadiis(auxpoly.ToPoly(),bridgerad,ref p1_1,ref p1_2,ref p2_1,ref p2_2,out larc,out rarc,frm.Compensation);
                // The second call passes the points in mirrored order so its arcs sit on the
                // matching corners of the other contour.
                ComputeBridgeRadiis(existingpoly.ToPoly(),bridgerad,ref p2_2,ref p2_1,ref newp2_2, ref newp2_1, out oarc, out iarc,frm.Compensation);
                if(oarc != null && rarc != null && Intersect2d.ArcArc(oarc, rarc).Count>0) {
                  rarc = null;
                  oarc = null;
                }
                if(iarc != null && larc != null && Intersect2d.ArcArc(iarc, larc).Count>0) {
                  larc = null;
                  iarc = null;
                }
              }

              // split the two polies
              PartPoly poly1_1,poly1_2,poly2_1,poly2_2;
              // auxpoly is open, so it splits into the two pieces on either side of the bridge.
              // The closed existing contour gives one long piece (poly2_2 stays null).
              ComputePartOfPoly(auxpoly,p1_2,p1_1,out poly1_1,out poly1_2);
              ComputePartOfPoly(existingpoly,p2_2,p2_1,out poly2_1,out poly2_2);


              // stitch them together
              // go in a circle, between the halves
              // NOTE: ONLY THE FIRST ONE NEEDS TO SET THE COMPENSATION - CAN BE SET TO TOOL_ON_PART FOR REMAINING ONES
              auxpoly = new PartPoly();
              auxpoly.Add(poly1_1);
              if(rarc != null)
                auxpoly.Add(rarc);
              if(oarc != null)
                auxpoly.Add(oarc);
              auxpoly.Add(poly2_1);
              if(iarc != null)
                auxpoly.Add(iarc);
              if(larc != null)
                auxpoly.Add(larc);
              auxpoly.Add(poly1_2);

              // get the tracker
              EntityPart part = node.Data as EntityPart;

              // add the undo item
              BridgeUndoData makeundo = new BridgeUndoData();
              makeundo.Geom = geo[jig.SelectedIndex];
              makeundo.OldPoly = part.Part.Part.Geometry[0];
              undos.Push(makeundo);

              // remove already cut contour
              RemoveAlreadyCutContour(makeundo,geo[jig.SelectedIndex],p2_1);

              // put the new joined poly into the part (it could move so we don't want to create a new part)
              part.Part.Part.Geometry[0] = new PartPoly(auxpoly,true);
              // The cut op's cached toolpath is tied to the old geometry, so it is invalidated
              // along with the geometry.
              part.Part.OperationsGet(0).InvalidateCache();

              // only the first one needs compensation, subsequent ones need none - the poly already has comp set
              if(frm.Compensation == Compensation.ToolOnLeft)
                part.Part.OperationsSet(0, new PrepCut(tracker.Part.Part,CuttingSource.Contour,0,1,-1,
                                                        lead,frm.Compensation,ad.ajm.rwh()));
              else
                part.Part.OperationsSet(0,new PrepCut(tracker.Part.Part,CuttingSource.Contour,0,0,1,
                                                       lead,frm.Compensation,ad.ajm.rwh()));

              // fix the screen
              DORROTRA.CoreAPI.UpdateGFX(DORROTRA.UpdateGFXMode.Redraw );
            } else
              geo[jig.SelectedIndex].Used = false;
          }
        }
      }

      srcpoly = null;
    }

    /// <summary>
    /// Finds the source contour passing within 0.1 of point_on in world space. That part is
    /// replaced by a copy without the contour's cut ops, and the old part is recorded for undo.
    /// </summary>
    private void RemoveAlreadyCutContour(BridgeUndoData bud, BridgeGeometry geo, Point2d point_on) {
      if(geo.SourcePart == null)
        return;

      // search in the source part for the contour of length closest to our geo
      EntityPart entpart = geo.SourcePart.Data as EntityPart;
      int found_index = -1;
      List<PartPoly> geoms = entpart.Part.Part.Geometry;
      for(int i=0;i<geoms.Count;i++) {
        Geometry2d geo2d = geoms[i].ToPoly();
        geo2d.Transform(entpart.Matrix);
        if(geo2d.Distance(point_on) < 0.1) {
          found_index = i;
          break;
        }
      }
      
      // If no contour of the source part is that close, the part is left as it is.
      if(found_index < 0)
        return;

      // found it, so create a new part with the same entity name but one less geometry
      // and maybe one less Op(if the bridge was located on a cut) that references the same
      // geometry
      EntityPart destpart = new EntityPart(entpart);
      destpart.Part = new PartInstance(entpart.Part);
      destpart.Part.OperationsSet(new List<PrepBase>());
      foreach(PrepBase act in entpart.Part.Operations) {
        PrepCut cut = act as PrepCut;
        if(cut == null || cut.Index != found_index || cut.Source != CuttingSource.Contour) {
          destpart.Part.OperationsAdd(act);  // no transformation
        }
      }

      // if the part changed, replaced entpart with new part
      if(destpart.Part.OperationsCount != entpart.Part.OperationsCount) {
        DORROTRA.CoreAPI.ReplaceEntity(DORROTRA.CoreAPI.CurrentDrawing,geo.SourcePart,destpart);
        // modify the undo item
        bud.partnode = geo.SourcePart;
        bud.oldpart = entpart;
      }
    }

    /// <summary>
    /// Keeps the fraction 1-pct of the contour, starting pct/2 past the pick point. For example, a
    /// 0.5 gap on a length of 100 gives pct 0.005.
    /// </summary>
    private PartPoly MakeCutPoly(PartPoly srcpoly, Point2d splitpt, double gap, Compensation comp, Point2d dirpt, double rad) {
      double pct = gap / srcpoly.Length; // percent to remove
      double endpoint = srcpoly.Param( srcpoly.ClosestPoint(splitpt) );

      // create a polygon from [endpoint,startpoint+gap]
      double endpoint2 = endpoint + pct/2.0;
      PartPoly ret = srcpoly.SubPoly( endpoint2, 1-pct );

      return ret;
    }

    private Poly2d CreateCutPoly(Poly2d cutpoly, Point2d oldstart ) {
      // need to split it right where it gets closed, so that we end up with the right part
      Poly2d newpoly = new Poly2d(cutpoly);
      newpoly.Closed = true;
      return newpoly.Split( new Point2d[] { oldstart } )[0];
    }

    private bool AnyGeometriesLeft(List<BridgeGeometry> geo) {
      foreach(BridgeGeometry bg in geo)
        if(!bg.Used)
          return true;

      return false;
    }

    /// <summary>
    /// Params run 0..1. On a closed poly end is wrapped past start, and a span under half is taken
    /// the other way round, so the longer arc is kept.
    /// </summary>
    private void ComputePartOfPoly(PartPoly cutpoly, Point2d start, Point2d end, out PartPoly res1, out PartPoly res2) {
      double start_param = cutpoly.Param( cutpoly.ClosestPoint(start) );
      double end_param = cutpoly.Param( cutpoly.ClosestPoint(end) );

      if(cutpoly.Closed) {
        // we know the polynomial is a closed poly and not just closed physically
        while(end_param < start_param)
          end_param++;
        if(end_param-start_param < 0.5)
          end_param++;
        res1 = cutpoly.SubPoly(start_param,end_param-start_param);
        res2 = null;
        return;
      }

      res1 = cutpoly.SubPoly(0,start_param);
      res2 = cutpoly.SubPoly(end_param,1-end_param);
    }
  
    /// <summary>
    /// Moves the bridge end points onto fillets of radius bridgeradius. Each arc is found where the
    /// contour offset inward meets a bridge side line offset outward.
    /// </summary>
    private void ComputeBridgeRadiis(Poly2d cutpoly, double bridgeradius, ref Point2d p1_1, ref Point2d p1_2, ref Point2d p2_1,
                                     ref Point2d p2_2, out Arc2d leftarc, out Arc2d rightarc,
                                     Compensation comp) {
      double desiredoffset;
      desiredoffset=bridgeradius;

      // construct the lines at which the projected detail will cross
      Line2d pline1, pline2;
      pline1=new Line2d(p1_1,p2_1);
      pline2=new Line2d(p1_2,p2_2);
      Line2d offleft=pline1.Offset(-desiredoffset);
      Line2d offright=pline2.Offset(desiredoffset);

      Poly2d innercut=cutpoly.Offset(desiredoffset,OffsetGapType.Round,1);

      // now figure out where "cutpoly" ends and needs a radius, and where "actualdetail" ends and needs a radius
      List<Point2d> innerresult=new List<Point2d>();
      List<Point2d> outerresult=new List<Point2d>();
      rightarc=null;leftarc=null;
      if(Intersect2d.PolySegment(innercut,offleft,innerresult)>0) {
        // sort the results by where they are along "offleft", which gives whether they're on the "left" or "right"
        // of the line
        innerresult.Sort(delegate(Point2d a,Point2d b) {
          // Sorted by descending parameter, so [0] is the hit furthest along the offset line.
          return -offleft.Param(a).CompareTo(offleft.Param(b));
        });

        // on the actual cut, the radius has its center at the poly2d endpoint
        // on "projcut", the radius has its center at the projection of the poly2d endpoint
        Point2d axis=pline1.ClosestPoint(innerresult[0]);
        Point2d prevup=innercut.Arc(innercut.ClosestSegment(innerresult[0])).Offset(-desiredoffset)
                          .ClosestPoint(innerresult[0]);
        Arc2d radius=Arc2d.CreateCSE(innerresult[0],axis,prevup,Direction.Clockwise);

        leftarc=radius;
        p1_1=radius.End;
      }
      if(Intersect2d.PolySegment(innercut,offright,outerresult)>0) {
        // sort the results by where they are along "offright", which gives whether they're on the "left" or "right"
        // of the line
        outerresult.Sort(delegate(Point2d a,Point2d b) {
          return -offright.Param(a).CompareTo(offright.Param(b));
        });

        // on the actual cut, the radius has its center at the poly2d endpoint
        // on "projcut", the radius has its center at the projection of the poly2d endpoint
        Point2d axis=pline2.ClosestPoint(outerresult[0]);
        Point2d prevup=innercut.Arc(innercut.ClosestSegment(outerresult[0])).Offset(-desiredoffset)
                          .ClosestPoint(outerresult[0]);
        Arc2d radius=Arc2d.CreateCSE(outerresult[0],prevup,axis,Direction.Clockwise);

        rightarc=radius;
        p1_2=radius.Start;
      }
    }

    /// <summary>
    /// Finds the two points half a bridge width either side of the cursor's closest point on each
    /// poly.
    /// </summary>
    internal static bool ComputeBridgePoints(Poly2d pl1, Poly2d pl2,
                                   Point2d cursorpt, double bridgewidth,
                                   out Point2d p1_1, out Point2d p1_2,
                                   out Point2d p2_1, out Point2d p2_2) {
      // we've gotta split left and right and then merge
      Point2d close1,close2;
      close1=pl1.ClosestPoint(cursorpt);
      close2=pl2.ClosestPoint(cursorpt);

      // maketoolpoly is always from 0 to 1 on "ret"
      // "detail" always from preserve,keep to dist_to_remove,1
      // so this means that we always make "keep" from 0 to start-overlap, and
      // start from end+overlap to 1, and vice-versa
      double halfbridge=bridgewidth/2.0;
      double dist_to_remove,newparam,newparam2;
      p2_1=p1_1=p1_2=p2_2=null;

      // handle zero bridgewidth file
      if(Math.Abs(halfbridge) < 1e-06) { // handle zero bridge width by wasting overlap region as well
        p1_1=close1;
        p1_2=close1;
        p2_1=close2;
        p2_2=close2;
        return true;
      }

      dist_to_remove=halfbridge/pl1.Length;
      double dummy = pl1.Param(close1);
      newparam=dummy+dist_to_remove;
      newparam2=dummy-dist_to_remove;

      // cursorpt will never be exactly on testpoly
      if(newparam>1 || newparam2 < 0) {
        return false;
      }

      p1_1=pl1.Eval(newparam);
      p1_2=pl1.Eval(newparam2);

      dist_to_remove=halfbridge/pl2.Length;
      newparam=pl2.Param( close2 )-dist_to_remove;
      newparam2=pl2.Param( close2 )+dist_to_remove;
      // pl2 is a closed contour, so parameters outside 0..1 wrap around.
      newparam+=(newparam<0) ? 1 : 0;
      newparam2-=(newparam2>1) ? 1 : 0;

      p2_1=pl2.Eval(newparam);
      p2_2=pl2.Eval(newparam2);


      return true;
    }

    private void ComputeGeometries(out List<BridgeGeometry> geoout,Compensation comp) {
      List<BridgeGeometry> geo = new List<BridgeGeometry>();
      DORROTRA.CoreAPI.TraverseEntities(DORROTRA.CoreAPI.CurrentDrawing.ModelSpace.Data,new DORROTRA.CoreAPI.EntityTraverseDelegate(
                                          delegate(LinkListNode<DORROTRA.Entity> e) {
                                            if(e.Data is EntityPart) {
                                              EntityPart prt=e.Data as EntityPart;

                                              // do not create a bridge on a void part
                                              if((prt.Part.Part.VoidPart)) return;

                                              // convert the current geometry - only part polys, no openings
                                              foreach(PartPoly p in prt.Part.Part.Geometry) {
                                                // since this poly always comes from a part, we don't have to worry about mirror-flip

                                                // first transform into worldspace
                                                PartPoly worldpoly = new PartPoly(p,true);
                                                worldpoly.Transform(prt.Matrix);

                                                Extents2d ext=worldpoly.Extents;
                                                geo.Add(new BridgeGeometry(worldpoly,ext,e));
                                              }
                                            }
                                          }));
        geoout=geo;
    }
  }

  public class BridgeGeometry {
    public bool Used;
    public Extents2d Extents;
    public PartPoly Poly;  // actual geometry of the part
    public LinkListNode<DORROTRA.Entity> SourcePart; // back to the node this comes from 

    public BridgeGeometry(PartPoly ply,Extents2d ext,LinkListNode<DORROTRA.Entity> srcpart) {
      Poly=ply;
      Extents=ext;
      SourcePart=srcpart;
    }
  }

  public class ClosestPolyLUT {
    internal List<BridgeGeometry> geoms;

    public ClosestPolyLUT(List<BridgeGeometry> geoms) {
      this.geoms=new List<BridgeGeometry>(geoms);
    }

    /// <summary>
    /// Returns the unused geometry closest to the point, or -1 if all are used. The extents
    /// distance is a lower bound that skips polys which cannot be closer.
    /// </summary>
    public int ClosestIndex(Point2d from) {
      int count=geoms.Count;

      int closestind=-1;
      double closestdist=-1;
      for(int i=0;i<count;i++) {
        // skip if we've already used this one
        if(geoms[i].Used)
          continue;
      
        // if the momentum distance isnt smaller than what we've already got, skip
        // it cant be closer
        double test=geoms[i].Extents.Distance(from);
        if(closestdist>=0 && test>closestdist)
          continue;

        // check the real polys
        test=geoms[i].Poly.Distance(from);
        if(closestdist<0 || test<closestdist) {
          closestdist=test;
          closestind=i;
        }
      }
      if(closestind < 0)
        return -1;
      return closestind;
    }
  }

  public class JigClosest : DORROTRA.InputPoint {
    public int SelectedIndex=-1;

    private System.Collections.Generic.List<BridgeGeometry> geoms;
    private ClosestPolyLUT lut;

    private PartPoly cutpoly;
    private double bridgewidth;

    public JigClosest(System.Collections.Generic.List<BridgeGeometry> geoms,PartPoly cutpoly,double bridgewidth)
       : base(null, DORROTRA.GetPointFlags.None, null) {
      this.geoms=geoms;
      // Copies the list but shares the BridgeGeometry objects, so Used flags set by the command
      // are seen here.
      lut=new ClosestPolyLUT(geoms);  // we're allowed to modify this one as we want
      this.cutpoly=cutpoly;
      this.bridgewidth=bridgewidth;
    }

    public override void OnActivate(bool active) {
      if(active)
        SelectedIndex=-1;

      base.OnActivate (active);
    }
    
    protected override void OnPaintTempGraphics(DORROTRA.XORDrawer s) {
      int ind=lut.ClosestIndex(s.TrackingPoint);

      if(ind>=0) {
        if(cutpoly==null)
          s.DrawWorldLine(s.TrackingPoint,geoms[ind].Poly.ClosestPoint(s.TrackingPoint));
        else {
          // compute both end points
          PartPoly force=lut.geoms[ind].Poly;

          Point2d p1_1,p1_2,p2_1,p2_2;
          bool computed=CommandBridges.ComputeBridgePoints(cutpoly.ToPoly(),force.ToPoly(),s.TrackingPoint,bridgewidth,
                                                           out p1_1, out p1_2, out p2_1, out p2_2);
          if(computed) {
            // draw the bridge
            s.DrawWorldLine(p1_1,p2_1);
            if(Math.Abs(bridgewidth)>0.001)
              s.DrawWorldLine(p1_2,p2_2);
          }
        }
      }

      base.OnPaintTempGraphics (s);
    }

    protected override void OnMouseDown(Point2d pos) {
      SelectedIndex=lut.ClosestIndex(pos);
      base.OnMouseDown (pos);
    }

    internal bool do_undo;
    public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke) {
      // Backspace ends input with OK but no selection; the command reads do_undo to tell this
      // apart from Escape.
      if(ke.KeyCode==System.Windows.Forms.Keys.Back) {
        do_undo=true;
        InputResult=DORROTRA.InputResult.OK;
        return;
      }

      base.OnKeyDown (ke);
    }
  }
}
