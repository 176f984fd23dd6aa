using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace Cam2d2 {
  using DORROTRA = DALVEREX.DORROTRA;
  
  /// This class implements the "Break Toolpath" command.
  /// This command allows the user to select a toolpath of a part,
  /// point at a rapid in the toolpath, and remove it.
  /// This results in breaking the toolpath into 2 separate toolpaths - one
  /// before the rapid and one after it.
  internal class CommandBreakToolpath : DORROTRA.IUserCommand {

    /// <summary>
    /// Registers the command's display name and id; the shortcut is left as the caller passed it.
    /// </summary>
    public void GetCommandInfo(out string name,out string unique_id,ref DORROTRA.ShortCutEx shortkey) {
      name = DORROTRA.LTF.BreakToolpath;
      unique_id = ad.ajm.slq();
    }

    /// <summary>
    /// Loops until a pick lands on a rapid of a void part, and returns with no change if selection
    /// is cancelled. The chosen part is then rebuilt as two new parts that replace it.
    /// </summary>
    public void Execute() {
      EntityPart       entpart = null;
      LinkListNode<DORROTRA.Entity> node = null;
      RapidDef         rapid = null;
      bool done_already=false;
      while(!done_already) {
        // select a part instance, they can only remove a rapid from a part
        if(DORROTRA.CoreAPI.SelectEntity(out node,DORROTRA.LTF.SelectRapid,null,new DORROTRA.EntityFilterDelegate(
                                      delegate(DORROTRA.Entity e) {
                                        // disallow other types of parts
                                        if(!(e is EntityPart))
                                          return false;
                                      
                                        // disallow real parts - we need to alter only the void parts
                                        if(!(e as EntityPart).Part.Part.VoidPart)
                                          return false;

                                        // Only void parts pass the filter, so entpart below is
                                        // never a real part.
                                        return true;
                                      })) != DORROTRA.InputResult.OK)
          return;

        // convert to a Part entity, which is what it is
        entpart = node.Data as EntityPart;

        // Never read afterwards; the hit test below uses the world pick box, not this point.
        Point2d selpt = entpart.Part.CutStart;

        // now collect all the rapids - these will be PrepRapids connecting two cut ops, and also
        // the unused space between cut ops
        List<RapidDef> rapids = CollectRapids(entpart);

        // loop through the rapids until we get a hit
        // loop through each poly in the rapid list and see if they intersect the pickbox
        foreach(RapidDef rd in rapids)
          if(Intersect2d.PolyPoly(DORROTRA.DirectDrawUtil.GetWorldPickBox(DORROTRA.CoreAPI.CurrentDrawing).ToPoly(),rd.Geom).Count > 0)
          {
            // found a hit
            rapid = rd;
            // Setting the flag only on a hit makes a pick that misses every rapid ask again,
            // instead of breaking with rapid still null.
            done_already = true;
            break;
          }
      }

      // done with selection loop here

      EntityPart ent1,ent2;
      // Both halves start as empty copies of the source part, so they keep its matrix and settings
      // and differ only in the operations copied into them.
      ent1 = CreateEmptyPartFrom(entpart);
      ent2 = CreateEmptyPartFrom(entpart);

      // now just copy all the operations into either part

      for(int i=0;i<entpart.Part.OperationsCount;i++)
      {
        // if we are at the break point, don't copy and just remove the rapid
        if(rapid.Remove && i == rapid.Index)
          continue;
        
        // copy into either part
        EntityPart destpart = (i < rapid.Index) ? ent1 : ent2;
        // Operations before rapid.Index go to ent1 and the rest to ent2; the copied op is given
        // its own geometry so the two parts share nothing with the source.
        PrepBase act = entpart.Part.OperationsGet(i).Copy();
        act.Part = destpart.Part.Part;  // must always be set to the part we add it to

        // The copied op still holds the source index; the geometry is appended to the new part and
        // Index is remapped to its slot there. For example, source contour 5 becomes contour 0 in
        // an empty part.
        if(act.Source == CuttingSource.Contour) {
          destpart.Part.Part.Geometry.Add(new PartPoly(entpart.Part.Part.Geometry[act.Index],true));
          act.Index = destpart.Part.Part.Geometry.Count-1;
        } else if(act.Source == CuttingSource.AttachedObject) {
          destpart.Part.Part.AttachedObjects.Add(entpart.Part.Part.AttachedObjects[act.Index].Copy());
          act.Index = destpart.Part.Part.AttachedObjects.Count-1;
        } else if(act.Source == CuttingSource.AdvancedBevel ||
                  act.Source == CuttingSource.RuledBevel) {
          // Returns before AddEntity, so no new part is added and the source part stays in the
          // drawing.
          MessageBox.Show( "This part contains Bevel parameters, and so the part cannot be broken into multiple parts.") ;
          return;
        } else if(act.Source == CuttingSource.OtherObject) {
          destpart.Part.Part.OtherObjects.Add(new PartPoly(entpart.Part.Part.OtherObjects[act.Index],true));
          act.Index = destpart.Part.Part.OtherObjects.Count-1;
        }

        destpart.Part.OperationsAdd(act);
      }

      // add both new parts and delete the old one
      DORROTRA.CoreAPI.AddEntity(DORROTRA.CoreAPI.CurrentDrawing,ent1);
      DORROTRA.CoreAPI.AddEntity(DORROTRA.CoreAPI.CurrentDrawing,ent2);
      DORROTRA.CoreAPI.CurrentDrawing.EraseEntity(node);
    }
    
    // make a part with nothing in it
    // just copy the empty Part stuff and overwrite the part and vectors
    private EntityPart CreateEmptyPartFrom(EntityPart prt) {
      // Copies the part and its definition and id, then clears every list, so later index
      // remapping starts at zero in each list.
      EntityPart ret = new EntityPart(prt);
      ret.Part = new PartInstance(prt.Part,false);
      ret.Part.Part = new PartDef(prt.Part.Part);
      ret.Part.Part.Partid = new PartID(prt.Part.Part.Partid);
      ret.Part.OperationsClear();
      ret.Part.Part.Geometry.Clear();
      ret.Part.Part.OtherObjects.Clear();
      ret.Part.Part.AttachedObjects.Clear();
      ret.Part.Part.Advanced.Clear();
      return ret;
    }

    /// <summary>
    /// Returns each rapid as a world-space poly for hit testing, together with the operation index
    /// where the part splits and whether that operation is dropped.
    /// </summary>
    private static List<RapidDef> CollectRapids(EntityPart entpart) {
      List<RapidDef> ret = new List<RapidDef>();

      int count = entpart.Part.OperationsCount;
      for(int i=0;i<entpart.Part.OperationsCount;i++) {
        PrepRapid pr = entpart.Part.OperationsGet(i) as PrepRapid;
        int next_prep = i+1;
        int prev_prep = i-1;
        // An inner PrepRapid is bounded by real cuts on both sides, so its path runs from the
        // previous cut end, through its own points, to the next cut start. It is removed when
        // broken (Remove = true).
        if(pr != null && next_prep < count && prev_prep >= 0) { // for inner rapids, we have the entire rapid
          Poly2d poly = new Poly2d( new Point2d[] { entpart.Part.OperationsGet(prev_prep).CutEnd } );
          foreach(Point2d p2d in pr.Points.Points)
            poly.Add(p2d);
          poly.Add(entpart.Part.OperationsGet(next_prep).CutStart);
          // Ops are in part space; the pick box is in world space, hence the transform.
          poly.Transform(entpart.Matrix);
          ret.Add(new RapidDef(poly,i,true));  // add an inner rapid
        } else if(next_prep < count && !(entpart.Part.OperationsGet(next_prep) is PrepRapid)) { // last rapid
          Point2d pt1 = entpart.Part.OperationsGet(i).CutEnd;
          Point2d pt2 = entpart.Part.OperationsGet(next_prep).CutStart;
          Poly2d poly = new Line2d(pt1,pt2).ToPoly();
          poly.Transform(entpart.Matrix);
          ret.Add(new RapidDef(poly,i+1,false));  // add a geometric rapid
        }
      }

      return ret;
    }
  }
}
