using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DALVEREX.Genamo;
using PSN;

namespace Tests.PSN
{
    /// <summary>
    /// Test device: keeps a copy of every path it is handed, in device space, with identity
    /// default matrix and an A4 clip in points.
    /// </summary>
    class RecordingDevice : Device
    {
        public List<Path> Strokes = new List<Path>();
        public List<Path> Fills = new List<Path>();
        public List<Color> FillColors = new List<Color>();
        public List<string> Messages = new List<string>();
        public int Pages;

        public override void DrawPath(Path path, Color color, double lwt, Matrix2d transform) { Strokes.Add(new Path(path)); }
        public override void FillPath(Path path, Color color, FillMode fillmode) { Fills.Add(new Path(path)); FillColors.Add(color); }
        public override Matrix2d DefaultMatrix { get { return new Matrix2d(); } }
        public override void DefaultClip(out double x1, out double y1, out double x2, out double y2) { x1 = 0; y1 = 0; x2 = 595; y2 = 842; }
        public override void Message(string txt) { Messages.Add(txt); }
        public override void PageDone() { Pages++; }
        public override void Clear() { }
        public override void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis) { }

        /// <summary>
        /// Runs a program on a fresh interpreter with this device; the context is returned for
        /// its operand stack.
        /// </summary>
        public ExecutionContext Run(string program)
        {
            var ctx = new ExecutionContext(new Interpreter(this));
            ctx.DoString(program);
            return ctx;
        }
    }
}
