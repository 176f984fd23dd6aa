/*
 * Picks a part to edit while showing the cut-start markers of every part. The filter and the
 * constructor both skip parts that carry a PrepCut4Slave operation. The constructor computes,
 * once, a world-space start point and direction for each operation of every other part.
 * OnRedrawWorld converts these to screen space and draws a numbered arrowhead at each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;
namespace Cam2d2
{
  public class InputEditPart : InputEntity
  {
    public CommandEditPart.SharedVariables shared;

    /// <summary>
    /// One inner list per eligible part. First holds the world-space direction and Second the start
    /// point. A zero vector marks an operation that has no cut direction.
    /// </summary>
    List<List<Pair<Vector2d, Point2d>>> arrowposall = new List<List<Pair<Vector2d, Point2d>>>();
    public InputEditPart(Machine2 mac, Point2d pickedpoint = null)
    {
      PickedPoint = pickedpoint;
      Filter += delegate (Entity ent)
      {
        if (ent is EntityPart)
        {
          EntityPart prt = ent as EntityPart;
          if (HasSlave(prt))
            return false;
          return true;
        }
        return false;
      };

      // The markers are captured at construction, and parts that produce no entries are left out.
      CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
      {
        EntityPart prt = (e.Data as EntityPart);
        if (prt != null && !HasSlave(prt))
        {
          List<Pair<Vector2d, Point2d>> list = GetArrowPos(mac, prt);
          if (list.Count > 0)
          {
            arrowposall.Add(list);
          }
        }
      });
    }

    /// <summary>
    /// A part counts as slave-driven if any of its operations is a PrepCut4Slave.
    /// </summary>
    private bool HasSlave(EntityPart prt)
    {
      for (int i = 0; i < prt.Part.OperationsCount; i++)
      {
        if (prt.Part.OperationsGet(i) is PrepCut4Slave)
          return true;
      }
      return false;
    }

    static List<Pair<Vector2d, Point2d>> GetArrowPos(Machine2 mac, EntityPart ep)
    {
      Matrix2d mat = ep.Matrix;
      List<Pair<Vector2d, Point2d>> arrowposall = new List<Pair<Vector2d, Point2d>>();
      foreach (PrepBase prep in ep.Part.Operations)
      {
        PrepCut prepcut = prep as PrepCut;
        try
        {
          if (prepcut != null)
          {
            Poly2d prepleadpoly;
            Poly2d toolpath;
            // Half the tool diameter is passed for both numeric arguments, so a diameter of 10
            // gives 5 and 5. The first arc of the result supplies the start point and the start
            // tangent.
            PartPoly tool2 = prepcut.Cutting(out prepleadpoly, out toolpath, mac.ToolDiameter / 2, mac.ToolDiameter * 0.5, true);
            Point2d ptstart = tool2.Arc(0).Start;
            Vector2d tang = Vector2d.CreateFromAngle(tool2.Arc(0).StartTangent);
            // The start point and the tangent are both moved from part space into world space with
            // the part's matrix.
            ptstart.Transform(mat);
            tang.Transform(mat);
            arrowposall.Add(new Pair<Vector2d, Point2d>(tang, ptstart));
          }
          else
          {
            // Other operations contribute only their CutStart point, with a zero direction.
            Point2d pt = prep.CutStart;
            pt.Transform(mat);
            arrowposall.Add(new Pair<Vector2d, Point2d>(new Vector2d(0, 0), pt));
        }
        }
        catch (Exception e) { }
      }
      return arrowposall;
    }

    public override void OnRedrawWorld(Painter p)
    {
      // The arrow length is in screen units, because the positions are converted to screen space
      // below.
      double len = 20;
      p.AntiGrain = true;
      p.Font = ad.ajm.eez();

      foreach (List<Pair<Vector2d, Point2d>> arrowpos in arrowposall)
      {
        int i = 1;
        foreach (var a in arrowpos)
        {
          Point2d pt = DirectDrawUtil.ToScreenD(CoreAPI.CurrentDrawing, a.Second);
          // This builds a triangle: the tip is len along the direction, and the base corners are
          // 0.3·len out, rotated ±90° around the start. For start (100,100) and direction (1,0):
          // tip (120,100), base corners (100,106) and (100,94).
          Point2d end = pt + a.First * len;
          Point2d temp = pt + a.First * (len * 0.3);

          Point2d hp1 = new Point2d(temp);
          Point2d hp2 = new Point2d(temp);

          hp1.Rotate(Math.PI * 0.5, pt);
          hp2.Rotate(-Math.PI * 0.5, pt);

          p.Color = 0xF5F5F5;
          GFXPath path = new GFXPath();
          path.MoveTo(hp1.x, hp1.y);
          path.LineTo(hp2.x, hp2.y);
          path.LineTo(end.x, end.y);
          path.CloseSubPath();
          // Zero-direction entries get no arrowhead, only their number.
          if (a.First.Length > 0)
            p.FillPath(path);

          Extents2d ext = new Extents2d();
          ext.Append(hp1);
          ext.Append(hp2);
          ext.Append(end);
          // The label sits at the horizontal centre and top edge of the triangle's extents.
          // Numbering restarts at 1 for each part and counts its entries in order.
          Point2d textcoord = new Point2d(ext.Center.x, ext.Top);
          p.DrawText(i.ToString(), textcoord.x, textcoord.y, 25, 0, TextAlign.CenterBottom);
          i++;
        }
      }
    }
  }
}
