/*
 * Draws one part definition as a tile: its outline is scaled to fit above a caption showing the
 * instance count, required quantity and on-sheet count, coloured by how on-sheet compares with
 * required. Hovering subscribes a world-redraw handler that highlights every instance of the
 * definition in model space, and leaving unsubscribes it. A left press dragged outside the tile
 * previews the outline at the cursor's world position, and releasing there adds a part entity at
 * that point. A double-click instead inserts one through the bump command. Both world overlays
 * depend on subscribing and unsubscribing static SystemEvents handlers in matching pairs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;

namespace Cam2d2
{
    class PartPanel : Panel
    {
        /// <summary>
        /// Fit from Calc.CalcFit for the rectangle from (0,30) to (w,h), leaving the strip below
        /// for the caption.
        /// </summary>
        Matrix2d matrix;
        GFXPath path;
        PartDef pdef;

        bool hover;

        EntityPart prt;
        public int onsheet;

        public string pname;

        DALVEREX.Genamo.Point2d Pos;
        bool Inside;
        /// <summary>
        /// -1 means not set; only the five-argument constructor assigns it.
        /// </summary>
        public int copies = -1;

        public PartPanel(PartDef pdef, int qty, int copies, int w, int h)
        {
            this.pdef = pdef;
            this.Qty = qty;
            this.copies = copies;
            this.Size = new System.Drawing.Size(w, h);
            Extents2d ext = new Extents2d(0, 30, w, h);
            matrix = Calc.CalcFit(ext, 4, pdef.Original.Extents);
            path = DirectDrawUtil.ToPath(pdef.Original);
            pname = pdef.Name;
        }

        public PartPanel(PartDef pdef, int qty, int w, int h)
        {
            this.pdef = pdef;
            this.Qty = qty;
            this.Size = new System.Drawing.Size(w, h);
            Extents2d ext = new Extents2d(0, 30, w, h);
            matrix = Calc.CalcFit(ext, 4, pdef.Original.Extents);
            path = DirectDrawUtil.ToPath(pdef.Original);
            pname = pdef.Name;
        }

        /// <summary>
        /// Takes the outline, fit, definition and quantity from a freshly built panel, so the
        /// existing control keeps its layout position; onsheet and copies are left unchanged.
        /// </summary>
        public void Replace(PartPanel p)
        {
            matrix = p.matrix;
            path = p.path;
            pdef = p.pdef;
            Qty = p.Qty;
            pname = pdef.Name;
        }

        public int Qty
        {
            get; set;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Subscribing before the soft redraw makes the highlight appear in that redraw.
            SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld1;
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            base.OnMouseEnter(e);
            hover = true;
            Refresh();
        }

        private void SystemEvents_OnRedrawWorld1(object sender, RedrawEventArgs e)
        {

            e.painter.Color = 0xFFFF00;
            e.painter.LineWidth = 3;

            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (ent) =>
            {
                var p = ent.Data as Cam2d2.EntityPart;
                if (p != null)
                    if (!p.Part.Part.VoidPart)
                        if (p.Part.Part.guid == pdef.guid)
                        {
                            Matrix2d add = new Matrix2d();
                            // When an instance's mirror flag differs from this definition's, the
                            // cached path is first mirrored about the x axis through (0,0) and
                            // (1,0), then mapped by the instance matrix and each ghost transform.
                            if (pdef.Mirror != p.Part.Part.Mirror)
                            {
                                add = Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(1, 0));
                            }
                            foreach (var mat in p.Tools.ComputeGhostTransforms())
                            {
                                // The painter transform is saved and restored for each ghost so
                                // transforms do not pile up across instances.
                                var oldt = e.painter.Transform;
                                e.painter.Transform = DirectDrawUtil.MatrixToTransform(add * p.Matrix * mat) * e.painter.Transform;
                                e.painter.DrawPathT(path);
                                e.painter.Transform = oldt;
                            }
                        }
            });
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld1;
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            base.OnMouseLeave(e);
            hover = false;
            Refresh();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Acts only during a drag started by OnMouseDown; Inside records whether the pointer
            // is still over the tile, which suppresses the world preview.
            if (MyMouseDown)
            {
                Cursor = Cursors.Hand;
                Inside = this.ClientRectangle.Contains(e.Location);
                Pos = GetPos(e.Location);
                CoreAPI.Redraw();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                MyMouseDown = false;
                CoreAPI.Redraw();
            }
        }

        bool MyMouseDown = false;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Presses are ignored while another user command is active.
            if (Program.MainForm.user_command_active)
                return;
            if (e.Button == MouseButtons.Left)
            {
                MyMouseDown = true;
                Inside = true;
                Pos = GetPos(e.Location);
                SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;
                SystemEvents.OnEscapePressed += SystemEvents_OnEscapePressed;
            }
        }

        /// <summary>
        /// Removes itself so it runs once per press; the world-redraw handler stays subscribed
        /// until mouse up.
        /// </summary>
        private void SystemEvents_OnEscapePressed(object sender, EventArgs e)
        {
            MyMouseDown = false;
            CoreAPI.Redraw();
            SystemEvents.OnEscapePressed -= SystemEvents_OnEscapePressed;
        }

        /// <summary>
        /// Ends any drag and inserts a new part with an identity matrix through CommandBump; when
        /// the prompt does not return true, nobump is set.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            MyMouseDown = false;
            Capture = false;
            SystemEvents.OnEscapePressed -= SystemEvents_OnEscapePressed;
            if (Program.MainForm.user_command_active)
                return;

            var ep = new EntityPart(pdef, new DALVEREX.Genamo.Matrix2d());

            var list = new System.Collections.Generic.List<LinkListNode<Entity>>();
            list.Add(new LinkListNode<DALVEREX.DORROTRA.Entity>() { Data = ep });
            bool nobump = !CoreAPI.GetUserYesNoCancel("part-insert/bump", true, false, true);
            CommandBump.Apply(list, nobump);

            CoreAPI.UnselectAll();
            Program.MainForm.ClearCommandInfo();
            CoreAPI.Redraw();

        }

        private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            // Holding Escape during a redraw also ends the drag, which hides the preview.
            if (CoreAPI.IsEscapeDown())
            {
                MyMouseDown = false;
                this.Cursor = Cursors.Default;
            }
            if (MyMouseDown && !Inside)
            {
                var p = e.painter;
                // Uses the fixed colour 117 unless the definition has its own colour and the
                // coloured-parts variable is on.
                Color color = ColorUtil.DORROTRAIntToColor(117);
                if (pdef.PartColor != null && CoreAPI.SystemVariables.ColoredParts)
                {
                    color = pdef.PartColor.Value;
                }
                p.Color = ColorUtil.ColorToRGB(color);
                p.LineWidth = 1;

                Transform2 old = p.Transform;
                // Offsets the outline by the cursor's world position, the same translation
                // OnMouseUp gives the new entity.
                p.Transform = Transform2.Translate(Pos.x, Pos.y) * p.Transform;

                p.FillPathT(path);

                p.Color = pdef.GetBorderColor();
                p.DrawPathT(path);
                p.Transform = old;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release without an accepted press, or after Escape cleared the flag, does nothing.
            if (!MyMouseDown)
            {
                return;
            }
            MyMouseDown = false;
            Cursor = Cursors.Default;
            SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;
            // A part is added only when released outside the tile; e.g. a release over the drawing
            // at world (120, 40) adds a part translated by (120, 40).
            if (!Inside)
            {
                var ep = new EntityPart(pdef, new DALVEREX.Genamo.Matrix2d());
                ep.Transform(Matrix2d.CreateTranslation(Pos.x, Pos.y));
                CoreAPI.CurrentDrawing.AddEntity(ep);
                CoreAPI.Redraw();
            }

        }

        /// <summary>
        /// Converts tile coordinates to screen, then to main panel client coordinates, flips Y, and
        /// maps the result to drawing world coordinates.
        /// </summary>
        private DALVEREX.Genamo.Point2d GetPos(Point loc)
        {
            var scrPoint = PointToScreen(loc);
            var mainPoint = Program.MainForm.MainPanel.PointToClient(scrPoint);
            return DirectDrawUtil.ToWorld(CoreAPI.CurrentDrawing, mainPoint.X, Program.MainForm.FlipY(mainPoint.Y));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (hover)
            {
                e.Graphics.Clear(Color.FromArgb(231, 231, 231));
            }
            else
            {
                e.Graphics.Clear(BackColor);
            }
            // The caption uses the bottom 28 pixels, below the outline's fit area.
            RectangleF Rec = new RectangleF(0, Height - 28, Width, 28);
            StringFormat sh = new StringFormat();
            sh.LineAlignment = StringAlignment.Center;
            sh.Alignment = StringAlignment.Center;
            var q2 = pdef.Quantity;
            var brush2 = Brushes.Black;
            var font = this.Font;
            string s2 = ad.ajm.fnw() + this.Qty.ToString() + ad.ajm.dox() + q2.ToString() + ad.ajm.fnx() + onsheet.ToString();
            // Green and bold when on-sheet equals the required quantity, red when fewer, black
            // when more; e.g. quantity 5 with 3 on sheets is red.
            if (onsheet == q2)
            {
                brush2 = Brushes.Green;
                font = new Font(font, FontStyle.Bold);
            }
            else if (onsheet < q2)
            {
                brush2 = Brushes.Red;
            }
            var s3 = pdef.Name;
            // Names longer than 20 characters are cut to their first 20 plus a suffix.
            if (s3.Length > 20)
            {
                s3 = s3.Substring(0, 20) + ad.ajm.dvf();
            }
            e.Graphics.DrawString(s3 + ad.ajm.dne() + s2, font, brush2, Rec, sh);
            using (var p = new PainterGDIPlus(this))
            {
                Color color = ColorUtil.DORROTRAIntToColor(117);
                if (pdef.PartColor != null && CoreAPI.SystemVariables.ColoredParts)
                {
                    color = pdef.PartColor.Value;
                }
                // Passes the fit matrix's linear part and translation (m02, m12) to the painter so
                // the outline lands inside the fit area.
                p.Transform = new Transform2(matrix.m00, matrix.m10, matrix.m01, matrix.m11, matrix.m02, matrix.m12);
                p.Color = ColorUtil.ColorToRGB(color);
                p.FillPathT(path);

                p.Color = pdef.GetBorderColor();
                p.DrawPathT(path);
            }
        }
    }
}
