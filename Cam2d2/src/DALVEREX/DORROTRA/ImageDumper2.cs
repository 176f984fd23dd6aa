/*
 * Renders lists of drawing entities into pixel images, either onto a new or caller-supplied image
 * or onto any Painter. Every public CreateImage overload ends in the Painter overload that takes
 * two background colours. That overload paints the background, finds the world extents when none
 * are given, and optionally sorts by Z. It then sets a transform from CenterRectInRect that fits
 * the extents into the surface and lets each visible entity draw itself. Overloads that take no
 * Drawing use CoreAPI.CurrentDrawing.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Imaging;

using Turtle;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public class ImageDumper2
    {
        public ImageDumper2() { }

        public Bitmap CreateImage(
            Drawing drawing,
            List<Entity> entities,
            int width,
            int height,
            Extents2d ext,
            int borderpixels,
            Color backcolor,
            bool antialias,
            bool fill = true)
        {
            // The picture holds the image and the painter draws into it. The painter is disposed
            // before the image is read, and the "as" cast yields null if the image is not a
            // Bitmap.
            var pgp = new Turtle.PictureGDIPlus(width, height);
            using (var p = new Turtle.PainterGDIPlus(pgp))
            {
                CreateImage(drawing, p, entities, ext, borderpixels, backcolor, antialias, fill);
            }
            return pgp.Image as Bitmap;
        }

        public void CreateImage(
            Drawing drawing,
            Painter painter,
            List<Entity> entities,
            Extents2d ext,
            int borderpixels,
            Color backcolor,
            bool antialias,
            bool fill = true,
            bool zsort = true)
        {
            // Passing the same colour twice makes c1 equal c2 in the next overload, so the
            // background is a plain clear rather than a gradient.
            CreateImage(
                drawing,
                painter,
                entities,
                ext,
                borderpixels,
                backcolor,
                backcolor,
                antialias,
                fill,
                zsort);
        }

        public void CreateImage(
            Drawing drawing,
            Painter painter,
            List<Entity> entities,
            Extents2d ext,
            int borderpixels,
            Color backcolor1,
            Color backcolor2,
            bool antialias,
            bool fill = true,
            bool zsort = true)
        {
            // A Transparent first colour is encoded as -1 and always goes to Clear, whatever the
            // second colour is.
            int c1;
            if (backcolor1 == Color.Transparent) c1 = -1;
            else c1 = GFXUtil.EncodeRGB(backcolor1.R, backcolor1.G, backcolor1.B);
            // Alpha is dropped by the encoding. For example, white and white give c1 == c2 and a
            // Clear, while white and blue give a gradient with blue passed first and white second.
            int c2 = GFXUtil.EncodeRGB(backcolor2.R, backcolor2.G, backcolor2.B);
            if (c1 == -1 || c1 == c2)
            {
                painter.Clear(c1);
            }
            else painter.FillGradientRectangle(0, 0, painter.Width, painter.Height, c2, c1);

            // The background is already painted, so an empty list still yields a filled image. In
            // that case AntiGrain is left untouched.
            if (entities.Count == 0) return;

            if (antialias)
            {
                painter.AntiGrain = true;
            }

            // Sorting a copy leaves the caller's list order unchanged.
            List<Entity> sorted = new List<Entity>(entities);
            
            // The object cast makes this a reference check that bypasses any overloaded ==.
            // Extents built here include hidden entities.
            if ((object)ext == null)
            {
                Extents2d b = new Extents2d();
                foreach (var item in entities)
                {
                    b.Append(item.Extents);
                }
                ext = b;
            }

            if (zsort)
            {
                // Lower Z is drawn first, so it ends up underneath. List.Sort is not stable, so
                // entities with equal Z may draw in any order.
                sorted.Sort(delegate (Entity a, Entity b) {
                    return a.Z.CompareTo(b.Z);
                });
            }

            // The frame is the whole painter surface in pixels, so borderpixels is a pixel margin
            // on every side.
            painter.Transform = CenterRectInRect(
                new Extents2d(0, 0, painter.Width, painter.Height),
                    borderpixels, ext);

            // One RegenData, carrying the fill flag, is shared by every entity in this pass.
            var regendata = new RegenData(drawing);
            regendata.Fill = fill;

            DirectDrawMode dDrawMode = DirectDrawMode.Normal;
            // Only PlotterAggregate painters get Plot mode; all others draw in Normal mode.
            if (painter is PlotterAggregate) dDrawMode = DirectDrawMode.Plot;

            foreach (var ent in sorted)
            {
                if (!IsEntityVisible(ent)) continue;
                // Tag holds the entity currently drawing, and after the loop it still holds the
                // last one.
                painter.Tag = ent;
                ent.DirectDraw(painter, regendata, dDrawMode, drawing);
            }
        }


        public void CreateImage(
            Drawing drw,
            List<Entity> entities,
            int width,
            int height,
            Extents2d ext,
            Image image,
            int borderpixels,
            Color topcolor,
            Color botcolor,
            bool antialias,
            bool fill = true)
        {
            // The caller owns the image, which is drawn on in place. Both the Graphics and the
            // painter are disposed before returning.
            using (Graphics g = Graphics.FromImage(image))
            {
                using (var p = new Turtle.PainterGDIPlus(g))
                {
                    CreateImage(drw, p, entities, ext, borderpixels, topcolor, botcolor, antialias, fill);
                }
            }
        }

        public void CreateImage(
            Drawing drw,
            List<Entity> entities,
            int width,
            int height,
            Extents2d ext,
            Image image,
            int borderpixels,
            Color backcolor,
            bool antialias,
            bool fill = true)
        {
            using (Graphics g = Graphics.FromImage(image))
            {
                using (var p = new Turtle.PainterGDIPlus(g))
                {
                    CreateImage(drw, p, entities, ext, borderpixels, backcolor, antialias, fill);
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but the drawing comes from CoreAPI.CurrentDrawing.
        /// </summary>
        public void CreateImage(
            List<Entity> entities,
            int width,
            int height,
            Extents2d ext,
            Image image,
            int borderpixels,
            Color backcolor,
            bool antialias,
            bool fill = true)
        {
            using (Graphics g = Graphics.FromImage(image))
            {
                using (var p = new Turtle.PainterGDIPlus(g))
                {
                    CreateImage(CoreAPI.CurrentDrawing, p, entities, ext, borderpixels, backcolor, antialias, fill);
                }
            }
        }

        private bool IsEntityVisible(Entity ent)
        {
            // Null entries are skipped. An entity without a layer counts as visible; otherwise the
            // layer's Visible flag decides.
            if (ent == null) return false;
            if ((object)ent.Layer == null) return true;
            return ent.Layer.Data.Visible;
        }

        public Image CreateImage(
            List<Entity> entities,
            int width,
            int height,
            int borderpixels,
            Color backcolor,
            bool antialias,
            bool fill = true)
        {
            // Unlike the null-extents path in the painter overload, only visible entities
            // contribute to the fitted extents here.
            Image image = new Bitmap(width, height);
            Extents2d ext = new Extents2d();

            foreach (Entity e in entities)
            {
                if (IsEntityVisible(e))
                {
                    Extents2d b = e.Extents;
                    ext.Append(b);
                }
            }

            CreateImage(
                entities,
                width,
                height,
                ext,
                image,
                borderpixels,
                backcolor,
                antialias,
                fill);

            return image;
        }

        /// <summary> Return a transform to move rect from frame to tofit. </summary>
        /// <param name="frame">the frame to fit into.</param>
        /// <param name="borderpixels">maintain a margin around the frame</param>
        /// <param name="tofit">The rectangle that fits into the center of frame.</param>
        static Transform2 CenterRectInRect(Extents2d frame, int borderpixels, Extents2d tofit)
        {
            double tw = Math.Max(0.01, tofit.Width);
            double th = Math.Max(0.01, tofit.Height);

            // The border is kept on each side of the frame. For example, a 200 px surface with
            // border 10 leaves 180 px usable. The 1e-9 floor keeps the scale positive when the
            // border is larger than the frame.
            double sx = Math.Max(0.000000001, (frame.Width - borderpixels * 2) / tw);
            // Taking the smaller of sx and sy means both axes fit inside the margins and the
            // aspect ratio is kept.
            double sy = Math.Max(0.000000001, (frame.Height - borderpixels * 2) / th);

            // By default this transform will center an entity or group of entities based on the center of the extents and not the geometric center of the items.
            return Transform2.Translate(frame.Center.X - tofit.Center.X, frame.Center.Y - tofit.Center.Y)
                * Transform2.Translate(-frame.Center.x, -frame.Center.y)
                * Transform2.Scale(Math.Min(sx, sy))
                * Transform2.Translate(frame.Center.x, frame.Center.y);
        }

        /// <summary>
        /// The previews' frame: the border, in pixels, of the sheet preview.
        /// </summary>
        public static class mathod
        {
            /// <summary>
            /// A public constant with the value 3.
            /// </summary>
            public const int rendererdirectraytracing = 3;
        }

        /// <summary>
        /// The entities filling a transparent picture of the given size (a thumbnail).
        /// </summary>
        public Bitmap CreateImage(List<Entity> entities, int width, int height)
        {
            // These extents include hidden entities, although hidden ones are skipped when
            // drawing.
            Extents2d ext = new Extents2d();
            foreach (Entity e in entities)
                ext.Append(e.Extents);
            // Draws with a 1 pixel border, a transparent background cleared via -1, antialiasing
            // on and fill left at its default of true.
            return CreateImage(CoreAPI.CurrentDrawing, entities, width, height, ext, 1, Color.Transparent, true);
        }
    }
}
