/*
 * A header tab for one open Drawing in an RPTabControl, showing the file name and a close cross in
 * its rightmost 24 pixels. Its frame is drawn light or dark depending on whether it is the
 * control's ActiveDrawing or hovered. The mouse handlers keep highlight and overcross current and
 * invalidate, so OnPaint redraws, and a press on the cross sets crossclicked for other code to
 * read. It also lazily renders a thumbnail of the drawing's model space and keeps its tooltip in
 * the tab control's TipProvider.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DALVEREX.Genamo;
using System.Drawing.Drawing2D;
using System.IO;

namespace DALVEREX.DORROTRA.RPTools
{
    public class RPDrawingTab : UserControl
    {
        /// <summary>
        /// Width given to every new drawing tab.
        /// </summary>
        public static int DWidth = 125;
        public string caption;
        bool highlight = false;
        public bool overcross = false;
        public readonly RPTabControl TabControl;

        public Drawing drw;

        /// <summary>
        /// Set when a mouse press lands on the close cross. Nothing in this class clears it.
        /// </summary>
        public bool crossclicked = false;


      
        public string GetLastSaveDate
        {
            get
            {
                // Returns an empty string when the file does not exist on disk. Otherwise it joins
                // date and time with a non-breaking space so they stay together if the text wraps.
                if (System.IO.File.Exists(drw.FileName))
                {
                    var date = System.IO.File.GetLastWriteTime(drw.FileName);
                    return date.ToShortDateString() + "\x00A0" + date.ToShortTimeString();
                }
                return "";
            }
        }
        public RPDrawingTab(RPTabControl tabcontrol, Drawing drw)
        {
            DoubleBuffered = true;
            this.drw = drw;
            TabControl = tabcontrol;
            // The caption is the file name without its directory.
            caption = System.IO.Path.GetFileName(drw.FileName);
            Height = 24;
            Width = DWidth;
            Top = 0;
           
        }

        private System.Drawing.Image _image = null;

        public System.Drawing.Image Image
        {
            get
            {
                // Built on first read. If CreateImage fails it returns null, which leaves the
                // cache empty, so the next read tries again.
                if (_image == null)
                    _image = CreateImage();
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        private System.Drawing.Image CreateImage()
        {
            try
            {
               
                ImageDumper2 dumper = new ImageDumper2();
                List<Entity> ents = new List<Entity>();
                // Collects every entity in the model space list into a flat list for the dumper.
                CoreAPI.TraverseEntities(drw.ModelSpace.Data, delegate(LinkListNode<Entity> ent)
                {
                    ents.Add(ent.Data);
                });
                Extents2d wrect = DirectDrawUtil.VisibleWorldRect(this.drw);

                // This is the aspect ratio of the visible world area. For example, a 200 by 100
                // area gives ratio 2, height 360 and width 180, and the Bitmap below is then
                // created 360 pixels wide and 180 high.
                double ratio = wrect.Width / wrect.Height;

                int height = (int)(180.0 * ratio);
                int width = 180;

                if (ratio > 1.0)
                {
                    width = 180;
                    height = (int)(180.0 * ratio);
                }

                Bitmap newimage = new Bitmap(height, width);
                System.Drawing.Color c1 = ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop);
                System.Drawing.Color c2 = ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientBottom);

                // With a gradient background the dumper gets both gradient colours, otherwise only
                // the top one.
                if (CoreAPI.SystemVariables.GradientBackground)
                    dumper.CreateImage(
                        drw,
                        ents,
                        newimage.Width,
                        newimage.Height,
                        wrect,
                        newimage,
                        2, c1, c2, false, true);

                else
                    dumper.CreateImage(
                        drw,
                        ents,
                        newimage.Width,
                        newimage.Height,
                        wrect,
                        newimage,
                        2, c1, false, true);

                return newimage;
            }
            catch(Exception)
            {
                return null;
            }
           
        }

        public string ToolTipText
        {
            // The TipProvider holds the tooltip text, not this control. A null value becomes an
            // empty string in both directions.
            get { return TabControl.TipProvider.GetToolTip(this) ?? ""; }
            set
            {
                var text = value ?? "";
                TabControl.TipProvider.SetToolTip(this, text);
            }
        }



        protected override void OnPaint(PaintEventArgs e)
        {
            var yoffset = 0;

            RPDrawUtil.DrawTabFrame(e.Graphics, 0, yoffset, Width, Height - yoffset, highlight, TabControl.ActiveDrawing == this);

            var measure = e.Graphics.MeasureString(caption, Font);
            var theBrush = Enabled ? System.Drawing.Brushes.Black : System.Drawing.Brushes.SlateGray;
            // Text brush choice: black for the active drawing, the highlight brush when hovered,
            // otherwise the inactive brush. A disabled tab always ends with the inactive brush.
            if (TabControl.ActiveDrawing == this)
                theBrush = System.Drawing.Brushes.Black;
            else if (highlight)
                theBrush = RPDrawUtil.BrushHighlight;
            else
                theBrush = RPDrawUtil.BrushInactive;

            if (!Enabled) theBrush = RPDrawUtil.BrushInactive;

            // Text

            var textRect = new RectangleF(6, 5, Width-24, Height-10);

          

            // The hover square covers the same 24 pixel strip that OnMouseMove and OnMouseDown
            // test for the cross.
            if (overcross)
                e.Graphics.FillRectangle(RPDrawUtil.BrushHoover, Width - 24, 0, 24, 24);

            // The text box starts at x=6 and is Width-24 wide, so it ends before the cross, which
            // starts at Width-15.
            e.Graphics.DrawString(caption, Font, theBrush, textRect);

            // Close Icon

            var x2 = Width - 15;
            // The cross is a 7 by 7 X. At the default width of 125 it spans x 110 to 117 and y 8
            // to 15.
            var x1 = x2 + 7;
            var y1 = 8;
            var y2 = y1 + 7;

            e.Graphics.DrawLine(Pens.Black, x2, y1, x1, y2);
            e.Graphics.DrawLine(Pens.Black, x2, y2, x1, y1);

            
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            highlight = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Recomputed on every move so the hover square follows the pointer in and out of the
            // cross strip.
            overcross = e.X > Width - 24;
            
            Invalidate();
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Tested again on press, so a click counts on the cross even without a preceding move
            // event.
            overcross = e.X > Width - 24;

            if (overcross)
                crossclicked = true;

            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            highlight = false;
            // Leaving clears both hover states so the tab repaints plain.
            overcross = false;

            Invalidate();
            base.OnMouseLeave(e);
        }

    }
}
