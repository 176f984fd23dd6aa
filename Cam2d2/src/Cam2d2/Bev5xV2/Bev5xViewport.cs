/*
 * Extends the Eyeshot Design control into a viewport that draws its own overlay markers, sends
 * mouse and key input to one static active command object, and keeps an undo history of the model.
 * Entities and blocks added or removed through this class are mirrored in immutable dictionaries.
 * Each undo snapshot keeps references to those dictionaries, so saving a state copies nothing, and
 * "changed since save" is a reference comparison. DrawOverlay runs on each repaint: it calls the
 * marker drawers, then the active command's overlay hooks and the overlay subscribers, then the
 * base overlay. Most helpers project world points with WorldToScreen and size their symbols in
 * pixels, so markers keep the same size at any zoom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Turtle;
using System.Collections.Immutable;

using DALVEREX.Genamo;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Collections;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Nurbs;
using devDept.Eyeshot.Headers;
using devDept.Eyeshot.Translators;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Overlay drawing, input routing and the undo registry share this control's state, so callers
    /// should add and remove model items through the Add and Remove methods here rather than
    /// through Entities or Blocks directly, or the undo and save tracking misses the change.
    /// </summary>
    public class Bev5xViewport : Design
    {

        /// <summary>
        /// Screen position of the last right-button press; OnMouseUp compares the release point
        /// with it to tell a click from a drag.
        /// </summary>
        private Point rightMousePos = new Point();
        /// <summary>
        /// Updated on every mouse move before the base handler runs; DrawOverlay draws the
        /// crosshair cursor at this position.
        /// </summary>
        public Point currentMousePos = new Point();
        /// <summary>
        /// Replaced in the constructor by the fully transparent cursor built in CreateVoidCursor.
        /// </summary>
        public Cursor voidcursor = Cursors.Default;
        /// <summary>
        /// Length in pixels of each crosshair arm measured from the mouse point, so the value 30
        /// draws 60-pixel lines.
        /// </summary>
        public int CursorAxis = 30;
        public bool CursorShowPickBox = true;
        /// <summary>
        /// Drawn as a target marker by DrawZeroPoint; setting it to null hides the marker.
        /// </summary>
        public Point3D ZeroPoint = new Point3D(0, 0, 0);
        public List<DataPoint> DataPoints = new List<DataPoint>();
        /// <summary>
        /// Finger positions drawn as orange circles when Display is on and the list is not empty.
        /// </summary>
        public Fingers Fingers = new Fingers();
        /// <summary>
        /// When not null, DrawOverlay draws labelled X, Y and Z arrows at this plane's origin.
        /// </summary>
        public Plane SketchPlane = null;
        public List<string> filenames = new List<string>();
        /// <summary>
        /// Static, so every viewport instance shares one active command; mouse, key and overlay
        /// calls are sent to it only while it is not null.
        /// </summary>
        public static Event3d5x ActiveEvent = null;

        /// <summary>
        /// Registry of the entities added through this class. It is immutable, so each change
        /// produces a new dictionary, and undo snapshots and the save marker can keep the old one
        /// by reference.
        /// </summary>
        public ImmutableDictionary<Entity, bool> ents = ImmutableDictionary<Entity, bool>.Empty;
        /// <summary>
        /// Maps each block added through this class to the name it was stored under in Blocks;
        /// Remove(Block) reads the name back from here.
        /// </summary>
        public ImmutableDictionary<Block, string> blks = ImmutableDictionary<Block, string>.Empty;
        /// <summary>
        /// Undo history. undoPosition indexes the snapshot that matches the current model, and
        /// entries after it are redo states.
        /// </summary>
        List<UndoSnapshot> undoSnapshots = new List<UndoSnapshot>();

        /// <summary>
        /// The ents and blks references at the last save; NeedSave compares these with the current
        /// ones by reference.
        /// </summary>
        public ImmutableDictionary<Entity, bool> saveents = ImmutableDictionary<Entity, bool>.Empty;
        public ImmutableDictionary<Block, string> saveblks = ImmutableDictionary<Block, string>.Empty;
        /// <summary>
        /// The value -1 means the history is empty; RebuildEnts leaves it at 0 with a single
        /// "start" snapshot.
        /// </summary>
        public int undoPosition = -1;

        public Point3D ProbePoint = null;
        public double StockDZ = 0;

        public Camera SavedView = null;

        #region CursorThings

        /// <summary>
        /// Win32 cursor creation, used only to build the transparent cursor.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr CreateCursor(IntPtr hInst, int xHotSpot, int yHotSpot, int nWidth, int nHeight, byte[] pvANDPlane, byte[] pvXORPlane);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Builds a 32x32 monochrome cursor. Each plane needs 32 * 32 / 8 = 128 bytes. With every
        /// AND bit set and every XOR bit clear, Windows leaves each screen pixel unchanged, so the
        /// system pointer becomes invisible and the drawn crosshair shows alone.
        /// </summary>
        private void CreateVoidCursor()
        {
            IntPtr hInst = GetModuleHandle(null);
            byte[] shapeAND = new byte[128];
            byte[] shapeXOR = new byte[128];
            for (int i = 0; i < 128; i++)
            { shapeAND[i] = 255; shapeXOR[i] = 0; }
            IntPtr hNext = CreateCursor(hInst, 0, 0, 32, 32, shapeAND, shapeXOR);
            voidcursor = new Cursor(hNext);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the custom document, builds the transparent cursor and registers the "^" dash-dot
        /// line type, given as dash, gap, dot, gap lengths.
        /// </summary>
        public Bev5xViewport()
        {
            // Creates eyeshot objects
            base.LoadDocument(new MyDesignDocument());
            CreateVoidCursor();
            LineTypes.Add("^", new float[] { 5, -1.5f, .25f, -1.5f }); // LineType dashdot
        }

        /// <summary>
        /// Paints the back buffer and swaps it in at once, so the overlay updates during mouse
        /// moves without waiting for a queued Invalidate.
        /// </summary>
        public void Redraw()
        {
            PaintBackBuffer();
            SwapBuffers();
        }
        
        /// <summary>
        /// Registers the "^" line type again, as the constructor does, and resets the marker data
        /// this class draws. The undo history and the save marker are not touched here.
        /// </summary>
        public void Clear()
        {
            base.Clear();
            LineTypes.Add("^", new float[] { 5, -1.5f, .25f, -1.5f }); // LineType dashdot
            DataPoints.Clear();
            Fingers.Clear();
            Tube5XForm.Axis = null;
        }
        #endregion

        /// <summary>
        /// Raised only when neither the right nor the middle button is held.
        /// </summary>
        public event System.Action<DrawSceneParams> OverlayEvent;
        /// <summary>
        /// Raised on every overlay pass, including while the right or middle button is held.
        /// </summary>
        public event System.Action<DrawSceneParams> OverlayEventFull;

        /// <summary>
        /// Marker order: sketch axes, probe, zero point, data points, tube axis and fingers. The
        /// rest depends on the mouse buttons. While right or middle is held, only the "full"
        /// overlay hooks run and the crosshair is skipped. Otherwise the active command's full and
        /// normal hooks, the crosshair and both events all run. The base overlay is drawn last in
        /// both cases.
        /// </summary>
        protected override void DrawOverlay(DrawSceneParams myParams)
        {
            if (SketchPlane != null)
            {
                DrawSketchArrow(SketchPlane.Origin, SketchPlane.AxisX, Color.FromArgb(211,67,67), BevAPI.LocalizationTable.X);
                DrawSketchArrow(SketchPlane.Origin, SketchPlane.AxisY, Color.FromArgb(67, 134, 255), BevAPI.LocalizationTable.Y);
                DrawSketchArrow(SketchPlane.Origin, SketchPlane.AxisZ, Color.FromArgb(67, 134, 67), BevAPI.LocalizationTable.Z);
            }

            DrawProbePoint();
            DrawZeroPoint();
            DrawDataPoints();

            if(Tube5XForm.Axis != null)
            {
                // Tube axis drawn as a dotted red line two pixels wide, with a 20-pixel X cross at
                // its start point.
                Draw(Tube5XForm.Axis, 2, Color.Red, true);
                DrawCross(WorldToScreen(Tube5XForm.Axis.StartPoint), 20);
            }

            if (Fingers != null && Fingers.Count > 0 && Fingers.Display)
            {
                // Each finger is drawn as a circle at its 3D position, a second circle at the same
                // X and Y on Z = 0, and a line joining the two centres.
                foreach (Point3D pt in Fingers.Positions)
                {
                    Circle fc = new Circle(pt, Fingers.r);
                    Circle fc2 = new Circle(new Point3D(pt.X, pt.Y, 0), Fingers.r);
                    Line link = new Line(fc.Center, fc2.Center);
                    Draw(fc, 0, Color.Orange);
                    Draw(fc2, 0, Color.Orange);
                    Draw(link, 0, Color.Orange);
                }
            }

            // MouseButtons reports the buttons held at paint time; an exact match means a right or
            // middle drag with no other button held.
            if(MouseButtons == MouseButtons.Right || MouseButtons == MouseButtons.Middle)
            {
                if (ActiveEvent != null)
                {
                    ActiveEvent.DrawOverlayFull(myParams);
                }
                OverlayEventFull?.Invoke(myParams);
                base.DrawOverlay(myParams);
            }
            else
            {
                if (ActiveEvent != null)
                {
                    ActiveEvent.DrawOverlayFull(myParams);
                    ActiveEvent.DrawOverlay(myParams);
                }

                DrawCursor(currentMousePos);

                OverlayEventFull?.Invoke(myParams);
                OverlayEvent?.Invoke(myParams);

                base.DrawOverlay(myParams);
            }
        }

        /// <summary>
        /// Skipped when the list is empty or the main form hides data points. The depth/stencil
        /// state and the shader are pushed before the changes and popped afterwards, so later
        /// overlay drawing gets the earlier state back.
        /// </summary>
        private void DrawDataPoints()
        {
            if(DataPoints.Count > 0 && BevAPI.MainForm.VisibleDataPoints)
            {
                RenderContext.PushDepthStencilState();
                RenderContext.PushShader();

                RenderContext.SetState(depthStencilStateType.Default);
                RenderContext.SetShader(shaderType.Wireframe );

                foreach (DataPoint pt in DataPoints)
                {
                    Point3D sp = WorldToScreen(pt);
                    // A 12-pixel red disc with a 6-pixel green disc drawn over it gives a ring.
                    // Both are six-sided fans, and radius = size / 2 (12 gives 6).
                    DrawFilledCircle(sp, 6, 12, Color.Red);
                    DrawFilledCircle(sp, 6, 6, Color.SpringGreen);
                    // The direction arrow keeps a fixed screen length, whatever the length of vec.
                    DrawScreenArrow(pt, pt.vec , Color.Red);
                }

                RenderContext.PopShader();
                RenderContext.PopDepthStencilState();
            }
        }

        /// <summary>
        /// Draws one data point the way DrawDataPoints does, but as a 4-pixel world-space line from
        /// pt to pt + vec, so this arrow's length follows vec and the zoom. A null point draws
        /// nothing.
        /// </summary>
        public void DrawDataPoint(DataPoint pt)
        {
            if (pt == null)
                return;

            RenderContext.PushDepthStencilState();
            RenderContext.PushShader();
            RenderContext.SetState(depthStencilStateType.Default);
            RenderContext.SetShader(shaderType.Wireframe);

            Point3D sp = WorldToScreen(pt);
            DrawFilledCircle(sp, 6, 12, Color.Red);
            DrawFilledCircle(sp, 6, 6, Color.SpringGreen);
            Draw(new Line(pt, pt + pt.vec), 4, Color.Red);

            RenderContext.PopShader();
            RenderContext.PopDepthStencilState();
        }

        /// <summary>
        /// Target marker at ZeroPoint: a 20-pixel circle outline plus two filled quarter discs,
        /// from 0 to π/2 and from π to 3π/2, 10 steps each. The filled arcs use the wireframe
        /// colour set just before, white on a dark background and black otherwise. DesignMode skips
        /// this in the forms designer.
        /// </summary>
        private void DrawZeroPoint()
        {
            if (DesignMode == false && ZeroPoint != null && BevAPI.MainForm.VisibleZeroPoint)
            {
                RenderContext.PushDepthStencilState();
                RenderContext.PushShader();

                RenderContext.SetState(depthStencilStateType.Default);
                RenderContext.SetShader(shaderType.Wireframe);

                if (BevAPI.IsDarkBackground)
                {
                    RenderContext.SetColorWireframe(Color.White , false);
                    RenderContext.SetLineSize(1, true, false);
                }
                else
                {
                    RenderContext.SetColorWireframe(Color.Black, false);
                    RenderContext.SetLineSize(1, true, false);
                }

                DrawCircle(WorldToScreen(ZeroPoint), 20);
                DrawFilledArc(WorldToScreen(ZeroPoint), 0, Math.PI / 2, 10, 20);
                DrawFilledArc(WorldToScreen(ZeroPoint), Math.PI, 3 * Math.PI / 2, 10, 20);
                RenderContext.PopShader();
                RenderContext.PopDepthStencilState();
            }
        }

        /// <summary>
        /// Draws a small probe symbol whose tip is at ProbePoint on screen, then a red disc 10
        /// pixels across at that tip.
        /// </summary>
        private void DrawProbePoint()
        {
            if (DesignMode == false && ProbePoint != null && BevAPI.MainForm.VisibleProbePoint)
            {
                RenderContext.PushDepthStencilState();
                RenderContext.PushShader();

                RenderContext.SetState(depthStencilStateType.Default);
                RenderContext.SetShader(shaderType.Wireframe);

                if (BevAPI.IsDarkBackground)
                {
                    RenderContext.SetColorWireframe(Color.Red, false);
                    RenderContext.SetLineSize(1, true, false);
                }
                else
                {
                    RenderContext.SetColorWireframe(Color.Red, false);
                    RenderContext.SetLineSize(1, true, false);
                }

                Point2D pp = WorldToScreen(ProbePoint);

                RenderContext.SetColorWireframe(Color.LightBlue, false);

                // Outline corners as offsets from the tip: a stem 4 pixels wide running from the
                // tip to +7, then a head 10 pixels wide from +7 to +12, walked in order around the
                // shape.
                List<Point2D> pts = new List<Point2D>();
                pts.Add(new Point2D(pp.X - 2, pp.Y));
                pts.Add(new Point2D(pp.X - 2, pp.Y + 7));
                pts.Add(new Point2D(pp.X - 5, pp.Y + 7));

                pts.Add(new Point2D(pp.X - 5, pp.Y + 12));
                pts.Add(new Point2D(pp.X + 5, pp.Y + 12));
                pts.Add(new Point2D(pp.X + 5, pp.Y + 7));
                pts.Add(new Point2D(pp.X + 2, pp.Y + 7));
                pts.Add(new Point2D(pp.X + 2, pp.Y));

                // Stem rectangle from corners 0, 1, 6, 7 and head rectangle from corners 2, 3, 4,
                // 5; the two gray fills go under the black outline.
                DrawFilledRectangle(pts[0], pts[1], pts[6], pts[7], Color.Gray);
                DrawFilledRectangle(pts[2], pts[3], pts[4], pts[5], Color.Gray);


                // An open line strip through the eight corners, so the edge from the last point
                // back to the first is not drawn.
                DrawLines(pts, Color.Black);
                
                
                DrawFilledCircle(WorldToScreen(ProbePoint), 10, 6, Color.Red);

                RenderContext.PopShader();
                RenderContext.PopDepthStencilState();
            }
        }

        /// <summary>
        /// Draws a filled quad of size ±AxisX ±AxisY around the plane origin. The quad is scaled so
        /// that the longer on-screen axis becomes length pixels: an axis that projects to 50 pixels
        /// with length 100 gives a factor of 2. The quad is filled in col1 as two triangles and
        /// outlined in col2.
        /// </summary>
        public void DrawPlaneOLD(Plane p, int length, Color col1, Color col2)
        {
            Point3D orig = p.Origin;
            Point3D pX = orig + p.AxisX;
            Point3D pY = orig + p.AxisY;
            Quad q = new Quad(orig + p.AxisX + p.AxisY, orig - p.AxisX + p.AxisY, orig - p.AxisX - p.AxisY, orig + p.AxisX - p.AxisY);

            Point2D o = base.WorldToScreen(orig);
            Point2D px = base.WorldToScreen(pX);
            Point2D py = base.WorldToScreen(pY);

            Point3D s = new Point3D();

            double dist = Math.Max(o.DistanceTo(px), o.DistanceTo(py));
            Transformation sca = new Transformation();
            sca.Scaling(orig, length / dist);


            Transformation trax = new Transformation();
            trax.Translation(-orig.X, -orig.Y, -orig.Z);

            Transformation trax2 = new Transformation();
            trax2.Translation(orig.X, orig.Y, orig.Z);

            q.TransformBy(trax * sca * trax2);

            o = base.WorldToScreen(q.Vertices[0]);
            px = base.WorldToScreen(q.Vertices[1]);
            py = base.WorldToScreen(q.Vertices[2]);
            s = base.WorldToScreen(q.Vertices[3]);

            List<Point2D> shapepts = new List<Point2D>();
            shapepts.Add(o);
            shapepts.Add(px);
            shapepts.Add(py);
            shapepts.Add(py);
            shapepts.Add(s);
            shapepts.Add(o);

            RenderContext.SetState(blendStateType.AlphaPremultipliedDefault);
            RenderContext.SetColorWireframe(col1);
            RenderContext.SetState(rasterizerStateType.Fill, false);
            RenderContext.DrawTriangles2D(shapepts.ToArray());
            RenderContext.SetState(rasterizerStateType.Default, false);
            RenderContext.SetColorWireframe(col2);
            // Draw the square's outline
            var stroke_points = new List<Point3D>(new Point3D[]
            {
                new Point3D(o.X, o.Y), new Point3D(px.X , px.Y),
                new Point3D(px.X , px.Y), new Point3D(py.X , py.Y),
                new Point3D(py.X , py.Y), new Point3D(s.X , s.Y),
                new Point3D(s.X , s.Y), new Point3D(o.X, o.Y)
            });
            RenderContext.DrawLines(stroke_points.ToArray());
        }

        /// <summary>
        /// Releases mouse capture after the base handler. The active command only receives
        /// double-clicks that are not made with the right or middle button.
        /// </summary>
        protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Capture = false;
            if (ActiveEvent != null && e.Button != MouseButtons.Right && e.Button != MouseButtons.Middle)
            {
                ActiveEvent.OnMouseDoubleClick(e.Location, e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Stored before the base handler, so a redraw started during mouse handling already
            // uses the new cursor position.
            currentMousePos = e.Location;
            base.OnMouseMove(e);

            if (ActiveEvent != null && e.Button != MouseButtons.Right && e.Button != MouseButtons.Middle)
            {
                ActiveEvent.OnMouseMove(e.Location);
            }

            // Repaints on every move so the crosshair follows the mouse. Pick-box selection mode
            // is left to the base control.
            if (base.ActionMode != actionType.SelectVisibleByPickBox)
                Redraw();

        }

        public override void ProcessSelectionVisibleOnly(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false)
        {
            // The caller's invert flag is replaced: the selection is inverted only when Shift
            // alone is held. Shift together with Ctrl compares unequal and does not invert.
            invert = (ModifierKeys == Keys.Shift);
            base.ProcessSelectionVisibleOnly(selectionBox, firstOnly, invert, eventArgs, selectableOnly, temporarySelection);
        }

        /// <summary>
        /// Has an effect only in the Compatibility (OpenGL) renderer. There it sets white and the
        /// XOR logic op, so lines invert the pixels under them and stay visible on any background.
        /// Other renderers draw with the current wireframe colour.
        /// </summary>
        private void SetXOR(bool enable)
        {
            if (Renderer == rendererType.Compatibility)
            {
                RenderContext.SetColorWireframe(Color.White);
                if (enable)
                {
                    OpenGL.gl.Enable(OpenGL.gl.GL_COLOR_LOGIC_OP);
                    OpenGL.gl.LogicOp(OpenGL.gl.GL_XOR);
                }
                else
                    OpenGL.gl.Disable(OpenGL.gl.GL_COLOR_LOGIC_OP);
            }
        }

        /// <summary>
        /// Must be called as a pair with SetXOR(false), which follows below; otherwise the XOR
        /// logic op would stay on for all later drawing.
        /// </summary>
        private void DrawCursor(Point current)
        {
            SetXOR(true);
            RenderContext.SetLineSize(1, true, false);
            double pickbox = PickBoxSize;
            double x0, x1;
            double y0, y1;

            x1 = current.X + pickbox / 2;
            // Mouse Y counts down from the top, while the render context counts up from the
            // bottom: with Height 600, a mouse Y of 100 becomes 500.
            y0 = Height - current.Y + pickbox / 2;
            x0 = current.X - pickbox / 2;
            y1 = Height - current.Y - pickbox / 2;

            Point3D pt00 = new Point3D(x0, y0);
            Point3D pt10 = new Point3D(x1, y0);
            Point3D pt11 = new Point3D(x1, y1);
            Point3D pt01 = new Point3D(x0, y1);

            Point3D ptX0 = new Point3D(current.X + CursorAxis, Height - current.Y);
            Point3D ptX1 = new Point3D(current.X - CursorAxis, Height - current.Y);
            Point3D ptY0 = new Point3D(current.X, Height - current.Y - CursorAxis);
            Point3D ptY1 = new Point3D(current.X, Height - current.Y + CursorAxis);

            // Two separate segments, one horizontal and one vertical, each 2 * CursorAxis long.
            RenderContext.DrawLines(new Point3D[] { ptX0, ptX1, ptY0, ptY1 });
            if (CursorShowPickBox)
            {
                // Outline of the pick box, a square PickBoxSize pixels wide centred on the cursor,
                // drawn as four segments.
                RenderContext.DrawLines(new Point3D[] { pt01, pt11, pt11, pt10, pt10, pt00, pt00, pt01 });
            }
            SetXOR(false);
        }

        /// <summary>
        /// Right and middle presses repaint at once and are never passed to the active command.
        /// Left presses on the view cube are also kept from the command, so it does not act on
        /// them. The base handler runs last.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                rightMousePos = e.Location;
            }
            if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Middle)
            {
                Redraw();
            }
            if (ActiveEvent != null && e.Button != MouseButtons.Right && e.Button != MouseButtons.Middle && !this.ActiveViewport.ViewCubeIcon.Contains(e.Location))
            {
                ActiveEvent.OnMouseDown(e.Location, e);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right)
            {

                if (ActiveEvent != null)
                {
                    // A right release within less than 2 pixels of the press on both axes counts
                    // as a click and opens the command's context menu. For example, a press at
                    // (100,100) and a release at (101,100) opens it, and a release at (103,100) is
                    // treated as a drag.
                    int mouseWidth = Math.Abs(rightMousePos.X - e.Location.X);
                    int mouseHeight = Math.Abs(rightMousePos.Y - e.Location.Y);

                    if (mouseWidth < 2 && mouseHeight < 2)
                        ActiveEvent.ShowRightMenu(e.Location);
                }
            }


            if (ActiveEvent != null && e.Button != MouseButtons.Right && e.Button != MouseButtons.Middle)
            {
                ActiveEvent.OnMouseUp(e.Location);
            }
        }

        /// <summary>
        /// With an active command: if its context menu is showing, only the menu is disposed;
        /// otherwise the command is cancelled. With no active command, the selection is cleared
        /// instead, including face selections on Brep entities, and the entities are regenerated
        /// and repainted.
        /// </summary>
        internal void CancelEvent()
        {
            if (ActiveEvent != null)
            {
                if (ActiveEvent.rightmenu != null && ActiveEvent.rightmenu.Visible == true)
                {
                    ActiveEvent.rightmenu.Dispose();
                    ActiveEvent.rightmenu = null;
                }
                else
                    ActiveEvent.OnCancel();
            }
            else
            {
                Entities.ClearSelection();

                foreach(Entity ent in Entities)
                {
                    if(ent is Brep)
                    {
                        (ent as Brep).ClearFacesSelectionForAllInstances();
                    }
                }

                Entities.Regen();

                Invalidate();
            }

        }

        internal void EventKeyUp(ShortKey sk)
        {
            if (ActiveEvent != null)
                ActiveEvent.KeyUp(sk);
        }

        /// <summary>
        /// The first enabled option whose shortcut equals the key is selected and the method
        /// returns. Only if no option matches does the command receive KeyDown.
        /// </summary>
        internal void EventKeyDown(ShortKey sk)
        {
            if (ActiveEvent != null)
            {
                foreach (EventOption o in ActiveEvent.Options)
                {
                    if (o.shortkey != null && o.Enabled && o.shortkey.Equals(sk))
                    {
                        ActiveEvent.SelectedOption = o;
                        ActiveEvent.OptionSelected(o, true);
                        return;
                    }
                }
                ActiveEvent.KeyDown(sk);
            }
        }
        /// <summary>
        /// Selects the option on the active command and notifies it; byshortkey tells the command
        /// whether the choice came from a key.
        /// </summary>
        public void OptionSelected(EventOption o, bool byshortkey)
        {

            if (ActiveEvent != null)
            {
                ActiveEvent.SelectedOption = o;
                ActiveEvent.OptionSelected(o, byshortkey);
            }
        }

        #region undo

        /// <summary>
        /// False at position 0, so the initial "start" snapshot from RebuildEnts can never be
        /// undone past.
        /// </summary>
        public bool UndoPossible => undoPosition > 0;

        public bool NeedSave()
        {
            // Reference comparison: any Add or Remove replaces ents or blks with a new dictionary,
            // so the result is true even when the content ends up the same as at the save.
            return (saveents != ents || saveblks != blks);
        }

        public void FlagSaved()
        {
            saveents = ents;
            saveblks = blks;
        }

        /// <summary>
        /// Null can never equal a dictionary, so this makes NeedSave return true until FlagSaved
        /// runs, as long as ents and blks hold dictionaries.
        /// </summary>
        public void FlagNeedSave()
        {
            saveents = null;
            saveblks = null;
        }

        /// <summary>
        /// Rebuilds both registries from the control's current Blocks and Entities, for example
        /// after a file load. It then marks this state as saved and restarts the history with a
        /// single non-micro "start" snapshot at position 0.
        /// </summary>
        public void RebuildEnts()
        {
            ents = ImmutableDictionary<Entity, bool>.Empty;
            blks = ImmutableDictionary<Block, string>.Empty;
            foreach (Block b in Blocks)
                blks = blks.Add(b, b.GetKey());
            foreach (Entity e in Entities)
                ents = ents.Add(e, true);
            FlagSaved();
            undoSnapshots.Clear();
            undoPosition = -1;
            UndoSnapshot("start", false);
        }

        /// <summary>
        /// When copy is true, the clone is added and returned in place of e. Adding an entity that
        /// is already registered leaves the same dictionary, because the key and value are the
        /// same.
        /// </summary>
        public Entity Add(Entity e, bool copy = false)
        {
            if (copy)
                e = (Entity)e.Clone();
            Entities.Add(e);
            ents = ents.Add(e, true);
            // A change after undoing drops the redo branch. With 5 snapshots at position 2,
            // entries 3 and 4 are removed; at position -1, all entries are removed.
            undoSnapshots.RemoveRange(undoPosition + 1, undoSnapshots.Count - (undoPosition + 1));
            return e;
        }

        /// <summary>
        /// Same as Add(Entity), but it can regenerate the entity with tolerance 0.1 first, sets its
        /// colour to come from the layer, and adds it on layer 0 with col.
        /// </summary>
        public Entity Add(Entity e, Color col, bool copy = false, bool regen = false)
        {
            if (copy)
            {
                e = (Entity)e.Clone();
            }
            if (regen)
                e.Regen(0.1);
            e.ColorMethod = colorMethodType.byLayer;
            Entities.Add(e, 0, col);
            ents = ents.Add(e, true);
            undoSnapshots.RemoveRange(undoPosition + 1, undoSnapshots.Count - (undoPosition + 1));
            return e;
        }

        /// <summary>
        /// Puts a clone in place of e and returns the clone, so callers must use the returned
        /// entity from then on.
        /// </summary>
        public Entity Replace(Entity e)
        {
            Entity n = (Entity)e.Clone();
            this.Remove(e);
            this.Add(n, false);
            return n;
        }

        /// <summary>
        /// Each removal also cuts the redo branch, as Remove does.
        /// </summary>
        public void RemoveRange(List<Entity> ents)
        {
            foreach (Entity e in ents)
            {
                Remove(e);
            }
        }

        /// <summary>
        /// Removes e from the registry and from the control; an entity not in the registry leaves
        /// the registry unchanged.
        /// </summary>
        public void Remove(Entity e)
        {
            ents = ents.Remove(e);
            Entities.Remove(e);
            undoSnapshots.RemoveRange(undoPosition + 1, undoSnapshots.Count - (undoPosition + 1));
        }

        /// <summary>
        /// Stores e under name in both Blocks and the registry. ImmutableDictionary.Add throws if
        /// the block is already registered under a different name.
        /// </summary>
        public Block Add(Block e, string name)
        {
            Blocks.Add(name, e);
            blks = blks.Add(e,name);
            undoSnapshots.RemoveRange(undoPosition + 1, undoSnapshots.Count - (undoPosition + 1));
            return e;
        }

        public void Remove(Block e)
        {
            // The dictionary indexer throws KeyNotFoundException for a block that was never
            // registered through this class.
            string name = blks[e];
            blks = blks.Remove(e);
            Blocks.Remove(name);
            undoSnapshots.RemoveRange(undoPosition + 1, undoSnapshots.Count - (undoPosition + 1));
        }

        /// <summary>
        /// Removes by name: the block is looked up in Blocks first, so a name not in Blocks fails
        /// there.
        /// </summary>
        public void RemoveBlock(string name)
        {
            Block e = Blocks[name];
            blks = blks.Remove(e);
            Blocks.Remove(name);
            undoSnapshots.RemoveRange(undoPosition + 1, undoSnapshots.Count - (undoPosition + 1));
        }
        
        /// <summary>
        /// Empties the history without touching the save marker, so NeedSave gives the same answer
        /// as before.
        /// </summary>
        public void ClearUndo()
        {
            undoSnapshots.Clear();
            undoPosition = -1;
        }

        /// <summary>
        /// Undoes only when the current snapshot is a micro step, so a series of small steps can be
        /// stepped back without passing a full snapshot.
        /// </summary>
        public bool UndoMicro()
        {
           if (undoPosition <= 0)
                return false;
            if (undoSnapshots[undoPosition].micro)
                return Undo();
            return false;
        }

        /// <summary>
        /// Steps back one snapshot and restores it. Snapshots after the new position stay in place
        /// for Redo until the next change cuts them.
        /// </summary>
        public bool Undo()
        {
            if (undoPosition <= 0)
                return false;

            undoPosition--;
            if (undoPosition >= 0)
                undoSnapshots[undoPosition].Restore();
            Invalidate();
            return true;
        }

        /// <summary>
        /// Works only while a newer snapshot exists after the current position.
        /// </summary>
        public bool Redo()
        {
            if (undoPosition >= undoSnapshots.Count - 1)
                return false;
            undoPosition++;
            undoSnapshots[undoPosition].Restore();
            Invalidate();
            return true;
        }

        /// <summary>
        /// Records the current registries as a history step. A non-micro step first removes micro
        /// snapshots from the end of the list and moves the position to the last remaining one:
        /// with [A, B micro, C micro], B and C go, the position becomes 0, and the new step lands
        /// at 1. If the registries are the same references as the snapshot at the current position,
        /// nothing is recorded.
        /// </summary>
        public void UndoSnapshot(string name, bool micro = false)
        {

            if (micro == false)
            {
                while (undoSnapshots.Count > 0)
                {
                    if (undoSnapshots[undoSnapshots.Count - 1].micro)
                        undoSnapshots.RemoveAt(undoSnapshots.Count - 1);
                    else
                        break;
                }
                undoPosition = undoSnapshots.Count - 1;
            }

            //if current undoSnapshots[undoPosition] = current ents and blks then no need to add snapshot
            if (undoPosition >= 0 && ents == undoSnapshots[undoPosition].ents && blks == undoSnapshots[undoPosition].blks)
            {
                return;
            }

            // Micro steps are added at the end without cutting the list first.
            undoSnapshots.Add(new UndoSnapshot(ents, blks, name, micro));
            undoPosition++;
        }
        #endregion


        /// <summary>
        /// Used to draw curves
        /// </summary>
        public void Draw(CompCurve theCurve, float lw = 0, Color? col = null, bool dotted = false)
        {
            // A width of zero or less, or a null colour, leaves the current render state as it is.
            if (lw > 0)
                RenderContext.SetLineSize(lw);

            if (col != null)
                RenderContext.SetColorWireframe(col.Value);

            if (dotted)
            {
                RenderContext.EnableLineStipple(true);
                // The stipple pattern comes from BevAPI.stipMask and is tied to the first
                // viewport's camera; stippling is turned off again after the edges are drawn.
                RenderContext.SetLineStipple(1, BevAPI.stipMask, Viewports[0].Camera);
            }

            // Each edge is projected to screen space and drawn on its own.
            for (int i = 0; i < theCurve.EdgeCount; i++)
                DrawScreenCurve(theCurve.Curve(i));

            if (dotted)
                RenderContext.EnableLineStipple(false);
        }

        /// <summary>
        /// Draws a world-space line dashed with the shared stipple mask, projecting both ends to
        /// screen.
        /// </summary>
        public void DrawDottedLine(Line l, float lw = 0, Color? col = null)
        {
            if (lw > 0)
                RenderContext.SetLineSize(lw);

            if (col != null)
                RenderContext.SetColorWireframe(col.Value);

            RenderContext.EnableLineStipple(true);
            RenderContext.SetLineStipple(1, BevAPI.stipMask, this.Viewports[0].Camera);

            RenderContext.DrawLine(WorldToScreen(l.StartPoint), WorldToScreen(l.EndPoint));

            RenderContext.EnableLineStipple(false);
        }

        /// <summary>
        /// Used to draw text
        /// </summary>
        public void Draw(string txt, double x, double y, double z, Color col, float th = 8.25f, ContentAlignment align = ContentAlignment.BottomCenter, FontStyle fs = FontStyle.Regular)
        {
            Point2D coordinates = WorldToScreen(x, y, z);
            DrawText((int)coordinates.X, (int)coordinates.Y, txt, new System.Drawing.Font("Arial", th, fs), col, align);
        }

        public void Draw(string txt, Point2D pt, Color col, float th = 8.25f, ContentAlignment align = ContentAlignment.BottomCenter, FontStyle fs = FontStyle.Regular)
        {
            DrawText((int)pt.X, (int)pt.Y, txt, new System.Drawing.Font("Arial", th, fs), col, align);
        }

        /// <summary>
        /// A null curve draws nothing. Stippling is set from dotted on every call and turned off at
        /// the end, so it never carries over to later drawing.
        /// </summary>
        public void Draw(ICurve theCurve, float lw = 0, Color? col = null, bool dotted = false)
        {
            if (theCurve == null)
                return;

            if (lw > 0)
                RenderContext.SetLineSize(lw);

            if (col != null)
                RenderContext.SetColorWireframe(col.Value);

            RenderContext.EnableLineStipple(dotted);
            if (dotted)
                RenderContext.SetLineStipple(1, BevAPI.stipMask, Viewports[0].Camera);

            if (theCurve is CompositeCurve)
            {
                CompositeCurve cc = theCurve as CompositeCurve;
                // Vertices are built only when they are missing, using the viewport's visual
                // refinement deviation; vertices already present are drawn as they are.
                if (cc.Vertices == null)
                    cc.Regen(GetVisualRefinementDeviation());

                DrawVertexList(cc.Vertices);
            }
            else
            {
                DrawScreenCurve(theCurve);
            }
            RenderContext.EnableLineStipple(false);
        }

        /// <summary>
        /// Projects each vertex to screen and sets Z to 0, so the strip draws flat in screen space
        /// with no depth.
        /// </summary>
        public void DrawVertexList(Point3D[] verts)
        {
            Point3D[] vertsOnScreen = new Point3D[verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                vertsOnScreen[i] = WorldToScreen(verts[i]);
                vertsOnScreen[i].Z = 0;
            }
            RenderContext.DrawLineStrip(vertsOnScreen);

        }

        public void DrawScreenCurve(ICurve curve)
        {
            if (curve is Line)
            {
                Line l = curve as Line;
                Point3D start = WorldToScreen(l.StartPoint);
                Point3D end = WorldToScreen(l.EndPoint);
                start.Z = end.Z = 0;
                RenderContext.DrawLine(start, end);
            }
            else
            {
                // Curves other than lines are handled as entities, and their tessellated vertices
                // are generated on first use.
                Entity e = curve as Entity;
                if (e.Vertices == null)
                    e.Regen(GetVisualRefinementDeviation());

                DrawVertexList(e.Vertices);
            }
        }

        /// <summary>
        /// Size comes from the screen: 0.3 * 0.2 = 6% of the viewport height. With a height of 500
        /// that is a 30-pixel span, measured on a plane through the axis start facing the camera,
        /// and it becomes the world radius dist. A 270° arc is drawn around the axis, turning the
        /// other way when reversed.
        /// </summary>
        internal void DrawScreenRotArrow(Line axis, bool reversed, Color col)
        {
            RenderContext.SetColorWireframe(col);

            RenderContext.EnableThickLines();
            RenderContext.SetLineSize(1, true, false);

            int[] viewport = Viewports[0].GetViewFrame();
            Plane p = new Plane(axis.StartPoint, ActiveViewport.Camera.ViewNormal);

            List<Point> points = new List<Point>() {
                new Point(0, 0), new Point(0, (int)(Viewports[0].Size.Height * 0.3 * 0.2))
            };
            var worldPoints = ActiveViewport.Camera.ScreenToPlane(points, p.Equation, Height, viewport);
            double dist = worldPoints[0].DistanceTo(worldPoints[1]);

            p = new Plane(axis.StartPoint, axis.Direction);
            Arc arc = new Arc(p, axis.StartPoint, dist, Math.PI * 1.5);
            if (reversed)
                arc = new Arc(p, axis.StartPoint, dist, -Math.PI * 1.5);

            Draw(arc);

            // The cone base sits where the last 0.3 * dist of arc length remains, and its tip is
            // the arc end, so the head points along the direction of turn.
            Point3D conebase = arc.PointAt(arc.Domain.ParameterAt(1 - (dist * 0.3 / arc.Length())));

            // Six-sided cone with base radius 0.15 * dist; its triangles are projected to screen
            // below, with one colour for every vertex.
            Mesh m = Mesh.CreateCone(dist * 0.15, 0, conebase, arc.EndPoint, 6);

            List<Point3D> verts = new List<Point3D>();
            List<Vector3D> norms = new List<Vector3D>();
            List<Color> cols = new List<Color>();
            foreach (IndexTriangle t in m.Triangles)
            {
                verts.Add(WorldToScreen(m.Vertices[t.V1]));
                verts.Add(WorldToScreen(m.Vertices[t.V2]));
                verts.Add(WorldToScreen(m.Vertices[t.V3]));
                norms.Add(m.Normals[t.V1]);
                norms.Add(m.Normals[t.V2]);
                norms.Add(m.Normals[t.V3]);
                cols.Add(col);
                cols.Add(col);
                cols.Add(col);
            }
            RenderContext.DrawTriangles(verts.ToArray(), norms.ToArray(), cols.ToArray());
        }

        /// <summary>
        /// Draws a labelled axis arrow 7% of the viewport height long on screen, whatever the zoom
        /// (56 pixels at a height of 800). The world length is found by mapping that pixel span
        /// onto a plane through pos that faces the camera.
        /// </summary>
        internal void DrawSketchArrow(Point3D pos, Vector3D dir, Color col, string txt)
        {
            Line line = new Line(pos, pos + dir);
            if (line == null)
                return;
            int[] viewport = Viewports[0].GetViewFrame();
            Plane p = new Plane(line.StartPoint, ActiveViewport.Camera.ViewNormal);

            List<Point> points = new List<Point>() {
            new Point(0, 0),
            new Point(0, (int)(Viewports[0].Size.Height*.07))
        };
            Point3D[] worldPoints = ActiveViewport.Camera.ScreenToPlane(points, p.Equation, Height, viewport);
            var dist = worldPoints[0].DistanceTo(worldPoints[1]);

            Vector3D linedir = line.Direction;
            linedir.Length = dist;

            Point3D start = line.StartPoint;
            Point3D end = line.StartPoint + linedir;

            Point3D se = WorldToScreen(start);
            Point3D ee = WorldToScreen(end);

            double dist2 = se.DistanceTo(ee);


            var eep = new DALVEREX.Genamo.Point2d(se.X, se.Y);
            var eee = new DALVEREX.Genamo.Point2d(ee.X, ee.Y);

            // Arrowhead barbs at ±π/8 (22.5°) from the shaft, each 30% of the shaft's screen
            // length, drawn from the tip back toward the start.
            Point2d aa = eee.Polar(eee.Angle(eep) + (Math.PI / 8), dist2 * 0.3);
            Point2d ab = eee.Polar(eee.Angle(eep) - (Math.PI / 8), dist2 * 0.3);

            // The label sits 1.2 times the arrow length from the origin, just past the tip.
            Point3D np = start + linedir * 1.2;

            Draw(txt, np.X, np.Y, np.Z, col, 12, ContentAlignment.MiddleCenter, FontStyle.Bold);

            Point3D aaa = new Point3D(aa.x, aa.y, se.Z);
            Point3D aab = new Point3D(ab.x, ab.y, se.Z);

            RenderContext.PushShader();
            RenderContext.SetColorWireframe(col);
            RenderContext.SetLineSize(2);
            RenderContext.EnableThickLines();
            RenderContext.DrawLines(new Point3D[] { se, ee, ee, aaa, ee, aab });
            RenderContext.PopShader();
        }

        /// <summary>
        /// Same sizing as DrawSketchArrow, with no label, wider barbs at ±π/5 (36°) and barb length
        /// half the shaft.
        /// </summary>
        internal void DrawScreenArrow(Point3D pos, Vector3D dir, Color col)
        {
            Line line = new Line(pos, pos + dir);
            if (line == null)
                return;

            RenderContext.PushShader();
            RenderContext.SetColorWireframe(col);
            RenderContext.SetLineSize(2);
            RenderContext.EnableThickLines();

            int[] viewport = Viewports[0].GetViewFrame();
            Plane p = new Plane(line.StartPoint, ActiveViewport.Camera.ViewNormal);

            List<Point> points = new List<Point>() {
                new Point(0, 0),
                new Point(0, (int)(Viewports[0].Size.Height*.07))
            };
            Point3D[] worldPoints = ActiveViewport.Camera.ScreenToPlane(points, p.Equation, Height, viewport);
            var dist = worldPoints[0].DistanceTo(worldPoints[1]);

            Vector3D linedir = line.Direction;
            linedir.Length = dist;

            Point3D start = line.StartPoint;
            Point3D end = line.StartPoint + linedir;

            Point3D se = WorldToScreen(start);
            Point3D ee = WorldToScreen(end);

            double dist2 = se.DistanceTo(ee);


            var eep = new DALVEREX.Genamo.Point2d(se.X, se.Y);
            var eee = new DALVEREX.Genamo.Point2d(ee.X, ee.Y);

            Point2d aa = eee.Polar(eee.Angle(eep) + (Math.PI / 5), dist2 * 0.5);
            Point2d ab = eee.Polar(eee.Angle(eep) - (Math.PI / 5), dist2 * 0.5);

            Point3D aaa = new Point3D(aa.x, aa.y, se.Z);
            Point3D aab = new Point3D(ab.x, ab.y, se.Z);

            RenderContext.DrawLines(new Point3D[] { se, ee, ee, aaa, ee, aab });

            RenderContext.PopShader();
        }

        /// <summary>
        /// Draws the segment p1 to p2 on screen with arrowheads at both ends. The barbs are a fixed
        /// 18 pixels at ±36°, so they do not scale with zoom, and the text goes at the world
        /// midpoint in size 14.
        /// </summary>
        internal void DrawLinearDim(Point3D p1, Point3D p2, string text, Color col, Color textcol)
        {
            Line line = new Line(p1, p2);
            if (line == null)
                return;
            Point3D mid = line.MidPoint;


            RenderContext.PushShader();
            RenderContext.SetColorWireframe(col);
            RenderContext.SetLineSize(2);
            RenderContext.EnableThickLines();


            int[] viewport = Viewports[0].GetViewFrame();
            Plane p = new Plane(line.StartPoint, ActiveViewport.Camera.ViewNormal);

            List<Point> points = new List<Point>() {
                new Point(0, 0),
                new Point(0, (int)(Viewports[0].Size.Height*.07))
            };
            Point3D[] worldPoints = ActiveViewport.Camera.ScreenToPlane(points, p.Equation, Height, viewport);
            var dist = worldPoints[0].DistanceTo(worldPoints[1]);

            line.Direction.Length = dist;

            Point3D s = WorldToScreen(p1);
            Point3D e = WorldToScreen(p2);

            double amt = 18;

            var sp = new DALVEREX.Genamo.Point2d(s.X, s.Y);
            var ep = new DALVEREX.Genamo.Point2d(e.X, e.Y);

            Point2d a = ep.Polar(ep.Angle(sp) + (Math.PI / 5), amt);
            Point2d b = ep.Polar(ep.Angle(sp) - (Math.PI / 5), amt);
            Point2d c = sp.Polar(sp.Angle(ep) + (Math.PI / 5), amt);
            Point2d d = sp.Polar(sp.Angle(ep) - (Math.PI / 5), amt);

            Point3D pa = new Point3D(a.x, a.y, s.Z);
            Point3D pb = new Point3D(b.x, b.y, s.Z);
            Point3D pc = new Point3D(c.x, c.y, s.Z);
            Point3D pd = new Point3D(d.x, d.y, s.Z);

            RenderContext.DrawLines(new Point3D[] { s, e, e, pa, e, pb, s, pc, s, pd });

            RenderContext.PopShader();

            Draw(text, mid.X, mid.Y, mid.Z, textcol, 14);
        }

        /// <summary>
        /// Like DrawLinearDim, but with an arrowhead only at the p2 end.
        /// </summary>
        internal void DrawRadiaDim(Point3D p1, Point3D p2, string text, Color col, Color textcol)
        {
            Line line = new Line(p1, p2);
            if (line == null)
                return;

            Point3D mid = line.MidPoint;

            RenderContext.PushShader();
            RenderContext.SetColorWireframe(col);
            RenderContext.SetLineSize(2);
            RenderContext.EnableThickLines();

            int[] viewport = Viewports[0].GetViewFrame();
            Plane p = new Plane(line.StartPoint, ActiveViewport.Camera.ViewNormal);

            List<Point> points = new List<Point>() {
                new Point(0, 0),
                new Point(0, (int)(Viewports[0].Size.Height*.07))
            };
            Point3D[] worldPoints = ActiveViewport.Camera.ScreenToPlane(points, p.Equation, Height, viewport);
            var dist = worldPoints[0].DistanceTo(worldPoints[1]);

            line.Direction.Length = dist;

            Point3D s = WorldToScreen(p1);
            Point3D e = WorldToScreen(p2);

            double amt = 18;

            var sp = new DALVEREX.Genamo.Point2d(s.X, s.Y);
            var ep = new DALVEREX.Genamo.Point2d(e.X, e.Y);

            Point2d a = ep.Polar(ep.Angle(sp) + (Math.PI / 5), amt);
            Point2d b = ep.Polar(ep.Angle(sp) - (Math.PI / 5), amt);
            Point2d c = sp.Polar(sp.Angle(ep) + (Math.PI / 5), amt);
            Point2d d = sp.Polar(sp.Angle(ep) - (Math.PI / 5), amt);

            Point3D pa = new Point3D(a.x, a.y, s.Z);
            Point3D pb = new Point3D(b.x, b.y, s.Z);
            Point3D pc = new Point3D(c.x, c.y, s.Z);
            Point3D pd = new Point3D(d.x, d.y, s.Z);

            RenderContext.DrawLines(new Point3D[] { s, e, e, pa, e, pb });

            RenderContext.PopShader();

            Draw(text, mid.X, mid.Y, mid.Z, textcol, 14);
        }

        /// <summary>
        /// Returns the diagonal of BevAPI.ModelExtents; the plane and length arguments do not
        /// change the result.
        /// </summary>
        public double GetWorldLength(Plane p, int l)
        {
            return BevAPI.ModelExtents.Diagonal;
        }

        /// <summary>
        /// Draws a dashed 4-pixel line centred on the axis start. Its total world length matches
        /// 30% of the viewport height on screen, half of it on each side of the start. A null axis
        /// draws nothing.
        /// </summary>
        internal void DrawScreenAxis(Line axis, Color col)
        {
            if (axis == null)
                return;
            RenderContext.PushShader();

            RenderContext.SetColorWireframe(col);
            RenderContext.SetLineSize(4);
            RenderContext.EnableThickLines();
            RenderContext.SetLineStipple(1, BevAPI.stipMask, this.Viewports[0].Camera);
            RenderContext.EnableLineStipple(true);

            int[] viewport = Viewports[0].GetViewFrame();
            Plane p = new Plane(axis.StartPoint, ActiveViewport.Camera.ViewNormal);


            List<Point> points = new List<Point>() {
            new Point(0, 0),
            new Point(0, (int)(Viewports[0].Size.Height*.3))
        };
            Point3D[] worldPoints = ActiveViewport.Camera.ScreenToPlane(points, p.Equation, Height, viewport);
            var dist = worldPoints[0].DistanceTo(worldPoints[1]);

            Vector3D linedir = axis.Direction;
            linedir.Length = dist * 0.5;

            Point3D start = axis.StartPoint + linedir;
            Point3D end = axis.StartPoint - linedir;

            Point3D s = WorldToScreen(start);
            Point3D e = WorldToScreen(end);
            RenderContext.DrawLines(new Point3D[] { s, e });
            RenderContext.EnableLineStipple(false);
            RenderContext.PopShader();
        }


        /// <summary>
        /// Draws an X whose diagonals span snapSymbolSize pixels. Integer division halves the size,
        /// so 20 gives ±10 around the centre and 21 also gives ±10.
        /// </summary>
        public void DrawCross(Point2D onScreen, int snapSymbolSize)
        {
            double x0, x1, y0, y1;

            x1 = onScreen.X + snapSymbolSize / 2;
            y1 = onScreen.Y + snapSymbolSize / 2;

            x0 = onScreen.X - snapSymbolSize / 2;
            y0 = onScreen.Y - snapSymbolSize / 2;

            Point3D pt00 = new Point3D(x0, y1);
            Point3D pt11 = new Point3D(x1, y1);
            Point3D ptX0 = new Point3D(x1, y0);
            Point3D ptY1 = new Point3D(x0, y0);


            RenderContext.DrawLines(new Point3D[] { ptY1, pt11, pt00, ptX0 });
        }


        /// <summary>
        /// A closed loop through 36 points, one every 10°. The radius uses integer division, so 20
        /// gives 10.
        /// </summary>
        public void DrawCircle(Point2D onScreen, int snapSymbolSize)
        {
            double r = snapSymbolSize / 2;
            double ypos = 0;

            List<Point3D> pts = new List<Point3D>();
            for (int ang = 0; ang < 360; ang += 10)
            {
                double drad = Utility.DegToRad(ang);
                double xpos = onScreen.X + (r * Math.Cos(drad));
                ypos = onScreen.Y + (r * Math.Sin(drad));
                Point3D pt = new Point3D(xpos, ypos);
                pts.Add(pt);
            }

            RenderContext.DrawLineLoop(pts.ToArray());
        }

        /// <summary>
        /// Triangle fan from startang to endang in steps equal slices, each slice adding the centre
        /// and two rim points. For example, π/2 over 10 steps gives 9° slices and 30 vertices. The
        /// current wireframe colour is used, since no colour is set here.
        /// </summary>
        public void DrawFilledArc(Point2D onScreen, double startang, double endang, int steps, int snapSymbolSize)
        {
            double r = snapSymbolSize / 2;
            double x1 = 0;
            double y1 = 0;
            double sp_x = 0;
            double sp_y = 0;

            List<Point2D> pts = new List<Point2D>();

            double astep = (endang - startang) / steps;
            for (int i = 1; i <= steps; i++)
            {
                double ang1 = startang + astep * (i-1);
                double ang2 = startang + astep * (i);

                sp_x = onScreen.X + r * Math.Cos(ang1);
                sp_y = onScreen.Y + r * Math.Sin(ang1);

                x1 = onScreen.X + r * Math.Cos(ang2);
                y1 = onScreen.Y + r * Math.Sin(ang2);

                pts.Add(new Point2D(onScreen.X, onScreen.Y));
                pts.Add(new Point2D(sp_x, sp_y));
                pts.Add(new Point2D(x1, y1));
            }

            RenderContext.DrawTriangles2D(pts.ToArray());
        }

        /// <summary>
        /// Sets the colour and draws an open strip; the last point is not joined back to the first.
        /// </summary>
        public void DrawLines(List<Point2D> pts, Color col)
        {
            RenderContext.SetColorWireframe(col);
            RenderContext.DrawLineStrip(pts.ToArray());
        }
        /// <summary>
        /// Fills the quad as the triangles (p1, p2, p3) and (p1, p3, p4), so the corners must be
        /// given in order around the outline.
        /// </summary>
        public void DrawFilledRectangle(Point2D p1, Point2D p2,Point2D p3, Point2D p4, Color col)
        {
            List<Point2D> pts = new List<Point2D>();

            pts.Add(p1);
            pts.Add(p2);
            pts.Add(p3);
            pts.Add(p1);
            pts.Add(p3);
            pts.Add(p4);

            RenderContext.SetColorWireframe(col);
            RenderContext.DrawTriangles2D(pts.ToArray());
        }
        /// <summary>
        /// Full-circle version of DrawFilledArc, with its own colour. A small steps value gives a
        /// polygon: 6 steps gives a hexagon.
        /// </summary>
        public void DrawFilledCircle(Point2D onScreen, int steps, int snapSymbolSize, Color col)
        {
            double r = snapSymbolSize / 2;
            double x1 = 0;
            double y1 = 0;
            double sp_x = 0;
            double sp_y = 0;

            List<Point2D> pts = new List<Point2D>();

            double astep = 2 * Math.PI / steps;
            for (int i = 1; i <= steps; i++)
            {
                double ang1 = astep * (i - 1);
                double ang2 = astep * (i);

                sp_x = onScreen.X + r * Math.Cos(ang1);
                sp_y = onScreen.Y + r * Math.Sin(ang1);

                x1 = onScreen.X + r * Math.Cos(ang2);
                y1 = onScreen.Y + r * Math.Sin(ang2);

                pts.Add(new Point2D(onScreen.X, onScreen.Y));
                pts.Add(new Point2D(sp_x, sp_y));
                pts.Add(new Point2D(x1, y1));
            }
            RenderContext.SetColorWireframe(col);
            RenderContext.DrawTriangles2D(pts.ToArray());
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        #region Form stuff thats never used
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.ErrorOccurred += new devDept.Eyeshot.Control.Workspace.ErrorEventHandler(this.Bev5xViewport_ErrorOccurred);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        private void Bev5xViewport_ErrorOccurred(object sender, devDept.Eyeshot.Control.Workspace.ErrorOccurredEventArgs args)
        {

        }
        #endregion

    }
}
