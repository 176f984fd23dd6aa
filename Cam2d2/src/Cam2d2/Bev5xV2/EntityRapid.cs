/*
 * Draws the non-cutting rapid moves between the tool paths in the viewport as blue lines in a
 * shared RapidBlock, with red points for stops, and places that block through this reference.
 * Update collects every EntityToolPath in the viewport and orders them: measure-point paths first
 * by Position, then non-negative Positions sorted, then negative ones in scan order. It renumbers
 * Position and rebuilds the block's entities from scratch. With a tube axis set it builds radial
 * lifts and helices around the axis; otherwise CreateRapidAR builds flat lift-traverse-descend
 * moves. Create must register the block under BlockName before Update, GetBlock or GetEntities
 * look it up.
 */
using ad;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using DALVEREX.Genamo;
using PSN;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
/// <summary>
/// Block reference whose geometry lives in a RapidBlock held in BevAPI.Viewport.Blocks, so every
/// method that draws or reads rapids reaches the block by BlockName.
/// </summary>
public class EntityRapid : BlockReference, ISupportDoubleClick
{
  /// <summary>
  /// Optional final rapid after the last path. Update joins the last lead-out to its first vertex,
  /// draws its vertices in order and adds its stop points. Update sets it to null when there are no
  /// tool paths.
  /// </summary>
  public RapidPoly EndRapid;

  /// <summary>
  /// Both constructors set full regeneration and by-entity line type on the reference itself.
  /// </summary>
  public EntityRapid(Transformation t, string blockname)
    : base(t, blockname)
  {
    this.RegenMode = regenType.FullRegen;
    this.LineTypeMethod = colorMethodType.byEntity;
  }

  public EntityRapid(BlockReference b)
    : base(b)
  {
    this.RegenMode = regenType.FullRegen;
    this.LineTypeMethod = colorMethodType.byEntity;
  }

  /// <summary>
  /// The clone gets a new RapidPoly built from EndRapid instead of sharing the same reference; the
  /// block itself is shared by name.
  /// </summary>
  public override object Clone()
  {
    EntityRapid entityRapid = new EntityRapid(this);
    if (this.EndRapid != null)
      entityRapid.EndRapid = new RapidPoly(this.EndRapid);
    return entityRapid;
  }

  /// <summary>
  /// Does not call the base method, so the reference's own Transformation stays as it is; only
  /// EndRapid is moved, and without one nothing happens.
  /// </summary>
  public override void TransformBy(Transformation transform)
  {
    if (this.EndRapid == null)
      return;
    this.EndRapid.Transform(transform);
  }

  /// <summary>
  /// Adds a new RapidBlock to the viewport under its own name and references it with a unit-scale
  /// transformation.
  /// </summary>
  internal static EntityRapid Create()
  {
    RapidBlock block = new RapidBlock();
    BevAPI.Viewport.Add(block, block.BlockName);
    return new EntityRapid(new Transformation(1.0), block.BlockName);
  }

  /// <summary>
  /// The as cast gives null if the named block is not a RapidBlock.
  /// </summary>
  public RapidBlock GetBlock()
  {
    return BevAPI.Viewport.Blocks[this.BlockName] as RapidBlock;
  }

  /// <summary>
  /// Uses the same ordering as Update but leaves Position untouched. It returns two points per
  /// path, lead-in then lead-out. Example: measure paths at 5 and 2, plain paths at 3 and 1, and
  /// one at -1 come out as 2, 5, 1, 3, -1, giving ten points.
  /// </summary>
  public List<Point3D> Positions()
  {
    List<EntityToolPath> entityToolPathList1 = new List<EntityToolPath>();
    List<EntityToolPath> entityToolPathList2 = new List<EntityToolPath>();
    List<EntityToolPath> entityToolPathList3 = new List<EntityToolPath>();
    foreach (Entity entity in BevAPI.Viewport.Entities)
    {
      if (entity is EntityToolPath)
      {
        EntityToolPath entityToolPath = entity as EntityToolPath;
        // A path with a measure point goes to the front group whatever its Position is.
        if ((Point3D) entityToolPath.MeasurePoint != null)
          entityToolPathList3.Add(entityToolPath);
        else if (entityToolPath.Position >= 0)
          entityToolPathList1.Add(entityToolPath);
        else
          entityToolPathList2.Add(entityToolPath);
      }
    }
    entityToolPathList3.Sort((a, b) => a.Position.CompareTo(b.Position));
    entityToolPathList1.Sort((a, b) => a.Position.CompareTo(b.Position));
    // Negative-position paths keep viewport order and follow the sorted ones; measure-point paths
    // are then put in front of both.
    entityToolPathList1.AddRange(entityToolPathList2);
    entityToolPathList1.InsertRange(0, entityToolPathList3);
    List<Point3D> positions = new List<Point3D>();
    for (int index = 0; index < entityToolPathList1.Count; ++index)
    {
      EntityToolPath entityToolPath = entityToolPathList1[index];
      positions.Add(entityToolPath.LeadinPos());
      positions.Add(entityToolPath.LeadoutPos());
    }
    return positions;
  }

  /// <summary>
  /// A negative position draws every rapid. Otherwise only the moves leading into the path with
  /// that renumbered Position are drawn, plus the exit move when it is the last path.
  /// </summary>
  public void Update(int position = -1)
  {
    Material2 material2;
    Machine2 machine2;
    CamAPI.GetMatMacOrDefault(out material2, out machine2);
    double zMaxMovement = BevAPI.ZMaxMovement;
    RapidBlock block = BevAPI.Viewport.Blocks[this.BlockName] as RapidBlock;
    // The block is emptied first, so each call rebuilds all rapid geometry.
    block.Entities.Clear();
    List<EntityToolPath> entityToolPathList1 = new List<EntityToolPath>();
    List<EntityToolPath> entityToolPathList2 = new List<EntityToolPath>();
    List<EntityToolPath> entityToolPathList3 = new List<EntityToolPath>();
    foreach (Entity entity in BevAPI.Viewport.Entities)
    {
      if (entity is EntityToolPath)
      {
        EntityToolPath entityToolPath = entity as EntityToolPath;
        if ((Point3D) entityToolPath.MeasurePoint != null)
          entityToolPathList3.Add(entityToolPath);
        else if (entityToolPath.Position >= 0)
          entityToolPathList1.Add(entityToolPath);
        else
          entityToolPathList2.Add(entityToolPath);
      }
    }
    entityToolPathList3.Sort((a, b) => a.Position.CompareTo(b.Position));
    entityToolPathList1.Sort((a, b) => a.Position.CompareTo(b.Position));
    entityToolPathList1.AddRange(entityToolPathList2);
    entityToolPathList1.InsertRange(0, entityToolPathList3);
    // Makes Position run 0..n-1 in the final order, so the position argument matches this
    // numbering. Example: the order 2, 5, 1, 3, -1 becomes 0 to 4.
    for (int index = 0; index < entityToolPathList1.Count; ++index)
      entityToolPathList1[index].Position = index;
    if (entityToolPathList1.Count <= 0)
      this.EndRapid = null;
    // A defined tube axis switches to rotary rapids around the axis; the flat Z-level logic below
    // is then skipped.
    if (Tube5XForm.Axis != null)
    {
      this.CreateTubeRapids(block, entityToolPathList1, position);
      BevAPI.Viewport.Entities.Regen(null);
      BevAPI.Viewport.Invalidate();
    }
    else
    {
      // Carry the previous path's lead-out and retract vector; null on the first path, so
      // CreateRapidAR then draws only the approach half.
      Point3D p0 = null;
      Vector3D retractVector = null;
      for (int index = 0; index < entityToolPathList1.Count; ++index)
      {
        EntityToolPath entity = entityToolPathList1[index];
        // A path with no custom rapid and a negative DefaultRapidZ gets the global height written
        // back to it, so later calls reuse it.
        if ((entity.Rapid == null || entity.Rapid.points.Count <= 0) && entity.DefaultRapidZ < 0.0)
          entity.DefaultRapidZ = BevAPI.ZMaxMovement;
        zMaxMovement = entity.DefaultRapidZ;
        Point3D point3D = entity.LeadinPos();
        Vector3D vector3D = entity.ApproachVector(-1.0);
        // A custom rapid polyline replaces the default move: previous lead-out to its start, its
        // own segments, then its end to this lead-in.
        if (entity.Rapid != null && entity.Rapid.points.Count > 0)
        {
          if (position < 0 || position == entity.Position)
          {
            if (p0 != null)
              this.Add(new Line(p0, entity.Rapid.StartPoint), block);
            for (int index1 = 0; index1 < entity.Rapid.Vertices.Length - 1; ++index1)
              this.Add(new Line(entity.Rapid.Vertices[index1], entity.Rapid.Vertices[index1 + 1]), block);
            this.Add(new Line(entity.Rapid.EndPoint, point3D), block);
            this.AddStop(entity.Rapid.Stop3D(), block);
          }
        }
        else if (position < 0 || position == entity.Position)
        {
          foreach (Line entity1 in this.CreateRapidAR(p0, point3D, zMaxMovement, retractVector, vector3D))
            this.Add(entity1, block);
        }
        // After the last path, either follow EndRapid or retract and lift to the global
        // ZMaxMovement, not the path's own height.
        if (this.EndRapid != null && (position < 0 || position == entity.Position) && index == entityToolPathList1.Count - 1)
        {
          this.Add(new Line(entity.LeadoutPos(), this.EndRapid.Vertices[0]), block);
          for (int index1 = 1; index1 < this.EndRapid.Vertices.Length; ++index1)
            this.Add(new Line(this.EndRapid.Vertices[index1 - 1], this.EndRapid.Vertices[index1]), block);
        }
        else if ((position < 0 || position == entity.Position) && index == entityToolPathList1.Count - 1)
        {
          foreach (Line entity1 in this.CreateRapidAR(entity.LeadoutPos(), null, BevAPI.ZMaxMovement, entity.RetractVector(-1.0), null))
            this.Add(entity1, block);
        }
        p0 = entity.LeadoutPos();
        retractVector = entity.RetractVector(-1.0);
      }
      // EndRapid stop points are added whatever position filter was given.
      if (this.EndRapid != null)
        this.AddStop(this.EndRapid.Stop3D(), block);
      BevAPI.Viewport.Entities.Regen(null);
      BevAPI.Viewport.Invalidate();
    }
  }

  /// <summary>
  /// Builds up to five lines: retract p1 by rv, lift to height z, traverse at z, drop to p2+av,
  /// approach p2. Example: p1=(0,0,0), rv=(0,0,2), p2=(5,0,0), av=(0,0,3), z=10 gives
  /// (0,0,0)-(0,0,2)-(0,0,10)-(5,0,10)-(5,0,3)-(5,0,0). A null p1 or p2 leaves two lines.
  /// </summary>
  private List<Line> CreateRapidAR(
    Point3D p1,
    Point3D p2,
    double z,
    Vector3D rv,
    Vector3D av)
  {
    List<Line> lineList = new List<Line>();
    if (p1 != null)
    {
      Point3D point3D = p1 + rv;
      lineList.Add(new Line(p1, point3D));
      lineList.Add(new Line(point3D, new Point3D(point3D.X, point3D.Y, z)));
    }
    if (p1 != null && p2 != null)
    {
      Point3D p1_1 = p1 + rv;
      Point3D p2_1 = p2 + av;
      lineList.Add(new Line(new Point3D(p1_1.X, p1_1.Y, z), new Point3D(p2_1.X, p2_1.Y, z)));
    }
    if (p2 != null)
    {
      Point3D point3D = p2 + av;
      lineList.Add(new Line(new Point3D(point3D.X, point3D.Y, z), point3D));
      lineList.Add(new Line(point3D, p2));
    }
    return lineList;
  }

  /// <summary>
  /// For each path, finds the head direction at its lead-in by rotating +Z about the tube axis and
  /// draws a line out to the rapid cylinder around the axis. Between paths it draws the previous
  /// lead-out's outward line and a helix from there to the point outside the next lead-in.
  /// </summary>
  private void CreateTubeRapids(RapidBlock blk, List<EntityToolPath> ents, int position)
  {
    // Non-slave paths keyed by block name; a slave looks up the master sharing its block, so that
    // master must be in ents or the dictionary indexer throws.
    Dictionary<string, EntityToolPath> masters = new Dictionary<string, EntityToolPath>();
    foreach (EntityToolPath ent in ents)
    {
      if (!ent.Slave)
      {
        ToolPathBlock block = ent.GetBlock(null);
        masters[block.BlockName] = ent;
      }
    }
    Material2 material2;
    Machine2 machine2;
    CamAPI.GetMatMacOrDefault(out material2, out machine2);
    double rapidZ = machine2.ZMaxMovement;
    Point3D pyr = null;
    Vector3D prevRetract = null;
    Segment3D axis = new Segment3D(Tube5XForm.Axis.StartPoint, Tube5XForm.Axis.EndPoint);
    Vector3D axisDir = new Vector3D(axis.P0, axis.P1);
    for (int index = 0; index < ents.Count; ++index)
    {
      EntityToolPath ent = ents[index];
      double rotation = ent.Settings.SixAxisRot;
      // A slave adds the signed angle from the master's radial direction to its own, taken about
      // the axis. A negative angle is wrapped by adding 2π, so -π/2 becomes 3π/2.
      if (ent.Slave)
      {
        Vector3D v = new Vector3D(axis.PointAt(axis.Project(ent.LeadinPos())), ent.LeadinPos());
        EntityToolPath master = masters[ent.GetBlock(null).BlockName];
        Vector3D masterRadial = new Vector3D(axis.PointAt(axis.Project(master.LeadinPos())), master.LeadinPos());
        v.Normalize();
        masterRadial.Normalize();
        Vector3d x = new Vector3d(v.X, v.Y, v.Z);
        Vector3d v1 = new Vector3d(masterRadial.X, masterRadial.Y, masterRadial.Z);
        Vector3d i = new Vector3d(axisDir.X, axisDir.Y, axisDir.Z);
        double angle = x.DiffrentialAngle(v1, i);
        if (angle < 0.0)
          angle += Calc.PIx2;
        rotation = ent.Settings.SixAxisRot + angle;
      }
      EntityToolPath toolPath = ents[index];
      // The default height is measured from the axis start's Z and serves as the rapid cylinder's
      // radius.
      if (toolPath.DefaultRapidZ < 0.0)
        toolPath.DefaultRapidZ = machine2.ZMaxMovement - axis.P0.Z;
      rapidZ = toolPath.DefaultRapidZ;
      Point3D leadinPos = toolPath.LeadinPos();
      Vector3D v2 = new Vector3D(axis.PointAt(axis.Project(leadinPos)), leadinPos);
      // Without six-axis the direction is +Z turned by -rotation about the axis. With six-axis the
      // angle comes from the tube rotation at the lead-in plus a tilt adjustment based on the
      // first cut's direction and the machine's maximum head tilt.
      if (!ent.Settings.SixAxis)
      {
        v2 = new Vector3D(leadinPos, leadinPos + Vector3D.AxisZ);
        Transformation transformation = new Transformation();
        transformation.Rotation(-rotation, axis.P0, axis.P1);
        v2.TransformBy(transformation);
      }
      else
      {
        v2 = new Vector3D(leadinPos, leadinPos + Vector3D.AxisZ);
        Transformation transformation = new Transformation();
        double rotX = PrepCut3d.CalcTubeRot(new Line3d(axis.P0.X, axis.P0.Y, axis.P0.Z, axis.P1.X, axis.P1.Y, axis.P1.Z), new Point3d(leadinPos.X, leadinPos.Y, leadinPos.Z));
        Line firstCut = ent.GetBlock(null).mFirstCut;
        Vector3D v1 = new Vector3D(firstCut.EndPoint, firstCut.StartPoint);
        v1.Normalize();
        v1.TransformBy(ent.Transformation);
        double headRot = rotX + PrepCut3d.ModifyAxisTilt(new Point3d(axis.P0.X, axis.P0.Y, axis.P0.Z), new Vector3d(Tube5XForm.Axis.Direction.X, Tube5XForm.Axis.Direction.Y, Tube5XForm.Axis.Direction.Z), machine2.HeadMaxTilt, new Vector3d(v1.X, v1.Y, v1.Z), rotX, ent.Settings.SixAxisMinimizeTilt);
        transformation.Rotation(-headRot, axis.P0, axis.P1);
        v2.TransformBy(transformation);
      }
      // Unit length is needed because CalcRapidCylinderPos scales this vector by rapidZ.
      v2.Normalize();
      // Skipped for the first path; pyr and prevRetract hold the previous lead-out and its retract
      // direction.
      if (pyr != null)
      {
        Line p01_1 = new Line(pyr, pyr + prevRetract * rapidZ);
        Point3D rp02 = EntityRapid.CalcRapidCylinderPos(axis, pyr, prevRetract, rapidZ);
        Line p01_2 = new Line(pyr, rp02);
        // The previous path's EndC and this path's StartC go to CreateHelix as r0 and r1.
        double endC = ents[index - 1].EndC;
        double startC = ents[index].StartC;
        LinearPath linearPath = EntityRapid.CreateHelix(axis, p01_2.StartPoint, p01_2.EndPoint, EntityRapid.CalcRapidCylinderPos(axis, leadinPos, v2, rapidZ), leadinPos, endC, startC);
        // The link is drawn with the path it leads into, so filtering by position shows the move
        // arriving at that path.
        if (position < 0 || position == toolPath.Position)
        {
          this.Add(p01_2, blk);
          this.Add(linearPath, blk);
        }
      }
      Line l1 = new Line(leadinPos, EntityRapid.CalcRapidCylinderPos(axis, leadinPos, v2, rapidZ));
      if (position < 0 || position == toolPath.Position)
        this.Add(l1, blk);
      // The retract direction at the lead-out is found the same way, using the last cut instead of
      // the first.
      pyr = toolPath.LeadoutPos();
      prevRetract = new Vector3D(axis.PointAt(axis.Project(pyr)), pyr);
      if (!ent.Settings.SixAxis)
      {
        prevRetract = new Vector3D(pyr, pyr + Vector3D.AxisZ);
        Transformation transformation = new Transformation();
        transformation.Rotation(-rotation, axis.P0, axis.P1);
        prevRetract.TransformBy(transformation);
      }
      else
      {
        prevRetract = new Vector3D(pyr, pyr + Vector3D.AxisZ);
        Transformation transformation = new Transformation();
        double rotX = PrepCut3d.CalcTubeRot(new Line3d(axis.P0.X, axis.P0.Y, axis.P0.Z, axis.P1.X, axis.P1.Y, axis.P1.Z), new Point3d(pyr.X, pyr.Y, pyr.Z));
        Line lastCut = ent.GetBlock(null).mLastCut;
        Vector3D v = new Vector3D(lastCut.EndPoint, lastCut.StartPoint);
        v.Normalize();
        v.TransformBy(ent.Transformation);
        double headRot = rotX + PrepCut3d.ModifyAxisTilt(new Point3d(axis.P0.X, axis.P0.Y, axis.P0.Z), new Vector3d(Tube5XForm.Axis.Direction.X, Tube5XForm.Axis.Direction.Y, Tube5XForm.Axis.Direction.Z), machine2.HeadMaxTilt, new Vector3d(v.X, v.Y, v.Z), rotX, ent.Settings.SixAxisMinimizeTilt);
        transformation.Rotation(-headRot, axis.P0, axis.P1);
        prevRetract.TransformBy(transformation);
      }
      prevRetract.Normalize();
    }
  }

  /// <summary>
  /// Moves from pos along posv. If the ray meets the cylinder of radius z around seg, the larger
  /// positive hit is used; otherwise the result is pos+posv*z. Example: axis along X through the
  /// origin, pos=(0,0,3), posv=(0,0,1), z=10 gives (0,0,10) instead of (0,0,13).
  /// </summary>
  public static Point3D CalcRapidCylinderPos(
    Segment3D seg,
    Point3D pos,
    Vector3D posv,
    double z)
  {
    Point3D rp02 = pos + posv * z;
    Point3D pos2 = pos + posv;
    Line3d ray = new Line3d(pos.X, pos.Y, pos.Z, pos2.X, pos2.Y, pos2.Z);
    double out1;
    double out2;
    if (Intersect3d.LineCylinderParametric(ray, BevAPI.Point3d(seg.P0), BevAPI.Point3d(seg.P1), z, out out1, out out2))
    {
      double exit = Math.Max(out1, out2);
      if (exit > 0.0)
        rp02 = BevAPI.Point3D(ray.Eval(exit));
    }
    return rp02;
  }

  /// <summary>
  /// Sweeps from p2 to p3 around the axis. The angle runs between p1→p2 and p4→p3, the axial
  /// position moves from p2's projection to p3's, and the radius is interpolated between their
  /// distances from the axis.
  /// </summary>
  public static LinearPath CreateHelix(
    Segment3D seg,
    Point3D p1,
    Point3D p2,
    Point3D p3,
    Point3D p4,
    double r0,
    double r1)
  {
    double startAxisParam = seg.Project(p2);
    double endAxisParam = seg.Project(p3);
    Point3D startAxisPoint = seg.PointAt(startAxisParam);
    Point3D endAxisPoint = seg.PointAt(endAxisParam);
    Point3d pt1 = new Point3d(p1.X, p1.Y, p1.Z);
    Point3d pt2 = new Point3d(p2.X, p2.Y, p2.Z);
    Point3d pt3 = new Point3d(p3.X, p3.Y, p3.Z);
    Point3d pt4 = new Point3d(p4.X, p4.Y, p4.Z);
    Point3d axisStart = new Point3d(startAxisPoint.X, startAxisPoint.Y, startAxisPoint.Z);
    Point3d axisEnd = new Point3d(endAxisPoint.X, endAxisPoint.Y, endAxisPoint.Z);
    Vector3d v = new Vector3d(pt1, pt2);
    Vector3d v2 = new Vector3d(pt4, pt3);
    Line3d line1 = new Line3d(axisStart, axisEnd);
    Vector3d v1_1 = new Vector3d(axisStart, pt2);
    Vector3d v1_2 = new Vector3d(axisEnd, pt3);
    // When p2 and p3 project to the same axis point, a unit line along the segment direction
    // supplies the rotation axis.
    if (line1 == null || line1.Length < 1E-09)
    {
      Point3d p1_1 = new Point3d(seg.P0.X, seg.P0.Y, seg.P0.Z);
      Point3d p2_1 = new Point3d(seg.P1.X, seg.P1.Y, seg.P1.Z);
      Vector3d vector2 = new Vector3d(p1_1, p2_1);
      vector2.Normalize();
      line1 = new Line3d(axisStart, axisStart + vector2);
    }
    double angle = v.DiffrentialAngle(v2, line1.Direction);
    // For an exact half turn the direction is fixed: negative when p3 lies further along the axis
    // than p2.
    if (Calc.Equals(Math.Abs(angle), Math.PI))
    {
      angle = Math.PI;
      if (endAxisParam > startAxisParam)
        angle = -angle;
    }
    // One step per 4 degrees, at least 4: 90° gives 22 points and 10° is raised to 4.
    int steps = (int) (Math.Abs(angle) * BevAPI.RadToDeg / 4.0);
    if (steps < 4)
      steps = 4;
    List<Point3D> points = new List<Point3D>();
    double length1 = v1_1.Length;
    double length2 = v1_2.Length;
    Vector3d rotated = v1_1.GetRotated(angle, line1.Direction, true);
    rotated.Length = Calc.Interpolate(length1, length2, 1.0);
    Point3d p = line1.Eval(1.0) + rotated;
    // d is the gap between a pure rotation's end and p3. Adding d*t spreads it along the sweep,
    // and resetting the length keeps the radius interpolated. At t=0 the point is p2; at t=1 it is
    // axisEnd plus (p3-axisEnd), which is p3.
    Vector3d d = pt3 - p;
    for (int index = 0; index < steps; ++index)
    {
      double t = (double) index / (double) (steps - 1);
      Point3d p1_2 = line1.Eval(t);
      Vector3d v3 = v1_1.GetRotated(angle * t, line1.Direction, true);
      v3.Length = Calc.Interpolate(length1, length2, t);
      Vector3d v3_1 = v3 + d * t;
      v3_1.Length = Calc.Interpolate(length1, length2, t);
      Point3d p2_1 = p1_2 + v3_1;
      points.Add(new Point3D(p2_1.x, p2_1.y, p2_1.z));
    }
    return new LinearPath(points);
  }

  /// <summary>
  /// Two points, the lead-out and the next lead-in, both set to the destination's DefaultRapidZ.
  /// </summary>
  internal Poly3d GetRapidBetween(EntityToolPath from, EntityToolPath to)
  {
    Machine2 machine2;
    Material2 material2;
    CamAPI.GetMatMacOrDefault(out material2, out machine2);
    double rapidZ = to.DefaultRapidZ;
    Point3D point3D1 = from.LeadoutPos();
    point3D1.Z = rapidZ;
    Point3D point3D2 = to.LeadinPos();
    point3D2.Z = rapidZ;
    List<Point3D> points = new List<Point3D>();
    points.Add(point3D1);
    points.Add(point3D2);
    LinearPath pts = new LinearPath(points);
    return BevAPI.LinearPathToPoly3d(pts);
  }

  internal Poly3d GetRapid(EntityToolPath from, EntityToolPath to)
  {
    Machine2 machine2;
    Material2 material2;
    CamAPI.GetMatMacOrDefault(out material2, out machine2);
    double rapidZ = to.DefaultRapidZ;
    Point3D p1 = null;
    Vector3D p2 = null;
    Point3D point3D = to.LeadinPos();
    Vector3D vector3D = to.ApproachVector(-1.0);
    if (from != null)
    {
      p1 = from.LeadoutPos();
      p2 = from.RetractVector(-1.0);
    }
    if (p1 == null && vector3D.Length > 0.0)
    {
      List<Line> range = this.CreateRapidAR(p1, point3D, rapidZ, p2, vector3D);
      List<Point3D> points = new List<Point3D>();
      points.Add(range[0].StartPoint);
      points.Add(range[0].EndPoint);
      LinearPath pts = new LinearPath(points);
      return BevAPI.LinearPathToPoly3d(pts);
    }
    if (p1 != null && (vector3D.Length > 0.0 || p2.Length > 0.0))
    {
      List<Line> lineList = this.CreateRapidAR(p1, point3D, rapidZ, p2, vector3D);
      List<Point3D> points = new List<Point3D>();
      for (int index = 1; index < lineList.Count - 1; ++index)
        points.Add(lineList[index].StartPoint);
      points.Add(lineList[lineList.Count - 1].StartPoint);
      LinearPath pts = new LinearPath(points);
      return BevAPI.LinearPathToPoly3d(pts);
    }
    return null;
  }

  /// <summary>
  /// Both Add overloads give the same blue, weight-1 style and the same line type name before
  /// adding to the block.
  /// </summary>
  private void Add(LinearPath l1, RapidBlock blk)
  {
    l1.ColorMethod = colorMethodType.byEntity;
    l1.LineWeightMethod = colorMethodType.byEntity;
    l1.Color = Color.Blue;
    l1.LineWeight = 1f;
    l1.RegenMode = regenType.FullRegen;
    l1.LineTypeMethod = colorMethodType.byEntity;
    BevAPI.CheckDashDot();
    l1.LineTypeName = ad.ajm.jdx();
    blk.Entities.Add(l1);
  }

  private void Add(Line l1, RapidBlock blk)
  {
    l1.ColorMethod = colorMethodType.byEntity;
    l1.LineWeightMethod = colorMethodType.byEntity;
    l1.Color = Color.Blue;
    l1.LineWeight = 1f;
    l1.RegenMode = regenType.FullRegen;
    l1.LineTypeMethod = colorMethodType.byEntity;
    BevAPI.CheckDashDot();
    l1.LineTypeName = ad.ajm.jdx();
    blk.Entities.Add(l1);
  }

  /// <summary>
  /// Null or empty lists add nothing; each stop becomes a red weight-8 point built from a new
  /// Point3D.
  /// </summary>
  private void AddStop(List<Point3D> pts, RapidBlock blk)
  {
    if (pts == null || pts.Count <= 0)
      return;
    foreach (Point3D p1 in pts)
    {
      devDept.Eyeshot.Entities.Point point = new devDept.Eyeshot.Entities.Point(new Point3D(p1.X, p1.Y, p1.Z));
      point.ColorMethod = colorMethodType.byEntity;
      point.LineWeightMethod = colorMethodType.byEntity;
      point.Color = Color.Red;
      point.LineWeight = 8f;
      point.RegenMode = regenType.FullRegen;
      point.LineTypeMethod = colorMethodType.byEntity;
      blk.Entities.Add(point);
    }
  }

  /// <summary>
  /// Clones each block entity and applies this reference's transformation, giving placed copies
  /// while the shared block stays unchanged.
  /// </summary>
  public List<Entity> GetEntities()
  {
    List<Entity> entityList = new List<Entity>();
    foreach (Entity entity1 in (BevAPI.Viewport.Blocks[this.BlockName] as RapidBlock).Entities)
    {
      Entity trans = (Entity) entity1.Clone();
      trans.TransformBy(this.Transformation);
      entityList.Add(trans);
    }
    return entityList;
  }

  public void OnDoubleClick()
  {
    BevAPI.MainForm.RunCommand(ad.ajm.wgx());
  }
}
}
