/*
 * Models a hole cut through a tube wall: a 2D contour placed at Angle around the tube and Pos
 * along it, turned by two tilts. GetIntersectionTube sweeps the contour into a long Tube3d placed
 * on the tube surface. GetGeometry intersects that sweep with the tube body, keeps one piece,
 * fixes its direction and start, and then adds overcut and lead-in. GetChamferGeometry builds on
 * GetGeometry: it offsets the cut by ChamferDepth·tan(ChamferAngle) and pairs each offset point
 * with a direction vector. WriteLispData writes a hole command, one point command per cut point,
 * the chamfer points and a closing command; WriteToXml and ReadFromXML store the tilts, Projected
 * and the contour nodes by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Xml;


namespace Cam2d2.Tube
{
    /// <summary>
    /// Hole feature whose cut shape comes from Contour swept through the tube. Angle and Pos from
    /// the base type place it, and the two tilts turn the sweep direction.
    /// </summary>
    public class TubeFeatureHole : TubeFeature
    {
        /// <summary>
        /// Rotation about the Y axis, applied in the same matrix product in Direction,
        /// GetIntersectionTube and CalcDirVectors.
        /// </summary>
        public double LongitudeTilt;
        /// <summary>
        /// Extra rotation about Z on top of Angle. WriteLispData writes Angle+LatitudeTilt as the
        /// hole angle and derives the sideways offset from it.
        /// </summary>
        public double LatitudeTilt;
        /// <summary>
        /// 2D profile of the hole in the sweep's own plane. XML stores it node by node as x, y and
        /// bulge.
        /// </summary>
        public Poly2d Contour;
        /// <summary>
        /// When true, GetDir and CalcDirVectors use the single tilted Direction for every point;
        /// otherwise they use the radial direction from the tube axis.
        /// </summary>
        public bool Projected;

        public TubeFeatureHole()
        {
        }

        /// <summary>
        /// Used by Copy. Contour is rebuilt through new Poly2d rather than assigned, so the copy
        /// gets its own Poly2d object.
        /// </summary>
        public TubeFeatureHole(TubeFeatureHole tf)
            : base(tf)
        {
            LongitudeTilt = tf.LongitudeTilt;
            LatitudeTilt = tf.LatitudeTilt;
            Contour = new Poly2d(tf.Contour);
            Projected = tf.Projected;
        }

        /// <summary>
        /// Sets placement, tilts and contour only; Projected keeps its default of false.
        /// </summary>
        public TubeFeatureHole(Poly2d contour, double pos, double angle, double longitude_tilt, double latitude_tilt, double chamfer_depth, double chamfer_angle)
        {
            Pos = pos;
            Angle = angle;
            LongitudeTilt = longitude_tilt;
            LatitudeTilt = latitude_tilt;
            Contour = new Poly2d(contour);
        }

        /// <summary>
        /// Returns the angle, measured CCW from the Angle direction, of the tube-contour point hit
        /// by a ray parallel to Angle and shifted sideways by ofdist. For a round tube and ofdist 0
        /// the ray runs through the centre and hits the wall straight ahead, so the result is 0.
        /// </summary>
        public double OffCenterToAngle(EntityTube tube, double ofdist)
        {
            Line2d l = new Line2d(Point2d.Origo, Point2d.Origo.Polar(Angle, 1));

            // A unit line from the origin along Angle is moved sideways, keeping its direction.
            l = l.Offset(-ofdist);

            var isects = new List<Point2d>();

            // With no intersection isects would be empty and isects[0] would fail, so this case
            // throws a localized message instead.
            if (Intersect2d.PolyLine(tube.Contour, l,isects)<=0)
            {
                throw new Exception(Spr.ag(512));
            }

            // Keeps the intersection farthest along the line's direction. That is the wall in
            // front, not the one behind the origin.
            Point2d maxx=isects[0];
            double far = l.Param(maxx);

            for (int i=1; i<isects.Count; i++)
            {
                double d = l.Param(isects[i]);

                if (d > far)
                {
                    maxx = isects[i];
                    far = d;

                }
            }

            return(Vector2d.CreateFromAngle(Angle).AngleCCW(maxx - Point2d.Origo));
        }

        // Räknar ut offset i X för centrum av hålet för en gitven vinkel Angle
        public double AngleToOffCenter(EntityTube tube, double angle)
        {
            Line2d l = new Line2d(Point2d.Origo, Point2d.Origo.Polar(Angle+angle, 1));

            Point2d pt;

            try
            {
                // Any failure of GetPointOnTube is replaced by a localized exception; the original
                // exception is not kept.
                pt = tube.GetPointOnTube(Angle);
            }
            catch
            {
                throw new Exception(Spr.ag(513));
            }
            double dst = l.DistanceInfinite(pt);
            Side sd = l.Side(pt,0);
            return (dst * (sd == Side.Right ? 1 : -1));
        }

        /// <summary>
        /// Writes the hole as a header command followed by one point command per cut point. Chamfer
        /// points follow when a chamfer exists, and a final command closes the block.
        /// </summary>
        internal override void WriteLispData(TextWriter sw, int indent, Machine2 machine, Material2 material, EntityTube bodyent, Tube3d bodygeom)
        {
            double ofdist=0;
            double angle = Angle;
            
            
            if(this!=null)
            {
                TubeFeatureHole thf = this;
                // The sideways offset is what LatitudeTilt turns into on this tube, and the
                // written angle includes the tilt. The machine output therefore sees a shifted,
                // rotated hole rather than the tilt itself.
                ofdist = thf.AngleToOffCenter(bodyent, thf.LatitudeTilt);


                angle = Angle+LatitudeTilt;
            }

            // The header carries the angle, Pos, LongitudeTilt, offset, Projected, Quality shifted
            // by one, and the lead-in and chamfer flags.
            ProcessForm2.WriteCommand(sw, indent, Spr.ag(514), false, angle, Pos, LongitudeTilt, ofdist, Projected, (int)Quality + 1, HasLeadin(), HasChamfer());

            bool closed;
            // The tool offset is minus half the tool diameter, so the contour is offset by the
            // tool radius. Lead-in and overcut are included, and the segments are flattened into
            // x, y, z points.
            var geoms = Util.GeometriesToPoints(GetGeometry(bodyent, bodygeom, out closed, GeometryFlags.CreateLeadIn | GeometryFlags.ToolOffset | GeometryFlags.OverCut , -machine.ToolDiameter * 0.5), out closed);

            Vector3d orgdir = null;


            // The first point is usually the lead-in start. It gets the direction found at the
            // second point; orgdir is used once and then cleared, so every later point computes
            // its own.
            if (geoms.Count >= 2)
            {
                double a = Point2d.Origo.Angle(new Point2d(geoms[1].x, geoms[1].y));
                Point3d b = bodyent.GetPointOnTube(a, geoms[1].z);
                orgdir = GetDir(b, bodyent);
            }

            foreach (var g in geoms)
            {
                // Each point is mapped back onto the tube surface from its angle around the axis
                // and its z. In non-projected mode GetDir then gives the radial direction there.
                double pointAngle = Point2d.Origo.Angle(new Point2d(g.x, g.y));

                Point3d pos = bodyent.GetPointOnTube(pointAngle, g.z);

                Vector3d dir;

                if (orgdir != null)
                {
                    dir = orgdir;
                    orgdir = null;
                }
                else
                {
                    dir = GetDir(pos, bodyent);

                }

                // Each direction is turned 90° about Z and written negated in z, x, y order. The
                // chamfer pass below uses the same conversion.
                Matrix3d m = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, 90.0 * Calc.DTOR);

                dir.Transform(m);

                ProcessForm2.WriteCommand(sw, indent + 1, Spr.ag(515), false,
                    pointAngle, g.z,  -dir.z, -dir.x, -dir.y);

            }


            if (HasChamfer())
            {
                sw.WriteLine(Spr.ag(516));

                List<Line3d> newDirVectors;
                List<FeatureGeometry> newFeatureGeoms;

                // With a straight cut, the chamfer runs reversed and without a lead. Without one,
                // the chamfer is the only cut and gets the lead-in.
                GeometryFlags flg = GeometryFlags.ToolOffset | GeometryFlags.OverCut;


                if (HasStraightCut(GeometryFlags.None))
                {
                    flg |= GeometryFlags.ReverseChamfer;
                }
                else
                {
                    flg |= GeometryFlags.CreateLeadIn;
                }

                GetChamferGeometry(bodyent, bodygeom, out newDirVectors, out newFeatureGeoms, -machine.ToolDiameter * 0.5, flg);

                geoms = Util.GeometriesToPoints(newFeatureGeoms, out closed);

                // Each chamfer point must have exactly one direction vector, because the loop
                // below indexes both lists in step.
                if (geoms.Count != newDirVectors.Count)
                {
                    throw new Exception(Spr.ag(517));
                }

                int count = 0;

                foreach (var g in geoms)
                {
                    double pointAngle = Point2d.Origo.Angle(new Point2d(g.x, g.y));

                    // Chamfer directions come from the vectors GetChamferGeometry paired with the
                    // offset points, not from GetDir.
                    Vector3d dir = newDirVectors[count++].Direction;

                    dir.Normalize();

                    Matrix3d m = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, 90.0 * Calc.DTOR);

                    dir.Transform(m);

                    ProcessForm2.WriteCommand(sw, indent + 1, Spr.ag(518), false,
                        pointAngle, g.z, -dir.z, -dir.x, -dir.y);
                }
            }

            ProcessForm2.WriteCommand(sw, indent + 1, Spr.ag(519));
        }


        /// <summary>
        /// Unit X turned by Angle, LatitudeTilt and LongitudeTilt. This is the same rotation
        /// product GetIntersectionTube uses to place the sweep, without its translation.
        /// </summary>
        public Vector3d Direction
        {
            get
            {
                Matrix3d m = Matrix3d.Rotate(Point3d.Origo, Vector3d.YAxis, LongitudeTilt) * Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, LatitudeTilt) * Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, Angle);

                Vector3d dir = new(1, 0, 0);

                dir.Transform(m);
                dir.Normalize();

                return dir;
            }
        }

        public override TubeFeature Copy()
        {
            return (new TubeFeatureHole(this));
        }

        /// <summary>
        /// closed is always set to true. The result is null only when the offset sweep vanished in
        /// GetIntersectionTube.
        /// </summary>
        public override List<FeatureGeometry> GetGeometry(EntityTube bodyent, Tube3d bodygeom, out bool closed, GeometryFlags flags, double offset)
        {
            closed = true;

            var tt = GetIntersectionTube(bodyent, flags, offset);

            if (tt == null)
            {
                return null;
            }

            double epsilon = 0.00001;

            // The join tolerance is a hair above the intersection epsilon, so points found within
            // epsilon still link into chains.
            var geom = Util.IntersectTubesTEST(bodygeom, tt, epsilon);

            var pickgeom = Util.Join3d(geom, tt.Start, epsilon + 0.000000001);

            // The sweep can cross the tube more than once, for example through both walls; the
            // piece closest to the sweep start, the hole's place at Angle and Pos, is kept.
            if (pickgeom.Count > 1)
            {
                int takegeom = 0;

                // Each candidate chain is measured against the sweep start, and the nearest one
                // wins.
                var endd = tt.Start;

                var far = Util.Distance(endd, pickgeom[0]);

                for (int i = 1; i < pickgeom.Count; i++)
                {
                    double d = Util.Distance(endd, pickgeom[i]);

                    if (d < far)
                    {
                        far = d;
                        takegeom = i;
                    }
                }

                // When Join3d returns no chains, geom stays the raw intersection list.
                geom = pickgeom[takegeom];
            }
            else if (pickgeom.Count == 1)
            {
                geom = pickgeom[0];
            }

            // Direction and start are fixed before overcut, so the overcut continues past the true
            // start along the ordered path.
            FixGeometryDirectionAndStart(geom);

            geom = ApplyOvercut(geom, flags);

            // A hole without a straight cut returns an empty list. GetChamferGeometry passes
            // IgnoreNoStraightCutFlag to still get the contour.
            if (!HasStraightCut(flags))
            {
                geom.Clear();
                return geom;
            }

            if (flags.HasFlag(GeometryFlags.CreateLeadIn) && (HasLeadin()))
            {
                geom = InsertLead(geom);
            }

            return geom;
        }

        /// <summary>
        /// Puts segments in ascending Order and starts the list at the run of lowest Order. The
        /// first neighbour pair with differing Order decides the direction: for Orders [2,2,1,0]
        /// the list and each segment are reversed, giving [0,1,2,2]. If the lowest Order is
        /// negative or the list is empty, only this reversal happens.
        /// </summary>
        private void FixGeometryDirectionAndStart(List<FeatureGeometry> geoms)
        {
            var lowestOrder = int.MaxValue;
            foreach (var fg in geoms)
            {
                lowestOrder = Math.Min(lowestOrder, fg.Order);
            }

            bool flip = false;

            // Iterate over the segments
            for (int i = 0; i < geoms.Count - 1; i++)
            {
                // If the order of the current geom is greater than the following
                // then we flip the geoms
                if (geoms[i].Order > geoms[i + 1].Order)
                {
                    flip = true;
                    break;
                }
                else if (geoms[i].Order < geoms[i + 1].Order)
                {
                    break;
                }
            }

            if (flip)
            {
                geoms.Reverse();
                foreach (var fg in geoms)
                {
                    fg.Reverse();
                }
            }

            if (lowestOrder < 0 || lowestOrder == int.MaxValue)
            {
                return;
            }

            // Skips the leading run of lowest-Order segments, then walks forward cyclically to the
            // next lowest-Order segment. For Orders [0,0,1,2,0] the walk starts at index 2 and
            // stops at index 4, and the rotation gives [0,0,0,1,2]. If every segment has the
            // lowest Order, the list is left as is.
            int lowestIndex = 0;
            while (lowestIndex < geoms.Count)
            {
                if (geoms[lowestIndex].Order != lowestOrder)
                {
                    break;
                }
                lowestIndex++;
            }

            if ((lowestIndex < geoms.Count))
            {
                for (int i = 0; i < geoms.Count; i++)
                {
                    lowestIndex = (lowestIndex + 1) % geoms.Count;
                    if (geoms[lowestIndex].Order == lowestOrder)
                    {
                        break;
                    }
                }

                // Reorder
                var geomsCopy = new List<FeatureGeometry>();
                // Rebuilds the list cyclically from the found start and copies it back into the
                // caller's list in place.
                for (int i = 0; i < geoms.Count; i++)
                {
                    geomsCopy.Add(geoms[lowestIndex]);
                    lowestIndex = (lowestIndex + 1) % geoms.Count;
                }
                geoms.Clear();
                geoms.AddRange(geomsCopy);
            }


        }

        /// <summary>
        /// Prepends one lead segment ending at the first segment's start. Lengths under 0.001 mean
        /// no lead. When the lead applies, geoms must not be empty.
        /// </summary>
        private List<FeatureGeometry> InsertLead(List<FeatureGeometry> geoms)
        {
            // no lead?
            if (LeadinLength < 0.001)
            {
                return geoms;
            }

            // We can assume that geoms are sorted by Order.
            var firstGeom = geoms[0];
            var leadin = ComputeLeadin(firstGeom);

            var all = new List<FeatureGeometry>
            {
                leadin
            };
            all.AddRange(geoms);

            return all;
        }


        /// <summary>
        /// Builds a plane through the tube axis at the segment's mid height and the segment's start
        /// and end. The lead point is the start moved LeadinLength down in z, or up if the lower
        /// point falls on the plane's Right side. The result runs from that point to the start and
        /// is marked IsLead.
        /// </summary>
        public FeatureGeometry ComputeLeadin(FeatureGeometry featureLeadIsPlacedOn)
        
        {
            FeatureGeometry featureLeadIsPlacedOn2 = featureLeadIsPlacedOn;

            var refPlane = new Triangle3d(new Point3d(0, 0, featureLeadIsPlacedOn2.MidPoint.z), featureLeadIsPlacedOn2.Start, featureLeadIsPlacedOn2.End).Plane;

            var p = featureLeadIsPlacedOn2.Start;

            var leadPoint = new Point3d(p.x, p.y, p.z - this.LeadinLength);

            // Need to keep the leadpoint positive.
            if (refPlane.Side(leadPoint) == Side.Right)
            {
                leadPoint = new Point3d(p.x, p.y, p.z + this.LeadinLength);
            }

            return new FeatureGeometry(leadPoint, p)
            {
                IsLead = true
            };
        }

        /// <summary>
        /// Sum of squared distances from pt to every segment start.
        /// </summary>
        private double SumSquareDistances(Point3d pt, List<FeatureGeometry> geoms)
        {
            double sum = 0;

            foreach (var geom in geoms)
            {
                sum += pt.SquaredDistance(geom.Start);
            }

            return sum;
        }

        /// <summary>
        /// Extends the cut by Overcut along its own path, wrapping to the first segment. Segments
        /// of length 10, 10, 10 with Overcut 5 give wanted 35: three whole segments are added, then
        /// the first segment is cut at 5/10 = 0.5, for four pieces. A negative Overcut shortens the
        /// path the same way. The source must be non-empty when the overcut applies.
        /// </summary>
        internal List<FeatureGeometry> ApplyOvercut(List<FeatureGeometry> source, GeometryFlags flags)
        {
            // Om flaggan Overcut inte är satt eller den angivna 'Overcut'-
            // distansen approx är 0 returneras käll-geometrin som innan
            if (!flags.HasFlag(GeometryFlags.OverCut) || Math.Abs(Overcut) < 1e-06)
            {
                return source;
            }

            // Beräkna distansen för den angivna geometrin
            double dist = 0;
            foreach (var geom in source)
            {
                dist += geom.Length;
            }

            // Addera överskuret till distansen
            double wanted = dist + Overcut;

            var result = new List<FeatureGeometry>();

            // Börja ta fram linjenstycken från den angivna 
            // geometrin i den ordning de finns ordnade
            int index = 0;
            int safetyCounter = 0;
            do
            {
                var geom = source[index];

                // Ska hela geometrisegementet med i beräkningen eller 
                // behöver bara en del av det användas.                    
                if (geom.Length < wanted)
                {
                    // Nej, lägg till hela segmentet och fortsätt
                    result.Add(geom);
                    wanted -= geom.Length;
                }
                else
                {
                    // Ja, beräkna hur mycket som behövs och lägg
                    // till linjestycket
                    double unit = wanted / geom.Length;
                    // The partial piece gets Order -1, so FixGeometryDirectionAndStart does not
                    // treat it as a start. Pieces of 0.001 or shorter are dropped.
                    var newGeom = new FeatureGeometry(geom.Start, geom.Eval(unit), geom.Owner, -1);

                    if (newGeom.Length > 0.001)
                    {
                        result.Add(newGeom);
                    }
                    break;
                }

                // If every segment has zero length, wanted never shrinks; the counter turns that
                // endless wrap into an exception.
                index = (index + 1) % source.Count;

                // safeguard mot evighetsloopar.
                if (safetyCounter++ > 1000000)
                {
                    throw new Exception(Spr.ag(520));
                }
            } while (true);

            return result;
        }

        /// <summary>
        /// Builds the solid that cuts the hole: the contour, optionally offset by the tool, is
        /// extruded and stretched far along its axis. It is then moved to the tube point at Angle
        /// and Pos and turned by the tilts.
        /// </summary>
        public Tube3d GetIntersectionTube(EntityTube entity, GeometryFlags flags, double offset)
        {
            Point3d pos = entity.GetPointOnTube(Angle, Pos);

            var originTransform = Matrix3d.Translate(pos.x, pos.y, pos.z) *
                                  Matrix3d.Rotate(pos, Vector3d.YAxis, LongitudeTilt) *
                                  Matrix3d.Rotate(pos, Vector3d.ZAxis, LatitudeTilt) *
                                  Matrix3d.Rotate(pos, Vector3d.ZAxis, Angle);



            var contour = Contour;
            // The contour's direction is set CCW before any offsetting.
            contour.Direction = DALVEREX.Genamo.Direction.CCW;


            // Offsetta konturen med verktygsradien
            if (flags.HasFlag(GeometryFlags.ToolOffset))
            {
                // Spara undan start
                var start = Contour.Start;

                // Offsetta
                var r = contour.OffsetUnion(offset, OffsetGapType.JoinArc, 1000);

                // An inward offset can consume a small contour entirely. Returning null makes
                // GetGeometry return null.
                if (r.Count == 0)
                {
                    return null;
                }

                // Sort so we find the biggest part of the region
                r.Polys.Sort((a, b) => -a.Area.CompareTo(b.Area));

                contour = r[0];

                // Fixa så att polyn startar där offsetten började.
                contour = contour.Split(new[] { contour.ClosestPoint(start) })[0];

                // Säkra att det är en sluten poly.
                contour.TryClose();
            }

            // The extrusion is turned -90° about Y so its axis lies along X before the quads are
            // stretched.
            var flatBody = new Tube3d(new EntityTube(contour, 25, Point2d.Origo), false);
            flatBody.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.YAxis, -Math.PI / 2));

            var ext = entity.Contour.Extents;

            // Diagonal of the tube contour's extents. For 40 by 30 extents the diagonal is 50, and
            // each quad grows by 250 on both ends, so the sweep passes clear through the tube.
            var edgelength = new Point2d(ext.Left, ext.Bottom).Distance(new Point2d(ext.Right, ext.Top));

            var extended = edgelength * 5;

            foreach (var q in flatBody.BodyQuads)
            {
                q.Points[0].x -= extended;
                q.Points[1].x -= extended;
                q.Points[2].x += extended;
                q.Points[3].x += extended;
            }

            // Apply the transform to the hole
            flatBody.Transform(originTransform);

            return (flatBody);
        }

        /// <summary>
        /// Shows HoleForm modally with this feature and the tube; returns true only when the dialog
        /// ends with OK.
        /// </summary>
        public override bool EditParams(EntityTube tube)
        {
            using (var hf = new HoleForm(this, tube))
            {
                if (hf.ShowDialog() == DialogResult.OK)
                {
                    return (true);
                }

                return (false);
            }
        }

        /// <summary>
        /// The base type writes first, then the tilts, Projected and the node count. Each node
        /// follows under keys made of a fixed prefix plus its index, which ReadFromXML must match.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);

            wd.WriteReal(where, Spr.ag(521), LongitudeTilt);
            wd.WriteReal(where, Spr.ag(522), LatitudeTilt);
            wd.WriteBool(where, Spr.ag(523), Projected);
            wd.WriteInteger(where, Spr.ag(524), Contour.NodeCount);

            for (int i = 0; i < Contour.NodeCount; i++)
            {
                wd.WriteReal(where, Spr.ag(525) + i.ToString(), Contour[i].x);
                wd.WriteReal(where, Spr.ag(526) + i.ToString(), Contour[i].y);
                wd.WriteReal(where, Spr.ag(527) + i.ToString(), Contour[i].Bulge);
            }
        }

        /// <summary>
        /// Mirrors WriteToXml. A missing count reads as 0 and gives an empty contour, and the
        /// contour is always marked closed.
        /// </summary>
        public override void ReadFromXML(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXML(rd, where);

            LongitudeTilt = rd.ReadReal(where, Spr.ag(528), 0);
            LatitudeTilt = rd.ReadReal(where, Spr.ag(529), 0);
            Projected = rd.ReadBool(where, Spr.ag(530), false);

            int lm = rd.ReadInteger(where, Spr.ag(531), 0);

            Contour = new Poly2d();

            for (int i = 0; i < lm; i++)
            {
                PolyPoint2d pt = new PolyPoint2d();

                pt.x = rd.ReadReal(where, Spr.ag(532) + i.ToString());
                pt.y = rd.ReadReal(where, Spr.ag(533) + i.ToString());
                pt.Bulge = rd.ReadReal(where, Spr.ag(534) + i.ToString());

                Contour.Add(pt);
            }

            Contour.Closed = true;
        }



        /// <summary>
        /// Non-projected direction is the horizontal radial unit vector at pos; z is ignored. For
        /// pos (3, 4, 7) this is (0.6, 0.8, 0).
        /// </summary>
        public override Vector3d GetDir(Point3d pos, EntityTube tube)
        {
            if (Projected)
            {
                return Direction;
            }
            else
            {
                var dir = new Vector3d(pos.x, pos.y, 0);
                dir.Normalize();
                return dir;
            }

        }

        /// <summary>
        /// Adds one line of length veclen at each segment start, plus one at the last segment's
        /// end. Four segments give five lines. Each line is radial at its point, or the shared
        /// tilted direction when Projected.
        /// </summary>
        public override void CalcDirVectors(EntityTube tube, List<Line3d> target, List<FeatureGeometry> fgeom, double veclen)
        {
            Matrix3d m = Matrix3d.Rotate(Point3d.Origo, Vector3d.YAxis, LongitudeTilt) *
                         Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, LatitudeTilt) *
                         Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, Angle);

            Vector3d dir = new(1, 0, 0);

            dir.Transform(m);
            dir.Length = veclen;

            // Pos är även input Z pos
            Point3d pos = tube.GetPointOnTube(Angle, Pos);

            foreach (var ppos in fgeom)
            {
                Vector3d dir2 = new(ppos.Start.x, ppos.Start.y, 0);
                dir2.Length = veclen;

                if (Projected)
                {
                    dir2 = dir;
                }

                target.Add(new Line3d(ppos.Start, ppos.Start + dir2));
            }

            if (fgeom.Count > 0)
            {
                var ppos = fgeom[fgeom.Count - 1];

                Vector3d dir_ = new(ppos.End.x, ppos.End.y, 0);
                dir_.Length = veclen;

                if (Projected)
                {
                    dir_ = dir;
                }

                target.Add(new Line3d(ppos.End, ppos.End + dir_));
            }
        }

        /// <summary>
        /// Computes the chamfer path and a direction vector for each of its points. It first gets
        /// the hole contour without overcut or lead. It then offsets it by
        /// ChamferDepth·tan(ChamferAngle), with depth 2 and 45° giving 2, reapplies overcut and
        /// lead, and points each offset point from the nearest edge of the contour pulled in by
        /// ChamferDepth.
        /// </summary>
        public override void GetChamferGeometry(EntityTube tubeEntity, Tube3d tube3d, out List<Line3d> newDirVectors, out List<FeatureGeometry> newFeatureGeoms, double toolOffset = 0, GeometryFlags flags = GeometryFlags.None)
        {
            var fdFeat = this;

            if (fdFeat == null)
            {
                throw new Exception(Spr.ag(535));
            }

            if (!this.HasChamfer())
            {
                throw new Exception(Spr.ag(536));
            }
            
            bool chamferOvercut = false;
            bool forceLead = false;

            // OverCut and CreateLeadIn are removed before the base geometry is built. They are
            // applied to the chamfer path instead, so the offset does not include them.
            if (flags.HasFlag(GeometryFlags.OverCut))
            {
                chamferOvercut = true;
                flags &= ~GeometryFlags.OverCut;
            }

            if (flags.HasFlag(GeometryFlags.CreateLeadIn))
            {
                if (this.HasLeadin())
                {
                    forceLead = true;
                }
                flags &= ~GeometryFlags.CreateLeadIn;
            }

           var fg = fdFeat.GetGeometry(tubeEntity, tube3d, out bool tempclosed, flags | GeometryFlags.IgnoreNoStraightCutFlag, toolOffset);
            
            // Compute offset distance.
            double offsetDistance = ChamferDepth * Math.Tan(ChamferAngle);

            var newfeat = FeatureOffset.Offset(fdFeat, fg, tube3d, offsetDistance, flags.HasFlag(GeometryFlags.ReverseChamfer));

            // The offset feature's own geometry is taken without tool offset, overcut or lead.
            newFeatureGeoms = newfeat.GetGeometry(tubeEntity, tube3d, out bool closeddd, GeometryFlags.None);

            if (chamferOvercut)
            {
                newFeatureGeoms = ApplyOvercut(newFeatureGeoms, flags | GeometryFlags.OverCut);
            }

            if (forceLead)
            {
                newFeatureGeoms = InsertLead(newFeatureGeoms);
            }

            // Shorting out the direction vectors.
            var orgContour2 = new Poly3d();

            // Each original cut point is moved ChamferDepth against its GetDir direction, with the
            // last end added. This gives the closed reference contour the chamfer directions point
            // away from.
            foreach (var geom in fg)
            {
                var orgDir2 = GetDir(geom.Start, tubeEntity);

                var orgCont2dPt = geom.Start - orgDir2 * ChamferDepth;
                orgContour2.Add(orgCont2dPt);
            }
            var lastGeo = fg[fg.Count - 1];

            var lastCont22dPt = lastGeo.End - GetDir(lastGeo.End, tubeEntity) * ChamferDepth;
            orgContour2.Add(lastCont22dPt);

            orgContour2.Closed = true;

            newDirVectors = new List<Line3d>();

            for (int i = 0; i < orgContour2.NodeCount; i++)
            {
                var p = orgContour2[i];
                var p2 = orgContour2[i - 1];
                var p3 = orgContour2[i + 1];


                // Each node is tagged with its lines to the previous and the next node.
                // ClosestPoint(KDTree3d...) reads these tags to measure distance to edges rather
                // than to nodes.
                orgContour2[i].Tag = new Pair<Line3d, Line3d>(new Line3d(p, p2), new Line3d(p, p3));
            }


            // Fyll kringlan med orginal punkterna
            var orgKdContour = new KDTree3d<Point3d>(orgContour2.Points);
            bool first = true;

            foreach (var g in newFeatureGeoms)
            {
                // The search box is twice the offset distance. If no tagged node falls inside it,
                // the closest point on the whole reference contour is used.
                var closestOrg222 = ClosestPoint(orgKdContour, g.Start, offsetDistance * 2);
                if (closestOrg222 == null)
                {
                    closestOrg222 = orgContour2.ClosestPoint(g.Start);
                }

                var newDir = g.Start - closestOrg222;

                g.v1 = newDir;

                // When a lead was forced, the first vector, at the lead's start, is horizontal
                // radial from the axis with the same length as the computed one.
                if (first && forceLead)
                {
                    Vector3d ddd3 = g.Start - new Point3d(0, 0, g.Start.Z);
                    ddd3.Length = newDir.Length;
                    var orgDir = ddd3;
                    newDirVectors.Add(new Line3d(g.Start, g.Start + orgDir));
                }
                else
                {
                    newDirVectors.Add(new Line3d(g.Start, g.Start + newDir));
                }

                first = false;
            }
            var lastGeo2 = newFeatureGeoms[newFeatureGeoms.Count - 1];
            var closestOrg2 = ClosestPoint(orgKdContour, lastGeo2.End, offsetDistance * 2);

            if(closestOrg2 == null)
            {
                closestOrg2 = orgContour2.ClosestPoint(lastGeo2.End);
            }

            var newDir2 = lastGeo2.End - closestOrg2;

                // One extra vector at the last end keeps the vector count at one more than the
                // segment count, matching the points GeometriesToPoints yields.
                newDirVectors.Add(new Line3d(lastGeo2.End, lastGeo2.End + newDir2));

            for(int i=0; i<newFeatureGeoms.Count; i++)
            {
                var f1 = newFeatureGeoms[i];
                var f2 = newFeatureGeoms[(i + 1) % newFeatureGeoms.Count];

                // Each segment's end vector v2 is set to the next segment's start vector v1, with
                // the last wrapping to the first.
                f1.v2 = f2.v1;
            }
        }

        /// <summary>
        /// Replaces each interior vector by the interpolation of its predecessor and itself, when
        /// that lies within maxAngErr of it; start and length are kept. Reads come from the
        /// unmodified input, so changes do not cascade, and the first and last vectors stay as they
        /// are.
        /// </summary>
        List<Line3d> SmoothDirVectors(List<Line3d> newDirVectors, double maxAngErr)
        {
            var dest = new List<Line3d>(newDirVectors);

            for (int i = 0; i < newDirVectors.Count - 2; i++)
            {
                var a = newDirVectors[i].Direction;
                var b = newDirVectors[i + 1].Direction;
                var c = newDirVectors[i + 2].Direction;

                var abInt = a.Interpolate(b);

                if(abInt.Angle(b)<=maxAngErr)
                {
                    abInt.Length = b.Length;
                    dest[i + 1] = new Line3d(newDirVectors[i + 1].Start, newDirVectors[i + 1].Start + abInt);
                }

            }

            return (dest);
        }

        /// <summary>
        /// Rotates orgdir by ChamferAngle about the normal of the plane it spans with chmfdir,
        /// scaled to chmfdir's length. Parallel or zero vectors give a new vector built from
        /// chmfdir.
        /// </summary>
        Vector3d AdjustVectorTilt(Vector3d orgdir, Vector3d chmfdir)
        {
            Vector3d ct;

            if (!orgdir.Cross(chmfdir).TryGetNormalized(out ct))
            {
                return (new(chmfdir));
            }

            var rm = Matrix3d.Rotate(Point3d.Origo, ct, ChamferAngle);

            var mr = new Vector3d(orgdir);

            mr.Transform(rm);
            mr.Length = chmfdir.Length;

            double rang = mr.Angle(chmfdir);

            return (mr);
        }

        /// <summary>
        /// Looks only at nodes inside an axis-aligned cube of half-size dist around pt, and returns
        /// the nearest point on their two tagged lines. Returns null when the cube holds no node;
        /// every node found must carry the Pair tag.
        /// </summary>
        Point3d ClosestPoint(KDTree3d<Point3d> kd, Point3d pt, double dist)
        {
            var ext = new Extents3d(pt.x - dist, pt.y - dist, pt.z - dist, pt.x + dist, pt.y + dist, pt.z + dist);

            var range = kd.GetRange(ext);

            Point3d closestPoint = null;
            double bestDist = Double.MaxValue;

            foreach (var p in range)
            {
                var tags = (Pair<Line3d, Line3d>)p.Tag;

                var t1 = tags.First.ClosestPoint(pt);
                var t2 = tags.Second.ClosestPoint(pt);

                double d1 = pt.SquaredDistance(t1);
                double d2 = pt.SquaredDistance(t2);

                if (d1 < bestDist)
                {
                    bestDist = d1;
                    closestPoint = t1;
                }

                if (d2 < bestDist)
                {
                    bestDist = d2;
                    closestPoint = t2;
                }
            }

            return (closestPoint);
        }

        /// <summary>
        /// Brute-force nearest point. Returns null for an empty list, and the first of equally near
        /// points wins.
        /// </summary>
        Point3d ClosestPoint(List<Point3d> pts, Point3d pt)
        {
            Point3d closestPoint = null;
            double bestDist = Double.MaxValue;

            foreach (var p in pts)
            {
                double d1 = pt.SquaredDistance(p);

                if (d1 < bestDist)
                {
                    bestDist = d1;
                    closestPoint = p;
                }

            }

            return (closestPoint);
        }
    }
}
