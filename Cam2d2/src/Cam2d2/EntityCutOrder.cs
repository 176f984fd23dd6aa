using System;
using System.Collections.Generic;
using System.Linq;

using Turtle;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
  public class EntityCutOrder : Entity
  {
    private ZeroPoint zeroPoint=new ZeroPoint(0,0);

    public List<CutOrderNode> Nodes = new List<CutOrderNode>();

    public Set<Guid> AssociatedParts = new Set<Guid>();
    public bool ZoneDetection;

    static public bool ShowRapids = true;
    public string Name = ag.abr.dyu();
    public string NCFile = ag.abr.dyu();
    public double TotalTime = 0;

    public EntityCutOrder()
    {
      Z = 1;
    }

    public List<LinkListNode<Entity>> GetAssociatedParts()
    {
      List<LinkListNode<Entity>> list = new List<LinkListNode<Entity>>();
      foreach(var p in CamAPI.FindAllParts(false))
      {
        if (AssociatedParts.Contains((p.Data as EntityPart).Guid))
        {
          list.Add(p);
        }
      }
      return list;
    }

    /// <summary>
    /// copy ctor.
    /// </summary>
    /// <param name="tocopy"></param>
    public EntityCutOrder(EntityCutOrder tocopy)
      : base(tocopy)
    {
      ZeroPoint = new ZeroPoint(tocopy.ZeroPoint);
      // Nodes are shared with the source. Changes to a node's fields show in both cut orders.
      Nodes.AddRange(tocopy.Nodes); //no deep copy.
      AssociatedParts.AddRange(tocopy.AssociatedParts);
      ZoneDetection = tocopy.ZoneDetection;
      NCFile = tocopy.NCFile;
      TotalTime = tocopy.TotalTime;
      Name = tocopy.Name;
    }

    public override void SetAttribute(string which, object value)
    {
      if(which==ag.abr.fol())
      {
        Name = (string)value;
      }
      else if (which == ag.abr.wbe())
      {
        NCFile = (string)value;
      }
      else if (which == ag.abr.kxy())
      {
        TotalTime = (double)value;
      }
      else
      {
        base.SetAttribute(which, value);
      }
    }

    public override object GetAttribute(string which)
    {
      if (which == ag.abr.fol())
      {
        return Name;
      }
      if (which == ag.abr.wbe())
      {
        return NCFile;
      }
      if (which == ag.abr.kxy())
      {
        return TotalTime;
      }
      return base.GetAttribute(which);
    }

    /// <summary>
    /// the starting zero point for this cutorder
    /// </summary>
    public ZeroPoint ZeroPoint
    {
      get { return zeroPoint; }
      set { zeroPoint = value; Uncache(); }
    }

    /// <summary>
    /// adds a part to the cutorder. creates a rapid when the part is added to another part.
    /// </summary>
    /// <param name="part"></param>
    public void Add(LinkListNode<Entity> part)
    {
      // A null part is allowed and gives a node that is a rapid only. Void parts join the node
      // list but never AssociatedParts.
      Nodes.Add(new CutOrderNode(part, null));
      if (part != null && (part.Data is EntityPart) && !(part.Data as EntityPart).Part.Part.VoidPart)  //we do not add void parts to the associated parts
      {
        AssociatedParts.Add((part.Data as EntityPart).Guid);
      }
    }
    /// <summary>
    /// adds another part as associated part that does not appear in the optimizationlist
    /// </summary>
    /// <param name="part"></param>
    public void AddAssociatedPart(LinkListNode<Entity> part)
    {
      // Expects an EntityPart node. Any other entity fails on the cast.
      if (!(part.Data as EntityPart).Part.Part.VoidPart) //we do not add void parts to the associated parts
      {
        AssociatedParts.Add((part.Data as EntityPart).Guid);
      }
    }

    /// <summary>
    /// fills the zone detection
    /// </summary>
    public void ZoneDetect()
    {
      Material2 mat;
      Machine2 mc;

      CamAPI.GetMatMacOrDefault(out mat, out mc);
      foreach(CutOrderNode n in Nodes)
      {
        if(n.Part!=null)
        {
          Geometry2d geom=n.Part.Part.ToRegionAll();
          geom.Transform(n.Part.Matrix);
          Extents2d e=geom.Extents;

          // Shifts the tool mask so its lowest set bit lands on the computed start tool. The
          // distance and direction stay as they were. Only parts whose start tool changes get a
          // new ToolConfig.
          int tool=n.Part.Tools.FirstTool;
          int ctool = GetStartTool(e,ZeroPoint.As2dPoint(), n.Part.Tools.LastTool - tool,mc, n.Part.Tools.Distance);
          int tooldif = tool - ctool;
          if (tooldif != 0)
          {
            // A positive difference means the part moves to a lower tool, so the mask shifts
            // right. A negative difference shifts it left.
            int newmask = n.Part.Tools.Mask;
            if (tooldif > 0)
              newmask >>= tooldif;
            else
              newmask <<= -tooldif;
            n.Part.Tools = new ToolConfig(newmask, n.Part.Tools.Distance, n.Part.Tools.Dir);
          }
        }
      }

    }

    public void ResetZoneDetection()
    {
      foreach (CutOrderNode n in Nodes)
      {
        if (n.Part != null)
        {
          // Shifts the mask so its lowest set bit lands on tool 0, undoing any zone shift.
          int tool = n.Part.Tools.FirstTool;
          if (tool != 0)
          {
            int newmask = n.Part.Tools.Mask;
            newmask >>= tool;
            n.Part.Tools = new ToolConfig(newmask, n.Part.Tools.Distance, n.Part.Tools.Dir);
          }
        }
      }
    }

    /// <summary>
    /// Picks the first tool index for a part from its position along the tool bar. Only one axis
    /// counts: X for left/right machines, Y for top/bottom, measured from the zero point and
    /// mirrored when the tools run right-to-left or top-to-bottom. "tools" is the span of extra
    /// tools past the first, so the part needs tool..tool+tools.
    /// </summary>
    int GetStartTool(Extents2d prt, Point2d origo,int tools,Machine2 mc,double tooldist)
    {
      bool xy = mc.ToolDirection == ToolDirection.LeftToRight || mc.ToolDirection == ToolDirection.RightToLeft;
      double left,right;
      bool inv = mc.ToolDirection == ToolDirection.RightToLeft || mc.ToolDirection == ToolDirection.TopToBottom;
      double length = mc.BarLength;

      if (xy)
      {
        if(inv)
        {
          left=origo.X-prt.Right;
          right = origo.X - prt.Left;
        }
        else
        {
          left = prt.Left - origo.X;
          right = prt.Right - origo.X; 
        }
      }
      else
      {
        if (inv)
        {
          left = origo.Y-prt.Top;
          right = origo.Y - prt.Bottom;
        }
        else
        {
          left = prt.Bottom - origo.Y;
          right = prt.Top - origo.Y;
        }
      }
      // Usable tool count shrinks until the even spacing along the bar is at least
      // ToolMinDistance. Example: BarLength 1000, 5 tools, ToolMinDistance 250 gives interval 200
      // with 5, then 250 with 4, so qty is 4.
      int qty=mc.ToolQuantity;
      double interval = length / qty;
      while (qty > 1 && interval < mc.ToolMinDistance)
      {
        qty--;
        interval = length / qty;
      }

      // The tool under the part's near edge. With interval 250 and left 430 this is tool 1. A part
      // before the zero point gives a negative value and is clamped to 0.
      int tool=(int)(left/interval);
      if (tool < 0)
        tool = 0;

      // Keeps the whole span inside the usable tools. With qty 4 and tools 2, a start of 2 becomes
      // 4-2-1 = 1. It is clamped to 0 again when the span is wider than qty.
      if(tool+tools >= qty)
      {
        tool = qty - tools - 1;
      }
      if (tool < 0)
        tool = 0;

      // Moves the start tool up while the far edge, plus the spacing of the span, plus the minimum
      // spacing of the tools still after it, would run past the bar length. This loop is bounded
      // by the full ToolQuantity, not the reduced qty.
      for(int i=tool+tools;i<mc.ToolQuantity-1;i++)
      {
        if (right + tools * tooldist + (mc.ToolQuantity - i - 1) * mc.ToolMinDistance > length)
        {
          tool++;
        }
        else
          break;
      }
      return tool;
    }

    public override bool Regenerate(Painter painter)
    {
      if(!base.Regenerate(painter))
      {
        return false;
      }

      return true;
    }


    //draws the rapids but only if rapids are set "show"? (var showrapids in this class)
    public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode mode, Drawing drw)
    {
      //make sure regregenerate has been called
      Regenerate(painter);

      //set the linestyle, width, etc.. of the painter
      SetDirectPainterAttribs(painter, regdata, mode);

      // The NC file name is drawn at the zero point only when it is set.
      if (CoreAPI.SystemVariables.ShowNC && NCFile != null && NCFile != ag.abr.dyu())
      {
        CamAPI.DrawCutoderNC(painter, zeroPoint.x, zeroPoint.y, System.IO.Path.GetFileName(NCFile));
      }

      // set the color if needed
      if (mode != DirectDrawMode.Selected) //xor mode uses its own fixed colors
      {
        painter.Color = ColorUtil.DORROTRAIntToRGB(171);
        painter.LineStyle=LineStyle.Dashed;
      }

      //store the start point for the first rapid
      //that start point is the zero point if this is the first node
      //else it's the cutend of the previous node (same for lastpart)
      Point2d lastpoint=zeroPoint.As2dPoint();


      //loop through all nodes
      foreach (CutOrderNode node in Nodes)
      {
        //loop through all points of this rapid
        //draw that rapid as lines.
        //connect rapid start and rapid end or newpart start and lastpart end  with a line of course
        //lets call this the p-rapid
        //each rapid has points in between the start and end.
        foreach(PolyPoint2d p in node.Rapid.Points)
        {
          if (ShowRapids)
            painter.DrawLineT(lastpoint.x,lastpoint.y,p.x,p.y);
          lastpoint=p;
        }
        if(node.Part!=null)
        {
          //lets call this the a-rapid (line from last p-rapid to cutstart only
          if (ShowRapids)
            painter.DrawLineT(lastpoint.x, lastpoint.y, node.Part.CutStart.x, node.Part.CutStart.y);
          lastpoint = node.Part.CutEnd;
        }
      }
      //endloop 
      painter.LineWidth = 1;
      painter.LineStyle = LineStyle.Solid;
      painter.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Foreground);
      CamAPI.DrawZeroMark(painter, zeroPoint.x, zeroPoint.y, mode == DirectDrawMode.Selected);
    }

    public override void GetGripPoints(List<Grip> grips)
    {
      grips.Add(new Grip(0, new Point2d(ZeroPoint.As2dPoint())));
    }

    public override void Transform(Matrix2d matrix)
    {
      Uncache();
      matrix = GetFinalTransformMatrix(matrix);

      ZeroPoint.Transform(matrix);

      // Each node is replaced by a copy (stops and attributes kept) with its rapid transformed, as
      // the nodes are shared with the cut order this one was copied from.
      for (int i = 0; i < Nodes.Count; i++)
      {
        CutOrderNode n = new CutOrderNode(Nodes[i]);
        n.Rapid.Transform(matrix);
        Nodes[i] = n;
      }
    }
    /// <summary>
    /// Only rigid moves are kept: orthogonal axes, no mirror, unit scale. Any other matrix is
    /// replaced by a new Matrix2d, so the transform has no effect.
    /// </summary>
    public override Matrix2d GetFinalTransformMatrix(Matrix2d matrix)
    {
      //the cutorder is allowed to move around and rotate
      //you can not stretch it. that's not possible due to the direction of the nodes.

      //check orthogonality
      Vector2d x = matrix.XAxis;
      Vector2d y = matrix.YAxis;
      if (!Calc.Equals(x.DotProduct(y), 0))
        return new Matrix2d();

      //mirrors are not allowed
      if (matrix.IsMirroring())
        return new Matrix2d();

      //check for non-uniform scaling
      if (!Calc.Equals(x.Length, 1) || !Calc.Equals(y.Length, 1))
        return new Matrix2d();

      return matrix;
    }

    public override Entity Copy()
    {
      return new EntityCutOrder(this);
    }

    public override Extents2d Extents
    {
      get
      {
        //the axtents should contain the region..
        Extents2d ext = ToRegion().Extents;

        //and the zeropoint
        ext.Append(ZeroPoint.As2dPoint());
        return ext;
      }
    }

    /// <summary>
    /// screenzoom and showall should use this method to give extends..
    /// </summary>
    /// <returns>extends of all rapids and all parts (empty extends when the cutorder is empty)</returns>
    public Extents2d ExtentsAll()
    {
      Extents2d ext = Extents;
      for (int i = 0; i < Nodes.Count; i++)
      {
        ext.Append(Nodes[i].Rapid.Extents);
        if (Nodes[i].Part != null)
          ext.Append(Nodes[i].Part.Extents);
      }
      return ext;
    }

    public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
    {
      //we only draw this when the zeropoint has been stretched

      if (Nodes.Count < 1)
        return;

      if (Nodes[0].Part == null)
        return;

      CutOrderNode node = Nodes[0];
      Point2d p = node.Part.CutStart;
      // The first rapid point, when one exists, is used in place of the cut start.
      if ((node.Rapid != null) && (node.Rapid.NodeCount > 0))
      {
        p = node.Rapid[0];
      }
      //draw the first rapid starting from the new zeropoint
      s.DrawWorldLine(ZeroPoint.As2dPoint()+ stretch,p);
    }

    public override void Stretch(List<Grip> grips, Vector2d stretch)
    {
      //we have no choice but to shift the zero point. there is nothing else to move
      ZeroPoint.x += stretch.x;
      ZeroPoint.y += stretch.y;
    }

    public override Region2d ToRegion(double tolerance)
    {
      Region2d ret = new Region2d();

      // Each poly is tagged with its node index. It starts where the previous part ended, and a
      // rapid-only node leaves that start unchanged for the next poly.
      Point2d last=ZeroPoint.As2dPoint();
      for (int i = 0; i < Nodes.Count; i++)
      {
        Poly2d pret = new Poly2d();
        //start at the last point obviously
        pret.Add(last);
        //add all rapids
        foreach (PolyPoint2d p in Nodes[i].Rapid.Points)
        {
          pret.Add(p);
        }
        //now add the cut start if this part is not null
        if(Nodes[i].Part!=null)
        {
          pret.Add(Nodes[i].Part.CutStart);
          last = Nodes[i].Part.CutEnd;
        }

        pret.Tag = i;
        ret.AddRaw(pret);
      }
      //and that's it.
      return ret;
    }

    /// <summary>
    /// special for showing the first part being cut
    /// </summary>
    /// <returns></returns>
    public EntityPart FirstPart()
    {
      if (Nodes.Count <= 0)
        return null;

      return Nodes[0].Part;
    }
    /// <summary>
    /// special for showing the last part being cut
    /// </summary>
    /// <returns></returns>
    public EntityPart LastPart()
    {
      // Skips only one trailing rapid-only node. Two in a row give null.
      int idx = Nodes.Count - 1;
      if (idx < 0)
        return null;
      if (Nodes[idx].Part == null) // a rapid only
        idx--;
      if (idx < 0)
        return null;
      return Nodes[idx].Part;
    }

    /// <summary>
    /// Needs a part on node idx and, for idx &gt; 0, on node idx-1. A rapid-only node there fails.
    /// </summary>
    public Poly2d Rapid(int idx)
    {
      Poly2d ret = new Poly2d();
      if (idx > 0)
      {
        ret.Add(Nodes[idx-1].Part.CutEnd);
      }
      else
      {
        ret.Add(new Point2d(zeroPoint.x, zeroPoint.y));
      }
      ret.Add(Nodes[idx].Rapid, false);             // Not knowing the cutstart we can't determine which direction to draw the rapid from, just draw to the cutstart.
      ret.Add(Nodes[idx].Part.CutStart);

      return ret;
    }
    public void Sort(PointSort sorter, int startindex, int endindex,bool level,bool tooloptimization)
    {
      if (startindex == endindex)
        return; //nothing to be sorted

      // Maps each outline handed to the sorter back to its node index. The sorter returns the same
      // Poly2d instances, which is why they work as dictionary keys.
      Dictionary<Poly2d, int> lookuptable = new Dictionary<Poly2d, int>(); //GEOMETRY2D TO ORIGINAL INDEX IN CUTORDER
      List<LevInfo> levstuff = new List<LevInfo>();

      Extents2d ret = new Extents2d();

      // Every part in the range must appear in this lookup, or the indexer below throws. Manual
      // sorting uses the current node order and always disables level sorting.
      Dictionary<EntityPart, int> createdlookup=CollectCreationOrder();
      if (sorter is PointSortManual)
      {
        level = false;
        createdlookup = CollectCurrentOrder();
      }

      //collect all parts in this grainstackpiece
      for (int i = startindex; i <= endindex; i++)
      {
        // Nodes with only a rapid are never collected. They are dropped from the range when it is
        // rebuilt below.
        if(Nodes[i].Part!=null)
        {
          List<Matrix2d> ghosts = Nodes[i].Part.Tools.ComputeGhostTransforms();
          Region2d goodreg=new Region2d();

          // Normal parts use only their outer (counter-clockwise) loops after normalizing. A void part holding a
          // single PrepCut uses just the cut span of that operation. Anything else uses the full
          // region in sheet coordinates.
          if (Nodes[i].Part.Part.Part.Geometry.Count > 0 && !Nodes[i].Part.Part.Part.VoidPart)
          {
            Region2d reg = Nodes[i].Part.ToRegionNoGhosts();
            reg.Normalize();
            foreach (Poly2d p in reg)
              if (p.Direction == Direction.CounterClockwise)
                goodreg.Add(p);
          }
          else if (Nodes[i].Part.Part.Part.VoidPart && Nodes[i].Part.Part.OperationsCount == 1 &&
            Nodes[i].Part.Part.OperationsGet(0) is PrepCut)
          {
            PrepCut pc = Nodes[i].Part.Part.OperationsGet(0) as PrepCut;
            Poly2d p = pc.GetPoly().ToPoly().SubPoly(pc.Start, pc.ParametricLength);
            p.Transform(Nodes[i].Part.Matrix);
            goodreg.Add(p);
          }
          else
          {
            goodreg = Nodes[i].Part.Part.ToRegionAll();
            goodreg.Transform(Nodes[i].Part.Matrix);
          }
          goodreg.Normalize();

          // Remembers how many loops the real part has, so that loops produced by the ghost
          // transforms can be told apart.
          int presub = goodreg.Count;

          Region2d xtend = new Region2d();
          for (int g = 0; g < ghosts.Count; g++)
          {
            Region2d rg = new Region2d(goodreg);
            rg.Transform(ghosts[g]);
            xtend.Add(rg);
          }


          // From here goodreg holds one copy of the outline per ghost transform. An empty ghost
          // list leaves it empty and skips the part.
          goodreg = xtend;

          for (int j = 0; j < goodreg.Count; j++)
          {
            Poly2d reg = goodreg[j];

            Point2d center = Nodes[i].Part.CutStart;
            // The cut end rides along as the tag of the start point, so cost computation keeps the
            // cut direction.
            center.Tag = Nodes[i].Part.CutEnd; //preserve scanner cut direction
            reg.Tag = center;

            //TAG IS USED FOR COST COMPUTATION - STORED IN POLY2d.Tag VARIABLE IN DALVEREX.GENAMO PROJECT

            switch (sorter.SortPosition())
            {
              case PointSortPosition.Leadin:
                reg.Tag = center;
                break;
              case PointSortPosition.BottomLeft:
                reg.Tag = goodreg.Extents.BottomLeft;
                break;
              case PointSortPosition.BottomRight:
                reg.Tag = goodreg.Extents.BottomRight;
                break;
              case PointSortPosition.TopRight:
                reg.Tag = goodreg.Extents.TopRight;
                break;
              case PointSortPosition.TopLeft:
                reg.Tag = goodreg.Extents.TopLeft;
                break;
              case PointSortPosition.Centroid:
                reg.Tag = goodreg.Centroid;
                break;
            }

            lookuptable[reg] = i;
            LevInfo linfo = new LevInfo(reg, i);
            linfo.Created = createdlookup[Nodes[i].Part];
            if (tooloptimization)
            {
              linfo.tools = Nodes[i].Part.Tools.Mask;
              linfo.tool_dist = Nodes[i].Part.Tools.Distance;
            }
            if (j >= presub)
              linfo.ghost = true;
            levstuff.Add(linfo);
            ret.Append(reg.Extents);
            // Only the first loop of each part becomes a sort entry. Entries from ghost copies are
            // flagged and removed after level sorting, so ghosts can affect levels but are never
            // ordered.
            break;
          }


        }
      }
      //now we have a list of outlines 
      if (level)
      {
        LevSort.SortLevels(levstuff);
      }

      //remove all ghosts from the list: we don't need them anymore
      List<LevInfo> krumbel1 = new List<LevInfo>();
      foreach (LevInfo inf in levstuff)
      {
        if (!inf.ghost)
          krumbel1.Add(inf);
      }

      List<Poly2d> res = new List<Poly2d>();

      LevSort.Recursive(krumbel1, -1, sorter, ZeroPoint.As2dPoint(), null, res);

      //re-position the nodes.
      //but remember that we need to SORT TO BACK the marking and the girh nodes...
      List<CutOrderNode> krumbel = new List<CutOrderNode>(); //piles for putting marks and grihnodes at the back again..
      List<CutOrderNode> marks = new List<CutOrderNode>();
      List<CutOrderNode> griph = new List<CutOrderNode>();
      foreach (Poly2d p in res)
      {
        // Marking and griph parts are held back so they follow the other sorted nodes.
        CutOrderNode node = Nodes[lookuptable[p]];
        if (node.Part!=null && node.Part.Part.Part.Name == QBTerms.ID_Terms_Marked)
        {
          marks.Add(node);
          continue;
        }
        if (node.Part != null && node.Part.Part.Part.Name == QBTerms.ID_Terms_Griph)
        {
          griph.Add(node);
          continue;
        }
        krumbel.Add(node);
      }

      // The sorted range is removed and its nodes are appended at the end of the list, in the
      // order normal, marks, then griph.
      Nodes.RemoveRange(startindex, endindex - startindex+1);
      Nodes.AddRange(krumbel);
      Nodes.AddRange(marks);
      Nodes.AddRange(griph);

    }

    /// <summary>
    /// Numbers every EntityPart in traversal order, giving the creation rank used as a tie-breaker
    /// in sorting.
    /// </summary>
    public static Dictionary<EntityPart, int> CollectCreationOrder()
    {
      Dictionary<EntityPart, int> res = new Dictionary<EntityPart, int>();
      int cnt = 0;
      CoreAPI.TraverseEntities((LinkListNode<Entity> e) =>
      {
        if (e.Data is EntityPart)
        {
          res[e.Data as EntityPart] = cnt++;
        }
      });
      return res;
    }

    public Dictionary<EntityPart,int> CollectCurrentOrder()
    {
      Dictionary<EntityPart, int> res = new Dictionary<EntityPart, int>();
      for (int i=0;i<Nodes.Count;i++)
      {
        if(Nodes[i].Part!=null)
        {
          res[Nodes[i].Part] = i;
        }
      }
      return res;
    }


    public override void OnDoubleClick(LinkListNode<Entity> self)
    {
      CommandCutorder cmd = new CommandCutorder();
      cmd.ApplyCommand(self, false);
    }

    public override void WriteToXml(DIGWriterData wd, ref System.Xml.XmlNode where)
    {
      base.WriteToXml(wd, ref where);

      wd.WriteBool(where, ag.abr.kwh(), ZoneDetection);
      wd.WriteReal(where, ag.abr.kwi(), zeroPoint.x);
      wd.WriteReal(where, ag.abr.mle(), zeroPoint.y);
      wd.WriteReal(where, ag.abr.zuw(), zeroPoint.z);
      wd.WriteBool(where, ag.abr.kwj(), zeroPoint.Is2d);
      wd.WriteInteger(where, ag.abr.vri(), Nodes.Count);
      wd.WriteString(where, ag.abr.fol(), Name);
      wd.WriteString(where, ag.abr.wbe(), NCFile);
      wd.WriteReal(where, ag.abr.kxy(), TotalTime);

      for (int i = 0; i < Nodes.Count; i++)
      {
        CutOrderNode c = Nodes[i];
        // Stop, attribute, rapid and part keys are written only when set, and all are suffixed
        // with the node index. The reader falls back to defaults for missing keys.
        if (c.Stop)
        {
          wd.WriteBool(where, ag.abr.nuo() + i.ToString(), c.Stop);
          wd.WriteString(where, ag.abr.kwl() + i.ToString(), c.StopMessage);
          wd.WriteBool(where, ag.abr.vrj() + i.ToString(), c.ConditionalStop);
        }
        if (c.Attribute)
        {
          wd.WriteBool(where, ag.abr.kwm() + i.ToString(), c.Attribute);
          wd.WriteString(where, ag.abr.kwn() + i.ToString(), c.AttributeMessage);
        }
        if (c.Rapid != null && c.Rapid.NodeCount > 0)
        {
          PartDef.WriteCAMObjectEntity(wd, where, ag.abr.rfm() + i.ToString(), new EntityPoly(c.Rapid));
          if (c.RapidAttribute != null)
          {
            wd.WriteString(where, ag.abr.jld() + i.ToString(), c.RapidAttribute);
          }
        }
        if (c.PartNode != null && c.Part != null)
        {
          int k;
          // Parts are stored as writer object ids. The reader keeps the id in FileID and leaves
          // PartNode null until the part is resolved.
          wd.FindObjectOrCreateIt(c.Part, out k);
          wd.WriteInteger(where, ag.abr.vrp() + i.ToString(), k);
        }
      }

      wd.WriteInteger(where, ag.abr.kwo(), AssociatedParts.Count);
      int j = 0;
      foreach (System.Guid g in AssociatedParts)
      {
        wd.WriteString(where, ag.abr.kwp() + j.ToString(System.Globalization.CultureInfo.InvariantCulture), g.ToString());
        j++;
      }

    }


    public override void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode where)
    {
      base.ReadFromXml(rd, where);

      ZoneDetection = rd.ReadBool(where, ag.abr.kwh(), false);
      zeroPoint.x = rd.ReadReal(where, ag.abr.kwi());
      zeroPoint.y = rd.ReadReal(where, ag.abr.mle());
      zeroPoint.z = rd.ReadReal(where, ag.abr.zuw(), 0);
      zeroPoint.Is2d = rd.ReadBool(where, ag.abr.kwj(), true);
      // The node count must be present. Each node is rebuilt without its part.
      int count = rd.ReadInteger(where, ag.abr.vri());
      Name = rd.ReadString(where, ag.abr.fol(), ag.abr.dyu());
      NCFile = rd.ReadString(where, ag.abr.wbe(), ag.abr.dyu());
      TotalTime = rd.ReadReal(where, ag.abr.kxy(), 0);
      for (int i = 0; i < count; i++)
      {
        string istr = i.ToString(System.Globalization.CultureInfo.InvariantCulture);
        bool stop = rd.ReadBool(where, ag.abr.nuo() + istr, false);
        string stopmsg = rd.ReadString(where, ag.abr.kwl() + istr, ag.abr.dyu());
        bool condstop = rd.ReadBool(where, ag.abr.vrj() + istr, false);
        bool attrib = rd.ReadBool(where, ag.abr.kwm() + istr, false);
        string attribmsg = rd.ReadString(where, ag.abr.kwn() + istr, ag.abr.dyu());
        Poly2d rapid = null;
        int fileID = -1;

        var rapidn = where[ag.abr.rfm() + i.ToString()];
        if (rapidn != null)
        {
          EntityPoly p = PartDef.ReadCAMObjectEntity(rd, rapidn) as EntityPoly;
          if (p != null)
            rapid = p.Poly;
        }

        string rapidAttribute = rd.ReadString(where, ag.abr.jld() + istr, null);
        string id = ag.abr.vrp() + istr;
        if (where[id] != null)
        {
          fileID = rd.ReadInteger(where, id);
        }
        CutOrderNode no = new CutOrderNode(null, rapid);
        no.Stop = stop;
        no.StopMessage = stopmsg;
        no.Attribute = attrib;
        no.AttributeMessage = attribmsg;
        no.FileID = fileID;
        no.RapidAttribute = rapidAttribute;
        no.ConditionalStop = condstop;
        Nodes.Add(no);
      }

      int othercount=rd.ReadInteger(where, ag.abr.kwo(), 0);
      for (int i = 0; i < othercount; i++)
      {
        string s = rd.ReadString(where, ag.abr.kwp() + i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Guid.Parse throws on a malformed entry, which aborts the read.
        AssociatedParts.Add(System.Guid.Parse(s));
      }
    }


    public override bool CanCopy => false;

    public override bool ParentBlockplodedRemap(LinkListNode<BlockDefinition> definition, List<LinkListNode<Entity>> copies)
    {
      //now we need to remap all parts of all nodes.. only the parts and no void parts.
      int searchIndex = 0;
      // Block parts are paired with the copies by order: the n-th EntityPart of the definition
      // gets the n-th EntityPart among the copies. Too few copies throw.
      Dictionary<EntityPart, LinkListNode<Entity>> translate = new Dictionary<EntityPart, LinkListNode<Entity>>();
      //first remap all parts in the different blockplodes copies
      foreach (Entity def in definition.Data.Entities)
      {
        if (def is EntityPart)
        {
          LinkListNode<Entity> n = FindNextPart(copies, ref searchIndex);
          if (n == null)
            throw new Exception(ag.abr.dlk());
          translate[def as EntityPart] = n;
        }
      }

      //then remap the parts by going through all nodes

      foreach (CutOrderNode node in Nodes)
      {
        //find the entry in the translate table
        //assign a new node for that part and be done with it
        //a rapid only node has no part to remap
        if (node.Part == null)
          continue;
        LinkListNode<Entity> res;
        if (translate.TryGetValue(node.Part, out res))
          node.PartNode = res;
        else
          throw new Exception(ag.abr.fzq());
      }

      return false;
    }

    /// <summary>
    /// Advances searchIndex past the returned part, so repeated calls walk the copies once. At the
    /// end it is left at copies.Count.
    /// </summary>
    LinkListNode<Entity> FindNextPart(List<LinkListNode<Entity>> copies, ref int searchIndex)
    {
      for (int i = searchIndex; i < copies.Count; i++)
      {
        if (copies[i].Data is EntityPart)
        {
          searchIndex = i + 1;
          return copies[i];
        }
      }
      searchIndex = copies.Count;
      return null;
    }

    public override void WriteInfo()
    {
      CoreAPI.WriteInfoLine(LTF.CutOrder.ToUpper());
      base.WriteInfo();
      Drawing drw = CoreAPI.GetDrawingOrExcept();
      CoreAPI.WriteInfoLine(LTF.ZeroPoint + ag.abr.dvv() + Format.PointToString(drw, zeroPoint, false));
      CoreAPI.WriteInfoLine(LTF.Parts + ag.abr.dvv() + Nodes.Count);
      CoreAPI.WriteInfoLine(LTF.CNCFile + ag.abr.dvv() + NCFile);
      CoreAPI.WriteInfoLine(LTF.Name + ag.abr.dvv() + Name);
      CoreAPI.WriteInfoLine(ag.abr.gki() + AssociatedParts.Count);
    }

    /// <summary>
    /// tries to determine if this cutorder contains prt, returns true if that is the case
    /// </summary>
    /// <param name="prt"></param>
    /// <returns>true if prt is a part in this cutorder</returns>
    internal bool ContainsPart(EntityPart prt)
    {
      foreach(CutOrderNode n in Nodes)
      {
        if(n.Part==prt) return true;
      }
      return false;
    }
  }

  /// <summary>
  /// One step of a cut order: the rapid leading to the part, then the part, with optional stop and
  /// attribute data. A null PartNode means the node is a rapid only.
  /// </summary>
  public class CutOrderNode
  {
    public bool Stop;
    public bool ConditionalStop;
    internal int FileID;
    public bool Attribute;
    public string StopMessage = ag.abr.dyu();
    public string AttributeMessage = ag.abr.dyu();

    public readonly Poly2d Rapid = new Poly2d();
    public string RapidAttribute;
    public LinkListNode<Entity> PartNode;

    public CutOrderNode(LinkListNode<Entity> part, Poly2d rapid)
    {
      PartNode = part;
      if (rapid != null)
        Rapid = rapid;
      RapidAttribute = null;
    }

    /// <summary>
    /// Copies the rapid, but the part node stays shared.
    /// </summary>
    public CutOrderNode(CutOrderNode n)
    {
      Stop = n.Stop;
      ConditionalStop = n.ConditionalStop;
      StopMessage = n.StopMessage;
      FileID = n.FileID;
      Attribute = n.Attribute;
      AttributeMessage = n.AttributeMessage;
      RapidAttribute = n.RapidAttribute;
      PartNode = n.PartNode;
      if (n.Rapid != null)
        Rapid = new Poly2d(n.Rapid);
    }

    public EntityPart Part
    {
      get
      {
        if (PartNode == null)
          return null;
        return PartNode.Data as EntityPart;
      }
    }

    public override string ToString()
    {
      if (PartNode != null && PartNode.Data is EntityPart)
      {
        return (PartNode.Data as EntityPart).Part.Part.Name;
      }
      return base.ToString();
    }
  }
}
