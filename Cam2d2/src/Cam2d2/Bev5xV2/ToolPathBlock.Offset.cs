/*
 * Turns loops of tool lines into the final cut path for a tool path block. Each Line is treated as
 * a tool position (StartPoint) with an orientation (its direction). RecalcOffset drives the work:
 * it applies an optional kerf offset, splits the path at micro-joints (CalcMicroJoints, with
 * FixLeadin, FixLeadout and IsInXYPlane), picks a rotation about the tube axis (CalcRotation,
 * MinimizeTilt), computes engagement, and rebuilds leads. It then shifts every line back along its
 * own direction by the extra standoff. Shared state written here includes mLeadinPos, mLeadoutPos,
 * mFirstCut, mLastCut, LeadEnts, settings.SixAxisRot and each micro-joint's lp and TiltedPiercing;
 * ExtraStandoffPoly is assigned in CalcExtraStandoff and read by RecalcOffset.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Poly2d = DALVEREX.Genamo.Poly2d;

namespace Cam2d2.Bev5xV2 {
    public partial class ToolPathBlock : devDept.Eyeshot.Block {

        /// <summary>
        /// Returns the loops with each line moved back against its direction by the extra standoff.
        /// lines2 receives the micro-joint pieces after engagement and trans2, and axistrans
        /// receives the rotation about the tube axis, or identity when there is no axis or SixAxis
        /// is set.
        /// </summary>
        private List<List<Line>> RecalcOffset(ToolPathSettings settings,
            Transformation trans, bool fordisplay, bool mark, Machine2 mac,
            double acc, List<List<Line>> looplines, Transformation trans2,
            out List<List<Line>> lines2, out Transformation axistrans) {
            // The kerf offset is applied only for real cutting; display and marking keep the raw
            // contour, and holding Shift also skips it.
            if (settings.Kerf != KerfType.None && !fordisplay && !mark) {
                var radius = settings.ToolDiameterByMachine ?
                    mac.ToolDiameter*0.5 : settings.ToolDiameter*0.5;
                // A machine tool diameter of zero falls back to the machine's maximum diameter; a
                // zero diameter from the settings leaves radius at 0, so no offset is made.
                if (radius <= 0.0 && settings.ToolDiameterByMachine)
                    radius = mac.MaxToolDiameter*0.5;                    
                if (radius > 0.0 && !CoreAPI.IsShiftDown())
                    looplines = Offset(looplines, settings.Kerf,
                        radius, acc);
            }
                
            // The flat list shares its Line objects with lines2 (fully in the display branch,
            // mostly after micro-joint splitting), so TransformBy(trans2) below also moves the
            // lines later passed to AddLeads and CalcPositions.
            List<Line> tmplines = new List<Line>();
            foreach (var loop in looplines)
                foreach (var li in loop)
                    tmplines.Add(li);

            lines2 = new List<List<Line>>();            
            // For cutting, the path is split into pieces between micro-joint gaps; otherwise
            // everything stays in one loop.
            if (!fordisplay && !mark) {                
                lines2 = CalcMicroJoints(tmplines, MicroJoints, settings.Kerf, trans);
            } else {
                lines2.Add(new List<Line>());
                foreach (var li in tmplines)
                    lines2[0].Add(li);
            }
            
            axistrans        = new Transformation();
            axistrans.Identity();
            if (Tube5XForm.Axis != null && !settings.SixAxis) {
                // The automatic rotation is written back into settings and wrapped so that values
                // above pi become negative, e.g. 4.0 rad becomes 4.0 - 6.283 = -2.283 rad.
                if (settings.SixAxisAutomaticRotation) {
                    settings.SixAxisRot = CalcRotation(lines2);
                    if (settings.SixAxisRot > Calc.Pi)
                        settings.SixAxisRot -= 2*Calc.Pi;
                }
                axistrans.Rotation(settings.SixAxisRot, Tube5XForm.Axis.StartPoint,
                    Tube5XForm.Axis.EndPoint);
            }

            CompositeCurve comp = null;
            // The bottom curve is only needed for non-square cuts; it is moved by trans so it lies
            // in the same space as the lines before trans2 is applied.
            if (BotCurve != null && Settings.CutType != CuttingType.Square) {
                comp = BotCurve.ToCompositeCurve();
                comp.TransformBy(trans);
            }
            foreach (var llin in lines2)
            foreach (var li in llin) {
                // Engagement is computed before trans2 so the line and comp are compared in the
                // same coordinates.
                CalcEngagemanet(li, comp);
                li.TransformBy(trans2);
            }

            if (!fordisplay) {
                LeadEnts.Clear();
                // For marking, the lead vectors are zeroed before AddLeads and before they are
                // added to the lead positions below, so marking leads add no offset.
                if (mark) {
                    Settings.Leads.LeadinVector  = new Vector3D(0, 0, 0);
                    Settings.Leads.LeadoutVector = new Vector3D(0, 0, 0);
                }
                AddLeads(tmplines, trans);
            }

            // Each lead position is the tool position of the first or last line, plus a standoff
            // along EndPoint-to-StartPoint sized by the ExtraStandoff value at the SubCurve
            // parameter of that line's start, plus the lead vector and any arc vector.
            if (tmplines.Count > 0 ) {
                CalcPositions(tmplines[0], out mLeadinPos, out _);
                CalcPositions(tmplines[tmplines.Count-1], out mLeadoutPos, out _);
                mLeadinPos += StandoffVector(tmplines[0],
                    ExtraStandoff.Get(
                        SubCurve.Param(
                            SubCurve.ClosestPointTo(tmplines[0].StartPoint))));
                mLeadoutPos += StandoffVector(tmplines[tmplines.Count-1],
                    ExtraStandoff.Get(
                        SubCurve.Param(
                            SubCurve.ClosestPointTo(tmplines[tmplines.Count-1].StartPoint))));
                mLeadinPos += Settings.Leads.LeadinVector;
                mLeadoutPos += Settings.Leads.LeadoutVector;
                if (mLeadinArcVec != null)
                    mLeadinPos += mLeadinArcVec;
                if (mLeadoutArcVec != null)
                    mLeadoutPos += mLeadoutArcVec;
            }

            // mFirstCut and mLastCut record the first and last tool positions before the standoff
            // shift; each output line keeps the input direction and length.
            var returnlines = new List<List<Line>>();
            mFirstCut = null;
            mLastCut = null;
            foreach (var loop in lines2) {
                var nloop = new List<Line>();
                foreach (var li in loop) {
                    var off = 0.0;
                    // The lookup grid step is max(0.5, 10 * radius): radius 0.02 gives 0.5, radius
                    // 2 gives 20.
                    if (ExtraStandoff.Count > 0) {
                        var radius = settings.ToolDiameterByMachine ?
                            mac.ToolDiameter*0.5 : settings.ToolDiameter*0.5;
                        off += ExtraStandoff.Get(ExtraStandoffPoly.ClosestPointParamGrid(li.StartPoint,
                            System.Math.Max(0.5, radius*10)));
                    }

                    CalcPositions(li, out Point3D cp, out _);
                    var ldir = new Vector3D(li.StartPoint, li.EndPoint);
                    if (mFirstCut == null)
                        mFirstCut = new Line((Point3D)cp.Clone(), cp+ldir);                    
                    mLastCut = new Line((Point3D)cp.Clone(), cp+ldir);
                    // With ldir of length 10 and off = 2, cp moves 2 units against ldir, and the
                    // new line still ends 10 units beyond cp.
                    if (off != 0) {
                        var vec = (Vector3D)ldir.Clone();
                        vec.Length = off;
                        cp -= vec;
                    } 
                    nloop.Add(new Line(cp, cp + ldir));
                    // EntityData carries the quality tag from CalcSubQuality onto the new line.
                    nloop[nloop.Count-1].EntityData = li.EntityData;
                }
                returnlines.Add(nloop);
            }
            return returnlines;
        }

        private List<List<Line>> ApplyOvercut(List<List<Line>> looplines, double oc) {
            var newlist = new List<List<Line>>();
            double curlen = 0;
            bool full = false;
            for (int i = 0; i < looplines.Count; ++ i) {
                var newloop = new List<Line>();
                newloop.Add((Line)looplines[i][0].Clone());
                for (int j = 1; j < looplines[i].Count; ++ j) {
                    double nlen = looplines[i][j-1].StartPoint.DistanceTo(looplines[i][j].StartPoint);
                    if (curlen + nlen < oc) {
                        newloop.Add((Line)looplines[i][j].Clone());
                        curlen += nlen;
                    } else {
                        var p1 = looplines[i][j-1].StartPoint;
                        var p2 = looplines[i][j].StartPoint;
                        var p3 = looplines[i][j-1].EndPoint;
                        var p4 = looplines[i][j].EndPoint;
                        var ln1 = new Line3d(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
                        var ln2 = new Line3d(p3.X, p3.Y, p3.Z, p4.X, p4.Y, p4.Z);
                        double par = (oc-curlen)/ln1.Length;
                        var pt1 = ln1.Eval(par);
                        var pt2 = ln2.Eval(par);

                        newloop.Add(
                            new Line(pt1.x, pt1.y, pt1.z,
                                     pt2.x, pt2.y, pt2.z));
                        curlen += p1.DistanceTo(newloop[newloop.Count-1].StartPoint);
                        full = true;
                        break;
                    }
                }
                newlist.Add(newloop);
                if (full)
                    break;                
            }
        
            looplines.AddRange(newlist);
            return looplines;
        }

        /// <summary>
        /// Builds a map from the SubCurve parameter of each line start to its standoff. The base
        /// value is the Connections standoff looked up at the TopCurve parameter. With
        /// TiltedStandoff set, a machine-dependent amount based on the line's tilt from -Z is
        /// added.
        /// </summary>
        private DoubleMap CalcExtraStandoff(List<List<Line>> looplines) {
            CamAPI.GetMatMacOrDefault(out _, out Machine2 mac);
            var ret      = new DoubleMap();
            bool dostand = false;
            foreach (var cv in Connections) {
                ret.Add(cv.TopParam, cv.Standoff);
                if (cv.Standoff != 0)
                    dostand = true;
            }
            // With no non-zero connection standoff and no tilted standoff, the map returned below
            // is empty; ExtraStandoffPoly is still rebuilt.
            if (!dostand && Settings.TiltedStandoff)
                dostand = true;

            ExtraStandoffPoly = new Poly3D(SubCurve.curves, 0.0001);
            var po = new Poly3D(TopCurve.curves, 0.0001);
            var ps = new DoubleMap();
            if (!dostand)
                return ps;
            foreach (var loop in looplines)
            foreach (var line in loop) {
                var par   = po.ClosestPointParamGrid(line.StartPoint, 0.5);
                var stand = ret.Get(par);
                if (Settings.TiltedStandoff) {
                    var tilt = CalcTilt2(line);
                    stand += Calc.GetStandoffDist(
                        mac.StandoffStartAngle * Calc.DegToRad, 
                        mac.HeadMaxTilt * Calc.DegToRad,
                        mac.StandoffDistance, tilt);
                }

                ps.Add(ExtraStandoffPoly.ClosestPointParamGrid(line.StartPoint, 0.5),
                    stand);
            }
            return ps;                         
        }
        
        /// <summary>
        /// Tags every line of a loop with a Quality chosen by the loop's mid-parameter on SubCurve.
        /// The first range [Left, Right) containing it wins; otherwise Settings.Quality is used.
        /// </summary>
        private void CalcSubQuality(List<List<Line>> lines) {
            foreach (var loop in lines) {
                var sp = SubCurve.Param(loop[0].StartPoint);
                var ep = SubCurve.Param(loop[loop.Count-1].StartPoint);
                // Handles loops that cross the curve seam: sp = 0.9 and ep = 0.1 give ep = 1.1 and
                // a midpoint of 1.0, which wraps to 0.0.
                if (ep < sp)     ep += 1;                
                double par = (sp + ep) * 0.5;
                if (par >= 1)    par -= 1;
                Quality q = Settings.Quality;
                foreach (var pq in Qualities) {
                    var l = pq.First.Left;
                    var r = pq.First.Right;
                    if (par >= l && par < r) {
                        q = pq.Second;
                        break;             
                    }
                }
                foreach (var line in loop)
                    line.EntityData = q;
            }
        }

        /// <summary>
        /// Projects pt onto the vertical plane through the axis start, spanned by the horizontal
        /// perpendicular of the axis and Z. It uses the projected X and Y as in-plane coordinates
        /// and turns their angle from the origin into a rotation measured from the plane's up
        /// direction: a point straight above gives angle pi/2 and the result -NormalizeAngle(0).
        /// </summary>
        private double Calc6XRot(Point3D pt, Line axis) {
            Vector3D vextra = Vector3D.Cross(axis.Direction, Vector3D.AxisZ);
            var plan = new Plane((Point3D)axis.StartPoint.Clone(),
                vextra, Vector3D.AxisZ);
            var pe   = plan.Project(pt);
            var test = new Point2d(pe.X, pe.Y);
            var done = -Calc.NormalizeAngle(-(new Point2d(0.0, 0.0)).Angle(test)+Calc.HalfPi);
            return done;
        }

        /// <summary>
        /// Collects unit vectors pointing from EndPoint to StartPoint for every line and finds the
        /// rotation about the normalized tube axis that best fits the Z tool axis to all of them.
        /// Returns 0 without an axis or in six-axis mode.
        /// </summary>
        private double CalcRotation(List<List<Line>> lines2) {
            if (Tube5XForm.Axis == null || Settings.SixAxis)
                return 0.0;
            var ip = new List<Vector3d>();
            foreach (var ll2 in lines2)
            foreach (var line in ll2) {
                var nvec = new devDept.Geometry.Vector3D(line.EndPoint, line.StartPoint);
                nvec.Normalize();
                ip.Add(new Vector3d(nvec.X, nvec.Y, nvec.Z));
            }
            var vec = new Vector3d(
                Tube5XForm.Axis.Direction.X,
                Tube5XForm.Axis.Direction.Y,
                Tube5XForm.Axis.Direction.Z
            );
            vec.Normalize();
            var ret = MinimizeTilt(ip, Vector3d.ZAxis, vec);
            return ret;
        }

        /// <summary>
        /// Coarse search in 5 degree steps from 0 to 355 degrees for the rotation with the smallest
        /// maximum tilt; ties keep the earlier angle. Returns radians.
        /// </summary>
        private double MinimizeTilt2(List<Vector3d> vecs, Point3d a1, Vector3d a2) {
            double ainc = 5;
            double bestang     = double.MaxValue;
            double sbestang    = 0;
            for (double tryang = 0; tryang < 360; tryang += ainc) {
                double radtryang = tryang * Calc.DegToRad;
                double maxtilt = CalcMaxTilt(vecs, radtryang, a1, a2);
                if (maxtilt < bestang) {
                    bestang    = maxtilt;
                    sbestang   = tryang;
                }
            }
            return sbestang * Calc.DegToRad;
        }

        /// <summary>
        /// Largest tilt, in degrees, of any vector after rotating by r about the axis through a1
        /// along a2; an empty list gives 0.
        /// </summary>
        private double CalcMaxTilt(List<Vector3d> vecs, double r, Point3d a1, Vector3d a2) {
            double val = 0;
            var mat = Matrix3d.Rotate(a1, a2, r);
            foreach (var vec in vecs) {
                var tilt = CalcTilt(vec, mat);
                if (tilt > val)
                    val = tilt;
            }
            return val;
        }

        /// <summary>
        /// Returns degrees from +Z, while CalcTilt2 below returns radians from -Z.
        /// </summary>
        private double CalcTilt(Vector3d dir, Matrix3d t) {
            var nvec = new Vector3d(dir);
            nvec.Normalize();
            nvec.Transform(t);
            return nvec.Angle(Vector3d.ZAxis) * Calc.RadToDeg;
        }

        private double CalcTilt2(Line l) {
            var vec = new Vector3d(l.Direction.X, l.Direction.Y, l.Direction.Z);
            vec.Normalize();
            return vec.Angle(-Vector3d.ZAxis);
        }

        /// <summary>
        /// Two-stage search. A 20 degree scan from 0 to 340 degrees picks the rotation whose
        /// rotated tool has the smallest largest angle to any vector. Calc.FindMax then refines
        /// within 20 degrees either side by maximizing the smallest dot product, which matches
        /// minimizing the largest angle for unit vectors. The result can fall between -20 and 360
        /// degrees.
        /// </summary>
        private double MinimizeTilt(List<Vector3d> vecs, Vector3d tool, Vector3d rotaxis) {
            double angguess = 0, mint = double.MaxValue;
            for (int i=0; i<360; i += 20) {
                double r   = i * Calc.DegToRad;
                var newv   = tool.GetRotated(-r, rotaxis, false);
                double val = double.MinValue;
                foreach (var v in vecs)
                    val = System.Math.Max(newv.Angle(v), val);
                if (val < mint) {
                    angguess = r;
                    mint     = val;
                }
            }
            double ang  = angguess;            
            double fang;
            Calc.FindMax(
                (r, _) => {
                    var newv = tool.GetRotated(-r, rotaxis, false);
                    // 2 starts above any dot product of unit vectors, which is at most 1.
                    double nval = 2;
                    foreach (var v in vecs)
                        nval = System.Math.Min(v.Dot(newv), nval);
                    return nval;
                },
                null,
                0.000001, 1000,
                ang-20/Calc.RadToDeg,
                ang+20/Calc.RadToDeg,
                out fang);
            return fang;
        }

        /// <summary>
        /// Splits the flat path into cut pieces around the micro-joint gaps. Each joint position is
        /// moved by trans and projected onto the polyline of start points. The gap half-width in
        /// parameter units is (width + tool diameter) / 2 / length, clamped to [0, 1]. For example,
        /// width 2, diameter 1 and length 150 give 0.01, so a joint at 0.4 spans 0.39 to 0.41.
        /// </summary>
        private List<List<Line>> CalcMicroJoints(List<Line> lines, List<Microjoint5X> microJoints,
            KerfType kerf, Transformation trans) {
            var ret = new List<List<Line>>();
            if (microJoints.Count <= 0) {
                ret.Add(new List<Line>(lines));
                return ret;
            }

            var pl = new Poly3d();
            foreach (var l in lines)
                pl.Add(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z);
            double len = pl.Length;
            var mjPts = new List<Point3d>();
            CamAPI.GetMatMacOrDefault(out _, out Machine2 mac);
            double tdia = Settings.ToolDiameterByMachine ? mac.ToolDiameter : Settings.ToolDiameter;
            if (tdia <= 0.0 && Settings.ToolDiameterByMachine)
                tdia = mac.MaxToolDiameter;

            foreach (var mj in microJoints) {
                var p0 = new Point3D(
                    mj.pos.X, mj.pos.Y, mj.pos.Z);
                p0.TransformBy(trans);
                double ohw = (mj.width+tdia)*0.5/ len;

                double par  = pl.Param(
                    pl.ClosestPoint(
                        new Point3d(p0.X, p0.Y, p0.Z)));                    
                double s =  par - ohw;
                double e =  par + ohw;                    
                if (s < 0) s = 0;
                if (e > 1) e = 1;
                Point3d p1 = pl.Eval(s);
                Point3d p2 = pl.Eval(e);
                mjPts.Add(p1);
                mjPts.Add(p2);            
            }

            var nlines       = new List<Line>();
            nlines.Add(lines[0]);
            int ind          = 1;
            // Gap points are matched in list order with a forward-only line index, so joints are
            // expected in path order. At each point the current piece ends with a line whose
            // direction is blended at the point's parameter, and a new piece starts with a
            // separate copy of that line.
            for (int i=0; i<mjPts.Count; ++i) {
                for (int j=ind; j<lines.Count; ++j) {
                    var p1 = nlines[nlines.Count-1].StartPoint;
                    var p2 = lines[j].StartPoint;
                    var l1 = new Line3d(p1.X,p1.Y,p1.Z,p2.X,p2.Y,p2.Z);
                    if (l1.Distance(mjPts[i]) < 0.0001) {
                        var dir1 = nlines[nlines.Count-1].Direction;
                        var dir2 = lines[j].Direction;
                        var vec1  = new Vector3d(dir1.X, dir1.Y, dir1.Z);
                        var vec2  = new Vector3d(dir2.X, dir2.Y, dir2.Z);
                        var vec  = vec1.Interpolate(vec2, l1.Param(mjPts[i]));
                        var nline = new Line(mjPts[i].x, mjPts[i].y, mjPts[i].z, mjPts[i].x+vec.x, 
                            mjPts[i].y+vec.y, mjPts[i].z+vec.z);
                        nline.EntityData = lines[j].EntityData;
                        nlines.Add(nline);
                        ret.Add(nlines);
                        nlines = new List<Line>();

                        nline = new Line(mjPts[i].x, mjPts[i].y, mjPts[i].z, mjPts[i].x+vec.x, 
                            mjPts[i].y+vec.y, mjPts[i].z+vec.z);
                        nline.EntityData = lines[j].EntityData;
                        nlines.Add(nline);
                        break;                        
                    }
                    nlines.Add(lines[j]);
                    ind++;
                }
            }
            for (int j=ind; j<lines.Count; ++j)
                nlines.Add(lines[j]);
            ret.Add(nlines);

            var real  = new List<List<Line>>();
            // Pieces alternate between cut and gap, so only the even-indexed pieces are kept.
            for (int i=0; i<ret.Count; i+=2)
                real.Add(ret[i]);

            var ixy = IsInXYPlane(pl);
            // Every piece after a gap gets a lead-in from the preceding joint, and every piece
            // before a gap gets a lead-out from the following joint.
            for (int i=0; i<real.Count; ++i) {
                if (i > 0)
                    FixLeadin(real[i], microJoints[i-1], pl, kerf, ixy);
                if (i < real.Count - 1)
                    FixLeadout(real[i], microJoints[i], pl, kerf, ixy);
            }

            // lp records the last two points before each gap and the first two after it. Without
            // tilted piercing, which is forced on when a tube axis exists, the first line after
            // the gap is replaced by a same-length line pointing straight down -Z.
            for (int i=0; i<microJoints.Count; ++i) {
                var p1 = real[i][real[i].Count-2].StartPoint;
                var p2 = real[i][real[i].Count-1].StartPoint;
                var p3 = real[i+1][0].StartPoint;
                var p4 = real[i+1][1].StartPoint;
                if (Tube5XForm.Axis != null)
                    microJoints[i].TiltedPiercing = true;
                if (!microJoints[i].TiltedPiercing) {
                    var nl = (Line)real[i+1][0].Clone();
                    nl.EndPoint = new Point3D(nl.StartPoint.X, nl.StartPoint.Y, 
                        nl.StartPoint.Z-nl.Length());
                    real[i+1][0] = nl;
                }
                microJoints[i].lp = 
                    new LinearPath(new Point3D[]{p1,p2,p3,p4});
            }
            return real;
        }

        /// <summary>
        /// True when every point's z lies within a 0.1 span; an empty polyline gives true.
        /// </summary>
        private bool IsInXYPlane(Poly3d pl) {
            var min = double.MaxValue;
            var max = double.MinValue;
            foreach (var p in pl.Points) {
                if (p.z < min)
                    min = p.z;
                if (p.z > max)
                    max = p.z;
                if (System.Math.Abs(max-min) > 0.1)
                    return false;                
            }
            return true;   
        }

        /// <summary>
        /// Appends a line offset sideways from the last line's start by lout (0.1 with SpeedUp).
        /// The side is the tool direction crossed with the path tangent, reversed for a left kerf.
        /// Flat parts use -Z as the tool direction, and the new line keeps the last line's
        /// direction.
        /// </summary>
        private void FixLeadout(List<Line> l, Microjoint5X mj, Poly3d pl, KerfType kerf, bool xyplane) {
            var lout = mj.lout;
            if (mj.SpeedUp)
                lout = 0.1;
            
            var tdir = l[l.Count-1].Direction;
            var vec  = new Vector3d(tdir.X, tdir.Y, tdir.Z);
            var lpt  = new Point3d(
                l[l.Count-1].StartPoint.X,
                l[l.Count-1].StartPoint.Y,
                l[l.Count-1].StartPoint.Z);
            var mvec = pl.Tangent(pl.Param(lpt));
            if (xyplane)
                vec = new Vector3d(0,0,-1);
            if (kerf == KerfType.Left)
                mvec = vec.Cross(-mvec);
            else
                mvec = vec.Cross(mvec);
            mvec.Normalize();
            var newpt  = lpt + (mvec * lout);
            var nline = new Line(newpt.x, newpt.y, newpt.z, newpt.x+tdir.X,
                newpt.y+tdir.Y, newpt.z+tdir.Z);
            nline.EntityData = l[0].EntityData;
            l.Add(nline);
        }

        /// <summary>
        /// Mirror of FixLeadout for the start of a piece: the offset uses lin and the first line's
        /// start and direction, and the new line is inserted at index 0.
        /// </summary>
        private void FixLeadin(List<Line> l, Microjoint5X mj, Poly3d pl, KerfType kerf, bool xyplane) {
            var lin = mj.lin;
            if (mj.SpeedUp)
                lin = 0.1;
            
            var tdir = l[0].Direction;
            var vec  = new Vector3d(tdir.X, tdir.Y, tdir.Z);
            var lpt  = new Point3d(
                l[0].StartPoint.X,
                l[0].StartPoint.Y,
                l[0].StartPoint.Z);
            var mvec = pl.Tangent(pl.Param(lpt));
            if (xyplane)
                vec = new Vector3d(0,0,-1);
            if (kerf == KerfType.Left)
                mvec = vec.Cross(-mvec);
            else
                mvec = vec.Cross(mvec);
            mvec.Normalize();
            var newpt  = lpt + (mvec * lin);
            var nline = new Line(newpt.x, newpt.y, newpt.z, newpt.x+tdir.X,
                newpt.y+tdir.Y, newpt.z+tdir.Z);
            nline.EntityData = l[0].EntityData;
            l.Insert(0, nline);
        }

        /// <summary>
        /// Draws diagnostic graphs. In red, the tilt from Z in degrees of each line against the
        /// accumulated distance between start points. In col, the XY turning angle between
        /// consecutive lines, with the first measured against +Y. In green, the start and end point
        /// polylines. In cyan, each line.
        /// </summary>
        public static void PlotLines(List<Line> lines, int col) {
            double x = 0;
            var poly1 = new Poly2d();
            var poly2 = new Poly2d();
            var poly3 = new Poly2d();
            var poly4 = new Poly2d();
            var vec   = new Vector2d(0,1);
            for (int i=0; i<lines.Count; ++i) {
                var l      = lines[i];
                var pt1    = new Point2d(l.StartPoint.X, l.StartPoint.Y);
                var pt2    = new Point2d(l.EndPoint.X, l.EndPoint.Y);
                var tvec   = new devDept.Geometry.Vector3D(l.EndPoint, l.StartPoint);
                tvec.Normalize();
                var angle  = devDept.Geometry.Vector3D.AngleBetween(devDept.Geometry.Vector3D.AxisZ,
                    tvec) * BevAPI.RadToDeg;
                poly1.Add(new Point2d(x, angle));
                var v2   = new Vector2d(pt1, pt2);
                var ang  = v2.SmallestAngle(vec) * BevAPI.RadToDeg;                
                vec = new Vector2d(v2);
                poly2.Add(new Point2d(x, ang));
                // The distance is added after the point is placed, so the first two points both
                // sit at x = 0.
                if (i > 0)
                    x += lines[i-1].StartPoint.DistanceTo(lines[i].StartPoint);
                v2.Length = l.Length();
                poly3.Add(pt1);
                poly4.Add(pt2);
                CadAPI.AddLine(pt1, pt2, CadColor.Cyan);
            }
            CadAPI.AddPoly(poly1, CadColor.Red);
            CadAPI.AddPoly(poly2, col);
            CadAPI.AddPoly(poly3, CadColor.Green);
            CadAPI.AddPoly(poly4, CadColor.Green);
        }

        /// <summary>
        /// Vector from EndPoint toward StartPoint with length standoff; a standoff of 0 gives a
        /// zero vector.
        /// </summary>
        private Vector3D StandoffVector(Line line, double standoff) {
            return new Vector3D(line.EndPoint, line.StartPoint) { Length = standoff };
        }
    }
}
