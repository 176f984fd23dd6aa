/*
 * Align command: the user picks a plane, and the whole model is transformed so that plane lands on
 * the XY plane through the model extents' centre with its normal pointing down. The grid is shown
 * during the pick and restored to its earlier state in finally, and any exception is swallowed.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2 {
    class CommandAlign {
        [Command("Align")]
        public static void Align() {

            BevAPI.SetCommand(LTF.Align);

            bool grid = BevAPI.MainForm.VisibleGrid;
            try {
                BevAPI.ShowGrid(true);

                Plane p1 = BevAPI.SelectPlane(false);
                Vector3D camDirep1 = new Vector3D(BevAPI.GetCamPos(BevAPI.Viewport.currentMousePos), p1.Origin);
                camDirep1.Normalize();
                Vector3D normp11 = (Vector3D)p1.AxisZ.Clone();
                normp11.Normalize();
                double dotp1 = Vector3D.Dot(camDirep1, normp11);
                // dotp1 > 0 means the plane normal points away from the camera, so it is flipped
                // to face the viewer; the target normal is flipped to match.
                if(dotp1 > 0) {
                    p1.AxisZ.Negate();
                }

                Plane target = new Plane(Plane.XY.PointAt(BevAPI.ModelExtents.Center), new Vector3D(0, 0, 1));
                if(dotp1 > 0) {
                    target.AxisZ.Negate();
                }

                // project onto plane.  Be careful, z could get lost, so try doing this in closest neg or pos
                p1.Origin = p1.PointAt(p1.Project(BevAPI.ModelExtents.Center));

                Transformation tr = new Align3D(p1, target);
                Vector3D norm = (Vector3D)p1.AxisZ.Clone();
                norm.TransformBy(tr);
                // If the aligned normal still points up, a half turn about the Y axis through the
                // target origin turns it downward.
                if(norm.Z > 0) {
                    Transformation tr2 = new Transformation();
                    tr2.Rotation(Math.PI, Vector3D.AxisY, target.Origin);
                    tr = tr2 * tr;
                }

                BevAPI.TransformAll(tr);
            }
            catch {
            }
            finally {
                BevAPI.ShowGrid(grid);
            }
        }
    }
}
