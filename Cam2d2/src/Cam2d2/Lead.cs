/*
 * Describes how a cutting path enters and leaves a 2D contour: a straight lead of given length and
 * angle, with an optional connecting arc, plus overcut and a piercing mode. GetLeadin and
 * GetLeadout both build their shape through the static GetLead, which finds the contour point for
 * a 0..1 parameter through EvalPoly and GetSegment. ValidPosition asks GetCollisionGeometry for
 * closed shapes swept by the tool along both leads. It then tests those shapes against a collision
 * grid and checks that the pierce point lies on the sheet. WriteToXml and ReadFromXml store the
 * same fields under matching keys.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    public class Lead : IDrawingXmlIO
    {
        public string Name = ad.ajm.fyc();
        public double InLength = 4;
        /// <summary>
        /// Angles are in radians; with π/2 the straight part leaves at right angles to the contour
        /// tangent, because GetLead aims it along tangent + π + angle.
        /// </summary>
        public double InAngle = Calc.PI / 2;
        public double InRadius = 0;
        public double OutLength = 4;
        public double OutAngle = Calc.PI / 2;
        public double OutRadius = 0;
        public double Overcut = 0;
        public PiercingType Piercing = PiercingType.Stationary;
        public bool Dimpled = false;
        public bool Dynamic = false;
        public double DynamicMinLength = 0;
        /// <summary>
        /// When Dynamic is on, DynamicMin and DynamicMax span InLength and DynamicMinLength in
        /// either order, e.g. InLength 4 and DynamicMinLength 1 give 1 and 4; otherwise both are
        /// InLength.
        /// </summary>
        public double DynamicMin => Dynamic ? Math.Min(InLength, DynamicMinLength) : InLength;
        public double DynamicMax => Dynamic ? Math.Max(InLength, DynamicMinLength) : InLength;
        public int ID = -1;
        public bool VerticalPiercing = true;
        public LeadType Type = LeadType.Generic;
        /// <summary>
        /// Only these nine values are set; Dynamic, DynamicMinLength, Dimpled, ID, VerticalPiercing
        /// and Type keep their field defaults.
        /// </summary>
        public Lead(string name, double inlength, double inradius, double inangle, double outlength, double outradius, double outangle, double overcut,
            PiercingType piercing)
        {
            Name = name;
            InLength = inlength;
            InRadius = inradius;
            InAngle = inangle;
            OutLength = outlength;
            OutRadius = outradius;
            OutAngle = outangle;
            Overcut = overcut;
            Piercing = piercing;
        }
        public Lead()
        {
        }
        public Lead(Lead l)
        {
            Name = l.Name;
            InLength = l.InLength;
            InRadius = l.InRadius;
            InAngle = l.InAngle;
            OutLength = l.OutLength;
            OutRadius = l.OutRadius;
            OutAngle = l.OutAngle;
            Overcut = l.Overcut;
            Piercing = l.Piercing;
            Dynamic = l.Dynamic;
            DynamicMinLength = l.DynamicMinLength;
            VerticalPiercing = l.VerticalPiercing;
            ID = l.ID;
            Type = l.Type;
            Dimpled = l.Dimpled;
        }
        /// <summary>
        /// Lengths, radii, angles and overcut go through Calc.Equals rather than ==; ID and
        /// DynamicMinLength are not compared, and a null argument throws on the first dereference.
        /// </summary>
        public bool Equals(Lead l)
        {
            if (Name != l.Name)
                return false;
            if (!Calc.Equals(InLength, l.InLength))
                return false;
            if (!Calc.Equals(InRadius, l.InRadius))
                return false;
            if (!Calc.Equals(InAngle, l.InAngle))
                return false;
            if (!Calc.Equals(OutLength, l.OutLength))
                return false;
            if (!Calc.Equals(OutRadius, l.OutRadius))
                return false;
            if (!Calc.Equals(OutAngle, l.OutAngle))
                return false;
            if (!Calc.Equals(Overcut, l.Overcut))
                return false;
            if (Piercing != l.Piercing)
                return false;
            if (Dynamic != l.Dynamic)
                return false;
            if (VerticalPiercing != l.VerticalPiercing)
                return false;
            if (Type != l.Type)
                return false;
            if (Dimpled != l.Dimpled)
                return false;
            return true;
        }
        public override string ToString() => Name;
        /// <summary>
        /// DrawPoint and DrawArc forward to CadAPI and are handed to CollisionGrid2d inside
        /// ValidPosition.
        /// </summary>
        void DrawPoint(Point2d pt, int col) => CadAPI.AddPoint(pt, col);
        void DrawArc(Arc2d a, int col) => CadAPI.AddArc(a, col);
        /// <summary>
        /// Returns false when the lead geometry cannot be built, when any swept shape overlaps the
        /// grid, or when the pierce point lies outside every sheet region.
        /// </summary>
        public bool ValidPosition(CollisionGrid2d agrid, Poly2d pl, double par1, double par2, bool reversed, double tool, double pierce, List<Region2d> sheetreg)
        {
            LeadResult err = LeadResult.LeadOk;
            Point2d pt = null;
            // pt receives the far end of the lead-in; it stays null for stationary piercing,
            // because GetCollisionGeometry then skips the lead-in.
            List<Poly2d> cgeometry = GetCollisionGeometry(pl, par1, par2, reversed, tool, pierce, ref err, ref pt);
            if (err != LeadResult.LeadOk)
                return false;
            bool b = true;
            // These are static fields on CollisionGrid2d, so the assignment holds for every grid,
            // not only agrid.
            CollisionGrid2d.DrawPoint = new DrawPointDelegate(DrawPoint);
            CollisionGrid2d.DrawArc = new DrawArcDelegate(DrawArc);
            foreach (Poly2d p in cgeometry)
            {
                if (agrid.Overlaps(p))
                {
                    b = false;
                    break;
                }
            }
            // The sheet test is skipped for AirStart piercing, for a null pierce point, and for a
            // null or empty region list.
            if (b && pt != null && sheetreg != null && Piercing != PiercingType.AirStart && sheetreg.Count > 0)
            {
                bool validpierce = false;
                foreach (Region2d r in sheetreg)
                {
                    if (r.Contains(pt))
                    {
                        validpierce = true;
                        break;
                    }
                }
                if (!validpierce)
                    b = false;
            }
            return b;
        }
        /// <summary>
        /// The lead-out is built with !reversed, matching GetLeadout, and with a pierce diameter of
        /// 0. If either call fails, Collision has already cleared the list, so an error always
        /// comes back with an empty list.
        /// </summary>
        public List<Poly2d> GetCollisionGeometry(Poly2d srcpoly, double par1, double par2, bool reversed, double tooldiam, double piercingdiam, ref LeadResult err, ref Point2d start)
        {
            List<Poly2d> res = new List<Poly2d>();
            if (Piercing != PiercingType.Stationary)
                err = Collision(srcpoly, par1, reversed, tooldiam, piercingdiam, InLength, InRadius, InAngle, res, true, ref start);
            else
                err = LeadResult.LeadOk;
            if (err == LeadResult.LeadOk)
            {
                Point2d p = null;
                err = Collision(srcpoly, par2, !reversed, tooldiam, 0, OutLength, OutRadius, OutAngle, res, false, ref p);
            }

            return res;
        }

        /// <summary>
        /// Appends to res the closed shapes the tool sweeps along one lead, and reports
        /// RadiusTooSmall when the connecting arc is tighter than the tool radius.
        /// </summary>
        LeadResult Collision(Poly2d srcpoly, double par, bool reversed, double tooldiam, double piercingdiam,
                                double length, double radius, double angle, List<Poly2d> res, bool leadin, ref Point2d start)
        {
            // A lead-out with no length and no radius is reduced to a single tool-sized circle.
            if (Calc.Equals(length, 0) && Calc.Equals(radius, 0) && piercingdiam <= 1e-6 && !leadin)
            {
                Arc2d passivearc;
                // With radius 0 and angle π/2, the start of this lead lies one tool radius off the
                // contour at right angles. A tool of 10 gives a circle of radius 4.9999 centred 5
                // away, so it reaches just short of the contour point.
                Poly2d p3 = GetLead(srcpoly, par, reversed, radius, Calc.PI / 2, tooldiam * 0.5, out passivearc);
                res.Add(new Circle2d(p3.Start, tooldiam * 0.5 - 0.0001).ToPoly());
                return LeadResult.LeadOk;
            }
            Arc2d srcarc;
            Poly2d p = GetLead(srcpoly, par, reversed, radius, angle, length, out srcarc);
            // The start of the lead poly is the outer end of the straight part, which is the
            // pierce point for a lead-in.
            start = new Point2d(p.Start);
            // orientation is -1 normally and +1 when reversed; it selects the side on which every
            // offset below is taken.
            double orientation = -1;
            if (reversed) orientation *= -1;
            // Both diameters shrink by 0.001 and are clamped at zero, e.g. tool 10 becomes 9.999
            // and tmp becomes 9.9989.
            tooldiam -= 0.001;
            piercingdiam -= 0.001;
            if (tooldiam < 0) tooldiam = 0;
            if (piercingdiam < 0) piercingdiam = 0;
            double tmp = tooldiam - 0.0001;
            // Only a lead-in can get here, since the lead-out passes a pierce diameter of 0, which
            // clamps to 0. Example after shrinking: pierce 6, tool 4, InLength 4 gives w1 = 3 and
            // w2 = 1, so w1 becomes 3 + min(2.2, 1) = 4 and the circle radius is 3.9999.
            if (piercingdiam > tooldiam)
            {
                double w1 = piercingdiam * 0.5;
                double w2 = InLength - w1;
                if (w2 > 0.0)
                    w1 += Math.Min(tooldiam * 0.5 * 1.1, w2);
                res.Add(new Circle2d(p.Start, w1 - 0.0001).ToPoly());
            }
#pragma warning disable 219
            // a1 is the straight edge from the outer end toward the contour, and pt1 is its start
            // moved one tool radius to the orientation side.
            Arc2d a1 = p.Arc(0);
            Point2d pt1 = a1.Start.Polar(a1.StartTangent + Calc.PI / 2 * orientation, tooldiam * 0.5);
            // For a lead-in, adds a swollen short line at the pierce point and a line from the
            // tool circle's tangent point to the end of a1, shortened by 0.0001.
            if (leadin)
            {
                Poly2d outerpoly = new Line2d(a1.Start, pt1).ToPoly();
                res.Add(outerpoly.Swell((tooldiam) * 0.5));
                Point2d p2 = new Circle2d(a1.Start, tooldiam * 0.5).TangentPoint(a1.End, orientation < 0 ? Side.RIGHT : Side.LEFT);
                if (p2 != null)
                {
                    Line2d l2 = new Line2d(p2, a1.End);
                    l2.Length -= 0.0001;
                    res.Add(l2.ToPoly());
                }
            }

            // l is a1 shifted one tool radius sideways; it is trimmed below and then widened into
            // a band.
            Line2d l = new Line2d(pt1, a1.End.Polar(a1.StartTangent + Calc.PI / 2 * orientation, tooldiam * 0.5));
#pragma warning restore 219
            // One edge means a zero-radius lead. Here l's end is moved to where the line meets the
            // contour segment offset by the tool radius, if they cross.
            if (p.EdgeCount == 1)
            {
                // Get existing arc and get a new offset arc from it,
                // then convert arc to line... and use line for intersection...
                Arc2d newarc = srcarc.Offset(tooldiam * orientation * (-1) * 0.5);
                Line2d line =
                    new Line2d(a1.Start.Polar(a1.StartTangent + Calc.PI / 2 * orientation, (tooldiam * 0.5)),
                    a1.End.Polar(a1.StartTangent + Calc.PI / 2 * orientation, (tooldiam * 0.5)));
                List<Point2d> plist = Intersect2d.ArcSegment(newarc, line);
                if (plist.Count > 0)
                    l.End = plist[0];
            }
            else
            {
                Arc2d a2 = p.Arc(1);
                // The band below needs the arc radius to be at least the tool radius; otherwise
                // every shape gathered so far is discarded.
                if (a2.Radius < tooldiam * 0.5)
                {
                    res.Clear();
                    return LeadResult.RadiusTooSmall;
                }
                // The band runs between the arc offset by 0.001 and the arc offset by tmp. The two
                // are made to run in opposite directions and flipped together for CW arcs or
                // negative radii, so the closed poly keeps one winding.
                Arc2d a3 = a2.Offset2(tmp * orientation * (-1));
                a2 = a2.Offset(0.001 * orientation * (-1));
                a3.Reverse();
                Poly2d pl = new Poly2d();
                if (a2.Direction == Direction.CW)
                {
                    a2.Reverse();
                    a3.Reverse();
                }
                if (radius < 0)
                {
                    a2.Reverse();
                    a3.Reverse();
                }
                pl.Add(a2);
                pl.Add(a2.End, 1);
                pl.Add(a3);
                pl.Add(a3.End, 1);
                pl.Closed = true;
                res.Add(pl);
            }

            // Widens l into a closed band of width tmp; a lead-out whose trimmed line has zero
            // length adds nothing.
            if (leadin || l.Length > 0)
            {
                Point2d p2 = l.End.Polar(l.Angle - Calc.PI / 2, tmp * 0.5);
                Point2d p3 = l.End.Polar(l.Angle + Calc.PI / 2, tmp * 0.5);
                Point2d p4 = l.Start.Polar(l.Angle + Calc.PI / 2, tmp * 0.5);
                Point2d p5 = l.Start.Polar(l.Angle - Calc.PI / 2, tmp * 0.5);
                Poly2d pl = new Poly2d();
                pl.Add(p2, 1);
                pl.Add(p3, 0);
                pl.Add(p4, 1);
                pl.Add(p5, 0);
                pl.Closed = true;
                res.Add(pl);
            }

            return LeadResult.LeadOk;
        }
        /// <summary>
        /// On open contours par is clamped to 0..1 before the overcut shift. The shift can
        /// therefore push it past the ends, and EvalPoly wraps it back. Example: overcut 2 on a
        /// contour of length 100 at 0.5 gives 0.52, or 0.48 when reversed.
        /// </summary>
        public Poly2d GetLeadout(Poly2d contour, double par, bool reversed)
        {
            int orientation = reversed ? -1 : 1;
            if (contour.Open)
            {
                if (par > 1)
                    par = 1;
                if (par < 0)
                    par = 0;
            }
            par += Overcut * orientation / contour.Length;

            Arc2d passivearc;
            Poly2d p = GetLead(contour, par, !reversed, OutRadius, OutAngle, OutLength, out passivearc, Dimpled);
            // The lead is built on the reversed contour and then flipped, so the result runs from
            // the contour outwards.
            p.Reverse();
            return p;
        }
        /// <summary>
        /// The lead in at the start of the poly (parameter 0), not reversed.
        /// </summary>
        public Poly2d GetLeadin(Poly2d srcpoly)
        {
            return GetLeadin(srcpoly, 0, false);
        }

        /// <summary>
        /// The lead out at the parameter, not reversed.
        /// </summary>
        public Poly2d GetLeadout(Poly2d contour, double par)
        {
            return GetLeadout(contour, par, false);
        }

        /// <summary>
        /// The result runs from the outer end of the lead to the contour point at par.
        /// </summary>
        public Poly2d GetLeadin(Poly2d srcpoly, double par, bool reversed)
        {
            if (srcpoly.Open)
            {
                if (par > 1)
                    par = 1;
                if (par < 0)
                    par = 0;
            }
            Arc2d passivearc;
            Poly2d p = GetLead(srcpoly, par, reversed, InRadius, InAngle, InLength, out passivearc, Dimpled);
            return p;
        }
        /// <summary>
        /// Builds a poly from the outer point p3 to p2, then, if the radius is nonzero, an arc
        /// about c1 onto the contour point. A negative radius and a reversed contour each flip the
        /// side. Example: tangent 0, angle π/2, radius 0, length 4 gives a single line from 4 units
        /// below the contour point up to it.
        /// </summary>
        static Poly2d GetLead(Poly2d srcpoly, double par, bool reversed, double radius,
            double angle, double length, out Arc2d arc, bool dimpled = false)
        {
            Material2 mt;
            Machine2 mc;
            CamAPI.GetMatMacOrDefault(out mt, out mc);
            int orientation = radius < 0 ? -1 : 1;
            Poly2d pl = new Poly2d(srcpoly);
            if (reversed)
            {
                pl.Reverse();
                orientation *= -1;
                par = 1 - par;
            }
            // arc is the contour piece that starts at the lead point; the dimple branch may move
            // its start.
            arc = GetSegment(pl, par, out double angle2);
            double absradius = Math.Abs(radius);
            Point2d c1 = arc.Start.Polar(angle2 - Calc.PI / 2 * orientation, absradius);
            Point2d p2 = c1.Polar(angle2 + Calc.PI + angle * orientation - Calc.PI / 2 * orientation, absradius);
            Point2d p3 = p2.Polar(angle2 + Calc.PI + angle * orientation, length);
            Poly2d res = new Poly2d();
            res.Add(p3);
            res.Add(p2);
            if (absradius > 0)
                res.Add(Arc2d.CreateCSE(c1, p2, arc.Start, (orientation < 0) ? Direction.CCW : Direction.CW));
            else
                if (dimpled)
                {
                    double maxtooldiam = mc.MaxToolDiameter;
                    // parstep is half the largest tool diameter as a fraction of the segment, e.g.
                    // tool 10 on a segment of 100 gives 0.05, so the dimple needs param2 + 0.15 <
                    // 1.
                    double parstep = (maxtooldiam * 0.5) / arc.Length;
                    Arc2d arc2 = arc.Offset(-maxtooldiam * 0.5 * orientation);
                    Point2d pp2 = p2.Polar(angle2 + Calc.PI + angle * orientation, -maxtooldiam * 0.5);
                    List<Point2d> plist = Intersect2d.ArcArcInfiniteInfinite(arc2, new Arc2d(p2, pp2));
                    if (plist.Count > 0)
                        if (plist.Count > 1)
                        {
                            // Of two intersections the one nearer p2 is used; with none, pp2 stays
                            // on the straight lead extended past the contour.
                            if (p2.Distance(plist[0]) < p2.Distance(plist[1]))
                                pp2 = plist[0];
                            else
                                pp2 = plist[1];
                        }
                        else
                            pp2 = plist[0];

                    double param2 = arc.Param(arc.ClosestPointInfinite(pp2));

                    if (param2 + parstep * 2 + parstep < 1)
                    {
                        double dummy;
                        Point2d p3b = arc.Eval(param2 + parstep * 2, out dummy).Polar(dummy + Calc.PI / 2 * orientation, maxtooldiam * 0.5);
                        Point2d p4b = arc.Eval(param2 + parstep * 2 + parstep);
                        res[res.NodeCount - 1] = new PolyPoint2d(pp2);
                        res.Add(p3b);
                        res.Add(p4b);
                        arc.SetStart(p4b);
                    }
                }

            return res;
        }
        /// <summary>
        /// param is wrapped into 0..1 by whole units, e.g. -0.25 gives 0.75. Edge lengths are then
        /// summed up to param times the total length. With edges of 30 and 70 and param 0.5, the
        /// target 50 passes edge 0 and lands at 20/70 along edge 1.
        /// </summary>
        static Point2d EvalPoly(Poly2d pl, double param, out int idx)
        {
            for (; param < 0; param++)
                ;
            for (; param > 1; param--)
                ;
            // Exactly 0 or 1, or a single-node poly, returns the start with index 0.
            if (pl.NodeCount == 1 || param == 0 || param == 1)
            {
                idx = 0;
                return pl.Start;
            }
            Arc2d srcarc;
            double len = pl.Length * param;
            double cur = 0;
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                srcarc = pl.Arc(i);
                double al2 = srcarc.Length;
                if (cur + al2 <= len)
                    cur += al2;
                else
                {
                    idx = i;
                    return srcarc.Eval((len - cur) / al2);
                }
            }
            idx = 0;
            return pl.Start;
        }

        /// <summary>
        /// Returns the part of the edge from the point onward and its start tangent. A point within
        /// 1e-6 of an edge end takes the whole next edge instead.
        /// </summary>
        public static Arc2d GetSegment(Poly2d pl, double par, out double tan)
        {
            int idx;
            Point2d pt = EvalPoly(pl, par, out idx);
            if (pl.Arc(idx).End.Distance(pt) <= 1e-6)
            {
                idx++;
                Arc2d a = pl.Arc(idx);
                tan = a.StartTangent;
                return a;
            }
            Arc2d aa = pl.Arc(idx);
            Arc2d aa1, aa2;
            aa.Split(aa.Param(pt), out aa1, out aa2);
            tan = aa2.StartTangent;
            return aa2;

        }
        /// <summary>
        /// DynamicMinLength uses the literal key "DYNMINLEN"; every key here must match the one
        /// ReadFromXml uses.
        /// </summary>
        public void WriteToXml(DIGWriterData wd, ref System.Xml.XmlNode where)
        {
            wd.WriteString(where, ad.ajm.tha(), Name);
            wd.WriteReal(where, ad.ajm.thb(), InLength);
            wd.WriteReal(where, ad.ajm.thc(), InRadius);
            wd.WriteReal(where, ad.ajm.thd(), InAngle);
            wd.WriteReal(where, ad.ajm.the(), OutLength);
            wd.WriteReal(where, ad.ajm.thf(), OutRadius);
            wd.WriteReal(where, ad.ajm.thg(), OutAngle);
            wd.WriteReal(where, ad.ajm.thh(), Overcut);
            wd.WriteInteger(where, ad.ajm.thi(), (int)Piercing);
            wd.WriteBool(where, ad.ajm.thj(), Dynamic);
            wd.WriteReal(where, "DYNMINLEN", DynamicMinLength);
            wd.WriteInteger(where, ad.ajm.thk(), (int)Type);
            wd.WriteBool(where, ad.ajm.nlv(), VerticalPiercing);
            wd.WriteBool(where, ad.ajm.thl(), Dimpled);
        }

        public void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode where)
        {
            Name = rd.ReadString(where, ad.ajm.tha());
            InLength = rd.ReadReal(where, ad.ajm.thb());
            InRadius = rd.ReadReal(where, ad.ajm.thc());
            InAngle = rd.ReadReal(where, ad.ajm.thd());
            OutLength = rd.ReadReal(where, ad.ajm.the());
            OutRadius = rd.ReadReal(where, ad.ajm.thf());
            OutAngle = rd.ReadReal(where, ad.ajm.thg());
            Overcut = rd.ReadReal(where, ad.ajm.thh());
            Piercing = (PiercingType)rd.ReadInteger(where, ad.ajm.thi());
            Dynamic = rd.ReadBool(where, ad.ajm.thj());
            DynamicMinLength = rd.ReadReal(where, "DYNMINLEN");
            Type = (LeadType)rd.ReadInteger(where, ad.ajm.thk());
            // The third argument matches the field defaults, true for VerticalPiercing and false
            // for Dimpled.
            VerticalPiercing = rd.ReadBool(where, ad.ajm.nlv(), true);
            Dimpled = rd.ReadBool(where, ad.ajm.thl(), false);
            // ID is not stored, so every loaded lead starts unassigned.
            ID = -1;
            // Radii under 0.001 become exactly 0, so GetLead adds no arc and Collision takes the
            // single-edge path.
            if (Math.Abs(InRadius) < 0.001) InRadius = 0;
            if (Math.Abs(OutRadius) < 0.001) OutRadius = 0;
        }
    }
}
