/*
 * Lets the user set the rapid-move level of each tool path on a tube, measured as radial distance
 * from the tube axis. At startup the tool paths are gathered from the viewport in machining order,
 * and GetTubeRapid builds one purple preview rapid for each; the regular rapids stay hidden while
 * this event runs. The user can hover over a preview and drag it inward or outward, type one
 * common distance for all paths, or accept the dragged previews. Both choices write DefaultRapidZ
 * back to the tool paths and refresh the rapids. The paths and ents lists are kept index-aligned,
 * so the preview at index i belongs to ents[i].
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Line = devDept.Eyeshot.Entities.Line;
using Line3d = DALVEREX.Genamo.Line3d;
using Point3d = DALVEREX.Genamo.Point3d;
using Vector3d = DALVEREX.Genamo.Vector3d;

#endregion

namespace Cam2d2.Bev5xV2
{
    public class HandleRapidsEventTube : Event3d5x
    {
        /// <summary>
        /// Preview rapids, one per entry of ents at the same index; a preview rebuilt during a drag
        /// replaces its own slot.
        /// </summary>
        private List<devDept.Eyeshot.Entities.LinearPath> paths = new List<devDept.Eyeshot.Entities.LinearPath>();
        /// <summary>
        /// Tool paths in machining order: measure-point paths first, then positioned paths sorted
        /// by Position, then paths with a negative Position.
        /// </summary>
        private List<EntityToolPath> ents = new List<EntityToolPath>();
        /// <summary>
        /// Preview under the mouse, or the one being dragged; null when nothing is hovered.
        /// </summary>
        private LinearPath cur;
        private bool dragging;
        /// <summary>
        /// Radial line from the axis through the grabbed point; drag distances are measured along
        /// it.
        /// </summary>
        private Segment3D dragseg;
        /// <summary>
        /// Last mouse parameter on dragseg, so each move applies only the change since the previous
        /// move.
        /// </summary>
        private double T0;
        /// <summary>
        /// Upper clamp for a dragged distance: the machine Z travel limit minus the height of the
        /// axis start.
        /// </summary>
        private double maxz;
        private RapidsForm frm;

        private EventOption opdist = new EventOption(DALVEREX.DORROTRA.Globs.GetMessage("Set rapids level"), global::DALVEREX.DORROTRA.LTF.SpecifyDistance, new ShortKey(Keys.D), true);
        private double maxdist;
        private double curdist;
        /// <summary>
        /// Maps a block name to the non-slave tool path of that block, so a slave's rotation can be
        /// measured against its master.
        /// </summary>
        private Dictionary<string, EntityToolPath> slavedict = new Dictionary<string, EntityToolPath>();
        private Segment3D seg;

        public HandleRapidsEventTube(string Caption)
            : base(Caption)
        {
            // Hides the normal rapids so only this event's previews are visible; Cleanup and the
            // form-close handler show them again.
            BevAPI.ShowRapids(false);
            AddOption(Accept);
            AddOption(opdist);
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            // Same limit as maxz; it caps the distance the user can type.
            maxdist = mac.ZMaxMovement - Tube5XForm.Axis.StartPoint.Z;
            curdist = maxdist;
            seg = new Segment3D(Tube5XForm.Axis.StartPoint, Tube5XForm.Axis.EndPoint);
        }

        protected override void Startup()
        {
            LoadPaths();
        }

        public override void OnCancel()
        {
            base.OnCancel();
        }

        /// <summary>
        /// Shows the rapids again and ends the event when the form is closed.
        /// </summary>
        private void Frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            BevAPI.ShowRapids(true);
            End();
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            if (o == Accept) //accept
            {
                // The radial distance of vertex 1 is read back as the level; a preview with two or
                // fewer vertices (the first path) starts at its rapid point, so vertex 0 is used
                // instead. This relies on paths and ents having the same indices.
                for (int i = 0; i < ents.Count; i++)
                {
                    double dist = paths[i].Vertices[1].DistanceTo(seg.PointAt(seg.Project(paths[i].Vertices[1])));
                    if (paths[i].Vertices.Length <= 2)
                        dist = paths[i].Vertices[0].DistanceTo(seg.PointAt(seg.Project(paths[i].Vertices[0])));
                    ents[i].DefaultRapidZ = dist;
                }
                BevAPI.UpdateRapids();
                End();
            }
            else if (o == opdist)
            {
                // Floor that makes the common level clear every leadin and leadout by one unit.
                double mindst = CalcMinDist();
                // Asks for a value between 1 and maxdist; on Cancel no tool path is changed and
                // the event keeps running.
                if (DALVEREX.DORROTRA.CoreAPI.GetDoubleDist(ref curdist, global::DALVEREX.DORROTRA.LTF.SpecifyDistance, 1, maxdist, ad.ajm.dkb()) !=
                    DALVEREX.DORROTRA.InputResult.Cancel)
                {
                    if (curdist < mindst) curdist = mindst;
                    for (int i = 0; i < ents.Count; i++)
                    {
                        ents[i].DefaultRapidZ = curdist;
                    }
                    BevAPI.UpdateRapids();
                    End();
                }
            }
        }

        /// <summary>
        /// Returns one unit more than the largest radial distance of any preview's end point
        /// (leadin) or, for previews with more than two vertices, start point (leadout). Example: a
        /// leadin at radius 40 and a leadout at 55 give 56.
        /// </summary>
        private double CalcMinDist()
        {
            double maxdist = 0;
            foreach (LinearPath lp in paths)
            {
                double dist = lp.Vertices[lp.Vertices.Length - 1].DistanceTo(seg.PointAt(seg.Project(lp.Vertices[lp.Vertices.Length - 1])));
                double dist2 = dist;
                if (lp.Vertices.Length > 2)
                    dist2 = lp.Vertices[0].DistanceTo(seg.PointAt(seg.Project(lp.Vertices[0])));

                if (dist2 > maxdist)
                    maxdist = dist2;
                if (dist > maxdist)
                    maxdist = dist;
            }
            return maxdist + 1;
        }

        /// <summary>
        /// For a master path, returns its SixAxisRot unchanged. For a slave, adds the angle around
        /// the axis from the master's leadin direction to the slave's leadin direction. The slave's
        /// master must be in slavedict; otherwise the dictionary indexer throws.
        /// </summary>
        private double GetSixAzisRot(EntityToolPath tp)
        {
            Segment3D seg = new Segment3D(Tube5XForm.Axis.StartPoint, Tube5XForm.Axis.EndPoint);
            double sixrot = tp.Settings.SixAxisRot;
            if (tp.Slave)
            {

                Point3D c0 = seg.PointAt(seg.Project(tp.LeadinPos()));
                Vector3D c1 = new Vector3D(c0, tp.LeadinPos());
                EntityToolPath other = slavedict[tp.GetBlock(null).BlockName];
                Point3D o0 = seg.PointAt(seg.Project(other.LeadinPos()));
                Vector3D o1 = new Vector3D(o0, other.LeadinPos());
                c1.Normalize();
                o1.Normalize();
                Vector3D up = new Vector3D(seg.P0, seg.P1);
                DALVEREX.Genamo.Vector3d c = new Vector3d(c1.X, c1.Y, c1.Z);
                DALVEREX.Genamo.Vector3d o = new Vector3d(o1.X, o1.Y, o1.Z);
                DALVEREX.Genamo.Vector3d u = new Vector3d(up.X, up.Y, up.Z);

                double dif = c.DiffrentialAngle(o, u);
                // Wraps the angle into [0, 2π); for example, -π/2 becomes 3π/2.
                if (dif < 0) dif += 2 * Math.PI;

                sixrot = tp.Settings.SixAxisRot + dif;
            }
            return sixrot;

        }

        /// <summary>
        /// Builds the preview rapid into ents[idx] at radial level z. For the first path it is a
        /// straight drop from the level to the leadin. For later paths it runs from the previous
        /// path's leadout, through a helix between the two level points, to this leadin.
        /// </summary>
        private LinearPath GetTubeRapid(int idx, double z)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Segment3D seg = new Segment3D(Tube5XForm.Axis.StartPoint, Tube5XForm.Axis.EndPoint);
            EntityToolPath tp = ents[idx];

            double sixrot = GetSixAzisRot(tp);

            tp = ents[idx];
            Point3D pos = tp.LeadinPos();
            Vector3D r1 = new Vector3D(seg.PointAt(seg.Project(pos)), pos);
            // Without six-axis mode, the approach direction is world Z turned about the tube axis
            // by the negative of the path's rotation.
            if (tp.Settings.SixAxis == false)
            {
                r1 = new Vector3D(pos, pos + Vector3D.AxisZ);
                Transformation trans = new Transformation();
                trans.Rotation(-sixrot, seg.P0, seg.P1);
                r1.TransformBy(trans);
            }
            else
            {
                // In six-axis mode, the rotation is the tube rotation at the leadin, corrected by
                // ModifyAxisTilt against the head's tilt limit using the direction of the block's
                // first cut.
                r1 = new Vector3D(pos, pos + Vector3D.AxisZ);
                Transformation trans = new Transformation();
                double hrot = PrepCut3d.CalcTubeRot(new Line3d(seg.P0.X, seg.P0.Y, seg.P0.Z, seg.P1.X, seg.P1.Y, seg.P1.Z), new Point3d(pos.X, pos.Y, pos.Z));
                Line cut = tp.GetBlock().mFirstCut;
                Vector3D v0 = new Vector3D(cut.EndPoint, cut.StartPoint);
                v0.Normalize();
                v0.TransformBy(tp.Transformation);
                Vector3D dir = Tube5XForm.Axis.Direction;
                hrot += PrepCut3d.ModifyAxisTilt(new Point3d(seg.P0.X, seg.P0.Y, seg.P0.Z), new Vector3d(dir.X, dir.Y, dir.Z), mac.HeadMaxTilt, new Vector3d(v0.X, v0.Y, v0.Z), hrot, tp.Settings.SixAxisMinimizeTilt);
                trans.Rotation(-hrot, new Point3D(seg.P0.X, seg.P0.Y, seg.P0.Z), new Point3D(seg.P1.X, seg.P1.Y, seg.P1.Z));
                r1.TransformBy(trans);

            }
            r1.Normalize();
            Point3D end = null;
            Vector3D out0 = null;
            // For every path after the first, the leaving direction at the previous path's leadout
            // is built in the same way, using that block's last cut.
            if (idx > 0)
            {
                tp = ents[idx - 1];
                sixrot = GetSixAzisRot(tp);

                end = tp.LeadoutPos();
                out0 = new Vector3D(seg.PointAt(seg.Project(end)), end);

                if (tp.Settings.SixAxis == false)
                {
                    out0 = new Vector3D(end, end + Vector3D.AxisZ);
                    Transformation trans = new Transformation();
                    trans.Rotation(-sixrot, seg.P0, seg.P1);
                    out0.TransformBy(trans);
                }
                else
                {
                    out0 = new Vector3D(end, end + Vector3D.AxisZ);
                    Transformation trans = new Transformation();
                    double hrot = PrepCut3d.CalcTubeRot(new Line3d(seg.P0.X, seg.P0.Y, seg.P0.Z, seg.P1.X, seg.P1.Y, seg.P1.Z), new Point3d(end.X, end.Y, end.Z));
                    Line cut = tp.GetBlock().mLastCut;
                    Vector3D v0 = new Vector3D(cut.EndPoint, cut.StartPoint);
                    v0.Normalize();
                    v0.TransformBy(tp.Transformation);
                    Vector3D dir = Tube5XForm.Axis.Direction;
                    hrot += PrepCut3d.ModifyAxisTilt(new Point3d(seg.P0.X, seg.P0.Y, seg.P0.Z), new Vector3d(dir.X, dir.Y, dir.Z), mac.HeadMaxTilt, new Vector3d(v0.X, v0.Y, v0.Z), hrot, tp.Settings.SixAxisMinimizeTilt);

                    trans.Rotation(-hrot, new Point3D(seg.P0.X, seg.P0.Y, seg.P0.Z), new Point3D(seg.P1.X, seg.P1.Y, seg.P1.Z));
                    out0.TransformBy(trans);

                }
                out0.Normalize();
            }

            List<Point3D> pnts = new List<Point3D>();
            if (end != null)
            {
                Line cyl1 = new Line(end, EntityRapid.CalcRapidCylinderPos(seg, end, out0, z));//outgoing vector
                // The helix is given the previous path's EndC and this path's StartC as its start
                // and end values.
                double startZ = ents[idx - 1].EndC;
                double endZ = ents[idx].StartC;
                LinearPath helix = EntityRapid.CreateHelix(seg, cyl1.StartPoint, cyl1.EndPoint, EntityRapid.CalcRapidCylinderPos(seg, pos, r1, z), pos, startZ, endZ);

                pnts.Add(end);
                foreach (var pn in helix.Vertices)
                    pnts.Add(pn);
                pnts.Add(pos);
            }
            else
            {
                // First path: only the point at level z above the leadin, then the leadin itself.
                pnts.Add(EntityRapid.CalcRapidCylinderPos(seg, pos, r1, z));
                pnts.Add(pos);
            }
            return new LinearPath(pnts);
        }

        /// <summary>
        /// Needs seg to be set, so it runs from Startup after the constructor.
        /// </summary>
        private void LoadPaths()
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            maxz = mac.ZMaxMovement - seg.P0.Z;

            List<EntityToolPath> measr = new List<EntityToolPath>();
            List<EntityToolPath> undef = new List<EntityToolPath>();
            foreach (Entity e in BevAPI.Viewport.Entities)
            {
                if (e is EntityToolPath)
                {
                    EntityToolPath tp = e as EntityToolPath;
                    if (tp.MeasurePoint != null)
                    {
                        measr.Add(tp);
                    }
                    else if (tp.Position >= 0)
                        ents.Add(tp);
                    else
                        undef.Add(tp);
                }
            }
            // Concatenation order: measure-point paths, then positioned paths, then undefined
            // ones, each group keeping its sort.
            measr.Sort((a, b) => a.Position.CompareTo(b.Position));
            ents.Sort((a, b) => a.Position.CompareTo(b.Position));

            ents.AddRange(undef);
            ents.InsertRange(0, measr);

            foreach (EntityToolPath tp in ents)
            {
                // Only non-slave paths are registered; if two masters share a block name, the
                // later one wins.
                if (tp.Slave == false)
                {
                    ToolPathBlock block = tp.GetBlock();
                    slavedict[block.BlockName] = tp;
                }
            }


            for (int i = 0; i < ents.Count; i++)
            {
                EntityToolPath tp = ents[i];
                double dist = tp.DefaultRapidZ;
                // A path with no rapid yet and a negative DefaultRapidZ starts at the machine
                // limit.
                if (tp.Rapid == null && dist < 0)
                {
                    dist = mac.ZMaxMovement - seg.P0.Z;
                }
                paths.Add(GetTubeRapid(i, dist));
            }

            foreach (LinearPath lp in paths)
            {
                // Drawn thick and purple so the previews stand out from the normal geometry.
                lp.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;

                lp.LineWeight = 3;
                BevAPI.Viewport.Add(lp, Color.Purple);
            }
        }

        /// <summary>
        /// Removes the current previews; since dragged previews replace their slots in paths, the
        /// rebuilt ones are removed too.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            foreach (LinearPath lp in paths)
            {
                BevAPI.Viewport.Remove(lp);
            }
            BevAPI.ShowRapids(true);
        }

        public override void DrawOverlayFull(DrawSceneParams myParams)
        {
            // The hovered or dragged preview is drawn in red, with its level shown as text next to
            // the cursor.
            if (cur != null)
            {
                vp.Draw(cur, 4, Color.Red);
                double dist = cur.Vertices[1].DistanceTo(seg.PointAt(seg.Project(cur.Vertices[1])));
                if (cur.Vertices.Length <= 2)
                    dist = cur.Vertices[0].DistanceTo(seg.PointAt(seg.Project(cur.Vertices[0])));
                string diststr = DALVEREX.DORROTRA.Format.DistToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, dist, false);
                var color = BevAPI.IsDarkBackground ? Color.White : Color.Black;
                // The mouse Y is flipped against the viewport height, so the label sits 10 pixels
                // right of the cursor and 10 pixels off it vertically.
                var pos = new Point2D(BevAPI.Viewport.currentMousePos.X + 10, BevAPI.Viewport.Height - BevAPI.Viewport.currentMousePos.Y + 10);
                BevAPI.Viewport.Draw(diststr, pos, color, 8.25f, ContentAlignment.BottomLeft, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Starts a drag only if a preview is hovered: it finds the point on the preview nearest
        /// the mouse ray, drops it onto the axis, and records where the ray meets that radial line.
        /// </summary>
        public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
        {
            if (cur != null)
            {
                dragging = true;
                var ray = BevAPI.GetCamRay(point);
                var startpnt = BevAPI.ClosestSegment(ray, cur).P1;
                Segment3D axis = new Segment3D(Tube5XForm.Axis.StartPoint, Tube5XForm.Axis.EndPoint);
                var nst = axis.PointAt(axis.Project(startpnt));

                dragseg = new Segment3D(nst, startpnt);
                var result = BevAPI.ClosestSegment(ray, dragseg);
                T0 = dragseg.Project(result.P1);

                // Removed from the viewport so that during the drag it is drawn only by the red
                // overlay; OnMouseUp adds the rebuilt preview back.
                vp.Remove(cur);
                vp.Redraw();
            }

        }

        /// <summary>
        /// Adds the last rebuilt preview back in purple; the dragged value is stored only on
        /// Accept.
        /// </summary>
        public override void OnMouseUp(System.Drawing.Point point)
        {
            if (dragging)
            {
                cur.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                cur.LineWeight = 3;
                BevAPI.Viewport.Add(cur, Color.Purple);
                vp.Invalidate();
            }
            dragging = false;
            dragseg = null;
        }

        public override void OnMouseMove(System.Drawing.Point point)
        {
            // Converts the change in parameter into a distance: with dragseg 50 long and T moving
            // from 0.2 to 0.3, the level rises by 5.
            if (dragging && dragseg != null)//we are dragging and have found something
            {
                int idx = paths.IndexOf(cur);
                var ray = BevAPI.GetCamRay(point);
                var pnt = BevAPI.ClosestSegment(ray, dragseg);
                double T1 = dragseg.Project(pnt.P1);
                var dif = T1 - T0;
                T0 = T1;
                double dist = dif * dragseg.Length;

                double olddist = cur.Vertices[1].DistanceTo(seg.PointAt(seg.Project(cur.Vertices[1])));
                if (cur.Vertices.Length <= 2)
                    olddist = cur.Vertices[0].DistanceTo(seg.PointAt(seg.Project(cur.Vertices[0])));

                var newdist = olddist + dist;
                // The new level stays within 0.1 to maxz, and is then raised to at least one unit
                // beyond the farther of the leadin and leadout.
                newdist = DALVEREX.Genamo.Calc.Clamp(newdist, 0.1, maxz);
                double mindist = cur.Vertices[cur.Vertices.Length - 1].DistanceTo(seg.PointAt(seg.Project(cur.Vertices[cur.Vertices.Length - 1])));
                double mindist2 = mindist;
                if (cur.Vertices.Length > 2)
                    mindist2 = cur.Vertices[0].DistanceTo(seg.PointAt(seg.Project(cur.Vertices[0])));
                if (newdist < Math.Max(mindist2, mindist) + 1)
                {
                    newdist = Math.Max(mindist2, mindist) + 1;
                }
                // The preview is rebuilt at the new level and stored in the same slot, keeping
                // paths aligned with ents.
                cur = GetTubeRapid(idx, newdist);
                paths[idx] = cur;
                vp.Redraw();
                return;
            }
            // When not dragging, hovering picks the first of this event's previews under the
            // cursor; other entities are ignored.
            cur = null;
            int[] intersections = vp.GetAllEntitiesUnderMouseCursor(point, true);
            foreach (int idx in intersections)
            {
                EyeshotCollection<Entity> all = vp.Entities;
                Entity item = all[idx];
                if (item is LinearPath)
                {
                    foreach (LinearPath lp in paths)
                    {
                        if (item == lp)
                        {
                            cur = lp;
                            break;
                        }
                    }
                    if (cur != null)
                        break;
                }
            }
            vp.Redraw();
        }

    }
}
