/*
 * Models a tube as a drawing entity: a closed cross-section contour extruded along Z for Length,
 * placed in the plan at pos, carrying a list of cut features. In plan view the contour is rotated
 * by -Rotation, reduced to its Y range, and laid out as a box along X. That box is then turned by
 * cachedTubeDir quarter turns and moved to pos, and Extents applies the same turn. Feature lines
 * come from Tube3d once into feature_geoms and are split into top and bottom paths by normal
 * direction. Transform calls Uncache, so the next DirectDraw rebuilds the cached paths, while XML
 * and Lisp output write the contour node by node and pass each feature to its own writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Turtle;
using System.Xml;
using System.IO;
using System.Drawing;
using DALVEREX;

namespace Cam2d2.Tube
{
    public class EntityTube : Entity
    {
        /// <summary>
        /// Start of the tube in the plan; Extents and DisplayMatrix translate by it, and it is also
        /// the only grip.
        /// </summary>
        public Point2d pos = new Point2d(0, 0);
        public Poly2d Contour;
        public double Length = 1000.0;
        public List<TubeFeature> Features = new List<TubeFeature>();
        public double Rotation = 0.0; // This is angle of contour from the tube cross section position.
        public object Camera = null;
        /// <summary>
        /// Changed only in DirectDraw, from machine.TubeDirection; until the first draw it stays 0,
        /// so Extents assume the X layout.
        /// </summary>
        private int cachedTubeDir = 0; // 0 = X, 1 = Y, 2 = -Y, 3 = -X

        public EntityTube() { }

        /// <summary>
        /// Stays null until UpdateFeatureGeometries runs; Uncache does not clear it, so feature
        /// edits show only after it is rebuilt.
        /// </summary>
        private List<DALVEREX.Genamo.Pair<Line3d, Vector3d>> feature_geoms; // Feature geometry lines with their normals

        /// <summary>
        /// With raw set, the contour is kept by reference with no closed check or orientation
        /// change, and pos stays at the origin. Otherwise an open contour throws, and the copy is
        /// forced counter-clockwise.
        /// </summary>
        public EntityTube(Poly2d contour, double length, Point2d pos, bool raw = false)
        {
            if (raw)
            {
                Contour = contour;
                Length = length;
            }
            else
            {
                if (!(contour.Closed))
                {
                    throw new Exception(ad.ajm.zit());
                }
                Contour = new Poly2d(contour);
                Contour.Direction = DALVEREX.Genamo.Direction.CounterClockwise;
                Length = length;
                this.pos = new Point2d(pos);
            }
        }

        /// <summary>
        /// Deep copies contour, pos and every feature, but not feature_geoms, cached paths or
        /// cachedTubeDir. The copy therefore rebuilds its geometry on its first draw.
        /// </summary>
        public EntityTube(EntityTube tocopy)
            : base(tocopy)
        {
            Contour = new Poly2d(tocopy.Contour);
            Length = tocopy.Length;
            Rotation = tocopy.Rotation;
            pos = new Point2d(tocopy.pos);
            foreach (var feature in tocopy.Features)
            {
                Features.Add(feature.Copy());
            }
        }

        /// <summary>
        /// Builds one Tube3d for all features and keeps each returned edge with a copy of its
        /// owner's normal. The boolean output of GetGeometry is discarded.
        /// </summary>
        internal void UpdateFeatureGeometries()
        {
            feature_geoms = new List<Pair<Line3d, Vector3d>>();
            Tube3d tube = new Tube3d(this, true);
            foreach (TubeFeature feature in Features)
            {
                bool bolied;
                foreach (FeatureGeometry fgeom in feature.GetGeometry(this, tube, out bolied, GeometryFlags.IgnoreNoStraightCutFlag))
                {
                    Vector3d normal = new Vector3d(fgeom.Owner.Normal);

                    feature_geoms.Add(new Pair<Line3d, Vector3d>(new Line3d(fgeom.Start, fgeom.End), normal));
                }
            }
        }

        /// <summary>
        /// A single grip with ID 0; Stretch and SketchStretched act only when exactly this grip is
        /// dragged.
        /// </summary>
        public override void GetGripPoints(List<Grip> grips)
        {
            grips.Add(new Grip(0, pos));
        }

        /// <summary>
        /// Only pos is transformed; contour, Length and Rotation are left unchanged, so a rotating
        /// matrix moves the tube start without turning the tube itself.
        /// </summary>
        public override void Transform(Matrix2d matrix)
        {
            Uncache();
            pos.Transform(matrix);
        }

        public override Entity Copy()
        {
            return new EntityTube(this);
        }

        /// <summary>
        /// Rotates a copy of the contour by -Rotation and returns its Y range. For example, a 40 by
        /// 40 square centred on the origin with Rotation 0 gives min -20 and max 20.
        /// </summary>
        private void GetProjectedMinMax(out double min, out double max)
        {
            Poly2d c2 = new Poly2d(Contour);
            Matrix2d xform = Matrix2d.CreateRotation(-Rotation);
            c2.Transform(xform);
            Extents2d ext = c2.Extents;
            min = ext.Bottom;
            max = ext.Top;
        }

        public override Extents2d Extents
        {
            get
            {
                double min, max;
                GetProjectedMinMax(out min, out max);

                Extents2d ext;
                // Each case is the base box (0,min)-(Length,max) turned by cachedTubeDir quarter
                // turns. For example, with min -20, max 20, Length 1000 and direction 1, the box
                // is (-20,0)-(20,1000) before pos is added.
                switch (cachedTubeDir) {
                    case 1: // Y verticaal
                        ext = new Extents2d(-max, 0, -min, Length);
                        break;
                    case 2: // -Y verticaal
                        ext = new Extents2d(-Length, -max, 0, -min);
                        break;
                    case 3: // -X verticaal
                        ext = new Extents2d(min, -Length, max, 0);
                        break;
                    default: // X horisontaal
                        ext = new Extents2d(0, min, Length, max);
                        break;
                }
                ext.Translate(pos.x, pos.y);
                return ext;
            }
        }

        /// <summary>
        /// Turns the contour by +Rotation and spans Z from 0 to Length; pos is not applied.
        /// </summary>
        public Extents3d Extents3d
        {
            get
            {
                Poly2d rotated = new Poly2d(Contour);
                rotated.Rotate(Rotation);
                Extents2d contourExt = rotated.Extents;
                return new Extents3d(new Point3d(contourExt.Left, contourExt.Bottom, 0), new Point3d(contourExt.Right, contourExt.Top, Length));
            }
        }

        public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            // Previews only the outline moved by the drag vector; the entity itself is unchanged
            // until Stretch runs.
            if (grips.Count == 1 && grips[0].ID == 0)
            {
                Region2d moved = ToRegion();
                moved.Translate(stretch);
                foreach (Poly2d area in moved)
                {
                    s.DrawWorldPoly(area);
                }
            }
        }

        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            if (grips.Count == 1 && grips[0].ID == 0)
            {
                Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
            }
        }

        public override Region2d ToRegion(double tolerance)
        {
            // The tolerance is ignored; the region is just the plan bounding rectangle, including
            // the cachedTubeDir turn and pos.
            return new Region2d(new Poly2d[] { Extents.ToPoly() });
        }

        public override void OnDoubleClick(LinkListNode<Entity> self)
        {
            // Leaves silently if the CoreAPI check or the material and machine lookup fails.
            if (!CoreAPI.clu(ad.ajm.ksc()))
                return;

            Material2 mat;
            Machine2 mach;
            if (!CamAPI.GetMatMac(out mat, out mach))
                return;

            // Clears the selection first, then swaps in a fresh copy that shares this entity's
            // feature_geoms so no rebuild is needed before the redraw. CommandTube runs on that
            // copy after the redraw.
            self.Data.Selected = false;
            EntityTube repl = new EntityTube(self.Data as EntityTube);
            repl.feature_geoms = feature_geoms;
            CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, self, repl);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            Cam2d2.Tube.CommandTube.Apply(repl);
        }

        /// <summary>
        /// The tolerance scales with the smaller contour side: a 40 by 20 contour with multiplier
        /// 0.01 gives 0.2, and Clean uses 0.02. When splitting, the closed contour is cut where the
        /// ray at splitangle meets it, so the quads start there.
        /// </summary>
        public List<Quad3d> BodyQuads(double flatten_tol_multiplier, double splitangle=0.0, bool splitAtSplitAngle = true)
        {
            double tol = Math.Min(Contour.Extents.Width, Contour.Extents.Height) * flatten_tol_multiplier;
            List<Quad3d> ret = new List<Quad3d>();

            Poly2d poly;
            if (splitAtSplitAngle)
            {
                Point2d vertex = GetPointOnTube(splitangle);
                List<Poly2d> parts = Contour.Split(vertex);
                // Splitting a closed contour at one point must give exactly one open piece; any
                // other count throws.
                if (parts.Count != 1)
                {
                    throw new Exception(ad.ajm.ziu());
                }
                poly = parts[0];
            }
            else
            {
                poly = Contour;
            }

            poly = poly.Flatten(tol, DALVEREX.Genamo.FlattenMode.Endpoint);
            poly.Clean(tol * 0.1);

            int i = 0;
            // Each flattened segment becomes a wall quad from z 0 to Length, tagged with its index
            // in contour order.
            foreach (Arc2d ln in poly)
            {
                Quad3d quad = new Quad3d(new Point3d(ln.Start.x, ln.Start.y, 0.0), new Point3d(ln.End.x, ln.End.y, 0.0),
                                         new Point3d(ln.End.x, ln.End.y, Length), new Point3d(ln.Start.x, ln.Start.y, Length));
                quad.Tag = i++;
                ret.Add(quad);
            }
            return ret;
        }
        /// <summary>
        /// Returns the point where a ray at the given angle crosses the tube contour
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public Point2d GetPointOnTube(double angle)
        {
            // The 10-unit line from the origin only fixes a direction. Param sorts hits ahead of
            // the origin from those behind it, which assumes the contour lies around the origin.
            Line2d line = new Line2d(Point2d.Origo, Point2d.Origo.Polar(angle, 10));
            List<Point2d> pts = new List<Point2d>();
            if (Intersect2d.PolyLine(Contour, line, pts) <= 0)
            {
                // When nothing is hit, the line and contour are added to the drawing before
                // throwing, so the failed case can be seen.
                CadAPI.AddLine(line);
                CadAPI.AddPoly(Contour, CadColor.Yellow); // debugging, show result of splitting
                throw new Exception(ad.ajm.ziv());
            }

            foreach (Point2d pt in pts)
            { // function returns the first intersection in the forwards direction
                if (line.Param(pt) > 0)
                    return pt;
            }
            // Reached when every hit lies behind the origin; the first hit found is returned.
            return pts[0];
        }

        /// <summary>
        /// The pos parameter hides the field; it is the Z position along the tube, not the plan
        /// position.
        /// </summary>
        public Point3d GetPointOnTube(double angle, double pos)
        {
            Point2d pt = GetPointOnTube(angle);
            return new Point3d(pt.x, pt.y, pos);
        }

        /// <summary>
        /// The position keys are reused as prefixes for contour nodes, so node i is stored under
        /// that prefix plus i. Each feature gets its own child element named by its index.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            wd.WriteReal(where, ad.ajm.ffz(), pos.x);
            wd.WriteReal(where, ad.ajm.drs(), pos.y);
		    wd.WriteInteger(where, "contour_point_count", Contour.NodeCount);

            for (int i=0; i<Contour.NodeCount; i++)
            {
                wd.WriteReal(where, ad.ajm.ffz() + i, Contour[i].x);
                wd.WriteReal(where, ad.ajm.drs() + i, Contour[i].y);
                wd.WriteReal(where, ad.ajm.fgm() + i, Contour[i].Bulge);
            }
            wd.WriteReal(where, ad.ajm.jdp(), Length);
            wd.WriteReal(where, ad.ajm.fgg(), Rotation);

            wd.WriteInteger(where, ad.ajm.ziw(), Features.Count);
            for (int i = 0; i < Features.Count; i++)
            {
                XmlNode node = wd.Document.CreateElement("tubefeature_element_" + i);
                Features[i].WriteToXml(wd, ref node);
                where.AppendChild(node);
            }
        }

        /// <summary>
        /// A missing Length reads as 1.0, not the constructor's 1000. The contour is always marked
        /// closed, but its orientation is not forced here.
        /// </summary>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            pos.x = rd.ReadReal(where, ad.ajm.ffz(), 0.0);
            pos.y = rd.ReadReal(where, ad.ajm.drs(), 0.0);
            Length = rd.ReadReal(where, ad.ajm.jdp(), 1.0);
            Rotation = rd.ReadReal(where, ad.ajm.fgg(), 0.0);
            Contour = new Poly2d();
            int count = rd.ReadInteger(where, "contour_point_count", 0);
            for (int j = 0; j < count; j++)
            {
                PolyPoint2d pp = new PolyPoint2d();
                pp.x = rd.ReadReal(where, ad.ajm.ffz() + j.ToString());
                pp.y = rd.ReadReal(where, ad.ajm.drs() + j.ToString());
                pp.Bulge = rd.ReadReal(where, ad.ajm.fgm() + j.ToString());
                Contour.Add(pp);
            }
            Contour.Closed = true;

            count = rd.ReadInteger(where, ad.ajm.ziw(), 0);

            for (int i = 0; i < count; i++)
            {
                XmlNode node = where["tubefeature_element_" + i.ToString()];
                // A feature node with no type attribute is read as the default type string given
                // here.
                string type = rd.ReadString(node, "type", "pentity_tubehole");

                if (type == ad.ajm.jdf())
                {
                    TubeFeatureHole h = new TubeFeatureHole();
                    h.ReadFromXML(rd, node);
                    Features.Add(h);
                }
                else if (type == ad.ajm.jde())
                {
                    TubeFeatureCircularHole h = new TubeFeatureCircularHole();
                    h.ReadFromXML(rd, node);
                    Features.Add(h);
                }
                else if (type == ad.ajm.jdg())
                {
                    TubeFeatureWrap h = new TubeFeatureWrap();
                    h.ReadFromXML(rd, node);
                    Features.Add(h);
                }
                else if (type == ad.ajm.jdh())
                {
                    TubeFeatureCylindricalCutoff h = new TubeFeatureCylindricalCutoff();
                    h.ReadFromXML(rd, node);
                    Features.Add(h);
                }
                else if (type == ad.ajm.jdi())
                {
                    TubeFeatureCutoff h = new TubeFeatureCutoff();
                    h.ReadFromXML(rd, node);
                    Features.Add(h);
                }
                else
                {
                    // Unknown feature types are reported in a message box and skipped, so later
                    // features still load.
                    System.Windows.Forms.MessageBox.Show(ad.ajm.zix() + type);
                }
            }
        }

        /// <summary>
        /// Largest distance from the origin to any vertex of the contour flattened at 0.1. For
        /// example, a square with corners at (±20,±20) gives about 28.28; distance is measured from
        /// the origin, not from the contour centre.
        /// </summary>
        private double SafetyDistance
        {
            get
            {
                double max = 0.0;
                Poly2d boundaries = Contour.Flatten(0.1, DALVEREX.Genamo.FlattenMode.Segment);
                foreach (PolyPoint2d pnt in boundaries.Points)
                {
                    max = Math.Max(max, Point2d.Origo.Distance(pnt));
                }
                return max;
            }
        }

        internal void WriteLispData(TextWriter sw, int indent, Machine2 machine, Material2 material)
        {
            // Writes Length and SafetyDistance to six decimals, then each feature at indent+1 with
            // one shared Tube3d, then the closing line.
            sw.WriteLine(ad.ajm.ziy() + DALVEREX.DORROTRA.Format.RealToString(Length, 6, false) + ad.ajm.dne() + DALVEREX.DORROTRA.Format.RealToString(SafetyDistance, 6, false) + ad.ajm.gdr());
            Tube3d cameralike = new Tube3d(this, true);
            foreach (TubeFeature feature in Features)
            {
                feature.WriteLispData(sw, indent + 1, machine, material, this, cameralike);
            }
            sw.WriteLine(ad.ajm.ziz());
        }

        /// <summary>
        /// Drops the four plan paths so DirectDraw rebuilds them; feature_geoms is kept.
        /// </summary>
        public override void Uncache()
        {
            base.Uncache();
            cachedtube = null;
            cachedaxis = null;
            cachedtop = null;
            cachedbottom = null;
        }

        /// <summary>
        /// Falls back to the default material and machine, so drawing still works when none is
        /// chosen.
        /// </summary>
        private Machine2 Machine
        {
            get
            {
                Machine2 machine;
                Material2 material;
                CamAPI.GetMatMacOrDefault(out material, out machine);
                return machine;
            }
        }

        /// <summary>
        /// Combines a rotation of cachedTubeDir times 90 degrees with a move to pos; for example,
        /// direction 1 gives 90 degrees.
        /// </summary>
        public Transform2 DisplayMatrix
        {
            get
            {
                return Transform2.Rotate(MathUtil.DegToRad(cachedTubeDir * 90)) * Transform2.Translate(pos.x, pos.y);
            }
        }

        public override bool Regenerate(Painter painter)
        {
            if (!base.Regenerate(painter))
                return false;

            return true;
        }

        private Turtle.GFXPath cachedtube;
        private Turtle.GFXPath cachedaxis;
        private Turtle.GFXPath cachedtop;
        private Turtle.GFXPath cachedbottom;
        public override void DirectDraw(Turtle.Painter painter, RegenData regdata, DirectDrawMode mode, Drawing drw)
        {
            Regenerate(painter);
            Machine2 machine = Machine;

            bool selected = (mode == DirectDrawMode.Selected);

            // The paths are also rebuilt when the machine's tube direction differs from the cached
            // one, so changing machines re-lays the tube.
            if (cachedtube == null || cachedaxis == null || cachedtop == null || cachedbottom == null || cachedTubeDir != machine.TubeDirection)
            {
                // Setting this here also changes what Extents reports from now on.
                cachedTubeDir = machine.TubeDirection;

                cachedaxis = new Turtle.GFXPath();
                cachedtop = new Turtle.GFXPath();
                cachedbottom = new Turtle.GFXPath();

                double min, max;
                GetProjectedMinMax(out min, out max);

                // Paths are built in local tube coordinates, running along +X from 0 to Length;
                // DisplayMatrix places them later.
                Extents2d ext = new Extents2d(0, min, Length, max);
                // The axis extends 5% beyond each end: Length 1000 gives a line from -50 to 1050
                // on y 0.
                Line2d l = new Line2d(-Length * 0.05, 0.0, Length * 1.05, 0.0);

                cachedtube = ext.ToPoly().ToPath();
                cachedaxis.MoveTo(l.Start.x, l.Start.y);
                cachedaxis.LineTo(l.End.x, l.End.y);

                if (feature_geoms == null)
                    UpdateFeatureGeometries();

                // Applies the same -Rotation used by GetProjectedMinMax, so feature lines line up
                // with the drawn box.
                Matrix3d rot = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, -Rotation);
                foreach (var pair in feature_geoms)
                {
                    var l3d = new Line3d(pair.First);
                    var nrm = new Vector3d(pair.Second);

                    l3d.Transform(rot);
                    nrm.Transform(rot);

                    // Side view: 3D z, along the tube, becomes plan x and 3D y stays plan y.
                    Point2d a = new Point2d(l3d.Start.z, l3d.Start.y);
                    Point2d b = new Point2d(l3d.End.z, l3d.End.y);

                    // Edges whose normal has x of zero or more go to the top path, drawn solid;
                    // the others go to the bottom path, drawn dashed.
                    if (nrm.x >= 0.0)
                    {
                        cachedtop.MoveTo(a.x, a.y);
                        cachedtop.LineTo(b.x, b.y);
                    }
                    else
                    {
                        cachedbottom.MoveTo(a.x, a.y);
                        cachedbottom.LineTo(b.x, b.y);
                    }
                }
            }

            // The painter transform is restored in finally even if a draw call throws.
            Transform2 oldxform = painter.Transform;
            try
            {
                painter.Transform = DisplayMatrix * oldxform;

                // Each path is skipped when its transformed bounds are off screen.
                if (cachedtube != null && DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedtube.Extents))
                {
                    SetDirectPainterAttribs(painter, regdata, mode);
                    // Colours and line styles are overridden only when not selected, so selection
                    // attributes set by SetDirectPainterAttribs stay visible.
                    if (!selected)
                        painter.Color = ColorUtil.DORROTRAIntToRGB(117);
                    painter.DrawPathT(cachedtube);
                }
                if (cachedaxis != null && DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedaxis.Extents))
                {
                    SetDirectPainterAttribs(painter, regdata, mode);
                    if (!selected)
                    {
                        painter.Color = ColorUtil.DORROTRAIntToRGB(159);
                        painter.LineStyle = LineStyle.DashDot;
                    }
                    painter.DrawPathT(cachedaxis);
                }
                if (cachedtop != null && DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedtop.Extents))
                {
                    SetDirectPainterAttribs(painter, regdata, mode);
                    if (!selected)
                        painter.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Yellow);
                    painter.DrawPathT(cachedtop);
                }
                if (cachedbottom != null && DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedbottom.Extents))
                {
                    SetDirectPainterAttribs(painter, regdata, mode);
                    if (!selected)
                    {
                        painter.Color = ColorUtil.DORROTRAIntToRGB(159);
                        painter.LineStyle = LineStyle.Dash;
                    }
                    painter.DrawPathT(cachedbottom);
                }

                // Resets the dashed styles set above, and draws the zero mark at the local origin,
                // which is pos after the transform.
                painter.LineStyle = LineStyle.Solid;
                CamAPI.DrawZeroMark(painter, 0, 0);

            }
            finally
            {
                painter.Transform = oldxform;
            }
        }

        internal Region2d GetEndRegion(double p)
        {
            // surrounding area of end of tube for spike collision testing.
            Poly2d poly = new Poly2d(Contour);
            // Offsets a copy of the contour by -p with rounded corners, then adds the contour
            // itself to the resulting region.
            Region2d r = poly.OffsetUnion(-p,OffsetGapType.Round);
            r.Add(poly);
            return r;
        }

    }
}
