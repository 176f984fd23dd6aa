/*
 * Wraps another post processor and passes every processing event on to it, first moving the
 * event's drawing coordinates into the machine table's axes. The constructor copies the drawing,
 * machine, material and options from the wrapped processor. It then builds one fixed matrix from
 * the machine's axis direction. Handlers for events that carry positions, arcs, angles or a
 * cutting side rewrite those fields on the data object in place before forwarding it, so the
 * wrapped processor only sees table coordinates. All other events, raw output lines and the final
 * result go straight through to the wrapped processor.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2.PostProcess
{
    public class PostProcessorSimTrans : PostProcessorAbstract
    {
        /// <summary>
        /// Taking Machine from the wrapped processor means the matrix below follows the same
        /// machine that the wrapped processor writes code for.
        /// </summary>
        public PostProcessorSimTrans(PostProcessorAbstract subProcessor) : base(subProcessor.Drawing,
                                                                                subProcessor.Machine,
                                                                                subProcessor.Material,
                                                                                subProcessor.Options)
        {
            subPost = subProcessor;

            Vector2d xAxis, yAxis;
            // Each case picks which drawing unit vector, and with which sign, becomes the table's
            // X and Y axis.
            switch (Machine.AxisDirection)
            {
                case AxisDirection.XY:
                // The default shares the XY branch, so an axis direction not listed here gives the
                // identity matrix and leaves coordinates unchanged.
                default:
                    xAxis = Vector2d.XAxis;
                    yAxis = Vector2d.YAxis;
                    break;
                case AxisDirection._X_Y:
                    xAxis = -Vector2d.XAxis;
                    yAxis = Vector2d.YAxis;
                    break;
                case AxisDirection.X_Y:
                    xAxis = Vector2d.XAxis;
                    yAxis = -Vector2d.YAxis;
                    break;
                // Negating both axes is a half turn rather than a mirror, so unlike _X_Y or X_Y it
                // leaves OnPiercing's sides alone.
                case AxisDirection._X__Y:
                    xAxis = -Vector2d.XAxis;
                    yAxis = -Vector2d.YAxis;
                    break;
                // Swapping the axes without a sign change has determinant -1: it mirrors, like
                // negating just one axis.
                case AxisDirection.YX:
                    xAxis = Vector2d.YAxis;
                    yAxis = Vector2d.XAxis;
                    break;
                case AxisDirection.Y_X:
                    xAxis = Vector2d.YAxis;
                    yAxis = -Vector2d.XAxis;
                    break;
                case AxisDirection._YX:
                    xAxis = -Vector2d.YAxis;
                    yAxis = Vector2d.XAxis;
                    break;
                case AxisDirection._Y_X:
                    xAxis = -Vector2d.YAxis;
                    yAxis = -Vector2d.XAxis;
                    break;
            }

            // Rows are the new axis vectors with zero translation. For YX, point (3, 5) maps to
            // (5, 3); for _X_Y, (3, 5) maps to (-3, 5); for Y_X, (3, 5) maps to (5, -3).
            tableTransform = new Matrix2d(xAxis.x, yAxis.x, xAxis.y, yAxis.y, 0, 0);
        }

        private List<SimNode> simulatorNodes;
        /// <summary>
        /// The next processor in the chain; each handler forwards its (possibly rewritten) data
        /// object to it.
        /// </summary>
        private PostProcessorAbstract subPost;
        /// <summary>
        /// Set once in the constructor and shared by every handler that moves geometry.
        /// </summary>
        private Matrix2d tableTransform;

        /// <summary>
        /// Bar, mode, feed, quality and similar events carry no coordinates, so they are forwarded
        /// unchanged.
        /// </summary>
        public override void OnChangeBarGram(ProcDataChangeBarGram d)
        {
            if (subPost != null)
                subPost.OnChangeBarGram(d);
        }

        public override void OnArc(ProcDataArc d)
        {
            // The whole arc is transformed, so its start, end and centre move together; the result
            // is stored back on d.
            Arc2d arc = new Arc2d(d.Arc);
            arc.Transform(tableTransform);
            d.Arc = arc;
            // The centre (absolute, relative and the one chosen as I/J) turns with the arc; the
            // matrix has no translation, so each is transformed as a point.
            Point2d abs = new Point2d(d.IAbs, d.JAbs), rel = new Point2d(d.IRel, d.JRel), ij = new Point2d(d.I, d.J);
            abs.Transform(tableTransform); rel.Transform(tableTransform); ij.Transform(tableTransform);
            d.IAbs = abs.x; d.JAbs = abs.y; d.IRel = rel.x; d.JRel = rel.y; d.I = ij.x; d.J = ij.y;

            if (subPost != null)
                subPost.OnArc(d);
        }

        public override void OnBeginPart(ProcDataBeginPart d)
        {
            // The part's box is where its cuts go: in table axes too.
            d.Extents.Transform(tableTransform);

            if (subPost != null)
                subPost.OnBeginPart(d);
        }

        public override void OnChangeMode(ProcDataChangeMode d)
        {
            if (subPost != null)
                subPost.OnChangeMode(d);
        }

        public override void OnChangeTool(ProcDataChangeTool d)
        {
            // The heads are set where the next cut starts: in table axes too.
            Point2d next = new Point2d(d.NextX, d.NextY);
            // NextX and NextY are separate fields, so they go through a Point2d and are written
            // back one by one.
            next.Transform(tableTransform);
            d.NextX = next.x;
            d.NextY = next.y;

            if (subPost != null)
                subPost.OnChangeTool(d);
        }

        public override void OnCutOff(ProcDataCutOff d)
        {
            if (subPost != null)
                subPost.OnCutOff(d);
        }

        public override void OnDrilling(ProcDataDrilling d)
        {
            // The drilling is where the rapid before it went: in table axes too.
            d.Position.Transform(tableTransform);

            if (subPost != null)
                subPost.OnDrilling(d);
        }

        public override void OnFeedMode(ProcDataFeedMode d)
        {
            if (subPost != null)
                subPost.OnFeedMode(d);
        }

        public override void OnFooter(ProcDataFooter d)
        {
            if (subPost != null)
                subPost.OnFooter(d);
        }

        public override void OnHeader(ProcDataHeader d)
        {
            if (subPost != null)
                subPost.OnHeader(d);
        }

        public override void OnInkjetText(ProcDataInkjetText d)
        {
            if (subPost != null)
                subPost.OnInkjetText(d);
        }

        public override void OnLine(ProcDataLine d)
        {
            // The line's end point is transformed in place on d; its start is the previous event's
            // end, which was already moved.
            d.Pos.Transform(tableTransform);

            if (subPost != null)
                subPost.OnLine(d);
        }

        public override void OnMarkOn(ProcDataMarkOn d)
        {
            if (subPost != null)
                subPost.OnMarkOn(d);
        }

        public override void OnMeasure(ProcDataMeasure d)
        {
            if (subPost != null)
                subPost.OnMeasure(d);
        }

        public override void OnPiercing(ProcDataPiercing d)
        {
            // On a mirrored table the cut runs the other way round in table axes (its arcs turn
            // the other way), so the tool's side turns with it: left (1) is right (2).
            if (tableTransform.IsMirroring())
            {
                // Swaps 1 and 2 and keeps 0: (3 - 1) % 3 = 2, (3 - 2) % 3 = 1, (3 - 0) % 3 = 0.
                d.Side = (3 - d.Side) % 3;
                // The kerf value uses the same 1/2 swap, so its side stays matched to the flipped
                // cut direction.
                d.Kerf = (3 - d.Kerf) % 3;
            }

            if (subPost != null)
                subPost.OnPiercing(d);
        }

        public override void OnProcessFinal(ProcDataFinal d)
        {
            if (subPost != null)
                subPost.OnProcessFinal(d);
        }

        public override void OnQuality(ProcDataQuality d)
        {
            if (subPost != null)
                subPost.OnQuality(d);
        }

        public override void OnRapid(ProcDataRapid d)
        {
            // The position goes through a Point2d copy, and both coordinates are written back onto
            // d.Pos field by field.
            Point2d point = new Point2d(d.Pos.x, d.Pos.y);
            point.Transform(tableTransform);
            d.Pos.x = point.x;
            d.Pos.y = point.y;


            if (subPost != null)
                subPost.OnRapid(d);
        }

        public override void OnRewind(ProcDataRewind d)
        {
            if (subPost != null)
                subPost.OnRewind(d);
        }

        public override void OnRotax(ProcDataRotax d)
        {
            if (subPost != null)
                subPost.OnRotax(d);
        }

        public override void OnStartRapid(ProcDataStartRapid d)
        {
            if (subPost != null)
                subPost.OnStartRapid(d);
        }

        public override void OnStop(ProcDataStop d)
        {
            if (subPost != null)
                subPost.OnStop(d);
        }

        public override void OnText(ProcDataText d)
        {
            // The text is where its part is cut, running as it does: in table axes too.
            d.Center.Transform(tableTransform);
            // The angle is turned by way of a unit vector, so the matrix also handles mirroring:
            // under YX a text running along X ends up running along Y.
            Vector2d dir = Vector2d.CreateFromAngle(d.Angle);
            dir.Transform(tableTransform);
            d.Angle = dir.Angle;

            if (subPost != null)
                subPost.OnText(d);
        }

        public override void OnTilt(ProcDataTilt d)
        {
            if (subPost != null)
                subPost.OnTilt(d);
        }

        public override void OnToolDown(ProcDataToolDown d)
        {
            if (subPost != null)
                subPost.OnToolDown(d);
        }

        public override void OnToolUp(ProcDataToolUp d)
        {
            // The tool is lifted where the cut before it ended: in table axes too.
            Point2d at = new Point2d(d.X, d.Y);
            at.Transform(tableTransform);
            d.X = at.x;
            d.Y = at.y;

            if (subPost != null)
                subPost.OnToolUp(d);
        }

        /// <summary>
        /// Raw lines are passed on as written; any coordinates inside them are not moved into table
        /// axes.
        /// </summary>
        public override void OutputLine(string line)
        {
            if (subPost != null)
                subPost.OutputLine(line);
        }

        public override List<string> Result
        {
            get
            {
                // This processor writes no lines of its own, so the result is the wrapped
                // processor's output list.
                return subPost.Result;
            }
        }
    }
}
