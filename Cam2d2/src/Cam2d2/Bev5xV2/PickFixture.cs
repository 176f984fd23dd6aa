/*
 * Runs an interactive command that places suction fingers under a part. It loads a finger layout
 * file named after the current machine, marks the grid positions whose vertical probe hits the
 * scene triangles, and lets the user toggle fingers on those positions by clicking. For each new
 * finger, FindBest takes the lowest surface hit, searches for the highest collision-free height
 * for a sphere cap below it, and aims a direction at the nearest surface. AddFinger stores a line
 * and cylinder per grid point in a dictionary that PickFixtureEvent also reads for its overlay.
 * The finally block removes the temporary entities and writes that dictionary back into the finger
 * set.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using Cam2d2.Bev5xV2;
using devDept.CommandLine;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Graph;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Nodes;
using devDept.Eyeshot.Nondisplay;
using devDept.Eyeshot.Rendering;
using devDept.Eyeshot.Rendering.RenderAttributes;
using devDept.Eyeshot.Scripting;
using devDept.Eyeshot.Scripting.Api;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using CaldeRo;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Ionic.Zlib;

namespace Cam2d2.Bev5xV2
{
  class PickFixture
  {
    /// <summary>
    /// Each loaded finger whose XY matches a probed grid point is redrawn first, then the pick loop
    /// toggles fingers. However the try block is left, the finally block rebuilds the finger set
    /// from created.
    /// </summary>
    [Command("PickFixture")]
    public static void Calculate()
    {
      if (!CoreAPI.LIP())
        return;

      Color colorTrav = Color.FromArgb(68, 138, 255);
      Color clay = Color.FromArgb(146, 153, 146);
      // Keys are elements of pts, since both FindPos and the event return list members, so
      // toggling matches the same points. Each value holds the direction line as First and the
      // cylinder as Second; the finally block relies on this order when it casts First to Line.
      Dictionary<Point3D, Pair<Entity,Entity>> created = new Dictionary<Point3D, Pair<Entity, Entity>>();

      CamAPI.GetMatMacOrDefault(out var mat, out var mac);
      var machine = mac.Name;

      // Invalid file-name characters in the machine name become underscores so the name can form
      // part of the fixture file path, e.g. "A/B" becomes "A_B".
      foreach (char c in System.IO.Path.GetInvalidFileNameChars())
      {
        machine = machine.Replace(c, '_');
      }

      machine = CoreAPI.PathShared + Localization.GetString("fix") + machine + Localization.GetString("txt");

      if (!System.IO.File.Exists(machine))
      {
        MessageBox.Show(Localization.GetString("ng1") + machine);
        return;
      }

      // The grid XPos/YPos, radius r and suction size used by every later step come from this
      // file.
      BevAPI.Viewport.Fingers.Load(machine);

      List<Entity> toadd = null;
      // The sphere has the suction radius. Only triangles with a vertex above z=0 are kept, giving
      // the upper cap that is tested for collision when a finger center is placed below the
      // surface.
      var sphere = Brep.CreateSphere(BevAPI.Viewport.Fingers.suction, 0).ConvertToMesh(0.1, 0.0, Mesh.natureType.Smooth, true);
      var stri = new List<Triangle3d>();
      foreach (var tri in sphere.Triangles)
      {
        var p1 = new Point3d(sphere.Vertices[tri.V1].X, sphere.Vertices[tri.V1].Y, sphere.Vertices[tri.V1].Z);
        var p2 = new Point3d(sphere.Vertices[tri.V2].X, sphere.Vertices[tri.V2].Y, sphere.Vertices[tri.V2].Z);
        var p3 = new Point3d(sphere.Vertices[tri.V3].X, sphere.Vertices[tri.V3].Y, sphere.Vertices[tri.V3].Z);
        if (Math.Max(p1.z, Math.Max(p2.z, p3.z)) > 0)
        {
          stri.Add(new Triangle3d(p1, p2,p3));
        }
      }

      try
      {
        // Fingers stay hidden while picking; the finally block shows them again.
        BevAPI.Viewport.Fingers.Display = false;
        BevAPI.Invalidate();
        var col = BevAPI.CollectTriangles(out Extents3d bb);
        // gridcol tests the translated sphere cap against the collected scene triangles. Only
        // final placement uses it; the hover preview passes null.
        var gridcol = new CollisionDetection(col.ToList(), stri);
        List<Point3D> pts = new List<Point3D>();
        toadd = AddEnts(pts, col, bb); 

        for (int i = 0; i < BevAPI.Viewport.Fingers.Count; i++)
        {
          var p = BevAPI.Viewport.Fingers.Positions[i];
          var v = BevAPI.Viewport.Fingers.Angles[i];
          // A stored finger is restored only when its XY lies within 0.001 of a grid point that
          // AddEnts marked as hitting geometry; all others are dropped.
          var fpt = FindPos(p, pts);
          if (fpt != null)
          {
            var pp = new Point3d(p.X, p.Y, p.Z);
            var vv = new Vector3d(v.X, v.Y, v.Z);
            AddFinger(BevAPI.Viewport.Fingers.r, created, fpt, pp, vv);
          }
        }
        BevAPI.Invalidate();

        // The loop has no break; it ends only when an exception leaves the try block, and the
        // finally block still runs.
        while (true)
        {
          // The preview runs on each overlay redraw with the hovered grid point. It draws a red
          // line from the lowest surface hit down to z=0 and, when the point has a finger index,
          // an index label.
          var pt = GetPoint(LTF.SpecifyPoint, pts, BevAPI.Viewport.Fingers.r, created, (fpt) =>
          {
            BevAPI.Viewport.Fingers.GetIndex(fpt.X, fpt.Y, out var index, out var ii);
            // The probe box spans 1 unit around the point in X and Y and reaches 1 beyond the
            // scene bounds in Z, and the line crosses that whole depth, so every triangle above
            // this XY is considered.
            Extents3d extents = new Extents3d(fpt.X - 1, fpt.Y - 1, bb.MinPoint.Z - 1, fpt.X + 1, fpt.Y + 1, bb.MaxPoint.Z + 1);
            var line = new Line3d(fpt.X, fpt.Y, bb.MinPoint.Z - 1, fpt.X, fpt.Y, bb.MaxPoint.Z + 1);
            
            FindBest(col, line, extents, BevAPI.Viewport.Fingers.suction, null, out var best, out var bestv);
            if (best != null)
            {
              var mesh = new Line(best.x, best.y, best.z, fpt.X, fpt.Y, 0);
              BevAPI.Viewport.Draw(mesh, 4, Color.Red);
            }
            if (index>=0)
            {
              var txt = index + Localization.GetString("SEPFZ") + ii;
              BevAPI.Viewport.Draw(txt, fpt.X, fpt.Y, 0, Color.Yellow, 20, ContentAlignment.BottomLeft, FontStyle.Regular);
            }
          });
          BevAPI.Viewport.SketchPlane = null;
          // A null position (no plane hit or no grid points) just restarts the pick.
          if (pt == null)
            continue;

          // Clicking a point that already has a finger removes its line and cylinder, so a second
          // click toggles the finger off.
          if (created.ContainsKey(pt))
          {
            BevAPI.Viewport.Remove(created[pt].First);
            BevAPI.Viewport.Remove(created[pt].Second);
            created.Remove(pt);
          }
          else
          {
            var line = new Line3d(pt.X, pt.Y, bb.MinPoint.Z - 1, pt.X, pt.Y, bb.MaxPoint.Z + 1);
            Extents3d extents = new Extents3d(pt.X - 1, pt.Y - 1, bb.MinPoint.Z - 1, pt.X + 1, pt.Y + 1, bb.MaxPoint.Z + 1);
            // Placement needs both a surface hit and a collision-free height; otherwise the click
            // is ignored.
            var res = FindBest(col, line, extents, BevAPI.Viewport.Fingers.suction, gridcol, out var best, out var bestv);
            if (best == null) continue;
            if (!res) continue;    
            AddFinger(BevAPI.Viewport.Fingers.r, created, pt, best, bestv);
          }
          BevAPI.Invalidate();
        }
      }
      catch
      {
        return;
      }
      finally
      {
        // Temporary grid circles and preview entities leave the viewport, then the finger set is
        // cleared and refilled from created with each line's start point and the line itself.
        if (toadd!=null)
        {
          foreach (var ent in toadd)
          {
            BevAPI.Viewport.Entities.Remove(ent);
          }
        }
        BevAPI.Viewport.Fingers.Clear();
        BevAPI.Viewport.Fingers.Display = true;
        foreach (var pair in created) 
        {
          BevAPI.Viewport.Remove(pair.Value.First);
          BevAPI.Viewport.Remove(pair.Value.Second);
        }
        BevAPI.Invalidate();
        var sb=new StringBuilder();
        foreach (var pair in created)
        {
          var p = pair.Key;
          var l = (Line)pair.Value.First;
          BevAPI.Viewport.Fingers.Add(l.StartPoint, l);
        }  
        BevAPI.Invalidate();
      }
    }

    /// <summary>
    /// Matches in XY only: the stored position is flattened to z=0 and compared with each grid
    /// point, returning the first within 0.001, or null.
    /// </summary>
    static Point3D FindPos(Point3D pt, List<Point3D> pts)
    {
      var v = new Point3D(pt.X, pt.Y, 0);
      foreach (var p in pts)
      {
        if (p.DistanceTo(v) < 0.001)
        {
          return p;
        }
      }
      return null;
    }

    /// <summary>
    /// The cylinder runs from the tip best down to the grid point on z=0 with the finger radius.
    /// The red line starts at best and extends along bestv. Both replace any earlier entry for pt.
    /// </summary>
    static void AddFinger(double radius, Dictionary<Point3D, Pair<Entity, Entity>> dict, Point3D pt, Point3d best, Vector3d bestv)
    {
      var cyl = Mesh.CreateCylinder(radius, new Point3D(best.x, best.y, best.z), new Point3D(pt.X, pt.Y, 0), 32);
      var mesh = new Line(best.x, best.y, best.z, best.x + bestv.x, best.y + bestv.y, best.z + bestv.z);
      mesh.LineWeight = 4;
      mesh.LineWeightMethod = colorMethodType.byLayer;
      BevAPI.Viewport.Add(mesh, Color.Red,false);
      BevAPI.Viewport.Add(cyl, Color.FromArgb(200, Color.Gray),false);

      dict[pt] = new Pair<Entity, Entity>(mesh, cyl);
    }

    /// <summary>
    /// Angle between the line's direction and the XY plane; AngleInXYPlane gives the heading of the
    /// line's XY projection.
    /// </summary>
    static double AngleFromXYPlane(Line l)
    {
      var v = new Vector3d(new Point3d(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z), new Point3d(l.EndPoint.X, l.EndPoint.Y, l.EndPoint.Z));
      return Plane3d.XY.Angle(v);
    }

    static double AngleInXYPlane(Line l) => new Line2d(new Point2d(l.StartPoint.X, l.StartPoint.Y), new Point2d(l.EndPoint.X, l.EndPoint.Y)).Angle;

    /// <summary>
    /// Runs the pick event until it ends and returns its last Position, which may be null.
    /// </summary>
    private static Point3D GetPoint(string Caption, List<Point3D> pts, double r, Dictionary<Point3D, Pair<Entity, Entity>> dict, System.Action<Point3D> cb)
    {
      PickFixtureEvent pointEvent = new PickFixtureEvent(Caption, pts, r, dict, cb);
      pointEvent.Run();
      return pointEvent.Position;
    }

    /// <summary>
    /// Probes every XPos×YPos pair. Points whose vertical line hits a triangle get an orange circle
    /// and are appended to pts as selectable; the rest get a gray circle. Every circle is returned
    /// so the caller can remove it. The -1 length has no effect because no collision detection is
    /// passed.
    /// </summary>
    static List<Entity> AddEnts(List<Point3D> pts, GeometryGrid3d<Triangle3d> grid, Extents3d bb)
    {
      List<Entity> toadd = new List<Entity>();
      var vp = BevAPI.Viewport;
      var fingers = vp.Fingers;
      for (int i = 0; i < fingers.XPos.Count; i++)
      {
        double xx = fingers.XPos[i];
        for (int j = 0; j < fingers.YPos.Count; j++)
        {
          double yy = fingers.YPos[j];
          var p = new Point3D(xx, yy, 0);
          var cir = new Circle(p, fingers.r);
          Extents3d extents = new Extents3d(p.X - 1, p.Y - 1, bb.MinPoint.Z - 1, p.X + 1, p.Y + 1, bb.MaxPoint.Z + 1);
          var line = new Line3d(p.X, p.Y, bb.MinPoint.Z - 1, p.X, p.Y, bb.MaxPoint.Z + 1);
          FindBest(grid, line, extents, -1, null, out var best, out var bestv);
          if (best != null)
          {
            vp.Entities.Add(cir, Color.Orange);
            pts.Add(p);
          }
          else
          {
            vp.Entities.Add(cir, Color.Gray);
          }
          toadd.Add(cir);
        }
      }
      return toadd;
    }

    /// <summary>
    /// Takes the lowest intersection of the vertical segment with triangles in the probe box, along
    /// with that triangle's normal. With col set, it searches center heights from dist-3*slength to
    /// dist-slength for the highest position where the sphere cap is free. It then replaces the
    /// normal with the vector to the nearest surface point. Example: hit z=10 and slength=2 give
    /// the range 4 to 8; the method returns false if no free height above 4 is found.
    /// </summary>
    static bool FindBest(GeometryGrid3d<Triangle3d> grid, Line3d l, Extents3d ptbb, double slength, CollisionDetection col, out Point3d best, out Vector3d bestv)
    {
      best = null;
      bestv = null;
      var dist = double.MaxValue;

      const double acc = 0.1;
      Point3d pt = null;
      // The smallest z wins, so the underside hit is chosen.
      foreach (var tri in grid.Collect(ptbb))
      {
        if (Intersect3d.TriangleSegment(tri, l, ref pt))
        {
          if (pt.z < dist)
          {
            best = pt;
            bestv = tri.Normal;
            dist = pt.z;
          }
        }
      }
      if (col != null)
      {
        double zend = dist - (slength);
        double zstart = dist - (3 * slength);
        var zres = zstart;
        // The bounds are passed as (upper, lower). zres starts at the lower bound and only rises
        // when a tested height is free, so an unchanged zres means every tested height collided.
        IntervalHalf(zend, zstart, acc, best.x, best.y, col, ref zres);
        if (zres == zstart) return false;
        best = new Point3d(best.x, best.y, zres);
        bestv = FindClosestPoint(grid, best, slength);
      }
      return true;
    }

    static Vector3d FindClosestPoint(GeometryGrid3d<Triangle3d> grid, Point3d pt, double dist)
    {
      // Searches triangles in a box around pt sized from dist plus 0.2. Returns the vector from pt
      // to the closest point on them, or null if the box holds none.
      Extents3d extents = new Extents3d(pt, dist + 0.2);
      Point3d min=null;
      var minDist = double.MaxValue;
      foreach (var tri in grid.Collect(extents))
      {
        var pt2 = tri.ClosestPoint(pt);
        var d = pt.Distance(pt2);
        if (d<minDist)
        {
          min = pt2;
          minDist = d;
        }
      }
      if (min == null) return null;
      return new Vector3d(pt,min);
    }

    /// <summary>
    /// Here zstart is the upper bound. If the cap is free at med, med is kept when higher and the
    /// search moves up; if it collides, the search moves down. Example: 8 to 4 with acc 0.1 makes
    /// six collision tests before the width falls to 0.0625.
    /// </summary>
    static void IntervalHalf(double zstart, double zend, double acc, double x, double y, CollisionDetection col, ref double zres)
    {
      if (Math.Abs(zstart - zend) < acc)
        return;

      var med = (zstart + zend) * 0.5;

      var coll = col.Collision(Matrix3d.Translate(x, y, med));
      if (!coll)
      {
        if (med > zres)
        {
          zres = med;
        }
        IntervalHalf(zstart, med, acc,x,y, col, ref zres);
      }
      else
      {
        IntervalHalf(med, zend, acc, x, y, col, ref zres);
      }
    }

    /// <summary>
    /// Meshes every Surface entity at accuracy acc and gathers its triangles and their combined
    /// extents. It then pads the box by 1 and loads the triangles into a grid built over it.
    /// </summary>
    static GeometryGrid3d<Triangle3d> CollectTriangles(double acc, out Extents3d bb)
    {
      var res = new GeometryGrid3d<Triangle3d>();
      var list = new List<Triangle3d>();
      bb = new Extents3d();
      foreach (var item in BevAPI.Viewport.Entities)
      {
        if (item is Surface)
        {
          (item as Surface).Regen(acc);
          var mesh = (item as Surface).ConvertToMesh(acc, 0.0, Mesh.natureType.Smooth, false);
          foreach (var tri in mesh.Triangles)
          {
            var p1 = new Point3d(mesh.Vertices[tri.V1].X, mesh.Vertices[tri.V1].Y, mesh.Vertices[tri.V1].Z);
            var p2 = new Point3d(mesh.Vertices[tri.V2].X, mesh.Vertices[tri.V2].Y, mesh.Vertices[tri.V2].Z);
            var p3 = new Point3d(mesh.Vertices[tri.V3].X, mesh.Vertices[tri.V3].Y, mesh.Vertices[tri.V3].Z);
            var t = new Triangle3d(p1, p2, p3);
            list.Add(t);
            bb.Append(t.Extents);
          }
        }
      }
      bb.Offset(1);
      res.Reset(bb, 100);
      foreach (var tri in list)
      {
        res.Add(tri);
      }
      return res;
    }


  }

  /// <summary>
  /// Modal pick: mouse movement snaps to the nearest grid point and redraws, a click fixes Position
  /// and ends the event, and Accept ends it marked cancelled.
  /// </summary>
  class PickFixtureEvent : Event3d5x
  {
    // the result
    public Point3D Position;
    // list of points
    List<Point3D> pts = new List<Point3D>();
    // callback for preview
    private Action<Point3D> callback;
    // already created ones
    Dictionary<Point3D, Pair<Entity, Entity>> dict;
    // radius
    double radius = 44;

    // Constructor
    public PickFixtureEvent(string Caption, List<Point3D> pts, double r, Dictionary<Point3D, Pair<Entity, Entity>> dict, Action<Point3D> callback) : base(Caption)
    {
      this.pts = pts;
      this.callback = callback;
      this.radius = r;
      this.dict = dict;
      AddOption(Event3d5x.Accept);
    }

    public override void OptionSelected(EventOption o, bool byshortkey)
    {
      if (o == Event3d5x.Accept)
      {
        // This branch does not clear Position, so it keeps the last hovered point.
        this.cancelled = true;
        End();
      }
      base.OptionSelected(o, byshortkey);
    }

    public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
    {
      Position = CalcPos(point);
      End();
    }

    // draw overlay so that you can cross-snap
    public override void DrawOverlayFull(DrawSceneParams myParams)
    {
      // Grid points that already own a finger are drawn green and thicker; free ones are drawn
      // orange.
      foreach (var pt in pts)
      {
        var mesh = new Circle(pt, radius);
        if (dict.ContainsKey(pt))
        {
          vp.Draw(mesh, 2, Color.Green);
        }
        else
        {
          vp.Draw(mesh, 1, Color.Orange);
        }
      }

      if (Position != null)
      {
        callback(Position);
        var cir = new Circle(Position, radius);
        vp.Draw(cir, 3, Color.Red);
      }
    }

    public override void OnMouseMove(System.Drawing.Point point)
    {
      Position = CalcPos(point);
      vp.Redraw();
    }

    /// <summary>
    /// Casts a ray along the view direction at the cursor, starting from the camera location, or
    /// from the near-plane point in perspective mode. The ray is intersected with the XY plane and
    /// the hit is snapped to the nearest grid point; the result is null if there is no hit or no
    /// points.
    /// </summary>
    private Point3D CalcPos(System.Drawing.Point point)
    {
      Point3D worldP = vp.ActiveViewport.Camera.Location;

      if (vp.ActiveViewport.Camera.ProjectionMode == projectionType.Perspective)
      {
        vp.ScreenToPlane(point, vp.ActiveViewport.Camera.NearPlane, out worldP);
      }

      Vector3D rayDir = BevAPI.CalcDir(point); // Gets the ray line from back to front of view volume
      Vector3D camNormal = vp.ActiveViewport.Camera.ViewNormal;

      // Projects the mouse position to the new world plane
      Plane panelPlane = Plane.XY;

      Point3D point3d;
      if (new Segment3D(worldP, worldP + rayDir).IntersectWith(panelPlane, true, out point3d))
      {
        return FindClosestPoint(point3d, pts);
      }
      return null;
    }

    /// <summary>
    /// A linear scan that returns the first of equally near points, or null for an empty list.
    /// </summary>
    private Point3D FindClosestPoint(Point3D pt, List<Point3D> pts)
    {
      var minDist = double.MaxValue;
      Point3D min = null;
      foreach (var p in pts)
      {
        var d=p.DistanceTo(pt);
        if (d<minDist)
        {
          minDist = d;
          min = p;
        }
      }
      return min;
    }
  }
}
