/*
 * Lets the user orient a tool model about a fixed pivot point in the 3D viewport and returns the
 * chosen direction. Setup builds the tool block from the current tool's entities, gathers their
 * solid triangles for collision checks against the scene, and places the model along the start
 * direction. Mouse handlers grab a point on the tool, then turn it on a sphere or a guide plane,
 * or slide it along its axis, according to DragMode. The options snap it to fixed directions.
 * Every placement goes through PlaceTool, which rebuilds the transform, tests collision and tilt,
 * recolours the model and updates the info text; Accept or a picked point stores ResDir and
 * ResLine and ends the event.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Graphics;
using System.Windows.Forms;
using System.Drawing;
using devDept.Eyeshot.Translators;
using DALVEREX;
using Cam2d2.Sim3d2;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using vi = ad.ajm;
using ad;
using Point = System.Drawing.Point;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Interactive event holding the pivot, the tool block reference and the drag state that the
    /// mouse handlers and PlaceTool share.
    /// </summary>
    class PositionTool : Event3d5x
    {
        /// <summary>
        /// Block whose entities form the tool model; its last entity is coloured by tilt alone, the
        /// others by tilt or collision.
        /// </summary>
        Block ToolBlock = null;
        SimBlockRef Tool;

        /// <summary>
        /// Pivot the tool turns about; every placement transform ends with a move to it, and
        /// ResLine starts here.
        /// </summary>
        Point3D pos = null;
        /// <summary>
        /// Grab point set in OnMouseDown: on the tool surface, on the guide plane, or on the
        /// closest segment for axial slides, depending on DragMode.
        /// </summary>
        Point3D hit = null;
        Point3D spherehit = null;

        /// <summary>
        /// Start direction, reused by the reset option.
        /// </summary>
        Vector3D dir = null;

        CollisionDetection Collision;

        /// <summary>
        /// Tool triangles in model space, filled by CreateTool and shared with Collision and
        /// HitTool.
        /// </summary>
        List<Triangle3d> triangles = new List<Triangle3d>();

        /// <summary>
        /// The resolve option is enabled only while the current placement collides.
        /// </summary>
        EventOption resolve = new EventOption(vi.vye(),
            vi.vyf(),
            new ShortKey(Keys.X));
        EventOption side = new EventOption(vi.vyg(),
            vi.vyh(),
            new ShortKey(Keys.S));
        EventOption forward = new EventOption(vi.vyi(),
            vi.msa(),
            new ShortKey(Keys.F));
        EventOption free = new EventOption(vi.vyj(),
            vi.vyk(),
            new ShortKey(Keys.A));

        EventOption normal = new EventOption(vi.qll(),
            vi.nlq(),
            new ShortKey(Keys.N));

        EventOption reset = new EventOption(vi.vyl(),
            vi.nbo(),
            new ShortKey(Keys.R));

        EventOption straight = new EventOption(vi.vsv(),
            vi.niz(),
            new ShortKey(Keys.T));

        EventOption point = new EventOption(vi.lqh(),
            vi.mzj(),
            new ShortKey(Keys.P));

        EventOption standoff = new EventOption(vi.goo(),
            vi.grf(),
            new ShortKey(Keys.O));

        /// <summary>
        /// botpoint is the only direction option offered for CuttingType.Normal.
        /// </summary>
        EventOption botpoint = new EventOption(vi.vym(),
            vi.mzj(),
            new ShortKey(Keys.P));

        bool tracking = false;
        /// <summary>
        /// Distance from pos to the grab point, used as the sphere radius for free dragging.
        /// </summary>
        double radius;
        /// <summary>
        /// Head tilt limit in degrees; every comparison allows 0.001 extra.
        /// </summary>
        double maxtilt;
        /// <summary>
        /// Transform of the current placement; HitTool uses its inverse to bring the camera ray
        /// into model space.
        /// </summary>
        Matrix3d current;
        /// <summary>
        /// Current direction from the tool toward pos: (0,0,-1) is upright with tilt 0.
        /// </summary>
        public Vector3D currentv;
        /// <summary>
        /// Direction saved at mouse down; each drag step rotates this saved copy rather than the
        /// latest direction.
        /// </summary>
        Vector3D hitv;

        string tilttext = vi.dkb();

        public double CurrentTilt;

        /// <summary>
        /// Only Accept, point and botpoint assign this, so after a cancel it keeps whatever it held
        /// before.
        /// </summary>
        public Vector3D ResDir;
        public Point3D BottomPos;

        public Line ResLine;

        /// <summary>
        /// When null, the free, side and forward options are not added, so modes 1 and 2 can't be
        /// chosen.
        /// </summary>
        Vector3D cutdir = null;

        /// <summary>
        /// 0 free sphere drag (Ctrl slides along the axis), 1 side plane, 2 forward plane, 3 slide
        /// along the axis.
        /// </summary>
        int DragMode = 0; 

        /// <summary>
        /// Guide plane for modes 1 and 2, set by UpdateDragMode from currentv and cutdir.
        /// </summary>
        Plane cplane;

        /// <summary>
        /// Receives each new direction from PlaceTool, drag previews included.
        /// </summary>
        Action<Vector3D> Callback;

        /// <summary>
        /// Accumulated shift along the tool's model Z axis; OnMouseUp adds each drag to it and
        /// reset clears it.
        /// </summary>
        public double ExtraOffset;

        /// <summary>
        /// Curve that the botpoint option picks on.
        /// </summary>
        CompositeCurve bc;

        public PositionTool(string Caption, Point3D pos, Vector3D dir, Point3D toolpos, List<Triangle3d> alltriangles = null, Vector3D cutdir = null, Action<Vector3D> Callback = null, double extraoffset = 0, CuttingType ct = CuttingType.Dynamic, CompositeCurve bc = null) : base(Caption)
        {
            this.Callback = Callback;

            ExtraOffset = extraoffset;

            this.bc = bc;

            Setup(pos, dir, toolpos, alltriangles, cutdir, ct);
        }

        /// <summary>
        /// The option set depends on ct. CreateTool fills triangles before Collision is built, and
        /// pos, dir and Collision are all set before PlaceTool, which uses them. The initial offset
        /// is the pos-to-toolpos distance, so the model starts that far from the pivot.
        /// </summary>
        void Setup(Point3D pos, Vector3D dir, Point3D toolpos, List<Triangle3d> alltriangles, Vector3D cutdir, CuttingType ct)
        {
            this.cutdir = cutdir;

            AddOption(Accept);
            if (ct == CuttingType.Normal)
            {
                AddOption(botpoint);
                DragMode = 3;
            }
            else
            {
                AddOption(resolve);
                AddOption(reset);
                AddOption(normal);
                AddOption(straight);
                AddOption(point);
                if (cutdir != null)
                {
                    AddOption(free);
                    AddOption(side);
                    AddOption(forward);
                }
            }

            AddOption(standoff);

            // Starts disabled; PlaceTool enables it when the placement collides.
            resolve.Enabled = false;

            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            maxtilt = mac.HeadMaxTilt;

            ToolBlock = new Block(vi.vyn());
            BevAPI.Viewport.Blocks.AddOrReplace(ToolBlock);
            // The reference uses the block's name, so it draws whatever CreateTool puts into
            // ToolBlock.
            Tool = new SimBlockRef(new devDept.Geometry.Transformation(1), vi.vyn());
            CreateTool(pos.DistanceTo(toolpos));

            // Without given triangles, the scene triangles from BevAPI act as obstacles.
            if (alltriangles == null)
            {
                Collision = new CollisionDetection(BevAPI.GetTriangles(null, true), triangles);
            }
            else
            {
                Collision = new CollisionDetection(alltriangles, triangles);
            }

            this.pos = pos;
            this.dir = dir;

            Tool.Visible = true;
            PlaceTool(dir);
            vp.Refresh();
        }

        protected override void Startup()
        {
        }



        /// <summary>
        /// Each direction change goes through PlaceTool and then UpdateDragMode, so the guide
        /// circle follows the new direction.
        /// </summary>
        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            try
            {
                if (o == resolve)
                {
                    FreeCollision();
                    UpdateDragMode();
                }
                else if (o == Accept)
                {
                    ResDir = currentv;
                    // ResLine runs from pos one direction length along ResDir.
                    ResLine = new Line(pos, pos + ResDir);
                    End();
                }
                else if (o == standoff)
                {
                    DragMode = 3;
                    UpdateDragMode();
                }
                else if (o == side)
                {
                    DragMode = 1;
                    UpdateDragMode();
                }
                else if (o == forward)
                {
                    DragMode = 2;
                    UpdateDragMode();
                }
                else if (o == free)
                {
                    DragMode = 0;
                    UpdateDragMode();
                }
                else if (o == normal)
                {
                    Point3D normpos;
                    Vector3D normdir;
                    EventOption SelectedOption;
                    Surface s = BevAPI.SelectSurface(LTF.SelectSurface, out SelectedOption, null, out normpos, out normdir);
                    if(s != null)
                    {
                        double u;
                        double v;
                        // The normal is taken at the surface point closest to pos, not at the
                        // clicked point; the tool is then aimed against that normal. With no
                        // surface chosen, only the guide is refreshed.
                        s.ClosestPointTo(pos, out u, out v);
                        Vector3D n = s.Normal(u, v);
                        Vector3D newtooldir = (Vector3D)n.Clone();
                        newtooldir.Negate();
                        PlaceTool(newtooldir);
                    }
                    UpdateDragMode();
                }
                else if (o == reset)
                {
                    // Clears the accumulated axial shift and restores the start direction.
                    ExtraOffset = 0;

                    PlaceTool(this.dir);
                    UpdateDragMode();
                }
                else if (o == straight)
                {
                    // Straight down, which gives tilt 0.
                    PlaceTool(new Vector3D(0, 0, -1));
                    UpdateDragMode();
                }
                else if (o == point)
                {
                    Point3D p = BevAPI.GetPoint(LTF.SpecifyPoint, pos, null,  GetPointAccept.None, true, vi.dkb());
                    // Aims the tool from pos toward the picked point, then finishes like Accept.
                    PlaceTool(new Vector3D(pos, p));
                    UpdateDragMode();

                    ResDir = currentv;
                    ResLine = new Line(pos, pos + ResDir);
                    End();
                }
                else if (o == botpoint)
                {
                    // Offered during the curve pick; choosing it replaces the pick with the point
                    // of bc closest to pos.
                    EventOption closest = new EventOption(vi.vrv(), LTF.Closest, new ShortKey(Keys.Return));

                    // DrawFunc previews the tool toward the point under the cursor while picking.
                    Point3D p = BevAPI.GetPointOnCurve(LTF.SpecifyPoint, pos, null, DrawFunc, out EventOption ResultOption, out int res, BevAPI.ConvertToList(new EventOption[] { closest }), bc);
                    if (ResultOption == closest)
                    {
                        bc.ClosestPointTo(pos, out double u);
                        p = bc.PointAt(u);
                    }

                    // BottomPos keeps the curve point, and the new direction runs from pos to it.
                    BottomPos = p;
                    PlaceTool(new Vector3D(pos, p));
                    UpdateDragMode();

                    ResDir = currentv;
                    ResLine = new Line(pos, pos + ResDir);
                    End();
                }
            }
            catch { }
        }

        /// <summary>
        /// Live preview for the curve pick: re-aims the tool at the candidate point and marks it
        /// with an 8-pixel yellow circle.
        /// </summary>
        void DrawFunc(Point3D pt)
        {
            PlaceTool(new Vector3D(pos, pt));
            vp.RenderContext.SetColorWireframe(Color.Yellow);
            vp.DrawCircle(vp.WorldToScreen(pt), 8);
            vp.Invalidate();
        }

        /// <summary>
        /// Rebuilds the red guide circle of radius 100 for modes 1 and 2; other modes only remove
        /// the old one. The plane is taken from currentv at call time and stays fixed during a
        /// drag.
        /// </summary>
        void UpdateDragMode()
        {
            if (ccircle != null)
            {
                vp.Entities.Remove(ccircle);
            }

            if (DragMode == 1)
            {
                // This normal lies in the plane of currentv and cutdir and is perpendicular to
                // currentv, so the guide plane holds currentv and currentv×cutdir, and dragging in
                // it tilts the tool across the cut direction.
                Vector3D sidenorm = Vector3D.Cross(Vector3D.Cross(currentv, cutdir), currentv);
                cplane = new Plane(pos, sidenorm);
                ccircle = new Circle(cplane, 100);
                vp.Entities.Add(ccircle, 0, Color.Red);
            }
            else if(DragMode == 2)
            {
                // This normal is perpendicular to both vectors, so the guide plane holds currentv
                // and cutdir, and dragging in it tilts the tool along the cut direction.
                Vector3D sidenorm = Vector3D.Cross(currentv, cutdir);
                cplane = new Plane(pos, sidenorm);
                ccircle = new Circle(cplane, 100);
                vp.Entities.Add(ccircle, 0, Color.Red);
            }

            vp.Invalidate();
        }

        public override void OnCancel()
        {
            // Ends without assigning ResDir or ResLine.
            End();
        }

        /// <summary>
        /// Searches for the clear direction nearest the current one. Each of 2000 points on a unit
        /// sphere around pos gives a direction toward pos. Directions within maxtilt are sorted by
        /// angle to currentv and tested in that order; the first one without collision is placed,
        /// and if none is clear the tool stays as it was.
        /// </summary>
        void FreeCollision()
        {
            List<Point3d> sphere = Calc.PointsOnSphere(new Point3d(pos.X, pos.Y, pos.Z), 1, 2000); 
            List<Vector3D> directions = new List<Vector3D>();
            foreach(Point3d p in sphere)
            {
                // Points from the sample toward pos, matching the tool-to-pivot sense of currentv.
                Vector3D v = new Vector3D(new Point3D(p.x, p.y, p.z), pos);
                v.Normalize();
                // nt equals -v, measured the same way as in PlaceTool; v=(0,0,-1) gives nt=+Z and
                // tilt 0.
                Vector3D nt = new Vector3D(pos + v, pos);
                nt.Normalize();
                if (Vector3D.AngleBetween(Vector3D.AxisZ, nt) * BevAPI.RadToDeg <= maxtilt + 0.001)
                {
                    directions.Add(v);
                }
            }

            Vector3D cv = (Vector3D)currentv.Clone();
            cv.Normalize();

            directions.Sort((Vector3D a, Vector3D b) =>
            {
                double ang1 = Vector3D.AngleBetween(a, cv);
                double ang2 = Vector3D.AngleBetween(b, cv);
                return ang1.CompareTo(ang2);
            });

            foreach (Vector3D v in directions)
            {
                if (!Collision.Collision(GetTransform(v)))
                {
                    PlaceTool(v);

                    vp.Invalidate();
                    vp.Update();

                    return;
                }
            }
        }

        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            // A drag starts only when the camera ray hits the tool model; the grab point's
            // distance to pos becomes the sphere radius.
            hit = HitTool(point);
            if (hit != null)
            {
                hitv = (Vector3D)currentv.Clone();
                radius = pos.DistanceTo(hit);

                tracking = true;

                // Axial slide: hit moves to the closest-segment point between the camera ray and
                // the tool axis, so later moves measure from there.
                if(DragMode == 3 || (DragMode == 0 && CoreAPI.IsControlDown()))
                {
                    Segment3D cr = BevAPI.GetCamRay(point);

                    Segment3D cd = new Segment3D(pos, pos + currentv);
                    Segment3D seg = BevAPI.ClosestSegment(cr, cd);

                    trackoffset = 0;

                    hit = seg.P1;

                    return;
                }
                else if(DragMode > 0)
                {
                    // Modes 1 and 2 measure from where the ray meets the guide plane, not from the
                    // tool surface.
                    Point3D camp = BevAPI.GetCamPos(point);
                    Vector3D cami = BevAPI.CalcDir(point);

                    Segment3D seg = new Segment3D(camp.X, camp.Y, camp.Z, camp.X + cami.X, camp.Y + cami.Y, camp.Z + cami.Z);

                    seg.IntersectWith(cplane, true, out hit);
                }
            }
        }

        /// <summary>
        /// Drag
        /// </summary>
        public override void OnMouseMove(Point point)
        {
            if (tracking == false)
            {
                base.OnMouseMove(point);
                return;
            }

            Point3D tpoint = null;

            // trackoffset is the distance from the grab point, negated when the new point projects
            // further along currentv. For example, ExtraOffset 5 and a drag 3 units against
            // currentv give trackoffset 3, so the transform uses 8 until OnMouseUp commits it.
            if (DragMode == 3 || (DragMode == 0 && CoreAPI.IsControlDown()))
            {
                Segment3D cr = BevAPI.GetCamRay(point);

                Segment3D cd = new Segment3D(pos, pos + currentv);
                Segment3D seg = BevAPI.ClosestSegment(cr, cd);

                trackoffset = hit.DistanceTo(seg.P1);

                double zok = cd.Project(hit);
                if (cd.Project(seg.P1) > zok)
                {
                    trackoffset = -trackoffset;
                }


                // Re-placing with the same direction makes only the new offset take effect.
                PlaceTool(currentv);

                vp.Invalidate(); 
                vp.Update();

                return;
            }
            else if (DragMode == 0)
            {
                // HitSphere never returns null, so free mode always updates.
                tpoint = HitSphere(point);
            }
            else if (DragMode > 0)
            {
                // Null when the ray misses the guide plane, which skips this step.
                tpoint = SnapToSide(point);
            }

            if (tpoint == null)
            {
                return;
            }


            spherehit = tpoint;
            Vector3d v1 = new Vector3d(spherehit.X - pos.X, spherehit.Y - pos.Y, spherehit.Z - pos.Z);
            Vector3d v2 = new Vector3d(hit.X - pos.X, hit.Y - pos.Y, hit.Z - pos.Z);
            // The matrix turns the pointer vector onto the grab vector, and its inverse turns the
            // grab vector onto the pointer. Applying that turn to hitv makes the grabbed point
            // follow the cursor.
            Matrix3d trf = GetTransform(v1, v2);
            Transformation t = BevAPI.Matrix3dToTransformation(trf);
            t.Invert();

            Vector3D vo = (Vector3D)hitv.Clone();
            vo.TransformBy(t);

            PlaceTool(vo);

            vp.Invalidate();
            vp.Update();
        }

        /// <summary>
        /// Returns where the camera ray meets cplane, or null when it doesn't.
        /// </summary>
        private Point3D SnapToSide(Point point)
        {
            Point3D camp = BevAPI.GetCamPos(point);
            Vector3D cami = BevAPI.CalcDir(point);

            Segment3D seg = new Segment3D(camp.X, camp.Y, camp.Z, camp.X + cami.X, camp.Y + cami.Y, camp.Z + cami.Z);
            Point3D prpoint;

            if (seg.IntersectWith(cplane, true, out prpoint))
            {
                return prpoint;
            }

            return null;
        }

        private Point3D HitSphere(Point point)
        {
            Point3D camp = BevAPI.GetCamPos(point);
            Vector3D cami = BevAPI.CalcDir(point);

            Line3d linefos = new Line3d(camp.X, camp.Y, camp.Z, camp.X + cami.X, camp.Y + cami.Y, camp.Z + cami.Z);
            Point3d spheref = new Point3d(pos.X, pos.Y, pos.Z);

            // When the ray misses the sphere, the point on the ray's line nearest pos is used, so
            // dragging continues past the sphere's outline.
            Point3d closestref = linefos.ClosestPointInfinite(spheref);

            if (Intersect3d.LineSphereParametric(linefos, spheref, radius, out double x))  // azaz ha a vonal belemetszi a bövégömböt akkor arra vetítünk 
            {
                closestref = linefos.Eval(x);
            }

            return new Point3D(closestref.x, closestref.y, closestref.z);
        }

        /// <summary>
        /// Brings the camera ray into model space with current.Inverse, so it can be tested against
        /// the untransformed triangles. The nearest hit with a positive parameter is carried back
        /// to world space with current; null when nothing is hit.
        /// </summary>
        private Point3D HitTool(Point point)
        {
            Point3D camp = BevAPI.GetCamPos(point);
            Vector3D cami = BevAPI.CalcDir(point);

            Line3d linefos = new Line3d(camp.X, camp.Y, camp.Z, camp.X + cami.X, camp.Y + cami.Y, camp.Z + cami.Z);
            linefos.Transform(current.Inverse);

            double mindist = double.MaxValue;
            foreach (Triangle3d t in triangles)
            {
                double x;
                if (Intersect3d.TriangleLineParametric(t, linefos, out x))
                {
                    if (x > 0)
                    {
                        if (x < mindist)
                        {
                            mindist = x;
                        }
                    }
                }
            }

            if (mindist < double.MaxValue)
            {
                Point3d closestpoint = linefos.Eval(mindist);
                closestpoint.Transform(current);
                return new Point3D(closestpoint.x, closestpoint.y, closestpoint.z);
            }

            return null;
        }

        /// <summary>
        /// Lets outside code set the direction and refreshes the guide with it.
        /// </summary>
        public void Set(Vector3D v)
        {
            PlaceTool(v);
            UpdateDragMode();
        }

        public override void OnMouseUp(Point point)
        {
            // Commits the drag's shift so it stays for later placements.
            ExtraOffset += trackoffset;
            trackoffset = 0;

            tracking = false;
        }

        /// <summary>
        /// Stores a copy of v, builds the transform, tests collision, measures tilt and recolours
        /// the model before regenerating it.
        /// </summary>
        void PlaceTool(Vector3D v)
        {
            currentv = (Vector3D)v.Clone();
            // The callback receives the stored currentv object itself.
            Callback?.Invoke(currentv);
            current = GetTransform(v);
            Tool.Transformation = BevAPI.Matrix3dToTransformation(current);

            Color col = Color.SteelBlue;
            // Tests the tool triangles under the new transform against the obstacles.
            bool collide = Collision.Collision(current);
            EnableOption(resolve, collide);

            // v2 is -v, so tilt is the angle between +Z and the axis pointing away from pos:
            // v=(1,0,-1) gives v2=(-1,0,1) and 45°.
            Vector3D v2 = new Vector3D(pos + v, pos);
            v2.Normalize();
            double tilt = Vector3D.AngleBetween(Vector3D.AxisZ, v2) * BevAPI.RadToDeg;

            CurrentTilt = tilt;

            if (tilt > maxtilt + 0.001)
            {
                // The last block entity shows tilt alone.
                ToolBlock.Entities[ToolBlock.Entities.Count - 1].Color = Color.Red;
            }
            else
            {
                ToolBlock.Entities[ToolBlock.Entities.Count - 1].Color = Color.Blue;
            }

            if (collide || tilt > maxtilt + 0.001)
            {
                col = Color.DarkRed;
            }

            for (int i = 0; i < ToolBlock.Entities.Count - 1; i++)
            {
                ToolBlock.Entities[i].Color = col;
            }

            // Regenerates with tolerance 0.1 and recompiles so the new placement and colours
            // appear.
            Tool.Regen(new RegenParams((0.1), BevAPI.Viewport));
            Tool.Compile(new CompileParams(BevAPI.Viewport));
            SetTiltText(tilt, collide);
        }

        /// <summary>
        /// Builds the tilt text with two decimals plus collision yes or no, shown red when
        /// colliding or over the limit. It is sent only when it differs from the last text, so
        /// moves that keep the same rounded tilt don't resend it.
        /// </summary>
        void SetTiltText(double tiltang, bool colliding)
        {
            string collision = LTF.Collision + vi.dvy();
            collision += colliding ? LTF.Yes : LTF.No;
            Color io = Color.Black;
            if (colliding || tiltang > maxtilt + 0.001)
            {
                io = Color.Red;
            }
            string mit = LTF.Tilt + vi.dvy() + DALVEREX.DORROTRA.Format.RealToString(tiltang, 2, true) + vi.dne() + collision;

            if (mit != tilttext)
            {
                BevAPI.SetInfo(mit, io);
            }

            tilttext = mit;
        }

        /// <summary>
        /// Shift of the current axial drag only; GetTransform adds it to ExtraOffset, and OnMouseUp
        /// folds it in.
        /// </summary>
        double trackoffset = 0;

        /// <summary>
        /// Rotation turning v1 onto v2 about their cross product, then the move to pos; a zero
        /// angle keeps the default matrix. OnMouseMove inverts it and uses it to turn a direction.
        /// </summary>
        Matrix3d GetTransform(Vector3d v1, Vector3d v2)
        {
            double angle = v1.DiffrentialAngle(v2, v1.Cross(v2));
            Matrix3d rot = new Matrix3d();
            if (angle != 0)
            {
                rot = Matrix3d.Rotate(Point3d.Origo, v1.Cross(v2), angle);
            }
            rot *= Matrix3d.Translate(pos.X, pos.Y, pos.Z);
            return rot;
        }

        /// <summary>
        /// Maps the model's -Z axis onto v, adds the axial shift ExtraOffset+trackoffset along
        /// model Z, and pivots at pos; v=(0,0,-1) gives angle 0, leaving only the shift and the
        /// move.
        /// </summary>
        Matrix3d GetTransform(Vector3D v)
        {
            Vector3d v1 = new Vector3d(0, 0, -1);
            Vector3d v2 = new Vector3d(v.X, v.Y, v.Z);
            double angle = v1.DiffrentialAngle(v2, v1.Cross(v2));
            Matrix3d rot = new Matrix3d();
            if (angle != 0)
            {
                rot = Matrix3d.Rotate(Point3d.Origo, v1.Cross(v2), angle);
            }
            rot = Matrix3d.Translate(0, 0, ExtraOffset + trackoffset) * rot * Matrix3d.Translate(pos.X, pos.Y, pos.Z);
            return rot;
        }

        /// <summary>
        /// Lifts each tool entity by offset along Z in model space and collects the mesh triangles
        /// of the solids there, in the space HitTool and Collision expect. The reference stays
        /// hidden until Setup shows it.
        /// </summary>
        void CreateTool(double offset)
        {
            List<Entity> el = BevAPI.GetTool().CreateTool();
            foreach (Entity e in el)
            {
                e.Translate(0, 0, offset);

                if (e is Solid)
                {
                    Mesh mesh = (e as Solid).ConvertToMesh();
                    foreach (IndexTriangle i in mesh.Triangles)
                    {
                        Point3D p1 = mesh.Vertices[i.V1];
                        Point3D p2 = mesh.Vertices[i.V2];
                        Point3D p3 = mesh.Vertices[i.V3];
                        Point3d ip1 = new Point3d(p1.X, p1.Y, p1.Z);
                        Point3d ip2 = new Point3d(p2.X, p2.Y, p2.Z);
                        Point3d ip3 = new Point3d(p3.X, p3.Y, p3.Z);
                        triangles.Add(new Triangle3d(ip1, ip2, ip3));
                    }
                }

                e.ColorMethod = colorMethodType.byEntity;
                e.RegenMode = regenType.CompileOnly;
                ToolBlock.Entities.Add(e);
            }
            Tool.RegenMode = regenType.CompileOnly;
            Tool.Color = Color.SteelBlue;
            Tool.ColorMethod = colorMethodType.byEntity;
            Tool.Visible = false;

            BevAPI.Viewport.Entities.Add(Tool);
        }

        private void SaveTool(BlockReference b, string v)
        {
            BevAPI.Viewport.Entities.ClearSelection();
            b.Selected = true;
            WriteFile dxf = new WriteFile(new WriteFileParams(BevAPI.Viewport.Document, contentType.PlusChanges, serializationType.Binary, true, true, false) { Purge = true }, v);
            BevAPI.Viewport.StartWork(dxf);
        }

        /// <summary>
        /// Removes what the event added to the viewport, namely the guide circle, the tool
        /// reference and its block, and resets the info line.
        /// </summary>
        public override void Cleanup()
        {
            if (ccircle != null)
            {
                vp.Entities.Remove(ccircle);
            }
            BevAPI.SetInfo(vi.dkb(), Color.Black);

            BevAPI.Viewport.Entities.Remove(Tool);
            BevAPI.Viewport.RemoveBlock(vi.vyn());
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Guide circle for modes 1 and 2; null until first created.
        /// </summary>
        Circle ccircle;
    }
}
