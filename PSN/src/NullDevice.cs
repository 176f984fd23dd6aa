/*
 * Device that discards all output; it supplies only a default matrix and a fixed clip rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PSN;
using DALVEREX.Genamo;

class NullDevice : Device
{ public override void DrawPath(Path path, Color color, double lwt, Matrix2d transform) {}
  public override void FillPath(Path path, Color color, FillMode fillmode) {}
  /// <summary>
  /// Each read builds a new Matrix2d, so callers never share one instance.
  /// </summary>
  public override Matrix2d DefaultMatrix
             { get { return new Matrix2d(); }}
  /// <summary>
  /// The clip rectangle is fixed, with its lower-left corner at the origin.
  /// </summary>
  public override void DefaultClip(out double x1, out double y1,
                                   out double x2, out double y2) {x1=0; y1=0; x2=595.2755905511812; y2=841.8897637795276; }

  public override void Message(String txt) {}
  public override void PageDone() {}
  public override void Clear() {}
  public override void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis) {}
}
