/*
 * Describes a tube of one of three sections (round, rounded rectangle or closed polyline, chosen
 * by Type 0, 1 or 2), builds it as a Solid or Brep extruded along X, and saves or loads it with
 * its operations as XML. CreateTube also fills Outer and Inner, and Poly for the round and
 * rounded-rectangle cases, and TubeOperation reads these to place and size its cuts. Save and Load
 * use the same element keys, and Load parses numbers with the invariant culture, so a saved file
 * reloads with the same values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX;
using DORROTRA.ParamShape;
using System.Xml.Linq;
using Cam2d2.Bev5xV2;

namespace Cam2d2.Bev5xV2
{
    class TubeData
    {
        public string Name = ad.ajm.jgb();
        /// <summary>
        /// Outline of the section. It is read for Type 2; CreateTube overwrites it with the built
        /// outline for the round and rounded-rectangle cases, and operations read its extents.
        /// </summary>
        public Poly2d Poly;
        public double Length = 800;
        public double Thickness = 15;
        /// <summary>
        /// Radius is used only by the round section; X, Y and Fillet only by the rounded rectangle.
        /// </summary>
        public double Radius = 100;
        public double X = 100;
        public double Y = 100;
        public double Fillet = 20;
        public ICurve Outer;
        public ICurve Inner;
        /// <summary>
        /// Turns the rounded-rectangle and polyline outlines before they are built; the round
        /// section ignores it.
        /// </summary>
        public double Rotation;
        public int Type;
        public List<TubeOperation> Operations = new List<TubeOperation>();

        /// <summary>
        /// The plane of the built tube's section: the XY plane of the outline turned a quarter
        /// about Y as the solid is (the outline's X along -Z, its Y along Y).
        /// </summary>
        static Plane Section => new Plane(Point3D.Origin, -Vector3D.AxisZ, Vector3D.AxisY);

        /// <summary>
        /// Builds the tube as a solid lying along X. Also sets Outer and Inner in its section so
        /// operations can intersect them with lines in that plane. Returns null for an unknown
        /// Type.
        /// </summary>
        public Solid CreateTube()
        {
            // A Type 2 tube with no polyline falls back to the round section.
            if (Type == 0 || (Type == 2 && Poly == null)) //round
            {
                // Outer and Inner lie in the YZ plane, where the finished tube's cross-section
                // lies, so operations can intersect them.
                Outer = new Circle(Plane.YZ, Radius);
                Inner = new Circle(Plane.YZ, Radius - Thickness);

                // Poly becomes the circle as a polyline so GetInterval can read its extents.
                Poly = new Circle2d(Point2d.Origo, Radius).ToPoly();

                Solid tube = Solid.CreateCylinder(Radius, Length, 100);
                // The cylinder runs along Z; removing the inner circle over the full length leaves
                // a wall of Thickness.
                Circle sub2 = new Circle(Plane.XY, Radius - Thickness);
                tube.ExtrudeRemove(new Region(sub2), Length, 0.01);

                // A quarter turn about Y carries the Z axis onto X, so the tube lies along X.
                tube.Rotate(Math.PI / 2, Vector3D.AxisY);
                return tube;
            }
            else if (Type == 1) //rounded rectangle
            {
                double fillet = Fillet;
                // The fillet is capped at half the shorter side so the corner arcs cannot overlap:
                // X 100, Y 60 and Fillet 50 give 30, while Fillet 20 stays 20.
                fillet = Math.Min(Math.Min(X, Y) * 0.5, Fillet);
                
                Poly2d outer = StandardShapesUtil.RoundedRectangle(0, 0, X, Y, fillet);
                // Centring the outline on the origin puts the tube axis in its middle before
                // Rotation turns it.
                outer.Translate(-outer.Extents.Center.x, -outer.Extents.Center.y);
                outer.Rotate(Rotation);

                // The inner wall is the outline offset inward by Thickness, with arcs at the
                // corners.
                Poly2d inner = outer.Offset(-Thickness, OffsetGapType.Circular, 100, true);

                // Outer and inner get opposite windings before the region is built from the pair,
                // with the inner one as the hole.
                outer.Direction = Direction.CounterClockWise;
                inner.Direction = Direction.ClockWise;

                ICurve c1 = BevAPI.Poly2dToICurve(outer, Plane.XY);
                ICurve c2 = BevAPI.Poly2dToICurve(inner, Plane.XY);
                Solid tube = new Region(c1, c2).ExtrudeAsSolid(Length, 0.01);
                tube.Rotate(Math.PI / 2, Vector3D.AxisY);

                // The same outlines are mapped into the section plane so they sit where the
                // rotated solid's cross-section is.
                Outer = BevAPI.Poly2dToICurve(outer, Section);
                Inner = BevAPI.Poly2dToICurve(inner, Section);
                Poly = outer;

                return tube;
            }
            else if (Type == 2) //polyline
            {
                // Works on a copy so Rotation does not change the stored Poly, which keeps the
                // unrotated outline.
                Poly2d outer = new Poly2d(Poly);
                outer.Rotate(Rotation);
                Poly2d inner = outer.Offset(-Thickness, OffsetGapType.Circular, 100, true);

                outer.Direction = Direction.CounterClockWise;
                inner.Direction = Direction.ClockWise;

                ICurve c1 = BevAPI.Poly2dToICurve(outer, Plane.XY);
                ICurve c2 = BevAPI.Poly2dToICurve(inner, Plane.XY);
                Solid tube = new Region(c1, c2).ExtrudeAsSolid(Length, 0.01);
                tube.Rotate(Math.PI / 2, Vector3D.AxisY);

                Outer = BevAPI.Poly2dToICurve(outer, Section);
                Inner = BevAPI.Poly2dToICurve(inner, Section);

                return tube;
            }
            // Any other Type builds nothing.
            return null;
        }
        /// <summary>
        /// Brep counterpart of CreateTube with the same shapes and placement. Only its polyline
        /// branch sets Outer and Inner, none of its branches sets Poly, and the rounded rectangle
        /// uses a linear rather than circular inward offset.
        /// </summary>
        public Brep CreateTube3D()
        {
            if (Type == 0 || (Type == 2 && Poly == null)) //round
            {
                Brep tube = Brep.CreateCylinder(Radius, Length, 0);
                Circle sub2 = new Circle(Plane.XY, Radius - Thickness);
                tube.ExtrudeRemove(new Region(sub2), Length);
                tube.Rotate(Math.PI / 2, Vector3D.AxisY);
                return tube;
            }
            else if (Type == 1) //rounded rectangle
            {
                double fillet = Fillet;
                fillet = Math.Min(Math.Min(X, Y) * 0.5, Fillet);

                Poly2d outer = StandardShapesUtil.RoundedRectangle(0, 0, X, Y, fillet);
                outer.Translate(-outer.Extents.Center.x, -outer.Extents.Center.y);
                outer.Rotate(Rotation);

                Poly2d inner = outer.Offset(-Thickness, OffsetGapType.Linear, 100, true);

                outer.Direction = Direction.CounterClockWise;
                inner.Direction = Direction.ClockWise;

                ICurve c1 = BevAPI.Poly2dToICurve(outer, Plane.XY);
                ICurve c2 = BevAPI.Poly2dToICurve(inner, Plane.XY);
                Brep tube = new Region(c1, c2).ExtrudeAsBrep(Length, 0, 0);
                tube.Rotate(Math.PI / 2, Vector3D.AxisY);
                return tube;
            }
            else if (Type == 2) //polyline
            {
                Poly2d outer = new Poly2d(Poly);
                outer.Rotate(Rotation);
                Poly2d inner = outer.Offset(-Thickness, OffsetGapType.Circular, 100, true);

                outer.Direction = Direction.CounterClockWise;
                inner.Direction = Direction.ClockWise;

                ICurve c1 = BevAPI.Poly2dToICurve(outer, Plane.XY);
                ICurve c2 = BevAPI.Poly2dToICurve(inner, Plane.XY);

                Brep tube = new Region(c1, c2).ExtrudeAsBrep(Length, 0, 0);
                tube.Rotate(Math.PI / 2, Vector3D.AxisY);

                Outer = BevAPI.Poly2dToICurve(outer, Section);
                Inner = BevAPI.Poly2dToICurve(inner, Section);

                return tube;
            }
            return null;
        }

        /// <summary>
        /// Writes the scalar fields, then the polyline for Type 2 only, then one child per
        /// operation taken from that operation's own WriteElement.
        /// </summary>
        public void Save(string filename)
        {

            XDocument xDocument = new XDocument();
            XElement root = new XElement(ad.ajm.jmj());
            root.Add(new XElement(ad.ajm.eju(), Name));
            root.Add(new XElement(ad.ajm.idv(), Length));
            root.Add(new XElement(ad.ajm.fym(), Thickness));
            root.Add(new XElement(ad.ajm.fxb(), Rotation));
            root.Add(new XElement(ad.ajm.fyz(), Radius));
            root.Add(new XElement(ad.ajm.ffz(), X));
            root.Add(new XElement(ad.ajm.drs(), Y));
            root.Add(new XElement(ad.ajm.jka(), Fillet));
            root.Add(new XElement(ad.ajm.jmk(), Type));

            if (Type == 2)
            {
                root.Add(WritePoly2d(Poly));
            }

            XElement xe = new XElement(ad.ajm.jml());

            foreach (TubeOperation op in Operations)
            {
                xe.Add(op.WriteElement());
            }

            root.Add(xe);

            xDocument.Add(root);

            xDocument.Save(filename);

        }

        /// <summary>
        /// Stores the node count as an attribute and each vertex as X, Y and bulge elements;
        /// ReadPoly2d reads the vertices back in order and does not use the count.
        /// </summary>
        internal static XElement WritePoly2d(Poly2d poly)
        {
            XElement png = new XElement(ad.ajm.jmm());
            XElement polyline = new XElement(ad.ajm.jmn(), new XAttribute(ad.ajm.jmo(), poly.NodeCount));

            foreach (PolyPoint2d pt in poly.Points)
            {
                polyline.Add(new XElement(ad.ajm.gdt(), new XElement(ad.ajm.ffz(), pt.X), new XElement(ad.ajm.drs(), pt.Y), new XElement(ad.ajm.fgm(), pt.Bulge)));
            }

            png.Add(polyline);

            return png;
        }
        internal static Poly2d ReadPoly2d(XElement xe)
        {
            Poly2d poly = new Poly2d();

            foreach (XElement point in xe.Element(ad.ajm.jmn()).Elements())
            {
                double x, y, bulge;
                x = double.Parse(point.Element(ad.ajm.ffz()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                y = double.Parse(point.Element(ad.ajm.drs()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                bulge = double.Parse(point.Element(ad.ajm.fgm()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                poly.Add(new Point2d(x, y), bulge);
            }

            // Every polyline read back is closed, whatever it was when written.
            poly.Closed = true;

            return poly;
        }

        public void Load(string filename)
        {
            XDocument xDocument = XDocument.Load(filename);

            // Operations are cleared first so the file replaces the list rather than adding to it.
            Operations.Clear();
            
            // A missing element makes Element return null and .Value throw, so every scalar key
            // must be present.
            Name = xDocument.Root.Element(ad.ajm.eju()).Value;
            
            Length = double.Parse(xDocument.Root.Element(ad.ajm.idv()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Thickness = double.Parse(xDocument.Root.Element(ad.ajm.fym()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Rotation = double.Parse(xDocument.Root.Element(ad.ajm.fxb()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);

            Radius = double.Parse(xDocument.Root.Element(ad.ajm.fyz()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            X = double.Parse(xDocument.Root.Element(ad.ajm.ffz()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Y = double.Parse(xDocument.Root.Element(ad.ajm.drs()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Fillet = double.Parse(xDocument.Root.Element(ad.ajm.jka()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);

            Type = int.Parse(xDocument.Root.Element(ad.ajm.jmk()).Value, NumberStyles.Integer, CultureInfo.InvariantCulture);

            // Poly is replaced only for Type 2; for other types it keeps its previous value until
            // CreateTube sets it.
            if (Type == 2)
            {
                Poly = ReadPoly2d(xDocument.Root.Element(ad.ajm.jmm()));
            }

            XElement xe = xDocument.Root.Element(ad.ajm.jml());

            // The operations element is optional; without it the tube loads with no operations.
            if (xe != null)
            {
                foreach (XElement op in xe.Elements())
                {
                    TubeOperation top = LoadOperation(op);
                    // Elements with an unrecognised name yield null and are skipped.
                    if (top != null)
                    {
                        Operations.Add(top);
                    }
                }
            }

        }
        /// <summary>
        /// Picks the operation class from the element name, matching the key each class writes, and
        /// lets that class's constructor read the rest.
        /// </summary>
        TubeOperation LoadOperation(XElement xEntity)
        {
            string name = xEntity.Name.ToString();

            if (name == ad.ajm.jmp()) return new TubeCircularHole(xEntity);
            if (name == ad.ajm.jmq()) return new TubeRectangularHole(xEntity);
            if (name == ad.ajm.jmr()) return new TubeHole(xEntity);
            if (name == ad.ajm.jms()) return new TubePlanarCutoff(xEntity);
            if (name == ad.ajm.jdh()) return new TubeCylindricalCutoff(xEntity);

            return null;
        }
    }
}
