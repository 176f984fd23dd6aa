using System.Drawing;
using System.Drawing.Drawing2D;
using DALVEREX.Genamo;

namespace PSN;

// This is the interface between the PSN-interpreter and the graphics
// device (any kind of application that can interpret path descriptions,
// ie. a PSVM). It can be a windows application or any other application
// that understands path objects, for example a printer device a cad
// program, a pdf-writer or -reader etc.

// The most important piece of information for devices are the path-objects.
public abstract class Device
{ public abstract void DrawPath(Path path, Color color, double lwt, Matrix2d transform);
  /// <summary>
  /// Filling takes no transform, unlike DrawPath.
  /// </summary>
  public abstract void FillPath(Path path, Color color, FillMode fillmode);
  public    abstract Matrix2d DefaultMatrix { get; }

  /// <summary>
  /// Outputs the corners (x1, y1) and (x2, y2) of the default clip rectangle.
  /// </summary>
  public    abstract void DefaultClip(out double x1, out double y1,
                                    out double x2, out double y2);
  // User generated output
  public abstract void Message(string txt);
  /// <summary>
  /// Marks the end of a page. Clear resets the output.
  /// </summary>
  public abstract void PageDone();
  public abstract void Clear();

  /// <summary>
  /// The image is placed at pos, and xaxis and yaxis give the directions of its edges.
  /// </summary>
  public abstract void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis);

  protected Device() {}
}
