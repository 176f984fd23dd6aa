/*
 * Lets the user type text on a sketch plane, showing the glyph outlines and a vertical text cursor
 * as red overlays until they are committed. Positions are kept in the plane's 2D coordinates u and
 * v, starting from the projection of bp, and h gives both the text height and the cursor height.
 * KeyPress edits Text, then calls UpdateText to rebuild the outlines or AddCursor to show only the
 * cursor. Enter normally commits the line and moves down, and OnCancel commits whatever is pending
 * before ending. DrawOverlayFull paints the pending entities.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Strings = DALVEREX.DORROTRA.Strings;

namespace Cam2d2.Bev5xV2
{
    class TextEvent : Event3d5x
    {
        private devDept.Geometry.Point3D bp;
        private double h;
        private DALVEREX.Genamo.Point2d cursor;
        private devDept.Geometry.Plane plane;
        private devDept.Geometry.Plane old;
        private double u;
        private double v;

        private string Text = Strings.Bev_Types_TextForm__0_010;
        /// <summary>
        /// Entities currently shown; the cursor line is always the last entry, which is why each
        /// commit loop stops before the final element.
        /// </summary>
        private List<devDept.Eyeshot.Entities.ICurve> Ents = new List<devDept.Eyeshot.Entities.ICurve>();
        public TextEvent(string Caption, devDept.Geometry.Point3D bp, double h, devDept.Geometry.Plane plane, devDept.Geometry.Plane old) : base(Caption)
        {
            this.plane = plane;
            this.old = old;
            this.bp = bp;
            this.h = h;
            this.IgnoreAccept = true;
            // bp is converted to plane coordinates, and the first cursor is a line of length h
            // pointing straight up from there.
            plane.Project(bp, out u, out v);
            cursor = new DALVEREX.Genamo.Point2d(u, v); //u, v
            var end = cursor.Polar(Math.PI / 2, h);
            var Cursor = new devDept.Eyeshot.Entities.Line(plane, cursor.x, cursor.y, end.x, end.y);
            Ents.Add(Cursor);
            BevAPI.Viewport.Redraw();
        }

        

        public override void KeyPress(KeyPressEventArgs ke)
        {
            char charkey = ke.KeyChar;
            // Ctrl without Alt is ignored, and Escape (27) and Tab (9) are not typed.
            if (DALVEREX.DORROTRA.CoreAPI.IsControlDown() && !DALVEREX.DORROTRA.CoreAPI.IsAltDown())
            {
                return;
            }
            if (charkey == 27 || charkey == 9)
            {
                return;
            }
            if (charkey == '\n' || charkey == '\r')
            {
                // When Text matches this resource string, the event ends. Otherwise the outlines
                // are committed in red, Text is reset, and the baseline drops by 1.5 h (15 units
                // for h = 10) with u unchanged, so a fresh cursor sits at the start of the new
                // line.
                if (Text == Strings.Bev_Types_TextForm__0_011)
                {
                    End();
                }
                else
                {
                    
                    for (int i = 0; i < Ents.Count - 1; i++)
                        vp.Add((Entity)Ents[i], System.Drawing.Color.Red, false);
                    vp.Invalidate();
                    Ents.Clear();
                    Text = Strings.Bev_Types_TextForm__0_012;
                    v -= h * 1.5;
                    AddCursor();
                    return;
                }

            }
            else if (charkey == 8)
            {
                // Backspace drops one character; if the text is back at the reset value, or was
                // already empty, only the cursor is shown.
                if (Text.Length > 0)
                {
                    Text = Text.Substring(0, Text.Length - 1);
                    if (Text == Strings.Bev_Types_TextForm__0_012)
                    {
                        Ents.Clear();
                        AddCursor();
                    }
                    else
                        UpdateText();
                    return;
                }
                else
                {
                    Ents.Clear();
                    AddCursor();
                    return;
                }
            }
            Text += charkey;
            UpdateText();
        }
        private void AddCursor()
        {
            cursor = new DALVEREX.Genamo.Point2d(u, v);
            var end = cursor.Polar(Math.PI / 2, h);
            var Cursor = new devDept.Eyeshot.Entities.Line(plane, cursor.x, cursor.y, end.x, end.y);
            Ents.Add(Cursor);
            BevAPI.Viewport.Redraw();
        }
        /// <summary>
        /// Rebuilds Ents from scratch for the whole of Text. The text path at (u, v), aligned
        /// bottom-left with height h, is flattened with tolerance h/1000 (0.01 for h = 10), and
        /// each polyline becomes a LinearPath on the plane. The cursor is placed h/4 beyond the
        /// third value returned by GetTextBox.
        /// </summary>
        private void UpdateText()
        {
            var pr = new Turtle.PainterExtentsRecorder();
            var path = pr.GetTextPath(Text, u, v, h, 0, Turtle.TextAlign.BottomLeft, Turtle.Transform2.Identity);
            Ents.Clear();
            var cx = 0.0;
            var cy = 0.0;
            var width = pr.GetTextBox(Text, u, v, h, 0, Turtle.TextAlign.BottomLeft)[2];
            List<DALVEREX.Genamo.Poly2d> polys = new List<DALVEREX.Genamo.Poly2d>();
            DALVEREX.Genamo.Poly2d cur = new DALVEREX.Genamo.Poly2d();

            path.Flatten(h / 1000d, (x, y, op) =>
            {
                // MoveTo starts a new polyline and keeps any open one, Close marks the current one
                // closed, and every other operation adds a point.
                if (op == Turtle.FlattenPathOp.MoveTo)
                {
                    cx = x;
                    cy = y;
                    if (cur.NodeCount > 0)
                    {
                        polys.Add(cur);
                        cur = new DALVEREX.Genamo.Poly2d();
                    }
                    cur.Add(x, y);
                }
                else if (op == Turtle.FlattenPathOp.Close)
                {
                    if (cur.NodeCount > 0)
                    {
                        cur.Closed = true;
                        polys.Add(cur);
                    }
                    cur = new DALVEREX.Genamo.Poly2d();
                }
                else
                {
                    cur.Add(x, y);
                    cx = x;
                    cy = y;
                }
            });

            // A final polyline that was never closed is kept too.
            if (cur.NodeCount > 0)
                polys.Add(cur);
            foreach (var poly in polys)
            {
                List<devDept.Geometry.Point2D> ptsv = new List<devDept.Geometry.Point2D>();
                foreach (var pt in poly.ToPoints())
                    ptsv.Add(new devDept.Geometry.Point2D(pt.x, pt.y));
                var linp = new devDept.Eyeshot.Entities.LinearPath(plane, ptsv.ToArray());
                Ents.Add(linp);
            }
            var Cursor = new devDept.Eyeshot.Entities.Line(plane, width + h * 0.25, v, width + h * 0.25, v + h);
            Ents.Add(Cursor);
            BevAPI.Viewport.Redraw();
        }

        /// <summary>
        /// The sketch plane is reset only when no previous plane was passed in, and the pending
        /// outlines other than the cursor are still committed.
        /// </summary>
        public override void OnCancel()
        {
            if (old == null)
            {
                BevAPI.SetSketchPlane(null);
            }
            for (int i = 0; i < Ents.Count - 1; i++)
                vp.Add((Entity)Ents[i], System.Drawing.Color.Red, false);
            base.OnCancel();
        }

        /// <summary>
        /// Pending entities exist only in this overlay until they are committed with vp.Add.
        /// </summary>
        public override void DrawOverlayFull(DrawSceneParams myParams)
        {
            foreach(var ent in Ents)
                this.vp.Draw(ent, 1.0F, System.Drawing.Color.Red);
        }
    }
}
