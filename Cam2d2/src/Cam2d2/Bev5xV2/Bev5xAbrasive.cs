/*
 * Computes a feed rate for every point of a 3D bevel cut path, where each point has a top Position
 * and a CutDir vector whose length is the local thickness. Execute picks a part, takes its first
 * PrepCut3d operation and runs the calculation in debug mode; Calculate is the static entry for
 * other code. Fixed-speed or non-AWJ machines get one table speed per point. For AWJ, each point
 * gets a high/low window from FeedRate and is slowed by its turn angle and by how the cut face
 * flares toward the next point. Balance, Clean and DoDivide then shape that profile into reachable
 * ramps and feed steps.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Cam2d2.Bev5xV2 {
    class Bev5xAbrasive : IUserCommand {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
            name = ad.ajm.wnd();
            unique_id = ad.ajm.wne();
        }

        public void Execute() {
            LinkListNode<Entity> select = CamAPI.SelectPart();
            if(select == null) {
                return;
            }

            EntityPart ep = select.Data as EntityPart;
            PrepCut3d cop = null;
            // Scans for the first PrepCut3d in the part's operations; with none, or if the
            // material/machine query fails, the command ends without changes.
            for(int i = 0; i < ep.Part.Operations.Cast<object>().Count(); i++) {
                if(ep.Part.Operations.Cast<object>().ElementAt(i) is PrepCut3d) {
                    cop = ep.Part.Operations.Cast<object>().ElementAt(i) as PrepCut3d;
                    break;
                }
            }
            if(cop == null) {
                return;
            }

            if(!CamAPI.GetMatMac(out Material2 mat, out Machine2 mac)) {
                return;
            }

            // debug is true here, so Calc echoes turn angles and draws its speed polylines and
            // colour-coded path segments into the CAD view.
            Calc(cop.points, mat, mac, cop.quality, true);
        }

        /// <summary>
        /// Wrapper for callers outside the command: builds a throwaway instance because Calc is an
        /// instance method, and runs without debug drawing.
        /// </summary>
        public static List<PrepCut3d.Point3DVec> Calculate(List<PrepCut3d.Point3DVec> pts, Material2 mat, Machine2 mac, Quality q) {
            Bev5xAbrasive ba = new Bev5xAbrasive();
            return ba.Calc(pts, mat, mac, q);
        }

        /// <summary>
        /// Works on new Point3DVec objects built from the inputs; the returned list holds those
        /// plus interpolated points, each with Feed set.
        /// </summary>
        private List<PrepCut3d.Point3DVec> Calc(List<PrepCut3d.Point3DVec> pointsin, Material2 mat, Machine2 mac, Quality quality, bool debug = false) {
            List<PrepCut3d.Point3DVec> points1 = new List<PrepCut3d.Point3DVec>();
            foreach(var p in pointsin) {
                points1.Add(new PrepCut3d.Point3DVec(p));
            }

            // SpeedMode.NoSpeed is promoted to FixedSpeed on the shared Machine2 object, so the
            // change outlives this call.
            if((mac.SpeedMode == SpeedMode.FixedSpeed) || (mac.SpeedMode == SpeedMode.NoSpeed) || (mac.Type != MachineType.AWJ)) {
                // Constant-speed path: every point gets one feed from the material's
                // selected-thickness table by machine type, with Feed2 set equal. LASER picks one
                // of five speeds by quality, and a machine type not listed leaves the point's feed
                // as it came in.
                foreach(var p in points1) {
                    if(mac.SpeedMode == SpeedMode.NoSpeed) {
                        mac.SpeedMode = SpeedMode.FixedSpeed;
                    }

                    if(mac.Type == MachineType.AWJ) {
                        p.Feed = p.Feed2 = mat.SelectedThickness.AWJFixedSpeed;
                    } else if(mac.Type == MachineType.WATER) {
                        p.Feed = p.Feed2 = mat.SelectedThickness.WaterCuttingSpeed;
                    } else if(mac.Type == MachineType.PLASMA) {
                        p.Feed = p.Feed2 = mat.SelectedThickness.PlasmaCuttingSpeed;
                    } else if(mac.Type == MachineType.GAS) {
                        p.Feed = p.Feed2 = mat.SelectedThickness.OxyfuelCuttingSpeed;
                    } else if(mac.Type == MachineType.LASER) {
                        if(quality == Quality.XRough) {
                            p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedXFast;
                        } else if(quality == Quality.Rough) {
                            p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedFast;
                        } else if(quality == Quality.Medium) {
                            p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedMedium;
                        } else if(quality == Quality.Fine) {
                            p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedSlow;
                        } else if(quality == Quality.XFine) {
                            p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedXSlow;
                        }
                    }
                }
                return points1;
            }


            var awjq = Material2.AWJQuality(quality, true);

            double max = 0;
            double min = double.MaxValue;
            Poly3d top = new Poly3d();
            Poly3d bot = new Poly3d();
            // top follows the positions and bot follows Position + CutDir, so both share indices
            // with points1.
            foreach(var p in points1) {
                top.Points.Add(p.Position);
                bot.Points.Add(p.Position + p.CutDir);
            }
            Poly2d pospoly = new Poly2d();
            Poly2d lowpoly = new Poly2d();
            Poly2d intpoly = new Poly2d();
            double d = 0;
            // The speed profile: one entry per kept point, with x the distance along the top path
            // and y the feed.
            List<BevAbrInfo> binfo = new List<BevAbrInfo>();
            d = 0;
            for(int i = 0; i < points1.Count; i++) {
                PrepCut3d.Point3DVec pt1 = points1[i];
                // Thickness is taken per point, so the speed window, ramp lengths and step count
                // can change along a tapering cut.
                double thickness = pt1.CutDir.Length;

                double high, low, acc, dec;
                int steps;
                SpeedInfo(mat, mac, quality, thickness, out high, out low, out steps, out acc, out dec);

                // 1. Calculate angle at this point
                //     0 if no angle or last point
                double angle = 0;
                if(i < points1.Count - 1) {
                    angle = GetTurnAngle(top, bot, i, -1);  // full angle until end
                    // The look-ahead over half the thickness is used only when the point itself
                    // turns. For example, thickness 20 looks 10 along the top path and keeps the
                    // sharpest turn found there, so a corner just after the point also slows it.
                    if(angle > 1E-6) {
                        angle = GetTurnAngle(top, bot, i, thickness * 0.5);  // Half thickness 
                    }
                    if(debug) {
                        // The angle is echoed in degrees, truncated to a whole number.
                        CoreAPI.EchoLine(((int)(angle * (180 / Math.PI))).ToString());
                    }
                }

                // 2. Calculate initial cutspeed at this point, between 3 and 45 degrees
                double feed = AngleSpeed(angle, low, high, 0.05235987755982989, 0.7853981633974483);

                // 3. Modify speed depending on distance between prev and next point
                if(i < points1.Count - 1) {
                    // The next factor compares top segment length times thickness with the area of
                    // the cut face between this point and the next, split into two triangles. A
                    // square-walled face gives 1. A face flaring from a 10 long top to a 14 long
                    // bottom over thickness 20 has an area of about 240 against 200, so the feed
                    // drops to about 0.83 of the angle speed.
                    PrepCut3d.Point3DVec pt2 = points1[i + 1];

                    double distA = pt1.Position.Distance(pt2.Position);
                    double distB = (pt1.Position - pt1.CutDir).Distance(pt2.Position - pt2.CutDir);

                    double dg3 = pt1.Position.Distance(pt1.Position - pt1.CutDir);
                    double dh3 = pt2.Position.Distance(pt2.Position - pt2.CutDir);

                    Triangle3d tri1 = new Triangle3d(pt1.Position, pt1.Position + pt1.CutDir, pt2.Position);
                    Triangle3d tri2 = new Triangle3d(pt2.Position, pt1.Position + pt1.CutDir, pt2.Position + pt2.CutDir);
                    double sa2 = tri1.Area + tri2.Area;
                    double sqa3 = distA * dg3;
                    
                    // A face with no area, such as at coincident points, drops this point from the
                    // profile. d still advances, so later points keep their true distances; for i
                    // = 0 nothing is added.
                    if(sa2 <= 1E-9) {
                        if(i > 0) {
                            d += pt1.Position.Distance(points1[i - 1].Position);
                        }
                        continue;
                    }
                    double f3 = sqa3 / sa2;

                    feed *= f3;
                }

                // The first and last points always use low, whatever their angle or face factor.
                if(i == 0 || i == points1.Count - 1) {
                    feed = low;
                }

                // check in bounds
                if(feed < mac.SpeedMinCutting) {
                    feed = mac.SpeedMinCutting;
                }

                // skip last point, record min max
                if(i < points1.Count - 1) {
                    if(feed < min) {
                        min = feed;
                    }
                    if(feed > max) {
                        max = feed;
                    }
                }

                // d accumulates straight-line distance between consecutive top positions.
                if(i > 0) {
                    d += pt1.Position.Distance(points1[i - 1].Position);
                }

                binfo.Add(new BevAbrInfo(pt1, new Point2d(d, feed), i, feed, high, low, acc, dec, steps, d));

                Vector2d v1 = new Vector2d(acc, high - low);
                Vector2d v2 = new Vector2d(-dec, high - low);

                Point2d pos = new Point2d(d, feed);
                Line2d l1 = new Line2d(pos, pos + v1);
                Line2d l2 = new Line2d(pos, pos + v2);
                Line2d l3 = new Line2d(d, 0, d, feed);


                // Debug polylines plot computed feed in yellow, high in blue and low in green, all
                // against distance.
                intpoly.Add(new Point2d(d, feed));
                pospoly.Add(new Point2d(d, high));
                lowpoly.Add(new Point2d(d, low));
            }
            if(debug) {
                CadAPI.AddPoly(pospoly, CadColor.Blue);
                CadAPI.AddPoly(lowpoly, CadColor.Green);
                CadAPI.AddPoly(intpoly, CadColor.Yellow);
            }

            // 4. Balance - reduce prev and next segment so can accelerate / decelerate from this point to low
            //      only reduce if this results in a reduction, because we keep low speeds on entry/exit
            for(int i = 0; i < binfo.Count * 10; i++) {
                if(!Balance(binfo)) {
                    break;
                }
            }

            // 5.  Clean - if all points within tolerance of each other remove
            binfo = Clean(binfo, 1.0);

            // Runs after Clean, so the step points are inserted only between the thinned entries.
            binfo = DoDivide(binfo);  // acc -> hi, dec -> lo

            if(debug) {
                CadAPI.AddPoly(InfoToPoly(binfo), CadColor.Cyan);
            }

            // -1. Convert speeds to colors
            ColorMap cm = new ColorMap();
            // Maps a feed normalised to 0..1 between the profile's min and max to a colour, from
            // pink at the slowest through yellow and orange to red at the fastest.
            cm.Add(0, System.Drawing.Color.HotPink);
            cm.Add(0.5, System.Drawing.Color.Yellow);
            cm.Add(0.7, System.Drawing.Color.Orange);
            cm.Add(1, System.Drawing.Color.Red);

            // min and max are recomputed over the final profile, this time including the last
            // point.
            max = 0;
            min = double.MaxValue;

            List<PrepCut3d.Point3DVec> outpts = new List<PrepCut3d.Point3DVec>();
            foreach(var v in binfo) {
                // Only Feed is written here; Feed2 keeps whatever the point already had.
                v.pt.Feed = v.feed;
                outpts.Add(v.pt);
                if(v.feed < min) {
                    min = v.feed;
                }

                if(v.feed > max) {
                    max = v.feed;
                }
            }

            double diff = max - min;

            if(debug) {
                // Each segment from entry i-1 to entry i is drawn flat in XY and coloured by the
                // feed at its start.
                for(int i = 1; i < binfo.Count; i++) {
                    Point2d po1 = new Point2d(binfo[i - 1].pt.Position.x, binfo[i - 1].pt.Position.y);
                    Point2d p1 = new Point2d(binfo[i].pt.Position.x, binfo[i].pt.Position.y);
                    Line2d l = new Line2d(po1, p1);
                    double p = (binfo[i - 1].feed - min) / diff;
                    System.Drawing.Color c = cm.Get(p);
                    CadAPI.AddLine(l, -ColorUtil.ColorToRGB(c));
                }
            }
            return outpts;
        }

        /// <summary>
        /// Thins the profile. Lists of up to two entries come back unchanged. The first entry is
        /// always kept, and so is the last, because Keep accepts the final index. last holds the
        /// index of the latest kept entry, so each test covers every entry dropped since then.
        /// </summary>
        private List<BevAbrInfo> Clean(List<BevAbrInfo> binfo, double feedchange) {
            if(binfo.Count <= 2) {
                return binfo;
            }

            List<BevAbrInfo> l = new List<BevAbrInfo>();

            // keep first point, don't check yet because df = 0 interpolation
            l.Add(binfo[0]);

            int last = 0;
            for(int i = 1; i < binfo.Count; i++) {
                // 0.01 is the position tolerance and the angle argument is the cut-direction
                // tolerance in radians; the feed tolerance is feedchange, which is 1.0 from Calc.
                if(Keep(l[l.Count - 1], binfo, i, 0.01, 0.0017453292519943296, last, feedchange)) {
                    l.Add(binfo[i]);
                    last = i;
                }
            }

            return l;
        }

        /// <summary>
        /// Returns true when binfo[i] must stay. The straight line from the last kept entry to
        /// binfo[i + 1] is checked against every entry from last to i. Any entry more than acc off
        /// the line, or whose CutDir differs by more than angdiff from the interpolated direction
        /// at its projection, forces a keep.
        /// </summary>
        private bool Keep(BevAbrInfo prev, List<BevAbrInfo> binfo, int i, double acc, double angdiff, int last, double feedchange = 0.1) {
            if(i >= binfo.Count - 1) {
                return true;
            }

            BevAbrInfo p = binfo[i];
            BevAbrInfo next = binfo[i + 1];
            Line3d l = new Line3d(prev.pt.Position, next.pt.Position);
            double s = 0;

            for(int k = last; k <= i; k++) {
                p = binfo[k];
                Point3d cp = l.ClosestPoint(p.pt.Position);
                if(p.pt.Position.Distance(cp) > acc) {
                    return true;
                }

                s = l.Param(cp);
                PrepCut3d.Point3DVec i1 = prev.pt.Interpolate(next.pt, s);
                if(p.pt.CutDir.Angle(i1.CutDir) > angdiff) {
                    return true;
                }
            }

            // The feed test uses the s and p left by the final loop pass, so only binfo[i] is
            // checked against the linearly interpolated feed.
            double f = prev.feed + s * (next.feed - prev.feed);
            if(Math.Abs(p.feed - f) > feedchange) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts feed-step points between each consecutive pair of the profile. Each (distance,
        /// feed) point from Divide becomes a 3D point by interpolating the pair at the distance
        /// fraction; for example, dists 10 and 20 with x 12.5 give 0.25. Inserted entries get idx
        /// -1 and copy the first entry's window, ramps and steps.
        /// </summary>
        private List<BevAbrInfo> DoDivide(List<BevAbrInfo> binfo) {
            LinkList<BevAbrInfo> l = new LinkList<BevAbrInfo>();
            foreach(var b in binfo) {
                l.AddLast(b);
            }

            for(var n = l.First; n != null; n = n.Next) {
                if(n.Next == null) {
                    break;
                }

                var lp = Divide(n.Data, n.Next.Data);
                // b1 and b2 are fixed before any insertion, so every fraction refers to the
                // original pair.
                var b1 = n.Data;
                var b2 = n.Next.Data;

                foreach(var p in lp) {
                    double percent = (p.x - b1.dist) / (b2.dist - b1.dist);
                    PrepCut3d.Point3DVec pp = b1.pt.Interpolate(b2.pt, percent);
                    pp.Feed = p.y;

                    BevAbrInfo bi = new BevAbrInfo(pp, p, -1, p.y, b1.high, b1.low, b1.acc, b1.dec, b1.steps, p.x);

                    n = l.Insert(n.Next, bi);
                }
            }

            return l.ToList();
        }

        /// <summary>
        /// The feed step is (high - low) / steps of the first entry. With high 1000, low 400 and
        /// steps 4, the step is 150, so a feed change of 400 gives 2 intervals (2.67 truncated) and
        /// one midpoint. Changes smaller than two steps add nothing. Points lie evenly on the
        /// straight line between the two profile positions.
        /// </summary>
        private List<Point2d> Divide(BevAbrInfo b1, BevAbrInfo b2) {
            List<Point2d> list = new List<Point2d>();
            double fdiff = b2.feed - b1.feed;
            double ddiff = b2.dist - b1.dist;

            double step = (b1.high - b1.low) / b1.steps;

            // The 1E-6 keeps an exact multiple, such as 300 over a step of 150, from truncating
            // one short after rounding error.
            int steps = (int)(Math.Abs(fdiff) / step + 1E-6);
            if(steps <= 1) {
                return list;
            }

            Line2d l = new Line2d(b1.pos, b2.pos);
            for(int i = 1; i < steps; i++) {
                list.Add(l.Eval((double)i / (double)steps));
            }

            return list;
        }

        private List<BevAbrInfo> DoSplit(List<BevAbrInfo> binfo) {
            LinkList<BevAbrInfo> l = new LinkList<BevAbrInfo>();
            foreach(var b in binfo) {
                l.AddLast(b);
            }

            for(var n = l.First; n != null; n = n.Next) {
                if(n.Next == null) {
                    break;
                }

                var lp = Split(n.Data, n.Next.Data);
                var b1 = n.Data;
                var b2 = n.Next.Data;

                foreach(var p in lp) {
                    double percent = (p.x - b1.dist) / (b2.dist - b1.dist);
                    PrepCut3d.Point3DVec pp = b1.pt.Interpolate(b2.pt, percent);
                    pp.Feed = p.y;
                }
            }

            return l.ToList();
        }

        private List<Point2d> Split(BevAbrInfo b1, BevAbrInfo b2) {
            List<Point2d> list = new List<Point2d>();
            // build four lines:
            //     1. accel up to high
            //     2. accel down to low
            //     3. decel up
            //     4. decel down
            Vector2d A1 = new Vector2d(b1.acc, b1.high - b1.low);
            Vector2d D2 = new Vector2d(-b2.dec, b2.high - b2.low);

            // positions of points
            Point2d P1 = b1.pos;
            Point2d P2 = b2.pos;

            // high points
            Point2d PH1 = new Point2d(b1.pos.x, b1.high);
            Point2d PH2 = new Point2d(b2.pos.x, b2.high);

            // acceleration and deceleration lines
            Line2d l1 = new Line2d(P1, P1 + A1);
            Line2d l2 = new Line2d(P2, P2 + D2);
            Line2d l3 = new Line2d(PH1, PH2);
            Point2d IP;
            if(!Intersect2d.LineLine(l1, l2, out IP)) {
                return list;
            }
            l1.End = IP;
            l2.End = IP;

            // intersect points
            Point2d int1 = null;
            Point2d int2 = null;
            bool b12 = false;
            bool b22 = false;
            if(P1.y < b1.high) {
                b12 = Intersect2d.SegmentSegment(l1, l3, out int1);
            }

            if(P2.y < b2.high) {
                b22 = Intersect2d.SegmentSegment(l2, l3, out int2);
            }

            if(b12 & b22) {
                int1.Tag = 3;
                int2.Tag = 4;
                list.Add(int1);
                list.Add(int2);
            } else if(b12) {
                int1.Tag = 3;
                list.Add(int1);
            } else if(b22) {
                int2.Tag = 4;
                list.Add(int2);
            } else if(!b12 && !b22 && P1.y < b1.high && P2.y < b2.high && IP.x > P1.x + 1E-6 && IP.x < P2.x - 1E-6) {
                IP.Tag = 5;
                list.Add(IP);
            }
            return list;
        }

        // Returns true if something was changed, so the whole thing gets run again
        private bool Balance(List<BevAbrInfo> l) {
            bool b = false;
            // Runs left to right, so a reduction made to l[i + 1] is seen when i + 1 is processed
            // and can cascade forward within one pass; backward cascades need the further passes
            // that Calc runs.
            for(int i = 0; i < l.Count; i++) {
                if(i > 0 && l[i].ModifyPrev(l[i - 1])) {
                    b = true;
                }

                if(i < l.Count - 1 && l[i].ModifyNext(l[i + 1])) {
                    b = true;
                }
            }

            return b;
        }

        private Poly2d InfoToPoly(List<BevAbrInfo> l) {
            Poly2d p = new Poly2d();
            foreach(var i in l) {
                p.Add(i.pos);
            }

            return p;
        }

        // value determines between 0 and 1 where to get value from l to h
        private double AngleSpeed(double v, double l, double h, double v1, double v2) {
            if(v >= v2) {
                return l;
            }
            if(v <= v1) {
                return h;
            }

            return l + (h - l) * (1 - (v - v1) / (v2 - v1));
        }

        // Returns longest angle < angdist
        // if angdist < 0 returns full angle
        private double GetTurnAngle(Poly3d top, Poly3d bot, int pos, double angdist) {
            if(angdist < 0) {
                Vector3d n1 = -TangentBack(top, pos);
                Vector3d n2 = Tangent(top, pos);
                return n1.Angle(n2);
            }

            Vector3d n = -TangentBack(top, pos);
            double d = 0;
            double ang = 0;
            for(int i = pos + 1; i < top.NodeCount; i++) {
                d += top[i - 1].Distance(top[i]);
                if(d > angdist) {
                    Vector3d t = new Vector3d(top[i - 1], top[i]);
                    double a2 = n.Angle(t);
                    if(a2 > ang) {
                        ang = a2;
                    }
                    break;
                }
                Vector3d t2 = Tangent(top, i);
                double a3 = n.Angle(t2);
                if(a3 > ang) {
                    ang = a3;
                }
            }

            return ang;
        }

        // Returns next point in which there is at least some space from current point
        private Vector3d Tangent(Poly3d pl, int pos) {
            // Nodes within 1E-3 are skipped, so duplicated points don't give zero-length tangents;
            // at an end with no such node the vector has zero length.
            Point3d p1 = pl[pos];
            Point3d next = NextPos(pl, pos);
            return new Vector3d(p1, next);
        }

        private Vector3d TangentBack(Poly3d pl, int pos) {
            Point3d p1 = pl[pos];
            Point3d prev = PrevPos(pl, pos);
            return new Vector3d(p1, prev);
        }

        // Returns the next point position with space
        //     Returns same point if at end and none left
        //     Reduces some computations because we don't need to do it every step
        private Point3d NextPos(Poly3d pl, int pos) {
            for(int i = pos + 1; i < pl.Points.Count; i++) {
                if(pl[i].Distance(pl[pos]) > 1E-3) {
                    return pl[i];
                }
            }

            return pl[pos];
        }

        private Point3d PrevPos(Poly3d pl, int pos) {
            for(int i = pos - 1; i >= 0; i--) {
                if(pl[i].Distance(pl[pos]) > 1E-3) {
                    return pl[i];
                }
            }

            return pl[pos];
        }

        /// <summary>
        /// Empirical AWJ speed model: V1 rises with machinability, abrasive quality, net pressure
        /// and Q, while V2 rises with qual and thickness. A larger qual or a thicker part therefore
        /// gives a lower speed, which SpeedInfo uses by passing qual + thickfactor to get the low
        /// speed.
        /// </summary>
        private double FeedRate(Machine2 mac, Material2 mat, double qual, double thick) {
            // P, Air pressure
            // F, abrasive flow
            // Q, Air consumption
            // Qab, Abrasive quality penalty
            // Dn, Nozzle orifice diameter
            double P = (mac.AWJPressure - mac.AWJPressureLoss) * 0.1;
            double F = mac.AWJAbrasiveFlow;
            double Mb = mat.Machinability;
            double Qab = mac.AWJAbrasiveQuality.Value;
            double Dn = mac.AWJOrifice;
            double Q = 1.475 * Dn * Dn * Math.Sqrt(P);
            double ARF = F / (Q * 1000);

            double V1 = Math.Pow(Mb, 1.15) * Math.Pow(Qab, 1.15) *
                        Math.Pow(P, 1.25) * Math.Pow(Q, 0.842) * Math.Pow(ARF, 10.406 * ARF * ARF - 4.9 * ARF + 0.5);
            double V2 = 6880 * Math.Pow(qual, 1.15) * Math.Pow(thick, 0.8817 * Math.Pow(thick, 0.0715));


            // final formula
            return V1 / V2 * 60 * mac.GetAWJSpeedFactor();
        }

        private void SpeedInfo(Material2 mat, Machine2 mac, Quality q, double thickness, 
                                out double high, out double low, out int steps, out double acc, out double dec) {
            // Indexed by (int)q, so the Quality value must be 0 to 4. Each factor sets the ramp
            // length and step count as a fraction of thickness.
            List<double> factors = new List<double>();
            factors.Add(0.20);
            factors.Add(0.175);
            factors.Add(0.15);
            factors.Add(0.125);
            factors.Add(0.10);

            double qual = Material2.AWJQuality(q, true);

            double thick = thickness;
            double min_thick = 15;
            double min_thick_factor = 3;
            double max_thick = 50;
            double max_thick_factor = 8;
            double factor = (max_thick - min_thick) / (max_thick_factor - min_thick_factor);
            // thickfactor rises linearly from 3 at thickness 15 to 8 at 50. factor is 35 / 5 = 7,
            // so thickfactor = (thickness + 6) / 7; for example, 22 gives 4. It is clamped only at
            // 0, not at 8.
            double thickfactor = min_thick_factor - (min_thick / factor) + (thick / factor);
            if(thickfactor < 0) {
                thickfactor = 0;
            }

            high = FeedRate(mac, mat, qual, thickness);
            low = FeedRate(mac, mat, qual + thickfactor, thickness);
            // high is capped at the machine maximum and low never exceeds high. low is lifted to
            // the machine minimum unless that would pass high.
            high = Math.Min(high, mac.SpeedMaxCutting);
            low = Math.Min(low, high);
            if(low < mac.SpeedMinCutting) {
                low = Math.Min(mac.SpeedMinCutting, high);
            }

            // Zero speeds become 1, so no profile feed is zero.
            if(low == 0) {
                low = 1;
            }

            if(high == 0) {
                high = 1;
            }

            double factor2 = factors[(int)q];
            // Thickness 20 at factor 0.15 gives 3 steps and ramps of length 3; steps is clamped to
            // the range 2 to 8.
            steps = (int)(Math.Ceiling(thickness * factor2));
            if(steps < 2) {
                steps = 2;
            }

            if(steps > 8) {
                steps = 8;
            }

            acc = thickness * factor2;
            dec = thickness * factor2;
        }

        /// <summary>
        /// One entry of the speed profile. pos is (dist, feed), and ModifyPrev and ModifyNext
        /// change pos.y and feed together to keep them equal. high, low, acc, dec and steps are the
        /// window and ramps from SpeedInfo for this point's thickness.
        /// </summary>
        internal class BevAbrInfo {
            public PrepCut3d.Point3DVec pt;         // original point
            public Point2d pos;
            public int idx;                 // index of original point
            public double feed;
            public double high;
            public double low;
            public double acc;
            public double dec;
            public int steps;
            public double dist;

            public BevAbrInfo(PrepCut3d.Point3DVec pt, Point2d pos, int idx, double feed, double high, double low, double acc, double dec, int steps, double dist) {
                this.pt = pt;
                this.pos = pos;
                this.idx = idx;
                this.feed = feed;
                this.high = high;
                this.low = low;
                this.acc = acc;
                this.dec = dec;
                this.steps = steps;
                this.dist = dist;
            }

            public override string ToString() {
                return ad.ajm.zjp() + pos.ToString() + ad.ajm.zjq() + pt.ToString();
            }

            // Returnis true if something was modified
            public bool ModifyPrev(BevAbrInfo b) {
                // If the previous entry is faster, it is limited to the feed reachable by
                // decelerating over the gap into this entry. Feeds are only ever lowered here,
                // never raised.
                if(b.feed > feed) {
                    double d = GetFeed(dist - b.dist, feed, low, high, dec);
                    if(d < b.feed) {
                        b.pos.y = d;
                        b.feed = d;
                        return true;
                    }
                }

                return false;
            }

            public bool ModifyNext(BevAbrInfo b) {
                if(b.feed > feed) {
                    // Same rule forward: a faster next entry is limited to what this entry's feed
                    // can reach by accelerating over the gap using acc.
                    double d = GetFeed(b.dist - dist, feed, low, high, acc);
                    if(d < b.feed) {
                        b.pos.y = d;
                        b.feed = d;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Feed after ramping from f over distance d at slope (high - low) / fdist. With f 400,
            /// high 1000, low 400, fdist 3 and d 1.5, the line gives 700.
            /// </summary>
            public double GetFeed(double d, double f, double low, double high, double fdist) {
                Vector2d v1 = new Vector2d(fdist, high - low);
                Point2d p0 = new Point2d(0, f);
                Point2d p1 = p0 + v1;
                return DALVEREX.Genamo.Calc.GetY(p0, p1, d);
            }
        }
    }
}
