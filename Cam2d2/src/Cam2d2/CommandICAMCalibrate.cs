/*
 * Runs an interactive camera calibration. A form loop dispatches on the string its Popup returns:
 * the user can pick calibration points, insert a plain or calibrated snapshot, or save the
 * calibration. PickPoints asks for a grid of XPoints by YPoints image points in row order. It
 * pairs each picked point with a world point spaced DX and DY apart, then stores both grids on the
 * current calibration and saves it. Calibration files live in the shared path under a name built
 * from the camera ID by SuggestedCalibrationFileName, the same names CommandICAMSnap searches and
 * loads. InputCameraCalibrationPoints is the point prompt; it adds an Undo option that PickPoints
 * reads back after each pick.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Turtle;
using System.Drawing;
using CaldeRo;
using System.IO;


namespace Cam2d2
{
    public class CommandICAMCalibrate : IUserCommand
    {
        public void GetCommandInfo(
          out string name,
          out string unique_id,
          ref ShortCutEx shortkey)
        {
            name = LTF.CameraCalibration;
            unique_id = "ced2f961-4d83-4644-9609-3d3f8bc2259c";
        }

        public void Execute()
        {
            // The command stops at once when this check fails; the same string is the SOURCE tag
            // that CommandICAMSnap puts on camera images.
            if (!CoreAPI.clu("d4d95616-498b-43a7-9431-000e06824690"))
                return;
            using (ICAMCalibrateForm icf = new ICAMCalibrateForm())
            {
                // Each pass shows the form again. Picking points or inserting an image comes back
                // here, an empty result or finalizing ends the command, and any other result just
                // shows the form again.
                while (true)
                {
                    switch (icf.Popup())
                    {
                        case "":
                            return;
                        case "b286ab99-33a3-4c82-8b04-eb2115c80496":
                            PickPoints(icf);
                            continue;
                        case "a596a9f7-36d6-4e9a-b6ab-f3acbd6bff25":
                            InsertImage(icf.CurrentCalibration, false);
                            continue;
                        case "2fefa839-4cb7-43dc-88c2-f99c9e87e48d":
                            InsertImage(icf.CurrentCalibration, true);
                            continue;
                        case "86b20b83-83d7-459e-ba0f-047efa3116b6":
                            FinalizeCalibration(icf);
                            return;
                        default:
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the form's current calibration under its suggested file name. Nothing happens when
        /// there is no current calibration, and a failed save is reported in a message box rather
        /// than thrown.
        /// </summary>
        private void FinalizeCalibration(ICAMCalibrateForm icf)
        {
            CameraCalibration currentCalibration = icf.CurrentCalibration;
            if (currentCalibration == null)
                return;
            string calibrationFileName = CommandICAMCalibrate.SuggestedCalibrationFileName(currentCalibration);
            try
            {
                currentCalibration.Save(calibrationFileName);
            }
            catch
            {
                MessageBox.Show("ERR: Saving camera calibration to: " + calibrationFileName);
            }
        }

        public static string SuggestedCalibrationFileName(CameraCalibration calib)
        {
            string id = calib.ID;
            id = id.Replace('/', '_');
            id = id.Replace('\\', '_');
            return Path.Combine(CoreAPI.PathShared, "camera_calibration_" + id + ".txt");
        }

        /// <summary>
        /// Same naming as the overload above, for a bare ID or address; TakeSnapshot uses it to
        /// find the file it loads.
        /// </summary>
        public static string SuggestedCalibrationFileName(string uuid_or_ip)
        {
            uuid_or_ip = uuid_or_ip.Replace('/', '_');
            uuid_or_ip = uuid_or_ip.Replace('\\', '_');
            return Path.Combine(CoreAPI.PathShared, "camera_calibration_" + uuid_or_ip + ".txt");
        }

        /// <summary>
        /// Collects one picked image point per grid node, then writes the world and picked grids to
        /// the calibration and saves it. Both arrays are indexed [column, row]. Cancelling at any
        /// point leaves the calibration untouched.
        /// </summary>
        private void PickPoints(ICAMCalibrateForm icf)
        {
            CameraCalibration currentCalibration = icf.CurrentCalibration;
            int xPoints = currentCalibration.XPoints;
            int yPoints = currentCalibration.YPoints;
            PointF[,] worldPoints = new PointF[xPoints, yPoints];
            PointF[,] mappedPoints = new PointF[xPoints, yPoints];
            // Picked points in order. Besides being drawn as crosses, their count decides which
            // column a row resumes at after an undo.
            List<Point2d> sketchPoints = new List<Point2d>();
            for (int row = 0; row < yPoints; ++row)
            {
                // Normally 0, but after an undo that steps back a row this resumes at the first
                // unfilled column; with 3 columns and 2 points kept, Count % 3 gives column 2.
                int column = sketchPoints.Count % xPoints;
                while (column < xPoints)
                {
                    int columnNumber = column + 1;
                    var p = $"Point: {columnNumber.ToString()},{(row + 1).ToString()} of Points: {xPoints.ToString()} by {yPoints.ToString()}";
                    // World position of this node is column times DX and row times DY; with DX 10
                    // and DY 20, column 2 of row 1 is (20, 20).
                    PointF pointF = new PointF((float)(column * currentCalibration.DX), (float)(row * currentCalibration.DY));
                    InputCameraCalibrationPoints camCalibInput = new InputCameraCalibrationPoints(p);
                    // Redraws a cross at every point picked so far so the user can see progress.
                    camCalibInput.PaintTempGraphicsDelegate += (XORDrawer s) =>
                    {
                        Painter painter = s.GetPainter();
                        painter.Color = 16711680;
                        foreach (DALVEREX.Genamo.Point2d point2d in sketchPoints)
                            painter.DrawMarkT(point2d.x, point2d.y, MarkType.Cross, 8);
                    };
                    DALVEREX.DORROTRA.InputResult inputResult = camCalibInput.Activate();
                    if (inputResult == DALVEREX.DORROTRA.InputResult.Cancel)
                    {
                        CoreAPI.WriteLine("Canceled camera calibration");
                        return;
                    }

                    // A Default result neither stores nor undoes, so the loop asks for the same
                    // point again.
                    if (inputResult != DALVEREX.DORROTRA.InputResult.Default)
                    {
                        // Undo drops the last picked point. With nothing picked yet the column
                        // stays 0 and the first point is asked again.
                        if (camCalibInput.Undo)
                        {
                            if (sketchPoints.Count > 0)
                            {
                                sketchPoints.RemoveAt(sketchPoints.Count - 1);
                                column--;
                            }
                            if (column < 0)   // We move to previous line
                            {
                                // Subtracting two lets the for loop's ++row land on the previous
                                // row. For example, with 3 columns, an undo at the start of row 1
                                // leaves 2 points, row becomes 0, and the column resumes at 2 % 3
                                // = 2.
                                row -= 2;
                                column = xPoints - 1;
                                break;
                            }
                        }
                        else
                        {
                            // Stores the picked point and its world partner in the same grid cell,
                            // then advances; filling the last column breaks out to the next row.
                            PointF selectedPoint = this.TPF(camCalibInput.SelectedPoint);
                            mappedPoints[column, row] = selectedPoint;
                            worldPoints[column, row] = pointF;
                            sketchPoints.Add(new DALVEREX.Genamo.Point2d((double)selectedPoint.X, (double)selectedPoint.Y));
                            ++column;
                            if (column >= xPoints)
                                break;
                        }
                    }
                }
            }
            // Reached only once every cell is filled, so the count printed is the whole grid.
            CoreAPI.WriteLine("Collected " + (xPoints * yPoints).ToString() + " Points");
            icf.CurrentCalibration.WorldPoints = worldPoints;
            icf.CurrentCalibration.MappedPoints = mappedPoints;
            icf.CurrentCalibration.HaveValidPoints = true;
            // Saves at once under the suggested name, apart from FinalizeCalibration.
            icf.CurrentCalibration.Save(CommandICAMCalibrate.SuggestedCalibrationFileName(icf.CurrentCalibration));
        }

        /// <summary>
        /// Replaces any earlier camera image with a fresh snapshot at the origin with zero
        /// thickness, raw or calibrated according to do_calibrate, then zooms to it. A null node
        /// from TakeSnapshot leaves the view unchanged.
        /// </summary>
        private void InsertImage(CameraCalibration caliber, bool do_calibrate)
        {
            CommandICAMSnap.RemoveOldCameraImages(CoreAPI.CurrentDrawing);
            LinkListNode<DALVEREX.DORROTRA.Entity> linkListNode = CommandICAMSnap.TakeSnapshot(caliber.ID, Point2d.Origo, 0.0, do_calibrate);
            if (linkListNode == null)
                return;
            Extents2d extents = linkListNode.Data.Extents;
            // Offset is given a tenth of the image width, for example 20 for a 200 wide image,
            // before zooming to these extents.
            extents.Offset(extents.Width * 0.1);
            DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, extents);
        }

        /// <summary>
        /// Interactive check of CameraCalibration.UVMapQuad. As the cursor moves over a 100 by 100
        /// square, its position as fractions is mapped into a fixed four corner quad and marked
        /// with a star.
        /// </summary>
        private void TestMap()
        {
            Extents2d ext = new Extents2d(0.0, 0.0, 100.0, 100.0);
            Point2d lowLeft = new Point2d(300.0, 300.0);
            Point2d lowRight = new Point2d(500.0, 200.0);
            Point2d topRight = new Point2d(400.0, 500.0);
            Point2d topLeft = new Point2d(200.0, 450.0);
            Point2d result;
            CoreAPI.GetPoint(out result, null, "input move point", new PaintDelegate((XORDrawer s) =>
            {
                Painter painter = s.GetPainter();
                s.DrawWorldPoly(ext.ToPoly());
                s.DrawWorldLine(lowLeft, lowRight);
                s.DrawWorldLine(lowRight, topRight);
                s.DrawWorldLine(topRight, topLeft);
                s.DrawWorldLine(topLeft, lowLeft);
                // Fractions of the square; a tracking point of (50, 25) gives 0.5 and 0.25.
                double widthPercent = s.TrackingPoint.x / 100.0;
                double heightPercent = s.TrackingPoint.y / 100.0;
                PointF pointF = CameraCalibration.UVMapQuad((float)widthPercent, (float)heightPercent, this.TPF(lowLeft), this.TPF(lowRight), this.TPF(topLeft), this.TPF(topRight));
                painter.Color = 16711680;
                painter.DrawMarkT((double)pointF.X, (double)pointF.Y, MarkType.Star, 5);
            }), null, GetPointFlags.SetLastPoint);
        }

        /// <summary>
        /// Narrows a Point2d to the single precision PointF used by the calibration code.
        /// </summary>
        private PointF TPF(DALVEREX.Genamo.Point2d pt)
        {
            return new PointF((float)pt.X, (float)pt.Y);
        }

        /// <summary>
        /// Point prompt for one calibration node with an extra Undo option; each node gets a new
        /// instance, so Undo starts false for every pick.
        /// </summary>
        public class InputCameraCalibrationPoints : InputPoint
        {
            private string prompt;
            public bool Undo;

            public InputCameraCalibrationPoints(string prompt)
              : base(null, GetPointFlags.None, null)
            {
                this.prompt = MakePrompt(prompt, null);
            }

            public override void GetCmdOptions(List<CmdOption> res)
            {
                res.Add(new CmdOption(LTF.Undo, LTF.Undo, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx("717a23a8-78ea-44c5-aa65-eaa58078b81d")));
                base.GetCmdOptions(res);
            }

            public override void OnActivate(bool active)
            {
                if (active)
                    DALVEREX.DORROTRA.CoreAPI.EchoLine(this.prompt);
                base.OnActivate(active);
            }

            /// <summary>
            /// Choosing Undo ends the input with OK and the flag set, which PickPoints checks
            /// before it reads SelectedPoint.
            /// </summary>
            public override void OnCmdOption(CmdOption opt)
            {
                if (opt.ID == LTF.Undo)
                {
                    this.Undo = true;
                    this.InputResult = InputResult.OK;
                }
                else
                    base.OnCmdOption(opt);
            }
        }
    }
}
