/*
 * Converts between drawing geometry and painter paths, maps points and rectangles between world
 * coordinates and screen pixels, and sets the view transform so given extents fit the main panel.
 * World-to-screen uses the drawing's CurrentViewTransform and screen-to-world uses its Inverse, so
 * ToScreen and ToWorld results follow whatever transform ZoomWindow last set. The pick-box and
 * on-screen entity searches chain these steps: a screen square or the panel rectangle is mapped
 * back to world extents and passed to InputSelect. Several members read global state from CoreAPI
 * and Program.MainForm instead of the drawing passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
    public static class DirectDrawUtil
    {
        //////////////////////////////////////////////////////////////////////////
        // GENERATE/CONVERT PAINTER PATHS
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Convert polygon to painter path
        /// </summary>
        public static GFXPath ToPath(this Poly2d poly)
        {
            // Each segment takes its bulge from the vertex it starts at. For a closed A(bulge
            // 0.5), B(bulge 0), the A→B segment arcs with 0.5 and the closing B→A segment is
            // straight with 0. An empty polygon yields an empty path, and a single node gives only
            // a MoveTo.
            int nnodes = poly.NodeCount;
            GFXPath path = new GFXPath();
            if (nnodes < 1) return path;
            path.MoveTo(poly.Points[0].x, poly.Points[0].y);
            double bulge = poly.Points[0].Bulge;
            for (int i = 1; i < nnodes; i++)
            {
                path.ArcTo(poly.Points[i].x, poly.Points[i].y, bulge);
                bulge = poly.Points[i].Bulge;
            }
            if (poly.Closed)
            {
                // The closing segment uses the last vertex's bulge, and CloseSubPath then marks
                // the subpath closed.
                path.ArcTo(poly.Points[0].x, poly.Points[0].y, bulge);
                path.CloseSubPath();
            }
            return path;
        }

        public static GFXPath ToPath(this Region2d region)
        {
            GFXPath path = new GFXPath();
            // Each polygon of the region becomes its own subpath in one shared path. Unlike the
            // polygon overload, polygons with fewer than two nodes are skipped entirely.
            foreach (Poly2d poly in region)
            {
                int nnodes = poly.NodeCount;
                if (nnodes < 2) continue;
                path.MoveTo(poly.Points[0].x, poly.Points[0].y);
                double bulge = poly.Points[0].Bulge;
                for (int i = 1; i < nnodes; i++)
                {
                    path.ArcTo(poly.Points[i].x, poly.Points[i].y, bulge);
                    bulge = poly.Points[i].Bulge;
                }
                if (poly.Closed)
                {
                    path.ArcTo(poly.Points[0].x, poly.Points[0].y, bulge);
                    path.CloseSubPath();
                }
            }
            return path;
        }

        //////////////////////////////////////////////////////////////////////////
        // VISIBILITY TEST
        //////////////////////////////////////////////////////////////////////////

        public static bool IsTransformedRectangleVisible(Painter p, double left, double bottom, double right, double top)
        {
            if (p is PainterExtentsRecorder)
                return true;    // Exception is made for PainterExtentsRecorder because clipping ruins that operation of course.

            // if there is no clip region, then nothing is clipped - everything is visible
            if (p.Clip == null)
                return true;

            // transform the rectangle's corners rather than the clip
            Transform2 tm = p.Transform;
            // All four corners are transformed because two opposite corners no longer bound the
            // box under rotation. Rotating a unit square by 45° maps (0,0) and (1,1) both to x =
            // 0, while the other corners reach about ±0.71.
            double x1 = left;
            double y1 = bottom;
            double x2 = right;
            double y2 = bottom;
            double x3 = right;
            double y3 = top;
            double x4 = left;
            double y4 = top;
            tm.Apply(x1, y1, out x1, out y1, true);
            tm.Apply(x2, y2, out x2, out y2, true);
            tm.Apply(x3, y3, out x3, out y3, true);
            tm.Apply(x4, y4, out x4, out y4, true);

            // calculate extents of this rectangle
            left = Math.Min(x1, Math.Min(x2, Math.Min(x3, x4)));
            right = Math.Max(x1, Math.Max(x2, Math.Max(x3, x4)));
            bottom = Math.Min(y1, Math.Min(y2, Math.Min(y3, y4)));
            top = Math.Max(y1, Math.Max(y2, Math.Max(y3, y4)));

            // is this geom visible on the clip?
            if (left > p.Clip.XMax ||
                right < p.Clip.XMin ||
                top < p.Clip.YMin ||
                bottom > p.Clip.YMax)
                return false;

            return true;
        }

        public static bool IsTransformedRectangleVisible(Painter p, Extents2d ext)
        {
            // Invalid extents are reported as not visible without consulting the painter.
            if (!ext.Valid)
                return false;
            return IsTransformedRectangleVisible(p, ext.Left, ext.Bottom, ext.Right, ext.Top);
        }

        public static bool IsTransformedRectangleVisible(Painter p, Rectangle2 ext)
        {
            if (ext.Empty)
                return false;
            return IsTransformedRectangleVisible(p, ext.XMin, ext.YMin, ext.XMax, ext.YMax);
        }

        // -------------------------------------------------

        public static List<LinkListNode<Entity>> GetEntsUnderPickBox(Drawing drw, Point2d pos)
        {
            List<LinkListNode<Entity>> found;
            // The world pick box is the aperture square around pos, mapped back through the
            // inverse view transform.
            InputSelect.FindEntsInBox(true, GetWorldPickBox(drw, pos), out found, drw, null);
            return found;
        }

        public static List<LinkListNode<Entity>> GetEntsOnScreen(Drawing drw)
        {
            List<LinkListNode<Entity>> found;
            // VisibleWorldRect is the whole panel in world coordinates, so this searches the
            // visible area.
            InputSelect.FindEntsInBox(true, VisibleWorldRect(drw), out found, drw, null);
            return found;
        }

        // -----

        public static Rectangle2i GetPickBox(Drawing drw, Point2d worldpt)
        {
            Point2i center = ToScreen(drw, worldpt);

            // The box extends AperturePixels on each side of the centre. An aperture of 5 at (100,
            // 200) gives (95, 195) to (105, 205), which is 11 pixels across.
            int dim = CoreAPI.SystemVariables.AperturePixels;
            return new Rectangle2i(center.X - dim, center.Y - dim, center.X + dim, center.Y + dim);
        }

        public static Extents2d GetWorldPickBox(Drawing drw)
        {
            return ToWorld(drw, GetPickBox(drw, CoreAPI.CursorWorldPosition));
        }

        public static Extents2d GetWorldPickBox(Drawing drw, Point2d pos)
        {
            return ToWorld(drw, GetPickBox(drw, pos));
        }

        //////////////////////////////////////////////////////////////////////////
        // VIEW ADJUSTMENTS
        //////////////////////////////////////////////////////////////////////////

        public static Rectangle2i ScreenRect
        {
            // Bounds are inclusive pixel indices, hence Width - 1 and Height - 1. The size comes
            // from the main panel, not from any drawing.
            get { return new Rectangle2i(0, 0, Program.MainForm.MainPanel.Width - 1, Program.MainForm.MainPanel.Height - 1); }
        }

        public static Extents2d VisibleWorldRect(Drawing drw)
        {
            return ToWorld(drw, ScreenRect);
        }

        public static double WorldScale
        {
            // ax is the x scale of the current drawing's view transform, so its reciprocal gives
            // world units per pixel. For example, ax = 4 gives 0.25.
            get { return 1.0 / CoreAPI.CurrentDrawing.CurrentViewTransform.ax; }
        }

        // -------------------------------------------------

        /// <summary>
        /// Converts extents from a drawing into screen coordinates, for a drawing/master panel that are the same size
        /// </summary>
        public static Rectangle2i ToScreen(Drawing drw, Extents2d worldextents)
        {
            double rx, ty;
            // Only two opposite corners are mapped, which bounds the extents correctly only while
            // the view transform has no rotation. Each coordinate is rounded with RealToInt.
            drw.CurrentViewTransform.Apply(worldextents.Left, worldextents.Bottom, out rx, out ty, true);

            double lx, by;
            drw.CurrentViewTransform.Apply(worldextents.Right, worldextents.Top, out lx, out by, true);

            return new Rectangle2i(GFXUtil.RealToInt(rx), GFXUtil.RealToInt(ty), GFXUtil.RealToInt(lx), GFXUtil.RealToInt(by));
        }

        /// <summary>
        /// Converts a poly2d from a drawing into screen coordinates, for a drawing/master panel that are the same size
        /// </summary>
        public static List<Point2i> ToScreen(Drawing drw, Poly2d pl)
        {
            List<Point2i> pts = new List<Point2i>();
            // Bulges are ignored, so arcs become straight chords between vertices.
            foreach (Point2d pt in pl.Points)
            {
                double x, y;
                drw.CurrentViewTransform.Apply(pt.x, pt.y, out x, out y, true);
                pts.Add(new Point2i(GFXUtil.RealToInt(x), GFXUtil.RealToInt(y)));
            }
            // Repeating the first point lets the result be drawn as an open polyline and still
            // appear closed.
            if (pl.Closed && pts.Count > 1)
                pts.Add(pts[0]);    // to finish drawing off poly line, or specify closure on drawing code

            return pts;
        }

        public static Point2i ToScreen(Drawing drw, Point2d pt)
        {
            double x, y;
            drw.CurrentViewTransform.Apply(pt.x, pt.y, out x, out y, true);
            return new Point2i(GFXUtil.RealToInt(x), GFXUtil.RealToInt(y));
        }

        /// <summary>
        /// Same mapping as the Point2i overload, but it keeps the fractional pixel position instead
        /// of rounding.
        /// </summary>
        public static Point2d ToScreenD(Drawing drw, Point2d pt)
        {
            double x, y;
            drw.CurrentViewTransform.Apply(pt.x, pt.y, out x, out y, true);
            return new Point2d(x, y);
        }

        // -----

        /// <summary>
        /// Converts extents from a drawing into world coordinates, for a drawing/master panel that are the same size
        /// </summary>
        public static Extents2d ToWorld(Drawing drw, Rectangle2i r)
        {
            double l, b, t;
            double rt;

            l = (double)r.XMin;
            b = (double)r.YMin;
            rt = (double)r.XMax;
            t = (double)r.YMax;

            // Screen to world uses the inverse view transform, and as in ToScreen only two corners
            // are mapped.
            Transform2 inv = drw.CurrentViewTransform.Inverse;
            inv.Apply(l, b, out l, out b, true);
            inv.Apply(rt, t, out rt, out t, true);

            return new Extents2d(l, b, rt, t);
        }

        public static Point2d ToWorld(Drawing drw, int x, int y)
        {
            Transform2 xform = drw.CurrentViewTransform.Inverse;
            Point2d p = new Point2d();
            xform.Apply(x, y, out p.x, out p.y, true);
            return p;
        }

        //////////////////////////////////////////////////////////////////////////
        // ZOOM FUNCTIONS
        //////////////////////////////////////////////////////////////////////////

        public static void ZoomExtents(Drawing drw)
        {
            // ExtentsAll reads the current drawing regardless of drw. A tenth of the height is
            // then passed to Offset as a margin, so a height of 50 gives 5.
            Extents2d ext = ExtentsAll();
            ext.Offset(ext.Height * 0.1);
            ZoomWindow(drw, ext);
        }

        // -----

        public static Extents2d ExtentsAll(bool ignore_locked = false, bool ignore_dimension = false)
        {
            // Starts empty and grows by each entity's extents; with no entities it is returned as
            // constructed.
            Extents2d ext = new Extents2d();

            foreach (Entity ent in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
            {
                // Skip entities on invisible or locked layers, and dimensions

                if (ignore_locked && ent.Layer != null)
                {
                    // ignore_locked drops entities on hidden or locked layers, but an entity with
                    // no layer is kept.
                    if (!ent.Layer.Data.Visible || ent.Layer.Data.Locked) continue;
                }

                if (ignore_dimension && ent is DALVEREX.DORROTRA.CAD.EntityDim) continue;

                ext.Append(ent.Extents);

            }

            return ext;
        }

        public static void ZoomWindow(Drawing drw, Extents2d tofit)
        {
            Rectangle2i r = ScreenRect;

            // uniform scaling
            double scale = Math.Min(r.Height / tofit.Height, r.Width / tofit.Width);
            // Clamping keeps the transform usable for degenerate input; zero-size extents give an
            // infinite ratio, which is cut to 1e6.
            if (scale < 0.000001) scale = 0.000001;
            if (scale > 1000000) scale = 1000000;


            double cx, cy, dx, dy;
            cx = tofit.Center.X;
            cy = tofit.Center.Y;
            dx = (r.XMin + r.XMax) / 2.0;
            dy = (r.YMin + r.YMax) / 2.0;

            // The product moves the centre of tofit to the origin, scales uniformly and moves it
            // to the panel centre. It replaces the previous view transform outright.
            drw.CurrentViewTransform = Transform2.Translate(-cx, -cy) * Transform2.Scale(scale) * Transform2.Translate(dx, dy);

        }

        //////////////////////////////////////////////////////////////////////////
        // Geometry conversions
        //////////////////////////////////////////////////////////////////////////

        public static Transform2 MatrixToTransform(Matrix2d t)
        {
            // The m00/m10 and m01/m11 pairs become the two axis vectors, and m02/m12 become the
            // translation.
            return new Transform2(t.m00, t.m10, t.m01, t.m11, t.m02, t.m12);
        }

        public static Matrix2d TransformToMatrix(Transform2 t)
        {
            return new Matrix2d(t.ax, t.ay, t.bx, t.by, t.tx, t.ty);
        }

        public static Region2d ToRegion(Turtle.GFXPath path, Transform2 transform, double tol)
        {
            Region2d reg = new Region2d();
            Poly2d curpol = null;

            // Each MoveTo from the flattened path starts a new polygon added to the region, while
            // other ops append points. Points that arrive before any MoveTo are dropped.
            path.TransformFlatten(tol, transform, delegate (double x, double y, FlattenPathOp op)
                {
                    switch (op)
                    {
                        default:
                            if (curpol != null) curpol.Add(x, y);
                            break;
                        case FlattenPathOp.MoveTo:
                            if (curpol != null)
                                curpol.TryClose(1e-6);
                            curpol = new Poly2d();
                            reg.AddRaw(curpol);
                            curpol.Add(x, y);
                            break;
                    }
                }
             );

            if (curpol != null)
                curpol.TryClose(1e-6);

            return reg;
        }

        //////////////////////////////////////////////////////////////////////////
        // Misc.
        //////////////////////////////////////////////////////////////////////////

        // unlocalized, internal to library
        internal static double[] MMPatternToPixelsPattern(Turtle.Painter painter, double[] pat)
        {
            if (pat == null)
                return null;

            double xsc, ysc;
            // Only the x factor is used: each dash length in millimetres becomes pixels, with a
            // floor of 1.5. At 4 px/mm, {2, 0.2} becomes {8, 1.5}.
            painter.MillimetersToPixels(1.0, 1.0, out xsc, out ysc);
            int pl = pat.Length;
            double[] r = new double[pl];
            for (int i = 0; i < pl; i++)
            {
                r[i] = Math.Max(pat[i] * xsc, 1.5);
            }
            return r;
        }

        internal static System.Drawing.Drawing2D.Matrix TransformToSystemDrawingMatrix(Transform2 tm)
        {
            // Each value is cast to float, so anything beyond single precision is lost.
            return new System.Drawing.Drawing2D.Matrix((float)tm.ax, (float)tm.ay, (float)tm.bx, (float)tm.by, (float)tm.tx, (float)tm.ty);
        }

        internal static Transform2 SystemDrawingMatrixToTransform(System.Drawing.Drawing2D.Matrix tm)
        {
            return new Transform2(tm.Elements[0], tm.Elements[1], tm.Elements[2], tm.Elements[3], tm.Elements[4], tm.Elements[5]);
        }
    }
}
