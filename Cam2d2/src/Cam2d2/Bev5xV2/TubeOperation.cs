/*
 * Base for cuts made on a TubeData tube, and a hole cut built on it. Each operation gives a
 * transformation from its local frame to a point on the tube's outer wall. Its closed outlines go
 * through that transformation to become regions, which are moved along their normal to the start
 * of an interval and removed from the tube over the interval's length. GetInterval sizes that span
 * from the section's extents and the tube axis, and reads td.Poly and td.Outer, which CreateTube
 * sets. Each operation writes and reads its own XML element, which TubeData nests in its file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DALVEREX.Genamo;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Xml.Linq;

namespace Cam2d2.Bev5xV2
{
    abstract class TubeOperation
    {
        public string Name { get; set; }
        public bool Valid = true;
        /// <summary>
        /// Distance along the tube axis: GetTransformation adds it to the X of a wall point that
        /// lies at x = 0.
        /// </summary>
        public double Pos = 100;
        public abstract bool Apply(ref Solid tube, TubeData td);
        public abstract bool Apply (ref Brep tube, TubeData td);
        public abstract XElement WriteElement();
        public abstract Transformation GetTransformation(TubeData td);

        public List<Entity> Preview = new List<Entity>();
        public abstract void UpdatePreview(TubeData td);

        /// <summary>
        /// Returns the span along the operation's local Z that a cut covers. A 10000-long line
        /// along local Z is taken to its place on the tube, and a plane square to it is put through
        /// the P0 that BevAPI.ClosestSegment gives for the tube axis and that line. Left is minus
        /// the distance from the line's start to where it meets that plane; Right is the diagonal
        /// of the section's extents, for example 282.8 for a 200 by 200 section.
        /// </summary>
        public virtual Interval GetInterval(TubeData td)
        {
            Extents2d ext = td.Poly.Extents;
            double length = ext.BottomLeft.Distance(ext.TopRight);
            Line l = new Line(0, 0, 0, 0, 0, 10000);
            Transformation t = GetTransformation(td);

            l.TransformBy(t);

            Segment3D line2 = new Segment3D(l.StartPoint, l.EndPoint);

            // The tube axis, the X axis the tube is built along.
            Segment3D line = new Segment3D(new Point3D(0, 0, 0), new Point3D(1, 0, 0));

            Plane p = new Plane(BevAPI.ClosestSegment(line, line2).P0, l.Direction);
            Point3D intersection;

            if (!line2.IntersectWith(p, true, out intersection))
            {
                // A fixed span is used when the line does not meet the plane.
                return new Interval(-40, 40);
            }

            return new Interval(-line2.P0.DistanceTo(intersection), length);
        }
        /// <summary>
        /// Like GetInterval, but the plane passes through the origin and Left reaches twice that
        /// distance plus the diagonal behind the start, so the cut passes the far wall: a distance
        /// of 100 and a diagonal of 282.8 give Interval(-482.8, 282.8).
        /// </summary>
        public virtual Interval GetIntervalThrough(TubeData td)
        {
            Extents2d ext = td.Poly.Extents;
            double length = ext.BottomLeft.Distance(ext.TopRight);
            Line l = new Line(0, 0, 0, 0, 0, 10000);
            Transformation t = GetTransformation(td);

            l.TransformBy(t);

            Segment3D line2 = new Segment3D(l.StartPoint, l.EndPoint);

            Plane p = new Plane(Point3D.Origin, l.Direction);
            Point3D intersection;

            if (!line2.IntersectWith(p, true, out intersection))
            {
                return new Interval(-40, 40);
            }

            return new Interval(-line2.P0.DistanceTo(intersection) * 2 - length, length);
        }

        protected TubeOperation()
        {

        }
        public override string ToString()
        {
            return Name;
        }
    }
    /// <summary>
    /// A cut shaped by closed outlines drawn in the XY plane of its local frame, placed on the tube
    /// by Rot, Tilt, Offset and RotAxis as GetTransformation composes them.
    /// </summary>
    class TubeHole : TubeOperation
    {
        public double Rot;
        public double Tilt;
        public double Offset;
        public double RotAxis;
        public bool Through;

        /// <summary>
        /// Geometry holds the outlines of Polys as curves in the XY plane; GetTransformedRegion
        /// turns the closed ones into cutting regions.
        /// </summary>
        internal List<ICurve> Geometry = new List<ICurve>();
        internal List<Poly2d> Polys = new List<Poly2d>();

        public TubeHole() { Name = ad.ajm.jdf(); }
        /// <summary>
        /// The given list is kept as Polys, not copied; Geometry is built from it once here, so
        /// later changes to the list do not reach Geometry.
        /// </summary>
        public TubeHole(List<Poly2d> geometry)
        {
            if (geometry != null)
            {
                Polys = geometry;

                foreach (Poly2d poly in Polys)
                {
                    Geometry.Add(BevAPI.Poly2dToICurve(poly, Plane.XY));
                }
            }

            Name = ad.ajm.jdf();
        }
        public TubeHole(XElement x)
        {
            Name = x.Element(ad.ajm.eju()).Value;
            // Convert.ToBoolean ignores case, so the lowercase true or false that XElement writes
            // parses back.
            Valid = Convert.ToBoolean(x.Element(ad.ajm.pmv()).Value);
            Pos = double.Parse(x.Element(ad.ajm.fvx()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Rot = double.Parse(x.Element(ad.ajm.wcr()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Tilt = double.Parse(x.Element(ad.ajm.fxj()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Offset = double.Parse(x.Element(ad.ajm.jco()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            RotAxis = double.Parse(x.Element(ad.ajm.weo()).Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            Through = Convert.ToBoolean(x.Element(ad.ajm.wep()).Value);


            foreach (XElement poly in x.Element(ad.ajm.weq()).Elements())
            {
                Polys.Add(TubeData.ReadPoly2d(poly));
            }

            foreach (Poly2d poly in Polys)
            {
                Geometry.Add(BevAPI.Poly2dToICurve(poly, Plane.XY));
            }




        }

        public override bool Apply(ref Solid tube, TubeData td)
        {
            // Each region is moved along its normal to interval.Left and extruded interval.Length,
            // so the cut runs from Left to Right: Interval(-100, 282.8) starts 100 behind the wall
            // point and removes 382.8. A failed region makes the result false, but the remaining
            // regions are still cut.
            Interval interval = GetInterval(td);

            bool success = true;

            foreach (Region reg in GetTransformedRegion(td))
            {
                Vector3D dir = reg.Plane.AxisZ;
                dir.Normalize();
                reg.Translate(dir * interval.Left);
                if (tube.ExtrudeRemove(reg, interval.Length, 0.01) == false)
                {
                    success = false;
                }
            }
            return success;
        }

        public override bool Apply(ref Brep tube, TubeData td)
        {
            Interval interval = GetInterval(td);

            // Returns false when there are no closed outlines; every region is removed over the
            // same interval.
            bool success = false;

            foreach (Region reg in GetTransformedRegion(td))
            {
                success = tube.ExtrudeRemove(reg, interval);              
            }
            return success;
        }

        public List<Region> GetTransformedRegion(TubeData td)
        {
            // Hook for derived holes to fill Geometry before the regions are made; this class does
            // nothing here.
            GenerateGeometry();

            List<Region> regs = new List<Region>();

            foreach (ICurve c in Geometry)
            {
                // Open curves cannot bound a region and are skipped.
                if (c.IsClosed)
                {
                    Region reg = new Region(c);
                    // Normals are turned to +Z before the transformation so every region's normal
                    // ends up along the hole's local Z, the direction that Apply and the preview
                    // extrude in.
                    if (reg.Plane.AxisZ.Z < 0)
                    {
                        reg.FlipNormal();
                    }
                    reg.TransformBy(GetTransformation(td));
                    regs.Add(reg);
                }
            }

            return regs;
        }
        public override Transformation GetTransformation(TubeData td)
        {
            // A ray from the tube axis at angle Rot about X meets the outer outline, which lies in
            // the plane x = 0, at the wall point the hole is centred on; if they do not meet, the
            // method returns null.
            Line t = new Line(0, 0, 0, 0, 0, 10000);
            t.Rotate(Rot, Vector3D.AxisX);
            Point3D[] inter = td.Outer.IntersectWith(t, 0, true);

            if (inter.Length == 0)
            {
                return null;
            }

            Transformation tm3 = new Transformation();
            Transformation tm4 = new Transformation();
            Transformation tm5 = new Transformation();

            Transformation tm1 = new Transformation();
            Transformation tm2 = new Transformation();

            tm3.Rotation(RotAxis, Vector3D.AxisZ);

            tm4.Rotation(Tilt, Vector3D.AxisY);

            tm5.Translation(0, Offset, 0);

            tm1.Rotation(Rot, Vector3D.AxisX);
            tm2.Translation(inter[0].X + Pos, inter[0].Y, inter[0].Z);

            // Applied right to left: turn by RotAxis about local Z, tilt about Y, shift by Offset
            // along Y, turn by Rot about the tube axis so local Z follows the ray, then move to
            // the wall point and Pos along X.
            return tm2 * tm1 * tm5 * tm4 * tm3;
        }


        public override void UpdatePreview(TubeData td)
        {
            Preview = CreatePreview(td);
        }
        /// <summary>
        /// Builds the preview from the outline at interval.Right, the cutting solid from Left over
        /// the interval's length, and a line from the transformed local origin shifted to Left to
        /// the same point shifted to Right.
        /// </summary>
        public List<Entity> CreatePreview(TubeData td)
        {
            List<Entity> list = new List<Entity>();

            Interval interval = GetInterval(td);

            Line l = null;
            foreach (Region reg in GetTransformedRegion(td))
            {
                Vector3D dir = reg.Plane.AxisZ;
                dir.Normalize();

                // The clone is moved so reg stays in place for the extrusion below.
                Region reg2 = (Region)reg.Clone();

                reg2.Translate(dir * interval.Right);

                foreach (ICurve c in reg2.ContourList)
                {
                    list.Add(c as Entity);
                }

                reg.Translate(dir * interval.Left);

                Solid s = reg.ExtrudeAsSolid(interval.Length, 0.01);
                list.Add(s);

                if (l == null)
                {
                    Point3D p1 = new Point3D(0, 0, 0);
                    Point3D p2 = new Point3D(0, 0, 0);

                    Transformation t = GetTransformation(td);

                    p1.TransformBy(t);
                    p2.TransformBy(t);

                    Transformation m2 = new Transformation();
                    m2.Translation(dir * interval.Left);
                    Transformation m3 = new Transformation();
                    m3.Translation(dir * interval.Right);

                    p1.TransformBy(m2);
                    p2.TransformBy(m3);

                    list.Add(new Line(p1, p2));
                }
            }

            return list;
        }

        /// <summary>
        /// Through holes take the longer span that reaches past the far wall.
        /// </summary>
        public override Interval GetInterval(TubeData td)
        {
            if (Through)
            {

                return base.GetIntervalThrough(td);
            }
            return base.GetInterval(td);
        }

        public virtual void GenerateGeometry() { }

        public override XElement WriteElement()
        {
            // Uses the key that LoadOperation maps to TubeHole, so a saved hole reloads as one.
            XElement root = new XElement(ad.ajm.jmr());
            root.Add(new XElement(ad.ajm.eju(), Name));
            root.Add(new XElement(ad.ajm.pmv(), Valid));
            root.Add(new XElement(ad.ajm.fvx(), Pos));
            root.Add(new XElement(ad.ajm.wcr(), Rot));
            root.Add(new XElement(ad.ajm.fxj(), Tilt));
            root.Add(new XElement(ad.ajm.jco(), Offset));
            root.Add(new XElement(ad.ajm.weo(), RotAxis));
            root.Add(new XElement(ad.ajm.wep(), Through));

            XElement polys = new XElement(ad.ajm.weq(), new XAttribute(ad.ajm.jmo(), Polys.Count));

            foreach (Poly2d pol in Polys)
            {
                polys.Add(TubeData.WritePoly2d(pol));
            }
            root.Add(polys);
            return root;
        }
    }
}
