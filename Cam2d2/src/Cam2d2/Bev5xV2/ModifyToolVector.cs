/*
 * Lets the user interactively choose a tool axis direction that pivots about a fixed point: a tool
 * model is drawn as a block reference whose transform rotates the local -Z axis onto the chosen
 * direction and moves the origin to that point. The direction can be set by mouse dragging, by
 * picking a point, by entering angles, or reset to straight down. Each placement recomputes the
 * transform and the tilt from vertical, recolours the tool when the tilt exceeds the machine
 * limit, and updates the info text. Dragging starts only when a mouse press hits the tool's
 * triangles; moves then rotate the grabbed direction over a sphere around the pivot. Accept stores
 * the result in ResDir and ResLine, remove sets Remove, and Cleanup takes the tool and its block
 * out of the viewport.
 */
using Line = devDept.Eyeshot.Entities.Line;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using ScintillaNET;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    internal class ModifyToolVector : Event3d5x
    {
        /// <summary>
        /// Holds the tool entities in local coordinates; the last entity is coloured apart from the
        /// rest by PlaceTool.
        /// </summary>
        private Block ToolBlock;
        private Cam2d2.Sim3d2.SimBlockRef Tool;
        /// <summary>
        /// Pivot point the tool rotates about; GetTransform translates the rotated tool here.
        /// </summary>
        private Point3D pos;
        /// <summary>
        /// Point on the tool surface grabbed at mouse down, in world coordinates.
        /// </summary>
        private Point3D hit;
        private Point3D spherehit;
        private Vector3D dir;
        private bool tracking;
        /// <summary>
        /// Distance from pos to the grab point, fixed for the whole drag so the dragged point stays
        /// on one sphere.
        /// </summary>
        private double radius;
        private double maxtilt;
        /// <summary>
        /// Current local-to-world transform of the tool, used by HitTool to move the pick ray into
        /// local space.
        /// </summary>
        private Matrix3d current;

        public Vector3D currentv;
        /// <summary>
        /// Tool direction at the moment of the grab; each drag step rotates this copy instead of
        /// the latest direction, so rotation does not pile up across mouse moves.
        /// </summary>
        private Vector3D hitv;

        public double CurrentTilt;
        /// <summary>
        /// Triangles of the solid tool parts in local coordinates, the only geometry HitTool can
        /// pick.
        /// </summary>
        private List<Triangle3d> triangles = new List<Triangle3d>();
        public Vector3D ResDir;
        public bool Remove;
        public Point3D BottomPos;
        public Line ResLine;
        private Circle ccircle;
        private double trackoffset;

        private EventOption straight = new EventOption(""+302, "" + 305, new ShortKey(Keys.T), true, true, true);
        private EventOption specify = new EventOption("" + 308, "" + 309, new ShortKey(Keys.S), true, true, true);
        private EventOption point = new EventOption("" + 311, "" + 312, new ShortKey(Keys.P), true, true, true);
        private EventOption remove = new EventOption("" + 341, "" + 342, new ShortKey(Keys.R), true, true, true);
        private string tilttext = "";
    
        /// <summary>
        /// The distance between pos and toolpos becomes the offset of the tool along its local
        /// axis.
        /// </summary>
        public ModifyToolVector(string Caption, Point3D pos, Vector3D dir, Point3D toolpos) : base(Caption)
        {
            Setup(pos, dir, toolpos);
        }

        /// <summary>
        /// Order matters: the block must be registered before the reference to its name is made,
        /// and pos must be set before PlaceTool, because GetTransform translates to pos.
        /// </summary>
        private void Setup(Point3D pos, Vector3D dir, Point3D toolpos)
        {
            AddOption(Accept);
            AddOption(straight);
            AddOption(point);
            AddOption(specify);
            AddOption(remove);
            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            // Compared in degrees against the tilt PlaceTool computes.
            this.maxtilt = mac.HeadMaxTilt;
            ToolBlock = new Block("" + 314);
            BevAPI.Viewport.Blocks.AddOrReplace(ToolBlock);
            Tool = new Sim3d2.SimBlockRef(new Transformation(1), "" + 314);
            CreateTool(pos.DistanceTo(toolpos));
            this.pos = pos;
            this.dir = dir;
            this.Tool.Visible = true;
            PlaceTool(dir);
            vp.Refresh();
        }

        protected override void Startup()
        {
        }



        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            try
            {
                if (o == Accept)
                {
                    // ResDir keeps the length of currentv as it was set, so after a point pick
                    // ResLine runs from pos to the picked point.
                    ResDir = currentv;
                    ResLine = new Line(pos, pos + ResDir);
                    End();
                }
                else if (o == remove)
                {
                    Remove = true;
                    End();
                }
                else if (o == straight)
                {
                    // Straight down gives a tilt of 0 degrees.
                    PlaceTool(new Vector3D(0, 0, -1));
                    UpdateDragMode();
                }
                else if (o == point)
                {
                    Point3D p = BevAPI.GetPoint(LTF.SpecifyPoint, pos);
                    if (p != null)
                    {
                        // Direction runs from the pivot to the picked point.
                        Vector3D v = new Vector3D(pos, p);
                        PlaceTool(v);
                        UpdateDragMode();
                    }
                }
                else if (o == specify)
                {
                    Vector3D v = SpecifyAngleDirVector();
                    if (v != null)
                    {
                        PlaceTool(v);
                        UpdateDragMode();
                    }
                }
            }
            catch
            {
            }
        }

        private Vector3D SpecifyAngleDirVector()
        {
            // A null result means no vector was given, and the tool is left as it is.
            Vector3d fixedvector = AngleDirVectorForm.GetFixedVector();
            if (!(fixedvector != null))
            {
                return null;
            }
            return new Vector3D(fixedvector.x, fixedvector.y, fixedvector.z);
        }

        /// <summary>
        /// Points the tool at pt and marks pt with an 8-pixel yellow circle on screen.
        /// </summary>
        private void DrawFunc(Point3D pt)
        {
            PlaceTool(new Vector3D(pos, pt));
            vp.RenderContext.SetColorWireframe(Color.Yellow, false);
            vp.DrawCircle(vp.WorldToScreen(pt), 8);
            vp.Invalidate();
        }

        private void UpdateDragMode()
        {
            if (ccircle != null)
            {
                vp.Entities.Remove(ccircle);
            }
            vp.Invalidate();
        }

        public override void OnCancel()
        {
            End();
        }

        public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
        {
            // Tracking starts only if the press lands on the tool; otherwise moves fall through to
            // the base handler.
            hit = HitTool(point);
            if (hit != null)
            {
                hitv = (Vector3D)currentv.Clone();
                radius = pos.DistanceTo(hit);
                tracking = true;
            }
        }

        public override void OnMouseMove(System.Drawing.Point point)
        {
            if (!tracking)
            {
                base.OnMouseMove(point);
                return;
            }

            // HitSphere always yields a point, since it falls back to the ray point nearest the
            // pivot.
            Point3D hitp = HitSphere(point);
            if (hitp == null)
            {
                return;
            }

            this.spherehit = hitp;
            // v1 points from the pivot to the current sphere point and v2 to the original grab
            // point; the inverse of the v1-to-v2 rotation carries the grab-time direction along
            // with the cursor.
            Vector3d v1 = new Vector3d(hitp.X - pos.X, hitp.Y - pos.Y, hitp.Z - pos.Z);
            Vector3d v2 = new Vector3d(hit.X - pos.X, hit.Y - pos.Y, hit.Z - pos.Z);

            Transformation t = BevAPI.Matrix3dToTransformation(GetTransform(v1, v2));
            t.Invert();
            Vector3D v = (Vector3D)hitv.Clone();
            v.TransformBy(t);
            PlaceTool(v);

            vp.Invalidate();
            vp.Update();
        }

        private Point3D HitSphere(System.Drawing.Point point)
        {
            Point3D campos = BevAPI.GetCamPos(point);
            Vector3D camdir = BevAPI.CalcDir(point);

            Line3d line = new Line3d(campos.X, campos.Y, campos.Z, campos.X + camdir.X, campos.Y + camdir.Y, campos.Z + camdir.Z);
            Point3d sc = new Point3d(pos.X, pos.Y, pos.Z);
            // Fallback when the ray misses the sphere: the point on the infinite ray nearest the
            // pivot, so dragging beyond the sphere's outline still moves the tool.
            Point3d hs = line.ClosestPointInfinite(sc);
            double u;
            if (Intersect3d.LineSphereParametric(line, sc, radius, out u))
            {
                hs = line.Eval(u);
            }
            return new Point3D(hs.x, hs.y, hs.z);
        }


        private Point3D HitTool(System.Drawing.Point point)
        {
            Point3D campos = BevAPI.GetCamPos(point);
            Vector3D camdir = BevAPI.CalcDir(point);

            Line3d line = new Line3d(campos.X, campos.Y, campos.Z, campos.X + camdir.X, campos.Y + camdir.Y, campos.Z + camdir.Z);
            // The ray is moved into the tool's local frame, because the triangles are stored
            // untransformed.
            line.Transform(current.Inverse);

            double minU = double.MaxValue;
            foreach (Triangle3d t in triangles)
            {
                double u;
                // Only hits ahead of the ray origin (u > 0) count, and the smallest u is the face
                // nearest the camera.
                if (Intersect3d.TriangleLineParametric(t, line, out u) && u > 0 && u < minU)
                {
                    minU = u;
                }
            }
            if (minU < double.MaxValue)
            {
                Point3d ip = line.Eval(minU);
                // The local hit point is mapped back to world coordinates with the same transform.
                ip.Transform(current);
                return new Point3D(ip.x, ip.y, ip.z);
            }
            return null;
        }

        public void Set(Vector3D v)
        {
            PlaceTool(v);
            UpdateDragMode();
        }

        public override void OnMouseUp(System.Drawing.Point point)
        {
            trackoffset = 0;
            tracking = false;
        }

        private void PlaceTool(Vector3D v)
        {
            // The direction is copied so later changes to the caller's vector do not move the
            // tool.
            currentv = (Vector3D)v.Clone();
            current = GetTransform(v);
            Tool.Transformation = BevAPI.Matrix3dToTransformation(current);
            Color color = Color.SteelBlue;
            // sp points from the tool end back to the pivot, which is the opposite of v, so the
            // tilt is measured against +Z. For v = (0,0,-1), sp = (0,0,1) and the tilt is 0; for v
            // = (1,0,-1), sp = (-1,0,1) and the tilt is 45 degrees.
            Vector3D sp = new Vector3D(pos + v, pos);
            sp.Normalize();
            double tiltang = Vector3D.AngleBetween(Vector3D.AxisZ,sp) * BevAPI.RadToDeg;
            CurrentTilt = tiltang;
            // A 0.001 degree tolerance keeps a tilt that sits right on the limit from being
            // flagged. With a 30 degree limit, 30.0005 still counts as allowed.
            if (tiltang > maxtilt + .001)
            {
                // Needs at least one entity in ToolBlock. The last entity turns red or blue by the
                // limit, while all the others turn SteelBlue or DarkRed.
                ToolBlock.Entities[ToolBlock.Entities.Count - 1].Color = Color.Red;
            }
            else
            {
                ToolBlock.Entities[ToolBlock.Entities.Count - 1].Color = Color.Blue;
            }
            if (tiltang > maxtilt + .001)
            {
                color = Color.DarkRed;
            }
            for (int i = 0; i < ToolBlock.Entities.Count-1; i++)
            {
                ToolBlock.Entities[i].Color = color;
            }
            // The block entities are compile-only, so the reference is regenerated and compiled
            // here for the colour and transform changes to show.
            Tool.Regen(new RegenParams(0.1, BevAPI.Viewport));
            Tool.Compile(new CompileParams(BevAPI.Viewport));
            // PlaceTool always reports no collision.
            SetTiltText(tiltang, false);
        }

        private void SetTiltText(double tiltang, bool colliding)
        {
            string s = LTF.Collision + ":  ";
            s += (colliding ? LTF.Yes : LTF.No);
            Color color = Color.Black;
            if (colliding || tiltang > maxtilt + .001)
            {
                color = Color.Red;
            }
            string txt = LTF.Tilt + ":  " + DALVEREX.DORROTRA.Format.RealToString(tiltang, 2, true) + ", " + s;
            // SetInfo is called only when the text changes, so repeated placements at the same
            // tilt do not resend it.
            if (txt != tilttext)
            {
                BevAPI.SetInfo(txt, color);
            }
            tilttext = txt;
        }

        /// <summary>
        /// Rotation from a to b about their cross product, then translation to the pivot; used only
        /// during dragging.
        /// </summary>
        private Matrix3d GetTransform(Vector3d a, Vector3d b)
        {
            double diffangle = a.DiffrentialAngle(b, a.Cross(b));
            Matrix3d m = new Matrix3d();
            if (diffangle != 0)
            {
                m = Matrix3d.Rotate(Point3d.Origo, a.Cross(b), diffangle);
            }

            m *= Matrix3d.Translate(pos.X, pos.Y, pos.Z);
            return m;
        }

        private Matrix3d GetTransform(Vector3D v)
        {
            // The tool is modelled pointing along local -Z, so this rotation turns -Z onto v.
            Vector3d a = new Vector3d(0, 0, -1);
            Vector3d b = new Vector3d(v.X, v.Y, v.Z);
            double diffangle = a.DiffrentialAngle(b, a.Cross(b));
            Matrix3d m = new Matrix3d();
            if (diffangle != 0)
            {
                m = Matrix3d.Rotate(Point3d.Origo, a.Cross(b), diffangle);
            }
            m = Matrix3d.Translate(0, 0, 0) * m * Matrix3d.Translate(pos.X, pos.Y, pos.Z);
            return m;
        }

        private void CreateTool(double offset)
        {
            foreach (Entity entity in BevAPI.GetTool().CreateTool())
            {
                // Each entity is shifted by the pivot-to-tool distance along local Z before its
                // triangles are taken, so the pick triangles line up with the drawn parts.
                entity.Translate(0, 0, offset);
                if (entity is Solid)
                {
                    // Only solids are meshed into pick triangles; other entities are drawn but
                    // cannot be grabbed.
                    Mesh m = (entity as Solid).ConvertToMesh();
                    foreach (IndexTriangle t in m.Triangles)
                    {
                        Point3D p1 = m.Vertices[t.V1];
                        Point3D p2 = m.Vertices[t.V2];
                        Point3D p3 = m.Vertices[t.V3];
                        Point3d pp1 = new Point3d(p1.X, p1.Y, p1.Z);
                        Point3d pp2 = new Point3d(p2.X, p2.Y, p2.Z);
                        Point3d pp3 = new Point3d(p3.X, p3.Y, p3.Z);
                        triangles.Add(new Triangle3d(pp1, pp2, pp3));
                    }
                }
                entity.ColorMethod = colorMethodType.byEntity;
                entity.RegenMode = regenType.CompileOnly;
                ToolBlock.Entities.Add(entity);
            }
            Tool.RegenMode = regenType.CompileOnly;
            Tool.Color = Color.SteelBlue;
            Tool.ColorMethod = colorMethodType.byEntity;
            // Kept hidden until Setup has placed it.
            Tool.Visible = false;
            BevAPI.Viewport.Entities.Add(Tool);
        }

        private void SaveTool(BlockReference b, string v)
        {
            // Only b stays selected, so the selected-only write puts just that reference into file
            // v.
            BevAPI.Viewport.Entities.ClearSelection();
            b.Selected = true;
            var s = new devDept.Eyeshot.Translators.WriteFile(new devDept.Eyeshot.Translators.WriteFileParams(BevAPI.Viewport.Document, devDept.Serialization.contentType.SelectedOnly, devDept.Serialization.serializationType.Wbj, true, true, false) { Purge = true }, v);
            BevAPI.Viewport.StartWork(s);
        }

        public override void Cleanup()
        {
            if (ccircle != null)
            {
                vp.Entities.Remove(ccircle);
            }
            BevAPI.SetInfo("", Color.Black);
            // Removes the reference before the block it names, and clears the tilt text set by
            // SetTiltText.
            BevAPI.Viewport.Entities.Remove(Tool);
            BevAPI.Viewport.RemoveBlock("" + 314);
            BevAPI.Invalidate();
        }
    }
}
