/*
 * Builds the 5-axis tool-path geometry of a bevel cutting block as lists of Eyeshot lines, where
 * each line starts on the cut and points along the tool direction. Calculate turns pairs of top
 * and bottom curves into groups of such lines, and Offset shifts them sideways for kerf and can
 * insert loops. CalcToolPos, CalcPositions and CalcEngagemanet place the tool and set each line's
 * engagement length from Settings, StockForm and Tube5XForm.Axis. CalcSpacing thins lines and
 * CalcForDisplay densifies them, while AddLeads, DrawEngagementMesh and DrawToolArc add coloured
 * entities to the block's Entities.
 */
using Line = devDept.Eyeshot.Entities.Line;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Serialization;

using ScintillaNET;
using System.Xml.Serialization;

using System.Linq;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolPathBlock : devDept.Eyeshot.Block
    {
        /// <summary>
        /// Draws lead-in and lead-out geometry around a group of tool lines. It adds optional arcs
        /// and straight lead lines, a tilt line at each end and a pierce circle, puts each entity
        /// in both Entities and LeadEnts, and stores the arcs and their chord vectors in the mLead*
        /// fields.
        /// </summary>
        void AddLeads(List<Line> lines, Transformation t)
        {
            // An empty group gets no leads, and no fields are changed.
            if (lines.Count <= 0) return;
            //  add leadin / out

            Point3D leadinpt, leadoutpt, dummy1, dummy2;
            // Only the tool positions are used here; the engagement positions go unused.
            CalcPositions(lines[0], out leadinpt, out dummy1);
            CalcPositions(lines[lines.Count - 1], out leadoutpt, out dummy2);

            // Each lead point is lifted off the path by a standoff, whose extra amount is looked
            // up at the SubCurve parameter closest to that line's start point.
            leadinpt = leadinpt + StandoffVector(lines[0], ExtraStandoff.Get(SubCurve.Param(SubCurve.ClosestPointTo(lines[0].StartPoint))));
            leadoutpt = leadoutpt + StandoffVector(lines[lines.Count - 1], ExtraStandoff.Get(SubCurve.Param(SubCurve.ClosestPointTo(lines[lines.Count - 1].StartPoint))));

            // The lead planes are centred on the lifted points before the plane is cloned, so the
            // lead-in arc and the pierce circle use a plane through the original lead-in point.
            Settings.Leads.LeadinPlane.Origin = (Point3D)leadinpt.Clone();
            Settings.Leads.LeadoutPlane.Origin = (Point3D)leadoutpt.Clone();
            Vector3D mLeadinVector = (Vector3D)Settings.Leads.LeadinVector.Clone();
            Vector3D mLeadoutVector = (Vector3D)Settings.Leads.LeadoutVector.Clone();
            Plane mLeadinPlane = (Plane)Settings.Leads.LeadinPlane.Clone();

            // The arc vectors are reset to zero first, so they stay zero whenever no arc is built.
            mLeadinArcVec = new Vector3D(0, 0, 0);
            mLeadoutArcVec = new Vector3D(0, 0, 0);

            // An arc needs a direction to leave along, so it is skipped for a single line, a zero
            // radius or a zero lead vector.
            if (mLeadinVector.Length > 0 && Settings.Leads.LeadinRadius > 0 && lines.Count > 1)
            {
                Arc lia = CreateLeadArc(leadinpt, mLeadinVector, mLeadinPlane, new Vector3D(lines[1].StartPoint, lines[0].StartPoint), Settings.Leads.LeadinRadius);
                if (lia != null)
                {
                    mLeadinArc = lia;
                    lia.ColorMethod = colorMethodType.byEntity; lia.LineWeightMethod = colorMethodType.byEntity;
                    lia.Color = Color.Yellow; lia.LineWeight = 3; lia.RegenMode = regenType.RegenAndCompile;
                    Entities.Add(lia); LeadEnts.Add(lia);

                    // Records the arc's chord, from the path point to the arc end, before the lead
                    // point is moved onto the arc end.
                    mLeadinArcVec = new Vector3D(leadinpt, lia.EndPoint);

                    leadinpt = (Point3D)lia.EndPoint.Clone();
                }
            }
            // The straight lead-in line runs from the arc end (or from the path point if there is
            // no arc) along the configured vector; it is always drawn, even with a zero vector.
            Line leadinline = new Line(leadinpt, leadinpt + mLeadinVector);
            leadinline.ColorMethod = colorMethodType.byEntity; leadinline.LineWeightMethod = colorMethodType.byEntity;
            leadinline.Color = Color.Yellow; leadinline.LineWeight = 3; leadinline.RegenMode = regenType.RegenAndCompile;
            Entities.Add(leadinline); LeadEnts.Add(leadinline);

            // Unlike the lead-in, the lead-out is skipped entirely when its vector has zero
            // length.
            if (mLeadoutVector.Length > 0)
            {
                if (Settings.Leads.LeadoutRadius > 0 && lines.Count > 1)
                {
                    Plane mLeadoutPlane = (Plane)Settings.Leads.LeadoutPlane.Clone();
                    // The path direction at the exit is taken from the second-to-last line start
                    // to the last line start.
                    Vector3D startdir = new Vector3D(lines[lines.Count - 2].StartPoint, lines[lines.Count - 1].StartPoint);
                    Arc loa = CreateLeadArc(leadoutpt, mLeadoutVector, mLeadoutPlane, startdir, Settings.Leads.LeadoutRadius);
                    if (loa != null)
                    {
                        mLeadoutArc = loa;
                        loa.ColorMethod = colorMethodType.byEntity; loa.LineWeightMethod = colorMethodType.byEntity;
                        loa.Color = Color.Blue; loa.LineWeight = 3; loa.RegenMode = regenType.RegenAndCompile;
                        Entities.Add(loa); LeadEnts.Add(loa);

                        mLeadoutArcVec = new Vector3D(leadoutpt, loa.EndPoint);

                        leadoutpt = (Point3D)loa.EndPoint.Clone();
                    }
                }
                Line leadoutline = new Line(leadoutpt, leadoutpt + mLeadoutVector);
                leadoutline.ColorMethod = colorMethodType.byEntity; leadoutline.LineWeightMethod = colorMethodType.byEntity;
                leadoutline.Color = Color.Blue; leadoutline.LineWeight = 3; leadoutline.RegenMode = regenType.RegenAndCompile;
                Entities.Add(leadoutline); LeadEnts.Add(leadoutline);
            }

            // Tilt direction for the pierce marker: straight down by default, the first tool
            // line's direction for tilted non-drilling pierces or when a tube axis is set, and
            // down again when tilt is suppressed without a tube axis.
            Vector3D tiltdir = new Vector3D(0, 0, -1);
            if ((Settings.TiltedPiercing && Settings.Piercing != PiercingType.Drilling) || Tube5XForm.Axis != null)
            {
                tiltdir = new Vector3D(lines[0].StartPoint, lines[0].EndPoint);
            }
            if (Settings.SupressTilt && Tube5XForm.Axis == null) tiltdir = new Vector3D(0, 0, -1);
            tiltdir.Normalize();
            // The marker is drawn as long as the first tool line.
            tiltdir.Length = lines[0].Length();
            Line tiltline1 = new Line(leadinline.EndPoint, leadinline.EndPoint + tiltdir);
            tiltline1.ColorMethod = colorMethodType.byEntity;
            tiltline1.Color = Color.Blue; tiltline1.RegenMode = regenType.RegenAndCompile;
            Entities.Add(tiltline1); LeadEnts.Add(tiltline1);

            int lastindex = lines.Count - 1;
            tiltdir = new Vector3D(lines[lastindex].StartPoint, lines[lastindex].EndPoint);
            if (Settings.SupressTilt && Tube5XForm.Axis == null) tiltdir = new Vector3D(0, 0, -1);
            tiltdir.Normalize();
            tiltdir.Length = lines[lastindex].Length();
            // Starts at the lead-out line's far end; with a zero lead-out vector this is just the
            // lead-out point.
            Line tiltline2 = new Line(leadoutpt + mLeadoutVector, leadoutpt + mLeadoutVector + tiltdir);
            tiltline2.ColorMethod = colorMethodType.byEntity;
            tiltline2.Color = Color.Blue; tiltline2.RegenMode = regenType.RegenAndCompile;
            Entities.Add(tiltline2); LeadEnts.Add(tiltline2);

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // The pierce circle sits at the lead-in line end, with a radius of half the material
            // piercing diameter or half the machine drill diameter, never below 0.1.
            if (Settings.Piercing == PiercingType.Circular)
            {
                Circle pierce = new Circle(mLeadinPlane, leadinline.EndPoint, System.Math.Max(0.1, mat.PiercingDiameter * 0.5));
                pierce.ColorMethod = colorMethodType.byEntity; pierce.LineWeightMethod = colorMethodType.byEntity;
                pierce.Color = Color.Yellow; pierce.LineWeight = 2; pierce.RegenMode = regenType.RegenAndCompile;
                Entities.Add(pierce); LeadEnts.Add(pierce);
            }
            else if (Settings.Piercing == PiercingType.Drilling)
            {
                //drill hole
                Circle pierce = new Circle(mLeadinPlane, leadinline.EndPoint, System.Math.Max(0.1, mac.DrillDiameter * 0.5));
                pierce.ColorMethod = colorMethodType.byEntity; pierce.LineWeightMethod = colorMethodType.byEntity;
                pierce.Color = Color.Yellow; pierce.LineWeight = 2; pierce.RegenMode = regenType.RegenAndCompile;
                Entities.Add(pierce); LeadEnts.Add(pierce);
            }
        }

        /// <summary>
        /// Builds a lead arc of the given radius in plane pl at pt, turning from the path direction
        /// startdir toward the lead direction dir, and returns null when the result is straight or
        /// shorter than 0.0001.
        /// </summary>
        Arc CreateLeadArc(Point3D pt, Vector3D dir, Plane pl, Vector3D startdir, double radius)
        {
            // All three inputs are projected into the plane, so any out-of-plane part of dir or
            // startdir is dropped.
            Point2D p2dmid = pl.Project(pt);
            Point2D p2dend = pl.Project(pt + dir);
            Point2D dir2 = pl.Project(pt + startdir);

            DALVEREX.Genamo.Point2d p2d = new DALVEREX.Genamo.Point2d(p2dmid.X, p2dmid.Y);
            DALVEREX.Genamo.Point2d endpt = new DALVEREX.Genamo.Point2d(p2dend.X, p2dend.Y);
            DALVEREX.Genamo.Point2d dir3 = new DALVEREX.Genamo.Point2d(dir2.X, dir2.Y);
            // angle1 is the path heading and angle2 the lead heading, both measured from the
            // projected point.
            double angle1 = p2d.Angle(dir3);
            double angle2 = p2d.Angle(endpt);
            // The arc's other point is one radius away, perpendicular to the path; it is flipped
            // to the other perpendicular when it lands on the opposite side of the path line from
            // the lead end, using a 0.01 side tolerance.
            DALVEREX.Genamo.Point2d startpt = p2d.Polar(angle1 + System.Math.PI * 0.5, radius);
            if (endpt.Side(p2d, dir3, 0.01) != startpt.Side(p2d, dir3, 0.01)) startpt = p2d.Polar(angle1 - System.Math.PI * 0.5, radius);
            DALVEREX.Genamo.Arc2d a1 = DALVEREX.Genamo.Arc2d.CreateSACA(p2d, angle1, startpt, angle2);

            if (a1.Linear || a1.Length <= 0.0001)
                return null;
            else
            {
                // The 2D start, mid and end points are mapped back into 3D to build an Eyeshot arc
                // through three points; callers continue the straight lead from its EndPoint.
                Point3D p1 = pl.PointAt(a1.Start.X, a1.Start.y);
                Point3D m1 = pl.PointAt(a1.MidPoint.X, a1.MidPoint.y);
                Point3D p2 = pl.PointAt(a1.End.X, a1.End.y);
                Arc a = new Arc(p1, m1, p2, false);
                return a;
            }
        }

        /// <summary>
        /// Thins a sequence of tool lines, turning each one kept into a line from its engagement
        /// position along the full original direction and length. The first and last lines are
        /// always kept, and a middle line is kept once the distance gathered since the last kept
        /// line, along the start points or along the end points, exceeds
        /// Settings.Vectors.MaxLength.
        /// </summary>
        public List<Line> CalcSpacing(List<Line> lines, Transformation trans)
        {
            List<Line> retln = new List<Line>();

            double length1 = 0;
            double length2 = 0;
            // Reading lines[0] here means the list must hold at least one line.
            Line prevline = lines[0];
            for (int i = 0; i < lines.Count; i++)
            {
                Line ln = lines[i];

                Point3D p1, p2;
                CalcPositions(ln, out p1, out p2);
                Vector3D dir = new Vector3D(ln.StartPoint, ln.EndPoint);
                Line vec = new Line(p2, p2 + dir);

                if (i == 0 ||
                    i == lines.Count - 1 ||
                    length1 > Settings.Vectors.MaxLength ||
                    length2 > Settings.Vectors.MaxLength)
                    retln.Add(vec);

                // Keeping a line resets both sums; otherwise the step from the previous line is
                // added to each.
                if (i == 0 ||
                    i == lines.Count - 1 ||
                    length1 > Settings.Vectors.MaxLength ||
                    length2 > Settings.Vectors.MaxLength)
                { length1 = 0; length2 = 0; }
                else { length1 += prevline.StartPoint.DistanceTo(ln.StartPoint); length2 += prevline.EndPoint.DistanceTo(ln.EndPoint); }
                prevline = ln;
            }

            return retln;
        }

        /// <summary>
        /// Densifies tool lines for display. Start points and end points become two polylines, and
        /// each edge is split so neither side has a piece longer than minlength; one line is
        /// emitted per split point, after the first line.
        /// </summary>
        public static List<Line> CalcForDisplay(List<Line> lines, double minlength)
        {
            List<Line> retln = new List<Line>();
            if (lines.Count <= 0) return retln;
            DALVEREX.Genamo.Poly3d p1 = new DALVEREX.Genamo.Poly3d();
            DALVEREX.Genamo.Poly3d p2 = new DALVEREX.Genamo.Poly3d();
            for (int i = 0; i < lines.Count; i++)
            {
                p1.Add(new DALVEREX.Genamo.Point3d(lines[i].StartPoint.X, lines[i].StartPoint.Y, lines[i].StartPoint.Z));
                p2.Add(new DALVEREX.Genamo.Point3d(lines[i].EndPoint.X, lines[i].EndPoint.Y, lines[i].EndPoint.Z));
            }
            retln.Add(new Line(p1[0].x, p1[0].y, p1[0].z, p2[0].x, p2[0].y, p2[0].z));
            for (int i = 0; i < p1.EdgeCount; i++)
            {
                DALVEREX.Genamo.Line3d seg1 = p1.Segment(i);
                DALVEREX.Genamo.Line3d seg2 = p2.Segment(i);
                // The longer of the two matching edges sets the split count, so both sides stay in
                // step.
                double seglength = System.Math.Max(seg1.Length, seg2.Length);
                double step = 1;
                if (seglength > minlength)
                {
                    // With a length of 2.5 and minlength 1, divx is 3, so lines are emitted at
                    // parameters 1/3, 2/3 and 1. Edges no longer than minlength give just the end
                    // line.
                    int divx = (int)System.Math.Ceiling(seglength / minlength);
                    step = 1.0 / divx;
                }
                // The 10% slack lets the end parameter 1 pass even after rounding error builds up
                // over the repeated additions.
                for (double s = step; s <= 1 + step * 0.1; s += step)
                {
                    DALVEREX.Genamo.Point3d pt1 = seg1.Eval(s);
                    DALVEREX.Genamo.Point3d pt2 = seg2.Eval(s);
                    retln.Add(new Line(pt1.x, pt1.y, pt1.z, pt2.x, pt2.y, pt2.z));
                }
            }
            return retln;
        }

        /// <summary>
        /// Shades the band swept by consecutive engagement lines with translucent red quads, one
        /// per neighbouring pair; fewer than two lines draw nothing.
        /// </summary>
        void DrawEngagementMesh(List<Line> englines)
        {
            for (int i = 1; i < englines.Count; i++)
            {
                // The corner order start, end, next end, next start keeps each quad from crossing
                // itself.
                Quad q = new Quad(englines[i - 1].StartPoint, englines[i - 1].EndPoint, englines[i].EndPoint, englines[i].StartPoint);
                q.ColorMethod = colorMethodType.byEntity;
                q.Color = Color.FromArgb(75, Color.Red);
                q.RegenMode = regenType.RegenAndCompile;
                q.VisibleEdgeFlag = 0;
                Entities.Add(q);
            }
        }

        /// <summary>
        /// Draws a green arc of weight 3 through three points, or a line between the ends when they
        /// are collinear.
        /// </summary>
        void DrawToolArc(DALVEREX.Genamo.Point3d p1, DALVEREX.Genamo.Point3d mp, DALVEREX.Genamo.Point3d p2)
        {
            DALVEREX.Genamo.Arc3d a = new DALVEREX.Genamo.Arc3d(p1, mp, p2);
            p1 = a.StartPoint;
            mp = a.MidPoint;
            p2 = a.EndPoint;
            Entity e = null;
            // The three-point arc's own start, mid and end replace the inputs, and its Linear flag
            // chooses between an Eyeshot line and an Eyeshot arc.
            if (a.Linear)
            {
                e = new Line(p1.x, p1.y, p1.z, p2.x, p2.y, p2.z);
            }
            else
            {
                Point3D sp = new Point3D(p1.x, p1.y, p1.z);
                Point3D mpt = new Point3D(mp.x, mp.y, mp.z);
                Point3D ep = new Point3D(p2.x, p2.y, p2.z);
                e = new Arc(sp, mpt, ep, false);
            }
            e.Color = System.Drawing.Color.Green;
            e.ColorMethod = colorMethodType.byEntity;
            e.LineWeight = 3;
            e.LineWeightMethod = colorMethodType.byEntity;
            this.Entities.Add(e);
        }

        /// <summary>
        /// Applies the kerf offset to all groups and, with loops enabled, inserts corner loops. The
        /// groups are merged into a single list whose lines keep the Quality of the group they came
        /// from.
        /// </summary>
        List<List<Line>> Offset(List<List<Line>> llines, KerfType kerf, double off, double acc)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            List<Cutting5xNode> nodes = new List<Cutting5xNode>();
            List<Quality> quals = new List<Quality>();
            for (int j = 0; j < llines.Count; j++)
            {
                // Each group's quality is read from the EntityData of its first line, so every
                // group must be non-empty and carry a Quality there.
                quals.Add((Quality)llines[j][0].EntityData);
                foreach (Line ln in llines[j])
                {
                    // Nodes store the tool vector reversed (end toward start), with a signed
                    // offset: positive for a left kerf, negative otherwise.
                    Cutting5xNode n = new Cutting5xNode(ln.StartPoint, new Vector3D(ln.EndPoint, ln.StartPoint));
                    n.OriginalIndex = j;
                    n.offset = kerf == KerfType.Left ? off : -off;
                    nodes.Add(n);
                }
            }

            List<Cutting5xNode> offsetlines = null;
            // Two Offset overloads are used: one taking the signed offset when loops are wanted,
            // and one without it otherwise. The ruled-cut and tube-axis flags are passed to both.
            if (Settings.Loops) offsetlines = OffsetToolpath3d4.Offset(nodes, kerf == KerfType.Left ? off : -off, Settings.CutType == CuttingType.Ruled, Tube5XForm.Axis != null);
            else offsetlines = OffsetToolpath3d4.Offset(nodes, false, Settings.CutType == CuttingType.Ruled, false, Tube5XForm.Axis != null);

            if (Settings.Loops)
            {
                // Loop tilt comes from the machine's maximum head tilt or from the loop settings;
                // the machine limits are passed along too.
                double loopstitl = Settings.LoopsTiltByMachine ? mac.HeadMaxTilt : Settings.LoopsTilt;
                LoopCalculator calcloop = new LoopCalculator(kerf, loopstitl, Settings.LoopsAngle, Settings.LoopsMinimal, Settings.LoopsType, Settings.LoopsMinRadius, mac.HeadMaxTilt, mac.MaxToolDiameter);
                offsetlines = calcloop.CreateLoops(offsetlines);
            }

            List<Line> retli = new List<Line>();
            foreach (Cutting5xNode n in offsetlines)
            {
                // Subtracting the node's cut vector flips the reversed vector back, so each line
                // again points from the cut point along the tool.
                Line ln = new Line(n.pt.x, n.pt.y, n.pt.z, n.pt.x - n.CutVector.x, n.pt.y - n.CutVector.y, n.pt.z - n.CutVector.z);
                // OriginalIndex maps each output node, inserted loop nodes included, back to its
                // group's Quality.
                ln.EntityData = quals[n.OriginalIndex];
                retli.Add(ln);
            }

            return new List<List<Line>> { retli };
        }

        /// <summary>
        /// Returns the tool position and the engagement position for a line. The engagement
        /// position equals the tool position for marking and for the Constant, ToolToBottom,
        /// ToolToPlane and ToolToStock modes, and is the line's start point for every other mode.
        /// </summary>
        void CalcPositions(Line l, out Point3D tool, out Point3D engpos)
        {
            Vector3D toolvec = new Vector3D(l.StartPoint, l.EndPoint);
            tool = CalcToolPos(l);

            if (Settings.Marking) engpos = new Point3D(tool.X, tool.Y, tool.Z);
            else if (Settings.Engagement.Mode == EngagementType.Constant) engpos = new Point3D(tool.X, tool.Y, tool.Z);
            else if (Settings.Engagement.Mode == EngagementType.ToolToBottom) engpos = new Point3D(tool.X, tool.Y, tool.Z);
            else if (Settings.Engagement.Mode == EngagementType.ToolToPlane) engpos = new Point3D(tool.X, tool.Y, tool.Z);
            else if (Settings.Engagement.Mode == EngagementType.ToolToStock) engpos = new Point3D(tool.X, tool.Y, tool.Z);
            else if (Settings.Engagement.Mode == EngagementType.TopToBottom) engpos = new Point3D(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z);
            else engpos = new Point3D(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z);
        }

        /// <summary>
        /// Rewrites the line's end point so the line keeps its direction but takes the length of
        /// the engagement chosen by the current mode; lengths under 0.1 become 1.
        /// </summary>
        void CalcEngagemanet(Line l, CompositeCurve bot)
        {
            Point3D toolpos = CalcToolPos(l);

            Vector3D engvec = new Vector3D(l.StartPoint, l.EndPoint);
            Vector3D colvec = new Vector3D(l.StartPoint, l.EndPoint);
            // Collision searches against the bottom curve use a 500-unit segment along the line.
            colvec.Length = 500; // default max height for collission test

            // Marking fixes the length at 1, and Constant uses the configured length, never below
            // 0.1.
            if (Settings.Marking) engvec.Length = 1;
            else if (Settings.Engagement.Mode == EngagementType.Constant) engvec.Length = Math.Max(Settings.Engagement.Length, 0.1);
            else if (Settings.Engagement.Mode == EngagementType.ToolToBottom)
            {
                // ToolToBottom starts from the tool-to-end distance. Square cuts keep it; other
                // cuts measure from the line start to the closest bottom-curve point, or from the
                // tool to the engagement plane when no curve is given.
                engvec.Length = toolpos.DistanceTo(l.EndPoint); // tool to endpoint
                if (Settings.CutType != CuttingType.Square)
                {
                    if (bot != null)
                    {
                        Segment3D segcolvec = new Segment3D(l.StartPoint, l.StartPoint + colvec);
                        Point3D ipt = BevAPI.ClosestPointOnCurve(bot, segcolvec);
                        engvec.Length = l.StartPoint.DistanceTo(ipt);
                    }
                    else engvec.Length = BevAPI.VecDistToPlane(toolpos, engvec, Settings.Engagement.Plane, 500);
                }
            }
            else if (Settings.Engagement.Mode == EngagementType.ToolToPlane || (Settings.Engagement.Mode == EngagementType.ToolToStock && StockForm.StockMode == 0))
            {
                // ToolToStock falls back to this plane measurement when StockForm.StockMode is 0.
                engvec.Length = BevAPI.VecDistToPlane(toolpos, engvec, Settings.Engagement.Plane, 500);
            }
            else if (Settings.Engagement.Mode == EngagementType.ToolToStock)
            {
                // A non-positive stock distance, meaning no hit, falls back to the constant
                // engagement length.
                engvec.Length = StockForm.VecDistToStock(toolpos, engvec, 500);
                if (engvec.Length <= 0) engvec.Length = Math.Max(Settings.Engagement.Length, 0.1);
            }
            else if (Settings.Engagement.Mode == EngagementType.TopToBottom)
            {
                // TopToBottom measures from the line start instead of the tool; for square cuts
                // the line keeps its original length.
                if (Settings.CutType != CuttingType.Square)
                {
                    if (bot != null)
                    {
                        Segment3D segcolvec = new Segment3D(l.StartPoint, l.StartPoint + colvec);
                        Point3D ipt = BevAPI.ClosestPointOnCurve(bot, segcolvec);
                        engvec.Length = l.StartPoint.DistanceTo(ipt);
                    }
                    else engvec.Length = BevAPI.VecDistToPlane(l.StartPoint, engvec, Settings.Engagement.Plane, 500);
                }
            }
            else if (Settings.Engagement.Mode == EngagementType.TopToPlane)
            {
                engvec.Length = BevAPI.VecDistToPlane(l.StartPoint, engvec, Settings.Engagement.Plane, 500);
            }
            // Any engagement shorter than 0.1, even from a failed plane or curve search, becomes a
            // unit-length line in the original direction.
            if (engvec.Length < 0.1)
            {
                engvec = new Vector3D(l.StartPoint, l.EndPoint); engvec.Length = 1;
            }
            l.EndPoint = l.StartPoint + engvec;
        }

        /// <summary>
        /// Finds the tool position by stepping back from the line start, against the line
        /// direction, by an amount set by Settings.ToolPos.Position.
        /// </summary>
        public Point3D CalcToolPos(Line l)
        {
            Vector3D toolvec = new Vector3D(l.StartPoint, l.EndPoint);
            // Follow puts the tool a fixed FollowOffset behind the start point.
            if (Settings.ToolPos.Position == ToolPosType.Follow)
            {
                toolvec.Length = Settings.ToolPos.FollowOffset;
                return (l.StartPoint - toolvec);
            }
            else if (Settings.ToolPos.Position == ToolPosType.Plane || (Settings.ToolPos.Position == ToolPosType.Stock && StockForm.StockMode == 0))
            {
                // Plane mode, and Stock mode when StockForm.StockMode is 0, lift the offset plane
                // along its Z axis by PlaneOffset and go back from the start point to that plane,
                // searching at most 500 units.
                Plane plane = Settings.ToolPos.OffsetPlane;
                Vector3D zDir1 = (Vector3D)plane.AxisZ.Clone();
                zDir1.Length = Settings.ToolPos.PlaneOffset;
                plane.Translate(zDir1);
                Vector3D revVec = (Vector3D)toolvec.Clone();
                revVec.Negate();
                revVec.Length = BevAPI.VecDistToPlane(l.StartPoint, revVec, plane, 500);
                return (l.StartPoint + revVec);
            }
            else if (Settings.ToolPos.Position == ToolPosType.Stock)
            {
                Vector3D revVec = (Vector3D)toolvec.Clone();
                revVec.Negate();
                // Stock mode goes back to the stock surface and then a further PlaneOffset.
                revVec.Length = StockForm.VecDistToStock(l.StartPoint, revVec, 500) + Settings.ToolPos.PlaneOffset;
                return (l.StartPoint + revVec);
            }
            else
            {
                // Any other mode uses the XY plane raised by FixedOffset; for a line from (0,0,0)
                // toward (0,0,-10) with FixedOffset 5, the search runs up the Z axis toward z = 5.
                Plane plane = Plane.XY;
                Vector3D zDir1 = (Vector3D)plane.AxisZ.Clone();
                zDir1.Length = Settings.ToolPos.FixedOffset;
                plane.Translate(zDir1);
                Vector3D revVec = (Vector3D)toolvec.Clone();
                revVec.Negate();
                revVec.Length = BevAPI.VecDistToPlane(l.StartPoint, revVec, plane, 500);
                return (l.StartPoint + revVec);
            }
        }

        /// <summary>
        /// Produces one group of tool lines per top and bottom curve pair, taken from Subdivide and
        /// then ExtractSubCurve.
        /// </summary>
        public List<List<Line>> Calculate(double acc = 0.008, double maxtilt = 0.01, double maxangle = 0.01, bool fordisplay=false)
        {
            List<KeyValuePair<CompCurve, CompCurve>> lc = Subdivide();
            List<KeyValuePair<CompCurve, CompCurve>> listpairs = ExtractSubCurve(lc);
            // The maxangle and maxtilt arguments are replaced here by 3 degrees each before
            // CalcLines uses them.
            maxangle = 3 * BevAPI.DegToRad;
            maxtilt = 3 * BevAPI.DegToRad;
            List<List<Line>> ret = new List<List<Line>>();
            List<Line> subli = new List<Line>();
            foreach (KeyValuePair<CompCurve, CompCurve> pair in listpairs)
            {
                CompCurve cct = pair.Key;
                CompCurve bot = pair.Value;
                // Pairs where both curves are shorter than 0.000001 are skipped and produce no
                // group.
                if (Math.Max(cct.Length, bot.Length) < 0.000001) continue;
                subli.AddRange(CalcLines(cct, bot, acc, maxtilt, maxangle));
                ret.Add(subli);
                subli = new List<Line>();
            }
            if (subli.Count > 0) ret.Add(subli);
            // Every group after the first has its first line replaced by a copy of the previous
            // group's last line. For example, if group 0 ends in line L, group 1 starts with a
            // copy of L, so neighbouring groups meet at the same line.
            for (int i = 1; i < ret.Count; i++) ret[i][0] = (Line)ret[i - 1][ret[i - 1].Count - 1].Clone();
            return ret;
        }
    }
}
