/*
 * Provides an interactive step for tilting a direction vector about a base point, driven by a
 * companion form and the mouse. Calculate is the geometric core: it turns a tilt angle and a
 * forward angle in degrees into a new vector. While a mode is active, CreatePlane shows a
 * translucent square in one of three planes built from vector, dir and their cross product.
 * OnMouseMove then projects the cursor ray into that plane to move currentPoint, and the overlay
 * draws the result. Startup, Reset and Cleanup size the square from the camera and remove the
 * scene entities this step added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;
using DALVEREX.Genamo;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2 
{
  public class ModifyVector : Event3d5x
  {
    /// <summary>
    /// Companion form, created in Startup; closing it ends this step through Frm_FormClosed.
    /// </summary>
    ModifyVectorForm frm;
    public Point3D basePoint;
    public Point3D currentPoint;
    public Vector3D vector;
    public Vector3D dir;
    public Vector3D ModifiedVector;
    public double Tilt;
    public double Forward;
    Plane CurPlane;
    Plane CurPlane2;
    Quad CurQuad;
    Line CurLine;
    Mesh Arrow;
    /// <summary>
    /// Half the side of the square from CreatePlane, and the length every picked point is scaled
    /// to; Startup and Reset set it.
    /// </summary>
    public double qlength;
    /// <summary>
    /// Cursor hit on CurPlane, rescaled to qlength from basePoint; null when the ray misses or no
    /// plane is active.
    /// </summary>
    Point3D PickedPos;
    /// <summary>
    /// Plane choice passed to CreatePlane: 0 for none, 1 for vector with the cross product, 2 for
    /// dir with the cross product, any other value for vector with dir.
    /// </summary>
    public int mode;

    public ModifyVector(string Caption, Point3D basePoint, Vector3D vector, Vector3D dir)
      : base(Caption)
    {
      this.basePoint = basePoint;
      this.vector = vector;
      this.currentPoint = (Point3D) basePoint.Clone();
      this.dir = dir;
      this.ModifiedVector = (Vector3D) vector.Clone();
    }

    /// <summary>
    /// Returns null when the two rotated planes do not meet in a line. The result has the length of
    /// dir.
    /// </summary>
    public static Vector3D Calculate(Point3D basePoint, Vector3D vector, Vector3D dir, double tilt, double forward)
    {
      // plane1 holds vector and dir × vector and is used for the forward rotation. plane2 holds
      // vector and dir and is used for the tilt rotation.
      Plane plane1 = new Plane(basePoint, basePoint + vector, basePoint + Vector3D.Cross(dir, vector));
      Plane plane2 = new Plane(basePoint, basePoint + vector, basePoint + dir);
      Plane u = (Plane) plane1.Clone();
      Plane plane3 = (Plane) plane2.Clone();
      // Degrees are converted to radians. Each copy turns about the axis lying in it, so the two
      // copies still pass through basePoint.
      plane3.Rotate(-tilt * (Math.PI / 180.0), dir, basePoint);
      u.Rotate(-forward * (Math.PI / 180.0), Vector3D.Cross(dir, vector), basePoint);
      Segment3D line;
      if (Plane.Intersection(u, plane3, out line) != planeIntersectionType.Line)
        return null;
      // The intersection line only fixes a direction, not a sign, so both the plus and minus ends
      // are tried below.
      Vector3D vector3D = new Vector3D(line.P0, line.P1);
      vector3D.Length = dir.Length;
      Point3D plusPoint = basePoint + vector3D;
      Point3D minusPoint = basePoint - vector3D;
      double tilt1;
      double forward1;
      ModifyVector.CalcVals(plane1, plane2, plusPoint, out tilt1, out forward1);
      double tilt2;
      double forward2;
      ModifyVector.CalcVals(plane1, plane2, minusPoint, out tilt2, out forward2);
      // Keeps the candidate whose measured angles are closer to the requested ones by the sum of
      // absolute differences; a tie picks minusPoint.
      return new Vector3D(basePoint, Math.Abs(tilt1 - tilt) + Math.Abs(forward1 - forward) >= Math.Abs(tilt2 - tilt) + Math.Abs(forward2 - forward) ? minusPoint : plusPoint);
    }

    /// <summary>
    /// Measures pt as an angle in the 2D coordinates of p1 for tilt and of p3 for forward, returned
    /// in degrees.
    /// </summary>
    private static void CalcVals(Plane p1, Plane p3, Point3D pt, out double TiltValue, out double ForwardValue)
    {
      Point2D tiltProjected = p1.Project(pt);
      Point2D forwardProjected = p3.Project(pt);
      Point2d tiltPoint = new Point2d(tiltProjected.X, tiltProjected.Y);
      Point2d forwardPoint = new Point2d(forwardProjected.X, forwardProjected.Y);
      TiltValue = Point2d.Origo.Angle(tiltPoint);
      ForwardValue = Point2d.Origo.Angle(forwardPoint);
      // Shifts radians above π down by a full turn, so 350° reads as -10° and matches a signed
      // request.
      if (TiltValue > Math.PI)
        TiltValue -= 2.0 * Math.PI;
      if (ForwardValue > Math.PI)
        ForwardValue -= 2.0 * Math.PI;
      TiltValue = TiltValue * (180.0 / Math.PI);
      ForwardValue = ForwardValue * (180.0 / Math.PI);
    }

    /// <summary>
    /// Draws a thin line from basePoint to the picked position and a thick one to currentPoint,
    /// then a dashed line joining them when both exist.
    /// </summary>
    public override void DrawOverlayFull(DrawSceneParams myParams)
    {
      if (this.PickedPos != null)
      {
        this.vp.RenderContext.EnableThickLines();
        this.vp.RenderContext.SetLineSize(1f, true, false);
        this.vp.RenderContext.SetColorWireframe(Color.Blue, false);
        Line curve = new Line(this.basePoint, this.PickedPos);
        this.vp.Draw(curve, 0.0f, new Color?(), false);
      }
      if (this.currentPoint != null)
      {
        this.vp.RenderContext.SetLineSize(3f, true, false);
        this.vp.RenderContext.EnableThickLines();
        this.vp.RenderContext.SetColorWireframe(Color.Blue, false);
        this.vp.Draw(new Line(this.basePoint, this.currentPoint), 0.0f, new Color?(), false);
      }
      if (!(this.currentPoint != null) || !(this.PickedPos != null))
        return;
      Line dashed = new Line(this.PickedPos, this.currentPoint);
      this.vp.RenderContext.SetLineSize(1f, true, false);
      this.vp.RenderContext.EnableLineStipple(true);
      this.vp.RenderContext.SetLineStipple(1, (ushort) 3855, this.vp.Viewports[0].Camera);
      this.vp.RenderContext.SetColorWireframe(Color.Blue, false);
      this.vp.Draw(dashed, 0.0f, new Color?(), false);
      // Stippling is turned off again so later overlay drawing is not dashed.
      this.vp.RenderContext.EnableLineStipple(false);
    }

    /// <summary>
    /// Does nothing until CreatePlane has set CurPlane.
    /// </summary>
    public override void OnMouseMove(Point point)
    {
      if (this.CurPlane == null)
        return;
      if (!BevAPI.GetCamRay(point).IntersectWith(this.CurPlane, out this.PickedPos))
        this.PickedPos = null;
      if (this.PickedPos != null)
      {
        Vector3D vector3D = new Vector3D(this.basePoint, this.PickedPos);
        vector3D.Length = this.qlength;
        this.PickedPos = this.basePoint + vector3D;
        double u;
        double v;
        // Projecting onto CurPlane2, the copy offset to currentPoint's distance, keeps
        // currentPoint's height above the chosen plane.
        this.CurPlane2.Project(this.PickedPos, out u, out v);
        this.currentPoint = this.CurPlane2.PointAt(u, v);
      }
      // The form refreshes its fields even when the ray missed.
      this.frm.UpdateEdits();
      this.vp.Redraw();
    }

    /// <summary>
    /// A click ends plane picking, keeping the last currentPoint.
    /// </summary>
    public override void OnMouseDown(Point point, MouseEventArgs e)
    {
      this.Clear();
      this.mode = 0;
      BevAPI.Invalidate();
    }

    /// <summary>
    /// Removes only the entities this step added, then drops the plane so mouse moves stop editing.
    /// </summary>
    private void Clear()
    {
      if (this.CurQuad != null)
        this.vp.Entities.Remove(this.CurQuad);
      if (this.CurLine != null)
        this.vp.Entities.Remove(this.CurLine);
      this.CurPlane = null;
      this.CurQuad = null;
      this.CurLine = null;
      this.PickedPos = null;
      this.mode = 0;
    }

    /// <summary>
    /// Always clears first, so only one square is ever shown; m = 0 leaves nothing active.
    /// </summary>
    public void CreatePlane(int m)
    {
      this.Clear();
      this.mode = m;
      if (this.mode == 0)
        return;
      // Square corners in the plane's own 2D coordinates, centred on basePoint with side 2 ×
      // qlength.
      Point2D bottomLeft = new Point2D(-this.qlength, -this.qlength);
      Point2D bottomRight = new Point2D(this.qlength, -this.qlength);
      Point2D topRight = new Point2D(this.qlength, this.qlength);
      Point2D topLeft = new Point2D(-this.qlength, this.qlength);
      Vector3D vector3D = Vector3D.Cross(this.dir, this.vector);
      Point3D dirEnd = this.basePoint + this.dir;
      Point3D vectorEnd = this.basePoint + this.vector;
      Point3D crossEnd = this.basePoint + vector3D;
      if (this.mode == 1)
        this.CurPlane = new Plane(this.basePoint, vectorEnd, crossEnd);
      else if (this.mode == 2)
        this.CurPlane = new Plane(this.basePoint, dirEnd, crossEnd);
      else
        this.CurPlane = new Plane(this.basePoint, vectorEnd, dirEnd);
      // CurPlane2 is CurPlane moved along its normal by currentPoint's distance.
      Vector3D offset = this.CurPlane.AxisZ;
      offset.Length = this.CurPlane.DistanceTo(this.currentPoint);
      this.CurPlane2 = (Plane) this.CurPlane.Clone();
      this.CurPlane2.Translate(offset);
      this.CurQuad = new Quad(this.CurPlane, bottomLeft, bottomRight, topRight, topLeft);
      // Red with alpha 10, so the square stays see-through.
      this.vp.Entities.Add(this.CurQuad, 0, Color.FromArgb(10, Color.Red));
      BevAPI.Invalidate();
    }

    protected override void Startup()
    {
      this.frm = new ModifyVectorForm(this);
      this.frm.Owner = BevAPI.MainForm;
      this.frm.FormClosed += new FormClosedEventHandler(this.Frm_FormClosed);
      this.frm.Show();
      Plane plane = new Plane(this.basePoint, this.vp.ActiveViewport.Camera.ViewNormal);
      // Uses a plane through basePoint facing the camera, so the square keeps a similar on-screen
      // size at any zoom.
      this.qlength = this.vp.GetWorldLength(plane, 100);
      this.qlength *= 0.1;
      base.Startup();
    }

    /// <summary>
    /// Recomputes qlength for the current camera after removing the arrow and any active plane.
    /// </summary>
    public void Reset()
    {
      if (this.Arrow != null)
        this.vp.Entities.Remove(this.Arrow);
      this.Clear();
      Plane plane = new Plane(this.basePoint, this.vp.ActiveViewport.Camera.ViewNormal);
      this.qlength = this.vp.GetWorldLength(plane, 100);
      this.qlength *= 0.1;
    }

    private void Frm_FormClosed(object sender, FormClosedEventArgs e)
    {
      this.End();
    }

    /// <summary>
    /// Closes the form before removing entities; Clear then drops the square and line.
    /// </summary>
    public override void Cleanup()
    {
      this.frm.Close();
      if (this.Arrow != null)
        this.vp.Entities.Remove(this.Arrow);
      this.Clear();
      base.Cleanup();
    }
  }
}
