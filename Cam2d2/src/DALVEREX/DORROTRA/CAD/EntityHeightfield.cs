/*
 * A drawing entity that places a grid of height samples at a base point and draws it as a colored
 * raster. Heights are scaled between the grid's minimum and maximum, then mapped through a color
 * map into a 300 by 300 bitmap. That bitmap is built lazily on the first draw and rebuilt after
 * Uncache or Transform clears it. Grips at the lower-left and upper-right corners drive moving and
 * resizing. The Project overloads move input into grid-local coordinates, project it onto the
 * grid, and then shift the results back.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
  public class EntityHeightfield : Entity
  {
    /// <summary>
    /// SizeX and SizeY are the grid's extent in drawing units, exposed as Width and Height.
    /// hf.Width and hf.Height are instead the sample counts, as WriteInfo and WriteToXml show.
    /// </summary>
    public HeightMap hf;
    public ColorMap colmap;
    public Point2d basepoint = new Point2d(0, 0);

    /// <summary>
    /// A null pic means the raster must be rebuilt on the next DirectDraw; picture is the
    /// display-side image created from it.
    /// </summary>
    PictureWinRGB pic;
    Picture picture;

    public EntityHeightfield(HeightMap h, ColorMap m)
    {
      hf = new HeightMap(h);
      colmap = new ColorMap(m);
      Z = -10;
    }

    /// <summary>
    /// hf stays null here until ReadFromXml assigns it, so DirectDraw returns before building
    /// anything. The default color stops are red at 0, blue at 0.5 and green at 1.
    /// </summary>
    public EntityHeightfield()
    {
      colmap = new ColorMap();
      colmap.Add(0.0, System.Drawing.Color.Red);
      colmap.Add(0.5, System.Drawing.Color.Blue);
      colmap.Add(1.0, System.Drawing.Color.Green);
      Z = -10;
    }

    public EntityHeightfield(EntityHeightfield h)
      : base(h)
    {
      hf = new HeightMap(h.hf);
      basepoint = new Point2d(h.basepoint);
      colmap = new ColorMap(h.colmap);
    }

    public double Width
    {
      get
      {
        return hf.SizeX;
      }
      set
      {
        hf.SizeX = value;
      }
    }

    public double Height
    {
      get
      {
        return hf.SizeY;
      }
      set
      {
        hf.SizeY = value;
      }
    }

    /// <summary>
    /// The box is axis-aligned from the base point. For example, a base of (10,5) and a size of 40
    /// x 20 give (10,5) to (50,25).
    /// </summary>
    public override Extents2d Extents
    {
      get
      {
        return new Extents2d(basepoint.x, basepoint.y, basepoint.x + Width, basepoint.y + Height);
      }
    }

    public override void OnDoubleClick(LinkListNode<Entity> self)
    {
      HeightFieldForm d = new HeightFieldForm((self.Data as EntityHeightfield));
      d.ShowDialog();
    }

    public override bool Regenerate(Painter painter)
    {
      if (!base.Regenerate(painter))
        return false;

      return true;
    }

    public override void Uncache()
    {
      pic = null;
    }

    public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode mode, Drawing drw)
    {
      Regenerate(painter);

      if (hf == null)
        return;

      if (pic == null)
      {
        double min = hf.Min;
        // d is the height range, so (h - min) / d maps the lowest sample to 0 and the highest to 1
        // for colmap.Get.
        double d = hf.Max - min;
        pic = new PictureWinRGB(300, 300);

        // These are the grid units per pixel. With a Width of 60, dx is 0.2, so column u samples x
        // = u*0.2 and the last column reads 59.8, not the far edge.
        double dx = Width / pic.Width;
        double dy = Height / pic.Height;

        double y = 0;
        for (int v = 0; v < pic.Height; v++)
        {
          double x = 0;
          for (int u = 0; u < pic.Width; u++)
          {
            Color col = colmap.Get((hf.GetLerp(x, y) - min) / d);
            // The mask clears the alpha byte of the ARGB value and keeps only RGB.
            pic.UnsafeSetPixel(u, v, col.ToArgb() & 0x00FFFFFF);
            x += dx;
          }

          y += dy;
        }

        // The temporary display painter is disposed by the using block once picture has been
        // created.
        using (Painter ptr = CoreAPI.GFX.CreateDisplayPainter())
        {
          picture = ptr.CreatePictureFromSoftPicture(pic.ToSoftPicture());
        }
      }

      SetDirectPainterAttribs(painter, regdata, mode);
      // A selected entity is drawn as its filled extents rectangle rather than as the image.
      if (mode == DirectDrawMode.Selected)
      {
        Extents2d box = Extents;
        GFXPath sil = new GFXPath();
        sil.MoveTo(box.Left, box.Bottom);
        sil.LineTo(box.Right, box.Bottom);
        sil.LineTo(box.Right, box.Top);
        sil.LineTo(box.Left, box.Top);
        sil.CloseSubPath();
        painter.FillPathT(sil);
      }
      else
      {
        // Saving and restoring the attributes keeps the anti-aliasing and transform changes from
        // leaking into later drawing.
        GraphicAttributes ga = painter.Save();
        painter.AntiGrain = true;
        // Pixels are first scaled to drawing units, then moved to the base point, then mapped by
        // the current view. For example, a SizeX of 60 over 300 pixels gives 0.2 units per pixel.
        painter.Transform = Transform2.Stretch(hf.SizeX / pic.Width, hf.SizeY / pic.Height) * Transform2.Translate(basepoint.x, basepoint.y) * painter.Transform;
        painter.DrawPictureT(picture, 0, 0);
        painter.Restore(ga);
      }
    }

    public override void GetGripPoints(List<Grip> grips)
    {
      Extents2d bb = Extents;
      // Grip 0 is the lower-left corner and grip 1 the upper-right. Stretch and SketchStretched
      // test for ID 0 to tell the two apart.
      grips.Add(new Grip(0, bb.Left, bb.Bottom));
      grips.Add(new Grip(1, bb.Right, bb.Top));
    }

    public override void Transform(Matrix2d matrix)
    {
      Uncache();

      // Only the base point and two edge lengths are kept, so the grid stays axis-aligned.
      // Rotating a 40 x 20 grid by 90 degrees moves the base point but leaves the size at 40 x 20.
      Vector2d x = new Vector2d(Width, 0);
      Vector2d y = new Vector2d(0, Height);
      x.Transform(matrix);
      y.Transform(matrix);
      basepoint.Transform(matrix);

      Width = x.Length;
      Height = y.Length;
      pic = null; // force to refresh the picture
    }

    public override Entity Copy()
    {
      return new EntityHeightfield(this);
    }

    public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
    {
      Painter painter = s.GetPainter();
      // When both grips or the lower-left grip are dragged, the whole box is translated; otherwise
      // only the upper-right corner follows the drag.
      if (grips.Count > 1 || grips[0].ID == 0)
      {
        Extents2d point = Extents;
        point.Translate(stretch);
        painter.DrawRectangleT(point.Left, point.Bottom, point.Right, point.Top);
      }
      else
      {
        Extents2d extent1 = Extents;
        painter.DrawRectangleT(extent1.Left, extent1.Bottom, extent1.Right + stretch.x, extent1.Top + stretch.y);
      }
    }

    public override void Stretch(List<Grip> grips, Vector2d stretch)
    {
      if (grips.Count > 1 || grips[0].ID == 0)
      {
        // Moving changes placement only; the samples are untouched.
        basepoint.Translate(stretch);
      }
      else
      {
        // The moved upper-right corner and the old base point are passed as two corners, and the
        // base point and size are read back from that box.
        Extents2d extent = new Extents2d(new Point2d(basepoint.x + Width + stretch.x, basepoint.y + Height + stretch.y), basepoint);
        basepoint = extent.BottomLeft;
        Width = extent.Width;
        Height = extent.Height;
      }
    }

    public List<Pair<Point3d, Vector3d>> Project(Line2d l)
    {
      // In grid-local coordinates the grid starts at the origin, matching how HeightMap is sampled
      // in DirectDraw.
      l.Translate(-basepoint.x, -basepoint.y);

      List<Pair<Point3d, Vector3d>> result = hf.CurveFit3D(hf.Project(l, true));

      // Projected points are moved back to drawing coordinates, as in the point-list overload.
      Matrix3d d = Matrix3d.Translate(basepoint.x, basepoint.y, 0);
      for (int i = 0; i < result.Count; i++)
      {
        result[i].First.Transform(d);
      }

      return result;
    }

    public List<Pair<Point3d, Vector3d>> Project(Poly2d pl, double acc)
    {
      // The polyline is flattened to points within acc and handed to the point-list overload.
      pl = pl.Flatten(acc);
      return Project(pl.ToPoints());
    }

    public List<Pair<Point3d, Vector3d>> Project(List<Point2d> pts)
    {
      for (int i = 0; i < pts.Count; i++)
      {
        pts[i].Translate(-basepoint.x, -basepoint.y);
      }

      List<Pair<Point3d, Vector3d>> result = hf.Project(pts);

      Matrix3d d = Matrix3d.Translate(basepoint.x, basepoint.y, 0);
      for (int i = 0; i < result.Count; i++)
      {
        // Only the points are shifted back; the paired vectors need no change, since a translation
        // does not alter a direction.
        result[i].First.Transform(d);
      }

      return result;
    }

    public override Region2d ToRegion(double tolerance)
    {
      // The region is simply the bounding rectangle.
      return Extents.ToRegion();
    }

    public override void WriteInfo()
    {
      CoreAPI.WriteInfoLine(LTF.HeightMap.ToUpper());
      base.WriteInfo();
      Drawing d = CoreAPI.GetDrawingOrExcept();
      CoreAPI.WriteInfoLine(LTF.Width + ": " + Format.DistToString(d, Width));
      CoreAPI.WriteInfoLine(LTF.Height + ": " + Format.DistToString(d, Height));
      CoreAPI.WriteInfoLine(LTF.Min + ": " + Format.DistToString(d, hf.Min));
      CoreAPI.WriteInfoLine(LTF.Max + ": " + Format.DistToString(d, hf.Max));
      CoreAPI.WriteInfoLine(LTF.Samples + ": " + hf.Width.ToString() + " x " + hf.Height.ToString());
    }

    public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
    {
      base.WriteToXml(wd, ref where);

      wd.WriteReal(where, LFS.ENTITY_HEIGHTFIELD_X, basepoint.x);
      wd.WriteReal(where, LFS.ENTITY_HEIGHTFIELD_Y, basepoint.y);
      wd.WriteReal(where, LFS.ENTITY_HEIGHTFIELD_WIDTH, Width);
      wd.WriteReal(where, LFS.ENTITY_HEIGHTFIELD_HEIGHT, Height);
      // The sample counts are written before the data so that ReadFromXml can size the HeightMap
      // before loading the array.
      wd.WriteInteger(where, LFS.ENTITY_HEIGHTFIELD_NUM_POINTS_X, hf.Width);
      wd.WriteInteger(where, LFS.ENTITY_HEIGHTFIELD_NUM_POINTS_Y, hf.Height);
      wd.WriteRealArray(where, LFS.ENTITY_HEIGHTFIELD_DATA, hf.map);
      wd.WriteInteger(where, LFS.ENTITY_HEIGHTFIELD_COLOSTOP_COUNT, colmap.colors.Count);
      for (int i = 0; i < colmap.colors.Count; i++)
      {
        // Each color stop is stored under a key with its index appended, after the stop count that
        // the reader loops over.
        wd.WriteReal(where, LFS.ENTITY_HEIGHTFIELD_COLOSTOP_KEY + i.ToString(), colmap.colors[i].Key);
        wd.WriteInteger(where, LFS.ENTITY_HEIGHTFIELD_COLOSTOP_VALUE + i.ToString(), ColorUtil.ColorToDORROTRAInt(colmap.colors[i].Value));
      }
    }

    public override void ReadFromXml(DIGReaderData rd, XmlNode where)
    {
      base.ReadFromXml(rd, where);

      basepoint.x = rd.ReadReal(where, LFS.ENTITY_HEIGHTFIELD_X);
      basepoint.y = rd.ReadReal(where, LFS.ENTITY_HEIGHTFIELD_Y);
      double w = rd.ReadReal(where, LFS.ENTITY_HEIGHTFIELD_WIDTH);
      double h = rd.ReadReal(where, LFS.ENTITY_HEIGHTFIELD_HEIGHT);
      int sx = rd.ReadInteger(where, LFS.ENTITY_HEIGHTFIELD_NUM_POINTS_X);
      int sy = rd.ReadInteger(where, LFS.ENTITY_HEIGHTFIELD_NUM_POINTS_Y);
      // The constructor sets the counts and sizes, and the stored array then replaces the map.
      hf = new HeightMap(sx, sy, w, h);
      hf.map = rd.ReadRealArray(where, LFS.ENTITY_HEIGHTFIELD_DATA);
      colmap = new ColorMap();
      int v = rd.ReadInteger(where, LFS.ENTITY_HEIGHTFIELD_COLOSTOP_COUNT);
      for (int i = 0; i < v; i++)
      {
        double offset = rd.ReadReal(where, LFS.ENTITY_HEIGHTFIELD_COLOSTOP_KEY + i.ToString());
        int c = rd.ReadInteger(where, LFS.ENTITY_HEIGHTFIELD_COLOSTOP_VALUE + i.ToString());
        // The same ColorUtil pair converts colors in both directions, so written and read stops
        // match.
        colmap.Add(offset, ColorUtil.DORROTRAIntToColor(c));
      }
    }
  }
}
