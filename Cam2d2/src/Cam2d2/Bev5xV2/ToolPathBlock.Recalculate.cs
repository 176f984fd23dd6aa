/*
 * Rebuilds this toolpath block's display entities and cut vectors from a set of settings.
 * Recalculate first handles the arrow, measure-point and stop cases, which return early with one
 * short line. Otherwise it adjusts the settings, stores them in Settings, builds loop lines,
 * applies overcut and six-axis centering, transforms them and hands them to RecalcOffset. Unless
 * only display output is wanted, it then draws the beams with tilt vectors and traces, fills the
 * Vectors statistics and sets DisplayCurve. The private helpers make lines vertical, apply a fixed
 * tilt or sum path length.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolPathBlock : Block
    {
        /// <summary>
        /// Returns the offset loops from RecalcOffset, or a single-line result for measure-point
        /// and stop blocks. The settings object is changed in place and kept as Settings. When
        /// lines3d is not null, one point-and-vector list is appended to it per loop.
        /// </summary>
        public List<List<Line>> Recalculate(ToolPathSettings settings, Transformation trans, bool fordisplay = false, List<List<PrepCut3d.Point3DVec>> lines3d = null)
        {
            bool hascam = BevAPI.HasCAM5X();
            // Entities is cleared first, so each call rebuilds the drawing from scratch. The early
            // returns below leave only what was added before them.
            Entities.Clear();

            if (this.DP != null)
            {
                double len = this.DP.vec.Length;
                // The vector is cloned before Normalize so that DP.vec keeps its length, which
                // sets the arrow's length.
                Vector3D dir = (Vector3D)this.DP.vec.Clone();
                dir.Normalize();
                var arrow_mesh = Mesh.CreateArrow(this.DP, dir, 0.5, len, 1, 4, 8, Mesh.natureType.ColorSmooth);
                arrow_mesh.Color = Color.Red;
                arrow_mesh.ColorMethod = colorMethodType.byEntity;
                arrow_mesh.RegenMode = regenType.RegenAndCompile;
                Entities.Add(arrow_mesh);
            }

            // Lead-in and lead-out both sit at MeasurePoint + vec. The first cut runs from there
            // down to MeasurePoint and the last cut runs back. No loop calculation runs, and
            // Settings is not replaced.
            if (this.MeasurePoint != null)
            {
                Point3D p = this.MeasurePoint + MeasurePoint.vec;
                mLeadinPos = (Point3D)p.Clone();
                mLeadoutPos = (Point3D)p.Clone();
                mFirstCut = new Line(p, this.MeasurePoint);
                mLastCut = new Line(this.MeasurePoint, p);

                Line display_first_entity = (Line)mFirstCut.Clone();
                display_first_entity.Color = Color.Purple;
                display_first_entity.ColorMethod = colorMethodType.byEntity;
                display_first_entity.LineWeight = 2;
                display_first_entity.LineWeightMethod = colorMethodType.byEntity;
                display_first_entity.RegenMode = regenType.RegenAndCompile;

                List<List<Line>> r = new List<List<Line>>();
                List<Line> l = new List<Line>();
                l.Add(display_first_entity);
                r.Add(l);

                Entities.Add(display_first_entity);

                return r;
            }

            // A stop block gets a vertical line one unit long, pointing down from the SubCurve
            // start point, as both first and last cut. It returns before the settings are stored.
            if (this.IsStop)
            {
                mLeadinPos = (Point3D)SubCurve.StartPoint.Clone();
                mLeadoutPos = (Point3D)SubCurve.StartPoint.Clone();
                mFirstCut = new Line(mLeadinPos, new Point3D(mLeadinPos.X, mLeadinPos.Y, mLeadinPos.Z - 1));
                mLastCut = new Line(mLeadoutPos, new Point3D(mLeadoutPos.X, mLeadoutPos.Y, mLeadoutPos.Z - 1));

                Line display_first_entity = (Line)mFirstCut.Clone();
                display_first_entity.Color = Color.Red;
                display_first_entity.ColorMethod = colorMethodType.byEntity;
                display_first_entity.LineWeight = 2;
                display_first_entity.LineWeightMethod = colorMethodType.byEntity;
                display_first_entity.RegenMode = regenType.RegenAndCompile;

                List<List<Line>> r = new List<List<Line>>();
                List<Line> l = new List<Line>();
                l.Add(display_first_entity);
                r.Add(l);

                Entities.Add(display_first_entity);

                return r;
            }
            // In flat mode, ToolToStock engagement is changed to ToolToPlane. The tool is fixed at
            // the model's top Z, and the lead planes become horizontal planes through the curve's
            // two ends.
            if (BevAPI.MainForm.FlatMode)
            {
                if (settings.Engagement.Mode == EngagementType.ToolToStock)
                {
                    settings.Engagement.Mode = EngagementType.ToolToPlane;
                }
                settings.ToolPos.Position = ToolPosType.Fixed;
                settings.ToolPos.FixedOffset = BevAPI.ModelExtents.MaxPoint.Z;

                settings.Leads.LeadinPlane = new Plane(SubCurve.StartPoint, Vector3D.AxisZ);
                settings.Leads.LeadoutPlane = new Plane(SubCurve.EndPoint, Vector3D.AxisZ);

                // The lead-in vector is projected onto the horizontal lead-in plane to drop its Z
                // part, then rescaled to Leadin. For example, (3,0,4) with Leadin = 2 becomes
                // (2,0,0).
                double leadinlen = settings.Leads.Leadin;
                Point2D proj = settings.Leads.LeadinPlane.Project(SubCurve.StartPoint + settings.Leads.LeadinVector);
                Point3D p = settings.Leads.LeadinPlane.PointAt(proj);
                settings.Leads.LeadinVector = new Vector3D(SubCurve.StartPoint, p);
                settings.Leads.LeadinVector.Length = leadinlen;

                double leadoutlen = settings.Leads.Leadout;
                proj = settings.Leads.LeadoutPlane.Project(SubCurve.EndPoint + settings.Leads.LeadoutVector);
                p = settings.Leads.LeadoutPlane.PointAt(proj);
                settings.Leads.LeadoutVector = new Vector3D(SubCurve.EndPoint, p);
                settings.Leads.LeadoutVector.Length = leadoutlen;
            }

            // Without the CAM5X feature and with a tube axis present, the engagement plane origin
            // is lowered to the axis start Z when it lies above it.
            if (!hascam && Tube5XForm.Axis != null)
            {
                if (settings.Engagement.Plane.Origin.Z > Tube5XForm.Axis.StartPoint.Z)
                {
                    settings.Engagement.Plane.Origin.Z = Tube5XForm.Axis.StartPoint.Z;
                }
            }

            if(Tube5XForm.Axis != null)
            {
                settings.TiltedPiercing = true;
            }

            // The marking flag is read here and passed on to RecalcOffset.
            bool MarkingFlag = settings.Marking;

            BevAPI.Viewport.FlagNeedSave();

            CamAPI.GetMatMacOrDefault(out Material2 matmac, out Machine2 machine);

            // Settings must be assigned before UpdateConnections and the calculation calls,
            // because they read Settings rather than the parameter.
            Settings = settings;
            this.UpdateConnections();

            // The accuracy is capped at 0.01. A machine value of 0.05 becomes 0.01, while 0.005
            // stays as it is.
            double acc = Settings.AccuracyByMachine ? machine.VectorizingAcc : Settings.Accuracy;

            acc = Math.Min(acc, 0.01);

            List<List<Line>> looplines;
            // Calculate is used only when a bottom curve exists and the cut type is Fixed. Every
            // other case goes through CalculateTop.
            if (this.BotCurve == null || Settings.CutType != CuttingType.Fixed)
            {
                looplines = CalculateTop(acc, 0.01, 0.01, fordisplay);
            }
            else
            {
                looplines = Calculate(acc, 0.01, 0.01, fordisplay);
            }

            // Overcut is applied only to closed subcurves and only when the overcut is positive.
            if(this.SubCurve.Closed && Settings.GetOvercut > 0)
            {
                looplines = ApplyOvercut(looplines, Settings.GetOvercut);   
            }

            // Each line is turned to point from its start toward the closest point on the tube
            // axis, keeping its length. For example, with the axis along X through the origin, a
            // start at (0,10,0) and length 3, the end becomes (0,7,0).
            if (settings.SixAxisToCenter
                && settings.CutType == CuttingType.Fixed
                && Tube5XForm.Axis != null
                && (settings.SixAxis || hascam))
            {
                foreach (List<Line> lines in looplines)
                {
                    foreach (Line li in lines)
                    {
                        Tube5XForm.Axis.Project(li.StartPoint, out double xz);
                        Point3D p = Tube5XForm.Axis.PointAt(xz);
                        Vector3D v = new Vector3D(li.StartPoint, p);
                        v.Length = li.Length();
                        li.EndPoint = li.StartPoint + v;
                    }
                }
            }

            CalcSubQuality(looplines);

            ExtraStandoff = CalcExtraStandoff(looplines);
            MicroJoints.Sort();

            // The inverse of trans is passed to RecalcOffset.
            Transformation text_trans = (Transformation)trans.Clone();
            text_trans.Invert();

            foreach (List<Line> lines in looplines)
            {
                foreach (Line li in lines)
                {
                    // The lines are transformed in place, so the lines3d export and RecalcOffset
                    // both see transformed coordinates.
                    li.TransformBy(trans);

                }
            }

            if (lines3d != null)
            {
                foreach (List<Line> lines in looplines)
                {
                    List<PrepCut3d.Point3DVec> vecs = new List<PrepCut3d.Point3DVec>();
                    foreach (Line li in lines)
                    {
                        DALVEREX.Genamo.Point3d start = new DALVEREX.Genamo.Point3d(li.StartPoint.X, li.StartPoint.Y, li.StartPoint.Z);
                        DALVEREX.Genamo.Point3d end = new DALVEREX.Genamo.Point3d(li.EndPoint.X, li.EndPoint.Y, li.EndPoint.Z);

                        // The cast requires every line's EntityData to hold a Quality. Each entry
                        // stores the line's start point and its start-to-end vector.
                        Quality q = (Quality)li.EntityData;
                        vecs.Add(new PrepCut3d.Point3DVec(start, new DALVEREX.Genamo.Vector3d(start, end), q));
                    }
                    lines3d.Add(vecs);
                }
            }

            // RecalcOffset also returns, through out parameters, the beams drawn below and
            // beam_trans, which tilts the vectors when a tube axis exists without six-axis mode.
            List<List<Line>> offlooplines = RecalcOffset(settings, trans, fordisplay, MarkingFlag, machine, acc, looplines, text_trans, out List<List<Line>> beams, out Transformation beam_trans);

            // For display-only calls, the beam drawing, the Vectors statistics and DisplayCurve
            // are all skipped.
            if (fordisplay)
            {
                return offlooplines;
            }

            // Tilt is suppressed only when there is no tube axis. Each beam then passes through
            // CalcForDisplay with a tenth of MaxLength, so a MaxLength of 10 gives 1.
            for (int offs = 0; offs < beams.Count; offs++)
            {
                if (settings.SupressTilt && Tube5XForm.Axis == null)
                {
                    SupressTilt(beams[offs]);
                }

                beams[offs] = CalcForDisplay(beams[offs], settings.Vectors.MaxLength * 0.1);
            }

            // start_lastline holds the previous beam's last point for the connector line.
            // displaypoints collects start points from every beam. Once hasBot is set it stays
            // true for later beams.
            Point3D start_lastline = null;
            List<Point3D> displaypoints = new List<Point3D>();
            bool hasBot = false;

            if (this.BotCurve != null && Settings.CutType != CuttingType.Fixed)
            {
                this.BotCurve.ToCompositeCurve().TransformBy(trans);
            }

            for (int offs = 0; offs < beams.Count; offs++)
            {

                if (beams[offs].Count > 0)
                {
                    List<Point3D> beampoints = new List<Point3D>();
                    List<Point3D> vectiltpoints = new List<Point3D>();
                    List<Point3D> lastpoints = new List<Point3D>();
                    List<Point3D> firstpoints = new List<Point3D>();
                    List<Line> toptrace = new List<Line>();

                    bool drawtiltline = true;
                    Line offli = beams[offs][0];
                    double offchangecounter = 0;
                    double offchangecounter2 = 0;

                    // The statistics are reset with sentinel values for every non-empty beam, so
                    // after the loop they describe only the last one.
                    Settings.Vectors.MaxTilt = 0;
                    Settings.Vectors.MinTilt = 180;

                    Settings.Vectors.MinZ = double.MaxValue;
                    Settings.Vectors.MaxZ = double.MinValue;

                    Settings.Vectors.MinEng = double.MaxValue;
                    Settings.Vectors.MaxEng = double.MinValue;

                    List<Line> beam = beams[offs];
                    for (int i = 0; i < beam.Count; i++)
                    {
                        double offtmp = 0;
                        // The grid step is the larger of 0.5 and ten tool radii. A tool diameter
                        // of 0.2 gives 1.0, while 0.06 gives 0.3 and is raised to 0.5.
                        if (ExtraStandoff.Count > 0)
                        {
                            double motionacc = settings.ToolDiameterByMachine ? machine.ToolDiameter * 0.5 : settings.ToolDiameter * 0.5;
                            offtmp += ExtraStandoff.Get(ExtraStandoffPoly.ClosestPointParamGrid(beam[i].StartPoint, Math.Max(0.5, motionacc * 10)));
                        }

                        if (offtmp != 0)
                        {
                            hasBot = true;
                        }

                        Line li = beam[i];

                        CalcPositions(li, out Point3D start, out Point3D pos);

                        Vector3D dir = new Vector3D(li.StartPoint, li.EndPoint);
                        beampoints.Add(start);
                        displaypoints.Add(start);

                        // The tilt direction runs from end to start, is normalized and
                        // transformed. With a tube axis it is then rotated about the axis
                        // (six-axis mode) or by beam_trans.
                        Vector3D dirtilt = new Vector3D(li.EndPoint, li.StartPoint);
                        dirtilt.Normalize();

                        dirtilt.TransformBy(trans);

                        if (Tube5XForm.Axis != null )
                        {
                            if (settings.SixAxis)
                            {
                                Point3D p = (Point3D)li.StartPoint.Clone();
                                p.TransformBy(trans);

                                double headrot = Calc6XRot(p, Tube5XForm.Axis);
                                DALVEREX.Genamo.Line3d axis = new DALVEREX.Genamo.Line3d(Tube5XForm.Axis.StartPoint.X, Tube5XForm.Axis.StartPoint.Y, Tube5XForm.Axis.StartPoint.Z, Tube5XForm.Axis.EndPoint.X, Tube5XForm.Axis.EndPoint.Y, Tube5XForm.Axis.EndPoint.Z);
                                DALVEREX.Genamo.Vector3d vec = new DALVEREX.Genamo.Vector3d(dirtilt.X, dirtilt.Y, dirtilt.Z);
                                headrot += PrepCut3d.ModifyAxisTilt(axis.Start,axis.Direction,machine.HeadMaxTilt, vec, headrot, Settings.SixAxisMinimizeTilt);
                                // The head rotation is Calc6XRot's angle plus the ModifyAxisTilt
                                // correction, applied as a rotation about the tube axis.
                                dirtilt.TransformBy(BevAPI.Matrix3dToTransformation(DALVEREX.Genamo.Matrix3d.Rotate(axis.Start, axis.DirectionNormalized, headrot)));
                            }
                            else
                            {
                                dirtilt.TransformBy(beam_trans);
                            }
                        }
                        // Tilt is the angle to +Z in degrees. Anything above HeadMaxTilt plus 0.01
                        // is flagged, and its vector is drawn red at weight 2.
                        double tilt = Vector3D.AngleBetween(Vector3D.AxisZ, dirtilt) * BevAPI.RadToDeg;

                        bool tiltproblem = tilt > (machine.HeadMaxTilt + 0.01);

                        if (tilt > Settings.Vectors.MaxTilt)
                        {
                            Settings.Vectors.MaxTilt = tilt;
                        }
                        if (tilt < Settings.Vectors.MinTilt)
                        {
                            Settings.Vectors.MinTilt = tilt;
                        }

                        // vecend is the start point moved back along start-to-end by the extra
                        // standoff. With no standoff it equals start, so that point appears twice
                        // in beampoints.
                        dir.Length = offtmp;
                        Point3D vecend = start - dir;
                        beampoints.Add(start - dir);
                        dir = new Vector3D(li.StartPoint, li.EndPoint);
                        dir.Length = settings.Vectors.DisplayLength;

                        // The drawn tilt vector starts at vecend and runs DisplayLength away from
                        // the line's end.
                        Point3D tiltvecend = vecend - dir;
                        Line tiltvecli = new Line(vecend, tiltvecend);
                        tiltvecli.Color = tiltproblem ? System.Drawing.Color.Red : System.Drawing.Color.DodgerBlue;
                        tiltvecli.ColorMethod = colorMethodType.byEntity;
                        tiltvecli.LineWeight = tiltproblem ? 2 : 1;
                        tiltvecli.LineWeightMethod = colorMethodType.byEntity;
                        tiltvecli.RegenMode = regenType.RegenAndCompile;

                        if (i == 0 || i == beam.Count - 1 || offchangecounter > Settings.Vectors.MaxLength || offchangecounter2 > Settings.Vectors.MaxLength)
                        {
                            this.Entities.Add(tiltvecli);
                        }

                        //stats stuff
                        if (vecend.Z < Settings.Vectors.MinZ)
                        {
                            Settings.Vectors.MinZ = vecend.Z;
                        }
                        if (vecend.Z > Settings.Vectors.MaxZ)
                        {
                            Settings.Vectors.MaxZ = vecend.Z;
                        }

                        double tmpeng = li.Length();

                        if (tmpeng < Settings.Vectors.MinEng)
                        {
                            Settings.Vectors.MinEng = tmpeng;
                        }
                        if (tmpeng > Settings.Vectors.MaxEng)
                        {
                            Settings.Vectors.MaxEng = tmpeng;
                        }

                        // The trace runs from pos along start-to-end. Intermediate traces use red
                        // at alpha 75, while the first and last keep MediumPurple.
                        dir = new Vector3D(li.StartPoint, li.EndPoint);
                        Line tilttrace = new Line(pos, pos + dir);
                        vectiltpoints.Add(tilttrace.EndPoint);
                        lastpoints.Add(tilttrace.StartPoint);
                        tilttrace.Color = System.Drawing.Color.MediumPurple;
                        tilttrace.ColorMethod = colorMethodType.byEntity;
                        tilttrace.LineWeight = 1;
                        tilttrace.LineWeightMethod = colorMethodType.byEntity;
                        tilttrace.RegenMode = regenType.RegenAndCompile;

                        if (i == 0 || i == beam.Count - 1 || offchangecounter > Settings.Vectors.MaxLength || offchangecounter2 > Settings.Vectors.MaxLength)
                        {
                            if (i == 0 || i == beam.Count - 1)
                            {
                                Entities.Add(tilttrace);
                            }
                            else
                            {
                                tilttrace.Color = System.Drawing.Color.FromArgb(75, System.Drawing.Color.Red);
                                Entities.Add(tilttrace);
                            }
                        }

                        if (Settings.Engagement.Mode == EngagementType.TopToBottom || Settings.Engagement.Mode == EngagementType.TopToPlane)
                        {
                            toptrace.Add(tilttrace);
                        }

                        // If any line's start lies within 1e-6 of its trace start, the red trace
                        // path is not drawn for this beam.
                        if (start.DistanceTo(tilttrace.StartPoint) < 0.000001)
                        {
                            drawtiltline = false;
                        }

                        if (i == 0 || i == beam.Count - 1 || offchangecounter > Settings.Vectors.MaxLength || offchangecounter2 > Settings.Vectors.MaxLength)
                        {
                            // The counters are reset after every drawn line and otherwise keep
                            // growing.
                            offchangecounter = 0;
                            offchangecounter2 = 0;
                        }
                        else
                        {
                            offchangecounter += offli.StartPoint.DistanceTo(li.StartPoint);
                            offchangecounter2 += offli.EndPoint.DistanceTo(li.EndPoint);
                        }

                        offli = li;
                    }

                    // Consecutive beams are joined from the previous beam's last point to this
                    // beam's first point. CheckDashDot is called before the line type name is
                    // assigned.
                    if (start_lastline != null)
                    {
                        Line line = new Line(start_lastline.X, start_lastline.Y, start_lastline.Z, beampoints[0].X, beampoints[0].Y, beampoints[0].Z);
                        line.ColorMethod = colorMethodType.byEntity;
                        line.LineWeightMethod = colorMethodType.byEntity;
                        line.Color = System.Drawing.Color.Blue;
                        line.LineWeight = 1;
                        line.RegenMode = regenType.RegenAndCompile;
                        line.LineTypeMethod = colorMethodType.byEntity;

                        BevAPI.CheckDashDot();
                        line.LineTypeName = "The Cut is interrupted";
                        Entities.Add(line);
                    }

                    // The last beam point is the last line's vecend, not its start.
                    start_lastline = beampoints[beampoints.Count - 1];

                    //draw part
                    LinearPath path = new LinearPath(beampoints);
                    // The main path is yellow when marking and green otherwise. It alternates
                    // start and vecend points.
                    path.Color = Settings.Marking ? System.Drawing.Color.Yellow : System.Drawing.Color.Green;
                    path.ColorMethod = colorMethodType.byEntity;
                    path.LineWeight = 3;
                    path.LineWeightMethod = colorMethodType.byEntity;
                    path.RegenMode = regenType.RegenAndCompile;
                    Entities.Add(path);

                    // The standoff path is drawn only after some extra standoff has been non-zero.
                    if (hasBot)
                    {
                        path = new LinearPath(vectiltpoints);
                        path.Color = System.Drawing.Color.DodgerBlue;
                        path.ColorMethod = colorMethodType.byEntity;
                        path.LineWeight = 1;
                        path.LineWeightMethod = colorMethodType.byEntity;
                        path.RegenMode = regenType.RegenAndCompile;
                        Entities.Add(path);
                    }

                    if (drawtiltline)
                    {
                        path = new LinearPath(lastpoints);
                        path.Color = System.Drawing.Color.Red;
                        path.ColorMethod = colorMethodType.byEntity;
                        path.LineWeight = 2;
                        path.LineWeightMethod = colorMethodType.byEntity;
                        path.RegenMode = regenType.RegenAndCompile;
                        Entities.Add(path);
                    }
                }
            }

            // DisplayCurve joins the start points of all beams in order, with no break between
            // beams.
            this.DisplayCurve = new LinearPath(displaypoints);

            return offlooplines;
        }

        /// <summary>
        /// Zeroes the X and Y parts of each line's direction and restores the length, so each line
        /// becomes vertical with the same Z sense. For example, (0,0,0)-(3,0,4) becomes
        /// (0,0,0)-(0,0,5).
        /// </summary>
        private void SupressTilt(List<Line> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                double len = lines[i].Length();

                Vector3D dir = new Vector3D(lines[i].StartPoint, lines[i].EndPoint);
                dir.X = 0;
                dir.Y = 0;
                dir.Length = len;
                lines[i].EndPoint = lines[i].StartPoint + dir;
            }
        }

        /// <summary>
        /// For each pair of neighbouring lines, a rim segment joins their start points, both
        /// shifted by the first line's tilt vector. End points are then reset: the first and last
        /// lines take the rim's outer ends, and each middle line takes the midpoint of the closest
        /// points between its two neighbouring rim segments.
        /// </summary>
        static private void ApplyFixedTilt(ToolPathSettings settings, List<List<Line>> looplines)
        {
            foreach (List<Line> lines in looplines)
            {
                List<Segment3D> rimlines = new List<Segment3D>();
                // rimlines has one entry fewer than lines, so each loop needs at least two lines
                // for the indexing below.
                for (int i = 0; i < lines.Count - 1; i++)
                {
                    Line start = lines[i];
                    Line end = lines[i + 1];
                    Vector3D offdir = new Vector3D(start.StartPoint, end.StartPoint);

                    Vector3D tiltdir = TiltVector(settings.FixedTilt, start, offdir);

                    Segment3D rimline = new Segment3D(start.StartPoint + tiltdir, end.StartPoint + tiltdir);
                    rimlines.Add(rimline);
                }

                for (int i = 0; i < lines.Count; i++)
                {
                    if (i == 0)
                    {
                        lines[i].EndPoint = rimlines[i].P0;
                    }
                    else if (i == lines.Count - 1)
                    {
                        lines[i].EndPoint = rimlines[rimlines.Count - 1].P1;
                    }
                    else
                    {
                        Segment3D seg0 = rimlines[i - 1];
                        Segment3D seg1 = rimlines[i];

                        DALVEREX.Genamo.Line3d l0 = new DALVEREX.Genamo.Line3d(seg0.P0.X, seg0.P0.Y, seg0.P0.Z, seg0.P1.X, seg0.P1.Y, seg0.P1.Z);
                        DALVEREX.Genamo.Line3d l1 = new DALVEREX.Genamo.Line3d(seg1.P0.X, seg1.P0.Y, seg1.P0.Z, seg1.P1.X, seg1.P1.Y, seg1.P1.Z);
                        l0.ClosestParams(l1, out double p0, out double p1);

                        DALVEREX.Genamo.Line3d conn = new DALVEREX.Genamo.Line3d(l0.Eval(p0), l1.Eval(p1));
                        lines[i].EndPoint = new Point3D(conn.MidPoint.x, conn.MidPoint.y, conn.MidPoint.z);
                    }
                }
            }
        }

        /// <summary>
        /// orto is perpendicular to the line and lies in the plane of the line and cutdir. The
        /// line's vector is rotated by -ang about orto, tilting it out of that plane while keeping
        /// its length.
        /// </summary>
        static private Vector3D TiltVector(double ang, Line l, Vector3D cutdir)
        {
            Vector3D startend = new Vector3D(l.StartPoint, l.EndPoint);
            Vector3D orto = Vector3D.Cross(Vector3D.Cross(startend, cutdir), startend);
            Plane pl = new Plane(l.StartPoint, orto);

            Transformation tmpmat = new Transformation();
            tmpmat.Rotation(-ang, pl.AxisZ);
            startend.TransformBy(tmpmat);
            return startend;
        }

        /// <summary>
        /// Sums the distances between consecutive start points across all loops, including jumps
        /// between loops. End points are ignored. The first loop must not be empty. Starts at
        /// (0,0,0) and (3,4,0) give 5.
        /// </summary>
        private double CalcLength(List<List<Line>> res)
        {
            double len = 0;

            Point3D prev = res[0][0].StartPoint;

            foreach (List<Line> lines in res)
            {
                foreach (Line li in lines)
                {
                    len += prev.DistanceTo(li.StartPoint);
                    prev = li.StartPoint;
                }
            }

            return len;
        }
    }
}
