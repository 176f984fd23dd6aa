/*
 * Places a raster picture in the drawing as a CAD entity. The picture is kept in its own pixel
 * space, and one Matrix2d maps it into drawing coordinates, so drawing, picking, extents, grips,
 * stretching and saving all go through that matrix. GetCorners is the step most members share: it
 * maps the pixel rectangle's origin and its width and height edges through the matrix, and returns
 * the four corners in order around the rectangle. Transform and Stretch only replace or extend the
 * matrix and never touch the pixels. Saving stores each distinct picture once as base64 JPEG under
 * a shared binaries element and refers to it by an integer id, which loading resolves through the
 * reader's object cache.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Turtle;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class EntityImage : Entity, IDrawingXmlIO
    {
        /// <summary>
        /// The copy constructor and Copy share this picture rather than copying it, so several
        /// entities can point at one picture; the XML writer's cache, keyed by this object, then
        /// stores it only once.
        /// </summary>
        private Turtle.Picture picture;
        /// <summary>
        /// Maps picture pixels to drawing coordinates. The constructors compose scale, rotation and
        /// translation in that order, so a matrix multiplied on the left acts in pixel space and
        /// one multiplied on the right acts in drawing space.
        /// </summary>
        private Matrix2d matrix;

        public Turtle.Picture Picture
        {
            get { return picture; }
        }

        /// <summary>
        /// Leaves picture and matrix null; ReadFromXml sets both, and GetCorners throws until a
        /// picture exists.
        /// </summary>
        public EntityImage()
        {
            Z = -3f;
        }

        public EntityImage(Turtle.Picture p)
        {
            picture = p;
            matrix = new Matrix2d();
            Z = -3f;
        }

        /// <summary>
        /// Converts the GDI+ image into a display picture through a temporary display painter. It
        /// then builds the placement: scale first, then rotate by angle, then move to (x, y), so
        /// (x, y) is where pixel (0, 0) lands.
        /// </summary>
        public EntityImage(Image i, double x, double y, double angle, double xscale, double yscale)
        {
            Z = -3f;
            Turtle.PictureGDIPlus p = new Turtle.PictureGDIPlus(i);
            using (Turtle.Painter painter = CoreAPI.GFX.CreateDisplayPainter())
            {
                picture = painter.CreatePictureFromSoftPicture(p.ToSoftPicture());
            }
            matrix = Matrix2d.CreateScaling(xscale, yscale) * Matrix2d.CreateRotation(angle) * Matrix2d.CreateTranslation(x, y);
        }

        /// <summary>
        /// Copies m so that later changes to the caller's matrix do not move this image.
        /// </summary>
        public EntityImage(Turtle.Picture p, Matrix2d m)
        {
            Z = -3f;
            picture = p;
            matrix = new Matrix2d(m);
        }

        public EntityImage(Turtle.Picture p, double x, double y, double angle, double xscale, double yscale)
        {
            Z = -3f;
            picture = p;
            matrix = Matrix2d.CreateScaling(xscale, yscale) * Matrix2d.CreateRotation(angle) * Matrix2d.CreateTranslation(x, y);
        }

        /// <summary>
        /// Shares the picture with e but takes its own copy of the matrix, so transforming the copy
        /// leaves e where it is.
        /// </summary>
        public EntityImage(EntityImage e) : base(e)
        {
            picture = e.picture;
            matrix = new Matrix2d(e.matrix);
        }

        ~EntityImage()
        {
        }

        /// <summary>
        /// Passes the display picture through a soft picture to produce a new GDI+ image on every
        /// call.
        /// </summary>
        public Image GetImage()
        {
            return new PictureGDIPlus(this.Picture.ToSoftPicture()).Image;
        }

        /// <summary>
        /// This function is called when this entity is double clicked.
        /// </summary>
        public override void OnDoubleClick(LinkListNode<Entity> self)
        {
            DORROTRA.CAD.ImageTracer.CommandImageTracer.Apply(self.Data as EntityImage);
        }

        public Matrix2d Matrix
        {
            get { return this.matrix; }
        }

        /// <summary>
        /// p1 is the mapped pixel origin, p2 lies one width along, p3 is the corner opposite p1,
        /// and p4 lies one height from p1, so p1 to p4 walk the edge once. An extra xmatrix is
        /// applied after the entity's matrix without changing it. Example: a 200 x 100 picture with
        /// only a scaling of 2 gives (0,0), (400,0), (400,200) and (0,200).
        /// </summary>
        public void GetCorners(out Point2d p1, out Point2d p2, out Point2d p3, out Point2d p4, Matrix2d xmatrix = null)
        {
            if (picture != null)
            {
                Matrix2d m;
                if (xmatrix == null)
                    m = matrix;
                else
                    m = matrix * xmatrix;
                // The edges are mapped as vectors and added to the mapped origin, so rotation and
                // scaling carry into every corner.
                Vector2d xv = new Vector2d(picture.Width, 0.0);
                Vector2d yv = new Vector2d(0.0, picture.Height);
                p1 = Point2d.Origo;
                p1.Transform(m);
                xv.Transform(m);
                yv.Transform(m);
                p2 = p1 + xv;
                p3 = p2 + yv;
                p4 = p3 + (-xv);
            }
            else
                throw new Exception("Ei picture!");
        }

        /// <summary>
        /// Adds nothing to the base regeneration; the result only reports whether the base
        /// succeeded.
        /// </summary>
        public override bool Regenerate(Turtle.Painter painter)
        {
            if (!base.Regenerate(painter))
                return false;

            return true;
        }

        public override void DirectDraw(Turtle.Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            Regenerate(painter);

            Point2d topleft, topright, bottomleft, bottomright;
            GetCorners(out topleft, out topright, out bottomleft, out bottomright, null);

            SetDirectPainterAttribs(painter, regdata, drawmode);

            // When selected, draws a filled quad over the image in the current attributes and
            // outlines it in white, instead of drawing the pixels.
            if (drawmode == DirectDrawMode.Selected)
            {
                Turtle.GFXPath path = new Turtle.GFXPath();
                path.MoveTo(topleft.x, topleft.y);
                path.LineTo(topright.x, topright.y);
                path.LineTo(bottomleft.x, bottomleft.y);
                path.LineTo(bottomright.x, bottomright.y);
                path.CloseSubPath();
                painter.FillPathT(path);
                painter.Color = 0xFFFFFF;
                painter.DrawPathT(path);
            }
            else
            {
                Turtle.Transform2 trsaved = painter.Transform;
                // Prepends the entity matrix to the painter's transform so the picture can be
                // drawn at its own (0, 0) in pixel units. The transform and the antialiasing
                // setting are both restored afterwards, so entities drawn next are unaffected.
                painter.Transform = new Turtle.Transform2(matrix.m00, matrix.m10, matrix.m01, matrix.m11, matrix.m02, matrix.m12) * trsaved;
                bool saveag = painter.AntiGrain;
                painter.AntiGrain = true;
                painter.DrawPictureT(picture, 0.0, 0.0);
                painter.AntiGrain = saveag;
                painter.Transform = trsaved;
            }
        }

        /// <summary>
        /// Grip 0 sits on the mapped pixel origin and grip 1 on the opposite corner; Stretch and
        /// SketchStretched pick the fixed corner from these ids.
        /// </summary>
        public override void GetGripPoints(List<Grip> grips)
        {
            Point2d topleft, topright, bottomleft, bottomright;
            GetCorners(out topleft, out topright, out bottomleft, out bottomright, null);
            grips.Add(new Grip(0, topleft.x, topleft.y));
            grips.Add(new Grip(1, bottomleft.x, bottomleft.y));
        }

        /// <summary>
        /// Multiplies on the right, so tmat acts in drawing space after the existing placement.
        /// </summary>
        public override void Transform(Matrix2d tmat)
        {
            Uncache();
            this.matrix *= tmat;
        }

        public override Entity Copy()
        {
            return new EntityImage(this);
        }

        /// <summary>
        /// Axis-aligned bounds of the four mapped corners, so a rotated image gets a box larger
        /// than the picture itself.
        /// </summary>
        public override Extents2d Extents
        {
            get
            {
                Point2d topleft, topright, bottomleft, bottomright;
                GetCorners(out topleft, out topright, out bottomleft, out bottomright, null);
                Extents2d ext = new Extents2d();
                ext.Append(topleft);
                ext.Append(topright);
                ext.Append(bottomleft);
                ext.Append(bottomright);
                return ext;
            }
        }

        /// <summary>
        /// Previews a stretch with XOR lines without keeping any change. The matrix is swapped for
        /// the stretched one only while the corners are computed, and then restored.
        /// </summary>
        public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            Turtle.Painter painter = s.GetPainter();
            // Two or more grips mean both corners are being dragged, so the preview shows the
            // whole image moved by stretch.
            if (grips.Count >= 2)	// Siirto?
            {
                using (new DirectSketch(painter, Matrix2d.CreateTranslation(stretch.x, stretch.y)))
                {
                    DirectDraw(painter, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }
            else
            {
                Grip g = grips[0];
                Matrix2d save = matrix;
                Point2d pos = new Point2d(g) + stretch;

                Vector2d xv = new Vector2d(picture.Width, 0.0);
                Vector2d yv = new Vector2d(0.0, picture.Height);
                Point2d origo = Point2d.Origo;
                xv.Transform(matrix);
                yv.Transform(matrix);
                origo.Transform(matrix);
                // dx and dy are the dragged position's parameters along the mapped width and
                // height edges. With Shift held down, dy copies dx so the aspect ratio is kept.
                double dx = new Line2d(origo, origo.Polar(xv.Angle, xv.Length)).Param(pos);
                double dy;
                if (CoreAPI.IsShiftDown())
                    dy = dx;
                else
                    dy = new Line2d(origo, origo.Polar(yv.Angle, yv.Length)).Param(pos);
                // Grip 0 scales by 1 - dx and 1 - dy about pixel (Width, Height), keeping the
                // opposite corner fixed; grip 1 scales by dx and dy about pixel (0, 0). Example:
                // dx = 0.25 on grip 0 gives a width scale of 0.75. The scaling is multiplied on
                // the left, so it acts in pixel space before rotation and placement.
                if (g.ID == 0)		// Toinen ylävasen nurkka on tunnisteella 0
                    matrix = Matrix2d.CreateScaling(1.0 - dx, 1.0 - dy,
                        new Point2d(picture.Width, picture.Height)) * matrix;
                else if (g.ID == 1)		// Toinen ympärillä karana oleva nurkka on tunnisteella 1
                    matrix = Matrix2d.CreateScaling(dx, dy, Point2d.Origo) * matrix;

                Point2d topleft, topright, bottomleft, bottomright;
                GetCorners(out topleft, out topright, out bottomleft, out bottomright, null);
                // Restores the saved matrix so the preview leaves the entity unchanged.
                matrix = save;
                painter.DrawLineT(topleft.x, topleft.y, topright.x, topright.y);
                painter.DrawLineT(topright.x, topright.y, bottomleft.x, bottomleft.y);
                painter.DrawLineT(bottomleft.x, bottomleft.y, bottomright.x, bottomright.y);
                painter.DrawLineT(bottomright.x, bottomright.y, topleft.x, topleft.y);
            }
        }

        /// <summary>
        /// Uses the same computation as SketchStretched but keeps the new matrix. With no grips the
        /// image stays as it is; with two or more it is moved.
        /// </summary>
        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            if (grips.Count < 1)
                return;
            else if (grips.Count >= 2)	// Siirto?
            {
                Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
            }
            else
            {
                Grip g = grips[0];
                Point2d pos = new Point2d(g) + stretch;

                Vector2d xv = new Vector2d(picture.Width, 0.0);
                Vector2d yv = new Vector2d(0.0, picture.Height);
                Point2d origo = Point2d.Origo;
                xv.Transform(matrix);
                yv.Transform(matrix);
                origo.Transform(matrix);
                double dx = new Line2d(origo, origo.Polar(xv.Angle, xv.Length)).Param(pos);
                double dy;
                if (CoreAPI.IsShiftDown())
                    dy = dx;
                else
                    dy = new Line2d(origo, origo.Polar(yv.Angle, yv.Length)).Param(pos);
                if (g.ID == 0)		// Toinen ylävasen nurkka on tunnisteella 0
                    matrix = Matrix2d.CreateScaling(1.0 - dx, 1.0 - dy,
                        new Point2d(picture.Width, picture.Height)) * matrix;
                else if (g.ID == 1)		// Toinen ympärillä karana oleva nurkka on tunnisteella 1
                    matrix = Matrix2d.CreateScaling(dx, dy, Point2d.Origo) * matrix;
            }
        }

        public override Region2d ToRegion(double tolerance)
        {
            Point2d topleft, topright, bottomleft, bottomright;
            GetCorners(out topleft, out topright, out bottomleft, out bottomright, null);
            Poly2d p = new Poly2d();
            p.Add(topleft);
            p.Add(topright);
            p.Add(bottomleft);
            p.Add(bottomright);
            p.Closed = true;
            Region2d reg = new Region2d();
            reg.AddRaw(p);
            return reg;
        }

        /// <summary>
        /// The binaries element is shared by the whole document and created on first use. The
        /// object cache, keyed by picture, makes each picture be encoded once, and every entity
        /// that uses it writes the same integer id.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            wd.WriteMatrix(where, XmlNames.IMG_MATRIX, matrix);

            XmlNode binaries = wd.Root[XmlNames.BINARIES];
            if (binaries == null)
            {
                binaries = wd.Document.CreateElement(XmlNames.BINARIES);
                wd.Root.AppendChild(binaries);
            }
            int id = 0;
            if (!wd.ObjectCache.TryGetValue(picture, out id))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (PictureGDIPlus pg = new PictureGDIPlus(picture.ToSoftPicture()))
                    {
                        // JPEG is lossy, so a picture that is saved and reloaded can differ
                        // slightly in pixels from the one drawn before saving.
                        pg.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                        string base64str = Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
                        XmlElement fidel = wd.CreateFIDObject(binaries, XmlNames.PICTURE, picture, out id);
                        fidel.InnerText = base64str;
                    }
                }
            }
            wd.WriteInteger(where, XmlNames.PICTURE, id);
        }

        /// <summary>
        /// Looks up the id in the reader's object cache first. Only on a miss does it search the
        /// binaries children for a matching ID attribute, decode the base64, build a display
        /// picture and cache it for the next entity with the same id.
        /// </summary>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            matrix = rd.ReadMatrix(where, XmlNames.IMG_MATRIX, null);

            int id = rd.ReadInteger(where, XmlNames.PICTURE);
            object o;
            if (!rd.ObjectCache.TryGetValue(id, out o))
            {
                XmlElement binaries = rd.Document.DocumentElement[XmlNames.BINARIES];
                if (binaries == null)
                    throw new Exception(String.Concat("No binaries element found while loading Picture #", id));

                // The id is compared as text against each child's ID attribute.
                string idstr = id.ToString().Trim();
                foreach (XmlNode child in binaries.ChildNodes)
                {
                    XmlAttribute fidatt = child.Attributes[XmlNames.ID];
                    if (fidatt == null || fidatt.Value != idstr)
                        continue;
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(child.InnerText));
                    using (Turtle.Painter painter = CoreAPI.GFX.CreateDisplayPainter())
                    {
                        picture = painter.CreatePictureFromStream(ms);
                    }
                    ms.Dispose();
                    rd.ObjectCache[id] = picture;
                }
            }
            else
                picture = o as Turtle.Picture;
        }

        /// <summary>
        /// Width and height are the drawing-unit distances from p1 to p2 and from p1 to p4, the
        /// angle is that of the width edge, and the last two lines give the picture's size in
        /// pixels.
        /// </summary>
        public override void WriteInfo()
        {
            CoreAPI.WriteInfoLine(LTF.Image.ToUpper());
            base.WriteInfo();
            Point2d p1, p2, p3, p4;
            GetCorners(out p1, out p2, out p3, out p4, null);
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            CoreAPI.WriteInfoLine(LTF.Width + ": " + Format.DistToString(drw, p1.Distance(p2), false, true));
            CoreAPI.WriteInfoLine(LTF.Height + ": " + Format.DistToString(drw, p1.Distance(p4), false, true));
            CoreAPI.WriteInfoLine(LTF.Angle + ": " + Format.AngleToString(drw, p1.Angle(p2), false, true));
            CoreAPI.WriteInfoLine(LTF.WidthInPixels + ": " + picture.Width.ToString());
            CoreAPI.WriteInfoLine(LTF.HeightInPixels + ": " + picture.Height.ToString());
        }

        /// <summary>
        /// The four corners (see the overload), by the entity's own matrix only.
        /// </summary>
        public void GetCorners(out Point2d p1, out Point2d p2, out Point2d p3, out Point2d p4)
        {
            GetCorners(out p1, out p2, out p3, out p4, null);
        }
    }
}
