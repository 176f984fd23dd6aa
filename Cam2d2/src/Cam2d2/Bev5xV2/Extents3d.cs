/*
 * Axis-aligned bounding box kept as a low corner, a high corner and a validity flag. A new or
 * cleared box is invalid; the first appended point seeds both corners, and later appends only
 * widen them. The two-point constructors sort each axis so that lo is at most hi. Volume, Contains
 * and Overlaps report 0 or false for an invalid box, while DX, Diagonal, Center and Translate use
 * the stored corners whatever the flag says. Implicit conversions map to and from
 * DALVEREX.Genamo.Extents3d and keep an invalid box invalid.
 */
using System;
using System.Collections.Generic;

using DALVEREX.DORROTRA;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
  /// <summary>
  /// A simple Bounding box data structure
  /// </summary>
  public class Extents3d
  {
    /// <summary>
    /// Once valid, lo holds the smallest coordinate on each axis and hi the largest.
    /// </summary>
    private Point3D lo;

    private Point3D hi;

    /// <summary>
    /// While false, lo and hi carry no meaning; every Append tests this flag first.
    /// </summary>
    private bool valid;

    public Extents3d()
    {
      valid = false;
      lo = new Point3D();
      hi = new Point3D();
    }

    public double Diagonal
    {
      get
      {
        // For a box from (0,0,0) to (3,4,0) this is 5; the flag is not checked.
        return lo.DistanceTo(hi);
      }
    }

    /// <summary>
    /// Moves every face outward by d: x from 0..10 with d = 2 becomes -2..12; a negative d shrinks
    /// the box.
    /// </summary>
    public void Offset(double d)
    {
      if (valid)
      {
        lo.X = lo.X - d;
        lo.Y = lo.Y - d;
        lo.Z = lo.Z - d;

        hi.X = hi.X + d;
        hi.Y = hi.Y + d;
        hi.Z = hi.Z + d;
      }
    }

    /// <summary>
    /// Each axis is sorted, so (5,0,0, 1,2,3) gives lo (1,0,0) and hi (5,2,3).
    /// </summary>
    public Extents3d(double x1, double y1, double z1, double x2, double y2, double z2)
    {
      lo = new Point3D(Math.Min(x1, x2), Math.Min(y1, y2), Math.Min(z1, z2));
      hi = new Point3D(Math.Max(x1, x2), Math.Max(y1, y2), Math.Max(z1, z2));
      valid = true;
    }

    public Extents3d(Extents3d e)
    {
      // Fresh points are built, so later edits to either box leave the other unchanged.
      lo = new Point3D(e.lo.X, e.lo.Y, e.lo.Z);
      hi = new Point3D(e.hi.X, e.hi.Y, e.hi.Z);
      valid = e.valid;
    }


    public Extents3d(Point3D p1, Point3D p2)
    {
      lo = new Point3D(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z));
      hi = new Point3D(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), Math.Max(p1.Z, p2.Z));
      valid = true;
    }

    public Extents3d(Point3D center, double radius)
    {
      // Assumes radius is non-negative.
      lo = new Point3D(center.X - radius, center.Y - radius, center.Z - radius);
      hi = new Point3D(center.X + radius, center.Y + radius, center.Z + radius);
      valid = true;
    }

    public void Append(Point3D p)
    {
      Append(p.X, p.Y, p.Z);
    }

    public void Append(double x, double y, double z)
    {
      // A valid box only grows per axis; an invalid one collapses onto the point and becomes
      // valid.
      if (valid)
      {
        if (x > hi.X)
          hi.X = x;
        if (x < lo.X)
          lo.X = x;

        if (y > hi.Y)
          hi.Y = y;
        if (y < lo.Y)
          lo.Y = y;

        if (z > hi.Z)
          hi.Z = z;
        if (z < lo.Z)
          lo.Z = z;
      }
      else
      {
        lo = new Point3D(x, y, z);
        hi = new Point3D(x, y, z);
        valid = true;
      }
    }

    public void Append(Extents3d e)
    {
      // Appending an invalid box changes nothing; an invalid receiver takes a copy of e's corners.
      if (e.valid)
      {
        if (valid)
        {
          Append(e.lo);
          Append(e.hi);
        }
        else
        {
          lo = new Point3D(e.lo.X, e.lo.Y, e.lo.Z);
          hi = new Point3D(e.hi.X, e.hi.Y, e.hi.Z);
          valid = true;
        }
      }
    }

    public Point3D MinPoint
    {
      get
      {
        // A new point is returned, so changing it leaves the box unchanged.
        return new Point3D(lo.X, lo.Y, lo.Z);
      }
    }

    public Point3D MaxPoint
    {
      get
      {
        return new Point3D(hi.X, hi.Y, hi.Z);
      }
    }

    public double Volume
    {
      get
      {
        if (!valid)
          return 0;
        else
          return DX * DY * DZ;
      }
    }

    public double DX
    {
      get
      {
        return hi.X - lo.X;
      }
    }

    public double DY
    {
      get
      {
        return hi.Y - lo.Y;
      }
    }

    public double DZ
    {
      get
      {
        return hi.Z - lo.Z;
      }
    }


    public List<Point3D> Points
    {
      get
      {
        // Corners 0 to 3 run around the face at minimum Z and corners 4 to 7 repeat them at
        // maximum Z, so i and i+4 lie one above the other; Edges relies on this order.
        return new List<Point3D>() {  new Point3D(MinPoint.X,MinPoint.Y,MinPoint.Z),
        new Point3D(MaxPoint.X,MinPoint.Y,MinPoint.Z),
        new Point3D(MaxPoint.X,MaxPoint.Y,MinPoint.Z),
        new Point3D(MinPoint.X,MaxPoint.Y,MinPoint.Z),
        new Point3D(MinPoint.X,MinPoint.Y,MaxPoint.Z),
        new Point3D(MaxPoint.X,MinPoint.Y,MaxPoint.Z),
        new Point3D(MaxPoint.X,MaxPoint.Y,MaxPoint.Z),
        new Point3D(MinPoint.X,MaxPoint.Y,MaxPoint.Z)};

      }
    }

    public void Translate(double dx, double dy, double dz)
    {
      // Moves both corners without checking valid.
      hi.X += dx;
      hi.Y += dy;
      hi.Z += dz;

      lo.X += dx;
      lo.Y += dy;
      lo.Z += dz;
    }

    public bool Contains(Point3D pt)
    {
      if (!valid)
        return false;
      // Bounds are inclusive, so a point on a face is contained.
      if (pt.X < lo.X || pt.X > hi.X)
        return false;
      if (pt.Y < lo.Y || pt.Y > hi.Y)
        return false;
      if (pt.Z < lo.Z || pt.Z > hi.Z)
        return false;
      return true;
    }

    public void Clear()
    {
      valid = false;
      hi = new Point3D();
      lo = new Point3D();
    }

    public Point3D Center
    {
      get
      {
        return new Point3D((lo.X +hi.X)/2.0, (lo.Y + hi.Y)/2.0 ,(lo.Z + hi.Z)/2.0 );
      }
    }

    public bool Valid
    {
      get
      {
        return valid;
      }
    }

    public override string ToString()
    {
      if (!valid)
        return AD.kvm.cvy;
      else
        return lo.ToString() + AD.kvm.ije + hi.ToString();
    }

    public string DXDYDZString()
    {
      if (!valid)
        return AD.kvm.cvy;

      string sx = DALVEREX.DORROTRA.Format.RealToString(DX, 3, false);
      string sy = DALVEREX.DORROTRA.Format.RealToString(DY, 3, false);
      string sz = DALVEREX.DORROTRA.Format.RealToString(DZ, 3, false);
      return AD.kvm.chl + sx + AD.kvm.dyr + sy + AD.kvm.dki + sz;
    }

    public bool Overlaps(Extents3d ext)
    {

      if (!ext.valid || !valid)
        return false;

      // Strict comparisons mean boxes that only touch at a face still count as overlapping.
      if (ext.MinPoint.X > MaxPoint.X)
        return false;
      if (ext.MaxPoint.X < MinPoint.X)
        return false;

      if (ext.MaxPoint.Y < MinPoint.Y)
        return false;
      if (ext.MinPoint.Y > MaxPoint.Y)
        return false;

      if (ext.MaxPoint.Z < MinPoint.Z)
        return false;
      if (ext.MinPoint.Z > MaxPoint.Z)
        return false;

      return true;
    }
      /// <summary>
    /// The same box as the geometry kernel's extents (the kernel's grids and triangles take
    /// those); an invalid box stays invalid.
    /// </summary>
    public static implicit operator DALVEREX.Genamo.Extents3d(Extents3d e)
    {
      // A null box maps to null, and a valid one is rebuilt by appending its two corners.
      if ((object)e == null) return null;
      DALVEREX.Genamo.Extents3d r = new DALVEREX.Genamo.Extents3d();
      if (e.valid)
      {
        r.Append(e.lo.X, e.lo.Y, e.lo.Z);
        r.Append(e.hi.X, e.hi.Y, e.hi.Z);
      }
      return r;
    }

    public static implicit operator Extents3d(DALVEREX.Genamo.Extents3d e)
    {
      if ((object)e == null) return null;
      // An invalid kernel box becomes a new invalid box instead of reading its corners.
      if (!e.Valid) return new Extents3d();
      return new Extents3d(e.MinPoint.x, e.MinPoint.y, e.MinPoint.z, e.MaxPoint.x, e.MaxPoint.y, e.MaxPoint.z);
    }

    public Extents3d(DALVEREX.Genamo.Point3d p1, DALVEREX.Genamo.Point3d p2)
      : this(p1.x, p1.y, p1.z, p2.x, p2.y, p2.z)
    {
    }

    /// <summary>
    /// The cube of half-size radius around center.
    /// </summary>
    public Extents3d(DALVEREX.Genamo.Point3d center, double radius)
      : this(center.x - radius, center.y - radius, center.z - radius, center.x + radius, center.y + radius, center.z + radius)
    {
    }

    public void Append(DALVEREX.Genamo.Point3d p)
    {
      Append(p.x, p.y, p.z);
    }

    public double ZMin
    {
      get { return lo.Z; }
    }

    public double ZMax
    {
      get { return hi.Z; }
    }

    /// <summary>
    /// The box both boxes share; an invalid box when they do not overlap.
    /// </summary>
    public Extents3d GetOverlap(Extents3d e)
    {
      if (!Overlaps(e))
        return new Extents3d();
      // Takes the larger low and the smaller high per axis: x ranges 0..10 and 5..15 give 5..10.
      return new Extents3d(Math.Max(lo.X, e.lo.X), Math.Max(lo.Y, e.lo.Y), Math.Max(lo.Z, e.lo.Z),
        Math.Min(hi.X, e.hi.X), Math.Min(hi.Y, e.hi.Y), Math.Min(hi.Z, e.hi.Z));
    }

    /// <summary>
    /// Becomes the box around its eight corners moved by m.
    /// </summary>
    public void Transform(DALVEREX.Genamo.Matrix3d m)
    {
      if (!valid)
        return;
      List<Point3D> pts = Points;
      // Corners are read before the reset; clearing valid lets the first moved corner seed the
      // box, so under a rotation the result encloses the turned box and can be larger than the
      // original.
      valid = false;
      foreach (Point3D p in pts)
      {
        DALVEREX.Genamo.Point3d q = new DALVEREX.Genamo.Point3d(p.X, p.Y, p.Z);
        q.Transform(m);
        Append(q.x, q.y, q.z);
      }
    }

    /// <summary>
    /// The twelve edges: the bottom face, the top face, then the four upright ones.
    /// </summary>
    public List<DALVEREX.Genamo.Line3d> Edges
    {
      get
      {
        List<Point3D> p = Points;
        List<DALVEREX.Genamo.Line3d> res = new List<DALVEREX.Genamo.Line3d>();
        for (int i = 0; i < 4; i++)
        {
          // Wrapping with % 4 closes each face, joining corner 3 back to corner 0 and corner 7
          // back to corner 4.
          res.Add(new DALVEREX.Genamo.Line3d(p[i].X, p[i].Y, p[i].Z, p[(i + 1) % 4].X, p[(i + 1) % 4].Y, p[(i + 1) % 4].Z));
          res.Add(new DALVEREX.Genamo.Line3d(p[i + 4].X, p[i + 4].Y, p[i + 4].Z, p[(i + 1) % 4 + 4].X, p[(i + 1) % 4 + 4].Y, p[(i + 1) % 4 + 4].Z));
          res.Add(new DALVEREX.Genamo.Line3d(p[i].X, p[i].Y, p[i].Z, p[i + 4].X, p[i + 4].Y, p[i + 4].Z));
        }
        return res;
      }
    }
  }
}
